using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 配方维护: the formulas (add, copy to a new code, verify, delete when no work order uses them or the setting
    /// AllowDeleteFormula allows it, set the group) and the entries of the chosen formula: a tank or manual
    /// material added with its weight, deleted, and the edited weights and weighing parameters saved.
    /// </summary>
    public class frm_Formula : FrmTemp
    {
        private B_Formula bll = new B_Formula();
        private TextBox txtFormulaCode;
        private TextBox txtFormulaName;
        private ComboBox cboGroup;
        private Button btnAdd;
        private Button btnCopy;
        private Button btnVerify;
        private Button btnDelete;
        private Button btnGroup;
        private DataGridView dgvFormula;
        private ComboBox cboMaterial;
        private NumericUpDown numWeight;
        private Button btnAddEntry;
        private Button btnDelEntry;
        private Button btnSaveEntry;
        private DataGridView dgvEntry;

        public frm_Formula()
        {
            InitializeComponent();
        }

        private void frm_Formula_Load(object sender, EventArgs e)
        {
            try
            {
                cboGroup.DataSource = bll.GetFormulaGroup(true);
                DataTable materials = new DataTable();
                materials.Columns.Add("MaterialNo");
                materials.Columns.Add("Text");
                materials.Columns.Add("IsManual", typeof(bool));
                foreach (DataRow dr in bll.GetTankAndMaterials().Rows)
                    materials.Rows.Add(dr["PartNo"], dr["BucketNo"] + " - " + dr["PartNo"], false);
                foreach (DataRow dr in bll.GetManualMaterials().Rows)
                    materials.Rows.Add(dr["MaterialNo"], GetLangName("lblManual", "手工") + " - " + dr["MaterialNo"] + " " + dr["MaterialName"], true);
                cboMaterial.DataSource = materials;
                // null picks no formula by GUID, so the grid's first row stays current.
                BindFormulas(null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Lists the formulas, the one of guid (or the first) chosen.
        /// </summary>
        private void BindFormulas(string guid)
        {
            dgvFormula.DataSource = bll.GetFormula();
            foreach (DataGridViewRow row in dgvFormula.Rows)
                if (guid != null && row.Cells["GUID"].Value.ToString() == guid)
                    dgvFormula.CurrentCell = row.Cells["FormulaCode"];
            // Called directly so the entries follow the current formula even when the selection
            // did not change during the rebind.
            BindEntries();
        }

        private FormulaModel Selected()
        {
            // No current row gives null, which every caller treats as nothing to do.
            if (dgvFormula.CurrentRow == null)
                return null;
            DataRowView row = (DataRowView)dgvFormula.CurrentRow.DataBoundItem;
            return new FormulaModel { GUID = row["GUID"].ToString(), FormulaCode = row["FormulaCode"].ToString(), FormulaName = row["FormulaName"].ToString(),
                FormulaVersion = row["FormulaVersion"] == DBNull.Value ? null : row["FormulaVersion"].ToString() };
        }

        private void BindEntries()
        {
            try
            {
                FormulaModel fm = Selected();
                // With no formula selected the entry grid is cleared.
                dgvEntry.DataSource = fm == null ? null : bll.GetFormulaEntryParam(new FormulaEntryParamModel { MFormulaGUID = fm.GUID });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The typed code and name, or null (with a message) when the code is empty or taken.
        /// </summary>
        private FormulaModel NewFormula()
        {
            FormulaModel fm = new FormulaModel { FormulaCode = txtFormulaCode.Text.Trim(), FormulaName = txtFormulaName.Text.Trim(), GroupNo = Convert.ToString(cboGroup.SelectedValue) };
            // An empty code is refused without a message; a code already taken gets one.
            if (fm.FormulaCode == "")
                return null;
            if (bll.isFormulaExisting(fm))
            {
                MessageBox.Show(GetLangName("msgExisting", "配方已存在") + ": " + fm.FormulaCode);
                return null;
            }
            return fm;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                FormulaModel fm = NewFormula();
                if (fm == null)
                    return;
                bll.AddFormula(fm);
                // Selects the new formula by the GUID fm holds after AddFormula. If that is still
                // null, the first row stays current.
                BindFormulas(fm.GUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            try
            {
                FormulaModel source = Selected();
                // NewFormula runs only when a source is selected, so there is no code check or
                // message without one.
                FormulaModel fm = source == null ? null : NewFormula();
                if (fm == null)
                    return;
                // The model carries the source's GUID together with the new code, name and group.
                fm.GUID = source.GUID;
                bll.CopyFormula(fm);
                BindFormulas(fm.GUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnVerify_Click(object sender, EventArgs e)
        {
            try
            {
                FormulaModel fm = Selected();
                if (fm == null)
                    return;
                bll.VerifyFormula(fm);
                BindFormulas(fm.GUID);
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
                FormulaModel fm = Selected();
                if (fm == null)
                    return;
                // With AllowDeleteFormula set, the in-use check is skipped and the formula is
                // deleted regardless.
                if (!Common.Mtd.AllowDeleteFormula && !bll.CanBeDeleteFormula(fm))
                {
                    MessageBox.Show(GetLangName("msgInUse", "配方已被工单使用，不能删除") + ": " + fm.FormulaCode);
                    return;
                }
                bll.DeleteFormula(fm);
                BindFormulas(null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnGroup_Click(object sender, EventArgs e)
        {
            try
            {
                FormulaModel fm = Selected();
                if (fm == null)
                    return;
                // The group comes from the same box that new formulas use.
                fm.GroupNo = Convert.ToString(cboGroup.SelectedValue);
                bll.UpdataFormulaGroup(fm);
                BindFormulas(fm.GUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnAddEntry_Click(object sender, EventArgs e)
        {
            try
            {
                FormulaModel fm = Selected();
                DataRowView material = cboMaterial.SelectedItem as DataRowView;
                if (fm == null || material == null)
                    return;
                // IsManual is typed bool in the list table, so this unboxing holds for every row.
                bool manual = (bool)material["IsManual"];
                // numWeight allows 0 to 999999 with three decimals, so a zero weight can be added.
                FormulaEntryParamModel fepm = new FormulaEntryParamModel { MFormulaGUID = fm.GUID, MaterialNo = material["MaterialNo"].ToString(), MaterialWeight = numWeight.Value };
                // A material may appear only once per formula.
                if (bll.IsExistFormulaEntry(fepm))
                {
                    MessageBox.Show(GetLangName("msgEntryExisting", "配方已有此原料") + ": " + fepm.MaterialNo);
                    return;
                }
                // The count limit applies only to tank materials. Manual materials are not checked
                // against it here.
                if (!manual && bll.IsOverFormulaEntryCount(fepm))
                {
                    MessageBox.Show(GetLangName("msgOverCount", "原料数已达料罐数"));
                    return;
                }
                bll.AddFormulaEntry(fepm, manual);
                BindFormulas(fm.GUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnDelEntry_Click(object sender, EventArgs e)
        {
            try
            {
                FormulaModel fm = Selected();
                if (fm == null || dgvEntry.CurrentRow == null)
                    return;
                DataRowView row = (DataRowView)dgvEntry.CurrentRow.DataBoundItem;
                // The entry is named by its id together with its formula and material.
                bll.DelFormulaEntry(new FormulaEntryParamModel { id = Convert.ToInt32(row["id"]), MFormulaGUID = fm.GUID, MaterialNo = row["MaterialNo"].ToString() });
                BindFormulas(fm.GUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private static decimal? Value(DataRow dr, string name)
        {
            // DBNull or empty text gives null; any other text is converted, and text that is not a
            // number throws.
            return dr[name] == DBNull.Value || dr[name].ToString() == "" ? (decimal?)null : Convert.ToDecimal(dr[name]);
        }

        /// <summary>
        /// Saves the edited entries only.
        /// </summary>
        private void btnSaveEntry_Click(object sender, EventArgs e)
        {
            try
            {
                FormulaModel fm = Selected();
                DataTable dt = dgvEntry.DataSource as DataTable;
                if (fm == null || dt == null)
                    return;
                // Commits the cell being edited so its row counts as Modified below.
                dgvEntry.EndEdit();
                List<FormulaEntryParamModel> ltUpd = new List<FormulaEntryParamModel>();
                foreach (DataRow dr in dt.Rows)
                    if (dr.RowState == DataRowState.Modified)
                        ltUpd.Add(new FormulaEntryParamModel { id = Convert.ToInt32(dr["id"]), MFormulaGUID = fm.GUID, MaterialNo = dr["MaterialNo"].ToString(),
                            MaterialWeight = Value(dr, "MaterialWeight") ?? 0, Speed1 = Value(dr, "Speed1"), Speed2 = Value(dr, "Speed2"), Speed3 = Value(dr, "Speed3"),
                            Inching = Value(dr, "Inching"), DropDiff = Value(dr, "DropDiff"), Tolerance = Value(dr, "Tolerance") });
                // Nothing edited: nothing is saved and the grids are not rebound.
                if (ltUpd.Count == 0)
                    return;
                bll.SaveFormulaEntryParam(ltUpd, fm);
                BindFormulas(fm.GUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void dgvEntry_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            foreach (DataGridViewColumn c in dgvEntry.Columns)
            {
                // id, MFormulaGUID and ParamID are hidden but kept, since delete and save read id.
                c.Visible = c.Name != "id" && c.Name != "MFormulaGUID" && c.Name != "ParamID";
                // Only the weight and the weighing parameters can be edited. The material column
                // stays read-only.
                c.ReadOnly = Array.IndexOf(new[] { "MaterialWeight", "Speed1", "Speed2", "Speed3", "Inching", "DropDiff", "Tolerance" }, c.Name) < 0;
            }
        }

        /// <summary>
        /// Shared grid settings: users cannot add or delete rows, and only one selection at a time
        /// is allowed.
        /// </summary>
        private static DataGridView Grid(string name)
        {
            return new DataGridView { Name = name, Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
        }

        /// <summary>
        /// SelectionChanged reloads the entries whenever the current formula changes. id and GUID
        /// are hidden in dgvFormula but kept, because BindFormulas and Selected read GUID.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtFormulaCode = new TextBox { Name = "txtFormulaCode", Width = 110 };
            this.txtFormulaName = new TextBox { Name = "txtFormulaName", Width = 150 };
            this.cboGroup = new ComboBox { Name = "cboGroup", DropDownStyle = ComboBoxStyle.DropDownList, Width = 90, DisplayMember = "GroupNo", ValueMember = "GroupNo" };
            this.btnAdd = new Button { Name = "btnAdd", Text = "新增" };
            this.btnCopy = new Button { Name = "btnCopy", Text = "复制" };
            this.btnVerify = new Button { Name = "btnVerify", Text = "审核" };
            this.btnDelete = new Button { Name = "btnDelete", Text = "删除" };
            this.btnGroup = new Button { Name = "btnGroup", Text = "设置配方组", AutoSize = true };
            this.dgvFormula = Grid("dgvFormula");
            this.dgvFormula.ReadOnly = true;
            this.dgvFormula.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.cboMaterial = new ComboBox { Name = "cboMaterial", DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, DisplayMember = "Text", ValueMember = "MaterialNo" };
            this.numWeight = new NumericUpDown { Name = "numWeight", Width = 90, Maximum = 999999, DecimalPlaces = 3 };
            this.btnAddEntry = new Button { Name = "btnAddEntry", Text = "新增原料", AutoSize = true };
            this.btnDelEntry = new Button { Name = "btnDelEntry", Text = "删除原料", AutoSize = true };
            this.btnSaveEntry = new Button { Name = "btnSaveEntry", Text = "保存", AutoSize = true };
            this.dgvEntry = Grid("dgvEntry");
            this.dgvEntry.SelectionMode = DataGridViewSelectionMode.CellSelect;
            FlowLayoutPanel topFormula = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            topFormula.Controls.AddRange(new Control[] { new Label { Name = "lblFormulaCode", Text = "配方编号", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtFormulaCode,
                new Label { Name = "lblFormulaName", Text = "配方名称", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtFormulaName,
                new Label { Name = "lblGroup", Text = "配方组", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.cboGroup,
                this.btnAdd, this.btnCopy, this.btnVerify, this.btnDelete, this.btnGroup });
            FlowLayoutPanel topEntry = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            topEntry.Controls.AddRange(new Control[] { new Label { Name = "lblMaterial", Text = "原料", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.cboMaterial,
                new Label { Name = "lblWeight", Text = "重量", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.numWeight, this.btnAddEntry, this.btnDelEntry, this.btnSaveEntry });
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.AddRange(new Control[] { this.dgvFormula, topFormula });
            split.Panel2.Controls.AddRange(new Control[] { this.dgvEntry, topEntry });
            this.dgvFormula.SelectionChanged += (s, e) => BindEntries();
            this.dgvFormula.DataBindingComplete += (s, e) => { foreach (string name in new[] { "id", "GUID" }) if (dgvFormula.Columns.Contains(name)) dgvFormula.Columns[name].Visible = false; };
            this.dgvEntry.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.dgvEntry_DataBindingComplete);
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnCopy.Click += new EventHandler(this.btnCopy_Click);
            this.btnVerify.Click += new EventHandler(this.btnVerify_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnGroup.Click += new EventHandler(this.btnGroup_Click);
            this.btnAddEntry.Click += new EventHandler(this.btnAddEntry_Click);
            this.btnDelEntry.Click += new EventHandler(this.btnDelEntry_Click);
            this.btnSaveEntry.Click += new EventHandler(this.btnSaveEntry_Click);
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(split);
            this.Name = "frm_Formula";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "配方维护";
            this.Load += new EventHandler(this.frm_Formula_Load);
        }
    }
}
