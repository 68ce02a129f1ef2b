using System.ComponentModel;

namespace Common
{
    /// <summary>
    /// 系统状态旗标: the flag PC and line controller exchange for each step of a batch.
    /// </summary>
    public enum SystemStatusFlagEnum
    {
        [Description("就绪")]
        Ready = 0,
        [Description("原料开始计量")]
        MaterialMeasuringStart = 1,
        [Description("批次工位旋转")]
        BatchStationRotate = 2,
        [Description("批次工位旋转启动")]
        BatchStationRotateStart = 3,
    }

    /// <summary>
    /// 运行状态 of a station window's run button; the sixty-station window names the same states
    /// System, End, InGear, OutGear and ManualReady.
    /// </summary>
    public enum RunState
    {
        INITIALIZING = 0,
        AT_CONFIGURED,
        AT_START,
        AT_RUNNING,
        AT_STOP,
        AT_MANUAL,
        System = INITIALIZING,
        End = AT_CONFIGURED,
        InGear = AT_RUNNING,
        OutGear = AT_STOP,
        ManualReady = AT_MANUAL,
    }

    /// <summary>
    /// 料桶状态 (AlarmType of a completion barcode)
    /// </summary>
    public enum BarrelStateEnum
    {
        [Description("正常")]
        BarrelStateNormal = 0,
        [Description("超时")]
        TimeOutAlarm = 1,
        [Description("空桶")]
        EmptyBarrelAlarm = 2,
        [Description("薄桶")]
        ThinBarrelAlarm = 3,
    }

    /// <summary>
    /// 工单状态 (OrderState: 1 waiting, 2 running, 3 finished, as the work-order list shows them)
    /// </summary>
    public enum WorkOrderStateEnum
    {
        Ready = 1,
        InProduction = 2,
        Complete = 3,
    }

    /// <summary>
    /// 产品工位速度, the code the station reads back as its speed (0 low, 1 middle, 2 high)
    /// </summary>
    public enum StationSpeedEnum
    {
        HIGH = 2,
        MIDDLE = 1,
        LOW = 0,
    }

    /// <summary>
    /// 产品工位旋转方向, the code the station reads back as its direction (0 forward, 1 reverse)
    /// </summary>
    public enum StationRotateEnum
    {
        POSITIVE = 0,
        REVERSE = 1,
    }

    /// <summary>
    /// 配方功能类型 (Mtd.FunctionType)
    /// </summary>
    public enum FormulaFunctionTypeEnum
    {
        SmallB = 6,
        SixtyDozen = 60,
    }
}
