namespace AutoScale.Model.WebAPI.BELLATIA
{
    /// <summary>
    /// Work order request for BELLATIA, without LineNo.
    /// </summary>
    public class WorkOrderApi
    {
        public string option { get; set; }
        public string plant { get; set; }
        public int? machineId { get; set; }
        public string workOrderNo { get; set; }
        public string workOrderDate { get; set; }
        public string formulaCode { get; set; }
        public int? batch { get; set; }
    }
}
