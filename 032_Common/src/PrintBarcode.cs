/*
 * Sends one label job to a TSC printer through BaseTSCPrint, built from the properties a caller
 * sets on a PrintBarcode instance. TSCBarcodePrint opens the port named by PrintName and applies
 * printSetup, or fixed defaults when it is null. It then clears the buffer, draws every PrintWord
 * as Windows-font text and every PrintCode as a barcode, and prints PrintQty copies. The nested
 * classes only carry values that are handed to the print calls unchanged.
 */
namespace Common
{
    using System;
    using System.Collections.Generic;

    public class PrintBarcode
    {
        public string StationName { get; set; }
        public string PrintName { get; set; }

        /// <summary>
        /// Converted with ToString and passed as the second argument of printlabel; no range check
        /// is made, so zero or negative values reach the printer as they are.
        /// </summary>
        public int PrintQty { get; set; }

        /// <summary>
        /// When null, TSCBarcodePrint falls back to a fixed set of default setup strings instead of
        /// failing.
        /// </summary>
        public PrintSetup printSetup { get; set; }

        /// <summary>
        /// A null list skips the text step; entries are drawn in list order.
        /// </summary>
        public List<PrintWord> printWords { get; set; }

        public List<PrintCode> printCodes { get; set; }

        public List<PrintCodeType> printCodeTypes { get; set; }

        public PrintBarcode()
        {
        }
        public void TSCBarcodePrint()
        {
            // Records whether the port is open, so the finally block knows whether it still has to
            // close it.
            bool portOpen = false;
            try
            {
                BaseTSCPrint.openport(this.PrintName);
                portOpen = true;
                if (printSetup != null)
                {
                    BaseTSCPrint.setup(this.printSetup.Width, this.printSetup.Height, this.printSetup.Speed, this.printSetup.Density, this.printSetup.Sensor, this.printSetup.Vertical, this.printSetup.Pchar);
                }
                else
                {
                    BaseTSCPrint.setup("100", "80", "4", "14", "0", "0", "0");
                }
                // Runs after setup and before any drawing, so the label starts from an empty
                // buffer.
                BaseTSCPrint.clearbuffer();
                if(printWords!=null)
                {
                    foreach (PrintWord item in printWords)
                    {
                        BaseTSCPrint.windowsfont(item.X, item.Y, item.FontHeight, item.Rotation, item.FontStype, item.FontUnderLine, item.FaceName, item.Content);
                    }
                }
                if (printCodes != null)
                {
                    foreach (PrintCode item in printCodes)
                    {
                        BaseTSCPrint.barcode(item.X, item.Y, item.CodeType, item.Height, item.Readable, item.Rotation, item.Narrow, item.Wide, item.Code);
                    }
                }
                BaseTSCPrint.printlabel("1", this.PrintQty.ToString());
                // Cleared before closeport so that, if closeport throws, the finally block does
                // not try to close the port a second time.
                portOpen = false;
                BaseTSCPrint.closeport();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (portOpen)
                {
                    BaseTSCPrint.closeport();
                }
            }
                
        }

        /// <summary>
        /// All values are strings passed to setup in this field order: Width, Height, Speed,
        /// Density, Sensor, Vertical, Pchar.
        /// </summary>
        public class PrintSetup
        {
            public string Width { get; set; }
            public string Height { get; set; }
            public string Speed { get; set; }
            public string Density { get; set; }
            public string Sensor { get; set; }
            public string Vertical { get; set; }
            public string Pchar { get; set; }
        }

        public class PrintWord
        {
            public int X { get; set; }
            public int Y { get; set; }
            public int FontHeight { get; set; }
            public int Rotation { get; set; }
            public int FontStype { get; set; }
            public int FontUnderLine { get; set; }
            public string FaceName { get; set; }
            public string Content { get; set; }
            public string Text { get; set; }
            public string Key { get; set; }
        }

        /// <summary>
        /// Unlike PrintWord, every field is a string, matching the string parameters that barcode
        /// receives.
        /// </summary>
        public class PrintCode
        {
            public string X { get; set; }
            public string Y { get; set; }
            public string CodeType { get; set; }
            public string Height { get; set; }
            public string Readable { get; set; }
            public string Rotation { get; set; }
            public string Narrow { get; set; }
            public string Wide { get; set; }
            public string Text { get; set; }
            public string Code { get; set; }
        }

        public class PrintCodeType
        {
            public int Order { get; set; }
            public bool ValidFlag { get; set; }
            public bool BarcodeFlag { get; set; }
            public int Length { get; set; }
            public string Format { get; set; }
            public string Type { get; set; }
            public string Text { get; set; }
        }
    }
}
