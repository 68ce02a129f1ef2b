/*
 * Reads PrintSettings.xml from the application base directory once, in the static constructor, and
 * turns it into label templates held in the public static printBarcodes list. Every child of a
 * PrintSetting element becomes one PrintBarcode. Its attributes give PrintName, StationName and
 * PrintQty, and its own children fill the printer setup, text items, 1D and 2D code items and the
 * barcode part definitions. Values are copied as text, except where int.Parse or a comparison with
 * "Y" turns them into numbers or flags. A failure is written to the error log and not rethrown, so
 * the list keeps the templates finished before that point.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DataClass = Common;

namespace AutoScale.BarcodePrint.SystemClass
{
    public class LoadDeviceXml
    {
        /// <summary>
        /// Starts as an empty list, so it is not null even when loading fails at its first step.
        /// </summary>
        public static List<PrintBarcode> printBarcodes;

        /// <summary>
        /// Runs once, on the first access to LoadDeviceXml, so the file is read only at that moment
        /// and later edits to it are not picked up by this class.
        /// </summary>
        static LoadDeviceXml()
        {
            printBarcodes = new List<PrintBarcode> { };
            GetPrinterSetting();
        }
        /// <summary>
        /// 获取打印机设定表的内容
        /// </summary>
        private static void GetPrinterSetting()
        {
            try
            {
                XmlDocument _doc = new XmlDocument();
                // With no resolver, external DTDs or entities that the file refers to are not
                // fetched.
                _doc.XmlResolver = null;
                // A missing or malformed file throws here and goes to the catch, leaving
                // printBarcodes as the empty list from the constructor.
                _doc.Load(AppDomain.CurrentDomain.BaseDirectory + "\\PrintSettings.xml");
                XmlElement _rootElement = _doc.DocumentElement;//获取根节点                
                // Matches PrintSetting elements at any depth under the root, not only direct
                // children, in document order.
                XmlNodeList xnl = _rootElement.GetElementsByTagName("PrintSetting");
                PrintBarcode _itemBarcode;
                foreach (XmlNode xn in xnl)
                {
                    // Each child is later cast to XmlElement, so a comment directly under
                    // PrintSetting raises InvalidCastException and stops loading.
                    XmlNodeList xnl2 = ((XmlElement)xn).ChildNodes;
                    // The list is replaced for each PrintSetting element, so after the loop it
                    // holds only the templates of the last one.
                    printBarcodes = new List<PrintBarcode> { };
                    foreach (XmlNode xn2 in xnl2)
                    {
                        // A fresh template whose lists start empty, so code walking printWords,
                        // printCodes and the others meets no null even when the XML has none of
                        // that child.
                        _itemBarcode = new PrintBarcode();
                        // printSetup is always created here. A template with no PrintSetup child
                        // therefore has empty-string setup values rather than a null printSetup.
                        _itemBarcode.printSetup = new PrintBarcode.PrintSetup();
                        _itemBarcode.printWords = new List<PrintBarcode.PrintWord>();
                        _itemBarcode.printCodes = new List<PrintBarcode.PrintCode>();
                        _itemBarcode.print2DCodes = new List<PrintBarcode.Print2DCode>();
                        _itemBarcode.print2DCodeTypes = new List<PrintBarcode.Print2DCodeType>();
                        _itemBarcode.printCodeTypes = new List<PrintBarcode.PrintCodeType>();

                        // The child's tag name is not checked; any element at this level becomes a
                        // template.
                        _itemBarcode.PrintName = ((XmlElement)xn2).GetAttribute("PrintName");
                        _itemBarcode.StationName = ((XmlElement)xn2).GetAttribute("StationName");                        
                        // GetAttribute returns an empty string for a missing attribute. A missing
                        // or non-numeric PrintQty therefore makes int.Parse throw, and loading
                        // ends.
                        _itemBarcode.PrintQty = int.Parse(((XmlElement)xn2).GetAttribute("PrintQty"));
                        XmlNodeList list = ((XmlElement)xn2).ChildNodes;

                        // Tag names are matched case-sensitively. Unknown elements, comments and
                        // text under a template match no case and are ignored, since the cast
                        // happens only inside a case.
                        foreach (XmlNode node in list)
                        {
                            switch (node.Name)
                            {
                                // If a template has several PrintSetup elements, each one
                                // overwrites the values of the one before, so the last one wins.
                                case "PrintSetup":
                                    _itemBarcode.printSetup.Width = ((XmlElement)node).GetAttribute("Width");
                                    _itemBarcode.printSetup.Height = ((XmlElement)node).GetAttribute("Height");
                                    _itemBarcode.printSetup.Speed = ((XmlElement)node).GetAttribute("Speed");
                                    _itemBarcode.printSetup.Density = ((XmlElement)node).GetAttribute("Density");
                                    _itemBarcode.printSetup.Sensor = ((XmlElement)node).GetAttribute("Sensor");
                                    _itemBarcode.printSetup.Vertical = ((XmlElement)node).GetAttribute("Vertical");
                                    _itemBarcode.printSetup.Pchar = ((XmlElement)node).GetAttribute("Pchar");
                                    break;
                                case "PrintWord":
                                    PrintBarcode.PrintWord _itemWord = new PrintBarcode.PrintWord();
                                    // All six numeric attributes must parse as integers; for
                                    // example X="abc" or a missing Rotation throws
                                    // FormatException, which ends loading.
                                    _itemWord.X = int.Parse(((XmlElement)node).GetAttribute("X"));
                                    _itemWord.Y = int.Parse(((XmlElement)node).GetAttribute("Y"));
                                    _itemWord.FontHeight = int.Parse(((XmlElement)node).GetAttribute("FontHeight"));
                                    _itemWord.Rotation = int.Parse(((XmlElement)node).GetAttribute("Rotation"));
                                    _itemWord.FontStype = int.Parse(((XmlElement)node).GetAttribute("FontStype"));
                                    _itemWord.FontUnderLine = int.Parse(((XmlElement)node).GetAttribute("FontUnderLine"));
                                    _itemWord.FaceName = ((XmlElement)node).GetAttribute("FaceName");
                                    _itemWord.Content = ((XmlElement)node).GetAttribute("Content");
                                    _itemWord.Text = ((XmlElement)node).GetAttribute("Text");
                                    _itemWord.Key = ((XmlElement)node).GetAttribute("Key");
                                    _itemBarcode.printWords.Add(_itemWord);
                                    break;
                                case "PrintCode":
                                    PrintBarcode.PrintCode _itemCode = new PrintBarcode.PrintCode();
                                    // 1D code values stay as text and reach the printer unchanged
                                    // when TSCBarcodePrint runs.
                                    _itemCode.X = ((XmlElement)node).GetAttribute("X");
                                    _itemCode.Y = ((XmlElement)node).GetAttribute("Y");
                                    _itemCode.CodeType = ((XmlElement)node).GetAttribute("CodeType");
                                    _itemCode.Height = ((XmlElement)node).GetAttribute("Height");
                                    _itemCode.Readable = ((XmlElement)node).GetAttribute("Readable");
                                    _itemCode.Rotation = ((XmlElement)node).GetAttribute("Rotation");
                                    _itemCode.Narrow = ((XmlElement)node).GetAttribute("Narrow");
                                    _itemCode.Wide = ((XmlElement)node).GetAttribute("Wide");
                                    _itemCode.Text = ((XmlElement)node).GetAttribute("Text");
                                    _itemCode.Code = ((XmlElement)node).GetAttribute("Code");
                                    _itemBarcode.printCodes.Add(_itemCode);
                                    break;
                                case "Print2DCode":
                                    PrintBarcode.Print2DCode _item2DCode = new PrintBarcode.Print2DCode();
                                    _item2DCode.X = ((XmlElement)node).GetAttribute("X");
                                    _item2DCode.Y = ((XmlElement)node).GetAttribute("Y");                                                               
                                    _item2DCode.Height = ((XmlElement)node).GetAttribute("Height");                                    
                                    _item2DCode.Code = ((XmlElement)node).GetAttribute("Code");
                                    _itemBarcode.print2DCodes.Add(_item2DCode);
                                    break;
                                case "Print2DCodeType":
                                    PrintBarcode.Print2DCodeType _item2DCodeType = new PrintBarcode.Print2DCodeType();
                                    _item2DCodeType.Order = int.Parse(((XmlElement)node).GetAttribute("Order"));
                                    // Only the exact uppercase "Y" gives true; "y", "yes" or a
                                    // missing attribute gives false.
                                    _item2DCodeType.ValidFlag = ((XmlElement)node).GetAttribute("ValidFlag") == "Y" ? true : false;
                                    _item2DCodeType.Length = int.Parse(((XmlElement)node).GetAttribute("Length"));
                                    _item2DCodeType.Format = ((XmlElement)node).GetAttribute("Format");
                                    _item2DCodeType.Type = ((XmlElement)node).GetAttribute("Type");
                                    _item2DCodeType.Text = ((XmlElement)node).GetAttribute("Text");                                    
                                    _itemBarcode.print2DCodeTypes.Add(_item2DCodeType);
                                    break;
                                case "PrintCodeType":
                                    PrintBarcode.PrintCodeType _itemCodeType = new PrintBarcode.PrintCodeType();
                                    // Order and Length must parse as integers. Entries are added
                                    // in document order, not sorted by Order.
                                    _itemCodeType.Order = int.Parse(((XmlElement)node).GetAttribute("Order"));
                                    _itemCodeType.ValidFlag = ((XmlElement)node).GetAttribute("ValidFlag") == "Y";
                                    _itemCodeType.BarcodeFlag = ((XmlElement)node).GetAttribute("BarcodeFlag") == "Y";
                                    _itemCodeType.Length = int.Parse(((XmlElement)node).GetAttribute("Length"));
                                    _itemCodeType.Format = ((XmlElement)node).GetAttribute("Format");
                                    _itemCodeType.Type = ((XmlElement)node).GetAttribute("Type");
                                    _itemCodeType.Text = ((XmlElement)node).GetAttribute("Text");
                                    _itemBarcode.printCodeTypes.Add(_itemCodeType);
                                    break;
                            }
                        }
                        // Added only after all its children are read, so a parse failure inside a
                        // template drops that template and every one after it.
                        printBarcodes.Add(_itemBarcode);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the static constructor completes and
                // callers get whatever list was built.
                DataClass.Log.GetIns().WriteErrorLog(ex);
            }
        }

    }
}
