namespace AutoScale.Business.StationUI
{
    /// <summary>
    /// 计量站UIThread状态
    /// </summary>
    public enum MeteringControl
    {
        /// <summary>
        /// 默认状态（除去以下几种状态都为默认状态）
        /// </summary>
        MeteringDefault = 0,
        /// <summary>
        /// 同一产品同一炉次分桶称量 
        /// </summary>
        SameMeasurementInBarrel = 1,
        /// <summary>
        /// 不同产品同一配料号分桶称量
        /// </summary>
        DifferentMeasurementInBarrel = 2,
        /// <summary>
        /// 空桶称量状态
        /// </summary>
        EmptyBarrel = 3,
        /// <summary>
        /// 同一产品同一炉次分筐称量
        /// </summary>
        SameMeasurement = 4,
        /// <summary>
        /// 产品称量结束
        /// </summary>
        MeasurementEnd = 5,
        /// <summary>
        /// 配方参数修改状态
        /// </summary>
        FormulaParameterUpdate = 6
    }
}
