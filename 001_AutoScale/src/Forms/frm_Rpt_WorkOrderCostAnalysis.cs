using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Forms.ReportsForms;
using System;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 工单成本分析: the materials a work order used, per bucket, printed through frm_Rpt_RdlcMaterialConsumption.
    /// </summary>
    public class frm_Rpt_WorkOrderCostAnalysis : FrmTemp
    {
        private B_Rpt_WeighingRecord bll = new B_Rpt_WeighingRecord();
        private TextBox txtWorkOrderNo;
        private Button btnSearch;
        private Button btnPrint;
        private DataGridView dgvRecord;

        public frm_Rpt_WorkOrderCostAnalysis()
        {
            InitializeComponent();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // This form has no Load handler, so the grid stays empty until the first search.
                dgvRecord.DataSource = bll.GetWordOrderCost(txtWorkOrderNo.Text.Trim());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            DataTable dt = dgvRecord.DataSource as DataTable;
            // Nothing is printed before a search or when the work order has no rows.
            if (dt == null || dt.Rows.Count == 0)
                return;
            using (frm_Rpt_RdlcMaterialConsumption frm = new frm_Rpt_RdlcMaterialConsumption(dt, null))
                frm.ShowDialog();
        }

        private void InitializeComponent()
        {
            this.txtWorkOrderNo = new TextBox { Width = 140 };
            this.btnSearch = new Button { Name = "btnSearch", Text = "查询" };
            this.btnPrint = new Button { Name = "btnPrint", Text = "打印" };
            this.dgvRecord = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblWorkOrderNo", Text = "工单编号", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtWorkOrderNo, this.btnSearch, this.btnPrint });
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.AddRange(new Control[] { this.dgvRecord, top });
            this.Name = "frm_Rpt_WorkOrderCostAnalysis";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "工单成本分析";
        }
    }
}
