/*
 * Data access for the configuration screens. Each public method makes its own DB helper, builds
 * one or more SQL strings, runs them, and returns a DataTable, a bool or nothing, with no state
 * kept between calls. Text that goes inside quoted SQL literals passes through SqlStr first.
 * GetConfigItems picks where IO names come from based on two dictionary checks and the LanguageDB
 * setting. The password methods hash through Mtd.MD5 on both the store and compare sides. The
 * cleanup methods collect TRUNCATE or DELETE statements into a list and hand it to ExecuteSqlTran
 * in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using dbHelper;
using System.Data;
using System.Data.SqlClient;
using Common;
using System.Configuration;
using System.Windows.Forms;

namespace AutoScale.DAL.BELLATIA
{
    /// <summary>
    /// Has no fields, so any instance can serve any call and calls do not affect one another.
    /// </summary>
    public class D_Config
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static string SqlStr(string s)
        {
            // A null input becomes an empty string, and each quote is doubled, e.g. O'Neil becomes
            // O''Neil, so the value stays inside one quoted SQL literal.
            return s == null ? string.Empty : s.Replace("'", "''");
        }

        /// <summary>
        /// 获取IO感应器的配置
        /// </summary>
        /// <param name="IOGroup"></param>
        /// <returns></returns>
        public DataTable GetConfigItems(string IOGroup)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                string f1=string.Empty;
                string f2 = string.Empty;

                // Only IO group "1" gets a decimal IOValue and an extra DecimalDigits column;
                // every other group gets an integer IOValue and no DecimalDigits.
                if (IOGroup == "1")
                {
                    // IOValue is a constant in the query, not a stored column; the literal 0.0
                    // makes it a decimal column in the returned table, while 0 makes it an integer
                    // one.
                    f1 = "0.0 AS IOValue";
                    // Turns the IODecimal scale factor into a digit count: 1 gives 0, 10 gives 1,
                    // 100 gives 2; any other value gives NULL because the CASE has no ELSE.
                    f2 = ",CASE IODecimal WHEN 1 THEN 0 WHEN 10 THEN 1 WHEN 100 THEN 2 END DecimalDigits";
                }
                else 
                {
                    f1 = "0 AS IOValue";
                }

                D_WordBank wb = new D_WordBank();
                //检查字典表中是否有该参数
                object o = wb.CheckLanguageIsExist(string.Empty, "t_SYS_IOConfig", "LanguageWordCode");
                // Starts as the current UI language code; later branches either use it as a filter
                // value or replace it with a column name returned by GetLanguageCode.
                string LanguageAs = Mtd.Language;
                if (o != null)
                {
                    // The word table is read from the database named by the LanguageDB app
                    // setting; a missing or blank setting takes the same per-column query as the
                    // outer else branch.
                    if (ConfigurationManager.AppSettings["LanguageDB"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["LanguageDB"].ToString()))
                    {
                        string LanguageDB = ConfigurationManager.AppSettings["LanguageDB"].ToString();
                        //检查字典语言库中是否存在语言类型
                        o = wb.CheckLanguageIsExist(LanguageDB, "t_SYS_MultiLanguageWords", "LanguageCode");
                        if (o != null)
                        {
                            sb.Clear();
                            // In the row-per-language layout the translated word sits in
                            // LanguageText, which is returned as IOName.
                            sb.Append("select IOGroup2,IOGroup3,[LanguageText] IOName," + f1 + ",IOAddress,IOLength,IODecimal ");
                            if (!string.IsNullOrWhiteSpace(f2))
                                sb.Append(f2);
                            sb.Append(" from t_SYS_IOConfig A");
                            // A LEFT JOIN keeps every IO row of the group even when no translation
                            // exists; IOName is then NULL for that row.
                            sb.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B", LanguageDB);
                            // Keeps only the word rows for the current Mtd.Language code.
                            sb.AppendFormat(" On A.LanguageWordCode = B.WordCode and B.LanguageCode ='{0}' ", LanguageAs);
                            sb.AppendFormat(" where IOGroup1='{0}'", SqlStr(IOGroup));
                        }
                        else
                        {
                            // Here the language code is turned into a column name of the word
                            // table and read as B.[code], so the join matches on WordCode alone.
                            LanguageAs = wb.GetLanguageCode(LanguageDB, "t_SYS_MultiLanguageWords", Mtd.Language);
                            sb.Clear();
                            sb.AppendFormat("select IOGroup2,IOGroup3,B.[{0}] IOName," + f1 + ",IOAddress,IOLength,IODecimal ", LanguageAs);
                            if (!string.IsNullOrWhiteSpace(f2))
                                sb.Append(f2);
                            sb.Append(" from t_SYS_IOConfig A");
                            sb.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B", LanguageDB);
                            sb.Append(" On A.LanguageWordCode = B.WordCode");
                            sb.AppendFormat(" where IOGroup1='{0}'", SqlStr(IOGroup));
                        }
                    }
                    else
                    {
                        // Without a language database, IOName comes straight from the
                        // t_SYS_IOConfig column whose name GetLanguageCode returns for the current
                        // language.
                        LanguageAs = wb.GetLanguageCode(string.Empty, "t_SYS_IOConfig", Mtd.Language);
                        sb.AppendFormat("select IOGroup2,IOGroup3,[{0}] IOName," + f1 + ",IOAddress,IOLength,IODecimal ", LanguageAs);
                        if (!string.IsNullOrWhiteSpace(f2))
                            sb.Append(f2);
                        sb.Append(" from t_SYS_IOConfig ");
                        sb.AppendFormat(" where IOGroup1='{0}'", SqlStr(IOGroup));
                    }
                }
                else
                {
                    // Same query as the no-LanguageDB branch above, used when the dictionary check
                    // found no word-code mapping.
                    LanguageAs = wb.GetLanguageCode(string.Empty, "t_SYS_IOConfig", Mtd.Language);
                    sb.AppendFormat("select IOGroup2,IOGroup3,[{0}] IOName," + f1 + ",IOAddress,IOLength,IODecimal ", LanguageAs);
                    if (!string.IsNullOrWhiteSpace(f2))
                        sb.Append(f2);
                    sb.Append(" from t_SYS_IOConfig ");
                    sb.AppendFormat(" where IOGroup1='{0}'", SqlStr(IOGroup));
                }

                // Every branch returns IOGroup2, IOGroup3, IOName, IOValue, IOAddress, IOLength
                // and IODecimal, plus DecimalDigits for group "1".
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取密码授权角色
        /// </summary>
        /// <returns></returns>
        public DataTable GetRoles()
        {
            try
            {
                // Returns the row id, not LevelID; UpdatePassword and UserLogin take this id in
                // their LevelID parameter.
                StringBuilder sb = new StringBuilder("select id,LevelName from t_SYS_Encryption");
                // Only levels at or below the current Mtd.UserLevel are listed, e.g. UserLevel 3
                // returns the rows with LevelID up to 3, ordered ascending.
                sb.AppendFormat(" where LevelID<={0}", Mtd.UserLevel);
                sb.Append(" Order by LevelID");
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 保存修改后的密码
        /// </summary>
        /// <param name="LevelID"></param>
        /// <param name="Password"></param>
        public void UpdatePassword(string LevelID, string Password)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Stores the Mtd.MD5 hash rather than the typed text, the same form UserLogin
                // compares against; the row is picked by id.
                sb.AppendFormat("update t_SYS_Encryption set Password='{0}' where id='{1}'", new Mtd().MD5(Password), SqlStr(LevelID));
                DB db = new DB();
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 获取密码授权级别
        /// </summary>
        /// <returns></returns>
        public DataTable GetLevels()
        {
            try
            {
                // Unlike GetRoles, lists every level whatever the current user level is, and also
                // returns LevelID.
                StringBuilder sb = new StringBuilder("select id,LevelID,LevelName from t_SYS_Encryption Order by LevelID");
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 密码授权登录检查
        /// </summary>
        /// <param name="LevelID"></param>
        /// <param name="strPassword"></param>
        /// <returns></returns>
        public bool UserLogin(string LevelID, string strPassword)
        {
            try
            {
                DB db = new DB();
                // Counts rows where both the id and the hashed password match; the input is hashed
                // the same way UpdatePassword stores it.
                string rs = db.ExecuteScalar("select COUNT(id) from t_SYS_Encryption where id='" + SqlStr(LevelID) + "' and Password='" + new Mtd().MD5(strPassword) + "'").ToString();
                // int.Parse throws if the scalar is not numeric; any count above zero means the
                // login succeeds.
                return int.Parse(rs) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 清理数据库
        /// </summary>
        public void ClearDatabase()
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                List<string> list = new List<string>();
                // The fixed tables in this list are always emptied in full; TRUNCATE removes every
                // row, with no date filter.
                sb.Append("truncate table t_BAS_MultiTankChoice");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_Formula");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_FormulaBlowdownRouting");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_FormulaEntry");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_FormulaProcess");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_WeighingRecord");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_WeighingRecordBarcode");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_WeighingRecheckRecord");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_WorkOrder");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_WorkOrderBlowdownRouting");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_WorkOrderCompletionBarcode");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_WorkOrderProcess");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_MFG_WorkOrderFormula");
                list.Add(sb.ToString());
                sb.Clear();
                sb.Append("truncate table t_SYS_AlarmLog");
                list.Add(sb.ToString());
                sb.Clear();

                //t_MFG_DataCollection,t_MFG_WorkingDataCollection
                string sqlIsExist = "SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_DataCollection]')";
                // These tables may not exist in every database, so each is first looked up in
                // dbo.SysObjects and is added only if found; a truncate on a missing table would
                // make the batch fail.
                if (int.Parse(db.ExecuteScalar(sqlIsExist).ToString()) > 0)
                {
                    sb.Append("truncate table t_MFG_DataCollection");
                    list.Add(sb.ToString());
                    sb.Clear();
                }

                sqlIsExist = "SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_WorkingDataCollection]')";
                if (int.Parse(db.ExecuteScalar(sqlIsExist).ToString()) > 0)
                {
                    sb.Append("truncate table t_MFG_WorkingDataCollection");
                    list.Add(sb.ToString());
                    sb.Clear();
                }

                sqlIsExist = "SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_WorkOrderPackingList]')";
                if (int.Parse(db.ExecuteScalar(sqlIsExist).ToString()) > 0)
                {
                    sb.Append("truncate table t_MFG_WorkOrderPackingList");
                    list.Add(sb.ToString());
                    sb.Clear();
                }

                //t_SYS_ProcErrorLog,t_SYS_UploadTasks
                sqlIsExist = "SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_ProcErrorLog]')";
                if (int.Parse(db.ExecuteScalar(sqlIsExist).ToString()) > 0)
                {
                    sb.Append("truncate table t_SYS_ProcErrorLog");
                    list.Add(sb.ToString());
                    sb.Clear();
                }

                sqlIsExist = "SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_UploadTasks]')";
                if (int.Parse(db.ExecuteScalar(sqlIsExist).ToString()) > 0)
                {
                    sb.Append("truncate table t_SYS_UploadTasks");
                    list.Add(sb.ToString());
                    sb.Clear();
                }

                // Runs only after every existence check has finished, so nothing is removed until
                // the full statement list is built.
                db.ExecuteSqlTran(list);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取机台默认配置参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetDefaultParameter()
        {
            try
            {
                DB db = new DB();
                // Uses the same column list as SaveDefaultParameter, so the table returned here
                // can be saved back unchanged.
                return db.ExecuteDataTable("select id,ScaleNo,Speed2,Speed1,DropDiff,Tolerance from t_BAS_MachineParameter");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存机台默认配置参数
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveDefaultParameter(DataTable dt, DataGridView dgv)
        {
            try
            {
                DB db = new DB();
                // The where 1=0 clause returns no rows, only the column schema SaveDgvChg uses to
                // write dt's changes back to t_BAS_MachineParameter.
                db.SaveDgvChg("select id,ScaleNo,Speed2,Speed1,DropDiff,Tolerance from t_BAS_MachineParameter where 1=0", dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取权限等级参数
        /// </summary>
        /// <param name="IsAdvanced"></param>
        /// <returns></returns>
        public DataTable GetMenuLevels(bool IsAdvanced)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Non-advanced callers see only menus with LevelID below 9, so a row with LevelID
                // 9 or higher is hidden from them.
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

        /// <summary>
        /// Writes edits to the GetMenuLevels table back to t_SYS_MenuLevel through SaveDgvChg,
        /// using a row-free query to supply the schema.
        /// </summary>
        public void SaveMenuLevels(DataTable dt, DataGridView dgv)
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
        /// Deletes rows older than sDtf from the chosen table groups: bM covers the bucket stock
        /// and material barcode tables, bW covers the weighing record tables. bF shrinks the
        /// database afterwards. All deletes go through one ExecuteSqlTran call.
        /// </summary>
        public void DataBaseClean(string sDtf, bool bM, bool bW, bool bF)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                
                List<string> list = new List<string>();
                if (bM)
                {
                    // sDtf is compared as a quoted string, so it must be in a form SQL Server can
                    // convert to a date; here only stock rows with Validflag 0 are removed.
                    sb.AppendFormat("delete [BELLATIA_V5].[dbo].[t_BAS_BucketStock] where [Validflag]=0 and [CreateTime]<'{0}'", SqlStr(sDtf));
                    list.Add(sb.ToString());
                    sb.Clear();

                    // Work-order stock rows are removed by date alone, with no flag filter.
                    sb.AppendFormat("delete [BELLATIA_V5].[dbo].[t_BAS_BucketStockWorkOrder] where [CreateTime]<'{0}'", SqlStr(sDtf));
                    list.Add(sb.ToString());
                    sb.Clear();

                    // Only barcodes marked BeUsed=1 are removed; unused ones stay whatever their
                    // age.
                    sb.AppendFormat("delete [BELLATIA_V5].[dbo].[t_BAS_MaterialBarcode] where [BeUsed]=1 and [CreateTime]<'{0}'", SqlStr(sDtf));
                    list.Add(sb.ToString());
                    sb.Clear();
                }

                if (bW)
                {
                    sb.AppendFormat("delete [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] where [WeighTime]<'{0}'", SqlStr(sDtf));
                    list.Add(sb.ToString());
                    sb.Clear();

                    sb.AppendFormat("delete [BELLATIA_V5].[dbo].[t_MFG_WeighingRecordBarcode] where [CreateTime]<'{0}'", SqlStr(sDtf));
                    list.Add(sb.ToString());
                    sb.Clear();
                }

                // The shrink is kept out of the list and runs only after ExecuteSqlTran returns,
                // so it never joins the delete batch and is skipped if the deletes throw.
                string shrinkSql = null;
                if (bF)
                {
                    sb.AppendFormat("DBCC SHRINKDATABASE({0})", "BELLATIA_V5");
                    shrinkSql = sb.ToString();
                    sb.Clear();
                }
                db.ExecuteSqlTran(list);
                if (shrinkSql != null)
                    db.ExecuteNonQuery(shrinkSql);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the same two weighing deletes as the bW branch of DataBaseClean, but as separate
        /// statements, so the first can take effect even if the second fails.
        /// </summary>
        public void CleanWeighingRecord(string sDtf)
        {
            try
            {
                DB db = new DB();

                db.ExecuteNonQuery(string.Format("delete [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] where [WeighTime]<'{0}'", SqlStr(sDtf)));
                db.ExecuteNonQuery(string.Format("delete [BELLATIA_V5].[dbo].[t_MFG_WeighingRecordBarcode] where [CreateTime]<'{0}'", SqlStr(sDtf)));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Removes only completion barcodes created before sDtf; no other work order table is
        /// touched.
        /// </summary>
        public void CleanFinishWorkorderRecord(string sDtf)
        {
            try
            {
                DB db = new DB();

                db.ExecuteNonQuery(string.Format("delete [BELLATIA_V5].[dbo].[t_MFG_WorkOrderCompletionBarcode] where [CreateTime]<'{0}'", SqlStr(sDtf)));
            }
            catch
            {
                throw;
            }
        }

        public void ShrinkDataBase(string sDataBaseNam)
        {
            try
            {
                DB db = new DB();

                // The name is wrapped in brackets with any ] doubled, e.g. a]b becomes [a]]b];
                // null becomes an empty name.
                db.ExecuteNonQuery(string.Format("DBCC SHRINKDATABASE([{0}])", sDataBaseNam == null ? string.Empty : sDataBaseNam.Replace("]", "]]")));
            }
            catch
            {
                throw;
            }
        }
    }
}
