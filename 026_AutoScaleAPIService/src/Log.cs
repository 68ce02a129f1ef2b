/*
 * Writes timestamped text blocks to dated log files under a root folder. GetIns() returns one
 * shared instance rooted at the application base directory. GetIns(string) builds a new instance
 * on every call with the given root, which must end in a separator because sub-folder names are
 * appended directly. The public writers format a block framed by dashed lines and pass it to
 * WriteLog, which picks a sub-folder from the LogType, adds a month folder and a daily file name,
 * and appends through FilesOperation. Every writer swallows its exceptions, so logging never
 * throws to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


namespace AutoScale.APIService
{
    public class Log
    {
        /// <summary>
        /// Created once when the type is initialised, so every GetIns() call returns this same
        /// object.
        /// </summary>
        private static Log _instance = new Log();
        private object lockHelper = new object();

        /// <summary>
        /// Log() gives the base directory a trailing separator (mono-service leaves it off), so the
        /// sub-folder names below are appended directly.
        /// </summary>
        private string LogPath = AppDomain.CurrentDomain.BaseDirectory;


        /// <summary>
        /// WriteLog maps each value to a folder; the numbers themselves are not used here, and
        /// WriteErrorLog prints the name rather than the number.
        /// </summary>
        public enum LogType
        {
            System = 0,
            Error = 10,
            SqlError = 20,
            PlcLog = 30,
            PlcAlarm = 40,
            Handshake = 50,
            ProcessLog = 60,
            PackingLog = 70,
            MESLog = 80,
            WebServiceLog = 90,
            DBCompareSynchronise = 100
        }

        public static Log GetIns()
        {
            return _instance;
        }

        public static Log GetIns(string strLogPath)
        {
            return new Log(strLogPath);
        }

        /// <summary>
        /// Trimming any trailing slash or backslash and then adding one DirectorySeparatorChar
        /// leaves exactly one separator, e.g. "C:\app\" and "C:\app" both become "C:\app\" on
        /// Windows.
        /// </summary>
        public Log() : this(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar)
        {
        }

        public Log(string strLogPath)
        {
            LogPath = strLogPath;
        }

        private void WriteLog(string LogStr, LogType logType)
        {
            try
            {
                string path = LogPath;
                // System, Error and SqlError go under "Log\", and every other named type goes
                // under "Readme\". A value outside the enum matches no case and writes straight
                // into the month folder under the root.
                switch (logType)
                {
                    case LogType.System:
                        path = path + "Log\\System\\";
                        break;
                    case LogType.Error:
                        path = path + "Log\\Error\\";
                        break;
                    case LogType.SqlError:
                        path = path + "Log\\SqlError\\";
                        break;
                    case LogType.PlcLog:
                        path = path + "Readme\\PLCLog\\";
                        break;
                    case LogType.PlcAlarm:
                        path = path + "Readme\\PlcAlarm\\";
                        break;
                    case LogType.Handshake:
                        path = path + "Readme\\Handshake\\";
                        break;
                    case LogType.ProcessLog:
                        path = path + "Readme\\ProcessLog\\";
                        break;
                    case LogType.PackingLog:
                        path = path + "Readme\\PackingLog\\";
                        break;
                    case LogType.MESLog:
                        path = path + "Readme\\MESLog\\";
                        break;
                    case LogType.WebServiceLog:
                        path = path + "Readme\\WebServiceLog\\";
                        break;
                    case LogType.DBCompareSynchronise:
                        path = path + "Readme\\DBCompareSynchronise\\";
                        break;
                }
                // The month folder and file name both come from the current time. For example,
                // MESLog writes to root + "Readme\MESLog\" + yyyyMM + "\" + yyyy-MM-dd + ".log",
                // so a new file starts each day and a new folder each month.
                path = path + DateTime.Now.ToString("yyyyMM") + "\\";
                string sFileName = DateTime.Now.ToString("yyyy-MM-dd") + ".log";

                FilesOperation fo = new FilesOperation();
                fo.SaveFile(path, sFileName, LogStr, "UTF-8");
            }
            catch { }
        }

        private void WriteLog(string LogStr, LogType logType,string LogFileName)
        {
            try
            {
                string path = LogPath;
                switch (logType)
                {
                    case LogType.System:
                        path = path + "Log\\System\\";
                        break;
                    case LogType.Error:
                        path = path + "Log\\Error\\";
                        break;
                    case LogType.SqlError:
                        path = path + "Log\\SqlError\\";
                        break;
                    case LogType.PlcLog:
                        path = path + "Readme\\PLCLog\\";
                        break;
                    case LogType.PlcAlarm:
                        path = path + "Readme\\PlcAlarm\\";
                        break;
                    case LogType.Handshake:
                        path = path + "Readme\\Handshake\\";
                        break;
                    case LogType.ProcessLog:
                        path = path + "Readme\\ProcessLog\\";
                        break;
                    case LogType.PackingLog:
                        path = path + "Readme\\PackingLog\\";
                        break;
                    case LogType.MESLog:
                        path = path + "Readme\\MESLog\\";
                        break;
                    case LogType.WebServiceLog:
                        path = path + "Readme\\WebServiceLog\\";
                        break;
                    case LogType.DBCompareSynchronise:
                        path = path + "Readme\\DBCompareSynchronise\\";
                        break;
                }
                path = path + DateTime.Now.ToString("yyyyMM") + "\\";
                // The caller's name prefixes the daily file, e.g. "Upload" gives "Upload_" +
                // yyyy-MM-dd + ".log" in the folder the two-argument WriteLog would use.
                string sFileName = LogFileName + "_"  + DateTime.Now.ToString("yyyy-MM-dd") + ".log";

                FilesOperation fo = new FilesOperation();
                fo.SaveFile(path, sFileName, LogStr, "UTF-8");
            }
            catch { }
        }

        /// <summary>
        /// 写异常日志
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="logType"></param>
        public void WriteErrorLog(Exception ex, LogType logType)
        {
            try
            {
                DateTime time = DateTime.Now;
                // Milliseconds are not zero-padded here, so 7 ms prints as ":7]", unlike the
                // ":007]" of the readme writers.
                string TimeString = "[" + time.ToString("yyyy-MM-dd HH:mm:ss:") + time.Millisecond.ToString() + "] ";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("----------------------------------");
                // GetBaseException gives the innermost exception, so these two lines show the root
                // cause, while the lines below show the outer exception's message, source and
                // stack.
                sb.AppendFormat("{0} Error Msg：{1}", TimeString, ex.GetBaseException().Message);
                sb.AppendLine();
                sb.AppendFormat("{0} Stack：{1}", TimeString, ex.GetBaseException().StackTrace);
                sb.AppendLine();
                // The enum is formatted by name, e.g. "Error".
                sb.AppendFormat("{0} Ect：{1}", TimeString, logType);
                sb.AppendLine();
                sb.AppendFormat("{0} {1}", TimeString, ex.Message.ToString());
                sb.AppendLine();
                sb.AppendFormat("{0} {1}", TimeString, ex.Source);
                sb.AppendLine();
                sb.AppendFormat("{0} {1}", TimeString, ex.StackTrace);
                sb.AppendLine();
                sb.AppendLine("----------------------------------");
                WriteLog(sb.ToString(), logType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 写日志（Readme）
        /// </summary>
        /// <param name="arrMsg"></param>
        /// <param name="logType"></param>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType)
        {
            try
            {
                DateTime time = DateTime.Now;
                // One timestamp is taken per call, so every line of the block carries the same
                // time.
                string dtm = "[" + time.ToString("yyyy-MM-dd HH:mm:ss:") + time.Millisecond.ToString("000") + "] ";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("----------------------------------");
                // Each element is formatted through AppendFormat, so it appears as its ToString
                // text, and a null element leaves only the timestamp on its line.
                foreach (object msg in arrMsg)
                {
                    sb.AppendFormat("{0} {1}", dtm, msg);
                    sb.AppendLine();
                }
                sb.AppendLine("----------------------------------");
                WriteLog(sb.ToString(), logType);
            }
            catch (Exception)
            {
            }
        }

        public void WriteReadmeLog(List<string> ltMsg, LogType logType)
        {
            try
            {
                DateTime time = DateTime.Now;
                string dtm = "[" + time.ToString("yyyy-MM-dd HH:mm:ss:") + time.Millisecond.ToString("000") + "] ";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("----------------------------------");
                foreach (string msg in ltMsg)
                {
                    sb.AppendFormat("{0} {1}", dtm, msg);
                    sb.AppendLine();
                }
                sb.AppendLine("----------------------------------");
                WriteLog(sb.ToString(), logType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the same block as the two-argument ArrayList overload but writes it to a file
        /// whose name starts with LogFileName.
        /// </summary>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType, string LogFileName)
        {
            try
            {
                DateTime time = DateTime.Now;
                string dtm = "[" + time.ToString("yyyy-MM-dd HH:mm:ss:") + time.Millisecond.ToString("000") + "] ";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("----------------------------------");
                foreach (object msg in arrMsg)
                {
                    sb.AppendFormat("{0} {1}", dtm, msg);
                    sb.AppendLine();
                }
                sb.AppendLine("----------------------------------");
                WriteLog(sb.ToString(), logType,LogFileName);
            }
            catch (Exception)
            {
            }
        }
    }
}
