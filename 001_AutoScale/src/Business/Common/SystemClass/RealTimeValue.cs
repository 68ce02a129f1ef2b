using AutoScale.Business.CustomModel;
using AutoScale.Business.PropertyUI;
using CustomScale.Business.PropertyUI;
using System.Collections.ObjectModel;

namespace AutoScale.Business.Common.SystemClass
{
    /// <summary>
    /// 实时值: the station's live values that the windows bind to and the business classes fill.
    /// </summary>
    public static class RealTimeValue
    {
        /// <summary>
        /// 生产线A/B的配方复检参数
        /// </summary>
        public static FormulaRecheckParamNotify formulaRecheckParamNotifyA = new FormulaRecheckParamNotify();
        public static FormulaRecheckParamNotify formulaRecheckParamNotifyB = new FormulaRecheckParamNotify();

        /// <summary>
        /// 机台报警(数据库)
        /// </summary>
        public static MachineAlarmNotify MachineAlarm = new MachineAlarmNotify();

        /// <summary>
        /// 汇总报警列表
        /// </summary>
        public static ObservableCollection<ErrorListNotify> AlarmInfo = new ObservableCollection<ErrorListNotify>();

        /// <summary>
        /// 手动秤称重参数
        /// </summary>
        public static ManualScaleParam manualScaleParams = new ManualScaleParam();

        /// <summary>
        /// 当前工单号与批次
        /// </summary>
        public static string CurrentWorkOrderNo;
        public static int CurrentBatch;
    }
}
