using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using System;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 手动称量查询: the manual weighings of a period.
    /// </summary>
    public class frm_Rpt_ManualWeighingInquiry : FrmTemp
    {
        private B_Rpt_WeighingRecord bll = new B_Rpt_WeighingRecord();
        private DateTimePicker dtpFrom;
        private DateTimePicker dtpTo;
        private Button btnSearch;
        private DataGridView dgvRecord;

        public frm_Rpt_ManualWeighingInquiry()
        {
            InitializeComponent();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // The range runs from midnight of the from-date to 23:59:59 of the to-date. The
                // same handler runs on Load.
                dgvRecord.DataSource = bll.GetManualWeighingRecord(dtpFrom.Value.Date, dtpTo.Value.Date.AddDays(1).AddSeconds(-1));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.btnSearch = new Button { Name = "btnSearch", Text = "查询" };
            this.dgvRecord = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblDate", Text = "日期", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.dtpFrom, this.dtpTo, this.btnSearch });
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.AddRange(new Control[] { this.dgvRecord, top });
            this.Name = "frm_Rpt_ManualWeighingInquiry";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "手动称量查询";
            this.Load += new EventHandler(this.btnSearch_Click);
        }
    }
}
