/*
 * Barcode details for a material: unit weight, expiration date and lot number, the date kept as
 * text; no plant or machine fields.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class MaterialBacodeModel
    {
        public string option { get; set; }
        public string barcode { get; set; }
        public string materialNo { get; set; }
        public decimal? unitBarcodeWeight { get; set; }
        public string expirationDate { get; set; }
        public string lotNo { get; set; }
    }
}
