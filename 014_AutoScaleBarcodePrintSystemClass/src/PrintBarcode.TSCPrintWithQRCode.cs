/*
 * Describes one label template and prints it through BaseTSCPrint. A template carries the printer
 * name, station, copy count, a PrintSetup of page values, and lists of text items, 1D barcodes, QR
 * codes and barcode part definitions; the nested classes are the item types for those lists.
 * TSCBarcodePrint opens the named printer and applies the setup. It then clears the buffer, sends
 * the text items, and sends either the QR codes or the 1D barcodes. Finally it prints the copies
 * and closes the port. It does not read Text, Key or the two code-type lists.
 */
using System;
using System.Collections.Generic;

namespace AutoScale.BarcodePrint.SystemClass
{
    public class PrintBarcode
    {
        private string stationName;

        public string StationName
        {
            get { return stationName; }
            set { stationName = value; }
        }

        private string printName;

        public string PrintName
        {
            get { return printName; }
            set { printName = value; }
        }

        /// <summary>
        /// Copy count sent to printlabel as text; LoadDeviceXml parses it from the PrintQty
        /// attribute.
        /// </summary>
        private int printQty;

        public int PrintQty
        {
            get { return printQty; }
            set { printQty = value; }
        }

        /// <summary>
        /// When null, TSCBarcodePrint falls back to a fixed built-in setup.
        /// </summary>
        private PrintSetup _printSetup;

        public PrintSetup printSetup
        {
            get { return _printSetup; }
            set { _printSetup = value; }
        }

        private List<PrintWord> _printWords;

        public List<PrintWord> printWords
        {
            get { return _printWords; }
            set { _printWords = value; }
        }

        private List<PrintCode> _printCodes;

        public List<PrintCode> printCodes
        {
            get { return _printCodes; }
            set { _printCodes = value; }
        }

        /// <summary>
        /// If this list has any entry, printCodes is not sent when printing.
        /// </summary>
        private List<Print2DCode> _print2DCodes;

        public List<Print2DCode> print2DCodes
        {
            get { return _print2DCodes; }
            set { _print2DCodes = value; }
        }

        private List<Print2DCodeType> _print2DCodeTypes;

        public List<Print2DCodeType> print2DCodeTypes
        {
            get { return _print2DCodeTypes; }
            set { _print2DCodeTypes = value; }
        }

        private List<PrintCodeType> _printCodeTypes;

        /// <summary>
        /// The parts of the completion barcode, which the station composes in Order.
        /// </summary>
        public List<PrintCodeType> printCodeTypes
        {
            get { return _printCodeTypes; }
            set { _printCodeTypes = value; }
        }

        public PrintBarcode() { }

        /// <summary>
        /// Commands go out in a fixed order: open the port named by PrintName, set up the page,
        /// clear the buffer, draw the items, print PrintQty copies, and close the port. Any
        /// exception propagates to the caller after the finally block has closed a port that is
        /// still open.
        /// </summary>
        public void TSCBarcodePrint()
        {
            // True only between a successful openport and the normal closeport, telling the
            // finally block whether it still has to close the port.
            bool portOpen = false;
            try
            {
                // If openport throws, portOpen stays false and no closeport is attempted.
                BaseTSCPrint.openport(PrintName);
                portOpen = true;
                if (printSetup != null)
                {
                    BaseTSCPrint.setup(printSetup.Width, printSetup.Height, printSetup.Speed, 
                                    printSetup.Density, printSetup.Sensor, printSetup.Vertical,
                                    printSetup.Pchar);
                }
                else
                {
                    // Fixed defaults used only when printSetup is null. Templates built by
                    // LoadDeviceXml always have a printSetup, so they never reach this branch.
                    BaseTSCPrint.setup("76", "38", "4", "8", "0", "3", "0");
                }
                // Cleared after setup and before any drawing command, so the label holds only the
                // items sent below.
                BaseTSCPrint.clearbuffer();
                if (printWords != null)
                {
                    foreach (PrintWord _word in printWords)
                    {
                        // Text items are drawn in list order, using their integer position,
                        // height, rotation, style and underline values with the FaceName font;
                        // Content is the string printed.
                        BaseTSCPrint.windowsfont(_word.X, _word.Y, _word.FontHeight, _word.Rotation, _word.FontStype, 
                                                _word.FontUnderLine, _word.FaceName, _word.Content);
                    }
                }
                string _barcode = string.Empty;
                // QR codes take precedence: when any are present, the 1D barcodes in printCodes
                // are not sent at all.
                if (print2DCodes != null && print2DCodes.Count > 0)
                {
                    foreach(Print2DCode _code in print2DCodes)
                    {
                        _barcode = string.Empty;
                        // Builds a raw QRCODE command with fixed options. For example, X "10", Y
                        // "20", Height "4" and Code "ABC" give QRCODE 10,20,L,4,A,0,M2,S3,"ABC".
                        // Code is inserted unescaped between double quotes, so it must not contain
                        // a double quote.
                        _barcode = string.Format("QRCODE {0},{1},L,{2},A,0,M2,S3,\"{3}\"", _code.X, _code.Y, _code.Height, _code.Code);
                        BaseTSCPrint.sendcommand(_barcode);
                    }               
                }
                else if (printCodes != null && printCodes.Count > 0)
                {
                    foreach (PrintCode _code in printCodes)
                    {
                        // Every argument is the string read from XML, passed on with no parsing
                        // here.
                        BaseTSCPrint.barcode(_code.X, _code.Y, _code.CodeType, _code.Height, _code.Readable, _code.Rotation, 
                                            _code.Narrow, _code.Wide, _code.Code);
                    }
                }
                // The copy count goes over as text; for example, PrintQty 3 is sent as "3".
                BaseTSCPrint.printlabel("1", PrintQty.ToString());
                // Cleared before closeport so that, if closeport itself throws, the finally block
                // does not try to close the port a second time.
                portOpen = false;
                BaseTSCPrint.closeport();
            }
            catch
            {
                throw;
            }
            finally
            {
                // portOpen is still true here only when an exception came after the port opened;
                // the port is closed and the exception keeps propagating.
                if (portOpen)
                {
                    BaseTSCPrint.closeport();
                }
            }
        }

        /// <summary>
        /// All values are text, passed straight to setup in the order Width, Height, Speed,
        /// Density, Sensor, Vertical, Pchar.
        /// </summary>
        public class PrintSetup
        {
            private string width;

            public string Width
            {
                get { return width; }
                set { width = value; }
            }
            private string height;

            public string Height
            {
                get { return height; }
                set { height = value; }
            }
            private string speed;

            public string Speed
            {
                get { return speed; }
                set { speed = value; }
            }
            private string density;

            public string Density
            {
                get { return density; }
                set { density = value; }
            }
            private string sensor;

            public string Sensor
            {
                get { return sensor; }
                set { sensor = value; }
            }
            private string vertical;

            public string Vertical
            {
                get { return vertical; }
                set { vertical = value; }
            }
            private string pchar;

            public string Pchar
            {
                get { return pchar; }
                set { pchar = value; }
            }
        }

        /// <summary>
        /// A text item drawn with a Windows font. Position and font values are integers because
        /// LoadDeviceXml parses them; TSCBarcodePrint does not use Text or Key.
        /// </summary>
        public class PrintWord
        {
            private int x;

            public int X
            {
                get { return x; }
                set { x = value; }
            }

            private int y;

            public int Y
            {
                get { return y; }
                set { y = value; }
            }

            private int fontHeight;

            public int FontHeight
            {
                get { return fontHeight; }
                set { fontHeight = value; }
            }

            private int rotation;

            public int Rotation
            {
                get { return rotation; }
                set { rotation = value; }
            }

            private int fontStype;

            public int FontStype
            {
                get { return fontStype; }
                set { fontStype = value; }
            }

            private int fontUnderLine;

            public int FontUnderLine
            {
                get { return fontUnderLine; }
                set { fontUnderLine = value; }
            }

            private string faceName;

            public string FaceName
            {
                get { return faceName; }
                set { faceName = value; }
            }

            private string content;

            public string Content
            {
                get { return content; }
                set { content = value; }
            }

            private string text;

            public string Text
            {
                get { return text; }
                set { text = value; }
            }

            private string key;

            public string Key
            {
                get { return key; }
                set { key = value; }
            }
        }

        /// <summary>
        /// A 1D barcode item. Every field is a string handed unchanged to barcode, except Text,
        /// which is not sent when printing.
        /// </summary>
        public class PrintCode
        {
            private string x;

            public string X
            {
                get { return x; }
                set { x = value; }
            }

            private string y;

            public string Y
            {
                get { return y; }
                set { y = value; }
            }
            private string codeType;

            public string CodeType
            {
                get { return codeType; }
                set { codeType = value; }
            }

            private string height;

            public string Height
            {
                get { return height; }
                set { height = value; }
            }

            private string readable;

            public string Readable
            {
                get { return readable; }
                set { readable = value; }
            }

            private string rotation;

            public string Rotation
            {
                get { return rotation; }
                set { rotation = value; }
            }

            private string narrow;

            public string Narrow
            {
                get { return narrow; }
                set { narrow = value; }
            }

            private string wide;

            public string Wide
            {
                get { return wide; }
                set { wide = value; }
            }

            private string text;

            public string Text
            {
                get { return text; }
                set { text = value; }
            }

            private string code;

            public string Code
            {
                get { return code; }
                set { code = value; }
            }
        }

        /// <summary>
        /// A QR code item. X, Y and Height go into the QRCODE command as text, and Code is the
        /// content placed between quotes.
        /// </summary>
        public class Print2DCode
        {
            private string x;

            public string X
            {
                get { return x; }
                set { x = value; }
            }

            private string y;

            public string Y
            {
                get { return y; }
                set { y = value; }
            }

            private string height;

            public string Height
            {
                get { return height; }
                set { height = value; }
            }

            private string code;

            public string Code
            {
                get { return code; }
                set { code = value; }
            }
        }

        /// <summary>
        /// A definition of one part of the 2D code content, filled from XML; TSCBarcodePrint does
        /// not read it.
        /// </summary>
        public class Print2DCodeType
        {
            private int order;

            public int Order
            {
                get { return order; }
                set { order = value; }
            }

            private bool validFlag;

            public bool ValidFlag
            {
                get { return validFlag; }
                set { validFlag = value; }
            }

            private int length;

            public int Length
            {
                get { return length; }
                set { length = value; }
            }

            private string format;

            public string Format
            {
                get { return format; }
                set { format = value; }
            }

            private string type;

            public string Type
            {
                get { return type; }
                set { type = value; }
            }

            private string text;

            public string Text
            {
                get { return text; }
                set { text = value; }
            }
        }

        /// <summary>
        /// One part of the completion barcode. BarcodeFlag marks the parts of the prefix that the
        /// database numbers serially.
        /// </summary>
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
