/*
 * Writes timestamped text entries into per-type subfolders under a root log folder, one date-named
 * file per day. Callers use the shared instance from GetIns() or a separate instance from
 * GetIns(path), then call WriteErrorLog or WriteReadmeLog. Those public methods build a block
 * framed by star lines and pass it to one of the two private WriteLogMessage overloads.
 * WriteLogMessage picks the subfolder from the LogType and hands the text to
 * FilesOperation.SaveFile. Every public writer and both private writers catch all exceptions, so a
 * failed write never reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace Common
{
    /// <summary>
    /// 日志助手类-单例模式
    /// </summary>
    public partial class Log
    {
        #region 成员

        /// <summary>
        /// 单例类实例。
        /// </summary>
        private static Log _uniqueInstance = new Log();

        /// <summary>
        /// 线程锁对象。
        /// </summary>
        private object _lockObj;

        /// <summary>
        /// 日志文件夹路径+日志名称
        /// </summary>
        private string _strLogPath;

        #endregion 成员

        #region 公共方法

        /// <summary>
        /// 取得实例。
        /// </summary>
        /// <returns>返回自身实例。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Log GetIns()
        {
            // Returns the one instance built during type initialization, so every caller of this
            // overload shares its root folder.
            return _uniqueInstance;
        }

        /// <summary>
        /// 取得实例。
        /// </summary>
        /// <returns>返回自身实例。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Log GetIns(string strLogPath)
        {
            // Builds a new instance on each call rather than returning the shared one, so each
            // result carries its own root folder and its own lock object.
            return new Log(strLogPath);
        }

        /// <summary>
        /// Root folder of the shared instance's logs, beside the program unless set. A property, as the
        /// shared instance above is created before the static fields below it are set.
        /// </summary>
        public static string LogPath
        {
            // When unset, the fallback is the application base directory with "Log" appended
            // directly; no separator is added here.
            get { return _logPath ?? AppDomain.CurrentDomain.BaseDirectory + "Log"; }
            set { _logPath = value; }
        }
        /// <summary>
        /// Setting LogPath later does not move the shared instance, because its constructor already
        /// copied LogPath into _strLogPath during type initialization; only instances built
        /// afterwards see the new value.
        /// </summary>
        private static string _logPath;

        /// <summary>
        /// Reads LogPath at the moment of construction, so instances created with new Log() follow
        /// whatever root is set at that time.
        /// </summary>
        public Log() : this(LogPath)
        {
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Log(string strLogPath)
        {
            _lockObj = new object();
            _strLogPath = AppDomain.CurrentDomain.BaseDirectory;//指定当前文件
            // This value is the root that WriteLogMessage prefixes to every subfolder, so a
            // caller-supplied path decides where all of this instance's files go.
            _strLogPath = strLogPath;//[可选路径参数]
        }

        #endregion 公共方法

        #region 私有方法
        /// <summary>
        /// 写日志信息
        /// </summary>
        /// <param name="message">日志信息[写入日志内容]</param>
        /// <param name="logType">日志类型[对日志分类]</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteLogMessage(string message, Log.LogType logType)
        {
            // Any exception while building the path or saving is swallowed, so the entry is lost
            // without notice to the caller.
            try
            {
                string strLogPath = _strLogPath;
                // A LogType with no case here leaves strLogPath unchanged, so its entries go
                // straight into the root folder with no subfolder. For example, an Error entry
                // goes under the root joined with "\Error\".
                switch (logType)
                {
                    case Log.LogType.System: strLogPath += @"\System\"; break;
                    case Log.LogType.Error: strLogPath += @"\Error\"; break;
                    case Log.LogType.SqlError: strLogPath += @"\SqlError\"; break;
                    case Log.LogType.PlcLog: strLogPath += @"\Plc\"; break;
                    case Log.LogType.PlcAlarm: strLogPath += @"\PlcAlarm\"; break;
                    case Log.LogType.Handshake: strLogPath += @"\Handshake\"; break;
                    case Log.LogType.ProcessLog: strLogPath += @"\ProcessLog\"; break;
                    case Log.LogType.PackingLog: strLogPath += @"\PackingLog\"; break;
                    case Log.LogType.MESLog: strLogPath += @"\MESLog\"; break;
                    case Log.LogType.WebServiceLog: strLogPath += @"\WebServiceLog\"; break;
                    case Log.LogType.DBCompareSynchronise: strLogPath += @"\DBCompareSynchronise\"; break;
                }
                // The file name depends only on the current date, so all entries of one type
                // written on the same day target the same file.
                string fileName = DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                string logTitle = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                FilesOperation fo = new FilesOperation();
                // The entry is written as one title line holding the second-precision time,
                // followed by the message on the next line.
                fo.SaveFile(strLogPath, fileName, logTitle + Environment.NewLine + message, "UTF-8");//[文本文件UTF-8编码]
            }
            catch
            {
            }
        }
        /// <summary>
        /// 写日志信息
        /// </summary>
        /// <param name="message">日志信息[写入日志内容]</param>
        /// <param name="logType">日志类型[对日志分类]</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteLogMessage(string message, Log.LogType logType, string LogFileName)
        {
            // Same folder choice and error swallowing as the two-argument overload; only the title
            // line differs.
            try
            {
                string strLogPath = _strLogPath;
                switch (logType)
                {
                    case Log.LogType.System: strLogPath += @"\System\"; break;
                    case Log.LogType.Error: strLogPath += @"\Error\"; break;
                    case Log.LogType.SqlError: strLogPath += @"\SqlError\"; break;
                    case Log.LogType.PlcLog: strLogPath += @"\Plc\"; break;
                    case Log.LogType.PlcAlarm: strLogPath += @"\PlcAlarm\"; break;
                    case Log.LogType.Handshake: strLogPath += @"\Handshake\"; break;
                    case Log.LogType.ProcessLog: strLogPath += @"\ProcessLog\"; break;
                    case Log.LogType.PackingLog: strLogPath += @"\PackingLog\"; break;
                    case Log.LogType.MESLog: strLogPath += @"\MESLog\"; break;
                    case Log.LogType.WebServiceLog: strLogPath += @"\WebServiceLog\"; break;
                    case Log.LogType.DBCompareSynchronise: strLogPath += @"\DBCompareSynchronise\"; break;
                }
                string fileName = DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                // LogFileName only prefixes the title, e.g. "Scanner-" followed by the time; the
                // file name is still date-based, so different names share one daily file.
                string logTitle = LogFileName + "-"+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                FilesOperation fo = new FilesOperation();
                fo.SaveFile(strLogPath, fileName, logTitle + Environment.NewLine + message, "UTF-8");//[文本文件UTF-8编码]
            }
            catch
            {
            }
        }

        /// <summary>
        /// 写日志信息：错误信息
        /// </summary>
        /// <param name="ex">异常类</param>
        /// <param name="logType">日志类型</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteErrorLog(Exception ex, Log.LogType logType)
        {
            // A null ex throws inside this try and is caught, so nothing is written.
            try
            {
                DateTime dt = DateTime.Now;
                // Milliseconds are appended unpadded right after the seconds. For example, seconds
                // "05" with 7 ms give "057", and with 70 ms give "0570". Every line of one entry
                // shares this stamp.
                string dataTime = "[" + dt.ToString("yyyy-MM-dd HH:mm:ss") + dt.Millisecond.ToString() + "]";
                StringBuilder logSb = new StringBuilder();
                logSb.AppendLine("***************************************");
                // GetBaseException walks to the innermost exception. When there is no inner
                // exception it is ex itself, so these lines repeat the message and stack trace
                // written further down.
                logSb.AppendFormat("{0} 异常类型：{1}", dataTime, ex.GetBaseException().Message); logSb.AppendLine();
                logSb.AppendFormat("{0} 异常内容：{1}", dataTime, ex.GetBaseException().StackTrace); logSb.AppendLine();
                logSb.AppendFormat("{0} 日志类型：{1}", dataTime, logType); logSb.AppendLine();

                logSb.AppendFormat("{0} 日志内容：{1}", dataTime, ex.Message.ToString()); logSb.AppendLine();
                logSb.AppendFormat("{0} 日志内容：{1}", dataTime, ex.Source); logSb.AppendLine();
                logSb.AppendFormat("{0} 日志内容：{1}", dataTime, ex.StackTrace); logSb.AppendLine();
                logSb.AppendLine("***************************************");

                // The assembled block becomes the message under WriteLogMessage's own title line,
                // so each entry carries two timestamps: a second-precision one in the title and a
                // millisecond one per line.
                WriteLogMessage(logSb.ToString(), logType);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 写日志信息：错误信息, as an Error entry
        /// </summary>
        public void WriteErrorLog(Exception ex)
        {
            // Files the exception as an Error entry, so it lands in the Error subfolder.
            WriteErrorLog(ex, Log.LogType.Error);
        }

        /// <summary>
        /// 写日志信息：错误信息, with the caller's log name in the entry title
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteErrorLog(Exception ex, Log.LogType logType, string LogFileName)
        {
            try
            {
                DateTime dt = DateTime.Now;
                string dataTime = "[" + dt.ToString("yyyy-MM-dd HH:mm:ss") + dt.Millisecond.ToString() + "]";
                StringBuilder logSb = new StringBuilder();
                logSb.AppendLine("***************************************");
                logSb.AppendFormat("{0} 异常类型：{1}", dataTime, ex.GetBaseException().Message); logSb.AppendLine();
                logSb.AppendFormat("{0} 异常内容：{1}", dataTime, ex.GetBaseException().StackTrace); logSb.AppendLine();
                logSb.AppendFormat("{0} 日志类型：{1}", dataTime, logType); logSb.AppendLine();
                logSb.AppendFormat("{0} 日志内容：{1}", dataTime, ex.Message); logSb.AppendLine();
                logSb.AppendFormat("{0} 日志内容：{1}", dataTime, ex.Source); logSb.AppendLine();
                logSb.AppendFormat("{0} 日志内容：{1}", dataTime, ex.StackTrace); logSb.AppendLine();
                logSb.AppendLine("***************************************");
                // Routes through the three-argument writer, so LogFileName appears only in the
                // title line, not in the folder or file name.
                WriteLogMessage(logSb.ToString(), logType, LogFileName);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 写日志信息：Readme信息
        /// </summary>
        /// <param name="arrMsg">日志内容数组</param>
        /// <param name="logType">日志类型</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteReadmeLog(ArrayList arrMsg, Log.LogType logType)
        {
            // A null list throws on enumeration and is caught, so nothing is written.
            try
            {
                DateTime dt = DateTime.Now;
                string dataTime = "[" + dt.ToString("yyyy-MM-dd HH:mm:ss") + dt.Millisecond.ToString() + "]";
                StringBuilder logSb = new StringBuilder();
                logSb.AppendLine("***************************************");
                // Each item gets its own line with the shared stamp. An empty list still writes
                // the two star lines and the title.
                foreach (var item in arrMsg)
                {
                    logSb.AppendFormat("{0} 日志内容：{1}", dataTime, item); logSb.AppendLine();
                }
                logSb.AppendLine("***************************************");
                WriteLogMessage(logSb.ToString(), logType);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 写日志信息：Readme信息, as a system entry
        /// </summary>
        public void WriteReadmeLog(ArrayList arrMsg)
        {
            // Defaults to LogType.System, which has a case in WriteLogMessage and so is written
            // under the System subfolder.
            WriteReadmeLog(arrMsg, Log.LogType.System);
        }

        /// <summary>
        /// 写日志信息：Readme信息
        /// </summary>
        /// <param name="ltMsg">日志ARLIST</param>
        /// <param name="logType">日志类型</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteReadmeLog(List<string> ltMsg, Log.LogType logType)
        {
            // Same block layout as the ArrayList overload; a null item formats as empty text after
            // the label.
            try
            {
                DateTime dt = DateTime.Now;
                string dataTime = "[" + dt.ToString("yyyy-MM-dd HH:mm:ss") + dt.Millisecond.ToString() + "]";
                StringBuilder logSb = new StringBuilder();
                logSb.AppendLine("***************************************");
                foreach (var item in ltMsg)
                {
                    logSb.AppendFormat("{0} 日志内容：{1}", dataTime, item); logSb.AppendLine();
                }
                logSb.AppendLine("***************************************");
                WriteLogMessage(logSb.ToString(), logType);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 写日志信息：通用
        /// </summary>
        /// <param name="arrMsg">日志内容数组</param>
        /// <param name="logType">日志类型</param>
        /// <param name="LogFileName">日志名称</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteReadmeLog(ArrayList arrMsg, Log.LogType logType, string LogFileName)
        {
            // Same block layout as the two-argument ArrayList overload, but passes LogFileName on
            // to the title-prefixing writer.
            try
            {
                DateTime dt = DateTime.Now;
                string dataTime = "[" + dt.ToString("yyyy-MM-dd HH:mm:ss") + dt.Millisecond.ToString() + "]";
                StringBuilder logSb = new StringBuilder();
                logSb.AppendLine("***************************************");
                foreach (var item in arrMsg)
                {
                    logSb.AppendFormat("{0} 日志内容：{1}", dataTime, item); logSb.AppendLine();
                }
                logSb.AppendLine("***************************************");
                WriteLogMessage(logSb.ToString(), logType, LogFileName);
            }
            catch (Exception)
            { }
        }
        #endregion 私有方法

        #region 内部类
        /// <summary>
        /// Selects the subfolder in WriteLogMessage; only the first eleven members, numbered in
        /// steps of ten, map to a folder.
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
            DBCompareSynchronise = 100,
            // values named by the callers; they have no case in WriteLogMessage
            Server, Both, Sys, Ex, Exception, UI, UIException, MACHINE, Station, SystemSetting, File, Key, Mtd, Platform,
            Reserve, HTTP, Email, NetClient, OPCDrive, PLCWrite, PrintBarcode, AlarmLog, AddDataError, Barcode,
            ManualScale, ManualOperation, ManualPCData, ManualPCInfo, Weighing, LeadOut, CommunicationLog, DBWriteOPLog,
            BasicHardware, BusinessLog, SerialLog, NoteLog, TotalLog, XMLError, DataLog, DefaultLog, ManualLog, Write,
            PROCESSEXECUTION, RUNNING, STACKINGPRODUCTION, WEIGHING, 异常, 提示, 软件故障, API, AutoScale, BELLATIA_Data, BLL, BatchLog,
            CHANGE, COMMUNICATION, DBOperation, DBugLog, DataCommunication, Database, DateTime, E, ERROR, ErrorInfo, Event,
            FastForRec, INFO, INFO_BUTTON_CLICK, INTERFACE, IWorkLog, LOGERROR, LOGREAD, MAIN, Notice, PLC, READ, REMARK, Read,
            Readme, RollBackLog, SearchData, SysError, SystemInfo, UI_SCALE, WebServiceInfo, WebSvr, _Custom, _条码扫描仪,
            业务UI异常, 称重服务, ALL, BUG, EXP, FROG, MESSAGE, ProConfig, ReadWrite
        }
        #endregion 内部类
    }
}
