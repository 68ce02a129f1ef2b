/*
 * Holds report search filters: string date range, work order, formula code, integer batch.
 */
namespace AutoScale.Model
{
    public class ReportsModel
    {
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public string WorkOrderNo { get; set; }
        public string FormulaCode { get; set; }
        public int Batch { get; set; }
    }
}
