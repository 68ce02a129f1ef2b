using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 手动选择配方: opened when the PLC asks for a formula to be chosen by hand. The formula's entries are
    /// shown with their bucket and weighing parameters; OK raises FormulaChoosed with the chosen entry.
    /// </summary>
    public class frm_ManualChooseFormula : FrmTemp
    {
        public delegate void PopEventArgs(FormulaParameterModel model);
        public event PopEventArgs FormulaChoosed;

        private B_Formula bll = new B_Formula();
        /// <summary>This machine's buckets (BucketNo, PartNo): an entry's bucket is the one holding its material.</summary>
        private DataTable dtBuckets;
        private ComboBox cboFormula;
        private DataGridView dgvFormula;
        private Button btnOK;

        public frm_ManualChooseFormula()
        {
            InitializeComponent();
        }

        private void frm_ManualChooseFormula_Load(object sender, EventArgs e)
        {
            try
            {
                // Buckets are loaded before the combo's DataSource is set, because binding fires
                // SelectedIndexChanged. DisplayMember and ValueMember come first so that
                // SelectedValue is already the GUID at that first event.
                dtBuckets = new B_MaterialAndBucket().GetBucketParts();
                cboFormula.DisplayMember = "FormulaCode";
                cboFormula.ValueMember = "GUID";
                cboFormula.DataSource = bll.GetFormula2();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Shows the chosen formula's entries with their parameters on this machine and their buckets.
        /// </summary>
        private void cboFormula_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Skips the events raised while binding or after a failed load; without buckets,
                // the BucketNo column could not be filled.
                if (dtBuckets == null || cboFormula.SelectedValue == null)
                    return;
                DataTable dt = bll.GetFormulaEntryParam(new FormulaEntryParamModel { MFormulaGUID = cboFormula.SelectedValue.ToString() });
                // Entries whose material is in no bucket keep BucketNo as DBNull, which gives ""
                // in btnOK_Click.
                dt.Columns.Add("BucketNo");
                foreach (DataRow dr in dt.Rows)
                {
                    // Quotes are doubled for the Select filter syntax, so a material number O'1
                    // becomes 'O''1'. If several buckets hold the material, the first match is
                    // used.
                    DataRow[] buckets = dtBuckets.Select("PartNo='" + dr["MaterialNo"].ToString().Replace("'", "''") + "'");
                    if (buckets.Length > 0)
                        dr["BucketNo"] = buckets[0]["BucketNo"];
                }
                dgvFormula.DataSource = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>An entry without a parameter row on this machine has its parameters at 0.</summary>
        private static decimal Value(DataRowView row, string name)
        {
            return row[name] == DBNull.Value ? 0 : Convert.ToDecimal(row[name]);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvFormula.CurrentRow == null)
                    return;
                DataRowView row = (DataRowView)dgvFormula.CurrentRow.DataBoundItem;
                FormulaParameterModel model = new FormulaParameterModel();
                // Value returns a decimal, so the ID is cast; it is 0 when the entry has no
                // parameter row on this machine.
                model.ParamID = (int)Value(row, "ParamID");
                // The combo shows FormulaCode, so its text is the chosen formula's code.
                model.FormulaCode = cboFormula.Text;
                model.BucketNo = row["BucketNo"].ToString();
                model.MaterialNo = row["MaterialNo"].ToString();
                model.MaterialWeight = Value(row, "MaterialWeight");
                model.Speed1 = Value(row, "Speed1");
                model.Speed2 = Value(row, "Speed2");
                model.Speed3 = Value(row, "Speed3");
                model.Inching = Value(row, "Inching");
                model.DropDiff = Value(row, "DropDiff");
                model.Tolerance = Value(row, "Tolerance");
                // The handler runs while this form is still open; the form then closes with OK.
                if (FormulaChoosed != null)
                    FormulaChoosed(model);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.cboFormula = new ComboBox { Name = "cboFormula", Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            this.dgvFormula = new DataGridView { Name = "dgvFormula", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                RowHeadersVisible = false, MultiSelect = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = System.Drawing.Color.White };
            this.btnOK = new Button { Name = "btnOK", Text = "确定", Dock = DockStyle.Bottom };
            this.cboFormula.SelectedIndexChanged += new EventHandler(this.cboFormula_SelectedIndexChanged);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.ClientSize = new System.Drawing.Size(800, 400);
            this.Controls.AddRange(new Control[] { this.dgvFormula, this.cboFormula, this.btnOK });
            this.Name = "frm_ManualChooseFormula";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "手动选择配方";
            this.Load += new EventHandler(this.frm_ManualChooseFormula_Load);
        }
    }
}
