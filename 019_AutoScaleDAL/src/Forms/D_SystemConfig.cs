/*
 * Builds SQL text and runs it through DB for a machine's configuration screens: IO settings,
 * factory and machine parameters, role passwords, menu levels, and resetting tables to defaults
 * read from XML files. The read methods multiply the stored Speed2, Speed3, Inching, DropDiff and
 * Tolerance by 1000, and the save methods divide them back, so a table read here must be saved
 * through the matching method here. Most queries are scoped by the static Common.Mtd settings
 * (MachineType, MachineID, BU_Code, Language, IntegratedDbMode), which must be set before those
 * calls. A second set of methods keeps IO values in an XML file shaped as Root, IOGroup and
 * Address elements. WriteDtToXml chooses between CreateFileAndRoot, WriteDtToXml2 and
 * CreateAddressNode, while UpdateXml and ReadXmlToDt copy IOValue between that file and a grid or
 * a DataTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using AutoScale.Model;
using dbHelper;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace AutoScale.DAL.Forms
{
    public partial class D_SystemConfig
    {
        /// <summary>
        /// Returns id, IOGroup, IOName, IOAddress, IOValue and UpdateTime from t_BAS_IOConfig plus
        /// IOTableNo for one IO group, with IOName taken in the current language. Which of three
        /// SQL shapes is used depends on two language checks made through D_WordBank and on the
        /// LanguageDB app setting. Every IO group except "OTHER" is also cut down to the channels
        /// the current MachineType covers.
        /// </summary>
        public DataTable GetIO_Config(string IOTableNo, string IOGroup)
        {
            try
            {
                StringBuilder s_sql = new StringBuilder();
                D_WordBank dw=new D_WordBank ();
                // Checks the IO config table for a LanguageWordCode column. Only a non-null result
                // allows the translated name to be joined from a separate word table.
                object ob = dw.CheckLanguageIsExist(string.Empty, "t_BAS_IOConfig" + IOTableNo, "LanguageWordCode");
                // Holds the current language code. It is used either as a row value (LanguageCode
                // = '...') or, after GetLanguageCode replaces it, as a column name in the word
                // table.
                string StrLanguage = Common.Mtd.Language;
                if (ob != null)
                {
                    // The LanguageDB setting names the database that holds
                    // t_SYS_MultiLanguageWords. When it is missing or blank, the code falls back
                    // to reading a per-language column straight from the IO config table.
                    if (System.Configuration.ConfigurationManager.AppSettings["LanguageDB"] != null && !string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["LanguageDB"].ToString()))
                    {
                        string LanguageDB = System.Configuration.ConfigurationManager.AppSettings["LanguageDB"].ToString();
                        // Detects how the word table is laid out. A non-null result means one row
                        // per word and language, told apart by a LanguageCode column. Null means
                        // one row per word with a column for each language.
                        ob = dw.CheckLanguageIsExist(LanguageDB, "t_SYS_MultiLanguageWords", "LanguageCode");
                        if (ob != null)
                        {
                            // "OTHER" rows are never limited by channel number. Every other group
                            // adds the channel filter shown in the else branch.
                            if (IOGroup == "OTHER")
                            {
                                s_sql.Clear();
                                s_sql.AppendLine(" select A.id,IOGroup,[LanguageText] AS IOName,IOAddress,IOValue,UpdateTime");
                                s_sql.AppendLine(string.Format (" from t_BAS_IOConfig{0} A", IOTableNo));
                                s_sql.AppendLine(string.Format (" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B",LanguageDB));
                                // The language condition sits in the ON clause rather than the
                                // WHERE clause. IO rows with no translation in the current
                                // language still come back, with a null IOName.
                                s_sql.AppendLine(string.Format(" On A.LanguageWordCode = B.WordCode  and B.LanguageCode ='{0}'", StrLanguage));
                                s_sql.AppendLine(string.Format(" where IOGroup='{0}'", SqlText(IOGroup)));
                            }
                            else
                            {
                                s_sql.Clear();
                                s_sql.AppendLine(" select A.id,IOGroup,[LanguageText] AS IOName,IOAddress,IOValue,UpdateTime");
                                s_sql.AppendLine(string.Format(" from t_BAS_IOConfig{0} A", IOTableNo));
                                s_sql.AppendLine(string.Format(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B", LanguageDB));
                                s_sql.AppendLine(string.Format(" On A.LanguageWordCode = B.WordCode  and B.LanguageCode ='{0}'", StrLanguage));
                                // Characters two and three of IOName are read as the channel
                                // number and compared with MachineType. For example, an IOName
                                // starting "X05" gives LEFT 3 = "X05", RIGHT 2 = "05" and CAST =
                                // 5, so the row is kept only when MachineType is 5 or more. The
                                // WHERE clause sees the table column IOName, not the translated
                                // text aliased as IOName in the select list.
                                s_sql.AppendLine(string.Format(" where IOGroup='{0}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={1}", SqlText(IOGroup), Common.Mtd.MachineType));
                            }
                        }
                        else
                        {
                            // In the column-per-language layout, the column to read is looked up
                            // from the current language. The result is placed inside brackets as
                            // B.[...] below.
                            StrLanguage = dw.GetLanguageCode(LanguageDB, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                            if (IOGroup == "OTHER")
                            {
                                s_sql.Clear();
                                s_sql.AppendLine(string.Format(" select A.id,IOGroup,B.[{0}] AS IOName,IOAddress,IOValue,UpdateTime", StrLanguage));
                                s_sql.AppendLine(string.Format(" from t_BAS_IOConfig{0} A", IOTableNo));
                                s_sql.AppendLine(string.Format (" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B",LanguageDB));
                                // There is no language condition here because the language is
                                // picked by the selected column rather than by row.
                                s_sql.AppendLine(" On A.LanguageWordCode = B.WordCode");
                                s_sql.AppendLine(string.Format(" where IOGroup='{0}'", SqlText(IOGroup)));
                            }
                            else
                            {
                                s_sql.Clear();
                                s_sql.AppendLine(string.Format(" select A.id,IOGroup,B.[{0}] AS IOName,IOAddress,IOValue,UpdateTime",StrLanguage));
                                s_sql.AppendLine(string.Format(" from t_BAS_IOConfig{0} A", IOTableNo));
                                s_sql.AppendLine(string.Format(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B", LanguageDB));
                                s_sql.AppendLine(" On A.LanguageWordCode = B.WordCode");
                                s_sql.AppendLine(string.Format(" where IOGroup='{0}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={1}", SqlText(IOGroup), Common.Mtd.MachineType));
                            }
                        }
                    }
                    else
                    {
                        // With no LanguageDB setting, the IO config table must itself have a
                        // column named after Common.Mtd.Language (for example [en-US]), which is
                        // read as IOName.
                        if (IOGroup == "OTHER")
                        {
                            s_sql.AppendFormat("select id,IOGroup,[{2}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where IOGroup='{1}'", IOTableNo, SqlText(IOGroup), Common.Mtd.Language);
                        }
                        else
                        {
                            // AppendFormat argument order matters here: {2} is MachineType and {3}
                            // is the language column. This differs from the "OTHER" branch above,
                            // where {2} is the language.
                            s_sql.AppendFormat("select id,IOGroup,[{3}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where IOGroup='{1}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={2}", IOTableNo, SqlText(IOGroup), Common.Mtd.MachineType, Common.Mtd.Language);
                        }
                    }
                }
                else
                {
                    // Reached when the IO config table has no LanguageWordCode column. The query
                    // then always reads the language-named column of the IO config table itself.
                    if (IOGroup == "OTHER")
                    {
                        s_sql.AppendFormat("select id,IOGroup,[{2}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where IOGroup='{1}'", IOTableNo, SqlText(IOGroup), Common.Mtd.Language);
                    }
                    else
                    {
                        s_sql.AppendFormat("select id,IOGroup,[{3}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where IOGroup='{1}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={2}", IOTableNo, SqlText(IOGroup), Common.Mtd.MachineType, Common.Mtd.Language);
                    }
                }

                // A new DB instance is created for each call. No connection or object is kept
                // between methods in this class.
                DB db = new DB();
                return db.ExecuteDataTable(s_sql.ToString());
            }
            catch { throw; }
        }

        //更新机台配置表
        public void SaveIO_Config(string IOTableNo, System.Data.DataTable dt, DataGridView dgv)
        {
            // Saves grid edits to the IO config table named by IOTableNo through DB.SaveDgvChg.
            // The selected columns match the ones read by GetIO_Config's fallback queries.
            try
            {
                StringBuilder sb = new StringBuilder();
                // The 1=0 condition returns no rows, so the query only supplies the column list,
                // including the current language column aliased as IOName. DB.SaveDgvChg receives
                // it together with the edited table and grid.
                sb.AppendFormat("select id,IOGroup,[{1}] AS IOName,IOAddress,IOValue,UpdateTime from t_BAS_IOConfig{0} where 1=0", IOTableNo,Common.Mtd.Language);

                DB db = new DB();
                db.SaveDgvChg(sb.ToString(), dt, dgv);
            }
            catch { throw; }
        }
        //工厂配置
        public DataTable GetFactoryConfig(string IOGroup)
        {
            // Joins t_BAS_IOConfig2 rows of one IO group to their channel's row in
            // t_BAS_MachineParameter. The result lets one grid show each IO setting beside that
            // channel's speeds and tolerances.
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Parameters are scaled by 1000 for display. For example, a stored Tolerance
                    // of 0.25 is shown as 250. SaveFactoryConfig divides by 1000 to store 0.25
                    // again.
                    sb.Append("select t1.id,IOGroup,IOName,IOAddress,IOValue,UpdateTime,t2.id pid,t2.Speed2*1000 Speed2,t2.Speed3*1000 Speed3,t2.Inching*1000 Inching,t2.DropDiff*1000 DropDiff,t2.Tolerance*1000 Tolerance from t_BAS_IOConfig2 t1 left join t_BAS_MachineParameter t2 ");
                    // The join pairs the two digits after the first character of IOName with the
                    // last two digits of ChannelNo. For example, an IOName starting "X03" meets
                    // ChannelNo "NO.03" because both give 3. The WHERE test on t2.ChannelNo drops
                    // IO rows that have no matching parameter row.
                    sb.AppendFormat(" on CAST(RIGHT(LEFT(IOName,3),2) AS INT)=CAST(RIGHT(t2.ChannelNo,2) AS INT) where IOGroup='{0}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={1} and t2.ChannelNo like 'NO.%'", SqlText(IOGroup), Common.Mtd.MachineType);
                }
                else
                {
                    sb.AppendLine("select t1.id,IOGroup,IOName,IOAddress,IOValue,UpdateTime,t2.id pid,t2.Speed2*1000 Speed2,t2.Speed3*1000 Speed3,t2.Inching*1000 Inching,t2.DropDiff*1000 DropDiff,t2.Tolerance*1000 Tolerance  ");
                    sb.AppendLine(" from t_BAS_IOConfig2 t1 left join t_BAS_MachineParameter t2");
                    sb.AppendLine(" on CAST(RIGHT(LEFT(IOName,3),2) AS INT)=CAST(RIGHT(t2.ChannelNo,2) AS INT)");
                    // In integrated mode, several machines share these tables, so the join must
                    // also match Corp and MachineID. Otherwise a channel would pair with every
                    // machine's row for the same number.
                    sb.AppendLine(" and t2.Corp=t1.Corp and t2.MachineID=t1.MachineID");
                    sb.AppendFormat(" where IOGroup='{0}' and CAST(RIGHT(LEFT(IOName,3),2) AS INT)<={1} and t2.ChannelNo like 'NO.%'", SqlText(IOGroup), Common.Mtd.MachineType);
                    // Limits the IO rows to the current BU_Code and MachineID. It is appended
                    // after the AppendFormat line, which has no line break, and the leading space
                    // keeps the SQL valid.
                    sb.AppendLine(string.Format (" and t1.Corp='{0}' and t1.MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch { throw; }
        }
        //获取默认的机台参数
        public DataTable GetMachineDefaultParameter()
        {
            // Returns every parameter row of the current MachineID with no channel-number limit.
            // Values are scaled by 1000, and the id is aliased pid, matching the column names
            // GetFactoryConfig uses.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id pid,ChannelNo,Speed2*1000 Speed2,Speed3*1000 Speed3,Inching*1000 Inching,DropDiff*1000 DropDiff,Tolerance*1000 Tolerance");
                sb.AppendLine(" from t_BAS_MachineParameter");
                sb.AppendFormat(" where  MachineID={0}", Common.Mtd.MachineID);
                // Only integrated mode adds the Corp filter. Without it, rows with the same
                // MachineID under another Corp would also be returned.
                if(Common.Mtd.IntegratedDbMode)
                sb.AppendLine(string.Format (" and Corp='{0}'",Common.Mtd.BU_Code));

                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch { throw; }
        }
        //获取机台参数
        public DataTable GetMachineParameter()
        {
            // Returns parameter rows for channels up to MachineType, scaled by 1000 for editing.
            // In non-integrated mode it does not filter by MachineID.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id pid,ChannelNo,Speed2*1000 Speed2,Speed3*1000 Speed3,Inching*1000 Inching,DropDiff*1000 DropDiff,Tolerance*1000 Tolerance");
                // The last two characters of ChannelNo are taken as the channel number. For
                // example, "NO.12" is kept only when MachineType is 12 or more. A ChannelNo whose
                // last two characters are not digits makes the CAST fail.
                sb.AppendFormat(" from t_BAS_MachineParameter where CAST(RIGHT(ChannelNo,2) AS INT)<={0} ",Common.Mtd.MachineType);
                if (Common.Mtd.IntegratedDbMode)
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code,Common.Mtd.MachineID));
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch { throw; }
        }
        //获取SWS机台参数
        public DataTable GetSWSMachineParameter()
        {
            // Combines each channel's parameters with the bucket of the same number. This lets the
            // SWS grid edit the bucket group and the channel parameters together.
            // SaveSWSMachineParameter writes the rows back using the bid and pid ids returned
            // here.
            try
            {
                StringBuilder sb = new StringBuilder();
                // The bucket group becomes a 0/1 value for a check box. 'S' gives 1, and any other
                // group, including null when no bucket matches, gives 0.
                sb.AppendLine(" select t2.id bid,case when t2.BucketGroup='S' then 1 else 0 end  BucketGroupValue, t1.id pid,ChannelNo");
                sb.AppendLine(" ,Speed2*1000 Speed2,Speed3*1000 Speed3,Inching*1000 Inching,DropDiff*1000 DropDiff,Tolerance*1000 Tolerance");
                sb.AppendLine(" from t_BAS_MachineParameter t1");
                // Buckets are matched by BucketNo equal to the full ChannelNo text, not by the
                // numeric part used in the WHERE clause.
                sb.AppendLine(" left join  t_BAS_Buckets t2 on t2.BucketNo = t1.ChannelNo");
                if (Common.Mtd.IntegratedDbMode)
                    sb.AppendLine(" and t2.Corp=t1.Corp and t2.MachineID=t1.MachineID");
                // This WHERE follows either the join line or the integrated-mode join condition,
                // so the join text must be complete before it.
                sb.AppendFormat(" where CAST(RIGHT(ChannelNo,2) AS INT)<={0} ", Common.Mtd.MachineType);
                if (Common.Mtd.IntegratedDbMode)
                    sb.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch { throw; }
        }
        //保存SWS机台参数
        public bool SaveSWSMachineParameter(DataTable dt)
        {
            // Turns each grid row into two UPDATE statements, one for the bucket group and one for
            // the machine parameters. All statements are collected into a list and passed to
            // DB.ExecuteSqlTran_1 in one call, whose bool result is returned.
            try
            {
                ArrayList sqllist = new ArrayList();
                StringBuilder sb = new StringBuilder();
                foreach (DataRow dr in dt.Rows)
                {
                    sb.Clear();
                    sb.AppendLine(" update t_BAS_Buckets ");
                    // Only the text "1" maps to 'S'. Any other value, including "0", blank or
                    // "True", stores 'B'.
                    if (dr["BucketGroupValue"].ToString() == "1")
                        sb.AppendLine(" set BucketGroup='S'");
                    else
                        sb.AppendLine(" set BucketGroup='B'");
                    // bid is the bucket id returned by GetSWSMachineParameter.
                    sb.AppendLine(string.Format (" where id={0}", dr["bid"].ToString()));
                    sqllist.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendLine(" update t_BAS_MachineParameter");
                    // A blank cell is stored as 0. Otherwise the displayed value is divided by
                    // 1000 to undo the read scaling, so a shown 250 is stored as 0.25. Text that
                    // is not a number makes Convert.ToDecimal throw FormatException.
                    sb.AppendLine(string.Format (" set Speed2={0}", string.IsNullOrWhiteSpace(dr["Speed2"].ToString()) ? 0 : Convert.ToDecimal(dr["Speed2"].ToString()) / 1000));
                    sb.AppendLine(string.Format (" , Speed3={0}", string.IsNullOrWhiteSpace(dr["Speed3"].ToString()) ? 0 : Convert.ToDecimal(dr["Speed3"].ToString()) / 1000));
                    sb.AppendLine(string.Format (" , Tolerance={0}", string.IsNullOrWhiteSpace(dr["Tolerance"].ToString()) ? 0 : Convert.ToDecimal(dr["Tolerance"].ToString()) / 1000));
                    sb.AppendLine(string.Format (" , DropDiff={0}", string.IsNullOrWhiteSpace(dr["DropDiff"].ToString()) ? 0 : Convert.ToDecimal(dr["DropDiff"].ToString()) / 1000));
                    sb.AppendLine(string.Format (" , Inching={0}", string.IsNullOrWhiteSpace(dr["Inching"].ToString()) ? 0 : Convert.ToDecimal(dr["Inching"].ToString()) / 1000));
                    // pid is the t_BAS_MachineParameter id aliased in the read query.
                    sb.AppendLine(string.Format (" where id={0}", dr["pid"].ToString()));
                    sqllist.Add(sb.ToString());
                }
                DB db = new DB();
                // The bucket and parameter updates for all rows go in the same call, bucket update
                // first for each row.
                return db.ExecuteSqlTran_1(sqllist);
               
            }
            catch { throw; }
        }
        //保存机台参数
        public void SaveMachineParameter(List<MachineParametersModel> ltMpm)
        {
            // Builds one UPDATE for each model, dividing every parameter by 1000 to return from
            // the display scale, and hands the whole list to DB.ExecuteSqlTran in one call. An
            // empty list passes an empty statement list.
            try
            {
                List<string> sqlList = new List<string>();
                StringBuilder strsql = new StringBuilder();
                foreach (MachineParametersModel mpm in ltMpm)
                {
                    // The values are placed into the SQL with their default ToString formatting,
                    // and id selects the row to change.
                    strsql.AppendFormat("update t_BAS_MachineParameter set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4} where id={5}",
                        mpm.Speed2 / 1000,
                        mpm.Speed3 / 1000,
                        mpm.Inching / 1000,
                        mpm.DropDiff / 1000,
                        mpm.Tolerance / 1000,
                        mpm.id);
                    sqlList.Add(strsql.ToString());
                    // The builder is cleared after each statement so the next AppendFormat does
                    // not join onto the previous UPDATE.
                    strsql.Clear();
                }
                DB db = new DB();
                db.ExecuteSqlTran(sqlList);
            }
            catch { throw; }
        }
        //保存工厂配置及机台参数

        public void SaveFactoryConfig(List<IOConfigModel> ltIO, List<MachineParametersModel> ltMpm)
        {
            // Saves IO values and machine parameters from the factory configuration screen
            // together. IO config updates come first in the list, then parameter updates, and all
            // go to DB.ExecuteSqlTran in one call.
            try
            {
                List<string> sqlList = new List<string>();
                StringBuilder strsql = new StringBuilder();
                string UpdateTime = "";
                foreach (IOConfigModel iom in ltIO)
                {
                    // A model with no UpdateTime is stamped with the current local time. The fixed
                    // yyyy-MM-dd HH:mm:ss format keeps the text readable as a date by SQL Server,
                    // for example "2000-01-31 08:05:00".
                    UpdateTime = iom.UpdateTime == null ? System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : iom.UpdateTime.Value.ToString("yyyy-MM-dd HH:mm:ss");
                    // Only IOValue goes through SqlText because it is the only free-text value.
                    // The id and formatted time come from typed values.
                    strsql.AppendFormat("update t_BAS_IOConfig2 set IOValue='{0}',UpdateTime='{1}' where id={2}", SqlText(iom.IOValue),UpdateTime, iom.id);
                    sqlList.Add(strsql.ToString());
                    strsql.Clear();
                }
                // The parameter updates repeat SaveMachineParameter's statement, including the
                // division by 1000, so the scaling matches GetFactoryConfig's ×1000.
                foreach (MachineParametersModel mpm in ltMpm)
                {
                    strsql.AppendFormat("update t_BAS_MachineParameter set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4} where id={5}",
                        mpm.Speed2 / 1000,
                        mpm.Speed3 / 1000,
                        mpm.Inching / 1000,
                        mpm.DropDiff / 1000,
                        mpm.Tolerance / 1000,
                        mpm.id);
                    sqlList.Add(strsql.ToString());
                    strsql.Clear();
                }
                DB db = new DB();
                // If any value fails to format, the exception is raised before this call, so no
                // statement is sent.
                db.ExecuteSqlTran(sqlList);
            }
            catch { throw; }
        }
        //获取角色
        public DataTable GetRoles()
        {
            // Lists the roles whose LevelID does not exceed the current user's level, lowest level
            // first. A user therefore never sees a role above their own.
            try
            {
                StringBuilder sb = new StringBuilder("select id,LevelName from t_SYS_Encryption");
                // UserLevel is placed into the SQL directly as a number.
                sb.AppendFormat(" where LevelID<={0}",Common.Mtd.UserLevel);
                sb.Append(" Order by LevelID");
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch { throw; }
        }
        //修改密码
        public void UpdatePassword(string LevelID, string Password)
        {
            // Stores the value returned by Common.Mtd.MD5 for the new password on one row of
            // t_SYS_Encryption. The LevelID argument is matched against the id column, not the
            // LevelID column.
            try
            {
                StringBuilder strsql = new StringBuilder();
                // int.Parse throws FormatException when LevelID is not a whole number, so nothing
                // is sent to the database in that case.
                strsql.AppendFormat("update t_SYS_Encryption set Password='{0}' where id={1}", new Common.Mtd().MD5(Password), int.Parse(LevelID));
                DB db = new DB();
                db.ExecuteNonQuery(strsql.ToString());
            }
            catch { throw; }
        }
        //获取角色所有表
        public DataTable GetLevels()
        {
            // Returns every role ordered by LevelID, without the user-level limit GetRoles
            // applies.
            try
            {
                DB db = new DB();
                return db.ExecuteDataTable("select id,LevelID,LevelName from t_SYS_Encryption Order by LevelID");
            }
            catch { throw; }
        }
        //修改配置时判断密码
        public bool UserLogin(string LevelID, string strPassword)
        {
            // Confirms a password before configuration changes. The password is hashed the same
            // way as in UpdatePassword, and the method returns true when at least one row has that
            // id and that hash.
            try
            {
                DB db = new DB();
                // ExecuteScalar's COUNT result is turned into text and parsed, so the comparison
                // is a plain integer count greater than zero.
                return int.Parse(db.ExecuteScalar("select COUNT(id) from t_SYS_Encryption where id=" + int.Parse(LevelID) + " and Password='" + new Common.Mtd().MD5(strPassword) + "'").ToString()) > 0;
            }
            catch { throw; }
        }
        //清空数据
        public void ClearDatabase(List<string> ltTables)
        {
            // Resets each table group named in ltTables. Default rows are read from XML files
            // under the relative XML folder and saved through D_MainForm.SaveDataTableToDB as each
            // case runs. TRUNCATE or DELETE statements are collected in ltSql and sent together
            // only after the loop. Some shift deletes and inserts in integrated mode run at once
            // through db.ExecuteNonQuery.
            try
            {
                // These objects are shared by every case in the loop: xmlDoc is reloaded for each
                // file, strSql is cleared after each statement, and ltSql grows until the final
                // transaction call.
                D_MainForm dm = new D_MainForm();
                XmlDocument xmlDoc = new XmlDocument();
                DB db = new DB();
                Common.Mtd mtd = new Common.Mtd();
                StringBuilder strSql = new StringBuilder();
                List<string> ltSql = new List<string>();
                foreach (string str in ltTables)
                {
                    // Names not listed in the switch are ignored without error, so the caller's
                    // spelling must match the case labels exactly.
                    switch (str)
                    {
                        case "Buckets":
                            // FunctionType 2 loads the "2" variants of the bucket and channel
                            // files and leaves MachineCode as it is in the file. Other values load
                            // the plain files and overwrite MachineCode with MachineID.
                            if (Common.Mtd.FunctionType == 2)
                            {
                                if (!Common.Mtd.IntegratedDbMode)
                                {
                                    //配合系统
                                    xmlDoc.Load(@"XML\Buckets2.xml");
                                    // The column list passed to SaveDataTableToDB has no Corp
                                    // column in non-integrated mode. Integrated mode adds Corp,
                                    // which UptMachineID fills from BU_Code.
                                    dm.SaveDataTableToDB("t_BAS_Buckets", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select MachineID,MachineCode,BucketGroup,BucketNo,PartNo from t_BAS_Buckets where 1=0");

                                    xmlDoc.Load(@"XML\MachineChannels2.xml");
                                    dm.SaveDataTableToDB("t_BAS_MachineChannels", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select MachineID,MachineCode,ChannelNo,BucketID from t_BAS_MachineChannels where 1=0");
                                }
                                else
                                {
                                    //SCAN
                                    xmlDoc.Load(@"XML\Buckets2.xml");
                                    dm.SaveDataTableToDB("t_BAS_Buckets", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select Corp,MachineID,MachineCode,BucketGroup,BucketNo,PartNo from t_BAS_Buckets where 1=0");
                                    //先获取料桶id
                                    strSql.Clear();
                                    // Bucket ids exist only after the bucket rows above have been
                                    // saved, so this query has to follow that save. It reads back
                                    // the ids for the current Corp and MachineID.
                                    strSql.AppendLine(" select id,BucketNo from t_BAS_Buckets");
                                    strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    DataTable dt_Buckets = new DB().ExecuteDataTable(strSql.ToString());
                                    strSql.Clear();
                                    //根据料桶获取料桶id更新通道配置表
                                    xmlDoc.Load(@"XML\MachineChannels2.xml");
                                    // UptBucketID fills each channel's BucketID from the bucket
                                    // whose BucketNo equals the channel's ChannelNo. UptMachineID
                                    // then stamps Corp and MachineID on the same table before it
                                    // is saved.
                                    dm.SaveDataTableToDB("t_BAS_MachineChannels", UptMachineID(UptBucketID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], dt_Buckets)), "select Corp,MachineID,MachineCode,ChannelNo,BucketID from t_BAS_MachineChannels where 1=0");
                                }
                            }
                            else
                            {
                                if (!Common.Mtd.IntegratedDbMode)
                                {
                                    //配合系统
                                    xmlDoc.Load(@"XML\Buckets.xml");
                                    // Passing true makes UptMachineID also write MachineID into
                                    // MachineCode.
                                    dm.SaveDataTableToDB("t_BAS_Buckets", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], true), "select MachineID,MachineCode,BucketGroup,BucketNo,PartNo from t_BAS_Buckets where 1=0");

                                    xmlDoc.Load(@"XML\MachineChannels.xml");
                                    dm.SaveDataTableToDB("t_BAS_MachineChannels", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], true), "select MachineID,MachineCode,ChannelNo,BucketID from t_BAS_MachineChannels where 1=0");
                                }
                                else
                                {
                                    //SCAN
                                    xmlDoc.Load(@"XML\Buckets.xml");
                                    dm.SaveDataTableToDB("t_BAS_Buckets", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], true), "select Corp,MachineID,MachineCode,BucketGroup,BucketNo,PartNo from t_BAS_Buckets where 1=0");
                                    strSql.Clear();
                                    strSql.AppendLine(" select id,BucketNo from t_BAS_Buckets");
                                    strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    DataTable dt_Buckets = new DB().ExecuteDataTable(strSql.ToString());
                                    strSql.Clear();
                                    xmlDoc.Load(@"XML\MachineChannels.xml");
                                    // Same order as the FunctionType 2 branch: buckets saved,
                                    // their ids read back, then channels saved with BucketID
                                    // filled in. The only difference is that MachineCode is
                                    // overwritten with MachineID.
                                    dm.SaveDataTableToDB("t_BAS_MachineChannels", UptMachineID(UptBucketID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], dt_Buckets), true), "select Corp,MachineID,MachineCode,ChannelNo,BucketID from t_BAS_MachineChannels where 1=0");
                                }
                            }
                            break;
                        case "IOConfig1":
                            if (!Common.Mtd.IntegratedDbMode)
                            {
                                xmlDoc.Load(@"XML\IOConfig1.xml");
                                // IO config 1 keeps the names in three language columns and the
                                // LanguageWordCode. These are the columns GetIO_Config reads,
                                // depending on the language settings.
                                dm.SaveDataTableToDB("t_BAS_IOConfig1", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select MachineID,IOGroup,IOName,[zh-CN],[zh-TW],[en-US],IOAddress,IOLength,IOValue,LanguageWordCode from t_BAS_IOConfig1 where 1=0");
                            }
                            else
                            {
                                xmlDoc.Load(@"XML\IOConfig1.xml");
                                dm.SaveDataTableToDB("t_BAS_IOConfig1", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select Corp,MachineID,IOGroup,IOName,[zh-CN],[zh-TW],[en-US],IOAddress,IOLength,IOValue,LanguageWordCode from t_BAS_IOConfig1 where 1=0");
                            }
                            break;
                        case "IOConfig2":
                            if (!Common.Mtd.IntegratedDbMode)
                            {
                                xmlDoc.Load(@"XML\IOConfig2.xml");
                                // IO config 2 has no language columns. IOValue is not in the
                                // column list, so only group, name, address and length come from
                                // the file.
                                dm.SaveDataTableToDB("t_BAS_IOConfig2", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select MachineID,IOGroup,IOName,IOAddress,IOLength from t_BAS_IOConfig2 where 1=0");
                            }
                            else
                            {
                                xmlDoc.Load(@"XML\IOConfig2.xml");
                                dm.SaveDataTableToDB("t_BAS_IOConfig2", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select Corp,MachineID,IOGroup,IOName,IOAddress,IOLength from t_BAS_IOConfig2 where 1=0");
                            }
                            break;
                        case "MachineParameter":
                            if (Common.Mtd.FunctionType == 2)
                            {
                                if (!Common.Mtd.IntegratedDbMode)
                                {
                                    //配合系统
                                    xmlDoc.Load(@"XML\MachineParameter2.xml");
                                    // Default parameters come from the file already in the stored
                                    // scale, so nothing is divided by 1000 here.
                                    dm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_MachineParameter where 1=0");
                                }
                                else
                                {
                                    //SCAN
                                    xmlDoc.Load(@"XML\MachineParameter2.xml");
                                    dm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select Corp,MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_MachineParameter where 1=0");

                                }
                            }
                            else
                            {
                                if (!Common.Mtd.IntegratedDbMode)
                                {
                                    xmlDoc.Load(@"XML\MachineParameter.xml");
                                    dm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], true), "select MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_MachineParameter where 1=0");
                                }
                                else
                                {
                                    xmlDoc.Load(@"XML\MachineParameter.xml");
                                    dm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], true), "select Corp,MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_MachineParameter where 1=0");
                                }
                            }
                            break;
                        case "WordBank":
                            xmlDoc.Load(@"XML\WordBank.xml");
                            // The word bank is not machine-specific, so the table goes straight
                            // from the XML to the save without UptMachineID.
                            dm.SaveDataTableToDB("t_SYS_WordBank", mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0],
                                "select WordGroup,WordCode,WordName,[zh-CN],[zh-TW],[en-US],SortID,LanguageWordCode from t_SYS_WordBank where 1=0");
                            break;
                        case "Other":
                            // Non-integrated mode clears whole tables with TRUNCATE. Integrated
                            // mode deletes only rows of the current Corp and MachineID because the
                            // tables are shared.
                            if (!Common.Mtd.IntegratedDbMode)
                            {
                                // These statements are only queued here. They run with ltSql after
                                // the loop, not at this point.
                                strSql.Append("truncate table t_BAS_BucketStock");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_BAS_BucketStockAdjustment");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_BAS_BucketStockWorkOrder");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_BAS_MaterialBarcode");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_BAS_Parts");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_MFG_Formula");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_MFG_FormulaEntry");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_MFG_FormulaParameter");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_MFG_RealtimeWeighingRecord");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_MFG_WeighingRecord");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_MFG_WeighingRecordBarcode");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_MFG_WorkOrder");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_MFG_WorkOrderCompletionBarcode");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_MFG_WorkOrderFormula");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                strSql.Append("truncate table t_SYS_AlarmLog");
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                // Tables that may not exist are first checked through
                                // dbo.SysObjects and object_id. A TRUNCATE on a missing table
                                // would raise an error when the queued statements run.
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_ProcErrorLog]')").ToString()) > 0)
                                {
                                    strSql.Append("truncate table t_SYS_ProcErrorLog");
                                    ltSql.Add(strSql.ToString());
                                    strSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_UploadTasks]')").ToString()) > 0)
                                {
                                    strSql.Append("truncate table t_SYS_UploadTasks");
                                    ltSql.Add(strSql.ToString());
                                    strSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_InterfaceLog]')").ToString()) > 0)
                                {
                                    strSql.Append("truncate table t_SYS_InterfaceLog");
                                    ltSql.Add(strSql.ToString());
                                    strSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_FormulaGroup]')").ToString()) > 0)
                                {
                                    strSql.Append("truncate table t_SYS_FormulaGroup");
                                    ltSql.Add(strSql.ToString());
                                    strSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Groups]')").ToString()) > 0)
                                {
                                    xmlDoc.Load(@"XML\Groups.xml");
                                    // The Groups file is saved as soon as the table exists. This
                                    // happens before the queued truncates run, which do not touch
                                    // t_BAS_Groups.
                                    dm.SaveDataTableToDB("t_BAS_Groups", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select [GroupNo] from t_BAS_Groups where 1=0");
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Shifts]')").ToString()) > 0)
                                {
                                    xmlDoc.Load(@"XML\Shifts.xml");
                                    // The same Shifts file is saved to both the shift table and
                                    // its history table, and the same ShiftsEntry file is saved to
                                    // the entry table and its history.
                                    dm.SaveDataTableToDB("t_BAS_Shifts", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select [Guid],ShiftNo,IsDefault,IsEffect from t_BAS_Shifts where 1=0");
                                    xmlDoc.Load(@"XML\Shifts.xml");
                                    dm.SaveDataTableToDB("t_BAS_ShiftsHistory", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select [Guid],ShiftNo,IsDefault,IsEffect from t_BAS_ShiftsHistory where 1=0");
                                    xmlDoc.Load(@"XML\ShiftsEntry.xml");
                                    dm.SaveDataTableToDB("t_BAS_ShiftsEntry", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntry where 1=0");
                                    xmlDoc.Load(@"XML\ShiftsEntry.xml");
                                    dm.SaveDataTableToDB("t_BAS_ShiftsEntryHistory", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntryHistory where 1=0");

                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_EmptyBucketCheckScale]')").ToString()) > 0)
                                {
                                    strSql.Append("truncate table t_MFG_EmptyBucketCheckScale");
                                    ltSql.Add(strSql.ToString());
                                    strSql.Clear();
                                }
                            }
                            else
                            {
                                strSql.AppendLine("delete from LineInventory.dbo.t_BAS_BucketStock");
                                // AND binds tighter than OR, so this removes rows of the current
                                // Corp and MachineID in AreaNo 1, and also every row with a null
                                // Corp or MachineID in any area. The table lives in the
                                // LineInventory database.
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} and AreaNo=1 or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from LineInventory.dbo.t_BAS_BucketStockAdjustment");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} and AreaNo=1 or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from t_BAS_BucketStockWorkOrder");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                // Formula entries carry no Corp or MachineID of their own, so they
                                // are found through their parent formula. This statement is queued
                                // before the t_MFG_Formula delete so the parent rows still exist
                                // when it runs.
                                strSql.AppendLine("delete [t_MFG_FormulaEntry] from [t_MFG_FormulaEntry]  ");
                                strSql.AppendLine(" left join t_MFG_Formula");
                                strSql.AppendLine(" on [t_MFG_FormulaEntry].MFormulaGUID=t_MFG_Formula.[GUID]");
                                strSql.AppendLine(string.Format(" where t_MFG_Formula.Corp='{0}' and t_MFG_Formula.MachineID={1} or (t_MFG_Formula.Corp is null or t_MFG_Formula.MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from t_MFG_FormulaParameter");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from t_MFG_Formula");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null) ", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from t_SYS_FormulaGroup");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from t_MFG_WorkOrder");
                                // Work orders store the business unit in a BU_Code column instead
                                // of Corp. The value still comes from Common.Mtd.BU_Code.
                                strSql.AppendLine(string.Format(" where BU_Code='{0}' and MachineID={1} or (BU_Code is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from t_MFG_WorkOrderFormula");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                // Weighing records, barcodes and alarm logs are deleted from the
                                // PMS database by explicit three-part names.
                                strSql.AppendLine("delete from PMS.dbo.t_MFG_WeighingRecord");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from PMS.dbo.t_MFG_WeighingRecordBarcode");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from PMS.dbo.t_MFG_WorkOrderCompletionBarcode");    
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();

                                strSql.AppendLine("delete from PMS.dbo.t_SYS_AlarmLog");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                                // As in non-integrated mode, the optional log tables are only
                                // touched when they exist.
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_ProcErrorLog]')").ToString()) > 0)
                                {                       
                                    strSql.AppendLine("delete from t_SYS_ProcErrorLog");
                                    strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    ltSql.Add(strSql.ToString());
                                    strSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_InterfaceLog]')").ToString()) > 0)
                                {
                                    strSql.AppendLine("delete from t_SYS_InterfaceLog");
                                    strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    ltSql.Add(strSql.ToString());
                                    strSql.Clear();
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Groups]')").ToString()) > 0)
                                {
                                    xmlDoc.Load(@"XML\Groups.xml");
                                    // Integrated mode adds Corp and MachineID to the saved Groups
                                    // columns, and UptMachineID fills them.
                                    dm.SaveDataTableToDB("t_BAS_Groups", UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), "select Corp,MachineID,[GroupNo] from t_BAS_Groups where 1=0");
                                }
                                if (int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Shifts]')").ToString()) > 0)
                                {
                                    // Unlike the other integrated deletes, these shift entry
                                    // deletes run at once through ExecuteNonQuery. They are not
                                    // part of the final ltSql transaction, so they stay done even
                                    // if that transaction later fails.
                                    strSql.Clear();
                                    // Entries are chosen by the Guid of their shift, because entry
                                    // rows have no Corp or MachineID. The same AND/OR grouping as
                                    // the other deletes applies inside the subquery.
                                    strSql.AppendLine(" delete from t_BAS_ShiftsEntry");
                                    strSql.AppendLine(" where ShiftGuid in ");
                                    strSql.AppendLine(string.Format(" (select [Guid] from t_BAS_Shifts where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null))", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    db.ExecuteNonQuery(strSql.ToString());
                                    strSql.Clear();

                                    strSql.AppendLine(" delete from t_BAS_ShiftsEntryHistory");
                                    strSql.AppendLine(" where ShiftGuid in ");
                                    strSql.AppendLine(string.Format(" (select [Guid] from t_BAS_ShiftsHistory where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null))", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                    db.ExecuteNonQuery(strSql.ToString());
                                    strSql.Clear();

                                    xmlDoc.Load(@"XML\ShiftsEntry.xml");
                                    // The file must contain at least one entry row, since Rows[0]
                                    // is read next and an empty table makes it throw.
                                    DataTable dtShifts1 = UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]);
                                    // Every entry gets one ShiftGuid made by putting MachineID in
                                    // front of the first row's ShiftGuid. For example, MachineID 7
                                    // and a file value "abc" give "7abc". This keeps one machine's
                                    // default shift apart from another's in the shared table.
                                    string strShiftGuid = Common.Mtd.MachineID.ToString() + dtShifts1.Rows[0]["ShiftGuid"].ToString();
                                    foreach (DataRow dr in dtShifts1.Rows)
                                    {
                                        dr["ShiftGuid"] = strShiftGuid;
                                    }
                                    // This save goes through DB.SaveDataTableToDB, which takes the
                                    // schema query and then the table, unlike D_MainForm's
                                    // version, which also takes a table name.
                                    db.SaveDataTableToDB("select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntry where 1=0", dtShifts1);
                                    //插入历史档
                                    strSql.Clear();
                                    // Copies the just-saved entries into the history table by
                                    // selecting them back by their new ShiftGuid. This is why the
                                    // entry save has to finish before this insert.
                                    strSql.AppendLine(" insert t_BAS_ShiftsEntryHistory ([ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo])");
                                    strSql.AppendLine(" select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo]");
                                    strSql.AppendLine(" from t_BAS_ShiftsEntry ");
                                    strSql.AppendLine(string.Format (" where ShiftGuid='{0}'",strShiftGuid ));
                                    db.ExecuteNonQuery(strSql.ToString());


                                    xmlDoc.Load(@"XML\Shifts.xml");
                                    DataTable dtShifts = UptMachineID(mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]);
                                    // Only the first shift row gets the MachineID prefix. If
                                    // Shifts.xml and ShiftsEntry.xml carry the same GUID, the
                                    // shift and its entries end up with the same prefixed value.
                                    strShiftGuid = Common.Mtd.MachineID + dtShifts.Rows[0]["Guid"].ToString();
                                    dtShifts.Rows[0]["Guid"] = strShiftGuid;
                                    dm.SaveDataTableToDB("t_BAS_Shifts", dtShifts, "select Corp,MachineID,[Guid],ShiftNo,IsDefault,IsEffect from t_BAS_Shifts where 1=0");
                                    strSql.Clear();
                                    // The shift row is copied to history by the prefixed Guid just
                                    // written, in the same way as the entries above.
                                    strSql.AppendLine(" insert t_BAS_ShiftsHistory (Corp,MachineID,[Guid],ShiftNo,IsDefault,IsEffect)");
                                    strSql.AppendLine(" select Corp,MachineID,[Guid],ShiftNo,IsDefault,IsEffect");
                                    strSql.AppendLine(" from t_BAS_Shifts ");
                                    strSql.AppendLine(string.Format(" where [Guid]='{0}'",  strShiftGuid  ));
                                    db.ExecuteNonQuery(strSql.ToString());


                                }
                                // This delete is queued in integrated mode without an existence
                                // check, unlike the non-integrated truncate of the same table.
                                strSql.AppendLine("delete from PMS.dbo.t_MFG_EmptyBucketCheckScale");
                                strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                                ltSql.Add(strSql.ToString());
                                strSql.Clear();
                            }
                            break;
                    }
                }
                // All queued TRUNCATE and DELETE statements from every case go in one
                // DB.ExecuteSqlTran call. An empty list results when only XML-loading cases were
                // chosen.
                db.ExecuteSqlTran(ltSql);
            }
            catch { throw; }
        }
        //获取菜单项
        public DataTable GetMenuLevels(bool IsAdvanced)
        {
            // Returns the menu items and the role level each needs. Advanced mode lists all items.
            // Otherwise items at level 9 or above are left out of the grid.
            try
            {
                StringBuilder sb = new StringBuilder();
                if (IsAdvanced)
                {
                    sb.Append("select id,MenuName,MenuHeader,LevelID from t_SYS_MenuLevel");
                }
                else
                {
                    sb.Append("select id,MenuName,MenuHeader,LevelID from t_SYS_MenuLevel where LevelID<9");
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        //保存菜单
        public void SaveMenuLevels(DataTable dt, DataGridView dgv)
        {
            // Saves grid edits to t_SYS_MenuLevel. The 1=0 query only supplies the column list
            // that DB.SaveDgvChg works against.
            try
            {
                DB db = new DB();
                db.SaveDgvChg("select id,MenuName,MenuHeader,LevelID from t_SYS_MenuLevel where 1=0", dt, dgv);
            }
            catch { throw; }
        }

        //更新MachineID;
        public DataTable UptMachineID(DataTable dt, bool isUptMachineCode = false)
        {
            // Rewrites every row of a default table so it belongs to the current business unit and
            // machine. The table is changed in place and the same instance is returned, so the
            // call can be nested inside a save. A null table is returned as null, and columns the
            // table lacks are skipped.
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
                            // MachineCode receives the numeric MachineID, not a separate code.
                            // This only happens when the caller passes true.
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


        //更新BucketID
        public DataTable UptBucketID(DataTable dt, DataTable dtBuckets)
        {
            // Fills each channel row's BucketID with the database id of the bucket whose BucketNo
            // equals the row's ChannelNo. The bucket ids are read in ClearDatabase after the
            // buckets are saved. Nothing changes when either table is null or the channel table
            // has no BucketID column.
            try
            {
                if (dt != null && dtBuckets != null && dt.Columns.Contains("BucketID"))
                {
                    //读取通道配置表的料桶id
                    int BucketID = 0;
                    string ChannelNo = string.Empty;
                    foreach (DataRow dr in dt.Rows)
                    {
                        ChannelNo = dr["ChannelNo"].ToString();
                        // The comparison is an exact, case-sensitive string match between BucketNo
                        // and ChannelNo, for example "NO.03" matching only "NO.03".
                        var query = from q in dtBuckets.AsEnumerable()
                                    where q.Field<string>("BucketNo").Equals(ChannelNo)
                                    select q;
                        if (query != null && query.ToList().Count > 0)
                        {
                            // Field<int> requires the id column to hold integers. If several
                            // buckets share a BucketNo, the first one in dtBuckets is used.
                            BucketID = query.FirstOrDefault().Field<int>("id");
                        }
                        dr["BucketID"] = BucketID;
                    }
                }
                return dt;
            }
            catch
            {
                throw;
            }
        }


        ///将Datatable写入XML中
        public void WriteDtToXml(string IOGroup, string pFilePath, DataTable pDt)
        {
            // Brings an IO value XML file in line with a table for one IO group. A missing file is
            // created with CreateFileAndRoot. A file without this group gets new group elements
            // from WriteDtToXml2. A file that has the group gets an Address element, through
            // CreateAddressNode, for each table address not already in the file.
            try
            {
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(pFilePath);

                    //将XML文档中已有的分组保存到数组，判断传入的数据IO组是否已经在文档中存在
                    List<string> arrlist = new List<string>();
                    // Group names come from the Name attribute of every IOGroup element. An
                    // IOGroup element without Name makes this loop throw.
                    XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName("IOGroup");
                    foreach (XmlNode xe in xmlNodeList)
                    {
                        arrlist.Add(xe.Attributes["Name"].Value);
                    }

                    //检查XML文档
                    if (arrlist.Contains(IOGroup) == true)
                    {
                        //查看在XML文档是否已经存在dataTable某行的IO地址
                        List<string> arrlist1 = new List<string>();
                        // The addresses are gathered from every Address element in the whole
                        // document, not only from this group. An address already present under
                        // another group is treated as existing and is not added.
                        XmlNodeList xlist1 = xmlDoc.GetElementsByTagName("Address");
                        foreach (XmlNode x1 in xlist1)
                        {
                            arrlist1.Add(x1.Attributes["IOAddress"].Value);
                        }


                        //判断是否已经存在
                        for (int i = 0; i < pDt.Rows.Count; i++)
                        {
                            // The value in column index 2 is used as the address key, so the
                            // table's columns must be in the order this method and
                            // CreateAddressNode expect.
                            string address = pDt.Rows[i][2].ToString();
                            if (arrlist1.Contains(address) == false)
                            {
                                // Each missing address reloads and saves the file separately in
                                // CreateAddressNode. The file on disk is up to date before the
                                // next address is checked.
                                CreateAddressNode(IOGroup, pFilePath, pDt, address);//新增IO地址
                            }
                        }
                    }
                    else
                    {
                        //如果当前XML中没有IO组，增加IO组
                        WriteDtToXml2(IOGroup, pFilePath, pDt);
                    }

                }
                else
                {
                    //创建一个新文件，如果是首次写入
                    CreateFileAndRoot(IOGroup, pFilePath, pDt);
                }
            }
            catch { throw; }
        }

        ///增加IO地址
        public void CreateAddressNode(string IOGroup, string pFilePath, DataTable pDt, string address)
        {
            // Reloads the file, finds the IOGroup element named by IOGroup, and appends an Address
            // element built from the rows whose column index 2 equals address: name from index 5,
            // address from 2, value from 3. The file is saved after each case. Group names other
            // than the four case labels change nothing.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(pFilePath);

                //***该部分增加IO组节点***
                XmlNode IOGroupNode;
                switch (IOGroup)
                {
                    //手动作业
                    case "INCH_ON_T":

                        // SelectSingleNode returns the first IOGroup whose Name attribute equals
                        // the literal group name.
                        IOGroupNode = doc.SelectSingleNode("//IOGroup[@Name = 'INCH_ON_T']");
                        // The rows are grouped by IOGroup, and one Address element is appended for
                        // each distinct group in pDt. A table with rows from two groups therefore
                        // adds two elements with the same attributes.
                        var query = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("IOName")) group w by w.Field<string>("IOGroup");
                        query.ToList().ForEach(q =>
                        {
                            XmlNode RecNode = doc.CreateNode(XmlNodeType.Element, "Address", null);
                            // All rows are scanned, and a later matching row overwrites the
                            // attributes set by an earlier one. If no row matches, the element is
                            // appended with no attributes.
                            for (int rn = 0; rn < pDt.Rows.Count; rn++)
                            {
                                if (pDt.Rows[rn][2].ToString() != address) continue;
                                ((XmlElement)RecNode).SetAttribute("IOName", pDt.Rows[rn][5].ToString());
                                ((XmlElement)RecNode).SetAttribute("IOAddress", pDt.Rows[rn][2].ToString());
                                ((XmlElement)RecNode).SetAttribute("IOValue", pDt.Rows[rn][3].ToString());
                            }
                            IOGroupNode.AppendChild(RecNode);
                        });
                        //更新XML数据
                        doc.Save(pFilePath);
                        break;


                    //设备测试
                    case "INCH_OFF_T":
                        IOGroupNode = doc.SelectSingleNode("//IOGroup[@Name = 'INCH_OFF_T']");

                        // This case orders by id instead of IOName. Field<string> requires the id
                        // column to hold strings, or it throws InvalidCastException.
                        var query1 = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("id")) group w by w.Field<string>("IOGroup");
                        query1.ToList().ForEach(q =>
                        {
                            XmlNode RecNode = doc.CreateNode(XmlNodeType.Element, "Address", null);
                            for (int rn = 0; rn < pDt.Rows.Count; rn++)
                            {
                                if (pDt.Rows[rn][2].ToString() != address) continue;
                                ((XmlElement)RecNode).SetAttribute("IOName", pDt.Rows[rn][5].ToString());
                                ((XmlElement)RecNode).SetAttribute("IOAddress", pDt.Rows[rn][2].ToString());
                                ((XmlElement)RecNode).SetAttribute("IOValue", pDt.Rows[rn][3].ToString());
                            }
                            IOGroupNode.AppendChild(RecNode);
                        });
                        //更新XML数据
                        doc.Save(pFilePath);
                        break;

                    case "S_OV_T":
                        IOGroupNode = doc.SelectSingleNode("//IOGroup[@Name = 'S_OV_T']");

                        var query2 = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("id")) group w by w.Field<string>("IOGroup");
                        query2.ToList().ForEach(q =>
                        {
                            XmlNode RecNode = doc.CreateNode(XmlNodeType.Element, "Address", null);
                            for (int rn = 0; rn < pDt.Rows.Count; rn++)
                            {
                                if (pDt.Rows[rn][2].ToString() != address) continue;
                                ((XmlElement)RecNode).SetAttribute("IOName", pDt.Rows[rn][5].ToString());
                                ((XmlElement)RecNode).SetAttribute("IOAddress", pDt.Rows[rn][2].ToString());
                                ((XmlElement)RecNode).SetAttribute("IOValue", pDt.Rows[rn][3].ToString());
                            }
                            IOGroupNode.AppendChild(RecNode);
                        });
                        //更新XML数据
                        doc.Save(pFilePath);
                        break;

                    case "OTHER":
                        IOGroupNode = doc.SelectSingleNode("//IOGroup[@Name = 'OTHER']");

                        var query3 = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("id")) group w by w.Field<string>("IOGroup");
                        query3.ToList().ForEach(q =>
                        {
                            XmlNode RecNode = doc.CreateNode(XmlNodeType.Element, "Address", null);
                            for (int rn = 0; rn < pDt.Rows.Count; rn++)
                            {
                                if (pDt.Rows[rn][2].ToString() != address) continue;
                                ((XmlElement)RecNode).SetAttribute("IOName", pDt.Rows[rn][5].ToString());
                                ((XmlElement)RecNode).SetAttribute("IOAddress", pDt.Rows[rn][2].ToString());
                                ((XmlElement)RecNode).SetAttribute("IOValue", pDt.Rows[rn][3].ToString());
                            }
                            IOGroupNode.AppendChild(RecNode);
                        });
                        //更新XML数据
                        doc.Save(pFilePath);
                        break;

                    // Unknown group names leave the file untouched, and the document loaded above
                    // is not saved.
                    default:
                        break;
                }
            }
            catch { throw; }
        }

        ///创建文件并写入文件
        public void CreateFileAndRoot(string IOGroup, string pFilePath, DataTable pDt)
        {
            // Writes a new IO value file holding every row of pDt, replacing any existing file at
            // that path. The document holds a UTF-8 declaration and a Root element, one IOGroup
            // element per distinct IOGroup value, and one Address element per row under it.
            try
            {
                // A null or empty table returns before anything is deleted, so an existing file
                // survives an empty write.
                if (pDt == null || pDt.Rows.Count < 1) { return; }

                //创建新文件
                if (File.Exists(pFilePath)) { File.Delete(pFilePath); }

                //如果文件存在，则先删除并创建一个新的
                string fldPath = Path.GetDirectoryName(pFilePath);

                //文件不存在(包括文件存在不存在的情况)，创建文件夹
                if (Directory.Exists(fldPath) == false)
                {
                    Directory.CreateDirectory(fldPath);
                }
                if (Directory.Exists(fldPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode newNode;
                    // An empty standalone value leaves the standalone attribute out of the
                    // declaration.
                    newNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(newNode);
                    XmlNode root = xmlDoc.CreateElement("Root");
                    xmlDoc.AppendChild(root);


                    // The two cases build the same structure and differ only in order: INCH_ON_T
                    // sorts rows by IOName within a group, and every other group sorts by id.
                    switch (IOGroup)
                    {
                        //当为设置手动作业时
                        case "INCH_ON_T":
                            var query = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("IOName")) group w by w.Field<string>("IOGroup");
                            query.ToList().ForEach(q =>
                            {
                                // The group's Name comes from the first row of the group, which
                                // has the same IOGroup as every row in it.
                                XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                                ((XmlElement)FormNode).SetAttribute("Name", q.First().Field<string>("IOGroup"));

                                q.ToList().ForEach(qq =>
                                {
                                    XmlNode RecNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                                    ((XmlElement)RecNode).SetAttribute("IOName", qq.Field<string>("IOName"));
                                    ((XmlElement)RecNode).SetAttribute("IOAddress", qq.Field<string>("IOAddress"));
                                    ((XmlElement)RecNode).SetAttribute("IOValue", qq.Field<string>("IOValue"));

                                    FormNode.AppendChild(RecNode);
                                });
                                root.AppendChild(FormNode);
                            });
                            //最后保存文档到XML
                            xmlDoc.Save(pFilePath);
                            break;
                        default:
                            // Rows are sorted by IOGroup, then by id as text, so an id of "10"
                            // comes before "9".
                            var query1 = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("id")) group w by w.Field<string>("IOGroup");
                            query1.ToList().ForEach(q =>
                            {
                                XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                                ((XmlElement)FormNode).SetAttribute("Name", q.First().Field<string>("IOGroup"));

                                q.ToList().ForEach(qq =>
                                {
                                    XmlNode RecNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                                    ((XmlElement)RecNode).SetAttribute("IOName", qq.Field<string>("IOName"));
                                    ((XmlElement)RecNode).SetAttribute("IOAddress", qq.Field<string>("IOAddress"));
                                    ((XmlElement)RecNode).SetAttribute("IOValue", qq.Field<string>("IOValue"));

                                    FormNode.AppendChild(RecNode);
                                });
                                root.AppendChild(FormNode);
                            });
                            //最后保存文档到XML
                            xmlDoc.Save(pFilePath);
                            break;
                    }
                }
            }
            catch { throw; }
        }

        ///写入文件
        public void WriteDtToXml2(string IOGroup, string pFilePath, DataTable pDt)
        {
            // Appends to an existing file an IOGroup element with Address children for every
            // distinct IOGroup in pDt. WriteDtToXml calls it only when the group is not yet in the
            // file, so nothing here checks for duplicates.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(pFilePath);
                // New groups go directly under the document's root element, whatever that element
                // is named.
                XmlElement root = xmlDoc.DocumentElement;

                // As in CreateFileAndRoot, only INCH_ON_T orders rows by IOName. Each case writes
                // every group present in pDt, not only the one named by IOGroup.
                switch (IOGroup)
                {
                    //手动作业时插入节点
                    case "INCH_ON_T":
                        var query = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("IOName")) group w by w.Field<string>("IOGroup");
                        query.ToList().ForEach(q =>
                        {
                            XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                            ((XmlElement)FormNode).SetAttribute("Name", q.First().Field<string>("IOGroup"));

                            q.ToList().ForEach(qq =>
                            {
                                XmlNode RecNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                                ((XmlElement)RecNode).SetAttribute("IOName", qq.Field<string>("IOName"));
                                ((XmlElement)RecNode).SetAttribute("IOAddress", qq.Field<string>("IOAddress"));
                                ((XmlElement)RecNode).SetAttribute("IOValue", qq.Field<string>("IOValue"));

                                FormNode.AppendChild(RecNode);
                            });
                            root.AppendChild(FormNode);
                        });
                        ////最后保存文档到XML
                        xmlDoc.Save(pFilePath);
                        break;
                    case "INCH_OFF_T":
                        var query1 = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("id")) group w by w.Field<string>("IOGroup");
                        query1.ToList().ForEach(q =>
                        {
                            XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                            ((XmlElement)FormNode).SetAttribute("Name", q.First().Field<string>("IOGroup"));

                            q.ToList().ForEach(qq =>
                            {
                                XmlNode RecNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                                ((XmlElement)RecNode).SetAttribute("IOName", qq.Field<string>("IOName"));
                                ((XmlElement)RecNode).SetAttribute("IOAddress", qq.Field<string>("IOAddress"));
                                ((XmlElement)RecNode).SetAttribute("IOValue", qq.Field<string>("IOValue"));

                                FormNode.AppendChild(RecNode);
                            });
                            root.AppendChild(FormNode);
                        });

                        xmlDoc.Save(pFilePath);
                        break;

                    case "S_OV_T":
                        var query2 = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("id")) group w by w.Field<string>("IOGroup");
                        query2.ToList().ForEach(q =>
                        {
                            XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                            ((XmlElement)FormNode).SetAttribute("Name", q.First().Field<string>("IOGroup"));

                            q.ToList().ForEach(qq =>
                            {
                                XmlNode RecNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                                ((XmlElement)RecNode).SetAttribute("IOName", qq.Field<string>("IOName"));
                                ((XmlElement)RecNode).SetAttribute("IOAddress", qq.Field<string>("IOAddress"));
                                ((XmlElement)RecNode).SetAttribute("IOValue", qq.Field<string>("IOValue"));

                                FormNode.AppendChild(RecNode);
                            });
                            root.AppendChild(FormNode);
                        });

                        xmlDoc.Save(pFilePath);
                        break;

                    default:
                        var query3 = from w in pDt.AsEnumerable().OrderBy(w => w.Field<string>("IOGroup")).ThenBy(w => w.Field<string>("id")) group w by w.Field<string>("IOGroup");
                        query3.ToList().ForEach(q =>
                        {
                            XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                            ((XmlElement)FormNode).SetAttribute("Name", q.First().Field<string>("IOGroup"));

                            q.ToList().ForEach(qq =>
                            {
                                XmlNode RecNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                                ((XmlElement)RecNode).SetAttribute("IOName", qq.Field<string>("IOName"));
                                ((XmlElement)RecNode).SetAttribute("IOAddress", qq.Field<string>("IOAddress"));
                                ((XmlElement)RecNode).SetAttribute("IOValue", qq.Field<string>("IOValue"));

                                FormNode.AppendChild(RecNode);
                            });
                            root.AppendChild(FormNode);
                        });

                        xmlDoc.Save(pFilePath);
                        break;
                }
                // Saves again after the switch, which also writes the file when no case changed
                // it.
                xmlDoc.Save(pFilePath);
            }
            catch { throw; }
        }

        ///更新XML文档，之前检查节点ID
        public void UpdateXml(string IOGroup, string pFilePath, DataTable pDt, System.Windows.Forms.DataGridView dgv)
        {
            // Copies edited values from a grid into the XML file. For each grid row, it finds the
            // Address in the named group whose IOAddress equals cell 3 and writes cell 2 into its
            // IOValue. Group names other than the four case labels change nothing.
            try
            {
                int updi = 0;

                // The file is reloaded and, on a match, saved once per grid row, so each row's
                // change is on disk before the next row is handled.
                for (int i = 0; i < dgv.Rows.Count; i++)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(pFilePath);

                    switch (IOGroup)
                    {
                        //如果是手动作业
                        case "INCH_ON_T":
                            //直接搜索指定的属性
                            foreach (XmlNode node in xmlDoc.SelectSingleNode("//IOGroup[@Name = 'INCH_ON_T']"))
                            {
                                // Grid cells are read by position: cell 3 holds the address and
                                // cell 2 the value. A grid with another column order writes values
                                // to the wrong addresses.
                                string IOAddress = dgv.Rows[i].Cells[3].Value.ToString();
                                if (object.Equals(node.Attributes["IOAddress"].Value, IOAddress))
                                {
                                    node.Attributes["IOValue"].Value = dgv.Rows[i].Cells[2].Value.ToString();    //编辑时获取更新的值
                                    //保存XML文件
                                    xmlDoc.Save(pFilePath);
                                    updi += 1;
                                    // Only the first Address with a matching IOAddress in the
                                    // group is changed for each grid row.
                                    break;
                                }
                            }
                            break;

                        //如果是设备测试
                        case "INCH_OFF_T":
                            foreach (XmlNode node in xmlDoc.SelectSingleNode("//IOGroup[@Name = 'INCH_OFF_T']"))
                            {
                                string IOAddress = dgv.Rows[i].Cells[3].Value.ToString();
                                if (object.Equals(node.Attributes["IOAddress"].Value, IOAddress))
                                {
                                    node.Attributes["IOValue"].Value = dgv.Rows[i].Cells[2].Value.ToString();
                                    xmlDoc.Save(pFilePath);
                                    updi += 1;
                                    break;
                                }

                            }
                            break;

                        case "S_OV_T":
                            foreach (XmlNode node in xmlDoc.SelectSingleNode("//IOGroup[@Name = 'S_OV_T']"))
                            {
                                string IOAddress = dgv.Rows[i].Cells[3].Value.ToString();
                                if (object.Equals(node.Attributes["IOAddress"].Value, IOAddress))
                                {
                                    node.Attributes["IOValue"].Value = dgv.Rows[i].Cells[2].Value.ToString();
                                    xmlDoc.Save(pFilePath);
                                    updi += 1;
                                    break;
                                }

                            }
                            break;

                        case "OTHER":
                            foreach (XmlNode node in xmlDoc.SelectSingleNode("//IOGroup[@Name = 'OTHER']"))
                            {
                                string IOAddress = dgv.Rows[i].Cells[3].Value.ToString();
                                if (object.Equals(node.Attributes["IOAddress"].Value, IOAddress))
                                {
                                    node.Attributes["IOValue"].Value = dgv.Rows[i].Cells[2].Value.ToString();
                                    xmlDoc.Save(pFilePath);
                                    updi += 1;
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        //读取XML到Datatable
        public void ReadXmlToDt(string IOGroup, string pFilePath, DataTable pDt)
        {
            // Loads IOValue from the XML file into pDt for one group. Each row whose column index
            // 2 matches an Address element's IOAddress gets that element's IOValue in column index
            // 3. Rows with no matching element keep their value.
            try
            {
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(pFilePath);

                    switch (IOGroup)
                    {
                        case "INCH_ON_T":
                            // Each Address element of the group is compared with every table row.
                            // When several elements share an address, the last one in the file
                            // decides the row's value.
                            foreach (XmlNode node in xmlDoc.SelectSingleNode("//IOGroup[@Name = 'INCH_ON_T']"))
                            {
                                int inti = 0;
                                for (int i = 0; i < pDt.Rows.Count; i++)
                                {
                                    // The address key is read from column index 2, the same
                                    // position WriteDtToXml and CreateAddressNode use.
                                    string IOAddress = pDt.Rows[i][2].ToString();
                                    foreach (DataRow row in pDt.Rows)
                                    {
                                        // The comparison is exact string equality between the
                                        // attribute and the column text.
                                        if (object.Equals(node.Attributes["IOAddress"].Value, IOAddress))
                                        {
                                            pDt.Rows[i][3] = node.Attributes["IOValue"].Value;   //记录值
                                            inti += 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case "INCH_OFF_T":
                            foreach (XmlNode node in xmlDoc.SelectSingleNode("//IOGroup[@Name = 'INCH_OFF_T']"))
                            {
                                int inti = 0;
                                for (int i = 0; i < pDt.Rows.Count; i++)
                                {
                                    string IOAddress = pDt.Rows[i][2].ToString();
                                    foreach (DataRow row in pDt.Rows)
                                    {
                                        if (object.Equals(node.Attributes["IOAddress"].Value, IOAddress))
                                        {
                                            pDt.Rows[i][3] = node.Attributes["IOValue"].Value; //记录值
                                            inti += 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        case "S_OV_T":
                            foreach (XmlNode node in xmlDoc.SelectSingleNode("//IOGroup[@Name = 'S_OV_T']"))
                            {
                                int inti = 0;
                                for (int i = 0; i < pDt.Rows.Count; i++)
                                {
                                    string IOAddress = pDt.Rows[i][2].ToString();
                                    foreach (DataRow row in pDt.Rows)
                                    {
                                        if (object.Equals(node.Attributes["IOAddress"].Value, IOAddress))
                                        {
                                            pDt.Rows[i][3] = node.Attributes["IOValue"].Value; //记录值
                                            inti += 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        case "OTHER":
                            foreach (XmlNode node in xmlDoc.SelectSingleNode("//IOGroup[@Name = 'OTHER']"))
                            {
                                int inti = 0;
                                for (int i = 0; i < pDt.Rows.Count; i++)
                                {
                                    string IOAddress = pDt.Rows[i][2].ToString();
                                    foreach (DataRow row in pDt.Rows)
                                    {
                                        if (object.Equals(node.Attributes["IOAddress"].Value, IOAddress))
                                        {
                                            pDt.Rows[i][3] = node.Attributes["IOValue"].Value; //记录值
                                            inti += 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // A missing file shows a message box and returns without changing pDt, instead
                    // of throwing.
                    MessageBox.Show("未找到配置文件");
                }
            }
            catch { throw; }
        }

        //转义SQL字符串中的单引号
        private static string SqlText(object value)
        {
            // Doubles each single quote so a value stays inside its SQL string literal, for
            // example a'b becomes a''b. A null value gives an empty string through
            // Convert.ToString.
            return Convert.ToString(value).Replace("'", "''");
        }
    }   
}
