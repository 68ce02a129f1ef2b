using System.Configuration;

namespace AutoScale.Business.Common.SystemClass
{
    /// <summary>
    /// The station settings the windows read: 014's settings (language, machine, label printing) and
    /// the values App_Startup reads from App.config into Common.Mtd; MachineNum and
    /// ContinuousProduction are read from App.config.
    /// </summary>
    public class SysteSetting : AutoScale.BarcodePrint.SystemClass.SysteSetting
    {
        public static string BU_Code
        {
            get { return global::Common.Mtd.BU_Code; }
            set { global::Common.Mtd.BU_Code = value; }
        }
        public static int OnLineManualScaleType
        {
            get { return global::Common.Mtd.OnLineManualScaleType; }
            set { global::Common.Mtd.OnLineManualScaleType = value; }
        }
        public static bool FoolProofing
        {
            get { return global::Common.Mtd.FoolProofing; }
            set { global::Common.Mtd.FoolProofing = value; }
        }
        public static string ScanBarcodeCOM
        {
            get { return global::Common.Mtd.ScanBarcodeCOM; }
            set { global::Common.Mtd.ScanBarcodeCOM = value; }
        }
        public static bool MESExist
        {
            get { return global::Common.Mtd.MESExist; }
            set { global::Common.Mtd.MESExist = value; }
        }
        public static decimal BucketLowGaugeValue
        {
            get { return global::Common.Mtd.BucketLowGaugeValue; }
            set { global::Common.Mtd.BucketLowGaugeValue = value; }
        }
        /// <summary>
        /// 机台数 (MachineNumName)
        /// </summary>
        public static int MachineNum { get; set; }
        /// <summary>
        /// 连续生产
        /// </summary>
        public static bool ContinuousProduction { get; set; }

        /// <summary>
        /// Missing keys give one machine and no continuous production. A non-numeric MachineNum
        /// makes int.Parse throw, which surfaces as TypeInitializationException.
        /// </summary>
        static SysteSetting()
        {
            MachineNum = ConfigurationManager.AppSettings["MachineNum"] == null ? 1 : int.Parse(ConfigurationManager.AppSettings["MachineNum"].ToString());
            ContinuousProduction = ConfigurationManager.AppSettings["ContinuousProduction"] != null && ConfigurationManager.AppSettings["ContinuousProduction"].ToString() == "Y";
        }
    }
}
