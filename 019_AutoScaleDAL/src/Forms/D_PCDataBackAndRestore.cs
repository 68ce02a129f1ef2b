/*
 * Lists the user databases on the server, backs up selected ones to .BAK files, and restores one
 * database from a backup file. A backup sends one BACKUP DATABASE statement per name and turns any
 * exception into false. A restore builds a single batch that first kills the sessions using the
 * target database and then restores it, moving the data and log files into restorePath. Names are
 * escaped with SqlName where they appear as bracketed identifiers and with SqlText where they
 * appear inside quoted strings.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    public class D_PCDataBackAndRestore
    {
        /// <summary>
        /// 获取系统数据库列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetSysDataBase()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select name DBName From master.dbo.sysdatabases ");
                // This leaves out the system databases and the report-server databases, so only
                // application databases are offered.
                sbSql.AppendLine(" where name not in ('master','tempdb','model','msdb','ReportServer','ReportServerTempDB') ");
                sbSql.AppendLine(" order by name ");
                DB db = new DB();
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 数据库备份（多个）
        /// </summary>
        /// <returns></returns>
        public bool DataBaseBackup(ArrayList DataBaseNameList, string BackupPath, DateTime dTime)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                string filePath = string.Empty;

                // Each element is cast to string. A non-string element throws, which ends the loop
                // and returns false, and any databases already backed up by then stay backed up.
                foreach (string dbName in DataBaseNameList)
                {
                    sbSql.Clear();
                    // Paths are plain concatenation, so BackupPath needs a trailing separator. The
                    // file name takes the form name_yyMMdd_HHmmss.BAK.
                    filePath = BackupPath + dbName + "_" + dTime.ToString("yyMMdd") + "_" + dTime.ToString("HHmmss") + ".BAK";
                    sbSql.AppendLine(string.Format("  BACKUP DATABASE [{0}] TO DISK = '{1}' ", SqlName(dbName), SqlText(filePath)));
                    DB db = new DB();
                    db.ExecuteNonQuery(sbSql.ToString());
                }
                return true;
            }
            catch
            {
                // Every exception is reported only as false, unlike RestoreDataBase, which
                // rethrows.
                return false;
            }
        }

        /// <summary>
        /// 数据库还原
        /// </summary>
        /// <param name="bakFile">备份文件</param>
        /// <param name="dataBaseName">数据库名称</param>
        /// <returns>返回true则成功，false则失败。</returns>
        public bool RestoreDataBase(string bakFile, string dataBaseName,string restorePath)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // The batch switches to master and kills every process whose dbid is the target
                // database, so that no other connection holds the database open when RESTORE runs.
                sbSql.AppendLine(" use master; ");
                sbSql.AppendLine(" declare @dbname sysname  ");
                sbSql.AppendLine(string.Format("  SET @dbname='{0}' ", SqlText(dataBaseName)));
                sbSql.AppendLine("  declare @s nvarchar(1000)  ");
                sbSql.AppendLine("  declare tb cursor local for  ");
                sbSql.AppendLine("  select s='kill '+cast(spid as varchar)  ");
                sbSql.AppendLine("  from master..sysprocesses  ");
                sbSql.AppendLine("  where dbid=db_id(@dbname)   ");
                sbSql.AppendLine("  open tb  ");
                sbSql.AppendLine("  fetch next from tb into @s  ");
                sbSql.AppendLine("  while @@fetch_status=0  ");
                sbSql.AppendLine("  begin  ");
                sbSql.AppendLine("  exec(@s)  ");
                sbSql.AppendLine("  fetch next from tb into @s  ");
                sbSql.AppendLine("  end  ");
                sbSql.AppendLine("  close tb  ");
                sbSql.AppendLine("  deallocate tb  ");

                // The MOVE clauses assume that the backup's logical file names are the database
                // name and name_log; a backup made with other logical names makes the restore
                // fail. restorePath needs a trailing separator.
                sbSql.AppendLine(string.Format(" restore database  [{0}] From disk = '{1}' ", SqlName(dataBaseName), SqlText(bakFile)));
                sbSql.AppendLine(string.Format("  WITH MOVE '{0}' TO '{1}',  ", SqlText(dataBaseName), SqlText(restorePath+string.Format("{0}.mdf",dataBaseName))));
                sbSql.AppendLine(string.Format("  MOVE '{0}_log' TO '{1}' ", SqlText(dataBaseName), SqlText(restorePath+string.Format("{0}_log.ldf", dataBaseName))));
                DB db = new DB();
                // The result of DataBaseRestore is passed through unchanged, and exceptions
                // propagate to the caller.
                return db.DataBaseRestore(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles a closing bracket so the name stays inside [ ]; for example, a]b is written as
        /// [a]]b].
        /// </summary>
        private static string SqlName(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }
    }
}
