using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace DBAutoBackupWS
{
    /// <summary>
    /// 数据库自动备份数据操作类: every query runs through DB, on the server and database set there.
    /// </summary>
    public class B_PCDataAutoBackup
    {
        /// <summary>
        /// 查询服务器数据库列表 (column DBName)
        /// </summary>
        public DataTable GetSysDataBase()
        {
            return new DB().ExecuteDataTable(" select name DBName From master.dbo.sysdatabases where name not in ('master','tempdb','model','msdb','ReportServer','ReportServerTempDB') order by name ");
        }

        /// <summary>
        /// 判断配置表是否存在
        /// </summary>
        public bool isExistDBBackupConfig(string tableName)
        {
            SqlParameter[] parameters = { new SqlParameter("@name", tableName) };
            return Convert.ToInt32(new DB().ExecuteScalar(" select count(*) from sysobjects where xtype = 'U' and name = @name ", CommandType.Text, parameters)) > 0;
        }

        /// <summary>
        /// 读取自动备份配置
        /// </summary>
        public DataTable GetDBBackupConfig()
        {
            return new DB().ExecuteDataTable(" select * from t_SYS_DBBackupConfig ");
        }

        /// <summary>
        /// 数据库备份（多个）: one file a database, name_yyMMdd_HHmmss.BAK in BackupPath (which ends with a separator).
        /// </summary>
        /// <returns>the files written</returns>
        public ArrayList DataBaseBackup(ArrayList DataBaseNameList, string BackupPath, DateTime dTime)
        {
            ArrayList files = new ArrayList();
            foreach (string dbName in DataBaseNameList)
            {
                string filePath = BackupPath + dbName + "_" + dTime.ToString("yyMMdd") + "_" + dTime.ToString("HHmmss") + ".BAK";
                SqlParameter[] parameters = { new SqlParameter("@db", dbName), new SqlParameter("@file", filePath) };
                new DB().ExecuteNonQuery(" BACKUP DATABASE @db TO DISK = @file ", CommandType.Text, parameters);
                files.Add(filePath);
            }
            return files;
        }
    }
}
