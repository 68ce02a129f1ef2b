/*
 * Runs a manual weighing workflow over two platform scales (a large and a small one), an IO or PLC
 * device for lights and confirmation, and an optional serial barcode reader. Starting a work order
 * picks the first formula material waiting to be weighed, marks it Measuring, and starts the scale
 * that material names, using its tolerance limits. Scale events then set the signal lights, and a
 * reported weight records the net amount for that material. After each upload, the material either
 * waits for a matching barcode scan or is marked complete; then the next waiting material, the
 * next batch, or the end of the work order follows. Progress lives in the material states inside
 * CurrentWorkOrder and in each scale's running tare offset; most methods catch and log their own
 * exceptions instead of passing them to the caller.
 */
using PCManualScale.Common;
using DeviceService.Device;
using PCManualScale.CustomIOTemplate;
using PCManualScale.CustomScale;
using PCManualScale.Model;
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Log = global::Common.Log;
using LogTypeEnum = global::Common.LogTypeEnum;
using TypeHelper = global::Common.TypeHelper;

namespace PCManualScale.CustomScaleTemplate
{
    using DeviceService = global::DeviceService.Device.DeviceService;

    /// <summary>
    /// This class creates CurrentWorkOrder only in its constructor; OnS_SystemRestart disposes that
    /// object in place rather than replacing it, so one instance serves work order after work
    /// order.
    /// </summary>
    public class PCManualScaleTemplate
    {
        /// <summary>
        /// Scratch buffer for the log calls: handlers either replace it with a new list or clear it
        /// before adding one message, so it is not kept as a history of the run.
        /// </summary>
        private ArrayList arrLog = new ArrayList();

        private SystemSetting systemSetting;//页面设置
        private DeviceService deviceService; //设备服务
        //台秤配置
        public PlatformScale platformScale;
        /// <summary>
        /// Second scale, driven like platformScale but reporting into the Small* fields of
        /// CurrentWorkOrder and ScaleMachineRealTime; its formula limits are used without the
        /// division by 1000 applied for the large scale.
        /// </summary>
        public PlatformScale smallPlatformScale;
        /// <summary>
        /// IOManualScale or PLCManualScale, chosen by systemSetting.IOCommType; the range handlers
        /// set lights through it, so if it is null their call throws, is logged, and the light
        /// stays as it was.
        /// </summary>
        public ManualScale ioScale;

        /// <summary>
        /// Static, so one lock is shared by every instance of this class; ScanBarcodeCheckRun and
        /// netBarcode_DataReceived both take it, so a scan from the reader and the barcode step
        /// after a weight upload do not change the current material's barcode state at the same
        /// time.
        /// </summary>
        private static object scanBarcodeState = new object();//条码扫描状态线程

        /// <summary>
        /// Snapshot of link states: ScaleRealState and SmallScaleRealState come from the scale
        /// handlers and PLCRealState from ioScale; OnS_EWeightConfirm and WeightingLightOff read
        /// this snapshot instead of asking the devices.
        /// </summary>
        public ScaleMachineNotify ScaleMachineRealTime { get; set; }//台秤实时状态
        /// <summary>
        /// Holds the formula list whose per-material states drive the workflow, plus the live net
        /// weights, the batch counters and the active scale's limits.
        /// </summary>
        public WorkOrderModel CurrentWorkOrder { get; set; }//当前工单
        #region 委托事件
        //实时状态
        public event RealTimeStateEventArgs EScaleRealState;//台秤实时状态通知
        public event RealTimeStateEventArgs EPLCRealState;
        public event ScaleWeightValueEventArgs ERealWeight;
        public event RealTimeStateEventArgs EZeroingCompleted;
        /// <summary>
        /// Raised with true each time a material's run starts, before the lights are reset and the
        /// scale is started.
        /// </summary>
        public event ScaleEventArgs EWeighingStart;
        public event RealTimeStateEventArgs EWeightInRange;
        public event RealTimeStateEventArgs EWeightOverRange;
        public event RealTimeStateEventArgs EWeightUnderRange;
        public event ScaleWeightValueEventArgs EWeightUpLoadCompleted;
        /// <summary>
        /// Receives a copy of the finished batch built in OnS_BatchMeasuringComplete, not
        /// CurrentWorkOrder itself.
        /// </summary>
        public event ScaleEventArgs EBatchMeasuringComplete;
        /// <summary>
        /// Raised with the work order number and the new batch number, after CurrentBatch has been
        /// incremented and before the next batch's materials are loaded.
        /// </summary>
        public event WOBatchEventArgs EWOBatch;
        /// <summary>
        /// Raised with null after the last batch, just before the restart reset runs.
        /// </summary>
        public event ScaleEventArgs EWorkOrderEnd;
        public event WeighingLightEventArgs EWeighingLight;
        public event ScaleEventArgs EWeightConfirm;//手动确认未通过: A0073 连线异常, A0074 重量不在范围内, A0075 未计量或未归零
        #endregion
        public event CheckScaleBarcodeEventArgs ECheckScaleBarcode;
        public event UpdateScaleBarcodeEventArgs EUpdateScaleBarcode;
        public event GetUnlockEventArgs EGetUnlock;//获取条码界面解锁状态


        #region 初始化配置
        public delegate void RealTimeStateEventArgs(bool value);
        public delegate void ScaleWeightValueEventArgs(decimal value);
        public delegate void WOBatchEventArgs(string WorkOrderNo, int Batch);
        public delegate void ScaleEventArgs(object obj);
        public delegate void WeighingLightEventArgs(WeighingLightSignalEnum weighingLightSignal);
        public delegate bool CheckScaleBarcodeEventArgs(string MaterialNo, string Barcode);
        public delegate void UpdateScaleBarcodeEventArgs(string MaterialNo, string Barcode);
        /// <summary>
        /// Asked by OnS_EWeightConfirm; a subscriber returning true blocks a manual confirmation
        /// that was not itself made with isUnlock.
        /// </summary>
        public delegate bool GetUnlockEventArgs();


        /// <summary>
        /// Running tare for the large scale, in its reading unit; the PreSumWeight property wraps
        /// this field so that every change is also pushed into the scale model.
        /// </summary>
        decimal _PreSumWeight = 0;
        decimal _smallPreSumWeight = 0;
        #region PreSumWeight预加载边界
        /// <summary>
        /// 预加载边界 默认为0
        /// </summary>
        private decimal PreSumWeight
        {
            get
            {
                return _PreSumWeight;
            }
            set
            {
                // The field is written first and then copied into the scale model, so the two stay
                // equal; the null check keeps a reset from throwing when scale construction
                // failed.
                _PreSumWeight = value;
                if (platformScale != null)
                    platformScale.platformScaleModel.PreSumWeight = value;
            }
        }
        #endregion
        #region smallPreSumWeight小秤预加载边界
        /// <summary>
        /// 预加载边界 默认为0
        /// </summary>
        private decimal smallPreSumWeight
        {
            get
            {
                return _smallPreSumWeight;
            }
            set
            {
                // Same pairing for the small scale: the field first, then the small scale's model.
                _smallPreSumWeight = value;
                if (smallPlatformScale != null)
                    smallPlatformScale.platformScaleModel.PreSumWeight = value;
            }
        }
        #endregion
        /// <summary>
        /// 初始化模板
        /// </summary>
        public PCManualScaleTemplate(SystemSetting _systemSetting, DeviceService _deviceService)
        {
            // Order matters here: the fields and a fresh CurrentWorkOrder are set before
            // InitLoadScale and InitLoadIOScale wire up handlers that write into them, and the
            // barcode port is opened last, so its handler finds everything in place.
            try
            {
                #region 每次初始化变量初始化
                arrLog = new ArrayList();
                systemSetting = _systemSetting;
                deviceService = _deviceService;
                ScaleMachineRealTime = new ScaleMachineNotify();
                CurrentWorkOrder = new WorkOrderModel();
                #endregion
                InitLoadScale();//台秤
                InitLoadIOScale();
                // The inner try keeps a barcode port failure local: the error is logged, and the
                // scales and IO device stay set up, with no scans arriving.
                try
                {
                    if (systemSetting.ScanBarcodeCheck.BarcodeCheck)
                    {
                        // The port is opened only when barcode checking is enabled; the setting's
                        // Parity and StopBits numbers are cast straight to the System.IO.Ports
                        // enums, so they must hold those enums' numeric values.
                        netBarcode = new NetRs232(systemSetting.BarcodeSerialPort.PortName, systemSetting.BarcodeSerialPort.BaudRate, (System.IO.Ports.Parity)systemSetting.BarcodeSerialPort.Parity, systemSetting.BarcodeSerialPort.DataBits, (System.IO.Ports.StopBits)systemSetting.BarcodeSerialPort.StopBits);
                        netBarcode.DataReceived += netBarcode_DataReceived;
                        netBarcode.Open();
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// Creates both scales from their serial port settings and wires each scale event to its
        /// handler; both are built as PlatformScaleSmall. If the first construction throws, the
        /// second scale is never created, and later calls on it fail into their own catch blocks.
        /// </summary>
        private void InitLoadScale()
        {
            try
            {
                //台秤示数等于机器示数-预加载边界
                platformScale = new PlatformScaleSmall(systemSetting.ScaleSerialPort);
                platformScale.ERealState += platformScale_ERealState;
                platformScale.ERealWeight += platformScale_ERealWeight;
                platformScale.EZeroingCompleted += platformScale_EZeroingCompleted;
                platformScale.EWeightInRange += platformScale_EWeightInRange;
                platformScale.EWeightOverRange += platformScale_EWeightOverRange;
                platformScale.EWeightUnderRange += platformScale_EWeightUnderRange;
                platformScale.EWeightUpLoadCompleted += platformScale_EWeightUpLoadCompleted;
                smallPlatformScale = new PlatformScaleSmall(systemSetting.SmallScaleSerialPort);
                smallPlatformScale.ERealState += smallPlatformScale_ERealState;
                smallPlatformScale.ERealWeight += smallPlatformScale_ERealWeight;
                smallPlatformScale.EZeroingCompleted += smallPlatformScale_EZeroingCompleted;
                smallPlatformScale.EWeightInRange += smallPlatformScale_EWeightInRange;
                smallPlatformScale.EWeightOverRange += smallPlatformScale_EWeightOverRange;
                smallPlatformScale.EWeightUnderRange += smallPlatformScale_EWeightUnderRange;
                smallPlatformScale.EWeightUpLoadCompleted += smallPlatformScale_EWeightUpLoadCompleted;

            }
            catch (System.Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }

        }

        #region  大秤方法域

        /// <summary>
        /// 台秤-实时重量状态获取
        /// </summary>
        private void platformScale_ERealState(bool realstate)
        {
            try
            {
                // The outward event is raised before the snapshot is updated, so a subscriber that
                // reads ScaleMachineRealTime from inside its handler still sees the previous link
                // state.
                if (EScaleRealState != null)
                    EScaleRealState(realstate);
                ScaleMachineRealTime.ScaleRealState = realstate;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-实时重量值
        /// </summary>
        private void platformScale_ERealWeight(decimal realweight)
        {
            try
            {
                // Net weight is the raw reading minus the running tare; for example, raw 5.0 with
                // PreSumWeight 3.0 gives 2.0, which is stored on the work order and then passed to
                // ERealWeight.
                CurrentWorkOrder.RealTimeWeight = realweight - PreSumWeight;
                if (ERealWeight != null)
                    ERealWeight(CurrentWorkOrder.RealTimeWeight);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-零点判定状态
        /// </summary>
        private void platformScale_EZeroingCompleted(bool zerostate)
        {
            try
            {
                // Only the outward event and a log line; the zero state is not stored by this
                // class.
                if (EZeroingCompleted != null)
                    EZeroingCompleted(zerostate);
                arrLog = new ArrayList();
                arrLog.Add("计量开始，零点判断结果-" + (zerostate ? "true" : "false"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-重量在范围
        /// </summary>
        private void platformScale_EWeightInRange(bool weightstate)
        {
            try
            {
                // Each range handler runs in the same order: tell subscribers, log, then set the
                // light on ioScale (green here, red for over, yellow for under). The small scale's
                // handlers raise these same events, so subscribers cannot tell which scale
                // reported.
                if (EWeightInRange != null)
                    EWeightInRange(weightstate);
                arrLog = new ArrayList();
                arrLog.Add("重量正常，亮绿灯");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.GreenLight);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-重量超范围
        /// </summary>
        private void platformScale_EWeightOverRange(bool weightstate)
        {
            try
            {
                if (EWeightOverRange != null)
                    EWeightOverRange(weightstate);
                arrLog = new ArrayList();
                arrLog.Add("重量超重，亮红灯");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.RedLight);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-重量未到范围
        /// </summary>
        private void platformScale_EWeightUnderRange(bool weightstate)
        {
            try
            {
                if (EWeightUnderRange != null)
                    EWeightUnderRange(weightstate);
                arrLog = new ArrayList();
                arrLog.Add("重量不足，亮黄灯");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.YellowLight);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 重量上报
        /// </summary>
        private void platformScale_EWeightUpLoadCompleted(decimal weight)
        {
            try
            {
                // Subscribers get the gross reading as the scale reported it, before the tare is
                // removed.
                if (EWeightUpLoadCompleted != null)
                    EWeightUpLoadCompleted(weight);
                arrLog = new ArrayList();
                arrLog.Add("获取台秤上报重量：" + weight);
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                // The workflow continues with the net weight; for example, raw 5.0 with tare 3.0
                // passes 2.0 with IsSmall false, so the large tare and the large-scale unit
                // scaling apply.
                OnS_WeightUpLoadCompleted(weight - PreSumWeight, false);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 大秤-启动计量1
        /// </summary>
        /// <param name="OverproofUp">超重值，0为关闭超重判断</param>
        /// <param name="OverproofDown">下线不足值，0为关闭不足判断</param>
        private void OnScale_WeighingStart(double OverproofUp, double OverproofDown)
        {
            // Limits are written into the scale model before WeighingStart, so this run's range
            // checks use them; OnS_MaterialStartRun passes them already divided by 1000 for this
            // scale.
            try
            {
                platformScale.platformScaleModel.OverproofUp = (decimal)OverproofUp;
                platformScale.platformScaleModel.OverproofDown = (decimal)OverproofDown;
                platformScale.WeighingStart();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        #endregion

        #region 小秤方法域

        /// <summary>
        /// 台秤-实时重量状态获取
        /// </summary>
        private void smallPlatformScale_ERealState(bool realstate)
        {
            // Only the snapshot is updated; unlike the large scale, no EScaleRealState is raised
            // for the small scale.
            try
            {
                ScaleMachineRealTime.SmallScaleRealState = realstate;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-实时重量值
        /// </summary>
        private void smallPlatformScale_ERealWeight(decimal realweight)
        {
            try
            {
                // The small net weight is stored apart from RealTimeWeight and is not forwarded
                // through ERealWeight; OnS_EWeightConfirm reads it for small-scale materials.
                CurrentWorkOrder.SmallRealTimeWeight = realweight - smallPreSumWeight;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-零点判定状态
        /// </summary>
        private void smallPlatformScale_EZeroingCompleted(bool zerostate)
        {
            try
            {
                // Only logged; EZeroingCompleted is raised for the large scale alone.
                arrLog = new ArrayList();
                arrLog.Add("计量开始，零点判断结果-" + (zerostate ? "true" : "false"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-重量在范围
        /// </summary>
        private void smallPlatformScale_EWeightInRange(bool weightstate)
        {
            try
            {
                if (EWeightInRange != null)
                    EWeightInRange(weightstate);
                arrLog = new ArrayList();
                arrLog.Add("重量正常，亮绿灯");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.GreenLight);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-重量超范围
        /// </summary>
        private void smallPlatformScale_EWeightOverRange(bool weightstate)
        {
            try
            {
                if (EWeightOverRange != null)
                    EWeightOverRange(weightstate);
                arrLog = new ArrayList();
                arrLog.Add("重量超重，亮红灯");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.RedLight);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 台秤-重量未到范围
        /// </summary>
        private void smallPlatformScale_EWeightUnderRange(bool weightstate)
        {
            try
            {
                if (EWeightUnderRange != null)
                    EWeightUnderRange(weightstate);
                arrLog = new ArrayList();
                arrLog.Add("重量不足，亮黄灯");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.YellowLight);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 重量上报
        /// </summary>
        private void smallPlatformScale_EWeightUpLoadCompleted(decimal weight)
        {
            try
            {
                // Unlike the large scale, no EWeightUpLoadCompleted is raised; the net weight goes
                // on with IsSmall true, so the small tare and the small-scale unit scaling apply.
                arrLog = new ArrayList();
                arrLog.Add("获取台秤上报重量：" + weight);
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                OnS_WeightUpLoadCompleted(weight - smallPreSumWeight, true);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 小秤-启动计量1
        /// </summary>
        /// <param name="OverproofUp">超重值，0为关闭超重判断</param>
        /// <param name="OverproofDown">下线不足值，0为关闭不足判断</param>
        private void OnScale_SmallWeighingStart(double OverproofUp, double OverproofDown)
        {
            try
            {
                // The small scale's limits are the formula values unchanged, since
                // OnS_MaterialStartRun passes them without dividing by 1000.
                smallPlatformScale.platformScaleModel.OverproofUp = (decimal)OverproofUp;
                smallPlatformScale.platformScaleModel.OverproofDown = (decimal)OverproofDown;
                smallPlatformScale.WeighingStart();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        #endregion
        /// <summary>
        /// 参数设置
        /// </summary>
        /// <param name="ZeroUpperlimit">零点上限零点完成判断用</param>
        /// <param name="ZeroLowerlimit">零点下限零点完成判断用</param>
        /// <param name="ZeroStableTimes">零点稳定时间秒</param>
        /// <param name="WeightStableTimes">重量稳定时间秒</param>
        /// <param name="IsManualTare">是否手动去皮true手动 false自动</param>
        public void OnScale_SetWeighingParam(decimal ZeroUpperlimit, decimal ZeroLowerlimit, decimal ZeroStableTimes, decimal WeightStableTimes, bool IsManualTare, decimal SZeroUpperlimit, decimal SZeroLowerlimit)
        {
            // Zero limits are set per scale (the SZero* values for the small one), while stable
            // times and tare mode are shared. IsManualTare also decides, in
            // OnS_WeightUpLoadCompleted, whether the running tare grows or goes back to 0. If the
            // large scale is missing, the exception skips the small scale's settings too.
            try
            {
                //大秤
                platformScale.platformScaleModel.ZeroUpperlimit = ZeroUpperlimit;
                platformScale.platformScaleModel.ZeroLowerlimit = ZeroLowerlimit;
                platformScale.platformScaleModel.ZeroStableTimes = ZeroStableTimes;
                platformScale.platformScaleModel.WeightStableTimes = WeightStableTimes;
                platformScale.platformScaleModel.IsManualTare = IsManualTare;
                //小秤
                smallPlatformScale.platformScaleModel.ZeroUpperlimit = SZeroUpperlimit;
                smallPlatformScale.platformScaleModel.ZeroLowerlimit = SZeroLowerlimit;
                smallPlatformScale.platformScaleModel.ZeroStableTimes = ZeroStableTimes;
                smallPlatformScale.platformScaleModel.WeightStableTimes = WeightStableTimes;
                smallPlatformScale.platformScaleModel.IsManualTare = IsManualTare;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }

        #endregion

        #region  手工称初始化
        /// <summary>
        /// IO设备连线
        /// </summary>
        public void InitLoadIOScale()
        {
            // IOCommType 0 selects IOManualScale and any other value PLCManualScale; either is
            // used only through the ManualScale members wired below, through which it asks for the
            // metering state and reports its link state, a hardware confirmation and light
            // changes.
            try
            {
                if (systemSetting.IOCommType == 0)
                    ioScale = new IOManualScale(systemSetting, deviceService);
                else
                    ioScale = new PLCManualScale(systemSetting, deviceService);
                ioScale.EScaleMetering += ioScale_EScaleMetering;
                ioScale.EPLCRealState += ioScale_EPLCRealState;
                ioScale.EWeightConfirm += ioScale_EWeightConfirm;
                ioScale.EWeighingLight += ioScale_EWeighingLight;
            }
            catch (System.Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }

        }
        /// <summary>
        /// 计量状态
        /// </summary>
        private bool ioScale_EScaleMetering()
        {
            // Answers with the large scale's ScaleMetering flag; unlike the other handlers it has
            // no try block, so a missing platformScale throws back into ioScale.
            return platformScale.ScaleMetering;
        }
        /// <summary>
        /// PLC连线实时状态
        /// </summary>
        private void ioScale_EPLCRealState(bool realstate)
        {
            try
            {
                // Subscribers first, then the snapshot that WeightingLightOff polls.
                if (EPLCRealState != null)
                    EPLCRealState(realstate);
                ScaleMachineRealTime.PLCRealState = realstate;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }

        /// <summary>
        /// A hardware confirmation goes through the same checks as one from the screen, with
        /// isUnlock false, so both the unlock-screen check and the range check apply.
        /// </summary>
        private void ioScale_EWeightConfirm()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("重量手动确认完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                OnS_EWeightConfirm();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }

        /// <summary>
        /// 界面信号灯
        /// </summary>
        private void ioScale_EWeighingLight(WeighingLightSignalEnum weighingLightSignal)
        {
            try
            {
                if (EWeighingLight != null)
                    EWeighingLight(weighingLightSignal);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        #endregion

        #region 工单操作
        /// <summary>
        /// 工单开始计量
        /// </summary>
        public void OnS_WorkOrderStart()
        {
            try
            {
                // SystemMetering true also lets netBarcode_DataReceived act on scans, and both
                // tares are reset so the first material is measured from the raw reading; the
                // formula list must already be loaded on CurrentWorkOrder, because only the states
                // already in it are searched.
                CurrentWorkOrder.SystemMetering = true;
                PreSumWeight = 0;//将预加载边界清空
                smallPreSumWeight = 0;//将小称预加载边界清空
                // Goes through the virtual pre-check, so a subclass can add conditions before the
                // next material is chosen.
                OnS_NextMaterialMeterJudgePre();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 下一原料计量判断（预判）
        /// </summary>
        protected virtual void OnS_NextMaterialMeterJudgePre()
        {
            try
            {
                OnS_NextMaterialMeterJudge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 下一原料计量判断
        /// </summary>
        protected void OnS_NextMaterialMeterJudge()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("下一原料计量判断");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                // A null list does nothing, and so does a list with no WaitDownLoadFormula
                // material; ending a batch or the work order is left to
                // OnS_WeightUpLoadCompletedJudge.
                if (CurrentWorkOrder.listFormulaDetails != null)
                {
                    if (CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.WaitDownLoadFormula).Count() > 0)
                    {
                        // The first waiting material in list order is taken, so formula order sets
                        // weighing order; it is marked Measuring before OnS_MaterialStartRun
                        // because that method finds its material by that state.
                        FormulaDetailModel NextMaterialInfo = CurrentWorkOrder.listFormulaDetails.Where(sms => sms.MaterialMeteringState == MaterialMeasuringEnum.WaitDownLoadFormula).FirstOrDefault();
                        if (NextMaterialInfo != null)
                        {
                            NextMaterialInfo.MaterialMeteringState = MaterialMeasuringEnum.Measuring;
                            arrLog.Clear();
                            arrLog.Add(string.Format("批次有原料[{0}]继续称量", NextMaterialInfo.MaterialNo));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                            OnS_MaterialStartRun();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        #region 当前原料计量操作
        /// <summary>
        /// 原料操作-计量启动
        /// </summary>
        private void OnS_MaterialStartRun()
        {
            try
            {
                // All later steps look up the first Measuring material; OnS_NextMaterialMeterJudge
                // marks only one per call, and OnS_WeightUpLoadCompletedJudge moves the previous
                // one to MeasurementComplete first.
                FormulaDetailModel MaterialInfo = CurrentWorkOrder.listFormulaDetails.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                if (MaterialInfo != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("原料[{0}]计量启动", MaterialInfo.MaterialNo));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                    if (EWeighingStart != null)
                        EWeighingStart(true);
                    // Lights are switched off before the new run, so a light left from the
                    // previous material does not carry over.
                    ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.AllLightOFF);
                    // The material's IsSmallScale flag picks the scale, and the flags on
                    // CurrentWorkOrder record the choice. Small-scale limits are used as stored;
                    // large-scale limits are divided by 1000, so OverproofUp 5200 and
                    // OverproofDown 4800 become 5.2 and 4.8 in the large scale's reading unit.
                    if (MaterialInfo.IsSmallScale)
                    {
                        CurrentWorkOrder.IsBigScale = false;
                        CurrentWorkOrder.IsSmallScale = true;
                        CurrentWorkOrder.OverproofUp = MaterialInfo.OverproofUp;
                        CurrentWorkOrder.OverproofDown = MaterialInfo.OverproofDown;
                        OnScale_SmallWeighingStart(CurrentWorkOrder.OverproofUp, CurrentWorkOrder.OverproofDown);
                    }
                    else
                    {
                        CurrentWorkOrder.IsBigScale = true;
                        CurrentWorkOrder.IsSmallScale = false;
                        CurrentWorkOrder.OverproofUp = MaterialInfo.OverproofUp / 1000;
                        CurrentWorkOrder.OverproofDown = MaterialInfo.OverproofDown / 1000;
                        OnScale_WeighingStart(CurrentWorkOrder.OverproofUp, CurrentWorkOrder.OverproofDown);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 原料重量手动确认
        /// </summary>
        public void OnS_EWeightConfirm(bool isUnlock = false)
        {
            try
            {
                // The checks run in order, and the first failing one ends the call: large-scale
                // link down sends A0073; an open unlock screen is only logged; weight outside the
                // limits sends A0074; a scale that is not metering or not zeroed sends A0075.
                // Passing isUnlock true skips the unlock-screen and range checks, but not the link
                // or metering checks.
                FormulaDetailModel MaterialInfo = CurrentWorkOrder.listFormulaDetails.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                if (MaterialInfo != null)
                {
                    if (!ScaleMachineRealTime.ScaleRealState)
                    {
                        arrLog.Clear();
                        arrLog.Add("磅秤连线异常");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                        if (EWeightConfirm != null)
                            EWeightConfirm("A0073");
                        return;
                    }
                    ///判断手动确认时解锁画面是否打开
                    if (!isUnlock)
                    {
                        if (EGetUnlock != null && EGetUnlock() == true)
                        {
                            arrLog.Clear();
                            arrLog.Add("解锁画面开着待确认中无法手动确认");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                            return;
                        }
                    }
                    //小秤
                    if (MaterialInfo.IsSmallScale)
                    {
                        // The range check uses the formula's own unit for the small scale, with
                        // both ends allowed: limits 95 and 105 accept a SmallRealTimeWeight of 100
                        // and reject 106.
                        if (!isUnlock && (CurrentWorkOrder.SmallRealTimeWeight < (decimal)MaterialInfo.OverproofDown || CurrentWorkOrder.SmallRealTimeWeight > (decimal)MaterialInfo.OverproofUp))
                        {
                            arrLog.Clear();
                            arrLog.Add("小秤-重量不在范围内");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                            if (EWeightConfirm != null)
                                EWeightConfirm("A0074");
                            return;
                        }
                        // Success only calls WeighingStop on the scale and logs; this method
                        // neither changes the material's state nor records a weight.
                        if (smallPlatformScale.ScaleMetering && smallPlatformScale.IsZeroing)
                        {
                            smallPlatformScale.WeighingStop();
                            arrLog.Clear();
                            arrLog.Add("小秤-重量手动确认成功");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));

                        }
                        else
                        {
                            arrLog.Clear();
                            arrLog.Add("小秤-重量手动确认失败，未计量或不在零点范围");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                            if (EWeightConfirm != null)
                                EWeightConfirm("A0075");
                        }
                    }
                    else
                    {
                        // For the large scale the limits are divided by 1000 to match
                        // RealTimeWeight: 4800 and 5200 accept 5.0 and reject 5.3.
                        if (!isUnlock && (CurrentWorkOrder.RealTimeWeight < (decimal)MaterialInfo.OverproofDown / 1000 || CurrentWorkOrder.RealTimeWeight > (decimal)MaterialInfo.OverproofUp / 1000))
                        {
                            arrLog.Clear();
                            arrLog.Add("大秤-重量不在范围内");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                            if (EWeightConfirm != null)
                                EWeightConfirm("A0074");
                            return;
                        }
                        if (platformScale.ScaleMetering && platformScale.IsZeroing)
                        {
                            platformScale.WeighingStop();
                            arrLog.Clear();
                            arrLog.Add("大秤-重量手动确认成功");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));

                        }
                        else
                        {
                            arrLog.Clear();
                            arrLog.Add("大秤-重量手动确认失败，未计量或不在零点范围");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                            if (EWeightConfirm != null)
                                EWeightConfirm("A0075");
                        }
                    }

                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("无原料在计量");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 原料重量上报完成
        /// </summary>
        /// <param name="weight">当前重量</param>
        private void OnS_WeightUpLoadCompleted(decimal weight, bool IsSmall)
        {
            try
            {
                // ScaleCommType 0 keeps a running tare per scale. With automatic tare each net
                // weight is added (tare 3.0 plus net 2.0 gives 5.0), so the next material is
                // measured above everything already on the scale; with manual tare the offset goes
                // back to 0. Any other ScaleCommType resets both tares to 0.
                if (systemSetting.ScaleCommType == 0)
                {
                    if (IsSmall)
                    {
                        smallPreSumWeight = smallPlatformScale.platformScaleModel.IsManualTare ? 0 : smallPreSumWeight + weight;
                    }
                    else
                    {
                        PreSumWeight = platformScale.platformScaleModel.IsManualTare ? 0 : PreSumWeight + weight;
                    }
                }
                else
                {
                    PreSumWeight = 0;
                    smallPreSumWeight = 0;
                }
                //判断计量完成的原料
                FormulaDetailModel MaterialInfo = CurrentWorkOrder.listFormulaDetails.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                // If no material is Measuring, the tare has still been updated, but nothing else
                // happens.
                if (MaterialInfo != null)
                {
                    //核数
                    MaterialInfo.ActualValue2 = (double)weight * (IsSmall ? 1 : 1000);
                    MaterialInfo.ActualValue = (double)weight / (IsSmall ? 1000 : 1);
                    if (MaterialInfo.ActualValue2 > MaterialInfo.OverproofUp)
                    {
                        MaterialInfo.IsError = 1;
                    }
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("工单[{0}],批次[{1}],原料[{2}],上报重量[{3}]", CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch, MaterialInfo.MaterialNo, weight));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                    // The lights are switched off on a background task, then the barcode step
                    // decides whether the material can be closed now or must wait for a scan.
                    WeightingLightOff();
                    //条码状态扫描验证
                    ScanBarcodeCheckRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }

        /// <summary>
        /// Closes the current material and chooses what follows; it is reached from
        /// ScanBarcodeCheckRun when no scan is needed or one was already made, and from
        /// netBarcode_DataReceived when a matching scan arrives after the upload.
        /// </summary>
        private void OnS_WeightUpLoadCompletedJudge()
        {
            try
            {
                FormulaDetailModel MaterialInfo = CurrentWorkOrder.listFormulaDetails.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                if (MaterialInfo != null)
                {
                    MaterialInfo.MaterialMeteringState = MaterialMeasuringEnum.MeasurementComplete;
                }
                // If more materials are waiting, WeighingT is called on the large scale, whichever
                // scale was just used, before the next material starts; otherwise the batch is
                // finished, the state lights are switched off and OnS_BatchMeasuringComplete takes
                // over.
                if (CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.WaitDownLoadFormula).Count() > 0)
                {
                    platformScale.WeighingT();
                    OnS_NextMaterialMeterJudge();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("工单[{0}],批次[{1}],全部原料计量完成", CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                    if (ioScale != null)
                        ioScale.StateLightOff();
                    OnS_BatchMeasuringComplete();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 当前批次是否全部完成
        /// </summary>
        public void OnS_BatchMeasuringComplete()
        {
            try
            {
                // The snapshot is built only when there is a subscriber: a new WorkOrderModel with
                // the header fields and a new object per material holding the listed fields, so
                // fields such as ActualValue2 and IsError are not passed on.
                if (EBatchMeasuringComplete != null)
                {
                    WorkOrderModel itemReturn = new WorkOrderModel();
                    itemReturn.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    itemReturn.FormulaNo = CurrentWorkOrder.FormulaNo;
                    itemReturn.ProductNo = CurrentWorkOrder.ProductNo;
                    itemReturn.Batch = CurrentWorkOrder.Batch;
                    itemReturn.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    itemReturn.FinishBatch = CurrentWorkOrder.FinishBatch;
                    FormulaDetailModel AddMaterial;
                    foreach (FormulaDetailModel Material in CurrentWorkOrder.listFormulaDetails)
                    {
                        AddMaterial = new FormulaDetailModel();
                        AddMaterial.MaterialNo = Material.MaterialNo;
                        AddMaterial.MaterialName = Material.MaterialName;
                        AddMaterial.ConduitNo = Material.ConduitNo;
                        AddMaterial.SetValue = Material.SetValue;
                        AddMaterial.ActualValue = Material.ActualValue;
                        AddMaterial.Barcode = Material.Barcode;
                        AddMaterial.LotNo = Material.LotNo;
                        itemReturn.listFormulaDetails.Add(AddMaterial);
                    }
                    EBatchMeasuringComplete(itemReturn);
                }
                // Both tares are reset between batches, so the next batch starts from the raw
                // reading.
                PreSumWeight = 0;//将预加载边界清空
                smallPreSumWeight = 0;//将预加载边界清空
                // CurrentBatch still holds the batch just finished: with Batch 3, CurrentBatch 2
                // gives 3 <= 3 and batch 3 starts, while CurrentBatch 3 gives 4 <= 3 and the work
                // order ends. The log message shows the finished batch number because it is built
                // before the increment.
                if (CurrentWorkOrder.CurrentBatch + 1 <= CurrentWorkOrder.Batch)
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("当前批次完成，继续下一批次[{0}]", CurrentWorkOrder.CurrentBatch));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                    CurrentWorkOrder.CurrentBatch += 1;
                    if (EWOBatch != null)
                        EWOBatch(CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch);
                    // Called with the barcode-check setting before the next material is searched,
                    // so the search runs on the list as this call leaves it.
                    CurrentWorkOrder.FormulaDetailInLoad(systemSetting.ScanBarcodeCheck.BarcodeCheck);
                    //劳工工单下载继续工作
                    OnS_NextMaterialMeterJudge();
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("工单批次全部完成");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                    if (EWorkOrderEnd != null)
                        EWorkOrderEnd(null);
                    // The end of the last batch runs the same reset as a manual restart, including
                    // disposing CurrentWorkOrder.
                    OnS_SystemRestart();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        #endregion


        /// <summary>
        /// 条码验证时运行
        /// </summary>
        public void ScanBarcodeCheckRun()
        {
            try
            {
                // With barcode checking off, the material is closed at once. With it on, a
                // material not yet scanned is set to WaitScanning and the workflow stops here
                // until netBarcode_DataReceived sees a matching code, while a material scanned
                // earlier (ScanComplete) is closed at once.
                if (systemSetting.ScanBarcodeCheck.BarcodeCheck)
                {
                    lock (scanBarcodeState)
                    {
                        FormulaDetailModel MaterialInfo;
                        // GetMeteringFormulaDetail returns a copy, so only its BarcodeState is
                        // read here; the real list entry is changed through UpdateScanBarcode.
                        if (GetMeteringFormulaDetail(out MaterialInfo))
                        {
                            if (MaterialInfo.BarcodeState != BarcodeScanEnum.ScanComplete)
                            {
                                UpdateScanBarcode(BarcodeScanEnum.WaitScanning);
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("条码已验证，继续下一批次计量判断");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                                OnS_WeightUpLoadCompletedJudge();
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("判断是否需要扫描条码时，没有正在计量的料 ");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                        }
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("不需要条码验证，继续下一批次计量判断");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                    OnS_WeightUpLoadCompletedJudge();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 更新现在正在称量的条码状态
        /// </summary>
        private void UpdateScanBarcode(BarcodeScanEnum barcodeState, string LotNo = "")
        {
            try
            {
                // Writes to the first Measuring entry in the list itself and does nothing if none
                // is Measuring; LotNo is overwritten on every call with the value passed.
                FormulaDetailModel MaterialInfo = CurrentWorkOrder.listFormulaDetails.Where(sms => sms.MaterialMeteringState == MaterialMeasuringEnum.Measuring)
                    .FirstOrDefault();
                if (MaterialInfo != null)
                {
                    MaterialInfo.BarcodeState = barcodeState;
                    MaterialInfo.LotNo = LotNo;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        #region 条码

        /// <summary>
        /// Created and opened in the constructor only when barcode checking is enabled; otherwise
        /// it stays null.
        /// </summary>
        protected NetRs232 netBarcode;//条码读取接口
        /// <summary>
        /// False while a scan is being handled; netBarcode_DataReceived drops a scan that arrives
        /// while it is false, and sets it back to true on its exits.
        /// </summary>
        bool isScanComplete = true;
        /// <summary>
        /// 条码端口接收信息
        /// </summary>
        public void netBarcode_DataReceived(object sender, string data)
        {
            try
            {
                // Fields are picked by position: with a comma separator, MaterialNoNum 0 and
                // LotNoNum 1, the data "M1,L9" gives material M1 and lot L9; a position past the
                // end of the split gives an empty value.
                string[] arrData = data.Split(systemSetting.SubSplit);
                string MaterialNo = arrData.Length > systemSetting.MaterialNoNum ? arrData[systemSetting.MaterialNoNum] : "";//料号
                string LotNo = arrData.Length > systemSetting.LotNoNum ? arrData[systemSetting.LotNoNum] : "";//批号
                // Scans are ignored unless barcode checking is on and a work order has started
                // (SystemMetering); the split values are computed before this check either way.
                if (systemSetting.ScanBarcodeCheck.BarcodeCheck && CurrentWorkOrder.SystemMetering)
                {
                    if (isScanComplete == false)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("正在扫描验证中...{0}", data));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                        return;
                    }
                    isScanComplete = false;
                    lock (scanBarcodeState)
                    {
                        FormulaDetailModel MaterialInfo;
                        if (GetMeteringFormulaDetail(out MaterialInfo))
                        {
                            // The material's barcode state decides what a scan means. NotScanning
                            // means weighing is still running, so a match only records
                            // ScanComplete and the lot, for ScanBarcodeCheckRun to find after the
                            // upload. WaitScanning means the weight is already uploaded, so a
                            // match also closes the material. ScanComplete only logs. A mismatch
                            // sets the BarcodeError light and leaves the state as it was.
                            switch (MaterialInfo.BarcodeState)
                            {
                                case BarcodeScanEnum.NotScanning:
                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("计量未完成，条码已扫描成功:{0},原料编号：{1}，批号：{2}", data, MaterialInfo.MaterialNo, LotNo));
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                                    // The configured field is compared with the material number by
                                    // exact string equality, so case and spacing must match.
                                    if (MaterialInfo.MaterialNo == MaterialNo)
                                    {
                                        try
                                        {
                                            ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.BarcodeSuc);
                                            UpdateScanBarcode(BarcodeScanEnum.ScanComplete, LotNo);
                                            arrLog = new ArrayList();
                                            arrLog.Add("计量未完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                                        }
                                    }
                                    else
                                    {
                                        ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.BarcodeError);
                                        arrLog = new ArrayList();
                                        arrLog.Add("计量未完成，扫描的条码为数据库条码,条码不匹配");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                                    }
                                    break;
                                case BarcodeScanEnum.WaitScanning:
                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("计量完成，条码已扫描成功:{0},原料编号：{1}，批号：{2}", data, MaterialInfo.MaterialNo, LotNo));
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                                    if (MaterialInfo.MaterialNo == MaterialNo)
                                    {
                                        try
                                        {
                                            ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.BarcodeSuc);
                                            UpdateScanBarcode(BarcodeScanEnum.ScanComplete, LotNo);
                                            // This runs inside the lock, so the next material or
                                            // next batch is started on the reader's thread before
                                            // ScanBarcodeCheckRun can take the lock for another
                                            // upload.
                                            OnS_WeightUpLoadCompletedJudge();
                                            arrLog = new ArrayList();
                                            arrLog.Add("计量完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));

                                        }
                                        catch (Exception ex)
                                        {
                                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                                        }
                                    }
                                    else
                                    {
                                        ioScale.ChangeWeighingLightSignal(WeighingLightSignalEnum.BarcodeError);
                                        arrLog = new ArrayList();
                                        arrLog.Add("计量完成，扫描的条码为数据库条码,条码不匹配");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                                    }
                                    break;
                                case BarcodeScanEnum.ScanComplete:
                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("条码已扫描完成，条码已扫描成功:{0},原料编号：{1}", data, MaterialInfo.MaterialNo));
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                                    break;
                            }
                            isScanComplete = true;
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("当前没有正在计量的料");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
                            isScanComplete = true;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                isScanComplete = true;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
            finally
            {
                isScanComplete = true;
            }
        }
        /// <summary>
        /// 获取正在称量的信息
        /// </summary>
        private bool GetMeteringFormulaDetail(out FormulaDetailModel ScanMaterial)
        {
            // Returns true with a new object holding only the MaterialNo and BarcodeState of the
            // first Measuring material; on false or on an exception the out value is still a fresh
            // model rather than null, so callers must check the result, not the object.
            bool result = false;
            ScanMaterial = new FormulaDetailModel();
            try
            {
                if (CurrentWorkOrder.listFormulaDetails.Where(ms => ms.MaterialMeteringState == MaterialMeasuringEnum.Measuring).Count() > 0)
                {
                    FormulaDetailModel MaterialInfo = CurrentWorkOrder.listFormulaDetails.Where(sms => sms.MaterialMeteringState == MaterialMeasuringEnum.Measuring)
                        .FirstOrDefault();
                    if (MaterialInfo != null)
                    {

                        ScanMaterial.MaterialNo = MaterialInfo.MaterialNo;
                        ScanMaterial.BarcodeState = MaterialInfo.BarcodeState;
                        result = true;

                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
            return result;
        }
        #endregion
        /// <summary>
        /// 重新计量
        /// </summary>
        public void OnS_SystemRestart()
        {
            try
            {
                // Resets both tares and disposes the work order in place (the same object stays in
                // CurrentWorkOrder). Then it clears each scale's metering and zeroing flags, stops
                // its WeighStableTimes, and switches off the lights. The large scale is reset
                // before the small one, so an exception on the large one leaves the small one
                // untouched.
                PreSumWeight = 0;//将预加载边界清空
                smallPreSumWeight = 0;
                CurrentWorkOrder.Dispose();
                platformScale.ScaleMetering = false;
                platformScale.IsZeroing = false;
                platformScale.WeighStableTimes.Stop();
                //小称
                smallPlatformScale.ScaleMetering = false;
                smallPlatformScale.IsZeroing = false;
                smallPlatformScale.WeighStableTimes.Stop();
                WeightingLightOff();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        /// <summary>
        /// 启用线程关闭指示灯
        /// </summary>
        private void WeightingLightOff()
        {
            try
            {
                // The loop checks PLCRealState about once a second and switches the state lights
                // off the first time the link is up, then ends; while the link stays down it keeps
                // polling on a pool thread, and each call starts its own task.
                var task = new Task(() =>
                {
                    bool isOff = true;
                    while (isOff)
                    {
                        if (ScaleMachineRealTime.PLCRealState)
                        {
                            isOff = false;
                            ioScale.StateLightOff();
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, TypeHelper.GetIns().GetDescription(LogTypeEnum.PCManualScaleLog));
            }
        }
        #endregion
    }
}
