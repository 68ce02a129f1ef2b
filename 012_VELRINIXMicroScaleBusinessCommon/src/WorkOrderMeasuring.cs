using System.ComponentModel;

namespace VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum
{
    /// <summary>
    /// 工单计量状态
    /// </summary>
    public enum WorkOrderMeasuring
    {
        /// <summary>
        /// IDEL is 0, so default(WorkOrderMeasuring) and any unset field read as 预约等待. Later stages
        /// rise by 10 in the order listed.
        /// </summary>
        [Description("预约等待")]
        IDEL =  0,

        /// <summary>
        /// 等待下发配方
        /// </summary>
        [Description("等待下发配方")]
        WaitDownLoadFormula = 10,

        /// <summary>
        /// 下发配方完成
        /// </summary>
        [Description("下发配方完成")]
        DownLoadFormulaComplete = 20,

        /// <summary>
        /// 正在计量
        /// </summary>
        [Description("正在计量")]
        Measuring = 30,

        /// <summary>
        /// 计量完成
        /// </summary>
        [Description("计量完成")]
        MeasurementComplete = 40
    }


}
