namespace Common
{
    /// <summary>
    /// 系统设置类别, shared by the station program (001) and the scale parts (007, 023).
    /// </summary>
    public enum SystemSettingTypeEnum
    {
        SystemParameter, MachineParam, MachineParm, MScaleParameter, OtherSystemParameter, 当前设备参数, 连线
    }

    /// <summary>
    /// 称量指示灯信号, shared by 001 and 023. The stations' names for in range, under and over are the
    /// lamps their line controllers light: SemiAutoScale's In/Under/Out are SemiScale's white, yellow and
    /// red, ManualScaleBuckets' 合格/不足/超重 are MScaleEx's Default, Warn and Complete.
    /// </summary>
    public enum WeighingLightSignalEnum
    {
        Default, Red, Green, Yellow, R, G, Y, WgComplete, CancelOut, Complete, Warn, OK, Error,
        PowerOnStart, BG_Nomal, RedLighting, WhiteLighting, YellowLighting, 全灭, 禁用,
        In = WhiteLighting, Under = YellowLighting, Out = RedLighting, 合格 = Default, 不足 = Warn, 超重 = Complete
    }

    /// <summary>
    /// 物料工位操作; the value is the client handle of the item it writes, above the station numbers
    /// (up to 30) that share MStation_ManualReal's handles. SemiScaleManual's buttons are the operations
    /// SemiScale writes, by what they hand on: a distance, a station, a value (direction or speed) or
    /// nothing.
    /// </summary>
    public enum MStationOperationEnum
    {
        MStationUpInit = 101, MStationDownInit, MStationUpRealSubtInit, MStationDownRealSubtInit, MStationUpMidSubtInit,
        MStationDownMidSubtInit, MStationSwitchingInit, MStationPreFixedInit, BlenderRotateF, BlenderRotateS,
        BucketBackOutOfSystem, BucketDrop, BucketIntoTheSystem, CloseDoorFailStation, CoordinateReverse, CoordinateRun,
        DefaultRunDistance, DeviceCloseDoorWaitTime, FeedBytesGet, FeedBytesTiming, FeedGapGet, FeedMinGet,
        FeedOpenTimeGet, JudgmentCorrectStation, PauseFixRunSpeedFeed, PositFixRunSpeed, PositFixRunSpeedPositive,
        PositFixRunSpeedReverse, PositRun, RunDistanceTakeover, RunDoDsFirstDistance, RunStationTakeover,
        StopFixRunSpeedFeed, FB上升OFF, FB下降OFF, 原复归, 原点清除, 回剂位, 工位设定, 投入设定, 搅拌电机启动, 标记清除, 标记设定,
        清洁吸尘启动, 系统复位, 转桌关门, 转桌转动, 进料位, 进料投入,
        操作产品工位_产品工位定位 = PositRun, 操作产品工位_工位位置 = CoordinateRun, 操作产品工位_工位位置记忆 = CoordinateReverse,
        操作产品工位_产品工位旋转 = PauseFixRunSpeedFeed, 操作产品工位_产品工位速度 = StopFixRunSpeedFeed,
        操作产品工位_产品工位吸嘴运转开始 = PositFixRunSpeedPositive, 操作产品工位_产品工位吸嘴运转停止 = PositFixRunSpeedReverse,
        操作产品工位_产品工位原点手动回归 = PositFixRunSpeed
    }

    /// <summary>
    /// 小称工位操作; the value is the client handle of the item it writes. SemiScaleManual's buttons are
    /// the three signals SemiScale writes.
    /// </summary>
    public enum BStationOperationEnum
    {
        BStationCirclePositInit, BStationDown1PositInit, BStationDown2PositInit, CompletedNoSilica, CompletedWithSilica,
        ReadyCompleted, 前进物料B, 后退物料B, 原复归, 旋转物料, 转加料位, 转搅拌位,
        操作小称工位_小称工位原点手动回归 = ReadyCompleted, 操作小称工位_小称工位开始运转 = CompletedNoSilica,
        操作小称工位_小称工位停止运转 = CompletedWithSilica
    }
}
