namespace AutoScale.Model.BELLATIA
{
    /// <summary>
    /// 胶料秤条码: a scanned barcode and how it is checked.
    /// </summary>
    public class MaterialBarcodeModel
    {
        public string Barcode { get; set; }
        public string MaterialNo { get; set; }
        public RubberCheckModel rubberCheckModel { get; set; }
    }

    /// <summary>
    /// 胶料条码检查: whether a used barcode may be scanned again and whether its expiry date is checked.
    /// </summary>
    public class RubberCheckModel
    {
        public bool Rescan { get; set; }
        public bool ExpirationDate { get; set; }
    }
}
