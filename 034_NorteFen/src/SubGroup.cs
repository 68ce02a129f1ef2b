/*
 * Links a client's items to the items held by device servers, matching them by Path. In
 * data-change mode, a background loop copies device values into the client items every UpdateRate
 * milliseconds. It then raises DataChanged for the items whose Value differs from OldValue. Async
 * reads and writes work in two phases: AsyncRead and AsyncWrite set ReadFlag or WriteFlag on the
 * targeted items, raise the internal ReadComplete or WriteComplete request event, and start a
 * timer. The timer's Elapsed handler polls the device items until their flags clear, then raises
 * AsyncReadComplete or AsyncWriteComplete. InitTimer must run after construction, because both
 * request methods do nothing while their timer is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading;
using System.Runtime.InteropServices;
using DriverObject;
using DriverServiceEx;
using System.Threading.Tasks;

namespace NorteFen
{
    public class SubGroup : DriverServiceEx.ISubGroup, IDisposable
    {

        #region Public Variables 

        #region Public Events 
        /// <summary>
        /// Raised by the read poll once every flagged item's device counterpart has a cleared
        /// ReadFlag. The second argument is the handle from the most recent AsyncRead call.
        /// </summary>
        public event ReceiveEvent.AsyncReadCompleteEventHandler AsyncReadComplete;
        /// <summary>
        /// Raised by the write poll once every flagged item's device counterpart has a cleared
        /// WriteFlag. The second argument is the handle from the most recent AsyncWrite call.
        /// </summary>
        public event ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;
        /// <summary>
        /// Raised once per data-change pass with copies of only the items whose value changed in
        /// that pass, tagged with TransactionID.
        /// </summary>
        public event ReceiveEvent.DataChangedEventHandler DataChanged;
        /// <summary>
        /// Raised by AsyncRead with path-only items naming what to read. Without a subscriber,
        /// AsyncRead builds no request and sets no ReadFlag, though it still restarts the read
        /// timer.
        /// </summary>
        internal event ReadCompleteEventHandler ReadComplete;
        internal delegate void ReadCompleteEventHandler(DriverServiceEx.Device.Item[] ItemValues, object requestHandle);
        /// <summary>
        /// Raised by AsyncWrite with Path/Value pairs to write. Without a subscriber, AsyncWrite
        /// sets no WriteFlag and does not start the write timer.
        /// </summary>
        internal event WriteCompleteEventHandler WriteComplete;
        internal delegate void WriteCompleteEventHandler(DriverServiceEx.Device.Item[] ItemValues, object requestHandle);
        #endregion

        #endregion

        #region Private Variables 

        private Thread threadUpdate;
        /// <summary>
        /// Driven by DataChangeTimer_Elapsed, which stops it for the length of one change pass and
        /// starts it again in its finally block.
        /// </summary>
        protected System.Timers.Timer DataChangeTimer;
        /// <summary>
        /// Created disabled by InitTimer when IsWrite is set. AsyncWrite starts it, and the Elapsed
        /// handler starts it again while confirmation is still pending.
        /// </summary>
        protected System.Timers.Timer AsyncWriteTimer;
        /// <summary>
        /// Created disabled by InitTimer when IsRead is set. AsyncRead starts it, and the Elapsed
        /// handler starts it again while any read is unconfirmed.
        /// </summary>
        protected System.Timers.Timer AsyncReadTimer;
        private bool _IsWrite;
        private bool _IsRead;
        private bool _IsDataChange;
        private int _UpdateRate;
        private object _TransactionID;
        /// <summary>
        /// Replaced on every AsyncWrite call and handed to AsyncWriteComplete. A second request
        /// made before the first completes therefore makes the completion carry the newer handle.
        /// </summary>
        protected object WriteTransactionID = (object)0;
        /// <summary>
        /// Replaced on every AsyncRead call and handed to AsyncReadComplete, so overlapping reads
        /// report the latest handle.
        /// </summary>
        protected object ReadTransactionID = (object)0;
        #endregion

        #region Internal Variables 

        /// <summary>
        /// Decides in InitTimer whether the write timer is created; Dispose clears it.
        /// </summary>
        internal bool IsWrite
        {
            get
            {
                return _IsWrite;
            }
            set
            {
                _IsWrite = value;
            }
        }
        /// <summary>
        /// Decides in InitTimer whether the read timer is created; Dispose clears it.
        /// </summary>
        internal bool IsRead
        {
            get
            {
                return _IsRead;
            }
            set
            {
                _IsRead = value;
            }
        }
        /// <summary>
        /// Decides in InitTimer whether the data-change loop starts. The loop checks it before each
        /// pass, so clearing it ends the loop.
        /// </summary>
        internal bool IsDataChange
        {
            get
            {
                return _IsDataChange;
            }
            set
            {
                _IsDataChange = value;
            }
        }
        /// <summary>
        /// Milliseconds between data-change passes and the interval of both timers. The constructor
        /// turns 0 into 100, but the setter accepts any value.
        /// </summary>
        internal int UpdateRate
        {
            get
            {
                return _UpdateRate;
            }
            set
            {
                _UpdateRate = value;
            }
        }
        /// <summary>
        /// Handle passed with every DataChanged event.
        /// </summary>
        internal object TransactionID
        {
            get
            {
                return _TransactionID;
            }
            set
            {
                _TransactionID = value;
            }
        }

        /// <summary>
        /// Device-side tree of devices, their groups and their items. Every polling pass searches
        /// it by Path. This class reads its items' values and flags but never assigns them.
        /// </summary>
        private List<DriverObject.Device<DriverObject.Group<DriverObject.Item>>> _DeviceServers;
        private List<DriverObject.Device<DriverObject.Group<DriverObject.Item>>> DeviceServers
        {
            get
            {
                return _DeviceServers;
            }
            set
            {
                _DeviceServers = value;
            }
        }

        /// <summary>
        /// Client-side items. Their ReadFlag, WriteFlag and OldValue fields carry state between the
        /// request methods, the timer handlers and the data-change loop. It is not set by the
        /// constructor; the polling passes skip all work while it is null.
        /// </summary>
        private List<DriverServiceEx.Device.Item> _Items;
        internal List<DriverServiceEx.Device.Item> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
            }
        }

        private string _GroupName;
        public string GroupName
        {
            get
            {
                return _GroupName;
            }
            set
            {
                _GroupName = value;
            }
        }

        /// <summary>
        /// Touched only by ResetDeviceGroupValue.
        /// </summary>
        private DriverServiceEx.Device.Group<DriverServiceEx.Device.Item> _DeviceGroup;
        public DriverServiceEx.Device.Group<DriverServiceEx.Device.Item> DeviceGroup
        {
            get
            {
                return _DeviceGroup;
            }
            set
            {
                _DeviceGroup = value;
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="IsWrite">Is Write</param>
        /// <param name="IsRead">Is Read</param>
        /// <param name="IsDataChange">Is Data Change</param>
        /// <param name="UpdateRate">Update Rate Time(ms)</param>
        /// <param name="TransactionID">Transaction ID</param>
        /// <param name="DeviceServers">Device Server</param>
        public SubGroup(bool IsWrite, bool IsRead, bool IsDataChange, int UpdateRate, object TransactionID,
            List<DriverObject.Device<DriverObject.Group<DriverObject.Item>>> DeviceServers)
        {
            this.IsDataChange = IsDataChange;
            this.IsRead = IsRead;
            this.IsWrite = IsWrite;
            // An UpdateRate of 0 falls back to 100 ms; negative values are kept as given. A null
            // TransactionID is replaced with a new Guid, so the handle is non-null after
            // construction.
            this.UpdateRate = (UpdateRate == 0 ? 100 : UpdateRate);
            this.TransactionID = (TransactionID == null ? Guid.NewGuid() : TransactionID);
            // The list is stored by reference, so devices added to it later are also searched by
            // every pass.
            this.DeviceServers = DeviceServers;
        }
        #endregion

        #region Start , Stop , Dispose
        /// <summary>
        /// Init Sub Group
        /// </summary>
        public void InitTimer()
        {
            try
            {
                // The data-change loop starts at once, before any timer exists. Calling InitTimer
                // a second time starts another loop and creates new timers without closing the old
                // ones.
                if (this.IsDataChange)
                {
                    this.UpdateTask();
                    ArrayList spWriteLog = new ArrayList();
                    spWriteLog.Add("加载组点位改变");
                    Log.Log.GetIns().WriteReadmeLog(spWriteLog, Log.Log.LogType.DataChange,GroupName);
                }

                if (this.IsRead)
                {
                    // The timers are created disabled; only AsyncRead and AsyncWrite start them.
                    // Their existence is what enables those methods, which return without effect
                    // while the timer is null.
                    AsyncReadTimer = new System.Timers.Timer();
                    AsyncReadTimer.Enabled = false;
                    // UpdateRate is checked again because the property can be set to 0 after
                    // construction, and a timer needs a positive Interval.
                    AsyncReadTimer.Interval = (UpdateRate == 0 ? 100 : UpdateRate);
                    AsyncReadTimer.Elapsed += new ElapsedEventHandler(AsyncReadTimer_Elapsed);
                }
                if (this.IsWrite)
                {
                    AsyncWriteTimer = new System.Timers.Timer();
                    AsyncWriteTimer.Enabled = false;
                    AsyncWriteTimer.Interval = (UpdateRate == 0 ? 100 : UpdateRate);
                    AsyncWriteTimer.Elapsed += new ElapsedEventHandler(AsyncWriteTimer_Elapsed);
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }
        }

        #endregion

        #region Write/Read

        #region AsyncWriteComplete

        /// <summary>
        /// 异步写入
        /// </summary>
        public void AsyncWrite(DriverServiceEx.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The handle is stored before any check, so even a call that is ignored replaces
                // the handle a pending write will report.
                this.WriteTransactionID = requestHandle;
                if (AsyncWriteTimer != null && ItemValues != null && ItemValues.Count() > 0)
                {
                    if (WriteComplete != null && Items != null)
                    {
                        List<DriverServiceEx.Device.Item> oDeviceItem = new List<DriverServiceEx.Device.Item>();
                        foreach (DriverServiceEx.Device.Item value in ItemValues)
                        {
                            foreach (DriverServiceEx.Device.Item oData in this.Items)
                            {
                                // Write targets are matched by ClientHandle, whereas reads match
                                // by Path. A value matching several client items produces one
                                // request per match; for example, two items sharing ClientHandle 7
                                // give two Path/Value pairs.
                                if (value.ClientHandle == oData.ClientHandle)
                                {
                                    // The request pairs the client item's Path with the caller's
                                    // Value. WriteFlag marks the item as waiting for confirmation
                                    // by the timer.
                                    oDeviceItem.Add(new DriverServiceEx.Device.Item() { Path = oData.Path, Value = value.Value });
                                    oData.WriteFlag = true;
                                }
                            }
                        }
                        if (oDeviceItem.Count > 0)
                        {
                            // Subscribers handle the request synchronously before the timer is
                            // restarted, so the first confirmation poll comes one interval after
                            // they return.
                            WriteComplete(oDeviceItem.ToArray(), requestHandle);
                            AsyncWriteTimer.Close();
                            AsyncWriteTimer.Stop();
                            AsyncWriteTimer.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }
        }

        /// <summary>
        /// Confirmation poll for writes. The timer is halted first so the pass runs without further
        /// ticks, and it is started again only when confirmation is still pending. An exception in
        /// the pass is logged and leaves the timer stopped.
        /// </summary>
        private void AsyncWriteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            AsyncWriteTimer.Close();
            AsyncWriteTimer.Stop();
            try
            {
                List<DriverServiceEx.Device.Item> oDeviceItem = new List<DriverServiceEx.Device.Item>();
                if (this.Items != null)
                {
                    foreach (DriverServiceEx.Device.Item item in this.Items)
                    {
                        // Narrows the search to devices that hold this Path; the loops below then
                        // walk every group of those devices.
                        IEnumerable<DriverObject.Device<DriverObject.Group<DriverObject.Item>>> results = DeviceServers.Where(d => d.ListItems.Exists((DriverObject.Group<DriverObject.Item> g) => g.ListItems.Exists((DriverObject.Item i) => i.Path.Equals(item.Path))));
                        if (results != null && results.Count() > 0)
                        {
                            foreach (Device<Group<Item>> d in results.ToList())
                            {
                                foreach (Group<Item> g in d.ListItems)
                                {
                                    foreach (Item i in g.ListItems)
                                    {
                                        // Only flagged items are reported. The break leaves only
                                        // the current group, so a Path present in two groups
                                        // yields two entries.
                                        if (item.WriteFlag && item.Path == i.Path)
                                        {
                                            // item.WriteFlag is already true here, so ResultID
                                            // reduces to !i.WriteFlag, meaning the device item no
                                            // longer holds the write. Value is read back from the
                                            // device item, not taken from the request.
                                            oDeviceItem.Add(new DriverServiceEx.Device.Item() { Path = item.Path, Value = i.Value, ClientHandle = item.ClientHandle, DecimalDigit = item.DecimalDigit, ResultID = item.WriteFlag && !i.WriteFlag });
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Completion needs a subscriber, at least one entry, and every entry confirmed.
                // For example, three flagged items with two confirmed leave one false ResultID, so
                // the flags stay set and polling continues. All WriteFlags are cleared before the
                // event, so a write issued from a handler keeps its own flags.
                if (this.AsyncWriteComplete != null && oDeviceItem.Count > 0 && oDeviceItem.Where(ri => ri.ResultID == false).Count()==0)
                {
                    this.Items.ForEach(w => w.WriteFlag = false);
                    this.AsyncWriteComplete(oDeviceItem.ToArray(), this.WriteTransactionID);
                }
                else
                {
                    // Also reached when no item is flagged, so a poll with nothing pending keeps
                    // restarting the timer.
                    AsyncWriteTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }
        }

        #endregion

        #region AsyncReadComplete
        /// <summary>
        /// Request phase of a read. A null ItemValues asks for every client item; otherwise each
        /// entry is matched to client items by Path. Unlike AsyncWrite, the timer is restarted even
        /// when ReadComplete has no subscriber or nothing matched, so the poll runs against
        /// whatever ReadFlags are already set.
        /// </summary>
        public void AsyncRead(DriverServiceEx.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                this.ReadTransactionID = requestHandle;
                if (AsyncReadTimer != null)
                {
                    if (ReadComplete != null)
                    {
                        List<DriverServiceEx.Device.Item> oDeviceItem = new List<DriverServiceEx.Device.Item>();
                        if (ItemValues == null)
                        {
                            // Items is not null-checked on this branch; a null list throws, and
                            // the exception is only logged.
                            foreach (DriverServiceEx.Device.Item item in this.Items)
                            {
                                oDeviceItem.Add(new DriverServiceEx.Device.Item() { Path = item.Path });
                                item.ReadFlag = true;
                            }
                        }
                        else
                        {
                            foreach (DriverServiceEx.Device.Item ivalue in ItemValues)
                            {
                                foreach (DriverServiceEx.Device.Item value in this.Items)
                                {
                                    if (ivalue.Path == value.Path)
                                    {
                                        // Requests carry only the Path; the value comes back
                                        // through the matching device item during polling.
                                        oDeviceItem.Add(new DriverServiceEx.Device.Item() { Path = value.Path });
                                        value.ReadFlag = true;
                                    }
                                }
                            }
                        }
                        if (oDeviceItem.Count > 0)
                        {
                            ReadComplete(oDeviceItem.ToArray(), requestHandle);
                        }
                    }
                    AsyncReadTimer.Close();
                    AsyncReadTimer.Stop();
                    AsyncReadTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }
        }


        /// <summary>
        /// Confirmation poll for reads. It works like the write poll, but also decodes each device
        /// value into Boolean, decimal or byte form before reporting it. The timer is started again
        /// only while a read is unconfirmed, and an exception leaves it stopped.
        /// </summary>
        private void AsyncReadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            AsyncReadTimer.Close();
            AsyncReadTimer.Stop();
            try
            {
                List<DriverServiceEx.Device.Item> oDeviceItem = new List<DriverServiceEx.Device.Item>();
                if (this.Items != null)
                {
                    foreach (DriverServiceEx.Device.Item item in this.Items)
                    {
                        IEnumerable<DriverObject.Device<DriverObject.Group<DriverObject.Item>>> results = DeviceServers.Where(d => d.ListItems.Exists(g => g.ListItems.Exists(i => i.Path.Equals(item.Path))));
                        if (results != null && results.Count() > 0)
                        {
                            foreach (Device<Group<Item>> d in results.ToList())
                            {
                                foreach (Group<Item> g in d.ListItems)
                                {
                                    foreach (Item i in g.ListItems)
                                    {
                                        // item.ReadFlag is true inside this branch, so the
                                        // ResultID below reduces to !i.ReadFlag.
                                        if (item.ReadFlag && item.Path == i.Path)
                                        {
                                            bool BooleanValue = false;
                                            int DecimalValue = 0;
                                            byte[] ByteValue = null;
                                            // For ItemByte 0, Value is parsed first as an integer,
                                            // where nonzero means true, then as Boolean text. For
                                            // example, "1" gives true, "0" gives false, "True"
                                            // fails the integer parse and gives true, and text
                                            // matching neither gives false. A null Value counts as
                                            // 0.
                                            if (i.ItemByte == 0)
                                            {
                                                int r = 0;
                                                bool i1 = Int32.TryParse((i.Value ?? "0").ToString(), out r);
                                                bool r1 = false;
                                                bool i2 = Boolean.TryParse((i.Value ?? "false").ToString(), out r1);
                                                BooleanValue = (i1 == true ? Convert.ToBoolean(r) : Convert.ToBoolean(r1));
                                            }
                                            else if (i.ItemByte == 1)
                                            {
                                                // ItemType 1 means Value is hexadecimal text, and
                                                // ItemByte 1 parses it as a signed 16-bit number, so
                                                // "00FF" gives 255 and "FFFF" gives -1. ItemType 2
                                                // passes ByteValue through unchanged. Any other
                                                // combination leaves DecimalValue at 0 and ByteValue
                                                // null.
                                                if (i.ItemType == 1)
                                                {
                                                    DecimalValue = Convert.ToInt16((i.Value ?? "0").ToString(), 16);
                                                }
                                                else if (i.ItemType == 2)
                                                {
                                                    ByteValue = i.ByteValue;
                                                }
                                            }
                                            else if (i.ItemByte == 2)
                                            {
                                                if (i.ItemType == 1)
                                                {
                                                    // ItemByte 2 parses the hex text as a signed 32-bit
                                                    // number; for example, "1A" gives 26 and "FFFFFFFF"
                                                    // gives -1. Text that is not hex throws, which ends
                                                    // this pass in the catch with the timer stopped and
                                                    // the flags still set.
                                                    DecimalValue = Convert.ToInt32((i.Value ?? "0").ToString(), 16);
                                                }
                                                else if (i.ItemType == 2)
                                                {
                                                    ByteValue = i.ByteValue;
                                                }
                                            }
                                            // The reply combines the device's Value with the
                                            // client item's Byte, ClientHandle and DecimalDigit,
                                            // plus the values decoded above.
                                            oDeviceItem.Add(new DriverServiceEx.Device.Item() { Path = i.Path, Value = i.Value, Byte = item.Byte, ClientHandle = item.ClientHandle, DecimalDigit = item.DecimalDigit, DecimalValue = DecimalValue, BooleanValue = BooleanValue, ByteValue = ByteValue, ResultID = item.ReadFlag && !i.ReadFlag });
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Same completion rule as for writes: every entry must have ResultID true.
                // ReadFlags are cleared on all items before AsyncReadComplete is raised with the
                // stored read handle.
                if (this.AsyncReadComplete != null && oDeviceItem.Count > 0 && oDeviceItem.Where(ri => ri.ResultID == false).Count() == 0)
                {
                    this.Items.ForEach(r => r.ReadFlag = false);
                    this.AsyncReadComplete(oDeviceItem.ToArray(), this.ReadTransactionID);
                }
                else
                {
                    AsyncReadTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }
        }

        #endregion

        #endregion

        #region UpdateThread

        /// <summary>
        /// Thread-based form of the data-change loop. Besides IsDataChange, it also stops once
        /// threadUpdate is no longer alive or has been aborted, and it checks threadUpdate again
        /// before each sleep.
        /// </summary>
        private void UpdateThread(object obj)
        {
            ArrayList oArray = null;
            try
            {
                oArray = new ArrayList();
                oArray.Add("执行组点位改变");
                Log.Log.GetIns().WriteReadmeLog(oArray, Log.Log.LogType.DataChange, GroupName);
                while (this.IsDataChange && threadUpdate.IsAlive && threadUpdate.ThreadState != ThreadState.Aborted)
                {
                    List<DriverServiceEx.Device.Item> oDeviceItem = new List<DriverServiceEx.Device.Item>();
                    try
                    {
                        if (this.Items != null)
                        {
                            foreach (DriverServiceEx.Device.Item item in this.Items)
                            {
                                // Same lookup as in UpdateTask: devices holding the Path, then
                                // their groups holding it, with each match copied into the client
                                // item.
                                IEnumerable<DriverObject.Device<DriverObject.Group<DriverObject.Item>>> results = DeviceServers.Where(d => d.ListItems.Exists(g => g.ListItems.Exists(i => i.Path.Equals(item.Path))));
                                if (results != null && results.Count() > 0)
                                {
                                    foreach (Device<Group<Item>> d in results.ToList())
                                    {
                                        IEnumerable<DriverObject.Group<DriverObject.Item>> subresults = d.ListItems.Where(g => g.ListItems.Exists(i => i.Path.Equals(item.Path)));
                                        if (subresults != null)
                                        {
                                            foreach (Group<Item> g in subresults.ToList())
                                            {
                                                foreach (Item i in g.ListItems)
                                                {
                                                    if (item.Path == i.Path)
                                                    {
                                                        item.Value = i.Value;
                                                        item.ByteValue = i.ByteValue;
                                                        item.DecimalValue = i.DecimalValue;
                                                        item.BooleanValue = i.BooleanValue;
                                                        item.DataType = i.DataType;
                                                        item.ItemByte = i.ItemByte;
                                                        item.ItemType = i.ItemType;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Same change test as in UpdateTask; only ItemByte 0 changes are
                                // logged, but every change is reported.
                                if (item.Value != null && !item.Value.Equals(item.OldValue))
                                {
                                    if (item.ItemByte == 0)
                                    {
                                        oArray = new ArrayList();
                                        oArray.Add(string.Format("item.Path{0},Old:{1},New:{2}", item.Path, item.OldValue, item.Value));
                                        Log.Log.GetIns().WriteReadmeLog(oArray, Log.Log.LogType.DataChange, GroupName);
                                    }
                                    item.OldValue = item.Value;
                                    DriverServiceEx.Device.Item di = new DriverServiceEx.Device.Item();
                                    di.Path = item.Path;
                                    di.Value = item.Value;
                                    di.ByteValue = item.ByteValue;
                                    di.DecimalValue = item.DecimalValue;
                                    di.BooleanValue = item.BooleanValue;
                                    di.ClientHandle = item.ClientHandle;
                                    di.DecimalDigit = item.DecimalDigit;
                                    di.ResultID = true;
                                    oDeviceItem.Add(di);
                                }
                            }
                            if (this.DataChanged != null && oDeviceItem.Count > 0)
                            {
                                this.DataChanged(oDeviceItem.ToArray(), this.TransactionID);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
                    }
                    if (threadUpdate.IsAlive && threadUpdate.ThreadState != ThreadState.Aborted)
                        Thread.Sleep(UpdateRate);
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }
        }


        /// <summary>
        /// Background data-change loop run on a Task. Each pass pulls device values into the client
        /// items and collects those whose Value differs from OldValue. It raises DataChanged once
        /// with all of them, then sleeps UpdateRate ms. The loop ends once IsDataChange is false,
        /// which Dispose sets.
        /// </summary>
        private void UpdateTask()
        {
            try
            {
                Task task = new Task(() =>
                {
                    ArrayList oArray=null;
                    List<DriverServiceEx.Device.Item> oDeviceItem=null;
                    try
                    {
                        oArray = new ArrayList();
                        oArray.Add("执行组点位改变");
                        Log.Log.GetIns().WriteReadmeLog(oArray, Log.Log.LogType.DataChange, GroupName);
                        // The flag is read only at the top of each pass, so clearing it takes
                        // effect after the current pass and its sleep.
                        while (this.IsDataChange)
                        {
                            oDeviceItem = new List<DriverServiceEx.Device.Item>();
                            try
                            {
                                if (this.Items != null)
                                {
                                    foreach (DriverServiceEx.Device.Item item in this.Items)
                                    {
                                        // Finds the devices holding this Path, then their groups
                                        // holding it. Each match overwrites the client item's
                                        // fields, so when a Path appears in several groups, the
                                        // last group searched supplies the values.
                                        IEnumerable<DriverObject.Device<DriverObject.Group<DriverObject.Item>>> results = DeviceServers.Where(d => d.ListItems.Exists(g => g.ListItems.Exists(i => i.Path.Equals(item.Path))));
                                        if (results != null && results.Count() > 0)
                                        {
                                            foreach (Device<Group<Item>> d in results.ToList())
                                            {
                                                IEnumerable<DriverObject.Group<DriverObject.Item>> subresults = d.ListItems.Where(g => g.ListItems.Exists(i => i.Path.Equals(item.Path)));
                                                if (subresults != null)
                                                {
                                                    foreach (Group<Item> g in subresults.ToList())
                                                    {
                                                        foreach (Item i in g.ListItems)
                                                        {
                                                            if (item.Path == i.Path)
                                                            {
                                                                item.Value = i.Value;
                                                                item.ByteValue = i.ByteValue;
                                                                item.DecimalValue = i.DecimalValue;
                                                                item.BooleanValue = i.BooleanValue;
                                                                item.DataType = i.DataType;
                                                                item.ItemByte = i.ItemByte;
                                                                item.ItemType = i.ItemType;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Change detection uses object Equals on the stored
                                        // values. For example, OldValue null with Value "1" is a
                                        // change, and so is OldValue 1 as an int against Value "1"
                                        // as a string. A null Value is never reported.
                                        if (item.Value != null && !item.Value.Equals(item.OldValue))
                                        {
                                            // Only items with ItemByte 0 are written to the change
                                            // log; items with other ItemByte values are still
                                            // reported.
                                            if (item.ItemByte == 0)
                                            {
                                                oArray = new ArrayList();
                                                oArray.Add(string.Format("item.Path{0},Old:{1},New:{2}", item.Path, item.OldValue, item.Value));
                                                Log.Log.GetIns().WriteReadmeLog(oArray, Log.Log.LogType.DataChange, GroupName);
                                            }
                                            // OldValue is updated before the event is raised, so
                                            // each change is reported once even if a DataChanged
                                            // handler throws.
                                            item.OldValue = item.Value;
                                            // A fresh item is built so handlers receive a snapshot
                                            // rather than the live client item the loop keeps
                                            // updating.
                                            DriverServiceEx.Device.Item di = new DriverServiceEx.Device.Item();
                                            di.Path = item.Path;
                                            di.Value = item.Value;
                                            di.ByteValue = item.ByteValue;
                                            di.DecimalValue = item.DecimalValue;
                                            di.BooleanValue = item.BooleanValue;
                                            di.ClientHandle = item.ClientHandle;
                                            di.DecimalDigit = item.DecimalDigit;
                                            di.ResultID = true;
                                            oDeviceItem.Add(di);
                                        }
                                    }
                                    // One event per pass carries every changed item; a pass with
                                    // no change raises nothing.
                                    if (this.DataChanged != null && oDeviceItem.Count > 0)
                                    {
                                        this.DataChanged(oDeviceItem.ToArray(), this.TransactionID);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception skips DataChanged for this pass. Items processed
                                // before the failure already hold their new OldValue and will not
                                // be reported again.
                                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
                            }

                            // Sleep sits outside the inner try. A negative UpdateRate other than
                            // -1 makes it throw, which ends the loop through the outer catch.
                            Thread.Sleep(UpdateRate);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
                    }
                });
                // The task is started at once and not kept, so the loop can be stopped only by
                // clearing IsDataChange.
                task.Start();
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }
        }
        #endregion

        #region DataChangeTimer

        /// <summary>
        /// Timer-driven single change pass with the same lookup and change test as the loop, but
        /// without the change log. The finally block starts the timer again whether or not the pass
        /// failed.
        /// </summary>
        private void DataChangeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            List<DriverServiceEx.Device.Item> oDeviceItem = new List<DriverServiceEx.Device.Item>();
            try
            {
                DataChangeTimer.Stop();
                DataChangeTimer.Close();
                if (this.Items != null)
                {
                    foreach (DriverServiceEx.Device.Item item in this.Items)
                    {
                        IEnumerable<DriverObject.Device<DriverObject.Group<DriverObject.Item>>> results = DeviceServers.Where(d => d.ListItems.Exists(g => g.ListItems.Exists(i => i.Path.Equals(item.Path))));
                        if (results != null && results.Count() > 0)
                        {
                            foreach (Device<Group<Item>> d in results.ToList())
                            {
                                IEnumerable<DriverObject.Group<DriverObject.Item>> subresults = d.ListItems.Where(g => g.ListItems.Exists(i => i.Path.Equals(item.Path)));
                                if (subresults != null)
                                {
                                    foreach (Group<Item> g in subresults.ToList())
                                    {
                                        foreach (Item i in g.ListItems)
                                        {
                                            if (item.Path == i.Path)
                                            {
                                                item.Value = i.Value;
                                                item.ByteValue = i.ByteValue;
                                                item.DecimalValue = i.DecimalValue;
                                                item.BooleanValue = i.BooleanValue;
                                                item.DataType = i.DataType;
                                                item.ItemByte = i.ItemByte;
                                                item.ItemType = i.ItemType;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (item.Value != null && !item.Value.Equals(item.OldValue))
                        {
                            item.OldValue = item.Value;
                            DriverServiceEx.Device.Item di = new DriverServiceEx.Device.Item();
                            di.Path = item.Path;
                            di.Value = item.Value;
                            di.ByteValue = item.ByteValue;
                            di.DecimalValue = item.DecimalValue;
                            di.BooleanValue = item.BooleanValue;
                            di.ClientHandle = item.ClientHandle;
                            di.DecimalDigit = item.DecimalDigit;
                            di.ResultID = true;
                            oDeviceItem.Add(di);
                        }
                    }
                    if (this.DataChanged != null && oDeviceItem.Count > 0)
                    {
                        this.DataChanged(oDeviceItem.ToArray(), this.TransactionID);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
            }
            finally
            {
                oDeviceItem.Clear();
                DataChangeTimer.Start();
            }
        }
        #endregion

        #region Other

        /// <summary>
        /// Sets every item in DeviceGroup to Value 0, BinaryValue null, BooleanValue false and
        /// DecimalValue 0. Returns false when DeviceGroup is null or a reset throws, and true
        /// otherwise.
        /// </summary>
        public bool ResetDeviceGroupValue()
        {
            try
            {
                if (DeviceGroup != null)
                {
                    this.DeviceGroup.ListItems.ForEach(v => { v.Value = 0; v.BinaryValue = null; v.BooleanValue = false; v.DecimalValue = 0; });
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.System);
                return false;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clearing IsDataChange ends the data-change loop after its current pass and sleep. Both
        /// async timers are closed if they were created, and UpdateRate goes back to the
        /// constructor's default of 100.
        /// </summary>
        public void Dispose()
        {
            IsWrite = false;
            IsRead = false;
            IsDataChange = false;
            if (AsyncReadTimer != null)
            {
                AsyncReadTimer.Close();
            }
            if (AsyncWriteTimer != null)
            {
                AsyncWriteTimer.Close();
            }
            UpdateRate = 100;
        }

        #endregion
    }
}
