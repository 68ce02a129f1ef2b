using System.ComponentModel;

namespace VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum
{
    /// <summary>
    /// 设备运行状况
    /// </summary>
    public enum RunningState
    {
        /// <summary>
        /// 空闲
        /// </summary>
        [Description("IDLE")]
        IDLE =  0,

        /// <summary>
        /// 等待开始
        /// </summary>
        [Description("Ready")]
        Ready = 1,

        /// <summary>
        /// 设备运行状态
        /// </summary>
        [Description("RUNNING")]
        RUNNING =  2,

        /// <summary>
        /// 设备暂停状态
        /// </summary>
        [Description("Pause")]
        Pause = 3,

        /// <summary>
        /// 设备手动更改机台
        /// </summary>
        [Description("MANUAL")]
        MANUAL = 4,

        /// <summary>
        /// 设备致错
        /// </summary>
        [Description("Error")]
        Error = 10
    }
}
