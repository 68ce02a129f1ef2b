using System;

namespace AutoScale.Model
{
    /// <summary>
    /// 原料条码 (t_BAS_MaterialBarcode), also the query conditions of the barcode screens.
    /// </summary>
    public class MaterialBarcodeModel
    {
        public int id { get; set; }
        public string Corp { get; set; }
        public int? MachineID { get; set; }
        public string Barcode { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public string LotNo { get; set; }
        public decimal? UnitBarcodeWeight { get; set; }
        public DateTime ExpirationDate { get; set; }
        /// <summary>
        /// 有效期 as text, as the API message carries it.
        /// </summary>
        public string ExpDate { get; set; }
        public string WorkOrderNo { get; set; }
        public string MaterialIssueNo { get; set; }
        public bool BeUsed { get; set; }
        public DateTime CreateTime { get; set; }
        public bool OnlyShowNoUsed { get; set; }
        public bool QueryByDate { get; set; }
        public string DateFrom2 { get; set; }
        public string DateTo2 { get; set; }
        /// <summary>
        /// How the scanned barcode is checked.
        /// </summary>
        public ScanBarcodeCheckModel barcodeCheckModel { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string op1 { get; set; }
    }

}
