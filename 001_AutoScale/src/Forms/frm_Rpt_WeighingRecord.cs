using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Forms.ReportsForms;
using System;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 称量记录查询: the weighings of a period, one row a batch and one column a material, printed through frm_Rpt_RdlcWeighingRecord.
    /// </summary>
    public class frm_Rpt_WeighingRecord : FrmTemp
    {
        private B_Rpt_WeighingRecord bll = new B_Rpt_WeighingRecord();
        private TextBox txtWorkOrderNo;
        private TextBox txtFormulaCode;
        private DateTimePicker dtpFrom;
        private DateTimePicker dtpTo;
        private Button btnSearch;
        private Button btnPrint;
        private DataGridView dgvRecord;

        public frm_Rpt_WeighingRecord()
        {
            InitializeComponent();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // The end is the to-date at 23:59:00, one minute before the next day, not
                // 23:59:59. Only the first table of the returned set is shown and printed.
                dgvRecord.DataSource = bll.GetWeighingRecord2(txtWorkOrderNo.Text.Trim(), dtpFrom.Value.Date, dtpTo.Value.Date.AddDays(1).AddMinutes(-1), txtFormulaCode.Text.Trim()).Tables[0];
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            DataTable dt = dgvRecord.DataSource as DataTable;
            // Nothing is printed before a search or when the search found no rows.
            if (dt == null || dt.Rows.Count == 0)
                return;
            using (frm_Rpt_RdlcWeighingRecord frm = new frm_Rpt_RdlcWeighingRecord(dt))
                frm.ShowDialog();
        }

        private void InitializeComponent()
        {
            this.txtWorkOrderNo = new TextBox { Width = 120 };
            this.txtFormulaCode = new TextBox { Width = 100 };
            this.dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.btnSearch = new Button { Name = "btnSearch", Text = "查询" };
            this.btnPrint = new Button { Name = "btnPrint", Text = "打印" };
            this.dgvRecord = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblWorkOrderNo", Text = "工单编号", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtWorkOrderNo, new Label { Name = "lblFormulaCode", Text = "配方编号", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtFormulaCode, new Label { Name = "lblDate", Text = "日期", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.dtpFrom, this.dtpTo, this.btnSearch, this.btnPrint });
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.AddRange(new Control[] { this.dgvRecord, top });
            this.Name = "frm_Rpt_WeighingRecord";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "称量记录查询";
            this.Load += new EventHandler(this.btnSearch_Click);
        }
    }
}
