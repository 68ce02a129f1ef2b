namespace AutoScale.Model
{
    /// <summary>
    /// Carries one work order's values into a report. Every field is a string, including counts,
    /// weights and times. Values must be formatted before they are set and parsed back before any
    /// arithmetic, such as comparing BatchCompleted with BatchSetValue.
    /// </summary>
    public class RdlcParametersWOModel
    {
        /// <summary>
        /// 主机ID
        /// </summary>
        public string MachineID { get; set; }
        /// <summary>
        /// 打印时间
        /// </summary>
        public string PrintTime { get; set; }
        /// <summary>
        /// 登录用户ID
        /// </summary>
        public string LoginUser { get; set; }
        /// <summary>
        /// 配方编码
        /// </summary>
        public string FormulaCode { get; set; }
        /// <summary>
        /// 配方名称
        /// </summary>
        public string FormulaName { get; set; }
        /// <summary>
        /// 生产订单号
        /// </summary>
        public string WorkOrderNo { get; set; }
        /// <summary>
        /// 订单日期
        /// </summary>
        public string WorkOrderDate { get; set; }
        /// <summary>
        /// 订单开始时间
        /// </summary>
        public string WOBeginTime { get; set; }
        /// <summary>
        /// 订单完成时间
        /// </summary>
        public string WOFinishTime { get; set; }
        /// <summary>
        /// 订单包数设定值
        /// </summary>
        public string BatchSetValue { get; set; }
        /// <summary>
        /// 订单已完成包数
        /// </summary>
        public string BatchCompleted { get; set; }
        /// <summary>
        /// 配方建立日期
        /// </summary>
        public string FormulaCreateTime { get; set; }
        /// <summary>
        /// 配方重量
        /// </summary>
        public string FormulaWeight { get; set; }
        /// <summary>
        /// 订单重量
        /// </summary>
        public string WOWeightSetValue { get; set; }
        /// <summary>
        /// 已完成重量
        /// </summary>
        public string WOWeightCompleted { get; set; }
    }
}
