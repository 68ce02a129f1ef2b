-- The backup settings that DBAutoBackupWS reads from the system database (BELLATIA_V5 or AMMWS); the last row counts.
CREATE TABLE t_SYS_DBBackupConfig (
    id int IDENTITY(1,1) PRIMARY KEY,
    AutoBackup bit NOT NULL,
    BackupTime nvarchar(8) NOT NULL,        -- HH:mm:ss
    BackupPath nvarchar(260) NOT NULL,
    NetworkStorage bit NOT NULL,
    NetworkRootPath nvarchar(260) NULL,     -- \\host\share
    NetworkSubPath nvarchar(260) NULL,      -- \folder\
    NetworkUserName nvarchar(50) NULL,
    NetworkPwd nvarchar(50) NULL,
    DeleteFileWeeks int NOT NULL
)
