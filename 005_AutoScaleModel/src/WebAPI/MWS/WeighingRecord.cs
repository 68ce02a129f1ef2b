/*
 * One weighing row per material and batch; IsError is a non-nullable int that reads 0 when unset,
 * while batch and value may be null.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class WeighingRecord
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
