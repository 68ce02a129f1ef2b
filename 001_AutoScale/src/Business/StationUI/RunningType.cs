namespace AutoScale.Business.StationUI
{
    /// <summary>
    /// 计量站运行类型
    /// </summary>
    public enum RunningType
    {
        /// <summary>
        /// 自动运行
        /// </summary>
        AUTO = 0,
        /// <summary>
        /// 手动修改状态
        /// </summary>
        Manual = 1
    }
}
