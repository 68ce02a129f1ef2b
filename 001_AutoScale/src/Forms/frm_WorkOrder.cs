using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 工单维护: today's and the open work orders (or those of a product and period), a new order of a recipe,
    /// and the deletion of an order not yet weighed.
    /// </summary>
    public class frm_WorkOrder : FrmTemp
    {
        private B_WorkOrder bll = new B_WorkOrder();
        private B_BatchReport bllFormula = new B_BatchReport();
        private TextBox txtProductNo;
        private DateTimePicker dtpFrom;
        private DateTimePicker dtpTo;
        private ComboBox cboFormula;
        private NumericUpDown numBatch;
        private NumericUpDown numWeight;
        private Button btnSearch;
        private Button btnAdd;
        private Button btnDelete;
        private DataGridView dgvWorkOrder;

        public frm_WorkOrder()
        {
            InitializeComponent();
        }

        private void frm_WorkOrder_Load(object sender, EventArgs e)
        {
            try
            {
                cboFormula.DataSource = bllFormula.GetFormula();
                // Load shows the default list (empty product, no period, last flag true). Add and
                // delete call it again, so it re-binds both the formula list and the grid.
                dgvWorkOrder.DataSource = bll.GetWorkOrder("", null, null, null, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the dates of the pickers are passed, and the last flag is false, unlike at
                // load.
                dgvWorkOrder.DataSource = bll.GetWorkOrder(txtProductNo.Text.Trim(), dtpFrom.Value.Date, dtpTo.Value.Date, null, false);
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
                // A formula and a product number are required. The batch count is at least 1 by
                // the control's Minimum, but the weight may be zero.
                if (cboFormula.SelectedValue == null || string.IsNullOrWhiteSpace(txtProductNo.Text))
                    return;
                WorkOrderModel wom = new WorkOrderModel();
                wom.FormDate = DateTime.Today.ToString("yyyy-MM-dd");
                wom.ProductNo = txtProductNo.Text.Trim();
                wom.FormulaGUID = cboFormula.SelectedValue.ToString();
                // The cast loses nothing, since numBatch has no decimal places and stays within 1
                // to 9999.
                wom.OrderBatchNum = (int)numBatch.Value;
                wom.OrderWeight = numWeight.Value;
                wom.LineID = "";
                bll.AddWorkOrder(wom);
                // The reload also re-binds the formula list, so the combo's selection goes back to
                // its first entry.
                frm_WorkOrder_Load(sender, e);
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
                if (dgvWorkOrder.CurrentRow == null)
                    return;
                string workOrderNo = dgvWorkOrder.CurrentRow.Cells["WorkOrderNo"].Value.ToString();
                // This is checked before asking, so an order already started is refused without a
                // prompt.
                if (!bll.CanBeDeleteWorkOrder(workOrderNo))
                {
                    MessageBox.Show("工单" + workOrderNo + "已开始生产，不能删除");
                    return;
                }
                if (MessageBox.Show("删除工单" + workOrderNo + "?", this.Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return;
                bll.DeleteWorkOrder(workOrderNo);
                frm_WorkOrder_Load(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.txtProductNo = new TextBox { Width = 110 };
            this.dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100 };
            this.dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100 };
            this.cboFormula = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140, DisplayMember = "FormulaCode", ValueMember = "GUID" };
            this.numBatch = new NumericUpDown { Width = 60, Minimum = 1, Maximum = 9999 };
            this.numWeight = new NumericUpDown { Width = 80, Maximum = 999999, DecimalPlaces = 3 };
            this.btnSearch = new Button { Name = "btnSearch", Text = "查询" };
            this.btnAdd = new Button { Name = "btnAdd", Text = "新增" };
            this.btnDelete = new Button { Name = "btnDelete", Text = "删除" };
            this.dgvWorkOrder = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 68 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblProductNo", Text = "产品编号", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtProductNo,
                new Label { Name = "lblDate", Text = "日期", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.dtpFrom, this.dtpTo, this.btnSearch,
                new Label { Name = "lblFormula", Text = "配方", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.cboFormula,
                new Label { Name = "lblBatch", Text = "批数", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.numBatch,
                new Label { Name = "lblWeight", Text = "重量", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.numWeight, this.btnAdd, this.btnDelete });
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.ClientSize = new System.Drawing.Size(860, 500);
            this.Controls.AddRange(new Control[] { this.dgvWorkOrder, top });
            this.Name = "frm_WorkOrder";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "工单维护";
            this.Load += new EventHandler(this.frm_WorkOrder_Load);
        }
    }
}
