using System.ComponentModel;

namespace VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum
{
    /// <summary>
    /// 下一步计量去向
    /// </summary>
    public enum NextMeasuringEnum
    {
        /// <summary>
        /// 继续计量
        /// </summary>
        [Description("继续计量")]
        MeasuringDefault = 0,

        /// <summary>
        /// 进入投料筒
        /// </summary>
        [Description("进入投料筒")]
        SameFormulaIntoBarrel = 1,

        /// <summary>
        /// 切换并进入投料筒
        /// </summary>
        [Description("切换并进入投料筒")]
        DifferentFormulaIntoBarrel = 2,

        /// <summary>
        /// 进入空投料筒
        /// </summary>
        [Description("进入空投料筒")]
        IntoTheEmptyBarrels = 3,

        /// <summary>
        /// 不进入投料筒
        /// </summary>
        [Description("不进入投料筒")]
        SameFormulaNotIntoBarrel = 4,

        /// <summary>
        /// 计量结束
        /// </summary>
        [Description("计量结束")]
        MeasurementEnd = 5,
    }
}
