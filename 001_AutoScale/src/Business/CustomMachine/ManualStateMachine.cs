namespace AutoScale.Business.CustomMachine
{
    /// <summary>
    /// 人工复核工业屏幕当前状态
    /// </summary>
    public enum ManualStateMachine
    {
        /// <summary>
        /// 空闲状态
        /// </summary>
        IDLE = 0,
        /// <summary>
        /// 运转状态
        /// </summary>
        RUNNING = 1,
        /// <summary>
        /// 发生异常错误的状态
        /// </summary>
        Error = 10,
    }
}
