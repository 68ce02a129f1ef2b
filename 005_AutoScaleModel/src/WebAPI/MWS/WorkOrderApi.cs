namespace AutoScale.Model.WebAPI.MWS
{
    /// <summary>
    /// Work order request for MWS. Compared with the BELLATIA request, it adds LineNo.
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
        public string LineNo { get; set; }
    }
}
