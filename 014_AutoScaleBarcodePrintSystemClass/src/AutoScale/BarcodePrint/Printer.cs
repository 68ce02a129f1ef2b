/*
 * Builds the text of weighing labels and sends it to a label printer for one station. The
 * constructor reads an optional language table from XML/Barcode.xml and picks the station's print
 * configurations from LoadDeviceXml.printBarcodes. Each print method fills in the label fields on
 * those shared PrintBarcode objects: the Content of each printWord, the Code of each printCode,
 * and the Text of each 2D-code part. It then prints through printService.TSCBarcodePrint or, for
 * the CSP factory with CreateBarcode on, through CSLabelPrintHelper. GetBarcode only builds
 * barcode numbers through B_WeighingRecord and never touches the printer objects.
 */
using AutoScale.BarcodePrint.SystemClass;
using AutoScale.BLL.Forms;
using AutoScale.BLL.SystemSettings;
using Common;
using AutoScale.Model;
using AutoScale.Model.ManualPC;
using AutoScale.Model.SystemSettings;
using Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace AutoScale.BarcodePrint
{
    /// <summary>
    /// One Printer serves one station name. Every print call writes into the same PrintBarcode
    /// instances, so a field that a call does not assign keeps the value left by an earlier call.
    /// </summary>
    public class Printer
    {
        /// <summary>
        /// Label layout for normal labels, matched on the exact station name. It is null when no
        /// configuration matches or when the parameterless constructor is used, and then the normal
        /// print methods print nothing.
        /// </summary>
        public PrintBarcode printService;
        /// <summary>
        /// Layout for error labels, matched on the station name plus the suffix "Error".
        /// PrintErrorBarcode uses only this object.
        /// </summary>
        PrintBarcode printErrorService;
        PrintBarcode printMultiService;
        string StationName = "";
        bool CreateBarcode = false;

        /// <summary>
        /// Holds the BarcodeLanguage table when Barcode.xml exists. If the file is missing the
        /// DataSet has no tables, every language lookup is skipped, and each printWord's own Text
        /// is used unchanged.
        /// </summary>
        DataSet ds = new DataSet();
        /// <summary>
        /// Data access used both to generate barcode numbers and to read the work-order row behind
        /// the 2D codes.
        /// </summary>
        B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();
        /// <summary>
        /// Leaves every print configuration null, so only the GetBarcode overloads do useful work
        /// on an instance built this way.
        /// </summary>
        public Printer()
        {

        }
        /// <summary>
        /// The station name selects the configurations. Any exception is logged and swallowed, so a
        /// failed lookup leaves the services null instead of stopping construction.
        /// </summary>
        public Printer(string StationName)
        {
            try
            {
                // The language file is optional. Without it, label captions fall back to the Text
                // from the device configuration.
                if (System.IO.File.Exists(Application.StartupPath + "/XML/Barcode.xml"))
                {
                    ds.ReadXml(Application.StartupPath + "/XML/Barcode.xml");
                }
                this.StationName = StationName;
                
                // FirstOrDefault returns null when no configuration has this station name. If
                // several share the name, the first in list order wins.
                printService = LoadDeviceXml.printBarcodes.Where(sn => sn.StationName == StationName ).FirstOrDefault();
                // Error labels use a separate layout found under the station name plus "Error".
                // For example, station "S1" looks up "S1Error".
                printErrorService = LoadDeviceXml.printBarcodes.Where(sn => sn.StationName == StationName + "Error").FirstOrDefault();
                printMultiService = LoadDeviceXml.printBarcodes.Where(sn => sn.StationName == StationName + "Multi").FirstOrDefault();
            }
            catch (Exception er)
            {
                // Errors are only logged, so a caller cannot tell whether the configurations were
                // found except by a later print that does nothing.
                Log.GetIns().WriteErrorLog(er, Common.Log.LogType.PrintBarcode);
            }
        }
        /// <summary>
        /// 获取工单完工条码
        /// </summary>
        /// <param name="BU_Code"></param>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        /// <returns></returns>
        public string GetBarcode(string BU_Code, WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            // Every branch of the switch below assigns barcode, including default, so this initial
            // value is never returned.
            string barcode = "Test0000001";
            // The factory code is upper-cased here, so "polynet" and "POLYNET" choose the same
            // branch.
            switch (SysteSetting.FactoryCode.ToUpper())
            {
                case "DT":
                    // This branch ignores BU_Code and the model and asks B_WeighingRecord for the
                    // next number with fixed arguments.
                    barcode = b_WeighingRecord.GetHostBarcode("101", "", 3);
                    break;
                case "POLYNET":
                    // No database call is made here. The number is the work order, then the
                    // machine ID, then the batch padded to four digits. For example, WorkOrderNo
                    // "WO12", MachineID 3 and Batch 7 give "WO1230007".
                    barcode = workOrderCompletionBarcodeModel.WorkOrderNo + SysteSetting.MachineID.ToString() + workOrderCompletionBarcodeModel.Batch.ToString("0000");
                    break;
                case "FORMULA":
                    // A generated number with the "YYMM" argument, followed by the product number.
                    barcode = b_WeighingRecord.GetHostBarcode("", "", 4, "YYMM") + workOrderCompletionBarcodeModel.ProductNo;
                    break;
                default:
                    // The prefix passed to GetHostBarcode is BU_Code joined directly to the
                    // product number, and the product number is also passed on its own.
                    barcode = b_WeighingRecord.GetHostBarcode(BU_Code + workOrderCompletionBarcodeModel.ProductNo, workOrderCompletionBarcodeModel.ProductNo, 4);
                    break;
            }

            // Callers usually pass the result back in as the barcode argument of PrintBarcode.
            return barcode;
        }


        /// <summary>
        /// Barcode for a manual PC-scale work order. The default branch keys the number on
        /// FormulaNo, not on ProductNo.
        /// </summary>
        public string GetBarcode(string BU_Code, AutoScale.Model.ManualPC.WorkOrderModel workOrderModel)
        {
            string barcode = "Test0000001";
            // Unlike the other overload, the factory code is not upper-cased, so only the exact
            // text "FORMULA" takes the first branch. Every other value falls to default.
            switch (SysteSetting.FactoryCode)
            {
                case "FORMULA":
                    barcode = b_WeighingRecord.GetHostBarcode("", "", 4, "YYMM") + workOrderModel.ProductNo;
                    break;
                default:
                    // BU_Code plus FormulaNo forms the prefix. Like the first overload, every path
                    // assigns barcode before it is returned.
                    barcode = b_WeighingRecord.GetHostBarcode(BU_Code + workOrderModel.FormulaNo, workOrderModel.FormulaNo, 4);
                    break;
            }

            return barcode;
        }
        /// <summary>
        /// 打印批次条码（工单生产）
        /// </summary>
        /// <param name="strWorkOrderNO">工单编号</param>
        /// <param name="Batch">批次</param>
        /// <param name="FormulaName">配方名称</param>
        /// <param name="WeighingWeight">称量数值</param>
        /// <param name="barcode">称量条码 称量订单+流水号</param>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        public void PrintBarcode(string strWorkOrderNO, string Batch, string FormulaName, double WeighingWeight, string barcode, WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            // Every failure inside, including a missing 2D data row, is logged in the catch below
            // and never reaches the caller.
            try
            {
                // The global PrintBarcode setting turns off all normal label printing before any
                // field is changed.
                if (!SysteSetting.PrintBarcode) return;
                if (printService != null)
                {
                    // Collects name/caption/value triples, which only the CSP label printer path
                    // reads. Only the word keys that add an entry here reach that printer.
                    List<CSLabelVariables> lstBarcode = new List<CSLabelVariables>();
                    if (printService.printWords != null)
                    {
                        #region 正常条码标签打印

                        // The first weighing record with a positive SetValue supplies the
                        // MaterialNo and MaterialName fields. If there is none, those two fields
                        // keep their previous Content.
                        WeighingRecordModel rdm = null;
                        if (workOrderCompletionBarcodeModel != null)
                        {
                            if (workOrderCompletionBarcodeModel.listWeighingRecordModels != null && workOrderCompletionBarcodeModel.listWeighingRecordModels.Count > 0)
                            {
                                rdm = workOrderCompletionBarcodeModel.listWeighingRecordModels.Where(m => m.SetValue > 0).FirstOrDefault();
                            }
                        }

                        // The switch on the configured Key decides what each word shows. Words
                        // with an unknown Key keep whatever Content they already had.
                        foreach (PrintBarcode.PrintWord w in printService.printWords)
                        {
                            var waitText = w.Text;
                            //2018年11月19日23点32分修改由原来的直接写中文，改为从字典表中读取
                            var text = waitText;
                            // Uses the translation only when the BarcodeLanguage table exists and
                            // has rows. The caption Text is used as the WordCode.
                            if (ds.Tables.Count > 0 && ds.Tables.Contains("BarcodeLanguage") && ds.Tables["BarcodeLanguage"].Rows.Count > 0)
                            {
                                // Single quotes are doubled because DataTable.Select parses the
                                // string as an expression. For example, a caption "Op'n" becomes
                                // the filter WordCode='Op''n'.
                                DataRow[] dr = ds.Tables["BarcodeLanguage"].Select("WordCode='" + (waitText ?? string.Empty).Replace("'", "''") + "'");
                                // Reads the column named by SysteSetting.Language from the first
                                // matching row. If no row matches, the untranslated caption is
                                // kept.
                                text = dr.Length > 0 ? dr[0][SysteSetting.Language].ToString() : waitText;
                            }

                            switch (w.Key)
                            {
                                case "WorkCommand"://工单编号
                                    w.Content = text + strWorkOrderNO;
                                    lstBarcode.Add(new CSLabelVariables("WorkCommand", "工单编号", w.Content));
                                    break;
                                case "Batch"://批次
                                    w.Content = text + Batch;
                                    lstBarcode.Add(new CSLabelVariables("Batch", "批次", w.Content));
                                    break;
                                case "FormulaName"://配方名称
                                    w.Content = text + FormulaName;
                                    lstBarcode.Add(new CSLabelVariables("FormulaName", "配方", w.Content));
                                    break;
                                case "MaterialPackageWeight"://料包重量
                                    // The weight is printed as passed, with a " g" suffix. For
                                    // example, 250 prints "250 g".
                                    w.Content = text + WeighingWeight.ToString() + " g";
                                    lstBarcode.Add(new CSLabelVariables("MaterialPackageWeight", "料包重量", w.Content));
                                    break;
                                case "MachineName"://机器名称
                                    w.Content = text + SysteSetting.MachineID;
                                    lstBarcode.Add(new CSLabelVariables("MachineName", "机器名称", w.Content));
                                    break;
                                case "WeighingTime"://称量时间
                                    w.Content = text + DateTime.Now.ToString(Common.DateFormatConst.ShowLongDateTimeFormat);
                                    lstBarcode.Add(new CSLabelVariables("WeighingTime", "称量时间", w.Content));
                                    break;
                                case "ExDate"://到期时间
                                    // The expiry date appears only when CreateBarcode is on and
                                    // the factory code is exactly "POLYNET". In every other case
                                    // the field is blanked.
                                    if (SysteSetting.CreateBarcode)
                                    {
                                        if (SysteSetting.FactoryCode == "POLYNET")
                                        {
                                            // The expiry date is today plus
                                            // CompletedBarcodeExDateAddDays, in the short date
                                            // format.
                                            w.Content = text + DateTime.Now.AddDays(SysteSetting.CompletedBarcodeExDateAddDays).ToString(Common.DateFormatConst.ShowDateFormat); ;
                                        }
                                        else
                                        {
                                            w.Content = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        w.Content = string.Empty;
                                    }

                                    break;
                                case "MaterialNo":
                                    //默认正在称量的物料编号和物料名称
                                    if (rdm != null)
                                    {
                                        // With no record that has a positive SetValue, this field
                                        // is not updated.
                                        w.Content = text + rdm.MaterialNo; ;
                                    }
                                    break;
                                case "MaterialName"://物料名称
                                    //默认正在称量的物料编号和物料名称
                                    if (rdm != null)
                                    {
                                        w.Content = text + rdm.MaterialName;
                                    }
                                    break;
                                case "Barcode":
                                    // The barcode text appears only for the factory code in
                                    // Mtd.FactoryCode2DBarcode with CreateBarcode on. Otherwise it
                                    // is blanked so an old value does not show.
                                    if (SysteSetting.CreateBarcode && SysteSetting.FactoryCode.ToUpper() == Common.Mtd.FactoryCode2DBarcode)
                                    {
                                        w.Content = text + barcode;
                                    }
                                    else
                                    {
                                        w.Content = string.Empty;
                                    }
                                    break;
                            }
                        }
                        #endregion
                    }
                    if (printService.printCodes != null)
                    {
                        // Every 1D code on the label gets the same barcode. The CSP list also gets
                        // a "Barcode" entry, but only when printCodes is configured.
                        printService.printCodes.ForEach(b => b.Code = barcode);
                        lstBarcode.Add(new CSLabelVariables("Barcode", "料包条码", barcode));
                    }
                    // The 2D code is built only for the 2D-barcode factory with CreateBarcode on.
                    // In all other cases print2DCodes keep the Code from an earlier call.
                    if (SysteSetting.CreateBarcode && SysteSetting.FactoryCode.ToUpper() == Common.Mtd.FactoryCode2DBarcode)
                    {
                        //打印二维码
                        if (printService.print2DCodeTypes != null && printService.print2DCodes != null && printService.print2DCodeTypes.Count > 0 && printService.print2DCodes.Count > 0)
                        {
                            // This reads the work-order row for the model's work order and batch,
                            // so the model must not be null here.
                            var ws = b_WeighingRecord.GetPrint2DBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, workOrderCompletionBarcodeModel.Batch);
                            // Assumes at least one row. An empty result throws, the outer catch
                            // logs it, and no label is printed.
                            var dr = ws.Rows[0];
                            // Only parts with ValidFlag set are filled, in ascending Order. The
                            // same filter and order are used again below when the parts are
                            // joined.
                            foreach (var print2DBarcode in printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order))
                            {
                                switch (print2DBarcode.Type)
                                {
                                    case "CompletionBarcode":
                                        // The completion barcode comes from the model, not from
                                        // the barcode argument used for the 1D code.
                                        print2DBarcode.Text = workOrderCompletionBarcodeModel.Barcode;
                                        break;
                                    case "ProductNo":
                                        print2DBarcode.Text = dr["ProductNo"].ToString();
                                        break;
                                    case "CusWorkOrderNo":
                                        print2DBarcode.Text = dr["CusWorkOrderNo"].ToString();
                                        break;
                                    case "WorkOrderNo":
                                        print2DBarcode.Text = workOrderCompletionBarcodeModel.WorkOrderNo;
                                        break;
                                    case "Batch":
                                        print2DBarcode.Text = workOrderCompletionBarcodeModel.Batch.ToString();
                                        break;
                                    case "FormulaCode":
                                        print2DBarcode.Text = workOrderCompletionBarcodeModel.ProductNo;
                                        break;
                                    case "FormulaName":
                                        print2DBarcode.Text = dr["FormulaName"].ToString();
                                        break;
                                    case "PartClass":
                                        // The part class is always the fixed text "2".
                                        print2DBarcode.Text = "2";
                                        break;
                                    case "WeighingWeight":
                                        // The weight goes into the 2D code as a bare number. The
                                        // unit is a separate part, the fixed text "g".
                                        print2DBarcode.Text = WeighingWeight.ToString();
                                        break;
                                    case "Unit":
                                        print2DBarcode.Text = "g";
                                        break;
                                    case "WeighingTime":
                                        // Each time-based part uses its own configured Format
                                        // string.
                                        print2DBarcode.Text = DateTime.Now.ToString(print2DBarcode.Format);
                                        break;
                                    case "ExDate":
                                        print2DBarcode.Text = DateTime.Now.AddDays(SysteSetting.CompletedBarcodeExDateAddDays).ToString(print2DBarcode.Format);
                                        break;
                                    case "MachineNo":
                                        print2DBarcode.Text = SysteSetting.MachineID.ToString();
                                        break;
                                    case "Retain1":
                                        // Reserved parts are emptied, so they take up an empty
                                        // slot between the commas.
                                        print2DBarcode.Text = string.Empty;
                                        break;
                                    case "Retain2":
                                        print2DBarcode.Text = string.Empty;
                                        break;
                                    case "Retain3":
                                        print2DBarcode.Text = string.Empty;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // The Text of each valid part, in Order, is joined with commas, and
                            // every 2D code gets the same text. For example, parts WorkOrderNo
                            // "WO1", Batch "3" and Unit "g" give "WO1,3,g". A part whose Type
                            // matches no case keeps its old Text.
                            printService.print2DCodes.ForEach(b => b.Code = string.Join(",", printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order).Select(barcode1 => barcode1.Text)));
                        }
                    }


                    //使用威初贴标机
                    if (SysteSetting.CreateBarcode && SysteSetting.FactoryCode.ToUpper() == "CSP")
                    {
                        CSLabelPrintHelper csPrint = new CSLabelPrintHelper(lstBarcode);
                        csPrint.Print();
                    }
                    else
                    {
                        // Every other configuration prints the layout through the TSC printer,
                        // using the Content and Code values set above.
                        printService.TSCBarcodePrint();
                    }
                }
            }

            catch (Exception er)
            {
                // Logging without rethrowing means a failed print is silent to the caller.
                Log.GetIns().WriteErrorLog(er, Common.Log.LogType.PrintBarcode);
            }


        }
        /// <summary>
        /// 打印批次条码: the batch label from the model alone, as the stations pass it (product no.
        /// in the formula field, BatchWeight as the package weight).
        /// </summary>
        public void PrintBarcode(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            // Fills the positional arguments from the model. ProductNo goes in as the formula
            // name, BatchWeight is cast to double, and Barcode is the label barcode. The model's
            // own Barcode is used for both the 1D code and the CompletionBarcode part.
            PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, workOrderCompletionBarcodeModel.Batch.ToString(), workOrderCompletionBarcodeModel.ProductNo, (double)workOrderCompletionBarcodeModel.BatchWeight, workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
        }
        /// <summary>
        /// 按物料逐条打印标签
        /// </summary>
        /// <param name="strProductName"></param>
        /// <param name="strProductLotNo"></param>
        /// <param name="WeighingWeight"></param>
        /// <param name="ExpirationDate"></param>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        public void PrintBarcode_jskh(string strProductName, string strProductLotNo, double WeighingWeight, DateTime ExpirationDate, WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            // Prints one label per weighing record, then one per outside weighing record. It does
            // not check SysteSetting.PrintBarcode and does no caption translation.
            try
            {
                // This list is never filled or read.
                List<string> lstName = new List<string>();
                if (printService != null)
                {
                    // The label fields and the 2D code are rebuilt for each record, and then that
                    // label is printed, so n records give n labels. The product fields are the
                    // same on every label.
                    foreach (var wr in workOrderCompletionBarcodeModel.listWeighingRecordModels)
                    {
                        #region 二维码
                        // printWords is not null-checked here. A null list throws, and the catch
                        // below passes the exception on to the caller.
                        foreach (var w in printService.printWords)
                        {
                            var text = w.Text;

                            switch (w.Key)
                            {
                                case "ProductName":
                                    w.Content = text + strProductName;
                                    break;
                                case "ProductLotNo":
                                    w.Content = text + strProductLotNo;
                                    break;
                                case "MaterialNo":
                                    w.Content = text + wr.MaterialNo;
                                    break;
                                case "MaterialName":
                                    w.Content = text + wr.MaterialName;
                                    break;
                                case "LotNo":
                                    w.Content = text + wr.LotNo;
                                    break;
                                case "MaterialPackageWeight":
                                    // The same weight is printed on every label, in kilograms. It
                                    // is converted through decimal and divided by 1000, so 2500
                                    // prints "2.5kg".
                                    w.Content = text + (decimal.Parse((WeighingWeight.ToString())) / 1000).ToString() + "kg";
                                    break;
                                case "Parameter1":
                                    w.Content = text + wr.Parameter1;
                                    break;
                                case "Parameter2":
                                    w.Content = text + wr.Parameter2;
                                    break;
                                case "Parameter3":
                                    w.Content = text + wr.Parameter3;
                                    break;
                                case "ExpirationDate":
                                    // The expiry date uses a fixed yyyy.MM.dd format, not a
                                    // configured one.
                                    w.Content = text + ExpirationDate.ToString("yyyy.MM.dd");
                                    break;
                            }
                        }
                        //打印二维码
                        if (printService.print2DCodeTypes != null && printService.print2DCodes != null && printService.print2DCodeTypes.Count > 0 && printService.print2DCodes.Count > 0)
                        {
                            foreach (var print2DBarcode in printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order))
                            {
                                switch (print2DBarcode.Type)
                                {
                                    case "ProductName":
                                        print2DBarcode.Text = strProductName;
                                        break;
                                    case "ProductLotNo":
                                        print2DBarcode.Text = strProductLotNo;
                                        break;
                                    case "MaterialNo":
                                        print2DBarcode.Text = wr.MaterialNo;
                                        break;
                                    case "MaterialName":
                                        print2DBarcode.Text = wr.MaterialName;
                                        break;
                                    case "LotNo":
                                        print2DBarcode.Text = wr.LotNo;
                                        break;
                                    case "MaterialPackageWeight":
                                        // The weight in the 2D code has the same value and the
                                        // same "kg" suffix as the text field.
                                        print2DBarcode.Text = (decimal.Parse((WeighingWeight.ToString())) / 1000).ToString() + "kg";
                                        break;
                                    case "Parameter1":
                                        print2DBarcode.Text = wr.Parameter1.ToString();
                                        break;
                                    case "Parameter2":
                                        print2DBarcode.Text = wr.Parameter2.ToString();
                                        break;
                                    case "Parameter3":
                                        print2DBarcode.Text = wr.Parameter3.ToString();
                                        break;
                                    case "ExpirationDate":
                                        print2DBarcode.Text = ExpirationDate.ToString("yyyy.MM.dd");
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // In this method the parts are joined with semicolons, not commas. For
                            // example, MaterialNo "M1" and LotNo "L9" give "M1;L9".
                            printService.print2DCodes.ForEach(b => b.Code = string.Join(";", printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order).Select(barcode1 => barcode1.Text)));
                        }

                        #endregion

                        // Printing happens inside the loop, so each record's fields have to be set
                        // before this call.
                        printService.TSCBarcodePrint();
                    }


                    // This second pass repeats the same mapping for the outside records. A null
                    // list throws here after the labels of the first pass have already printed.
                    foreach (var wr in workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels)
                    {
                        #region 二维码
                        foreach (var w in printService.printWords)
                        {
                            var text = w.Text;

                            switch (w.Key)
                            {
                                case "ProductName":
                                    w.Content = text + strProductName;
                                    break;
                                case "ProductLotNo":
                                    w.Content = text + strProductLotNo;
                                    break;
                                case "MaterialNo":
                                    w.Content = text + wr.MaterialNo;
                                    break;
                                case "MaterialName":
                                    w.Content = text + wr.MaterialName;
                                    break;
                                case "LotNo":
                                    w.Content = text + wr.LotNo;
                                    break;
                                case "MaterialPackageWeight":
                                    w.Content = text + (decimal.Parse((WeighingWeight.ToString())) / 1000).ToString() + "kg";
                                    break;
                                case "Parameter1":
                                    w.Content = text + wr.Parameter1;
                                    break;
                                case "Parameter2":
                                    w.Content = text + wr.Parameter2;
                                    break;
                                case "Parameter3":
                                    w.Content = text + wr.Parameter3;
                                    break;
                                case "ExpirationDate":
                                    w.Content = text + ExpirationDate.ToString("yyyy.MM.dd");
                                    break;
                            }
                        }
                        //打印二维码
                        if (printService.print2DCodeTypes != null && printService.print2DCodes != null && printService.print2DCodeTypes.Count > 0 && printService.print2DCodes.Count > 0)
                        {
                            foreach (var print2DBarcode in printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order))
                            {
                                switch (print2DBarcode.Type)
                                {
                                    case "ProductName":
                                        print2DBarcode.Text = strProductName;
                                        break;
                                    case "ProductLotNo":
                                        print2DBarcode.Text = strProductLotNo;
                                        break;
                                    case "MaterialNo":
                                        print2DBarcode.Text = wr.MaterialNo;
                                        break;
                                    case "MaterialName":
                                        print2DBarcode.Text = wr.MaterialName;
                                        break;
                                    case "LotNo":
                                        print2DBarcode.Text = wr.LotNo;
                                        break;
                                    case "MaterialPackageWeight":
                                        print2DBarcode.Text = (decimal.Parse((WeighingWeight.ToString())) / 1000).ToString() + "kg";
                                        break;
                                    case "Parameter1":
                                        print2DBarcode.Text = wr.Parameter1.ToString();
                                        break;
                                    case "Parameter2":
                                        print2DBarcode.Text = wr.Parameter2.ToString();
                                        break;
                                    case "Parameter3":
                                        print2DBarcode.Text = wr.Parameter3.ToString();
                                        break;
                                    case "ExpirationDate":
                                        print2DBarcode.Text = ExpirationDate.ToString("yyyy.MM.dd");
                                        break;
                                    default:
                                        break;
                                }
                            }

                            printService.print2DCodes.ForEach(b => b.Code = string.Join(";", printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order).Select(barcode1 => barcode1.Text)));
                        }

                        #endregion

                        // Each outside record also prints one label of its own.
                        printService.TSCBarcodePrint();



                    }

                }

            }
            catch (Exception)
            {
                // Unlike the other print methods, errors are passed on to the caller instead of
                // being logged.
                throw;
            }



        }

        /// <summary>
        /// 打印异常条码
        /// </summary>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        public void PrintErrorBarcode(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            // Prints an error label that lists the faulty channels in a grid of up to 6 rows by 4
            // columns.
            try
            {
                // The same global switch as normal labels also stops error labels.
                if (!SysteSetting.PrintBarcode) return;
                if (printErrorService != null)
                {
                    List<CSLabelVariables> lstBarcode = new List<CSLabelVariables>();
                    if (printErrorService.printWords != null)
                    {
                        // Every field is cleared first, so nothing from an earlier error label is
                        // left on this one.
                        printErrorService.printWords.ForEach(c => c.Content = "");
                        // With no weighing records, all fields stay blank and the blank label is
                        // still printed below.
                        if (workOrderCompletionBarcodeModel.listWeighingRecordModels != null)
                        {
                            foreach (var m in printErrorService.printWords)
                            {
                                var waitText = m.Text;
                                //2018年11月19日23点32分修改由原来的直接写中文，改为从字典表中读取
                                var text = waitText;
                                if (ds.Tables.Count > 0 && ds.Tables.Contains("BarcodeLanguage") && ds.Tables["BarcodeLanguage"].Rows.Count > 0)
                                {
                                    DataRow[] dr = ds.Tables["BarcodeLanguage"].Select("WordCode='" + (waitText ?? string.Empty).Replace("'", "''") + "'");
                                    text = dr.Length > 0 ? dr[0][SysteSetting.Language].ToString() : waitText;
                                }

                                switch (m.Key)
                                {

                                    case "WorkCommand"://工单编号
                                        m.Content = text + workOrderCompletionBarcodeModel.WorkOrderNo;
                                        break;
                                    case "Batch"://批次
                                        m.Content = text + workOrderCompletionBarcodeModel.Batch;
                                        break;
                                    case "RowError"://错误行坐标
                                        // The first record marked with a row error supplies this
                                        // field. If there is none, the field stays blank from the
                                        // clearing above.
                                        var wr1 = workOrderCompletionBarcodeModel.listWeighingRecordModels.Where(pe => pe.PrintError == PrintErrorType.Row).FirstOrDefault();
                                        if (wr1 != null)
                                        {
                                            // The alarm station is followed by the weight times
                                            // 1000 and " g". For example, a weight of 0.0125 gives
                                            // "12.5 g" after the station text.
                                            m.Content = string.Concat(workOrderCompletionBarcodeModel.AlarmStation, (double)(wr1.WeighingValue * 1000), " g");
                                        }

                                        break;
                                    default:
                                        break;
                                }


                            }

                            // The grid cursor starts at row 1, column 1. It moves only when a
                            // record with a channel error is placed.
                            int row = 1;//行坐标查询条件
                            int column = 1;//列坐标查询条件
                            // Records are placed in ChannelNo_Sort order, so grid positions follow
                            // channel order and not list order.
                            foreach (var rd in workOrderCompletionBarcodeModel.listWeighingRecordModels.OrderBy(cns => cns.ChannelNo_Sort))
                            {
                                // Only channel errors take a grid cell. Records with any other
                                // error type are skipped.
                                if (rd.PrintError == PrintErrorType.Channel)
                                {
                                    // Rows 1 to 6 are filled. Once row reaches 7, every remaining
                                    // channel error falls to default and is left off the label.
                                    switch (row)
                                    {
                                        case 1:
                                        case 2:
                                        case 3:
                                        case 4:
                                        case 5:
                                        case 6:
                                            switch (column)
                                            {
                                                case 1:
                                                case 2:
                                                case 3:
                                                    // The target word's Key has the form
                                                    // Row{row}_{column}, for example "Row2_3". If the
                                                    // layout has no such word, the error is not shown,
                                                    // but the column still advances.
                                                    var m1 = printErrorService.printWords.Where(name => name.Key == "Row" + row + "_" + column).FirstOrDefault();
                                                    if (m1 != null)
                                                    {
                                                        // The cell shows the channel in brackets and then
                                                        // the weight in grams. For example, channel 5 with
                                                        // 0.02 gives "[5]20 g".
                                                        m1.Content = "[" + rd.ChannelNo_Sort + "]" + (double)(rd.WeighingValue * 1000) + " g";
                                                        lstBarcode.Add(new CSLabelVariables("Row" + row + "_" + column, "错误坐标", m1.Content));

                                                    }
                                                    column++;
                                                    break;
                                                // The fourth column ends a row. For example, the 4th
                                                // channel error goes to Row1_4, and the 5th goes to
                                                // Row2_1.
                                                case 4:
                                                    var m2 = printErrorService.printWords.Where(name => name.Key == "Row" + row + "_" + column).FirstOrDefault();
                                                    if (m2 != null)
                                                    {
                                                        m2.Content = "[" + rd.ChannelNo_Sort + "]" + (double)(rd.WeighingValue * 1000) + " g";
                                                        lstBarcode.Add(new CSLabelVariables("Row" + row + "_" + column, "错误坐标", m2.Content));

                                                    }
                                                    // Resetting the column before the row increments
                                                    // keeps the Row{row}_{column} keys in step with the
                                                    // grid.
                                                    column = 1;
                                                    row++;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            break;
                                        default:
                                            break;
                                    }


                                }
                                else
                                {


                                }
                            }

                        }
                    }


                    //使用威初贴标机
                    if (SysteSetting.CreateBarcode && SysteSetting.FactoryCode.ToUpper() == "CSP")
                    {
                        CSLabelPrintHelper csPrint = new CSLabelPrintHelper(lstBarcode);
                        // Same choice of printer as for normal labels. Here the CSP helper gets
                        // only the grid cells that had a matching word.
                        csPrint.Print(false);
                    }
                    else
                    {
                        // Prints the error layout on the TSC printer.
                        printErrorService.TSCBarcodePrint();
                    }
                }
            }

            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, Common.Log.LogType.PrintBarcode);
            }
        }
        /// <summary>
        /// 打印条码（工单生产）
        /// </summary>
        /// <param name="workOrderModel"></param>
        public void PrintPCScaleBarcode(AutoScale.Model.ManualPC.WorkOrderModel workOrderModel)
        {
            // Fills and prints the label for a manual PC-scale work order. This path always prints
            // through TSC and never uses the CSP helper.
            try
            {
                if (!SysteSetting.PrintBarcode) return;
                if (printService != null)
                {
                    if (printService.printWords != null)
                    {

                        // The default unit is "kg" and can be replaced by the translation stored
                        // under the WordCode "PCScaleUnit".
                        string strUnit = "kg";
                        if (ds.Tables.Count > 0 && ds.Tables.Contains("BarcodeLanguage") && ds.Tables["BarcodeLanguage"].Rows.Count > 0)
                        {
                            DataRow[] dr = ds.Tables["BarcodeLanguage"].Select("WordCode='PCScaleUnit'");
                            // The unit lookup reads the column named by Common.Mtd.Language. The
                            // caption lookups below read the column named by
                            // SysteSetting.Language.
                            strUnit = dr.Length > 0 ? dr[0][Common.Mtd.Language].ToString() : strUnit;
                        }
                        var formualDetial = workOrderModel.listFormulaDetails.FirstOrDefault();
                        // A work order with no formula details returns here without printing. This
                        // check runs only when printWords is configured.
                        if (formualDetial == null) return;
                        foreach (var w in printService.printWords)
                        {
                            var waitText = w.Text;
                            var text = waitText;
                            if (ds.Tables.Count > 0 && ds.Tables.Contains("BarcodeLanguage") && ds.Tables["BarcodeLanguage"].Rows.Count > 0)
                            {
                                DataRow[] dr = ds.Tables["BarcodeLanguage"].Select("WordCode='" + (waitText ?? string.Empty).Replace("'", "''") + "'");
                                text = dr.Length > 0 ? dr[0][SysteSetting.Language].ToString() : waitText;
                            }
                            switch (w.Key)
                            {
                                case "WorkCommand"://工单编号
                                    w.Content = text + workOrderModel.WorkOrderNo;
                                    break;
                                case "FormulaName"://配方名称
                                    w.Content = text + workOrderModel.FormulaName;
                                    break;
                                case "WeighingTime"://称量时间
                                    w.Content = text + DateTime.Now.ToString(Common.DateFormatConst.ShowLongDateTimeFormat);
                                    break;
                                case "Batch"://批次
                                    w.Content = text + workOrderModel.CurrentBatch;
                                    break;
                                case "MaterialPackageWeight"://料包重量
                                    // The package weight is the sum of WeighingValue over all
                                    // formula details. For example, details of 0.2 and 0.3 print
                                    // "0.5 kg".
                                    w.Content = text + (workOrderModel.listFormulaDetails.Sum(fd => fd.WeighingValue)).ToString() + " " + strUnit;
                                    break;
                            }
                        }
                    }
                    if (printService.printCodes != null)
                    {
                        // Every 1D code gets the work order's own barcode.
                        printService.printCodes.ForEach(b => b.Code = workOrderModel.Barcode);
                    }
                    if (SysteSetting.CreateBarcode && SysteSetting.FactoryCode.ToUpper() == Common.Mtd.FactoryCode2DBarcode)
                    {
                        //打印二维码
                        if (printService.print2DCodeTypes != null && printService.print2DCodes != null && printService.print2DCodeTypes.Count > 0 && printService.print2DCodes.Count > 0)
                        {
                            // The work-order row is looked up by WorkOrderNo and CurrentBatch. An
                            // empty result throws on Rows[0] and is logged in the catch below.
                            var ws = b_WeighingRecord.GetPrint2DBarcode(workOrderModel.WorkOrderNo, workOrderModel.CurrentBatch);
                            var dr = ws.Rows[0];
                            foreach (var print2DBarcode in printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order))
                            {
                                switch (print2DBarcode.Type)
                                {
                                    case "CompletionBarcode":
                                        print2DBarcode.Text = workOrderModel.Barcode;
                                        break;
                                    case "ProductNo":
                                        print2DBarcode.Text = dr["ProductNo"].ToString();
                                        break;
                                    case "CusWorkOrderNo":
                                        print2DBarcode.Text = dr["CusWorkOrderNo"].ToString();
                                        break;
                                    case "WorkOrderNo":
                                        print2DBarcode.Text = workOrderModel.WorkOrderNo;
                                        break;
                                    case "Batch":
                                        print2DBarcode.Text = workOrderModel.CurrentBatch.ToString();
                                        break;
                                    case "FormulaCode":
                                        print2DBarcode.Text = workOrderModel.FormulaNo;
                                        break;
                                    case "FormulaName":
                                        print2DBarcode.Text = dr["FormulaName"].ToString();
                                        break;
                                    case "PartClass":
                                        print2DBarcode.Text = "2";
                                        break;
                                    case "WeighingWeight":
                                        // The 2D weight is the summed formula weight times 1000.
                                        // For example, 0.5 becomes "500", and the Unit part adds
                                        // "g".
                                        print2DBarcode.Text = (workOrderModel.listFormulaDetails.Sum(w => w.WeighingValue) * 1000).ToString();
                                        break;
                                    case "Unit":
                                        print2DBarcode.Text = "g";
                                        break;
                                    case "WeighingTime":
                                        print2DBarcode.Text = DateTime.Now.ToString(print2DBarcode.Format);
                                        break;
                                    case "ExDate":
                                        print2DBarcode.Text = DateTime.Now.AddDays(SysteSetting.CompletedBarcodeExDateAddDays).ToString(print2DBarcode.Format);
                                        break;
                                    case "MachineNo":
                                        print2DBarcode.Text = SysteSetting.MachineID.ToString();
                                        break;
                                    case "Retain1":
                                        print2DBarcode.Text = string.Empty;
                                        break;
                                    case "Retain2":
                                        print2DBarcode.Text = string.Empty;
                                        break;
                                    case "Retain3":
                                        print2DBarcode.Text = string.Empty;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // The 2D parts are joined with commas, as in the work-order label
                            // method.
                            printService.print2DCodes.ForEach(b => b.Code = string.Join(",", printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order).Select(barcode1 => barcode1.Text)));
                        }
                    }
                    // Prints the layout through TSC on every path that reaches this line.
                    printService.TSCBarcodePrint();
                }




            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, Common.Log.LogType.PrintBarcode);
            }
        }

        /// <summary>
        /// Prints one label per row of dt. The row must provide the columns MaterialNo, PartName
        /// and Barcode.
        /// </summary>
        public void PrintBarcode(string Barcode, string WorkOrderNo, string Batch, string FormulaName, string FormulaNo, string ProductNo, string BatchWeight, string WeighingTime, DateTime ExpirationDate, DataTable dt)
        {
            try
            {
                // Printing is skipped when the global PrintBarcode setting is off or no station
                // configuration was found.
                if (!SysteSetting.PrintBarcode) return;
                if (printService != null)
                {
                    List<CSLabelVariables> lstBarcode = new List<CSLabelVariables>();
                    var Unit = " g";
                    if (Common.Mtd.FunctionType == 3 && Common.Mtd.MachineType == 99) Unit = " kg";
                    // An empty table prints no label. Each row overwrites the same fields and then
                    // prints its own label.
                    foreach (DataRow dr1 in dt.Rows)
                    {
                        foreach (var w in printService.printWords)
                        {
                            var text = w.Text;
                            switch (w.Key)
                            {
                                case "MaterialNo":
                                    w.Content = text + dr1["MaterialNo"].ToString();
                                    break;
                                case "MaterialName":
                                    // The material name is read from the PartName column.
                                    w.Content = text + dr1["PartName"].ToString();
                                    break;
                                case "LotNo":
                                    // The lot field shows the row's own Barcode column.
                                    w.Content = text + dr1["Barcode"].ToString();
                                    break;
                                case "MaterialPackageWeight":
                                    // BatchWeight must parse as a decimal, or the exception is
                                    // logged and printing stops. For example, "1500" prints
                                    // "1.5kg".
                                    w.Content = text + (decimal.Parse((BatchWeight.ToString())) / 1000).ToString() + "kg";
                                    break;
                                case "ExpirationDate":
                                    w.Content = text + ExpirationDate.ToString("yyyy.MM.dd");
                                    break;
                            }
                        }
                        //打印二维码
                        if (printService.print2DCodeTypes != null && printService.print2DCodes != null && printService.print2DCodeTypes.Count > 0 && printService.print2DCodes.Count > 0)
                        {
                            foreach (var print2DBarcode in printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order))
                            {
                                switch (print2DBarcode.Type)
                                {
                                    case "MaterialNo":
                                        print2DBarcode.Text = dr1["MaterialNo"].ToString();
                                        break;
                                    case "MaterialName":
                                        print2DBarcode.Text = dr1["PartName"].ToString();
                                        break;
                                    case "LotNo":
                                        print2DBarcode.Text = dr1["Barcode"].ToString();
                                        break;
                                    case "MaterialPackageWeight":
                                        print2DBarcode.Text = (decimal.Parse((BatchWeight.ToString())) / 1000).ToString() + "kg";
                                        break;
                                    case "ExpirationDate":
                                        print2DBarcode.Text = ExpirationDate.ToString("yyyy.MM.dd");
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // The valid 2D parts, in Order, are joined with semicolons. For
                            // example, "M1;Part;LOT9".
                            printService.print2DCodes.ForEach(b => b.Code = string.Join(";", printService.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order).Select(barcode1 => barcode1.Text)));
                        }
                        // Each row is printed right after its fields are filled. A failure partway
                        // leaves the earlier rows already printed.
                        printService.TSCBarcodePrint();
                    }
                }
            }

            catch (Exception er)
            {
                // A failure is only logged, so the caller cannot tell how many labels were
                // printed.
                Log.GetIns().WriteErrorLog(er, Common.Log.LogType.PrintBarcode);
            }


        }
    }
}
