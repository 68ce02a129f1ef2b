namespace Common
{
    /// <summary>
    /// 控制状态(单机联线)
    /// </summary>
    public enum ControlEnum
    {
        /// <summary>
        /// 自动
        /// </summary>
        Auto = 1100,
        /// <summary>
        /// 手动
        /// </summary>
        Manual = 1101,
        /// <summary>
        /// 暂停
        /// </summary>
        Pause = 1102,
        /// <summary>
        /// 无操作
        /// </summary>
        NoOperation = 1105,
    }
}
