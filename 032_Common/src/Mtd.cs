using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using AutoScale.Model;

namespace Common
{
    /// <summary>
    /// The program's settings and helpers, shared by every layer as static state. App.xaml.cs fills
    /// the settings from App.config at start; DES Encrypt/Decrypt, GetAppConfigValue and
    /// TestConnection are the API service's (AutoScale.APIService.Mtd).
    /// </summary>
    public class Mtd : AutoScale.APIService.Mtd
    {
        #region 配置 (App.config)
        public static string BU_Code = "A1";
        public static string MachineID = "1";
        public static decimal BucketLowGaugeValue;
        public static int MachineType = 20;
        public static int FunctionType;
        public static string Language = "zh-CN";
        public static string BarcodeCheckingType = "1";
        public static bool MESExist;
        public static bool FormulaNeedVerify;
        public static bool AllowDeleteFormula;
        public static bool FoolProofing;
        public static bool CompletionBarcodeUpload;
        public static int CommType;
        public static int OnLineManualScaleType;
        public static bool ISOpenCHM;
        public static string ImportPath;
        public static bool IntegratedDbMode;
        public static string EmptyBucketCheckScaleMode = "";
        public static string ManualScaleConfig = "";
        public static bool UseModbusInterface;
        public static bool MSBucket;
        public static int MSBucketNum;
        public static bool MSDischargeLock;
        public static bool MSEntryLock;
        public static int MSScaleType;
        public static int MSCommunicationType;
        #endregion

        #region 运行参数
        public static bool DatabaseConnectionOK;
        public static bool UseHighMixerControl;
        public static string UserName = "";
        public static int UserLevel;
        public static string UserAuthApi = "";
        public static bool IsUseFinger;
        public static bool IsFingerLogin;
        public static string FactoryCode = "";
        public static string FactoryCode2DBarcode;
        /// <summary>
        /// App.config's CreateBarcode/PrintBarcode, "Y" in any case, as 014's SysteSetting reads them.
        /// </summary>
        public static bool CreateBarcode = (ConfigurationManager.AppSettings["CreateBarcode"] ?? "").ToUpper() == "Y";
        public static bool PrintBarcode = (ConfigurationManager.AppSettings["PrintBarcode"] ?? "").ToUpper() == "Y";
        /// <summary>
        /// App.config's StandardBarcode ("Y": the barcode is the label's first comma field, looked up in
        /// t_BAS_MaterialBarcode) and the customer label's fields: SubSplit, the separator, and the indexes of
        /// material, lot, weight and expiry date (0 for weight or date: the label has none).
        /// </summary>
        public static bool StandardBarcode = (ConfigurationManager.AppSettings["StandardBarcode"] ?? "Y").ToUpper() == "Y";
        public static ScanBarcodeCheckModel BarcodeCheckModel = new ScanBarcodeCheckModel();
        public static char SubSplit = ((ConfigurationManager.AppSettings["SubSplit"] ?? "") + ",")[0];
        public static int SubMaterialIndex = int.Parse(ConfigurationManager.AppSettings["SubMaterialIndex"] ?? "0");
        public static int SubLotIndex = int.Parse(ConfigurationManager.AppSettings["SubLotIndex"] ?? "1");
        public static int SubWgIndex = int.Parse(ConfigurationManager.AppSettings["SubWgIndex"] ?? "0");
        public static int SubExpDateIndex = int.Parse(ConfigurationManager.AppSettings["SubExpDateIndex"] ?? "0");
        /// <summary>
        /// Scale values are kept in grams: dividing by Multiple gives kilograms.
        /// </summary>
        public static decimal Multiple = 1000;
        public static bool WeightUnitKg;
        public static bool OutFeedLock;
        public static int BStationNum;
        public static int ConnectorNum;
        public static int MSCommType;
        public static int IOCommType;
        public static string ScaleCOM = "";
        public static string PLCCOM = "";
        public static string ScanBarcodeCOM = "";
        public static string ScanBarcodeCheck = "";
        public static string FoolProofingCOM = "";
        public static string ScaleType = "";
        public static int MeterDigits = 2;
        public static int DecimalDigit_J = 2;
        public static Log.LogType LogType = Log.LogType.Error;
        public static Log.LogType MainLogType = Log.LogType.Error;
        public static string MESconnstring = ConfigurationManager.AppSettings["MESconnstring"];
        public static string MESDBIP = ConfigurationManager.AppSettings["MESDBIP"];
        /// <summary>
        /// t_SYS_AppConfig, loaded by B_AppConfig.GetAppConfigList.
        /// </summary>
        public static List<AppConfigModel> AppConfigList = new List<AppConfigModel>();
        #endregion

        #region 多语言词库
        public static string filePathWordBank = AppDomain.CurrentDomain.BaseDirectory + @"Resources/db/WordBank.xml";
        public static string filePathWordBank_BELLATIA = AppDomain.CurrentDomain.BaseDirectory + @"Resources/db/WordBank_BELLATIA.xml";
        public static string filePathWordBank_MWS = AppDomain.CurrentDomain.BaseDirectory + @"Resources/db/WordBank_MWS.xml";
        public static string filePathMapping = AppDomain.CurrentDomain.BaseDirectory + @"Resources/db/Mapping.xml";
        public static string FilePathSystemparameters = AppDomain.CurrentDomain.BaseDirectory + @"Resources/db/Systemparameters.xml";
        /// <summary>
        /// Word bank rows: WordCode, LanguageCode, LanguageText.
        /// </summary>
        public static DataTable dtMultiLanguageWordBank = null;
        public static DataTable dtMultiLanguageWordBank_BELLATIA = null;
        public static DataTable dtMultiLanguageWordBank_MWS = null;

        /// <summary>
        /// Reads a word bank file written by the MultiLanguage tool (Form/WordCode elements) into
        /// WordCode, LanguageCode and LanguageText columns. pDt stays as it was when the file is missing or unreadable.
        /// </summary>
        public static void ReadXmlToDtMultiWordBank(string pFilePath, ref DataTable pDt)
        {
            try
            {
                DataTable dt = new DataTable();
                new MultiLanguage.DAL.D_WordBank_XML()._ReadXmlToDtMultiWordBank(pFilePath, ref dt);
                dt.Columns["CtrlName"].ColumnName = "WordCode";
                dt.Columns["Language"].ColumnName = "LanguageCode";
                dt.Columns["Text"].ColumnName = "LanguageText";
                pDt = dt;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// The text of a word code in the current Language, from the word bank (read from
        /// filePathWordBank on first use); the code itself when the word bank has no such word.
        /// </summary>
        public static string GetWordByCode(string WordCode)
        {
            if (dtMultiLanguageWordBank == null)
                ReadXmlToDtMultiWordBank(filePathWordBank, ref dtMultiLanguageWordBank);
            if (dtMultiLanguageWordBank == null)
                return WordCode;
            string text = dtMultiLanguageWordBank.AsEnumerable()
                .Where(w => w.Field<string>("WordCode") == WordCode && (w.Field<string>("LanguageCode") ?? "").Trim() == (Language ?? "").Trim())
                .Select(w => w.Field<string>("LanguageText")).FirstOrDefault();
            return text ?? WordCode;
        }
        #endregion

        #region 数据库
        /// <summary>
        /// Process data is kept in one database a year: the name of the year's database.
        /// </summary>
        public static string ProcessDbPrefix = "ProcessData_";
        public static string getDbName(DateTime dt)
        {
            return ProcessDbPrefix + dt.Year;
        }
        public static string getPreDbName(DateTime dt)
        {
            return ProcessDbPrefix + (dt.Year - 1);
        }
        public static string DbName { get { return getDbName(DateTime.Now); } }
        public static string PreDbName { get { return getPreDbName(DateTime.Now); } }

        /// <summary>
        /// Sets DatabaseConnectionOK to whether the database of DBIP/connstring can be opened.
        /// </summary>
        public static void TestDBConn()
        {
            try
            {
                using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(string.Format(Decrypt("DECRYPTION_KEY_PLACEHOLDER", GetAppConfigValue("connstring")), GetAppConfigValue("DBIP"), 3)))
                {
                    conn.Open();
                }
                DatabaseConnectionOK = true;
            }
            catch (Exception ex)
            {
                DatabaseConnectionOK = false;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion

        #region 工具
        public string MD5(string inStr)
        {
            return Function.GetIns().GetMd5(inStr);
        }

        public bool IsDate(string strDate)
        {
            DateTime dt;
            return DateTime.TryParse(strDate, out dt);
        }

        public bool isFloat(string str)
        {
            decimal d;
            return decimal.TryParse(str, out d);
        }

        /// <summary>
        /// Letters, digits, '_', '-' and '.' only: no spaces, quotes or other special characters.
        /// </summary>
        public bool isRegularWords(string str)
        {
            return RegexValidate(@"^[\w\-\.]+$", str);
        }

        public bool RegexValidate(string pattern, string str)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(str ?? "", pattern);
        }

        /// <summary>
        /// A number greater than zero.
        /// </summary>
        public bool isPosNum(string str)
        {
            decimal d;
            return decimal.TryParse(str, out d) && d > 0;
        }

        /// <summary>
        /// Upper-case hex of the value, left-padded with zeros to length.
        /// </summary>
        public string longToHexString(long value, int length)
        {
            return Convert.ToString(value, 16).ToUpper().PadLeft(length, '0');
        }

        public DataSet ConvertXMLToDataSet(string xmlData)
        {
            return XMLHelper.ConvertXmlToDataSet(xmlData);
        }

        /// <summary>
        /// Log files are kept this many days.
        /// </summary>
        public static int LogKeepDays = 30;

        /// <summary>
        /// Deletes the log files (under Log.LogPath) last written more than LogKeepDays ago.
        /// </summary>
        public void ClearLogs()
        {
            try
            {
                if (!Directory.Exists(Log.LogPath))
                    return;
                foreach (string file in Directory.GetFiles(Log.LogPath, "*.txt", SearchOption.AllDirectories))
                {
                    if (File.GetLastWriteTime(file) < DateTime.Now.AddDays(-LogKeepDays))
                        File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion
    }

    /// <summary>
    /// The API service's XML helper (XML\name.xml beside the program).
    /// </summary>
    public class XMLHelper : AutoScale.APIService.XMLHelper
    {
    }
}
