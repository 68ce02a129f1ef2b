/*
 * Drives a PLC-controlled semi-automatic weighing machine through the device service. It finds the
 * channel whose line is SemiScale01, builds one subscription group or handshake per machine
 * function, and turns PLC data changes and write or handshake completions into the class's public
 * events. Public methods such as MPause, WriteFormulaDetail, WriteSystemStatusFlag and the
 * manual-screen writers fill item values on a group and start an asynchronous write on a Task, so
 * they return at once; the result arrives only through the matching completion handler, which logs
 * and raises an event. Some functions are chained: a finished reset write starts the reset
 * handshake, and a successful formula write starts the download handshake. All groups are created
 * on background workers started from the constructor, so any group field may still be null right
 * after construction, and the log list field is shared by all these threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using AutoScale.Model;
using Common;
using DeviceService; using DeviceService.NetWork;
using DeviceService.Device;
using DeviceService.Handshake;
using Melvirix.MicroScale.Business.Common.SystemManage;
using System.Collections;
using LogType = Common.Log.LogType;

namespace Melvirix.MicroScale.Business.CustomScale
{
    /// <summary>
    /// 半自動機控制
    /// </summary>
    public class SemiScaleEx
    {
        #region 声明变量
        /// <summary>
        /// Each log message is built in a new ArrayList assigned here just before WriteReadmeLog.
        /// The field is written from constructor-started workers, Tasks and device callbacks alike.
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// Device service server taken from the subsystem settings in the constructor. Every group
        /// and handshake below is created through it, so it must be set before InitLoad runs.
        /// </summary>
        private ISubServer ISubServer;
        /// <summary>
        /// Line definition whose LineNo is "SemiScale01"; group lookups go through its ListItems by
        /// name. When that lookup finds nothing the constructor stops early, and this field and
        /// every group and handshake field stay null.
        /// </summary>
        Channel<Group<Item>> IDeviceChannel;
        /// <summary>
        /// Group built from the "DeviceState" definition. Only the item with ClientHandle 1 is
        /// read, as the PLC connection flag.
        /// </summary>
        private ISubGroup ISubGroupState;
        //功能点位复归
        private IPCRequestHandshake IPCRequestHandshakeSystemReset;
        /// <summary>
        /// Group "SystemReset", whose items SystemResetOFF writes as "0". Its write completion
        /// starts the reset handshake.
        /// </summary>
        private ISubGroup ISubGroupPCControlReset;
        //暂停
        private ISubGroup ISubGroupPause;
        //手自动画面切换
        private ISubGroup ISubGroupAutoManual;
        //警报
        private ISubGroup ISubGroupAlarm;
        /// <summary>
        /// Group "PCControl", read only. Each data change is forwarded as a ClientHandle-to-bool
        /// map through EPCControlRealTime.
        /// </summary>
        private ISubGroup ISubGroupControlPoint;
        //10主剂称量投入框交握
        public IPLCRepuestHandshake IPLCRepuestHandshakeBStationRotate;
        //60关门交握
        private IPCRequestHandshake IPCRequestHandshakeMStationCloseDoor;
        //工单计量启动
        private IPCRequestHandshake IPCRequestHandshakeWOMeteringStart;
        //配方下载读取
        private ISubGroup ISubGroupFormula;
        /// <summary>
        /// Handshake "FormulaDownLoad", started after a write to the "Formula" group succeeds.
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeFormula;
        //流程状态
        private ISubGroup ISubGroupSystemStatusFlag;
        /// <summary>
        /// Group "WeighingLight", holding the items named R, G and Y that WriteWeighingLightSignal
        /// sets.
        /// </summary>
        private ISubGroup ISubGroupWeighingLight;
        /// <summary>
        /// Group "WeightConfirm"; its item with ClientHandle 1 drives the WeightConformValue
        /// property.
        /// </summary>
        private ISubGroup ISubGroupWeightConfirm;
        /// <summary>
        /// Last seen weight-confirm flag. Because it starts false, the first true reading from the
        /// PLC raises EWeightConfirm.
        /// </summary>
        private bool _WeightConformValue = false;
        //60工位参数更新
        private ISubGroup ISubGroupMStationRealParam;
        //60工位 定位操作
        private ISubGroup ISubGroupMStation;
        /// <summary>
        /// Group "MStationManual", used for positioning commands. ISubGroupMStationFeedin is a
        /// second group built from the same definition, so each has its own write-completion
        /// handler and its own log text.
        /// </summary>
        private ISubGroup ISubGroupMStaionPosit;
        //60工位 进料操作
        private ISubGroup ISubGroupMStationFeedin;
        //10工位 定位操作
        private ISubGroup ISubGroupBStaionPosit;

        /// <summary>
        /// plc当前设备参数
        /// </summary>
        private ISubGroup ISubGroupStaionParam;
        #endregion

        #region 事件定義

        /// <summary>
        /// 工控机和PLC 交握,返回的事件
        /// </summary>
        /// <param name="isAM"></param>
        public delegate void PCAutoManualEventArgs(bool isAM);

        /// <summary>
        /// PC 暂停交握，返回事件
        /// </summary>
        /// <param name="isPause"></param>
        public delegate void PCPauseEventArgs(bool isPause);

        /// <summary>
        /// PC连接状态
        /// </summary>
        public event RealTimeStateEventArgs EConnectionRealTime;
        /// <summary>
        /// Receives the PLC connection flag read from the item with ClientHandle 1 in the
        /// DeviceState group.
        /// </summary>
        public delegate void RealTimeStateEventArgs(bool value);

        /// <summary>
        /// 报警更新
        /// </summary>
        public event RealTimeValueEventArgs EAlarmRealTime;
        /// <summary>
        /// PC控制
        /// </summary>
        public event RealTimeValueEventArgs EPCControlRealTime;
        /// <summary>
        /// 实时流程更新
        /// </summary>
        public delegate void RealTimeValueEventArgs(Dictionary<int, bool> dicValue);

        /// <summary>
        /// 工单启动事件
        /// </summary>
        public event DeviceActionEventArgs EWOMeteringStartComplete;
        /// <summary>
        /// 下载配方完成事件
        /// </summary>
        public event DeviceActionEventArgs EFormulaDownloadComplete;
        /// <summary>
        /// 设备操作事件
        /// </summary>
        public delegate void DeviceActionEventArgs();

        /// <summary>
        /// 系统流程旗标
        /// </summary>
        public event SystemStatusFlagEventArgs ESystemStatusFlag;
        /// <summary>
        /// The value passed is the request handle parsed from the write completion.
        /// WriteWeighingLightSignal's counterpart, WriteSystemStatusFlag, sets that handle to
        /// TransactionID plus the flag written.
        /// </summary>
        public delegate void SystemStatusFlagEventArgs(int flag);

        /// <summary>
        /// 原料称量状态指示灯
        /// </summary>
        public event WeighingLightEventArgs EWeighingLight;

        /// <summary>
        /// The value passed is the completion's request handle cast to the enum.
        /// WriteWeighingLightSignal sets that handle to TransactionID plus the enum's integer
        /// value.
        /// </summary>
        public delegate void WeighingLightEventArgs(WeighingLightSignalEnum weighingLightSignal);

        /// <summary>
        /// 确认收到重量
        /// </summary>
        public event WeightConfirmEventArgs EWeightConfirm;
        public delegate void WeightConfirmEventArgs();

        /// <summary>
        /// PLC 10工位转换交握讯号
        /// </summary>
        public event BatchStationRotateEventArgs EBatchStationRotate;
        /// <summary>
        /// Parameterless, and shared by EBatchStationRotate and EMStationCloseDoor; both only
        /// report that a handshake reached its end.
        /// </summary>
        public delegate void BatchStationRotateEventArgs();
        /// <summary>
        /// PLC 60工位关门交握讯号
        /// </summary>
        public event BatchStationRotateEventArgs EMStationCloseDoor;

        /// <summary>
        /// PC 功能点位复归，返回事件
        /// </summary>
        public event SystemResetEventArgs ESystemReset;
        public delegate void SystemResetEventArgs();

        /// <summary>
        /// PC 暂停，返回事件
        /// </summary>
        public event PCPauseEventArgs EPCPause;

        /// <summary>
        /// 读取60工位参数
        /// </summary>
        public event MStationReadEventArgs EMStationParamRead;
        /// <summary>
        /// Keys are item ClientHandle values. Each value is the raw DecimalValue divided by 10 to
        /// the power of the item's DecimalDigit.
        /// </summary>
        public delegate void MStationReadEventArgs(Dictionary<int, decimal> dicValue);

        /// <summary>
        /// 保存60工位参数
        /// </summary>
        public event MStationWriteEventArgs EMStationParamWrite;

        /// <summary>
        /// 保存60工位定位参数
        /// </summary>
        public event MStationWriteEventArgs EMStationPositWrite;
        public delegate void MStationWriteEventArgs();
        /// <summary>
        /// 载入设备参数
        /// </summary>
        public event GetDoubleValueEventArgs EGetDoubleParameterComplete;
        /// <summary>
        /// The map holds ClientHandle to scaled value. This class raises the event only with 当前设备参数
        /// as the setting type.
        /// </summary>
        public delegate void GetDoubleValueEventArgs(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue);
        /// <summary>
        /// 保存设备参数
        /// </summary>
        public event SaveParameterActionEventArgs ESaveParameterComplete;
        /// <summary>
        /// Raised only by the MachineParam write completion, and only with 当前设备参数.
        /// </summary>
        public delegate void SaveParameterActionEventArgs(SystemSettingTypeEnum systemSettingType);
        #endregion

        #region 设备初始化
        /// <summary>
        /// Lookup and setup exceptions are logged and never thrown to the caller, so even a failed
        /// construction returns an object, possibly with null fields. On success it wires every
        /// group and handshake, then writes the function points back to zero on a separate Task.
        /// </summary>
        public SemiScaleEx()
        {
            try
            {
                // FirstOrDefault returns null when no line has LineNo "SemiScale01"; the next line
                // handles that case instead of letting it throw.
                IDeviceChannel = SystemClass.SubsystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == "SemiScale01").FirstOrDefault();
                if (IDeviceChannel == null) return;
                ISubServer = SystemClass.SubsystemSetting.ISubServer;
                // InitLoad only starts background workers, so it returns before the groups exist.
                InitLoad();
                // SystemResetOFF checks ISubGroupPCControlReset for null. If InitLoadSystemReset's
                // worker has not created the group by the time this task runs, no reset write
                // happens.
                Task task = new Task(() =>
                {
                    SystemResetOFF();
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Each InitLoad method runs once and starts its own BackgroundWorker. The order here fixes
        /// only the order in which the workers are queued, not the order in which their groups
        /// become available. A setup failure inside one worker is logged and leaves only that
        /// function's fields null.
        /// </summary>
        private void InitLoad()
        {
            InitLoadPLCConnectionState();
            InitLoadSystemReset();
            InitLoadPause();
            InitLoadAM();
            InitLoadWOMeteringStart();
            InitLoadFormulaDownload();
            InitLoadystemStatusFlag();
            InitLoadWeighingLight();
            InitLoadAlarm();
            InitLoadControlPoint();
            InitLoadWeightConfirmRealTime();

            InitLoadaBatchStationRotate();
            InitLoadMStationCloseDoor();

            InitLoadMStationParam();
            InitLoadBStationParam();
            InitLoadStationParamGroup();
        }

        #endregion

        #region 设备通讯状态监控
        /// <summary>
        /// 设备通讯状态监控
        /// </summary>
        private void InitLoadPLCConnectionState()
        {
            // The BackgroundWorker is created in a using block and is also disposed in
            // RunWorkerCompleted. RunWorkerAsync returns at once, so this method ends before
            // DoWork has created the group. Every InitLoad method below repeats this pattern.
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Looks up the DeviceState definition directly and passes the group
                            // object to CreateGroup. The other InitLoad methods pass the channel
                            // and a group name instead.
                            Group<Item> DeviceGroup = IDeviceChannel.ListItems
                                            .Where(sn => sn.Name == "DeviceState").FirstOrDefault();
                            ISubGroupState = ISubServer.CreateGroup(DeviceGroup);
                            ISubGroupState.DataChanged += new ReceiveEvent.DataChangedEventHandler(ISubGroupState_DataChanged);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Scans the changed items and stops at the first successful item with ClientHandle 1.
        /// Items with other handles, or with ResultID false, are ignored, and a null array raises
        /// nothing.
        /// </summary>
        private void ISubGroupState_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    foreach (Item item in ItemValues)
                    {
                        if (item.ResultID && item.ClientHandle == 1)//PLC通讯状态标志
                        {
                            isPLCStateChange(item.BooleanValue);
                            break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// PLC 连接状态
        /// </summary>
        /// <param name="isConnection"></param>
        private void isPLCStateChange(bool isConnection)
        {
            try
            {
                // With no subscriber the value is dropped. An exception thrown by a subscriber is
                // caught and logged here, so it never reaches the device callback.
                if (EConnectionRealTime != null) EConnectionRealTime(isConnection);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        #endregion

        #region 功能點位複歸
        //系統功能點位復歸
        private void InitLoadSystemReset()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The SystemReset group carries the point values, and the
                            // DeviceRestart handshake signals the PLC afterwards. The group's
                            // write completion links the two through RestartRun.
                            ISubGroupPCControlReset = ISubServer.CreateGroup(IDeviceChannel, "SystemReset");
                            ISubGroupPCControlReset.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupPCControlReset_AsyncWriteComplete);
                            IPCRequestHandshakeSystemReset = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "DeviceRestart");
                            IPCRequestHandshakeSystemReset.DeviceActionComplete += new ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeSystemReset_DeviceActionComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// 功能点位复归
        /// </summary>
        public void SystemResetOFF()
        {
            // Runs on a BackgroundWorker rather than a Task. The body does nothing while the reset
            // group is null, for example when called before InitLoadSystemReset's worker has
            // created it.
            using (BackgroundWorker BGW_Download = new BackgroundWorker())
            {
                BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                {
                    if (ISubGroupPCControlReset != null)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("功能点位复归开始");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                        ISubGroupPCControlReset.ResetDeviceGroupValue();
                        // After ResetDeviceGroupValue, every item in the group is set to "0". The
                        // whole list is then written in one AsyncWrite, with the group's
                        // TransactionID as the request handle.
                        ISubGroupPCControlReset.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                        ISubGroupPCControlReset.AsyncWrite(ISubGroupPCControlReset.DeviceGroup.ListItems.ToArray(), ISubGroupPCControlReset.DeviceGroup.TransactionID);
                    }
                };
                BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                {
                    BGW_Download.Dispose();
                };
                BGW_Download.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs when the zero write returns. It does not inspect ResultID, so the reset handshake
        /// starts even if some items reported failure.
        /// </summary>
        private void ISubGroupPCControlReset_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("功能点位复归完成，准备复归交握");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                RestartRun();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// 工位交握
        /// </summary>
        public void RestartRun()
        {
            // Starts the DeviceRestart handshake on a Task and returns at once. The end of the
            // handshake is reported by IPCRequestHandshakeSystemReset_DeviceActionComplete, which
            // raises ESystemReset. Because this method is public, callers can also start the
            // handshake without the zero write. Nothing happens while the handshake is null.
            try
            {
                if (IPCRequestHandshakeSystemReset != null)
                {
                    Task task = new Task(() =>
                        {
                            try
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("复归交握讯号启动");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                                IPCRequestHandshakeSystemReset.DeviceAction();
                            }
                            catch (Exception exp)
                            {
                                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                            }
                        });
                    task.Start();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Last step of the reset chain: SystemResetOFF, zero write, RestartRun, handshake.
        /// ESystemReset is the only signal to outside code that the chain has finished.
        /// </summary>
        private void IPCRequestHandshakeSystemReset_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("复归交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                if (ESystemReset != null) ESystemReset();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        #endregion

        #region private void InitLoadPause()
        /// <summary>
        /// private void InitLoadPause()
        /// </summary>
        private void InitLoadPause()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The pause group has only a write-completion handler; its state is
                            // never read back from the PLC here.
                            ISubGroupPause = ISubServer.CreateGroup(IDeviceChannel, "PCControlPause");
                            ISubGroupPause.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupPause_AsyncWriteComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// PC写入暂停
        /// </summary>
        /// <param name="value"></param>
        public void MPause(bool value)
        {
            // There is no null check on ISubGroupPause. Called before InitLoadPause's worker has
            // run, or with no channel, the Task throws and the exception is logged, with no write
            // and no EPCPause.
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 开始写入暂停值{0}", value));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                        ISubGroupPause.ResetDeviceGroupValue();
                        // Every item in the group gets the same value: "1" to pause and "0" to
                        // resume.
                        ISubGroupPause.DeviceGroup.ListItems.ForEach(v => v.Value = value ? "1" : "0");
                        // The request handle encodes the direction: TransactionID to pause and
                        // TransactionID + 1 to resume. ISubGroupPause_AsyncWriteComplete decodes
                        // it again. The "结束" log below only means the write was started.
                        ISubGroupPause.AsyncWrite(ISubGroupPause.DeviceGroup.ListItems.ToArray(), value ? ISubGroupPause.DeviceGroup.TransactionID : (ISubGroupPause.DeviceGroup.TransactionID + 1));
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 写入暂停值{0}结束", value));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Acts only when every returned item has ResultID true. A partial failure or a null array
        /// raises no event and writes no log.
        /// </summary>
        private void ISubGroupPause_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                int handle = 0;
                // A handle that does not parse leaves handle at 0, which then counts as resume
                // unless TransactionID is 0.
                int.TryParse(requestHandle.ToString(), out handle);
                bool isPause = false;
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    //设备校验成功
                    if (handle == ISubGroupPause.DeviceGroup.TransactionID) isPause = true;
                    else isPause = false;
                    // With TransactionID 100, a pause writes handle 100, so isPause is true. A
                    // resume writes 101, which differs, so isPause is false.
                    if (EPCPause != null) EPCPause(isPause);

                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("暂停:{0} 成功", isPause ? "ON" : "OFF"));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        #endregion

        #region PC和PLC之间手自動控制畫面切換
        /// <summary>
        /// 手自动画面切换相关
        /// </summary>
        private void InitLoadAM()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            ISubGroupAutoManual = ISubServer.CreateGroup(IDeviceChannel, "PCControlAutoManual");
                            ISubGroupAutoManual.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupAutoManual_AsyncWriteComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// PC写入手自动
        /// </summary>
        /// <param name="value"></param>
        public void MAuto_Maunal(bool value)
        {
            // Both mode items are first cleared to "0", then set as a pair. Value true sets
            // ClientHandle 1 (marked 手动) to "1" and ClientHandle 2 (marked 自动) to "0"; false does
            // the reverse. When both items exist, exactly one ends up "1", and items with other
            // handles stay "0".
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        ISubGroupAutoManual.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                        foreach (Item ite in ISubGroupAutoManual.DeviceGroup.ListItems)
                        {
                            switch (ite.ClientHandle)
                            {
                                case 1://手动
                                    ite.Value = value ? "1" : "0";
                                    break;
                                case 2://自动
                                    ite.Value = value ? "0" : "1";
                                    break;
                                default:
                                    break;
                            }
                        }
                        // As with pause, true is sent with handle TransactionID and false with
                        // TransactionID + 1, but this group's completion handler does not decode
                        // the handle.
                        ISubGroupAutoManual.AsyncWrite(ISubGroupAutoManual.DeviceGroup.ListItems.ToArray(), value ? ISubGroupAutoManual.DeviceGroup.TransactionID : (ISubGroupAutoManual.DeviceGroup.TransactionID + 1));
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("手自动：{0} send", value ? 1 : 0));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Only logs success, without the 自动称量 category the other handlers pass, and raises no
        /// event. Failed writes produce neither log nor event.
        /// </summary>
        private void ISubGroupAutoManual_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                int handle = 0;
                int.TryParse(requestHandle.ToString(), out handle);
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    //设备校验成功
                    arrLog = new ArrayList();
                    arrLog.Add("PC手自动切换 成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        #endregion

        #region 工单启动

        /// <summary>
        /// Creates the WOMeteringStart PC-request handshake. The PC starts it through
        /// WOMeteringStartRun, and its completion raises EWOMeteringStartComplete.
        /// </summary>
        private void InitLoadWOMeteringStart()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            IPCRequestHandshakeWOMeteringStart = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "WOMeteringStart");
                            IPCRequestHandshakeWOMeteringStart.DeviceActionComplete += new ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeWOMeteringStart_DeviceActionComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Does nothing while the handshake is null. Otherwise DeviceAction runs on a Task, so this
        /// method returns before the PLC answers.
        /// </summary>
        public void WOMeteringStartRun()
        {
            try
            {
                if (IPCRequestHandshakeWOMeteringStart != null)
                {
                    Task task = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("工单计量启动开始交握");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                            IPCRequestHandshakeWOMeteringStart.DeviceAction();
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        private void IPCRequestHandshakeWOMeteringStart_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工单计量启动交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                if (EWOMeteringStartComplete != null) EWOMeteringStartComplete();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        #endregion

        #region 初始化配方载入
        /// <summary>
        /// 初始配方下载
        /// </summary>
        private void InitLoadFormulaDownload()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The Formula group carries the item values, and the FormulaDownLoad
                            // handshake follows them: a successful group write starts the
                            // handshake through FormulaDownloadRun.
                            ISubGroupFormula = ISubServer.CreateGroup(IDeviceChannel, "Formula");
                            ISubGroupFormula.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupFormula_AsyncWriteComplete);
                            IPCRequestHandshakeFormula = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "FormulaDownLoad");
                            IPCRequestHandshakeFormula.DeviceActionComplete += new ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeFormula_DeviceActionComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// 写入配方详细资料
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
                        // Skips silently when the group has not been created yet or the model is
                        // null.
                        if (ISubGroupFormula != null && formulaDetailModel != null)
                        {
                            arrLog = new ArrayList();
                            ISubGroupFormula.ResetDeviceGroupValue();
                            {
                                foreach (Item ite in ISubGroupFormula.DeviceGroup.ListItems)
                                {
                                    switch (ite.Name)
                                    {
                                        case "SNO":
                                            // SNO gets BucketStation and BNO gets BucketDoor, each
                                            // multiplied by 10 to the item's DecimalDigit and
                                            // floored. BucketStation 3 with DecimalDigit 0 gives
                                            // "3"; 2.57 with DecimalDigit 1 gives 25.7, floored to
                                            // 25. A result outside the int range makes int.Parse
                                            // throw, which is logged, and the write is abandoned.
                                            ite.Value = int.Parse(Math.Floor((decimal)formulaDetailModel.BucketStation * (decimal)Math.Pow(10, ite.DecimalDigit)).ToString()).ToString();
                                            break;
                                        case "BNO":
                                            // BucketDoor goes through Convert.ToDecimal first. A
                                            // value that cannot be converted throws; the exception
                                            // is logged and nothing is written.
                                            ite.Value = int.Parse(Math.Floor(Convert.ToDecimal(formulaDetailModel.BucketDoor) * (decimal)Math.Pow(10, ite.DecimalDigit)).ToString()).ToString();
                                            break;
                                    }

                                    // Adds a log line for every item in the group, not only SNO
                                    // and BNO, showing whatever value each holds at this point.
                                    arrLog.Add(string.Format("工单{0}，料{1}，点位:{2}，值:{3} ", formulaDetailModel.WorkOrderNo, formulaDetailModel.MaterialNo, ite.Name, ite.Value));
                                }
                            }
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));

                            // Writes the whole group, not just SNO and BNO.
                            ISubGroupFormula.AsyncWrite(ISubGroupFormula.DeviceGroup.ListItems.ToArray(), ISubGroupFormula.DeviceGroup.TransactionID);
                        }
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        private void ISubGroupFormula_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The download handshake starts only when every item reports ResultID true. On any
                // failure the chain stops here and EFormulaDownloadComplete is never raised.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    //设备校验成功
                    arrLog = new ArrayList();
                    arrLog.Add("PC 写入配方详细资料成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));

                    //写入下载交握
                    FormulaDownloadRun();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        /// <summary>
        /// 配方下载交握启动
        /// </summary>
        public void FormulaDownloadRun()
        {
            // Because this method is public, it can also be called without a preceding
            // WriteFormulaDetail. It does nothing while the handshake is null.
            try
            {
                if (IPCRequestHandshakeFormula != null)
                {
                    Task task = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("配方下载开始交握");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                            IPCRequestHandshakeFormula.DeviceAction();
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// End of the formula chain: WriteFormulaDetail, group write, FormulaDownloadRun,
        /// handshake.
        /// </summary>
        void IPCRequestHandshakeFormula_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("配方下载交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                if (EFormulaDownloadComplete != null) EFormulaDownloadComplete();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }

        }
        #endregion

        #region 系統流程狀態
        private void InitLoadystemStatusFlag()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            ISubGroupSystemStatusFlag = ISubServer.CreateGroup(IDeviceChannel, "SystemStatusFlag");
                            ISubGroupSystemStatusFlag.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupSystemStatusFlag_AsyncWriteComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Writes the flag to the item named STA_FG and also uses the flag to build the request
        /// handle, so the completion can report which write it confirms.
        /// </summary>
        public void WriteSystemStatusFlag(int flag)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        if (ISubGroupSystemStatusFlag != null)
                        {
                            ISubGroupSystemStatusFlag.ResetDeviceGroupValue();
                            foreach (Item ite in ISubGroupSystemStatusFlag.DeviceGroup.ListItems)
                            {
                                if (ite.Name == "STA_FG")
                                {
                                    // Flag 5 with DecimalDigit 0 writes "5"; with DecimalDigit 1
                                    // it writes "50".
                                    ite.Value = int.Parse(Math.Floor(Convert.ToDecimal(flag) * (decimal)Math.Pow(10, ite.DecimalDigit)).ToString()).ToString();
                                }
                            }
                            // The request handle is TransactionID + flag; TransactionID 100 and
                            // flag 5 give 105. The full item list is written, not only STA_FG.
                            ISubGroupSystemStatusFlag.AsyncWrite(ISubGroupSystemStatusFlag.DeviceGroup.ListItems.ToArray(), ISubGroupSystemStatusFlag.DeviceGroup.TransactionID + flag);
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("系统状态旗标：{0} send", flag));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                        }
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        private void ISubGroupSystemStatusFlag_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                int handle = 0;
                int.TryParse(requestHandle.ToString(), out handle);
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    //设备校验成功
                    arrLog = new ArrayList();
                    arrLog.Add("系统状态旗标写入成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    // ESystemStatusFlag receives the parsed handle as it stands, for example 105
                    // from the write described above.
                    if (ESystemStatusFlag != null) ESystemStatusFlag(handle);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        #endregion


        #region 原料称量状态指示灯
        private void InitLoadWeighingLight()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            ISubGroupWeighingLight = ISubServer.CreateGroup(IDeviceChannel, "WeighingLight");
                            ISubGroupWeighingLight.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupWeighingLight_AsyncWriteComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Maps the signal onto the three lamp items R, G and Y. Each of the three named signals
        /// sets one lamp item to "1" and the other two to "0"; any other enum value turns all three
        /// to "0".
        /// </summary>
        public void WriteWeighingLightSignal(WeighingLightSignalEnum weighingLightSignal)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        if (ISubGroupWeighingLight != null)
                        {
                            ISubGroupSystemStatusFlag.ResetDeviceGroupValue();
                            // FirstOrDefault returns null when an item name is missing. The
                            // assignments below then throw; the exception is logged and nothing is
                            // written.
                            Item itemR = ISubGroupWeighingLight.DeviceGroup.ListItems.Where(w => w.Name == "R").FirstOrDefault();
                            Item itemG = ISubGroupWeighingLight.DeviceGroup.ListItems.Where(w => w.Name == "G").FirstOrDefault();
                            Item itemY = ISubGroupWeighingLight.DeviceGroup.ListItems.Where(w => w.Name == "Y").FirstOrDefault();
                            if (weighingLightSignal == WeighingLightSignalEnum.G)
                            {
                                itemR.Value = "1";
                                itemG.Value = "0";
                                itemY.Value = "0";
                            }
                            else if (weighingLightSignal == WeighingLightSignalEnum.R)
                            {
                                itemR.Value = "0";
                                itemG.Value = "1";
                                itemY.Value = "0";
                            }
                            else if (weighingLightSignal == WeighingLightSignalEnum.Y)
                            {
                                itemR.Value = "0";
                                itemG.Value = "0";
                                itemY.Value = "1";
                            }
                            else
                            {
                                itemR.Value = "0";
                                itemG.Value = "0";
                                itemY.Value = "0";
                            }
                            // The handle is TransactionID plus the signal's integer value;
                            // TransactionID 100 and a signal whose value is 2 give 102.
                            ISubGroupWeighingLight.AsyncWrite(ISubGroupWeighingLight.DeviceGroup.ListItems.ToArray(), ISubGroupWeighingLight.DeviceGroup.TransactionID + (int)weighingLightSignal);
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("原料称量状态指示灯：{0} send", (int)weighingLightSignal));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                        }
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        private void ISubGroupWeighingLight_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                int handle = 0;
                int.TryParse(requestHandle.ToString(), out handle);
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    //设备校验成功
                    arrLog = new ArrayList();
                    // The parsed handle is cast straight to WeighingLightSignalEnum for both the
                    // log description and EWeighingLight.
                    arrLog.Add(string.Format("原料称量状态指示灯：{0}，写入成功", TypeHelper.GetIns().GetDescription((WeighingLightSignalEnum)handle)));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    if (EWeighingLight != null) EWeighingLight((WeighingLightSignalEnum)handle);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        #endregion

        /// <summary>
        /// PLC 确认重量
        /// </summary>
        private void InitLoadWeightConfirmRealTime()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Only DataChanged is wired; this group is never written.
                            ISubGroupWeightConfirm = ISubServer.CreateGroup(IDeviceChannel, "WeightConfirm");
                            ISubGroupWeightConfirm.DataChanged += new ReceiveEvent.DataChangedEventHandler(ISubGroupWeightConfirm_DataChanged);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Reads only the first successful item with ClientHandle 1 and hands its value to
        /// WeightConformValue. Whether an event fires is decided by the property setter.
        /// </summary>
        private void ISubGroupWeightConfirm_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    Dictionary<int, bool> dicEA = new Dictionary<int, bool>();
                    foreach (Item item in ItemValues)
                    {
                        //返回DataChanged事件项目在客户端中的标识值
                        if (item.ResultID && item.ClientHandle == 1)
                        {
                            WeightConformValue = item.BooleanValue;
                            break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        #region 確認重量
        /// <summary>
        /// Change detector for the PLC weight-confirm bit: EWeightConfirm is raised only on a
        /// false-to-true change. Repeated true readings raise nothing. The readings false, true,
        /// true, false, true raise the event twice.
        /// </summary>
        private bool WeightConformValue
        {
            get { return _WeightConformValue; }
            set
            {
                if (_WeightConformValue != value)
                {
                    _WeightConformValue = value;
                    if (value)
                    {
                        if (EWeightConfirm != null) EWeightConfirm();
                    }
                }
            }
        }
        #endregion

        #region private void InitLoadAlarm()
        /// <summary>
        ///  报警相关初始化
        /// </summary>
        private void InitLoadAlarm()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The alarm group is read only; each data change is forwarded in full
                            // as a map.
                            ISubGroupAlarm = ISubServer.CreateGroup(IDeviceChannel, "Alarm");
                            ISubGroupAlarm.DataChanged += new ReceiveEvent.DataChangedEventHandler(ISubGroupAlarm_DataChanged);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        /// <summary>
        /// Builds a ClientHandle-to-BooleanValue map from the successful items in this change set
        /// and raises EAlarmRealTime even when the map is empty. A duplicate ClientHandle makes
        /// Dictionary.Add throw; the exception is logged and no event is raised for that change.
        /// </summary>
        private void ISubGroupAlarm_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    Dictionary<int, bool> dicEA = new Dictionary<int, bool>();
                    foreach (Item item in ItemValues)
                    {
                        //返回DataChanged事件项目在客户端中的标识值
                        if (item.ResultID)
                        {
                            dicEA.Add(item.ClientHandle, item.BooleanValue);
                        }
                    }
                    if (EAlarmRealTime != null) EAlarmRealTime(dicEA);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        #endregion

        #region PC控制

        private void InitLoadControlPoint()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            ISubGroupControlPoint = ISubServer.CreateGroup(IDeviceChannel, "PCControl");
                            ISubGroupControlPoint.DataChanged += new ReceiveEvent.DataChangedEventHandler(ISubGroupControlPoint_DataChanged);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Same shape as the alarm handler, for the PCControl group. Subscribers receive only the
        /// items present in this notification, not the whole group, and a duplicate handle
        /// suppresses the event.
        /// </summary>
        private void ISubGroupControlPoint_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    Dictionary<int, bool> dicEA = new Dictionary<int, bool>();
                    foreach (Item item in ItemValues)
                    {
                        //返回DataChanged事件项目在客户端中的标识值
                        if (item.ResultID)
                        {
                            dicEA.Add(item.ClientHandle, item.BooleanValue);
                        }
                    }
                    if (EPCControlRealTime != null) EPCControlRealTime(dicEA);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        #endregion

        #region PLC 10工位转换交握讯号
        /// <summary>
        /// The 10-station rotation is a PLC-initiated handshake. Five completion events are wired,
        /// and each handler below performs the next step, so the steps run as a chain driven by the
        /// device service callbacks.
        /// </summary>
        private void InitLoadaBatchStationRotate()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            IPLCRepuestHandshakeBStationRotate = ISubServer.CreatePLCRepuestHandshake(IDeviceChannel, "BStationRotate");
                            IPLCRepuestHandshakeBStationRotate.DeviceActionComplete += new ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_DeviceActionComplete);
                            IPLCRepuestHandshakeBStationRotate.ReceiveONComplete += new ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_ReceiveONComplete);
                            IPLCRepuestHandshakeBStationRotate.RequestOFFComplete += new ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_RequestOFFComplete);
                            IPLCRepuestHandshakeBStationRotate.ReceiveOFFComplete += new ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_ReceiveOFFComplete);
                            IPLCRepuestHandshakeBStationRotate.StartOFFComplete += new ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_StartOFFComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        #region 請求投入框交握
        /// <summary>
        /// Step 1: the PLC request is seen ON, and the PC answers by raising its receive signal
        /// with ReceiveON.
        /// </summary>
        void IPLCRepuestHandshakeBStationRotate_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC接收到 PLC 10工位旋转交握请求讯号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));

                arrLog = new ArrayList();
                arrLog.Add("10工位旋转交握 PC 交握信号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));

                if (IPLCRepuestHandshakeBStationRotate != null) IPLCRepuestHandshakeBStationRotate.ReceiveON();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        /// <summary>
        /// Step 2: the PC's ON answer has been written. It now waits for the PLC to drop its
        /// request, through GetRequestOFF.
        /// </summary>
        void IPLCRepuestHandshakeBStationRotate_ReceiveONComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC写 10工位旋转交握 ON 成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                GetPLCBatchStationRotateRequest();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }

        }
        /// <summary>
        /// 验证 10主剂投入交握完成
        /// </summary>
        public void GetPLCBatchStationRotateRequest()
        {
            // Also public, so the OFF check can be started directly. It does nothing while the
            // handshake is null.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 10工位旋转交握请求讯号 OFF");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                if (IPLCRepuestHandshakeBStationRotate != null) IPLCRepuestHandshakeBStationRotate.GetRequestOFF();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        /// <summary>
        /// Step 3: the PLC request has gone OFF, and the PC drops its own signal with ReceiveOFF.
        /// </summary>
        void IPLCRepuestHandshakeBStationRotate_RequestOFFComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 10工位旋转交握请求讯号 OFF 成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));

                arrLog = new ArrayList();
                arrLog.Add("10工位旋转交握 PC 交握信号 OFF");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));

                if (IPLCRepuestHandshakeBStationRotate != null) IPLCRepuestHandshakeBStationRotate.ReceiveOFF();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        /// <summary>
        /// Final step: both signals are OFF, and only now is EBatchStationRotate raised. A chain
        /// that stops at an earlier step never raises it.
        /// </summary>
        void IPLCRepuestHandshakeBStationRotate_ReceiveOFFComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC写 10工位旋转交握 OFF 成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                if (EBatchStationRotate != null) EBatchStationRotate();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        /// <summary>
        /// Wired to StartOFFComplete, but takes no action when that event fires.
        /// </summary>
        void IPLCRepuestHandshakeBStationRotate_StartOFFComplete(Object ActionEventArgs)
        {
        }


        #endregion
        #endregion

        #region PLC 60工位关门交握讯号
        private void InitLoadMStationCloseDoor()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Created as a PC-request handshake: the PC starts it through
                            // MStationCloseDoorRun, and its completion raises EMStationCloseDoor.
                            IPCRequestHandshakeMStationCloseDoor = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "MStationCloseDoor");
                            IPCRequestHandshakeMStationCloseDoor.DeviceActionComplete += new ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeMStationCloseDoor_DeviceActionComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Nothing happens while the handshake is null. Otherwise DeviceAction runs on a Task and
        /// this method returns at once.
        /// </summary>
        public void MStationCloseDoorRun()
        {
            try
            {
                if (IPCRequestHandshakeMStationCloseDoor != null)
                {
                    Task task = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("60工位关门交握开始");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                            IPCRequestHandshakeMStationCloseDoor.DeviceAction();
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        private void IPCRequestHandshakeMStationCloseDoor_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("60工位关门交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                if (EMStationCloseDoor != null) EMStationCloseDoor();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        #endregion

        #region *********************机参数画面資料*********************

        private void InitLoadMStationParam()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // ISubGroupMStationRealParam and ISubGroupMStation are both built from
                            // "MStationManualReal". The first only receives data changes, the
                            // second only writes, and each has its own handler.
                            ISubGroupMStationRealParam = ISubServer.CreateGroup(IDeviceChannel, "MStationManualReal");
                            ISubGroupMStationRealParam.DataChanged += new ReceiveEvent.DataChangedEventHandler(ISubGroupMStationRealParam_DataChanged);

                            ISubGroupMStation = ISubServer.CreateGroup(IDeviceChannel, "MStationManualReal");
                            ISubGroupMStation.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupMStation_AsyncWriteComplete);

                            // "MStationManual" is split the same way: positioning writes and
                            // feed-in writes use separate groups, so their completions log
                            // different messages.
                            ISubGroupMStaionPosit = ISubServer.CreateGroup(IDeviceChannel, "MStationManual");
                            ISubGroupMStaionPosit.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupMStaionPosit_AsyncWriteComplete);

                            ISubGroupMStationFeedin = ISubServer.CreateGroup(IDeviceChannel, "MStationManual");
                            ISubGroupMStationFeedin.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupMStationFeedin_AsyncWriteComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// 60工位手动画面实时数据
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void ISubGroupMStationRealParam_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    Dictionary<int, decimal> dicEA = new Dictionary<int, decimal>();
                    foreach (Item item in ItemValues)
                    {
                        //返回DataChanged事件项目在客户端中的标识值
                        if (item.ResultID)
                        {
                            // DecimalValue 1234 with DecimalDigit 2 becomes 12.34. A duplicate
                            // ClientHandle makes Add throw; the exception is logged and
                            // EMStationParamRead is not raised for that change.
                            dicEA.Add(item.ClientHandle, (decimal)item.DecimalValue / (decimal)Math.Pow(10, item.DecimalDigit));
                        }
                    }
                    if (EMStationParamRead != null) EMStationParamRead(dicEA);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        #region 写入60工位定位状态
        /// <summary>
        /// 写入60工位定位状态
        /// </summary>
        /// <param name="dicParam"></param>
        public void WriteMStationParam(Dictionary<int, int> dicParam)
        {
            // Only items with Type "MST" are touched. Each key is matched to the MST item with
            // that ClientHandle, and keys with no match are skipped. A null dicParam throws inside
            // the Task and is logged.
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        Item item;
                        foreach (int key in dicParam.Keys)
                        {
                            item = ISubGroupMStation.DeviceGroup.ListItems.Where(w => w.Type == "MST" && w.ClientHandle == key).FirstOrDefault();
                            if (item != null)
                            {
                                // Value 12 with DecimalDigit 1 becomes "120"; the value is floored
                                // after scaling.
                                item.Value = int.Parse(Math.Floor(Convert.ToDecimal(dicParam[key]) * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                            }
                        }
                        // All MST items are written, so any not named in dicParam go out with
                        // their current values.
                        ISubGroupMStation.AsyncWrite(ISubGroupMStation.DeviceGroup.ListItems.Where(w => w.Type == "MST").ToArray(), ISubGroupMStation.DeviceGroup.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("手动画面，60工位定位位置保存");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Raises EMStationParamWrite only when every item reports ResultID true.
        /// </summary>
        private void ISubGroupMStation_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    //设备校验成功
                    arrLog = new ArrayList();
                    arrLog.Add("手动画面,60工位定位位置,写入成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    if (EMStationParamWrite != null) EMStationParamWrite();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Fills one or two items of the MStationManual group, depending on the operation, then
        /// writes only those items. In the cases that read obj it must be convertible by
        /// Convert.ToInt32; otherwise the Task logs the exception and writes nothing.
        /// </summary>
        public void WriteMStationPosit(MStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        Item[] items = new Item[1];
                        Item item;
                        switch (stationOperationEnum)
                        {
                            // 进料位 and 回剂位 write one value item: the item whose ClientHandle equals
                            // the operation's integer value gets obj scaled by its DecimalDigit.
                            // 40 with DecimalDigit 1 gives "400".
                            case MStationOperationEnum.进料位:
                            case MStationOperationEnum.回剂位:
                                items = new Item[1];
                                item = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (item != null)
                                {
                                    item.Value = int.Parse(Math.Floor(Convert.ToInt32(obj) * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                                    arrLog.Add(item.Name + "-" + item.Value);
                                }
                                items[0] = item;
                                break;
                            // 系统复位 writes two items: its own command item set to "1", plus the
                            // 标记设定 item carrying obj, scaled the same way.
                            case MStationOperationEnum.系统复位:
                                items = new Item[2];
                                item = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (item != null)
                                {
                                    item.Value = "1";
                                    arrLog.Add(item.Name + "-" + item.Value);
                                }
                                items[0] = item;

                                item = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)MStationOperationEnum.标记设定).FirstOrDefault();
                                if (item != null)
                                {
                                    item.Value = int.Parse(Math.Floor(Convert.ToInt32(obj) * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                                    arrLog.Add(item.Name + "-" + item.Value);
                                }
                                items[1] = item;
                                break;
                            // The two FB operations also write a command bit plus a value; here
                            // the value goes to the 工位设定 item as the scaled obj.
                            case MStationOperationEnum.FB上升OFF:
                            case MStationOperationEnum.FB下降OFF:
                                items = new Item[2];
                                item = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (item != null)
                                {
                                    item.Value = "1";
                                    arrLog.Add(item.Name + "-" + item.Value);
                                }
                                items[0] = item;

                                item = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)MStationOperationEnum.工位设定).FirstOrDefault();
                                if (item != null)
                                {
                                    item.Value = int.Parse(Math.Floor(Convert.ToInt32(obj) * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                                    arrLog.Add(item.Name + "-" + item.Value);
                                }
                                items[1] = item;
                                break;
                            // These three operations only write their own command item as "1"; obj
                            // is not read.
                            case MStationOperationEnum.原复归:
                            case MStationOperationEnum.原点清除:
                            case MStationOperationEnum.标记清除:
                                items = new Item[1];
                                item = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (item != null)
                                {
                                    item.Value = "1";
                                    arrLog.Add(item.Name + "-" + item.Value);
                                }
                                items[0] = item;
                                break;
                            // For these operations, and for any value not listed, no item is
                            // looked up or changed.
                            case MStationOperationEnum.转桌转动:
                                break;
                            case MStationOperationEnum.转桌关门:
                                break;
                            case MStationOperationEnum.搅拌电机启动:
                                break;
                            case MStationOperationEnum.清洁吸尘启动:
                                break;
                            default:
                                break;
                        }
                        // Only the items chosen above are written, with the group's TransactionID
                        // as the handle. The log list holds a name-value pair for each item found.
                        ISubGroupMStaionPosit.AsyncWrite(items.ToArray(), ISubGroupMStaionPosit.DeviceGroup.TransactionID);
                        arrLog.Add("手动画面，60工位定位写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// On full success it logs and raises EMStationParamWrite, the same event raised by the
        /// MStationManualReal write completion.
        /// </summary>
        private void ISubGroupMStaionPosit_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    //设备校验成功
                    arrLog = new ArrayList();
                    arrLog.Add("手动画面,60工位定位位置,写入成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    if (EMStationParamWrite != null) EMStationParamWrite();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        /// <summary>
        /// 单项工位单项操作
        /// </summary>
        /// <param name="StationNo"></param>
        /// <param name="BucketDoor"></param>
        public void WriteMStationFeedin(int StationNo, int BucketDoor)
        {
            // The command is made of several items: 进料投入 set to "1", 工位设定 holding StationNo and
            // 投入设定 holding BucketDoor, each scaled by its DecimalDigit. StationNo 3 with
            // DecimalDigit 0 writes "3".
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        Item[] items = new Item[4];
                        Item item;

                        item = ISubGroupMStationFeedin.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)MStationOperationEnum.进料投入).FirstOrDefault();
                        if (item != null)
                        {
                            item.Value = "1";
                        }
                        items[0] = item;

                        item = ISubGroupMStationFeedin.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)MStationOperationEnum.工位设定).FirstOrDefault();
                        if (item != null)
                        {
                            item.Value = int.Parse(Math.Floor(StationNo* (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                        }
                        items[1] = item;

                        item = ISubGroupMStationFeedin.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)MStationOperationEnum.投入设定).FirstOrDefault();
                        if (item != null)
                        {
                            item.Value = int.Parse(Math.Floor(BucketDoor * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                        }
                        items[2] = item;

                        item = ISubGroupMStationFeedin.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)MStationOperationEnum.投入设定).FirstOrDefault();
                        if (item != null)
                        {
                            item.Value = "1";
                        }
                        items[3] = item;

                        ISubGroupMStationFeedin.AsyncWrite(items.ToArray(), ISubGroupMStationFeedin.DeviceGroup.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("手动画面，60工位加料写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Only logs, and only on full success; feed-in writes raise no event.
        /// </summary>
        private void ISubGroupMStationFeedin_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    //设备校验成功
                    arrLog = new ArrayList();
                    arrLog.Add("手动画面,60工位加料,写入成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        #endregion

        #region 写入10工位定位状态
        private void InitLoadBStationParam()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The 10-station manual group is write only.
                            ISubGroupBStaionPosit = ISubServer.CreateGroup(IDeviceChannel, "BStationManual");
                            ISubGroupBStaionPosit.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupBStaionPosit_AsyncWriteComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }



        /// <summary>
        /// Only 转搅拌位, 转加料位 and 原复归 prepare an item: the one whose ClientHandle equals the
        /// operation's value, set to "1". obj is never read.
        /// </summary>
        public void WriteBStationPosit(BStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        Item[] items = new Item[1];
                        Item item;
                        switch (stationOperationEnum)
                        {
                            case BStationOperationEnum.转搅拌位:
                            case BStationOperationEnum.转加料位:
                            case BStationOperationEnum.原复归:
                                items = new Item[1];
                                item = ISubGroupBStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (item != null)
                                {
                                    item.Value = "1";
                                }
                                items[0] = item;
                                break;
                            default:
                                break;
                        }
                        ISubGroupBStaionPosit.AsyncWrite(items.ToArray(), ISubGroupBStaionPosit.DeviceGroup.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("手动画面，10工位定位写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }
                });
                task.Start();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Logs on full success and raises no event.
        /// </summary>
        private void ISubGroupBStaionPosit_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    //设备校验成功
                    arrLog = new ArrayList();
                    arrLog.Add("手动画面,10工位定位,写入成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }
        #endregion

        #region 載入設備參數資料

        /// <summary>
        /// Builds the settings description from the MachineParam group definition on the channel,
        /// without contacting the PLC, and returns synchronously. The result holds at most one
        /// group, with LineNo fixed at 1. A missing definition or any exception gives an empty
        /// list.
        /// </summary>
        public List<SystemSettingGroup> ONS_GetSystemSettingGroups()
        {
            List<SystemSettingGroup> listOut = new List<SystemSettingGroup>();
            try
            {
                Group<Item> deviceGroup = IDeviceChannel.ListItems.Where(w => w.Name == "MachineParam").FirstOrDefault();
                if (deviceGroup != null)
                {
                    SystemSettingGroup item = new SystemSettingGroup();
                    item.LineNo = 1;
                    item.Name = deviceGroup.Name;
                    item.ListItems = new List<SystemSettingItem>();
                    SystemSettingItem itemP;
                    foreach (Item ite in deviceGroup.ListItems)
                    {
                        itemP = new SystemSettingItem();
                        // WordCode and Name both take the item Type. ClientHandle and DecimalDigit
                        // are copied so that values read by MGetParameter can be matched and
                        // scaled back.
                        itemP.WordCode = ite.Type;
                        itemP.Name = ite.Type;
                        itemP.DecimalDigit = ite.DecimalDigit;
                        itemP.ClientHandle = ite.ClientHandle;
                        item.ListItems.Add(itemP);
                    }
                    listOut.Add(item);

                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
            return listOut;
        }

        private void InitLoadStationParamGroup()
        {
            try
            {
                using (BackgroundWorker BGW_Download = new BackgroundWorker())
                {
                    BGW_Download.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The MachineParam group serves both directions: AsyncReadComplete
                            // feeds EGetDoubleParameterComplete, and AsyncWriteComplete feeds
                            // ESaveParameterComplete.
                            ISubGroupStaionParam = ISubServer.CreateGroup(IDeviceChannel, "MachineParam");
                            ISubGroupStaionParam.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(ISubGroupStaionParam_AsyncReadComplete);
                            ISubGroupStaionParam.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(ISubGroupStaionParam_AsyncWriteComplete);
                        }
                        catch (Exception exp)
                        {
                            Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                        }

                    };
                    BGW_Download.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BGW_Download.Dispose();
                    };
                    BGW_Download.RunWorkerAsync();
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }



        /// <summary>
        /// Starts a read of the MachineParam group on a Task; the result comes back only through
        /// ISubGroupStaionParam_AsyncReadComplete. While the group is null the Task throws and the
        /// exception is logged.
        /// </summary>
        public void MGetParameter(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        // The item argument is null and the handle is the group's TransactionID.
                        // The completion handler does not check the handle.
                        ISubGroupStaionParam.AsyncRead(null, ISubGroupStaionParam.DeviceGroup.TransactionID);
                        
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }

                });
                task.Start();

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        private void ISubGroupStaionParam_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Every returned item must succeed; otherwise no event is raised. On success each
                // ClientHandle is kept once, with the first occurrence winning. Its value is
                // DecimalValue divided by 10 to DecimalDigit as a double, so 1150 with
                // DecimalDigit 2 gives 11.5.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    Dictionary<int, double> dicValue = new Dictionary<int, double>();
                    foreach (Item item in ItemValues)
                    {
                        if (item.ResultID)
                        {
                            if (dicValue.ContainsKey(item.ClientHandle) == false)
                            {
                                dicValue.Add(item.ClientHandle, item.DecimalValue / Math.Pow(10.0, item.DecimalDigit));
                            }
                        }
                    }
                    if (EGetDoubleParameterComplete != null) EGetDoubleParameterComplete(SystemSettingTypeEnum.当前设备参数, dicValue);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// Copies each dictionary entry onto the MachineParam item with the same ClientHandle and
        /// ignores keys that have no item. Values are rounded here, not floored as in the other
        /// writers. A null dicValue or a null group throws inside the Task and is logged.
        /// </summary>
        public void MSaveDoubleParameter(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        foreach (int key in dicValue.Keys)
                        {
                            foreach (Item item in ISubGroupStaionParam.DeviceGroup.ListItems)
                            {
                                if (key == item.ClientHandle)
                                {
                                    // Values are scaled up and rounded. For example, 1.15 with
                                    // DecimalDigit 2 gives 115. int.Parse throws on results
                                    // outside the int range, which drops the whole save after
                                    // logging.
                                    item.Value = int.Parse(Math.Round(dicValue[key] * Math.Pow(10.0, item.DecimalDigit), MidpointRounding.AwayFromZero).ToString()).ToString();
                                    break;
                                }
                            }
                        }
                        // One AsyncWrite covers the whole group, so items not in dicValue go out
                        // with their current values. ESaveParameterComplete follows only if every
                        // item reports ResultID true.
                        ISubGroupStaionParam.AsyncWrite(ISubGroupStaionParam.DeviceGroup.ListItems.ToArray(), ISubGroupStaionParam.DeviceGroup.TransactionID);
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
                    }

                });
                task.Start();

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        /// <summary>
        /// On full success it logs and raises ESaveParameterComplete with 当前设备参数. Any failed item
        /// suppresses both.
        /// </summary>
        private void ISubGroupStaionParam_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("保存设备参数 成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Write, TypeHelper.GetIns().GetDescription(LogTypeEnum.自动称量));
                    if (ESaveParameterComplete != null) ESaveParameterComplete(SystemSettingTypeEnum.当前设备参数);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, LogType.DefaultLog);
            }
        }

        #endregion
        #endregion
    }
}
