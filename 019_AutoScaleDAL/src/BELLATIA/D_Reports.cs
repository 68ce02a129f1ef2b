using System;
using System.Data;

namespace AutoScale.DAL.BELLATIA
{
    public class D_Reports
    {
        /// <summary>
        /// The alarm log of a period in the current language, as the alarm report reads it.
        /// </summary>
        public DataTable GetAlarmLog(DateTime DateFrom, DateTime DateTo, string AlarmGroup)
        {
            return new Forms.D_Rpt_ErrorLog().GetAlarmLog(DateFrom, DateTo, AlarmGroup);
        }
    }
}
