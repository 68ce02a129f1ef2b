/*
 * Supplies alarm groups and the alarm log for a time range and group, each read from a new
 * D_Rpt_ErrorLog, with exceptions rethrown.
 */
using System;
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_Rpt_ErrorLog
    {
        /// <summary>
        /// 取报警分组
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetAlarmGroup()
        {
            try
            {
                return new D_Rpt_ErrorLog().GetAlarmGroup();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取报警日志
        /// </summary>
        /// <param name="DateFrom">开始时间</param>
        /// <param name="DateTo">结束时间</param>
        /// <param name="AlarmGroup">报警分组</param>
        /// <returns>DataTable</returns>
        public DataTable GetAlarmLog(DateTime DateFrom, DateTime DateTo, string AlarmGroup)
        {
            try
            {
                // DateFrom, DateTo and AlarmGroup go through unchanged. A reversed range or an
                // unknown group is not caught here.
                return new D_Rpt_ErrorLog().GetAlarmLog(DateFrom, DateTo, AlarmGroup);
            }
            catch
            {
                throw;
            }

        }
    }
}
