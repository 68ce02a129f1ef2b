/*
 * Writes timestamped text blocks to log files arranged by type and date under a base folder. The
 * public WriteErrorLog and WriteReadmeLog methods build a block framed by dashed lines and pass it
 * to a private WriteLog overload. That overload picks a subfolder from the LogType, adds a month
 * folder and a daily file name, and appends through a new FilesOperation each time. Callers either
 * share the default instance from GetIns() or get a fresh one with a custom base path from
 * GetIns(string). Failures are swallowed, so a failed write raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace MBDeviceService.Operation
{
    public class Log
    {
        #region 定义
        /// <summary>
        /// Types an overload does not list, such as PLC, Timeout, Communication and DeviceService
        /// in every overload, skip the type folder and go straight into the month folder under the
        /// base path.
        /// </summary>
        public enum LogType
        {
            System = 0,
            Error = 10,
            SqlError = 20,
            DtuLog = 30,
            AsyncLog = 40,
            ModbusError = 50,
            Modbus = 60,
            PLC = 70,
            Timeout = 80,
            Communication = 90,
            DeviceService = 100
        };

        private object lockHelper = new object();
        /// <summary>
        /// The base folder; every path below is built by string concatenation, so it must end with
        /// a backslash, as the default does.
        /// </summary>
        private string LogPath = AppDomain.CurrentDomain.BaseDirectory + "MBDeviceService\\";
        #endregion

        #region Log
        /// <summary>
        /// 初始化路径
        /// </summary>
        public Log()
            : this(AppDomain.CurrentDomain.BaseDirectory + "MBDeviceService\\")
        {
        }

        /// <summary>
        /// 初始化路径
        /// </summary>
        /// <param name="strLogPath">日志路径</param>
        public Log(string strLogPath)
        {
            // The given path replaces the default and is used exactly as passed.
            LogPath = strLogPath;
        }


        /// <summary>
        /// 【静态】初始化对象
        /// </summary>
        /// <returns></returns>
        public static Log GetIns()
        {
            // Returns the shared instance built with the default base path.
            return _instance;
        }

        /// <summary>
        /// 【静态】初始化对象
        /// </summary>
        /// <returns></returns>
        public static Log GetIns(string strLogPath)
        {
            // Creates a new Log on every call; nothing is cached for the path.
            return new Log(strLogPath);
        }

        private static Log _instance = new Log();
        #endregion

        #region Write

        /// <summary>
        /// 写日志的公共方法
        /// </summary>
        /// <param name="LogStr">LogTxt</param>
        private void WriteLog(string LogStr, LogType logType)
        {
            try
            {
                // Paths follow <base><type folder><yyyyMM>\<yyyy-MM-dd>.log, so each month gets a
                // folder and each day a file that later entries are appended to.
                string strLogPath = LogPath;
                switch (logType)
                {
                    case LogType.System:
                        strLogPath = strLogPath + "Log\\System\\";
                        break;
                    case LogType.Error:
                        strLogPath = strLogPath + "Log\\Error\\";
                        break;
                    case LogType.SqlError:
                        strLogPath = strLogPath + "Log\\SqlError\\";
                        break;
                    case LogType.ModbusError:
                        strLogPath = strLogPath + "Log\\ModbusError\\";
                        break;
                    case LogType.DtuLog:
                        // DtuLog goes to Readme\DtuLog here, while the overload that takes a file
                        // name sends it to Readme\PLCLog.
                        strLogPath = strLogPath + "Readme\\DtuLog\\";
                        break;
                    case LogType.AsyncLog:
                        strLogPath = strLogPath + "Readme\\AsyncLog\\";
                        break;
                    case LogType.Modbus:
                        strLogPath = strLogPath + "Readme\\Modbus\\";
                        break;
                    default:
                        break;
                }

                strLogPath = strLogPath + DateTime.Now.ToString("yyyyMM") + "\\";
                string fileName = DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                FilesOperation fOpt = new FilesOperation();
                // The boolean result of SaveFile is ignored, so a failed write is not reported.
                fOpt.SaveFile(strLogPath, fileName, LogStr, "UTF-8");
            }
            catch { }
        }

        /// <summary>
        /// 写日志的公共方法
        /// </summary>
        /// <param name="LogStr">LogTxt</param>
        private void WriteLog(string LogStr, LogType logType, string LogFileName)
        {
            try
            {
                // Uses the same layout as the two-argument overload, except that the file name
                // gets the caller's prefix: <LogFileName>_<yyyy-MM-dd>.log.
                string strLogPath = LogPath;
                switch (logType)
                {
                    case LogType.System:
                        strLogPath = strLogPath + "Log\\System\\";
                        break;
                    case LogType.Error:
                        strLogPath = strLogPath + "Log\\Error\\";
                        break;
                    case LogType.SqlError:
                        strLogPath = strLogPath + "Log\\SqlError\\";
                        break;
                    case LogType.ModbusError:
                        strLogPath = strLogPath + "Log\\ModbusError\\";
                        break;
                    case LogType.DtuLog:
                        strLogPath = strLogPath + "Readme\\PLCLog\\";
                        break;
                    case LogType.AsyncLog:
                        strLogPath = strLogPath + "Readme\\AsyncLog\\";
                        break;
                    case LogType.Modbus:
                        strLogPath = strLogPath + "Readme\\Modbus\\";
                        break;
                    default:
                        break;
                }

                strLogPath = strLogPath + DateTime.Now.ToString("yyyyMM") + "\\";
                string fileName = LogFileName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                FilesOperation fOpt = new FilesOperation();
                fOpt.SaveFile(strLogPath, fileName, LogStr, "UTF-8");
            }
            catch { }
        }
        /// <summary>
        /// 写日志的公共方法(按传入的文件名、文件路径保存日志内容)
        /// </summary>
        /// <param name="LogStr">日志内容</param>
        /// <param name="LogFileName">日志文件名</param>
        /// <param name="LogFilePath">日志文件路径</param>
        private void WriteLog(string LogStr, LogType logType, string LogFileName, string LogFilePath = null)
        {
            try
            {
                // Three-argument calls in this class resolve to the overload above, because C#
                // prefers a candidate that needs no default argument; only the four-argument
                // WriteReadmeLog reaches this one.
                string strLogPath = LogPath;
                switch (logType)
                {
                    case LogType.System:
                        // When LogFilePath is given it adds one more folder below the type folder;
                        // only System, Error and SqlError get type folders here, so for other
                        // types LogFilePath has no effect.
                        strLogPath = strLogPath + @"\Log\System\" + (LogFilePath == null ? "" : LogFilePath + (@"\"));
                        break;
                    case LogType.Error:
                        strLogPath = strLogPath + @"\Log\Error\" + (LogFilePath == null ? "" : LogFilePath + (@"\"));
                        break;
                    case LogType.SqlError:
                        strLogPath = strLogPath + @"\Log\SqlError\" + (LogFilePath == null ? "" : LogFilePath + (@"\"));
                        break;
                    default:
                        break;
                }
                strLogPath = strLogPath + DateTime.Now.ToString("yyyyMM") + "\\";
                string fileName = LogFileName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                FilesOperation fOpt = new FilesOperation();
                fOpt.SaveFile(strLogPath, fileName, LogStr, "UTF-8");
            }
            catch { }
        }

        public void WriteErrorLog(Exception ex, LogType logType)
        {
            try
            {
                DateTime m_CurrentDate = DateTime.Now;
                // Milliseconds are appended without padding, so 5 ms prints as ":5"; every line of
                // the block shares this one timestamp.
                string strData = "[" + m_CurrentDate.ToString("yyyy-MM-dd HH:mm:ss:") + m_CurrentDate.Millisecond.ToString() + "] ";
                System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                sbMsg.AppendLine("----------------------------------");
                // GetBaseException gives the innermost exception, so the first lines describe the
                // root cause and the later lines the exception as it was caught.
                sbMsg.AppendFormat("{0} Error Msg：{1}", strData, ex.GetBaseException().Message);
                sbMsg.AppendLine();
                sbMsg.AppendFormat("{0} Stack：{1}", strData, ex.GetBaseException().StackTrace);
                sbMsg.AppendLine();
                // The log type prints by its enum name, for example "ModbusError".
                sbMsg.AppendFormat("{0} Ect：{1}", strData, logType);
                sbMsg.AppendLine();

                sbMsg.AppendFormat("{0} {1}", strData, ex.Message.ToString());
                sbMsg.AppendLine();
                sbMsg.AppendFormat("{0} {1}", strData, ex.Source);
                sbMsg.AppendLine();
                sbMsg.AppendFormat("{0} {1}", strData, ex.StackTrace);
                sbMsg.AppendLine();

                sbMsg.AppendLine("----------------------------------");
                // A null exception throws while the block is formatted above and is swallowed, so
                // nothing is written.
                WriteLog(sbMsg.ToString(), logType);
            }
            catch (Exception e) { }
        }

        public void WriteErrorLog(Exception ex, LogType logType, string LogFileName)
        {
            try
            {
                DateTime m_CurrentDate = DateTime.Now;
                string strData = "[" + m_CurrentDate.ToString("yyyy-MM-dd HH:mm:ss:") + m_CurrentDate.Millisecond.ToString() + "] ";
                System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                sbMsg.AppendLine("----------------------------------");
                sbMsg.AppendFormat("{0} Error Msg：{1}", strData, ex.GetBaseException().Message);
                sbMsg.AppendLine();
                sbMsg.AppendFormat("{0} Stack：{1}", strData, ex.GetBaseException().StackTrace);
                sbMsg.AppendLine();
                sbMsg.AppendFormat("{0} Ect：{1}", strData, logType);
                sbMsg.AppendLine();

                sbMsg.AppendFormat("{0} {1}", strData, ex.Message.ToString());
                sbMsg.AppendLine();
                sbMsg.AppendFormat("{0} {1}", strData, ex.Source);
                sbMsg.AppendLine();
                sbMsg.AppendFormat("{0} {1}", strData, ex.StackTrace);
                sbMsg.AppendLine();

                sbMsg.AppendLine("----------------------------------");
                // Writes the same block as the two-argument version, to a file named with the
                // given prefix.
                WriteLog(sbMsg.ToString(), logType, LogFileName);
            }
            catch (Exception e) { }
        }

        public void WriteReadmeLog(ArrayList arrMsg, LogType logType)
        {
            try
            {
                DateTime m_CurrentDate = DateTime.Now;
                string strData = "[" + m_CurrentDate.ToString("yyyy-MM-dd HH:mm:ss:") + m_CurrentDate.Millisecond.ToString() + "] ";
                System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                sbMsg.AppendLine("----------------------------------");

                // Each item is written through its ToString on its own line; a null item leaves
                // only the timestamp.
                foreach (object msg in arrMsg)
                {
                    sbMsg.AppendFormat("{0} {1}", strData, msg);
                    sbMsg.AppendLine();
                }

                sbMsg.AppendLine("----------------------------------");
                // A null list throws in the loop and is swallowed, so nothing is written.
                WriteLog(sbMsg.ToString(), logType);
            }
            catch (Exception ex) { }
        }

		public void WriteReadmeLog(List<string> ltMsg, LogType logType)
        {
            try
            {
                DateTime m_CurrentDate = DateTime.Now;
                string strData = "[" + m_CurrentDate.ToString("yyyy-MM-dd HH:mm:ss:") + m_CurrentDate.Millisecond.ToString() + "] ";
                System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                sbMsg.AppendLine("----------------------------------");
                
                foreach (string msg in ltMsg)
                {
                    sbMsg.AppendFormat("{0} {1}", strData, msg);
                    sbMsg.AppendLine();
                }

                sbMsg.AppendLine("----------------------------------");
                WriteLog(sbMsg.ToString(), logType);
            }
            catch (Exception ex) { }
        }

		public void WriteReadmeLog(ArrayList arrMsg, LogType logType, string LogFileName)
        {
            try
            {
                DateTime m_CurrentDate = DateTime.Now;
                string strData = "[" + m_CurrentDate.ToString("yyyy-MM-dd HH:mm:ss:") + m_CurrentDate.Millisecond.ToString() + "] ";
                System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                sbMsg.AppendLine("----------------------------------");

                foreach (object msg in arrMsg)
                {
                    sbMsg.AppendFormat("{0} {1}", strData, msg);
                    sbMsg.AppendLine();
                }

                sbMsg.AppendLine("----------------------------------");
                WriteLog(sbMsg.ToString(), logType, LogFileName);
            }
            catch (Exception ex) { }
        }

		public void WriteReadmeLog(ArrayList arrMsg, LogType logType, string LogFileName, string LogFilePath = null)
        {
            try
            {
                DateTime m_CurrentDate = DateTime.Now;
                string strData = "[" + m_CurrentDate.ToString("yyyy-MM-dd HH:mm:ss:") + m_CurrentDate.Millisecond.ToString() + "] ";
                System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                sbMsg.AppendLine("----------------------------------");

                foreach (object msg in arrMsg)
                {
                    sbMsg.AppendFormat("{0} {1}", strData, msg);
                    sbMsg.AppendLine();
                }

                sbMsg.AppendLine("----------------------------------");
                // The only call that passes four arguments, and so the only route to the
                // LogFilePath overload.
                WriteLog(sbMsg.ToString(), logType, LogFileName, LogFilePath);
            }
            catch (Exception ex) { }
        }
        #endregion
    }
}
