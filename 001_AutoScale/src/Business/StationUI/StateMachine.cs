namespace AutoScale.Business.StationUI
{
    /// <summary>
    /// 计量工业屏幕当前状态
    /// </summary>
    public enum StateMachine
    {
        /// <summary>
        /// 空闲状态
        /// </summary>
        IDLE = 0,
        /// <summary>
        /// 等待状态
        /// </summary>
        Ready = 1,
        /// <summary>
        /// 运转状态
        /// </summary>
        RUNNING = 2,
        /// <summary>
        /// 发生暂停时的状态
        /// </summary>
        Pause = 3,
        /// <summary>
        /// 发生异常错误的状态
        /// </summary>
        Error = 10
    }
}
