/*
 * Holds a static list of PrintBarcode entries, which starts empty; the static constructor runs
 * GetPrinterSetting before the class is first used.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoScale.BarcodePrint.SystemClass
{
    public class LoadDeviceXml
    {
        public static List<PrintBarcode> printBarcodes = new List<PrintBarcode>();

        static LoadDeviceXml()
        {
            GetPrinterSetting();
        }

        private static void GetPrinterSetting()
        {                  
        }
    }
}
