namespace AutoScale.Model.WebAPI.BELLATIA
{
    /// <summary>
    /// Work order status row for BELLATIA. FinishWeight and OrderState default to 0, while the planned
    /// values may be null.
    /// </summary>
    public class WorkOrderModel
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
