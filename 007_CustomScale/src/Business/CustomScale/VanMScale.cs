using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DriverServiceEx;
using DriverServiceEx.Device;
using System.Data;
using DriverServiceEx.ReceiveEvent;
using CustomScale.Business.Common;
using Common;
using DriverServiceEx.Handshake;
using CustomScale.Business.Common.SystemManage.SystemEnum;
using CustomScale.Business.Common.SystemManage.SystemClass;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using AutoScale.Model.VO;
using DriverServiceEx.MessageDispatch;

namespace CustomScale.Business.CustomScale
{
    /// <summary>
    /// PLC操作类
    /// </summary>
    public class VanMScale
    {
        #region Private Variable
        /// <summary>
        /// 系统参数配置对象
        /// </summary>
        protected SystemSetting systemSetting;

        /// <summary>
        /// Log name passed to WriteReadmeLog by the run-signal and manual-signal methods; the other
        /// writers log under the channel's Name plus LineNo, or under "Barcode".
        /// </summary>
        private string msLogName = "OnlinePCMS-PLC";

        /// <summary>
        /// 日志参数
        /// </summary>
        private ArrayList arrLog = new ArrayList();

        /// <summary>
        /// 通讯客户端对象
        /// </summary>
        private ISubServer ISubServer;
        /// <summary>
        /// 设备分组接口
        /// </summary>
        private DriverServiceEx.Device.Channel<DriverServiceEx.Device.Group<Item>> IDeviceChannel;


        /// <summary>
        /// PLC连接状态
        /// </summary>
        private Group<Item> GroupState;
        /// <summary>
        /// Subscription built from GroupState in InitLoadPLCConnectionState; its DataChanged
        /// handler is the only source of ConnectionComplete.
        /// </summary>
        ISubGroup ISubGroupState;
        /// <summary>
        /// 参数设定画面点位
        /// </summary>
        private ISubGroup ISubGroupControlPoint;
        /// <summary>
        /// PC自动手动
        /// </summary>
        private ISubGroup ISubGroupAutoManual;
        /// <summary>
        /// 磅机运行
        /// </summary>
        private ISubGroup ISubGroupMScaleRuning;
        /// <summary>
        /// 磅机桶号
        /// </summary>
        private ISubGroup ISubGroupMScaleBucketNo;
        /// <summary>
        /// PC请求磅机桶启动交握
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeMScaleBucketRun;
        /// <summary>
        /// PC通知初始化所有点复归交握倒计时
        /// </summary>
        private Dountdown DountdownPCControlReset;
        /// <summary>
        /// PC通知初始化所有点位
        /// </summary>
        private ISubGroup ISubGroupPCControlReset;
        /// <summary>
        /// 磅机通知PC重启交握
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeMScaleReset;
        /// <summary>
        /// 磅机扫描指示灯
        /// </summary>
        private ISubGroup ISubGroupMScaleScanning;
        /// <summary>
        /// 磅机参数
        /// </summary>
        private ISubGroup ISubGroupMScaleParameter;

        /// <summary>
        /// 手动配料手动每帧指示灯
        /// </summary>
        private ISubGroup ISubGroupMScaleManualSignal;

        /// <summary>
        /// 警报
        /// </summary>
        private ISubGroup ISubGroupAlarm;

        /// <summary>
        /// 实时料桶
        /// </summary>
        private ISubGroup ISubGroupRealBucket;

        /// <summary>
        /// PLC通讯状态事件
        /// </summary>
        public event ConnectionEventArgs ConnectionComplete;
        /// <summary>
        /// 参数设定画面控制点实时值事件
        /// </summary>
        public event RealTimeValueEventArgs EPCControlRealTime;
        /// <summary>
        /// 保存参数设定数据事件
        /// </summary>
        public event SaveParameterActionEventArgs SaveParameterComplete;

        /// <summary>
        /// 获取double类型参数的值
        /// </summary>
        public event GetDoubleValueEventArgs GetDoubleParameterComplete;
        /// <summary>
        /// 获取boolen类型参数的值
        /// </summary>
        public event GetBoolenValueEventArgs GetBoolenParameterComplete;
        /// <summary>
        /// 磅机取料桶启动交握完成事件
        /// </summary>
        public event DeviceActionEventArgs MScaleBucketRunCompleteEvent;
        /// <summary>
        /// 警报事件
        /// </summary>
        public event RealTimeValueEventArgs EAlarmRealTime;
        /// <summary>
        /// 磅机运行信号完成,此时磅机可能正在运行
        /// </summary>
        public event DeviceActionEventArgs EScaleRunComplete;
        /// <summary>
        /// 实时料桶
        /// </summary>
        public event RealBucketNoEventArgs ERealBucketNo;
        /// <summary>
        /// 自动控制手自动，true代表可以响应自动手动切换，false代表不可以响应自动手动切换
        /// </summary>
        bool isAuto_Manual = true;
        /// <summary>
        /// 请求磅机的目标料桶号
        /// </summary>
        int MBucketNo = 0;

        /// <summary>
        /// true代表计量交握，false代表扫描交握
        /// </summary>
        bool isWeightingRun = false;

        /// <summary>
        /// 扫描指示灯,料桶信息
        /// </summary>
        Dictionary<string, int> dicValues = new Dictionary<string, int>();

        /// <summary>
        /// 是否允许PC控制复归  true代表可以，false代表不允许
        /// </summary>
        bool isPCControlReset = true;

        #endregion
        #region Public Function
        /// <summary>
        /// 构造函数
        /// </summary>
        public VanMScale(SystemSetting systemSetting)
        {
            // Any exception here, for example from reading ListItems on a null
            // SubsystemSetting.IDeviceService, is logged and swallowed, so the object is still
            // returned with only the fields that were set before the failure.
            try
            {
                // Of the settings object, only MachineID is read in this class.
                this.systemSetting = systemSetting;
                // The server object is read from the static SubsystemSetting rather than passed
                // in, and every group and handshake below is created through it.
                ISubServer = SubsystemSetting.ISubServer;
                // Picks the channel whose LineNo is the machine ID followed by "-2": a MachineID
                // of 3 selects LineNo "3-2". If no channel matches, IDeviceChannel stays null and
                // every member that reads its ListItems, Name or LineNo throws into its own catch
                // block.
                IDeviceChannel = SubsystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString() + "-2").FirstOrDefault();
                // Each InitLoad call only starts a BackgroundWorker and returns at once, so the
                // groups are created concurrently and may not exist yet when the constructor
                // finishes. A public method called too early dereferences a null group inside its
                // task and only logs the resulting exception.
                InitLoadPLCConnectionState();
                InitLoadControlPoint();
                InitLoadAutoMaual();
                InitLoadMScaleRuning();
                InitLoadMScaleBucketNo();
                InitLoadMScaleBucketRun();
                InitLoadMScaleReset();
                InitLoadMScaleScanning();
                InitLoadMScaleParameter();
                InitLoadMScaleManualSignal();
                InitLoadAlarm();
                InitLoadRealBucket();

            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 加载PLC状态
        /// </summary>
        private void InitLoadPLCConnectionState()
        {
            try
            {
                // RunWorkerAsync returns immediately and DoWork runs on a thread-pool thread, so
                // leaving this using block does not wait for the group to be created. Disposing a
                // BackgroundWorker does not cancel its queued work, so the group is still created
                // after the using block ends. Every InitLoad method below follows this same
                // pattern.
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Here the group is looked up by name among the channel's groups and
                            // handed to CreateGroup as an object, while the other loaders pass the
                            // channel and the group name to CreateGroup directly.
                            GroupState = IDeviceChannel.ListItems.Where(sn => sn.Name == "MScaleDeviceState").FirstOrDefault();
                            ISubGroupState = ISubServer.CreateGroup(GroupState);
                            // The DataChanged subscription is what feeds ConnectionComplete;
                            // nothing in this class writes to this group.
                            ISubGroupState.DataChanged += new DataChangedEventHandler(ISubGroupState_DataChanged);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// PLC通讯状态改变信息
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupState_DataChanged(Item[] ItemValues, Object requestHandle)
        {
            try
            {



                // Scans the changed items for the first one that read successfully and has
                // ClientHandle 1, and forwards its boolean as the connection state. Items with
                // other handles are ignored, and the break limits each notification to at most one
                // ConnectionComplete, even if handle 1 appears twice.
                if (ItemValues != null)
                {
                    Item item;
                    foreach (Item it in ItemValues)
                    {
                        item = it;
                        if (item.ResultID && item.ClientHandle == 1)
                        {
                            isPLCStateChange(item.BooleanValue);
                            break;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);

            }
        }
        /// <summary>
        /// PLC通讯状态改变
        /// </summary>
        /// <param name="isConnection">是否处于连接状态  TRUE代表连接,FALSE代表断开</param>
        private void isPLCStateChange(bool isConnection)
        {
            try
            {
                // With no subscriber the state change is dropped without a log entry. Subscribers
                // run synchronously on the thread that raised DataChanged.
                if (ConnectionComplete != null)
                {
                    ConnectionComplete(isConnection);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 加载参数点位值
        /// </summary>
        private void InitLoadControlPoint()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Subscribes to the parameter-screen point group by name; changes
                            // reach callers only through EPCControlRealTime.
                            ISubGroupControlPoint = ISubServer.CreateGroup(IDeviceChannel, "MScalePCControlRealTime");
                            ISubGroupControlPoint.DataChanged += new DataChangedEventHandler(ISubGroupControlPoint_DataChanged);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 控制点实时信息
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupControlPoint_DataChanged(Item[] ItemValues, Object requestHandle)
        {
            try
            {


                if (ItemValues != null)
                {
                    // Builds a ClientHandle-to-boolean map from the items that read successfully;
                    // for example, handles 1 and 2 reading true and false give {1:true, 2:false}.
                    // Dictionary.Add throws on a repeated ClientHandle, which sends the whole
                    // notification to the catch below without raising the event.
                    Dictionary<int, bool> dic = new Dictionary<int, bool>();
                    Item item;
                    foreach (Item it in ItemValues)
                    {
                        item = it;
                        if (item.ResultID)
                        {
                            dic.Add(item.ClientHandle, item.BooleanValue);
                        }
                    }
                    // The event is raised even when no item succeeded, in which case subscribers
                    // get an empty map.
                    if (EPCControlRealTime != null) EPCControlRealTime(dic);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 加载自动与手自动点位
        /// </summary>
        private void InitLoadAutoMaual()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // For this group only AsyncWriteComplete is subscribed, so it is
                            // written to but never watched for changes.
                            ISubGroupAutoManual = ISubServer.CreateGroup(IDeviceChannel, "MScalePCControlAutoManual");
                            ISubGroupAutoManual.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupAutoManual_AsyncWriteComplete);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 写入自动手动信号 value值为FALSE代表手动信号 ,TRUE代表自动信号
        /// </summary>
        /// <param name="value"></param>
        public void WriteAutoMaunal(bool value)
        {
            try
            {
                // The write runs on a new Task, so this method returns before the driver is
                // called. The result arrives later in ISubGroupAutoManual_AsyncWriteComplete.
                Task task = new Task(() =>
                {
                    try
                    {
                        // All items are zeroed first, so any item other than handles 1 and 2 is
                        // written as 0.
                        ISubGroupAutoManual.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                        foreach (Item item in ISubGroupAutoManual.DeviceGroup.ListItems)
                        {
                            // Handles 1 and 2 are always written as opposites: value true gives
                            // handle 1 = "1" and handle 2 = "0", and false gives the reverse.
                            switch (item.ClientHandle)
                            {
                                case 1:
                                    item.Value = value ? "1" : "0";
                                    break;
                                case 2:
                                    item.Value = value ? "0" : "1";
                                    break;
                            }

                        }
                        // A fresh ArrayList is assigned to the shared arrLog field before each log
                        // call, so the list passed to WriteReadmeLog holds just this one message.
                        arrLog = new ArrayList();
                        arrLog.Add("PC 开始自动信号" + value);
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication);
                        // Cleared before the write, and set back to true by the completion handler
                        // or by either catch block.
                        isAuto_Manual = false;
                        // The request handle encodes the direction: the group's TransactionID for
                        // true and TransactionID + 1 for false, for example 100 or 101. The driver
                        // hands this value back to the completion handler as requestHandle.
                        ISubGroupAutoManual.AsyncWrite(ISubGroupAutoManual.DeviceGroup.ListItems.ToArray(), value ? ISubGroupAutoManual.DeviceGroup.TransactionID : ISubGroupAutoManual.DeviceGroup.TransactionID + 1);
                        arrLog = new ArrayList();
                        arrLog.Add("PC 自动信号" + value + "结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication);
                    }
                    catch (Exception err)
                    {
                        // A failure inside the task, such as a group that has not been created
                        // yet, restores the flag that was cleared before the write.
                        isAuto_Manual = true;
                        Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                    }
                });
                task.Start();
            }
            catch (Exception err)
            {
                isAuto_Manual = true;
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 写自动手动信号回复
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupAutoManual_AsyncWriteComplete(Item[] ItemValues, Object requestHandle)
        {
            try
            {

                // The flag is restored on every completion, whether or not the items succeeded.
                isAuto_Manual = true;
                int TransactionID;
                int.TryParse(requestHandle.ToString(), out TransactionID);
                // Success means a non-null result with no item whose ResultID is false. A failed
                // or null result is neither logged nor retried here.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC手自动切换 成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 加载磅机运行条件
        /// </summary>
        private void InitLoadMScaleRuning()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // A completed write to this group is what raises EScaleRunComplete.
                            ISubGroupMScaleRuning = ISubServer.CreateGroup(IDeviceChannel, "MScaleRuning");
                            ISubGroupMScaleRuning.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupMScaleRuning_AsyncWriteComplete);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 写入磅机运行信号, value值为FALSE代表停止信号 ,TRUE代表启动信号
        /// </summary>
        /// <param name="value">enum MScaleRuning </param>
        public void WriteMScaleRuning(bool value)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("写入运行信号" + value + "开始");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, msLogName);
                        // ResetDeviceGroupValue runs first, and then every item in the group gets
                        // the same value, "1" to start or "0" to stop. Unlike WriteAutoMaunal,
                        // there is no difference between handles here.
                        ISubGroupMScaleRuning.ResetDeviceGroupValue();
                        ISubGroupMScaleRuning.DeviceGroup.ListItems.ForEach(v => v.Value = value ? "1" : "0");
                        // Uses the same handle scheme as the auto/manual write: TransactionID for
                        // start and TransactionID + 1 for stop. The completion handler compares
                        // against this to tell ON from OFF.
                        ISubGroupMScaleRuning.AsyncWrite(ISubGroupMScaleRuning.DeviceGroup.ListItems.ToArray(), value ? ISubGroupMScaleRuning.DeviceGroup.TransactionID : ISubGroupMScaleRuning.DeviceGroup.TransactionID + 1);
                        arrLog = new ArrayList();
                        arrLog.Add("写入运行信号" + value + "结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, msLogName);
                    }
                    catch (Exception err)
                    {
                        Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                    }
                });
                // The method returns before anything is written; the outcome is reported only
                // through EScaleRunComplete and the log.
                task.Start();
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 写入磅机运行信号回复
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupMScaleRuning_AsyncWriteComplete(Item[] ItemValues, Object requestHandle)
        {
            try
            {
                int TransactionID;
                int.TryParse(requestHandle.ToString(), out TransactionID);
                bool value = false;
                // On full success, EScaleRunComplete is raised with null for both start and stop
                // writes, before the direction is worked out. A failed or null result raises
                // nothing and is not retried.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    if (EScaleRunComplete != null) EScaleRunComplete(null);
                    // The handle is compared with the group's current TransactionID: with
                    // TransactionID 100, a handle of 100 logs ON and 101 logs OFF. A requestHandle
                    // that does not parse as an integer leaves 0, which logs OFF unless
                    // TransactionID is also 0.
                    if (TransactionID == ISubGroupMScaleRuning.DeviceGroup.TransactionID) value = true;
                    else value = false;
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("写入运行信号:{0} 成功", value ? "ON" : "OFF"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, msLogName);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 加载磅机桶号
        /// </summary>
        private void InitLoadMScaleBucketNo()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // This group's BucketNo item is also where WirteMScaleScanning takes
                            // the ClientHandle for its bucket value.
                            ISubGroupMScaleBucketNo = ISubServer.CreateGroup(IDeviceChannel, "MScaleBucketNo");
                            ISubGroupMScaleBucketNo.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupMScaleBucketNo_AsyncWriteComplete);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 写取料桶号-PLC计量启动交握
        /// </summary>
        /// <param name="bucketNo">料桶号</param>
        public void WirteMScaleBucketNo(int bucketNo)
        {
            try
            {
                // MBucketNo is set on the caller's thread before the task starts. It is the number
                // that goes out with MScaleBucketRunCompleteEvent when the weighing handshake
                // completes, and any later call overwrites it.
                MBucketNo = bucketNo;
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("写取料桶号-" + bucketNo + " 开始");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                        // If the group has no item named BucketNo, FirstOrDefault returns null and
                        // the property set throws into the catch below, so nothing is written. The
                        // bucket number is stored as an int, whereas most other writers store
                        // strings such as "1".
                        ISubGroupMScaleBucketNo.DeviceGroup.ListItems.Where(w => w.Name == "BucketNo").FirstOrDefault().Value = bucketNo;
                        // The bucket number is added to the group's TransactionID to form the
                        // request handle, so the completion handler can recover it for a retry:
                        // with TransactionID 200 and bucket 7, the handle is 207. Every item in
                        // the group is written, not only BucketNo.
                        ISubGroupMScaleBucketNo.AsyncWrite(ISubGroupMScaleBucketNo.DeviceGroup.ListItems.ToArray(), ISubGroupMScaleBucketNo.DeviceGroup.TransactionID + bucketNo);
                        arrLog = new ArrayList();
                        arrLog.Add("写取料桶号-" + bucketNo + " 结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    }
                    catch (Exception err)
                    {
                        Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                    }
                });
                task.Start();
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 写取料桶号回复
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupMScaleBucketNo_AsyncWriteComplete(Item[] ItemValues, Object requestHandle)
        {
            try
            {
                int TransactionID;
                int.TryParse(requestHandle.ToString(), out TransactionID);
                // A null result counts as failure here and goes to the retry branch.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写取料桶号成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    arrLog = new ArrayList();
                    arrLog.Add("PC 准备发起取料桶启动交握");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    // Passing true marks the next bucket-run handshake as the weighing case, so
                    // its completion raises MScaleBucketRunCompleteEvent.
                    MScaleBucketRun(true);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写取料桶号失败，重新写入");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    // Recovers the bucket number by subtracting the current TransactionID from the
                    // handle (207 − 200 = 7 in the example above) and writes again. This repeats
                    // for as long as writes keep failing. If requestHandle does not parse, the
                    // parsed value is 0, so the number written is the negative of the group's
                    // TransactionID.
                    WirteMScaleBucketNo(TransactionID - ISubGroupMScaleBucketNo.DeviceGroup.TransactionID);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 加载取料桶启动交握
        /// </summary>
        private void InitLoadMScaleBucketRun()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The handshake is started by DeviceAction in MScaleBucketRun and
                            // reports back through DeviceActionComplete.
                            IPCRequestHandshakeMScaleBucketRun = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "MScaleBucketRun");
                            IPCRequestHandshakeMScaleBucketRun.DeviceActionComplete += new DriverServiceEx.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeMScaleBucketRun_DeviceActionComplete);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 取料桶启动交握
        /// </summary>
        public void MScaleBucketRun(bool _isWeightingRun = false)
        {
            try
            {
                // If the handshake has not been created yet, the call does nothing and writes no
                // log entry.
                if (IPCRequestHandshakeMScaleBucketRun != null)
                {
                    // isWeightingRun is set synchronously, before the task, so it holds the mode
                    // of the most recent call. If a scan-triggered call (false) comes in before a
                    // pending weighing handshake completes, that completion is handled by the scan
                    // branch.
                    isWeightingRun = _isWeightingRun;
                    Task task = new Task(() =>
                           {
                               try
                               {
                                   arrLog = new ArrayList();
                                   arrLog.Add("PC 取料桶交握启动");
                                   Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                                   // DeviceAction is called on the task's thread; the result comes
                                   // back later through
                                   // IPCRequestHandshakeMScaleBucketRun_DeviceActionComplete.
                                   IPCRequestHandshakeMScaleBucketRun.DeviceAction();
                               }
                               catch (Exception err)
                               {
                                   Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                               }
                           });
                    task.Start();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 取料桶启动回复
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPCRequestHandshakeMScaleBucketRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 取料桶交握启动 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                // The flag is cleared only on the weighing branch, so each weighing request
                // produces at most one MScaleBucketRunCompleteEvent. That event carries MBucketNo,
                // the number from the last WirteMScaleBucketNo call, passed as an object.
                if (isWeightingRun)
                {
                    isWeightingRun = false;
                    arrLog = new ArrayList();
                    arrLog.Add("计量时取料桶交握完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    if (MScaleBucketRunCompleteEvent != null) MScaleBucketRunCompleteEvent(MBucketNo);
                }
                else
                {
                    // A scan-triggered handshake is only logged; no event is raised for it.
                    arrLog = new ArrayList();
                    arrLog.Add("扫码时取料桶交握完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 磅机扫描指示灯
        /// </summary>
        private void InitLoadMScaleScanning()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The MScaleBarcodeScanning group holds the NG and OK lamp items that
                            // WirteMScaleScanning writes.
                            ISubGroupMScaleScanning = ISubServer.CreateGroup(IDeviceChannel, "MScaleBarcodeScanning");
                            ISubGroupMScaleScanning.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupMScaleScanning_AsyncWriteComplete);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 写入扫描指示灯
        /// barcode = 1 代表扫描OK；barcode = 0 扫描NG，bucketNo 料桶号 -1 代表无
        /// </summary>
        public void WirteMScaleScanning(Dictionary<string, int> dicValue)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        // Stored in the shared field so the completion handler can decide whether
                        // to start the bucket-run handshake and can resend the same values on
                        // failure. The caller's dictionary is kept by reference, not copied.
                        dicValues = dicValue;
                        int TransactionID = ISubGroupMScaleScanning.DeviceGroup.TransactionID;
                        // One slot more than the number of entries: NG and OK come from the first
                        // value, and the bucket number, if present, from the second. One entry
                        // gives 2 items; two entries give 3. Values are taken by position through
                        // Values.ElementAt, so they follow the dictionary's enumeration order, not
                        // the key names.
                        Item[] itemArr = new Item[dicValue.Count + 1];
                        itemArr[0] = new Item();
                        // Only ClientHandle and Value are set on these new Item objects. The
                        // handles are looked up by name in the group's own item list, and a
                        // missing NG or OK item throws here.
                        itemArr[0].ClientHandle = ISubGroupMScaleScanning.DeviceGroup.ListItems.Where(w => w.Name == "NG").FirstOrDefault().ClientHandle;
                        // NG is 1 only when the first value is 0, and OK is 1 only when it is
                        // exactly 1. So 1 gives NG 0 and OK 1, 0 gives NG 1 and OK 0, and any
                        // other value, such as 2, turns both off. An empty dictionary makes
                        // ElementAt(0) throw, and nothing is written.
                        itemArr[0].Value = dicValue.Values.ElementAt(0) != 0 ? 0 : 1;
                        itemArr[1] = new Item();
                        itemArr[1].ClientHandle = ISubGroupMScaleScanning.DeviceGroup.ListItems.Where(w => w.Name == "OK").FirstOrDefault().ClientHandle;
                        itemArr[1].Value = dicValue.Values.ElementAt(0) == 1 ? 1 : 0;

                        string message = "写入扫描指示灯信号-{0} ";
                        message = string.Format(message, dicValue.Values.ElementAt(0));
                        // The bucket text and the third item are added only when a second entry
                        // exists; for example, {barcode:1, bucketNo:5} logs signal 1 and bucket 5.
                        // A bucketNo of -1 still counts as a second entry, so -1 is written and
                        // the handshake is started afterwards.
                        if (dicValue.Count > 1)
                        {
                            message += string.Format("，料桶-{0}", dicValue.Values.ElementAt(1));
                            itemArr[2] = new Item();
                            // The bucket item's ClientHandle comes from the MScaleBucketNo group,
                            // yet it is sent through the scanning group's AsyncWrite, so the lamps
                            // and the bucket number go out in one request.
                            itemArr[2].ClientHandle = ISubGroupMScaleBucketNo.DeviceGroup.ListItems.Where(w => w.Name == "BucketNo").FirstOrDefault().ClientHandle;
                            itemArr[2].Value = dicValue.Values.ElementAt(1);
                        }
                        arrLog = new ArrayList();
                        arrLog.Add(message + " 开始");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, "Barcode");
                        // The group's current TransactionID is used as the request handle without
                        // change.
                        ISubGroupMScaleScanning.AsyncWrite(itemArr, TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add(message + " 结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, "Barcode");
                    }
                    catch (Exception err)
                    {
                        Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                    }
                });
                task.Start();
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 写入扫描指示灯回复
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupMScaleScanning_AsyncWriteComplete(Item[] ItemValues, Object requestHandle)
        {
            try
            {
                int TransactionID;
                int.TryParse(requestHandle.ToString(), out TransactionID);
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入扫描指示灯和料桶成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, "Barcode");
                    // Only a write that carried a bucket number (a dictionary with more than one
                    // entry) starts the bucket-run handshake. It starts in scan mode (false), so
                    // no MScaleBucketRunCompleteEvent follows.
                    if (dicValues.Count > 1)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 准备发起料桶启动交握");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, "Barcode");
                        MScaleBucketRun(false);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入扫描指示灯和料桶失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, "Barcode");
                    // On failure, including a null result, the stored dicValues are sent again,
                    // with no retry limit. If another WirteMScaleScanning call has replaced
                    // dicValues in the meantime, the newer values are the ones resent.
                    WirteMScaleScanning(dicValues);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 获取对应的参数配置
        /// </summary>
        /// <param name="systemSettingType">参数设置类型</param>
        public void GetParameter(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
                // Only MScaleParameter starts a read; any other type falls through and does
                // nothing, so no GetDoubleParameterComplete follows.
                switch (systemSettingType)
                {
                    case SystemSettingTypeEnum.MScaleParameter:
                        // Called directly on the caller's thread, not on a Task. The values come
                        // back in ISubGroupMScaleParameter_AsyncReadComplete.
                        ISubGroupMScaleParameter.AsyncRead(null, ISubGroupMScaleParameter.DeviceGroup.TransactionID);
                        break;
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 保存Double类型的数据
        /// </summary>
        /// <param name="dicValue">参数值,KEY-ClientHandle Value-Value</param>
        public void SaveDoubleParameter(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue)
        {
            // Unlike the other writers, this method runs on the caller's thread. It changes the
            // group's own Item objects in place before writing them.
            try
            {
                Dictionary<int, object> dic = new Dictionary<int, object>();
                switch (systemSettingType)
                {
                    case SystemSettingTypeEnum.MScaleParameter:
                        // Each key is matched to the group's items by ClientHandle. Keys with no
                        // match are skipped without a log entry, and the break stops at the first
                        // matching item.
                        foreach (int clientHandle in dicValue.Keys)
                        {
                            foreach (Item item in ISubGroupMScaleParameter.DeviceGroup.ListItems)
                            {
                                if (clientHandle == item.ClientHandle)
                                {
                                    // The value is scaled to an integer by 10^DecimalDigit and
                                    // rounded. For example, 1.15 with DecimalDigit 2 gives 115.
                                    // A 1-byte item goes through short.Parse, so values outside
                                    // ±32767 throw and abort the whole save. Byte values other
                                    // than 1 or 2 leave the item unchanged.
                                    if (item.Byte == 1)
                                        item.Value = short.Parse((Math.Round(dicValue[clientHandle] * Math.Pow(10, item.DecimalDigit), MidpointRounding.AwayFromZero)).ToString());
                                    else if (item.Byte == 2)
                                        item.Value = int.Parse((Math.Round(dicValue[clientHandle] * Math.Pow(10, item.DecimalDigit), MidpointRounding.AwayFromZero)).ToString());
                                    break;
                                }
                            }
                        }
                        arrLog = new ArrayList();
                        arrLog.Add("写入手工磅参数开始");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);

                        // The whole item list is written, not only the changed items, so items
                        // missing from dicValue are sent again with whatever values they already
                        // hold.
                        ISubGroupMScaleParameter.AsyncWrite(ISubGroupMScaleParameter.DeviceGroup.ListItems.ToArray(), ISubGroupMScaleParameter.DeviceGroup.TransactionID);

                        arrLog = new ArrayList();
                        arrLog.Add("写入手工磅参数结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                        break;
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 加载参数设定
        /// </summary>
        private void InitLoadMScaleParameter()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Both completions are subscribed on this group: the read serves
                            // GetParameter and the write serves SaveDoubleParameter.
                            ISubGroupMScaleParameter = ISubServer.CreateGroup(IDeviceChannel, "MScaleParameter");
                            ISubGroupMScaleParameter.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupMScaleParameter_AsyncWriteComplete);
                            ISubGroupMScaleParameter.AsyncReadComplete += new AsyncReadCompleteEventHandler(ISubGroupMScaleParameter_AsyncReadComplete);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 读取参数回复
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupMScaleParameter_AsyncReadComplete(Item[] ItemValues, Object requestHandle)
        {
            try
            {
                // A single failed item or a null result discards the whole read. It is only
                // logged, and no event is raised.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取在线手工磅参数成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    Dictionary<int, double> dic = new Dictionary<int, double>();
                    Item item;
                    foreach (Item it in ItemValues)
                    {
                        item = it;
                        if (!dic.ContainsKey(item.ClientHandle))
                        {
                            // Reverses the scaling done by SaveDoubleParameter: a DecimalValue of
                            // 115 with DecimalDigit 2 becomes 1.15. If a ClientHandle repeats, its
                            // first value is kept.
                            dic.Add(item.ClientHandle, item.DecimalValue / Math.Pow(10, item.DecimalDigit));
                        }
                    }
                    if (GetDoubleParameterComplete != null)
                    {
                        // The event is tagged MScaleParameter, the only type GetParameter reads.
                        GetDoubleParameterComplete(SystemSettingTypeEnum.MScaleParameter, dic);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取在线手工磅参数失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 保存参数回复
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupMScaleParameter_AsyncWriteComplete(Item[] ItemValues, Object requestHandle)
        {
            try
            {
                // As with the read, one failed item counts as failure for the whole save. A
                // failure is only logged and is not retried.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("保存在线手工磅参数 成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    if (SaveParameterComplete != null)
                    {
                        // Subscribers receive OtherSystemParameter here, not the MScaleParameter
                        // type that SaveDoubleParameter was called with.
                        SaveParameterComplete(SystemSettingTypeEnum.OtherSystemParameter);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("保存在线手工磅参数 失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 加载手动每帧指示灯
        /// </summary>
        private void InitLoadMScaleManualSignal()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Items in the MScaleManual group are addressed by a ClientHandle
                            // equal to the integer value of an MScaleOperationEnum member.
                            ISubGroupMScaleManualSignal = ISubServer.CreateGroup(IDeviceChannel, "MScaleManual");
                            ISubGroupMScaleManualSignal.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupMScaleManualSignalt_AsyncWriteComplete);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 写手动信号
        /// </summary>
        public void WriteMScaleManualSignal(MScaleOperationEnum mScaleOperationEnum, Object obj)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        Item[] itemArr = new Item[1];
                        // Looks up the item whose ClientHandle equals the enum's integer value and
                        // sets it to "1". Because this is the group's own Item object, its Value
                        // stays "1" afterwards. If no item matches, the one-element array still
                        // holds null and is passed to AsyncWrite as it is.
                        Item item = ISubGroupMScaleManualSignal.DeviceGroup.ListItems.Where(w => w.ClientHandle == ((int)mScaleOperationEnum)).FirstOrDefault();
                        if (item != null)
                        {
                            item.Value = "1";
                        }
                        itemArr[0] = item;
                        arrLog = new ArrayList();
                        arrLog.Add("手动画面, 写信号开始");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, msLogName);
                        // Only the single selected item is written. The completion handler logs
                        // success only; a failure is neither logged nor retried.
                        ISubGroupMScaleManualSignal.AsyncWrite(itemArr.ToArray(), ISubGroupMScaleManualSignal.DeviceGroup.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("手动画面, 写信号结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, msLogName);
                    }
                    catch (Exception err)
                    {
                        Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                    }
                });
                task.Start();
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 写手动信号回复
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupMScaleManualSignalt_AsyncWriteComplete(Item[] ItemValues, Object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手动画面, 写信号成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, msLogName);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 加载警报
        /// </summary>
        private void InitLoadAlarm()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Alarm points are only watched through DataChanged; nothing in this
                            // class writes to them.
                            ISubGroupAlarm = ISubServer.CreateGroup(IDeviceChannel, "MScaleAlarm");
                            ISubGroupAlarm.DataChanged += new DataChangedEventHandler(ISubGroupAlarm_DataChanged);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 警报实时信息
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupAlarm_DataChanged(Item[] ItemValues, Object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    // Same shape as the control-point handler: successful items become a
                    // ClientHandle-to-boolean map passed to EAlarmRealTime. An empty map is still
                    // sent, and a repeated ClientHandle makes Add throw and drops the
                    // notification.
                    Dictionary<int, bool> dic = new Dictionary<int, bool>();
                    foreach (Item item in ItemValues)
                    {
                        if (item.ResultID)
                        {
                            dic.Add(item.ClientHandle, item.BooleanValue);
                        }
                    }
                    if (EAlarmRealTime != null) EAlarmRealTime(dic);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 加载磅机系统重启
        /// </summary>
        private void InitLoadMScaleReset()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The reset sequence uses three objects: the MScaleSystemReset point
                            // group written by SystemReset, a Dountdown timer whose expiry handler
                            // treats the reset as failed, and the MScaleRestart handshake started
                            // after a successful write.
                            ISubGroupPCControlReset = ISubServer.CreateGroup(IDeviceChannel, "MScaleSystemReset");
                            ISubGroupPCControlReset.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupPCControlReset_AsyncWriteComplete);

                            // The Dountdown is constructed with 90. When it fires, its handler
                            // logs a timeout and calls SystemReset again.
                            DountdownPCControlReset = new Dountdown(90);
                            DountdownPCControlReset.TimeElapsedComplete += new DountdownEventArgs(DountdownPCControlReset_TimeElapsedComplete);

                            IPCRequestHandshakeMScaleReset = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "MScaleRestart");
                            IPCRequestHandshakeMScaleReset.DeviceActionComplete += new DriverServiceEx.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeMScaleReset_DeviceActionComplete);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 初始化所有相关点复归
        /// </summary>
        public void SystemReset()
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始复归初始化所有点位");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                        // Cleared before the write, and set back to true when the write completes,
                        // the countdown expires, or an exception is caught.
                        isPCControlReset = false;
                        // The countdown starts before the write, so it also covers a write whose
                        // completion never arrives. ISubGroupPCControlReset_AsyncWriteComplete
                        // stops it.
                        DountdownPCControlReset.Start();
                        ISubGroupPCControlReset.ResetDeviceGroupValue();
                        // After ResetDeviceGroupValue, every item in the group is set to "0" and
                        // the whole list is written in one request.
                        ISubGroupPCControlReset.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                        ISubGroupPCControlReset.AsyncWrite(ISubGroupPCControlReset.DeviceGroup.ListItems.ToArray(), ISubGroupPCControlReset.DeviceGroup.TransactionID);
                        isPCControlReset = false;
                        arrLog = new ArrayList();
                        arrLog.Add("复归初始化所有点位结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    }
                    catch (Exception err)
                    {
                        isPCControlReset = true;
                        Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                    }
                });
                task.Start();
            }
            catch (Exception err)
            {
                isPCControlReset = true;
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 初始化所有相关点复归回复
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupPCControlReset_AsyncWriteComplete(Item[] ItemValues, Object requestHandle)
        {
            try
            {
                // The countdown stops before the result is checked, so even a failed write cancels
                // the timeout; the failure branch then starts a new cycle on its own.
                DountdownPCControlReset.Stop();
                isPCControlReset = true;
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC复归初始化所有点位 成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    // Only a fully successful zeroing write moves on to the restart handshake.
                    MScaleResetStart(false);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC复归初始化所有点位 失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                    // A failed write, including a null result, calls SystemReset again, which
                    // restarts the countdown. This repeats with no limit until a write succeeds.
                    SystemReset();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// PC控制初始化相关点复归交握 超时回复
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void DountdownPCControlReset_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {

                // On expiry the reset starts again from the beginning, including a new countdown,
                // so a device that never answers causes a repeating cycle of reset attempts.
                isPCControlReset = true;
                arrLog = new ArrayList();
                arrLog.Add("PC复归初始化所有点位 失败,超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                SystemReset();
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 系统重启启动交握
        /// </summary>
        public void MScaleResetStart(bool _isWeightingRun = false)
        {
            try
            {
                // As in MScaleBucketRun, nothing happens and nothing is logged if the handshake
                // has not been created yet.
                if (IPCRequestHandshakeMScaleReset != null)
                {
                    Task task = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("复归交握启动");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                            // DeviceAction runs on the task's thread; the result comes back
                            // through IPCRequestHandshakeMScaleReset_DeviceActionComplete.
                            IPCRequestHandshakeMScaleReset.DeviceAction();
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 复归启动回复
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPCRequestHandshakeMScaleReset_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Completion of the restart handshake ends the reset sequence and is only logged;
                // no event tells the caller that the reset finished.
                arrLog = new ArrayList();
                arrLog.Add("复归交握启动 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 加载实时料桶
        /// </summary>
        private void InitLoadRealBucket()
        {
            try
            {
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The MRealBucketNo group reports the bucket that is about to be
                            // scanned, and each change is passed on through ERealBucketNo.
                            ISubGroupRealBucket = ISubServer.CreateGroup(IDeviceChannel, "MRealBucketNo");
                            ISubGroupRealBucket.DataChanged += new DataChangedEventHandler(ISubGroupRealBucket_DataChanged);
                        }
                        catch (Exception err)
                        {
                            Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
                        }
                    };
                    bkWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) { bkWorker.Dispose(); };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 实时料桶将要进行扫描的料桶
        /// </summary>
        /// <param name="ItemValues">实时值</param>
        /// <param name="requestHandle">请求标识</param>
        private void ISubGroupRealBucket_DataChanged(Item[] ItemValues, Object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    Dictionary<int, double> dic = new Dictionary<int, double>();
                    // Only the first item of the notification is used. An empty array makes
                    // FirstOrDefault return null, and reading ResultID then throws into the catch
                    // below.
                    Item item = ItemValues.FirstOrDefault();
                    // If the first item failed to read, nothing is raised, even if later items
                    // succeeded.
                    if (item.ResultID)
                    {
                        // The raw value is divided by 10^DecimalDigit and converted with
                        // Convert.ToInt32, which rounds halves to the nearest even number:
                        // DecimalValue 125 with DecimalDigit 1 gives 12.5 and then 12, while 135
                        // gives 13.5 and then 14.
                        int bucket = Convert.ToInt32(item.DecimalValue / Math.Pow(10, item.DecimalDigit));
                        arrLog = new ArrayList();
                        arrLog.Add("实时料桶-" + bucket);
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DataCommunication, IDeviceChannel.Name + IDeviceChannel.LineNo);
                        if (ERealBucketNo != null) ERealBucketNo(bucket);

                    }
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        #endregion

        #region Delegate
        /// <summary>
        /// PLC通讯状态委托
        /// </summary>
        public delegate void ConnectionEventArgs(bool Value);
        /// <summary>
        /// 设备动作完成委托
        /// </summary>
        public delegate void DeviceActionEventArgs(object obj);
        /// <summary>
        /// 获取boolen类型参数委托
        /// </summary>
        public delegate void GetBoolenValueEventArgs(SystemSettingTypeEnum systemSettingType, Dictionary<int, bool> dicValue);
        /// <summary>
        /// 获取double类型参数委托
        /// </summary>
        public delegate void GetDoubleValueEventArgs(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue);
        /// <summary>
        /// 实时料桶委托
        /// </summary>
        public delegate void RealBucketNoEventArgs(int bucketno);
        /// <summary>
        /// 实时值委托
        /// </summary>
        public delegate void RealTimeValueEventArgs(Dictionary<int, bool> dicValue);
        /// <summary>
        /// 保存参数委托
        /// </summary>
        public delegate void SaveParameterActionEventArgs(SystemSettingTypeEnum systemSettingType);
        #endregion
    }

}
