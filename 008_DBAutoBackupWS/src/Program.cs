using System;
using System.Configuration;
using System.ServiceProcess;
using System.Timers;
using Log = AutoScale.APIService.Log;

namespace DBAutoBackupWS
{
    /// <summary>
    /// The backup service: reads the backup settings once at start, then every minute hands the time to DBAutoBackup.
    /// </summary>
    public class DBAutoBackupService : ServiceBase
    {
        PCDataAutoBackupWSClass backup = new PCDataAutoBackupWSClass();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so a slow DBAutoBackup call can
        /// overlap the next tick.
        /// </summary>
        Timer timer = new Timer(60 * 1000);

        static void Main()
        {
            ServiceBase.Run(new DBAutoBackupService());
        }

        public DBAutoBackupService()
        {
            ServiceName = "DBAutoBackupWS";
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                backup.DBIP = ConfigurationManager.AppSettings["DBIP"];
                backup.ReadDBBackupConfig();
            }
            catch (Exception ex)
            {
                // A failed config read is only logged. The timer still starts with whatever
                // settings were loaded.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
            }
            // Passes the time the timer signalled, not the time the handler runs.
            timer.Elapsed += (s, e) => backup.DBAutoBackup(e.SignalTime.Hour, e.SignalTime.Minute, e.SignalTime.Second);
            timer.Start();
        }

        protected override void OnStop()
        {
            timer.Stop();
        }
    }
}
