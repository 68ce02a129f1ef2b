using System;

namespace AutoScale.Model.PELBENOR.Line
{
    /// <summary>
    /// Holds one check-weigh reading. ScaleValue is kept as text, so any numeric comparison needs
    /// the caller to parse it first.
    /// </summary>
    public class CheckWeightValue
    {
        /// <summary>
        /// 证码
        /// </summary>
        public string ScaleNo { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string ScaleValue { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 产线编码
        /// </summary>
        public string LineCode { get; set; }
    }
}
