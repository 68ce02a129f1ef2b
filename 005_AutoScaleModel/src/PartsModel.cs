namespace AutoScale.Model
{
    /// <summary>
    /// 部件/原料 (t_BAS_Parts); Corp and MachineID name the machine an API message is for.
    /// </summary>
    public class PartsModel
    {
        public string Corp { get; set; }
        public int? MachineID { get; set; }
        public string PartNo { get; set; }
        public string PartName { get; set; }
        public string PartClass { get; set; }
        public string Units { get; set; }
        public decimal? UnitBarcodeWeight { get; set; }
        public decimal? UnitBagWeight { get; set; }
        public string BarcodeFormat { get; set; }
        public int? UsefulLife { get; set; }
        public string Notes { get; set; }
    }
}
