namespace AutoScale.Model.WebAPI.BELLATIA
{
    /// <summary>
    /// Part payload for BELLATIA, scoped by plant and machine.
    /// </summary>
    public class PartModel
    {
        public string option { get; set; }
        public string plant { get; set; }
        public int? machineId { get; set; }
        public string partNo { get; set; }
        public string partName { get; set; }
        public string partClass { get; set; }
        public decimal? unitBarcodeWeight { get; set; }
    }
}
