/*
 * Converts between DataTables and XML files for three record kinds: settings rows, word-bank
 * entries grouped by FormName, and mapping entries grouped by CtrlName. Each writer projects rows
 * into fixed string fields, builds an XmlDocument and saves it over the given path. Each reader
 * loads a file with no resolver and selects elements under the document's last top-level node. It
 * then adds columns and rows to the table passed by ref, so that table must not already hold
 * columns with those names.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

namespace MultiLanguage.DAL
{
    public class D_Common
    {
        public String GetSettingsOptionValue(String pOption)
        {
            return "";
        }

        /// <summary>
        /// Writes one WordCode element per row under a MultiLanguage_Settings root and saves it to
        /// pFilePath, replacing any existing file. The table needs OptionName and OptionValue
        /// string columns and a last_updated_timestamp column holding DateTime values or DBNull,
        /// because Field&lt;DateTime?&gt; casts rather than parses.
        /// </summary>
        public void _SaveDtToXml(String pFilePath, System.Data.DataTable pDt)
        {
            var xmlDoc = new System.Xml.XmlDocument();
            var root = xmlDoc.CreateElement("MultiLanguage_Settings");
            xmlDoc.AppendChild(root);
            var static_var = new System.Collections.Generic.List<string>() { "OptionName", "OptionValue", "last_updated_timestamp" };
            // Each row is projected to three strings: null names and values become "", and a null
            // timestamp formats to "" because String.Format writes nothing for a null argument. In
            // the custom format, "/" and ":" are replaced by the current culture's date and time
            // separators.
            foreach (var row in pDt.AsEnumerable()
                                .Select(qq => new
                                {
                                    OptionName = qq.Field<string>("OptionName") ?? "",
                                    OptionValue = qq.Field<string>("OptionValue") ?? "",
                                    last_updated_timestamp = String.Format("{0:yyyy/MM/dd HH:mm:ss}", qq.Field<DateTime?>("last_updated_timestamp"))
                                }))
            {
                var WordCodeNode = xmlDoc.CreateElement("WordCode");
                // Reflection walks the anonymous type's properties and keeps those named in
                // static_var, which here matches all three. Each WordCode therefore gets three
                // attributes, in the order GetProperties returns them.
                foreach (var r in row.GetType().GetProperties())
                {
                    if (static_var.Contains(r.Name))
                    {
                        var attr = xmlDoc.CreateAttribute(r.Name);
                        // ToString cannot meet null here, since every projected property was
                        // already turned into a string above.
                        attr.Value = row.GetType().GetProperty(r.Name).GetValue(row, null).ToString();
                        WordCodeNode.Attributes.Append(attr);
                    }
                }

                root.AppendChild(WordCodeNode);
            }
            xmlDoc.Save(pFilePath);
        }

        /// <summary>
        /// Fills pDt from a file in the layout _SaveDtToXml writes, adding three string-typed
        /// columns first. pDt must be non-null and must not already have columns with these names,
        /// or Columns.Add throws.
        /// </summary>
        public void _ReadXmlToDt(String pFilePath, ref System.Data.DataTable pDt)
        {
            var xd = new XmlDocument();
            // With no resolver set, external DTDs and entities referenced by the file are not
            // fetched.
            xd.XmlResolver = null;

            xd.Load(pFilePath);

            XmlNode oNode;
            XmlNodeList oNodeList;
            // LastChild is the document's last top-level node, which is the root element only when
            // nothing such as a comment follows it.
            oNode = xd.LastChild;
            oNodeList = oNode.ChildNodes;
            pDt.Columns.Add("OptionName");
            pDt.Columns.Add("OptionValue");
            pDt.Columns.Add("last_updated_timestamp");
            // Every child node becomes a row, so the root should contain only elements. A missing
            // attribute is stored as "" rather than DBNull, so timestamps come back as strings.
            foreach (XmlNode mm in oNodeList)
            {
                DataRow dr = pDt.NewRow();
                dr["OptionName"] = mm.Attributes["OptionName"] != null ? mm.Attributes["OptionName"].Value : "";
                dr["OptionValue"] = mm.Attributes["OptionValue"] != null ? mm.Attributes["OptionValue"].Value : "";
                dr["last_updated_timestamp"] = mm.Attributes["last_updated_timestamp"] != null ? mm.Attributes["last_updated_timestamp"].Value : "";
                pDt.Rows.Add(dr);
            }

        }

        /// <summary>
        /// Flattens the Form/WordCode layout written by _WriteDtToXmlMultiWordBank back into one
        /// row per WordCode, adding six string columns to pDt first. The same non-null and
        /// no-duplicate-column rules as _ReadXmlToDt apply.
        /// </summary>
        public void _ReadXmlToDtMultiWordBank(String pFilePath, ref System.Data.DataTable pDt)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(pFilePath);
            // Each WordCode sits under the Form element that holds its FormName.
            System.Xml.XmlNodeList root = xmlDoc.LastChild.SelectNodes("Form/WordCode");
            pDt.Columns.Add("FormName");
            pDt.Columns.Add("CtrlType");
            pDt.Columns.Add("CtrlName");
            pDt.Columns.Add("Language");
            pDt.Columns.Add("Text");
            pDt.Columns.Add("Tip");
            foreach (XmlNode mm in root)
            {
                DataRow dr = pDt.NewRow();
                // FormName is copied from the parent Form to every row under it, undoing the
                // grouping done on write; any attribute missing on either element becomes "".
                dr["FormName"] = mm.ParentNode.Attributes["FormName"] != null ? mm.ParentNode.Attributes["FormName"].Value : "";
                dr["CtrlType"] = mm.Attributes["CtrlType"] != null ? mm.Attributes["CtrlType"].Value : "";
                dr["CtrlName"] = mm.Attributes["CtrlName"] != null ? mm.Attributes["CtrlName"].Value : "";
                dr["Language"] = mm.Attributes["Language"] != null ? mm.Attributes["Language"].Value : "";
                dr["Text"] = mm.Attributes["Text"] != null ? mm.Attributes["Text"].Value : "";
                dr["Tip"] = mm.Attributes["Tip"] != null ? mm.Attributes["Tip"].Value : "";
                pDt.Rows.Add(dr);
            }

        }

        public void _ReadXmlToDtMultiWordBank2(String pFilePath, ref System.Data.DataTable pDt)
        {
        }

        /// <summary>
        /// Reads the Mapping_CtrlName/WordCode layout into CtrlName, OldText and NewText columns,
        /// one row per WordCode. WordCode elements at any other depth are not selected.
        /// </summary>
        public void _ReadXmlToDtMultiMapping(String pFilePath, ref System.Data.DataTable pDt)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(pFilePath);
            System.Xml.XmlNodeList root = xmlDoc.LastChild.SelectNodes("Mapping_CtrlName/WordCode");
            pDt.Columns.Add("CtrlName");
            pDt.Columns.Add("OldText");
            pDt.Columns.Add("NewText");
            foreach (XmlNode mm in root)
            {
                DataRow dr = pDt.NewRow();
                // CtrlName is stored once on the parent element, so it is repeated into each row
                // read from that group.
                dr["CtrlName"] = mm.ParentNode.Attributes["CtrlName"] != null ? mm.ParentNode.Attributes["CtrlName"].Value : "";
                dr["OldText"] = mm.Attributes["OldText"] != null ? mm.Attributes["OldText"].Value : "";
                dr["NewText"] = mm.Attributes["NewText"] != null ? mm.Attributes["NewText"].Value : "";
                pDt.Rows.Add(dr);
            }

        }

        /// <summary>
        /// Groups rows by FormName and writes one Form element per distinct name, each holding one
        /// WordCode per row. The table needs all six columns typed as string, or
        /// Field&lt;string&gt; throws. For example, rows (FormA, btnOk), (FormB, lbl1), (FormA,
        /// btnNo) give FormA holding btnOk then btnNo, then FormB. This is because GroupBy keeps
        /// first-seen key order and row order within a group.
        /// </summary>
        public void _WriteDtToXmlMultiWordBank(String pFilePath, System.Data.DataTable pDt)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNode root = xmlDoc.CreateElement("MultiLanguage_WordBank");
            xmlDoc.AppendChild(root);
            var static_var = new System.Collections.Generic.List<string>() { "FormName", "CtrlType", "CtrlName",
            "Language", "Text", "Tip" };
            // FormName is left out of the WordCode attributes because it is stored once on the
            // Form element and restored from there on read.
            var params_var = static_var.Where(qq => qq != "FormName").ToList();

            // Null fields become "", so rows with a null FormName are grouped with rows whose
            // FormName is empty.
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
                    foreach (var r in wr.GetType().GetProperties())
                    {
                        // Only CtrlType, CtrlName, Language, Text and Tip become attributes; an
                        // empty string is still written as an empty attribute, not omitted.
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
            // Save overwrites pFilePath; a table with no rows yields a root element with no
            // children.
            xmlDoc.Save(pFilePath);
        }

        /// <summary>
        /// Builds the same Form/WordCode layout, with the same grouping and column rules, as
        /// _WriteDtToXmlMultiWordBank, so _ReadXmlToDtMultiWordBank can read its output.
        /// </summary>
        public void _WriteDtToXmlMultiWordBank2(String pFilePath, System.Data.DataTable pDt)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNode root = xmlDoc.CreateElement("MultiLanguage_WordBank");
            xmlDoc.AppendChild(root);
            var static_var = new System.Collections.Generic.List<string>() { "FormName", "CtrlType", "CtrlName",
            "Language", "Text", "Tip" };
            var params_var = static_var.Where(qq => qq != "FormName").ToList();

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
        /// Groups rows by CtrlName into Mapping_CtrlName elements, each holding one WordCode per
        /// row with OldText and NewText attributes; the table needs string columns CtrlName,
        /// OldText and NewText. Two rows for btnOk and one for lblName give two Mapping_CtrlName
        /// elements, the first with two WordCode children.
        /// </summary>
        public void _WriteDtToXmlMultiMapping(String pFilePath, System.Data.DataTable pDt)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNode root = xmlDoc.CreateElement("MultiLanguage_Mapping");
            xmlDoc.AppendChild(root);
            var static_var = new System.Collections.Generic.List<string>() { "CtrlName"
            ,"OldText",      "NewText"};
            // CtrlName is stored only on the group element, which is where
            // _ReadXmlToDtMultiMapping takes it from.
            var params_var = static_var.Where(qq => qq != "CtrlName").ToList();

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
    }
}
