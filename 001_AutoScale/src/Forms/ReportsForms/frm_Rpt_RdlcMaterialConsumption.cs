/*
 * Shows the material consumption report for a table whose columns are not fixed in advance. On
 * load, ModifyRdlc reads the MaterialConsumption.rdlc template and calls SetRdlcColumn once per
 * table column to add a field, a table column and a header and data cell. It then resizes
 * Textbox11 to the summed width, hides the template's first column and pins the header row.
 * GetRdlcStream hands the edited document to the viewer, which is then bound to the same table as
 * MaterialConsumptionE. ModifyRdlc must run before binding because it renames the table's columns
 * in place.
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
    /// 原料耗用查询报表
    /// </summary>
    public class frm_Rpt_RdlcMaterialConsumption : System.Windows.Forms.Form
    {
        /// <summary>
        /// These are the report's rows, and each of its columns becomes a report column; ModifyRdlc
        /// strips hyphens from the column names, so the caller's table is changed too.
        /// </summary>
        System.Data.DataTable dtOrderCost = null;
        System.Data.DataTable dtLang = null;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.ComponentModel.IContainer components = null;

        public frm_Rpt_RdlcMaterialConsumption()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Only this constructor supplies the data; with the parameterless one dtOrderCost stays
        /// null, ModifyRdlc throws on load and the message box shows the error.
        /// </summary>
        public frm_Rpt_RdlcMaterialConsumption(System.Data.DataTable pDtOrderCost, System.Data.DataTable pDtLang)
        {
            InitializeComponent();
            this.dtOrderCost = pDtOrderCost;
            this.dtLang = pDtLang;
        }

        private void frm_Rpt_RdlcMaterialConsumption_Load(object sender, EventArgs e)
        {
            try
            {
                #region 加载报表控件所需的数据集和报表布局文件

                // Editing comes before binding because it also renames dtOrderCost's columns, so
                // the field names written into the definition match the columns bound below.
                XmlDocument xmlDoc = ModifyRdlc(dtOrderCost);
                using (Stream stream = GetRdlcStream(xmlDoc))
                {
                    reportViewer1.LocalReport.DisplayName = this.Text;
                    reportViewer1.LocalReport.LoadReportDefinition(stream);

                    reportViewer1.LocalReport.DataSources.Clear();
                    // The name has to match the data set name declared in the report definition.
                    reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("MaterialConsumptionE", dtOrderCost));

                    reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.Normal);
                    reportViewer1.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                    reportViewer1.ZoomPercent = 100;

                    ReportParameter[] objReportPara = new ReportParameter[1];
                    ReportParameter objReportTitle = new ReportParameter("PTitle", this.Text);
                    objReportPara[0] = objReportTitle;

                    reportViewer1.LocalReport.SetParameters(objReportPara);
                    reportViewer1.RefreshReport();
                }
                #endregion
            }
            catch (System.Exception ex)
            {
                // Any failure in reading, editing, loading, binding or setting parameters is
                // reported by its message only.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        //  修改Rdlc
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private XmlDocument ModifyRdlc(System.Data.DataTable dt)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The template is read from the file on every load, so each edit starts from the
            // unmodified layout.
            xmlDoc.Load(Application.StartupPath + "/Forms/Reports/MaterialConsumption.rdlc");

            foreach (System.Data.DataColumn dc in dt.Columns)
            {
                // A hyphen inside =Fields!Name.Value would read as subtraction, so it is removed
                // first; a column named A-1 becomes A1 in both the table and the report.
                dc.ColumnName = dc.ColumnName.Replace("-", "");
                SetRdlcColumn(xmlDoc, dc.ColumnName, dc.Caption);
            }

            // 修正表格列宽度
            double columns = 0;

            // This sums the widths of all columns except the first child of each TablixColumns,
            // which is the column hidden below. Widths are text such as 1.19263cm, so the unit is
            // stripped and the rest parsed; two appended copies of 1.19263cm add up to 2.38526.
            XmlNodeList columnsNodes = xmlDoc.GetElementsByTagName("TablixColumns");
            XmlNode n = null;
            for (int i = 0; i < columnsNodes.Count; i++)
            {
                n = columnsNodes[i];

            	for (int j = 1; j < n.ChildNodes.Count; j++)
            	{
            		string width = n.ChildNodes[j].InnerText;
                    if(!string.IsNullOrEmpty(width))
                        columns += Convert.ToDouble(width.Replace("cm", ""));
            	}

            }

            XmlNodeList textBoxNodes = xmlDoc.GetElementsByTagName("Textbox");
            foreach (XmlNode item in textBoxNodes)
            {
                // Textbox11 gets the total, for example 2.38526cm, written into its sixth child
                // node; the null check skips a textbox that has fewer children.
                if (item.Attributes["Name"].Value == "Textbox11" && item.ChildNodes[5] != null)
                {
                    item.ChildNodes[5].InnerText = columns + "cm";
                }
            }

            // 禁用第一列
            XmlNodeList n1 = xmlDoc.GetElementsByTagName("TablixColumnHierarchy");
            // This is the first TablixMember of the column hierarchy, the member for the
            // template's own column. SetRdlcColumn cloned it before Visibility is added here, so
            // only this member is hidden.
            XmlNode _n2 = n1.Item(0).FirstChild.FirstChild;

            XmlElement Visibility = xmlDoc.CreateElement("Visibility", xmlDoc.DocumentElement.NamespaceURI);
            _n2.AppendChild(Visibility);
            XmlElement Hidden = xmlDoc.CreateElement("Hidden", xmlDoc.DocumentElement.NamespaceURI);
            // _n2.FirstChild is taken to be the Visibility element just appended, which holds only
            // while the template member is empty; Hidden then becomes its first child and is set
            // to true.
            _n2.FirstChild.AppendChild(Hidden);
            _n2.FirstChild.FirstChild.InnerText = "true";

            // 指定行内容重复
            XmlNodeList n2 = xmlDoc.GetElementsByTagName("TablixRowHierarchy");
            // FixedData and RepeatOnNewPage on the first row member keep the header row in view
            // while scrolling and repeat it on each page.
            XmlElement FixedData = xmlDoc.CreateElement("FixedData", xmlDoc.DocumentElement.NamespaceURI);
            FixedData.InnerText = "true";
            n2.Item(0).FirstChild.FirstChild.AppendChild(FixedData);
            FixedData = xmlDoc.CreateElement("RepeatOnNewPage", xmlDoc.DocumentElement.NamespaceURI);
            FixedData.InnerText = "true";
            n2.Item(0).FirstChild.FirstChild.AppendChild(FixedData);

            return xmlDoc;
        }

        /// <summary>
        /// Each part of the new column is a deep clone of the first node of its kind in the
        /// template, so every new column copies that column's width and styling.
        /// </summary>
        private void SetRdlcColumn(XmlDocument xmlDoc, string colName, string colTitle)
        {
            /*<Fields>
              <Field Name="checked">
                <DataField>checked</DataField>
              </Field>*/

            XmlNodeList fieldNodes = xmlDoc.GetElementsByTagName("Fields");
            // The copied Field gets colName as both its Name and its DataField, so it reads the
            // table column with exactly that name.
            XmlNode field = fieldNodes.Item(0).FirstChild.CloneNode(true);
            field.Attributes["Name"].Value = colName;
            field.FirstChild.InnerText = colName;
            fieldNodes.Item(0).AppendChild(field);

            /*<TablixColumns>
              <TablixColumn>
                <Width>1.19263cm</Width>
              </TablixColumn>*/
            XmlNodeList colNodes = xmlDoc.GetElementsByTagName("TablixColumns");
            XmlNode col = colNodes.Item(0).FirstChild;
            XmlNode col2 = col.CloneNode(true);
            colNodes.Item(0).AppendChild(col2);

            /*<TablixColumnHierarchy>
              <TablixMembers>
                <TablixMember />*/
            XmlNodeList ch = xmlDoc.GetElementsByTagName("TablixColumnHierarchy");
            XmlNode m = ch.Item(0).FirstChild.FirstChild;
            // Each column needs a matching member in the column hierarchy, so a copy of the first
            // member is added.
            XmlNode m2 = m.CloneNode(true);
            ch.Item(0).FirstChild.AppendChild(m2);

            /*<TablixRows>
              <TablixRow>
                <Height>0.39409cm</Height>
                <TablixCells>
                  <TablixCell>
                    <CellContents>
                      <Textbox Name="Textbox12">
                        <CanGrow>true</CanGrow>
                        <KeepTogether>true</KeepTogether>
                        <Paragraphs>
                          <Paragraph>
                            <TextRuns>
                              <TextRun>
                                <Value>=Fields!checked.Value</Value>
                                <Style>
                                  <FontSize>8pt</FontSize>
                                </Style>
                              </TextRun>
                            </TextRuns>
                            <Style>
                              <TextAlign>Right</TextAlign>
                            </Style>
                          </Paragraph>
                        </Paragraphs>
                        <rd:DefaultName>Textbox12</rd:DefaultName>
                        <Style>
                          <Border>
                            <Color>Gainsboro</Color>
                            <Style>Solid</Style>
                          </Border>
                          <BackgroundColor>White</BackgroundColor>
                          <PaddingLeft>2pt</PaddingLeft>
                          <PaddingRight>2pt</PaddingRight>
                          <PaddingTop>2pt</PaddingTop>
                          <PaddingBottom>2pt</PaddingBottom>
                        </Style>
                      </Textbox>
                    </CellContents>
                  </TablixCell>*/
            XmlNodeList trNodes = xmlDoc.GetElementsByTagName("TablixRows");
            // The first TablixRow is the header row, and its second child, after Height, is
            // TablixCells.
            XmlNode trHeader = trNodes.Item(0).FirstChild.ChildNodes[1];
            XmlNode tr = trHeader.FirstChild;

            XmlNode tr2 = tr.CloneNode(true);
            XmlNode td2 = tr2.FirstChild.ChildNodes[0];
            // Header textboxes get a T suffix because textbox names must be unique and the data
            // cell uses colName itself; column A1 gives header A1T and data cell A1.
            td2.Attributes["Name"].Value = colName + "T";
            XmlNode paper = td2.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "Paragraphs").FirstOrDefault();
            // The chain goes down through Paragraph, TextRuns and TextRun to Value, and the
            // caption is written there.
            paper.FirstChild.FirstChild.FirstChild.FirstChild.InnerText = colTitle;
            XmlNode defName = td2.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "rd:DefaultName").FirstOrDefault();
            string defaultKey = defName.InnerText = colName + "T";
            trHeader.AppendChild(tr2);
            /*<TablixRow>
              <Height>0.39409cm</Height>
              <TablixCells>
                <TablixCell>
                  <CellContents>
                    <Textbox Name="checked1">*/
            XmlNodeList dataNodes = xmlDoc.GetElementsByTagName("TablixRows");
            // The second TablixRow is the detail row, and its TablixCells child gets the new data
            // cell.
            XmlNode dataTi = dataNodes.Item(0).ChildNodes[1].ChildNodes[1];
            XmlNode dataTr = dataTi.FirstChild;

            XmlNode dataTr2 = dataTr.CloneNode(true);
            XmlNode dataTd2 = dataTr2.FirstChild.ChildNodes[0];
            dataTd2.Attributes["Name"].Value = colName;
            XmlNode dataPaper = dataTd2.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "Paragraphs").FirstOrDefault();
            dataPaper.FirstChild.FirstChild.FirstChild.FirstChild.InnerText = string.Format("=Fields!{0}.Value", colName);
            XmlNode dataDefName = dataTd2.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "rd:DefaultName").FirstOrDefault();
            string dataDefaultKey = dataDefName.InnerText = colName;
            dataTi.AppendChild(dataTr2);
        }

        private Stream GetRdlcStream(XmlDocument xmlDoc)
        {
            // The edited document is serialized into memory and the stream rewound so
            // LoadReportDefinition reads it from the start; the caller disposes the stream.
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
        /// Creates the ReportViewer that fills the form, maximizes the form and wires the Load
        /// handler that builds the report.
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
            this.reportViewer1.Size = new System.Drawing.Size(741, 396);
            this.reportViewer1.TabIndex = 1;
            // 
            // frm_Rpt_RdlcMaterialConsumption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(741, 396);
            this.Controls.Add(this.reportViewer1);
            this.Name = "frm_Rpt_RdlcMaterialConsumption";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "原料耗用查询报表";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frm_Rpt_RdlcMaterialConsumption_Load);
            this.ResumeLayout(false);

        }
    }
}
