using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using System;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 配方组维护: the formula groups, a new group (the next number offered) and the deletion of a group no
    /// formula belongs to.
    /// </summary>
    public class frm_FormulaGroup : FrmTemp
    {
        private B_Formula bll = new B_Formula();
        private TextBox txtGroupNo;
        private Button btnAdd;
        private Button btnDelete;
        private DataGridView dgvGroup;

        public frm_FormulaGroup()
        {
            InitializeComponent();
        }

        private void frm_FormulaGroup_Load(object sender, EventArgs e)
        {
            // Errors while loading are shown by BindGroups, not thrown.
            BindGroups();
        }

        private void BindGroups()
        {
            try
            {
                dgvGroup.DataSource = bll.GetFormulaGroup();
                // Every bind refills the box with the next group number offered, so a typed number
                // is replaced after each add or delete.
                txtGroupNo.Text = bll.GetFormulaGroupNo();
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
                string groupNo = txtGroupNo.Text.Trim();
                // An empty number adds nothing and shows no message.
                if (groupNo == "")
                    return;
                // Group numbers are unique; a number already taken is refused and shown.
                if (bll.isFormulaGroupExisting(groupNo))
                {
                    MessageBox.Show(GetLangName("msgExisting", "配方组已存在") + ": " + groupNo);
                    return;
                }
                bll.AddFormulaGroup(groupNo);
                BindGroups();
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
                if (dgvGroup.CurrentRow == null)
                    return;
                string groupNo = dgvGroup.CurrentRow.Cells["GroupNo"].Value.ToString();
                // A group still used by a formula is kept, and its number is shown.
                if (!bll.CanDeleteFormulaGroup(groupNo))
                {
                    MessageBox.Show(GetLangName("msgInUse", "配方组已被配方使用，不能删除") + ": " + groupNo);
                    return;
                }
                bll.DeleteFormulaGroup(groupNo);
                BindGroups();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.txtGroupNo = new TextBox { Name = "txtGroupNo", Width = 100 };
            this.btnAdd = new Button { Name = "btnAdd", Text = "新增" };
            this.btnDelete = new Button { Name = "btnDelete", Text = "删除" };
            this.dgvGroup = new DataGridView { Name = "dgvGroup", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblGroupNo", Text = "配方组", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtGroupNo, this.btnAdd, this.btnDelete });
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.ClientSize = new System.Drawing.Size(360, 400);
            this.Controls.AddRange(new Control[] { this.dgvGroup, top });
            this.Name = "frm_FormulaGroup";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "配方组维护";
            this.Load += new EventHandler(this.frm_FormulaGroup_Load);
        }
    }
}
