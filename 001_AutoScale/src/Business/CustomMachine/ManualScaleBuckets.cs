/*
 * Runs a work order one formula material at a time: it loads the next order from the database, has
 * the MScaleEx device open each material's bucket, weighs it on a serial platform scale, then
 * stores records and prints a barcode per finished batch. Control moves by events:
 * NextMaterialMeteringJudge marks a material and requests its bucket, the bucket-open reply starts
 * weighing, a confirm signal or the OK timer stops it, and the scale's weight report records it
 * and picks the next material, the next batch or a full reset. The items in
 * CurrentWorkOrder.listFormulaDetails and their MaterialMeteringState are the shared state, and
 * database and printer work runs on BackgroundWorker threads.
 */
using AutoScale.BarcodePrint;
using AutoScale.BLL;
using AutoScale.BLL.Forms;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Business.CustomModel;
using AutoScale.Business.CustomScale;
using AutoScale.Business.PropertyUI;
using AutoScale.Forms;
using AutoScale.Model;
using AutoScale.Model.XML;
using Common;
using PCManualScale.CustomScale;
using PCManualScale.Model;
using FormulaDetailModel = AutoScale.Model.FormulaDetailModel;
using VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;
using System;
using CustomControl;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using PrintCodeType = AutoScale.BarcodePrint.SystemClass.PrintBarcode.PrintCodeType;

namespace AutoScale.Business.CustomMachine
{
    /// <summary>
    /// 手动称量
    /// </summary>
    public class ManualScaleBuckets
    {
        /// <summary>
        /// Signature of EWorkOrderChange; the argument is the work order number the change
        /// concerns, and OnS_SystemRestart passes an empty string when no order is loaded.
        /// </summary>
        public delegate void WorkOrderChangeEventArgs(string workOrderNo);
        #region 变量、属性、委托事件
        /// <summary>
        /// 日志信息
        /// </summary>
        public ArrayList arrLog;
        /// <summary>
        /// Data-access objects called from BackgroundWorker threads: b_WorkOrder loads orders and
        /// writes their state, b_WeighingRecord stores weighing records and returns barcode serial
        /// data, b_alarm stores alarms and bmb reads bucket stock quantities.
        /// </summary>
        B_WorkOrder b_WorkOrder = new B_WorkOrder();
        B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();
        B_MainForm b_MainForm = new B_MainForm();
        B_Alarm b_alarm = new B_Alarm();
        B_MaterialAndBucket bmb = new B_MaterialAndBucket();
        /// <summary>
        /// 系统状态
        /// </summary>
        private SystemStatusFlagEnum SystemStatusFlag;
        /// <summary>
        /// 称重确认
        /// </summary>
        private bool _WeightConformValue = false;
        /// <summary>
        /// 条码打印接口
        /// </summary>
        private Printer barcodePrinter;
        /// <summary>
        /// saManual参数请求窗体
        /// </summary>
        private frm_SystemConfig frmSystemConfig;
        /// <summary>
        /// 台秤
        /// </summary>
        private PlatformScale platformScale;
        /// <summary>
        /// 安勤
        /// </summary>
        private MScaleEx mScaleEx;
        /// <summary>
        /// Created only when Mtd.FoolProofing is set; otherwise it stays null and
        /// ManualBarcode_DataReceived ignores input, so any new use must check for null too.
        /// </summary>
        private MBarcodeScanning barcodeScanning;
        /// <summary>
        /// 上包重量
        /// </summary>
        private decimal _PreSumWeight = 0.0m;
        /// <summary>
        /// 工单转换对象
        /// </summary>
        private ConvertHelper<FormulaDetailModel> chFormulaDetailModel = new ConvertHelper<FormulaDetailModel>();

        /// <summary>
        /// Collects device-level flags (scale connection, device connection and error, Ready,
        /// Running, Loading, reset state) that the handlers below set as events arrive.
        /// </summary>
        public MachineNotify MachineRealTime { get; set; }
        /// <summary>
        /// Each bucket is a TankNotify property on this object, found by name: bucket 3 is
        /// TankNotify_NO_03 and bucket 12 is TankNotify_NO_12. OnS_SystemRestart,
        /// OnS_BatchMeasuringComplete and OpenBucketJudge cast every public property to TankNotify,
        /// so a property of another type would make those loops throw into their catch blocks part
        /// way through.
        /// </summary>
        public TanksNotify TanksRealTime { get; set; }

        /// <summary>
        /// 当前工单
        /// </summary>
        public MWorkOrderModel CurrentWorkOrder { get; set; }
        /// <summary>
        /// Raised after work order state changes, both from worker completion callbacks and
        /// directly from OnS_SystemRestart, with the order number concerned.
        /// </summary>
        public event WorkOrderChangeEventArgs EWorkOrderChange;

        /// <summary>
        /// 重量确认值
        /// </summary>
        public bool WeightConformValue
        {
            // Only a change to true triggers OnS_EWeightConfirm: a device sending true, true, true
            // confirms once, and the signal must drop to false before the next true counts again.
            // The OK-timer path calls OnS_EWeightConfirm directly and does not pass through this
            // flag.
            get { return _WeightConformValue; }
            set
            {
                //由false变为true时 才执行
                if (_WeightConformValue != value)
                {
                    _WeightConformValue = value;
                    if (value)
                    {
                        OnS_EWeightConfirm();
                    }
                }
            }
        }
        /// <summary>
        /// Log name for scanner messages, kept apart from the Scale020 log used by the weighing
        /// flow.
        /// </summary>
        private string bLogName = "BarcodeScanning";
        #endregion
        #region 构造析构函数
        /// <summary>
        /// Order matters here: mScaleEx is nulled first so scale light writes are skipped until the
        /// device object exists, arrLog is created before InitLoadSAScale because its reset call
        /// clears it, and InitLoadScale must run before InitLoadSAScale because that reset
        /// dereferences platformScale. Any exception skips every later step and leaves a partly
        /// initialised object, with only a log entry.
        /// </summary>
        public ManualScaleBuckets(ScaleModel scaleModel)
        {
            try
            {
                #region SA初始化
                mScaleEx = null;
                #endregion
                arrLog = new ArrayList();
                #region 初始化
                // Picks the printer profile name. Mtd.FactoryCode is upper-cased before the
                // comparison, so FactoryCode2DBarcode must itself be upper case to match; the same
                // test later chooses the barcode layout in AddWeighingRecordandPrintBarcode.
                if (Mtd.FactoryCode.ToUpper() == Mtd.FactoryCode2DBarcode)
                    barcodePrinter = new Printer("Scale012DBarcode");
                else
                    barcodePrinter = new Printer("Scale01");
                MachineRealTime = new MachineNotify();
                TanksRealTime = new TanksNotify();
                CurrentWorkOrder = new MWorkOrderModel();
                #endregion
                #region 条码枪通讯
                // Scanner wiring: AddBarcodeComplete refreshes stock and ScanBarcodeComplete
                // forwards the scan result to the device; both exist only with Mtd.FoolProofing
                // on.
                if (Mtd.FoolProofing)
                {
                    barcodeScanning = new MBarcodeScanning(TanksRealTime);
                    barcodeScanning.AddBarcodeComplete += new AutoScale.Business.CustomScale.MBarcodeScanning.ScanBarcodeCompleteEventArgs2(BarcodeScanning_AddBarcodeComplete);
                    barcodeScanning.ScanBarcodeComplete += new AutoScale.Business.CustomScale.MBarcodeScanning.ScanBarcodeCompleteEventArgs(BarcodeScanning_ScanBarcodeComplete);
                }
                #endregion
                #region 台秤初始化
                InitLoadScale(scaleModel);
                #endregion
                #region 安勤初始化
                InitLoadSAScale();
                #endregion
                #region 料桶额定值
                // Each of the three loaders below starts its own BackgroundWorker and returns at
                // once, so the constructor finishes before tank materials, scale parameters and
                // stock are filled in.
                GetMaterialTank();
                #endregion
                #region 称重参数
                GetScaleWeighingParams();
                #endregion
                #region 原料库存
                GetMaterialStock(isInitLoad: true);
                #endregion
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 料桶明细
        /// </summary>
        public void GetMaterialTank()
        {
            // Fills each tank's MaterialNo on a worker thread from GetBucketsInfo rows. BucketNo
            // is converted to an integer and formatted to two digits before the name lookup, so a
            // row with BucketNo 5 or 05 both reach TankNotify_NO_05; rows with no matching
            // property are skipped, and a non-numeric BucketNo throws and ends the loop in the
            // inner catch.
            try
            {
                BackgroundWorker bWorker = new BackgroundWorker();
                bWorker.DoWork += (send, args) =>
                {
                    try
                    {
                        DataTable datatable = new B_ManualScale().GetBucketsInfo();
                        foreach (DataRow row in datatable.Rows)
                        {
                            Type type = TanksRealTime.GetType();
                            System.Reflection.PropertyInfo propertyInfo = type.GetProperties().FirstOrDefault(x => x.Name == $"TankNotify_NO_{Convert.ToInt32(row["BucketNo"].ToString()):00}");
                            if (propertyInfo != null)
                            {
                                object obj = propertyInfo.GetValue(TanksRealTime, null);
                                TankNotify TankNotify = (TankNotify)obj;
                                TankNotify.MaterialNo = row["PartNo"] == null ? "" : row["PartNo"].ToString();
                            }
                        }
                    }
                    catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
                };
                bWorker.RunWorkerCompleted += (send, args) =>
                {
                    // The worker disposes itself once it finishes; nothing waits for it, so
                    // MaterialNo values stay empty until it has run.
                    bWorker.Dispose();
                };
                bWorker.RunWorkerAsync();
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }

        /// <summary>
        /// 称重参数
        /// </summary>
        public void GetScaleWeighingParams()
        {
            // Reloads the weighing parameters into RealTimeValue.manualScaleParams on a worker
            // thread and copies the zero limits, stable times and manual-tare flag into the scale
            // model. It is also the ModifySystemConfig handler of the settings dialog, so saving
            // settings there reapplies them to the scale without a restart. When platformScale is
            // null only the shared parameters are refreshed.
            try
            {
                BackgroundWorker bWorker = new BackgroundWorker();
                bWorker.DoWork += (send, args) =>
                {
                    try
                    {
                        RealTimeValue.manualScaleParams.GetMSWeightParams();
                        if (platformScale != null)
                        {
                            // Convert.ToDecimal throws on a value it cannot convert, which stops
                            // the copy at that field while the fields above it stay applied.
                            platformScale.platformScaleModel.ZeroUpperlimit = Convert.ToDecimal(RealTimeValue.manualScaleParams.ZeroUpperlimit);
                            platformScale.platformScaleModel.ZeroLowerlimit = Convert.ToDecimal(RealTimeValue.manualScaleParams.ZeroLowerlimit);
                            platformScale.platformScaleModel.ZeroStableTimes = Convert.ToDecimal(RealTimeValue.manualScaleParams.ZeroStableTimes);
                            platformScale.platformScaleModel.WeightStableTimes = Convert.ToDecimal(RealTimeValue.manualScaleParams.WeightStableTimes);
                            platformScale.platformScaleModel.IsManualTare = RealTimeValue.manualScaleParams.IsManualTare;
                        }
                    }
                    catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
                };
                bWorker.RunWorkerCompleted += (send, args) =>
                {
                    bWorker.Dispose();
                };
                bWorker.RunWorkerAsync();
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        #endregion
        #region 称重接收相关
        /// <summary>
        /// 上包重量属性 赋值时会给台秤类赋值
        /// </summary>
        private decimal PreSumWeight
        {
            // PreSumWeight is the raw scale reading already taken by earlier materials of the
            // batch; every reading and report is reduced by it. The setter pushes each new value
            // into platformScaleModel as well, so the scale class judges ranges against the same
            // offset; assign through the property, not the backing field, or the two values drift
            // apart.
            get { return _PreSumWeight; }
            set
            {
                _PreSumWeight = value;
                if (platformScale != null)
                    platformScale.platformScaleModel.PreSumWeight = value;
            }
        }
        /// <summary>
        /// 初始化磅秤连接类
        /// </summary>
        public void InitLoadScale(ScaleModel scaleModel)
        {
            // Builds the serial settings from scaleModel and creates the scale class chosen by
            // Mtd.MSCommType: 0 selects PlatformScaleSmall, any other value PlatformScaleBig. The
            // same setting later decides whether PreSumWeight accumulates across materials.
            try
            {
                //台秤串口通讯对象
                SerialPortModel model = new SerialPortModel();
                model.PortName = scaleModel.PortName;
                model.BaudRate = scaleModel.BaudRate;
                model.Parity = scaleModel.Parity;
                model.DataBits = scaleModel.DataBits;
                model.StopBits = scaleModel.StopBits;
                //初始化台秤类
                if (Mtd.MSCommType == 0)
                    platformScale = new PlatformScaleSmall(model);
                else
                    platformScale = new PlatformScaleBig(model);
                // Eight scale events are routed into this class; the weighing flow depends on
                // EWeightOkTime and EWeightUpLoadCompleted, while the three range events only log
                // and drive the device lights.
                platformScale.ERealState += new PCManualScale.Common.DelegateEventHandler.StateArgs(platformScale_ERealState);  //台秤状态事件传递
                platformScale.ERealWeight += new PCManualScale.Common.DelegateEventHandler.WeightArgs(platformScale_ERealWeight); //实时称重读数传递
                platformScale.EZeroingCompleted += new PCManualScale.Common.DelegateEventHandler.StateArgs(platformScale_EZeroingCompleted);  //零点判断完成
                platformScale.EWeightInRange += new PCManualScale.Common.DelegateEventHandler.StateArgs(platformScale_EWeightInRange);  //重量在范围以内
                platformScale.EWeightOverRange += new PCManualScale.Common.DelegateEventHandler.StateArgs(platformScale_EWeightOverRange);  //重量超重
                platformScale.EWeightUnderRange += new PCManualScale.Common.DelegateEventHandler.StateArgs(platformScale_EWeightUnderRange);  //重量不足
                platformScale.EWeightOkTime += new PCManualScale.Common.DelegateEventHandler.CommonArgs(platformScale_EWeightOkTime);  //重量确认时间
                platformScale.EWeightUpLoadCompleted += new PCManualScale.Common.DelegateEventHandler.WeightArgs(platformScale_EWeightUpLoadCompleted);  //稳定性判断完成，上报重量
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 台称连接状态请求
        /// </summary>
        public void platformScale_ERealState(bool value)
        {
            try
            {
                // Connection state from the scale; OnS_EWeightConfirm refuses to confirm while
                // this is false.
                MachineRealTime.ScaleState = value;
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 实时重量请求
        /// </summary>
        public void platformScale_ERealWeight(decimal value)
        {
            try
            {
                // The shown weight is net of earlier materials: with PreSumWeight 5.0 and a raw
                // reading of 8.2, RealTimeWeight becomes 3.2, which is the value
                // OnS_EWeightConfirm checks against the material's limits.
                CurrentWorkOrder.RealTimeWeight = value - PreSumWeight;
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 零点判断完成
        /// </summary>
        public void platformScale_EZeroingCompleted(bool zerostate)
        {
            try
            {
                arrLog = new ArrayList();
                // Only logs the zeroing result; the zero state used by confirmation is
                // platformScale.IsZeroing, read directly.
                arrLog.Add($"计量开始，零点判断结果-{(zerostate ? "true" : "false")}");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 重量在范围以内
        /// </summary>
        public void platformScale_EWeightInRange(bool weightstate)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add($"重量正常，亮绿灯");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                // Light writes are skipped while mScaleEx is null, which is the case during
                // construction before InitLoadSAScale runs.
                if (mScaleEx != null)
                    mScaleEx.WriteWeighingLightSignal(WeighingLightSignalEnum.合格);
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 重量超重
        /// </summary>
        public void platformScale_EWeightOverRange(bool weightstate)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add($"重量超重，亮红灯");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                if (mScaleEx != null)
                    mScaleEx.WriteWeighingLightSignal(WeighingLightSignalEnum.超重);
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 重量不足
        /// </summary>
        public void platformScale_EWeightUnderRange(bool weightstate)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add($"重量不足，亮黄灯");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                if (mScaleEx != null)
                    mScaleEx.WriteWeighingLightSignal(WeighingLightSignalEnum.不足);
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 重量确认时间
        /// </summary>
        private void platformScale_EWeightOkTime(object obj)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add($"重量确认时间到，计量结束");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                // The OK timer calls OnS_EWeightConfirm directly, so a timed confirmation runs the
                // same checks as a device confirm but is not blocked by WeightConformValue already
                // being true.
                OnS_EWeightConfirm();
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 上报重量
        /// </summary>
        public void platformScale_EWeightUpLoadCompleted(decimal weight)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取台秤上报重量：" + weight.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                // The scale reports a raw weight; subtracting PreSumWeight gives this material's
                // own weight, e.g. raw 8.2 with 5.0 already on the scale reports 3.2. This report,
                // not the confirm step, is what records the material and moves the order on.
                OnS_WeightUpLoadCompleted(weight - PreSumWeight);
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        #endregion
        #region 安勤通讯相关
        /// <summary>
        /// 初始化磅秤连接类
        /// </summary>
        public void InitLoadSAScale()
        {
            try
            {
                // Creates the device object and subscribes its events before OnS_SystemRestart
                // runs, so the reset's writes of status flag 0 and all lights off go to this new
                // instance.
                mScaleEx = new MScaleEx();
                mScaleEx.EConnectionRealTime += new MScaleEx.RealTimeStateEventArgs(saScale_EConnectionRealTime);  //连接状态
                mScaleEx.ERealTimeValue += new MScaleEx.RealTimeValueEventArgs(saScale_ERealTimeValue);//安勤回传数据
                mScaleEx.ESystemStatusFlag += new MScaleEx.SystemStatusFlagEventArgs(saScale_ESystemStatusFlag);
                mScaleEx.EWeighingLight += new MScaleEx.WeighingLightEventArgs(saScale_EWeighingLight);
                mScaleEx.ESaveParameterComplete += new MScaleEx.SaveParameterActionEventArgs(saScale_ESaveParameterComplete);//参数保存
                mScaleEx.EGetDoubleParameterComplete += new MScaleEx.GetDoubleValueEventArgs(saScale_EGetDoubleParameterComplete);//参数请求回传
                mScaleEx.EBucketOpenComplete += new MScaleEx.CommonEventArgs(saScale_EBucketOpenComplete);
                //系统启动初始化
                OnS_SystemRestart();
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// saScale连线状态监控
        /// </summary>
        private void saScale_EConnectionRealTime(bool value)
        {
            try
            {
                // PLCError is always set to the inverse of PLCState, so the two never disagree
                // after a connection event.
                MachineRealTime.PLCState = value;
                MachineRealTime.PLCError = !MachineRealTime.PLCState;
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// saScale报警信号复位请求
        /// </summary>
        public virtual void saScale_EAlarmRealTime(Dictionary<int, bool> dicValue)
        {
            try
            {
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// saScale回传值更新
        /// </summary>
        private void saScale_ERealTimeValue(Dictionary<string, bool> dicValue)
        {
            try
            {
                // Each key in the update is handled on its own: WeightConfirm feeds the
                // edge-triggered WeightConformValue, and keys starting with OutFeedOpenLock_NO_
                // set the lid lock flag of that bucket, so one message can carry several buckets.
                foreach (var item in dicValue.Keys)
                {
                    //条码输入模式按钮信号
                    switch (item)
                    {
                        case "WeightConfirm":    //重量确认
                            WeightConformValue = dicValue[item];
                            break;
                    }
                    if (item.StartsWith("OutFeedOpenLock_NO_"))//料桶出料门开关
                    {
                        // The text after the prefix is parsed as the bucket number, e.g.
                        // OutFeedOpenLock_NO_5 and OutFeedOpenLock_NO_05 both map to
                        // TankNotify_NO_05; a non-numeric suffix throws and ends the loop, leaving
                        // the remaining keys unprocessed.
                        TankNotify TankNotify = GetTankObject(Convert.ToInt32(item.Replace("OutFeedOpenLock_NO_", "")));
                        if (TankNotify != null)
                        {
                            // BucketNoLock is what OpenBucketJudge counts, so these updates decide
                            // whether start and confirm see zero, one or several open lids.
                            TankNotify.BucketNoLock = dicValue[item];
                        }
                    }
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 系统状态信号回传
        /// </summary>
        private void saScale_ESystemStatusFlag(int flag)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add($"系统状态旗标:{flag}完成");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 称量指示灯回传
        /// </summary>
        private void saScale_EWeighingLight(WeighingLightSignalEnum weighingLightSignal)
        {
            try
            {
                // Coloured lights are mirrored into the order only while SystemMetering is true,
                // so light signals arriving outside a run do not change it; the all-off signal is
                // applied in every case so a reset always clears it.
                switch (weighingLightSignal)
                {
                    case WeighingLightSignalEnum.合格:
                        if (CurrentWorkOrder.SystemMetering)
                            CurrentWorkOrder.weighingLightSignal = WeighingLightSignalEnum.合格;
                        break;
                    case WeighingLightSignalEnum.超重:
                        if (CurrentWorkOrder.SystemMetering)
                            CurrentWorkOrder.weighingLightSignal = WeighingLightSignalEnum.超重;
                        break;
                    case WeighingLightSignalEnum.不足:
                        if (CurrentWorkOrder.SystemMetering)
                            CurrentWorkOrder.weighingLightSignal = WeighingLightSignalEnum.不足;
                        break;
                    case WeighingLightSignalEnum.全灭:
                        CurrentWorkOrder.weighingLightSignal = WeighingLightSignalEnum.全灭;
                        break;
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 参数请求-Double
        /// </summary>
        private void saScale_EGetDoubleParameterComplete(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
                // Only connection-type parameter replies are forwarded, and only to a dialog
                // opened at least once through OnS_ShowSystemConfig; the field keeps the last
                // dialog, so replies arriving after it closes still go to that form.
                switch (systemSettingType)
                {
                    case SystemSettingTypeEnum.连线:
                        if (frmSystemConfig != null)
                        {
                            frmSystemConfig.RefreshDoubleValue(systemSettingType, dicValue);
                        }
                        break;
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 参数保存-回写成功
        /// </summary>
        private void saScale_ESaveParameterComplete(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 打开料桶
        /// </summary>
        /// <param name="obj"></param>
        private void saScale_EBucketOpenComplete(object obj)
        {
            try
            {
                // obj is the opened bucket as reported by the device; a null obj throws on
                // ToString, is logged, and weighing never starts for that material.
                arrLog = new ArrayList();
                arrLog.Add($"料桶-{obj.ToString()}开锁成功，准备计量");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                // Opening the bucket is the trigger that starts weighing: the material chosen by
                // NextMaterialMeteringJudge has been in 称重中 since before the open request, and
                // OnS_MaterialStartRun looks it up by that state.
                OnS_MaterialStartRun();
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }

        /// <summary>
        /// 添加报警信息-此时还未启动
        /// </summary>
        private void AlarmRealTime_ScaleAlarmEvent(AlarmEnum AlarmType, int StationNo, bool AlarmFlag, string AlarmNo, object obj)
        {
            try
            {
                // AddAlarm stores the type code, the alarm number text and the current order and
                // batch; the obj argument is replaced by null.
                AddAlarm(AlarmType, StationNo, AlarmFlag, AlarmNo, null); //新增报警信息
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        #endregion
        #region 手动称量业务相关

        /// <summary>
        /// 系统复归
        /// </summary>
        public void OnS_SystemRestart()
        {
            try
            {
                // Full reset to an idle state, used at start-up, after the last batch and by
                // outside callers. arrLog must already exist and platformScale must be non-null:
                // if it is null the exception skips every step below, including clearing the order
                // and writing flag 0.
                arrLog.Clear();
                arrLog.Add("系统复归开始 OnS_SystemRestart");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                // Setting PreSumWeight through the property also resets the offset held in the
                // scale model.
                PreSumWeight = 0;
                platformScale.ScaleMetering = false;   //磅秤计量状态
                platformScale.IsZeroing = false;       //磅秤零点状态
                platformScale.WeighStableTimes.Stop();
                // rEnable true with Ready and Running false leaves the device enabled but idle
                // until OnS_WorkOrderStart sets Ready and Running again.
                MachineRealTime.rEnable = true;       //设备初始完成
                MachineRealTime.Ready = false;       //设备初始完成
                MachineRealTime.Running = false;      //设备上报机台是否在运行
                MachineRealTime.Loading = false;      //设备进料中
                MachineRealTime.ResetComplete = true;    //系统复位完成
                // Clears both measuring marks on every tank so no bucket still shows as weighing
                // or finished after the reset.
                Type type = TanksRealTime.GetType();
                foreach (var item in type.GetProperties())
                {
                    object obj = item.GetValue(TanksRealTime, null);
                    TankNotify TankNotify = (TankNotify)obj;
                    TankNotify.MeasuringFlag = false;
                    TankNotify.MeasuringEndFlag = false;
                }
                // The formula list is cleared through the application dispatcher and Invoke waits
                // for it, so the list is empty before Dispose and the state update below run,
                // whatever thread raised the reset.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CurrentWorkOrder.listFormulaDetails.Clear();        //料桶
                });
                CurrentWorkOrder.Dispose();
                // An empty order number is written with Ready state; the worker's completion
                // raises EWorkOrderChange with an empty string, and the direct call below raises
                // it once more right away.
                UpdateWorkOrderState("", (int)WorkOrderStateEnum.Ready);
                if (EWorkOrderChange != null)
                    EWorkOrderChange("");
                if (mScaleEx != null)
                {
                    // Status flag 0 is written on reset; NextMaterialMeteringJudge writes 1 when
                    // it opens a bucket and OnS_WeightUpLoadCompleted writes 2 after a weight is
                    // reported.
                    mScaleEx.WriteSystemStatusFlag(0);
                    mScaleEx.WriteWeighingLightSignal(WeighingLightSignalEnum.全灭);
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 工单启动
        /// </summary>
        public void OnS_WorkOrderStart()
        {
            try
            {
                #region 判断桶盖开关逻辑是否满足
                //参数确认可以计量
                if (Mtd.OutFeedLock && OpenBucketNo > 0)
                {
                    // With outfeed locks enabled, a start is refused while any lid is open,
                    // including the multiple-lid value 100. Invoke blocks until the operator
                    // closes the message box, and only then are the run flags and formula list
                    // reset.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new WMsgBox("ALARM", Application.Current.TryFindResource("A0072") == null ? $"有桶盖打开，请先关闭后再启动" :
                            System.String.Format(Application.Current.TryFindResource("A0072").ToString()), true).ShowDialog();
                    });
                    MachineRealTime.rEnable = true;
                    CurrentWorkOrder.SystemMetering = false;//系统是否在计量流程
                    CurrentWorkOrder.listFormulaDetails.Clear();
                    return;
                }
                #endregion
                // GetWorkOrder clears and reloads CurrentWorkOrder; on false (no data, no rows or
                // a load error) the device stays idle and only Loading is written.
                bool blBool = GetWorkOrder();
                if (blBool)
                {
                    MachineRealTime.Ready = true;      //设备初始完成
                    arrLog = new ArrayList();
                    arrLog.Add("工单计量启动");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                    #region 工单启动及工单状态参数变更
                    // SystemMetering gates the light mirroring in saScale_EWeighingLight;
                    // InProduction is written on a worker thread while the first material is
                    // chosen at once.
                    CurrentWorkOrder.SystemMetering = true;//系统是否在投料循环状态中
                    MachineRealTime.Running = true;//设备 Running state
                    MachineRealTime.Loading = false;//设备 进料中
                    UpdateWorkOrderState(CurrentWorkOrder.WorkOrderNo, (int)WorkOrderStateEnum.InProduction);
                    #endregion
                    NextMaterialMeteringJudge();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("无待生产工单，无法启动");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                    MachineRealTime.Loading = false;//设备 进料中
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 下一原料称量判断
        /// </summary>
        protected void NextMaterialMeteringJudge()
        {
            try
            {
                // Picks the first 待计量 item in list order, which is the ConduitNo order set by
                // GetWorkOrder, marks it 称重中 and asks the device to open its bucket. Only one item
                // should be in 称重中 at a time, because later steps find the current material with
                // FirstOrDefault on that state. When no item is 待计量, nothing happens.
                arrLog.Clear();
                arrLog.Add("下一原料计量判断");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                if (CurrentWorkOrder.listFormulaDetails != null)
                {
                    if (CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.待计量).Count() > 0)
                    {
                        FormulaDetailModel fModel = CurrentWorkOrder.listFormulaDetails.Where(sms => sms.MaterialMeteringState == MaterialMeasuringEnum.待计量).FirstOrDefault();
                        if (fModel != null)
                        {
                            // The state changes before the open request, so when the bucket-open
                            // reply arrives OnS_MaterialStartRun can already find this item.
                            fModel.MaterialMeteringState = MaterialMeasuringEnum.称重中;
                            arrLog.Clear();
                            arrLog.Add($"批次有原料[{fModel.MaterialNo}]继续称量");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                            OnS_RefreshBucket(fModel);
                            mScaleEx.WriteSystemStatusFlag(1);
                            // The dictionary sent to WriteBucketOpen carries only the BucketNo
                            // key; the scanner path uses the same call with its own dictionary.
                            Dictionary<string, int> param_Dic = new Dictionary<string, int>();
                            param_Dic.Add("BucketNo", Convert.ToInt32(fModel.BucketNo));
                            mScaleEx.WriteBucketOpen(param_Dic);
                        }
                    }
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }

        /// <summary>
        /// 计量启动
        /// </summary>
        private void OnS_MaterialStartRun()
        {
            try
            {
                // Copies the current material's limits to the order, for confirmation, and to the
                // scale model, whose range events drive the lights, then starts weighing. If no
                // item is 称重中, for example after a reset, the bucket-open reply is ignored.
                FormulaDetailModel fModel = CurrentWorkOrder.listFormulaDetails.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.称重中).FirstOrDefault();
                if (fModel != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add($"原料[{fModel.MaterialNo}]计量启动");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                    CurrentWorkOrder.OverproofUp = fModel.OverproofUp;
                    CurrentWorkOrder.OverproofDown = fModel.OverproofDown;
                    platformScale.platformScaleModel.OverproofUp = (decimal)fModel.OverproofUp;
                    platformScale.platformScaleModel.OverproofDown = (decimal)fModel.OverproofDown;
                    platformScale.WeighingStart();       //启动计量         
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 计量确认
        /// </summary>
        public void OnS_EWeightConfirm()
        {
            try
            {
                // Checks run in a fixed order and the first failure logs, shows an alarm and
                // returns, leaving the material in 称重中 so the cause can be corrected and
                // confirmation tried again. Message boxes are opened through Task.Run so this
                // method returns without waiting for the operator. Only when every check passes is
                // weighing stopped.
                FormulaDetailModel fModel = CurrentWorkOrder.listFormulaDetails.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.称重中).FirstOrDefault();
                if (fModel != null)
                {
                    // ScaleMetering false means weighing has not started for this material, e.g. a
                    // confirm signal arrives before the bucket-open reply; this case only logs,
                    // with no message box.
                    if (!platformScale.ScaleMetering)
                    {
                        arrLog.Clear();
                        arrLog.Add($"磅秤未计量，无法重量确认");
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                        return;
                    }
                    if (!MachineRealTime.ScaleState)
                    {
                        arrLog.Clear();
                        arrLog.Add($"磅秤连线异常");
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                        Task.Run(() =>
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new WMsgBox("ALARM", Application.Current.TryFindResource("A0073") == null ? $"磅秤连线异常" :
                                    System.String.Format(Application.Current.TryFindResource("A0073").ToString()), true).ShowDialog();
                            });
                        });
                        return;
                    }
                    // Limits are inclusive: with OverproofDown 9.5 and OverproofUp 10.5, a net
                    // reading of 10.5 passes and 10.6 is rejected. RealTimeWeight is already net
                    // of PreSumWeight.
                    if (CurrentWorkOrder.RealTimeWeight < (decimal)fModel.OverproofDown || CurrentWorkOrder.RealTimeWeight > (decimal)fModel.OverproofUp)
                    {
                        arrLog.Clear();
                        arrLog.Add($"重量不在范围内");
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                        Task.Run(() =>
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new WMsgBox("ALARM", Application.Current.TryFindResource("A0074") == null ? $"重量不在范围内" :
                                    System.String.Format(Application.Current.TryFindResource("A0074").ToString()), true).ShowDialog();
                            });
                        });
                        return;
                    }
                    // The scale must have zeroed before weighing; IsZeroing is cleared on every
                    // reset.
                    if (!platformScale.IsZeroing)
                    {
                        arrLog.Clear();
                        arrLog.Add($"计量前未先归零");
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                        Task.Run(() =>
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new WMsgBox("ALARM", Application.Current.TryFindResource("A0075") == null ? $"计量前未先归零" :
                                    System.String.Format(Application.Current.TryFindResource("A0075").ToString()), true).ShowDialog();
                            });
                        });
                        return;
                    }
                    // Lid checks apply only with Mtd.OutFeedLock, and OpenBucketNo must be exactly
                    // the current material's bucket: 0 means no lid open, 100 means more than one,
                    // and any other number must equal BucketNo, e.g. BucketNo "3" passes only
                    // while lid 3 alone is open.
                    if (Mtd.OutFeedLock)
                    {
                        if (OpenBucketNo == 0)
                        {
                            arrLog.Clear();
                            arrLog.Add($"桶盖未打开");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                            Task.Run(() =>
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new WMsgBox("ALARM", Application.Current.TryFindResource("A0076") == null ? $"桶盖未打开" :
                                        System.String.Format(Application.Current.TryFindResource("A0076").ToString()), true).ShowDialog();
                                });
                            });
                            return;
                        }
                        if (OpenBucketNo == 100)
                        {
                            arrLog.Clear();
                            arrLog.Add($"多个桶盖被打开");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                            Task.Run(() =>
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new WMsgBox("ALARM", Application.Current.TryFindResource("A0077") == null ? $"多个桶盖被打开" :
                                        System.String.Format(Application.Current.TryFindResource("A0077").ToString()), true).ShowDialog();
                                });
                            });
                            return;
                        }
                        if (OpenBucketNo != Convert.ToInt32(fModel.BucketNo))
                        {
                            arrLog.Clear();
                            arrLog.Add($"开盖桶号与当前计量桶号不一致");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                            Task.Run(() =>
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new WMsgBox("ALARM", Application.Current.TryFindResource("A0078") == null ? "已打开料桶与正在计量料桶不一致" :
                                        System.String.Format(Application.Current.TryFindResource("A0078").ToString()), true).ShowDialog();
                                });
                            });
                            return;
                        }
                    }
                    // WeighingStop only ends weighing; recording the weight and moving to the next
                    // material take place in the handler of the scale's EWeightUpLoadCompleted
                    // report.
                    platformScale.WeighingStop();       //计量停止
                    arrLog.Clear();
                    arrLog.Add($"重量手动确认成功");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add($"无原料在计量");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 重量稳定性正确
        /// </summary>
        private void OnS_WeightUpLoadCompleted(decimal weight)
        {
            try
            {
                // Handles one reported net weight: turns the lights off, updates the running
                // offset, signals the device with flag 2, stores the weight on the 称重中 item and
                // passes on to OnS_WeightUpLoadCompletedJudge.
                if (mScaleEx != null)
                    mScaleEx.WriteWeighingLightSignal(WeighingLightSignalEnum.全灭);
                if (Mtd.MSCommType == 0)
                {
                    // With MSCommType 0 the offset accumulates so the next material is measured on
                    // top of this one: offset 5.0 plus a net 3.2 gives 8.2. With IsManualTare set
                    // the offset is held at 0 instead. Other scale types always reset the offset
                    // after each material.
                    PreSumWeight = platformScale.platformScaleModel.IsManualTare ? 0 : PreSumWeight + weight;
                }
                else
                {
                    PreSumWeight = 0;          //料仓输出为单个原料重量
                }
                mScaleEx.WriteSystemStatusFlag(2);//置位
                FormulaDetailModel fModel = CurrentWorkOrder.listFormulaDetails.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.称重中).FirstOrDefault();
                if (fModel != null)
                {
                    // ActualValue holds the net weight in scale units; the records below divide it
                    // by Mtd.Multiple.
                    fModel.ActualValue = (double)weight;  //实际值
                    // When this was the last pending material the offset is cleared here, and
                    // again in the judge step, so the next batch starts from zero.
                    if (CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.待计量).Count() == 0)
                    {
                        PreSumWeight = 0;  //当前批次原料都已称重结束，重量重置初衷
                    }
                    arrLog = new ArrayList();
                    arrLog.Add($"工单[{CurrentWorkOrder.WorkOrderNo}],批次[{CurrentWorkOrder.CurrentBatch}],原料[{fModel.MaterialNo}],上报重量[{weight}]");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                    OnS_WeightUpLoadCompletedJudge();
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 重量稳定性判断后相关判断
        /// </summary>
        private void OnS_WeightUpLoadCompletedJudge()
        {
            try
            {
                // Finishes the 称重中 item, then chooses among three paths: all batches done leads to
                // a full reset, materials left lead to the next material, and a finished batch
                // with more batches to follow leads to OnS_BatchMeasuringComplete. With outfeed
                // locks, that choice waits on a worker thread until the lid closes when the next
                // material differs.
                FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listFormulaDetails.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.称重中).FirstOrDefault();
                if (formulaDetailModel != null)
                {
                    formulaDetailModel.MaterialMeteringState = MaterialMeasuringEnum.计量成功;
                    OnS_RefreshBucket(formulaDetailModel);
                    WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                    weighingRecordModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    weighingRecordModel.Batch = CurrentWorkOrder.CurrentBatch;//已生产批次
                    // The realtime record stores the weight divided by Mtd.Multiple; with a
                    // Multiple of 1000, an ActualValue of 3200 is stored as 3.2. Stock is
                    // refreshed after that insert finishes.
                    weighingRecordModel.WeighingValue = (decimal)formulaDetailModel.ActualValue / Mtd.Multiple;
                    weighingRecordModel.ChannelNo = formulaDetailModel.ConduitNo;
                    AddRealTimeWeighingRecord(weighingRecordModel);
                }
                #region 向w_WeighingRecord表中插入一个批次的记录
                // A batch is complete when no item is left in 待计量; its record and barcode are then
                // produced before any reset or reload of the list.
                if (CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.待计量).Count() == 0)
                {
                    arrLog.Clear();
                    arrLog.Add("当前批次原料全部计量完，准备打印条码");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                    PreSumWeight = 0;  //当前批次原料都已称重结束，重量重置初衷
                    // A separate order object with newly built detail items is handed to the
                    // worker, so the record uses this batch's values even after the list is reset
                    // or reloaded for the next batch.
                    MWorkOrderModel compalteWorkOrder = new MWorkOrderModel();
                    compalteWorkOrder.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    compalteWorkOrder.FormulaNo = CurrentWorkOrder.FormulaNo;
                    compalteWorkOrder.ProductNo = CurrentWorkOrder.ProductNo;
                    compalteWorkOrder.Batch = CurrentWorkOrder.Batch;
                    compalteWorkOrder.CurrentBatch = CurrentWorkOrder.CurrentBatch;//该值对于finishbatch操作无实际意义
                    compalteWorkOrder.FinishBatch = CurrentWorkOrder.FinishBatch; //刚完成的批次
                    FormulaDetailModel model;
                    foreach (FormulaDetailModel item in CurrentWorkOrder.listFormulaDetails)
                    {
                        model = new FormulaDetailModel();
                        model.MaterialNo = item.MaterialNo;
                        model.MaterialName = item.MaterialName;
                        model.ConduitNo = item.ConduitNo;
                        model.SetValue = item.SetValue;
                        model.ActualValue = item.ActualValue;
                        model.Barcode = item.Barcode;
                        compalteWorkOrder.listFormulaDetails.Add(model);
                    }
                    arrLog.Clear();
                    arrLog.Add("保存称量记录并打码");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                    AddWeighingRecordandPrintBarcode(compalteWorkOrder);
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("当前批次原料未全部计量完");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                }
                #endregion
                // The last batch is detected by CurrentBatch equal to Batch: with Batch 3,
                // finishing batch 3 resets the system, while finishing batch 2 continues to the
                // branch below.
                if ((CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.待计量).Count() == 0) && (CurrentWorkOrder.CurrentBatch == CurrentWorkOrder.Batch))
                {
                    arrLog.Clear();
                    arrLog.Add("工单批次全部完成");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                    OnS_SystemRestart();
                }
                else
                {
                    #region 有桶盖开关
                    // With outfeed locks the next step waits on a worker thread: if the next
                    // material differs from the one just weighed, or there is none, it polls every
                    // two seconds until no lid is open; if it is the same material the lid may
                    // stay open and the flow goes on at once.
                    if (Mtd.OutFeedLock)
                    {
                        using (BackgroundWorker bwb = new BackgroundWorker())
                        {
                            bwb.DoWork += (send, args) =>
                            {
                                try
                                {
                                    // GetMeterJudgeMaterialNo looks ahead to the next pending
                                    // item, or to the first item of the next batch when this batch
                                    // is done.
                                    string judgeStr = GetMeterJudgeMaterialNo();
                                    if (string.IsNullOrWhiteSpace(judgeStr) || judgeStr != formulaDetailModel.MaterialNo)
                                    {
                                        arrLog.Clear();
                                        arrLog.Add("称重上报完成，下一次计量原料与当前计量原料不同或者工单结束，需等待出料盖关闭");
                                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                                        // The loop has no timeout; the flow resumes only when
                                        // OpenBucketNo reads 0, so a lid that keeps reporting open
                                        // holds the order at this point.
                                        while (OpenBucketNo > 0)
                                        {
                                            Thread.Sleep(2000);
                                        }
                                    }
                                    else
                                    {
                                        arrLog.Clear();
                                        arrLog.Add("称重上报完成，判断下一次计量原料与当前计量原料相同，不需要等待出料盖关闭");
                                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                                    }
                                }
                                catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.软件故障); }
                            };
                            bwb.RunWorkerCompleted += (send, args) =>
                            {
                                try
                                {
                                    // Completion re-checks the list after the wait: WeighingT runs
                                    // before the next material is chosen, and a finished batch
                                    // goes to OnS_BatchMeasuringComplete.
                                    if (CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.待计量).Count() > 0)
                                    {
                                        platformScale.WeighingT();
                                        NextMaterialMeteringJudge();
                                    }
                                    else
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add($"工单[{CurrentWorkOrder.WorkOrderNo}],批次[{CurrentWorkOrder.CurrentBatch}],全部原料计量完成");
                                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                                        OnS_BatchMeasuringComplete();
                                    }
                                }
                                catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.软件故障); }
                                bwb.Dispose();
                            };
                            bwb.RunWorkerAsync();
                        }
                    }
                    #endregion
                    #region 无桶盖开关
                    else
                    {
                        // Without outfeed locks the same choice runs at once on the calling
                        // thread.
                        if (CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.待计量).Count() > 0)
                        {
                            platformScale.WeighingT();
                            NextMaterialMeteringJudge();
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add($"工单[{CurrentWorkOrder.WorkOrderNo}],批次[{CurrentWorkOrder.CurrentBatch}],全部原料计量完成");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                            OnS_BatchMeasuringComplete();
                        }
                    }
                    #endregion
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }

        /// <summary>
        /// 批次计量完成
        /// </summary>
        public void OnS_BatchMeasuringComplete()
        {
            try
            {
                // Moves to the next batch when one remains: with Batch 3 and CurrentBatch 2,
                // CurrentBatch becomes 3 and the formula is reloaded; with CurrentBatch 3 the
                // order is done and the system resets.
                if ((CurrentWorkOrder.CurrentBatch + 1) <= CurrentWorkOrder.Batch)
                {
                    arrLog.Clear();
                    arrLog.Add($"当前批次完成，继续下一批次[{CurrentWorkOrder.CurrentBatch}]");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                    CurrentWorkOrder.CurrentBatch++;
                    // The order number and new batch are published to RealTimeValue before the
                    // formula is reloaded.
                    RealTimeValue.CurrentWorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    RealTimeValue.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    // NextMaterialMeteringJudge below acts only on items that FormulaDetailInLoad
                    // leaves in 待计量; if none are, the new batch does not start.
                    CurrentWorkOrder.FormulaDetailInLoad();
                    Type type = TanksRealTime.GetType();
                    foreach (var item in type.GetProperties())
                    {
                        object obj = item.GetValue(TanksRealTime, null);
                        TankNotify TankNotify = (TankNotify)obj;
                        TankNotify.MeasuringFlag = false;
                        TankNotify.MeasuringEndFlag = false;
                    }
                    NextMaterialMeteringJudge();
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("工单批次全部完成");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale020));
                    OnS_SystemRestart();
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }

        /// <summary>
        /// 获取当前应该计量原料
        /// </summary>
        /// <returns></returns>
        public string GetMeterJudgeMaterialNo()
        {
            // Returns the material that will be weighed next: the first 待计量 item, or, when none is
            // left and another batch follows, the first item of the list. It returns an empty
            // string when the list is null, on the last batch or on error, which the lid wait
            // treats as a different material.
            string resultStr = string.Empty;
            try
            {
                if (CurrentWorkOrder.listFormulaDetails != null)
                {
                    if (CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.待计量).Count() > 0)
                    {
                        FormulaDetailModel fModel = CurrentWorkOrder.listFormulaDetails.Where(sms => sms.MaterialMeteringState == MaterialMeasuringEnum.待计量).FirstOrDefault();
                        if (fModel != null)
                        {
                            resultStr = fModel.MaterialNo;
                        }
                    }
                    else
                    {
                        if ((CurrentWorkOrder.CurrentBatch + 1) <= CurrentWorkOrder.Batch)
                        {
                            FormulaDetailModel fModel = CurrentWorkOrder.listFormulaDetails.FirstOrDefault();
                            if (fModel != null)
                            {
                                resultStr = fModel.MaterialNo;
                            }
                        }
                        else
                        {
                            resultStr = "";
                        }
                    }
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
            return resultStr;
        }

        /// <summary>
        /// 更新UI显示
        /// </summary>
        protected void OnS_RefreshBucket(FormulaDetailModel formulaDetailModel)
        {
            try
            {
                // MeasuringFlag is true only while the item is 称重中; MeasuringEndFlag is written
                // only when it is not, so a tank keeps its previous end mark while being weighed
                // and gets true after 计量成功.
                TankNotify TankNotify = GetTankObject(Convert.ToInt32(formulaDetailModel.BucketNo));
                if (TankNotify != null)
                {
                    TankNotify.MeasuringFlag = formulaDetailModel.MaterialMeteringState == MaterialMeasuringEnum.称重中;
                    if (!TankNotify.MeasuringFlag)
                    {
                        TankNotify.MeasuringEndFlag = formulaDetailModel.MaterialMeteringState == MaterialMeasuringEnum.计量成功;
                    }
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// Resolves a bucket number to its TankNotify by the two-digit property name, e.g. 7 to
        /// TankNotify_NO_07. Returns null when no such property exists or on error, so callers must
        /// check.
        /// </summary>
        public TankNotify GetTankObject(int BucketNo)
        {
            try
            {
                TankNotify TankNotify = null;
                Type type = TanksRealTime.GetType();
                System.Reflection.PropertyInfo propertyInfo = null;
                propertyInfo = type.GetProperties().FirstOrDefault(x => x.Name == $"TankNotify_NO_{Convert.ToInt32(BucketNo):00}");
                if (propertyInfo != null)
                {
                    object obj = propertyInfo.GetValue(TanksRealTime, null);
                    TankNotify = (TankNotify)obj;
                }
                return TankNotify;
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); return null; }
        }
        /// <summary>
        /// 桶盖开门状态
        /// </summary>
        public int OpenBucketNo
        {
            // Computed on every read by scanning all tanks, so the value can change between two
            // reads in the same method.
            get { return OpenBucketJudge(); }
        }
        /// <summary>
        /// 桶盖开门状态判断
        /// </summary>
        private int OpenBucketJudge()
        {
            // Counts tanks whose BucketNoLock is set and returns 0 for none, the open tank's own
            // BucketNo for exactly one, and 100 for more than one: lids on buckets 2 and 5 give
            // 100, only bucket 4 gives 4. An exception returns 0, which callers read as no lid
            // open.
            int OpenBucketNo = 0;
            try
            {
                int BucketCount = 0;
                int BucketNo = 0;
                Type type = TanksRealTime.GetType();
                System.Reflection.PropertyInfo[] propertys = type.GetProperties();
                if (propertys != null && propertys.Count() > 0)
                {
                    foreach (System.Reflection.PropertyInfo property in propertys)
                    {
                        if (property != null)
                        {
                            object obj = property.GetValue(TanksRealTime, null);
                            TankNotify TankNotify = (TankNotify)obj;
                            if (TankNotify != null && TankNotify.BucketNoLock)
                            {
                                BucketCount += 1;
                                // The number comes from TankNotify.BucketNo, not from the property
                                // name.
                                BucketNo = TankNotify.BucketNo;
                            }
                        }
                    }
                }
                if (BucketCount == 1)
                {
                    OpenBucketNo = BucketNo;
                }
                else if (BucketCount == 0)
                {
                    OpenBucketNo = 0;
                }
                else
                {
                    OpenBucketNo = 100;
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
            return OpenBucketNo;
        }
        /// <summary>
        /// 参数设置
        /// </summary>
        public void OnS_ShowSystemConfig(string Lanaguage, List<WordCodeGroupModel> listWordCodeGroupModels)
        {
            // Builds a new settings dialog from the device's setting groups (an empty list if
            // mScaleEx is null), wires its events and shows it modally, so this call returns only
            // when the dialog closes. The dialog stays in frmSystemConfig afterwards, so parameter
            // replies keep reaching the last one opened.
            try
            {
                List<SystemSettingGroup> systemSettingGroups = new List<SystemSettingGroup>();
                if (mScaleEx != null)
                    systemSettingGroups = mScaleEx.ONS_GetSystemSettingGroups();
                frmSystemConfig = new frm_SystemConfig(systemSettingGroups, Lanaguage, listWordCodeGroupModels);
                // Saving factory settings in the dialog reruns GetScaleWeighingParams so the scale
                // picks up the new limits.
                frmSystemConfig.ModifySystemConfig += new frm_SystemConfig.delModifyFactoryConfig(GetScaleWeighingParams);
                // Edited connection values go to the device through MSaveDoubleParameter.
                frmSystemConfig.SaveDoubleValue += new frm_SystemConfig.SaveDoubleValueEventArgs(frmSystemConfig_SaveDoubleValue);//修改连线参数值
                // Selecting a tab requests that group's values from the device; the reply comes
                // back through saScale_EGetDoubleParameterComplete and is shown with
                // RefreshDoubleValue.
                frmSystemConfig.TagSelected += new frm_SystemConfig.TagSelectedEventArgs(systemConfigBase_TagSelected);
                frmSystemConfig.ShowDialog();
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// Without mScaleEx no request is sent, so no reply will arrive for the selected tab.
        /// </summary>
        private void systemConfigBase_TagSelected(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
                //请求参数值
                if (mScaleEx != null)
                    mScaleEx.MGetParameter(systemSettingType);
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        private void frmSystemConfig_SaveDoubleValue(SystemSettingTypeEnum SystemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
                if (mScaleEx != null)
                    mScaleEx.MSaveDoubleParameter(SystemSettingType, dicValue);
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// Clears CurrentWorkOrder, loads candidate rows with GetWorkOrder(0), groups them by order
        /// header fields and takes only the first group as the new order, with its details sorted
        /// by ConduitNo. Returns true only when a group was loaded; a null data set, no tables, no
        /// rows or any exception returns false with the order already cleared.
        /// </summary>
        protected bool GetWorkOrder()
        {
            bool result;
            try
            {
                CurrentWorkOrder.Dispose();
                DataSet dataSet;
                bool blbool = false;
                dataSet = b_WorkOrder.GetWorkOrder(0);
                if (dataSet != null)
                {
                    if (dataSet.Tables.Count > 0)
                    {
                        List<FormulaDetailModel> entity = chFormulaDetailModel.ConvertToList(dataSet.Tables[0]);
                        // Rows that differ in any key field, including IsJump, DenseRank or
                        // CurrentBatch, form separate groups; only the first group in row order is
                        // used.
                        var workordergroup = entity.GroupBy(w => new
                        {
                            w.WorkOrderNo,
                            w.ProductNo,
                            w.FormulaNo,
                            w.Batch,
                            w.IsJump,
                            w.DenseRank,
                            w.CurrentBatch,
                            w.BU_Code
                        }).ToList();
                        if (workordergroup.Count > 0)
                        {
                            CurrentWorkOrder.BU_Code = workordergroup.FirstOrDefault().Key.BU_Code;
                            CurrentWorkOrder.WorkOrderNo = workordergroup.FirstOrDefault().Key.WorkOrderNo;
                            CurrentWorkOrder.FormulaNo = workordergroup.FirstOrDefault().Key.FormulaNo;
                            CurrentWorkOrder.ProductNo = workordergroup.FirstOrDefault().Key.ProductNo;
                            CurrentWorkOrder.Batch = workordergroup.FirstOrDefault().Key.Batch;
                            // FinishBatch starts as the total Batch;
                            // AddWeighingRecordandPrintBarcode later compares the total with the
                            // batch just finished to mark the order complete.
                            CurrentWorkOrder.FinishBatch = workordergroup.FirstOrDefault().Key.Batch;
                            CurrentWorkOrder.CurrentBatch = workordergroup.FirstOrDefault().Key.CurrentBatch;
                            CurrentWorkOrder.listFormulaDetails.Clear();
                            // Ordering is by the ConduitNo string, not its number: NO.10 sorts
                            // before NO.2, and this order is the order materials are weighed in.
                            foreach (FormulaDetailModel formulamodel in workordergroup.FirstOrDefault().OrderBy(o => o.ConduitNo).ToList())
                            {
                                FormulaDetailModel model = new FormulaDetailModel();
                                model.DenseRank = formulamodel.DenseRank;
                                model.BU_Code = formulamodel.BU_Code;
                                model.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                                model.FormulaNo = CurrentWorkOrder.FormulaNo;
                                model.ProductNo = CurrentWorkOrder.ProductNo;
                                model.Batch = formulamodel.Batch;
                                model.CurrentBatch = formulamodel.CurrentBatch;
                                model.MaterialNo = formulamodel.MaterialNo;
                                model.MaterialName = formulamodel.MaterialName;
                                model.ConduitNo = formulamodel.ConduitNo;
                                // BucketNo is ConduitNo without its NO. prefix, as an integer
                                // string: NO.03 becomes 3 and an empty ConduitNo becomes 0. Any
                                // other text makes Convert.ToInt32 throw, and the whole load
                                // returns false.
                                model.BucketNo = Convert.ToInt32(string.IsNullOrWhiteSpace(formulamodel.ConduitNo) ? "0" : formulamodel.ConduitNo.Replace("NO.", "")).ToString();
                                model.SetValue = formulamodel.SetValue;
                                model.Tolerance = formulamodel.Tolerance;
                                // Limits are SetValue plus and minus Tolerance, with the lower
                                // limit floored at 0: SetValue 10 and Tolerance 0.5 give 9.5 to
                                // 10.5, while SetValue 0.3 with Tolerance 0.5 gives 0 to 0.8.
                                model.OverproofUp = formulamodel.SetValue + formulamodel.Tolerance;
                                model.OverproofDown = (formulamodel.SetValue - formulamodel.Tolerance) > 0 ? (formulamodel.SetValue - formulamodel.Tolerance) : 0;
                                // Every item starts 待计量 so NextMaterialMeteringJudge can pick them
                                // in list order.
                                model.MaterialMeteringState = MaterialMeasuringEnum.待计量;
                                CurrentWorkOrder.listFormulaDetails.Add(model);
                            }
                            blbool = true;
                        }
                        else
                        {
                            blbool = false;
                        }
                    }
                    else
                    {
                        blbool = false;
                    }
                }
                result = blbool;
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); result = false; }
            return result;
        }
        /// <summary>
        /// 更新工单状态
        /// </summary>
        protected void UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            // Writes the state on a worker thread and raises EWorkOrderChange when it finishes,
            // whether the write succeeded or threw, since the inner catch swallows the error.
            try
            {
                BackgroundWorker bWorker = new BackgroundWorker();
                bWorker.DoWork += (send, args) =>
                {
                    try
                    {
                        b_WorkOrder.UpdateWorkOrderState(strWorkOrderNo, OrderState);
                    }
                    catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.软件故障); }
                };
                bWorker.RunWorkerCompleted += (send, args) =>
                {
                    if (EWorkOrderChange != null)
                        EWorkOrderChange(strWorkOrderNo);
                    bWorker.Dispose();
                };
                bWorker.RunWorkerAsync();
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 添加报警信息到后台类
        /// </summary>
        protected void AddAlarm(AlarmEnum AlarmType, int StationNo, bool AlarmFlag, string AlarmNo, object obj)
        {
            try
            {
                using (BackgroundWorker bWorker = new BackgroundWorker())
                {
                    bWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The alarm takes the order number and batch from CurrentWorkOrder
                            // when the worker runs, not when AddAlarm was called.
                            AlarmModel alarmModel = new AlarmModel();
                            alarmModel.AlarmCode = ((int)AlarmType).ToString();
                            alarmModel.AlarmMsg = AlarmNo;
                            alarmModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            alarmModel.Batch = CurrentWorkOrder.CurrentBatch;
                            b_alarm.AddAlarm(alarmModel);
                        }
                        catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.软件故障); }
                    };
                    bWorker.RunWorkerCompleted += (send, args) =>
                    {
                        bWorker.Dispose();
                    };
                    bWorker.RunWorkerAsync();
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 添加称重信息到后台类并打印条码
        /// </summary>
        protected void AddWeighingRecordandPrintBarcode(MWorkOrderModel CompalteWorkOrder)
        {
            try
            {
                // On a worker thread it builds the batch barcode, stores one weighing record per
                // material, optionally stores the barcode check record and prints; on completion
                // it marks the order complete after its last batch and raises EWorkOrderChange. It
                // reads only the order object passed in, so the live order can move on meanwhile.
                WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                using (BackgroundWorker bWorker = new BackgroundWorker())
                {
                    bWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            arrLog.Clear();
                            arrLog.Add("保存称量记录");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale030));
                            workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                            workOrderCompletionBarcodeModel.WorkOrderNo = CompalteWorkOrder.WorkOrderNo;
                            workOrderCompletionBarcodeModel.FormulaCode = CompalteWorkOrder.FormulaNo;
                            workOrderCompletionBarcodeModel.ProductNo = CompalteWorkOrder.ProductNo;
                            // Batch is the batch just finished (the copy's CurrentBatch) and
                            // FinishBatch the total batch count, so the two are equal only for the
                            // last batch.
                            workOrderCompletionBarcodeModel.Batch = CompalteWorkOrder.CurrentBatch;
                            workOrderCompletionBarcodeModel.FinishBatch = CompalteWorkOrder.Batch;
                            workOrderCompletionBarcodeModel.OperatorID = UserAuthority.Common.Mtd.UserName;
                            WeighingRecordModel weighingRecordModel;
                            // Factories other than the 2D-barcode one get a barcode assembled from
                            // the printer's configured code segments; the 2D factory, and any
                            // error while assembling, use WorkOrderNo, MachineID and Batch as four
                            // digits, so batch 3 ends in 0003.
                            if (Mtd.FactoryCode.ToUpper() != Mtd.FactoryCode2DBarcode)//通用条码打印
                            {
                                try
                                {
                                    if (barcodePrinter != null)
                                    {
                                        // Without configured code segments no barcode is assembled
                                        // and Barcode stays unset.
                                        if (barcodePrinter.printService.printCodeTypes != null && barcodePrinter.printService.printCodeTypes.Count > 0)//如果需要打印条码
                                        {
                                            string barcode;
                                            // Each valid segment except TimeCode gets its text in
                                            // Order, and continue moves to the next segment.
                                            // Segment types not listed, such as SerialNumber, keep
                                            // their text until the lookup below.
                                            foreach (PrintCodeType item in barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type != "TimeCode" && ww.ValidFlag).OrderBy(order => order.Order))
                                            {
                                                switch (item.Type)
                                                {
                                                    // FactoryCode takes Mtd.BU_Code as it is, with no
                                                    // padding or cutting to Length.
                                                    case "FactoryCode":
                                                        if (item.ValidFlag)
                                                            item.Text = Mtd.BU_Code;
                                                        continue;
                                                    case "MachineCode":
                                                        if (!item.ValidFlag) continue;
                                                        PrintCodeType fcodemodel = item;
                                                        // MachineID is left-padded with zeros to Length or
                                                        // cut to its first Length characters: ID 7 with
                                                        // Length 3 gives 007, ID 12345 gives 123.
                                                        fcodemodel.Text = Mtd.MachineID.ToString().Length > item.Length ? Mtd.MachineID.ToString().Substring(0, item.Length) : Mtd.MachineID.ToString().PadLeft(item.Length, '0');
                                                        continue;
                                                    case "FormulaCode":
                                                        if (!item.ValidFlag) continue;
                                                        PrintCodeType fmodel = item;
                                                        // An empty formula code becomes Length zeros, a
                                                        // longer one is cut to Length, and a shorter one is
                                                        // kept unpadded, unlike ProductCode below.
                                                        fmodel.Text = string.IsNullOrWhiteSpace(workOrderCompletionBarcodeModel.FormulaCode) ? "0".PadLeft(item.Length, '0') : workOrderCompletionBarcodeModel.FormulaCode.ToString().Length > item.Length ? workOrderCompletionBarcodeModel.FormulaCode.ToString().Substring(0, item.Length) : workOrderCompletionBarcodeModel.FormulaCode.ToString();
                                                        continue;
                                                    case "ProductCode":
                                                        if (!item.ValidFlag) continue;
                                                        PrintCodeType pmodel = item;
                                                        // ProductCode is zero-padded on the left to Length,
                                                        // cut when longer, and all zeros when empty.
                                                        pmodel.Text = string.IsNullOrWhiteSpace(workOrderCompletionBarcodeModel.ProductNo) ? "0".PadLeft(item.Length, '0') : workOrderCompletionBarcodeModel.ProductNo.ToString().Length > item.Length ? workOrderCompletionBarcodeModel.ProductNo.ToString().Substring(0, item.Length) : workOrderCompletionBarcodeModel.ProductNo.ToString().PadLeft(item.Length, '0');
                                                        continue;
                                                    case "OperatorCode":
                                                        if (!item.ValidFlag) continue;
                                                        PrintCodeType ocodemodel = item;
                                                        // The operator name is cut to Length but not padded;
                                                        // an empty name adds nothing to the barcode.
                                                        ocodemodel.Text = string.IsNullOrWhiteSpace(UserAuthority.Common.Mtd.UserName) ? "" : UserAuthority.Common.Mtd.UserName.Length > item.Length ? UserAuthority.Common.Mtd.UserName.Substring(0, item.Length) : UserAuthority.Common.Mtd.UserName;
                                                        continue;
                                                    case "WeightCode":
                                                        if (!item.ValidFlag) continue;
                                                        // Total batch weight in kg times 10000, rounded up:
                                                        // ActualValues 1500 and 2500 with a Multiple of 1000
                                                        // sum to 4.0, giving 40000, which Length 6 pads to
                                                        // 040000; a number longer than Length keeps its
                                                        // first Length digits.
                                                        int valueInt = (int)Math.Ceiling(CompalteWorkOrder.listFormulaDetails.Sum(av => (double)((decimal)av.ActualValue / Mtd.Multiple)) * 10000);
                                                        item.Text = valueInt.ToString().Length <= item.Length ? valueInt.ToString().PadLeft(item.Length, '0') : valueInt.ToString().Substring(0, item.Length);
                                                        continue;
                                                }
                                            }
                                            // The prefix sent to the serial lookup joins only
                                            // segments marked BarcodeFlag, leaving out TimeCode;
                                            // the lookup returns the date head and the serial for
                                            // that prefix and time format.
                                            barcode = String.Join("", barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type != "TimeCode" && ww.ValidFlag && ww.BarcodeFlag).OrderBy(order => order.Order).Select(bt => bt.Text));
                                            // YYMMDD is used when no TimeCode segment exists;
                                            // otherwise that segment's Format is passed.
                                            string TimeFormat2 = "YYMMDD";
                                            PrintCodeType TimeCodemodel = barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type == "TimeCode").FirstOrDefault();
                                            if (TimeCodemodel != null)
                                            {
                                                TimeFormat2 = TimeCodemodel.Format;
                                            }
                                            //条码类型为日期流水号
                                            DataSet dataSet = b_WeighingRecord.GetPrintBarcode(TimeFormat2, barcode);
                                            PrintCodeType printCodeModel = barcodePrinter.printService.printCodeTypes.Where(ww => ww.Type == "SerialNumber").FirstOrDefault();
                                            // With no returned row, TimeCode and SerialNumber keep
                                            // their previous text. The final barcode joins every
                                            // valid segment in Order, including TimeCode and
                                            // SerialNumber, so it can be longer than the prefix
                                            // used for the lookup.
                                            if (dataSet.Tables[0].Rows.Count > 0)
                                            {
                                                if (TimeCodemodel != null)
                                                {
                                                    TimeCodemodel.Text = dataSet.Tables[0].Rows[0]["headTime"].ToString();
                                                }
                                                if (printCodeModel != null)
                                                {
                                                    // The serial is zero-padded to its Length, e.g. 17
                                                    // with Length 4 becomes 0017.
                                                    printCodeModel.Text = dataSet.Tables[0].Rows[0]["serialnumber"].ToString().PadLeft(printCodeModel.Length, '0');
                                                }
                                            }
                                            //最终赋予条码
                                            workOrderCompletionBarcodeModel.Barcode = String.Join("", barcodePrinter.printService.printCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order).Select(code => code.Text));
                                        }
                                    }
                                }
                                catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); workOrderCompletionBarcodeModel.Barcode = workOrderCompletionBarcodeModel.WorkOrderNo + Mtd.MachineID.ToString() + workOrderCompletionBarcodeModel.Batch.ToString("0000"); }
                            }
                            else//特殊条码打印
                                workOrderCompletionBarcodeModel.Barcode = workOrderCompletionBarcodeModel.WorkOrderNo + Mtd.MachineID.ToString() + workOrderCompletionBarcodeModel.Batch.ToString("0000");
                            foreach (FormulaDetailModel item in CompalteWorkOrder.listFormulaDetails)
                            {
                                weighingRecordModel = new WeighingRecordModel();
                                weighingRecordModel.Batch = workOrderCompletionBarcodeModel.Batch;
                                weighingRecordModel.MaterialNo = item.MaterialNo;
                                weighingRecordModel.MaterialName = item.MaterialName;
                                weighingRecordModel.ChannelNo = item.ConduitNo;
                                weighingRecordModel.SetValue = (decimal)item.SetValue;
                                // Stored weights are in kg: ActualValue divided by Mtd.Multiple,
                                // the same conversion as the realtime record.
                                weighingRecordModel.WeighingValue = (decimal)item.ActualValue / Mtd.Multiple;//单位是kg
                                workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(weighingRecordModel);
                            }
                            b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel);
                            // The barcode check record is written only when
                            // Mtd.BarcodeCheckModel.BarcodeCheck is on.
                            if (Mtd.BarcodeCheckModel.BarcodeCheck)
                                b_WeighingRecord.AddWeighingRecordBarcode(workOrderCompletionBarcodeModel);
                            arrLog.Clear();
                            arrLog.Add($"打印条码:{workOrderCompletionBarcodeModel.Barcode}");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, TypeHelper.GetIns().GetDescription(LogTypeEnum.Scale030));
                            // BatchWeight for the label multiplies the summed kg back by Multiple,
                            // returning to scale units: records of 1.5 and 2.5 kg with a Multiple
                            // of 1000 give 4000.
                            double BatcgWeight = (double)(workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue));
                            BatcgWeight = BatcgWeight * (double)(Mtd.Multiple);
                            workOrderCompletionBarcodeModel.BatchWeight = (decimal)BatcgWeight;//打印单批次总数量
                            // Printing needs both a printer object and Mtd.PrintBarcode; records
                            // are stored either way.
                            if ((barcodePrinter != null) && Mtd.PrintBarcode)
                            {
                                barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel);//打印机 磅秤
                            }
                        }
                        catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.软件故障); }
                    };
                    bWorker.RunWorkerCompleted += (send, args) =>
                    {
                        // Only the last batch, where the finished batch equals the total count,
                        // sets the order to Complete; this write runs in the completion callback,
                        // not in the worker.
                        if (workOrderCompletionBarcodeModel.FinishBatch == workOrderCompletionBarcodeModel.Batch) //当手动完成的批次下的最后一个批次已经完成 置工单为计量终止状态
                        {
                            workOrderCompletionBarcodeModel.isComplete = true;
                            bool isBoolean = b_WorkOrder.UpdateWorkOrderState(workOrderCompletionBarcodeModel.WorkOrderNo, workOrderCompletionBarcodeModel.isComplete ? (int)WorkOrderStateEnum.Complete : (int)WorkOrderStateEnum.Ready);
                        }
                        // EWorkOrderChange is raised after every batch with the order number, so
                        // listeners can refresh even when the order continues.
                        if (EWorkOrderChange != null)
                            EWorkOrderChange(workOrderCompletionBarcodeModel.WorkOrderNo);

                        bWorker.Dispose();
                    };
                    bWorker.RunWorkerAsync();
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 新增实时称重称量记录
        /// </summary>
        protected void AddRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                // Inserts one material's record on a worker thread and refreshes bucket stock once
                // the insert finishes, so stock is read after the insert.
                BackgroundWorker bWorker = new BackgroundWorker();
                bWorker.DoWork += (send, args) =>
                {
                    try
                    {
                        b_WeighingRecord.AddRealTimeWeighingRecord(weighingRecordModel);
                    }
                    catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.软件故障); }
                };
                bWorker.RunWorkerCompleted += (send, args) =>
                {
                    GetMaterialStock(isInitLoad: false);
                    bWorker.Dispose();
                };
                bWorker.RunWorkerAsync();
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 原料库存 由后台计算
        /// </summary>
        public void GetMaterialStock(bool isInitLoad = false)
        {
            try
            {
                using (BackgroundWorker bWorker = new BackgroundWorker())
                {
                    bWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Reads bucket quantities on a worker thread and updates each matching
                            // tank's stock and low-level flag.
                            DataSet dataSet = bmb.GetBucketsQty();
                            bool blBool = false;
                            foreach (DataRow row in dataSet.Tables[0].Rows)
                            {
                                Type type = TanksRealTime.GetType();
                                // The property name is built from the BucketNo text with dots
                                // turned into underscores: NO.03 becomes TankNotify_NO_03. The :00
                                // format has no effect on a string, so the text must already carry
                                // two digits to match the names used elsewhere.
                                System.Reflection.PropertyInfo propertyInfo = type.GetProperties().FirstOrDefault(x => x.Name == $"TankNotify_{row["BucketNo"].ToString().Replace('.', '_'):00}");
                                if (propertyInfo != null && propertyInfo.PropertyType.Name == "TankNotify")
                                {
                                    object obj = propertyInfo.GetValue(TanksRealTime, null);
                                    TankNotify TankNotify = (TankNotify)obj;
                                    // Only tanks numbered up to Mtd.MachineType are updated;
                                    // higher buckets keep their previous stock.
                                    if (TankNotify.BucketNo <= Mtd.MachineType)
                                    {
                                        TankNotify.BucketNoStock = Convert.ToDecimal(Double.Parse(row["Qty"].ToString()));
                                        // Low level compares the configured threshold in kg,
                                        // scaled by Multiple, with the stored quantity: a
                                        // threshold of 2 with a Multiple of 1000 marks 1500 as low
                                        // and 2500 as not.
                                        TankNotify.LowLevel = (Mtd.BucketLowGaugeValue * Mtd.Multiple) > Convert.ToDecimal(Double.Parse(row["Qty"].ToString()));
                                        blBool = blBool || TankNotify.LowLevel ? true : false;
                                    }
                                }
                            }
                        }
                        catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.软件故障); }
                    };
                    bWorker.RunWorkerCompleted += (send, args) =>
                    {
                        bWorker.Dispose();
                    };
                    bWorker.RunWorkerAsync();
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 手动条码输入
        /// </summary>
        /// <param name="data"></param>
        public void ManualBarcode_DataReceived(string data)
        {
            try
            {
                if (barcodeScanning != null)
                {//数据处理
                    // Typed input goes through the scanner's own receive path with a null source,
                    // so typed and scanned codes are processed the same way.
                    barcodeScanning.netBarcode_DataReceived(null, data);
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 扫码添加完成
        /// </summary>
        /// <param name="BucketNO"></param>
        /// <param name="obj"></param>
        public void BarcodeScanning_AddBarcodeComplete(int BucketNO, object obj)
        {
            try
            {
                // A completed scan add changes bucket contents, so stock is read again.
                GetMaterialStock(isInitLoad: false);
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        /// <summary>
        /// 扫码确认完成
        /// </summary>
        public void BarcodeScanning_ScanBarcodeComplete(Dictionary<string, int> dic, object obj)
        {
            try
            {
                // The dictionary always needs a ScanningOK key, and a BucketNo key is logged only
                // when there is more than one entry; a missing key throws and nothing is written
                // to the device.
                if (dic.Count > 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add($"扫码完成，写入指示灯信号-{dic["ScanningOK"]}和桶号-{dic["BucketNo"]}");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, bLogName);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add($"扫码完成，写入指示灯信号-{dic["ScanningOK"]}");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.提示, bLogName);
                }
                if (mScaleEx != null)
                {
                    // The scan result dictionary is written through WriteBucketOpen, the same
                    // device call NextMaterialMeteringJudge makes with only BucketNo.
                    mScaleEx.WriteBucketOpen(dic);//写指示灯
                }
            }
            catch (Exception er) { Log.GetIns().WriteErrorLog(er, global::Common.Log.LogType.异常); }
        }
        #endregion
    }
}
