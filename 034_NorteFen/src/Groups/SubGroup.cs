/*
 * Abstract base for device subgroups that holds the group settings, the configured Items, the
 * shared ServerItems bag and up to three System.Timers timers for reads, writes and data-change
 * polling. The constructor stores the settings and then calls InitTimer, which creates a timer
 * only for each enabled mode. The data-change timer starts at once, while the read and write
 * timers are left stopped for derived classes to arm. Derived classes override AsyncRead,
 * AsyncWrite, Refresh and the three elapsed handlers, and raise the events declared here. Dispose
 * stops and releases whichever timers exist.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Timers;
using NorteFen.Model;

namespace NorteFen.Groups
{
    internal abstract class SubGroup : DeviceServiceEx.ISubGroup, IDisposable
    {
        /// <summary>
        /// Created and started only when IsDataChange is set; otherwise null.
        /// </summary>
        protected Timer DataChangeTimer;
        /// <summary>
        /// Created only when IsWrite is set and left disabled until a derived class starts it, so
        /// null also means writes are not handled.
        /// </summary>
        protected Timer AsyncWriteTimer;
        protected Timer AsyncReadTimer;
        /// <summary>
        /// Shared collection of server-side entries passed in by the creator; derived classes read
        /// values and flags from it during timer checks.
        /// </summary>
        protected ConcurrentBag<Item> ServerItems;

        public abstract event DeviceServiceEx.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler AsyncReadComplete;
        public abstract event DeviceServiceEx.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;
        public abstract event DeviceServiceEx.NetWork.ReceiveEvent.DataChangedEventHandler DataChanged;
        /// <summary>
        /// The array holds this namespace's Model Items, which carry addresses and widths, not
        /// client device items.
        /// </summary>
        internal delegate void ReadCompleteEventHandler(Item[] ItemValues, object requestHandle);
        /// <summary>
        /// 读取内部操作完成通知事件
        /// </summary>
        internal abstract event ReadCompleteEventHandler ReadComplete;
        internal delegate void WriteCompleteEventHandler(Item[] ItemValues, object requestHandle);
        /// <summary>
        /// 写入内部操作完成通知事件
        /// </summary>
        internal abstract event WriteCompleteEventHandler WriteComplete;
        private string _groupname;

        public string GroupName
        {
            get { return _groupname; }
            set { _groupname = value; }
        }

        private DeviceServiceEx.Device.Group<DeviceServiceEx.Device.Item> _devicegroup;

        public DeviceServiceEx.Device.Group<DeviceServiceEx.Device.Item> DeviceGroup
        {
            get { return _devicegroup; }
            set { _devicegroup = value; }
        }

        private bool _iswrite;
        internal bool IsWrite
        {
            get { return _iswrite; }
            set { _iswrite = value; }
        }

        private bool _isread;
        internal bool IsRead
        {
            get { return _isread; }
            set { _isread = value; }
        }

        private bool _isdatachange;
        internal bool IsDataChange
        {
            get { return _isdatachange; }
            set { _isdatachange = value; }
        }

        private int _updaterate;
        internal int UpdateRate
        {
            get { return _updaterate; }
            set { _updaterate = value; }
        }
        /// <summary>
        /// Hold the handle of the latest AsyncWrite or AsyncRead; a newer request overwrites it
        /// before an older one completes, and 0 is reported if no request was ever made.
        /// </summary>
        protected object WriteTransactionID = 0;
        protected object ReadTransactionID = 0;
        private object _transactionid;
        internal object TransactionID
        {
            get { return _transactionid; }
            set { _transactionid = value; }
        }

        /// <summary>
        /// Configured items of the group; it may be null, and the derived handlers check for that
        /// before most loops.
        /// </summary>
        private List<Item> _items;
        internal List<Item> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        /// <summary>
        /// Every mode flag is false here, so InitTimer builds no timers, and ServerItems and
        /// TransactionID stay null.
        /// </summary>
        public SubGroup()
        {
            InitTimer();
        }

        public SubGroup(bool IsWrite, bool IsRead, bool IsDataChange, int UpdateRate, object TransactionID, ConcurrentBag<Item> ServerItems)
        {
            this.IsDataChange = IsDataChange;
            this.IsRead = IsRead;
            this.IsWrite = IsWrite;
            // An UpdateRate of 0 becomes 100 ms, and a null TransactionID gets a fresh Guid, so
            // DataChanged always carries an identifier.
            this.UpdateRate = UpdateRate == 0 ? 100 : UpdateRate;
            this.TransactionID = TransactionID == null ? Guid.NewGuid() : TransactionID;
            this.ServerItems = ServerItems;
            // Must run after the flags and rate are set, because InitTimer reads them.
            InitTimer();
        }
        public virtual void AsyncWrite(DeviceServiceEx.Device.Item[] ItemValues, object requestHandle)
        {

        }
        /// <summary>
        /// 异步读取数据
        /// </summary>
        /// <param name="ItemValues">Item列表</param>
        /// <param name="requestHandle">句柄</param>
        public virtual void AsyncRead(DeviceServiceEx.Device.Item[] ItemValues, object requestHandle)
        {

        }
        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void InitTimer()
        {
            try
            {
                // Polling begins here, possibly before Items is assigned, which is why the derived
                // data-change handler checks Items for null.
                if (IsDataChange)
                {
                    DataChangeTimer = new Timer();
                    DataChangeTimer.Enabled = false;
                    // A negative rate makes the Interval setter throw; the catch below logs it,
                    // and the timers after that point are not created.
                    DataChangeTimer.Interval = UpdateRate == 0 ? 100 : UpdateRate;
                    DataChangeTimer.Elapsed += new ElapsedEventHandler(DataChangeTimer_Elapsed);
                    DataChangeTimer.Start();
                }
                if (IsRead)
                {
                    AsyncReadTimer = new Timer();
                    // Left stopped; the derived AsyncRead starts it after raising ReadComplete.
                    AsyncReadTimer.Enabled = false;
                    AsyncReadTimer.Interval = UpdateRate == 0 ? 100 : UpdateRate;
                    AsyncReadTimer.Elapsed += new ElapsedEventHandler(AsyncReadTimer_Elapsed);
                }
                if (IsWrite)
                {
                    AsyncWriteTimer = new Timer();
                    AsyncWriteTimer.Enabled = false;
                    AsyncWriteTimer.Interval = UpdateRate == 0 ? 100 : UpdateRate;
                    AsyncWriteTimer.Elapsed += new ElapsedEventHandler(AsyncWriteTimer_Elapsed);
                }
            }
            catch (Exception exc)
            {
                DeviceCommon.Log.Log.GetIns().WriteErrorLog(exc);
            }
        }
        /// <summary>
        /// 触发定时器异步写入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void AsyncWriteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

        }
        /// <summary>
        /// 出发定时器异步读取
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void AsyncReadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

        }
        /// <summary>
        /// 触发数据改变定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void DataChangeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

        }
        /// <summary>
        /// 重置集合里的值
        /// </summary>
        /// <returns>成功与否</returns>
        public bool ResetDeviceGroupValue()
        {
            try
            {
                if (this.DeviceGroup != null)
                {
                    // Zeroes every client item in DeviceGroup; returns false when no DeviceGroup
                    // is set or an item throws, in which case the earlier items are already reset.
                    this.DeviceGroup.ListItems.ForEach((v) =>
                    {
                        v.Value = 0;
                        v.BinaryValue = null;
                        v.BooleanValue = false;
                        v.DecimalValue = 0;
                    });
                    return true;
                }
                return false;
            }
            catch (Exception exc)
            {
                DeviceCommon.Log.Log.GetIns().WriteErrorLog(exc);
                return false;
            }
        }
        #region IDisposable 成员

        /// <summary>
        /// Clears the flags, resets the rate, and stops and releases any timers that were built.
        /// </summary>
        public void Dispose()
        {
            // Items and ServerItems are left untouched; only the flags, the rate and the timers
            // change.
            IsWrite = false;
            IsRead = false;
            IsDataChange = false;
            UpdateRate = 100;
            if (DataChangeTimer != null) { DataChangeTimer.Stop(); DataChangeTimer.Dispose(); }
            if (AsyncReadTimer != null) { AsyncReadTimer.Stop(); AsyncReadTimer.Dispose(); }
            if (AsyncWriteTimer != null) { AsyncWriteTimer.Stop(); AsyncWriteTimer.Dispose(); }
        }
        /// <summary>
        /// Derived classes use this to cancel pending read and write checks and clear the request
        /// flags.
        /// </summary>
        public abstract void Refresh();
        #endregion
    }
}
