namespace PCManualScale.Model
{
    /// <summary>
    /// 稳定时间判断参数: times in milliseconds.
    /// </summary>
    public class StableTimesModel
    {
        /// <summary>
        /// 当前是否稳定
        /// </summary>
        public bool StableTimesFlag { get; set; }
        /// <summary>
        /// 需稳定的时长
        /// </summary>
        public int StableTimes { get; set; }
        /// <summary>
        /// 已稳定的时长
        /// </summary>
        public int ConsumingTimes { get; set; }
        /// <summary>
        /// 检查间隔
        /// </summary>
        public int IntervalTimes { get; set; } = 100;
    }
}
