/*
 * Reads and writes two XML layouts: word-bank entries as Form elements keyed by FormName holding
 * WordCode elements, and mapping entries as Mapping_CtrlName elements keyed by CtrlName. The
 * writers project each DataTable row to strings, group by the key, put the key once on the group
 * element and save over the given path. The readers load with no resolver and copy the key back
 * from the parent element into every row. GetMultiLanguageWords returns a new empty table for any
 * form name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Linq;
/// <summary>
/// 存取語言資料庫 (XML)
/// </summary>
namespace MultiLanguage.DAL
{
    public class D_WordBank_XML
    {
        /// <summary>
        /// Rows must come from a table with string columns FormName, CtrlType, CtrlName, Language,
        /// Text and Tip. A missing column or a non-string type makes Field&lt;string&gt; throw
        /// before anything is saved.
        /// </summary>
        public void _WriteDtToXmlMultiWordBank(String pFilePath, System.Data.DataTable pDt)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNode root = xmlDoc.CreateElement("MultiLanguage_WordBank");
            xmlDoc.AppendChild(root);
            var static_var = new System.Collections.Generic.List<string>() { "FormName", "CtrlType", "CtrlName",
            "Language", "Text", "Tip" };
            // Removing FormName leaves five per-entry attributes, because the key is written once
            // on the Form element.
            var params_var = static_var.Where(qq => qq != "FormName").ToList();

            // GroupBy keeps groups in first-seen key order and rows in table order. So rows (Main,
            // btnA), (Login, btnB), (Main, btnC) produce Main holding btnA and btnC, then Login
            // holding btnB. Null keys become "" and share one group.
            foreach (var row in pDt.AsEnumerable().Select(ww => new
            {
                FormName = ww.Field<string>("FormName") ?? "",
                CtrlType = ww.Field<string>("CtrlType") ?? "",
                CtrlName = ww.Field<string>("CtrlName") ?? "",
                Language = ww.Field<string>("Language") ?? "",
                Text = ww.Field<string>("Text") ?? "",
                Tip = ww.Field<string>("Tip") ?? ""
            })
            .GroupBy(ww => ww.FormName).Select(g => new { FormName = g.Key, val = g }))
            {
                var FormNode = xmlDoc.CreateElement("Form");

                var attr = xmlDoc.CreateAttribute("FormName");
                attr.Value = row.FormName;
                FormNode.Attributes.Append(attr);
                root.AppendChild(FormNode);

                foreach (var wr in row.val)
                {
                    var WordCodeNode = xmlDoc.CreateElement("WordCode");
                    // Attributes are picked by reflection over the anonymous type; every value is
                    // already a non-null string, so ToString below cannot fail.
                    foreach (var r in wr.GetType().GetProperties())
                    {
                        if (params_var.Contains(r.Name))
                        {
                            var attr2 = xmlDoc.CreateAttribute(r.Name);
                            attr2.Value = wr.GetType().GetProperty(r.Name).GetValue(wr, null).ToString();
                            WordCodeNode.Attributes.Append(attr2);
                        }
                    }

                    FormNode.AppendChild(WordCodeNode);
                }
            }
            // Save replaces any existing file; an empty table yields a bare MultiLanguage_WordBank
            // root.
            xmlDoc.Save(pFilePath);
        }

        /// <summary>
        /// Writes mapping rows grouped by CtrlName: one Mapping_CtrlName element per distinct name,
        /// carrying CtrlName, and one WordCode child per row with OldText and NewText. The table
        /// must have those three columns typed as string.
        /// </summary>
        public void _WriteDtToXmlMultiMapping(String pFilePath, System.Data.DataTable pDt)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNode root = xmlDoc.CreateElement("MultiLanguage_Mapping");
            xmlDoc.AppendChild(root);
            var static_var = new System.Collections.Generic.List<string>() { "CtrlName"
            ,"OldText",      "NewText"};
            var params_var = static_var.Where(qq => qq != "CtrlName").ToList();

            // Rows with a null CtrlName are coalesced to "" and grouped under a Mapping_CtrlName
            // whose CtrlName attribute is empty.
            foreach (var row in pDt.AsEnumerable().Select(ww => new
            {
                CtrlName = ww.Field<string>("CtrlName") ?? "",
                OldText = ww.Field<string>("OldText") ?? "",
                NewText = ww.Field<string>("NewText") ?? ""
            })
            .GroupBy(ww => ww.CtrlName).Select(g => new { CtrlName = g.Key, val = g }))
            {
                var FormNode = xmlDoc.CreateElement("Mapping_CtrlName");

                var attr = xmlDoc.CreateAttribute("CtrlName");
                attr.Value = row.CtrlName;
                FormNode.Attributes.Append(attr);
                root.AppendChild(FormNode);

                foreach (var wr in row.val)
                {
                    var WordCodeNode = xmlDoc.CreateElement("WordCode");
                    foreach (var r in wr.GetType().GetProperties())
                    {
                        if (params_var.Contains(r.Name))
                        {
                            var attr2 = xmlDoc.CreateAttribute(r.Name);
                            attr2.Value = wr.GetType().GetProperty(r.Name).GetValue(wr, null).ToString();
                            WordCodeNode.Attributes.Append(attr2);
                        }
                    }

                    FormNode.AppendChild(WordCodeNode);
                }
            }
            xmlDoc.Save(pFilePath);
        }

        /// <summary>
        /// Adds six string columns to pDt, then one row per WordCode found directly under a Form
        /// child of the document's last top-level node. pDt must be non-null and free of these
        /// column names, or Columns.Add throws.
        /// </summary>
        public void _ReadXmlToDtMultiWordBank(String pFilePath, ref System.Data.DataTable pDt)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Clearing the resolver stops the load from fetching external DTDs or entities named
            // in the file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(pFilePath);
            // Only Form/WordCode paths relative to LastChild are matched, so the root must be the
            // last top-level node and entries elsewhere are ignored.
            XmlNodeList root = xmlDoc.LastChild.SelectNodes("Form/WordCode");
            pDt.Columns.Add("FormName");
            pDt.Columns.Add("CtrlType");
            pDt.Columns.Add("CtrlName");
            pDt.Columns.Add("Language");
            pDt.Columns.Add("Text");
            pDt.Columns.Add("Tip");
            foreach (XmlNode mm in root)
            {
                DataRow dr = pDt.NewRow();
                // FormName comes from the enclosing Form element; a missing attribute reads as "".
                dr["FormName"] = mm.ParentNode.Attributes["FormName"] != null ? mm.ParentNode.Attributes["FormName"].Value : "";
                // Each missing attribute on the WordCode element is likewise stored as "" rather
                // than DBNull.
                dr["CtrlType"] = mm.Attributes["CtrlType"] != null ? mm.Attributes["CtrlType"].Value : "";
                dr["CtrlName"] = mm.Attributes["CtrlName"] != null ? mm.Attributes["CtrlName"].Value : "";
                dr["Language"] = mm.Attributes["Language"] != null ? mm.Attributes["Language"].Value : "";
                dr["Text"] = mm.Attributes["Text"] != null ? mm.Attributes["Text"].Value : "";
                dr["Tip"] = mm.Attributes["Tip"] != null ? mm.Attributes["Tip"].Value : "";
                pDt.Rows.Add(dr);
            }

        }
        /// <summary>
        /// Reads the layout _WriteDtToXmlMultiMapping writes into CtrlName, OldText and NewText
        /// string columns, one row per WordCode. The same pDt rules as _ReadXmlToDtMultiWordBank
        /// apply.
        /// </summary>
        public void _ReadXmlToDtMultiMapping(String pFilePath, ref System.Data.DataTable pDt)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(pFilePath);
            // Each WordCode sits under the Mapping_CtrlName element that holds its CtrlName.
            XmlNodeList root = xmlDoc.LastChild.SelectNodes("Mapping_CtrlName/WordCode");
            pDt.Columns.Add("CtrlName");
            pDt.Columns.Add("OldText");
            pDt.Columns.Add("NewText");
            foreach (XmlNode mm in root)
            {
                DataRow dr = pDt.NewRow();
                // CtrlName is read from the parent Mapping_CtrlName, so every row from one group
                // gets the same value, or "" if that attribute is missing.
                dr["CtrlName"] = mm.ParentNode.Attributes["CtrlName"] != null ? mm.ParentNode.Attributes["CtrlName"].Value : "";
                dr["OldText"] = mm.Attributes["OldText"] != null ? mm.Attributes["OldText"].Value : "";
                dr["NewText"] = mm.Attributes["NewText"] != null ? mm.Attributes["NewText"].Value : "";
                pDt.Rows.Add(dr);
            }

        }

        protected void _SaveDtToXml(String pFilePath, System.Data.DataTable pDt)
        {
        }



        protected void _ReadXmlToDt(String pFilePath, ref System.Data.DataTable pDt)
        {
        }

        /// <summary>
        /// 指定表單, 取得多語言詞庫
        /// </summary>
        /// <param name="FormName"></param>
        /// <returns></returns>
        public DataTable GetMultiLanguageWords(String FormName)
        {
            return new DataTable();
        }
    }
}
