using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 原料条码维护: the material barcodes (by barcode, material, unused only), a new barcode of a material with
    /// its weight and expiry, and the deletion of a barcode not yet used.
    /// </summary>
    public class frm_MaterialBarcode : FrmTemp
    {
        private B_MaterialBarcode bll = new B_MaterialBarcode();
        private TextBox txtBarcode;
        private ComboBox cboMaterial;
        private CheckBox chkOnlyNoUsed;
        private NumericUpDown numWeight;
        private DateTimePicker dtpExpiration;
        private Button btnSearch;
        private Button btnAdd;
        private Button btnDelete;
        private DataGridView dgvBarcode;

        public frm_MaterialBarcode()
        {
            InitializeComponent();
        }

        private void frm_MaterialBarcode_Load(object sender, EventArgs e)
        {
            try
            {
                cboMaterial.DataSource = bll.GetParts();
                // With no material selected, the first search sends an empty material number.
                cboMaterial.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // Runs outside the try, so the first search happens even if the materials failed to
            // load.
            btnSearch_Click(sender, e);
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                MaterialBarcodeModel mbm = new MaterialBarcodeModel();
                mbm.Barcode = txtBarcode.Text.Trim();
                mbm.MaterialNo = cboMaterial.SelectedValue == null ? "" : cboMaterial.SelectedValue.ToString();
                mbm.OnlyShowNoUsed = chkOnlyNoUsed.Checked;
                dgvBarcode.DataSource = bll.GetMaterialBarcodes(mbm);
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
                // A barcode and a material are required. The weight may be 0 (0 to 999999, three
                // decimals).
                if (txtBarcode.Text.Trim() == "" || cboMaterial.SelectedValue == null)
                    return;
                MaterialBarcodeModel mbm = new MaterialBarcodeModel();
                mbm.Barcode = txtBarcode.Text.Trim();
                mbm.MaterialNo = cboMaterial.SelectedValue.ToString();
                mbm.UnitBarcodeWeight = numWeight.Value;
                // Only the date is stored; the time of day is dropped.
                mbm.ExpirationDate = dtpExpiration.Value.Date;
                // An existing barcode is reported and not added again.
                if (bll.IsBarcodeExsiting(mbm))
                {
                    MessageBox.Show("条码" + mbm.Barcode + "已存在");
                    return;
                }
                bll.AddBarcode(mbm);
                // The list is re-queried with the filters now on screen.
                btnSearch_Click(sender, e);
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
                if (dgvBarcode.CurrentRow == null)
                    return;
                MaterialBarcodeModel mbm = new MaterialBarcodeModel { Barcode = dgvBarcode.CurrentRow.Cells["Barcode"].Value.ToString() };
                // A barcode already used is never deleted here.
                if (!bll.BarcodeCanBeDelete(mbm))
                {
                    MessageBox.Show("条码" + mbm.Barcode + "已使用，不能删除");
                    return;
                }
                bll.DeleteBarcode(mbm);
                btnSearch_Click(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.txtBarcode = new TextBox { Width = 150 };
            this.cboMaterial = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150, DisplayMember = "PartName", ValueMember = "PartNo" };
            this.chkOnlyNoUsed = new CheckBox { Name = "chkOnlyNoUsed", Text = "仅未使用", AutoSize = true };
            this.numWeight = new NumericUpDown { Width = 80, Maximum = 999999, DecimalPlaces = 3 };
            this.dtpExpiration = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100 };
            this.btnSearch = new Button { Name = "btnSearch", Text = "查询" };
            this.btnAdd = new Button { Name = "btnAdd", Text = "新增" };
            this.btnDelete = new Button { Name = "btnDelete", Text = "删除" };
            this.dgvBarcode = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 68 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblBarcode", Text = "条码", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtBarcode,
                new Label { Name = "lblMaterial", Text = "原料", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.cboMaterial, this.chkOnlyNoUsed, this.btnSearch,
                new Label { Name = "lblWeight", Text = "重量", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.numWeight,
                new Label { Name = "lblExpiration", Text = "有效期", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.dtpExpiration, this.btnAdd, this.btnDelete });
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.ClientSize = new System.Drawing.Size(860, 500);
            this.Controls.AddRange(new Control[] { this.dgvBarcode, top });
            this.Name = "frm_MaterialBarcode";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "原料条码维护";
            this.Load += new EventHandler(this.frm_MaterialBarcode_Load);
        }
    }
}
