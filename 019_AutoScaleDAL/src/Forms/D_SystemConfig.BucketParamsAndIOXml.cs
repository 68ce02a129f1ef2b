/*
 * Reads and saves the per-channel bucket parameters in t_BAS_MachineParameter, and keeps an XML
 * file of IOGroup and Address elements in step with DataTables and DataGridView rows. Values are
 * multiplied by 1000 on the way out of the database and divided by 1000 on the way back in. The
 * static settings Common.Mtd.CommType and FunctionType pick the columns and attributes used: with
 * CommType 0, Address nodes carry IOAddress, and otherwise they carry ClientHandle.
 * WriteDtToXml(DataTable) sends each request to one of three paths: CreateFileAndRoot when the
 * file is absent, WriteDtToXml2 when the group is absent, and CreateAddressNode for handles or
 * addresses not yet stored. UpdateXml and the DataGridView overload of WriteDtToXml write grid
 * values into IOValue attributes, and ReadXmlTodgv copies them back into the grid; each method
 * loads the file itself and saves its own changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using System.Text;
using AutoScale.dbHelper;
using AutoScale.Model;
using System.Xml;
using System.IO;
using Common;
using System.Linq;
using System.Configuration;

namespace AutoScale.DAL.Forms
{
    public partial class D_SystemConfig
    {
        /// <summary>
        /// 查询铲斗参数设置表
        /// </summary>       
        public DataTable GetBucketParamSetting()
        {
            // The catch blocks in this class only rethrow with a bare throw, which keeps the
            // original stack trace; callers see the exception from the database or XML call
            // unchanged.
            try
            {
                StringBuilder strbSql = new StringBuilder();
                // Each value column is multiplied by 1000 for display, so a stored 0.25 reaches
                // the grid as 250; SaveBucketParamSetting divides by the same 1000 to write it
                // back. The row id is aliased as pid.
                strbSql.AppendLine(" select id pid, Speed2*1000 Speed2,Speed3*1000 Speed3,Inching*1000 Inching,DropDiff*1000 DropDiff,Tolerance*1000 Tolerance, ChannelNo ");
                strbSql.AppendLine(" from t_BAS_MachineParameter ");
                strbSql.AppendLine(" where ChannelNo like 'NO.%' ");
                // Only channels named like 'NO.%' are read, and their last two characters are cast
                // to a number and compared with MachineType: 'NO.03' gives 3 and is kept when
                // MachineType is 3 or more. If a matching ChannelNo does not end in two digits,
                // the CAST makes the query fail.
                strbSql.AppendFormat(" and CAST(RIGHT(ChannelNo,2) AS INT)<= {0} ", Common.Mtd.MachineType);
                strbSql.AppendFormat(" and  MachineID={0}", Common.Mtd.MachineID);


                DB db = new DB();
                return db.ExecuteDataTable(strbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存铲斗参数设置表
        /// </summary>
        /// <param name="ltMpm">铲参数设置</param>
        public void SaveBucketParamSetting(List<MachineParametersModel> ltMpm)
        {
            // This is the divisor that undoes the ×1000 scaling applied in GetBucketParamSetting.
            int intTsMillisecond = 1000;
            try
            {
                List<string> ltSql = new List<string>();
                StringBuilder strbSql = new StringBuilder();
                foreach (MachineParametersModel m in ltMpm)
                {
                    // One UPDATE is built per model and keyed by its id. The builder is cleared
                    // after each statement is copied into ltSql, so the statements never run
                    // together.
                    strbSql.AppendFormat("update t_BAS_MachineParameter set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4} where id={5}",
                        m.Speed2 / intTsMillisecond, m.Speed3 / intTsMillisecond, m.Inching / intTsMillisecond, m.DropDiff / intTsMillisecond, m.Tolerance / intTsMillisecond, m.id);
                    ltSql.Add(strbSql.ToString());
                    strbSql.Clear();
                }
                DB db = new DB();
                // All the statements go to ExecuteSqlTran in a single call; an empty list builds
                // no statements.
                db.ExecuteSqlTran(ltSql);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 写DataTable中的数据到Xml中
        /// </summary>
        /// <param name="IOGroup">IO设备类型</param>
        /// <param name="Description">IO设备描述</param>
        /// <param name="pDt">需要写入的Xml的DataTable</param>
        /// <param name="pFilePath">Xml文件地址</param>
        public void WriteDtToXml(string IOGroup, string Description, string pFilePath, DataTable pDt)
        {
            try
            {
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(pFilePath);
                    List<string> ltIOGroup = new List<string>();
                    // Every IOGroup name in the file is collected while looping, even when
                    // CommType is 0, because the check for whether the group exists comes only
                    // after the loop. An IOGroup element without a Name attribute throws here.
                    XmlNodeList List = xmlDoc.GetElementsByTagName("IOGroup");
                    foreach (XmlNode Node in List)
                    {
                        ltIOGroup.Add(Node.Attributes["Name"].Value);
                        if (Common.Mtd.CommType != 0)
                        {
                            if (Node.Attributes["Name"].Value == IOGroup)
                            {
                                // Only the Address children of the group whose name matches are
                                // scanned. Address nodes without a ClientHandle attribute are
                                // skipped, not treated as empty.
                                XmlNodeList ltAddress = ((XmlElement)Node).GetElementsByTagName("Address");
                                List<string> ltClientHandle = new List<string>();
                                foreach (XmlNode Address in ltAddress)
                                {
                                    if (Address.Attributes["ClientHandle"] != null)
                                        ltClientHandle.Add(Address.Attributes["ClientHandle"].Value);
                                }

                                for (int i = 0; i < pDt.Rows.Count; i++)
                                {
                                    string clientHandle = string.Empty;
                                    // When FunctionType is 0 and CommType is 1, the handle is read
                                    // from column 2 of the row; in every other case it comes from
                                    // column 0.
                                    if (Common.Mtd.FunctionType == 0 && Common.Mtd.CommType == 1)
                                    {
                                        clientHandle = pDt.Rows[i][2].ToString();
                                    }
                                    else
                                    {
                                        clientHandle = pDt.Rows[i][0].ToString();
                                    }
                                    // Only handles not already in the group are passed to
                                    // CreateAddressNode, so calling this again with the same table
                                    // adds nothing for them.
                                    if (!ltClientHandle.Contains(clientHandle))
                                    {
                                        CreateAddressNode(IOGroup, pFilePath, pDt, clientHandle);
                                    }
                                }
                            }
                        }
                    }
                    if (ltIOGroup.Contains(IOGroup))
                    {
                        // In CommType 1, a second pass also compares column 2 against the
                        // IOAddress values of every Address node in the file, not only those in
                        // this group, and calls CreateAddressNode for each value not found.
                        if (Common.Mtd.CommType == 1)
                        {
                            List<string> ltAddressM = new List<string>();
                            XmlNodeList ltNodeM = xmlDoc.GetElementsByTagName("Address");
                            foreach (XmlNode NodeM in ltNodeM)
                            {
                                if (NodeM.Attributes["IOAddress"] != null)
                                    ltAddressM.Add(NodeM.Attributes["IOAddress"].Value);

                            }
                            for (int i = 0; i < pDt.Rows.Count; i++)
                            {
                                string sIOAddressM = pDt.Rows[i][2].ToString();
                                if (!ltAddressM.Contains(sIOAddressM))
                                {
                                    CreateAddressNode(IOGroup, pFilePath, pDt, sIOAddressM);
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        // The file exists but has no group with this name, so WriteDtToXml2
                        // appends the new group to the existing root.
                        WriteDtToXml2(IOGroup, Description, pFilePath, pDt);
                    }
                }
                else
                {
                    // With no file yet, CreateFileAndRoot writes the whole document from the
                    // table.
                    CreateFileAndRoot(IOGroup, Description, pFilePath, pDt);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 创建Xml文件和根节点，创建Address节点
        /// </summary>
        /// <param name="IOGroup">IO设备类型</param>
        /// <param name="Description">IO设备描述</param>
        /// <param name="pFilePath">Xml文件地址</param>
        /// <param name="pDt">需要写入Xml的DataTable</param>
        public void CreateFileAndRoot(string IOGroup, string Description, string pFilePath, DataTable pDt)
        {
            try
            {
                // IOValue lives outside the per-row lambdas. A row whose value is null therefore
                // reuses the last parsed value, or 0 if no row before it had one.
                decimal IOValue = 0;
                // A null or empty table returns early, so no directory or file is created.
                if (pDt == null || pDt.Rows.Count < 1)
                {
                    return;
                }
                string path = Path.GetDirectoryName(pFilePath);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (Directory.Exists(path))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode xmldecl;
                    xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(xmldecl);
                    XmlNode root;
                    root = xmlDoc.CreateElement("Root");
                    xmlDoc.AppendChild(root);
                     if(Common.Mtd.CommType==0)
                     {
                         // In CommType 0 the rows are sorted by IOGroup and then IOName, then
                         // grouped by the IOGroup column. One IOGroup element is made per distinct
                         // group value; its Name comes from the data, not from the IOGroup
                         // parameter, and every group gets the same Description.
                         var result = from r in pDt.AsEnumerable()
                                      orderby r.Field<string>("IOGroup")
                                      ,r.Field<string>("IOName")
                                      group r by r.Field<string>("IOGroup") into g
                                      select g;
                         result.ToList().ForEach(q =>
                         {
                             XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                             ((XmlElement)FormNode).SetAttribute("Name", q.First().Field<string>("IOGroup"));
                             ((XmlElement)FormNode).SetAttribute("Description", Description);                             
                             q.ToList().ForEach(qq =>
                             {
                                 XmlNode AddressNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                                 ((XmlElement)AddressNode).SetAttribute("IOName", qq.Field<string>("IOName"));
                                 ((XmlElement)AddressNode).SetAttribute("IOAddress", qq.Field<string>("IOAddress"));
                                 // Convert.ToDecimal parses with the current culture and throws on
                                 // text that is not a number. The "0.###" format keeps up to three
                                 // decimals, so 1.23456 is written as "1.235" and 2 as "2".
                                 if (qq.Field<string>("IOValue") != null)
                                     IOValue = Convert.ToDecimal(qq.Field<string>("IOValue"));
                                 ((XmlElement)AddressNode).SetAttribute("IOValue", IOValue.ToString("0.###"));
                                 FormNode.AppendChild(AddressNode);
                             });
                             root.AppendChild(FormNode);
                             
                         });
                     }
                     else
                     {
                         // In the other modes a single IOGroup named by the parameter is built.
                         // Rows are grouped by ClientHandle, and only the first row of each handle
                         // is written, so duplicate handles collapse to one Address.
                         var result = from r in pDt.AsEnumerable()
                                      group r by r.Field<string>("ClientHandle") into g
                                      select g;
                         XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                         ((XmlElement)FormNode).SetAttribute("Name", IOGroup);
                         ((XmlElement)FormNode).SetAttribute("Description", Description);
                         result.ToList().ForEach(q =>
                         {
                             XmlNode AddressNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                             // When FunctionType is 0 and CommType is 1, IOName is taken from the
                             // ShowMassage column; otherwise it comes from Name.
                             if (Common.Mtd.FunctionType == 0 && Common.Mtd.CommType == 1)
                             {
                                 ((XmlElement)AddressNode).SetAttribute("IOName", q.First().Field<string>("ShowMassage"));
                             }
                             else
                             {
                                 ((XmlElement)AddressNode).SetAttribute("IOName", q.First().Field<string>("Name"));
                             }
                             ((XmlElement)AddressNode).SetAttribute("ClientHandle", q.First().Field<string>("ClientHandle"));
                             if (q.First().Field<string>("Value") != null)
                                 IOValue = Convert.ToDecimal(q.First().Field<string>("Value"));
                             ((XmlElement)AddressNode).SetAttribute("IOValue", IOValue.ToString("0.###"));
                             FormNode.AppendChild(AddressNode);
                         });
                         root.AppendChild(FormNode);
                     }
                    // The declaration, the root and all groups are written in one Save, which
                    // overwrites any file already at that path.
                    xmlDoc.Save(pFilePath);
                }
            }
            catch
            {
                throw;
            }
        }               

        /// <summary>
        /// 已有group和address的情况下写入数据
        /// </summary>
        public void WriteDtToXml2(string IOGroup, string Description, string pFilePath, DataTable pDt)
        {
            try
            {
                decimal IOValue = 0;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(pFilePath);
                XmlElement root = xmlDoc.DocumentElement;
                if (Common.Mtd.CommType == 0)
                {
                    // Here the sort inside each group is by the id column read as a string, so
                    // "10" sorts before "2".
                    var result = from r in pDt.AsEnumerable()
                                 orderby r.Field<string>("IOGroup"),r.Field<string>("id")                                 
                                 group r by r.Field<string>("IOGroup") into g
                                 select g;
                    result.ToList().ForEach(q =>
                    {
                        XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                        ((XmlElement)FormNode).SetAttribute("Name", q.First().Field<string>("IOGroup"));
                        ((XmlElement)FormNode).SetAttribute("Description", Description);
                        q.ToList().ForEach(qq =>
                        {
                            XmlNode AddressNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                            ((XmlElement)AddressNode).SetAttribute("IOName", qq.Field<string>("IOName"));
                            ((XmlElement)AddressNode).SetAttribute("IOAddress", qq.Field<string>("IOAddress"));
                            if (qq.Field<string>("IOValue") != null)
                                IOValue = Convert.ToDecimal(qq.Field<string>("IOValue"));
                            ((XmlElement)AddressNode).SetAttribute("IOValue", IOValue.ToString("0.###"));
                            FormNode.AppendChild(AddressNode);
                        });
                        root.AppendChild(FormNode);

                    });
                }
                else
                {
                    // As in CreateFileAndRoot, there is one group named by the parameter and one
                    // Address per distinct ClientHandle, filled from that handle's first row.
                    // IOValue is carried across rows in the same way.
                    var result = from r in pDt.AsEnumerable()
                                 group r by r.Field<string>("ClientHandle") into g
                                 select g;
                    XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                    ((XmlElement)FormNode).SetAttribute("Name", IOGroup);
                    ((XmlElement)FormNode).SetAttribute("Description", Description);
                    result.ToList().ForEach(q =>
                    {
                        XmlNode AddressNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                        if (Common.Mtd.FunctionType == 0 && Common.Mtd.CommType == 1)
                        {
                            ((XmlElement)AddressNode).SetAttribute("IOName", q.First().Field<string>("Name"));
                        }
                        else
                        {
                            ((XmlElement)AddressNode).SetAttribute("IOName", q.First().Field<string>("Name"));
                        }
                        ((XmlElement)AddressNode).SetAttribute("ClientHandle", q.First().Field<string>("ClientHandle"));
                        if (q.First().Field<string>("Value") != null)
                            IOValue = Convert.ToDecimal(q.First().Field<string>("Value"));
                        ((XmlElement)AddressNode).SetAttribute("IOValue", IOValue.ToString("0.###"));
                        FormNode.AppendChild(AddressNode);
                    });
                    root.AppendChild(FormNode);
                }
                // The document was loaded from pFilePath at the start of this method, so saving it
                // keeps the groups already there and adds the new ones.
                xmlDoc.Save(pFilePath);
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// 更新xml文档
        /// </summary>
        /// <param name="dt"></param>
        public void UpdateXml(string IOGroup, string pFilePath, System.Windows.Forms.DataGridView dgv)
        {
            try
            {
                
                // The file is reloaded and the group looked up again for each grid row, so every
                // row starts from what the previous rows saved. The group must exist: if the
                // lookup returns null, the foreach throws.
                for (int i = 0; i < dgv.Rows.Count; i++)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    
                    xmlDoc.Load(pFilePath);
                    XmlNode node = xmlDoc.SelectSingleNode("//IOGroup[@Name = '" + IOGroup + "']");

                    foreach (XmlNode nodeChild in node)
                    {
                        // CommType 0 matches a row to a node by IOAddress against cell 3 and
                        // writes cell 2 into IOValue. This cell layout differs from the other two
                        // branches.
                        if (Common.Mtd.CommType == 0)
                        {
                            string adress = dgv.Rows[i].Cells[3].Value.ToString();

                            if (Object.Equals(nodeChild.Attributes["IOAddress"].Value, adress))
                            {
                                nodeChild.Attributes["IOValue"].Value = dgv.Rows[i].Cells[2].Value.ToString();
                                // The file is saved on the first matching node, and break stops
                                // the scan, so only one Address is updated per grid row.
                                xmlDoc.Save(pFilePath);
                                break;
                            }
                        }
                        else
                        {
                            // When FunctionType is 0 and CommType is 1, the handle is in cell 2
                            // and the value in cell 5. Otherwise the handle is in cell 0 and the
                            // value in cell 3. In both cases a null value cell leaves the node
                            // unchanged.
                            if (Common.Mtd.FunctionType == 0 && Common.Mtd.CommType == 1)
                            {
                                if (Object.Equals(nodeChild.Attributes["ClientHandle"].Value, dgv.Rows[i].Cells[2].Value.ToString()) && dgv.Rows[i].Cells[5].Value != null)
                                {
                                    nodeChild.Attributes["IOValue"].Value = dgv.Rows[i].Cells[5].Value.ToString();
                                    xmlDoc.Save(pFilePath);
                                    break;
                                }
                            }
                            else
                            {
                                if (Object.Equals(nodeChild.Attributes["ClientHandle"].Value, dgv.Rows[i].Cells[0].Value.ToString()) && dgv.Rows[i].Cells[3].Value != null)
                                {
                                    nodeChild.Attributes["IOValue"].Value = dgv.Rows[i].Cells[3].Value.ToString();
                                    xmlDoc.Save(pFilePath);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取xml文档到DataGridView
        /// </summary>
        /// <param name="IOGroup">已选择的铲斗</param>  
        /// <param name="pFilePath">Xml文件地址</param>   
        public void ReadXmlTodgv(string IOGroup, string pFilePath, System.Windows.Forms.DataGridView dgv)
        {
            try
            {
                // When the file does not exist, nothing is read and the grid keeps its current
                // values.
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(pFilePath);
                    XmlNode node = xmlDoc.SelectSingleNode("//IOGroup[@Name = '" + IOGroup + "']");
                    // For each grid row, the group's Address elements are searched for a
                    // ClientHandle equal to the text of cell 0; the first match fills cell 3 and
                    // ends the search.
                    for (int i = 0; i < dgv.Rows.Count; i++)
                    {
                        foreach (XmlElement xe in node)
                        {
                            if (Object.Equals(xe.Attributes["ClientHandle"].Value, dgv.Rows[i].Cells[0].Value.ToString()))
                            {
                                // Address elements that have a Type attribute are treated as
                                // switches: cell 3 gets true only when IOValue is exactly "1", and
                                // false for anything else. Elements without Type give cell 3 the
                                // raw string.
                                if (xe.HasAttribute("Type"))
                                {
                                    dgv.Rows[i].Cells[3].Value = xe.Attributes["IOValue"].Value == "1";
                                }
                                else
                                {
                                    dgv.Rows[i].Cells[3].Value = xe.Attributes["IOValue"].Value;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {                
                throw;
            }
        }

        /// <summary>
        /// 写DataTable中的数据到Xml中
        /// </summary>
        /// <param name="IOGroup">IO设备类型</param>
        /// <param name="pDt">需要写入的Xml的DataGridView</param>
        /// <param name="pFilePath">Xml文件地址</param>
        public void WriteDtToXml(string IOGroup, string pFilePath, System.Windows.Forms.DataGridView pDt)
        {
            try
            {
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(pFilePath);
                    List<string> ltIOGroup = new List<string>();
                    // Nothing is written unless both the file and a group with this name exist.
                    // When either is missing, the method returns without saving.
                    XmlNode node = xmlDoc.SelectSingleNode("//IOGroup[@Name = '" + IOGroup + "']");
                    if (node != null)
                    {
                        // The grid is expected to hold the handle in column 0, the name in column
                        // 1 and the value in column 3.
                        int intValueIndex = 3;
                        int intNameIndex = 1;
                        int intClientHandleIndex = 0;
                        for (int i = 0; i < pDt.Rows.Count; i++)
                        {
                            bool bolIsMatching = false;
                            foreach (XmlElement xe in node)
                            {
                                // Handles are compared as integers, so "007" in the grid matches
                                // "7" in the file. Text that is not a number in either place
                                // throws a FormatException.
                                if (int.Parse(pDt.Rows[i].Cells[intClientHandleIndex].Value.ToString()) == int.Parse(xe.Attributes["ClientHandle"].Value))
                                {
                                    bolIsMatching = true;
                                    if (xe.HasAttribute("Type"))
                                    {
                                        // For switch-type nodes, cell 3 must hold a bool, which is
                                        // stored as "1" or "0"; this is the reverse of
                                        // ReadXmlTodgv.
                                        xe.Attributes["IOValue"].Value = (bool)pDt.Rows[i].Cells[intValueIndex].Value ? "1" : "0";
                                    }
                                    else
                                    {
                                        xe.Attributes["IOValue"].Value = pDt.Rows[i].Cells[intValueIndex].Value.ToString();
                                    }

                                    break;
                                }
                            }
                            // A row with no matching handle becomes a new Address holding
                            // ClientHandle, IOValue and IOName but no Type attribute. Its value is
                            // written with ToString, so a bool cell would be stored as "True" or
                            // "False", not "1" or "0".
                            if (!bolIsMatching)
                            {
                                XmlElement address = xmlDoc.CreateElement("Address");
                                address.SetAttribute("ClientHandle", pDt.Rows[i].Cells[intClientHandleIndex].Value.ToString());
                                address.SetAttribute("IOValue", pDt.Rows[i].Cells[intValueIndex].Value.ToString());
                                address.SetAttribute("IOName", pDt.Rows[i].Cells[intNameIndex].Value.ToString());
                                node.AppendChild(address);
                            }
                        }
                        // All rows are applied to the one loaded document, which is then saved
                        // once, unlike UpdateXml, which saves after each match.
                        xmlDoc.Save(pFilePath);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
