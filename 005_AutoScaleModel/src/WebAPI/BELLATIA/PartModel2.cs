/*
 * Key-only part request: option, plant, machineId and partNo, with no name or weight.
 */
namespace AutoScale.Model.WebAPI.BELLATIA
{
    public class PartModel2
    {
        public string option { get; set; }
        public string plant { get; set; }
        public int? machineId { get; set; }
        public string partNo { get; set; }
    }
}
