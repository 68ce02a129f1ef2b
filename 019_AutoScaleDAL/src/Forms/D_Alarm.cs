using AutoScale.Model;

namespace AutoScale.DAL.Forms
{
    public class D_Alarm
    {
        /// <summary>
        /// 新增报警消息, as the alarm log of D_Rpt_ErrorLog.
        /// </summary>
        public void AddAlarm(AlarmModel alarmModel)
        {
            new D_Rpt_ErrorLog().AddAlarmLog(alarmModel);
        }
    }
}
