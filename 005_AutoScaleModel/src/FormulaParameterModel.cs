namespace AutoScale.Model
{
    /// <summary>
    /// 配方参数 (t_MFG_FormulaParameter): one material of a formula with its bucket, set weight and weighing
    /// parameters, as chosen by hand for the PLC.
    /// </summary>
    public class FormulaParameterModel
    {
        public int ParamID { get; set; }
        public string FormulaCode { get; set; }
        public string BucketNo { get; set; }
        public string MaterialNo { get; set; }
        public decimal MaterialWeight { get; set; }
        public decimal Speed1 { get; set; }
        public decimal Speed2 { get; set; }
        public decimal Speed3 { get; set; }
        public decimal Inching { get; set; }
        public decimal DropDiff { get; set; }
        public decimal Tolerance { get; set; }
    }
}
