namespace AutoScale.Model
{
    /// <summary>
    /// 机台参数 (t_BAS_MachineParameter): a bucket's parameters with the row id.
    /// </summary>
    public class MachineParametersModel : BucketParamsModel
    {
        public int id { get; set; }
    }

    /// <summary>
    /// 配方条目参数: a formula entry with its speeds.
    /// </summary>
    public class FormulaEntryParamModel : FormulaEntryModel
    {
        public decimal? Speed2 { get; set; }
        public decimal? Speed3 { get; set; }
        public decimal? Inching { get; set; }
    }

    /// <summary>
    /// IO配置 (t_BAS_IOConfig2)
    /// </summary>
    public class IOConfigModel
    {
        public int id { get; set; }
        public string IOValue { get; set; }
        public System.DateTime? UpdateTime { get; set; }
    }

    /// <summary>
    /// 料罐库存调整 (t_BAS_BucketStockAdjustment)
    /// </summary>
    public class BucketStockAdjustmentModel
    {
        public string BucketNo { get; set; }
        public string MaterialNo { get; set; }
        public decimal AdjustQty { get; set; }
        public string op1 { get; set; }
    }
}
