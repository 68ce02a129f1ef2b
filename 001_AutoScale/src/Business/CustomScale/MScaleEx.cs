/*
 * Talks to one PLC station, chosen from the loaded device services by the name "MScaleBuckets",
 * through Fatek protocol objects. A background loop sends a loopback every few seconds to track
 * the connection, and another loop reads the real-time bits once a second and publishes them as a
 * title-to-bool dictionary. Public methods write a status flag, a three-coil weighing light, a
 * bucket-open command and machine parameters, and read parameters back. Each call returns at once;
 * results arrive through protocol completion handlers that log and raise this class's events. The
 * flag and light writes also start a countdown, and when it expires the same value is sent again.
 * Addresses, decimal digits and byte widths all come from named groups in the station's
 * configuration.
 */
using AutoScale.Business.Common.SystemClass;
using AutoScale.Model;
using Common;
using DeviceService;
using DeviceService.Device;
using static DeviceService.NetWork.ReceiveEvent;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AutoScale.Business.CustomScale
{
    /// <summary>
    /// M料桶称计量站
    /// </summary>
    public class MScaleEx
    {
        //数据日志
        ArrayList arrLog;
        /// <summary>
        /// 与PLC交互的主体
        /// </summary>
        DeviceService.Device.DeviceService deviceService; 
        /// <summary>
        /// 通讯检测时用到的PLC通讯类
        /// </summary>
        FatekProtocol FpConnectionStatus;

        #region 实时值

        /// <summary>
        /// 实时值
        /// </summary>
        Group gRealTimeValue;

        /// <summary>
        /// Static, so one lock is shared by every MScaleEx instance: real-time completion handlers
        /// never run their bodies at the same time, even for different stations.
        /// </summary>
        private static object LockRealTimeReadValue = new object();

        /// <summary>
        /// 实时值
        /// </summary>
        MoreDeviceRead RealTimeReadValue;

        #endregion

        #region 系统状态旗标

        /// <summary>
        /// 系统状态旗标
        /// </summary>
        Group SystemStatusFlagGroup;

        /// <summary>
        /// 系统状态旗标
        /// </summary>
        int statusflag = -1;

        /// <summary>
        /// 系统状态旗标
        /// </summary>
        FatekProtocol FpSystemStatusFlag;

        /// <summary>
        /// 检测系统状态旗标超时
        /// </summary>
        Dountdown DountdownSystemStatusFlag;

        #endregion

        #region 原料称量状态指示灯

        /// <summary>
        /// 原料称量状态指示灯
        /// </summary>
        Group WeighingLightGroup;

        /// <summary>
        /// 原料称量状态指示灯
        /// </summary>
        WeighingLightSignalEnum _weighingLightSignal;

        /// <summary>
        /// 原料称量状态指示灯
        /// </summary>
        FatekProtocol FpWeighingLight;

        /// <summary>
        /// 检测原料称量状态指示灯超时
        /// </summary>
        Dountdown DountdownWeighingLight;

        #endregion

        #region 加重计值

        /// <summary>
        /// 加重计值
        /// </summary>
        Group gWeightConfirmRealTimeValue;

        /// <summary>
        /// 加重计值
        /// </summary>
        FatekProtocol fpWeightConfirmRealTimeValue;

        #endregion

        #region 设置参数

        /// <summary>
        /// 设置参数
        /// </summary>
        Group StationParamGroup;

        /// <summary>
        /// 设置参数
        /// </summary>
        FatekProtocol FpStationParam;

        #endregion

        #region 打开料桶

        /// <summary>
        /// 打开料桶
        /// </summary>
        Group BucketOpenGroup;

        /// <summary>
        /// 打开料桶
        /// </summary>
        FatekProtocol FpBucketOpen;

        /// <summary>
        /// Holds the dictionary from the latest WriteBucketOpen call so that
        /// FpBucketOpen_WriteMixedDataComplete can log and report its first value; each new call
        /// replaces it.
        /// </summary>
        Dictionary<string, int> dicValues = new Dictionary<string, int>();

        #endregion

        #region 变量定义

        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="obj"></param>
        public delegate void CommonEventArgs(object obj);

        /// <summary>
        /// 读取实时值的委托
        /// </summary>
        /// <param name="dicValue"></param>
        public delegate void RealTimeValueEventArgs(Dictionary<string, bool> dicValue);

        /// <summary>
        /// 读取实时值的委托
        /// </summary>
        /// <param name="dicValue"></param>
        public delegate void RealTimeValueEventArgs2(Dictionary<int, bool> dicValue);

        /// <summary>
        /// 读取浮点型参数的委托
        /// </summary>
        /// <param name="systemSettingType"></param>
        /// <param name="dicValue"></param>
        public delegate void GetDoubleValueEventArgs(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue);

        /// <summary>
        /// 保存参数完成的委托
        /// </summary>
        /// <param name="systemSettingType"></param>
        public delegate void SaveParameterActionEventArgs(SystemSettingTypeEnum systemSettingType);

        /// <summary>
        /// 检测与PLC通讯状态的委托
        /// </summary>
        /// <param name="value"></param>
        public delegate void RealTimeStateEventArgs(bool value);

        /// <summary>
        /// 系统状态旗标的委托
        /// </summary>
        /// <param name="flag"></param>
        public delegate void SystemStatusFlagEventArgs(int flag);

        /// <summary>
        /// 原料称量状态指示灯的委托
        /// </summary>
        /// <param name="weighingLightSignal"></param>
        public delegate void WeighingLightEventArgs(WeighingLightSignalEnum weighingLightSignal);

        /// <summary>
        /// 与PLC通讯状态事件
        /// </summary>
        public event RealTimeStateEventArgs EConnectionRealTime = null;

        /// <summary>
        /// 实时值事件
        /// </summary>
        public event RealTimeValueEventArgs ERealTimeValue = null;

        /// <summary>
        /// 系统状态旗标事件
        /// </summary>
        public event SystemStatusFlagEventArgs ESystemStatusFlag = null;

        /// <summary>
        /// 原料称量状态指示灯事件
        /// </summary>
        public event WeighingLightEventArgs EWeighingLight = null;

        /// <summary>
        /// 读取浮点型参数事件
        /// </summary>
        public event GetDoubleValueEventArgs EGetDoubleParameterComplete = null;

        /// <summary>
        /// 保存参数事件
        /// </summary>
        public event SaveParameterActionEventArgs ESaveParameterComplete = null;

        /// <summary>
        /// 开锁桶号完成事件
        /// </summary>
        public event CommonEventArgs EBucketOpenComplete = null;

        /// <summary>
        /// 监控设备名称
        /// </summary>
        public string StationName = "MScaleBuckets";

        /// <summary>
        /// Handshake flag between the loopback loop and FpConnectionStatus_LoopBackComplete: the
        /// loop clears it before each send and polls it, and the reply handler sets it.
        /// </summary>
        bool isState = false;

        /// <summary>
        /// Zero so the first loopback goes out immediately; the loop sets it to 5000 after the
        /// first send, so later rounds wait 5 seconds first.
        /// </summary>
        int sleepTime = 0;

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        public MScaleEx()
        {
            try
            {
                // FirstOrDefault yields null when no service has this name, and the constructor
                // then stops before any initialisation, leaving every protocol field and group
                // unset.
                deviceService = LoadDeviceXml.listDeviceServices_1.Where(N => N.Name == StationName).FirstOrDefault();
                //不存在监控设备名存在则直接返回
                if (deviceService == null) return;
                // Initialisation must finish before the task below starts, because both loops use
                // FpConnectionStatus and RealTimeReadValue straight away.
                InitLoad();
                //测试PLC连接状态
                Task tSendMessage = new Task(() =>
                {
                    // Each of these calls starts its own long-running task and returns, so this
                    // outer task ends almost at once while both loops keep running.
                    TestPLCState();
                    GetRealTimeReadValue();
                });
                tSendMessage.Start();
            }
            catch (Exception e)
            {
                // Lookup and initialisation errors are logged and swallowed, so construction never
                // throws even when only part of the state was set up.
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 初始化加载
        /// </summary>
        private void InitLoad()
        {
            // Each step catches and logs its own exceptions, so a missing group in one step does
            // not stop the steps after it.
            InitLoadPLCConnectionState();
            InitLoadyStatusFlag();
            InitLoadWeighingLight();
            InitLoadRealTime();
            InitLoadBucketOpen();
            InitLoadParamGroup();
        }

        #region 通讯检测

        /// <summary>
        /// 初始化加载
        /// </summary>
        private void InitLoadPLCConnectionState()
        {
            try
            {
                FpConnectionStatus = new FatekProtocol();
                // Only this handler sets isState to true, and only for a non-empty reply; a
                // timeout is detected by the loop in TestPLCState.
                FpConnectionStatus.LoopBackComplete += new PLCRespondHandler(FpConnectionStatus_LoopBackComplete);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 通讯测试
        /// </summary>
        private void TestPLCState()
        {
            try
            {
                // The loop never exits. Each round sends one loopback, then waits up to 5 seconds
                // for the reply flag. A reply after 300 ms means the next loopback goes out about
                // 5.3 seconds after the previous one; with no reply the gap is about 10 seconds.
                Task tInitProgram = new Task(() =>
                {
                    while (true)
                    {
                        Thread.Sleep(sleepTime);//5S发一次通讯测试
                        // Cleared before sending so that only a reply arriving after this send can
                        // mark the round as successful.
                        isState = false;
                        GC.Collect();
                        // The "ABC" payload is not checked on return: any reply with at least one
                        // entry counts as a live connection.
                        FpConnectionStatus.LoopBack(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.LoopBack, "ABC");
                        sleepTime = 5000;
                        // i runs from 0 to 49, so there are 50 checks 100 ms apart, about 5000 ms
                        // in all, and the loop stops early as soon as isState turns true.
                        for (int i = 0; i * 100 < 5000; i++)
                        {
                            if (isState)
                            {
                                break;
                            }
                            Thread.Sleep(100);
                        }
                        //超时未返回则表示PLC连接异常
                        if (!isState)
                        {
                            // Only the lost case is set here; the connected case is set by the
                            // reply handler. Because PLCState raises its event only on a change,
                            // repeated timeouts produce one false notification.
                            isPLCStateChange(false);
                        }

                    }
                });
                tInitProgram.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 与PLC通讯测试完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpConnectionStatus_LoopBackComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // An empty reply leaves isState false, so the waiting loop treats that round as a
                // timeout.
                if (pointValue.Count > 0)
                {
                    isState = true;
                    isPLCStateChange(true);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 出发PLC连接事件
        /// </summary>
        /// <param name="isConnection"></param>
        private void isPLCStateChange(bool isConnection)
        {
            try
            {
                // Goes through the property rather than the field so that change detection and the
                // EConnectionRealTime event apply.
                PLCState = isConnection;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// Starts false, so the first successful loopback raises EConnectionRealTime(true), while a
        /// first-round timeout raises nothing.
        /// </summary>
        bool _PLCState = false;
        /// <summary>
        /// PLC连接状态
        /// </summary>
        public bool PLCState
        {
            get { return _PLCState; }
            set
            {
                // The event runs on whichever thread set the value, either the loopback loop's
                // task or the protocol's reply callback.
                if (_PLCState != value)
                {
                    _PLCState = value;
                    if (EConnectionRealTime != null)
                        EConnectionRealTime(value);
                }
            }
        }

        #endregion

        #region 实时值

        /// <summary>
        /// 实时值
        /// </summary>
        private void InitLoadRealTime()
        {
            try
            {
                // Two groups are used: "RealTime" lists what the reader fetches, and
                // "RealTimeValue" supplies the titles that the completion handler maps addresses
                // onto.
                gRealTimeValue = deviceService.listGroups.Where(g => g.Name == "RealTimeValue").ToList().FirstOrDefault();
                Group realTimeGroup = deviceService.listGroups.Where(g => g.Name == "RealTime").ToList().FirstOrDefault();

                List<MoreDeviceValue> lstdevicesRead = new List<MoreDeviceValue>();
                MoreDeviceValue devicesValue;
                // Each configured device is copied into a read request marked incomplete. Its
                // Title is later matched in the completion handler, where only "RealTimeValue"
                // produces output and "Alarm" is ignored.
                foreach (DeviceService.Device.Device item in realTimeGroup.listDevices)
                {
                    devicesValue = new MoreDeviceValue();
                    devicesValue.IO_Address = item.IO_Address;
                    devicesValue.DataType = item.DataType;
                    devicesValue.Byte = item.Byte;
                    devicesValue.DecimalDigit = item.DecimalDigit;
                    devicesValue.IsComplete = false;
                    devicesValue.Length = item.Length;
                    devicesValue.Step = item.Step;
                    devicesValue.Title = item.Title;
                    lstdevicesRead.Add(devicesValue);
                }
                // One reader instance is built here and reused by every polling round in
                // GetRealTimeReadValue.
                RealTimeReadValue = new MoreDeviceRead(lstdevicesRead, deviceService.IP, deviceService.Port, deviceService.StationNo);
                RealTimeReadValue.DeviceActionComplete += new MoreDeviceRead.DeviceActionEventArgs(RealTimeReadValue_DeviceActionComplete);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 获取实时值
        /// </summary>
        private void GetRealTimeReadValue()
        {
            try
            {
                Task tInitProgram = new Task(() =>
                {
                    while (true)
                    {
                        // Every second, the same reader has Dispose called and then
                        // GetMoreDeviceValue. The values come back through DeviceActionComplete,
                        // not from this call.
                        RealTimeReadValue.Dispose();
                        RealTimeReadValue.GetMoreDeviceValue();
                        Thread.Sleep(1000);
                    }
                });
                tInitProgram.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 同时多个读取数据完成事件
        /// </summary>
        /// <param name="moreDeviceValue"></param>
        private void RealTimeReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                // Serialises handler bodies, so overlapping replies from the one-second polling
                // are processed one at a time.
                lock (LockRealTimeReadValue)
                {
                    foreach (var item in moreDeviceValue)
                    {
                        // Entries whose AddressValue is null are skipped without any event.
                        if (item.AddressValue != null)
                        {
                            switch (item.Title)
                            {
                                case "RealTimeValue":
                                    try
                                    {
                                        Dictionary<string, bool> dic = new Dictionary<string, bool>();
                                        // For each returned address, every device in the
                                        // "RealTimeValue" group with the same IO_Address adds its
                                        // Title with true only when the value is exactly "1". For
                                        // example, a key whose value is "1" and matches a device
                                        // titled Run gives Run = true, and "0" or any other string
                                        // gives false. Addresses with no matching device are
                                        // dropped. If a title appears twice, Add throws, the inner
                                        // catch logs it, and no event is raised for that item.
                                        foreach (string key in item.AddressValue.Keys)
                                        {
                                            foreach (DeviceService.Device.Device d in gRealTimeValue.listDevices)
                                            {
                                                if (d.IO_Address == key)
                                                {
                                                    dic.Add(d.Title, item.AddressValue[key] == "1");
                                                }
                                            }
                                        }
                                        if (ERealTimeValue != null)
                                            ERealTimeValue(dic);
                                    }
                                    catch (Exception e)
                                    {
                                        Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
                                    }
                                    break;
                                // Alarm results are accepted and deliberately produce nothing.
                                case "Alarm":
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        #endregion

        #region ---系统状态旗标---

        /// <summary>
        /// 初始化系统状态旗标
        /// </summary>
        private void InitLoadyStatusFlag()
        {
            try
            {
                // The write looks for a device titled "StatusFlag" in this group; if the group or
                // device is absent, WriteSystemStatusFlag fails inside its task and only logs.
                SystemStatusFlagGroup = deviceService.listGroups.Where(n => n.Name == "SystemStatusFlag").FirstOrDefault();
                FpSystemStatusFlag = new FatekProtocol();
                FpSystemStatusFlag.WriteMixedDataComplete += new PLCRespondHandler(FpSystemStatusFlag_WriteMixedDataComplete);
                // Built with 1000, as the weighing-light countdown is. Its expiry handler resends
                // the flag, and a completed write stops it.
                DountdownSystemStatusFlag = new Dountdown(1000);
                DountdownSystemStatusFlag.TimeElapsedComplete += new Dountdown.DountdownEventArgs(DountdownSystemStatusFlag_TimeElapsedComplete);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 写入系统状态旗标
        /// </summary>
        /// <param name="flag"></param>
        public void WriteSystemStatusFlag(int flag)
        {
            try
            {
                // The caller returns at once; lookup, encoding and sending happen on a new task,
                // and errors there are only logged.
                Task tFpSystemStatusFlag = new Task(() =>
                {
                    try
                    {
                        // Stored in the shared field so the completion handler can report it. A
                        // later call overwrites it, so a completion reports the most recently
                        // requested flag.
                        this.statusflag = flag;
                        DeviceService.Device.Device device = SystemStatusFlagGroup.listDevices.Where(w => w.Title == "StatusFlag").FirstOrDefault();
                        // The flag is multiplied by 10^DecimalDigit and truncated by the int cast
                        // before Convert10To16 encodes it at the device's byte width. Flag 3 with
                        // DecimalDigit 0 stays 3; with DecimalDigit 1 it becomes 30.
                        string[,] w_devices = {
                                         { device.IO_Address , global::Common.Function.GetIns().Convert10To16((int)(flag*Math.Pow(10,device.DecimalDigit)),device.Byte)},
                                         };
                        // The countdown starts before the send and carries the flag, which the
                        // timeout handler reads back as its single argument to resend.
                        DountdownSystemStatusFlag.Start(flag);
                        FpSystemStatusFlag.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteContinuous, w_devices);
                        // arrLog is a shared field replaced on each log call, and tasks and
                        // callbacks in this class use it concurrently.
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("系统状态旗标：{0} send", flag));
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
                    }
                });
                tFpSystemStatusFlag.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 写入系统状态旗标完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpSystemStatusFlag_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Stopping the countdown prevents a retry. The reply content is not inspected, so
                // any completion counts as success.
                DountdownSystemStatusFlag.Stop();
                if (ESystemStatusFlag != null)
                    ESystemStatusFlag(statusflag);
                arrLog = new ArrayList();
                arrLog.Add("系统状态旗标写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 写入系统状态旗标超时事件
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void DountdownSystemStatusFlag_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // Only a single-argument expiry is handled. The argument is cast back to int and
                // written again, which restarts the countdown, so retries continue every timeout
                // until a completion stops it.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("系统状态旗标写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
                    int flag = (int)ActionEventArgs[0];
                    WriteSystemStatusFlag(flag);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        #endregion

        #region 原料称量状态指示灯

        /// <summary>
        /// 初始化原料称量状态指示灯
        /// </summary>
        private void InitLoadWeighingLight()
        {
            try
            {
                // The light write needs a device titled "RedLight" in this group; its address is
                // the first of three consecutive coils.
                WeighingLightGroup = deviceService.listGroups.Where(n => n.Name == "WeighingLight").FirstOrDefault();
                FpWeighingLight = new FatekProtocol();
                FpWeighingLight.WriteSeriesDataComplete += new PLCRespondHandler(FpWeighingLight_WriteSeriesDataComplete);
                DountdownWeighingLight = new Dountdown(1000);
                DountdownWeighingLight.TimeElapsedComplete += new Dountdown.DountdownEventArgs(DountdownWeighingLight_TimeElapsedComplete);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 写入原料称量状态指示灯
        /// </summary>
        public void WriteWeighingLightSignal(WeighingLightSignalEnum weighingLightSignal)
        {
            try
            {
                Task tsWeighingLightSignal = new Task(() =>
                {
                    try
                    {
                        _weighingLightSignal = weighingLightSignal;
                        // With no RedLight device, nothing is sent, no countdown starts, and no
                        // event follows, although _weighingLightSignal is already updated.
                        DeviceService.Device.Device device = WeighingLightGroup.listDevices.Where(w => w.Title == "RedLight").FirstOrDefault();
                        if (device != null)
                        {
                            string[] writeValue;
                            // Exactly one of three coils is switched on: Default lights the first
                            // (RedLight), Warn the second and Complete the third. Any other enum
                            // value turns all three off.
                            if (weighingLightSignal == WeighingLightSignalEnum.Default)
                                writeValue = new string[] { "1", "0", "0", };
                            else if (weighingLightSignal == WeighingLightSignalEnum.Warn)
                                writeValue = new string[] { "0", "1", "0", };
                            else if (weighingLightSignal == WeighingLightSignalEnum.Complete)
                                writeValue = new string[] { "0", "0", "1", };
                            else
                                writeValue = new string[] { "0", "0", "0", };

                            // The enum value travels with the countdown, and the timeout handler
                            // casts it back to resend the same light state.
                            DountdownWeighingLight.Start(weighingLightSignal);
                            FpWeighingLight.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteMultipleCoil, device.IO_Address, writeValue);
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("原料称量状态指示灯：{0} send", (int)weighingLightSignal));
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
                        }
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
                    }
                });
                tsWeighingLightSignal.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 写入原料称量状态指示灯事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpWeighingLight_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // As with the status flag, any completion stops the retry countdown and reports
                // the last requested signal, whatever the reply contains.
                DountdownWeighingLight.Stop();
                if (EWeighingLight != null)
                    EWeighingLight(_weighingLightSignal);
                arrLog = new ArrayList();
                arrLog.Add("原料称量状态指示灯写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 写入原料称量状态指示灯超时事件
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void DountdownWeighingLight_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("原料称量状态指示灯写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
                    // Casts the countdown's argument back to the enum and repeats the write, which
                    // starts a new countdown.
                    WeighingLightSignalEnum weighingLightSignal = (WeighingLightSignalEnum)ActionEventArgs[0];
                    WriteWeighingLightSignal(weighingLightSignal);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        #endregion

        #region ---打开料桶---

        /// <summary>
        /// 初始化打开料桶
        /// </summary>
        private void InitLoadBucketOpen()
        {
            try
            {
                // The write expects devices titled "BucketNo", "ScanComplete" and "OpenComplete"
                // in this group.
                BucketOpenGroup = deviceService.listGroups.Where(n => n.Name == "BucketOpen").FirstOrDefault();
                FpBucketOpen = new FatekProtocol();
                FpBucketOpen.WriteMixedDataComplete += new PLCRespondHandler(FpBucketOpen_WriteMixedDataComplete);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 写入打开料桶
        /// </summary>
        /// <param name="dicValue"></param>
        public void WriteBucketOpen(Dictionary<string, int> dicValue)
        {
            try
            {
                Task tsWeighingLightSignal = new Task(() =>
                {
                    try
                    {
                        // Shared with the completion handler. If two writes overlap, the
                        // completion logs and reports the values of the later call.
                        dicValues = dicValue;
                        DeviceService.Device.Device device = BucketOpenGroup.listDevices.Where(w => w.Title == "BucketNo").FirstOrDefault();
                        DeviceService.Device.Device device1 = BucketOpenGroup.listDevices.Where(w => w.Title == "ScanComplete").FirstOrDefault(); ;
                        DeviceService.Device.Device device2 = BucketOpenGroup.listDevices.Where(w => w.Title == "OpenComplete").FirstOrDefault(); ;
                        // Three addresses are written in one request. BucketNo receives the
                        // dictionary's first value scaled by 10^DecimalDigit. With a bucket of 7
                        // and DecimalDigit 0 the number written is 7. An empty dictionary throws
                        // at ElementAt, and nothing is sent.
                        string[,] w_devices = {
                                         { device.IO_Address , global::Common.Function.GetIns().Convert10To16((int)(dicValue.Values.ElementAt(0)*Math.Pow(10,device.DecimalDigit)),device.Byte)},
                                         { device1.IO_Address , null},
                                         { null, null},
                                         };
                        // ScanComplete is "1" only when exactly two entries were passed; one entry
                        // or three or more give "0". OpenComplete is always "1".
                        w_devices[1, 1] = dicValue.Count == 2 ? "1" : "0";
                        w_devices[2, 0] = device2.IO_Address;
                        w_devices[2, 1] = "1";

                        string msg = "写入开锁桶号-{0} ";
                        msg = string.Format(msg, dicValue.Values.ElementAt(0));
                        arrLog = new ArrayList();
                        arrLog.Add(msg + " 开始");
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
                        // The PLC's reply is reported separately through
                        // FpBucketOpen_WriteMixedDataComplete; the log line after this only marks
                        // that the send call returned.
                        FpBucketOpen.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteContinuous, w_devices);
                        arrLog = new ArrayList();
                        arrLog.Add(msg + " 结束");
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
                    }
                });
                tsWeighingLightSignal.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 写入开锁桶号事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBucketOpen_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Success is judged solely by the first reply entry being "0". An empty reply
                // throws at First() and is only logged.
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("写入开锁桶号-{0} 成功", dicValues.Values.ElementAt(0)));
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
                    // The event argument is the first value of the stored dictionary, passed as a
                    // boxed int, and it is raised only on success.
                    EBucketOpenComplete?.Invoke(dicValues.Values.ElementAt(0));
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("写入开锁桶号-{0} 失败", dicValues.Values.ElementAt(0)));
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        #endregion

        #region ---设置参数---

        /// <summary>
        /// 获取设备的参数分组
        /// </summary>
        /// <returns></returns>
        public List<SystemSettingGroup> ONS_GetSystemSettingGroups()
        {
            // Only groups named "MachineParam" become setting groups, each with LineNo 1. If there
            // are none, or an error occurs, the returned list is empty rather than null.
            List<SystemSettingGroup> listSystemSettingGroup = new List<SystemSettingGroup>();
            try
            {
                SystemSettingGroup systemSettingGroup;
                SystemSettingItem systemSettingItem;
                foreach (Group g in deviceService.listGroups)
                {
                    switch (g.Name)
                    {
                        // Title fills both WordCode and Name. ClientHandle is the key that
                        // MSaveDoubleParameter and the read handler use to match UI values with
                        // devices.
                        case "MachineParam":
                            systemSettingGroup = new SystemSettingGroup();
                            systemSettingGroup.LineNo = 1;
                            systemSettingGroup.Name = g.Name;
                            systemSettingGroup.ListItems = new List<SystemSettingItem>();
                            foreach (DeviceService.Device.Device d in g.listDevices)
                            {
                                systemSettingItem = new SystemSettingItem();
                                systemSettingItem.WordCode = d.Title;
                                systemSettingItem.Name = d.Title;
                                systemSettingItem.DecimalDigit = d.DecimalDigit;
                                systemSettingItem.ClientHandle = d.ClientHandle;
                                systemSettingGroup.ListItems.Add(systemSettingItem);
                            }
                            listSystemSettingGroup.Add(systemSettingGroup);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
            return listSystemSettingGroup;
        }

        /// <summary>
        /// 初始化加载参数分组
        /// </summary>
        private void InitLoadParamGroup()
        {
            try
            {
                // One protocol object serves both reads and writes of this group, so both
                // completion handlers are attached to it.
                StationParamGroup = deviceService.listGroups.Where(n => n.Name == "MachineParam").FirstOrDefault();
                FpStationParam = new FatekProtocol();
                FpStationParam.ReadMixedDataComplete += new PLCRespondHandler(FpStationParam_ReadMixedDataComplete);
                FpStationParam.WriteMixedDataComplete += new PLCRespondHandler(FpStationParam_WriteMixedDataComplete);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 获取参数设置
        /// </summary>
        /// <param name="systemSettingType"></param>
        public void MGetParameter(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
                // Only MachineParam is handled; other setting types do nothing and raise no event.
                switch (systemSettingType)
                {
                    //机台参数获取
                    case SystemSettingTypeEnum.MachineParam:
                        if (StationParamGroup != null)
                        {
                            // All addresses are read in configuration order. The values arrive
                            // through FpStationParam_ReadMixedDataComplete, and when
                            // StationParamGroup is null no read is sent.
                            string[] devices = StationParamGroup.listDevices.Select(addr => addr.IO_Address).ToArray();
                            FpStationParam.ReadMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ReadContinuous, devices);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }


        /// <summary>
        /// 保存参数设置
        /// </summary>
        /// <param name="systemSettingType"></param>
        /// <param name="dicValue"></param>
        public void MSaveDoubleParameter(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
                Dictionary<string, string> dic;
                switch (systemSettingType)
                {
                    case SystemSettingTypeEnum.MachineParam:
                        dic = new Dictionary<string, string>();
                        // Each incoming key is matched against device ClientHandle values. Keys
                        // with no matching device are skipped, and the break stops at the first
                        // match. If two devices share an IO_Address, Add throws, the error is
                        // logged, and nothing is written.
                        foreach (int d in dicValue.Keys)
                        {
                            foreach (DeviceService.Device.Device item in StationParamGroup.listDevices)
                            {
                                if (d == item.ClientHandle)
                                {
                                    // The value is scaled by 10^DecimalDigit and rounded before
                                    // conversion. For example, 1.15 with DecimalDigit 2 becomes
                                    // 115. Halves round away from zero, so -1.5 with DecimalDigit 0
                                    // becomes -2. A result outside the int range makes int.Parse
                                    // throw, and then nothing is written.
                                    dic.Add(item.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Round(dicValue[d] * Math.Pow(10, item.DecimalDigit), MidpointRounding.AwayFromZero).ToString()), item.Byte));
                                    break;
                                }
                            }
                        }
                        // Converts the address-to-value map into an n×2 array of address and
                        // encoded value. Each row takes its key and value from the same index, so
                        // pairs stay together.
                        string[,] strDevices = new string[dic.Count, 2];
                        for (int i = 0; i < dic.Count; i++)
                        {
                            strDevices[i, 0] = dic.ElementAt(i).Key;
                            strDevices[i, 1] = dic.ElementAt(i).Value;
                        }
                        // Length counts every element, 2n, so it is zero only when no key matched;
                        // in that case no write is sent and no completion event follows.
                        if (strDevices.Length > 0)
                        {
                            FpStationParam.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteContinuous, strDevices);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 读取参数设置完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpStationParam_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Without a subscriber or a configured group the reply is discarded.
                if (EGetDoubleParameterComplete != null && StationParamGroup != null)
                {
                    Dictionary<int, double> dic = new Dictionary<int, double>();
                    foreach (string k in pointValue.Keys)
                    {
                        foreach (DeviceService.Device.Device item in StationParamGroup.listDevices)
                        {
                            if (k == item.IO_Address)
                            {
                                // The reverse of the save scaling: the raw string goes through
                                // Convert16To10 and is divided by 10^DecimalDigit. A raw value
                                // that converts to 115 with DecimalDigit 2 gives 1.15. Results are
                                // keyed by ClientHandle, and an address appearing twice in the
                                // group makes Add throw, so no event is raised.
                                dic.Add(item.ClientHandle, double.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[k]).ToString()) / Math.Pow(10, item.DecimalDigit));
                            }
                        }
                    }
                    EGetDoubleParameterComplete(SystemSettingTypeEnum.MachineParam, dic);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }

        /// <summary>
        /// 保存参数设置完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpStationParam_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Any completion is logged and reported as a successful MachineParam save; the
                // reply dictionary is not examined.
                arrLog = new ArrayList();
                arrLog.Add("保存设备参数 成功");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SystemSetting, global::Common.TypeHelper.GetIns().GetDescription(LogTypeEnum.Output));
                if (ESaveParameterComplete != null)
                {
                    ESaveParameterComplete(SystemSettingTypeEnum.MachineParam);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, global::Common.Log.LogType.LeadOut);
            }
        }


        #endregion
    }
}
