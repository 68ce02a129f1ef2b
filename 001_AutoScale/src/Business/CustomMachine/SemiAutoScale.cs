/*
 * Drives a semi-automatic weighing machine by joining a platform scale with one device link chosen
 * by Mtd.CommType. It loads the pending work order from the database and weighs it material by
 * material and batch by batch. Device events arrive through the saScale_ handlers, which update
 * the notify objects and advance the Waiting, Measuring and MeasurementComplete states kept in
 * CurrentWorkOrder. Most steps write a system status flag, and the device's acknowledgement in
 * OsS_SystemStatusFlagComplete starts the next action. Database writes, stock reloads and barcode
 * printing run on BackgroundWorker threads, and EWorkOrderChange reports work order changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using AutoScale.BarcodePrint;
using AutoScale.BarcodePrint.SystemClass;
using AutoScale.Business.Common;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Business.CustomModel;
using AutoScale.Business.CustomScale;
using AutoScale.Business.PropertyUI;
using AutoScale.Forms;
using AutoScale.Model;
using VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;
using AutoScale.Model.XML;
using Common;
using AutoScale.BLL;
using AutoScale.BLL.Forms;
using Mtd = Common.Mtd;
using LogType = Common.Log.LogType;

namespace AutoScale.Business.CustomMachine
{
    /// <summary>
    /// One instance serves one machine. The constructor wires every event and starts the first
    /// reset, so there is no separate start-up call. The public OnS_ methods are the commands a
    /// caller issues, while the saScale_ and scale_ handlers react to device and scale events.
    /// </summary>
    public class SemiAutoScale
    {
        /// <summary>
        /// Signature of EWorkOrderChange. The argument is the affected work order number, or an
        /// empty string after a system reset.
        /// </summary>
        public delegate void WorkOrderChangeEventArgs(string workOrderNo);
        /// <summary>
        /// Raised after UpdateWorkOrderState writes a state, after AddWeighingRecordandPrintBarcode
        /// saves a batch, and directly at the end of a system reset. In the first two cases it is
        /// raised from RunWorkerCompleted, so a subscriber runs on the thread that started the
        /// worker when that thread has a synchronization context.
        /// </summary>
        public event WorkOrderChangeEventArgs EWorkOrderChange;

        #region ManualScale

        #region Init
        /// <summary>
        /// Data access objects: b_WorkOrder loads the pending order and writes its state, and
        /// b_WeighingRecord stores weighings and returns the time head and serial number used in
        /// barcodes.
        /// </summary>
        BLL.Forms.B_WorkOrder b_WorkOrder = new BLL.Forms.B_WorkOrder();
        BLL.Forms.B_WeighingRecord b_WeighingRecord = new BLL.Forms.B_WeighingRecord();
        BLL.B_MainForm b_MainForm = new BLL.B_MainForm();

        /// <summary>
        /// Writes alarm rows for AddAlarm.
        /// </summary>
        BLL.Forms.B_Alarm b_alarm = new BLL.Forms.B_Alarm();

        /// <summary>
        /// Scratch list handed to the readme log. Most methods replace or clear it before adding
        /// one message, so its content matters only until the next log call.
        /// </summary>
        public ArrayList arrLog;
        /// <summary>
        /// The last flag the device acknowledged, cast in OsS_SystemStatusFlagComplete from the raw
        /// int it reported.
        /// </summary>
        SystemStatusFlagEnum SystemStatusFlag;
        /// <summary>
        /// True from OnS_SystemRestart until the device reports the reset in saScale_ESystemReset.
        /// While it is set, OnS_WorkOrderStartComplete ignores a start acknowledgement.
        /// </summary>
        private bool isSystemRestart = false;

        /// <summary>
        /// bmb supplies bucket quantities for GetBucketStock, and bBucketStockAdjust supplies
        /// material stock for GetMaterialStock.
        /// </summary>
        BLL.Forms.B_MaterialAndBucket bmb = new BLL.Forms.B_MaterialAndBucket();
        BLL.Forms.B_BucketStockAdjust bBucketStockAdjust = new BLL.Forms.B_BucketStockAdjust();

        /// <summary>
        /// Maps the rows of the work order query onto FormulaDetailModel objects in GetWorkOrder.
        /// </summary>
        ConvertHelper<FormulaDetailModel> chFormulaDetailModel = new ConvertHelper<FormulaDetailModel>();

        /// <summary>
        /// Label printer, set up in the constructor according to the factory code.
        /// AddWeighingRecordandPrintBarcode reads its code segments and prints through it.
        /// </summary>
        private Printer barcodePrinter;

        /// <summary>
        /// Kept after OnS_ShowSystemConfig so parameter readings from the device can be pushed into
        /// the form. It is null until that form is first shown.
        /// </summary>
        private frm_SystemConfig frmSystemConfig;

        /// <summary>
        /// Platform scale. Its weight, connection, range and upload events drive the weighing of a
        /// single batch, which ScaleWeighingStart begins and ScaleWeighingStop ends.
        /// </summary>
        private Scale scale;

        /// <summary>
        /// Device link for CommType 0. At most one of saScale, mtbsScale and opcScale is created,
        /// and the dispatchers try saScale first, then mtbsScale, then opcScale.
        /// </summary>
        private SemiScale saScale;

        /// <summary>
        /// Device link for CommType 2.
        /// </summary>
        private Melvirix.MicroScale.Business.CustomScale.SemiScale mtbsScale;

        /// <summary>
        /// Device link for CommType 1.
        /// </summary>
        private OPC.MicroScale.Business.CustomScale.SemiScale opcScale;

        /// <summary>
        /// Bucket barcode check. It is created only when Mtd.FoolProofing is set, so each use
        /// checks it for null.
        /// </summary>
        private BarcodeScanning barcodeScanning;

        /// <summary>
        /// Builds all state first and starts the device link last, so handlers that fire during
        /// start-up find their objects. If any step throws, the error is logged and the later steps
        /// are skipped, leaving a partly built instance.
        /// </summary>
        public SemiAutoScale(ScaleModel scaleModel)
        {
            try
            {
                // Clearing the three links makes the null checks in every dispatcher pick only the
                // link that InitLoadSAScale creates.
                saScale = null;
                mtbsScale = null;
                opcScale = null;

                arrLog = new ArrayList();
                // When the upper-cased factory code equals Mtd.FactoryCode2DBarcode, the printer
                // is set up under the 2D barcode template name; otherwise it uses the plain one.
                if (Mtd.FactoryCode.ToUpper() == Mtd.FactoryCode2DBarcode)
                    barcodePrinter = new Printer("Scale012DBarcode");
                else
                    barcodePrinter = new Printer("Scale01");

                // The notify objects must exist before the scale and device link are hooked up,
                // because their handlers write into them as soon as events arrive.
                MachineRealTime = new MachineNotify();
                TanksRealTime = new TanksNotify();
                WoBatchsRealTime = new WoBatchsNotify();
                AlarmRealTime = new AlarmNotify();
                // Alarms raised by AlarmRealTime are stored in the database through AddAlarm.
                AlarmRealTime.ScaleAlarmEvent += new AlarmNotify.ScaleAlarmEventArgs(AlarmRealTime_ScaleAlarmEvent);
                PCAlarmRealTime = new PCAlarmNotify();

                // CurrentWorkOrder is created once here and later reset through Dispose rather
                // than replaced.
                CurrentWorkOrder = new MWorkOrderModel();
                MStationsRealTime = new MStationsNotify();

                // The scanner receives TanksRealTime, so it must be created after it. Its
                // completion events reload stock and signal the device.
                if (Mtd.FoolProofing)
                {

                    barcodeScanning = new BarcodeScanning(TanksRealTime);
                    barcodeScanning.AddBarcodeComplete += new BarcodeScanning.ScanBarcodeCompleteEventArgs2(BarcodeScanning_AddBarcodeComplete);
                    barcodeScanning.ScanBarcodeComplete += new BarcodeScanning.ScanBarcodeCompleteEventArgs(BarcodeScanning_ScanBarcodeComplete);
                }

                // InitLoadScale runs before InitLoadSAScale because the latter ends with
                // OnS_SystemRestart, which writes to arrLog and CurrentWorkOrder and starts device
                // traffic.
                InitLoadScale(scaleModel);
                InitLoadSAScale();

                // Each of these four loads starts its own BackgroundWorker and returns at once.
                // The constructor therefore finishes before tank materials, scale parameters and
                // stock figures are filled in.
                GetMaterialTank();
                GetScaleWeighingParams();
                GetBucketStock(true);
                GetMaterialStock();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Log category for scanning messages, kept apart from the hardware running log.
        /// </summary>
        private string bLogName = "BarcodeScanning";
        #endregion

        #region GetMaterialTank
        /// <summary>
        /// Sets the MaterialNo of each tank from the bucket info table on a worker thread. Each
        /// row's BucketNo is converted to an int and formatted to two digits to find the property
        /// by name, so BucketNo 3 selects TankNotify_NO_03. Rows with no matching property are
        /// skipped.
        /// </summary>
        public void GetMaterialTank()
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += delegate(object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // Any failure, such as a BucketNo that is not a number, is logged inside
                        // the worker and stops the remaining rows.
                        DataTable dt = new BLL.Forms.B_ManualScale().GetBucketsInfo();
                        foreach (DataRow row in dt.Rows)
                        {
                            Type p2Type = TanksRealTime.GetType();
                            PropertyInfo pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("TankNotify_NO_{0:00}", Convert.ToInt32(row["BucketNo"].ToString())));
                            if (pInfo != null)
                            {
                                object value = pInfo.GetValue(TanksRealTime, null);
                                TankNotify TanksRealTime_NO_01 = (TankNotify)value;
                                // An empty cell yields DBNull rather than null, and DBNull also
                                // converts to an empty string.
                                TanksRealTime_NO_01.MaterialNo = row["PartNo"] == null ? "" : row["PartNo"].ToString();
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
                    }
                };
                // The worker disposes itself when it finishes. Nothing waits for it, so callers
                // cannot tell when the data is in place.
                bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                {
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Reloads the manual scale parameters into RealTimeValue.manualScaleParams on a worker
        /// thread. It then passes the zero limits, stability counts and manual tare flag to the
        /// scale. The config form's ModifySystemConfig is also wired here, so saved settings reach
        /// the scale without a restart.
        /// </summary>
        public void GetScaleWeighingParams()
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += delegate(object send, DoWorkEventArgs args)
                {
                    try
                    {
                        RealTimeValue.manualScaleParams.GetMSWeightParams();
                        // If InitLoadScale failed, scale stays null and only the parameters are
                        // reloaded.
                        if (scale != null)
                        {
                            // Convert.ToDecimal throws on a value that is not numeric. The catch
                            // below then leaves the scale with its previous parameters.
                            scale.SetScaleWeighingParam(
                                Convert.ToDecimal(RealTimeValue.manualScaleParams.ZeroUpperlimit),
                                Convert.ToDecimal(RealTimeValue.manualScaleParams.ZeroLowerlimit),
                                Convert.ToDecimal(RealTimeValue.manualScaleParams.ZeroStableTimes),
                                Convert.ToDecimal(RealTimeValue.manualScaleParams.WeightStableTimes),
                                RealTimeValue.manualScaleParams.IsManualTare
                                );
                        }
                    }
                    catch (Exception er)
                    {
                        Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
                    }
                };
                bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                {
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
        #endregion

        #region Scale
        /// <summary>
        /// Notify objects holding the live machine, tank, batch, alarm and station state. The
        /// handlers in this class write into them rather than returning values.
        /// </summary>
        public MachineNotify MachineRealTime { get; set; }
        public TanksNotify TanksRealTime { get; set; }
        public WoBatchsNotify WoBatchsRealTime { get; set; }
        public AlarmNotify AlarmRealTime { get; set; }
        public PCAlarmNotify PCAlarmRealTime { get; set; }
        /// <summary>
        /// The order being weighed. GetWorkOrder fills it, and its listBucketFormulas, with each
        /// formula's listWOBatchs, hold the weighing state that the handlers advance.
        /// </summary>
        public MWorkOrderModel CurrentWorkOrder { get; set; }
        public MStationsNotify MStationsRealTime { get; set; }

        /// <summary>
        /// Creates the platform scale for the given model and subscribes seven handlers to it.
        /// These handlers log, update MachineRealTime or CurrentWorkOrder, and forward range
        /// changes to the device's weighing light.
        /// </summary>
        public void InitLoadScale(ScaleModel scaleModel)
        {
            try
            {
                scale = new Scale(scaleModel);
                scale.ERealState += new Scale.ScaleStateEventArgs(scale_ERealState);
                scale.ERealWeight += new Scale.ScaleWeightValueEventArgs(scale_ERealWeight);
                scale.EZeroingCompleted += new Scale.ScaleStateEventArgs(scale_EZeroingCompleted);
                scale.EWeightInRange += new Scale.ScaleStateEventArgs(scale_EWeightInRange);
                scale.EWeightOverRange += new Scale.ScaleStateEventArgs(scale_EWeightOverRange);
                scale.EWeightUnderRange += new Scale.ScaleStateEventArgs(scale_EWeightUnderRange);
                scale.EWeightUpLoadCompleted += new Scale.ScaleWeightValueEventArgs(scale_EWeightUpLoadCompleted);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }

        }

        /// <summary>
        /// Mirrors the scale's connection state. OnS_EWeightConfirm refuses a confirmation while
        /// this is false.
        /// </summary>
        public void scale_ERealState(bool value)
        {
            try
            {
                MachineRealTime.ScaleState = value;
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
        /// <summary>
        /// Keeps the live weight that OnS_EWeightConfirm checks against the material's limits.
        /// </summary>
        public void scale_ERealWeight(decimal value)
        {
            try
            {
                CurrentWorkOrder.RealTimeWeight = value;
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Only logs the zero check result reported when a weighing starts. The weighing flow does
        /// not branch on it here.
        /// </summary>
        public void scale_EZeroingCompleted(bool zerostate)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("计量开始，零点判断结果-" + (zerostate == true ? "true" : "false"));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// The three range handlers turn the scale's verdict into the weighing light on the device:
        /// In for inside the range, Out for over and Under for under. Each writes to whichever link
        /// exists, tried in the order saScale, mtbsScale, opcScale.
        /// </summary>
        public void scale_EWeightInRange(bool weightstate)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("重量正常，亮绿灯");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                if (saScale != null)
                    saScale.WriteWeighingLightSignal(WeighingLightSignalEnum.In);
                else if (mtbsScale != null)
                    mtbsScale.WriteWeighingLightSignal(WeighingLightSignalEnum.In);
                else if (opcScale != null)
                    opcScale.WriteWeighingLightSignal(WeighingLightSignalEnum.In);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Same as the in-range handler, with the Out signal.
        /// </summary>
        public void scale_EWeightOverRange(bool weightstate)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("重量超重，亮红灯");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                if (saScale != null)
                    saScale.WriteWeighingLightSignal(WeighingLightSignalEnum.Out);
                else if (mtbsScale != null)
                    mtbsScale.WriteWeighingLightSignal(WeighingLightSignalEnum.Out);
                else if (opcScale != null)
                    opcScale.WriteWeighingLightSignal(WeighingLightSignalEnum.Out);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Same as the in-range handler, with the Under signal.
        /// </summary>
        public void scale_EWeightUnderRange(bool weightstate)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("重量不足，亮黄灯");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                if (saScale != null)
                    saScale.WriteWeighingLightSignal(WeighingLightSignalEnum.Under);
                else if (mtbsScale != null)
                    mtbsScale.WriteWeighingLightSignal(WeighingLightSignalEnum.Under);
                else if (opcScale != null)
                    opcScale.WriteWeighingLightSignal(WeighingLightSignalEnum.Under);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// The scale has reported the final weight of the current batch. The weight is logged
        /// first, and the weighing flow continues in OnS_WeightUpLoadCompleted.
        /// </summary>
        public void scale_EWeightUpLoadCompleted(decimal weight)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取台秤上报重量：" + weight);
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                OnS_WeightUpLoadCompleted(weight);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Sets the MaterialStock of each tank from the stock table on a worker thread. BucketNo is
        /// used as text with each dot turned into an underscore, and {0:00} has no effect on a
        /// string argument. So a BucketNo of "NO.03" looks up TankNotify_NO_03. The property must
        /// also be of type TankNotify.
        /// </summary>
        public void GetMaterialStock()
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            DataTable dataTable = bBucketStockAdjust.GetMaterialStock();
                            foreach (DataRow row in dataTable.Rows)
                            {
                                Type p2Type = TanksRealTime.GetType();
                                PropertyInfo pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("TankNotify_{0:00}", row["BucketNo"].ToString().Replace('.', '_')));
                                if (pInfo != null && pInfo.PropertyType.Name == "TankNotify")
                                {
                                    object value = pInfo.GetValue(TanksRealTime, null);
                                    TankNotify TanksRealTime_NO_01 = (TankNotify)value;
                                    // Tanks numbered above Mtd.MachineType keep their old stock.
                                    // Qty is parsed as a double and then converted, so an empty or
                                    // non-numeric cell throws and ends the loop for the remaining
                                    // rows.
                                    if (!(TanksRealTime_NO_01.BucketNo > Mtd.MachineType))
                                        TanksRealTime_NO_01.MaterialStock = Convert.ToDecimal(double.Parse(row["Qty"].ToString()));
                                }
                            }
                        }
                        catch (Exception er)
                        {
                            Log.GetIns().WriteErrorLog(er, LogType.NoteLog);
                        }
                    };
                    bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
        #endregion

        #region SAScale
        /// <summary>
        /// 获取料桶称量总差异
        /// </summary>
        public void GetBucketStock(bool isInitLoad = false)
        {
            // Reloads bucket quantities on a worker thread and sets the BucketStock and LowLevel
            // flag of each tank, looking tanks up by name as in GetMaterialStock. It runs at
            // start-up, after each real-time weighing record is stored, and after a barcode is
            // bound to a bucket.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Only the first table of the returned set is read.
                            DataSet dsMW = bmb.GetBucketsQty();  //dt包含总量和料桶信息
                            bool blHighLevelHasErr = false;
                            foreach (DataRow row in dsMW.Tables[0].Rows)
                            {
                                Type p2Type = TanksRealTime.GetType();
                                
                                PropertyInfo pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("TankNotify_{0:00}", row["BucketNo"].ToString().Replace('.', '_')));
                                if (pInfo != null && pInfo.PropertyType.Name == "TankNotify")
                                {
                                    object value = pInfo.GetValue(TanksRealTime, null);
                                    TankNotify TanksRealTime_NO_01 = (TankNotify)value;
                                    if (!(TanksRealTime_NO_01.BucketNo > Mtd.MachineType))
                                    {
                                        TanksRealTime_NO_01.BucketStock = Convert.ToDecimal(double.Parse(row["Qty"].ToString()));
                                        // The gauge value is multiplied by 1000 before the
                                        // comparison. A gauge of 2 gives a threshold of 2000, so a
                                        // Qty of 1500 sets LowLevel and a Qty of exactly 2000 does
                                        // not.
                                        TanksRealTime_NO_01.LowLevel = (Mtd.BucketLowGaugeValue * 1000) > Convert.ToDecimal(double.Parse(row["Qty"].ToString()));
                                        blHighLevelHasErr = blHighLevelHasErr || TanksRealTime_NO_01.LowLevel;
                                    }
                                }
                            }
                         
                        }
                        catch (Exception er)
                        {
                            Log.GetIns().WriteErrorLog(er, LogType.NoteLog);
                        }
                    };
                    bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
        /// <summary>
        /// Creates the device link named by Mtd.CommType and subscribes the shared handlers, so the
        /// rest of the class treats all links alike. A CommType other than 0, 1 or 2 leaves all
        /// three links null, and every dispatcher then does nothing. OnS_SystemRestart runs in
        /// every case to begin the reset handshake.
        /// </summary>
        public void InitLoadSAScale()
        {
            try
            {
                // CommType selects the link. 0 is the SemiScale link, 1 is OPC and 2 is the
                // Melvirix link. Exactly one of saScale, opcScale or mtbsScale is set, and every
                // dispatcher below tries them in that order.
                if (Mtd.CommType == 0)
                {
                    saScale = new SemiScale();
                    saScale.EConnectionRealTime += new SemiScale.RealTimeStateEventArgs(saScale_EConnectionRealTime);
                    saScale.ESystemReset += new SemiScale.SystemResetEventArgs(saScale_ESystemReset);
                    saScale.EPCPause += new SemiScale.PCPauseEventArgs(saScale_EPCPause);
                    saScale.EAlarmRealTime += new SemiScale.RealTimeValueEventArgs(saScale_EAlarmRealTime);
                    saScale.EPCControlRealTime += new SemiScale.RealTimeValueEventArgs(saScale_EPCControlRealTime);
                    saScale.EPCAlarmRealTime += new SemiScale.RealTimeValueEventArgs(saScale_EPCAlarmRealTime);

                    // Device acknowledgements. Each of these handlers continues the weighing flow
                    // once the device confirms a command sent earlier.
                    saScale.EWOMeteringStartComplete += new SemiScale.DeviceActionEventArgs(saScale_EWOMeteringStartComplete);
                    saScale.EFormulaDownloadComplete += new SemiScale.DeviceActionEventArgs(saScale_EFormulaDownloadComplete);
                    saScale.ESystemStatusFlag += new SemiScale.SystemStatusFlagEventArgs(saScale_ESystemStatusFlag);
                    saScale.EWeighingLight += new SemiScale.WeighingLightEventArgs(saScale_EWeighingLight);
                    saScale.EWeightConfirm += new SemiScale.WeightConfirmEventArgs(saScale_EWeightConfirm);
                    saScale.EBatchStationRotate += new SemiScale.BatchStationRotateEventArgs(saScale_EBatchStationRotate);
                    saScale.EMStationCloseDoor += new SemiScale.BatchStationRotateEventArgs(saScale_EMaterialStationCloseDoor);

                    // Station readings and write acknowledgements. The two write handlers are
                    // empty virtual hooks.
                    saScale.EMStationParamRead += new SemiScale.MStationReadEventArgs(saScale_EMStationParamRead);
                    saScale.EMStationParamWrite += new SemiScale.MStationWriteEventArgs(saScale_EMStationParamWrite);
                    saScale.EMStationPositWrite += new SemiScale.MStationWriteEventArgs(saScale_EMStationPositWrite);


                    // After a save is acknowledged, the handler requests the same setting group
                    // again. Readings of system parameters go to the config form.
                    saScale.ESaveParameterComplete += new SemiScale.SaveParameterActionEventArgs(saScale_ESaveParameterComplete);

                    saScale.EGetDoubleParameterComplete += new SemiScale.GetDoubleValueEventArgs(saScale_EGetDoubleParameterComplete);


                }
                else if (Mtd.CommType == 1)
                {
                    opcScale = new OPC.MicroScale.Business.CustomScale.SemiScale();
                    opcScale.EConnectionRealTime += new OPC.MicroScale.Business.CustomScale.SemiScale.RealTimeStateEventArgs(saScale_EConnectionRealTime);
                    opcScale.ESystemReset += new OPC.MicroScale.Business.CustomScale.SemiScale.SystemResetEventArgs(saScale_ESystemReset);
                    opcScale.EPCPause += new OPC.MicroScale.Business.CustomScale.SemiScale.PCPauseEventArgs(saScale_EPCPause);
                    opcScale.EAlarmRealTime += new OPC.MicroScale.Business.CustomScale.SemiScale.RealTimeValueEventArgs(saScale_EAlarmRealTime);
                    opcScale.EPCControlRealTime += new OPC.MicroScale.Business.CustomScale.SemiScale.RealTimeValueEventArgs(saScale_EPCControlRealTime);

                    opcScale.EWOMeteringStartComplete += new OPC.MicroScale.Business.CustomScale.SemiScale.DeviceActionEventArgs(saScale_EWOMeteringStartComplete);
                    opcScale.EFormulaDownloadComplete += new OPC.MicroScale.Business.CustomScale.SemiScale.DeviceActionEventArgs(saScale_EFormulaDownloadComplete);
                    opcScale.ESystemStatusFlag += new OPC.MicroScale.Business.CustomScale.SemiScale.SystemStatusFlagEventArgs(saScale_ESystemStatusFlag);
                    opcScale.EWeighingLight += new OPC.MicroScale.Business.CustomScale.SemiScale.WeighingLightEventArgs(saScale_EWeighingLight);
                    opcScale.EWeightConfirm += new OPC.MicroScale.Business.CustomScale.SemiScale.WeightConfirmEventArgs(saScale_EWeightConfirm);
                    opcScale.EBatchStationRotate += new OPC.MicroScale.Business.CustomScale.SemiScale.BatchStationRotateEventArgs(saScale_EBatchStationRotate);
                    opcScale.EMStationCloseDoor += new OPC.MicroScale.Business.CustomScale.SemiScale.BatchStationRotateEventArgs(saScale_EMaterialStationCloseDoor);

                    opcScale.EMStationParamRead += new OPC.MicroScale.Business.CustomScale.SemiScale.MStationReadEventArgs(saScale_EMStationParamRead);
                    opcScale.EMStationParamWrite += new OPC.MicroScale.Business.CustomScale.SemiScale.MStationWriteEventArgs(saScale_EMStationParamWrite);
                    opcScale.EMStationPositWrite += new OPC.MicroScale.Business.CustomScale.SemiScale.MStationWriteEventArgs(saScale_EMStationPositWrite);


                    opcScale.ESaveParameterComplete += new OPC.MicroScale.Business.CustomScale.SemiScale.SaveParameterActionEventArgs(saScale_ESaveParameterComplete);
                    opcScale.EGetDoubleParameterComplete += new OPC.MicroScale.Business.CustomScale.SemiScale.GetDoubleValueEventArgs(saScale_EGetDoubleParameterComplete);

                }
                else if (Mtd.CommType == 2)
                {
                    mtbsScale = new Melvirix.MicroScale.Business.CustomScale.SemiScale();
                    mtbsScale.EConnectionRealTime += new Melvirix.MicroScale.Business.CustomScale.SemiScale.RealTimeStateEventArgs(saScale_EConnectionRealTime);
                    mtbsScale.ESystemReset += new Melvirix.MicroScale.Business.CustomScale.SemiScale.SystemResetEventArgs(saScale_ESystemReset);
                    mtbsScale.EPCPause += new Melvirix.MicroScale.Business.CustomScale.SemiScale.PCPauseEventArgs(saScale_EPCPause);
                    mtbsScale.EAlarmRealTime += new Melvirix.MicroScale.Business.CustomScale.SemiScale.RealTimeValueEventArgs(saScale_EAlarmRealTime);
                    mtbsScale.EPCControlRealTime += new Melvirix.MicroScale.Business.CustomScale.SemiScale.RealTimeValueEventArgs(saScale_EPCControlRealTime);

                    mtbsScale.EWOMeteringStartComplete += new Melvirix.MicroScale.Business.CustomScale.SemiScale.DeviceActionEventArgs(saScale_EWOMeteringStartComplete);
                    mtbsScale.EFormulaDownloadComplete += new Melvirix.MicroScale.Business.CustomScale.SemiScale.DeviceActionEventArgs(saScale_EFormulaDownloadComplete);
                    mtbsScale.ESystemStatusFlag += new Melvirix.MicroScale.Business.CustomScale.SemiScale.SystemStatusFlagEventArgs(saScale_ESystemStatusFlag);
                    mtbsScale.EWeighingLight += new Melvirix.MicroScale.Business.CustomScale.SemiScale.WeighingLightEventArgs(saScale_EWeighingLight);
                    mtbsScale.EWeightConfirm += new Melvirix.MicroScale.Business.CustomScale.SemiScale.WeightConfirmEventArgs(saScale_EWeightConfirm);
                    mtbsScale.EBatchStationRotate += new Melvirix.MicroScale.Business.CustomScale.SemiScale.BatchStationRotateEventArgs(saScale_EBatchStationRotate);
                    mtbsScale.EMStationCloseDoor += new Melvirix.MicroScale.Business.CustomScale.SemiScale.BatchStationRotateEventArgs(saScale_EMaterialStationCloseDoor);

                    mtbsScale.EMStationParamRead += new Melvirix.MicroScale.Business.CustomScale.SemiScale.MStationReadEventArgs(saScale_EMStationParamRead);
                    mtbsScale.EMStationParamWrite += new Melvirix.MicroScale.Business.CustomScale.SemiScale.MStationWriteEventArgs(saScale_EMStationParamWrite);
                    mtbsScale.EMStationPositWrite += new Melvirix.MicroScale.Business.CustomScale.SemiScale.MStationWriteEventArgs(saScale_EMStationPositWrite);


                    mtbsScale.ESaveParameterComplete += new Melvirix.MicroScale.Business.CustomScale.SemiScale.SaveParameterActionEventArgs(saScale_ESaveParameterComplete);
                    mtbsScale.EGetDoubleParameterComplete += new Melvirix.MicroScale.Business.CustomScale.SemiScale.GetDoubleValueEventArgs(saScale_EGetDoubleParameterComplete);

                }
                // Runs for every CommType. The device's reset acknowledgement later clears
                // isSystemRestart.
                OnS_SystemRestart();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// SA设备连接状态修改
        /// </summary>
        void saScale_EConnectionRealTime(bool value)
        {
            try
            {
                // Error is the inverse of the connection state. A lost link marks the machine in
                // error, and a restored link clears the error.
                MachineRealTime.PLCState = value;
                MachineRealTime.Error = !MachineRealTime.PLCState;
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// 系统复归启动
        /// </summary>
        public void OnS_SystemRestart()
        {
            try
            {
                // isSystemRestart is set first so that a late start acknowledgement cannot put the
                // order into production during the reset.
                isSystemRestart = true;
                // arrLog is cleared rather than replaced. The first call comes from the
                // constructor, after arrLog has been created.
                arrLog.Clear();
                arrLog.Add("系统复归开始 OnS_SystemRestart");
                // Metering is switched off before the reset command. Range lights and formula
                // download acknowledgements are then ignored until a new order starts.
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));

                //Check
                CurrentWorkOrder.SystemMetering = false;

                //Run
                if (saScale != null)
                    saScale.SystemResetOFF();
                else if (mtbsScale != null)
                    mtbsScale.SystemResetOFF();
                else if (opcScale != null)
                    opcScale.SystemResetOFF();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// 系统复归完成
        /// </summary>
        void saScale_ESystemReset()
        {
            try
            {
                // The device confirmed the reset. Restart blocking ends, and the weighing state is
                // dropped: machine flags, tank flags, batch displays and CurrentWorkOrder.
                isSystemRestart = false;
                arrLog.Clear();
                arrLog.Add("系统复归完成 saScale_ESystemReset");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));

                MachineRealTime.Ready = false;
                MachineRealTime.Running = false;

                // Every public property of TanksRealTime is read and cast to TankNotify, so the
                // type must hold only TankNotify properties. A failed cast is logged and skips the
                // rest of the reset.
                Type p2Type = TanksRealTime.GetType();
                PropertyInfo[] p2pInfo = p2Type.GetProperties();
                foreach (PropertyInfo pInfo in p2pInfo)
                {
                    object value = pInfo.GetValue(TanksRealTime, null);
                    TankNotify TanksRealTime_NO_01 = (TankNotify)value;
                    TanksRealTime_NO_01.MeasuringFlag = false;
                    TanksRealTime_NO_01.MeasuringEndFlag = false;
                }
                // Each batch display is disposed in the same way. The cast to WoBatchNotify has
                // the same requirement.
                p2Type = WoBatchsRealTime.GetType();
                p2pInfo = p2Type.GetProperties();
                foreach (PropertyInfo pInfo in p2pInfo)
                {
                    object value = pInfo.GetValue(WoBatchsRealTime, null);
                    WoBatchNotify WorkOrdersRealTime_NO_01 = (WoBatchNotify)value;
                    WorkOrdersRealTime_NO_01.Dispose();
                }
                CurrentWorkOrder.Dispose();
                // The state update is sent with an empty order number. EWorkOrderChange("") fires
                // here at once and again when the update's worker completes.
                UpdateWorkOrderState("", (int)WorkOrderStateEnum.Ready);
                if (EWorkOrderChange != null)
                    EWorkOrderChange("");
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// PLC发送暂停、继续指令
        /// </summary>
        public void OnS_Pause(bool Pause)
        {
            try
            {
                // Forwards the pause or resume command. MachineRealTime.Pause changes only when
                // the device reports back, through saScale_EPCPause or handle 1102.
                if (saScale != null)
                    saScale.MPause(Pause);
                else if (mtbsScale != null)
                    mtbsScale.MPause(Pause);
                else if (opcScale != null)
                    opcScale.MPause(Pause);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
        /// <summary>
        /// Reflects the device's pause state.
        /// </summary>
        void saScale_EPCPause(bool Pause)
        {
            try
            {
                MachineRealTime.Pause = Pause;
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// PLC发送手动/自动命令
        /// </summary>
        public void ONS_SystemAM(bool AM)
        {
            try
            {
                // MachineRealTime.Auto is not set here. It changes when handle 1100 arrives in
                // saScale_EPCControlRealTime.
                if (saScale != null)
                    saScale.MAuto_Maunal(AM);
                else if (mtbsScale != null)
                    mtbsScale.MAuto_Maunal(AM);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// 接受设备报警
        /// </summary>
        void saScale_EAlarmRealTime(Dictionary<int, bool> dicValue)
        {
            try
            {
                // Each key of dicValue is a device handle, and its value is the alarm bit. Handles
                // 1 to 30 select a bucket station alarm by its two-digit name, and handles 101 to
                // 110 select a batch station alarm after subtracting 100, so 107 updates
                // BatchStationAlarm_NO_07. The 6000 and 1000 groups map to fixed station alarms,
                // and 1247 maps to the emergency stop. Any other handle is ignored.
                Type p2Type = AlarmRealTime.GetType();
                PropertyInfo pInfo = null;
                //料站报警
                foreach (int ClientHandle in dicValue.Keys)
                {
                    switch (ClientHandle)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                        case 25:
                        case 26:
                        case 27:
                        case 28:
                        case 29:
                        case 30:
                            // A missing property or a null value leaves that station untouched.
                            // Handles for stations the model does not define are therefore dropped
                            // without a log.
                            pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("BucketStationAlarm_NO_{0:00}", ClientHandle));
                            if (pInfo != null)
                            {
                                object value = pInfo.GetValue(AlarmRealTime, null);
                                if (value != null)
                                {
                                    BucketStationAlarm m_BucketStationAlarm = (BucketStationAlarm)value;
                                    m_BucketStationAlarm.StationAlram = dicValue[ClientHandle];
                                }
                            }
                            pInfo = null;
                            break;
                        case 101:
                        case 102:
                        case 103:
                        case 104:
                        case 105:
                        case 106:
                        case 107:
                        case 108:
                        case 109:
                        case 110:
                            pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("BatchStationAlarm_NO_{0:00}", ClientHandle - 100));
                            if (pInfo != null)
                            {
                                object value = pInfo.GetValue(AlarmRealTime, null);
                                if (value != null)
                                {
                                    BatchStationAlarm m_BatchStationAlarm = (BatchStationAlarm)value;
                                    m_BatchStationAlarm.StationAlram = dicValue[ClientHandle];
                                }
                            }
                            pInfo = null;
                            break;
                        case 6001://	工位报警	BOOL
                            AlarmRealTime.BucketStationOtherAlarms.LeftOpenAlarm = dicValue[ClientHandle];
                            break;
                        case 6002://	工位报警	BOOL
                            AlarmRealTime.BucketStationOtherAlarms.LeftCloseAlarm = dicValue[ClientHandle];
                            break;
                        case 6003://	工位报警	BOOL
                            AlarmRealTime.BucketStationOtherAlarms.RightOpenAlarm = dicValue[ClientHandle];
                            break;
                        case 6004://	工位报警	BOOL
                            AlarmRealTime.BucketStationOtherAlarms.RightCloseAlarm = dicValue[ClientHandle];
                            break;
                        case 6005://	工位报警	BOOL
                            AlarmRealTime.BucketStationOtherAlarms.ConverterTrouble = dicValue[ClientHandle];
                            break;
                        case 6006://	工位报警	BOOL
                            AlarmRealTime.BucketStationOtherAlarms.CoderTrouble = dicValue[ClientHandle];
                            break;
                        case 6007://	工位报警	BOOL
                            AlarmRealTime.BucketStationOtherAlarms.StationFatalError = dicValue[ClientHandle];
                            break;
                        case 6008://	工位报警	BOOL
                            AlarmRealTime.BucketStationOtherAlarms.MotorOverload = dicValue[ClientHandle];
                            break;
                        case 6009://	工位报警	BOOL
                            AlarmRealTime.BucketStationOtherAlarms.ForeignMatter = dicValue[ClientHandle];//异物报警
                            break;
                        case 1001://	工位报警
                            AlarmRealTime.BatchStationOtherAlarms.MotorOverload = dicValue[ClientHandle];
                            break;
                        case 1002://	工位报警
                            AlarmRealTime.BatchStationOtherAlarms.ConverterTrouble = dicValue[ClientHandle];
                            break;
                        case 1003://	工位报警
                            AlarmRealTime.BatchStationOtherAlarms.CoderTrouble = dicValue[ClientHandle];
                            break;
                        case 1004://	工位报警
                            AlarmRealTime.BatchStationOtherAlarms.StationFatalError = dicValue[ClientHandle];
                            break;
                        case 1005://	工位报警
                            AlarmRealTime.BatchStationOtherAlarms.ForeignMatter = dicValue[ClientHandle];//异物报警
                            break;

                        case 1247://急停状态	BOOL
                            AlarmRealTime.OtherAlarms.EmergencyStop = dicValue[ClientHandle];
                            break;
                    }

                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// 接受PLC手自动状态等。
        /// </summary>
        void saScale_EPCControlRealTime(Dictionary<int, bool> dicValue)
        {
            try
            {
                // Handle 1100 sets MachineRealTime.Auto, 1102 sets the pause state, and 1101 is
                // accepted and ignored. Handle 1105 is stored inverted, so a true bit clears
                // mStationMachineNotify.NoOperation and a false bit sets it.
                foreach (int ClientHandle in dicValue.Keys)
                {
                    switch (ClientHandle)
                    {
                        case 1100://	设备状态	手动状态	BOOL
                            MachineRealTime.Auto = dicValue[ClientHandle];
                            break;
                        case 1101://	设备状态	系统启动旗标	BOOL
                            break;
                        case 1102://	设备状态	系统暂停状态	BOOL
                            MachineRealTime.Pause = dicValue[ClientHandle];
                            break;
                        case 1105://	设备状态	PLC动作位-无补料任务可操作	BOOL
                            MStationsRealTime.mStationMachineNotify.NoOperation = !dicValue[ClientHandle];
                            break;
                    }
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// 接受PLC报警状态
        /// </summary>
        void saScale_EPCAlarmRealTime(Dictionary<int, bool> dicValue)
        {
            try
            {
                // Only handle 1260 is used; it sets the PC alarm flag.
                foreach (int ClientHandle in dicValue.Keys)
                {
                    switch (ClientHandle)
                    {
                        case 1260:
                            PCAlarmRealTime.PCAlarm = dicValue[ClientHandle];
                            break;
                    }
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Start acknowledged. The log uses a local list, leaving the shared arrLog alone, and the
        /// real work happens in OnS_WorkOrderStartComplete.
        /// </summary>
        void saScale_EWOMeteringStartComplete()
        {
            try
            {
                ArrayList arrLog = new ArrayList();
                arrLog.Add("工单计量启动完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                OnS_WorkOrderStartComplete();

            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// The device holds the formula for the current material. OnS_FormulaDownloadComplete
        /// decides whether a batch can start.
        /// </summary>
        void saScale_EFormulaDownloadComplete()
        {
            try
            {
                ArrayList arrLog = new ArrayList();
                arrLog.Add("配方下载完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                OnS_FormulaDownloadComplete();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// The device acknowledged a status flag written by OsS_SystemStatusFlag. The value then
        /// selects the next action in OsS_SystemStatusFlagComplete.
        /// </summary>
        void saScale_ESystemStatusFlag(int flag)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("系统状态旗标:{0}完成", flag));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                OsS_SystemStatusFlagComplete(flag);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
        /// <summary>
        /// Stores the light the device reports on CurrentWorkOrder. In, Out and Under are kept only
        /// while the order is metering, so they are dropped between orders. WgComplete is stored in
        /// every case.
        /// </summary>
        void saScale_EWeighingLight(WeighingLightSignalEnum weighingLightSignal)
        {
            try
            {
                switch (weighingLightSignal)
                {
                    case WeighingLightSignalEnum.In:
                        if (CurrentWorkOrder.SystemMetering)
                            CurrentWorkOrder.weighingLightSignal = WeighingLightSignalEnum.In;
                        break;
                    case WeighingLightSignalEnum.Out:
                        if (CurrentWorkOrder.SystemMetering)
                            CurrentWorkOrder.weighingLightSignal = WeighingLightSignalEnum.Out;
                        break;
                    case WeighingLightSignalEnum.Under:
                        if (CurrentWorkOrder.SystemMetering)
                            CurrentWorkOrder.weighingLightSignal = WeighingLightSignalEnum.Under;
                        break;
                    case WeighingLightSignalEnum.WgComplete:
                        CurrentWorkOrder.weighingLightSignal = WeighingLightSignalEnum.WgComplete;
                        break;
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// The operator confirmed the weight on the device. The checks happen in
        /// OnS_EWeightConfirm.
        /// </summary>
        void saScale_EWeightConfirm()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("重量手动确认完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                OnS_EWeightConfirm();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// The batch station finished turning. OnS_BatchStationRotate looks for the batch that is
        /// now in place.
        /// </summary>
        void saScale_EBatchStationRotate()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("10工位旋转交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                OnS_BatchStationRotate();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Empty hook; in this class a closed station door needs no follow-up.
        /// </summary>
        protected virtual void saScale_EMaterialStationCloseDoor()
        {
           
        }

        /// <summary>
        /// Handles up to Mtd.MachineType / 2 are station numbers and update MStationNotify_NO_xx;
        /// larger handles carry machine-wide readings. With MachineType 30 the split falls at 15,
        /// so handle 12 sets MStationNotify_NO_12.StationValue, while 1060 sets the turning
        /// direction.
        /// </summary>
        protected virtual void saScale_EMStationParamRead(Dictionary<int, decimal> dicValue)
        {
            try
            {
                Type p2Type = MStationsRealTime.GetType();
                PropertyInfo pInfo = null;
                foreach (int ClientHandle in dicValue.Keys)
                {
                    if (ClientHandle > Mtd.MachineType / 2)
                    {
                        switch (ClientHandle)
                        {
                            // Direction: 0 sets Positive, 1 sets Reverse, and any other value
                            // clears both.
                            case 1060:
                                if (dicValue[ClientHandle] == 0)
                                {
                                    MStationsRealTime.mStationMachineNotify.Positive = true;
                                    MStationsRealTime.mStationMachineNotify.Reverse = false;
                                }
                                else if (dicValue[ClientHandle] == 1)
                                {
                                    MStationsRealTime.mStationMachineNotify.Positive = false;
                                    MStationsRealTime.mStationMachineNotify.Reverse = true;
                                }
                                else
                                {
                                    MStationsRealTime.mStationMachineNotify.Positive = false;
                                    MStationsRealTime.mStationMachineNotify.Reverse = false;
                                }
                                break;
                            // Speed: 0 is low, 1 middle and 2 high, and any other value clears all
                            // three. After this handler, at most one speed flag is true.
                            case 1062:
                                if (dicValue[ClientHandle] == 0)
                                {
                                    MStationsRealTime.mStationMachineNotify.HighSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.MiddleSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.LowSpeed = true;
                                }
                                else if (dicValue[ClientHandle] == 1)
                                {
                                    MStationsRealTime.mStationMachineNotify.HighSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.MiddleSpeed = true;
                                    MStationsRealTime.mStationMachineNotify.LowSpeed = false;
                                }
                                else if (dicValue[ClientHandle] == 2)
                                {
                                    MStationsRealTime.mStationMachineNotify.HighSpeed = true;
                                    MStationsRealTime.mStationMachineNotify.MiddleSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.LowSpeed = false;
                                }
                                else
                                {
                                    MStationsRealTime.mStationMachineNotify.HighSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.MiddleSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.LowSpeed = false;
                                }
                                break;
                            case 1070:
                                MStationsRealTime.mStationMachineNotify.RealStation = dicValue[ClientHandle];
                                break;
                            // Convert.ToInt32 rounds a decimal to the nearest integer, with halves
                            // going to the even number, so 4.5 gives 4 and 5.5 gives 6.
                            case 2006:
                                MStationsRealTime.mStationMachineNotify.CurStationNo = Convert.ToInt32(dicValue[ClientHandle]);
                                break;
                            // 1061 is accepted and ignored. Other large handles not listed here
                            // fall through without effect.
                            case 1061:
                                break;
                        }
                    }
                    else
                    {
                        pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("MStationNotify_NO_{0:00}", ClientHandle));
                        if (pInfo != null)
                        {
                            object value = pInfo.GetValue(MStationsRealTime, null);
                            if (value != null)
                            {
                                MStationNotify MStationsRealTime_NO_01 = (MStationNotify)value;
                                // The decimal is stored as text and keeps its scale, so 12.50
                                // becomes "12.50".
                                MStationsRealTime_NO_01.StationValue = dicValue[ClientHandle].ToString();
                            }
                        }
                        pInfo = null;
                    }
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Empty hooks; in this class station writes need no follow-up.
        /// </summary>
        protected virtual void saScale_EMStationParamWrite()
        {

        }

        protected virtual void saScale_EMStationPositWrite()
        {
            
        }

        /// <summary>
        /// Only system parameter readings are passed on, and only once the config form exists.
        /// Readings for other groups are dropped here.
        /// </summary>
        void saScale_EGetDoubleParameterComplete(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
                if (systemSettingType == SystemSettingTypeEnum.SystemParameter && frmSystemConfig != null)
                    frmSystemConfig.RefreshDoubleValue(systemSettingType, dicValue);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// After the device confirms a save, the same setting group is requested again from the
        /// device.
        /// </summary>
        void saScale_ESaveParameterComplete(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
                if (saScale != null)
                    saScale.MGetParameter(systemSettingType);
                else if (mtbsScale != null)
                    mtbsScale.MGetParameter(systemSettingType);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Protected helper that writes the PC alarm bit to saScale. With another link, the call
        /// does nothing.
        /// </summary>
        protected void ONS_WritePCAlarm(bool Alarm)
        {
            try
            {
                if (saScale != null)
                    saScale.WritePCAlarm(Alarm);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Stores an alarm raised by AlarmRealTime. The event's last argument is not passed on.
        /// </summary>
        void AlarmRealTime_ScaleAlarmEvent(AlarmEnum AlarmType, int StationNo, bool AlarmFlag, string AlarmNo, object obj)
        {
            try
            {
                AddAlarm(AlarmType, StationNo, AlarmFlag, AlarmNo, null);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Loads the next pending order. If one exists, it marks the machine ready and asks the
        /// device to start metering. The order goes into production only when the device
        /// acknowledges the start. Without a pending order, only a log line is written.
        /// </summary>
        public void OnS_WorkOrderStart()
        {
            try
            {
                bool hasWorkOrder = GetWorkOrder();
                if (hasWorkOrder)
                {
                    MachineRealTime.Ready = true;
                    arrLog = new ArrayList();
                    arrLog.Add("工单计量启动");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                    if (saScale != null)
                        saScale.WOMeteringStartRun();
                    else if (mtbsScale != null)
                        mtbsScale.WOMeteringStartRun();
                    else if (opcScale != null)
                        opcScale.WOMeteringStartRun();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("无待生产工单，无法启动");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Returns early during a reset. Otherwise it turns metering on, marks the machine running,
        /// sets the order to InProduction in the background, and starts the first material through
        /// NextMaterialMeteringJudge.
        /// </summary>
        void OnS_WorkOrderStartComplete()
        {
            try
            {
                if (isSystemRestart)
                    return;

                arrLog = new ArrayList();
                arrLog.Add("工单计量启动完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                // SystemMetering must be true before NextMaterialMeteringJudge runs. Otherwise
                // OnS_FormulaDownloadComplete ignores the download acknowledgement that follows.
                CurrentWorkOrder.SystemMetering = true;

                MachineRealTime.Running = true;
                UpdateWorkOrderState(CurrentWorkOrder.WorkOrderNo, (int)WorkOrderStateEnum.InProduction);

                NextMaterialMeteringJudge();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Sends the material's formula to the device. Completion arrives as
        /// saScale_EFormulaDownloadComplete.
        /// </summary>
        public void OnS_FormulaDownloadStart(FormulaDetailModel formulaDetailModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("配方写入开始");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));

                //Run
                if (saScale != null)
                    saScale.WriteFormulaDetail(formulaDetailModel);
                else if (mtbsScale != null)
                    mtbsScale.WriteFormulaDetail(formulaDetailModel);
                else if (opcScale != null)
                    opcScale.WriteFormulaDetail(formulaDetailModel);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// While metering, a download acknowledgement marks the formula as loaded for every batch
        /// of the measuring material. If no batch is measuring, it starts the first Waiting batch
        /// that is already marked as arrived.
        /// </summary>
        void OnS_FormulaDownloadComplete()
        {
            try
            {
                if (CurrentWorkOrder.SystemMetering)
                {
                    //Check
                    NextBatchMeteringJudge(true);

                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Writes a status flag to the device. The flag has an effect here only when the device's
        /// acknowledgement reaches OsS_SystemStatusFlagComplete.
        /// </summary>
        public void OsS_SystemStatusFlag(int flag)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("写入系统状态旗标:{0}", flag));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                if (saScale != null)
                    saScale.WriteSystemStatusFlag(flag);
                else if (mtbsScale != null)
                    mtbsScale.WriteSystemStatusFlag(flag);
                else if (opcScale != null)
                    opcScale.WriteSystemStatusFlag(flag);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Acts on an acknowledged flag. MaterialMeasuringStart starts the scale for the current
        /// material, and Ready sends a follow-up that depends on Mtd.FunctionType. The two
        /// batch-rotation flags start a timed wait before the station is told to turn. Other flags
        /// are only logged and kept in SystemStatusFlag.
        /// </summary>
        void OsS_SystemStatusFlagComplete(int flag)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("写入系统状态旗标:{0}成功", flag));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                SystemStatusFlag = (SystemStatusFlagEnum)flag;
                switch (SystemStatusFlag)
                {
                    case SystemStatusFlagEnum.MaterialMeasuringStart:
                        arrLog = new ArrayList();
                        arrLog.Add("原料计量启动");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                        OnS_MaterialStartRun();
                        break;
                    case SystemStatusFlagEnum.Ready:
                        // For SixtyDozen the station door command is sent. For SmallB a new system
                        // reset starts, which drops the order state once the device confirms it.
                        // Other function types do nothing more.
                        if (Mtd.FunctionType == (int)FormulaFunctionTypeEnum.SixtyDozen)
                        {
                            //上料位关门
                            if (saScale != null)
                                saScale.MStationCloseDoorRun();
                            else if (mtbsScale != null)
                                mtbsScale.MStationCloseDoorRun();
                            else if (opcScale != null)
                                opcScale.MStationCloseDoorRun();
                        }
                        else if (Mtd.FunctionType == (int)FormulaFunctionTypeEnum.SmallB)
                            OnS_SystemRestart();
                        break;

                    case SystemStatusFlagEnum.BatchStationRotateStart:
                    case SystemStatusFlagEnum.BatchStationRotate:
                        // isRotate is captured by the worker, and nothing else clears it, so the
                        // loop ends through the time limit.
                        bool isRotate = true;
                        BackgroundWorker bw = new BackgroundWorker();
                        bw.DoWork += delegate(object send, DoWorkEventArgs args)
                        {
                            try
                            {
                                decimal worktime = 0;
                                while (isRotate)
                                {
                                    // worktime counts 100 ms steps, so worktime / 10 is the
                                    // elapsed seconds. With RotateTime 3, the loop breaks at
                                    // worktime 31, after 30 sleeps of about 3 seconds in total.
                                    worktime++;
                                    if (worktime / 10 > RealTimeValue.manualScaleParams.RotateTime)
                                    {
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(100);
                                }
                                isRotate = false;
                            }
                            catch (Exception er)
                            {
                                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
                            }
                        };
                        bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                        {
                            // The rotate command is sent from the completion handler, after the
                            // wait, on the thread that started the worker when that thread has a
                            // synchronization context.
                            OnS_BatchStationRotateStart();
                            bw.Dispose();
                        };

                        bw.RunWorkerAsync();
                        break;
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Finds the measuring material, copies its limits onto CurrentWorkOrder and starts the
        /// scale with them. With no measuring material, nothing happens. The scale's range and
        /// upload events then drive the batch.
        /// </summary>
        public void OnS_MaterialStartRun()
        {
            try
            {
                FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                if (formulaDetailModel != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("原料[{0}]计量启动", formulaDetailModel.MaterialNo));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                    CurrentWorkOrder.OverproofUp = formulaDetailModel.OverproofUp;
                    CurrentWorkOrder.OverproofDown = formulaDetailModel.OverproofDown;
                    scale.ScaleWeighingStart(formulaDetailModel.OverproofUp, formulaDetailModel.OverproofDown);
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Accepts a manual confirmation only when all of these hold: a material is measuring, the
        /// scale is connected, the live weight lies between OverproofDown and OverproofUp
        /// inclusive, and the scale is metering and zeroed. With limits 2.4 and 2.6, a weight of
        /// 2.6 passes and 2.61 is refused. On success the scale weighing is stopped; each refusal
        /// is only logged.
        /// </summary>
        void OnS_EWeightConfirm()
        {
            try
            {
                FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                if (formulaDetailModel != null)
                {
                    if (!MachineRealTime.ScaleState)
                    {
                        arrLog.Clear();
                        arrLog.Add("磅秤连线异常");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                        return;
                    }

                    if (CurrentWorkOrder.RealTimeWeight < (decimal)formulaDetailModel.OverproofDown||
                        CurrentWorkOrder.RealTimeWeight > (decimal)formulaDetailModel.OverproofUp
                        )
                    {
                        arrLog.Clear();
                        arrLog.Add("重量不在范围内");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                        return;
                    }

                    if (scale.platformScale.ScaleMetering&&scale.platformScale.IsZeroing)//计量启动，零点确认
                    {
                        scale.ScaleWeighingStop();
                        arrLog.Clear();
                        arrLog.Add("重量手动确认成功");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                    }
                    else
                    {
                        arrLog.Clear();
                        arrLog.Add("重量手动确认失败，未计量或不在零点范围");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                    }
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("无原料在计量");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Closes one batch of the measuring material and decides the next step. The weight goes
        /// into the batch, the batch display and a real-time record, and the batch is marked
        /// complete. If the material still has open batches, BatchStationRotateStart is written.
        /// Otherwise the material is complete: Ready is written when no material is open, or else
        /// BatchStationRotate is written and the next material is chosen.
        /// </summary>
        void OnS_WeightUpLoadCompleted(decimal weight)
        {
            try
            {
                if (saScale != null)
                    saScale.WriteWeighingLightSignal(WeighingLightSignalEnum.WgComplete);
                else if (mtbsScale != null)
                    mtbsScale.WriteWeighingLightSignal(WeighingLightSignalEnum.WgComplete);
                else if (opcScale != null)
                    opcScale.WriteWeighingLightSignal(WeighingLightSignalEnum.WgComplete);
                // The light is set to WgComplete before any check, so it is written even when no
                // material is measuring.
                FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                if (formulaDetailModel != null)
                {
                    WorkOrderBatchModel woBatchModel = formulaDetailModel.listWOBatchs.Where(w => w.BatchMeteringState == WOBatchMeasuringEnum.Measuring).FirstOrDefault();
                    if (woBatchModel != null)
                    {
                        // The limits on CurrentWorkOrder stay zero until OnS_MaterialStartRun sets
                        // them for the next weighing.
                        CurrentWorkOrder.OverproofUp = 0;
                        CurrentWorkOrder.OverproofDown = 0;
                        woBatchModel.ActualValue = weight;

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("原料[{0}],批次[{1}],重量[{2}]", formulaDetailModel.MaterialNo, woBatchModel.Batch, weight));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                        // Adds this weight to the batch display total, so it must run once per
                        // weighing or the total counts the weight twice.
                        OnS_RefreshWoBatchActualWg(woBatchModel);

                        // The batch is marked complete before OnS_RefreshWoBatchs runs. That
                        // method then clears the batch's measuring flag instead of writing
                        // MaterialMeasuringStart again.
                        woBatchModel.BatchMeteringState = WOBatchMeasuringEnum.MeasurementComplete;
                        WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                        weighingRecordModel.WorkOrderNo = woBatchModel.WorkOrderNo;
                        weighingRecordModel.Batch = woBatchModel.Batch;
                        weighingRecordModel.WeighingValue = woBatchModel.ActualValue;
                        weighingRecordModel.ChannelNo = formulaDetailModel.ConduitNo;
                        AddRealTimeWeighingRecord(weighingRecordModel);

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("修改批次[{0}]状态-MeasurementComplete", woBatchModel.Batch));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                        OnS_RefreshWoBatchs(formulaDetailModel, woBatchModel);
                        // A batch is finished across all materials when no material is still
                        // Waiting, which is true while the last material is being weighed.
                        // Example: with materials A and B and batches 1 to 3, A is weighed for
                        // batches 1, 2 and 3 first, then B. Each of B's three weighings saves its
                        // batch record and prints its barcode.
                        if (CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Waiting).Count() == 0)
                        {
                            // CurrentBatch is set before the save, so the record, barcode and
                            // completion check all read this batch number.
                            CurrentWorkOrder.CurrentBatch = woBatchModel.Batch;
                            AddWeighingRecordandPrintBarcode(woBatchModel);
                        }
                    }

                    // A material is done when none of its batches is Waiting or Measuring.
                    if (formulaDetailModel.listWOBatchs.Where(w => w.BatchMeteringState == WOBatchMeasuringEnum.Waiting || w.BatchMeteringState == WOBatchMeasuringEnum.Measuring).Count() == 0)
                    {
                        formulaDetailModel.MaterialMeteringState = MaterialMeasuringEnum.MeasurementComplete;
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("修改原料[{0}]状态-MeasurementComplete", formulaDetailModel.MaterialNo));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                        OnS_RefreshBucket(formulaDetailModel);

                        // Ready is written when every material is complete. Otherwise the station
                        // turns, and the next material is set to Measuring and its formula sent.
                        if (CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Waiting || w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).Count() == 0)
                        {
                            OsS_SystemStatusFlag((int)SystemStatusFlagEnum.Ready);
                        }
                        else
                        {
                            OsS_SystemStatusFlag((int)SystemStatusFlagEnum.BatchStationRotate);
                            NextMaterialMeteringJudge();
                        }
                    }
                    else
                    {
                        // More batches of the same material remain, so the station must turn. The
                        // device's rotate event then leads through OnS_BatchStationRotate to
                        // NextBatchMeteringJudge(false).
                        OsS_SystemStatusFlag((int)SystemStatusFlagEnum.BatchStationRotateStart);
                    }
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Sends the rotate command once the wait in OsS_SystemStatusFlagComplete has run out.
        /// </summary>
        void OnS_BatchStationRotateStart()
        {
            if (saScale != null)
                saScale.BStationRotateStartRun();
        }

        /// <summary>
        /// The batch station has turned. If a material is measuring, the next Waiting batch is
        /// marked as arrived.
        /// </summary>
        void OnS_BatchStationRotate()
        {
            try
            {
                FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                if (formulaDetailModel != null)
                {
                    NextBatchMeteringJudge(false);
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// A batch is weighed only after two events: its formula is downloaded and it has arrived
        /// at the station. isFormulaDownload says which event this is. Each path records its own
        /// event, then starts the batch if the other event is already recorded and no batch of the
        /// material is measuring. Example: for a later material with several batches, the download
        /// sets FormulaDownload first, but BatchArrive is false. The batch waits until the rotation
        /// sets BatchArrive and starts it.
        /// </summary>
        void NextBatchMeteringJudge(bool isFormulaDownload)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("下一批次计量判断");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                if (isFormulaDownload)
                {
                    if (CurrentWorkOrder.listBucketFormulas != null)
                    {
                        FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listBucketFormulas.
                            Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                        if (formulaDetailModel != null)
                        {
                            // Every batch of the material is flagged, because one download serves
                            // all of that material's batches.
                            formulaDetailModel.listWOBatchs.ForEach(f => f.FormulaDownload = true);
                            var woBatchModel0 = formulaDetailModel.listWOBatchs.Where(w => w.BatchMeteringState == WOBatchMeasuringEnum.Measuring).FirstOrDefault();
                            if (woBatchModel0 == null)
                            {
                                // On this path, only a batch already marked as arrived may start.
                                var woBatchModel1 = formulaDetailModel.listWOBatchs.Where(w => w.BatchMeteringState == WOBatchMeasuringEnum.Waiting && w.BatchArrive).FirstOrDefault();
                                if (woBatchModel1 != null)
                                {
                                    woBatchModel1.BatchMeteringState = WOBatchMeasuringEnum.Measuring;
                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("批次[{0}]状态-Measuring", woBatchModel1.Batch));
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                                    OnS_RefreshWoBatchs(formulaDetailModel, woBatchModel1);
                                }
                            }
                        }
                    }
                }
                else//到站，发送配方
                {
                    if (CurrentWorkOrder.listBucketFormulas != null)
                    {
                        FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listBucketFormulas.
                            Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                        if (formulaDetailModel != null)
                        {
                            var woBatchModel0 = formulaDetailModel.listWOBatchs.Where(w => w.BatchMeteringState == WOBatchMeasuringEnum.Measuring).FirstOrDefault();
                            if (woBatchModel0 == null)
                            {
                                // The first Waiting batch in list order is the one that has
                                // arrived. It is marked so that a later download can start it.
                                var woBatchModel1 = formulaDetailModel.listWOBatchs.Where(w => w.BatchMeteringState == WOBatchMeasuringEnum.Waiting).FirstOrDefault();
                                if (woBatchModel1 != null)
                                {
                                    woBatchModel1.BatchArrive = true;
                                    if (woBatchModel1.FormulaDownload)
                                    {
                                        woBatchModel1.BatchMeteringState = WOBatchMeasuringEnum.Measuring;
                                        arrLog = new ArrayList();
                                        arrLog.Add(string.Format("批次[{0}]状态-Measuring", woBatchModel1.Batch));
                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                                        OnS_RefreshWoBatchs(formulaDetailModel, woBatchModel1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Picks the first Waiting material in list order, which GetWorkOrder sorted by ConduitNo.
        /// It sets that material to Measuring, adds its set values to the batch displays, updates
        /// its tank and sends its formula. The first batch counts as arrived at once only for a
        /// single-batch material or for the order's first material; otherwise arrival waits for the
        /// station to turn. With no waiting material, nothing happens.
        /// </summary>
        protected virtual void NextMaterialMeteringJudge()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("下一原料计量判断");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                if (CurrentWorkOrder.listBucketFormulas != null)
                {
                    FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listBucketFormulas.
                        Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Waiting).FirstOrDefault();
                    if (formulaDetailModel != null)
                    {
                        if (formulaDetailModel.listWOBatchs.Count == 1)
                        {
                            formulaDetailModel.listWOBatchs.OrderBy(o => o.Batch).FirstOrDefault().BatchArrive = true;
                        }
                        else
                        {
                            // No material Measuring or complete means this is the first material
                            // of the order.
                            if (CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring || w.MaterialMeteringState == MaterialMeasuringEnum.MeasurementComplete).ToList().Count() == 0)
                            {
                                formulaDetailModel.listWOBatchs.OrderBy(o => o.Batch).FirstOrDefault().BatchArrive = true;
                            }
                        }

                        // The state is set before the refreshes so that OnS_RefreshBucket sees
                        // Measuring and sets the tank's measuring flag.
                        formulaDetailModel.MaterialMeteringState = MaterialMeasuringEnum.Measuring;
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("原料[{0}]状态-Measuring", formulaDetailModel.MaterialNo));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
                        OnS_RefreshWoBatchSetWg(formulaDetailModel);
                        OnS_RefreshBucket(formulaDetailModel);
                        OnS_FormulaDownloadStart(formulaDetailModel);
                    }
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// 通知修改料站状态
        /// </summary>
        protected void OnS_RefreshBucket(FormulaDetailModel formulaDetailModel)
        {
            // Shows a material's state on its tank. MeasuringFlag is true only while the material
            // is Measuring. MeasuringEndFlag changes only when the material is not measuring, and
            // becomes true on MeasurementComplete. BucketNo must be numeric text: "05" selects
            // TankNotify_NO_05, and non-numeric text throws and is logged.
            try
            {
                //Check
                var p2Type = TanksRealTime.GetType();
                var pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("TankNotify_NO_{0:00}", Convert.ToInt32(formulaDetailModel.BucketNo)));

                if (pInfo != null)
                {
                    //Run
                    var value = pInfo.GetValue(TanksRealTime, null);
                    TankNotify TanksRealTime_NO = (TankNotify)value;
                    TanksRealTime_NO.MeasuringFlag = formulaDetailModel.MaterialMeteringState == MaterialMeasuringEnum.Measuring;
                    if (!TanksRealTime_NO.MeasuringFlag)
                    {
                        TanksRealTime_NO.MeasuringEndFlag = formulaDetailModel.MaterialMeteringState == MaterialMeasuringEnum.MeasurementComplete;
                    }
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary> 
        /// 工单开始计量后加料时更新实际量
        /// </summary>
        void OnS_RefreshWoBatchActualWg(WorkOrderBatchModel woBatchModel)
        {
            // Adds the batch's actual weight to its display total and logs the new total. For
            // example, batch 2 showing 1.5 with 0.75 just weighed then shows 2.25. A batch with no
            // matching display property logs an empty line.
            try
            {
                StringBuilder sbBatchWeights = new StringBuilder();
                //Check
                var p2Type = WoBatchsRealTime.GetType();
                //Check
                PropertyInfo pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("WoBatchNotify_NO_{0:00}", woBatchModel.Batch));
                if (pInfo != null)
                {
                    //Run
                    object value = pInfo.GetValue(WoBatchsRealTime, null);
                    WoBatchNotify WoBatchsRealTime_NO = (WoBatchNotify)value;
                    // The decimal weight is converted to double for the display total.
                    WoBatchsRealTime_NO.ActualTotalValue += (double)woBatchModel.ActualValue;
                    sbBatchWeights.AppendLine(string.Format("批次[{0}],实际重量[{1}];", WoBatchsRealTime_NO.Batch, WoBatchsRealTime_NO.ActualTotalValue));
                }
                //输出日志
                arrLog = new ArrayList();
                arrLog.Add(sbBatchWeights.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// 新料计量完成后加上设定量
        /// </summary>
        protected void OnS_RefreshWoBatchSetWg(FormulaDetailModel formulaDetailModel)
        {
            // Adds the material's set value to the display total of each of its batches.
            // NextMaterialMeteringJudge calls it once per material, so once every material has
            // started, each batch shows the sum of its set values.
            try
            {
                StringBuilder sbBatchWeights = new StringBuilder();
                //Check
                var p2Type = WoBatchsRealTime.GetType();
                foreach (WorkOrderBatchModel woBatchModel in formulaDetailModel.listWOBatchs)
                {
                    PropertyInfo pInfo = null;
                    //Check
                    pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("WoBatchNotify_NO_{0:00}", woBatchModel.Batch));
                    if (pInfo != null)
                    {
                        //Run
                        var value = pInfo.GetValue(WoBatchsRealTime, null);
                        WoBatchNotify WoBatchsRealTime_NO = (WoBatchNotify)value;
                        WoBatchsRealTime_NO.SetTotalValue += woBatchModel.SetValue;
                        sbBatchWeights.AppendLine(string.Format("批次[{0}],设定重量[{1}];", WoBatchsRealTime_NO.Batch, WoBatchsRealTime_NO.SetTotalValue));
                    }
                }
                //输出日志
                arrLog = new ArrayList();
                arrLog.Add(sbBatchWeights.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Updates the measuring flag of each batch display of the material: only the given batch
        /// can be true, and only while it is Measuring. When that batch is Measuring,
        /// MaterialMeasuringStart is also written to the device, and its acknowledgement starts the
        /// scale.
        /// </summary>
        void OnS_RefreshWoBatchs(FormulaDetailModel formulaDetailModel, WorkOrderBatchModel woBatchModel)
        {
            try
            {
                //Check
                var p2Type = WoBatchsRealTime.GetType();
                //Check
                foreach (WorkOrderBatchModel batchModel in formulaDetailModel.listWOBatchs)
                {
                    PropertyInfo pInfo = p2Type.GetProperties().FirstOrDefault(x => x.Name == string.Format("WoBatchNotify_NO_{0:00}", batchModel.Batch));

                    if (pInfo != null)
                    {
                        //Run
                        var value = pInfo.GetValue(WoBatchsRealTime, null);
                        WoBatchNotify WoBatchsRealTime_NO = (WoBatchNotify)value;
                        if (batchModel.Batch == woBatchModel.Batch)
                        {
                            if (woBatchModel.BatchMeteringState == WOBatchMeasuringEnum.MeasurementComplete)
                            {
                                WoBatchsRealTime_NO.MeasuringFlag = false;
                            }
                            else if (woBatchModel.BatchMeteringState == WOBatchMeasuringEnum.Measuring)
                            {
                                WoBatchsRealTime_NO.MeasuringFlag = true; //配方下载成功，开始计量
                                //after formula is downloaded
                                OsS_SystemStatusFlag((int)SystemStatusFlagEnum.MaterialMeasuringStart);//原料开始计量
                            }
                        }
                        else
                        {
                            WoBatchsRealTime_NO.MeasuringFlag = false;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
       
            
        

        /// <summary>
        /// Clears CurrentWorkOrder and rebuilds it from the first group of rows returned by
        /// b_WorkOrder.GetWorkOrder(0). Rows are grouped by order, product, formula, batch count,
        /// IsJump, DenseRank, current batch and BU code, and later groups are not loaded. Returns
        /// false when nothing is found or on error, leaving CurrentWorkOrder cleared or partly
        /// filled.
        /// </summary>
        protected bool GetWorkOrder()
        {
            bool b = false;
            try
            {
                //Clear
                CurrentWorkOrder.Dispose();

                //Get
                DataSet ds = b_WorkOrder.GetWorkOrder(0);
                if (ds != null && ds.Tables.Count > 0)
                {
                    List<FormulaDetailModel> ListFormulaDetailModel = chFormulaDetailModel.ConvertToList(ds.Tables[0]);
                    var listGroupByFormula = ListFormulaDetailModel.GroupBy(w => new { w.WorkOrderNo, w.ProductNo, w.FormulaNo, w.Batch, w.IsJump, w.DenseRank, w.CurrentBatch, w.BU_Code }).ToList();
                    if (listGroupByFormula.Count > 0)
                    {
                        CurrentWorkOrder.BU_Code = listGroupByFormula.FirstOrDefault().Key.BU_Code;
                        CurrentWorkOrder.WorkOrderNo = listGroupByFormula.FirstOrDefault().Key.WorkOrderNo;
                        CurrentWorkOrder.FormulaNo = listGroupByFormula.FirstOrDefault().Key.FormulaNo;
                        CurrentWorkOrder.ProductNo = listGroupByFormula.FirstOrDefault().Key.ProductNo;
                        // Batch is the last batch number, and CurrentBatch is the first one still
                        // to weigh. FinishBatch and StartBatch keep copies of them as loaded,
                        // while OnS_WorkOrderBatchUpdate later changes Batch only.
                        CurrentWorkOrder.Batch = listGroupByFormula.FirstOrDefault().Key.Batch;
                        CurrentWorkOrder.FinishBatch = listGroupByFormula.FirstOrDefault().Key.Batch;
                        CurrentWorkOrder.CurrentBatch = listGroupByFormula.FirstOrDefault().Key.CurrentBatch;
                        CurrentWorkOrder.StartBatch = listGroupByFormula.FirstOrDefault().Key.CurrentBatch;
                        CurrentWorkOrder.listBucketFormulas = new List<FormulaDetailModel>();

                        // Materials are taken in ConduitNo order, which is the order
                        // NextMaterialMeteringJudge weighs them in.
                        foreach (FormulaDetailModel formulaDetailModel in listGroupByFormula.FirstOrDefault().OrderBy(o => o.ConduitNo).ToList())
                        {
                            FormulaDetailModel _formulaDetailModel = new FormulaDetailModel();
                            _formulaDetailModel.DenseRank = formulaDetailModel.DenseRank;
                            _formulaDetailModel.BU_Code = formulaDetailModel.BU_Code;
                            _formulaDetailModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            _formulaDetailModel.FormulaNo = CurrentWorkOrder.FormulaNo;
                            _formulaDetailModel.ProductNo = CurrentWorkOrder.ProductNo;
                            _formulaDetailModel.Batch = formulaDetailModel.Batch;
                            _formulaDetailModel.CurrentBatch = formulaDetailModel.CurrentBatch;
                            _formulaDetailModel.MaterialNo = formulaDetailModel.MaterialNo;
                            _formulaDetailModel.MaterialName = formulaDetailModel.MaterialName;

                            _formulaDetailModel.BucketDoor = formulaDetailModel.BucketDoor;
                            _formulaDetailModel.ConduitNo = formulaDetailModel.ConduitNo;
                            // ConduitNo "NO.05" gives BucketNo "05". A blank ConduitNo gives an
                            // empty BucketNo, for which the tank lookup in OnS_RefreshBucket
                            // fails.
                            _formulaDetailModel.BucketNo = string.IsNullOrWhiteSpace(formulaDetailModel.ConduitNo) ? "" : formulaDetailModel.ConduitNo.Replace("NO.", "");
                            _formulaDetailModel.BucketStation = formulaDetailModel.BucketStation;
                            _formulaDetailModel.SetValue = formulaDetailModel.SetValue;
                            _formulaDetailModel.Tolerance = formulaDetailModel.Tolerance;
                            // A tolerance band around the set value: SetValue 2.5 with Tolerance
                            // 0.1 gives limits 2.6 and 2.4. The lower limit is clamped at 0, so
                            // SetValue 0.05 with Tolerance 0.1 gives 0.
                            _formulaDetailModel.OverproofUp = formulaDetailModel.SetValue + formulaDetailModel.Tolerance;
                            _formulaDetailModel.OverproofDown = (formulaDetailModel.SetValue - formulaDetailModel.Tolerance) > 0 ? formulaDetailModel.SetValue - formulaDetailModel.Tolerance : 0;

                            _formulaDetailModel.MaterialMeteringState = MaterialMeasuringEnum.Waiting;

                            _formulaDetailModel.listWOBatchs = new List<WorkOrderBatchModel>();
                            // One batch entry for each remaining batch, from CurrentBatch to Batch
                            // inclusive, so CurrentBatch 3 and Batch 5 create batches 3, 4 and 5.
                            // If CurrentBatch is above Batch, the list stays empty.
                            for (int i = CurrentWorkOrder.CurrentBatch; i <= CurrentWorkOrder.Batch; i++)
                            {
                                WorkOrderBatchModel _woBatchModel = new WorkOrderBatchModel();
                                _woBatchModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                                _woBatchModel.Batch = i;
                                _woBatchModel.SetValue = _formulaDetailModel.SetValue;
                                _woBatchModel.ActualValue = 0;
                                _woBatchModel.BatchMeteringState = WOBatchMeasuringEnum.Waiting;
                                _formulaDetailModel.listWOBatchs.Add(_woBatchModel);
                            }
                            CurrentWorkOrder.listBucketFormulas.Add(_formulaDetailModel);
                        }
                        b = true;
                    }
                    else
                    {
                        b = false;
                    }
                }
                else
                {
                    b = false;
                }
                return b;
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
                return false;
            }
        }
       
        /// <summary>
        /// Writes the state on a worker thread and raises EWorkOrderChange when done. The event
        /// fires whether or not the write succeeded, because failures are only logged inside the
        /// worker.
        /// </summary>
        protected void UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += delegate(object send, DoWorkEventArgs args)
                {
                    try
                    {
                        b_WorkOrder.UpdateWorkOrderState(strWorkOrderNo, OrderState);
                    }
                    catch (Exception er)
                    {
                        Log.GetIns().WriteErrorLog(er, LogType.NoteLog);
                    }


                };
                bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                {
                    if (EWorkOrderChange != null)
                        EWorkOrderChange(strWorkOrderNo);
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Stores an alarm row on a worker thread. The order number and batch are read from
        /// CurrentWorkOrder when the worker runs, not when AddAlarm is called. StationNo, AlarmFlag
        /// and obj are not stored.
        /// </summary>
        protected void AddAlarm(AlarmEnum AlarmType, int StationNo, bool AlarmFlag, string AlarmNo, object obj)
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            AlarmModel alarmModel = new AlarmModel();
                            alarmModel.AlarmCode = ((int)AlarmType).ToString();
                            alarmModel.AlarmMsg = AlarmNo;
                            alarmModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            alarmModel.Batch = CurrentWorkOrder.CurrentBatch;
                            b_alarm.AddAlarm(alarmModel);
                        }
                        catch (Exception er)
                        {
                            Log.GetIns().WriteErrorLog(er, LogType.NoteLog);
                        }
                    };
                    bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Saves the finished batch, with one record per material, and prints its label on a worker
        /// thread. When Mtd.CreateBarcode is set, the barcode is built from the printer's code
        /// segments. If that fails or the setting is off, the barcode falls back to order number,
        /// machine ID and four-digit batch. When the worker ends, a batch equal to the last batch
        /// marks the order complete, and EWorkOrderChange is raised.
        /// </summary>
        protected void AddWeighingRecordandPrintBarcode(WorkOrderBatchModel woBatchModel)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("保存称量记录");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));

                WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();

                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                            // Order data is read from CurrentWorkOrder inside the worker, so it
                            // reflects the state at the time the worker runs.
                            workOrderCompletionBarcodeModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            workOrderCompletionBarcodeModel.ProductNo = CurrentWorkOrder.ProductNo;
                            workOrderCompletionBarcodeModel.Batch = CurrentWorkOrder.CurrentBatch;
                            workOrderCompletionBarcodeModel.FinishBatch = CurrentWorkOrder.Batch;
                            workOrderCompletionBarcodeModel.OperatorID = UserAuthority.Common.Mtd.UserName;

                            if (Mtd.CreateBarcode)
                            {
                                try
                                {
                                    #region 
                                    if (barcodePrinter != null)
                                    {
                                        if (barcodePrinter.printService.printCodeTypes != null && barcodePrinter.printService.printCodeTypes.Count > 0)
                                        {
                                            // Valid segments other than TimeCode are filled in
                                            // Order sequence. SerialNumber and unknown types keep
                                            // their text until the serial lookup below.
                                            foreach (PrintBarcode.PrintCodeType p4 in barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type != "TimeCode" && ww.ValidFlag).OrderBy(order => order.Order))
                                            {
                                                switch (p4.Type)
                                                {
                                                    case "FactoryCode":
                                                        if (p4.ValidFlag)
                                                        {
                                                            p4.Text = Mtd.BU_Code;
                                                        }
                                                        break;
                                                    case "MachineCode":
                                                        if (p4.ValidFlag)
                                                        {
                                                            // MachineCode: machine ID 7 with Length 3 gives
                                                            // "007". An ID longer than Length keeps its leading
                                                            // characters.
                                                            p4.Text = Mtd.MachineID.ToString().Length <= p4.Length ? Mtd.MachineID.ToString().PadLeft(p4.Length,'0') : Mtd.MachineID.ToString().Substring(0, p4.Length);
                                                        }
                                                        break;
                                                    case "FormulaCode":
                                                        if (p4.ValidFlag)
                                                        {
                                                            // FormulaCode: a blank formula becomes Length zeros.
                                                            // A shorter number is used without padding, and a
                                                            // longer one is cut to Length.
                                                            p4.Text =
                                                                string.IsNullOrWhiteSpace(CurrentWorkOrder.FormulaNo) ? "0".PadLeft(p4.Length, '0')
                                                                : CurrentWorkOrder.FormulaNo.ToString().Length <= p4.Length ? CurrentWorkOrder.FormulaNo.ToString()
                                                                : CurrentWorkOrder.FormulaNo.ToString().Substring(0, p4.Length);
                                                        }
                                                        break;
                                                    case "ProductCode":
                                                        if (p4.ValidFlag)
                                                        {
                                                            // ProductCode: handled like FormulaCode, except that
                                                            // a shorter product number is left-padded with
                                                            // zeros.
                                                            p4.Text =
                                                                string.IsNullOrWhiteSpace(CurrentWorkOrder.ProductNo) ? "0".PadLeft(p4.Length, '0')
                                                                : CurrentWorkOrder.ProductNo.ToString().Length <= p4.Length ? CurrentWorkOrder.ProductNo.ToString().PadLeft(p4.Length,'0')
                                                                : CurrentWorkOrder.ProductNo.ToString().Substring(0, p4.Length);
                                                        }
                                                        break;
                                                    case "OperatorCode":
                                                        if (p4.ValidFlag)
                                                        {
                                                            // OperatorCode: the logged-in user name, cut to
                                                            // Length. A blank name gives an empty segment.
                                                            p4.Text =
                                                                string.IsNullOrWhiteSpace(UserAuthority.Common.Mtd.UserName) ? ""
                                                                : UserAuthority.Common.Mtd.UserName.Length <= p4.Length ? UserAuthority.Common.Mtd.UserName
                                                                : UserAuthority.Common.Mtd.UserName.Substring(0, p4.Length);
                                                        }
                                                        break;
                                                    case "WeightCode":
                                                        if (p4.ValidFlag)
                                                        {
                                                            // WeightCode: the total actual weight of this batch
                                                            // over all materials, times 10000, rounded up.
                                                            // Weights 1.2345 and 0.5 give 17345, shown as
                                                            // "00017345" with Length 8. A longer number keeps
                                                            // its first Length digits.
                                                            int weight = (int)Math.Ceiling(CurrentWorkOrder.listBucketFormulas.Sum(f => (double)f.listWOBatchs.Where(w => w.Batch == woBatchModel.Batch).Sum(w => w.ActualValue)) * 10000);
                                                            p4.Text = weight.ToString().Length <= p4.Length ? weight.ToString().PadLeft(p4.Length, '0') : weight.ToString().Substring(0, p4.Length);
                                                        }
                                                        break;
                                                }
                                            }
                                            // barcode_All joins the valid segments marked with
                                            // BarcodeFlag, leaving out TimeCode. It is sent with
                                            // the time format, and the first returned row supplies
                                            // the time head and serial number.
                                            string barcode_All = string.Join("", barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type != "TimeCode" && ww.ValidFlag && ww.BarcodeFlag).OrderBy(order => order.Order).Select(bt => bt.Text));

                                            #region 获取打印条码


                                            // Default time format, used when the printer defines
                                            // no TimeCode segment.
                                            string serialno = "YYMMDD";
                                            PrintBarcode.PrintCodeType timecode = barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type == "TimeCode").FirstOrDefault();
                                            if (timecode != null)
                                            {
                                                serialno = timecode.Format;
                                            }
                                            DataSet ds = b_WeighingRecord.GetPrintBarcode(serialno, barcode_All);
                                            PrintBarcode.PrintCodeType serialnumber = barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type == "SerialNumber").FirstOrDefault();
                                            // With no row, TimeCode and SerialNumber keep their
                                            // previous text. A missing table throws, which leads
                                            // to the fallback barcode in the catch below.
                                            if (ds.Tables[0].Rows.Count > 0)
                                            {
                                                if (timecode != null)
                                                {
                                                    timecode.Text = ds.Tables[0].Rows[0]["headTime"].ToString();
                                                }
                                                if (serialnumber != null)
                                                {
                                                    // Serial 42 with Length 4 becomes "0042".
                                                    serialnumber.Text = ds.Tables[0].Rows[0]["serialnumber"].ToString().PadLeft(serialnumber.Length,'0');
                                                }
                                            }

                                            // The full barcode joins every valid segment in Order,
                                            // including TimeCode, whether or not BarcodeFlag is
                                            // set.
                                            workOrderCompletionBarcodeModel.Barcode = string.Join("", barcodePrinter.printService.printCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order).Select(barcode => barcode.Text));

                                            #endregion


                                        }
                                    }
                                    #endregion
                                }
                                catch (Exception er)
                                {
                                    Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
                                    // Fallback format: order W100, machine 3 and batch 12 give
                                    // "W10030012".
                                    workOrderCompletionBarcodeModel.Barcode = CurrentWorkOrder.WorkOrderNo + Mtd.MachineID + CurrentWorkOrder.CurrentBatch.ToString("0000");
                                }
                            }
                            else
                            {
                                workOrderCompletionBarcodeModel.Barcode = CurrentWorkOrder.WorkOrderNo + Mtd.MachineID + CurrentWorkOrder.CurrentBatch.ToString("0000");
                            }

                            // One record for each material that has this batch. SetValue comes
                            // from the material, and WeighingValue from that batch's actual
                            // weight.
                            foreach (FormulaDetailModel f in CurrentWorkOrder.listBucketFormulas)
                            {
                                WorkOrderBatchModel woBatch = f.listWOBatchs.Where(w => w.Batch == woBatchModel.Batch).FirstOrDefault();
                                if (woBatch != null)
                                {
                                    WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                                    weighingRecordModel.Batch = woBatch.Batch;
                                    weighingRecordModel.MaterialNo = f.MaterialNo;
                                    weighingRecordModel.MaterialName = f.MaterialName;
                                    weighingRecordModel.ChannelNo = f.ConduitNo;
                                    weighingRecordModel.SetValue = (decimal)f.SetValue;
                                    weighingRecordModel.WeighingValue = woBatch.ActualValue;
                                    workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(weighingRecordModel);
                                }
                            }

                            b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel);

                            arrLog.Clear();
                            arrLog.Add(string.Format("打印条码:{0}", workOrderCompletionBarcodeModel.Barcode));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, global::Common.TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.Running));

                            // The printed total is the sum of the recorded weights, or 0 when the
                            // list is null.
                            double weighingTotalValue = (double)(workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue));

                            // Printing also needs Mtd.PrintBarcode; the record is saved either
                            // way.
                            if (barcodePrinter != null && Mtd.PrintBarcode)
                                barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, CurrentWorkOrder.CurrentBatch.ToString(), workOrderCompletionBarcodeModel.ProductNo, weighingTotalValue, workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
                        }
                        catch (Exception er)
                        {
                            Log.GetIns().WriteErrorLog(er, LogType.NoteLog);
                        }
                    };
                    bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        // Batch holds the batch just saved, and FinishBatch the order's last
                        // batch, so here only the last batch completes the order. This update runs
                        // synchronously on the thread that started the worker.
                        if (workOrderCompletionBarcodeModel.FinishBatch == workOrderCompletionBarcodeModel.Batch)
                        {
                            workOrderCompletionBarcodeModel.isComplete = true;
                            bool ResultWorkOrderCG = b_WorkOrder.UpdateWorkOrderState(workOrderCompletionBarcodeModel.WorkOrderNo, workOrderCompletionBarcodeModel.isComplete ? (int)WorkOrderStateEnum.Complete : (int)WorkOrderStateEnum.Ready);
                        }
                        if (EWorkOrderChange != null)
                            EWorkOrderChange(workOrderCompletionBarcodeModel.WorkOrderNo);
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Stores one material's weighing for one batch at once. When the write is done, bucket
        /// stock is reloaded so the tanks show the new quantity.
        /// </summary>
        protected void AddRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += delegate(object send, DoWorkEventArgs args)
                {
                    try
                    {
                        b_WeighingRecord.AddRealTimeWeighingRecord(weighingRecordModel);
                    }
                    catch (Exception er)
                    {
                        Log.GetIns().WriteErrorLog(er, LogType.NoteLog);
                    }
                };
                bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                {
                    GetBucketStock();
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        #endregion
        #region Form

        /// <summary>
        /// Opens the manual station form modally over the live station data. The handlers below
        /// forward its commands to the active device link, and this call returns when the form
        /// closes.
        /// </summary>
        public void OnS_ShowManual()
        {
            try
            {
                SemiScaleManual semiScaleManual = new SemiScaleManual(MStationsRealTime);
                semiScaleManual.EFormClose += new SemiScaleManual.FormClose(semiScaleManual_EFormClose);
                semiScaleManual.EMStationParamSave += new SemiScaleManual.StationParamArgs(semiScaleManual_EStationParamSave);
                semiScaleManual.EMStationOperation += new SemiScaleManual.MStationOperationEventArgs(semiScaleManual_EMStationOperation);
                semiScaleManual.EMStationFeedIn += new SemiScaleManual.MStationFeedInEventArgs(semiScaleManual_EMStationFeedIn);
                semiScaleManual.EBStationOperation += new SemiScaleManual.BStationOperationEventArgs(semiScaleManual_EBStationOperation);
                semiScaleManual.ShowDialog();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        void semiScaleManual_EFormClose()
        {
            try
            {

            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Station parameters saved in the manual form are written to the device, with keys and
        /// values passed through unchanged.
        /// </summary>
        void semiScaleManual_EStationParamSave(Dictionary<int, int> dicParam)
        {
            try
            {
                if (saScale != null)
                    saScale.WriteMStationParam(dicParam);
                else if (mtbsScale != null)
                    mtbsScale.WriteMStationParam(dicParam);
                else if (opcScale != null)
                    opcScale.WriteMStationParam(dicParam);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
        /// <summary>
        /// Station move commands from the form, with the operation's argument passed through.
        /// </summary>
        void semiScaleManual_EMStationOperation(MStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                if (saScale != null)
                    saScale.WriteMStationPosit(stationOperationEnum, obj);
                else if (mtbsScale != null)
                    mtbsScale.WriteMStationPosit(stationOperationEnum, obj);
                else if (opcScale != null)
                    opcScale.WriteMStationPosit(stationOperationEnum, obj);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Feed-in request for a station and bucket door, from the manual form.
        /// </summary>
        void semiScaleManual_EMStationFeedIn(int StationNo, int BucketDoor)
        {
            try
            {
                if (saScale != null)
                    saScale.WriteMStationFeedin(StationNo, BucketDoor);
                else if (mtbsScale != null)
                    mtbsScale.WriteMStationFeedin(StationNo, BucketDoor);
                else if (opcScale != null)
                    opcScale.WriteMStationFeedin(StationNo, BucketDoor);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Batch station commands from the form, with the operation's argument passed through.
        /// </summary>
        void semiScaleManual_EBStationOperation(BStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                if (saScale != null)
                    saScale.WriteBStationPosit(stationOperationEnum, obj);
                else if (mtbsScale != null)
                    mtbsScale.WriteBStationPosit(stationOperationEnum, obj);
                else if (opcScale != null)
                    opcScale.WriteBStationPosit(stationOperationEnum, obj);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Opens the system config form modally with the setting groups of the active link; with no
        /// link, the form gets an empty list. The form is kept in frmSystemConfig so parameter
        /// readings reach it. Selecting a tab reads that group, saving writes values, and
        /// ModifySystemConfig reloads the scale parameters.
        /// </summary>
        public void OnS_ShowSystemConfig(string Lanaguage, List<WordCodeGroupModel> listWordCodeGroupModels)
        {
            try
            {
                List<SystemSettingGroup> systemSettingGroups = new List<SystemSettingGroup>();
                if (saScale != null)
                    systemSettingGroups = saScale.ONS_GetSystemSettingGroups();
                else if (mtbsScale != null)
                    systemSettingGroups = mtbsScale.ONS_GetSystemSettingGroups();
                else if (opcScale != null)
                    systemSettingGroups = opcScale.ONS_GetSystemSettingGroups();
                frmSystemConfig = new frm_SystemConfig(systemSettingGroups, Lanaguage, listWordCodeGroupModels);
                frmSystemConfig.ModifySystemConfig += new frm_SystemConfig.delModifyFactoryConfig(GetScaleWeighingParams);
                frmSystemConfig.SaveDoubleValue += new frm_SystemConfig.SaveDoubleValueEventArgs(frmSystemConfig_SaveDoubleValue);
                frmSystemConfig.TagSelected += new frm_SystemConfig.TagSelectedEventArgs(systemConfigBase_TagSelected);

                frmSystemConfig.ShowDialog();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Reads the selected group from the device. System parameter readings reach the form
        /// through saScale_EGetDoubleParameterComplete.
        /// </summary>
        void systemConfigBase_TagSelected(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
                if (saScale != null)
                    saScale.MGetParameter(systemSettingType);
                else if (mtbsScale != null)
                    mtbsScale.MGetParameter(systemSettingType);
                else if (opcScale != null)
                    opcScale.MGetParameter(systemSettingType);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Writes the edited values. The device's save acknowledgement triggers a new read in
        /// saScale_ESaveParameterComplete.
        /// </summary>
        void frmSystemConfig_SaveDoubleValue(SystemSettingTypeEnum SystemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
                if (saScale != null)
                    saScale.MSaveDoubleParameter(SystemSettingType, dicValue);
                else if (mtbsScale != null)
                    mtbsScale.MSaveDoubleParameter(SystemSettingType, dicValue);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// 工单批次变更: a changed batch count of the loaded order (other orders are ignored).
        /// </summary>
        public void OnS_WorkOrderBatchUpdate(string WorkOrderNo, int Batch)
        {
            try
            {
                // Only Batch changes, so the batch lists built by GetWorkOrder keep their length.
                // The new value is used as FinishBatch in the completion check of
                // AddWeighingRecordandPrintBarcode.
                if (CurrentWorkOrder.WorkOrderNo == WorkOrderNo)
                    CurrentWorkOrder.Batch = Batch;
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }

        /// <summary>
        /// Feeds typed or received barcode text into the scanner's handler with a null sender.
        /// Without fool-proofing, it does nothing.
        /// </summary>
        public void ManualBarcode_DataReceived(string data)
        {
            try
            {
                if (barcodeScanning != null)
                {
                    barcodeScanning.netBarcode_DataReceived(null, data);
                }
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
        /// <summary>
        /// 添加原料桶效验（料桶原料条码绑定判断）
        /// </summary>
        public void BarcodeScanning_AddBarcodeComplete(int BucketNO, object obj)
        {
            // A barcode was bound to a bucket. Both stock figures are reloaded for all tanks, not
            // only the given bucket.
            try
            {
                GetBucketStock();
                GetMaterialStock();
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }


        /// <summary>
        /// Logs the scan result and passes the dictionary to the device. More than one entry means
        /// a bucket number came with the indicator signal. A missing ScanningOK or BucketNo key
        /// throws and is logged, and the device write is skipped.
        /// </summary>
        public void BarcodeScanning_ScanBarcodeComplete(Dictionary<string, int> dic, object obj)
        {
            try
            {
                if (dic.Count > 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("扫码完成，写入指示灯信号-{0}和桶号-{1}", dic["ScanningOK"], dic["BucketNo"]));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, bLogName);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("扫码完成，写入指示灯信号-{0}", dic["ScanningOK"]));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.BasicHardware, bLogName);
                }
                if (saScale != null)
                    saScale.WriteBarcodeScaning(dic);
            }
            catch (Exception er)
            {
                Log.GetIns().WriteErrorLog(er, LogType.TotalLog);
            }
        }
        #endregion

        #endregion
    }
}
