namespace AutoScale.Model.WebAPI.BELLATIA
{
    /// <summary>
    /// Material barcode payload for BELLATIA. Unlike MWS, it also carries plant and machineId.
    /// </summary>
    public class MaterialBacodeModel
    {
        public string option { get; set; }
        public string plant { get; set; }
        public int? machineId { get; set; }
        public string barcode { get; set; }
        public string materialNo { get; set; }
        public decimal? unitBarcodeWeight { get; set; }
        public string expirationDate { get; set; }
        public string lotNo { get; set; }
    }
}
