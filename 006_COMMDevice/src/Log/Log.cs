/*
 * Formats log entries and writes them to dated files under the application base directory through
 * FilesOperation. Callers get the single shared instance from GetIns. The public writers build one
 * text block in which every line carries the same timestamp prefix, then hand it to a private
 * WriteLog. WriteLog picks a folder from the LogType, adds a year-month folder and names the file
 * by day. Every method catches all exceptions, so a failed write is dropped silently and never
 * reaches the caller.
 */
using System;
using System.Collections;
using System.Text;

namespace COMMDevice.Log
{
    class Log
    {
        /// <summary>
        /// The only instance GetIns hands out; none of its fields changes after construction.
        /// </summary>
        static Log _instance = new Log();

        /// <summary>
        /// Log调用
        /// </summary>
        /// <returns></returns>
        public static Log GetIns()
        {
            return _instance;
        }
        /// <summary>
        /// 日志类型
        /// </summary>
        public enum LogType
        {
            /// <summary>
            /// 一般日志
            /// </summary>
            System = 0,
            /// <summary>
            /// 错误日志
            /// </summary>
            Error = 10,
            /// <summary>
            /// PLC日志
            /// </summary>
            PlcLog = 20,
            /// <summary>
            /// PLC告警日志
            /// </summary>
            PlcAlarm = 30,
            /// <summary>
            /// 线体握手
            /// </summary>
            Handshake = 40,
        }

        /// <summary>
        /// Root of every log folder. The trailing backslash matters because subfolder names are
        /// appended to it by concatenation.
        /// </summary>
        private string LogPath = AppDomain.CurrentDomain.BaseDirectory + "COMMDevice\\";

        #region 私有参数：WriteLog（日志文字，日志类型枚举）

        /// <summary>
        /// 私有参数：WriteLog（日志文字，日志类型枚举）
        /// </summary>
        /// <param name="LogStr">日志文字</param>
        /// <param name="logType">日志类型枚举</param>
        private void WriteLog(string LogStr, LogType logType)
        {
            try
            {
                string LogFilePath = this.LogPath;
                // System and Error entries go under Log, while the PLC and handshake types go
                // under Readme. Any other value falls to default, and its file lands in the month
                // folder directly under the root.
                switch (logType)
                {
                    case LogType.System:
                        LogFilePath += @"Log\System\";
                        break;
                    case LogType.Error:
                        LogFilePath += @"Log\Error\";
                        break;
                    case LogType.PlcLog:
                        LogFilePath += @"Readme\PLCLog\";
                        break;
                    case LogType.PlcAlarm:
                        LogFilePath += @"Readme\PlcAlarm\";
                        break;
                    case LogType.Handshake:
                        LogFilePath += @"Readme\Handshake\";
                        break;
                    default:
                        break;
                }

                //log日志的文件名
                LogFilePath += DateTime.Now.ToString("yyyyMM") + "\\";
                // An Error entry, for example, ends up in
                // <base>COMMDevice\Log\Error\yyyyMM\yyyy-MM-dd.log, giving one file per day inside
                // a folder per month.
                string LogFileName = DateTime.Now.ToString("yyyy-MM-dd") + ".log";

                // The bool returned by SaveFile is ignored, so a failed write leaves no trace.
                new FilesOperation().SaveFile(LogFilePath, LogFileName, LogStr);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 私有参数：WriteLog（日志文字，日志类型枚举,日志文件名）
        /// </summary>
        /// <param name="LogStr">日志文字</param>
        /// <param name="logType">日志类型枚举</param>
        /// <param name="LogFileName">日志文件名</param>
        private void WriteLog(string LogStr, LogType logType, string LogFileName)
        {
            try
            {
                string LogFilePath = this.LogPath;
                switch (logType)
                {
                    case LogType.System:
                        LogFilePath += @"Log\System\";
                        break;
                    case LogType.Error:
                        LogFilePath += @"Log\Error\";
                        break;
                    case LogType.PlcLog:
                        LogFilePath += @"Readme\PLCLog\";
                        break;
                    case LogType.PlcAlarm:
                        LogFilePath += @"Readme\PlcAlarm\";
                        break;
                    case LogType.Handshake:
                        LogFilePath += @"Readme\Handshake\";
                        break;
                    default:
                        break;
                }

                //log日志的文件名
                LogFilePath += DateTime.Now.ToString("yyyyMM") + "\\";
                // The caller's name goes before the date: LogFileName "Line1" gives
                // Line1_yyyy-MM-dd.log, in the same type and month folder the other overload uses.
                string _LogFileName = LogFileName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                new FilesOperation().SaveFile(LogFilePath, _LogFileName, LogStr);
            }
            catch
            {

            }
        }


        #endregion

        /// <summary>
        /// 写错误日志
        /// </summary>
        /// <param name="ex">Exception类</param>
        public void WriteErrorLog(Exception ex, LogType logType)
        {
            try
            {
                DateTime dt = DateTime.Now;
                // Milliseconds are appended without padding, so 5 ms prints as ":5" and 250 ms as
                // ":250". This one prefix is reused for every line of the entry.
                string dtStr = "[" + dt.ToString("yyyy-MM-dd HH:mm:ss:") + dt.Millisecond.ToString() + "] ";

                StringBuilder strBlder = new StringBuilder();
                strBlder.AppendLine("----------------------------------");
                // The base exception, the innermost one, is written first. Then come the logType
                // name and the outer exception's own message, source and stack. For an exception
                // with no inner exception, the message and stack therefore appear twice.
                strBlder.AppendFormat("{0} Error Msg：{1}", dtStr, ex.GetBaseException().Message);
                strBlder.AppendLine();
                strBlder.AppendFormat("{0} Stack：{1}", dtStr, ex.GetBaseException().StackTrace);
                strBlder.AppendLine();
                strBlder.AppendFormat("{0} Ect：{1}", dtStr, logType);
                strBlder.AppendLine();
                strBlder.AppendFormat("{0} {1}", dtStr, ex.Message.ToString());
                strBlder.AppendLine();
                strBlder.AppendFormat("{0} {1}", dtStr, ex.Source);
                strBlder.AppendLine();
                strBlder.AppendFormat("{0} {1}", dtStr, ex.StackTrace);
                strBlder.AppendLine();
                strBlder.AppendLine("----------------------------------");

                // The same logType sets both the "Ect" label inside the entry and the destination
                // folder.
                WriteLog(strBlder.ToString(), logType);
            }
            catch (Exception ex1)
            {
            }
        }

        #region 写自动运行日志 
        /// <summary>
        /// 写自动运行日志
        /// </summary>
        /// <param name="arrMsg">需要写出到日志的集合</param>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType)
        {
            try
            {
                DateTime dt = DateTime.Now;
                string dtStr = "[" + dt.ToString("yyyy-MM-dd HH:mm:ss:") + dt.Millisecond.ToString() + "] ";

                StringBuilder strBlder = new StringBuilder();
                strBlder.AppendLine("----------------------------------");
                // Each item is written through AppendFormat, which uses its ToString, one line per
                // item. An empty list gives only the two separator lines. A null list throws
                // inside the try, so nothing is written.
                foreach (Object obj in arrMsg)
                {
                    strBlder.AppendFormat("{0} {1}", dtStr, obj);
                    strBlder.AppendLine();
                }
                strBlder.AppendLine("----------------------------------");

                WriteLog(strBlder.ToString(), logType);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region 写自动运行日志 针对指定文件名
        /// <summary>
        /// 写自动运行日志
        /// </summary>
        /// <param name="arrMsg">需要写出到日志的集合</param>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType, string LogFileName)
        {
            try
            {
                DateTime dt = DateTime.Now;
                string dtStr = "[" + dt.ToString("yyyy-MM-dd HH:mm:ss:") + dt.Millisecond.ToString() + "] ";

                StringBuilder strBlder = new StringBuilder();
                strBlder.AppendLine("----------------------------------");
                foreach (Object obj in arrMsg)
                {
                    strBlder.AppendFormat("{0} {1}", dtStr, obj);
                    strBlder.AppendLine();
                }
                strBlder.AppendLine("----------------------------------");

                // Same block format as the overload above, sent to the caller-named daily file.
                WriteLog(strBlder.ToString(), logType, LogFileName);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
