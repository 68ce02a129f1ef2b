/*
 * Drives a PC-to-PLC feed handshake over four boolean items. A run writes Start and Request to 1
 * together, the PLC answers through Receive and Complete, and the PC then clears Request and
 * finally Start. Item values arrive through the main group's DataChanged event, which feeds the
 * Start, Request, Receive and Complete setters; each setter calls its change handler only when the
 * value actually changes, and the Receive/Complete handler chooses the next OFF write. Writes go
 * through ItemWrite, which allows one asynchronous write to be outstanding at a time, keeps at
 * most one waiting write, and arms a countdown that re-issues the write if its completion never
 * arrives. Each write kind has its own group and completion handler, which stops that kind's
 * countdown, reopens the gate, and then either issues the waiting write or retries the failed one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DeviceServiceEx.Handshake;
using DeviceServiceEx.Device;
using DeviceServiceEx.NetWork.ReceiveEvent;
using DeviceCommon.Log;
using DeviceServiceEx;
using System.Collections;
using System.Threading.Tasks;
using System.Threading;

namespace NorteFen.Handshake
{
    /// <summary>
    /// <b>开始</b>和<b>允许进料</b>握手方式
    /// </summary>
    public class PCRequestHandshake : IPCRequestHandshake, IDisposable
    {
        #region 字段

        #region 事件

        /// <summary>
        /// Raised with "1" by DeviceAction when the handshake group is missing or has fewer than
        /// four items. Raised with "0" by PCStartPointChange when Start falls to false during a
        /// run, which can happen inside the data-change callback or inside Dispose.
        /// </summary>
        public event DeviceActionEventArgs DeviceActionComplete;

        #endregion 事件

        #region 组

        /// <summary>
        /// The full handshake group whose items carry the Start, Request, Receive and Complete
        /// client handles; its Name tags every log entry and prefixes the helper group names.
        /// </summary>
        private Group<Item> Group;
        /// <summary>
        /// Holds a copy of only the first Start item, so StartOFF can clear Start without touching
        /// Request.
        /// </summary>
        private Group<Item> GroupStart;
        /// <summary>
        /// Holds a copy of only the first Request item, so RequestOFF can clear Request without
        /// touching Start.
        /// </summary>
        private Group<Item> GroupRequest;
        /// <summary>
        /// Groups returned by CreateGroup; the writes in ItemWrite use their DeviceGroup item
        /// lists, and a null result only means that group's events are not hooked.
        /// </summary>
        private ISubGroup SubGroup;
        private ISubGroup SubGroupStart;
        private ISubGroup SubGroupRequest;

        #endregion 组

        #region string

        /// <summary>
        /// True from the moment DeviceAction starts a run until Start is seen falling to false;
        /// while it is false, failed StartOFF and RequestOFF writes are not retried, but failed
        /// StartRequestON writes still are.
        /// </summary>
        public bool isRunning = false;

        #endregion string

        #region Log

        /// <summary>
        /// Scratch list for log lines; each log call replaces it with a new ArrayList before adding
        /// its single line, so entries never carry over between calls.
        /// </summary>
        private ArrayList arrLog = new ArrayList();

        #endregion Log

        #region bool

        /// <summary>
        /// Local mirrors of the PLC item values; they are set only through the properties below, so
        /// that the change handlers run.
        /// </summary>
        private bool _Start = false;

        private bool _Request = false;

        private bool _Receive = false;

        private bool _Complete = false;

        /// <summary>
        /// Write gate, true when no asynchronous write is outstanding; ItemWrite closes it, and
        /// completion handlers, countdown handlers, write exceptions and Dispose open it again.
        /// </summary>
        private bool isWriteComplete = true;

        /// <summary>
        /// The single write waiting for the gate. A later ItemWrite during an outstanding write
        /// overwrites it, so only the latest request survives: StartOFF and then RequestOFF queued
        /// behind StartRequestON leaves only RequestOFF.
        /// </summary>
        private WriteEnum? pendingWrite = null;

        /// <summary>
        /// Called only after a successful write completion, once the gate has been reopened;
        /// pendingWrite is cleared before ItemWrite so the same write is not issued again on the
        /// next completion.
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

        #endregion bool

        #region int

        #endregion int

        #region Dountdown

        /// <summary>
        /// Each countdown guards one write kind: it starts just before that kind's AsyncWrite, its
        /// completion handler stops it, and its elapse handler re-issues the same write.
        /// </summary>
        Dountdown startRequestONdd;

        Dountdown startOFFdd;

        Dountdown RequestOFFdd;

        #endregion Dountdown

        #endregion 字段

        #region 属性

        /// <summary>
        /// PC开始握手信号
        /// </summary>
        public bool Start
        {
            get { return _Start; }
            set
            {
                // Only a real change calls the handler, so repeated data-change reports of the
                // same value are neither logged nor acted on twice.
                if (value != _Start)
                {
                    _Start = value;
                    PCStartPointChange("Start", value);
                }
            }
        }

        /// <summary>
        /// PC允许进料震动腔握手信号
        /// </summary>
        public bool Request
        {
            get { return _Request; }
            set
            {
                // Same change-only rule as Start; a Request change is only logged.
                if (value != _Request)
                {
                    _Request = value;
                    PCRequestPointChange("Request", value);
                }
            }
        }

        /// <summary>
        /// PLC允许进料震动腔握手信号
        /// </summary>
        public bool Receive
        {
            get { return _Receive; }
            set
            {
                // A change of Receive or Complete re-evaluates the pair in PLCPointChange, so the
                // OFF write happens on whichever change completes the pair, in either order.
                if (_Receive != value)
                {
                    _Receive = value;
                    PLCPointChange("Receive", value);
                }
            }
        }

        /// <summary>
        /// PLC上料震动腔完成
        /// </summary>
        public bool Complete
        {
            get { return _Complete; }
            set
            {
                if (_Complete != value)
                {
                    _Complete = value;
                    PLCPointChange("Complete", value);
                }
            }
        }

        #endregion 属性

        #region 构造函数

        /// <summary>
        /// Finds the handshake group by name in the channel, builds the one-item Start and Request
        /// groups from it, registers all three groups with the server and hooks their events;
        /// FirstOrDefault takes the first group whose name matches.
        /// </summary>
        public PCRequestHandshake(ISubServer SubServer, Channel<Group<Item>> Channel, string GroupName)
        {
            try
            {
                #region DDL 握手组
                Group = Channel.ListItems.Where(n => n.Name == GroupName).FirstOrDefault();
                GroupStart = new Group<Item>();
                GroupStart.ListItems = new List<Item>();
                // A fresh GUID gives each helper group its own subscription handle.
                GroupStart.SubscriptionHandle = Guid.NewGuid().ToString();
                GroupStart.UpdateRate = Group.UpdateRate;
                // DataChange is false and Write is true, and only AsyncWriteComplete is hooked on
                // these groups; values are read back only through the main group.
                GroupStart.DataChange = false;
                GroupStart.Write = true;
                GroupStart.Name = Group.Name + "Start";
                Item item;
                // Only the first item with the Start handle is copied because of the break; if
                // there is none, GroupStart stays empty and StartOFF passes an empty array.
                foreach (Item i in Group.ListItems)
                {
                    item = i;
                    if (item.ClientHandle == (int)ItemEnum.Start)
                    {
                        Item startItem = new Item();
                        // The item ID is qualified with the channel name: for example, channel
                        // "Line1" and item ID "Start" give "Line1.Start".
                        startItem.ItemID = Channel.Name+"."+item.ItemID;
                        startItem.ClientHandle = item.ClientHandle;
                        startItem.Name = item.Name;
                        GroupStart.ListItems.Add(startItem);
                        break;
                    }
                }

                GroupRequest = new Group<Item>();
                GroupRequest.ListItems = new List<Item>();
                GroupRequest.SubscriptionHandle = Guid.NewGuid().ToString();
                GroupRequest.UpdateRate = Group.UpdateRate;
                GroupRequest.DataChange = false;
                GroupRequest.Write = true;
                GroupRequest.Name = Group.Name + "Request";
                foreach (Item i in Group.ListItems)
                {
                    item = i;
                    if (item.ClientHandle == (int)ItemEnum.Request)
                    {
                        Item requestItem = new Item();
                        requestItem.ItemID = Channel.Name + "." + item.ItemID;
                        requestItem.ClientHandle = item.ClientHandle;
                        requestItem.Name = item.Name;
                        GroupRequest.ListItems.Add(requestItem);
                        break;
                    }
                }

                // The helper groups are registered first; the main SubGroup is built from the
                // channel and the group name rather than from the Group object.
                SubGroupStart = SubServer.CreateGroup(GroupStart);
                SubGroupRequest = SubServer.CreateGroup(GroupRequest);
                SubGroup = SubServer.CreateGroup(Channel, GroupName);

                #region 消息绑定

                // Events are hooked only for groups the server actually returned.
                if (SubGroup != null)
                {
                    SubGroup.AsyncWriteComplete += OPCGroup_AsyncWriteComplete;
                    SubGroup.DataChanged += SubGroup_DataChanged;
                }

                if (SubGroupStart != null)
                {
                    SubGroupStart.AsyncWriteComplete += OPCGroupStart_AsyncWriteComplete;
                }
                if (SubGroupRequest != null)
                {
                    SubGroupRequest.AsyncWriteComplete += OPCGroupRequest_AsyncWriteComplete;
                }

                #endregion 消息绑定

                #endregion DDL 握手组

                // All three countdowns are built with the same argument, 90, and each elapse
                // handler retries only its own write kind.
                startRequestONdd = new Dountdown(90);
                startOFFdd = new Dountdown(90);
                RequestOFFdd = new Dountdown(90);
                startRequestONdd.TimeElapsedComplete += startRequestONdd_TimeElapsedComplete;
                startOFFdd.TimeElapsedComplete += startOFFdd_TimeElapsedComplete;
                RequestOFFdd.TimeElapsedComplete += RequestOFFdd_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown, so a failed construction still
                // reaches the caller.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
                throw;
            }
        }

        /// <summary>
        /// Same construction for a caller that already holds the group: the helper items copy the
        /// source item's Path instead of a channel-qualified ItemID, and SubGroup is created from
        /// the group itself.
        /// </summary>
        public PCRequestHandshake(ISubServer SubServer, Group<Item> Group)
        {
            this.Group = Group;
            try
            {
                GroupStart = new Group<Item>();
                GroupStart.ListItems = new List<Item>();
                GroupStart.SubscriptionHandle = Guid.NewGuid().ToString();
                GroupStart.UpdateRate = Group.UpdateRate;
                GroupStart.DataChange = false;
                GroupStart.Write = true;
                GroupStart.Name = Group.Name + "Start";
                Item item;
                foreach (Item i in Group.ListItems)
                {
                    item = i;
                    if (item.ClientHandle == (int)ItemEnum.Start)
                    {
                        Item startItem = new Item();
                        startItem.Path = item.Path;
                        startItem.ClientHandle = item.ClientHandle;
                        startItem.Name = item.Name;
                        GroupStart.ListItems.Add(startItem);
                        break;
                    }
                }

                GroupRequest = new Group<Item>();
                GroupRequest.ListItems = new List<Item>();
                GroupRequest.SubscriptionHandle = Guid.NewGuid().ToString();
                GroupRequest.UpdateRate = Group.UpdateRate;
                GroupRequest.DataChange = false;
                GroupRequest.Write = true;
                GroupRequest.Name = Group.Name + "Request";
                foreach (Item i in Group.ListItems)
                {
                    item = i;
                    if (item.ClientHandle == (int)ItemEnum.Request)
                    {
                        Item requestItem = new Item();
                        requestItem.Path = item.Path;
                        requestItem.ClientHandle = item.ClientHandle;
                        requestItem.Name = item.Name;
                        GroupRequest.ListItems.Add(requestItem);
                        break;
                    }
                }

                SubGroupStart = SubServer.CreateGroup(GroupStart);
                SubGroupRequest = SubServer.CreateGroup(GroupRequest);
                SubGroup = SubServer.CreateGroup(Group);

                if (SubGroup != null)
                {
                    SubGroup.AsyncWriteComplete += OPCGroup_AsyncWriteComplete;
                    SubGroup.DataChanged += SubGroup_DataChanged;
                }

                if (SubGroupStart != null)
                {
                    SubGroupStart.AsyncWriteComplete += OPCGroupStart_AsyncWriteComplete;
                }
                if (SubGroupRequest != null)
                {
                    SubGroupRequest.AsyncWriteComplete += OPCGroupRequest_AsyncWriteComplete;
                }

                startRequestONdd = new Dountdown(90);
                startOFFdd = new Dountdown(90);
                RequestOFFdd = new Dountdown(90);
                startRequestONdd.TimeElapsedComplete += startRequestONdd_TimeElapsedComplete;
                startOFFdd.TimeElapsedComplete += startOFFdd_TimeElapsedComplete;
                RequestOFFdd.TimeElapsedComplete += RequestOFFdd_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                // Unlike the first constructor, this log call passes no group name.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW);
                throw;
            }
        }

        #endregion 构造函数

        #region 方法

        /// <summary>
        /// PLC与PC之间通讯时的方法：对item值进行处理、它与枚举一一对应.
        /// </summary>
        public void DeviceAction()
        {
            try
            {
                // Four is the number of handshake items. If the group is missing or its list is
                // shorter, the action ends at once with "1" and no run starts.
                if (Group != null && Group.ListItems != null && Group.ListItems.Count >= 4)
                {
                    // Start is the last value reported by the PLC; if it is already true, a run is
                    // in progress and only a log line is written, so repeated calls do not stack
                    // writes.
                    if (!Start)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + "=>Run");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);

                        // isRunning is set before the write so that the Start falling edge that
                        // ends this run can report completion.
                        isRunning = true;

                        // The 100 ms pause delays the first write and blocks the calling thread.
                        Thread.Sleep(100);
                        // Sets Start and Request to 1 in one write on the main group; if a write
                        // is already outstanding, this becomes the pending write instead.
                        ItemWrite(WriteEnum.StartRequestON);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + "=>is Run........");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                    }
                }
                else
                {
                    if (DeviceActionComplete != null)
                    {
                        DeviceActionComplete("1");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        /// <summary>
        /// Runs when a StartRequestON write got no completion in time. The gate is forced open so
        /// that ItemWrite does not merely park the retry as pending; the write is then issued
        /// again, which restarts this countdown.
        /// </summary>
        void startRequestONdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("Write Start、Request ON  发生错误，可能超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                isWriteComplete = true;
                ItemWrite(WriteEnum.StartRequestON);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        /// <summary>
        /// Same timeout retry for RequestOFF; unlike the failure path in its completion handler, it
        /// does not check isRunning.
        /// </summary>
        void RequestOFFdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("Write RequestOFF  发生错误，可能超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                isWriteComplete = true;
                ItemWrite(WriteEnum.RequestOFF);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        /// <summary>
        /// Same timeout retry for StartOFF, also issued whether or not a run is active.
        /// </summary>
        void startOFFdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("Write startOFF  发生错误，可能超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                isWriteComplete = true;
                ItemWrite(WriteEnum.StartOFF);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        /// <summary>
        /// Completion for writes on the main group, which only StartRequestON uses. A write counts
        /// as successful when no returned item has ResultID false, so an empty result array also
        /// counts as success.
        /// </summary>
        void OPCGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The countdown is stopped first, so its elapse handler cannot issue a second copy
                // of a write that has already completed.
                startRequestONdd.Stop();

                isWriteComplete = true;
                if (ItemValues.Where(e => e.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Start、Request ON Complete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                    // A write queued while this one was outstanding is issued only now, after
                    // success.
                    WritePending();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Start、Request ON Failed");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                    // On failure, StartRequestON is retried at once whether or not a run is
                    // active; any pending write keeps waiting for a later success.
                    ItemWrite(WriteEnum.StartRequestON);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        void OPCGroupStart_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                startOFFdd.Stop();

                isWriteComplete = true;
                // Uses the same success rule as the main group: no item may report ResultID false.
                if (ItemValues.Where(e => e.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Start OFF Complete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                    WritePending();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Start OFF Failed");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                    // A failed StartOFF is retried only during a run; otherwise the gate is left
                    // open and any pending write stays stored.
                    if (isRunning)
                    {
                        ItemWrite(WriteEnum.StartOFF);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        void OPCGroupRequest_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                RequestOFFdd.Stop();

                isWriteComplete = true;
                if (ItemValues.Where(e => e.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Request OFF Complete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                    WritePending();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Request OFF Failed");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                    // A failed RequestOFF is retried only during a run; otherwise nothing further
                    // is written.
                    if (isRunning)
                    {
                        ItemWrite(WriteEnum.RequestOFF);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }


        /// <summary>
        /// 订阅设备小组数据改变事件：给item节点值赋值；与PLC之间的同步
        /// </summary>
        /// <param name="ItemValues">数据源</param>
        /// <param name="requestHandle"></param>
        void SubGroup_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Each reported item is handled on its own. An item with ResultID false is only
                // logged by its client handle, and handles other than the four handshake ones are
                // ignored.
                for (int i = 0; i < ItemValues.Length; i++)
                {
                    if (ItemValues[i].ResultID == true)
                    {
                        switch (ItemValues[i].ClientHandle)
                        {
                            case (int)ItemEnum.Start:
                                // Assigning through the property runs the change handler before
                                // this log line, so a Start falling edge reports completion before
                                // the value change is logged.
                                Start = ItemValues[i].BooleanValue;
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("{0}=>Start 值改变为：{1}", Group.Name, ItemValues[i].BooleanValue));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                                break;
                            case (int)ItemEnum.Request:
                                Request = ItemValues[i].BooleanValue;
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("{0}=>Request 值改变为：{1}", Group.Name, ItemValues[i].BooleanValue));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                                break;
                            case (int)ItemEnum.Receive:
                                // Setting Receive or Complete may issue RequestOFF or StartOFF
                                // from inside this callback, including the 100 ms pause in
                                // PLCPointChange.
                                Receive = ItemValues[i].BooleanValue;
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("{0}=>Receive 值改变为：{1}", Group.Name, ItemValues[i].BooleanValue));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                                break;
                            case (int)ItemEnum.Complete:
                                Complete = ItemValues[i].BooleanValue;
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("{0}=>Complete 值改变为：{1}", Group.Name, ItemValues[i].BooleanValue));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                                break;
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}值改变时有异常", ItemValues[i].ClientHandle));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        /// <summary>
        /// Issues one of the three writes on a new task so the caller does not wait for AsyncWrite.
        /// The gate is closed before the task starts, so a call made right after this one already
        /// finds it closed and is stored as pending.
        /// </summary>
        private void ItemWrite(WriteEnum writeEnum)
        {
            try
            {
                // isWriteComplete is the single-write gate shared by all three write kinds: while
                // one write is in flight, any other ItemWrite call is kept and issued once that
                // write completes successfully.
                if (!isWriteComplete)
                {
                    pendingWrite = writeEnum;
                    return;
                }
                isWriteComplete = false;
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + string.Format("=>Write {0} 开始", writeEnum));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);

                        // The gate is closed again inside the task. It stays closed until a
                        // completion handler, a countdown elapse or the exception path below opens
                        // it.
                        isWriteComplete = false;
                        switch (writeEnum)
                        {
                            case WriteEnum.StartRequestON:
                                // The countdown starts before AsyncWrite, so a write whose
                                // completion never arrives is still retried when it elapses.
                                startRequestONdd.Start();
                                // Picks the Start and Request items of the server-side main group
                                // and sets both to "1"; Receive and Complete are not part of the
                                // write, and the group's TransactionID goes along as the request
                                // handle.
                                Item[] items = SubGroup.DeviceGroup.ListItems.Where(c => c.ClientHandle == (int)ItemEnum.Start || c.ClientHandle == (int)ItemEnum.Request).ToArray();
                                items.ToList().ForEach(v => v.Value = "1");
                                SubGroup.AsyncWrite(items, Group.TransactionID);
                                break;
                            case WriteEnum.StartOFF:
                                startOFFdd.Start();
                                // Every item in the Start-only group is set to "0"; as built by
                                // the constructors, that is at most the one Start item.
                                SubGroupStart.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                                SubGroupStart.AsyncWrite(SubGroupStart.DeviceGroup.ListItems.ToArray(), GroupStart.TransactionID);
                                break;
                            case WriteEnum.RequestOFF:
                                RequestOFFdd.Start();
                                SubGroupRequest.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                                SubGroupRequest.AsyncWrite(SubGroupRequest.DeviceGroup.ListItems.ToArray(), GroupRequest.TransactionID);
                                break;
                            // No write or countdown is started for any other value, so the gate is
                            // reopened at once.
                            default:
                                isWriteComplete = true;
                                break;
                        }

                        // This "end" entry marks the return of the AsyncWrite call, not the
                        // completion of the write; completion arrives later through the group's
                        // AsyncWriteComplete handler.
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + string.Format("=>Write {0} 结束", writeEnum));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);

                    }
                    catch (Exception ex)
                    {
                        // On an exception the gate is reopened so later writes are not blocked;
                        // the failed write itself is not queued again here.
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + string.Format("=>Write {0} 发生错误，可能超时", writeEnum));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                        isWriteComplete = true;
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        /// <summary>
        /// PC请求开始的信号
        /// </summary>
        /// <param name="ItemName"></param>
        /// <param name="value"></param>
        private void PCStartPointChange(string ItemName, bool value)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(Group.Name + string.Format("=>{0} {1} Compete", ItemName, value));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);

                // Only the falling edge acts. Start going to false during a run clears isRunning
                // first, so a second falling edge cannot report again, and then raises
                // DeviceActionComplete with "0"; a rising edge is only logged.
                if (!value)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + string.Format("=>is Run {0}", isRunning));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);
                    if (isRunning)
                    {
                        isRunning = false;
                        if (DeviceActionComplete != null)
                        {
                            DeviceActionComplete("0");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        /// <summary>
        /// PC允许进料的信号
        /// </summary>
        /// <param name="ItemName"></param>
        /// <param name="value"></param>
        private void PCRequestPointChange(string ItemName, bool value)
        {
            try
            {
                // Request changes are only logged; no write depends on them.
                arrLog = new ArrayList();
                arrLog.Add(Group.Name + string.Format("=>{0} {1} Compete", ItemName, value));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        /// <summary>
        /// PLC震动腔上料是否完成
        /// </summary>
        /// <param name="ItemName"></param>
        /// <param name="value"></param>
        private void PLCPointChange(string ItemName, bool value)
        {
            try
            {
                // Both PLC signals true means the PLC received and completed the feed, so after a
                // 100 ms pause the PC clears Request. For example, Receive true and then Complete
                // true issues RequestOFF on the second change; the first change, with Complete
                // still false, matches neither branch.
                if (Receive && Complete)
                {
                    Thread.Sleep(100);
                    ItemWrite(WriteEnum.RequestOFF);
                }
                else if (!Receive && !Complete)
                {
                    RequestOFFJudge();
                }

                arrLog = new ArrayList();
                arrLog.Add(Group.Name + string.Format("=>{0} {1} Compete", ItemName, value));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);

                arrLog = new ArrayList();
                // This snapshot already includes the flag the caller just set, but a write started
                // above may not have completed yet.
                arrLog.Add(Group.Name + string.Format("=>Start{0}, Request:{1}, Receive:{2}, Complete:{3}", Start, Request, Receive, Complete));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.NDBL, Group.Name);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        /// <summary>
        /// PLC震动腔上料是否完成后判断是否允许进料置0
        /// </summary>
        private void RequestOFFJudge()
        {
            try
            {
                // The both-false check is repeated here, so StartOFF is written only in that state
                // whoever calls this method.
                if (!Receive && !Complete)
                {
                    ItemWrite(WriteEnum.StartOFF);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NDBW, Group.Name);
            }
        }

        public void Refresh()
        {

        }

        /// <summary>
        /// Disposing unhooks the groups' events and resets the local flags through the setters,
        /// which run their change handlers. Nothing is written to the PLC; the countdowns are stopped.
        /// </summary>
        public void Dispose()
        {
            if (SubGroup != null)
            {
                SubGroup.AsyncWriteComplete -= OPCGroup_AsyncWriteComplete;
                SubGroup.DataChanged -= SubGroup_DataChanged;
            }
            if (SubGroupStart != null)
            {
                SubGroupStart.AsyncWriteComplete -= OPCGroupStart_AsyncWriteComplete;
            }
            if (SubGroupRequest != null)
            {
                SubGroupRequest.AsyncWriteComplete -= OPCGroupRequest_AsyncWriteComplete;
            }
            // The gate is reopened and the waiting write dropped, and the handlers were removed
            // first, so later completions no longer reach this object.
            isWriteComplete = true;
            pendingWrite = null;
            // During a run isRunning is still true at this point, so setting Start false raises
            // DeviceActionComplete with "0" through PCStartPointChange; Receive and Complete keep
            // their values.
            Start = false;
            Request = false;
            isRunning = false;
            // Stopping the countdowns keeps their elapse handlers from re-issuing writes after
            // disposal.
            startRequestONdd.Stop();
            startOFFdd.Stop();
            RequestOFFdd.Stop();
        }
        #endregion 方法

        /// <summary>
        /// Write kinds used by ItemWrite: StartRequestON sets Start and Request to 1 on the main
        /// group, StartOFF sets the Start-only group to 0, and RequestOFF sets the Request-only
        /// group to 0; each kind has its own countdown and completion handler.
        /// </summary>
        private enum WriteEnum
        {
            StartRequestON = 0,
            StartOFF = 1,
            RequestOFF = 2,
        }
    }
}
