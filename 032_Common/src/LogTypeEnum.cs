namespace Common
{
    /// <summary>
    /// Log names that callers pass to Log as the entry title through TypeHelper.GetDescription.
    /// </summary>
    public enum LogTypeEnum
    {
        Action,
        AutoManualOp,
        AutoScaleFileDevice,
        Device,
        LoadWeighLog,
        ManualReset,
        NonRuleOperation,
        Operation,
        Output,
        PCManual,
        PCManualScaleLog,
        PLogicDebugLog,
        RESTART,
        RecipeChangeLog,
        Running,
        Scale020,
        Scale030,
        exception,
        自动称量
    }

    /// <summary>
    /// 日期格式
    /// </summary>
    public struct DateFormatConst
    {
        /// <summary>
        /// 数据库日期时间
        /// </summary>
        public static string DBDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        public static string ShowDateFormat = "yyyy-MM-dd";
        public static string ShowLongDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
