/*
 * Exposes process-wide settings as static properties, filled once from the appSettings section of
 * the application configuration. The static constructor runs on the first access to any member and
 * gives each missing key a default. Callers can therefore read the properties without checking the
 * configuration themselves. The setters are public, so a value can be changed at run time, but the
 * change is not written back to the configuration.
 */
using System;
using System.Configuration;
namespace AutoScale.BarcodePrint.SystemClass
{
    public class SysteSetting
    {
        private static string language;
        /// <summary>
        /// 语言
        /// </summary>
        public static string Language
        {
            get { return language; }
            set { language = value; }
        }
        private static string machineType;

        public static string MachineType
        {
            get { return machineType; }
            set { machineType = value; }
        }

        private static int machineID;
        /// <summary>
        /// 机台线别
        /// </summary>
        public static int MachineID
        {
            get { return machineID; }
            set { machineID = value; }
        }

        private static bool printBarcode;
        /// <summary>
        /// 是否打印
        /// </summary>
        public static bool PrintBarcode
        {
            get { return printBarcode; }
            set { printBarcode = value; }
        }

        private static string factoryCode;
        /// <summary>
        /// 工厂
        /// </summary>
        public static string FactoryCode
        {
            get { return factoryCode; }
            set { factoryCode = value; }
        }

        private static bool createBarcode;
        /// <summary>
        /// 是否产生外箱号条码
        /// </summary>
        public static bool CreateBarcode
        {
            get { return createBarcode; }
            set { createBarcode = value; }
        }

        /// <summary>
        /// A whole number of days read from configuration; 3 when the key is absent.
        /// </summary>
        private static int completedBarcodeExDateAddDays;
        /// <summary>
        /// 有效期限往后加天数
        /// </summary>
        public static int CompletedBarcodeExDateAddDays
        {
            get { return completedBarcodeExDateAddDays; }
            set { completedBarcodeExDateAddDays = value; }
        }
        
        /// <summary>
        /// Absent keys get these defaults: Language "zh-CN", FactoryCode and MachineType empty,
        /// both flags false, MachineID 1 and CompletedBarcodeExDateAddDays 3.
        /// </summary>
        static SysteSetting()
        {
            Language = ConfigurationManager.AppSettings["Language"] == null ? "zh-CN" : ConfigurationManager.AppSettings["Language"].ToString();
            FactoryCode = ConfigurationManager.AppSettings["FactoryCode"] == null ? "" : ConfigurationManager.AppSettings["FactoryCode"].ToString();
            // Flags compare the upper-cased value with "Y". So "y" or "Y" gives true, while "Yes"
            // or "1" gives false.
            PrintBarcode = ConfigurationManager.AppSettings["PrintBarcode"] == null ? false : (ConfigurationManager.AppSettings["PrintBarcode"].ToString().ToUpper() == "Y"? true:false);
            CreateBarcode = ConfigurationManager.AppSettings["CreateBarcode"] == null ? false : (ConfigurationManager.AppSettings["CreateBarcode"].ToString().ToUpper() == "Y" ? true : false);
            MachineType = ConfigurationManager.AppSettings["MachineType"] == null ? "" : ConfigurationManager.AppSettings["MachineType"].ToString();            
            // A present but non-numeric MachineID or CompletedBarcodeExDateAddDays makes int.Parse
            // throw inside the static constructor. That surfaces as TypeInitializationException
            // and leaves SysteSetting unusable for the rest of the process.
            MachineID = ConfigurationManager.AppSettings["MachineID"] == null ? 1 : int.Parse(ConfigurationManager.AppSettings["MachineID"].ToString());
            CompletedBarcodeExDateAddDays = ConfigurationManager.AppSettings["CompletedBarcodeExDateAddDays"] == null ? 3 : int.Parse(ConfigurationManager.AppSettings["CompletedBarcodeExDateAddDays"].ToString());
        }
    }
}
