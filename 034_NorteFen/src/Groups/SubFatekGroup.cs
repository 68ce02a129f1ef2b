/*
 * Turns client read and write requests into address-level Item batches, hands them out through the
 * internal ReadComplete and WriteComplete events, and then polls the shared ServerItems bag on
 * timers until the requested entries show their flags cleared. AsyncWrite and AsyncRead set
 * WriteFlag or ReadFlag on the matching Items and arm their timer. The elapsed handlers rebuild
 * client items from ServerItems and raise AsyncWriteComplete or AsyncReadComplete only when every
 * built result is confirmed; otherwise they re-arm the timer and check again. The data-change
 * handler copies server values into Items on each tick and reports only those that differ from
 * their previous value. Four-byte widths span two consecutive addresses, whose values are joined
 * as text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using NorteFen.Model;
using DeviceServiceEx.NetWork.ReceiveEvent;
using System.Collections.Concurrent;

namespace NorteFen.Groups
{
    /// <summary>
    /// Items must be assigned before AsyncWrite or a non-null AsyncRead can match anything; timers
    /// come from the base constructor.
    /// </summary>
    internal class SubFatekGroup : SubGroup
    {
        /// <summary>
        /// Raised by AsyncRead with the address and width of each item to read; no value is known
        /// at that point.
        /// </summary>
        internal override event ReadCompleteEventHandler ReadComplete;
        /// <summary>
        /// Raised by AsyncWrite with the address, the width and the value already encoded for that
        /// width.
        /// </summary>
        internal override event WriteCompleteEventHandler WriteComplete;
        public override event AsyncReadCompleteEventHandler AsyncReadComplete;
        public override event AsyncWriteCompleteEventHandler AsyncWriteComplete;
        /// <summary>
        /// Raised from the data-change timer with only the items whose value changed since the
        /// previous tick, tagged with the group's TransactionID.
        /// </summary>
        public override event DataChangedEventHandler DataChanged;
        /// <summary>
        /// Passes everything to the base, which turns a zero UpdateRate into 100 ms and builds a
        /// timer for each enabled mode; ServerItems is kept as the same shared bag.
        /// </summary>
        public SubFatekGroup(bool IsWrite, bool IsRead, bool IsDataChange, int UpdateRate, object TransactionID, ConcurrentBag<Item> ServerItems)
            : base(IsWrite, IsRead, IsDataChange, UpdateRate, TransactionID, ServerItems)
        {

        }
        /// <summary>
        /// 异步写入数据
        /// </summary>
        /// <param name="ItemValues">Item列表</param>
        /// <param name="requestHandle">句柄</param>
        public override void AsyncWrite(DeviceServiceEx.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Stored before any checks, so even a request that matches nothing replaces the
                // handle that a pending write completion will report.
                WriteTransactionID = requestHandle;
                // AsyncWriteTimer exists only when the group was built with IsWrite, so write
                // requests to a group without it are ignored.
                if (AsyncWriteTimer != null)
                {
                    if (WriteComplete != null && Items != null)
                    {
                        if (ItemValues != null && ItemValues.Count() > 0)
                        {
                            List<Item> li = new List<Item>();
                            // Every requested path is compared with every configured item; a path
                            // listed twice yields two write entries, and unknown paths are
                            // skipped.
                            foreach (DeviceServiceEx.Device.Item di in ItemValues)
                            {
                                foreach (Item itm in Items)
                                {
                                    if (di.Path == itm.Path)
                                    {
                                        // Stays the int 0 if the item's width matches none of the
                                        // cases below.
                                        object value = 0;
                                        if (itm.ItemByte == (int)Item.ByteCount.OneBit)
                                        {
                                            bool temp1 = false;
                                            // Accepts true/false text or the literal 1: "true" or
                                            // "1" give 1, while "false", "2" or null give 0.
                                            value = bool.TryParse((di.Value == null ? "0" : di.Value.ToString()), out temp1) == true ?
                                                (temp1 == true ? 1 : 0) : (di.Value != null && di.Value.ToString() == "1" ? 1 : 0);
                                        }
                                        else if (itm.ItemByte == (int)Item.ByteCount.TowByte)
                                        {
                                            short temp = 0;
                                            // Encodes as four uppercase hex digits in two's
                                            // complement: 255 becomes "00FF" and -1 becomes
                                            // "FFFF"; text outside the short range, such as
                                            // "70000", becomes "0000".
                                            value = short.TryParse((di.Value == null ? "0" : di.Value.ToString()), out temp) == true ?
                                                temp.ToString("X4") : "0000";
                                        }
                                        else if (itm.ItemByte == (int)Item.ByteCount.FoutByte)
                                        {
                                            int temp = 0;
                                            // Same as the two-byte case with eight digits: 4660
                                            // becomes "00001234" and -1 becomes "FFFFFFFF".
                                            value = int.TryParse((di.Value == null ? "0" : di.Value.ToString()), out temp) == true ?
                                                temp.ToString("X8") : "00000000";
                                        }
                                        else if (itm.ItemByte == (int)Item.ByteCount.OneTwoByte)
                                        {

                                            var valueTemp = (di.Value == null ? "0" : di.Value.ToString());
                                            // Here the value is treated as text: each ASCII
                                            // character becomes two hex digits, so "AB" becomes
                                            // "4142".
                                            byte[] buffer = new ASCIIEncoding().GetBytes(valueTemp);
                                            StringBuilder sb = new StringBuilder();
                                            for (int i = 0; i < buffer.Length; i++)
                                            {
                                                sb.AppendFormat("{0:X2}", buffer[i]);
                                            }
                                            // Fits one register of four hex digits: "A" ("41") is
                                            // left-padded to "0041", and "ABC" ("414243") is cut
                                            // to "4142", so only the first two characters are
                                            // kept.
                                            value = sb.ToString().Length <= 4 ? sb.ToString().PadLeft(4, '0') : sb.ToString().Substring(0, 4);
                                        }
                                        else if (itm.ItemByte == (int)Item.ByteCount.OneFourByte)
                                        {
                                            var valueTemp = (di.Value == null ? "0" : di.Value.ToString());
                                            byte[] buffer = new ASCIIEncoding().GetBytes(valueTemp);
                                            StringBuilder sb = new StringBuilder();
                                            for (int i = 0; i < buffer.Length; i++)
                                            {
                                                sb.AppendFormat("{0:X2}", buffer[i]);
                                            }
                                            // Same rule over eight digits, keeping the first four
                                            // characters; "AB" becomes "00004142".
                                            value = sb.ToString().Length <= 8 ? sb.ToString().PadLeft(8, '0') : sb.ToString().Substring(0, 8);
                                        }
                                        // Only the address, width and encoded value travel to
                                        // WriteComplete; the path is not carried.
                                        li.Add(new Item()
                                        {
                                            Address = itm.Address,
                                            ItemByte = itm.ItemByte,
                                            Value = value
                                        });
                                        // Marks the item so the write timer's check includes it;
                                        // the flag stays set until a successful completion or
                                        // Refresh.
                                        itm.WriteFlag = true;
                                    }
                                }
                            }
                            // If nothing matched, no event is raised and the timer is not armed,
                            // so this request never gets a completion.
                            if (li.Count > 0)
                            {
                                // The subscriber runs synchronously before the timer is armed, so
                                // the first check comes one UpdateRate interval after it returns.
                                WriteComplete(li.ToArray(), requestHandle);
                                AsyncWriteTimer.Close();
                                AsyncWriteTimer.Stop();
                                AsyncWriteTimer.Start();
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception, including one thrown by a WriteComplete subscriber, is logged and
                // swallowed; the caller sees no error.
                DeviceCommon.Log.Log.GetIns().WriteErrorLog(exc);
            }
        }
        protected override void AsyncWriteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes each check one-shot, so the timer does not keep firing while
            // this runs; the code below decides whether to arm it again.
            AsyncWriteTimer.Close();
            AsyncWriteTimer.Stop();
            try
            {
                List<DeviceServiceEx.Device.Item> li = new List<DeviceServiceEx.Device.Item>();
                if (Items != null)
                {
                    foreach (Item itm in Items)
                    {
                        // Write confirmation matches server entries by Address, whereas the read
                        // and data-change paths match by Path.
                        foreach (Item itemValue in ServerItems)
                        {
                            // Only the first server entry with the item's address is used, because
                            // of the break below.
                            if (itm.WriteFlag && itm.Address == itemValue.Address)
                            {
                                if (itm.ItemByte == (int)Item.ByteCount.OneBit ||
                                    itm.ItemByte == (int)Item.ByteCount.TowByte ||
                                    itm.ItemByte == (int)Item.ByteCount.OneTwoByte)
                                {
                                    // For single-register widths the reported value is the item's
                                    // own cached Value, not the server entry's; ResultID turns
                                    // true once the server entry's WriteFlag is false.
                                    li.Add(new DeviceServiceEx.Device.Item()
                                    {
                                        Path = itm.Path,
                                        Value = itm.Value,
                                        Byte = (int)itm.ItemByte,
                                        ClientHandle = itm.ClientHandle,
                                        DecimalDigit = itm.DecimalDigit,
                                        ResultID = itm.WriteFlag && !itemValue.WriteFlag
                                    });
                                }
                                else if (itm.ItemByte == (int)Item.ByteCount.FoutByte || itm.ItemByte == (int)Item.ByteCount.OneFourByte)
                                {
                                    // Four-byte widths occupy two registers: the partner is the
                                    // first non-system server entry with the same AddressType at
                                    // the next AddressNumber, so number 10 pairs with 11.
                                    var itm2 = ServerItems.Where((v) => v.AddressType == itemValue.AddressType &&
                                        !v.SystemFlag && v.AddressNumber == itemValue.AddressNumber + 1).FirstOrDefault();
                                    // Without a partner register the item is left out of the
                                    // result and therefore does not hold back completion.
                                    if (itm2 != null)
                                    {
                                        // The partner's text comes first, so "0001" at 11 and
                                        // "86A0" at 10 give "000186A0"; both server WriteFlags
                                        // must be clear for ResultID.
                                        li.Add(new DeviceServiceEx.Device.Item()
                                        {
                                            Path = itm.Path,
                                            Value = (itm2.Value != null ? itm2.Value.ToString() : "0") +
                                            (itemValue.Value != null ? itemValue.Value.ToString() : "0"),
                                            Byte = (int)itm.ItemByte,
                                            ClientHandle = itm.ClientHandle,
                                            DecimalDigit = itm.DecimalDigit,
                                            ResultID = itm.WriteFlag && !itemValue.WriteFlag && !itm2.WriteFlag
                                        });
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                // Completion needs a subscriber, at least one result and every ResultID true;
                // otherwise the timer is re-armed and the same check repeats each interval until
                // it passes or Refresh stops it.
                if (AsyncWriteComplete != null && li.Count > 0 && li.Where(ri => ri.ResultID == false).Count() == 0)
                {
                    // Flags are cleared before the report, so the next request reports only its own
                    // items.
                    foreach (Item itm in Items)
                    {
                        itm.WriteFlag = false;
                    }
                    // Results for all items that were still flagged go out together under the
                    // handle of the most recent AsyncWrite.
                    AsyncWriteComplete(li.ToArray(), WriteTransactionID);
                }
                else
                {
                    AsyncWriteTimer.Start();
                }
            }
            catch (Exception exc)
            {
                // An exception here leaves the timer stopped, so checking pauses until the next
                // AsyncWrite arms it again.
                DeviceCommon.Log.Log.GetIns().WriteErrorLog(exc);
            }
        }
        /// <summary>
        /// 异步读取数据
        /// </summary>
        /// <param name="ItemValues">Item列表</param>
        /// <param name="requestHandle">句柄</param>
        public override void AsyncRead(DeviceServiceEx.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Overwritten on every call, so a newer request's handle is the one a pending read
                // completion reports.
                ReadTransactionID = requestHandle;
                // AsyncReadTimer exists only when the group was built with IsRead.
                if (AsyncReadTimer != null)
                {
                    // Without a ReadComplete subscriber nothing is flagged, yet the timer below is
                    // still armed.
                    if (ReadComplete != null)
                    {
                        if (ItemValues == null)
                        {
                            // A null item list asks the device layer to read every configured
                            // item. Every item is flagged so the timer check confirms them all.
                            if (Items != null)
                            {
                                foreach (Item itm in Items)
                                {
                                    itm.ReadFlag = true;
                                }
                            }
                            // ToArray copies the list but not the items, so the subscriber gets
                            // the group's own Item objects rather than the stripped copies built
                            // below.
                            ReadComplete(Items == null ? null : Items.ToArray(), requestHandle);
                        }
                        else
                        {
                            List<Item> li = new List<Item>();
                            foreach (DeviceServiceEx.Device.Item di in ItemValues)
                            {
                                foreach (Item itm in Items)
                                {
                                    if (di.Path == itm.Path)
                                    {
                                        // Each match is sent as a new Item that carries only
                                        // Address and ItemByte; duplicate paths in the request
                                        // give duplicate entries.
                                        li.Add(new Item()
                                        {
                                            Address = itm.Address,
                                            ItemByte = itm.ItemByte
                                        });
                                        itm.ReadFlag = true;
                                    }
                                }
                            }
                            // With no match ReadComplete is skipped, but the timer is still armed
                            // and keeps checking any items left flagged earlier.
                            if (li.Count > 0)
                            {
                                ReadComplete(li.ToArray(), requestHandle);
                            }
                        }
                    }
                    AsyncReadTimer.Close();
                    AsyncReadTimer.Stop();
                    // Armed whether or not anything was requested, so the check runs one interval
                    // after this call.
                    AsyncReadTimer.Start();
                }
            }
            catch (Exception exc)
            {
                DeviceCommon.Log.Log.GetIns().WriteErrorLog(exc);
            }
        }
        /// <summary>
        /// 触发定时器异步读取
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void AsyncReadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // One-shot, as in the write check; the handler decides below whether to run again.
            AsyncReadTimer.Close();
            AsyncReadTimer.Stop();
            try
            {
                List<DeviceServiceEx.Device.Item> li = new List<DeviceServiceEx.Device.Item>();
                if (Items != null)
                {
                    foreach (Item itm in Items)
                    {
                        foreach (Item itemValue in ServerItems)
                        {
                            // Read confirmation matches server entries by Path, taking the first
                            // hit.
                            if (itm.ReadFlag && itm.Path == itemValue.Path)
                            {

                                if (itm.ItemByte == (int)Item.ByteCount.OneBit ||
                                    itm.ItemByte == (int)Item.ByteCount.TowByte ||
                                    itm.ItemByte == (int)Item.ByteCount.OneTwoByte)
                                {
                                    // Unlike the write check, the value comes from the server
                                    // entry; ResultID turns true once the server entry's ReadFlag
                                    // is false.
                                    li.Add(new DeviceServiceEx.Device.Item()
                                    {
                                        Path = itm.Path,
                                        Value = itemValue.Value,
                                        Byte = (int)itm.ItemByte,
                                        ClientHandle = itm.ClientHandle,
                                        DecimalDigit = itm.DecimalDigit,
                                        ResultID = itm.ReadFlag && !itemValue.ReadFlag
                                    });
                                }
                                else if (itm.ItemByte == (int)Item.ByteCount.FoutByte || itm.ItemByte == (int)Item.ByteCount.OneFourByte)
                                {
                                    // Only a server entry with PathSort 0 produces a result;
                                    // because the loop still breaks on the first path match, an
                                    // entry with another PathSort found first leaves the item out.
                                    if (itemValue.PathSort == 0)
                                    {
                                        // Pairs with the next address as in the write check: the
                                        // partner's text comes first, and both ReadFlags must be
                                        // clear for ResultID.
                                        var itm2 = ServerItems.Where((v) => v.AddressType == itemValue.AddressType &&
                                            !v.SystemFlag && v.AddressNumber == itemValue.AddressNumber + 1).FirstOrDefault();
                                        if (itm2 != null)
                                        {
                                            li.Add(new DeviceServiceEx.Device.Item()
                                            {
                                                Path = itm.Path,
                                                Value = (itm2.Value != null ? itm2.Value.ToString() : "0") +
                                                (itemValue.Value != null ? itemValue.Value.ToString() : "0"),
                                                Byte = (int)itm.ItemByte,
                                                ClientHandle = itm.ClientHandle,
                                                DecimalDigit = itm.DecimalDigit,
                                                ResultID = itm.ReadFlag && !itemValue.ReadFlag && !itm2.ReadFlag
                                            });
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                // Same completion rule as the write check: every ReadFlag is cleared and
                // AsyncReadComplete gets ReadTransactionID, or else the timer is re-armed.
                if (AsyncReadComplete != null && li.Count > 0 && li.Where(ri => ri.ResultID == false).Count() == 0)
                {
                    foreach (Item itm in Items)
                    {
                        itm.ReadFlag = false;
                    }
                    AsyncReadComplete(li.ToArray(), ReadTransactionID);
                }
                else
                {
                    AsyncReadTimer.Start();
                }
            }
            catch (Exception exc)
            {
                // An exception leaves the read timer stopped until the next AsyncRead arms it.
                DeviceCommon.Log.Log.GetIns().WriteErrorLog(exc);
            }
        }
        protected override void DataChangeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Declared outside the try so the finally block can reach it.
            List<DeviceServiceEx.Device.Item> li = new List<DeviceServiceEx.Device.Item>();
            try
            {
                // Stopped for the duration of the pass; the finally block always restarts it, so
                // polling goes on every UpdateRate ms even after an error.
                DataChangeTimer.Stop();
                DataChangeTimer.Close();
                if (Items != null)
                {
                    foreach (Item itm in Items)
                    {
                        foreach (Item itemValue in ServerItems)
                        {
                            // Items without a server entry with the same path keep their previous
                            // Value and so are not reported.
                            if (itm.Path == itemValue.Path)
                            {
                                if (itm.ItemByte == (int)Item.ByteCount.OneBit ||
                                    itm.ItemByte == (int)Item.ByteCount.TowByte ||
                                    itm.ItemByte == (int)Item.ByteCount.OneTwoByte)
                                {
                                    itm.Value = itemValue.Value;
                                }
                                else if (itm.ItemByte == (int)Item.ByteCount.FoutByte || itm.ItemByte == (int)Item.ByteCount.OneFourByte)
                                {
                                    if (itemValue.PathSort == 0)
                                    {
                                        var itm2 = ServerItems.Where((v) => v.AddressType == itemValue.AddressType &&
                                            !v.SystemFlag && v.AddressNumber == itemValue.AddressNumber + 1).FirstOrDefault();
                                        if (itm2 != null)
                                        {
                                            // Two-register values are joined as text, partner
                                            // first: "12" and "34" become "1234"; entries with a
                                            // nonzero PathSort leave the value unchanged.
                                            itm.Value = (itm2.Value != null ? itm2.Value.ToString() : "0") +
                                            (itemValue.Value != null ? itemValue.Value.ToString() : "0");
                                        }
                                    }
                                }
                                break;
                            }
                        }
                        // Change is detected with object Equals, so the boxed type matters: an int
                        // 1 and the string "1" count as different. Items whose Value is still null
                        // are never reported.
                        if (itm.Value != null && !itm.Value.Equals(itm.OldValue))
                        {
                            // Recorded before the event is built, so a change is reported only
                            // once, even if the DataChanged subscriber throws.
                            itm.OldValue = itm.Value;
                            DeviceServiceEx.Device.Item di = new DeviceServiceEx.Device.Item();
                            di.Path = itm.Path;
                            di.Value = itm.Value;
                            // For ItemType 0, BooleanValue is true only when the value's text is
                            // exactly "1".
                            if (itm.ItemType == 0)
                            {
                                di.BooleanValue = itm.Value != null && itm.Value.ToString() == "1";
                            }
                            di.Type = itm.ItemType.ToString();
                            di.Byte = (int)itm.ItemByte;
                            di.ClientHandle = itm.ClientHandle;
                            di.DecimalDigit = itm.DecimalDigit;
                            di.ResultID = true;
                            li.Add(di);
                        }
                    }
                    // All changes from one pass go out in a single call.
                    if (DataChanged != null && li.Count > 0)
                    {
                        DataChanged(li.ToArray(), TransactionID);
                    }
                }
            }
            catch (Exception exc)
            {
                DeviceCommon.Log.Log.GetIns().WriteErrorLog(exc);
            }
            finally
            {
                li.Clear();
                DataChangeTimer.Start();
            }
        }
        /// <summary>
        /// 刷新值
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // Cancels pending read and write checks and clears every flag, so outstanding
                // requests get no completion; the data-change timer keeps running.
                if (AsyncWriteTimer != null)
                {
                    AsyncWriteTimer.Close();
                    AsyncWriteTimer.Stop();
                }
                if (AsyncReadTimer != null)
                {
                    AsyncReadTimer.Close();
                    AsyncReadTimer.Stop();
                }
                if (Items != null)
                {
                    foreach (Item itm in Items)
                    {
                        itm.WriteFlag = false;
                        itm.ReadFlag = false;
                    }
                }
            }
            catch (Exception exc)
            {
                DeviceCommon.Log.Log.GetIns().WriteErrorLog(exc);
            }
        }
    }
}
