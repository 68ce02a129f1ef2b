/*
 * Key-only work order request: option, plant, machineId and workOrderNo, with no date, formula or
 * batch.
 */
namespace AutoScale.Model.WebAPI.BELLATIA
{
    public class WorkOrderApi2
    {
        public string option { get; set; }
        public string plant { get; set; }
        public int? machineId { get; set; }
        public string workOrderNo { get; set; }
    }
}
