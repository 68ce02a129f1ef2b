using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 批次报表: the work orders of a period (of one order or recipe), the completed batches of the chosen order,
    /// and the weighings of a batch in frm_ParamView (double click); the batches export as CSV.
    /// </summary>
    public class frm_Rpt_BatchReport : FrmTemp
    {
        private B_BatchReport bll = new B_BatchReport();
        private TextBox txtWorkOrderNo;
        private ComboBox cboFormula;
        private DateTimePicker dtpFrom;
        private DateTimePicker dtpTo;
        private Button btnSearch;
        private Button btnExport;
        private DataGridView dgvWorkOrder;
        private DataGridView dgvBatch;

        public frm_Rpt_BatchReport()
        {
            InitializeComponent();
        }

        private void frm_Rpt_BatchReport_Load(object sender, EventArgs e)
        {
            try
            {
                cboFormula.DataSource = bll.GetFormula();
                // No recipe is selected at first, so the first search sends an empty FormulaCode,
                // as it does whenever no recipe is chosen.
                cboFormula.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // The search still runs when the recipes could not be loaded.
            btnSearch_Click(sender, e);
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                ReportsModel rm = new ReportsModel();
                rm.WorkOrderNo = txtWorkOrderNo.Text.Trim();
                rm.FormulaCode = cboFormula.SelectedValue == null ? "" : cboFormula.SelectedValue.ToString();
                rm.DateFrom = dtpFrom.Value.ToString("yyyy-MM-dd");
                // The end is the last second of the to-date, so that whole day is included;
                // picking day D as the end gives "D 23:59:59".
                rm.DateTo = dtpTo.Value.ToString("yyyy-MM-dd 23:59:59");
                dgvWorkOrder.DataSource = bll.GetWorkOrder(rm);
                // The work order grid has just been rebound and its current row may have changed,
                // so the batches follow it.
                BindBatch();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private string SelectedWorkOrderNo()
        {
            DataGridViewRow row = dgvWorkOrder.CurrentRow;
            // Null when the work order grid has no current row, for example after a search that
            // found nothing.
            return row == null ? null : row.Cells["WorkOrderNo"].Value.ToString();
        }

        private void BindBatch()
        {
            try
            {
                string workOrderNo = SelectedWorkOrderNo();
                // Without a work order the batch grid is emptied rather than left showing the
                // previous order's batches.
                dgvBatch.DataSource = workOrderNo == null ? null : bll.GetCompletedBatch(new ReportsModel { WorkOrderNo = workOrderNo });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void dgvBatch_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (dgvBatch.CurrentRow == null)
                return;
            using (frm_ParamView frm = new frm_ParamView(dgvBatch.CurrentRow.Cells["WorkOrderNo"].Value.ToString(), Convert.ToInt32(dgvBatch.CurrentRow.Cells["Batch"].Value)))
            {
                // The batches are read again when the parameter view ends; the work order and
                // batch it reports are not used.
                frm.EndParamView += (wo, batch) => BindBatch();
                frm.ShowDialog();
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            // Export needs the batch grid bound to a table; an empty grid has no DataSource and
            // nothing happens.
            DataTable dt = dgvBatch.DataSource as DataTable;
            if (dt == null)
                return;
            using (SaveFileDialog sfd = new SaveFileDialog { Filter = "CSV|*.csv", FileName = SelectedWorkOrderNo() + ".csv" })
            {
                try
                {
                    // The success message appears only when Export returns true; a cancelled
                    // dialog shows nothing.
                    if (sfd.ShowDialog() == DialogResult.OK && bll.Export(sfd.FileName, dt))
                        MessageBox.Show("导出成功");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private static DataGridView Grid()
        {
            return new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
        }

        private void InitializeComponent()
        {
            this.txtWorkOrderNo = new TextBox { Width = 120 };
            this.cboFormula = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150, DisplayMember = "FormulaName", ValueMember = "FormulaCode" };
            this.dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.btnSearch = new Button { Name = "btnSearch", Text = "查询" };
            this.btnExport = new Button { Name = "btnExport", Text = "导出" };
            this.dgvWorkOrder = Grid();
            this.dgvBatch = Grid();
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(this.dgvWorkOrder);
            split.Panel2.Controls.Add(this.dgvBatch);
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblWorkOrderNo", Text = "工单编号", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtWorkOrderNo,
                new Label { Name = "lblFormula", Text = "配方", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.cboFormula,
                new Label { Name = "lblDate", Text = "日期", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.dtpFrom, this.dtpTo, this.btnSearch, this.btnExport });
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.btnExport.Click += new EventHandler(this.btnExport_Click);
            this.dgvWorkOrder.SelectionChanged += (s, e) => BindBatch();
            this.dgvBatch.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvBatch_CellDoubleClick);
            this.ClientSize = new System.Drawing.Size(800, 560);
            this.Controls.AddRange(new Control[] { split, top });
            this.Name = "frm_Rpt_BatchReport";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "批次报表";
            this.Load += new EventHandler(this.frm_Rpt_BatchReport_Load);
        }
    }
}
