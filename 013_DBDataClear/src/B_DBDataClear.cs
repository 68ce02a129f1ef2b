/*
 * Backs up, purges and shrinks SQL Server databases, and lists the databases on the server. Every
 * method builds T-SQL text and runs it through SqlDatabase, whose static DBIP picks the server.
 * The backup and shrink methods send one batch with a statement per database. DBDataClear builds
 * one delete script per recognised database and runs all of them in a single transaction. The
 * three maintenance methods catch exceptions, write two log entries and return false.
 * GetSysDataBase rethrows instead.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using Log = AutoScale.APIService.Log;

namespace DBDataClear
{
    /// <summary>
    /// Keeps no state. Each method creates its own SqlDatabase, so the object can be reused for any
    /// sequence of calls.
    /// </summary>
    public class B_DBDataClear
    {
        #region 取所有DataBase
        /// <summary>
        /// 取所有DataBase
        /// </summary>
        /// <returns></returns>
        public DataTable GetSysDataBase()
        {
            // Database ids 1 to 4 are the SQL Server system databases. Those rows get a label
            // appended to the name, so the DBName column no longer holds the exact name for
            // them.
            try
            {
                // The SqlDatabase has no DBName, so it connects without an initial catalog. That
                // is why the query names master.dbo.sysdatabases in full. Ordering by dbid lists
                // the system databases, ids 1 to 4, first.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SELECT DBName =");
                sb.AppendLine("CASE");
                sb.AppendLine("WHEN dbid IN (1, 2, 3, 4) THEN name + ' （系統庫）'");
                sb.AppendLine("ELSE	name");
                sb.AppendLine("END, DBPath = filename");
                sb.AppendLine("FROM master.dbo.sysdatabases order by dbid");
                return new SqlDatabase().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region DB備份
        /// <summary>
        /// DB備份
        /// </summary>
        /// <param name="DataBaseNameList">要備份的DataBase</param>
        /// <param name="BackupPath">備份路徑</param>
        /// <returns>備份成功or失敗</returns>
        public bool DBBackup(ArrayList DataBaseNameList, string BackupPath)
        {
            bool RtnResult = false;
            try
            {
                StringBuilder sb = new StringBuilder();
                // The time is read once before the loop, so every backup file from one call shares
                // the same date and time suffix.
                var date = DateTime.Now;
                string fullName = string.Empty;
                foreach (string dbName in DataBaseNameList)
                {
                    // BackupPath is joined as-is, so it must end with a path separator. For
                    // example, path D:\Bak\ and database Sales give
                    // D:\Bak\Sales_yyyyMMdd_HHmmss.bak, with the digits filled in from the time.
                    fullName = BackupPath + dbName + "_" + date.ToString("yyyyMMdd") + "_" + date.ToString("HHmmss") + ".bak";
                    // A ] in the name is doubled inside the brackets, and a ' is doubled inside
                    // the N'' literals. NOINIT adds the backup set to an existing file instead of
                    // overwriting it. STATS = 10 reports progress every 10 percent.
                    sb.AppendLine(string.Format(@"BACKUP DATABASE [{0}] TO  DISK = N'{1}' WITH NOFORMAT, NOINIT,  NAME = N'{2}-Full Database Backup', SKIP, REWIND, NOUNLOAD,  STATS = 10", (dbName ?? string.Empty).Replace("]", "]]"), fullName.Replace("'", "''"), (dbName ?? string.Empty).Replace("'", "''")));
                }

                // All BACKUP statements go to the server as one batch on one connection with no
                // catalog. Success returns true straight away; any exception falls to the catch.
                new SqlDatabase().ExecuteNonQuery(sb.ToString());
                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged twice, first as a readme line and then as the exception
                // itself. The method returns false rather than rethrowing.
                ArrayList progLog = new ArrayList() { "備份失敗 DB Backup error" };
                Log.GetIns().WriteReadmeLog(progLog, Log.LogType.System);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                RtnResult = false;
            }

            return RtnResult;
        }
        #endregion

        #region DB清除資料
        /// <summary>
        /// 清除資料
        /// </summary>
        /// <param name="DataBaseNameList">要清除的DataBase</param>
        /// <param name="dbClearMonth">清除日期區間(單位：月)</param>
        /// <returns>清除成功or失敗</returns>
        public bool DBDataClear(ArrayList DataBaseNameList, int dbClearMonth)
        {
            bool RtnResult = false;
            try
            {
                SqlDatabase db = new SqlDatabase();
                ArrayList SqlList = new ArrayList();
                StringBuilder sb = new StringBuilder();
                // The cutoff is dbClearMonth months before now. For example, 6 gives six months
                // back, and a negative value would move the cutoff into the future. It is
                // formatted as eight digits, yyyyMMdd, and compared as a quoted string literal in
                // every delete.
                DateTime date = DateTime.Now.AddMonths(dbClearMonth * -1);
                string datestr = date.ToString("yyyyMMdd");
                foreach (string dbName in DataBaseNameList)
                {
                    // Setting DBName makes the ExecuteScalar counts below run in this database.
                    // The transaction at the end uses whatever DBName was set last, so each script
                    // starts with USE to switch to its own database.
                    db.DBName = dbName;

                    // Names are compared exactly and case-sensitively. A database matching none of
                    // the three branches adds no script.
                    if (dbName == "ePostage_manager")
                    {//郵資管理系統資料庫
                        // The builder is shared across iterations. Clearing it keeps each script
                        // limited to one database's statements.
                        sb.Clear();
                        sb.AppendLine(" USE [" + dbName.Replace("]", "]]") + "]");
                        // A row is removed when either its reservation month or its sale date is
                        // before the cutoff.
                        sb.AppendLine(" Delete sc_s_bkSH_prop where RSRV_MONTH_BEGIN < '"+datestr+"' or sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_s_bkSH_prop_D where sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_goods where RSRV_MONTH_BEGIN < '" + datestr + "' or sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_goods_D where sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "' or sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_Hold_D where sale_DATE < '" + datestr + "' or DEAL_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_Hold_Reg  where  DEAL_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_prop where RSRV_MONTH_BEGIN < '" + datestr + "' or sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_prop_D where sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete TRANS_LOG where DEAL_ENDDTM < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_s_wkSH_bk  where DEAL_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_s_wkSH_bk_D where DEAL_DATE < '" + datestr + "'");
                        SqlList.Add(sb.ToString());
                    }
                    else if (dbName == "ePostage_manager_DW")
                    {//郵資管理系統資料庫_DW
                        // Same pattern as the branch above, but on a smaller set of tables. The
                        // sc_s_bkSH_prop_D, sc_sh_goods_D, sc_sh_prop_D and sc_s_wkSH_bk_D deletes
                        // are not included.
                        sb.Clear();
                        sb.AppendLine(" USE [" + dbName.Replace("]", "]]") + "]");
                        sb.AppendLine(" Delete sc_s_bkSH_prop where RSRV_MONTH_BEGIN < '" + datestr + "' or sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_goods where RSRV_MONTH_BEGIN < '" + datestr + "' or sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "' or sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_Hold_D where sale_DATE < '" + datestr + "' or DEAL_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_Hold_Reg  where  DEAL_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_prop where RSRV_MONTH_BEGIN < '" + datestr + "' or sale_DATE < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete TRANS_LOG where DEAL_ENDDTM < '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_s_wkSH_bk  where DEAL_DATE < '"+datestr+"'");
                        SqlList.Add(sb.ToString());
                    }
                    else if (dbName == "ePostage_service")
                    {//郵資服務系統資料庫
                        sb.Clear();
                        sb.AppendLine(" USE [" + dbName.Replace("]", "]]") + "]");
                        // Each count runs now, outside the later transaction. A delete line is
                        // added only when the count is above zero. Each check targets child rows
                        // whose HOLD_ID belongs to a sc_sh_Hold row with RSRV_MONTH_BEGIN before
                        // the cutoff.
                        if (int.Parse(db.ExecuteScalar("select count(HOLD_ID) from sc_sh_goods where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "')").ToString())>0)
                        {
                            sb.AppendLine(" Delete sc_sh_goods where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "') ");
                            sb.AppendLine("");
                        }
                        if (int.Parse(db.ExecuteScalar("select count(HOLD_ID) from sc_sh_Hold_Reg where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "')").ToString()) > 0)
                        {
                            sb.AppendLine(" Delete sc_sh_Hold_Reg where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "') ");
                            sb.AppendLine("");
                        }
                        if (int.Parse(db.ExecuteScalar("select count(HOLD_ID) from sc_sh_Hold_D where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "')").ToString()) > 0)
                        {
                            sb.AppendLine(" Delete sc_sh_Hold_D where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "') ");
                            sb.AppendLine("");
                        }
                        if (int.Parse(db.ExecuteScalar("select count(HOLD_ID) from sc_sh_prop where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "')").ToString()) > 0)
                        {
                            sb.AppendLine(" Delete sc_sh_prop where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "') ");
                            sb.AppendLine("");
                        }
                        if (int.Parse(db.ExecuteScalar("select count(HOLD_ID) from sc_sh_prop_D where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "')").ToString()) > 0)
                        {
                            sb.AppendLine(" Delete sc_sh_prop_D where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "') ");
                            sb.AppendLine("");
                        }
                        // No delete has run yet when this check executes, because deletes only run
                        // at the final commit. So it returns the same count as the first
                        // sc_sh_goods check, and a second identical delete line can be added.
                        if (int.Parse(db.ExecuteScalar("select count(HOLD_ID) from sc_sh_goods where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "')").ToString()) > 0)
                        {
                            sb.AppendLine(" Delete sc_sh_goods where HOLD_ID in (select HOLD_ID from sc_sh_Hold where RSRV_MONTH_BEGIN < '" + datestr + "') ");
                            sb.AppendLine("");
                        }

                        // These use <=, so rows dated on the cutoff day are also removed. The
                        // HOLD_ID-based deletes come earlier in the script, so their subquery
                        // still sees the parent rows before sc_sh_Hold is trimmed.
                        sb.AppendLine(" Delete sc_sh_goods where sale_DATE <= '"+datestr+"'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_Hold where sale_DATE <= '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_Hold_D where sale_DATE <= '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_prop where sale_DATE <= '" + datestr + "'");
                        sb.AppendLine("");
                        sb.AppendLine(" Delete sc_sh_prop_D where sale_DATE <= '" + datestr + "'");
                        sb.AppendLine("");
                        SqlList.Add(sb.ToString());
                    }
                }
                // Scripts for all databases run in one transaction on one connection, so they
                // commit or roll back together. With no recognised names the list is empty,
                // nothing executes, and the result is true. A thrown exception is caught below and
                // yields false.
                RtnResult = db.ExecuteSqlTransaction(SqlList);
            }
            catch (Exception ex)
            {
                // Logged the same way as DBBackup, with the same message text.
                ArrayList progLog = new ArrayList() { "備份失敗 DB Backup error" };
                Log.GetIns().WriteReadmeLog(progLog, Log.LogType.System);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                RtnResult = false;
            }

            return RtnResult;
        }
        #endregion

        #region DB檔案清除
        /// <summary>
        /// 檔案清除
        /// </summary>
        /// <param name="DataBaseNameList">要清除的DataBase</param>
        /// <returns>清除成功or失敗</returns>
        public bool DBFileClear(ArrayList DataBaseNameList)
        {
            bool RtnResult = false;
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (string dbName in DataBaseNameList)
                {  
                    // One DBCC SHRINKDATABASE per name, with any ' doubled inside the N'' literal,
                    // all sent as a single batch.
                    sb.AppendLine(string.Format(@"DBCC SHRINKDATABASE (N'{0}')", (dbName ?? string.Empty).Replace("'", "''")));
                }
                // Runs on a connection with no catalog, like DBBackup. It returns true once the
                // batch completes.
                new SqlDatabase().ExecuteNonQuery(sb.ToString());
                return true;
            }
            catch (Exception ex)
            {
                ArrayList progLog = new ArrayList() { "備份失敗 DB Backup error" };
                Log.GetIns().WriteReadmeLog(progLog, Log.LogType.System);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                RtnResult = false;
            }
            
            return RtnResult;
        }
        #endregion
    }
}
