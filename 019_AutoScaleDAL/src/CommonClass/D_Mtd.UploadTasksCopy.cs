/*
 * Runs the stored procedure p_ExecuteUploadTasks for one task code, logging start, in-progress and
 * end messages. A shared static lock lets only one run proceed at a time in this process. Errors
 * are logged, then rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using dbHelper;
using System.Data.SqlClient;
using System.Data.Sql;
using Common;
using System.Windows.Forms;

namespace AutoScale.DAL.CommonClass
{
    public class D_Mtd
    {
        /// <summary>
        /// 执行任务队列
        /// </summary>
        public static void ExecuteUploadTasks(string TaskCode)
        {
            try
            {
                List<string> sList = new List<string>();
                sList.Clear();
                sList.Add("数据上传队列(p_ExecuteUploadTasks)执行开始……");
                Log.GetIns().WriteReadmeLog(sList, Log.LogType.称重服务);
                // The start message is logged before waiting on the lock, so a call that is still
                // queued already shows as started.
                lock (lockf)
                {
                    sList.Clear();
                    sList.Add("数据上传队列(p_ExecuteUploadTasks)执行中……");
                    Log.GetIns().WriteReadmeLog(sList, Log.LogType.称重服务);
                    DB db = new DB();
                    db.ExecuteNonQuery(string.Format("EXEC p_ExecuteUploadTasks '{0}'", TaskCode == null ? string.Empty : TaskCode.Replace("'", "''")));
                }
                sList.Clear();
                sList.Add("数据上传队列(p_ExecuteUploadTasks)执行结束……");
                Log.GetIns().WriteReadmeLog(sList, Log.LogType.称重服务);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.称重服务);
                throw e;
            }
        }
        private static object lockf = new object();
    }
}
