/*
 * Shows the batch weighing trace report from the fixed WeighingBarcode.rdlc template, with no
 * layout edits. The Load handler binds the supplied table as the WeighingBarcodeE data source,
 * switches to print layout and sets nine parameters: the title plus eight column captions.
 */
using AutoScale.BLL;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;

using Common;

using Microsoft.Reporting.WinForms;

using System;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms.ReportsForms
{
    /// <summary>
    /// 批次称量追溯报表
    /// </summary>
    public class frm_Rpt_RdlcWeighingBarcode : FrmTemp1
    {
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        System.Data.DataTable dtWeighing = null;
        System.Data.DataTable dtLang = null;
        private System.ComponentModel.IContainer components = null;

        public frm_Rpt_RdlcWeighingBarcode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor sets dtWeighing; with the parameterless constructor it stays null.
        /// </summary>
        public frm_Rpt_RdlcWeighingBarcode(System.Data.DataTable pDtWeighing, System.Data.DataTable pDtLang)
        {
            InitializeComponent();
            this.dtWeighing = pDtWeighing;
            this.dtLang = pDtLang;
        }

        private void frm_Rpt_RdlcWeighingBarcode_Load(object sender, EventArgs e)
        {
            try
            {
                #region 加载报表控件所需的数据集和报表布局文件

                reportViewer1.LocalReport.DisplayName = this.Text;
                // Unlike the other two report forms, the definition is loaded straight from the
                // file without being edited.
                reportViewer1.LocalReport.ReportPath = Application.StartupPath + "/Forms/Reports/WeighingBarcode.rdlc";

                reportViewer1.LocalReport.DataSources.Clear();
                reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("WeighingBarcodeE", dtWeighing));

                reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);//DisplayMode.PrintLayout 默认纸张格式（如A4纸
                reportViewer1.ZoomMode = ZoomMode.Percent;// 百分比
                reportViewer1.ZoomPercent = 100;

                // There are nine slots: index 0 is the title and indexes 1 to 8 are column
                // captions, and each name must be a parameter the report declares.
                ReportParameter[] objReportPara = new ReportParameter[9];
                ReportParameter objReportTitle = new ReportParameter("PTitle", this.Text);
                objReportPara[0] = objReportTitle;

                // Each caption comes from GetLangName, which is given the parameter's key and a
                // Chinese default text.
                objReportPara[1] = new ReportParameter("WorkOrderNo", GetLangName("WorkOrderNo", "工单号"));//工单号
                objReportPara[2] = new ReportParameter("Batch", GetLangName("Batch", "批次"));//批次
                objReportPara[3] = new ReportParameter("BatchWeight", GetLangName("BatchWeight", "批次重量"));//批次重量
                objReportPara[4] = new ReportParameter("Barcode", GetLangName("Barcode", "批次条码"));//批次条码
                objReportPara[5] = new ReportParameter("MaterialNo", GetLangName("MaterialNo", "原料编号"));//原料编号
                objReportPara[6] = new ReportParameter("WeighingValue", GetLangName("WeighingValue", "称量重量"));//称量重量
                objReportPara[7] = new ReportParameter("MaterialBarcode", GetLangName("MaterialBarcode", "原料条码"));//原料条码
                objReportPara[8] = new ReportParameter("CreateTime", GetLangName("CreateTime", "称量时间"));//称量时间

                reportViewer1.LocalReport.SetParameters(objReportPara);
                reportViewer1.RefreshReport();
                #endregion
            }
            catch (System.Exception ex)
            {
                // Any failure in loading, binding or parameters is shown by its message only.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the docked ReportViewer, maximizes the form and wires the Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(870, 602);
            this.reportViewer1.TabIndex = 1;
            // 
            // frm_Rpt_RdlcWeighingBarcode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(870, 602);
            this.Controls.Add(this.reportViewer1);
            this.Name = "frm_Rpt_RdlcWeighingBarcode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "批次称量追溯报表";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frm_Rpt_RdlcWeighingBarcode_Load);
            this.ResumeLayout(false);

        }
    }
}
