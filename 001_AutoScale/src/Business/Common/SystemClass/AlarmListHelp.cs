/*
 * Rebuilds the shared alarm summary list from a dictionary of alarm texts, pairing each text with
 * a code looked up through B_WordBank. It then raises EndAlarmInfo so subscribers can refresh, all
 * under the static lock Listlockres.
 */
using AutoScale.BLL;
using AutoScale.Business.PropertyUI;
using DataBackupRestore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AutoScale.Business.Common.SystemClass
{
    /// <summary>
    /// 汇总列表类
    /// </summary>
    public class AlarmListHelp
    {
        /// <summary>
        /// 汇总列表锁
        /// </summary>
        public static Object Listlockres = new Object();

        /// <summary>
        /// 汇总列表事件委托
        /// </summary>
        public delegate void AlarmInfo();
        /// <summary>
        /// 汇总列表事件委托
        /// </summary>
        public static event AlarmInfo EndAlarmInfo;

        /// <summary>
        /// 汇总列表添加
        /// </summary>
        /// <param name="ImportantAlarm">汇总列表参数</param>
        public static void AlarmInfoAdd(Dictionary<string, string> ImportantAlarm)
        {
            try
            {
                lock (Listlockres)
                {
                    B_WordBank _BWordBank = new B_WordBank();
                    // Clearing first makes each call replace the list rather than append; an empty
                    // dictionary leaves it empty.
                    RealTimeValue.AlarmInfo.Clear();
                    ///清除列表全部数据
                    foreach (string errortype in ImportantAlarm.Values.ToArray())
                    {
                        ErrorListNotify errorelist = new ErrorListNotify();
                        errorelist.NO = _BWordBank.GetWordCodeByLanguageText(errortype.Trim());//根据语言类型返回编号
                        // For example, code "12" and text "Overload" give "12:Overload"; the
                        // untrimmed text is kept.
                        errorelist.ErrorInfo = errorelist.NO + ":" + errortype;
                        RealTimeValue.AlarmInfo.Add(errorelist);
                    }
                    if (EndAlarmInfo != null)
                    {
                        // Handlers run while the lock is still held.
                        EndAlarmInfo();///汇总列表事件回调
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including a null dictionary, is logged and swallowed, which can
                // leave the list partly rebuilt.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.InfoDebug);///错误信息记录
            }
        }

    }
}
