namespace DBAutoBackupWS
{
    /// <summary>
    /// One row of t_SYS_DBBackupConfig.
    /// </summary>
    public class DBAutoBackupConfigModel
    {
        /// <summary>
        /// BackupTime is kept as text. The bool and int members read false and 0 until they are
        /// set.
        /// </summary>
        public int id { get; set; }
        public bool AutoBackup { get; set; }
        public string BackupTime { get; set; }
        public string BackupPath { get; set; }
        public bool NetworkStorage { get; set; }
        public string NetworkRootPath { get; set; }
        public string NetworkSubPath { get; set; }
        public string NetworkUserName { get; set; }
        public string NetworkPwd { get; set; }
        public int DeleteFileWeeks { get; set; }
    }
}
