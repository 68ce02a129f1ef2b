/*
 * Builds T-SQL text for listing, backing up and restoring SQL Server databases and passes it to
 * the DB helper to run. Database names are bracket-quoted by QuoteName, and text placed inside
 * quotes has its single quotes doubled by EscapeLiteral. Backup runs one statement per database,
 * each on a new DB instance. Restore first kills the sessions on the target database, then
 * restores it with MOVE clauses. Backup turns any error into false, while listing and restore
 * rethrow.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    public class D_PCDataBackAndRestore
    {
        /// <summary>
        /// 获取数据库
        /// </summary>
        /// <returns>数据库</returns>
        public DataTable GetSysDataBase()
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                strSQL.AppendLine(" select name DBName From master.dbo.sysdatabases ");
                // Leaves out the system databases and the report server ones, so the list holds
                // only the other databases.
                strSQL.AppendLine(" where name not in ('master','tempdb','model','msdb','ReportServer','ReportServerTempDB') ");
                strSQL.AppendLine(" order by name ");
                return new DB().ExecuteDataTable(strSQL.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 备份数据库
        /// </summary>
        /// <param name="DataBaseNameList">数据库名称列表</param>
        /// <param name="BackupPath">备份路径</param>
        /// <param name="dTime">备份时间</param>
        /// <returns>成功返回true，否则出错返回false</returns>
        public bool DataBaseBackup(ArrayList DataBaseNameList, string BackupPath, DateTime dTime)
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                string fullName = string.Empty;
                foreach (string item in DataBaseNameList)
                {
                    // The builder is cleared on each pass, so each ExecuteNonQuery call runs only
                    // the current database's BACKUP statement.
                    strSQL.Clear();
                    // BackupPath is joined with no separator, so it must end in one; a database
                    // Scale backed up at 14:05:09 gets the file Scale_yyMMdd_140509.BAK.
                    fullName = BackupPath + item + "_" + dTime.ToString("yyMMdd") + "_" + dTime.ToString("HHmmss") + ".BAK";
                    strSQL.AppendLine(string.Format("  BACKUP DATABASE {0} TO DISK = '{1}' ", QuoteName(item), EscapeLiteral(fullName)));
                    new DB().ExecuteNonQuery(strSQL.ToString());
                }
                // True only if every database was backed up; a failure partway returns false, and
                // the earlier backup files stay on disk.
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// 还原数据库
        /// </summary>
        /// <param name="bakFile">bak文件</param>
        /// <param name="dataBaseName">数据库文件</param>
        /// <param name="restorePath">恢复的目录</param>
        /// <returns>成功返回true，否则出错返回false</returns>
        public bool RestoreDataBase(string bakFile, string dataBaseName, string restorePath)
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                // Switches to master so the batch is not itself using the database it is about to
                // restore.
                strSQL.AppendLine(" use master; ");
                strSQL.AppendLine(" declare @dbname sysname  ");
                strSQL.AppendLine(string.Format("  SET @dbname='{0}' ", EscapeLiteral(dataBaseName)));
                strSQL.AppendLine("  declare @s nvarchar(1000)  ");
                // The cursor builds one 'kill <spid>' per session on the target database and runs
                // each, so the restore can get sole use of it.
                strSQL.AppendLine("  declare tb cursor local for  ");
                strSQL.AppendLine("  select s='kill '+cast(spid as varchar)  ");
                strSQL.AppendLine("  from master..sysprocesses  ");
                strSQL.AppendLine("  where dbid=db_id(@dbname)   ");
                strSQL.AppendLine("  open tb  ");
                strSQL.AppendLine("  fetch next from tb into @s  ");
                strSQL.AppendLine("  while @@fetch_status=0  ");
                strSQL.AppendLine("  begin  ");
                strSQL.AppendLine("  exec(@s)  ");
                strSQL.AppendLine("  fetch next from tb into @s  ");
                strSQL.AppendLine("  end  ");
                strSQL.AppendLine("  close tb  ");
                strSQL.AppendLine("  deallocate tb  ");
                strSQL.AppendLine(string.Format(" restore database  {0} From disk = '{1}' ", QuoteName(dataBaseName), EscapeLiteral(bakFile)));
                // Assumes the logical data file is named after the database and the log file is
                // that name plus _log; the files go to restorePath plus name.mdf and name_log.ldf.
                strSQL.AppendLine(string.Format("  WITH MOVE '{0}' TO '{1}',  ", EscapeLiteral(dataBaseName), EscapeLiteral(restorePath + string.Format("{0}.mdf", dataBaseName))));
                strSQL.AppendLine(string.Format("  MOVE '{0}_log' TO '{1}' ", EscapeLiteral(dataBaseName), EscapeLiteral(restorePath + string.Format("{0}_log.ldf", dataBaseName))));
                return new DB().DataBaseRestore(strSQL.ToString());
            }
            catch { throw; }

        }

        /// <summary>
        /// 转义SQL字符串常量
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // Null becomes empty; O'Brien becomes O''Brien.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// 转义SQL标识符
        /// </summary>
        private static string QuoteName(string value)
        {
            // Null gives []; a]b becomes [a]]b].
            return "[" + (value ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
