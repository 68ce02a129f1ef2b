/*
 * Key-only barcode request: option, plant, machineId and barcode, with no material details.
 */
namespace AutoScale.Model.WebAPI.BELLATIA
{
    public class MaterialBacodeModel2
    {
        public string option { get; set; }
        public string plant { get; set; }
        public int? machineId { get; set; }
        public string barcode { get; set; }
    }
}
