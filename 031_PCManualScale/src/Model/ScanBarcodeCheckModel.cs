namespace PCManualScale.Model
{
    /// <summary>
    /// 条码扫描校验设置: the model's ScanBarcodeCheckModel under this namespace.
    /// </summary>
    public class ScanBarcodeCheckModel : AutoScale.Model.ScanBarcodeCheckModel
    {
    }
}
