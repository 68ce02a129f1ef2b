using System.ComponentModel;

namespace VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum
{
    /// <summary>
    /// 报警类型
    /// </summary>
    public enum AlarmEnum
    {
        /// <summary>
        /// Each value has an explicit number. Description holds the label text for that value.
        /// </summary>
        [Description("无")]
        None = 0,
        [Description("超时")]
        TimeOut = 1,
        [Description("计量余量")]
        MeasuringSurplus = 2,
        [Description("称重检测")]
        ScaleWeightChecking = 3,
        [Description("异常")]
        Abnormal = 4,
        [Description("电机过载")]
        MotorOverload = 5,
        [Description("稳定超时")]
        StableTimeOut = 6,
        [Description("低料位")]
        LowLevel = 7,
        [Description("手工磅工位报警")]
        MBucketStationAlarm = 8,
        [Description("手工磅工位其他报警")]
        MBucketStationOtherAlarm = 9,
        [Description("其他报警")]
        OtherAlarm = 10,
    }

    /// <summary>
    /// 工单状态, numbered as UpdateWorkOrderState takes them (1 未完成, 3 完成)
    /// </summary>
    public enum WorkOrderState
    {
        /// <summary>
        /// There is no 2. These values must stay as UpdateWorkOrderState takes them.
        /// </summary>
        Process = 1,
        Complete = 3,
    }

    /// <summary>
    /// 机器参数变化类型
    /// </summary>
    public enum MachineParametersChangeEnum
    {
        Pause = 1,
        Manual = 2,
    }
}
