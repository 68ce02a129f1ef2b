/*
 * Runs a daily backup of every database on a server. A timer calls DBAutoBackup with the current
 * hour, minute and second. ReadDBBackupConfig must run first: it picks the system database, lists
 * all database names and loads the backup settings into the config model, and until it does,
 * DBAutoBackup does nothing. When the time matches, the databases are backed up to a local folder
 * and old local files whose names contain "bak" are pruned. If network storage is on and the host
 * answers a ping, a drive letter is mapped to the share, the new files are copied to it, old ones
 * there are pruned, and the letter is unmapped.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.IO;
using System.Data;
using Log = AutoScale.APIService.Log;
using FilesOperation = DBDataClear.FilesOperation;

namespace DBAutoBackupWS
{
    /// <summary>
    /// Steps hand results to each other through instance fields, so one instance must serve both
    /// ReadDBBackupConfig and DBAutoBackup. DBBackup sets localBackupPath and DBBakList, CopyFile
    /// sets netBakcupPath, and CreateNetMapping may switch localNetName from Z: to Y:; the later
    /// steps read those values.
    /// </summary>
    public class PCDataAutoBackupWSClass
    {
        #region 成员变量
        /// <summary>
        /// 数据操作类　B_PCDataAutoBackup
        /// </summary>
        B_PCDataAutoBackup bm = new B_PCDataAutoBackup();
        /// <summary>
        /// Log集合
        /// </summary>
        ArrayList arrLog = new ArrayList();
        /// <summary>
        /// 网络操作类
        /// </summary>
        NetworkConnection net = new NetworkConnection();
        /// <summary>
        /// 数据库IP
        /// </summary>
        public string DBIP = string.Empty;
        /// <summary>
        /// 数据库集合
        /// </summary>
        ArrayList DataBaseNameList = new ArrayList();
        /// <summary>
        /// System数据库名称
        /// </summary>
        string sysDBName = string.Empty;
        /// <summary>
        /// 自动备份配置Model
        /// </summary>
        private DBAutoBackupConfigModel dbAutoBackupConfigModel
        { get; set; }
        /// <summary>
        /// 本地备份数据库结果信息
        /// </summary>
        ArrayList DBBakList = new ArrayList();
        /// <summary>
        /// 本地备份路径
        /// </summary>
        string localBackupPath = string.Empty;
        /// <summary>
        /// 网络备份文件位置
        /// </summary>
        string netBakcupPath = string.Empty;
        /// <summary>
        /// 本地网络连接名称
        /// </summary>
        string localNetName = "Z:";
        /// <summary>
        /// 判断配置表是否存在
        /// </summary>
        bool isExistBackupConfig = false;
        #endregion



        #region 功能方法

        /// <summary>
        /// 数据库自动备份方法
        /// </summary>
        /// <param name="intHour">服务定时器当前系统的时</param>
        /// <param name="intMinute">服务定时器当前系统的分</param>
        /// <param name="intSecond">服务定时器当前系统的秒</param>
        public void DBAutoBackup(int intHour, int intMinute, int intSecond)
        {
            // Any exception from the steps below ends up in the catch, which disconnects the
            // letter in localNetName and logs the message, so no exception leaves this method.
            try
            {
                // A null model means ReadDBBackupConfig found no config row, so every call returns
                // here without logging anything.
                if (dbAutoBackupConfigModel != null && !string.IsNullOrWhiteSpace(dbAutoBackupConfigModel.BackupTime))
                {
                    string BackupTime = dbAutoBackupConfigModel.BackupTime;

                    // The hour is the text before the first colon, the minute the two characters
                    // after it, and the second the two after the last colon; "02:30:00" gives 2,
                    // 30 and 0. Text that does not parse throws into the catch below.
                    int Hour = Convert.ToInt32(BackupTime.Substring(0, BackupTime.IndexOf(":")));
                    int Minute = Convert.ToInt32(BackupTime.Substring(BackupTime.IndexOf(":") + 1, 2));
                    int Second = Convert.ToInt32(BackupTime.Substring(BackupTime.LastIndexOf(":") + 1, 2));
                    // Only the hour and minute are compared, so every call made during the
                    // matching minute runs the backup, whatever intSecond is.
                    if (intHour == Hour && intMinute == Minute)
                    {
                        // With AutoBackup off, each call in the matching minute only writes the
                        // "not automatic" log line.
                        if (dbAutoBackupConfigModel.AutoBackup)
                        {
                            arrLog.Clear();
                            arrLog.Add("***数据库自动备份执行开始***");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                            // The list is filled by ReadDBBackupConfig. If it is empty, nothing is
                            // backed up, pruned or copied.
                            if (DataBaseNameList.Count > 0)
                            {
                                // This must come first: it sets localBackupPath for
                                // DelLocalDbBackFile and DBBakList for CopyFile.
                                DBBackup();

                                //删除配置文件中删除间隔时间的数据库本地备份文件
                                DelLocalDbBackFile();

                                //是否自动存储到网络
                                if (dbAutoBackupConfigModel.NetworkStorage)
                                {
                                    // CheckNetworkIPState returns false on any error, including a
                                    // NetworkRootPath it cannot parse, and then the network steps
                                    // are skipped.
                                    if (CheckNetworkIPState())
                                    {
                                        // Disconnects whatever letter localNetName holds before
                                        // mapping again. The result is only logged, so a failure
                                        // here does not stop the mapping.
                                        DelNetMapping();

                                        // Mapping may change localNetName to Y:. CopyFile and the
                                        // later DelNetMapping then use that letter.
                                        if (CreateNetMapping())
                                        {
                                            // CopyFile sets netBakcupPath, which
                                            // DelInternetDbBackFile reads to find the folder to
                                            // prune, so the order of these two calls matters.
                                            CopyFile();

                                            //删除配置文件中删除间隔时间的数据库网络备份文件
                                            DelInternetDbBackFile();

                                            // Unmaps the letter that was used for the copy, so it
                                            // is free for the next run.
                                            DelNetMapping();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                arrLog.Clear();
                                arrLog.Add("备份数据库集合为空，执行结束");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
                            }
                            arrLog.Clear();
                            arrLog.Add("***数据库自动备份执行结束***");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
                        }
                        else
                        {
                            arrLog.Clear();
                            arrLog.Add("***数据库自动备份执行结束(不自动备份)***");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //异常时断开网络存储连接
                net.DisconnectDrive(localNetName);
                arrLog.Clear();
                arrLog.Add("执行异常：" + ex.Message);
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
            }


        }


        #endregion




        #region 方法








        /// <summary>
        /// 读取自动备份数据库配置信息
        /// </summary>
        public void ReadDBBackupConfig()
        {
            // Exceptions are rethrown unchanged, so a failure here reaches the caller instead of
            // being logged as in DBAutoBackup.
            try
            {
                arrLog.Clear();
                arrLog.Add("读取自动备份数据库配置信息开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                DB.DBIP = DBIP;

                //查询服务器数据库列表
                DataTable dbLst = bm.GetSysDataBase();

                //确定系统数据库
                if (dbLst.Select("DBName='BELLATIA_V5'").Count() > 0)
                {
                    // BELLATIA_V5 takes precedence when both system databases exist; the backup config
                    // table is read only from the chosen one.
                    sysDBName = "BELLATIA_V5";
                }
                else if (dbLst.Select("DBName='AMMWS'").Count() > 0)
                {
                    sysDBName = "AMMWS";
                }
                else
                {
                    // With neither name in the list, the config table is not read, dt stays empty
                    // and the model stays null, so DBAutoBackup does nothing.
                    sysDBName = string.Empty;
                }

                // Every database the server returns is added, including the system database
                // itself.
                foreach (DataRow item in dbLst.Rows)
                {
                    DataBaseNameList.Add(item["DBName"].ToString());
                }

                arrLog.Clear();
                arrLog.Add(string.Format("当前系统数据库为【{0}】", sysDBName));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);


                // Starts as an empty table, so the Rows.Count test below also works when the
                // config table was not read.
                DataTable dt = new DataTable();
                if (!string.IsNullOrWhiteSpace(sysDBName))
                {
                    DB.DBName = sysDBName;

                    //判断配置表是否存在
                    isExistBackupConfig = bm.isExistDBBackupConfig("t_SYS_DBBackupConfig");

                    arrLog.Clear();
                    arrLog.Add(string.Format("数据库【{0}】中，自动备份配置表是否存在【{1}】", sysDBName, isExistBackupConfig.ToString()));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);


                    if (isExistBackupConfig)
                    {
                        dt = bm.GetDBBackupConfig();
                    }
                }

                if (dt.Rows.Count > 0)
                {
                    // If the table has several rows, only the last one is used.
                    DataRow dr = dt.Rows[dt.Rows.Count-1];

                    arrLog.Clear();
                    arrLog.Add(string.Format("读取自动备份数据库配置信息成功,是否自动备份[{0}]", dr["AutoBackup"].ToString()));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                    dbAutoBackupConfigModel = new DBAutoBackupConfigModel();
                    // Convert.ToInt32 and Convert.ToBoolean on these strings throw for text that
                    // is not a number or "True"/"False", and the catch rethrows the exception.
                    dbAutoBackupConfigModel.id = Convert.ToInt32(dr["id"].ToString());
                    dbAutoBackupConfigModel.AutoBackup = Convert.ToBoolean(dr["AutoBackup"].ToString());
                    dbAutoBackupConfigModel.BackupTime = dr["BackupTime"].ToString();
                    dbAutoBackupConfigModel.BackupPath = dr["BackupPath"].ToString();
                    dbAutoBackupConfigModel.NetworkStorage = Convert.ToBoolean(dr["NetworkStorage"].ToString());
                    dbAutoBackupConfigModel.NetworkRootPath = dr["NetworkRootPath"].ToString();
                    dbAutoBackupConfigModel.NetworkSubPath = dr["NetworkSubPath"].ToString();
                    dbAutoBackupConfigModel.NetworkUserName = dr["NetworkUserName"].ToString();
                    dbAutoBackupConfigModel.NetworkPwd = dr["NetworkPwd"].ToString();
                    // DeleteFileWeeks is converted to days in both prune methods, so a value of
                    // 2 deletes files that are 14 days old.
                    dbAutoBackupConfigModel.DeleteFileWeeks = Convert.ToInt32(dr["DeleteFileWeeks"].ToString());
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("读取自动备份数据库配置信息为空");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
                }

                arrLog.Clear();
                arrLog.Add("读取自动备份数据库配置信息完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 创建网络存储映射
        /// </summary>
        /// <returns></returns>
        private bool CreateNetMapping()
        {
            // Returns true only when one of at most two attempts reports "0". Every other result
            // leaves it false, and DBAutoBackup then skips the copy.
            bool isOK = false;
            try
            {
                arrLog.Clear();
                arrLog.Add("创建网络存储映射开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                // Reset on each run, so a Y: left from an earlier run is not the first letter
                // tried.
                localNetName = "Z:";
                //网络连接
                string result = string.Empty;
                result = net.CreateDrive(localNetName, dbAutoBackupConfigModel.NetworkRootPath, dbAutoBackupConfigModel.NetworkUserName, dbAutoBackupConfigModel.NetworkPwd);

                //结果：85：网络盘已经存在，0:网络盘挂载成功；85 时改用其他盘符

                switch (result)
                {
                    case "85":
                        // Example: Z: is already in use, so the first call returns "85" and Y: is
                        // tried once. Any code other than "0" from that second call leaves isOK
                        // false.
                        localNetName = "Y:";

                        result = net.CreateDrive(localNetName, dbAutoBackupConfigModel.NetworkRootPath, dbAutoBackupConfigModel.NetworkUserName, dbAutoBackupConfigModel.NetworkPwd);
                        if (result == "0") isOK = true;
                        break;
                    case "0":
                        isOK = true;
                        break;
                    // Any first result other than "85" or "0" gives up without trying another
                    // letter.
                    default:
                        break;
                }

                arrLog.Clear();
                arrLog.Add(string.Format("创建网络存储映射结果【{0}】",isOK.ToString()));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                arrLog.Clear();
                arrLog.Add("创建网络存储映射完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
            }
            catch
            {
                throw;
            }

            return isOK;
        }

        /// <summary>
        /// 删除网络存储映射
        /// </summary>
        /// <returns></returns>
        private void DelNetMapping()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("删除网络存储映射开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
                string result = string.Empty;
                // A failed disconnect is only logged and does not throw, so callers go on
                // regardless.
                result = net.DisconnectDrive(localNetName);                

                //结果：0:网络盘挂载断开成功
                bool isOK = false;
                if (result == "0") isOK = true;

                arrLog.Clear();
                arrLog.Add(string.Format("删除网络存储映射结果【{0}】", isOK.ToString()));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                arrLog.Clear();
                arrLog.Add("删除网络存储映射完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 自动备份数据库
        /// </summary>
        private void DBBackup()
        {
            try
            {
                //备份路径
                localBackupPath = dbAutoBackupConfigModel.BackupPath;

                // GetFilePath creates the folder if needed and ensures a trailing separator, so
                // the backup call gets a ready folder path.
                localBackupPath = GetFilePath(localBackupPath);

                // One timestamp is taken before the call and passed to DataBaseBackup for all
                // databases in this run.
                DateTime time = DateTime.Now;              

                arrLog.Clear();
                arrLog.Add(string.Format("数据库【{0}】自动备份执行开始", sysDBName));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                arrLog.Clear();
                arrLog.Add(string.Format("自动备份路径【{0}】", localBackupPath));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                // CopyFile treats each returned entry as a full local file path.
                DBBakList = bm.DataBaseBackup(DataBaseNameList, localBackupPath, time);

                // Success here means only that at least one entry came back, not that every
                // database was backed up.
                bool backupIsOK = false;
                //备份成功
                if (DBBakList.Count > 0) backupIsOK = true;

                arrLog.Clear();
                arrLog.Add(string.Format("数据库【{0}】自动备份执行完成，备份结果【{1}】", sysDBName, backupIsOK.ToString()));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 拷贝文件到网络
        /// </summary>
        private void CopyFile()
        {
            try
            {
                // With no results, nothing is copied and netBakcupPath keeps its earlier value,
                // which DelInternetDbBackFile then uses.
                if (DBBakList.Count == 0) return;

                arrLog.Clear();
                arrLog.Add("拷贝备份文件至网络存储开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                netBakcupPath = dbAutoBackupConfigModel.NetworkSubPath;

                // The subpath is joined directly to the drive letter: "\Backup\" on Z: gives
                // "Z:\Backup\", and an empty subpath gives "Z:\". File names are appended without
                // a separator, so a subpath needs leading and trailing backslashes.
                if (string.IsNullOrWhiteSpace(netBakcupPath)) netBakcupPath = localNetName + "\\";
                else netBakcupPath = localNetName + netBakcupPath;

                //防止没有文件夹
                FilesOperation.CreateDirectory(netBakcupPath);

                string fileName = string.Empty;

                for (int i = 0; i < DBBakList.Count; i++)
                {
                    fileName = string.Empty;
                    // Keeps the text after the last backslash of the local path:
                    // "D:\Bak\Sales.bak" becomes "Z:\Backup\Sales.bak". File.Copy with true
                    // overwrites an existing file of the same name.
                    fileName = netBakcupPath + DBBakList[i].ToString().Substring(DBBakList[i].ToString().LastIndexOf("\\") + 1);
                    //copy文件
                    File.Copy(DBBakList[i].ToString(), fileName, true);
                }


                arrLog.Clear();
                arrLog.Add("拷贝备份文件至网络存储完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                arrLog.Clear();
                arrLog.Add("数据库拷贝至网络存储完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除配置文件中删除间隔时间的数据库本地备份文件
        /// </summary>
        private void DelLocalDbBackFile()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("删除本地备份文件开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                //删除备份文件
                string fileName = string.Empty;
                // An empty localBackupPath, for example when DBBackup never ran, skips the pruning
                // and only logs start and end.
                if (!string.IsNullOrWhiteSpace(localBackupPath))
                {
                    // Only files directly in the folder are listed, not those in subfolders.
                    string[] extensionArr = Directory.GetFiles(localBackupPath);

                    FileInfo fileinfo;
                    TimeSpan ts=new TimeSpan();
                    foreach (string s in extensionArr)
                    {
                        fileinfo = new FileInfo(s);
                        // Any file whose lower-cased name contains "bak" anywhere counts, not only
                        // the .bak extension.
                        if (fileinfo.Name.ToLower().Contains("bak"))
                        {
                            // ts.Days counts whole days. With DeleteFileWeeks 2 the limit is 14: a
                            // file 13.9 days old is kept and one 14.0 days old is deleted. A value
                            // of 0 deletes every matching file, including backups just written.
                            ts = System.DateTime.Now - fileinfo.CreationTime;
                            //创建日期超过了间隔间则删除
                            if (ts.Days >= dbAutoBackupConfigModel.DeleteFileWeeks * 7)
                            {
                                fileName = fileinfo.Name;
                                fileinfo.Delete();
                                arrLog.Clear();
                                arrLog.Add(string.Format("删除本地备份文件:{0}", fileName));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
                            }
                        }
                    }
                }

                arrLog.Clear();
                arrLog.Add("删除本地备份文件完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 删除配置文件中删除间隔时间的数据库网络备份文件
        /// </summary>
        private void DelInternetDbBackFile()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("删除网络备份文件开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
                //删除备份文件

                if (!string.IsNullOrWhiteSpace(netBakcupPath))
                {
                    // Lists the folder up to the last backslash: "Z:\Backup\" gives "Z:\Backup".
                    string[] extensionArr = Directory.GetFiles(netBakcupPath.Substring(0, netBakcupPath.LastIndexOf("\\")));

                    FileInfo fileinfo;
                    TimeSpan ts = new TimeSpan();
                    foreach (string s in extensionArr)
                    {
                        fileinfo = new FileInfo(s);
                        // As in the local prune, only names containing "bak" are checked.
                        ts = System.DateTime.Now - fileinfo.CreationTime;
                        //创建日期超过了间隔间则删除
                        if (fileinfo.Name.ToLower().Contains("bak") && ts.Days >= dbAutoBackupConfigModel.DeleteFileWeeks * 7)
                        {
                            // Unlike the local prune, deleted network files are not logged one by
                            // one.
                            fileinfo.Delete();
                        }
                    }
                }

                arrLog.Clear();
                arrLog.Add("删除网络备份文件完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 路径处理
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetFilePath(string filePath)
        {
            // Returns the path with a trailing separator: "D:\Bak" becomes "D:\Bak\", and
            // "D:\Bak\" stays the same.
            string FilePath = filePath;

            try
            {
                
                // An empty BackupPath makes CreateDirectory throw, and the exception reaches the
                // catch in DBAutoBackup.
                if (!Directory.Exists(FilePath))
                    Directory.CreateDirectory(FilePath);
                //判断目标路径是否为"\"结尾，如果不是则加上"\"
                if (FilePath[FilePath.Length - 1] != Path.DirectorySeparatorChar)
                    FilePath += Path.DirectorySeparatorChar;
                
            }
            catch
            {
                throw;
            }

            return FilePath;
        }

        /// <summary>
        /// 网络通讯检查
        /// </summary>
        private bool CheckNetworkIPState()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("网络通讯检查开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                string pcIP = dbAutoBackupConfigModel.NetworkRootPath;
                // Strips the leading two characters and keeps the host up to the next backslash:
                // "\\server\share" gives "server".
                pcIP = pcIP.Substring(2, pcIP.Length - 2);
                // If no backslash follows the host, IndexOf returns -1 and Substring throws, which
                // the catch turns into false.
                pcIP = pcIP.Substring(0, pcIP.IndexOf(@"\"));

                bool linkIsOk = GetIPLinkState(pcIP);

                if (linkIsOk)
                {
                    arrLog.Clear();
                    arrLog.Add("网络通讯检查完成,结果【True】");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);

                    return true;
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("网络通讯检查完成,结果【False】");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System);
                    return false;
                }
            }
            catch
            {
                // Any error here counts as "not reachable", so the network steps are skipped
                // instead of failing the run.
                return false;
            }
        }

        /// <summary>
        /// 检查IP链接状态
        /// </summary>
        /// <param name="PCIP"></param>
        /// <returns></returns>
        private bool GetIPLinkState(string PCIP)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(PCIP)) return false;

                // Sends one echo with a 32-byte ASCII payload and DontFragment set. Only
                // IPStatus.Success counts as reachable.
                Ping ping = new Ping();
                PingOptions op = new PingOptions();
                //ping选项，标记此包是否分块
                op.DontFragment = true;
                //定义发送数据
                string data = "Test Data! Test Data! Test Data!";
                byte[] buf = Encoding.ASCII.GetBytes(data);
                //设置发送的延迟时间
                int impl = 500;
                //发送
                PingReply result = ping.Send(PCIP, impl, buf, op);
                // The 500 passed to Send is the timeout in milliseconds; a reply that takes longer
                // is reported as a failure.
                if (result.Status == IPStatus.Success) return true;
                else return false;
            }
            catch
            {
                // Exceptions from Send, such as a host name that cannot be resolved, also return
                // false.
                return false;
            }
        }

        #endregion
    }
}
