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
    public class D_SystemConfig
    {
        /// <summary>
        /// 查询IO配置表
        /// </summary>
        public DataTable GetIO_Config(string IOTableNo, string IOGroup)   
        {
            try
            {
                StringBuilder strbSql = new StringBuilder();
                string strIOGroup = IOGroup == null ? IOGroup : IOGroup.Replace("'", "''");

                D_WordBank d_WordBank = new D_WordBank();
                object objRes = d_WordBank.CheckLanguageIsExist(string.Empty, "t_BAS_IOConfig" + IOTableNo, "LanguageWordCode");               
                string strCurLauguage = Common.Mtd.Language;
                if (objRes != null)
                {
                    if (ConfigurationManager.AppSettings["LanguageDB"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["LanguageDB"].ToString()))
                    {
                        string DictionaryDatabaseName = ConfigurationManager.AppSettings["LanguageDB"].ToString();
                        objRes = d_WordBank.CheckLanguageIsExist(DictionaryDatabaseName, "t_SYS_MultiLanguageWords", "LanguageCode");
                        if (objRes != null)
                        {
                            if (IOGroup == "OTHER")
                            {
                                strbSql.Clear();
                                strbSql.AppendLine(" select A.id,IOGroup,[LanguageText] AS IOName,IOAddress,IOValue,UpdateTime");
                                strbSql.AppendLine(string.Format(" from t_BAS_IOConfig{0} A", IOTableNo));
                                strbSql.AppendLine(string.Format(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B", DictionaryDatabaseName));
                                strbSql.AppendLine(string.Format(" On A.LanguageWordCode = B.WordCode  and B.LanguageCode ='{0}'", strCurLauguage));
                                strbSql.AppendLine(string.Format(" where IOGroup='{0}'", strIOGroup));
                            }
                            else
                            {
                                strbSql.Clear();
                                strbSql.AppendLine(" select A.id,IOGroup,[LanguageText] AS IOName,IOAddress,IOValue,UpdateTime");
                                strbSql.AppendLine(string.Format(" from t_BAS_IOConfig{0} A", IOTableNo));
                                strbSql.AppendLine(string.Format(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B", DictionaryDatabaseName));
                                strbSql.AppendLine(string.Format(" On A.LanguageWordCode = B.WordCode  and B.LanguageCode ='{0}'", strCurLauguage));
                                strbSql.AppendLine(string.Format(" where IOGroup='{0}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={1}", strIOGroup, Common.Mtd.MachineType));
                            }
                        }
                        else
                        {
                            strCurLauguage = d_WordBank.GetLanguageCode(DictionaryDatabaseName, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                            if (IOGroup == "OTHER")
                            {
                                strbSql.Clear();
                                strbSql.AppendLine(string.Format(" select A.id,IOGroup,B.[{0}] AS IOName,IOAddress,IOValue,UpdateTime",strCurLauguage));
                                strbSql.AppendLine(string.Format(" from t_BAS_IOConfig{0} A", IOTableNo));
                                strbSql.AppendLine(string.Format(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B", DictionaryDatabaseName));
                                strbSql.AppendLine(" On A.LanguageWordCode = B.WordCode");
                                strbSql.AppendLine(string.Format(" where IOGroup='{0}'", strIOGroup));
                            }
                            else
                            {
                                strbSql.Clear();
                                strbSql.AppendLine(string.Format(" select A.id,IOGroup,B.[{0}] AS IOName,IOAddress,IOValue,UpdateTime",strCurLauguage));
                                strbSql.AppendLine(string.Format(" from t_BAS_IOConfig{0} A", IOTableNo));
                                strbSql.AppendLine(string.Format(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B", DictionaryDatabaseName));
                                strbSql.AppendLine(" On A.LanguageWordCode = B.WordCode");
                                strbSql.AppendLine(string.Format(" where IOGroup='{0}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={1}", strIOGroup, Common.Mtd.MachineType));
                            }                          
                        }
                    }
                    else
                    {
                        if (IOGroup == "OTHER")
                        {
                            strbSql.AppendFormat("select id,IOGroup,[{2}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where IOGroup='{1}'",
                                IOTableNo, strIOGroup, Common.Mtd.Language);
                        }
                        else
                        {
                            strbSql.AppendFormat("select id,IOGroup,[{3}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where IOGroup='{1}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={2}",
                                IOTableNo, strIOGroup, Common.Mtd.MachineType, Common.Mtd.Language);
                        }
                    }
                }
                else
                {
                    if (IOGroup == "OTHER")
                    {
                        strbSql.AppendFormat("select id,IOGroup,[{2}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where IOGroup='{1}'",
                            IOTableNo, strIOGroup, Common.Mtd.Language);
                    }
                    else
                    {
                        strbSql.AppendFormat("select id,IOGroup,[{3}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where IOGroup='{1}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={2}",
                            IOTableNo, strIOGroup, Common.Mtd.MachineType, Common.Mtd.Language);
                    }

                }
                DB db = new DB();
                return db.ExecuteDataTable(strbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存IO配置表
        /// </summary>
        /// <param name="dt">传入IO配置表Datable</param>
        public void SaveIO_Config(string IOTableNo, DataTable dt, System.Windows.Forms.DataGridView dgv)
        {
            try
            {
                StringBuilder strbSql = new StringBuilder();
                strbSql.AppendFormat("select id,IOGroup,[{1}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where 1=0", IOTableNo, Common.Mtd.Language);
                DB db = new DB();
                db.SaveDgvChg(strbSql.ToString(), dt,dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询铲斗参数设置表
        /// </summary>       
        public DataTable GetBucketParamSetting()
        {
            try
            {
                StringBuilder strbSql = new StringBuilder();
                strbSql.AppendLine(" select id pid, Speed2*1000 Speed2,Speed3*1000 Speed3,Inching*1000 Inching,DropDiff*1000 DropDiff,Tolerance*1000 Tolerance, ChannelNo ");
                strbSql.AppendLine(" from t_BAS_MachineParameter ");
                strbSql.AppendLine(" where ChannelNo like 'NO.%' ");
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
        /// 查询出厂设置表
        /// </summary>   
        public DataTable GetFactoryConfig(string IOGroup)
        {
            try
            {
                StringBuilder strbSql = new StringBuilder();
                string strIOGroup = IOGroup == null ? IOGroup : IOGroup.Replace("'", "''");
                
                if(!Common.Mtd.IntegratedDbMode)
                {
                    strbSql.Append("select t1.id,IOGroup,IOName,IOAddress,IOValue,UpdateTime,t2.id pid,t2.Speed2*1000 Speed2,t2.Speed3*1000 Speed3,t2.Inching*1000 Inching,t2.DropDiff*1000 DropDiff,t2.Tolerance*1000 Tolerance, t2.ChannelNo from t_BAS_IOConfig2 t1 left join t_BAS_MachineParameter t2 ");
                    strbSql.AppendFormat(" on CAST(RIGHT(LEFT(IOName,3),2) AS INT)=CAST(RIGHT(t2.ChannelNo,2) AS INT) where IOGroup='{0}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={1} and t2.ChannelNo like 'NO.%'", strIOGroup, Common.Mtd.MachineType);
                }
                else
                {
                    strbSql.AppendLine("select t1.id,IOGroup,IOName,IOAddress,IOValue,UpdateTime,t2.id pid,t2.Speed2*1000 Speed2,t2.Speed3*1000 Speed3,t2.Inching*1000 Inching,t2.DropDiff*1000 DropDiff,t2.Tolerance*1000 Tolerance, t2.ChannelNo  ");
                    strbSql.AppendLine(" from t_BAS_IOConfig2 t1 left join t_BAS_MachineParameter t2");
                    strbSql.AppendLine(" on CAST(RIGHT(LEFT(IOName,3),2) AS INT)=CAST(RIGHT(t2.ChannelNo,2) AS INT)");
                    strbSql.AppendLine(" and t2.Corp=t1.Corp and t2.MachineID=t1.MachineID");
                    strbSql.AppendFormat(" where IOGroup='{0}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={1} and t2.ChannelNo like 'NO.%'", strIOGroup, Common.Mtd.MachineType);
                    strbSql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Common.Mtd.BU_Code,Common.Mtd.MachineID));
                }
                DB db = new DB();
                return db.ExecuteDataTable(strbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询出厂默认铲斗的铲斗参数设置表
        /// </summary>
        public DataTable GetMachineDefaultParameter()
        {
            try
            {
                StringBuilder strbSql = new StringBuilder();
                strbSql.AppendLine(" select id pid,ChannelNo,Speed2*1000 Speed2,Speed3*1000 Speed3,Inching*1000 Inching,DropDiff*1000 DropDiff,Tolerance*1000 Tolerance");
                strbSql.AppendLine(" from t_BAS_MachineParameter");               
                strbSql.AppendFormat(" where  MachineID={0}", Common.Mtd.MachineID);
                if (Common.Mtd.IntegratedDbMode) strbSql.AppendLine(string.Format(" and Corp='{0}'", Common.Mtd.BU_Code));
                DB db = new DB();
                return db.ExecuteDataTable(strbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询铲斗参数
        /// </summary>
        public DataTable GetMachineParameter()
        {
            try
            {
                StringBuilder strbSql = new StringBuilder();
                strbSql.AppendLine(" select id pid,ChannelNo,Speed2*1000 Speed2,Speed3*1000 Speed3,Inching*1000 Inching,DropDiff*1000 DropDiff,Tolerance*1000 Tolerance");               
                strbSql.AppendFormat(" from t_BAS_MachineParameter where CAST(RIGHT(ChannelNo,2) AS INT)<={0} ", Common.Mtd.MachineType);
                if (Common.Mtd.IntegratedDbMode) strbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                DB db = new DB();
                return db.ExecuteDataTable(strbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询手动称料铲斗参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetSWSMachineParameter()
        {
            try
            {
                StringBuilder strbSql = new StringBuilder();
                strbSql.AppendLine(" select t2.id bid,case when t2.BucketGroup='S' then 1 else 0 end  BucketGroupValue, t1.id pid,ChannelNo");
                strbSql.AppendLine(" ,Speed2*1000 Speed2,Speed3*1000 Speed3,Inching*1000 Inching,DropDiff*1000 DropDiff,Tolerance*1000 Tolerance");
                strbSql.AppendLine(" from t_BAS_MachineParameter t1");
                strbSql.AppendLine(" left join  t_BAS_Buckets t2 on t2.BucketNo = t1.ChannelNo");
                if (Common.Mtd.IntegratedDbMode) strbSql.AppendLine(" and t2.Corp=t1.Corp and t2.MachineID=t1.MachineID");
                strbSql.AppendFormat(" where CAST(RIGHT(ChannelNo,2) AS INT)<={0} ", Common.Mtd.MachineType);
                if (Common.Mtd.IntegratedDbMode) strbSql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                DB db = new DB();
                return db.ExecuteDataTable(strbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存手动称料铲斗参数
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool SaveSWSMachineParameter(DataTable dt)
        {
            bool result = false;
            try
            {
                ArrayList list = new ArrayList();
                StringBuilder sb = new StringBuilder();
                foreach (DataRow dr in dt.Rows)
                {
                    sb.Clear();
                    sb.AppendLine(" update t_BAS_Buckets ");
                    if (dr["BucketGroupValue"].ToString() == "1")
                        sb.AppendLine(" set BucketGroup='S'");
                    else
                        sb.AppendLine(" set BucketGroup='B'");
                    sb.AppendLine(string.Format(" where id={0}", dr["bid"].ToString()));
                    list.Add(sb.ToString());
                    list.Add(sb.ToString());
                }
                return new DB().ExecuteSqlTran_1(list);
            }
            catch
            {
                throw;
            }
        }



        /// <summary>
        /// 保存铲斗参数
        /// </summary>
        /// <param name="ltMpm"></param>
        public void SaveMachineParameter(List<MachineParametersModel> ltMpm)
        {
            int intTsMillisecond = 1000;
            try
            {
                List<string> ltSql = new List<string>();
                StringBuilder strbSql = new StringBuilder();
                foreach (MachineParametersModel m in ltMpm)
                {
                    strbSql.AppendFormat("update t_BAS_MachineParameter set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4} where id={5}",
                        m.Speed2 / intTsMillisecond, m.Speed3 / intTsMillisecond, m.Inching / intTsMillisecond, m.DropDiff / intTsMillisecond, m.Tolerance / intTsMillisecond, m.id);
                    ltSql.Add(strbSql.ToString());
                    strbSql.Clear();
                }
                DB db = new DB();
                db.ExecuteSqlTran(ltSql);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存出厂设置
        /// </summary>
        /// <param name="dt">传入IO配置表Datable</param>
        /// <param name="ltMpm">铲参数设置</param>
        public void SaveFactoryConfig(List<IOConfigModel> ltIO, List<MachineParametersModel> ltMpm)
        {
            int intTsMillisecond = 1000;
            try
            {
                List<string> ltSql = new List<string>();
                StringBuilder strbSql = new StringBuilder();
                string strOperationDateTime = "";
                foreach (IOConfigModel item in ltIO)
                {
                    if (!item.UpdateTime.HasValue)
                        strOperationDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    else
                        strOperationDateTime = item.UpdateTime.Value.ToString("yyyy-MM-dd HH:mm:ss");
                    strbSql.AppendFormat("update t_BAS_IOConfig2 set IOValue='{0}',UpdateTime='{1}' where id={2}", (Convert.ToString(item.IOValue) ?? string.Empty).Replace("'", "''"),strOperationDateTime, item.id);
                    ltSql.Add(strbSql.ToString());
                    strbSql.Clear();
                }
                if (ltMpm.Count > 0)
                {
                    foreach (MachineParametersModel m in ltMpm)
                    {
                        strbSql.AppendFormat("update t_BAS_MachineParameter set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4} where id={5}",
                            m.Speed2 / intTsMillisecond, m.Speed3 / intTsMillisecond, m.Inching / intTsMillisecond, m.DropDiff / intTsMillisecond, m.Tolerance / intTsMillisecond, m.id);
                        ltSql.Add(strbSql.ToString());
                        strbSql.Clear();
                    }
                }
                DB db = new DB();
                db.ExecuteSqlTran(ltSql);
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
            int intTsMillisecond = 1000;
            try
            {
                List<string> ltSql = new List<string>();
                StringBuilder strbSql = new StringBuilder();
                foreach (MachineParametersModel m in ltMpm)
                {
                    strbSql.AppendFormat("update t_BAS_MachineParameter set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4} where id={5}",
                        m.Speed2 / intTsMillisecond, m.Speed3 / intTsMillisecond, m.Inching / intTsMillisecond, m.DropDiff / intTsMillisecond, m.Tolerance / intTsMillisecond, m.id);
                    ltSql.Add(strbSql.ToString());
                    strbSql.Clear();
                }
                DB db = new DB();
                db.ExecuteSqlTran(ltSql);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询密码级别信息表
        /// </summary>       
        public DataTable GetRoles()
        {
            try
            {
                StringBuilder strbSql = new StringBuilder("select id,LevelName from t_SYS_Encryption");
                strbSql.AppendFormat(" where LevelID<={0}", Common.Mtd.UserLevel);
                strbSql.Append(" Order by LevelID");
                DB db = new DB();
                return db.ExecuteDataTable(strbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 修改密码信息
        /// </summary>
        /// <param name="LevelID">级别ID</param>
        /// <param name="Password">密码</param>
        public void UpdatePassword(string LevelID,string Password)
        {
            try
            {
                int intLevelID;
                if (!int.TryParse(LevelID, out intLevelID)) return;
                Common.Mtd md = new Common.Mtd();
                StringBuilder strbSql = new StringBuilder();
                strbSql.AppendFormat("update t_SYS_Encryption set Password='{0}' where id={1}", md.MD5(Password), intLevelID);
                DB db = new DB();
                db.ExecuteNonQuery(strbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询密码级别信息表
        /// </summary>       
        public DataTable GetLevels()
        {
            try
            {
                DB db = new DB();
                return db.ExecuteDataTable("select id,LevelID,LevelName from t_SYS_Encryption Order by LevelID");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取密码信息
        /// </summary>
        /// <param name="LevelID">级别ID</param>
        public bool UserLogin(string LevelID,string strPassword)
        {
            try
            {
                int intLevelID;
                if (!int.TryParse(LevelID, out intLevelID)) return false;
                Common.Mtd md = new Common.Mtd();
                DB db = new DB();
                int intCount = int.Parse(db.ExecuteScalar("select COUNT(id) from t_SYS_Encryption where id=" + intLevelID + " and Password='" + md.MD5(strPassword) + "'").ToString());
                return intCount > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 清空数据库
        /// </summary>
        /// <returns></returns>
        public void ClearDatabase(List<string> ltTables)
        {
            try
            {
                D_MainForm d_mainForm = new D_MainForm();
                XmlDocument xmlDoc = new XmlDocument();
                DB db = new DB();
                Common.Mtd md = new Common.Mtd();
                StringBuilder strbSql = new StringBuilder();
                List<string> ltSql = new List<string>();
                foreach (string sTableName in ltTables)
                {
                    switch (sTableName)
                    {
                        case "Buckets":
                            if (Common.Mtd.FunctionType == 2)
                            {
                                if (!Common.Mtd.IntegratedDbMode)
                                {
                                    xmlDoc.Load("XML\\Buckets2.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_Buckets", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                        "select MachineID,MachineCode,BucketGroup,BucketNo,PartNo from t_BAS_Buckets where 1=0");
                                    xmlDoc.Load("XML\\MachineChannels2.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_MachineChannels", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                        "select MachineID,MachineCode,ChannelNo,BucketID from t_BAS_MachineChannels where 1=0");
                                }
                                else
                                {
                                    xmlDoc.Load("XML\\Buckets2.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_Buckets", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                        "select Corp,MachineID,MachineCode,BucketGroup,BucketNo,PartNo from t_BAS_Buckets where 1=0");
                                    strbSql.Clear();
                                    strbSql.AppendLine(" select id,BucketNo from t_BAS_Buckets");
                                    strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    DataTable dtBuckets = db.ExecuteDataTable(strbSql.ToString());
                                    strbSql.Clear();
                                    xmlDoc.Load("XML\\MachineChannels2.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_MachineChannels", UptMachineID(UptBucketID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], dtBuckets)),
                                        "select Corp,MachineID,MachineCode,ChannelNo,BucketID from t_BAS_MachineChannels where 1=0");
                                }
                            }
                            else
                            {
                                if (!Common.Mtd.IntegratedDbMode)
                                {
                                    xmlDoc.Load("XML\\Buckets.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_Buckets", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0],true),
                                        "select MachineID,MachineCode,BucketGroup,BucketNo,PartNo from t_BAS_Buckets where 1=0");
                                    xmlDoc.Load("XML\\MachineChannels.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_MachineChannels", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0],true),
                                        "select MachineID,MachineCode,ChannelNo,BucketID from t_BAS_MachineChannels where 1=0");
                                }
                                else
                                {
                                    xmlDoc.Load("XML\\Buckets.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_Buckets", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0],true),
                                        "select Corp,MachineID,MachineCode,BucketGroup,BucketNo,PartNo from t_BAS_Buckets where 1=0");
                                    strbSql.Clear();
                                    strbSql.AppendLine(" select id,BucketNo from t_BAS_Buckets");
                                    strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    DataTable dtBuckets = db.ExecuteDataTable(strbSql.ToString());
                                    strbSql.Clear();                                    
                                    xmlDoc.Load("XML\\MachineChannels.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_MachineChannels", UptMachineID(UptBucketID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], dtBuckets),true),
                                        "select Corp,MachineID,MachineCode,ChannelNo,BucketID from t_BAS_MachineChannels where 1=0");
                                }
                            }                           
                            break;
                        case "IOConfig1":
                            if(!Common.Mtd.IntegratedDbMode)
                            {
                                xmlDoc.Load("XML\\IOConfig1.xml");
                                d_mainForm.SaveDataTableToDB("t_BAS_IOConfig1", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                    "select MachineID,IOGroup,IOName,[zh-CN],[zh-TW],[en-US],IOAddress,IOLength,IOValue,LanguageWordCode from t_BAS_IOConfig1 where 1=0");
                            }
                            else
                            {
                                xmlDoc.Load("XML\\IOConfig1.xml");
                                d_mainForm.SaveDataTableToDB("t_BAS_IOConfig1", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                    "select Corp,MachineID,IOGroup,IOName,[zh-CN],[zh-TW],[en-US],IOAddress,IOLength,IOValue,LanguageWordCode from t_BAS_IOConfig1 where 1=0");
                            }
                            break;
                        case "IOConfig2":
                            if (!Common.Mtd.IntegratedDbMode)
                            {
                                xmlDoc.Load("XML\\IOConfig2.xml");
                                d_mainForm.SaveDataTableToDB("t_BAS_IOConfig2", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                    "select MachineID,IOGroup,IOName,IOAddress,IOLength from t_BAS_IOConfig2 where 1=0");
                            }
                            else
                            {
                                xmlDoc.Load("XML\\IOConfig2.xml");
                                d_mainForm.SaveDataTableToDB("t_BAS_IOConfig2", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                    "select Corp,MachineID,IOGroup,IOName,IOAddress,IOLength from t_BAS_IOConfig2 where 1=0");
                            }
                            break;
                        case "MachineParameter":
                            if (Common.Mtd.FunctionType == 2)
                            {
                                if (!Common.Mtd.IntegratedDbMode)
                                {
                                    xmlDoc.Load("XML\\MachineParameter2.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                        "select MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_MachineParameter where 1=0");
                                }
                                else
                                {
                                    xmlDoc.Load("XML\\MachineParameter2.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                        "select Corp,MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_MachineParameter where 1=0");
                                }
                                
                            }
                            else
                            {
                                if (!Common.Mtd.IntegratedDbMode)
                                {
                                    xmlDoc.Load("XML\\MachineParameter.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], true),
                                        "select MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_MachineParameter where 1=0");
                                }
                                else
                                {
                                    xmlDoc.Load("XML\\MachineParameter.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], true),
                                        "select Corp,MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_MachineParameter where 1=0");
                                }
                                
                            }
                            break;
                        case "WordBank":
                            xmlDoc.Load("XML\\WordBank.xml");
                            d_mainForm.SaveDataTableToDB("t_SYS_WordBank", md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0],
                                "select WordGroup,WordCode,WordName,[zh-CN],[zh-TW],[en-US],SortID,LanguageWordCode from t_SYS_WordBank where 1=0");
                            break;
                        case "Other":
                            if (!Common.Mtd.IntegratedDbMode)
                            {
                                strbSql.Append("truncate table t_BAS_BucketStock");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_BAS_BucketStockAdjustment");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_BAS_BucketStockWorkOrder");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_BAS_MaterialBarcode");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();                                
                                strbSql.Append("truncate table t_BAS_Parts");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("update t_BAS_Buckets set PartNo =''");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_MFG_Formula");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_MFG_FormulaEntry");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_MFG_FormulaParameter");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_MFG_RealtimeWeighingRecord");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_MFG_WeighingRecord");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_MFG_WeighingRecordBarcode");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_MFG_WorkOrder");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_MFG_WorkOrderCompletionBarcode");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_MFG_WorkOrderFormula");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_SYS_AlarmLog");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.Append("truncate table t_SYS_OperationLog");
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_ProcErrorLog]')").ToString()) > 0)
                                {
                                    strbSql.Append("truncate table t_SYS_ProcErrorLog");
                                    ltSql.Add(strbSql.ToString());
                                    strbSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_UploadTasks]')").ToString()) > 0)
                                {
                                    strbSql.Append("truncate table t_SYS_UploadTasks");
                                    ltSql.Add(strbSql.ToString());
                                    strbSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_InterfaceLog]')").ToString()) > 0)
                                {
                                    strbSql.Append("truncate table t_SYS_InterfaceLog");
                                    ltSql.Add(strbSql.ToString());
                                    strbSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_FormulaGroup]')").ToString()) > 0)
                                {
                                    strbSql.Append("truncate table t_SYS_FormulaGroup");
                                    ltSql.Add(strbSql.ToString());
                                    strbSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Groups]')").ToString()) > 0)
                                {
                                    xmlDoc.Load("XML\\Groups.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_Groups", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                         "select [GroupNo] from t_BAS_Groups where 1=0");
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Shifts]')").ToString()) > 0)
                                {
                                    xmlDoc.Load("XML\\Shifts.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_Shifts", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                         "select [Guid],ShiftNo,IsDefault,IsEffect from t_BAS_Shifts where 1=0");
                                    xmlDoc.Load("XML\\Shifts.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_ShiftsHistory", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                         "select [Guid],ShiftNo,IsDefault,IsEffect from t_BAS_ShiftsHistory where 1=0");
                                    xmlDoc.Load("XML\\ShiftsEntry.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_ShiftsEntry", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                         "select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntry where 1=0");
                                    xmlDoc.Load("XML\\ShiftsEntry.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_ShiftsEntryHistory", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                         "select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntryHistory where 1=0");
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_EmptyBucketCheckScale]')").ToString()) > 0)
                                {
                                    strbSql.Append("truncate table t_MFG_EmptyBucketCheckScale");
                                    ltSql.Add(strbSql.ToString());
                                    strbSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_AutoCheckScaleRecord]')").ToString()) > 0)
                                {
                                    strbSql.Append("truncate table t_MFG_AutoCheckScaleRecord");
                                    ltSql.Add(strbSql.ToString());
                                    strbSql.Clear();
                                }
                            }
                            else
                            {
                                strbSql.AppendLine("delete from LineInventory.dbo.t_BAS_BucketStock");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} and AreaNo=1 or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from LineInventory.dbo.t_BAS_BucketStockAdjustment");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} and AreaNo=1 or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from t_BAS_BucketStockWorkOrder");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete [t_MFG_FormulaEntry] from [t_MFG_FormulaEntry]  ");
                                strbSql.AppendLine(" left join t_MFG_Formula");
                                strbSql.AppendLine(" on [t_MFG_FormulaEntry].MFormulaGUID=t_MFG_Formula.[GUID]");
                                strbSql.AppendLine(string.Format(" where t_MFG_Formula.Corp='{0}' and t_MFG_Formula.MachineID={1} or (t_MFG_Formula.Corp is null or t_MFG_Formula.MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from t_MFG_FormulaParameter");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from t_MFG_Formula");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from t_SYS_FormulaGroup");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from t_MFG_WorkOrder");
                                strbSql.AppendLine(string.Format(" where BU_Code='{0}' and MachineID={1} or (BU_Code is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from t_MFG_WorkOrderFormula");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from PMS.dbo.t_MFG_WeighingRecord");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from PMS.dbo.t_MFG_WeighingRecordBarcode");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from PMS.dbo.t_MFG_WorkOrderCompletionBarcode");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                strbSql.AppendLine("delete from PMS.dbo.t_SYS_AlarmLog");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_ProcErrorLog]')").ToString()) > 0)
                                {
                                    strbSql.AppendLine("delete from t_SYS_ProcErrorLog");
                                    strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    ltSql.Add(strbSql.ToString());                                    
                                    strbSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_InterfaceLog]')").ToString()) > 0)
                                {
                                    strbSql.AppendLine("delete from t_SYS_InterfaceLog");
                                    strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    ltSql.Add(strbSql.ToString());
                                    strbSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Groups]')").ToString()) > 0)
                                {
                                    xmlDoc.Load("XML\\Groups.xml");
                                    d_mainForm.SaveDataTableToDB("t_BAS_Groups", UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]),
                                         "select Corp,MachineID,[GroupNo] from t_BAS_Groups where 1=0");
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Shifts]')").ToString()) > 0)
                                {
                                    strbSql.Clear();
                                    strbSql.AppendLine(" delete from t_BAS_ShiftsEntry");
                                    strbSql.AppendLine(" where ShiftGuid in ");
                                    strbSql.AppendLine(string.Format(" (select [Guid] from t_BAS_Shifts where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null))", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    db.ExecuteNonQuery(strbSql.ToString());
                                    strbSql.Clear();
                                    strbSql.AppendLine(" delete from t_BAS_ShiftsEntryHistory");
                                    strbSql.AppendLine(" where ShiftGuid in ");
                                    strbSql.AppendLine(string.Format(" (select [Guid] from t_BAS_ShiftsHistory where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null))",Common.Mtd.BU_Code,Common.Mtd.MachineID));
                                    db.ExecuteNonQuery(strbSql.ToString());
                                    xmlDoc.Load("XML\\ShiftsEntry.xml");
                                    DataTable dtShiftEntry= UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]);
                                    string strGUID=Common.Mtd.MachineID.ToString() + dtShiftEntry.Rows[0]["ShiftGuid"].ToString();                                   
                                    foreach (DataRow dr in dtShiftEntry.Rows)
                                    {
                                        dr["ShiftGuid"] = strGUID;
                                    }
                                    db.SaveDataTableToDB("select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntry where 1=0", dtShiftEntry);

                                    strbSql.Clear();
                                    strbSql.AppendLine(" insert t_BAS_ShiftsEntryHistory ([ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo])");
                                    strbSql.AppendLine(" select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo]");
                                    strbSql.AppendLine(" from t_BAS_ShiftsEntry ");
                                    strbSql.AppendLine(string.Format(" where ShiftGuid='{0}'",strGUID));
                                    db.ExecuteNonQuery(strbSql.ToString());

                                    xmlDoc.Load("XML\\Shifts.xml");
                                    DataTable dtShift = UptMachineID(md.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]);
                                    strGUID = Common.Mtd.MachineID + dtShift.Rows[0]["Guid"].ToString();
                                    dtShift.Rows[0]["Guid"] = strGUID;
                                    d_mainForm.SaveDataTableToDB("t_BAS_Shifts", dtShift,
                                         "select Corp,MachineID,[Guid],ShiftNo,IsDefault,IsEffect from t_BAS_Shifts where 1=0");
                                    strbSql.Clear();
                                    strbSql.AppendLine(" insert t_BAS_ShiftsHistory (Corp,MachineID,[Guid],ShiftNo,IsDefault,IsEffect)");
                                    strbSql.AppendLine(" select Corp,MachineID,[Guid],ShiftNo,IsDefault,IsEffect");
                                    strbSql.AppendLine(" from t_BAS_Shifts ");
                                    strbSql.AppendLine(string.Format(" where [Guid]='{0}'", strGUID));
                                    db.ExecuteNonQuery(strbSql.ToString());
                                }
                                strbSql.AppendLine("delete from PMS.dbo.t_MFG_EmptyBucketCheckScale");
                                strbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strbSql.ToString());
                                strbSql.Clear();
                            }
                            
                            break;
                    }
                }
                db.ExecuteSqlTran(ltSql);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询菜单权限级
        /// </summary>
        /// <param name="IsAdvanced">判断是否为高级</param>       
        public DataTable GetMenuLevels(bool IsAdvanced)
        {
            try
            {
                StringBuilder strbSql = new StringBuilder();
                if (IsAdvanced)
                {
                    strbSql.Append("select id,MenuName,MenuHeader,LevelID from t_SYS_MenuLevel");
                }
                else
                {
                    strbSql.Append("select id,MenuName,MenuHeader,LevelID from t_SYS_MenuLevel where LevelID<9");
                }
                
                DB db = new DB();
                return db.ExecuteDataTable(strbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存菜单权限级
        /// </summary>
        /// <param name="dt">传入菜单权限级Datable</param>
        public void SaveMenuLevels(DataTable dt, System.Windows.Forms.DataGridView dgv)
        {
            try
            {
                DB db = new DB();
                db.SaveDgvChg("select id,MenuName,MenuHeader,LevelID from t_SYS_MenuLevel where 1=0", dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 将更新表中机台ID为最新机台ID
        /// </summary>
        /// <param name="dt">表</param>
        /// <returns></returns>
        public DataTable UptMachineID(DataTable dt,bool isUptMachineCode=false)
        {
            try
            {
                if (dt != null && dt.Columns.Contains("Corp"))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr["Corp"] = Common.Mtd.BU_Code;
                    }
                }
                if (dt != null && dt.Columns.Contains("MachineID"))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr["MachineID"] = Common.Mtd.MachineID;
                    }
                }
                if (isUptMachineCode)
                {
                    if (dt != null && dt.Columns.Contains("MachineCode"))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr["MachineCode"] = Common.Mtd.MachineID;
                        }
                    }
                }
                return dt;
            }
            catch
            {
                throw;
            }
        }

        public DataTable UptBucketID(DataTable dt, DataTable dtBuckets)
        {
            int id = 0;
            try
            {
                if (dt != null && dtBuckets != null && dt.Columns.Contains("BucketID"))
                {
                    id = 0;
                    string ChannelNo = string.Empty;
                    foreach (DataRow dr in dt.Rows)
                    {
                        ChannelNo = dr["ChannelNo"].ToString();
                        var bucketNoDetails = from detail in dtBuckets.AsEnumerable()
                                              where detail.Field<string>("BucketNo").Equals(ChannelNo)
                                              select detail;
                        if (bucketNoDetails!=null && bucketNoDetails.ToList().Count > 0)
                        {
                            id = bucketNoDetails.FirstOrDefault().Field<int>("id");
                        }
                        dr["BucketID"] = id;
                    }
                }
                return dt;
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
                    XmlNodeList List = xmlDoc.GetElementsByTagName("IOGroup");
                    foreach (XmlNode Node in List)
                    {
                        ltIOGroup.Add(Node.Attributes["Name"].Value);
                        if (Common.Mtd.CommType != 0)
                        {
                            if (Node.Attributes["Name"].Value == IOGroup)
                            {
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
                                    if (Common.Mtd.FunctionType == 0 && Common.Mtd.CommType == 1)
                                    {
                                        clientHandle = pDt.Rows[i][2].ToString();
                                    }
                                    else
                                    {
                                        clientHandle = pDt.Rows[i][0].ToString();
                                    }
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
                        WriteDtToXml2(IOGroup, Description, pFilePath, pDt);
                    }
                }
                else
                {
                    CreateFileAndRoot(IOGroup, Description, pFilePath, pDt);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 在Xml中创建Address节点
        /// </summary>
        /// <param name="pFilePath">Xml文件地址</param>
        /// <param name="IOGroup">IO设备类型</param>
        /// <param name="pDt">DataTable</param>
        /// <param name="address">需要添加进消息列表的IO消息地址</param>
        public void CreateAddressNode(string IOGroup, string pFilePath, DataTable pDt, string address)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(pFilePath);
                XmlElement root = xmlDoc.DocumentElement;
                XmlNode FormNode = xmlDoc.SelectSingleNode("//IOGroup[@Name = '" + IOGroup + "']");
                XmlNode AddressNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                for (int i = 0; i < pDt.Rows.Count; i++)
                {
                    if (Common.Mtd.CommType == 0)
                    {
                        if (pDt.Rows[i][2].ToString() == address)
                        {
                            ((XmlElement)AddressNode).SetAttribute("IOName", pDt.Rows[i][5].ToString());
                            ((XmlElement)AddressNode).SetAttribute("IOAddress", pDt.Rows[i][2].ToString());                            
                            ((XmlElement)AddressNode).SetAttribute("IOValue", pDt.Rows[i][3].ToString());
                        }
                    }
                    else
                    {
                        if (pDt.Rows[i][0].ToString() == address)
                        {
                            ((XmlElement)AddressNode).SetAttribute("IOName", pDt.Rows[i][2].ToString());
                            ((XmlElement)AddressNode).SetAttribute("ClientHandle", pDt.Rows[i][0].ToString());
                            decimal IOValue = 0;
                            if (pDt.Rows[i][5].ToString() != string.Empty) IOValue = Convert.ToDecimal(pDt.Rows[i][5]);
                            ((XmlElement)AddressNode).SetAttribute("IOValue", IOValue.ToString("0.###"));
                        }
                    }
                    FormNode.AppendChild(AddressNode);
                }
                
                xmlDoc.Save(pFilePath);
            }
            catch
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
                decimal IOValue = 0;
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
                
                for (int i = 0; i < dgv.Rows.Count; i++)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    
                    xmlDoc.Load(pFilePath);
                    XmlNode node = xmlDoc.SelectSingleNode("//IOGroup[@Name = '" + IOGroup + "']");

                    foreach (XmlNode nodeChild in node)
                    {
                        if (Common.Mtd.CommType == 0)
                        {
                            string adress = dgv.Rows[i].Cells[3].Value.ToString();

                            if (Object.Equals(nodeChild.Attributes["IOAddress"].Value, adress))
                            {
                                nodeChild.Attributes["IOValue"].Value = dgv.Rows[i].Cells[2].Value.ToString();
                                xmlDoc.Save(pFilePath);
                                break;
                            }
                        }
                        else
                        {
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
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(pFilePath);
                    XmlNode node = xmlDoc.SelectSingleNode("//IOGroup[@Name = '" + IOGroup + "']");
                    for (int i = 0; i < dgv.Rows.Count; i++)
                    {
                        foreach (XmlElement xe in node)
                        {
                            if (Object.Equals(xe.Attributes["ClientHandle"].Value, dgv.Rows[i].Cells[0].Value.ToString()))
                            {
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
                    XmlNode node = xmlDoc.SelectSingleNode("//IOGroup[@Name = '" + IOGroup + "']");
                    if (node != null)
                    {
                        int intValueIndex = 3;
                        int intNameIndex = 1;
                        int intClientHandleIndex = 0;
                        for (int i = 0; i < pDt.Rows.Count; i++)
                        {
                            bool bolIsMatching = false;
                            foreach (XmlElement xe in node)
                            {
                                if (int.Parse(pDt.Rows[i].Cells[intClientHandleIndex].Value.ToString()) == int.Parse(xe.Attributes["ClientHandle"].Value))
                                {
                                    bolIsMatching = true;
                                    if (xe.HasAttribute("Type"))
                                    {
                                        xe.Attributes["IOValue"].Value = (bool)pDt.Rows[i].Cells[intValueIndex].Value ? "1" : "0";
                                    }
                                    else
                                    {
                                        xe.Attributes["IOValue"].Value = pDt.Rows[i].Cells[intValueIndex].Value.ToString();
                                    }

                                    break;
                                }
                            }
                            if (!bolIsMatching)
                            {
                                XmlElement address = xmlDoc.CreateElement("Address");
                                address.SetAttribute("ClientHandle", pDt.Rows[i].Cells[intClientHandleIndex].Value.ToString());
                                address.SetAttribute("IOValue", pDt.Rows[i].Cells[intValueIndex].Value.ToString());
                                address.SetAttribute("IOName", pDt.Rows[i].Cells[intNameIndex].Value.ToString());
                                node.AppendChild(address);
                            }
                        }
                        xmlDoc.Save(pFilePath);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 读取xml文档到DataTable
        /// </summary>
        /// <param name="IOGroup">已选择的铲斗</param>
        /// <param name="pDt">需要赋值的DataTable</param>
        /// <param name="pFilePath">Xml文件地址</param>
        public void ReadXmlToDt(string IOGroup, string pFilePath, DataTable pDt)
        {
            try
            {
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(pFilePath);
                    XmlNode node = xmlDoc.SelectSingleNode("//IOGroup[@Name = '" + IOGroup + "']");
                    foreach (XmlNode nodeChild in node)
                    {
                        for (int i = 0; i < pDt.Rows.Count; i++)
                        {
                            string IOAddress = pDt.Rows[i][2].ToString();
                            if (Object.Equals(nodeChild.Attributes["IOAddress"].Value, IOAddress))
                            {
                                pDt.Rows[i][3] = nodeChild.Attributes["IOValue"].Value;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("未找到配置文件");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
