/*
 * Connects client requests on a group of items with a shared collection of server items, using
 * each item's WriteFlag and ReadFlag as a handshake. AsyncWrite and AsyncRead flag the matching
 * group items, pass address-level requests to the WriteComplete or ReadComplete handler, and
 * restart a timer. Each timer callback then polls ServerItems until every flagged item's server
 * entry has cleared its own flag, and only then raises AsyncWriteComplete or AsyncReadComplete
 * with the stored request handle. A third timer copies server values into the group and raises
 * DataChanged for values that differ from the last report. Items of byte kind 2 or 102 are built
 * from two server entries at consecutive addresses.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Text;

using DeviceCommon.Log;
using DeviceServiceEx.NetWork.ReceiveEvent;
using DeviceServiceEx.Device;
using DeviceServiceEx.XmlEx;

using System.IO;
#endregion

namespace NorteFen.Groups {
    /// <summary>
    /// 子群组类
    /// </summary>
    internal class SubQGroup : SubGroup {

        #region 事件

        /// <summary>
        /// 读取请求事件
        /// </summary>
        private ReadCompleteEventHandler ReadCompleteEvent;
        /// <summary>
        /// 写入请求事件
        /// </summary>
        private WriteCompleteEventHandler WriteCompleteEvent;
        /// <summary>
        /// 异步读取完成事件
        /// </summary>
        private AsyncReadCompleteEventHandler AsyncReadCompleteEvent;
        /// <summary>
        /// 异步写入完成事件
        /// </summary>
        private AsyncWriteCompleteEventHandler AsyncWriteCompleteEvent;
        /// <summary>
        /// 数值改变完成事件
        /// </summary>
        private DataChangedEventHandler DataChangedEvent;

        /// <summary>
        /// 读取完成事件
        /// </summary>
        internal override event ReadCompleteEventHandler ReadComplete {
            // Subscription is lock-free: the handler list is rebuilt from a snapshot and swapped
            // in only if no other thread changed the field in the meantime, so concurrent add and
            // remove calls never lose a handler.
            add {
                ReadCompleteEventHandler _handler;
                ReadCompleteEventHandler _oldHandler;

                // CompareExchange returns the value it found. If that differs from the snapshot,
                // another subscriber changed the field first, and the loop retries with the fresh
                // list.
                do {
                    _oldHandler = ReadCompleteEvent;
                    {
                        _handler = ( ReadCompleteEventHandler )Delegate.Combine( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<ReadCompleteEventHandler>( ref ReadCompleteEvent, _handler, _oldHandler ) != _oldHandler );
            }
            // Removal uses the same retry loop. Delegate.Remove leaves the list unchanged when the
            // handler was never added, and yields null when the last handler is removed.
            remove {
                ReadCompleteEventHandler _handler;
                ReadCompleteEventHandler _oldHandler;

                do {
                    _oldHandler = ReadCompleteEvent;
                    {
                        _handler = ( ReadCompleteEventHandler )Delegate.Remove( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<ReadCompleteEventHandler>( ref ReadCompleteEvent, _handler, _oldHandler ) != _oldHandler );
            }
        }

        /// <summary>
        /// 写入完成事件
        /// </summary>
        internal override event WriteCompleteEventHandler WriteComplete {
            // Same compare-and-swap pattern as ReadComplete, for the handler that receives the
            // address-level write requests built by AsyncWrite.
            add {
                WriteCompleteEventHandler _handler;
                WriteCompleteEventHandler _oldHandler;

                do {
                    _oldHandler = WriteCompleteEvent;
                    {
                        _handler = ( WriteCompleteEventHandler )Delegate.Combine( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<WriteCompleteEventHandler>( ref WriteCompleteEvent, _handler, _oldHandler ) != _oldHandler );
            }
            remove {
                WriteCompleteEventHandler _handler;
                WriteCompleteEventHandler _oldHandler;

                do {
                    _oldHandler = WriteCompleteEvent;
                    {
                        _handler = ( WriteCompleteEventHandler )Delegate.Remove( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<WriteCompleteEventHandler>( ref WriteCompleteEvent, _handler, _oldHandler ) != _oldHandler );
            }
        }

        /// <summary>
        /// 读取完成事件
        /// </summary>
        public override event AsyncReadCompleteEventHandler AsyncReadComplete {
            // Same compare-and-swap pattern; handlers here receive the final read result from
            // AsyncReadTimer_Elapsed.
            add {
                AsyncReadCompleteEventHandler _handler;
                AsyncReadCompleteEventHandler _oldHandler;

                do {
                    _oldHandler = AsyncReadCompleteEvent;
                    {
                        _handler = ( AsyncReadCompleteEventHandler )Delegate.Combine( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<AsyncReadCompleteEventHandler>( ref AsyncReadCompleteEvent, _handler, _oldHandler ) != _oldHandler );
            }
            remove {
                AsyncReadCompleteEventHandler _handler;
                AsyncReadCompleteEventHandler _oldHandler;

                do {
                    _oldHandler = AsyncReadCompleteEvent;
                    {
                        _handler = ( AsyncReadCompleteEventHandler )Delegate.Remove( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<AsyncReadCompleteEventHandler>( ref AsyncReadCompleteEvent, _handler, _oldHandler ) != _oldHandler );
            }
        }

        /// <summary>
        /// 写入完成事件
        /// </summary>
        public override event AsyncWriteCompleteEventHandler AsyncWriteComplete {
            // Same compare-and-swap pattern; handlers here receive the final write result from
            // AsyncWriteTimer_Elapsed.
            add {
                AsyncWriteCompleteEventHandler _handler;
                AsyncWriteCompleteEventHandler _oldHandler;

                do {
                    _oldHandler = AsyncWriteCompleteEvent;
                    {
                        _handler = ( AsyncWriteCompleteEventHandler )Delegate.Combine( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<AsyncWriteCompleteEventHandler>( ref AsyncWriteCompleteEvent, _handler, _oldHandler ) != _oldHandler );
            }
            remove {
                AsyncWriteCompleteEventHandler _handler;
                AsyncWriteCompleteEventHandler _oldHandler;

                do {
                    _oldHandler = AsyncWriteCompleteEvent;
                    {
                        _handler = ( AsyncWriteCompleteEventHandler )Delegate.Remove( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<AsyncWriteCompleteEventHandler>( ref AsyncWriteCompleteEvent, _handler, _oldHandler ) != _oldHandler );
            }
        }

        /// <summary>
        /// 数值改变完成事件
        /// </summary>
        public override event DataChangedEventHandler DataChanged {
            // Same compare-and-swap pattern; handlers here receive changed values from
            // DataChangeTimer_Elapsed.
            add {
                DataChangedEventHandler _handler;
                DataChangedEventHandler _oldHandler;

                do {
                    _oldHandler = DataChangedEvent;
                    {
                        _handler = ( DataChangedEventHandler )Delegate.Combine( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<DataChangedEventHandler>( ref DataChangedEvent, _handler, _oldHandler ) != _oldHandler );
            }
            remove {
                DataChangedEventHandler _handler;
                DataChangedEventHandler _oldHandler;

                do {
                    _oldHandler = DataChangedEvent;
                    {
                        _handler = ( DataChangedEventHandler )Delegate.Remove( _oldHandler, value );
                    }
                } while( Interlocked.CompareExchange<DataChangedEventHandler>( ref DataChangedEvent, _handler, _oldHandler ) != _oldHandler );
            }
        }
        #endregion

        #region 构造函数

        /// <param name="IsWrite">是否开启写入</param>
        /// <param name="IsRead">是否开启读取</param>
        /// <param name="UpdateRate">扫描间隔</param>
        public SubQGroup( bool IsWrite, bool IsRead, bool IsDataChange, int UpdateRate, object TransactionID, ConcurrentBag<NorteFen.Model.Item> ServerItems )
            : base( IsWrite, IsRead, IsDataChange, UpdateRate, TransactionID, ServerItems ) {
        }
        #endregion

        #region 写入组

        /// <summary>
        /// 写入组
        /// </summary>
        /// <param name="ItemValues">要写入的指标集合</param>
        /// <param name="requestHandle">请求句柄</param>
        public override void AsyncWrite( Item[] ItemValues, object requestHandle ) {
            try {
                // Stored so the write timer can report completion under this handle. A later call
                // overwrites it, so completion is reported under the handle of the most recent
                // call.
                WriteTransactionID = requestHandle;
                if( AsyncWriteTimer != null ) {
                    // Nothing is sent, and the timer is not restarted, when the request is null or
                    // empty or when nobody listens to WriteComplete.
                    if( ItemValues != null && ItemValues.Count() > 0 ) {
                        if( WriteCompleteEvent != null && Items != null ) {
                            // Collects the outgoing address-level entries, one for each group item
                            // whose path matches a requested path.
                            List<NorteFen.Model.Item> ItemList = new List<NorteFen.Model.Item>();
                            foreach( Item item in ItemValues ) {
                                // Every group item with the same path is matched, without stopping
                                // at the first one, so duplicate paths in the group each produce
                                // their own outgoing entry.
                                foreach( NorteFen.Model.Item subItem in Items ) {
                                    if( item.Path == subItem.Path ) {

                                        // Values are converted according to ItemByte. A kind not
                                        // handled below sends the integer 0 unchanged.
                                        object cValue = 0;
                                        // Kind 0 maps a bool string to 1 or 0; otherwise only the
                                        // text "1" gives 1. For example, "True" gives 1, "1" fails
                                        // bool parsing but still gives 1, and null or "abc" give
                                        // 0.
                                        if( subItem.ItemByte == 0 ) {
                                            bool val = false;
                                            cValue = bool.TryParse( item.Value == null ? "0" : item.Value.ToString(), out val ) ? ( val ? 1 : 0 ) : ( item.Value != null && item.Value.ToString() == "1" ? 1 : 0 );
                                        } else if( subItem.ItemByte == 1 ) {
                                            short val = 0;
                                            // Kind 1 parses the value as a 16-bit signed number
                                            // and sends four hex digits, e.g. "300" gives "012C"
                                            // and "-1" gives "FFFF". Text that is out of range or
                                            // not numeric sends "0000".
                                            cValue = short.TryParse( item.Value == null ? "0" : item.Value.ToString(), out val ) ? val.ToString( "X4" ) : "0000";
                                        } else if( subItem.ItemByte == 2 ) {
                                            int val = 0;
                                            // Kind 2 parses the value as a 32-bit signed number
                                            // and sends eight hex digits, e.g. "123456" gives
                                            // "0001E240". Unparsable text sends "00000000".
                                            cValue = int.TryParse( item.Value == null ? "0" : item.Value.ToString(), out val ) ? val.ToString( "X8" ) : "00000000";
                                        } else if( subItem.ItemByte == 101 ) {
                                            string strValue = item.Value == null ? "0" : item.Value.ToString();
                                            // Kind 101 turns each ASCII byte into two hex digits;
                                            // characters outside ASCII are encoded as '?'.
                                            byte[] strBuf = new ASCIIEncoding().GetBytes( strValue );
                                            StringBuilder strHexStr = new StringBuilder();
                                            for( int i = 0; i < strBuf.Length; i++ ) {
                                                strHexStr.AppendFormat( "{0:X2}", strBuf[ i ] );
                                            }
                                            // The hex text is fitted to exactly four digits, so at
                                            // most two characters are sent: "A" becomes "41" and
                                            // then "0041", while "ABC" becomes "414243" and is cut
                                            // to "4142".
                                            cValue = strHexStr.ToString().Length <= 4 ? strHexStr.ToString().PadLeft( 4, '0' ) : strHexStr.ToString().Substring( 0, 4 );
                                        } else if( subItem.ItemByte == 102 ) {
                                            string strValue = item.Value == null ? "0" : item.Value.ToString();
                                            // Kind 102 works like kind 101 but fits the hex to
                                            // eight digits, so up to four characters are sent,
                                            // e.g. "AB" gives "00004142".
                                            byte[] strBuf = new ASCIIEncoding().GetBytes( strValue );
                                            StringBuilder strHexStr = new StringBuilder();
                                            for( int i = 0; i < strBuf.Length; i++ ) {
                                                strHexStr.AppendFormat( "{0:X2}", strBuf[ i ] );
                                            }
                                            cValue = strHexStr.ToString().Length <= 8 ? strHexStr.ToString().PadLeft( 8, '0' ) : strHexStr.ToString().Substring( 0, 8 );
                                        }
                                        // Only Address, ItemByte and the converted value go out;
                                        // the outgoing entry carries no path.
                                        ItemList.Add( new NorteFen.Model.Item { Address = subItem.Address, ItemByte = subItem.ItemByte, Value = cValue } );
                                        // Marks the item as awaiting confirmation.
                                        // AsyncWriteTimer_Elapsed pairs it with the server entry
                                        // of the same path and treats it as done once that entry's
                                        // own WriteFlag is false.
                                        subItem.WriteFlag = true;
                                    }
                                }
                            }
                            // The timer is restarted only when at least one requested path
                            // matched.
                            if( ItemList.Count > 0 ) {
                                // The WriteComplete handler runs synchronously before the timer
                                // restarts, so polling begins only after the handler returns.
                                WriteCompleteEvent( ItemList.ToArray(), requestHandle );
                                AsyncWriteTimer.Close( );
                                AsyncWriteTimer.Stop( );
                                AsyncWriteTimer.Start( );
                            }
                           
                        }
                    }

                }

            } catch( Exception ex ) {
                // Any failure, including one thrown by a handler, is logged and swallowed; the
                // caller receives no error.
                Log.GetIns().WriteErrorLog( ex );
            }
        }


        /// <summary>
        /// 异步写的内定时器委托
        /// </summary>
        protected override void AsyncWriteTimer_Elapsed( object sender, ElapsedEventArgs e ) {
            // The timer is halted while the check runs so callbacks cannot overlap. It is started
            // again below only if the write is not yet confirmed.
            AsyncWriteTimer.Close();
            AsyncWriteTimer.Stop();
            try {
                List<Item> asyncWriteCompleteItem = new List<Item>();
                //缓冲List
                if (Items != null) {
                    // For each group item, the first server entry with the same path decides the
                    // result. The break below ends the search there even when no entry was added.
                    foreach (NorteFen.Model.Item itemValue in Items) {
                        foreach (NorteFen.Model.Item proItem in ServerItems) {
                            if (itemValue.WriteFlag && itemValue.Path == proItem.Path) {
                                // Single-register kinds report the group item's own value.
                                // ResultID is true once the server entry no longer has WriteFlag
                                // set.
                                if (itemValue.ItemByte == 0 || itemValue.ItemByte == 1 || itemValue.ItemByte == 101) {
                                    asyncWriteCompleteItem.Add(new DeviceServiceEx.Device.Item {
                                        Path = itemValue.Path,
                                        Value = itemValue.Value,
                                        Byte = itemValue.ItemByte,
                                        ClientHandle = itemValue.ClientHandle,
                                        DecimalDigit = itemValue.DecimalDigit,
                                        ResultID = itemValue.WriteFlag ? ( proItem.WriteFlag ? false : true ) : false
                                    });
                                } else if (itemValue.ItemByte == 2 || itemValue.ItemByte == 102) {
                                    // Two-register kinds are reported only from the server entry
                                    // whose PathSort is 0. Its partner is the non-system entry
                                    // with the same AddressType at the next AddressNumber.
                                    if (proItem.PathSort == 0) {
                                        var ii = 
                                        ServerItems.Where(x => x.AddressType == proItem.AddressType && x.SystemFlag == false && x.AddressNumber == proItem.AddressNumber + 1).FirstOrDefault();
                                        // Without a partner, nothing is reported for this item, so
                                        // it neither blocks completion nor counts toward it.
                                        if (ii != null) {
                                            // The value is the partner's text followed by this
                                            // entry's text, e.g. partner "0001" and this "E240"
                                            // give "0001E240"; a null side contributes "0". The
                                            // item is confirmed only when neither entry still has
                                            // WriteFlag set.
                                            asyncWriteCompleteItem.Add(new DeviceServiceEx.Device.Item {
                                                Path = itemValue.Path,
                                                Value = (ii.Value == null ? "0" : ii.Value.ToString()) + (proItem.Value == null ? "0" : proItem.Value.ToString()),
                                                Byte = itemValue.ItemByte,
                                                ClientHandle = itemValue.ClientHandle,
                                                DecimalDigit = itemValue.DecimalDigit,
                                                ResultID = itemValue.WriteFlag ? ( ( proItem.WriteFlag || ii.WriteFlag ) ? false : true ) : false
                                            });
                                        }

                                    }


                                }
                                break;
                            }
                        }
                    }
                }
                //有回调且通知列表有一个以上的指标
                if (AsyncWriteCompleteEvent != null && asyncWriteCompleteItem.Count > 0 &&
                    asyncWriteCompleteItem.Where(ri => !ri.ResultID).Count() == 0) {
                    // Completion needs at least one entry with every ResultID true. In that case
                    // the flags of all group items, not only the flagged ones, are cleared before
                    // the handler runs.
                    foreach (NorteFen.Model.Item doneItem in Items) {
                        doneItem.WriteFlag = false;
                    }
                    // Reported under the handle stored by the most recent AsyncWrite call.
                    AsyncWriteCompleteEvent(asyncWriteCompleteItem.ToArray(), WriteTransactionID);
                } else {
                    // Otherwise polling continues after another interval. With no flagged items,
                    // no partner found or no listener, the timer keeps restarting, and there is no
                    // retry limit.
                    AsyncWriteTimer.Start();
                }

            } catch( Exception ex ) {
                // An exception skips the restart, so polling for this write ends once the error is
                // logged.
                Log.GetIns().WriteErrorLog( ex );
            }
        }
        #endregion

        #region 读取组

        /// <summary>
        /// 读取组
        /// </summary>
        /// <param name="ItemValues">要读取的指标集合</param>
        /// <param name="requestHandle">请求句柄</param>
        public override void AsyncRead( Item[] ItemValues, object requestHandle ) {
            try {
                // Stored for AsyncReadTimer_Elapsed, which reports completion under this handle.
                ReadTransactionID = requestHandle;
                if( AsyncReadTimer != null ) {
                    // Without a ReadComplete listener no items are flagged, but the timer is still
                    // restarted below.
                    if( ReadCompleteEvent != null ) {
                        if( ItemValues == null ) {
                            // A null item list forwards every item of the group, not a subset, and
                            // flags every item so the timer reports them all.
                            if( Items != null ) {
                                foreach( NorteFen.Model.Item subItem in Items ) {
                                    subItem.ReadFlag = true;
                                }
                            }
                            ReadCompleteEvent( Items == null ? null : Items.ToArray(), requestHandle );
                        } else {
                            List<NorteFen.Model.Item> ItemList = new List<NorteFen.Model.Item>();
                            foreach( Item item in ItemValues ) {
                                // Matching is by path. Every group item with that path is flagged
                                // and forwarded as an entry that holds only Address and ItemByte.
                                foreach( NorteFen.Model.Item subItem in Items ) {
                                    if( item.Path == subItem.Path ) {
                                        ItemList.Add( new NorteFen.Model.Item { Address = subItem.Address, ItemByte = subItem.ItemByte } );
                                        subItem.ReadFlag = true;
                                    }
                                }
                            }
                            // When no requested path matches, nothing is forwarded, but the timer
                            // is still restarted.
                            if( ItemList.Count > 0 ) {
                                ReadCompleteEvent( ItemList.ToArray(), requestHandle );
                            }
                        }
                    }
                    // Unlike AsyncWrite, this restarts the timer whenever it exists, whether or
                    // not anything was forwarded.
                    AsyncReadTimer.Close();
                    AsyncReadTimer.Stop();
                    AsyncReadTimer.Start();
                }
            } catch( Exception ex ) {
                Log.GetIns().WriteErrorLog( ex );
            }
        }



        /// <summary>
        /// 异步读的内定时器委托
        /// </summary>
        protected override void AsyncReadTimer_Elapsed( object sender, ElapsedEventArgs e ) {

            // Halted during the check and restarted only if the read is not yet complete.
            AsyncReadTimer.Close();
            AsyncReadTimer.Stop();
            try {

                List<Item> asyncReadCompleteItem = new List<Item>();
                //缓冲List
                if( Items != null ) {
                    foreach( NorteFen.Model.Item itemValue in Items ) {
                        foreach( NorteFen.Model.Item proItem in ServerItems ) {
                            // Mirrors the write check using ReadFlag: the first server entry with
                            // the same path decides, and ResultID is true once that entry's
                            // ReadFlag is false.
                            if( itemValue.ReadFlag && itemValue.Path == proItem.Path ) {
                                if( itemValue.ItemByte == 0 || itemValue.ItemByte == 1 || itemValue.ItemByte == 101) {
                                    // Single-register kinds take their value directly from the
                                    // server entry, whereas the write check echoes the group
                                    // item's own value.
                                    asyncReadCompleteItem.Add(new DeviceServiceEx.Device.Item {
                                        Path = itemValue.Path,
                                        Value = proItem.Value,
                                        Byte = itemValue.ItemByte,
                                        ClientHandle = itemValue.ClientHandle,
                                        DecimalDigit = itemValue.DecimalDigit,
                                        ResultID = itemValue.ReadFlag ? ( proItem.ReadFlag ? false : true ) : false
                                    });
                                } else if( itemValue.ItemByte == 2 || itemValue.ItemByte == 102) {
                                    // Two-register kinds join the partner at the next
                                    // AddressNumber with this entry, as in the write check. The
                                    // read counts as done only when both entries have cleared
                                    // ReadFlag.
                                    if( proItem.PathSort == 0) {

                                        var ii =
                                            ServerItems.Where(x => x.AddressType == proItem.AddressType && x.SystemFlag == false && x.AddressNumber == proItem.AddressNumber + 1).FirstOrDefault();
                                        
                                        if (ii != null) {
                                            asyncReadCompleteItem.Add(new DeviceServiceEx.Device.Item {
                                                Path = itemValue.Path,
                                                Value = (ii.Value == null ? "0" : ii.Value.ToString()) + (proItem.Value == null ? "0" : proItem.Value.ToString()),
                                                Byte = itemValue.ItemByte,
                                                ClientHandle = itemValue.ClientHandle,
                                                DecimalDigit = itemValue.DecimalDigit,
                                                ResultID = itemValue.ReadFlag ? (( proItem.ReadFlag || ii.ReadFlag) ? false : true ) : false
                                            });
                                        }
                                        
                                    }
                                }
                                // Stops at the first matching server entry, whether or not an
                                // entry was added.
                                break;
                            }
                        }
                    }
                }
                //有回调且通知列表有一个以上的指标
                if( AsyncReadCompleteEvent != null && asyncReadCompleteItem.Count > 0 &&
                    asyncReadCompleteItem.Where( ri => !ri.ResultID ).Count() == 0 ) {
                    // All ReadFlags in the group are cleared before the handler runs, so a handler
                    // that calls AsyncRead again starts a fresh cycle with its own flags.
                    foreach( NorteFen.Model.Item doneItem in Items ) {
                        doneItem.ReadFlag = false;
                    }
                    AsyncReadCompleteEvent( asyncReadCompleteItem.ToArray(), ReadTransactionID );
                }
                //异常情况
                else {
                    // Polls again after another interval; there is no retry limit.
                    AsyncReadTimer.Start();
                }
            } catch( Exception ex ) {
                // An exception leaves the timer stopped, so polling for this read ends here.
                Log.GetIns().WriteErrorLog( ex );
            }
        }


        #endregion

        #region 数据改变组

        /// <summary>
        /// 订阅的内定时器委托
        /// </summary>
        protected override void DataChangeTimer_Elapsed( object sender, ElapsedEventArgs e ) {
            // A fresh list is built on every tick.
            List<Item> dataChangedItem = new List<Item>();
            try {
                // Stopped for the duration of the scan. The finally block always restarts it, even
                // after an exception, so change polling continues.
                DataChangeTimer.Stop();
                DataChangeTimer.Close();
                if (Items != null) {
                    foreach (NorteFen.Model.Item itemValue in Items) {
                        foreach (NorteFen.Model.Item proItem in ServerItems) {
                            // The first server entry with the group item's path supplies the
                            // value. Single-register kinds copy it, while two-register kinds use
                            // the same partner join as the read and write checks and keep the old
                            // value when PathSort is not 0 or no partner exists.
                            if (itemValue.Path == proItem.Path) {
                                if (itemValue.ItemByte == 0 || itemValue.ItemByte == 1 || itemValue.ItemByte == 101) {
                                    itemValue.Value = proItem.Value;
                                } else if (itemValue.ItemByte == 2 || itemValue.ItemByte == 102) {
                                    if (proItem.PathSort == 0) {
                                        var ii =
                                            ServerItems.Where(x => x.AddressType == proItem.AddressType && x.SystemFlag == false && x.AddressNumber == proItem.AddressNumber + 1).FirstOrDefault();
                                        if (ii != null)
                                        {
                                            itemValue.Value = (ii.Value == null ? "0" : ii.Value.ToString()) + (proItem.Value == null ? "0" : proItem.Value.ToString());
                                        }
                                    }
                                }
                                break;
                            }
                        }
                        //值改变后加一个队列
                        if (itemValue.Value != null && !itemValue.Value.Equals(itemValue.OldValue)) {
                            // Change is decided by Object.Equals, so the first non-null value
                            // after a null OldValue is always reported. Values of different
                            // runtime types, such as the int 1 and the string "1", also count as
                            // changed, and a null value is never reported.
                            itemValue.OldValue = itemValue.Value;
                            Item item = new Item();
                            item.Path = itemValue.Path;
                            item.Value = itemValue.Value;

                            if (itemValue.ItemType == 0) { //数字量
                                // Only for ItemType 0: BooleanValue is true when the value's text
                                // is exactly "1", so "true" or "01" give false.
                                item.BooleanValue = (itemValue.Value == null ? 0 : (itemValue.Value.ToString() == "1" ? 1 : 0)) == 1 ? true : false;
                            }

                            item.Type = itemValue.ItemType.ToString();
                            item.Byte = itemValue.ItemByte;
                            item.ClientHandle = itemValue.ClientHandle;
                            item.DecimalDigit = itemValue.DecimalDigit;
                            // Change reports are always marked as successful.
                            item.ResultID = true;
                            dataChangedItem.Add(item);
                        }
                    }


                }
                //有回调且通知列表有一个以上的指标
                if( DataChangedEvent != null && dataChangedItem.Count > 0 ) {
                    // Uses the group's TransactionID rather than a per-request handle.
                    DataChangedEvent( dataChangedItem.ToArray(), TransactionID);
                }

            } catch( Exception ex ) {
                Log.GetIns().WriteErrorLog( ex );
            } finally {
                dataChangedItem.Clear();
                DataChangeTimer.Start();
            }
        }
        #endregion

        #region 刷新订阅组

        /// <summary>
        ///刷新订阅组
        /// </summary>
        public override void Refresh() {
            try {
                // Only the read and write timers are stopped; the data-change timer keeps running.
                AsyncWriteTimer.Close();
                AsyncWriteTimer.Stop();
                AsyncReadTimer.Close();
                AsyncReadTimer.Stop();

                if( Items != null ) {
                    // With every flag cleared, pending reads and writes are abandoned and no
                    // completion event is raised for them.
                    foreach( NorteFen.Model.Item item in Items ) {
                        item.WriteFlag = false;
                        item.ReadFlag = false;

                    }
                }
            } catch( Exception ex ) {
                // Errors, such as a timer that was never created, are logged rather than thrown.
                Log.GetIns().WriteErrorLog( ex );
            }
        }
        #endregion

    }
}
