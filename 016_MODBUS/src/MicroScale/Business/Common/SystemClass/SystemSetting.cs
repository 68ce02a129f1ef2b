namespace MODBUS.MicroScale.Business.Common.SystemClass
{
    /// <summary>
    /// 系统设置: what the station hands the Modbus scale template when it creates it.
    /// </summary>
    public class SystemSetting
    {
        /// <summary>
        /// 是否列印条码
        /// </summary>
        public bool PrintBarcode { get; set; }

        /// <summary>
        /// 是否生成二维码
        /// </summary>
        public bool CreateBarcode { get; set; }

        public string FactoryCode { get; set; } = "";

        public int MachineID { get; set; }

        public string OperatorID { get; set; }

        /// <summary>
        /// 成品条码有效期(天)
        /// </summary>
        public int CompletedBarcodeExDateAddDays { get; set; }
    }
}
