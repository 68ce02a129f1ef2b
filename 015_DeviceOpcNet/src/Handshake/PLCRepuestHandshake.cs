/*
 * Runs one side of a PLC handshake over an OPC group. A data-change subscription pushes the Start
 * and Request bits into properties, and each time both become on, DeviceActionComplete is raised
 * on a background worker. ReceiveON and ReceiveOFF write 1 or 0 to the Receive and Complete items
 * on a task and start a countdown. The asynchronous write-complete callback tells ON from OFF by
 * the request handle: TransactionID + 1 means ON and TransactionID means OFF. A failed write, or a
 * countdown that elapses, reopens the matching guard flag and sends the same write again, while
 * GetRequestOFF and GetStartOFF report a falling edge at once or defer it to the property setter.
 */
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork;
using static DeviceService.NetWork.ReceiveEvent;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceOpcNet.Handshake
{
    /// <summary>
    /// 响应请求握手类
    /// 给抓头用的程序
    /// </summary>
    public class PLCRepuestHandshake: IPLCRepuestHandshake, IDisposable
    {
        /// <summary>
        /// Scratch list for log lines. Every logging step assigns a new list to it instead of
        /// clearing it, and the task bodies, callbacks and setters all share this one field.
        /// </summary>
        private ArrayList arrLog = new ArrayList();

        /// <summary>
        /// Receive ON 写入超时重发计时器
        /// </summary>
        private Dountdown ReceiveONdd;

        /// <summary>
        /// Receive OFF 写入超时重发计时器
        /// </summary>
        private Dountdown ReceiveOFFdd;

        /// <summary>
        /// Guard for ReceiveON: true means no ON write is pending. ReceiveON clears it. A
        /// write-complete with the ON handle, the ON countdown, a write exception, a null handle or
        /// Dispose set it back.
        /// </summary>
        bool isReceiveON = true;

        /// <summary>
        /// Guard for ReceiveOFF with the same rules as isReceiveON, but for the OFF handle and the
        /// OFF countdown.
        /// </summary>
        bool isReceiveOFF = true;

        /// <summary>
        /// Raised with "0" on a background worker from the HandshakeChange setter, once each time
        /// Start and Request become on together.
        /// </summary>
        public event DeviceActionEventArgs DeviceActionComplete;//触发动作完成

        /// <summary>
        /// Raised with "0" by GetRequestOFF if Request is already off. Otherwise the Request setter
        /// raises it on the next falling edge.
        /// </summary>
        public event DeviceActionEventArgs RequestOFFComplete;//Request下降沿完成事件

        /// <summary>
        /// Raised with "0" by GetStartOFF if Start is already off. Otherwise the Start setter
        /// raises it on the next falling edge.
        /// </summary>
        public event DeviceActionEventArgs StartOFFComplete;//Start下降沿完成事件

        /// <summary>
        /// Raised with "0" when a write with the ON handle completes and no item reports a bad
        /// ResultID.
        /// </summary>
        public event DeviceActionEventArgs ReceiveONComplete;//Receive上升沿完成事件

        /// <summary>
        /// Raised with "0" when a write with any other non-null handle completes and no item
        /// reports a bad ResultID.
        /// </summary>
        public event DeviceActionEventArgs ReceiveOFFComplete;//Receive下降沿完成事件

        /// <summary>
        /// Supplies the name used in every log line and the TransactionID that becomes the write
        /// request handle.
        /// </summary>
        private Group<Item> Group;//Plc中由Ｓｃａｄａ创建的Ｉｔｅｍ组

        /// <summary>
        /// Supplies the items to write through DeviceGroup.ListItems and performs the writes and
        /// refreshes. It is null if CreateGroup returned null, and then no write-complete handler
        /// is attached.
        /// </summary>
        private IOPCGroup OPCGroup;//由应用端创建操作Ｉｔｅｍ的组


        /// <summary>
        /// Finds the group by name among the channel's items and asks the server for a group on
        /// that channel. DataChangeEventHandler is passed as the data-change callback, and both
        /// retry countdowns are then created.
        /// </summary>
        public PLCRepuestHandshake(IOPCServer OPCServer, Channel<Group<Item>> Channel, string GroupName)
        {
            try
            {
                // FirstOrDefault gives null when no group in the channel has this name.
                Group = Channel.ListItems.Where(n => n.Name == GroupName).FirstOrDefault();

                // DataChangeEventHandler is the only path by which Start and Request change from
                // the PLC side.
                OPCGroup = OPCServer.CreateGroup(Channel, GroupName, DataChangeEventHandler);
                if (OPCGroup != null)
                {
                    OPCGroup.AsyncWriteComplete += OPCGroup_AsyncWriteComplete;
                }

                // Both countdowns are built with 90. When one elapses, its handler reopens the
                // guard and resends the matching write.
                ReceiveONdd = new Dountdown(90);
                ReceiveONdd.TimeElapsedComplete += ReceiveONdd_TimeElapsedComplete;

                ReceiveOFFdd = new Dountdown(90);
                ReceiveOFFdd.TimeElapsedComplete += ReceiveOFFdd_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                // A failure here is only logged. The object is still constructed, and any field
                // assigned after the failing step keeps its default.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG, Group.Name);//BUG日志表示出现故障
            }
        }

        /// <summary>
        /// Backing fields for Start and Request. HandshakeChange reads these directly to decide
        /// whether both bits are on.
        /// </summary>
        bool _Start = false;

        bool _Request = false;

        /// <summary>
        /// True only while Start and Request were last seen on together. It lets HandshakeChange
        /// raise DeviceActionComplete once per rise, not on every change.
        /// </summary>
        bool _HandshakeChange = false;

        /// <summary>
        /// Set by GetRequestOFF while Request is still on, so the Request setter delivers
        /// RequestOFFComplete on the following falling edge and then clears it.
        /// </summary>
        bool RequestOFFBack = false;

        /// <summary>
        /// Set by GetStartOFF while Start is still on, so the Start setter delivers
        /// StartOFFComplete on the following falling edge and then clears it.
        /// </summary>
        bool StartOFFBack = false;


        /// <summary>
        /// Works like the other constructor but receives the group itself. The group is assigned
        /// before the try, so the catch can log its name.
        /// </summary>
        public PLCRepuestHandshake(IOPCServer OPCServer, Group<Item> Group)
        {
            this.Group = Group;
            try
            {
                // This CreateGroup overload takes the group instead of a channel and a group name.
                OPCGroup = OPCServer.CreateGroup(Group, DataChangeEventHandler);
                if (OPCGroup != null)
                {
                    OPCGroup.AsyncWriteComplete += OPCGroup_AsyncWriteComplete;
                }

                ReceiveONdd = new Dountdown(90);
                ReceiveONdd.TimeElapsedComplete += ReceiveONdd_TimeElapsedComplete;

                ReceiveOFFdd = new Dountdown(90);
                ReceiveOFFdd.TimeElapsedComplete += ReceiveOFFdd_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG, Group.Name);//BUG日志表示出现故障
            }
        }

        /// <summary>
        /// 收料接收ON
        /// </summary>
        public void ReceiveON()
        {
            try
            {
                // Allows one ON write at a time. While a write is pending, extra calls return
                // without doing anything.
                if (!isReceiveON)
                {
                    return;
                }
                // Cleared before the task is created, so a second call made before the task runs
                // is already rejected.
                isReceiveON = false;

                Task Tsk;
                Action TskRun = new Action(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + string.Format("=>Write {0} 开始", "Receive Complete ON"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志

                        isReceiveON = false;

                        // The countdown starts before the write. If no write-complete stops it
                        // first, its handler reopens the guard and calls ReceiveON again.
                        ReceiveONdd.Start();//有Ｏｎ操作时开启计时器

                        //注意要发送数据的ClientHandle的值
                        Item[] items = OPCGroup.DeviceGroup.ListItems.Where(c => c.ClientHandle == (int)HandshakeItem.Receive || c.ClientHandle == (int)HandshakeItem.Complete).ToArray();
                        // Both the Receive and the Complete items get "1", so a single
                        // asynchronous write raises both signals.
                        items.ToList().ForEach(v => v.Value = "1");

                        // Handle TransactionID + 1 marks this as the ON write.
                        // OPCGroup_AsyncWriteComplete compares against this value to pick the ON
                        // branch.
                        OPCGroup.AsyncWrite(items, Group.TransactionID + 1);
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + string.Format("=>Write {0} 结束", "Receive Complete ON"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    }
                    catch (Exception ex)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + string.Format("=>Write {0} 发生错误，可能超时", "Receive Complete ON"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志

                        // Reopening the guard after an exception lets a later call, or the
                        // countdown, try the write again.
                        isReceiveON = true;
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG);//BUG日志表示出现故障
                    }
                });
                // The write runs on a new task, so the caller returns at once. The result comes
                // back only through OPCGroup_AsyncWriteComplete.
                Tsk = new Task(TskRun);
                Tsk.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG, Group.Name);//BUG日志表示出现故障
            }
        }

        /// <summary>
        /// 收料接收OFF
        /// </summary>
        public void ReceiveOFF()
        {
            try
            {
                // Allows one OFF write at a time, in the same way as the ON guard.
                if (!isReceiveOFF)
                {
                    return;
                }
                isReceiveOFF = false;

                Task Tsk;
                Action TskRun = new Action(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + string.Format("=>Write {0} 开始", "Receive Complete OFF"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志

                        isReceiveOFF = false;

                        ReceiveOFFdd.Start();//有Ｏｆｆ操作时开启计时器

                        //注意要发送数据的ClientHandle的值
                        Item[] items = OPCGroup.DeviceGroup.ListItems.Where(c => c.ClientHandle == (int)HandshakeItem.Receive || c.ClientHandle == (int)HandshakeItem.Complete).ToArray();
                        // Both items get "0", so one write drops Receive and Complete together.
                        items.ToList().ForEach(v => v.Value = "0");

                        // Handle TransactionID without the + 1 marks the OFF write. The callback
                        // treats any non-null handle other than TransactionID + 1 as OFF.
                        OPCGroup.AsyncWrite(items, Group.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + string.Format("=>Write {0} 结束", "Receive Complete OFF"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    }
                    catch (Exception ex)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(Group.Name + string.Format("=>Write {0} 发生错误，可能超时", "Receive Complete OFF"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志

                        // Reopens the OFF guard so a later call or the countdown can retry.
                        isReceiveOFF = true;
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG);//BUG日志表示出现故障
                    }
                });
                Tsk = new Task(TskRun);
                Tsk.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG, Group.Name);//BUG日志表示出现故障
            }
        }

        /// <summary>
        /// Handles the result of both kinds of write. The outcome is success or failure, and the
        /// kind of write is ON, OFF or unknown when the handle is null.
        /// </summary>
        private void OPCGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Counts the items whose ResultID is false. A count of zero, including an empty
                // array, is treated as success.
                if (ItemValues.Where(e => !e.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Receive、Complete Complete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志

                    if (requestHandle != null)
                    {
                        // The handle arrives as an object, so it is compared as a string. For
                        // example, with TransactionID 5 the ON write sent 6 and matches "6", while
                        // the OFF write's 5 falls to the else branch.
                        if (requestHandle.ToString() == (Group.TransactionID + 1).ToString())
                        {
                            // On success the countdown is stopped first, so it cannot resend a
                            // write that already succeeded.
                            ReceiveONdd.Stop();
                            isReceiveON = true;

                            if (ReceiveONComplete != null)
                            {
                                ReceiveONComplete("0");
                            }
                        }
                        else
                        {
                            ReceiveOFFdd.Stop();
                            isReceiveOFF = true;

                            if (ReceiveOFFComplete != null)
                            {
                                ReceiveOFFComplete("0");
                            }
                        }
                    }
                    else
                    {
                        // A completion without a handle cannot be matched to ON or OFF. Both
                        // guards reopen, neither countdown is stopped and no event fires.
                        isReceiveON = true;
                        isReceiveOFF = true;
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Receive、Complete  Failed");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    if (requestHandle != null)
                    {
                        // Same ON/OFF test as on success, but this branch retries instead of
                        // raising an event.
                        if (requestHandle.ToString() == (Group.TransactionID + 1).ToString())
                        {
                            ReceiveONdd.Stop();
                            isReceiveON = true;
                            // The guard is reopened just before this call because ReceiveON
                            // returns at once while it is false.
                            ReceiveON();
                        }
                        else
                        {
                            ReceiveOFFdd.Stop();
                            isReceiveOFF = true;
                            // Same retry pattern for OFF: stop, reopen the guard, then send the
                            // write again.
                            ReceiveOFF();
                        }
                    }
                    else
                    {
                        isReceiveON = true;
                        isReceiveOFF = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG, Group.Name);//BUG日志表示出现故障
            }
        }

        /// <summary>
        /// Runs when the OFF countdown elapses before a write-complete stopped it. It reopens the
        /// guard that ReceiveOFF checks, then resends.
        /// </summary>
        private void ReceiveOFFdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                isReceiveOFF = true;
                ReceiveOFF();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG, Group.Name);//BUG日志表示出现故障
            }
        }

        /// <summary>
        /// Runs when the ON countdown elapses before a write-complete stopped it. It reopens the
        /// guard that ReceiveON checks, then resends.
        /// </summary>
        private void ReceiveONdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                isReceiveON = true;
                ReceiveON();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG, Group.Name);//BUG日志表示出现故障
            }
        }

        /// <summary>
        /// Subscription改变时调用
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Items whose ResultID is false are logged by client handle only. Their value
                    // is not applied to Start or Request.
                    if (values[i].ResultID)
                    {
                        // Only the Start and Request handles are acted on. Every other client
                        // handle in the batch is ignored.
                        switch (values[i].ClientHandle)
                        {
                            case (int)HandshakeItem.Start:
                                // Assigning the property, not the field, runs the edge logging,
                                // any deferred Start-OFF report and the HandshakeChange check.
                                Start = values[i].BooleanValue;
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("{0}=>Start 值改变为：{1}", Group.Name, values[i].BooleanValue.ToString()));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                                break;
                            case (int)HandshakeItem.Request:
                                // Assigning through the property runs the edge logging, any
                                // deferred Request-OFF report and the HandshakeChange check.
                                Request = values[i].BooleanValue;
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("{0}=>Request 值改变为：{1}", Group.Name, values[i].BooleanValue.ToString()));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                                break;
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}值改变时有异常", values[i].ClientHandle));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG, Group.Name);//BUG日志表示出现故障
            }
        }

        /// <summary>
        /// 收料起始信号
        /// </summary>
        public bool Start
        {
            get
            {
                return _Start;
            }
            set
            {
                // Only a real change does anything, so repeated data-change reports of the same
                // level stay silent.
                if (_Start != value)
                {
                    _Start = value;
                    if (value)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Start ON",Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Start OFF", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    }

                    // A Start-OFF report deferred by GetStartOFF is delivered on this falling
                    // edge. The flag is cleared even when no handler is attached.
                    if (StartOFFBack && !value)
                    {
                        StartOFFBack = false;
                        if (StartOFFComplete != null)
                        {
                            StartOFFComplete("0");

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("{0}=>Start OFF Complete", Group.Name));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                        }
                    }

                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0}=>Start 属性值改变为：{1}", Group.Name, value));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志

                    // Passes the new level on. HandshakeChange acts only if the level differs from
                    // its own state, then decides from both bits.
                    HandshakeChange = value;
                }
            }
        }

        /// <summary>
        /// 收料请求信号
        /// </summary>
        public bool Request
        {
            get
            {
                return _Request;
            }
            set
            {
                // Only a real change does anything, so duplicate reports of the same Request level
                // are ignored.
                if (_Request != value)
                {
                    _Request = value;
                    if (value)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Request ON", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Request OFF", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    }
                    // A Request-OFF report deferred by GetRequestOFF is delivered on this falling
                    // edge. The flag is cleared even without a handler.
                    if (RequestOFFBack && !value)
                    {
                        RequestOFFBack = false;
                        if (RequestOFFComplete != null)
                        {
                            RequestOFFComplete("0");

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("{0}=>Request OFF Complete", Group.Name));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                        }
                    }

                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0}=>Request 属性值改变为：{1}", Group.Name, value));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志

                    HandshakeChange = value;
                }
            }
        }

        /// <summary>
        /// 握手信号改变时，告诉主控程序信号改变
        /// </summary>
        bool HandshakeChange
        {
            get
            {
                return _HandshakeChange;
            }
            set
            {
                // Example: Start turns on while Request is off, so the state stays false. Request
                // then turns on, both bits are on, the state becomes true and DeviceActionComplete
                // fires. Either bit dropping later resets the state to false, so the next time
                // both are on the event fires again.
                if (_HandshakeChange != value)
                {
                    if (_Start && _Request)
                    {
                        _HandshakeChange = true;
                        if (DeviceActionComplete != null)
                        {
                            // The handler runs on a BackgroundWorker so the data-change callback
                            // does not wait for it. Exceptions thrown by the handler are logged
                            // inside DoWork.
                            BackgroundWorker worker;
                            using (worker = new BackgroundWorker())
                            {
                                worker.DoWork += delegate (object send, DoWorkEventArgs args)
                                {
                                    try
                                    {
                                        DeviceActionComplete("0");
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG);//BUG日志表示出现故障
                                    }
                                };
                                worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                                {
                                    worker.Dispose();
                                };
                                worker.RunWorkerAsync();
                            }
                        }
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Start Request 同时 ON Complete", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    }
                    else if (!_Start && !_Request)
                    {
                        // When both bits are off the state resets and a log entry is written, but
                        // no event fires.
                        _HandshakeChange = false;

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Start Request 同时 OFF Complete", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                    }
                    else
                    {
                        // When one bit is on and the other off, the state is false, with no log
                        // entry and no event.
                        _HandshakeChange = false;
                    }
                }
            }
        }

        /// <summary>
        /// 主控程序收到Request下降沿后告诉物料系统
        /// </summary>
        public void GetRequestOFF()
        {
            // While Request is still on, the report is deferred to the Request setter's next
            // falling edge. If Request is already off, it is reported now and any earlier deferral
            // is cancelled.
            if (Request)
            {
                RequestOFFBack = true;
            }
            else
            {
                RequestOFFBack = false;
                if (RequestOFFComplete != null)
                {
                    RequestOFFComplete("0");

                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0}=>Request OFF Complete", Group.Name));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                }
            }
        }

        /// <summary>
        /// 主控程序收到Start下降沿后告诉物料系统
        /// </summary>
        public void GetStartOFF()
        {
            // While Start is still on, the report is deferred to the Start setter's next falling
            // edge. If Start is already off, it is reported now and any earlier deferral is
            // cancelled.
            if (Start)
            {
                StartOFFBack = true;
            }
            else
            {
                StartOFFBack = false;
                if (StartOFFComplete != null)
                {
                    StartOFFComplete("0");

                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0}=>Start OFF Complete", Group.Name));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                }
            }
        }

        #region 手动刷新 （手动刷新之后  相关的事件才会触发）
        /// <summary>
        /// 手动刷新 （手动刷新之后  相关的事件才会触发）
        /// </summary>
        public void Refresh()
        {
            try
            {
                // When no OPC group exists, nothing is refreshed and only a log line is written.
                if (OPCGroup != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>刷新");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志

                    OPCGroup.Refresh();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>OPCGroup 为空 不刷新");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ReadWrite, Group.Name);//动作、读取、写入日志
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BUG, Group.Name);//BUG日志表示出现故障
            }
        }
        #endregion

        #region
        /// <summary>
        /// 关闭物料系统  关闭后不掺混，物料程序不会响应
        /// </summary>
        public void Dispose()
        {
            // Dispose stops the timers, unhooks the timer and write-complete events, clears the
            // handshake state and reopens both write guards. It does not release the OPC group.
            if (ReceiveONdd != null)
            {
                // The handler is unhooked before Stop, so an elapse during shutdown does not send
                // a write.
                ReceiveONdd.TimeElapsedComplete -= ReceiveONdd_TimeElapsedComplete;
                ReceiveONdd.Stop();
            }
            if (ReceiveOFFdd != null)
            {
                ReceiveOFFdd.TimeElapsedComplete -= ReceiveOFFdd_TimeElapsedComplete;
                ReceiveOFFdd.Stop();
            }
            if (OPCGroup != null)
            {
                // Only the write-complete callback is removed here. The data-change callback given
                // to CreateGroup is not touched.
                OPCGroup.AsyncWriteComplete -= OPCGroup_AsyncWriteComplete;
            }
            _Start = false;
            _Request = false;
            _HandshakeChange = false;
            RequestOFFBack = false;
            StartOFFBack = false;
            // Reopening both guards lets ReceiveON and ReceiveOFF start a new write on this object
            // afterwards.
            isReceiveON = true;
            isReceiveOFF = true;
        }
        #endregion
    }


}
