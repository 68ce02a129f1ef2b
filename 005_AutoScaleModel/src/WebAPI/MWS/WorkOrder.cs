/*
 * Work order status row: the planned batch count and weight and the finished batch count are
 * nullable, while FinishWeight and OrderState are plain values that default to 0.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class WorkOrder
    {
        public string WorkOrderNo { get; set; }
        public string OrderDate { get; set; }
        public string FormulaCode { get; set; }
        public int? OrderBatchNum { get; set; }
        public decimal? OrderWeight { get; set; }
        public int? FinishBatchNum { get; set; }
        public decimal FinishWeight { get; set; }
        public string StartTime { get; set; }
        public string FinishTime { get; set; }
        public int OrderState { get; set; }
    }
}
