using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using UserAuthority.Model;

namespace AutoScale.Forms
{
    /// <summary>
    /// 原料及料罐维护: the materials (add, delete when no recipe or bucket uses them, edit and save) and the
    /// material of each bucket of a machine. Saved buckets are reported to the opener (doDelegCommon).
    /// </summary>
    public class frm_MaterialAndBucket : FrmTemp
    {
        /// <summary>The user's rights on the menu that opened the form: an edit button works only when a right
        /// names it (AuthNo = the button's name); without a list all work.</summary>
        public List<AuthModel> listAuthModel;

        private B_MaterialAndBucket bll = new B_MaterialAndBucket();
        private TabControl tabMain;
        private TextBox txtPartNo;
        private TextBox txtPartName;
        private Button btnAdd;
        private Button btnDelete;
        private Button btnSave;
        private DataGridView dgvMaterial;
        private ComboBox cboMachine;
        private Button btnSaveBucket;
        private DataGridView dgvBucket;
        private DataGridViewComboBoxColumn colPartNo;

        public frm_MaterialAndBucket()
        {
            InitializeComponent();
        }

        private void frm_MaterialAndBucket_Load(object sender, EventArgs e)
        {
            // A null list leaves every button enabled, but an empty list disables them all. A
            // match needs each button's Name, set in InitializeComponent, to equal an AuthNo.
            if (listAuthModel != null)
                foreach (Button btn in new[] { btnAdd, btnDelete, btnSave, btnSaveBucket })
                    btn.Enabled = listAuthModel.Exists(a => a.AuthNo == btn.Name);
            try
            {
                BindMaterials();
                // The bucket column needs its PartNo list before cboMachine is bound, because that
                // binding fires BindBuckets. Cell values missing from a combo column's list raise
                // DataError in the grid.
                colPartNo.DataSource = bll.GetPartNoList();
                cboMachine.DataSource = bll.GetMachines();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void BindMaterials()
        {
            dgvMaterial.DataSource = bll.GetMaterials();
        }

        private void BindBuckets()
        {
            try
            {
                // With no machine selected, the grid is cleared.
                dgvBucket.DataSource = cboMachine.SelectedValue == null ? null : bll.GetBuckets(cboMachine.SelectedValue.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                PartsModel pm = new PartsModel { PartNo = txtPartNo.Text.Trim(), PartName = txtPartName.Text.Trim() };
                // An empty material number is ignored without a message.
                if (pm.PartNo == "")
                    return;
                if (bll.isPartNoExisting(pm))
                {
                    MessageBox.Show("原料" + pm.PartNo + "已存在");
                    return;
                }
                bll.AddParts(pm);
                BindMaterials();
                // The bucket column's list is refreshed so the new material can be chosen for a
                // bucket.
                colPartNo.DataSource = bll.GetPartNoList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvMaterial.CurrentRow == null)
                    return;
                DataRowView row = (DataRowView)dgvMaterial.CurrentRow.DataBoundItem;
                if (!bll.CanBeDelete(row["PartNo"].ToString()))
                {
                    MessageBox.Show("原料" + row["PartNo"] + "已被配方或料罐使用，不能删除");
                    return;
                }
                // The row is only marked deleted in the DataTable; the save below writes it. That
                // same save also writes any other pending edits in the grid.
                row.Delete();
                btnSave_Click(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Commits the cell being edited into the DataTable; otherwise its value would not
                // be saved.
                dgvMaterial.EndEdit();
                bll.SaveParts((DataTable)dgvMaterial.DataSource, dgvMaterial);
                BindMaterials();
                colPartNo.DataSource = bll.GetPartNoList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSaveBucket_Click(object sender, EventArgs e)
        {
            try
            {
                dgvBucket.EndEdit();
                DataTable dt = dgvBucket.DataSource as DataTable;
                // There is no table to save when no machine is bound.
                if (dt == null)
                    return;
                bll.SaveBuckets(dt, dgvBucket);
                BindBuckets();
                // The opener is told only after the save and the rebind succeed.
                if (doDelegCommon != null)
                    doDelegCommon(null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private static DataGridView Grid()
        {
            // CellSelect lets single cells be edited. Rows cannot be added in the grid; materials
            // are added only through btnAdd.
            return new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.CellSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
        }

        private void InitializeComponent()
        {
            this.tabMain = new TabControl { Dock = DockStyle.Fill };
            this.txtPartNo = new TextBox { Width = 110 };
            this.txtPartName = new TextBox { Width = 150 };
            this.btnAdd = new Button { Name = "btnAdd", Text = "新增" };
            this.btnDelete = new Button { Name = "btnDelete", Text = "删除" };
            this.btnSave = new Button { Name = "btnSave", Text = "保存" };
            this.dgvMaterial = Grid();
            this.cboMachine = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150, DisplayMember = "MachineName", ValueMember = "MachineID" };
            this.btnSaveBucket = new Button { Name = "btnSaveBucket", Text = "保存" };
            this.dgvBucket = Grid();
            this.colPartNo = new DataGridViewComboBoxColumn { Name = "PartNo", DataPropertyName = "PartNo", HeaderText = "原料", DisplayMember = "PartName", ValueMember = "PartNo", Width = 200 };
            this.dgvBucket.Columns.Add(this.colPartNo);
            FlowLayoutPanel topMaterial = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            topMaterial.Controls.AddRange(new Control[] { new Label { Name = "lblPartNo", Text = "原料编号", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtPartNo,
                new Label { Name = "lblPartName", Text = "原料名称", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtPartName, this.btnAdd, this.btnDelete, this.btnSave });
            FlowLayoutPanel topBucket = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            topBucket.Controls.AddRange(new Control[] { new Label { Name = "lblMachine", Text = "机台", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.cboMachine, this.btnSaveBucket });
            TabPage tabMaterial = new TabPage { Name = "tabMaterial", Text = "原料" };
            tabMaterial.Controls.AddRange(new Control[] { this.dgvMaterial, topMaterial });
            TabPage tabBucket = new TabPage { Name = "tabBucket", Text = "料罐" };
            tabBucket.Controls.AddRange(new Control[] { this.dgvBucket, topBucket });
            this.tabMain.TabPages.AddRange(new[] { tabMaterial, tabBucket });
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.btnSaveBucket.Click += new EventHandler(this.btnSaveBucket_Click);
            this.cboMachine.SelectedIndexChanged += (s, e) => BindBuckets();
            this.ClientSize = new System.Drawing.Size(860, 520);
            this.Controls.Add(this.tabMain);
            this.Name = "frm_MaterialAndBucket";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "原料及料罐维护";
            this.Load += new EventHandler(this.frm_MaterialAndBucket_Load);
        }
    }
}
