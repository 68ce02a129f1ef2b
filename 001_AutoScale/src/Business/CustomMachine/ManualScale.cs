/*
 * Runs a manual weighing station by wrapping a PCManualScaleTemplate device driver. The
 * constructor picks a barcode printer profile, builds serial-port and I/O settings from Mtd
 * configuration strings, subscribes to the template's events, loads weighing parameters on a
 * background thread and resets to a ready state. Starting a work order reads order rows from the
 * database, turns the first order's formula lines into tolerance windows on
 * pcManualScale.CurrentWorkOrder, marks it in production and hands control to the template. When
 * the template reports a finished batch, a background worker builds a barcode, writes weighing
 * records, prints, and on the last batch marks the order complete. arrLog, MachineRealTime and
 * CurrentWorkOrder are shared between the UI thread, event handlers and workers, and each
 * order-state change is announced through EWorkOrderChange.
 */
using AutoScale.BarcodePrint;
using AutoScale.BarcodePrint.SystemClass.PrintBarcode;
using AutoScale.BarcodePrint.SystemClass.TSPL;
using AutoScale.BLL;
using AutoScale.BLL.Forms;
using AutoScale.Business.PropertyUI;
using AutoScale.Forms;
using AutoScale.Model;
using AutoScale.Model.XML;
using Common;
using PCManualScale.Common;
using PCManualScale.Common.DeviceService;
using PCManualScale.CustomScaleTemplate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Windows;
using PModel = PCManualScale.Model;
using BarcodeModel = AutoScale.Model.MaterialBarcodeModel;

namespace AutoScale.Business.CustomMachine
{
    public class ManualScale
    {
        /// <summary>
        /// Carries the number of the work order whose state was just written. OnS_SystemRestart
        /// passes an empty string.
        /// </summary>
        public delegate void WorkOrderChangeEventArgs(string workOrderNo);

        /// <summary>
        /// Raised from the RunWorkerCompleted handlers of UpdateWorkOrderState and
        /// AddWeighingRecordandPrintBarcode. It fires after every saved batch, not only when an
        /// order completes, and it also fires when the database update inside the worker failed and
        /// was only logged.
        /// </summary>
        public event WorkOrderChangeEventArgs EWorkOrderChange;
        /// <summary>
        /// Message buffer handed to WriteReadmeLog. Some methods replace it with a new ArrayList
        /// before adding their message, while others Clear and refill the current instance,
        /// including the batch-record background worker.
        /// </summary>
        ArrayList arrLog = null;
        B_WorkOrder b_WorkOrder = new B_WorkOrder();
        B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();
        B_MainForm b_MainForm = new B_MainForm();
        B_Alarm b_alarm = new B_Alarm();
        /// <summary>
        /// Built in InitLoadScale and passed to the template. The barcode check handler later reads
        /// its ExpirationDate and Rescan flags.
        /// </summary>
        private PCManualScale.Model.SystemSetting msSystemSetting;
        /// <summary>
        /// Assigned near the end of InitLoadScale. If a configuration string fails to parse before
        /// that point, it stays null, which is why several methods test it before use.
        /// </summary>
        public PCManualScaleTemplate pcManualScale;
        /// <summary>
        /// Turns the first DataTable returned by b_WorkOrder.GetWorkOrder into FormulaDetailModel
        /// rows inside GetWorkOrder.
        /// </summary>
        ConvertHelper<FormulaDetailModel> chFormulaDetailModel = new ConvertHelper<FormulaDetailModel>();

        /// <summary>
        /// Its printService.printCodeTypes list defines the ordered barcode fields.
        /// AddWeighingRecordandPrintBarcode fills in their Text values in place.
        /// </summary>
        private Printer barcodePrinter;

        /// <summary>
        /// Notify object updated by the event handlers: the scanned barcode text and the weighing
        /// light. It is disposed on system restart and at work-order end.
        /// </summary>
        public PropertyUI.MachineNotify MachineRealTime { get; set; }

        /// <summary>
        /// The order of steps matters here. MachineRealTime must exist before OnS_SystemRestart
        /// calls its Dispose. InitLoadScale must create pcManualScale before the parameter worker
        /// can push values to it. Any exception skips the remaining steps and is only logged.
        /// </summary>
        public ManualScale()
        {
            try
            {
                arrLog = new ArrayList();
                // The factory code is compared upper-cased. The same comparison later decides
                // whether the batch barcode is composed from printer fields or from order number,
                // machine ID and batch.
                if (Mtd.FactoryCode.ToUpper() == Mtd.FactoryCode2DBarcode)
                    barcodePrinter = new Printer("Scale012DBarcode");
                else
                    barcodePrinter = new Printer("Scale01");
                // MachineRealTime is created on the same line and before InitLoadScale, so the
                // handlers wired there never see it null.
                MachineRealTime = new PropertyUI.MachineNotify(); InitLoadScale();
                GetScaleWeighingParams();
                // Leaves the station in a known state: the order state is written as Ready with an
                // empty order number, and the template's formula list is cleared.
                OnS_SystemRestart();
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 从odbc获取称量参数
        /// </summary>
        public void GetScaleWeighingParams()
        {
            // The parameter read runs on a BackgroundWorker so the caller is not blocked.
            // OnS_ShowSystemConfig also subscribes this method to the config dialog's
            // ModifySystemConfig event, so saved settings are reloaded and reapplied.
            try
            {
                BackgroundWorker bkDataUpdate = new BackgroundWorker();
                bkDataUpdate.DoWork += (send, args) =>
                {
                    try
                    {
                        // Fills the shared RealTimeValue.manualScaleParams object, which the next
                        // statement reads back.
                        Common.SystemClass.RealTimeValue.manualScaleParams.GetMSWeightParams();

                        // If the template was never created, the parameters are still loaded into
                        // RealTimeValue but not pushed to the scale.
                        if (pcManualScale != null)
                        {
                            // Zero limits and stable-times counts are passed as decimals.
                            // Convert.ToDecimal throws on a non-numeric value; that is caught by
                            // the inner catch and logged, and the scale keeps its previous
                            // parameters.
                            pcManualScale.OnScale_SetWeighingParam(Convert.ToDecimal(Common.SystemClass.RealTimeValue.manualScaleParams.ZeroUpperlimit), Convert.ToDecimal(Common.SystemClass.RealTimeValue.manualScaleParams.ZeroLowerlimit), Convert.ToDecimal(Common.SystemClass.RealTimeValue.manualScaleParams.ZeroStableTimes), Convert.ToDecimal(Common.SystemClass.RealTimeValue.manualScaleParams.WeightStableTimes), Common.SystemClass.RealTimeValue.manualScaleParams.IsManualTare);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, Log.LogType.UI);
                    }
                };
                bkDataUpdate.RunWorkerCompleted += (send, args) =>
                {
                    // The worker disposes itself once DoWork has finished, whether or not it
                    // succeeded.
                    bkDataUpdate.Dispose();
                };
                bkDataUpdate.RunWorkerAsync();
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }

        /// <summary>
        /// Holds the most recent dialog; a new instance is created on every call.
        /// </summary>
        private frm_SystemConfig frmSystemConfig;
        public void OnS_ShowSystemConfig()
        {
            try
            {
                // ShowDialog blocks until the dialog closes. The subscription to
                // GetScaleWeighingParams means each confirmed modification triggers a fresh
                // parameter load.
                frmSystemConfig = new frm_SystemConfig(null, "", null);
                frmSystemConfig.ModifySystemConfig += new frm_SystemConfig.delModifyFactoryConfig(GetScaleWeighingParams);
                frmSystemConfig.ShowDialog();
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }

        /// <summary>
        /// Must run before any method that uses pcManualScale. It fills msSystemSetting, selects a
        /// device service, creates the template and wires every template event to a handler in this
        /// class.
        /// </summary>
        public void InitLoadScale()
        {
            try
            {
                msSystemSetting = new PModel.SystemSetting();
                msSystemSetting.ScaleCommType = Mtd.MSCommType;
                msSystemSetting.IOCommType = Mtd.IOCommType;
                PModel.SerialPortModel port = new PModel.SerialPortModel();
                // Port settings are expected as five comma-separated parts: port name, baud rate,
                // parity, data bits and stop bits. For example, "COM3,9600,0,8,1" gives PortName
                // COM3, BaudRate 9600, Parity 0, DataBits 8, StopBits 1. Any other part count
                // leaves this port unset. A non-numeric part makes int.Parse throw, which ends
                // InitLoadScale with pcManualScale still null.
                var comports = Mtd.ScaleCOM.ToString().Split(',');
                if (comports.Count() == 5)
                {
                    // A fresh SerialPortModel is created for each port, so the scale, PLC and
                    // scanner settings never share one instance.
                    port = new PModel.SerialPortModel();
                    port.PortName = comports[0];
                    port.BaudRate = int.Parse(comports[1]);
                    port.Parity = int.Parse(comports[2]);
                    port.DataBits = int.Parse(comports[3]);
                    port.StopBits = int.Parse(comports[4]);
                    msSystemSetting.ScaleSerialPort = port;
                }
                // The PLC port uses the same five-part format and the same rules.
                comports = Mtd.PLCCOM.ToString().Split(',');
                if (comports.Count() == 5)
                {
                    port = new PModel.SerialPortModel();
                    port.PortName = comports[0];
                    port.BaudRate = int.Parse(comports[1]);
                    port.Parity = int.Parse(comports[2]);
                    port.DataBits = int.Parse(comports[3]);
                    port.StopBits = int.Parse(comports[4]);
                    msSystemSetting.PLCSerialPort = port;
                }
                // Three colon-separated flags: barcode check, expiration date and rescan. Only an
                // exact "Y" counts as true, so "Y:N:Y" gives BarcodeCheck true, ExpirationDate
                // false and Rescan true. With any other part count, ScanBarcodeCheck is left
                // unassigned.
                var barcodeConfig = Mtd.ScanBarcodeCheck.Split(':');
                if (barcodeConfig.Count() == 3)
                {
                    msSystemSetting.ScanBarcodeCheck = new PModel.ScanBarcodeCheckModel()
                    {
                        BarcodeCheck = barcodeConfig[0] == "Y" ? true : false,
                        ExpirationDate = barcodeConfig[1] == "Y" ? true : false,
                        Rescan = barcodeConfig[2] == "Y" ? true : false
                    };
                }
                // The scanner port is parsed in the same five-part format as the scale port.
                comports = Mtd.ScanBarcodeCOM.ToString().Split(',');
                if (comports.Count() == 5)
                {
                    port = new PModel.SerialPortModel();
                    port.PortName = comports[0];
                    port.BaudRate = int.Parse(comports[1]);
                    port.Parity = int.Parse(comports[2]);
                    port.DataBits = int.Parse(comports[3]);
                    port.StopBits = int.Parse(comports[4]);
                    msSystemSetting.BarcodeSerialPort = port;
                }
                // An IOCommType of 0 selects the "MScale_USRIO" device service and any other value
                // selects "MScale_PLC". FirstOrDefault yields null when no loaded service has that
                // name, and that null is passed to the template as is.
                DeviceService deviceService = Common.SystemClass.MLoadDeviceXml.listDeviceServices.Where(N => N.Name == (Mtd.IOCommType == 0 ? "MScale_USRIO" : "MScale_PLC")).FirstOrDefault();
                pcManualScale = new PCManualScaleTemplate(msSystemSetting, deviceService);
                // Each handler below catches and logs its own exceptions, so a failure in this
                // class is not thrown back into the template's event-raising code.
                pcManualScale.EWeighingStart += new PCManualScaleTemplate.ScaleEventArgs(pcManualScale_EWeighingStart);
                pcManualScale.EWeightInRange += new PCManualScaleTemplate.RealTimeStateEventArgs(pcManualScale_EWeightInRange);
                pcManualScale.EWeightOverRange += new PCManualScaleTemplate.RealTimeStateEventArgs(pcManualScale_EWeightOverRange);
                pcManualScale.EWeightUnderRange += new PCManualScaleTemplate.RealTimeStateEventArgs(pcManualScale_EWeightUnderRange);
                pcManualScale.EWeighingLight += new PCManualScaleTemplate.WeighingLightEventArgs(pcManualScale_EWeighingLight);
                pcManualScale.EBatchMeasuringComplete += new PCManualScaleTemplate.ScaleEventArgs(pcManualScale_EBatchMeasuringComplete);
                pcManualScale.EWOBatch += new PCManualScaleTemplate.WOBatchEventArgs(pcManualScale_EWOBatch);
                pcManualScale.EWorkOrderEnd += new PCManualScaleTemplate.ScaleEventArgs(pcManualScale_EWorkOrderEnd);
                pcManualScale.ECheckScaleBarcode += new PCManualScaleTemplate.CheckScaleBarcodeEventArgs(pcManualScale_ECheckScaleBarcode);
                pcManualScale.EUpdateScaleBarcode += new PCManualScaleTemplate.UpdateScaleBarcodeEventArgs(pcManualScale_EUpdateScaleBarcode);
                pcManualScale.EWeightConfirm += new PCManualScaleTemplate.ScaleEventArgs(pcManualScale_EWeightConfirm);
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        /// <summary>
        /// obj is unboxed to bool. A true value clears the displayed scan so a new weighing does
        /// not show the previous barcode. A non-bool argument throws InvalidCastException, which is
        /// logged.
        /// </summary>
        private void pcManualScale_EWeighingStart(object obj)
        {
            try
            {
                if ((bool)obj)
                {
                    MachineRealTime.ScanBarcode = "";
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        /// <summary>
        /// Only writes a fixed log message. The light colour itself is set by the EWeighingLight
        /// handler.
        /// </summary>
        private void pcManualScale_EWeightInRange(bool weightstate)
        {
            try
            {
                arrLog=new ArrayList();
                arrLog.Add("重量正常，亮绿灯");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.UI_SCALE, TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.PCManual));
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        /// <summary>
        /// Logs the over-range state only; it does not change MachineRealTime.
        /// </summary>
        private void pcManualScale_EWeightOverRange(bool weightstate)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("重量超重，亮红灯");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.UI_SCALE, TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.PCManual));
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        /// <summary>
        /// Logs the under-range state only; it does not change MachineRealTime.
        /// </summary>
        private void pcManualScale_EWeightUnderRange(bool weightstate)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("重量不足，亮黄灯");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.UI_SCALE, TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.PCManual));
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        private void pcManualScale_EWeighingLight(PCManualScale.Common.WeighingLightSignalEnum weighingLightSignal)
        {
            try
            {
                // Maps the template's light enum onto the Common enum case by case. A value
                // outside these four cases leaves the current light unchanged.
                switch (weighingLightSignal)
                {
                    case PCManualScale.Common.WeighingLightSignalEnum.Green: MachineRealTime.weighingLightSignal = global::Common.WeighingLightSignalEnum.Green;
                        break;
                    case PCManualScale.Common.WeighingLightSignalEnum.Yellow: MachineRealTime.weighingLightSignal = global::Common.WeighingLightSignalEnum.Yellow;
                        break;
                    case PCManualScale.Common.WeighingLightSignalEnum.Red: MachineRealTime.weighingLightSignal = global::Common.WeighingLightSignalEnum.Red;
                        break;
                    case PCManualScale.Common.WeighingLightSignalEnum.Default: MachineRealTime.weighingLightSignal = global::Common.WeighingLightSignalEnum.Default;
                        break;
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        private void pcManualScale_EBatchMeasuringComplete(object obj)
        {
            try
            {
                // Forwards the completed-batch payload, which OnS_BatchMeasuringComplete ignores
                // when it is null.
                OnS_BatchMeasuringComplete(obj);

            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        private void pcManualScale_EWOBatch(string WorkOrderNo, int Batch)
        {
            try
            {
                // Mirrors the template's current order and batch into the same RealTimeValue
                // fields that OnS_WorkOrderStart sets.
                Common.SystemClass.RealTimeValue.CurrentWorkOrderNo = WorkOrderNo;
                Common.SystemClass.RealTimeValue.CurrentBatch = Batch;
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        private void pcManualScale_EWorkOrderEnd(object obj)
        {
            try
            {
                // Dispatcher.Invoke runs the reset on the WPF UI thread and blocks the raising
                // thread until it finishes, whichever thread raised the event.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MachineRealTime.Dispose();
                    pcManualScale.CurrentWorkOrder.listFormulaDetails.Clear();
                    MachineRealTime.ScanBarcode = "";
                }));
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        private bool pcManualScale_ECheckScaleBarcode(string MaterialNo, string Barcode)
        {
            // Stays false if anything throws, so the template sees a failed check rather than an
            // exception.
            bool isCheck = false;
            try
            {
                BarcodeModel materBarcode = new BarcodeModel();
                materBarcode.MaterialNo = MaterialNo;
                materBarcode.Barcode = Barcode;
                // Only the ExpirationDate and Rescan flags are copied from the settings; whether
                // the business check uses them is decided inside b_MainForm.CheckScaleBarcode.
                materBarcode.barcodeCheckModel = new ScanBarcodeCheckModel();
                materBarcode.barcodeCheckModel.ExpirationDate = msSystemSetting.ScanBarcodeCheck.ExpirationDate;
                materBarcode.barcodeCheckModel.Rescan = msSystemSetting.ScanBarcodeCheck.Rescan;
                isCheck = b_MainForm.CheckScaleBarcode(materBarcode);
                // Only a barcode that passed the check is shown in MachineRealTime.ScanBarcode.
                if (isCheck)
                    MachineRealTime.ScanBarcode = Barcode;
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
            return isCheck;
        }
        private void pcManualScale_EUpdateScaleBarcode(string MaterialNo, string Barcode)
        {
            try
            {
                BarcodeModel materBarcode = new BarcodeModel();
                materBarcode.MaterialNo = MaterialNo;
                materBarcode.Barcode = Barcode;
                // Persists the scanned barcode against the material number through b_MainForm.
                // Failures are logged and not reported back to the template.
                b_MainForm.UpdateScaleBarcode(materBarcode);
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        private void pcManualScale_EWeightConfirm(object obj)
        {
            try
            {
                // The payload is treated as an alarm code string. Codes other than the three below
                // are ignored.
                string code = obj.ToString();
                switch (code)
                {
                    case "A0073":
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // Each known code shows a modal WMsgBox on the UI thread, with text
                            // from the application resource keyed by the code, or built-in text
                            // when the resource is missing. Invoke plus ShowDialog keeps the
                            // raising thread waiting until the operator closes the box.
                            new WMsgBox("ALARM", Application.Current.TryFindResource(obj.ToString()) == null ? "磅秤连线异常" : string.Format(Application.Current.TryFindResource(obj.ToString()).ToString()), true).ShowDialog();
                        }));                       
                        break;
                    case "A0074":
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new WMsgBox("ALARM", Application.Current.TryFindResource(obj.ToString()) == null ? "重量不在范围内" : string.Format(Application.Current.TryFindResource(obj.ToString()).ToString()), true).ShowDialog();
                        }));                       
                        break;
                    case "A0075":
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new WMsgBox("ALARM", Application.Current.TryFindResource(obj.ToString()) == null ? "计量前未先归零" : string.Format(Application.Current.TryFindResource(obj.ToString()).ToString()), true).ShowDialog();
                        }));                       
                        break;
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        /// <summary>
        /// Resets in this order: clear MachineRealTime, queue a background write of Ready with an
        /// empty order number, clear the template's formula list on the UI thread, then tell the
        /// template to restart. The database write may finish after the template restart, because
        /// it is asynchronous.
        /// </summary>
        public void OnS_SystemRestart()
        {
            try
            {
                MachineRealTime.Dispose();
                UpdateWorkOrderState("", (int)WorkOrderStateEnum.Ready);
                if (pcManualScale != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        pcManualScale.CurrentWorkOrder.listFormulaDetails.Clear();
                    }));
                    pcManualScale.OnS_SystemRestart();
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }

        }
        public void OnS_WorkOrderStart()
        {
            try
            {
                // GetWorkOrder disposes and refills pcManualScale.CurrentWorkOrder, so the fields
                // read below come from the order just loaded.
                bool hasWorkOrder = GetWorkOrder();
                if (hasWorkOrder)
                {
                    Common.SystemClass.RealTimeValue.CurrentWorkOrderNo = pcManualScale.CurrentWorkOrder.WorkOrderNo;
                    Common.SystemClass.RealTimeValue.CurrentBatch = pcManualScale.CurrentWorkOrder.CurrentBatch;

                    arrLog = new ArrayList();
                    arrLog.Add("工单计量启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.UI_SCALE, TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.PCManual));
                    // Queues the InProduction state on a background worker. The template is
                    // started right away without waiting for that write to finish.
                    UpdateWorkOrderState(pcManualScale.CurrentWorkOrder.WorkOrderNo, (int)WorkOrderStateEnum.InProduction);
                    pcManualScale.OnS_WorkOrderStart();
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("无可计量工单");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.UI_SCALE, TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.PCManual));

                    // With no order to weigh, the template's SystemMetering flag is turned off.
                    pcManualScale.CurrentWorkOrder.SystemMetering = false;
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
        void OnS_BatchMeasuringComplete(object obj)
        {
            // A null payload is ignored, so no weighing record is written.
            if (obj != null)
                AddWeighingRecordandPrintBarcode(obj);
        }
        public void OnS_WorkOrderBatchUpdate(string WorkOrderNo, int Batch)
        {
            try
            {
                // Only the loaded order is affected; a batch update for any other order number is
                // ignored. Batch is the total copied into FinishBatch when records are saved, so
                // raising it here moves the batch at which the order is marked Complete.
                if (pcManualScale.CurrentWorkOrder.WorkOrderNo == WorkOrderNo)
                {
                    pcManualScale.CurrentWorkOrder.Batch = Batch;
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }


        /// <summary>
        /// 抓取工单
        /// </summary>
        protected bool GetWorkOrder()
        {
            // Returns true only when the first returned table yields at least one group of formula
            // rows.
            bool okFlag = false;
            try
            {
                // The current order is cleared before the query, so its previous data is gone even
                // when no new order is found.
                pcManualScale.CurrentWorkOrder.Dispose();

                // Asks the business layer for order rows, passing 0.
                DataSet ds = b_WorkOrder.GetWorkOrder(0);

                if (ds != null && ds.Tables.Count > 0)
                {
                    //把取得的数据转成List                            
                    List<FormulaDetailModel> lstFormulaDetails = chFormulaDetailModel.ConvertToList(ds.Tables[0]);
                    // Rows are grouped by every order-level field. Rows of one order that differ
                    // in any of these fields, such as CurrentBatch, would form separate groups.
                    // Only the first group is loaded below; the others are ignored.
                    var lstWorkOrders = lstFormulaDetails.GroupBy(w => new { w.WorkOrderNo, w.ProductNo, w.FormulaNo, w.Batch, w.IsJump, w.DenseRank, w.CurrentBatch, w.BU_Code }).ToList();
                    if (lstWorkOrders.Count > 0)
                    {
                        pcManualScale.CurrentWorkOrder.BU_Code = lstWorkOrders.FirstOrDefault().Key.BU_Code;
                        pcManualScale.CurrentWorkOrder.WorkOrderNo = lstWorkOrders.FirstOrDefault().Key.WorkOrderNo;
                        pcManualScale.CurrentWorkOrder.FormulaNo = lstWorkOrders.FirstOrDefault().Key.FormulaNo;
                        pcManualScale.CurrentWorkOrder.ProductNo = lstWorkOrders.FirstOrDefault().Key.ProductNo;
                        pcManualScale.CurrentWorkOrder.Batch = lstWorkOrders.FirstOrDefault().Key.Batch;
                        // Batch and FinishBatch both take the row's Batch value, while
                        // CurrentBatch is the batch being weighed. Completion later compares these
                        // two numbers.
                        pcManualScale.CurrentWorkOrder.FinishBatch = lstWorkOrders.FirstOrDefault().Key.Batch;
                        pcManualScale.CurrentWorkOrder.CurrentBatch = lstWorkOrders.FirstOrDefault().Key.CurrentBatch;
                        pcManualScale.CurrentWorkOrder.listFormulaDetails.Clear();
                        // The two separate orderby clauses become
                        // OrderBy(ConduitNo).OrderBy(MaterialNo). The second sort is stable and
                        // takes priority, so lines end up ordered by MaterialNo, with ConduitNo
                        // only breaking ties.
                        List<AutoScale.Model.FormulaDetailModel> sortedFormulaDetails = (from o in lstWorkOrders.FirstOrDefault() orderby o.ConduitNo orderby o.MaterialNo select o).ToList();
                                             
                        foreach (AutoScale.Model.FormulaDetailModel mo in sortedFormulaDetails)
                        {
                            //add list
                            PCManualScale.Model.FormulaDetailModel list = new PCManualScale.Model.FormulaDetailModel();
                            list.MaterialNo = mo.MaterialNo;
                            list.MaterialName = mo.MaterialName;
                            list.ConduitNo = mo.ConduitNo;
                            // Strips the "NO." prefix, so "NO.12" becomes "12". A blank conduit
                            // gives an empty bucket number.
                            list.BucketNo = string.IsNullOrWhiteSpace(mo.ConduitNo) ? "" : mo.ConduitNo.Replace("NO.", "");
                            list.SetValue = mo.SetValue;
                            list.Tolerance = mo.Tolerance;
                            // The upper limit is SetValue plus Tolerance. For example, SetValue
                            // 100 and Tolerance 5 give 105.
                            list.OverproofUp = mo.SetValue + mo.Tolerance;
                            // The lower limit is SetValue minus Tolerance, clamped at 0. SetValue
                            // 100 and Tolerance 5 give 95, while SetValue 3 and Tolerance 5 give 0
                            // before the next step.
                            list.OverproofDown = mo.SetValue - mo.Tolerance > 0 ? mo.SetValue - mo.Tolerance : 0;
                            // A lower limit of 0 is replaced by SetValue, so SetValue 3 and
                            // Tolerance 5 give a window of 3 to 8. A SetValue of exactly 5 with
                            // Tolerance 5 also gets a lower limit of 5.
                            if(list.OverproofDown == 0)
                                list.OverproofDown = list.SetValue;
                            list.MaterialMeteringState = MaterialMeasuringEnum.Idle;
                            // Uses the Mtd barcode-check flag. When checking is off, each line
                            // starts in the Finish scan state, so no scan is required before
                            // weighing.
                            list.BarcodeState = Mtd.BarcodeCheckModel.BarcodeCheck ? BarcodeScanEnum.Wait : BarcodeScanEnum.Finish;

                            pcManualScale.CurrentWorkOrder.listFormulaDetails.Add(list);

                        }
                        okFlag = true;
                    }
                    else
                    {
                        okFlag = false;
                    }
                }
                else
                {
                    okFlag = false;
                }
            }
            catch (Exception e)
            {
                // Returns false even if some header fields were already copied into
                // CurrentWorkOrder.
                Log.GetIns().WriteErrorLog(e, Log.LogType.UI);
                return false;
            }
            return okFlag;
        }

        /// <summary>
        /// 更新工单状态
        /// </summary>
        /// <param name="strWorkOrderNo"></param>
        /// <param name="OrderState">0-锁定;1-可计量;2-计量中</param>
        protected void UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            // The database write runs on a BackgroundWorker. EWorkOrderChange is raised in the
            // completion handler even when the write threw, because DoWork catches and only logs
            // the error.
            try
            {
                BackgroundWorker bkDataUpdate = new BackgroundWorker();
                bkDataUpdate.DoWork += (send, args) =>
                {
                    try
                    {
                        b_WorkOrder.UpdateWorkOrderState(strWorkOrderNo, OrderState);
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, Log.LogType.PLC);
                    }
                };
                bkDataUpdate.RunWorkerCompleted += (send, args) =>
                {
                    if (EWorkOrderChange != null)
                        EWorkOrderChange(strWorkOrderNo);
                    bkDataUpdate.Dispose();
                };
                bkDataUpdate.RunWorkerAsync();
                
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 写入称量记录表            
        /// </summary>
        protected void AddWeighingRecordandPrintBarcode(object obj)
        {
            // The record is built and saved on a BackgroundWorker. workOrderCompletionBarcodeModel
            // is created outside it so that both DoWork and RunWorkerCompleted use the same
            // instance.
            try
            {
                WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                using (BackgroundWorker bkDataUpdate = new BackgroundWorker())
                {
                    bkDataUpdate.DoWork += (send, args) =>
                    {
                        try
                        {
                            //1.新增称量记录
                            PModel.WorkOrderModel workOrder = new PModel.WorkOrderModel();
                            if (obj != null)
                                workOrder = (PModel.WorkOrderModel)obj;
                            arrLog.Clear();
                            arrLog.Add("保存称量记录");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.UI_SCALE, TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.PCManual));

                            workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();

                            workOrderCompletionBarcodeModel.WorkOrderNo = workOrder.WorkOrderNo;
                            workOrderCompletionBarcodeModel.FormulaCode = workOrder.FormulaNo;
                            workOrderCompletionBarcodeModel.ProductNo = workOrder.ProductNo;
                            // Batch holds the batch just weighed (CurrentBatch) and FinishBatch
                            // holds the order's total (Batch). RunWorkerCompleted compares the
                            // two.
                            workOrderCompletionBarcodeModel.Batch = workOrder.CurrentBatch;
                            workOrderCompletionBarcodeModel.FinishBatch = workOrder.Batch;
                            workOrderCompletionBarcodeModel.OperatorID = UserAuthority.Common.Mtd.UserName;

                            // Outside the 2D-barcode factory, the barcode is composed from the
                            // printer's field definitions. The 2D factory, like any failure during
                            // composition, uses the order number followed by the machine ID and a
                            // four-digit batch. For example, order "A1", machine 7 and batch 3
                            // give "A170003".
                            if (Mtd.FactoryCode.ToUpper() != Mtd.FactoryCode2DBarcode)
                            {
                            #region 条码更新
                            try
                            {
                                if (barcodePrinter != null)
                                {
                                    if (barcodePrinter.printService.printCodeTypes != null)
                                    {
                                        if (barcodePrinter.printService.printCodeTypes.Count > 0)
                                        {
                                            // Visits valid fields other than TimeCode in Order.
                                            // Each case writes Text into the printer's own field
                                            // objects, so a field type without a case keeps
                                            // whatever Text it already had.
                                            foreach (PrintCodeType data in barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type != "TimeCode" && ww.ValidFlag).OrderBy(order => order.Order))
                                            {
                                                switch (data.Type)
                                                {
                                                    case "FactoryCode":
                                                        if (data.ValidFlag)
                                                        {
                                                            // The factory field takes Mtd.BU_Code with no
                                                            // padding or truncation.
                                                            data.Text = Mtd.BU_Code;
                                                        }
                                                        break;
                                                    case "MachineCode":
                                                        if (data.ValidFlag)
                                                        {
                                                            PrintCodeType prinInfo = data;
                                                            // The machine ID is cut or zero-padded on the left
                                                            // to the field length. With Length 3, ID 7 gives
                                                            // "007" and ID 12345 gives "123".
                                                            string machineno = Mtd.MachineID.ToString().Length > data.Length
                                                                ? Mtd.MachineID.ToString().Substring(0, data.Length)
                                                                : Mtd.MachineID.ToString().PadLeft(data.Length, '0');
                                                            prinInfo.Text = machineno;
                                                        }
                                                        break;
                                                    case "FormulaCode":
                                                        if (data.ValidFlag)
                                                        {
                                                            PrintCodeType prinInfo = data;
                                                            // A blank formula code becomes Length zeros and a
                                                            // longer one is truncated. A shorter one is kept as
                                                            // is, without the zero padding the product code
                                                            // gets.
                                                            string formulaCode = string.IsNullOrWhiteSpace(workOrderCompletionBarcodeModel.FormulaCode)
                                                                                    ? "0".PadLeft(data.Length, '0')
                                                                                    : workOrderCompletionBarcodeModel.FormulaCode.ToString().Length > data.Length
                                                                                        ? workOrderCompletionBarcodeModel.FormulaCode.ToString().Substring(0, data.Length)
                                                                                        : workOrderCompletionBarcodeModel.FormulaCode.ToString();
                                                            prinInfo.Text = formulaCode;
                                                        }
                                                        break;
                                                    case "ProductCode":
                                                        if (data.ValidFlag)
                                                        {
                                                            PrintCodeType prinInfo = data;
                                                            // A blank product number becomes Length zeros, a
                                                            // longer one is truncated, and a shorter one is
                                                            // zero-padded on the left. With Length 6, "123"
                                                            // gives "000123".
                                                            string productcode = string.IsNullOrWhiteSpace(workOrderCompletionBarcodeModel.ProductNo)
                                                                                    ? "0".PadLeft(data.Length, '0')
                                                                                    : workOrderCompletionBarcodeModel.ProductNo.ToString().Length > data.Length
                                                                                        ? workOrderCompletionBarcodeModel.ProductNo.ToString().Substring(0, data.Length)
                                                                                        : workOrderCompletionBarcodeModel.ProductNo.ToString().PadLeft(data.Length, '0');
                                                            prinInfo.Text = productcode;
                                                        }
                                                        break;
                                                    case "OperatorCode":
                                                        if (data.ValidFlag)
                                                        {
                                                            PrintCodeType prinInfo = data;
                                                            // The operator name is truncated to Length, or left
                                                            // empty when blank; a shorter name is not padded.
                                                            string productcode = string.IsNullOrWhiteSpace(UserAuthority.Common.Mtd.UserName)
                                                                                    ? ""
                                                                                    : UserAuthority.Common.Mtd.UserName.Length > data.Length
                                                                                        ? UserAuthority.Common.Mtd.UserName.Substring(0, data.Length)
                                                                                        : UserAuthority.Common.Mtd.UserName;
                                                            prinInfo.Text = productcode;
                                                        }
                                                        break;
                                                    case "WeightCode":
                                                        if (data.ValidFlag)
                                                        {
                                                            // Sums ActualValue divided by Mtd.Multiple, scales
                                                            // by 10000 and rounds up. With values 12345 and 6789
                                                            // and Multiple 1000: 12.345 + 6.789 = 19.134, giving
                                                            // 191340, which becomes "00191340" for Length 8. A
                                                            // number longer than Length keeps its leading
                                                            // digits.
                                                            int weight = (int)Math.Ceiling(workOrder.listFormulaDetails.Sum(av => (double)((decimal)av.ActualValue / Mtd.Multiple)) * 10000);
                                                            data.Text = weight.ToString().Length <= data.Length ? weight.ToString().PadLeft(data.Length, '0') : weight.ToString().Substring(0, data.Length);
                                                        }
                                                        break;
                                                }

                                            }
                                            // The lookup key joins the Text of valid,
                                            // barcode-flagged fields other than TimeCode in Order.
                                            // It is sent with the time format to GetPrintBarcode,
                                            // whose first row supplies headTime and serialnumber.
                                            string ing = string.Join("", barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type != "TimeCode" && ww.ValidFlag && ww.BarcodeFlag).OrderBy(order => order.Order).Select(bt => bt.Text).ToList());
                                            // "YYMMDD" is used only when the printer defines no
                                            // TimeCode field.
                                            string format = "YYMMDD";
                                            PrintCodeType time = barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type == "TimeCode").FirstOrDefault();
                                            if (time != null)
                                            {
                                                format = time.Format;
                                            }
                                            DataSet barcodetime = b_WeighingRecord.GetPrintBarcode(format, ing);
                                            PrintCodeType serialnumber = barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type == "SerialNumber").FirstOrDefault();
                                            // When the query returns no row, the time and serial
                                            // fields keep the Text they had from the previous
                                            // batch.
                                            if (barcodetime.Tables[0].Rows.Count > 0)
                                            {
                                                if (time != null)
                                                {
                                                    time.Text = barcodetime.Tables[0].Rows[0]["headTime"].ToString();
                                                }
                                                if (serialnumber != null)
                                                {
                                                    // The serial number is zero-padded on the left to
                                                    // its field length. With Length 4, serial 5 gives
                                                    // "0005".
                                                    serialnumber.Text = barcodetime.Tables[0].Rows[0]["serialnumber"].ToString().PadLeft(serialnumber.Length, '0');
                                                }
                                            }

                                            // The final barcode joins every valid field, including
                                            // TimeCode and fields without BarcodeFlag, in Order.
                                            // It can therefore be longer than the key used for the
                                            // serial lookup.
                                            workOrderCompletionBarcodeModel.Barcode = string.Join("", barcodePrinter.printService.printCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order).Select(barcode => barcode.Text).ToList());
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Log.GetIns().WriteErrorLog(e, Log.LogType.UI);
                                // Any exception while composing falls back to order number plus
                                // machine ID plus four-digit batch, as in the 2D-factory branch.
                                workOrderCompletionBarcodeModel.Barcode = workOrderCompletionBarcodeModel.WorkOrderNo + Mtd.MachineID.ToString() + workOrderCompletionBarcodeModel.Batch.ToString("0000");
                            }
                            #endregion
                            }
                            else
                                workOrderCompletionBarcodeModel.Barcode = workOrderCompletionBarcodeModel.WorkOrderNo + Mtd.MachineID.ToString() + workOrderCompletionBarcodeModel.Batch.ToString("0000");
                          
                            #region 取得称量记录资料
                            // One record per formula line, all tagged with the batch just weighed.
                            // WeighingValue converts the raw reading, so ActualValue 12345 with
                            // Multiple 1000 is stored as 12.345.
                            foreach (PModel.FormulaDetailModel dr in workOrder.listFormulaDetails)
                            {
                                WeighingRecordModel listWeighingRecordModels = new WeighingRecordModel();
                                listWeighingRecordModels.Batch = workOrderCompletionBarcodeModel.Batch;
                                listWeighingRecordModels.MaterialNo = dr.MaterialNo;
                                listWeighingRecordModels.MaterialName = dr.MaterialName;
                                listWeighingRecordModels.ChannelNo = dr.ConduitNo;
                                listWeighingRecordModels.SetValue = dr.SetValue;

                                listWeighingRecordModels.WeighingValue = (decimal)dr.ActualValue / Mtd.Multiple;
                                listWeighingRecordModels.Barcode = dr.Barcode;

                                workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(listWeighingRecordModels);                                
                            }
                            #endregion

                            // The weighing records are always saved. Barcode rows are added only
                            // when the Mtd barcode check is enabled.
                            b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel);
                            if(Mtd.BarcodeCheckModel.BarcodeCheck)
                                b_WeighingRecord.AddWeighingRecordBarcode(workOrderCompletionBarcodeModel);

                            arrLog.Clear();
                            arrLog.Add(string.Format("打印条码:{0}",workOrderCompletionBarcodeModel.Barcode));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.UI_SCALE, TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.PCManual));

                           // BatchWeight sums the converted values and multiplies back by
                           // Multiple, returning to raw reading units: 12.345 + 6.789 = 19.134,
                           // times 1000, gives 19134.
                           double BatchWeight = workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : (double)workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue);
                           BatchWeight = BatchWeight * (double)Mtd.Multiple;
                           workOrderCompletionBarcodeModel.BatchWeight = BatchWeight;                             

                            //2.0封装方式
                            if (barcodePrinter != null && Mtd.PrintBarcode)
                                barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel);                           
                        }
                        catch (Exception e)
                        {
                            // A failure here is logged, but RunWorkerCompleted still runs and
                            // still raises EWorkOrderChange.
                            Log.GetIns().WriteErrorLog(e, Log.LogType.PLC);
                        }

                    };
                    bkDataUpdate.RunWorkerCompleted += (send, args) =>
                    {

                        // The order is complete when the batch just weighed equals the total. For
                        // example, batch 5 of 5 writes Complete. Because isComplete is set just
                        // before, the ternary inside this branch always picks Complete.
                        if (workOrderCompletionBarcodeModel.FinishBatch == workOrderCompletionBarcodeModel.Batch)
                        {
                            workOrderCompletionBarcodeModel.isComplete = true;
                            bool updateSt = b_WorkOrder.UpdateWorkOrderState(workOrderCompletionBarcodeModel.WorkOrderNo, workOrderCompletionBarcodeModel.isComplete ? (int)WorkOrderStateEnum.Complete : (int)WorkOrderStateEnum.Ready);
                        }
                        // Raised after every batch, so listeners can refresh progress as well as
                        // completion.
                        if (EWorkOrderChange != null)
                            EWorkOrderChange(workOrderCompletionBarcodeModel.WorkOrderNo);
                        bkDataUpdate.Dispose();
                    };

                    bkDataUpdate.RunWorkerAsync();
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 半半自动称量 - 人工扫繁星1.0码
        /// </summary>    
        public void ManualBarcode_DataReceived(string data)
        {
            try
            {
                // A barcode typed by hand is passed to the template's netBarcode_DataReceived with
                // a null sender, the same entry point the scanner uses. It is ignored until the
                // template exists.
                if (pcManualScale != null)
                {
                    pcManualScale.netBarcode_DataReceived(null, data);
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, Log.LogType.UI);
            }
        }
    }
}
