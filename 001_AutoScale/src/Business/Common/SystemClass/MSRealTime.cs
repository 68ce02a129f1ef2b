/*
 * Gives the whole process one shared MSRealTimeNotify instance through a public static field that
 * any code can read.
 */
using AutoScale.Business.PropertyUI;
using System.Windows;


namespace AutoScale.Business.Common.SystemClass
{
    public class MSRealTime
    {
        /// <summary>
        /// 实时称重窗口打开状态
        /// </summary>
        public static MSRealTimeNotify RealTimeWeighing = new MSRealTimeNotify();
    }
}
