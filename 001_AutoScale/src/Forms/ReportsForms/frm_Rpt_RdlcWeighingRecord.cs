/*
 * Shows the weighing record report, where each material column of the supplied table becomes an
 * extra report column. On load, ModifyRdlc reads WeighingRecord.rdlc and uses SetRdlcColumn to
 * append the columns that follow EPN in the table, then a Total column. It then resizes Textbox7
 * to the summed width and pins the header row. GetRdlcStream hands the edited document to the
 * viewer, which is bound to dtRecords as the WeighingRecord data source with a title and four
 * fixed captions. Each appended data cell turns red when its column name appears in that row's EPN
 * value.
 */
using AutoScale.BLL;
using AutoScale.Model;

using Common;

using Microsoft.Reporting.WinForms;

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace AutoScale.Forms.ReportsForms
{
    /// <summary>
    /// 称量记录查询报表
    /// </summary>
    public class frm_Rpt_RdlcWeighingRecord : System.Windows.Forms.Form
    {
        /// <summary>
        /// The order of this table's columns decides which of them are added to the report.
        /// </summary>
        System.Data.DataTable dtRecords;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.ComponentModel.IContainer components = null;

        public frm_Rpt_RdlcWeighingRecord()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor sets dtRecords; the parameterless one leaves it null, so
        /// ModifyRdlc throws on load and the message box shows the error.
        /// </summary>
        public frm_Rpt_RdlcWeighingRecord(System.Data.DataTable dtrecords)
        {
            InitializeComponent();
            this.dtRecords = dtrecords;
        }

        private void frm_Rpt_RdlcWeighingRecord_Load(object sender, EventArgs e)
        {
            try
            {
                #region 加载报表控件所需的数据集和报表布局文件

                XmlDocument xmlDoc = ModifyRdlc();
                using (Stream stream = GetRdlcStream(xmlDoc))
                {
                    reportViewer1.LocalReport.DisplayName = this.Text;
                    reportViewer1.LocalReport.LoadReportDefinition(stream);

                    reportViewer1.LocalReport.DataSources.Clear();
                    // The name must match the data set name in the template, and the appended
                    // fields read this table's columns by name.
                    reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("WeighingRecord", dtRecords));

                    reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.Normal);
                    reportViewer1.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                    reportViewer1.ZoomPercent = 100;

                    // The title is followed by four captions given as literal Chinese text rather
                    // than looked up.
                    ReportParameter[] objReportPara = new ReportParameter[5];
                    ReportParameter objReportTitle = new ReportParameter("PTitle", this.Text);
                    objReportPara[0] = objReportTitle;

                    objReportPara[1] = new ReportParameter("WorkOrderNo", "工单编号");//工单编号
                    objReportPara[2] = new ReportParameter("FormulaCode", "配方编号");//配方编号
                    objReportPara[3] = new ReportParameter("Batch", "批次");//批次
                    objReportPara[4] = new ReportParameter("WeighTime", "称量时间");//称量时间

                    reportViewer1.LocalReport.SetParameters(objReportPara);
                    reportViewer1.RefreshReport();
                }
                #endregion
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 修改Rdlc
        /// </summary>
        /// <returns></returns>
        private XmlDocument ModifyRdlc()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Application.StartupPath + "/Forms/Reports/WeighingRecord.rdlc");
            // Columns after EPN are treated as material columns; when no column is named EPN,
            // index stays 4 and adding starts at the sixth column.
            int index = 4;
            for (int i = 0; i < dtRecords.Columns.Count; i++)
            {
                if (dtRecords.Columns[i].ColumnName == "EPN")
                {
                    index = i;
                    break;
                }
            }
            // For example, with columns WorkOrderNo, FormulaCode, Batch, WeighTime, EPN, M1, Total
            // and M2, EPN sits at 4, so M1 and M2 are appended as M1(g) and M2(g) while Total is
            // skipped here.
            for (int i = index + 1; i < dtRecords.Columns.Count; i++)
            {
                if (dtRecords.Columns[i].ColumnName != "Total")
                    this.SetRdlcColumn(xmlDoc, dtRecords.Columns[i].ColumnName, dtRecords.Columns[i].ColumnName + "(g)");
            }
            // Total is appended last whatever its position in the table, so it ends up as the
            // rightmost added column.
            this.SetRdlcColumn(xmlDoc, "Total", "合计(g)");

            // 修正表格列宽度
            double columns = 0;

            XmlNodeList columnsNodes = xmlDoc.GetElementsByTagName("TablixColumns");
            XmlNode n = null;
            for (int i = 0; i < columnsNodes.Count; i++)
            {
                n = columnsNodes[i];

            	// Here j starts at 0, so every column, the template's first included, counts
            	// toward the width, because no column is hidden in this report.
            	for (int j = 0; j < n.ChildNodes.Count; j++)
            	{
            		string width = n.ChildNodes[j].InnerText;
                    if(!string.IsNullOrEmpty(width))
                        columns += Convert.ToDouble(width.Replace("cm", ""));
            	}

            }

            XmlNodeList textBoxNodes = xmlDoc.GetElementsByTagName("Textbox");
            foreach (XmlNode item in textBoxNodes)
            {
                // Textbox7's sixth child node receives the total, so widths of 1.85889cm and
                // 1.85889cm give 3.71778cm; the null check skips a textbox with fewer children.
                if (item.Attributes["Name"].Value == "Textbox7" && item.ChildNodes[5] != null)
                {
                    item.ChildNodes[5].InnerText = columns + "cm";
                }
            }

            // 指定行内容重复
            XmlNodeList n2 = xmlDoc.GetElementsByTagName("TablixRowHierarchy");
            // FixedData and RepeatOnNewPage on the first row member keep the header in view while
            // scrolling and repeat it on each page.
            XmlElement FixedData = xmlDoc.CreateElement("FixedData", xmlDoc.DocumentElement.NamespaceURI);
            FixedData.InnerText = "true";
            n2.Item(0).FirstChild.FirstChild.AppendChild(FixedData);
            FixedData = xmlDoc.CreateElement("RepeatOnNewPage", xmlDoc.DocumentElement.NamespaceURI);
            FixedData.InnerText = "true";
            n2.Item(0).FirstChild.FirstChild.AppendChild(FixedData);

            return xmlDoc;
        }

        /// <summary>
        /// Appends a field, a table column, a column member and a header and data cell for colName,
        /// each a deep clone of the first of its kind, so new columns copy that width and styling.
        /// </summary>
        private void SetRdlcColumn(XmlDocument xmlDoc, string colName, string colTitle)
        {
            //<Field Name="Total">
            //    <DataField> Total </DataField>
            //  </Field>

            XmlNodeList fieldNodes = xmlDoc.GetElementsByTagName("Fields");
            XmlNode field = fieldNodes.Item(0).FirstChild.CloneNode(true);
            // The field's Name and DataField are both colName, so the table column must carry
            // exactly that name.
            field.Attributes["Name"].Value = colName;
            field.FirstChild.InnerText = colName;
            fieldNodes.Item(0).AppendChild(field);

            //<TablixColumns>
            //    <TablixColumn>
            //        <Width>1.85889cm</Width>

            XmlNodeList colNodes = xmlDoc.GetElementsByTagName("TablixColumns");
            XmlNode col = colNodes.Item(0).FirstChild;
            XmlNode col2 = col.CloneNode(true);
            colNodes.Item(0).AppendChild(col2);

            //< TablixColumnHierarchy >
            //   < TablixMembers >
            //     < TablixMember />

            XmlNodeList ch = xmlDoc.GetElementsByTagName("TablixColumnHierarchy");
            XmlNode m = ch.Item(0).FirstChild.FirstChild;
            XmlNode m2 = m.CloneNode(true);
            ch.Item(0).FirstChild.AppendChild(m2);

            //<TablixRows>
            //  <TablixRow>
            //    <Height>0.38964cm</Height>
            //    <TablixCells>
            //      <TablixCell>
            //        <CellContents>
            //          <Textbox Name="Textbox18">
            //            <CanGrow>true</CanGrow>
            //            <KeepTogether>true</KeepTogether>
            //            <Paragraphs>
            //              <Paragraph>
            //                <TextRuns>
            //                  <TextRun>
            //                    <Value>=Fields!Total.Value</Value>
            //                    <Style>
            //                      <FontSize>8pt</FontSize>
            //                    </Style>
            //                  </TextRun>
            //                </TextRuns>
            //                <Style>
            //                  <TextAlign>Right</TextAlign>
            //                </Style>
            //              </Paragraph>
            //            </Paragraphs>
            //            <rd:DefaultName>Textbox18</rd:DefaultName>
            //            <Style>
            //              <Border>
            //                <Color>Gainsboro</Color>
            //                <Style>Solid</Style>
            //              </Border>
            //              <BackgroundColor>White</BackgroundColor>
            //              <PaddingLeft>2pt</PaddingLeft>
            //              <PaddingRight>2pt</PaddingRight>
            //              <PaddingTop>2pt</PaddingTop>
            //              <PaddingBottom>2pt</PaddingBottom>
            //            </Style>
            //          </Textbox>
            //        </CellContents>
            //      </TablixCell>

            XmlNodeList trNodes = xmlDoc.GetElementsByTagName("TablixRows");
            XmlNode trHeader = trNodes.Item(0).FirstChild.ChildNodes[1];//头部
            XmlNode tr = trHeader.FirstChild;

            XmlNode tr2 = tr.CloneNode(true);
            XmlNode td2 = tr2.FirstChild.ChildNodes[0];
            // The header cell is named colName plus T so it stays distinct from the data cell
            // named colName; M1 gives M1T holding M1(g).
            td2.Attributes["Name"].Value = colName+"T";
            XmlNode paper = td2.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "Paragraphs").FirstOrDefault();
            paper.FirstChild.FirstChild.FirstChild.FirstChild.InnerText = colTitle;
            XmlNode defName = td2.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "rd:DefaultName").FirstOrDefault();
            string defaultKey = defName.InnerText = colName +"T";
            trHeader.AppendChild(tr2);

            //<TablixRow>
            //  <Height>0.38964cm</Height>
            //  <TablixCells>
            //    <TablixCell>
            //      <CellContents>
            //        <Textbox Name="Total">

            XmlNodeList dataNodes = xmlDoc.GetElementsByTagName("TablixRows");
            // The second TablixRow is the detail row, and its TablixCells child receives the data
            // cell.
            XmlNode dataTi = dataNodes.Item(0).ChildNodes[1].ChildNodes[1];
            XmlNode dataTr = dataTi.FirstChild;

            XmlNode dataTr2 = dataTr.CloneNode(true);
            XmlNode dataTd2 = dataTr2.FirstChild.ChildNodes[0];
            dataTd2.Attributes["Name"].Value = colName;

            XmlNode dataPaper = dataTd2.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "Paragraphs").FirstOrDefault();
            // The value expression reads the field of the same name, for example =Fields!M1.Value.
            dataPaper.FirstChild.FirstChild.FirstChild.FirstChild.InnerText = string.Format("=Fields!{0}.Value", colName);
            XmlElement dataColor = xmlDoc.CreateElement("Color", xmlDoc.DocumentElement.NamespaceURI);
            // The text is red when the row's EPN text contains the column name and black
            // otherwise; for M1 the test is Fields!EPN.Value.IndexOf("M1") >= 0, so EPN must be a
            // field in the template.
            dataColor.InnerText = string.Format("=IIf(Fields!EPN.Value.IndexOf(\"{0}\") >= 0, \"Red\", \"Black\")", colName);
            // Child 1 of the TextRun is its Style, which follows Value as in the sample above, so
            // only the text colour of this run changes.
            dataPaper.FirstChild.FirstChild.FirstChild.ChildNodes[1].AppendChild(dataColor);
            XmlNode dataDefName = dataTd2.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "rd:DefaultName").FirstOrDefault();
            string dataDefaultKey = dataDefName.InnerText = colName;
            dataTi.AppendChild(dataTr2);
        }

        private Stream GetRdlcStream(XmlDocument xmlDoc)
        {
            // The document is serialized into memory and rewound so the viewer reads it from the
            // start; the Load handler's using block disposes the stream.
            Stream stream = new MemoryStream();
            XmlSerializer serializer = new XmlSerializer(typeof(XmlDocument));
            serializer.Serialize(stream, xmlDoc);
            stream.Position = 0;
            return stream;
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
            this.reportViewer1.Size = new System.Drawing.Size(1014, 592);
            this.reportViewer1.TabIndex = 1;
            // 
            // frm_Rpt_RdlcWeighingRecord
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1014, 592);
            this.Controls.Add(this.reportViewer1);
            this.Name = "frm_Rpt_RdlcWeighingRecord";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "称量记录查询报表";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frm_Rpt_RdlcWeighingRecord_Load);
            this.ResumeLayout(false);

        }
    }
}
