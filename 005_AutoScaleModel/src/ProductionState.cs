namespace AutoScale.Model
{
    /// <summary>
    /// 产品自动生产状态
    /// </summary>
    public enum ProductionState
    {
        /// <summary>
        /// 开始生产
        /// </summary>
        ProStart,

        /// <summary>
        /// 批次更新
        /// </summary>
        ProBatchUpt,

        /// <summary>
        /// 结束生产
        /// </summary>
        ProEnd
    }
}
