/*
 * Writes timestamped text entries to per-day log files, in a folder chosen by log type. GetIns()
 * returns one shared instance rooted at the application base directory, while GetIns(path) builds
 * a new instance with a different root. WriteErrorLog and WriteReadmeLog format a block framed by
 * dashed lines and pass it to a WriteLog overload. WriteLog builds the folder and file name and
 * hands them to a fresh FilesOperation. Every method catches its own exceptions, so logging never
 * throws to the caller and a failed write is lost.
 */
using System;
using System.Collections;
using System.Text;

namespace WELRALIX
{
    class Log
    {
        /// <summary>
        /// 单元模式实例
        /// </summary>
        private static Log _instance = new Log();

        /// <summary>
        /// 返回本类的惟一实例
        /// </summary>
        /// <returns></returns>
        public static Log GetIns()
        {
            // Returns the same instance, created when the class is first used, so all callers
            // share its LogPath.
            return _instance;
        }

        /// <summary>
        /// 返回本类的实例 （记录到指定的文件中）
        /// </summary>
        /// <param name="strLogPath">记录文件名及路径（如：e:\\a\\a.log）</param>
        /// <returns>返回本类的实例</returns>
        public static Log GetIns(string strLogPath)
        {
            // Creates a new object on each call, without caching. Its LogPath is used as a folder
            // prefix, because WriteLog appends sub-folders directly after it.
            return new Log(strLogPath);
        }

        /// <summary>
        /// 对象加锁
        /// </summary>
        private object lockHelper = new object();

        /// <summary>
        /// 日志类型
        /// </summary>
        public enum LogType
        {
            /// <summary>
            /// 系统日志
            /// </summary>
            System = 0,
            /// <summary>
            /// 错误日志
            /// </summary>
            Error = 10,

            /// <summary>
            /// 通讯日志
            /// </summary>
            CommLog = 20
        }


        /// <summary>
        ///  日志路径
        /// </summary>
        private string LogPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 构造函数(确定输出日志的文件)
        /// </summary>
        /// <param name="strLogPath">文件名及路径（如：e:\\a\\a.log）</param>
        public Log(string strLogPath)
        {
            // No separator is added, so the value must end with a backslash for the sub-folders to
            // land inside it.
            LogPath = strLogPath;
        }


        /// <summary>
        ///  构造方法
        /// </summary>
        public Log() : this(AppDomain.CurrentDomain.BaseDirectory) { }


        /// <summary>
        /// 将日志内容写到日志中（默认格式logs\yyyy-mm-dd.log）
        /// </summary>
        /// <param name="LogStr">字符串</param>
        public void WriteLog(string LogStr, LogType logType)
        {
            try
            {
                string pathLog = LogPath;

                // Each type picks a sub-folder. An undefined LogType value adds none, so the file
                // goes directly under LogPath plus the month folder.
                switch (logType)
                {
                    case LogType.System://系统
                        pathLog += "Log\\System\\";
                        break;
                    case LogType.Error://错误
                        pathLog += "Log\\Error\\";
                        break;
                    case LogType.CommLog://通讯日志
                        pathLog += "Readme\\CommLog\\";
                        break;
                    default:
                        break;
                }
                // Adds a monthly folder and then a daily file, both from the current local time.
                // For example, an Error entry goes to LogPath + Log\Error\yyyyMM\yyyy-MM-dd.log.
                pathLog = pathLog + DateTime.Now.ToString("yyyyMM") + "\\";
                string LogFileName = DateTime.Now.ToString("yyyy-MM-dd") + ".log";

                // The bool result is ignored, so a failed write leaves no trace.
                new FilesOperation().SaveFile(pathLog, LogFileName, LogStr, "UTF-8");
            }
            catch
            {
            }

        }

        /// <summary>
        /// 将日志内容写到日志中（默认格式logs\yyyy-mm-dd.log）
        /// </summary>
        /// <param name="LogStr">字符串</param>
        public void WriteLog(string LogStr, LogType logType, string LogFileName)
        {
            try
            {
                string pathLog = LogPath;

                switch (logType)
                {
                    case LogType.System://系统
                        pathLog += "Log\\System\\";
                        break;
                    case LogType.Error://错误
                        pathLog += "Log\\Error\\";
                        break;
                    case LogType.CommLog://通讯日志
                        pathLog += "Readme\\CommLog\\";
                        break;
                    default:
                        break;
                }
                pathLog = pathLog + DateTime.Now.ToString("yyyyMM") + "\\";
                // A caller name of mqtt gives mqtt_yyyy-MM-dd.log, in the same monthly folder as
                // the other overload.
                LogFileName = LogFileName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";

                new FilesOperation().SaveFile(pathLog, LogFileName, LogStr, "UTF-8");
            }
            catch
            {
            }

        }
        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="ex">错误异常</param>
        /// <param name="logType">日志类型</param>
        /// <param name="Remark">备注</param>
        public void WriteErrorLog(Exception ex, LogType logType, string Remark = "")
        {
            try
            {
                DateTime now = DateTime.Now;
                // Milliseconds are not zero-padded, so 7 ms prints as :7 and 45 ms prints as :45.
                string time = "[" + now.ToString("yyyy-MM-dd HH:mm:ss:") + now.Millisecond.ToString() + "] ";
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("----------------------------------");
                // The innermost exception's message and stack come first, followed by the outer
                // exception's own message, source and stack. A null ex throws inside the try, and
                // nothing is written.
                builder.AppendFormat("{0} Error Msg：{1}", time, ex.GetBaseException().Message);
                builder.AppendLine();
                builder.AppendFormat("{0} Stack：{1}", time, ex.GetBaseException().StackTrace);
                builder.AppendLine();
                builder.AppendFormat("{0} Ect：{1} {2}", time, logType, Remark);
                builder.AppendLine();
                builder.AppendFormat("{0} {1}", time, ex.Message.ToString());
                builder.AppendLine();
                builder.AppendFormat("{0} {1}", time, ex.Source);
                builder.AppendLine();
                builder.AppendFormat("{0} {1}", time, ex.StackTrace);
                builder.AppendLine();
                builder.AppendLine("----------------------------------");


                WriteLog(builder.ToString(), logType);
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// 记录自定义日志
        /// </summary>
        /// <param name="ltMsg">日志信息</param>
        /// <param name="logType">日志类型</param>
        public void WriteReadmeLog(ArrayList ltMsg, LogType logType)
        {
            try
            {
                DateTime now = DateTime.Now;
                string time = "[" + now.ToString("yyyy-MM-dd HH:mm:ss:") + now.Millisecond.ToString() + "] ";
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("----------------------------------");

                // Every element must be a string. Any other type throws InvalidCastException, and
                // the catch drops the whole entry. All lines carry the same timestamp.
                foreach (string strMsg in ltMsg)
                {
                    builder.AppendFormat("{0} {1}", time, strMsg);
                    builder.AppendLine();
                }


                builder.AppendLine("----------------------------------");


                WriteLog(builder.ToString(), logType);
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// 记录自定义日志
        /// </summary>
        /// <param name="ltMsg">日志信息</param>
        /// <param name="logType">日志类型</param>
        public void WriteReadmeLog(ArrayList ltMsg, LogType logType, string LogFileName)
        {
            try
            {
                DateTime now = DateTime.Now;
                string time = "[" + now.ToString("yyyy-MM-dd HH:mm:ss:") + now.Millisecond.ToString() + "] ";
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("----------------------------------");

                foreach (string strMsg in ltMsg)
                {
                    builder.AppendFormat("{0} {1}", time, strMsg);
                    builder.AppendLine();
                }


                builder.AppendLine("----------------------------------");


                // Uses the same formatting as the two-argument overload, but the file name starts
                // with the LogFileName prefix.
                WriteLog(builder.ToString(), logType, LogFileName);
            }
            catch (Exception)
            {


            }
        }

    }
}
