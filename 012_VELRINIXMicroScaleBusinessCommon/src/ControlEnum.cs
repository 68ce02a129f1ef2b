/*
 * Enumerates controller control points as explicit integers, each tagged with a Chinese
 * DescriptionAttribute label that System.ComponentModel can read back for display. Request
 * handshake points use 1, 2, 4 and 5, manual and platform outputs use 51 to 71, and bucket lock
 * outputs use values above 1000.
 */
using System.ComponentModel;

namespace VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum
{
    /// <summary>
    ///  控制器控制点
    /// </summary>
    public enum ControlEnum
    {
        /// <summary>
        ///  PLC配方写请求
        /// </summary>
        [Description("PLC配方写请求")]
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
        /// Bucket lock outputs for buckets 1 to 20 take 1000 plus the bucket number, so bucket 7 is
        /// 1007.
        /// </summary>
        [Description("桶1锁定输出")]
        BucketLock_NO_01 = 1001,

        [Description("桶2锁定输出")]
        BucketLock_NO_02 = 1002,

        [Description("桶3锁定输出")]
        BucketLock_NO_03 = 1003,

        [Description("桶4锁定输出")]
        BucketLock_NO_04 = 1004,

        [Description("桶5锁定输出")]
        BucketLock_NO_05 = 1005,

        [Description("桶6锁定输出")]
        BucketLock_NO_06 = 1006,

        [Description("桶7锁定输出")]
        BucketLock_NO_07 = 1007,

        [Description("桶8锁定输出")]
        BucketLock_NO_08 = 1008,

        [Description("桶9锁定输出")]
        BucketLock_NO_09 = 1009,

        [Description("桶10锁定输出")]
        BucketLock_NO_10 = 1010,

        [Description("桶11锁定输出")]
        BucketLock_NO_11 = 1011,

        [Description("桶12锁定输出")]
        BucketLock_NO_12 = 1012,

        [Description("桶13锁定输出")]
        BucketLock_NO_13 = 1013,

        [Description("桶14锁定输出")]
        BucketLock_NO_14 = 1014,

        [Description("桶15锁定输出")]
        BucketLock_NO_15 = 1015,

        [Description("桶16锁定输出")]
        BucketLock_NO_16 = 1016,

        [Description("桶17锁定输出")]
        BucketLock_NO_17 = 1017,

        [Description("桶18锁定输出")]
        BucketLock_NO_18 = 1018,

        [Description("桶19锁定输出")]
        BucketLock_NO_19 = 1019,

        [Description("桶20锁定输出")]
        BucketLock_NO_20 = 1020,

        /// <summary>
        /// From bucket 21 the value is the bucket number plus 1005, so 21 gives 1026 and 24 gives
        /// 1029; no member holds 1021 to 1025, so 1000 plus a bucket number above 20 matches no
        /// member.
        /// </summary>
        [Description("桶21锁定输出")]
        BucketLock_NO_21 = 1026,

        [Description("桶22锁定输出")]
        BucketLock_NO_22 = 1027,

        [Description("桶23锁定输出")]
        BucketLock_NO_23 = 1028,

        [Description("桶24锁定输出")]
        BucketLock_NO_24 = 1029,

        /// <summary>
        /// The expression gives 51. The same-named members of ControlPointEnum use 6 to 10, so
        /// casting a value from one enum to the other lands on a different member.
        /// </summary>
        [Description("允许生产灯输出")]
        Pause = 50 + 1,
        /// <summary>
        /// Evaluates to 55, which leaves 52 to 54 with no member here.
        /// </summary>
        [Description("手动允许生产输出")]
        Auto = 60 - 5,
        /// <summary>
        /// Evaluates to 56.
        /// </summary>
        [Description("手动禁止操作输出")]
        Manual = 60 - 4,
        [Description("电机控制上升输出")]
        PlatformUp = 70,
        /// <summary>
        /// Evaluates to 71, one above PlatformUp.
        /// </summary>
        [Description("电机下降输出")]
        PlatformDn = 70 + 1,
    }
}
