/*
 * Loads values from the appSettings section once, in a static constructor that runs before any
 * member of SysteSetting is first used, and exposes them as static properties. Missing keys fall
 * back to defaults. The setters stay public, so later code can overwrite any value for the rest of
 * the AppDomain.
 */
using System;
using System.Configuration;

namespace AutoScale.BarcodePrint.SystemClass
{
    public class SysteSetting
    {
        static string _language;
        static string _machineType;
        static int _machineID;        
        static bool _printBarcode;
        static string _factoryCode;
        static bool _createBarcode;
        static int _completedBarcodeExDateAddDays;

        public static string Language
        {
            get { return _language; }
            set { _language = value; }
        }
        public static string MachineType
        {
            get { return _machineType; }
            set { _machineType = value; }
        }
        public static int MachineID
        {
            get { return _machineID; }
            set { _machineID = value; }
        }        
        public static bool PrintBarcode
        {
            get { return _printBarcode; }
            set { _printBarcode = value; }
        }
        public static string FactoryCode
        {
            get { return _factoryCode; }
            set { _factoryCode = value; }
        }
        public static bool CreateBarcode
        {
            get { return _createBarcode; }
            set { _createBarcode = value; }
        }
        public static int CompletedBarcodeExDateAddDays
        {
            get { return _completedBarcodeExDateAddDays; }
            set { _completedBarcodeExDateAddDays = value; }
        }

        static SysteSetting()
        {
            Language = ConfigurationManager.AppSettings["Language"] == null ? "" : ConfigurationManager.AppSettings["Language"].ToString();
            FactoryCode = ConfigurationManager.AppSettings["FactoryCode"] == null ? "" : ConfigurationManager.AppSettings["FactoryCode"].ToString();
            // The match is case-insensitive through ToUpper: "true" or "True" give true, while
            // "yes", "1" or a missing key give false.
            PrintBarcode = ConfigurationManager.AppSettings["PrintBarcode"] != null && ConfigurationManager.AppSettings["PrintBarcode"].ToString().ToUpper() == "TRUE" ? true : false;
            CreateBarcode = ConfigurationManager.AppSettings["CreateBarcode"] != null && ConfigurationManager.AppSettings["CreateBarcode"].ToString().ToUpper() == "TRUE" ? true : false;
            MachineType = ConfigurationManager.AppSettings["MachineType"] == null ? "" : ConfigurationManager.AppSettings["MachineType"].ToString();
            // A missing key defaults to 1, but an empty or non-numeric value makes int.Parse
            // throw. Thrown inside the static constructor, that becomes a
            // TypeInitializationException, and every later access to the class fails again.
            MachineID = ConfigurationManager.AppSettings["MachineID"] == null ? 1 : int.Parse(ConfigurationManager.AppSettings["MachineID"].ToString());
            // A missing key defaults to 3 days, and a parse failure behaves as it does for
            // MachineID.
            CompletedBarcodeExDateAddDays = ConfigurationManager.AppSettings["CompletedBarcodeExDateAddDays"] == null ? 3 : int.Parse(ConfigurationManager.AppSettings["CompletedBarcodeExDateAddDays"].ToString());                
        }
    }
}
