using System.ComponentModel;

namespace VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum
{
    /// <summary>
    /// 手动操作控制信号
    /// </summary>
    public enum ManualMeasuringSignal
    {
        /// <summary>
        /// 手动下发配方信号
        /// </summary>
        [Description("手动下发配方信号")]
        DownloadManualFormulaSignal = 1,

        /// <summary>
        /// 控制机台升降
        /// </summary>
        [Description("控制机台升降")]
        MachineUpAndDown = 2,

        /// <summary>
        /// 控制手动移动承接架
        /// </summary>
        [Description("手动移动承接架")]
        ManualMobileChainConveyor,

        /// <summary>
        /// 开始手动计量
        /// </summary>
        [Description("开始手动计量")]
        StartTheManualMeasurement,

        /// <summary>
        /// 手动暂停停止称重
        /// </summary>
        [Description("停止称重")]
        ManualStopWeighing

    }
}
