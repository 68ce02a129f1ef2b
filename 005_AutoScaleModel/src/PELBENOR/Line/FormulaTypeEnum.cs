namespace AutoScale.Model.PELBENOR.Line
{
    /// <summary>
    /// 配方类型
    /// </summary>
    public enum FormulaTypeEnum
    {
        /// <summary>
        /// 主配方
        /// </summary>
        HostFormula = 1,
        /// <summary>
        /// 副配方1
        /// </summary>
        DeputyFormulaA = 2,
        /// <summary>
        /// 副配方2
        /// </summary>
        DeputyFormulaB = 3,
        /// <summary>
        /// 原料
        /// </summary>
        RawMaterials = 4,
        /// <summary>
        /// 手工加料
        /// </summary>
        HandFeed = 10
    }
}
