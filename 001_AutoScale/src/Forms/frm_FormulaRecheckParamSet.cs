using AutoScale.BLL.Forms;
using AutoScale.Model;
using System;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 飞方复核参数设定: the recipes each line (A, B) may recheck, and the one it rechecks now. Recipes are added
    /// through frm_FormulaSelect; each change is reported through FormulaRecheckParamEvent so the station reloads.
    /// </summary>
    public class frm_FormulaRecheckParamSet : Form
    {
        public delegate void FormulaRecheckParamArgs();
        public event FormulaRecheckParamArgs FormulaRecheckParamEvent;

        private B_FormulaRecheck bFormulaRecheck = new B_FormulaRecheck();
        private ComboBox cboLine;
        private Button btnAdd;
        private Button btnDelete;
        private Button btnRecheck;
        private DataGridView dgvParams;

        public frm_FormulaRecheckParamSet()
        {
            InitializeComponent();
        }

        private void frm_FormulaRecheckParamSet_Load(object sender, EventArgs e)
        {
            // Setting the index raises SelectedIndexChanged, which binds the grid, so this is the
            // grid's first load; it always starts on line A.
            cboLine.SelectedIndex = 0;
        }

        private void BindParams()
        {
            try
            {
                dgvParams.DataSource = bFormulaRecheck.GetFormulaRecheckParams(cboLine.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Changed()
        {
            // The grid is rebound before the event is raised, so the grid shows the new state by
            // the time the station reloads.
            BindParams();
            if (FormulaRecheckParamEvent != null)
                FormulaRecheckParamEvent();
        }

        private FormulaRecheckModel Selected()
        {
            // MultiSelect is off, so there is at most one selected row; null means nothing is
            // selected, and every caller then does nothing.
            if (dgvParams.SelectedRows.Count == 0)
                return null;
            DataRowView row = (DataRowView)dgvParams.SelectedRows[0].DataBoundItem;
            return new FormulaRecheckModel { id = Convert.ToInt32(row["id"]), FormulaGuid = row["FormulaGuid"].ToString() };
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            using (frm_FormulaSelect frm = new frm_FormulaSelect(cboLine.Text))
            {
                frm.FormulaSelectEvent += code =>
                {
                    // Only a choice made in frm_FormulaSelect reloads and reports; closing that
                    // dialog without a choice changes nothing here.
                    frm.Close();
                    Changed();
                };
                frm.ShowDialog();
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                FormulaRecheckModel model = Selected();
                if (model != null && bFormulaRecheck.DelFormulaRecheckParams(model))
                    Changed();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnRecheck_Click(object sender, EventArgs e)
        {
            try
            {
                FormulaRecheckModel model = Selected();
                // The recipe is set to recheck for the line shown in cboLine; the grid is reloaded
                // only when the update returns true.
                if (model != null && bFormulaRecheck.UpdateRecheckState(cboLine.Text, model))
                    Changed();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private static DataGridViewColumn Column(string name, string header, bool visible = true)
        {
            // IsRecheck is shown as a check box; every other column is shown as text.
            DataGridViewColumn c = name == "IsRecheck" ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
            c.Name = c.DataPropertyName = name;
            c.HeaderText = header;
            c.Visible = visible;
            return c;
        }

        private void InitializeComponent()
        {
            this.cboLine = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(12, 12), Width = 80 };
            this.btnAdd = new Button { Text = "添加配方", Location = new System.Drawing.Point(110, 10), Width = 90 };
            this.btnDelete = new Button { Text = "删除", Location = new System.Drawing.Point(210, 10), Width = 90 };
            this.btnRecheck = new Button { Text = "设为复核", Location = new System.Drawing.Point(310, 10), Width = 90 };
            this.dgvParams = new DataGridView
            {
                Location = new System.Drawing.Point(12, 45), Size = new System.Drawing.Size(560, 300),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AutoGenerateColumns = false, ReadOnly = true, MultiSelect = false, AllowUserToAddRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = System.Drawing.Color.White
            };
            this.dgvParams.Columns.AddRange(new DataGridViewColumn[] {
                Column("id", "id", false), Column("FormulaGuid", "FormulaGuid", false), Column("FormulaCode", "配方编号"),
                Column("FormulaName", "配方名称"), Column("MaterialTotalWeight", "配方重量(g)"), Column("IsRecheck", "复核") });
            this.cboLine.Items.AddRange(new object[] { "A", "B" });
            this.cboLine.SelectedIndexChanged += (s, e) => BindParams();
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnRecheck.Click += new EventHandler(this.btnRecheck_Click);
            this.ClientSize = new System.Drawing.Size(584, 357);
            this.Controls.AddRange(new Control[] { this.cboLine, this.btnAdd, this.btnDelete, this.btnRecheck, this.dgvParams });
            this.Name = "frm_FormulaRecheckParamSet";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "飞方复核参数设定";
            this.Load += new EventHandler(this.frm_FormulaRecheckParamSet_Load);
        }
    }
}
