using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DBAutoBackupWS;
using Xunit;

namespace AutoScale.Tests.Backup
{
    /// <summary>
    /// Each test gets its own temp folder and a loopback listener, and drives
    /// PCDataAutoBackupWSClass through its private members by reflection.
    /// </summary>
    public class AutoBackupTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "bak_" + Guid.NewGuid().ToString("N"));
        private readonly PCDataAutoBackupWSClass ws = new PCDataAutoBackupWSClass();
        private readonly DBAutoBackupConfigModel cfg = new DBAutoBackupConfigModel { AutoBackup = true, BackupTime = "02:30:00", DeleteFileWeeks = 1 };

        /// <summary>
        /// Port 0 lets the system pick a free port. The real port is read from LocalEndpoint only
        /// after Start.
        /// </summary>
        private readonly TcpListener sql = new TcpListener(IPAddress.Loopback, 0);

        public AutoBackupTests()
        {
            Directory.CreateDirectory(dir);
            // the database server: a peer on this machine that hangs up, so each database call fails at once
            sql.Start();
            sql.BeginAcceptTcpClient(HangUp, null);
            // The address is given in the host,port form so that connections go to the listener's
            // port.
            DB.DBIP = "127.0.0.1," + ((IPEndPoint)sql.LocalEndpoint).Port;
            // The tests change cfg afterwards and rely on the class reading this same object.
            Set("dbAutoBackupConfigModel", cfg);
        }

        /// <summary>
        /// Accepts one connection, closes it and re-arms for the next. After Stop,
        /// EndAcceptTcpClient throws ObjectDisposedException, which ends the loop.
        /// </summary>
        private void HangUp(IAsyncResult ar)
        {
            try
            {
                sql.EndAcceptTcpClient(ar).Close();
                sql.BeginAcceptTcpClient(HangUp, null);
            }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            sql.Stop();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Tries a private instance field first, then a private instance property of the same name.
        /// </summary>
        private void Set(string name, object value)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.NonPublic;
            FieldInfo fi = typeof(PCDataAutoBackupWSClass).GetField(name, f);
            if (fi != null) fi.SetValue(ws, value);
            else typeof(PCDataAutoBackupWSClass).GetProperty(name, f).SetValue(ws, value);
        }

        private void Call(string method)
        {
            typeof(PCDataAutoBackupWSClass).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ws, null);
        }

        /// <summary>
        /// Writes a one-character file in dir, aged daysOld days on both creation and write time.
        /// </summary>
        private string File(string name, int daysOld)
        {
            string path = Path.Combine(dir, name);
            System.IO.File.WriteAllText(path, "x");
            // Mono on Linux reports the older of the change and write times as the creation time
            System.IO.File.SetCreationTime(path, DateTime.Now.AddDays(-daysOld));
            System.IO.File.SetLastWriteTime(path, DateTime.Now.AddDays(-daysOld));
            return path;
        }

        [Fact]
        public void BackupStartsOnlyInTheConfiguredHourAndMinute()
        {
            // the backup folder is made just before the database call, which fails here
            cfg.BackupPath = Path.Combine(dir, "local");
            ((ArrayList)typeof(PCDataAutoBackupWSClass).GetField("DataBaseNameList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ws)).Add("Shop");

            // The minute is off by one, then the hour. 14:30 shows the hour is compared on a
            // 24-hour clock, not as 2 PM.
            ws.DBAutoBackup(2, 31, 0);
            ws.DBAutoBackup(3, 30, 0);
            ws.DBAutoBackup(14, 30, 0);
            Assert.False(Directory.Exists(cfg.BackupPath));

            cfg.AutoBackup = false;
            ws.DBAutoBackup(2, 30, 0);
            Assert.False(Directory.Exists(cfg.BackupPath));

            cfg.AutoBackup = true;
            // Second 59 still starts the backup: only the hour and minute are compared.
            ws.DBAutoBackup(2, 30, 59);
            Assert.True(Directory.Exists(cfg.BackupPath));
        }

        [Fact]
        public void LocalPruneDeletesOnlyBackupFilesOfTheKeepWeeksOrOlder()
        {
            // With DeleteFileWeeks = 1, the 7-day file is exactly one week old and goes, and the
            // 6-day file stays. notes.txt is 30 days old but is not a backup file.
            string oldBak = File("Shop_260101_023000.BAK", 7), newBak = File("Shop_260110_023000.BAK", 6), oldTxt = File("notes.txt", 30);
            // The path is the folder with a trailing separator.
            Set("localBackupPath", dir + Path.DirectorySeparatorChar);

            Call("DelLocalDbBackFile");

            Assert.False(System.IO.File.Exists(oldBak));
            Assert.True(System.IO.File.Exists(newBak));
            Assert.True(System.IO.File.Exists(oldTxt));
        }

        [Fact]
        public void RemotePruneDeletesOnlyBackupFilesOfTheKeepWeeksOrOlder()
        {
            // 8 days is over the one keep week and 1 day is under it. The old .txt must survive.
            string oldBak = File("Shop_260101_023000.BAK", 8), newBak = File("Shop_260110_023000.BAK", 1), oldTxt = File("notes.txt", 30);
            // the share path as CopyFile leaves it: the folder followed by a backslash
            Set("netBakcupPath", dir + "\\");

            Call("DelInternetDbBackFile");

            Assert.False(System.IO.File.Exists(oldBak));
            Assert.True(System.IO.File.Exists(newBak));
            Assert.True(System.IO.File.Exists(oldTxt));
        }
    }
}
