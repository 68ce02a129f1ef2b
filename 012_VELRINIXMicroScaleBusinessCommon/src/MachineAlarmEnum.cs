using System.ComponentModel;

namespace VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum
{
    /// <summary>
    /// 设备警报,模块控制系统致错信息
    /// </summary>
    public enum MachineAlarmEnum
    {
        /// <summary>
        /// 1.故障投料筒
        /// </summary>
        [Description("故障投料筒")]
        FailureBarrel = 1,

        /// <summary>
        /// 2.紧急停车
        /// </summary>
        [Description("紧急停车")]
        EmergencyStop = 2,

        /// <summary>
        /// 3.称重斗提异常
        /// </summary>
        [Description("称重斗提异常")]
        AbnormalLifting = 3,

        /// <summary>
        /// 4.PLC通讯异常
        /// </summary>
        [Description("PLC通信异常(PLC)")]
        PLC_Communication_PLC = 4,

        /// <summary>
        /// 5.电机过载
        /// </summary>
        [Description("电机过载")]
        MotorOverload = 5,

        /// <summary>
        /// 6.投料筒不足
        /// </summary>
        [Description("投料筒不足")]
        BarrelInsufficient = 6,

        /// <summary>
        /// 7.投料筒放料
        /// </summary>
        [Description("投料筒放料")]
        BarrelDischarge = 7,

        /// <summary>
        /// 8.配送位置超出设定
        /// </summary>
        [Description("配送位置超出设定")]
        DeliveryLocation = 8,

        /// <summary>
        /// 9.非法人工上料信号
        /// </summary>
        [Description("非法人工上料信号")]
        ManualIllegal = 9,

        /// <summary>
        /// 10.前输送带电机过载过流
        /// </summary>
        [Description("前输送带电机过载过流")]
        ConveyorOverload = 10,

        /// <summary>
        /// 11.后输送滚筒过载过流
        /// </summary>
        [Description("后输送滚筒过载过流")]
        RollerConveyorOverload = 11,

        /// <summary>
        /// 12.后输送滚筒过载异常
        /// </summary>
        [Description("后输送滚筒过载异常")]
        AbnormalRollerConveyorOverload = 12,

        /// <summary>
        /// 13.总重超出配方限定
        /// </summary>
        [Description("总重超出配方限定")]
        TotalWeightOverproof = 13,

        /// <summary>
        /// 14.推杆气缸故障
        /// </summary>
        [Description("推杆气缸故障")]
        TroubleshootingPushRodCylinder = 14,

        [Description("堆叠超时")]
        StackingTimeout = 15,

        [Description("出桶异常")]
        Bucketout = 16,

        [Description("液压不足")]
        LiquidStressShortage = 17,
    }
}
