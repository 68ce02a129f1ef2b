/*
 * Part request with option, number, name, class and a nullable unit barcode weight.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class PartModel
    {
        public string option { get; set; }
        public string partNo { get; set; }
        public string partName { get; set; }
        public string partClass { get; set; }
        public decimal? unitBarcodeWeight { get; set; }
    }
}
