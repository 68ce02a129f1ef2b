/*
 * Drives a handshake that the PC starts with a controller over OPC. It turns the Start and Request
 * items on and waits for the Receive and Complete items to be set and later cleared. It then turns
 * Request off and then Start off, and reports the end of the cycle through DeviceActionComplete.
 * Item values arrive through DataChangeEventHandler, which stores them in change-detecting
 * properties whose setters choose the next step. All writes go through ItemWrite, which issues one
 * asynchronous write at a time on a task, parks at most one more in pendingWrite, and arms a
 * countdown whose expiry retries the write. Three OPC groups are used: the full device group for
 * data changes and the combined ON write, and two one-item groups for the separate Start and
 * Request OFF writes.
 */
namespace DeviceOpcNet.Handshake
{
    using Common;
    using DeviceService;
    using DeviceService.Device;
    using DeviceService.Handshake;
    using static DeviceService.NetWork.ReceiveEvent;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DountdownEventArgs = NetModule.Operation.Dountdown.DountdownEventArgs;

    /// <summary>
    /// PC请求握手
    /// </summary>
    public class PCRequestHandshake : IPCRequestHandshake, IDisposable
    {
        #region 委托事件
        /// <summary>
        /// Raised with "1" by DeviceAction when the group is missing or has fewer than four items.
        /// Raised with "0" by PCStartPointChange when Start drops to false while a cycle is
        /// running.
        /// </summary>
        public event DeviceActionEventArgs DeviceActionComplete;
        #endregion

        #region 变更入口判断标识

        private bool _Start = false;
        /// <summary>
        /// 开启标识
        /// </summary>
        public bool Start
        {
            get { return _Start; }
            set
            {
                // Only a real transition is passed on, so an update or refresh that resends the
                // same value does not repeat the side effects of the setter.
                if (value != _Start)
                {
                    _Start = value;
                    PCStartPointChange("Start", value);
                }
            }
        }

        private bool _Request = false;
        /// <summary>
        /// 请求
        /// </summary>
        public bool Request
        {
            get { return _Request; }
            set
            {
                if (value != _Request)
                {
                    _Request = value;
                    // Request changes are only logged by PCRequestPointChange; no step of the
                    // handshake depends on them.
                    PCRequestPointChange("Request", value);
                }
            }
        }

        private bool _Receive = false;
        /// <summary>
        /// 接收完成
        /// </summary>
        public bool Receive
        {
            get { return _Receive; }
            set
            {
                if (_Receive != value)
                {
                    // The field is stored before PLCPointChange runs, because that method reads
                    // both Receive and Complete to choose the next write.
                    _Receive = value;
                    PLCPointChange("Receive", value);
                }
            }
        }

        private bool _Complete = false;
        /// <summary>
        /// 上传完成
        /// </summary>
        public bool Complete
        {
            get { return _Complete; }
            set
            {
                if (_Complete != value)
                {
                    // Same order as Receive: store first, then evaluate the pair.
                    _Complete = value;
                    PLCPointChange("Complete", value);
                }
            }
        }
        #endregion

        #region 私有变量
        /// <summary>
        /// 设备
        /// </summary>
        private Group<Item> Group;

        /// <summary>
        /// 开启控制器
        /// </summary>
        private Group<Item> GroupStart;

        /// <summary>
        /// 请求控制器
        /// </summary>
        private Group<Item> GroupRequest;

        /// <summary>
        /// 是否运行中
        /// </summary>
        public bool isRunning = false;

        /// <summary>
        /// Full device group, created with DataChangeEventHandler; it delivers every handshake
        /// value change and carries the combined Start/Request ON write.
        /// </summary>
        private IOPCGroup OPCGroup;

        /// <summary>
        /// One-item group holding only the Start item, so the OFF write touches Start alone.
        /// </summary>
        private IOPCGroup OPCGroupStart;

        /// <summary>
        /// One-item group holding only the Request item, used for the Request OFF write.
        /// </summary>
        private IOPCGroup OPCGroupRequest;

        /// <summary>
        /// Every log step assigns a new ArrayList before adding its line, so each WriteReadmeLog
        /// call is handed a list built for that one message.
        /// </summary>
        ArrayList arrLog = new ArrayList();

        /// <summary>
        /// One timeout countdown per write kind. ItemWrite starts the matching one before each
        /// write, and the matching write-complete callback stops it. Its expiry handler reopens the
        /// write gate and reissues the same write.
        /// </summary>
        private Dountdown startRequestONdd;
        private Dountdown startOFFdd;
        private Dountdown RequestOFFdd;
        #endregion

        /// <summary>
        /// 初始化对象
        /// </summary>
        /// <param name="OPCServer">Opc服务</param>
        /// <param name="Channel">设备服务</param>
        public PCRequestHandshake(IOPCServer OPCServer, Channel<Group<Item>> Channel, string GroupName)
        {
            // Channel-based setup: the device group is looked up by GroupName. If no group has
            // that name, Group is null, so reading Group.UpdateRate throws, and the error is
            // logged and rethrown.
            try
            {
                //初始化组对象
                this.Group = Channel.ListItems.Where(n => n.Name == GroupName).FirstOrDefault();
                

                //初始化开始控制器
                GroupStart = new Group<Item>();
                GroupStart.ListItems = new List<Item>();
                // Each control group gets a fresh GUID string as its subscription handle and
                // copies the source group's update rate. It is created below with a null
                // data-change handler, so only the main group reports value changes.
                GroupStart.SubscriptionHandle = Guid.NewGuid().ToString();
                GroupStart.UpdateRate = Group.UpdateRate;
                GroupStart.DataChange = false;
                GroupStart.Name = Channel.Name + Group.Name + "Start";

                foreach (Item item in Group.ListItems)
                {
                    // Only the first item whose client handle equals HandshakeItem.Start is
                    // copied, because the loop breaks; if none matches, GroupStart keeps an empty
                    // item list.
                    if (item.ClientHandle == (int)HandshakeItem.Start)
                    {
                        var startItem = new Item();
                        // The copy's item ID is prefixed with the channel name and a dot, e.g.
                        // channel "C1" and item "Tag.Start" give "C1.Tag.Start".
                        startItem.ItemID = Channel.Name + "." + item.ItemID;
                        startItem.ClientHandle = item.ClientHandle;
                        startItem.Name = item.Name;
                        GroupStart.ListItems.Add(startItem);
                        break;
                    }
                }

                //初始化请求控制器
                GroupRequest = new Group<Item>();
                GroupRequest.ListItems = new List<Item>();
                GroupRequest.SubscriptionHandle = Guid.NewGuid().ToString();
                GroupRequest.UpdateRate = Group.UpdateRate;
                GroupRequest.DataChange = false;
                GroupRequest.Name = Channel.Name + Group.Name + "Request";
                foreach (Item item in Group.ListItems)
                {
                    // Same rule for the Request item: first match only, empty list if none.
                    if (item.ClientHandle == (int)HandshakeItem.Request)
                    {
                        var requestItem = new Item();
                        requestItem.ItemID = Channel.Name + "." + item.ItemID;
                        requestItem.ClientHandle = item.ClientHandle;
                        requestItem.Name = item.Name;
                        GroupRequest.ListItems.Add(requestItem);
                        break;
                    }
                }

                // Without a server, the groups and the 90-unit countdowns are never created. The
                // exception is caught and logged below, then passed on to the caller.
                if (OPCServer != null)
                {
                    //创建组对象
                    OPCGroupStart = OPCServer.CreateGroup(GroupStart, null);
                    OPCGroupRequest = OPCServer.CreateGroup(GroupRequest, null);
                    // The main group is built from the channel and group name, and
                    // DataChangeEventHandler receives its changes.
                    OPCGroup = OPCServer.CreateGroup(Channel, GroupName, DataChangeEventHandler);

                    //绑定延迟写入完成事件
                    if (OPCGroup != null)
                    {
                        // Each group gets its own completion handler, so a finished write stops
                        // the countdown of its own write kind and no other.
                        OPCGroup.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(OPCGroup_AsyncWriteComplete);
                    }

                    //绑定延迟写入完成事件
                    if (OPCGroupStart != null)
                    {
                        OPCGroupStart.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(OPCGroupStart_AsyncWriteComplete);
                    }

                    //绑定延迟写入完成事件
                    if (OPCGroupRequest != null)
                    {
                        OPCGroupRequest.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(OPCGroupRequest_AsyncWriteComplete);
                    }

                    startRequestONdd = new Dountdown(90);
                    startOFFdd = new Dountdown(90);
                    RequestOFFdd = new Dountdown(90);

                    //绑定事件
                    startRequestONdd.TimeElapsedComplete += new DountdownEventArgs(startRequestONdd_TimeElapsedComplete);
                    startOFFdd.TimeElapsedComplete += new DountdownEventArgs(startOFFdd_TimeElapsedComplete);
                    RequestOFFdd.TimeElapsedComplete += new DountdownEventArgs(RequestOFFdd_TimeElapsedComplete);
                }
                else
                {
                    throw new Exception("预计创建组对象失败！");
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the group name and rethrown, so the caller gets the
                // exception instead of a partly built object.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, GroupName);
                throw;
            }
        }

        /// <summary>
        /// 初始化对象
        /// </summary>
        /// <param name="OPCServer">Opc服务</param>
        /// <param name="Group">设备组</param>
        public PCRequestHandshake(IOPCServer OPCServer, Group<Item> Group)
        {
            // Group-based setup: the given group is used directly and item IDs are copied
            // unchanged, without a channel prefix. There is no null check on OPCServer here, so a
            // null server throws at the first CreateGroup call, and the error is logged and
            // rethrown.
            this.Group = Group;
            try
            {
                //初始化开始控制器
                GroupStart = new Group<Item>();
                GroupStart.ListItems = new List<Item>();
                GroupStart.SubscriptionHandle = Guid.NewGuid().ToString();
                GroupStart.UpdateRate = Group.UpdateRate;
                GroupStart.DataChange = false;
                GroupStart.Name = Group.Name + "Start";

                foreach (Item item in Group.ListItems)
                {
                    if (item.ClientHandle == (int)HandshakeItem.Start)
                    {
                        var startItem = new Item();
                        // Item ID kept as it is, unlike the channel-based constructor, which adds
                        // the channel name and a dot.
                        startItem.ItemID = item.ItemID;
                        startItem.ClientHandle = item.ClientHandle;
                        startItem.Name = item.Name;
                        GroupStart.ListItems.Add(startItem);
                        break;
                    }
                }

                //初始化请求控制器
                GroupRequest = new Group<Item>();
                GroupRequest.ListItems = new List<Item>();
                GroupRequest.SubscriptionHandle = Guid.NewGuid().ToString();
                GroupRequest.UpdateRate = Group.UpdateRate;
                GroupRequest.DataChange = false;
                GroupRequest.Name = Group.Name + "Request";

                foreach (Item item in Group.ListItems)
                {
                    if (item.ClientHandle == (int)HandshakeItem.Request)
                    {
                        var requestItem = new Item();
                        requestItem.ItemID = item.ItemID;
                        requestItem.ClientHandle = item.ClientHandle;
                        requestItem.Name = item.Name;
                        GroupRequest.ListItems.Add(requestItem);
                        break;
                    }
                }

                //创建组对象
                OPCGroupStart = OPCServer.CreateGroup(GroupStart, null);
                OPCGroupRequest = OPCServer.CreateGroup(GroupRequest, null);
                // This CreateGroup overload takes the group object itself instead of a channel and
                // a group name.
                OPCGroup = OPCServer.CreateGroup(Group, DataChangeEventHandler);

                //绑定延迟写入完成事件
                if (OPCGroup != null)
                {
                    OPCGroup.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(OPCGroup_AsyncWriteComplete);
                }

                if (OPCGroupStart != null)
                {
                    OPCGroupStart.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(OPCGroupStart_AsyncWriteComplete);
                }

                if (OPCGroupRequest != null)
                {
                    OPCGroupRequest.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(OPCGroupRequest_AsyncWriteComplete);
                }

                startRequestONdd = new Dountdown(90);
                startOFFdd = new Dountdown(90);
                RequestOFFdd = new Dountdown(90);

                //绑定事件
                startRequestONdd.TimeElapsedComplete += new DountdownEventArgs(startRequestONdd_TimeElapsedComplete);
                startOFFdd.TimeElapsedComplete += new DountdownEventArgs(startOFFdd_TimeElapsedComplete);
                RequestOFFdd.TimeElapsedComplete += new DountdownEventArgs(RequestOFFdd_TimeElapsedComplete);
            }
            catch (Exception ex)
            {
                // Logged without the group name, then rethrown.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API);
                throw;
            }
        }

        /// <summary>
        /// Begins a handshake cycle, and needs at least four items in the group; otherwise it
        /// reports "1" at once. When Start is still false it marks the cycle running, waits 100 ms
        /// on the caller's thread and requests the ON write. When Start is already true it only
        /// logs, so a second call during a cycle does not restart it.
        /// </summary>
        public void DeviceAction()
        {
            try
            {
                //客户端操作
                if (Group != null && Group.ListItems != null && Group.ListItems.Count >= 4)
                {
                    if (!Start)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + "=>Run");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                        // isRunning must be set before the write, so that PCStartPointChange later
                        // treats Start returning to false as the end of this cycle and raises "0".
                        isRunning = true;
                        Thread.Sleep(100);
                        // If another write is still in flight, ItemWrite parks this request in
                        // pendingWrite instead of issuing it.
                        ItemWrite(WriteEnum.StartRequestON);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + "=>is Run........");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    }
                }
                else
                {
                    DeviceActionComplete("1");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// Timeout for the ON write: it reopens the write gate and issues the same write again,
        /// which restarts the countdown. The write is therefore retried until its completion
        /// callback stops the countdown.
        /// </summary>
        void startRequestONdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("Write Start、Request ON  发生错误，可能超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                // The gate has to be reopened first; otherwise ItemWrite would see a write still
                // in flight and only park the retry.
                isWriteComplete = true;
                ItemWrite(WriteEnum.StartRequestON);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// Timeout for the Request OFF write. Unlike the failure path in its completion callback,
        /// it retries whether or not a cycle is running.
        /// </summary>
        void RequestOFFdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("Write RequestOFF  发生错误，可能超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                isWriteComplete = true;
                ItemWrite(WriteEnum.RequestOFF);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// Timeout for the Start OFF write; same reopen-and-retry pattern as the other two
        /// handlers.
        /// </summary>
        void startOFFdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("Write startOFF  发生错误，可能超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                isWriteComplete = true;
                ItemWrite(WriteEnum.StartOFF);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// OPCGroup延时写入回调
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void OPCGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Stopping the countdown first keeps its timeout handler from reissuing a write
                // that has already answered.
                startRequestONdd.Stop();
                isWriteComplete = true;
                // Success means no item reported ResultID false, so an empty result array also
                // counts as success.
                if (ItemValues.Where(e => e.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Start、Request ON Complete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    // A write parked while this one was in flight is issued now. After a failure
                    // it stays parked until some later write succeeds.
                    WritePending();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Start、Request ON Failed");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    // The ON write is retried on failure regardless of isRunning, unlike the two
                    // OFF writes.
                    ItemWrite(WriteEnum.StartRequestON);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// OPCGroup延时写入回调
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void OPCGroupStart_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                startOFFdd.Stop();
                isWriteComplete = true;
                if (ItemValues.Where(e => e.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Start OFF Complete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    WritePending();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Start OFF Failed");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    // The Start OFF write is retried only while a cycle is running; once the cycle
                    // has ended, a failure is just logged.
                    if (isRunning)
                    {
                        ItemWrite(WriteEnum.StartOFF);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// OPCGroup延时写入回调
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void OPCGroupRequest_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                RequestOFFdd.Stop();
                isWriteComplete = true;
                if (ItemValues.Where(e => e.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Request OFF Complete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    WritePending();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Request OFF Failed");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    // Same rule as Start OFF: retry only while isRunning is true.
                    if (isRunning)
                    {
                        ItemWrite(WriteEnum.RequestOFF);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// OPCGroup值发生改变
        /// </summary>
        /// <param name="subscriptionHandle">Handle key</param>
        /// <param name="requestHandle">null</param>
        /// <param name="values">变更项</param>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                // Each changed item is routed by its client handle to one of the four handshake
                // properties, and items with other handles are ignored. The property setters, not
                // this loop, start the handshake steps.
                for (int i = 0; i < values.Length; i++)
                {
                    // An item with ResultID false is logged by its client handle only, and its
                    // value is not applied, so the stored state keeps the previous value.
                    if (values[i].ResultID)
                    {
                        switch (values[i].ClientHandle)
                        {
                            case (int)HandshakeItem.Start:
                                {
                                    // The setter runs before the log line, so logs written by the
                                    // step it starts appear before this change log.
                                    Start = values[i].BooleanValue;

                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("{0}=>Start 值改变为：{1}", Group.Name, values[i].BooleanValue.ToString()));
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                                }
                                break;
                            case (int)HandshakeItem.Request:
                                {
                                    Request = values[i].BooleanValue;

                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("{0}=>Request 值改变为：{1}", Group.Name, values[i].BooleanValue.ToString()));
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                                }
                                break;
                            case (int)HandshakeItem.Receive:
                                {
                                    Receive = values[i].BooleanValue;

                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("{0}=>Receive 值改变为：{1}", Group.Name, values[i].BooleanValue.ToString()));
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                                }
                                break;
                            case (int)HandshakeItem.Complete:
                                {
                                    Complete = values[i].BooleanValue;

                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("{0}=>Complete 值改变为：{1}", Group.Name, values[i].BooleanValue.ToString()));
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}值改变时有异常", values[i].ClientHandle));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// The three writes of a cycle. StartRequestON sets Start and Request to "1" in the main
        /// group. StartOFF and RequestOFF each set one item to "0" through its own one-item group.
        /// </summary>
        enum WriteEnum
        {
            StartRequestON = 0,
            StartOFF = 1,
            RequestOFF = 2
        }

        /// <summary>
        /// 标识变量写入
        /// </summary>
        /// <param name="writeEnum">写入值</param>
        private void ItemWrite(WriteEnum writeEnum)
        {
            // ItemWrite is gated by isWriteComplete, so only one write is in flight at a time; a
            // call made while another write is pending is kept and issued once that write
            // completes successfully. The flag is set
            // back to true by the write-complete callbacks, by the countdown timeout handlers, by
            // the catch inside the task, and by Dispose.
            Action action = null;
            try
            {
                // There is only one slot: when two writes arrive while one is in flight, the later
                // replaces the earlier. For example, StartOFF parked and then RequestOFF parked
                // leaves only RequestOFF.
                if (!isWriteComplete)
                {
                    pendingWrite = writeEnum;
                    return;
                }
                else
                {
                    // The gate is closed on the calling thread before the task starts, so a call
                    // made right after this one is parked rather than issued alongside it.
                    isWriteComplete = false;
                }
                action = () =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + "=>Write " + writeEnum.ToString() + " 开始");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                        isWriteComplete = false;
                        switch (writeEnum)
                        {
                            case WriteEnum.StartRequestON:
                                {
                                    // The countdown starts before AsyncWrite, so a write that
                                    // never reports completion still ends in the timeout handler.
                                    startRequestONdd.Start();
                                    // The Start and Request items are taken from the main group's
                                    // own item list and their Value is set to "1" in place. Only
                                    // these two points are sent, in one request tagged with the
                                    // group's TransactionID.
                                    var requestItems = OPCGroup.DeviceGroup.ListItems.Where(c => c.ClientHandle == (int)HandshakeItem.Start || c.ClientHandle == (int)HandshakeItem.Request).ToArray();
                                    requestItems.ToList().ForEach(v => v.Value = "1");
                                    OPCGroup.AsyncWrite(requestItems, Group.TransactionID);
                                }
                                break;
                            case WriteEnum.StartOFF:
                                {
                                    startOFFdd.Start();
                                    // Every item of the one-item Start group is set to "0". If the
                                    // constructor found no Start item, the list is empty and an
                                    // empty array is passed to AsyncWrite.
                                    OPCGroupStart.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                                    OPCGroupStart.AsyncWrite(OPCGroupStart.DeviceGroup.ListItems.ToArray(), GroupStart.TransactionID);
                                }
                                break;
                            case WriteEnum.RequestOFF:
                                {
                                    RequestOFFdd.Start();
                                    OPCGroupRequest.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                                    OPCGroupRequest.AsyncWrite(OPCGroupRequest.DeviceGroup.ListItems.ToArray(), GroupRequest.TransactionID);
                                }
                                break;
                            default:
                                isWriteComplete = true;
                                break;
                        }
                        // The end log only means AsyncWrite returned; the result comes later in
                        // the matching AsyncWriteComplete callback.
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + "=>Write " + writeEnum.ToString() + " 结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    }
                    catch (Exception ex)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + "=>Write " + writeEnum.ToString() + " 发生错误，可能超时");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                        // Reopening the gate here lets later writes through after a write that
                        // threw. If the countdown was already started, it still fires and retries.
                        isWriteComplete = true;
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.API);
                    }
                };
                // The write runs on a task, so ItemWrite returns to its caller, often an OPC
                // callback, without waiting for it.
                var task = new Task(action);
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        #region 变更入口
        /// <summary>
        /// Reacts to Start changes: a change to true is only logged, and a change to false ends the
        /// cycle. isRunning is cleared before "0" is raised, so a drop of Start while no cycle is
        /// running raises nothing.
        /// </summary>
        private void PCStartPointChange(string ItemName, bool value)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(Group.Name + string.Format("=>{0} {1} Compete", ItemName, value));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);

                if (!value)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + string.Format("=>is Run {0}", isRunning));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    if (isRunning)
                    {
                        isRunning = false;
                        DeviceActionComplete("0");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// Logs Request changes and has no further effect.
        /// </summary>
        private void PCRequestPointChange(string ItemName, bool value)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(Group.Name + string.Format("=>{0} {1} Compete", ItemName, value));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// Chooses the next write from the Receive/Complete pair. Both true means Request is turned
        /// off, both false means Start is turned off, and a mixed pair waits. Example: Receive true
        /// with Complete already true writes RequestOFF. Later, Receive false leaves a mixed pair,
        /// and Complete false then gives both false and writes StartOFF.
        /// </summary>
        private void PLCPointChange(string ItemName, bool value)
        {
            try
            {
                if (Receive && Complete)
                {
                    // The 100 ms pause runs on the thread that delivers the data change, before
                    // the write is requested.
                    Thread.Sleep(100);
                    ItemWrite(WriteEnum.RequestOFF);
                }
                else if (!Receive && !Complete)
                {
                    // Both false is also the state at construction, but the setters call here only
                    // on a change. So this path needs a true value to have been seen and then
                    // cleared.
                    RequestOFFJudge();
                }

                arrLog = new ArrayList();
                arrLog.Add(Group.Name + string.Format("=>{0} {1} Compete", ItemName, value));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);

                arrLog = new ArrayList();
                arrLog.Add(Group.Name + string.Format("=>Start{0}, Request:{1}, Receive:{2}, Complete:{3}", Start, Request, Receive, Complete));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }
        #endregion
        /// <summary>
        /// 请求复位判断标识
        /// </summary>
        private void RequestOFFJudge()
        {
            try
            {
                // The pair is read again here, so StartOFF depends on the state at this moment,
                // not only on the caller's earlier test.
                if (!Receive && !Complete)
                {
                    ItemWrite(WriteEnum.StartOFF);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }



        /// <summary>
        /// Asks the main OPC group to refresh; when that group was not created it only logs.
        /// </summary>
        public void Refresh()
        {
            try
            {
                if (OPCGroup != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>刷新");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);
                    OPCGroup.Refresh();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>OPCGroup 为空 不刷新");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProConfig, Group.Name);

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.API, Group.Name);
            }
        }

        /// <summary>
        /// Write gate; it starts true, so the first ItemWrite is issued at once.
        /// </summary>
        private bool isWriteComplete = true;

        /// <summary>
        /// At most one parked write, or null when none. It is drained only by WritePending after a
        /// successful write.
        /// </summary>
        private WriteEnum? pendingWrite = null;

        /// <summary>
        /// The slot is cleared before ItemWrite is called, so if that call finds the gate closed it
        /// can park the write again without losing it.
        /// </summary>
        private void WritePending()
        {
            if (pendingWrite.HasValue)
            {
                var next = pendingWrite.Value;
                pendingWrite = null;
                ItemWrite(next);
            }
        }

        /// <summary>
        /// Dispose unhooks the write-complete handlers, resets the local state and stops the countdowns. Setting Start to false
        /// goes through the setter, so if a cycle is running, PCStartPointChange clears isRunning
        /// and DeviceActionComplete reports "0". The setter runs before isRunning is cleared on the
        /// next line. The OPC groups are not released here.
        /// </summary>
        public void Dispose()
        {
            // The handlers are detached first, so a write that completes during the reset no
            // longer reaches WritePending or a retry.
            if (OPCGroup != null)
            {
                OPCGroup.AsyncWriteComplete -= OPCGroup_AsyncWriteComplete;
            }
            if (OPCGroupStart != null)
            {
                OPCGroupStart.AsyncWriteComplete -= OPCGroupStart_AsyncWriteComplete;
            }
            if (OPCGroupRequest != null)
            {
                OPCGroupRequest.AsyncWriteComplete -= OPCGroupRequest_AsyncWriteComplete;
            }
            isWriteComplete = true;
            pendingWrite = null;
            Start = false;
            // Setting Request to false only produces a log line through PCRequestPointChange.
            Request = false;
            isRunning = false;

            // The countdowns are stopped but not released, and their expiry handlers stay
            // attached.
            startRequestONdd.Stop();
            startOFFdd.Stop();
            RequestOFFdd.Stop();
        }
    }

}
