/*
 * Drives one PLC-controlled station: it looks up the device service whose Name equals StationName,
 * writes commands to named address groups, polls values and turns the replies into events. The
 * constructor runs InitLoad, which binds each group to a protocol object or handshake and hooks
 * the completion handlers. It then starts background loops for the connection probe, the real-time
 * read, the manual-screen read and the weight-confirm read, plus a one-off reset sequence. Most
 * writes store the requested value in a field, start a Dountdown, send, and on reply stop the
 * countdown and raise an event. Formula-detail and barcode writes chain into the formula-download
 * handshake.
 */
using AutoScale.Business.Common.GroupDevice;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Business.Common.VersionHelper;
using AutoScale.Business.PropertyUI;
using AutoScale.Model;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Common.Log;

namespace AutoScale.Business.CustomScale
{
    /// <summary>
    /// Handlers run on background tasks and protocol completion callbacks. Fields such as arrLog,
    /// isPause, statusflag, isWeightingRun and dicValues hold whatever the most recent call stored.
    /// Completion handlers report those stored values, not values read back from the PLC.
    /// </summary>
    public class SemiScaleEx
    {
        /// <summary>
        /// Compared with the Name of each loaded device service in InitLoad, and also passed to the
        /// work-order and formula handshakes. Changing it after construction does not rebind
        /// anything, because InitLoad has already run.
        /// </summary>
        public string StationName = "SemiScale";

        /// <summary>
        /// Each logging step assigns a fresh ArrayList here, adds its lines and passes the list to
        /// WriteReadmeLog.
        /// </summary>
        public ArrayList arrLog;
        /// <summary>
        /// Supplies IP, Port, StationNo and the named address groups used by every section. It
        /// stays null when no loaded service matches StationName, and InitLoad then stops before
        /// any section is initialized.
        /// </summary>
        public DeviceService.Device.DeviceService deviceService;

        #region 定义和声明

        #region Event
        /// <summary>
        /// Raised by the PLCState setter only when the connection state actually changes, with the
        /// new state.
        /// </summary>
        public event RealTimeStateEventArgs EConnectionRealTime;
        /// <summary>
        /// Raised once for each real-time read that returns a PCControl entry, with a map from
        /// ClientHandle to bit built from gPCControl.
        /// </summary>
        public event RealTimeValueEventArgs EPCControlRealTime;
        /// <summary>
        /// Raised when the work-order metering handshake started by WOMeteringStartRun completes.
        /// </summary>
        public event DeviceActionEventArgs EWOMeteringStartComplete;
        /// <summary>
        /// Raised when the formula-download handshake completes, but only if isWeightingRun is true
        /// at that moment.
        /// </summary>
        public event DeviceActionEventArgs EFormulaDownloadComplete;

        /// <summary>
        /// Raised after a status-flag write is acknowledged, with statusflag (the last flag
        /// requested).
        /// </summary>
        public event SystemStatusFlagEventArgs ESystemStatusFlag;
        /// <summary>
        /// Raised after a light write is acknowledged, with the last signal requested.
        /// </summary>
        public event WeighingLightEventArgs EWeighingLight;
        /// <summary>
        /// Raised when the WeightConfirm point goes from 0 to 1; it does not repeat while the point
        /// stays at 1.
        /// </summary>
        public event WeightConfirmEventArgs EWeightConfirm;

        /// <summary>
        /// Raised by H_BStationRotate_DeviceActionComplete after the rotation handshake completes.
        /// </summary>
        public event BatchStationRotateEventArgs EBatchStationRotate;
        public event BatchStationRotateEventArgs EMStationCloseDoor;

        /// <summary>
        /// Raised at the end of the reset sequence, after the Restart handshake completes.
        /// </summary>
        public event SystemResetEventArgs ESystemReset;
        /// <summary>
        /// Raised when a pause write is acknowledged, with the value last passed to MPause.
        /// </summary>
        public event PCPauseEventArgs EPCPause;

        /// <summary>
        /// Raised on every manual-screen poll reply, with scaled values keyed by ClientHandle.
        /// </summary>
        public event MStationReadEventArgs EMStationParamRead;
        /// <summary>
        /// Raised by FpMStationParamWrite_WriteMixedDataComplete.
        /// </summary>
        public event MStationWriteEventArgs EMStationParamWrite;
        /// <summary>
        /// Raised when a manual positioning write is acknowledged.
        /// </summary>
        public event MStationWriteEventArgs EMStationPositWrite;

        /// <summary>
        /// Raised after a MachineParam read, only while a subscriber is attached, with each value
        /// divided by 10^DecimalDigit.
        /// </summary>
        public event GetDoubleValueEventArgs EGetDoubleParameterComplete;
        /// <summary>
        /// Raised when a MachineParam write is acknowledged.
        /// </summary>
        public event SaveParameterActionEventArgs ESaveParameterComplete;

        public event AddAlarmEventArgs EAddAlarm;

        public delegate void RealTimeStateEventArgs(bool value);
        public delegate void RealTimeValueEventArgs(System.Collections.Generic.Dictionary<int, bool> dicValue);
        public delegate void DeviceActionEventArgs();
        public delegate void SystemStatusFlagEventArgs(int flag);
        public delegate void WeighingLightEventArgs(WeighingLightSignalEnum weighingLightSignal);
        public delegate void WeightConfirmEventArgs();
        public delegate void BatchStationRotateEventArgs();
        public delegate void SystemResetEventArgs();
        public delegate void PCPauseEventArgs(bool isPause);
        public delegate void PCAutoManualEventArgs(bool isAM);
        public delegate void MStationReadEventArgs(System.Collections.Generic.Dictionary<int, Decimal> dicValue);
        public delegate void MStationWriteEventArgs();
        public delegate void GetDoubleValueEventArgs(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue);
        public delegate void SaveParameterActionEventArgs(SystemSettingTypeEnum systemSettingType);

        public delegate void AddAlarmEventArgs(AlarmModel alarmModel);

        #endregion

        /// <summary>
        /// IO addresses of the MStation_ManualReal group. They are filled once in
        /// InitLoadMStationParam and sent as the read list on every manual-screen poll.
        /// </summary>
        private List<string> listMStationManualReal = new List<string>();
        /// <summary>
        /// Static, so real-time reply handling is serialized across every instance of this class,
        /// not only within one.
        /// </summary>
        private static object LockRealTimeReadValue = new object();

        /// <summary>
        /// Receives, through AlarmChange, each Alarm device whose bit came back in a real-time
        /// read.
        /// </summary>
        public AlarmNotifys AlarmRealTime = new AlarmNotifys();

        /// <summary>
        /// Set true by the loopback reply handler and cleared before each probe. The probe loop
        /// polls it to decide whether the PLC answered in time.
        /// </summary>
        private bool isState = false;
        /// <summary>
        /// Zero on the first pass, so the first probe goes out immediately. It is then 5000 ms,
        /// used both as the pause between probes and as the reply timeout.
        /// </summary>
        private int sleepTime = 0;
        private bool _PLCState = false;
        /// <summary>
        /// Last value requested by MPause; the completion handler reports this value, not one read
        /// from the PLC.
        /// </summary>
        private bool isPause = false;
        private bool isAM = false;
        /// <summary>
        /// Set by FormulaDownloadRun and read when its handshake completes, to choose whether
        /// EFormulaDownloadComplete is raised. The handler sees whatever value the last call
        /// stored.
        /// </summary>
        private bool isWeightingRun = false;
        /// <summary>
        /// Stays -1 until the first WriteSystemStatusFlag call. ESystemStatusFlag echoes it when a
        /// write is acknowledged.
        /// </summary>
        private int statusflag = -1;

        #region PLC状态
        /// <summary>
        /// Sends the loopback probe. Its LoopBackComplete handler marks the PLC as reachable.
        /// </summary>
        private FatekProtocol FpConnectionStatus;
        #endregion

        #region 系统位置归正

        /// <summary>
        /// The Restart handshake runs after the SystemReset points are zeroed, and its completion
        /// ends the reset sequence.
        /// </summary>
        DeviceService.Device.Group RestartGroup;
        PCRequestHandshake H_Restart;

        /// <summary>
        /// Holds one zero-filled value per SystemReset device. InitLoadSystemReset builds it once
        /// and SystemResetOFF writes it.
        /// </summary>
        Group SystemResetGroup;
        MoreDeviceWrite SystemResetValue;

        #endregion

        #region 机台状态

        /// <summary>
        /// Pause and auto/manual writes each pair a protocol object with a 1000 ms countdown that
        /// resends the same value when no reply arrives.
        /// </summary>
        FatekProtocol FpPCPause;
        Dountdown DountdownPCPause;
        FatekProtocol FpPCAutoManual;
        Dountdown DountdownPCAutoManual;

        #endregion

        #region 机台监控参数
        /// <summary>
        /// Used to map addresses returned by the real-time read back to devices. gPCControl also
        /// supplies the Paused, Auto and Manual addresses for writes.
        /// </summary>
        Group gAlarm;
        Group gPCControl;

        /// <summary>
        /// Batch reader for the RealTime group. GetRealTimeReadValue re-issues it about once a
        /// second.
        /// </summary>
        MoreDeviceRead RealTimeReadValue;

        #endregion

        #region 工单进入计量
        /// <summary>
        /// Handshake started by WOMeteringStartRun; its completion raises EWOMeteringStartComplete.
        /// </summary>
        Group WOMeteringStartGroup;
        PCRequestHandshake H_WOMeteringStart;
        #endregion

        #region 配方下载

        /// <summary>
        /// FormulaGroup supplies the BucketNo address. The 5000 ms countdown resends the formula
        /// detail if no write reply arrives.
        /// </summary>
        public DeviceService.Device.Group FormulaGroup;
        public FatekProtocol FpDownloadStaionNo;
        public Dountdown DountdownFormula;

        /// <summary>
        /// Handshake started after a formula-detail write or a barcode write with a bucket number.
        /// </summary>
        Group FormulaDownloadGroup;
        PCRequestHandshake H_FormulaDownload;
        /// <summary>
        /// Last WeightConfirm bit, kept so the property setter can detect a change from 0 to 1.
        /// </summary>
        bool _WeightConformValue = false;
        #endregion

        #region 系统状态旗标

        /// <summary>
        /// Status-flag write with a 1000 ms resend countdown.
        /// </summary>
        DeviceService.Device.Group SystemStatusFlagGroup;
        FatekProtocol FpSystemStatusFlag;
        Dountdown DountdownSystemStatusFlag;

        #endregion

        #region 指示灯讯号

        /// <summary>
        /// Weighing-light write with a 1000 ms resend countdown; the group supplies the RedLight
        /// start address.
        /// </summary>
        DeviceService.Device.Group WeighingLightGroup;
        FatekProtocol FpWeighingLight;
        Dountdown DountdownWeighingLight;

        /// <summary>
        /// Group and reader polled every 200 ms for the WeightConfirm bit.
        /// </summary>
        DeviceService.Device.Group gWeightConfirmRealTimeValue;
        FatekProtocol fpWeightConfirmRealTimeValue;

        #endregion

        #region M站定位

        /// <summary>
        /// gMStationManualReal is the polled display group and gMStationManual holds the points for
        /// positioning writes. Both are public, as are the protocol objects, so derived classes can
        /// use them.
        /// </summary>
        public DeviceService.Device.Group gMStationManualReal;
        public DeviceService.Device.Group gMStationManual;
        public FatekProtocol FpMStationParamRead;
        public FatekProtocol FpMStationPositWrite;
        public Dountdown DountdownMStationPositWrite;

        #endregion

        #region 系统设定

        /// <summary>
        /// MachineParam group with the one protocol object used for both reads and writes of the
        /// settings.
        /// </summary>
        Group StationParamGroup;
        FatekProtocol FpStationParam;

        #endregion

        #region 扫描
        /// <summary>
        /// This section has no countdown, so an unanswered barcode write is not resent.
        /// </summary>
        DeviceService.Device.Group BarcodeScaningGroup;
        FatekProtocol FpBarcodeScaning;
        #endregion

        #region PCRuning

        /// <summary>
        /// PCRuning write with a 1000 ms resend countdown; isPCRuning keeps the last requested
        /// value for the log.
        /// </summary>
        DeviceService.Device.Group gPCRuning;
        FatekProtocol FpPCRuning;
        Dountdown DountdownPCRuning;

        bool isPCRuning = false;
        #endregion

        /// <summary>
        /// Last light signal requested; EWeighingLight reports it once the write is acknowledged.
        /// </summary>
        WeighingLightSignalEnum _weighingLightSignal;
        /// <summary>
        /// Log category name used for barcode log lines in place of the action description.
        /// </summary>
        string bLogName = "BarcodeScanning";
        /// <summary>
        /// Last dictionary passed to WriteBarcodeScaning. After the write is acknowledged, its
        /// count decides whether the formula handshake follows.
        /// </summary>
        Dictionary<string, int> dicValues = new Dictionary<string, int>();
        #endregion

        /// <summary>
        /// Each InitLoad step below catches and logs its own exceptions, so a missing group
        /// (FirstOrDefault returning null) leaves only that section's fields unset. Because this
        /// method is virtual and called from the constructor, an override runs before a derived
        /// class's constructor body.
        /// </summary>
        public virtual void InitLoad()
        {
            // Takes the first service whose Name equals StationName; any later services with the
            // same Name are ignored.
            deviceService = deviceService = LoadDeviceXml.listDeviceServices.Where(N => N.Name == StationName).FirstOrDefault();
            // Without a match, every section is skipped and all protocol and group fields stay
            // null.
            if (deviceService == null) return;

            InitLoadPLCConnectionState();
            InitLoadSystemReset();
            InitLoadPause();
            InitLoadAM();
            InitLoadWOMeteringStart();
            InitLoadFormulaDownload();
            InitLoadystemStatusFlag();
            InitLoadWeighingLight();
            // Also sets gAlarm and gPCControl. The real-time handler and the pause and auto/manual
            // writes look up their devices in these.
            InitLoadRealTime();
            InitLoadWeightConfirmRealTime();
            InitLoadMStationParam();
            InitLoadStationParamGroup();
            InitLoadBarcodeScanning();
            InitLoadPCRuning();

            var mtd = new DeviceService.Device.Device();
        }

        /// <summary>
        /// Initializes synchronously, then starts the background work on one task so the
        /// constructor returns at once. Exceptions from InitLoad are logged, not rethrown, so a
        /// failed initialization still yields an instance.
        /// </summary>
        public SemiScaleEx()
        {
            try
            {
                InitLoad();
                // Each call inside starts its own task, or a background worker for the reset, and
                // returns. This outer task therefore ends quickly while the polling loops keep
                // running.
                Task task = new Task(() =>
                {
                    TestPLCState();
                    GetRealTimeReadValue();
                    GetMStationRealTimeParam();
                    // Starts the reset sequence once at startup: zero the SystemReset points, run
                    // the Restart handshake, then raise ESystemReset.
                    SystemResetOFF();
                    GetWeightConfirmRealTimeValue();
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #region PLC状态

        /// <summary>
        /// 初始化 PLC 状态
        /// </summary>
        private void InitLoadPLCConnectionState()
        {
            try
            {
                FpConnectionStatus = new FatekProtocol();

                FpConnectionStatus.LoopBackComplete += FpConnectionStatus_LoopBackComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 测试是否连 接成功
        /// </summary>
        private void TestPLCState()
        {
            try
            {
                // Probes forever. Each pass waits sleepTime, sends a loopback, then gives the PLC
                // up to sleepTime to answer before marking it disconnected.
                Task task = new Task(() =>
                {
                    while (true)
                    {
                        Thread.Sleep(sleepTime);

                        // Cleared before sending, so that only a reply arriving after this point
                        // can end the wait below early.
                        isState = false;

                        GC.Collect();

                        // The reply arrives through FpConnectionStatus_LoopBackComplete, which
                        // sets isState and raises PLCState true.
                        FpConnectionStatus.LoopBack(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Reply, "ABC");

                        sleepTime = 5 * 1000;

                        // Polls every 100 ms. With sleepTime 5000, i runs from 0 to 49, so a
                        // missing reply is detected after about 5 s, and a full cycle without a
                        // reply takes about 10 s.
                        for (int i = 0; i * 100 < (sleepTime); i++)
                        {
                            if (isState)
                            {
                                break;
                            }

                            Thread.Sleep(100);
                        }

                        // A reply already set PLCState true in the reply handler, so only the
                        // timeout case needs action here.
                        if (isState)
                        {

                        }
                        else
                        {
                            isPLCStateChange(false);
                        }
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Treats any non-empty reply as a successful probe. An empty dictionary leaves isState
        /// false, so the probe loop times out.
        /// </summary>
        private void FpConnectionStatus_LoopBackComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue.Count > 0)
                {
                    isState = true;
                    isPLCStateChange(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 通知PLC状态改变
        /// </summary>
        /// <param name="isConnection"></param>
        private void isPLCStateChange(bool isConnection)
        {
            try
            {
                // Goes through the property so that the change check and the event in its setter
                // apply.
                PLCState = isConnection;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }


        /// <summary>
        /// Raises EConnectionRealTime only on a transition, so repeated successful probes do not
        /// repeat the event. It is written from both the probe task and the reply handler.
        /// </summary>
        public bool PLCState
        {
            get
            {
                return _PLCState;
            }

            set
            {
                if (_PLCState != value)
                {
                    _PLCState = value;

                    EConnectionRealTime?.Invoke(value);
                }
            }
        }

        #endregion

        #region 系统位置归正

        /// <summary>
        /// 初始化 系统位置归正
        /// </summary>
        private  void InitLoadSystemReset()
        {
            try
            {
                RestartGroup = deviceService.listGroups.Where(g => g.Name == "Restart").FirstOrDefault();
                H_Restart = new PCRequestHandshake(RestartGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);

                H_Restart.DeviceActionComplete += H_Restart_DeviceActionComplete;

                // A missing SystemReset group throws in the loop below. The catch logs it and
                // SystemResetValue stays null, which SystemResetOFF checks.
                SystemResetGroup = deviceService.listGroups.Where(g => g.Name == "SystemReset").FirstOrDefault();

                List<MoreDeviceValue> moreDeviceValue = new List<MoreDeviceValue>();

                MoreDeviceValue md;
                foreach (var SystemReset in SystemResetGroup.listDevices)
                {
                    md = new MoreDeviceValue();

                    md.IO_Address = SystemReset.IO_Address;
                    md.DataType = SystemReset.DataType;
                    // One "0" per word of the device, so a device with Length 3 gets three zeros.
                    md.Value = new string[SystemReset.Length];
                    for (int j = 0; j < SystemReset.Length; j++)
                    {
                        md.Value[j] = "0";
                    }
                    moreDeviceValue.Add(md);
                }

                SystemResetValue = new MoreDeviceWrite(moreDeviceValue, deviceService.IP, deviceService.Port, deviceService.StationNo);
                // Once the zeros are written, the reply handler continues the sequence in
                // RestartRun.
                SystemResetValue.DeviceActionComplete += SystemResetValue_DeviceActionComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写 System Reset OFF
        /// </summary>
        public void SystemResetOFF()
        {
            // Runs the write on a background worker, so callers such as the constructor's startup
            // task do not wait for the PLC.
            using (BackgroundWorker bgWorker = new BackgroundWorker())
            {
                bgWorker.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    // Null when the reset section failed to initialize. The sequence then never
                    // starts and ESystemReset is not raised.
                    if (SystemResetValue != null)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("功能点位复归开始");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                        SystemResetValue.Dispose();
                        SystemResetValue.WriteMixedValue();
                    }
                };

                bgWorker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    bgWorker.Dispose();
                };

                bgWorker.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Second step of the reset sequence: after the zero values are written, it starts the
        /// Restart handshake.
        /// </summary>
        private void SystemResetValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("功能点位复归完成，准备复归交握");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                RestartRun();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写入 Restart ON
        /// </summary>
        private void RestartRun()
        {
            // Runs on its own task. The null-conditional call skips the handshake if its
            // initialization failed.
            Task task = new Task(() =>
            {
                try
                {
                    arrLog = new ArrayList();
                    arrLog.Add("复归交握讯号启动");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                    H_Restart?.DeviceAction();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                }
            });

            task.Start();
        }

        /// <summary>
        /// Last step of the reset sequence: logs and raises ESystemReset.
        /// </summary>
        private void H_Restart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("复归交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                ESystemReset?.Invoke();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #endregion

        #region 暂停

        /// <summary>
        /// 初始化 暂停
        /// </summary>
        private void InitLoadPause()
        {
            try
            {
                FpPCPause = new FatekProtocol();
                FpPCPause.WriteSeriesDataComplete += FpPCPause_WriteSeriesDataComplete;

                // The value passed to Start comes back to the timeout handler as its single
                // argument, which it casts to bool.
                DountdownPCPause = new Dountdown(1000);
                DountdownPCPause.TimeElapsedComplete += DountdownPCPause_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写暂停
        /// </summary>
        /// <param name="value"></param>
        public void MPause(bool value)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        // Stored before the write so the completion handler can report the
                        // requested value.
                        isPause = value;
                        // Looked up on each call in gPCControl, which InitLoadRealTime set. A
                        // missing device throws below and is caught and logged.
                        Device Paused = gPCControl.listDevices.Where(t => t.Title == "Paused").FirstOrDefault();

                        string[] data = new string[] { value ? "1" : "0" };

                        // Started before the write, so a fast reply's Stop in the completion
                        // handler finds the timer already running. The value goes with it so the
                        // timeout handler can resend it.
                        DountdownPCPause.Start(value);

                        FpPCPause.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write_SingleCoil, Paused.IO_Address, data);

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("暂停：{0} send", value ? "1" : "0"));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
                    }
                    catch (Exception ex)
                    {
                        // On an exception, isPause is set to true whatever value was requested.
                        isPause = true;
                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                isPause = true;
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Runs when the PLC acknowledges the pause write. It stops the countdown so no resend
        /// happens and raises EPCPause with the stored value.
        /// </summary>
        private void FpPCPause_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                DountdownPCPause.Stop();

                EPCPause?.Invoke(isPause);

                arrLog = new ArrayList();
                arrLog.Add(string.Format("暂停:{0} 成功", isPause ? "ON" : "OFF"));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Fires when no acknowledgement arrives within 1000 ms. It resends the same value through
        /// MPause, which starts a new countdown, so the write repeats every second until one is
        /// acknowledged.
        /// </summary>
        private void DountdownPCPause_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // Only the one-argument form produced by DountdownPCPause.Start(value) is handled;
                // anything else is ignored.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("暂停写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));


                    MPause((Boolean)ActionEventArgs[0]);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #endregion

        #region 手自动

        /// <summary>
        /// 初始化 手自动
        /// </summary>
        private void InitLoadAM()
        {
            try
            {
                FpPCAutoManual = new FatekProtocol();

                FpPCAutoManual.WriteMixedDataComplete += FpPCAutoManual_WriteMixedDataComplete;

                DountdownPCAutoManual = new Dountdown(1000);

                DountdownPCAutoManual.TimeElapsedComplete += DountdownPCAutoManual_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写手自动
        /// </summary>
        /// <param name="value"></param>
        public void MAuto_Maunal(bool value)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        isAM = value;
                        Device Auto = gPCControl.listDevices.Where(t => t.Title == "Auto").FirstOrDefault();
                        Device Maunal = gPCControl.listDevices.Where(t => t.Title == "Manual").FirstOrDefault();

                        // Two rows of address and value, so Auto and Manual are always written as
                        // opposite bits. For true the rows are Auto "1" and Manual "0"; for false,
                        // Auto "0" and Manual "1".
                        string[,] data = new string[2, 2];
                        if (value)
                        {
                            data[0, 0] = Auto.IO_Address;
                            data[0, 1] = "1";
                            data[1, 0] = Maunal.IO_Address;
                            data[1, 1] = "0";
                        }
                        else
                        {
                            data[0, 0] = Auto.IO_Address;
                            data[0, 1] = "0";
                            data[1, 0] = Maunal.IO_Address;
                            data[1, 1] = "1";
                        }

                        // Started before the send, with the mode, so the timeout handler can
                        // resend the same pair.
                        DountdownPCAutoManual.Start(value);

                        FpPCAutoManual.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write_SingleCoils, data);

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("手自动：{0} send", value ? "1" : "0"));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
                    }
                    catch (Exception ex)
                    {
                        // On an exception, isAM is set to true whatever mode was requested.
                        isAM = true;
                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                isAM = true;
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Stops the countdown and logs. Unlike pause, no event is raised for this acknowledgement.
        /// </summary>
        private void FpPCAutoManual_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                DountdownPCAutoManual.Stop();

                arrLog = new ArrayList();
                arrLog.Add(string.Format("手自动:{0} 成功", isAM ? "ON" : "OFF"));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Resends the stored mode every 1000 ms until an acknowledgement stops the countdown.
        /// </summary>
        private void DountdownPCAutoManual_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手自动写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));


                    MAuto_Maunal((Boolean)ActionEventArgs[0]);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #endregion

        #region 机台监控参数

        /// <summary>
        /// 初始化 机台监控参数
        /// </summary>
        private void InitLoadRealTime()
        {
            try
            {
                gAlarm = deviceService.listGroups.Where(g => g.Name == "Alarm").ToList().FirstOrDefault();
                gPCControl = deviceService.listGroups.Where(g => g.Name == "PCControl").ToList().FirstOrDefault();


                // Each RealTime entry carries a Title, such as Alarm or PCControl, which the reply
                // handler switches on to pick the group for address matching.
                Group gRealTime = deviceService.listGroups.Where(g => g.Name == "RealTime").ToList().FirstOrDefault();
                List<MoreDeviceValue> moreDeviceValue = new List<MoreDeviceValue>();

                MoreDeviceValue md;
                // Each entry is copied field by field with IsComplete false, giving the reader a
                // fresh description per device.
                foreach (var realTime in gRealTime.listDevices)
                {
                    md = new MoreDeviceValue();

                    md.IO_Address = realTime.IO_Address;
                    md.DataType = realTime.DataType;
                    md.Byte = realTime.Byte;
                    md.DecimalDigit = realTime.DecimalDigit;
                    md.IsComplete = false;
                    md.Length = realTime.Length;
                    md.Step = realTime.Step;
                    md.Title = realTime.Title;

                    moreDeviceValue.Add(md);
                }

                RealTimeReadValue = new MoreDeviceRead(moreDeviceValue, deviceService.IP, deviceService.Port, deviceService.StationNo);
                RealTimeReadValue.DeviceActionComplete += RealTimeReadValue_DeviceActionComplete;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 读取系统稼动情况
        /// </summary>
        private void GetRealTimeReadValue()
        {
            try
            {
                // Re-issues the batch read about once a second. Results come back through
                // RealTimeReadValue_DeviceActionComplete.
                Task task = new Task(() =>
                {
                    while (true)
                    {
                        RealTimeReadValue.Dispose();
                        RealTimeReadValue.GetMoreDeviceValue();

                        Thread.Sleep(1000);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 读取系统稼动情况 Complete
        /// </summary>
        /// <param name="moreDeviceValue"></param>
        private void RealTimeReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                // Serializes reply handling, so overlapping replies cannot interleave their
                // updates to the alarm devices.
                lock (LockRealTimeReadValue)
                {
                    foreach (var item in moreDeviceValue)
                    {
                        // Entries with no returned values (AddressValue null) are skipped.
                        if (item.AddressValue != null)
                        {
                            switch (item.Title)
                            {
                                case "Alarm":

                                    #region 报警讯息

                                    try
                                    {
                                        // Maps ClientHandle to bit for the Alarm group. A repeated
                                        // ClientHandle makes Add throw, and the catch drops the
                                        // rest of this Alarm entry.
                                        Dictionary<int, bool> vAlarm = new Dictionary<int, bool>();

                                        foreach (var key in item.AddressValue.Keys)
                                        {
                                            foreach (var d in this.gAlarm.listDevices)
                                            {
                                                if (d.IO_Address == key)
                                                {
                                                    // A returned string of "1" counts as set; any other
                                                    // string counts as clear.
                                                    vAlarm.Add(d.ClientHandle, item.AddressValue[key] == "1");

                                                    // The device's AddressValue is replaced with one
                                                    // entry keyed by its ClientHandle as text, then
                                                    // handed to AlarmRealTime, so the alarm list sees
                                                    // the latest bit for that device.
                                                    d.AddressValue = new Dictionary<string, string>();
                                                    d.AddressValue.Add(d.ClientHandle.ToString(), item.AddressValue[key]);

                                                    AlarmRealTime.AlarmChange(d);
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                                    }

                                    #endregion

                                    break;
                                case "PCControl":

                                    #region 机台监控参数

                                    try
                                    {
                                        // Only bits returned in this read are included; devices
                                        // missing from the reply are absent from the dictionary,
                                        // not false.
                                        Dictionary<int, bool> vPCControl = new Dictionary<int, bool>();

                                        foreach (var key in item.AddressValue.Keys)
                                        {
                                            foreach (var d in this.gPCControl.listDevices)
                                            {
                                                if (d.IO_Address == key)
                                                {
                                                    vPCControl.Add(d.ClientHandle, item.AddressValue[key] == "1");
                                                    continue;
                                                }
                                            }
                                        }

                                        // Raised even when none of the returned addresses matched,
                                        // in which case the dictionary is empty.
                                        EPCControlRealTime?.Invoke(vPCControl);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                                    }

                                    #endregion

                                    break;


                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #endregion

        #region 工单计量启动

        /// <summary>
        /// 初始化 工单计量启动
        /// </summary>
        private void InitLoadWOMeteringStart()
        {
            try
            {
                WOMeteringStartGroup = deviceService.listGroups.Where(g => g.Name == "WOMeteringStart").FirstOrDefault();
                H_WOMeteringStart = new PCRequestHandshake(WOMeteringStartGroup, StationName, deviceService.IP, deviceService.Port, deviceService.StationNo);

                H_WOMeteringStart.DeviceActionComplete += H_WOMeteringStart_DeviceActionComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写入 工单 计量开始
        /// </summary>
        public void WOMeteringStartRun()
        {
            try
            {
                // If initialization failed, the call does nothing and EWOMeteringStartComplete
                // never fires.
                if (H_WOMeteringStart != null)
                {

                    // The handshake runs on its own task so the caller is not blocked while it
                    // completes.
                    Task task = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("工单计量启动开始交握");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                            H_WOMeteringStart.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                        }
                    });

                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        private void H_WOMeteringStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工单计量启动交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                EWOMeteringStartComplete?.Invoke();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }



        #endregion

        #region 配方下载

        /// <summary>
        /// 初始化 配方写入 与 配方开始下载
        /// </summary>
        private void InitLoadFormulaDownload()
        {
            try
            {
                FormulaGroup = deviceService.listGroups.Where(n => n.Name == "Formula").FirstOrDefault();

                FpDownloadStaionNo = new FatekProtocol();
                FpDownloadStaionNo.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;

                // 5000 ms here, against 1000 ms for the other writes; the model passed to Start
                // comes back to the timeout handler.
                DountdownFormula = new Dountdown(5000);
                DountdownFormula.TimeElapsedComplete += DountdownFormula_TimeElapsedComplete;

                FormulaDownloadGroup = deviceService.listGroups.Where(g => g.Name == "FormulaDownload").FirstOrDefault();
                H_FormulaDownload = new PCRequestHandshake(FormulaDownloadGroup, StationName, deviceService.IP, deviceService.Port, deviceService.StationNo);

                H_FormulaDownload.DeviceActionComplete += H_FormulaDownload_DeviceActionComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写配方详细资料
        /// </summary>
        /// <param name="formulaDetailModel"></param>
        public void WriteFormulaDetail(FormulaDetailModel formulaDetailModel)
        {
            try
            {

                Task task = new Task(() =>
                {
                    try
                    {
                        // Null input or a missing BucketNo device ends the call with nothing
                        // written and no countdown started.
                        if (formulaDetailModel != null)
                        {

                            Device devWrite = FormulaGroup.listDevices.Where(w => w.Title == "BucketNo").FirstOrDefault();

                            if (devWrite != null)
                            {

                                string[] data = new string[] { };

                                // BucketNo is converted to double, scaled by 10^DecimalDigit and
                                // truncated to int. "12" with DecimalDigit 1 gives 120; 2.57 with
                                // DecimalDigit 1 gives 25.7, truncated to 25.
                                data = new string[]
                                {
                                    Function.GetIns().Convert10To16((int)(Convert.ToDouble(formulaDetailModel.BucketNo)*Math.Pow(10,devWrite.DecimalDigit)),devWrite.Byte)
                                };



                                // The whole model goes to the countdown, so the timeout handler
                                // can resend it unchanged.
                                DountdownFormula.Start(formulaDetailModel);

                                // A single register write at the BucketNo address. Its reply runs
                                // FpDownload_WriteSeriesDataComplete, which starts the download
                                // handshake.
                                FpDownloadStaionNo.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write_Register, devWrite.IO_Address, data);

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format(" 工单:{0}; 原料:{1}; 配方属性:{2}; 点位:{3}; 长度:{4}; 值:{5}; send", formulaDetailModel.WorkOrderNo, formulaDetailModel.MaterialNo,
                                    devWrite.Title, devWrite.IO_Address, devWrite.Length, string.Join(",", data)));
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }

        }

        /// <summary>
        /// Logs every point echoed in the reply and stops the countdown. It then starts the
        /// formula-download handshake with the default true, so EFormulaDownloadComplete is raised
        /// when that handshake completes.
        /// </summary>
        private void FpDownload_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                foreach (var key in pointValue.Keys)
                {
                    arrLog.Add(" 下载配方  " + key + " " + pointValue[key]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));


                DountdownFormula.Stop();

                try
                {


                    arrLog = new ArrayList();
                    arrLog.Add("PC 写入配方详细资料成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                    FormulaDownloadRun();


                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Resends the formula detail every 5000 ms until the PLC replies; each resend starts a new
        /// task and countdown.
        /// </summary>
        private void DountdownFormula_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("配方写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                    WriteFormulaDetail((FormulaDetailModel)ActionEventArgs[0]);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 配方下载 开始写入
        /// </summary>
        public void FormulaDownloadRun(bool _isWeightingRun = true)
        {
            try
            {
                // If the handshake failed to initialize, nothing is sent, isWeightingRun is left
                // unchanged and no completion follows.
                if (H_FormulaDownload != null)
                {
                    // Stored before the task starts and read by the completion handler; whichever
                    // call ran last decides the branch taken there.
                    isWeightingRun = _isWeightingRun;
                    Task task = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("配方下载开始交握");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                            H_FormulaDownload.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                        }
                    });

                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 配方下载 完成
        /// </summary>
        private void H_FormulaDownload_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // True for downloads started after a formula-detail write or by a caller using the
                // default, false for those started after a barcode write. Only the true branch
                // raises EFormulaDownloadComplete.
                if (isWeightingRun)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("计量时 配方下载交握完成");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                    EFormulaDownloadComplete?.Invoke();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("扫码时 配方下载交握完成");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #endregion

        #region 系统状态旗标

        /// <summary>
        /// 初始化 系统状态旗标
        /// </summary>
        private void InitLoadystemStatusFlag()
        {
            try
            {
                SystemStatusFlagGroup = deviceService.listGroups.Where(n => n.Name == "SystemStatusFlag").FirstOrDefault();

                FpSystemStatusFlag = new FatekProtocol();
                FpSystemStatusFlag.WriteMixedDataComplete += FpSystemStatusFlag_WriteMixedDataComplete;

                DountdownSystemStatusFlag = new Dountdown(1000);
                DountdownSystemStatusFlag.TimeElapsedComplete += DountdownSystemStatusFlag_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写入 系统状态旗标
        /// </summary>
        public void WriteSystemStatusFlag(int flag)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        // Stored so the completion handler can report the requested flag.
                        statusflag = flag;

                        Device StatusFlag = SystemStatusFlagGroup.listDevices.Where(w => w.Title == "StatusFlag").FirstOrDefault();

                        // One row of address and value. The flag is scaled by 10^DecimalDigit
                        // before conversion: flag 3 gives 3 with DecimalDigit 0 and 30 with
                        // DecimalDigit 1.
                        string[,] data = new string[,] {
                                {StatusFlag.IO_Address, Function.GetIns().Convert10To16((int)(flag* Math.Pow(10,StatusFlag.DecimalDigit)),StatusFlag.Byte)}
                            };

                        // Started with the int flag, which the timeout handler casts back to int
                        // to resend.
                        DountdownSystemStatusFlag.Start(flag);

                        FpSystemStatusFlag.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write_SingleCoils, data);

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("系统状态旗标：{0} send", flag));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Stops the countdown and raises ESystemStatusFlag with statusflag, which is the last flag
        /// requested.
        /// </summary>
        private void FpSystemStatusFlag_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                DountdownSystemStatusFlag.Stop();

                ESystemStatusFlag?.Invoke(statusflag);

                arrLog = new ArrayList();
                arrLog.Add("系统状态旗标写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Resends the stored flag every 1000 ms until an acknowledgement stops the countdown.
        /// </summary>
        private void DountdownSystemStatusFlag_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("系统状态旗标写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                    int flag = (int)ActionEventArgs[0];
                    WriteSystemStatusFlag(flag);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #endregion

        #region 指示灯

        /// <summary>
        /// 初始化 原料指示灯
        /// </summary>
        private void InitLoadWeighingLight()
        {
            try
            {
                WeighingLightGroup = deviceService.listGroups.Where(n => n.Name == "WeighingLight").FirstOrDefault();

                FpWeighingLight = new FatekProtocol();
                FpWeighingLight.WriteSeriesDataComplete += FpWeighingLight_WriteSeriesDataComplete;

                DountdownWeighingLight = new Dountdown(1000);
                DountdownWeighingLight.TimeElapsedComplete += DountdownWeighingLight_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写入 原料称量状态指示灯
        /// </summary>
        /// <param name="weighingLightSignal"></param>
        public void WriteWeighingLightSignal(WeighingLightSignalEnum weighingLightSignal)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        _weighingLightSignal = weighingLightSignal;

                        Device RedLight = WeighingLightGroup.listDevices.Where(w => w.Title == "RedLight").FirstOrDefault();
                        // Without a RedLight device, nothing is written and no countdown starts.
                        if (RedLight != null)
                        {
                            string[] data;
                            // Three values, exactly one set: Warn sets the first, Error the second
                            // and OK the third; any other signal clears all three.
                            if (weighingLightSignal == WeighingLightSignalEnum.Warn)
                                data = new string[] { "1", "0", "0" };
                            else if (weighingLightSignal == WeighingLightSignalEnum.Error)
                                data = new string[] { "0", "1", "0" };
                            else if (weighingLightSignal == WeighingLightSignalEnum.OK)
                                data = new string[] { "0", "0", "1" };
                            else
                                data = new string[] { "0", "0", "0" };

                            DountdownWeighingLight.Start(weighingLightSignal);

                            // The three values go out in one series write starting at RedLight's
                            // address, so their order decides which point each value reaches.
                            FpWeighingLight.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write_SingleCoil, RedLight.IO_Address, data);

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("原料称量状态指示灯：{0} send", (int)weighingLightSignal));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Stops the countdown and raises EWeighingLight with the last requested signal.
        /// </summary>
        private void FpWeighingLight_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                DountdownWeighingLight.Stop();

                EWeighingLight?.Invoke(_weighingLightSignal);

                arrLog = new ArrayList();
                arrLog.Add("原料称量状态指示灯写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Casts the single argument back to the enum and resends it every 1000 ms until an
        /// acknowledgement arrives.
        /// </summary>
        private void DountdownWeighingLight_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("原料称量状态指示灯写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                    WeighingLightSignalEnum warn = (WeighingLightSignalEnum)ActionEventArgs[0];
                    WriteWeighingLightSignal(warn);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #endregion

        /// <summary>
        /// 初始化 称重确认实时量
        /// </summary>
        private void InitLoadWeightConfirmRealTime()
        {
            try
            {
                // A missing group leaves this null, and the polling task then exits at once.
                gWeightConfirmRealTimeValue = deviceService.listGroups.Where(n => n.Name == "RealTimeWeightConfirm").FirstOrDefault();

                fpWeightConfirmRealTimeValue = new FatekProtocol();
                fpWeightConfirmRealTimeValue.ReadMixedDataComplete += fpWeightConfirmRealTimeValue_ReadMixedDataComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        private void GetWeightConfirmRealTimeValue()
        {
            try
            {
                // Builds the address list once, then reads every 200 ms forever. When the group is
                // missing or empty the task ends at once, and EWeightConfirm can never fire.
                Task task = new Task(() =>
                {
                    try
                    {
                        // 如果 点位列表 大于0

                        if (gWeightConfirmRealTimeValue != null && gWeightConfirmRealTimeValue.listDevices.Count > 0)
                        {
                            // 状态列表
                            List<string> addressList = new List<string>();
                            foreach (var item in gWeightConfirmRealTimeValue.listDevices)
                            {
                                addressList.Add(item.IO_Address);
                            }

                            CommandCode commandCode = CommandCode.Read_SingleCoils;


                            while (true)
                            {
                                // Replies arrive in
                                // fpWeightConfirmRealTimeValue_ReadMixedDataComplete, which
                                // updates WeightConformValue.
                                fpWeightConfirmRealTimeValue.ReadMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, commandCode, addressList.ToArray());
                                Thread.Sleep(200);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }


        /// <summary>
        /// Matches each returned address to the group's devices. Only a device titled WeightConfirm
        /// is used, and "1" counts as set.
        /// </summary>
        private void fpWeightConfirmRealTimeValue_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                foreach (string key in pointValue.Keys)
                {
                    foreach (var item in gWeightConfirmRealTimeValue.listDevices)
                    {
                        if (key == item.IO_Address)
                        {
                            switch (item.Title)
                            {
                                case "WeightConfirm":
                                    WeightConformValue = pointValue[key] == "1";
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Raises EWeightConfirm only when the value changes to true. A run of reads 0, 1, 1, 0, 1
        /// raises it twice.
        /// </summary>
        private bool WeightConformValue
        {
            get
            {
                return _WeightConformValue;
            }

            set
            {
                if (_WeightConformValue != value)
                {
                    _WeightConformValue = value;

                    if (value)
                    {
                        EWeightConfirm?.Invoke();
                    }
                }
            }

        }

        #region 手动画面
        /// <summary>
        /// Virtual. Binds the two manual-screen groups, caches the polled address list and hooks
        /// the read, positioning-write and timeout handlers. A missing MStation_ManualReal group
        /// throws in the loop and leaves the protocol objects after it unset.
        /// </summary>
        public virtual void InitLoadMStationParam()
        {
            try
            {
                // 获取 手动画面实时显示
                gMStationManualReal = deviceService.listGroups.Where(g => g.Name == "MStation_ManualReal").ToList().FirstOrDefault();
                // 手动操作
                gMStationManual = deviceService.listGroups.Where(g => g.Name == "MStation_Manual").ToList().FirstOrDefault();


                // 初始化 MStation 手动画面实时显示 地址
                listMStationManualReal = new List<string>();
                foreach (Device device in gMStationManualReal.listDevices)
                {
                    listMStationManualReal.Add(device.IO_Address);
                }

                FpMStationParamRead = new FatekProtocol();
                FpMStationParamRead.ReadMixedDataComplete += FpMStationParamRead_ReadMixedDataComplete;

                FpMStationPositWrite = new FatekProtocol();
                FpMStationPositWrite.WriteMixedDataComplete += FpMStationPositWrite_WriteMixedDataComplete;

                // Receives the operation and its argument, and expects both back in the timeout
                // handler.
                DountdownMStationPositWrite = new Dountdown(1000);
                DountdownMStationPositWrite.TimeElapsedComplete += DountdownMStationPositWrite_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 读取 M站手动画面实时值
        /// </summary>
        public void GetMStationRealTimeParam()
        {
            try
            {
                // Reads the cached address list every 500 ms. Each reply goes to
                // FpMStationParamRead_ReadMixedDataComplete, which raises EMStationParamRead.
                Task task = new Task(() =>
                {
                    while (true)
                    {
                        FpMStationParamRead.ReadMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Read_SingleCoils, listMStationManualReal.ToArray());

                        Thread.Sleep(500);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 读取 M站手动画面参数 Complete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpMStationParamRead_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Built fresh for each reply and keyed by the matched device's ClientHandle.
                Dictionary<int, Decimal> dicValue = new Dictionary<int, Decimal>();

                foreach (var key in pointValue.Keys)
                {
                    foreach (Device device in gMStationManualReal.listDevices)
                    {
                        if (device.IO_Address == key)
                        {
                            // The raw value is converted with Convert16To10 and then divided by
                            // 10^DecimalDigit. For example, raw 25 with DecimalDigit 1 gives 2.5.
                            // Two devices sharing a ClientHandle throw here and suppress the event
                            // for this read.
                            dicValue.Add(device.ClientHandle, Convert.ToDecimal(Function.GetIns().Convert16To10(pointValue[key]) / Math.Pow(10, device.DecimalDigit)));
                        }
                    }
                }

                // Raised even when no returned address matched, with an empty dictionary.
                EMStationParamRead?.Invoke(dicValue);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写入传感器采样常数 和 传感器不显示的采样量
        /// </summary>
        public virtual void WriteMStationParam(Dictionary<int, int> dicParam)
        {

        }

        /// <summary>
        /// 写入传感器采样常数 和 传感器不显示的采样量 Complete
        /// </summary>
        public virtual void FpMStationParamWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Public and virtual so a derived class can attach it to its own write; this class
                // does not subscribe it.
                EMStationParamWrite?.Invoke();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 手动操作 料桶工位定位
        /// </summary>
        /// <param name="stationOperationEnum">工位操作类型</param>
        /// <param name="obj">搅拌机旋转量</param>
        public virtual void WriteMStationPosit(MStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        // Collects an address-value line per written row and a closing message,
                        // logged after the send.
                        arrLog = new ArrayList();

                        string[,] data = new string[2, 2];
                        Device device;

                        switch (stationOperationEnum)
                        {
                            // Blender rotation writes two rows. The first is the operation's own
                            // point, the device whose ClientHandle equals the enum value, set to
                            // 1. The second is RunStation, set to obj scaled by 10^DecimalDigit.
                            case MStationOperationEnum.BlenderRotateS:
                            case MStationOperationEnum.BlenderRotateF:
                                data = new string[2, 2];

                                // If no device has this ClientHandle, the first row stays empty
                                // but the RunStation row is still filled.
                                device = gMStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (device != null)
                                {
                                    data[0, 0] = device.IO_Address;
                                    data[0, 1] = "1";

                                    arrLog.Add(data[0, 0] + "-" + data[0, 1]);
                                }


                                device = gMStationManual.listDevices.Where(w => w.Title == "RunStation").FirstOrDefault();
                                if (device != null)
                                {
                                    data[1, 0] = device.IO_Address;
                                    // obj goes through Convert.ToInt32 before scaling, so a double
                                    // such as 2.6 becomes 3 first. With DecimalDigit 0, RunStation
                                    // then gets Convert10To16(3, Byte).
                                    data[1, 1] = Function.GetIns().Convert10To16((int)(Convert.ToInt32(obj) * Math.Pow(10, device.DecimalDigit)), device.Byte);

                                    arrLog.Add(data[1, 0] + "-" + data[1, 1]);
                                }
                                break;
                            // Bucket moves write a single row: the operation's point, found by
                            // ClientHandle, set to 1.
                            case MStationOperationEnum.BucketIntoTheSystem:
                            case MStationOperationEnum.BucketBackOutOfSystem:
                            case MStationOperationEnum.BucketDrop:
                                data = new string[1, 2];

                                device = gMStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (device != null)
                                {
                                    data[0, 0] = device.IO_Address;
                                    data[0, 1] = "1";

                                    arrLog.Add(data[0, 0] + "-" + data[0, 1]);
                                }
                                break;
                            default:
                                break;
                        }

                        // Both arguments go to the countdown, so the timeout handler can repeat
                        // the same operation.
                        DountdownMStationPositWrite.Start(stationOperationEnum, obj);

                        FpMStationPositWrite.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write_SingleCoils, data);

                        arrLog.Add("手动画面，料桶工位定位写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Stops the countdown, raises EMStationPositWrite and logs.
        /// </summary>
        private void FpMStationPositWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                DountdownMStationPositWrite.Stop();

                EMStationPositWrite?.Invoke();

                arrLog = new ArrayList();
                arrLog.Add("手动画面,料桶工位定位,写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }

        }

        /// <summary>
        /// Expects the two values passed to Start, and repeats the positioning write every 1000 ms
        /// until an acknowledgement arrives.
        /// </summary>
        private void DountdownMStationPositWrite_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 2)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手动画面,料桶工位定位,写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                    MStationOperationEnum stationOperationEnum = (MStationOperationEnum)ActionEventArgs[0];
                    object obj = ActionEventArgs[1];

                    WriteMStationPosit(stationOperationEnum, obj);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写入 M站料桶放入系统
        /// </summary>
        public virtual void WriteMStationFeedin(int StationNo, int BucketDoor)
        {
        }


        #endregion

        #region 手动画面设定

        /// <summary>
        /// 获取系统设定
        /// </summary>
        /// <returns></returns>
        public List<SystemSettingGroup> ONS_GetSystemSettingGroups()
        {
            // Returned even on failure, so a missing group yields an empty list instead of an
            // exception.
            List<SystemSettingGroup> SSGs = new List<SystemSettingGroup>();

            try
            {
                SystemResetGroup = deviceService.listGroups.Where(g => g.Name == "SystemReset").FirstOrDefault();

                List<MoreDeviceValue> moreDeviceValue = new List<MoreDeviceValue>();

                MoreDeviceValue md;
                foreach (var SystemReset in SystemResetGroup.listDevices)
                {
                    md = new MoreDeviceValue();

                    md.IO_Address = SystemReset.IO_Address;
                    md.DataType = SystemReset.DataType;
                    md.Value = new string[SystemReset.Length];

                    for (int j = 0; j < SystemReset.Length; j++)
                    {
                        md.Value[j] = "0";
                    }
                    moreDeviceValue.Add(md);
                }

                // Lists the MachineParam devices as one settings group with LineNo 1; a missing
                // group throws and the empty list is returned.
                Group vMachineParam = deviceService.listGroups.Where(g => g.Name == "MachineParam").FirstOrDefault();

                SystemSettingGroup SSG = new SystemSettingGroup();
                SSG.LineNo = 1;
                SSG.Name = vMachineParam.Name;
                SSG.ListItems = new List<SystemSettingItem>();

                foreach (var item in vMachineParam.listDevices)
                {
                    // B站否时，不显示 B站参数
                    if (Mtd.BStationNum == 0 && item.Type.Contains("B")) continue;

                    // Each item carries ClientHandle and DecimalDigit, the keys that
                    // MSaveDoubleParameter and the read handler use to match and scale values.
                    SystemSettingItem SSI = new SystemSettingItem();
                    SSI.WordCode = item.LanguageCode;
                    SSI.Name = item.Title;
                    SSI.DecimalDigit = item.DecimalDigit;
                    SSI.ClientHandle = item.ClientHandle;
                    SSG.ListItems.Add(SSI);
                }

                SSGs.Add(SSG);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }

            return SSGs;
        }

        #endregion

        #region 系统设定

        /// <summary>
        /// 初始化 系统设定
        /// </summary>
        private void InitLoadStationParamGroup()
        {
            try
            {
                // Same MachineParam group as the settings list, so a ClientHandle shown to the
                // user maps to an address here.
                StationParamGroup = deviceService.listGroups.Where(n => n.Name == "MachineParam").FirstOrDefault();

                FpStationParam = new FatekProtocol();
                FpStationParam.ReadMixedDataComplete += FpStationParam_ReadMixedDataComplete;
                // The one protocol object serves both reads and writes, so each reply is told
                // apart only by which completion event fires.
                FpStationParam.WriteMixedDataComplete += FpStationParam_WriteMixedDataComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 获取系统设定参数
        /// </summary>
        public void MGetParameter(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
                // Only MachineParam is handled; other types return without reading or raising an
                // event.
                switch (systemSettingType)
                {
                    case SystemSettingTypeEnum.MachineParam:

                        if (StationParamGroup != null)
                        {
                            // Reads every MachineParam address in one request; the reply goes to
                            // FpStationParam_ReadMixedDataComplete.
                            string[] Addresses = StationParamGroup.listDevices.Select(addr => addr.IO_Address).ToArray();
                            FpStationParam.ReadMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Read_SingleCoils, Addresses);
                        }

                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 保存负数系统设定参数
        /// </summary>
        public void MSaveDoubleParameter(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
                // Keyed by address, so two ClientHandles that resolve to the same address make Add
                // throw, and nothing is written.
                Dictionary<string, string> newValues = new Dictionary<string, string>();
                switch (systemSettingType)
                {
                    case SystemSettingTypeEnum.MachineParam:

                        foreach (int Key in dicValue.Keys)
                        {
                            // The first device with a matching ClientHandle is used; keys with no
                            // matching device are dropped.
                            foreach (var addr in StationParamGroup.listDevices)
                            {
                                if (Key == addr.ClientHandle)
                                {
                                    // Each value is scaled by 10^DecimalDigit, rounded to the nearest
                                    // integer and parsed as Int32. For example, 1.25 with DecimalDigit 2 gives 125.
                                    // Rounding applies to negatives too, so -1.256 gives -125.6 and
                                    // then -126. A result outside the Int32 range throws, and
                                    // nothing is written.
                                    newValues.Add(addr.IO_Address, Function.GetIns().Convert10To16(Int32.Parse(Math.Round(dicValue[Key] * Math.Pow(10, addr.DecimalDigit), MidpointRounding.AwayFromZero).ToString()), addr.Byte));
                                    break;
                                }
                            }
                        }

                        // Rows follow the dictionary's enumeration order, each row holding the
                        // address and then the converted value.
                        string[,] data = new string[newValues.Count, 2];

                        for (int i = 0; i < newValues.Count; i++)
                        {
                            data[i, 0] = newValues.ElementAt(i).Key;
                            data[i, 1] = newValues.ElementAt(i).Value;
                        }

                        // With no matching keys the array has Length 0 and no write is sent, so
                        // ESaveParameterComplete does not fire.
                        if (data.Length > 0)
                        {
                            FpStationParam.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write_SingleCoils, data);
                        }

                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Converts each returned value with Convert16To10 and divides it by 10^DecimalDigit, so
        /// raw 125 with DecimalDigit 2 gives 1.25. All work is skipped while nobody subscribes to
        /// EGetDoubleParameterComplete.
        /// </summary>
        private void FpStationParam_ReadMixedDataComplete(object sender, Dictionary<string, string> values)
        {
            try
            {
                if (EGetDoubleParameterComplete != null && StationParamGroup != null)
                {
                    Dictionary<int, double> dicValue = new Dictionary<int, double>();
                    foreach (string key in values.Keys)
                    {
                        foreach (var item in StationParamGroup.listDevices)
                        {
                            if (key == item.IO_Address)
                            {
                                // A repeated ClientHandle makes Add throw, and no event is raised
                                // for this read.
                                dicValue.Add(item.ClientHandle, Double.Parse(Function.GetIns().Convert16To10(values[key]).ToString()) / Math.Pow(10, item.DecimalDigit));
                            }
                        }
                    }

                    EGetDoubleParameterComplete(SystemSettingTypeEnum.MachineParam, dicValue);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Runs for each acknowledged write on FpStationParam: logs and raises
        /// ESaveParameterComplete for MachineParam.
        /// </summary>
        private void FpStationParam_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("保存设备参数 成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                if (ESaveParameterComplete != null)
                {
                    ESaveParameterComplete(SystemSettingTypeEnum.MachineParam);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #endregion

        #region PCRuning

        /// <summary>
        /// PC Running 实际运行
        /// </summary>
        private void InitLoadPCRuning()
        {
            try
            {
                gPCRuning = deviceService.listGroups.Where(g => g.Name == "PCRuning").ToList().FirstOrDefault();

                FpPCRuning = new FatekProtocol();
                FpPCRuning.WriteSeriesDataComplete += FpPCRuning_WriteSeriesDataComplete;

                DountdownPCRuning = new Dountdown(1000);
                DountdownPCRuning.TimeElapsedComplete += DountdownPCRuning_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写入 PCRuning
        /// </summary>
        /// <param name="value"></param>
        public void WritePCRuning(bool value)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        // Stored so the completion log reports the requested state.
                        isPCRuning = value;
                        Device PCRuning = gPCRuning.listDevices.Where(t => t.Title == "PCRuning").FirstOrDefault();

                        string[] data = new string[] { value ? "1" : "0" };

                        // Started with the bool, which the timeout handler casts back to resend.
                        DountdownPCRuning.Start(value);

                        FpPCRuning.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write_SingleCoil, PCRuning.IO_Address, data);

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PCRuning 信号：{0} send", value ? "1" : "0"));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Stops the countdown and logs; no event is raised for this acknowledgement.
        /// </summary>
        private void FpPCRuning_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                DountdownPCRuning.Stop();


                arrLog = new ArrayList();
                arrLog.Add(string.Format("PCRuning 信号:{0} 成功", isPCRuning ? "ON" : "OFF"));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Resends the stored state every 1000 ms until an acknowledgement stops the countdown.
        /// </summary>
        private void DountdownPCRuning_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PCRuning 信号 写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));


                    WritePCRuning((Boolean)ActionEventArgs[0]);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        #endregion 

        #region 条码扫描

        /// <summary>
        /// 初始化条码扫描
        /// </summary>
        private void InitLoadBarcodeScanning()
        {
            try
            {
                BarcodeScaningGroup = deviceService.listGroups.Where(n => n.Name == "BarcodeScanning").FirstOrDefault();

                FpBarcodeScaning = new FatekProtocol();
                // Only a write-completion handler is hooked; this section has no timeout or
                // resend.
                FpBarcodeScaning.WriteMixedDataComplete += FpBarcodeScaning_WriteMixedDataComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写入扫描指示灯 正确或错误
        /// </summary>
        /// <param name="dicValue">首值 1 正确扫描 0 错误扫描；次值 料桶号</param>
        public void WriteBarcodeScaning(Dictionary<string, int> dicValue)
        {
            try
            {

                Task task = new Task(() =>
                {
                    try
                    {
                        // Stored for the completion handler, which uses its count to decide
                        // whether to start the formula handshake.
                        dicValues = dicValue;
                        Device ScanGreenLight = BarcodeScaningGroup.listDevices.Where(w => w.Title == "ScanGreenLight").FirstOrDefault();
                        Device ScanRedLight = BarcodeScaningGroup.listDevices.Where(w => w.Title == "ScanRedLight").FirstOrDefault();
                        Device BucketNo = BarcodeScaningGroup.listDevices.Where(w => w.Title == "BucketNo").FirstOrDefault();

                        // One row more than there are entries. Two entries (scan result, bucket)
                        // give three rows: green, red and bucket. One entry gives two rows.
                        string[,] data = new string[dicValue.Count + 1, 2];

                        data[0, 0] = ScanGreenLight.IO_Address;
                        // Values are taken by position. A first value of 1 sets green and clears
                        // red; 0 sets red and clears green; any other value clears both.
                        data[0, 1] = dicValue.Values.ElementAt(0) == 1 ? "1" : "0";

                        data[1, 0] = ScanRedLight.IO_Address;
                        data[1, 1] = dicValue.Values.ElementAt(0) == 0 ? "1" : "0";


                        string logMsg = "写入扫描指示灯信号-{0} ";

                        logMsg = string.Format(logMsg, dicValue.Values.ElementAt(0));

                        if (dicValue.Count > 1)
                        {
                            logMsg += string.Format("，料桶-{0}", dicValue.Values.ElementAt(1));

                            data[2, 0] = BucketNo.IO_Address;
                            // The bucket number is scaled like the other word values: 5 with
                            // DecimalDigit 0 is converted as Convert10To16(5, Byte).
                            data[2, 1] = Function.GetIns().Convert10To16((int)(dicValue.Values.ElementAt(1)* Math.Pow(10,BucketNo.DecimalDigit)),BucketNo.Byte);

                        }


                        arrLog = new ArrayList();
                        arrLog.Add(logMsg + " 开始");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, bLogName);


                        // The closing log line is written when this call returns, not when the PLC
                        // replies; FpBarcodeScaning_WriteMixedDataComplete logs the reply.
                        FpBarcodeScaning.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write_SingleCoils, data);

                        arrLog = new ArrayList();
                        arrLog.Add(logMsg + " 结束");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, bLogName);

                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Machine);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// Runs when the write is acknowledged. If the last request held a bucket number, it starts
        /// the formula handshake with false, so that completion only logs and does not raise
        /// EFormulaDownloadComplete.
        /// </summary>
        private void FpBarcodeScaning_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("写入扫描指示灯和料桶成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, bLogName);

                if (dicValues.Count > 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 准备发起料桶启动交握");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, bLogName);

                    FormulaDownloadRun(false);

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }


        #endregion
  
        /// <summary>
        /// B站旋转开始讯号
        /// </summary>
        public virtual void BStationRotateStartRun()
        {


        }

        /// <summary>
        /// Public so a derived class can subscribe it to its own rotation handshake; it logs and
        /// raises EBatchStationRotate.
        /// </summary>
        public void H_BStationRotate_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("10工位旋转交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.MachineActionLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Action));

                EBatchStationRotate?.Invoke();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Machine);
            }
        }

        /// <summary>
        /// 写入 M站(B站) 定位信号
        /// </summary>
        /// <param name="stationOperationEnum">B站操作类型</param>
        /// <param name="obj"></param>
        public virtual void WriteBStationPosit(BStationOperationEnum stationOperationEnum, object obj)
        {
        }
    }
}
