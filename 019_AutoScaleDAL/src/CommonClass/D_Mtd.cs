/*
 * Runs the database procedure p_ExecuteUploadTasks for a task code, writing server log entries
 * before, during and after it, and logs any exception before rethrowing it.
 */
using System;
using System.Collections.Generic;
using AutoScale.dbHelper;
using Common;

namespace AutoScale.DAL.CommonClass
{
    public class D_Mtd
    {
        /// <summary>
        /// Static, so all calls in the process share it and only one procedure run proceeds at a
        /// time.
        /// </summary>
        private static object lockf = new object();
        public static void ExecuteUploadTasks(string TaskCode)
        {
            try
            {
                List<string> Logmsg = new List<string>();

                Logmsg.Clear();
                Logmsg.Add("数据上传队列(p_ExecuteUploadTasks)执行开始……");
                Common.Log.GetIns().WriteReadmeLog(Logmsg, Common.Log.LogType.Server);

                lock(lockf)
                {

                    Logmsg.Clear();
                    Logmsg.Add("数据上传队列(p_ExecuteUploadTasks)执行中……");
                    Common.Log.GetIns().WriteReadmeLog(Logmsg, Common.Log.LogType.Server);

                    DB db = new DB();
                    // A null code becomes empty, and each single quote is doubled, so O'Neil
                    // becomes O''Neil and stays inside the quoted argument.
                    db.ExecuteNonQuery(string.Format("EXEC p_ExecuteUploadTasks '{0}'", (TaskCode ?? string.Empty).Replace("'", "''")));
                }
                Logmsg.Clear();
                Logmsg.Add("数据上传队列(p_ExecuteUploadTasks)执行结束……");
                Common.Log.GetIns().WriteReadmeLog(Logmsg, Common.Log.LogType.Server);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Server);
                throw ex;
            }
        }
    }
}
