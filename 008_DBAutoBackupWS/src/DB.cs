namespace DBAutoBackupWS
{
    /// <summary>
    /// SQL Server access of the backup service: every query goes to the server DBIP and, once it is set, the database DBName.
    /// </summary>
    public class DB : DBDataClear.SqlDatabase
    {
        public static new string DBName { get; set; }

        public DB()
        {
            base.DBName = DBName;
        }
    }
}
