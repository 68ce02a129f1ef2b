/*
 * Builds timestamped text blocks from exceptions or message lists and appends them to daily log
 * files under a base directory. Each public writer formats its block and passes it to one of the
 * private WriteLog overloads. WriteLog builds the folder from LogPath, a per-type subfolder and a
 * yyyyMM folder, names the file by date, and hands off to a new FilesOperation, whose SaveFile
 * creates the folder and appends. GetIns() returns one shared instance rooted at the application
 * base directory, while GetIns(path) builds a new instance on every call. Every writer swallows
 * its own exceptions, so a failed log write gives callers no signal.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace NetModule.Operation.Common
{
    /// <summary>
    /// 日志信息记录
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 构造函数，默认设置LogPath目录参数为程序运行默认目录
        /// </summary>
        public Log() : this(AppDomain.CurrentDomain.BaseDirectory)
        {
        }

        //读写锁
        private object lockHelper = new object();
        /// <summary>
        /// Created with the parameterless constructor, which forwards to Log(string) with the
        /// application base directory.
        /// </summary>
        private static Log _instance = new Log();

        /// <summary>
        /// 获取Log这个类的实例
        /// </summary>
        /// <returns></returns>
        public static Log GetIns()
        {
            return _instance;
        }
        private string LogPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 构造函数，用来分配日志文件的存储路径
        /// </summary>
        public Log(string strLogPath)
        {
            LogPath = strLogPath;
        }

        /// <summary>
        /// 获取Log这个类的实例
        /// </summary>
        /// <returns></returns>
        public static Log GetIns(string strLogPath)
        {
            // Nothing is cached, so two calls with the same path return different instances that
            // share no state.
            return new Log(strLogPath);
        }

        /// <summary>
        /// 写log转换
        /// </summary>
        /// <param name="LogStr"></param>
        /// <param name="logType"></param>
        private void WriteLog(string LogStr, LogType logType)
        {
            try
            {
                // Paths are joined by plain concatenation, so LogPath must end with a backslash
                // for the type folder to land inside it.
                string LogDirPath = LogPath;
                switch (logType)
                {
                    case LogType.System:
                        LogDirPath += @"Log\System\";
                        break;
                    case LogType.Error:
                        LogDirPath += @"Log\Error\";
                        break;
                    case LogType.SqlError:
                        LogDirPath += @"Log\SqlError\";
                        break;
                    case LogType.DtuLog:
                        LogDirPath += @"Readme\DtuLog\";
                        break;
                    case LogType.AsyncLog:
                        LogDirPath += @"Readme\AsyncLog\";
                        break;
                }
                // A LogType outside the switch adds no type folder, so its month folder sits
                // directly under LogPath.
                LogDirPath += "" + DateTime.Now.ToString("yyyyMM") + "" + "\\";
                // Each day gets its own yyyy-MM-dd.log file inside the month folder, and repeated
                // writes on the same day append to it.
                string LogFileName = DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                new FilesOperation().SaveFile(LogDirPath, LogFileName, LogStr);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 写log转换
        /// </summary>
        /// <param name="LogStr"></param>
        /// <param name="logType"></param>
        /// <param name="LogFileName"></param>
        private void WriteLog(string LogStr, LogType logType, string LogFileName)
        {
            try
            {
                // Three-argument calls land in this overload rather than the one with an optional
                // LogFilePath, because C# prefers the candidate that needs no default argument.
                string LogDirPath = LogPath;
                switch (logType)
                {
                    case LogType.System:
                        LogDirPath += @"Log\System\";
                        break;
                    case LogType.Error:
                        LogDirPath += @"Log\Error\";
                        break;
                    case LogType.SqlError:
                        LogDirPath += @"Log\SqlError\";
                        break;
                    case LogType.DtuLog:
                        // Unlike the two-argument overload, DtuLog entries go to Readme\PLCLog
                        // here.
                        LogDirPath += @"Readme\PLCLog\";
                        break;
                    case LogType.AsyncLog:
                        LogDirPath += @"Readme\AsyncLog\";
                        break;
                }
                LogDirPath += "" + DateTime.Now.ToString("yyyyMM") + "" + "\\";
                // The caller's name gets the date added, giving files named
                // <LogFileName>_<yyyy-MM-dd>.log.
                LogFileName = LogFileName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                new FilesOperation().SaveFile(LogDirPath, LogFileName, LogStr);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 写log转换
        /// </summary>
        /// <param name="LogStr"></param>
        /// <param name="logType"></param>
        /// <param name="LogFileName"></param>
        /// <param name="LogFilePath"></param>
        private void WriteLog(string LogStr, LogType logType, string LogFileName, string LogFilePath = null)
        {
            try
            {
                // Only the four-argument call from WriteReadmeLog reaches this overload.
                string LogDirPath = LogPath;
                switch (logType)
                {
                    case LogType.System:
                        // These paths start with a backslash and can add the caller's subfolder
                        // before the month folder. Only System, Error and SqlError are handled, so
                        // DtuLog and AsyncLog get no type folder here.
                        LogDirPath += @"\Log\System\" + (LogFilePath == null ? "" : ((LogFilePath) + @"\"));
                        break;
                    case LogType.Error:
                        LogDirPath += @"\Log\Error\" + (LogFilePath == null ? "" : ((LogFilePath) + @"\"));
                        break;
                    case LogType.SqlError:
                        LogDirPath += @"\Log\SqlError\" + (LogFilePath == null ? "" : ((LogFilePath) + @"\"));
                        break;
                }
                LogDirPath += "" + DateTime.Now.ToString("yyyyMM") + "" + "\\";
                LogFileName = LogFileName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                new FilesOperation().SaveFile(LogDirPath, LogFileName, LogStr);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 写Error类型的日志
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="logType">日志的存储类型</param>
        public void WriteErrorLog(Exception ex, LogType logType)
        {
            try
            {
                DateTime dtNow = System.DateTime.Now;
                // Milliseconds follow the last colon without padding, so 5 ms shows as ":5" and 50
                // ms as ":50".
                string DtTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";
                StringBuilder sbLogBuilder = new StringBuilder();
                sbLogBuilder.AppendLine("----------------------------------");
                // The innermost exception's message and stack come first. The outer exception's
                // message, source and stack follow, so wrapped errors show both levels.
                sbLogBuilder.AppendFormat("{0} Error Msg：{1}", DtTime, ex.GetBaseException().Message);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} Stack：{1}", DtTime, ex.GetBaseException().StackTrace);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} Ect：{1}", DtTime, logType);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} {1}", DtTime, ex.Message.ToString());
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} {1}", DtTime, ex.Source);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} {1}", DtTime, ex.StackTrace);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendLine("----------------------------------");
                // A null ex throws before this point, and the catch below drops it, so nothing is
                // written.
                WriteLog(sbLogBuilder.ToString(), logType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 写Error类型的日志
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="logType">日志的存储类型</param>
        /// <param name="LogFileName">日志的文件名</param>
        public void WriteErrorLog(Exception ex, LogType logType, string LogFileName)
        {
            try
            {
                DateTime dtNow = System.DateTime.Now;
                string DtTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";
                StringBuilder sbLogBuilder = new StringBuilder();
                sbLogBuilder.AppendLine("----------------------------------");
                sbLogBuilder.AppendFormat("{0} Error Msg：{1}", DtTime, ex.GetBaseException().Message);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} Stack：{1}", DtTime, ex.GetBaseException().StackTrace);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} Ect：{1}", DtTime, logType);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} {1}", DtTime, ex.Message.ToString());
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} {1}", DtTime, ex.Source);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendFormat("{0} {1}", DtTime, ex.StackTrace);
                sbLogBuilder.AppendLine();
                sbLogBuilder.AppendLine("----------------------------------");
                // This resolves to the three-argument WriteLog, so the file is named
                // <LogFileName>_<date>.log.
                WriteLog(sbLogBuilder.ToString(), logType, LogFileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 写Readme类型的日志
        /// </summary>
        /// <param name="arrMsg">日志内容</param>
        /// <param name="logType">日志的存储类型</param>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType)
        {
            try
            {
                DateTime dtNow = System.DateTime.Now;
                // One timestamp is taken for the whole block, so every message line in it carries
                // the same time.
                string DtTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";
                StringBuilder sbLogBuilder = new StringBuilder();
                sbLogBuilder.AppendLine("----------------------------------");
                foreach (var msg in arrMsg)
                {
                    // Each element is formatted through its ToString, and a null element leaves
                    // only the timestamp on its line.
                    sbLogBuilder.AppendFormat("{0} {1}", DtTime, msg);
                    sbLogBuilder.AppendLine();
                }
                sbLogBuilder.AppendLine("----------------------------------");
                WriteLog(sbLogBuilder.ToString(), logType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 写Readme类型的日志
        /// </summary>
        /// <param name="ltMsg">日志内容</param>
        /// <param name="logType">日志的存储类型</param>
        public void WriteReadmeLog(List<string> ltMsg, LogType logType)
        {
            try
            {
                DateTime dtNow = System.DateTime.Now;
                string DtTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";
                StringBuilder sbLogBuilder = new StringBuilder();
                sbLogBuilder.AppendLine("----------------------------------");
                // Same layout as the ArrayList version: one timestamped line per message between
                // two separator lines.
                foreach (var msg in ltMsg)
                {
                    sbLogBuilder.AppendFormat("{0} {1}", DtTime, msg);
                    sbLogBuilder.AppendLine();
                }
                sbLogBuilder.AppendLine("----------------------------------");
                WriteLog(sbLogBuilder.ToString(), logType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 写Readme类型的日志
        /// </summary>
        /// <param name="arrMsg">日志内容</param>
        /// <param name="logType">日志的存储类型</param>
        /// <param name="LogFileName">文件名</param>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType, string LogFileName)
        {
            try
            {
                DateTime dtNow = System.DateTime.Now;
                string DtTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";
                StringBuilder sbLogBuilder = new StringBuilder();
                sbLogBuilder.AppendLine("----------------------------------");
                foreach (var msg in arrMsg)
                {
                    sbLogBuilder.AppendFormat("{0} {1}", DtTime, msg);
                    sbLogBuilder.AppendLine();
                }
                sbLogBuilder.AppendLine("----------------------------------");
                // Resolves to the three-argument WriteLog, which uses the Readme\PLCLog folder for
                // DtuLog.
                WriteLog(sbLogBuilder.ToString(), logType, LogFileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 写Readme类型的日志
        /// </summary>
        /// <param name="arrMsg">日志内容</param>
        /// <param name="logType">日志的存储类型</param>
        /// <param name="LogFileName">文件名</param>
        /// <param name="LogFilePath">目录名</param>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType, string LogFileName, string LogFilePath = null)
        {
            try
            {
                DateTime dtNow = System.DateTime.Now;
                string DtTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";
                StringBuilder sbLogBuilder = new StringBuilder();
                sbLogBuilder.AppendLine("----------------------------------");
                foreach (var msg in arrMsg)
                {
                    sbLogBuilder.AppendFormat("{0} {1}", DtTime, msg);
                    sbLogBuilder.AppendLine();
                }
                sbLogBuilder.AppendLine("----------------------------------");
                // Passes LogFilePath through to the only WriteLog that accepts an extra subfolder.
                // A call with three arguments resolves to the previous overload instead of this
                // one.
                WriteLog(sbLogBuilder.ToString(), logType, LogFileName, LogFilePath);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 日志的存储类型
        /// </summary>
        public enum LogType
        {
            /// <summary>
            /// 系统日志
            /// </summary>
            System = 0x00,
            /// <summary>
            /// 异常日志
            /// </summary>
            Error = 0x0A,
            /// <summary>
            /// SQL异常日志
            /// </summary>
            SqlError = 0x14,
            /// <summary>
            /// 通讯日志
            /// </summary>
            DtuLog = 0x1E,
            /// <summary>
            /// 异步日志
            /// </summary>
            AsyncLog = 0x28
        }
    }
}
