/*
 * Drives one PLC handshake group. It watches the Start and Request bits that the device pushes
 * through the sub-group's data-change event, and answers by asynchronously writing the Receive
 * bits high or low. Values from SubGroup_DataChanged flow into the Start and Request setters,
 * which log the change, settle any Start or Request OFF wait armed by GetStartOFF or
 * GetRequestOFF, and feed HandshakeChange, which raises DeviceActionComplete once both bits are
 * on. ReceiveON and ReceiveOFF each have a busy flag and a 90-second countdown;
 * OPCGroup_AsyncWriteComplete tells the two writes apart by request handle, then either raises the
 * completion event or reissues the write. When a countdown expires its write is reissued, and
 * Dispose unhooks the handlers and resets the state.
 */
using System;
using System.Linq;
using DeviceServiceEx;
using DeviceServiceEx.NetWork;
using DeviceServiceEx.NetWork.ReceiveEvent;
using DeviceServiceEx.Handshake;
using DeviceServiceEx.Device;
using DeviceCommon.Log;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;

namespace NorteFen.Handshake
{
    public class PLCRepuestHandshake : IPLCRepuestHandshake, IDisposable
    {


        /// <summary>
        /// Each event below is raised with the argument "0". DeviceActionComplete is raised on a
        /// background worker; the others are raised on the thread that delivered the write result
        /// or data change, or on the thread that called a Get method.
        /// </summary>
        public event DeviceActionEventArgs DeviceActionComplete;
        public event DeviceActionEventArgs RequestOFFComplete;
        public event DeviceActionEventArgs StartOFFComplete;
        public event DeviceActionEventArgs ReceiveONComplete;
        public event DeviceActionEventArgs ReceiveOFFComplete;

        /// <summary>
        /// Countdowns started by each Receive write. If one elapses before its write is confirmed,
        /// its handler reissues that write.
        /// </summary>
        Dountdown ReceiveONdd;
        Dountdown ReceiveOFFdd;
        /// <summary>
        /// Scratch list for log lines. Each logging step replaces it with a new ArrayList holding
        /// one message and passes it to WriteReadmeLog.
        /// </summary>
        ArrayList arrLog = new ArrayList();

        /// <summary>
        /// Device group definition. Its Name labels every log line, and its TransactionID is the
        /// base for both write request handles.
        /// </summary>
        Group<Item> Group;
        /// <summary>
        /// 握手组
        /// </summary>
        private ISubGroup SubGroup;

        /// <summary>
        /// Busy flags, false while a Receive ON or OFF write is outstanding so that a second call
        /// returns at once. They start true so the first call goes through.
        /// </summary>
        private bool isReceiveON = true, isReceiveOFF = true;

        public PLCRepuestHandshake(ISubServer SubServer, Channel<Group<Item>> Channel, string GroupName)
        {
            try
            {

                // FirstOrDefault leaves Group null when no group in the channel has the name
                // GroupName.
                Group = Channel.ListItems.Where(n => n.Name == GroupName).FirstOrDefault();
                SubGroup = SubServer.CreateGroup(Channel, GroupName);
                // Handlers are attached only when a sub-group was created. Without one, no data
                // changes or write results reach this object.
                if (SubGroup != null)
                {
                    SubGroup.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(OPCGroup_AsyncWriteComplete);
                    SubGroup.DataChanged += new DataChangedEventHandler(SubGroup_DataChanged);
                }

                // Both countdowns are created here but not started; Start is called only when a
                // Receive write begins.
                ReceiveONdd = new Dountdown(90);//设置等待时间（秒）
                ReceiveONdd.TimeElapsedComplete += new DountdownEventArgs(ReceiveONdd_TimeElapsedComplete);//绑定时间到的时候的事件

                ReceiveOFFdd = new Dountdown(90);//设置等待时间（秒）
                ReceiveOFFdd.TimeElapsedComplete += new DountdownEventArgs(ReceiveOFFdd_TimeElapsedComplete);//绑定时间到的时候的事件


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, Group.Name);
            }
        }

        public PLCRepuestHandshake(ISubServer SubServer, Group<Item> Group)
        {
            // Group is assigned before the try so the catch can log its name.
            this.Group = Group;
            try
            {
                SubGroup = SubServer.CreateGroup(Group);
                if (SubGroup != null)
                {
                    SubGroup.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(OPCGroup_AsyncWriteComplete);
                    SubGroup.DataChanged += new DataChangedEventHandler(SubGroup_DataChanged);
                }

                ReceiveONdd = new Dountdown(90);//设置等待时间（秒）
                ReceiveONdd.TimeElapsedComplete += new DountdownEventArgs(ReceiveONdd_TimeElapsedComplete);//绑定时间到的时候的事件

                ReceiveOFFdd = new Dountdown(90);//设置等待时间（秒）
                ReceiveOFFdd.TimeElapsedComplete += new DountdownEventArgs(ReceiveOFFdd_TimeElapsedComplete);//绑定时间到的时候的事件

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, Group.Name);
            }
        }

        /// <summary>
        /// 写ReceiveON
        /// </summary>
        public void ReceiveON()
        {
            Task t;
            try
            {
                // Returns without writing while an earlier ON write has not yet completed, failed
                // or timed out.
                if (!isReceiveON)
                {
                    return;
                }
                // Cleared on the caller's thread before the task runs, so a second call that
                // arrives before the task starts is also refused.
                isReceiveON = false;
                t = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add(Group.Name + string.Format("=>Write {0} 开始", "Receive Complete ON"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);

                            isReceiveON = false;
                            // Started before the write so that a result that never arrives still
                            // leads to a retry through ReceiveONdd_TimeElapsedComplete once the
                            // countdown ends.
                            ReceiveONdd.Start();//如果超时，则执行整个

                            // Both the ReceiveON and the ReceiveOFF items are selected and both
                            // are set to "1", so one ON write raises the two bits together.
                            Item[] arr = SubGroup.DeviceGroup.ListItems.Where(c => c.ClientHandle == (int)HandshakeValue.ReceiveON || c.ClientHandle == (int)HandshakeValue.ReceiveOFF).ToArray();
                            arr.ToList().ForEach(v => v.Value = "1");
                            // The handle TransactionID + 1 marks this as the ON write. For
                            // TransactionID 100 the handle is 101, which is the value
                            // OPCGroup_AsyncWriteComplete compares against.
                            SubGroup.AsyncWrite(arr.ToArray(), Group.TransactionID + 1);

                            arrLog = new ArrayList();
                            arrLog.Add(Group.Name + string.Format("=>Write {0} 结束", "Receive Complete ON"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                        }
                        catch (Exception ex)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add(Group.Name + string.Format("=>Write {0} 发生错误，可能超时", "Receive Complete ON"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                            // Reopening the flag after an exception lets the next call, or the
                            // countdown's retry, write again.
                            isReceiveON = true;
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }
                    } );
                // The write runs on a thread-pool thread, so ReceiveON returns before the write is
                // sent.
                t.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, Group.Name);
            }
        }
        /// <summary>
        /// 写ReceiveOFF
        /// </summary>
        public void ReceiveOFF()
        {
            Task t;
            try
            {
                // Returns without writing while an earlier OFF write is still outstanding.
                if (!isReceiveOFF)
                {
                    return;
                }
                isReceiveOFF = false;
                t = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add(Group.Name + string.Format("=>Write {0} 开始", "Receive Complete OFF"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);

                            isReceiveOFF = false;
                            // Started before the write so a missing result leads to a retry
                            // through ReceiveOFFdd_TimeElapsedComplete.
                            ReceiveOFFdd.Start();//如果超时，则执行整个

                            // Selects the same two items as ReceiveON, but here both are set to
                            // "0".
                            Item[] arr = SubGroup.DeviceGroup.ListItems.Where(c => c.ClientHandle == (int)HandshakeValue.ReceiveON || c.ClientHandle == (int)HandshakeValue.ReceiveOFF).ToArray();
                            arr.ToList().ForEach(v => v.Value = "0");
                            // The plain TransactionID serves as the OFF handle. For TransactionID
                            // 100 the handle is 100, one below the ON handle of 101.
                            SubGroup.AsyncWrite(arr.ToArray(), Group.TransactionID);

                            arrLog = new ArrayList();
                            arrLog.Add(Group.Name + string.Format("=>Write {0} 结束", "Receive Complete OFF"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                        }
                        catch (Exception ex)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add(Group.Name + string.Format("=>Write {0} 发生错误，可能超时", "Receive Complete OFF"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                            // Reopens the flag so a later call or the countdown can send the OFF
                            // write again.
                            isReceiveOFF = true;
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }
                    } );
                t.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, Group.Name);
            }
        }

        /// <summary>
        /// 异步写入完成后执行，判断是否写入成功，并通知事务完成服务
        /// </summary>
        private void OPCGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The write counts as a success when no returned item has ResultID false; an empty
                // array also counts as a success.
                if (ItemValues.Where(e => e.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Receive、Complete Complete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);

                    if (requestHandle != null)
                    {
                        // Handles are compared as strings. Only TransactionID + 1 identifies the
                        // ON write; any other non-null handle is treated as the OFF write.
                        if (requestHandle.ToString() == ( Group.TransactionID + 1 ).ToString())
                        {
                            // Stopping the countdown before reopening the flag keeps the timeout
                            // from reissuing a write that has already succeeded.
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
                        // A null handle cannot be matched to either write, so both flags are
                        // reopened, no completion event is raised and neither countdown is
                        // stopped.
                        isReceiveON = true;
                        isReceiveOFF = true;
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(Group.Name + "=>Write Receive、Complete  Failed");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);

                    if (requestHandle != null)
                    {
                        if (requestHandle.ToString() == ( Group.TransactionID + 1 ).ToString())
                        {
                            // On failure the flag is reopened and the same write is issued again
                            // at once, which restarts its countdown.
                            ReceiveONdd.Stop();
                            isReceiveON = true;
                            ReceiveON();
                        }
                        else
                        {
                            // Same retry for the OFF write: stop its countdown, reopen the flag,
                            // and write "0" again.
                            ReceiveOFFdd.Stop();
                            isReceiveOFF = true;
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, Group.Name);
            }
        }


        /// <summary>
        /// Runs when the OFF countdown ends. Forcing the flag open lets ReceiveOFF send the write
        /// again even though no result arrived.
        /// </summary>
        void ReceiveOFFdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                isReceiveOFF = true;
                ReceiveOFF();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, Group.Name);
            }
        }

        /// <summary>
        /// Runs when the ON countdown ends and reissues the ON write in the same way.
        /// </summary>
        void ReceiveONdd_TimeElapsedComplete(object ActionEventArgs)
        {
            try
            {
                isReceiveON = true;
                ReceiveON();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, Group.Name);
            }
        }

        /// <summary>
        /// Only items whose ResultID is true are applied. Start and Request go to their properties,
        /// other client handles are skipped, and failed items are logged by client handle.
        /// </summary>
        void SubGroup_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                for (int i = 0; i < ItemValues.Length; i++)
                {
                    if (ItemValues[i].ResultID)
                    {
                        switch (ItemValues[i].ClientHandle)
                        {
                            case (int)HandshakeValue.Start:
                                // Assigned through the property rather than the field, so the
                                // setter's change check, pending-OFF handling and HandshakeChange
                                // update all run.
                                Start = ItemValues[i].BooleanValue;
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("{0}=>Start 值改变为：{1}", Group.Name, ItemValues[i].BooleanValue.ToString()));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                                break;
                            case (int)HandshakeValue.Request:
                                Request = ItemValues[i].BooleanValue;
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("{0}=>Request 值改变为：{1}", Group.Name, ItemValues[i].BooleanValue.ToString()));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                                break;
                            default:
                                break;
                        }
                        
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}值改变时有异常", ItemValues[i].ClientHandle));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, Group.Name);
            }
        }

        #region 读写服务
        /// <summary>
        /// _HandshakeChange records whether Start and Request were last seen both on. The two Back
        /// flags record that a caller of GetStartOFF or GetRequestOFF is waiting for that bit to
        /// drop.
        /// </summary>
        private bool _Start = false, _Request = false, _HandshakeChange = false;
        private bool RequestOFFBack = false, StartOFFBack = false;

        public bool Start
        {
            get
            {
                return _Start;
            }
            set
            {
                // Only a real change is acted on, so repeated reports of the same value log
                // nothing and raise nothing.
                if (_Start != value)
                {
                    _Start = value;
                    if (value)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Start ON", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Start OFF", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                    }
                    // A wait armed by GetStartOFF is settled when Start falls to false. The flag
                    // is cleared even when no handler is attached, in which case nothing is
                    // raised.
                    if (StartOFFBack && !value)
                    {
                        StartOFFBack = false;
                        if (StartOFFComplete != null)
                        {
                            StartOFFComplete("0");
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("{0}=>Start OFF Complete", Group.Name));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                        }
                    }
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0}=>Start 值改变为：{1}", Group.Name, value));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                    // Passes the new Start value on to HandshakeChange, which ignores it unless it
                    // differs from the stored state and then reads both bits.
                    HandshakeChange = value;
                }
            }
        }
        public bool Request
        {
            get
            {
                return _Request;
            }
            set
            {
                if (_Request != value)
                {
                    _Request = value;
                    if (value)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Request ON", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Request OFF", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                    }
                    // Same pending-wait rule as for Start, here for a wait armed by GetRequestOFF.
                    if (RequestOFFBack && !value)
                    {
                        RequestOFFBack = false;
                        if (RequestOFFComplete != null)
                        {
                            RequestOFFComplete("0");
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("{0}=>Request OFF Complete", Group.Name));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                        }
                    }
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0}=>Request 值改变为：{1}", Group.Name, value));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                    // Passes the new Request value on to HandshakeChange, the same way the Start
                    // setter does.
                    HandshakeChange = value;
                }
            }
        }

        /// <summary>
        /// start request 状态监控
        /// </summary>
        private bool HandshakeChange
        {
            get
            {
                return _HandshakeChange;
            }
            set
            {
                if (_HandshakeChange != value)
                {
                    // Trace: Start turning on while Request is off stores false through the last
                    // branch. Request then turning on makes both on, stores true and raises
                    // DeviceActionComplete once. If Start then drops, false is stored again
                    // through the last branch.
                    if (_Start && _Request)
                    {
                        _HandshakeChange = true;
                        if (DeviceActionComplete != null)
                        {
                            // DeviceActionComplete runs on a BackgroundWorker thread, so this
                            // setter and the data-change handler that called it return without
                            // waiting for the subscriber. Exceptions thrown by the subscriber are
                            // logged on that thread.
                            using (BackgroundWorker bg = new BackgroundWorker())
                            {
                                bg.DoWork += ( send, args ) =>
                                    {

                                        try
                                        {
                                            DeviceActionComplete("0");

                                        }
                                        catch (Exception ex)
                                        {
                                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                                        }

                                    };
                                bg.RunWorkerCompleted += ( send, args ) =>
                                    {
                                        bg.Dispose();
                                    };
                                bg.RunWorkerAsync();
                            }

                        }
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Start Request 同时 ON Complete", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);

                    }
                    else if (!_Start && !_Request)
                    {
                        _HandshakeChange = false;
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>Start Request 同时 OFF Complete", Group.Name));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                    }
                    else
                    {
                        _HandshakeChange = false;
                    }
                }
            }
        }

        /// <summary>
        /// 获得Request OFF
        /// </summary>
        public void GetRequestOFF()
        {
            // While Request is still on, the reply is deferred: RequestOFFBack makes the Request
            // setter raise RequestOFFComplete once the bit drops. Otherwise the event is raised
            // now, if a handler is attached.
            if (Request)
            {
                RequestOFFBack = true;
            }
            else
            {
                RequestOFFBack = false;
                if (RequestOFFComplete != null)
                {
                    RequestOFFComplete("0");//写Group.Name + "=>Request OFF Complete"
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0}=>Request OFF Complete", Group.Name));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                }
            }
        }
        /// <summary>
        /// 获得Start OFF
        /// </summary>
        public void GetStartOFF()
        {
            // While Start is still on, StartOFFBack defers StartOFFComplete until the Start setter
            // sees the bit fall. Otherwise the event is raised immediately.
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
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Handshake, Group.Name);
                }
            }
        }
        public void Refresh()
        {
            try
            {
                if (SubGroup != null)
                {
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, Group.Name);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // The timers are stopped and the timer, write-complete and data-change events unhooked first.
            if (ReceiveONdd != null)
            {
                ReceiveONdd.TimeElapsedComplete -= ReceiveONdd_TimeElapsedComplete;
                ReceiveONdd.Stop();
            }
            if (ReceiveOFFdd != null)
            {
                ReceiveOFFdd.TimeElapsedComplete -= ReceiveOFFdd_TimeElapsedComplete;
                ReceiveOFFdd.Stop();
            }
            if (SubGroup != null)
            {
                SubGroup.AsyncWriteComplete -= OPCGroup_AsyncWriteComplete;
                SubGroup.DataChanged -= SubGroup_DataChanged;
            }
            // Fields are reset directly rather than through the properties, so no events or log
            // lines are produced. The busy flags end open, as they were after construction.
            _Start = false;
            _Request = false;
            _HandshakeChange = false;
            RequestOFFBack = false;
            StartOFFBack = false;
            isReceiveON = true;
            isReceiveOFF = true;
        }
        #endregion

    }
}
