namespace AutoScale.Model.WebAPI.BELLATIA
{
    /// <summary>
    /// Weighing row for BELLATIA. IsError is a required int flag.
    /// </summary>
    public class WeighingRecordModel
    {
        public string WorkOrderNo { get; set; }
        public string FormulaCode { get; set; }
        public int? Batch { get; set; }
        public string MaterialNo { get; set; }
        public decimal? WeighingValue { get; set; }
        public string WeighTime { get; set; }
        public int IsError { get; set; }
    }
}
