namespace AutoScale.Model.PELBENOR.Manual
{
    /// <summary>
    /// 电子称计量状态
    /// </summary>
    public enum MaterialMeteringStateEnum
    {
        /// <summary>
        /// 未计量
        /// </summary>
        DownLoad =0,
        /// <summary>
        /// 计量中
        /// </summary>
        Metering = 1,
        /// <summary>
        /// 计量完成
        /// </summary>
        MeterComplete =2
    }
}
