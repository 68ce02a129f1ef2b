/*
 * Enumerates controller points as explicit integers with Chinese DescriptionAttribute labels,
 * grouped in separate bands. Request handshake points use 1, 2, 4 and 5. Output lamps and platform
 * motor signals use 6 to 11, the manual start input is 21, and each bucket's manual metering input
 * uses a value from 31 to 54. Names shared with ControlEnum carry different numbers, so values
 * cannot be passed between the two enums.
 */
using System.ComponentModel;

namespace VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum
{
    /// <summary>
    /// 控制器控制点
    /// </summary>
    public enum ControlPointEnum
    {

        /// <summary>
        ///  PLC配方写请求
        /// </summary>
        [Description("PLC配方电脑请求")]
        PLCFormulaStart = 1,
        /// <summary>
        ///  PLC配方电脑请求
        /// </summary>
        [Description("PLC配方电脑请求")]
        PLCFormulaRequest = 2,
        /// <summary>
        ///  PLC数据写请求
        /// </summary>
        [Description("PLC数据写请求")]
        PLCDataStart = 4,
        /// <summary>
        ///  PLC数据电脑请求
        /// </summary>
        [Description("PLC数据电脑请求")]
        PLCDataRequest = 5,
        /// <summary>
        ///  允许生产灯输出
        /// </summary>
        [Description("允许生产灯输出")]
        Pause = 6,
        /// <summary>
        ///  手动允许生产输出
        /// </summary>
        [Description("手动允许生产输出")]
        Auto = 7,
        /// <summary>
        ///  手动禁止操作输出
        /// </summary>
        [Description("手动禁止操作输出")]
        Manual = 8,
        /// <summary>
        /// 电机控制上升输出
        /// </summary>
        [Description("电机控制上升输出")]
        PlatformUp = 9,
        /// <summary>
        ///  电机下降输出
        /// </summary>
        [Description("电机下降输出")]
        PlatformDn = 10,
        
        /// <summary>
        ///  手动助力指示灯
        /// </summary>
        [Description("手动助力指示灯")]
        ConveyorJogLight = 11,
        /// <summary>
        /// The manual start input stands alone at 21, between the outputs ending at 11 and the
        /// bucket inputs starting at 31.
        /// </summary>
        [Description("手动开始输入")]
        ManualMeasurement = 21,

        /// <summary>
        /// Bucket manual metering inputs take 30 plus the bucket number with no gaps, so bucket 1
        /// is 31 and bucket 12 is 42. The bucket number is therefore the value minus 30.
        /// </summary>
        [Description("桶1人工计量输入")]
        BucketNo_NO_01 = 31,

        [Description("桶2人工计量输入")]
        BucketNo_NO_02 = 32,

        [Description("桶3人工计量输入")]
        BucketNo_NO_03 = 33,

        [Description("桶4人工计量输入")]
        BucketNo_NO_04 = 34,

        [Description("桶5人工计量输入")]
        BucketNo_NO_05 = 35,

        [Description("桶6人工计量输入")]
        BucketNo_NO_06 = 36,

        [Description("桶7人工计量输入")]
        BucketNo_NO_07 = 37,

        [Description("桶8人工计量输入")]
        BucketNo_NO_08 = 38,

        [Description("桶9人工计量输入")]
        BucketNo_NO_09 = 39,

        [Description("桶10人工计量输入")]
        BucketNo_NO_10 = 40,

        [Description("桶11人工计量输入")]
        BucketNo_NO_11 = 41,

        [Description("桶12人工计量输入")]
        BucketNo_NO_12 = 42,

        [Description("桶13人工计量输入")]
        BucketNo_NO_13 = 43,

        [Description("桶14人工计量输入")]
        BucketNo_NO_14 = 44,

        [Description("桶15人工计量输入")]
        BucketNo_NO_15 = 45,

        [Description("桶16人工计量输入")]
        BucketNo_NO_16 = 46,

        [Description("桶17人工计量输入")]
        BucketNo_NO_17 = 47,

        [Description("桶18人工计量输入")]
        BucketNo_NO_18 = 48,

        [Description("桶19人工计量输入")]
        BucketNo_NO_19 = 49,

        [Description("桶20人工计量输入")]
        BucketNo_NO_20 = 50,

        [Description("桶21人工计量输入")]
        BucketNo_NO_21 = 51,

        [Description("桶22人工计量输入")]
        BucketNo_NO_22 = 52,

        [Description("桶23人工计量输入")]
        BucketNo_NO_23 = 53,

        /// <summary>
        /// Bucket 24 maps to 54, the highest value in this enum.
        /// </summary>
        [Description("桶24人工计量输入")]
        BucketNo_NO_24 = 54,
    }
}
