/*
 * Passes a client's read, write and data-change requests for one group of items to whatever
 * subscribes to the request events, and reports results back through events. AsyncWrite and
 * AsyncRead match the requested paths against the group's Items, set WriteFlag or ReadFlag on
 * those items, pass a reduced request list to the WriteComplete or ReadComplete subscriber, and
 * restart a timer. On each tick of that timer, the flagged items are compared with the shared
 * ServerItems collection. AsyncWriteComplete or AsyncReadComplete is raised only once every
 * flagged item's server entry has cleared its own flag; otherwise the timer is started again and
 * the check repeats. A separate data-change timer copies current values from ServerItems into
 * Items and reports only the values that differ from the last reported one. DWord and DATA values
 * are joined from the server entry at an address and the entry at the next address number.
 */
using DeviceCommon.Log;
using DeviceCommon.SubEntity;
using DeviceServiceEx.Common.File;
using DeviceServiceEx.Device;
using DeviceServiceEx.NetWork.ReceiveEvent;
using DeviceServiceEx.Opc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using TelleRel;
using NorteFen.Collector;
using NorteFen.Handshake;
using NorteFen.Model;
using NorteFen.Properties;
using Item = DeviceServiceEx.Device.Item;

namespace NorteFen.Groups
{
    /// <summary>
    /// Adds the per-type value encoding and the flag polling on top of the timers, Items,
    /// ServerItems and transaction ids, which are members it inherits from SubGroup.
    /// </summary>
    internal class SubFx3uGroup : SubGroup
    {
        #region Variable

        /// <summary>
        /// Raised by AsyncRead with the request handle and the items to fetch: copies holding only
        /// Address and ItemByte, or the group's own Items for a whole-group read.
        /// </summary>
        internal override event ReadCompleteEventHandler ReadComplete;

        /// <summary>
        /// Raised by AsyncWrite with the request handle and one entry per matched item, carrying
        /// Address, ItemByte and the encoded Value.
        /// </summary>
        internal override event WriteCompleteEventHandler WriteComplete;

        /// <summary>
        /// Raised from the read timer once the server entry of every flagged item has cleared its
        /// ReadFlag, and carries the handle saved in ReadTransactionID.
        /// </summary>
        public override event AsyncReadCompleteEventHandler AsyncReadComplete;

        /// <summary>
        /// Raised from the write timer once the server entry of every flagged item has cleared its
        /// WriteFlag, and carries the handle saved in WriteTransactionID.
        /// </summary>
        public override event AsyncWriteCompleteEventHandler AsyncWriteComplete;

        /// <summary>
        /// Raised from the data-change timer with only the items whose value differs from their
        /// OldValue, tagged with the group's TransactionID.
        /// </summary>
        public override event DataChangedEventHandler DataChanged;

        #endregion

        #region Structure

        /// <summary>
        /// All settings are passed to SubGroup unchanged; ServerItems is the collection that the
        /// timer handlers read results from.
        /// </summary>
        public SubFx3uGroup(bool IsWrite, bool IsRead, bool IsDataChange, int UpdateRate, object TransactionID, ConcurrentBag<Model.Item> ServerItems)
            : base(IsWrite, IsRead, IsDataChange, UpdateRate, TransactionID, ServerItems)
        { }

        #endregion

        #region AsyncWrite

        /// <summary>
        /// AsyncWrite
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        public override void AsyncWrite(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The handle is saved before any check, so a request dropped below still replaces
                // the handle that a later AsyncWriteComplete will report.
                WriteTransactionID = requestHandle;
                // Nothing is sent unless the write timer exists, at least one value was given,
                // WriteComplete has a subscriber and Items is set; a request that fails any check
                // is ignored without notice.
                if (AsyncWriteTimer != null)
                {
                    if (ItemValues != null && ItemValues.Count() > 0)
                    {
                        if (WriteComplete != null)
                        {
                            if (Items != null)
                            {
                                List<Model.Item> list = new List<Model.Item>();
                                // Every requested value is compared by Path with every group item,
                                // so a path requested twice gives two entries and an unknown path
                                // gives none.
                                foreach (Item itemvalue in ItemValues)
                                {
                                    foreach (Model.Item item in Items)
                                    {
                                        if (itemvalue.Path == item.Path)
                                        {
                                            // The value starts at 0, so an ItemByte outside the
                                            // five handled kinds is sent as 0.
                                            object _itemValue = 0;
                                            if (item.ItemByte == (byte)ItemByte.Bit)
                                            {
                                                bool _b = false;
                                                // Bit accepts "True" or "False" in any case, or the
                                                // text "1"; anything else, including null, becomes
                                                // 0. For example, "true" gives 1, "1" gives 1 and
                                                // "2" gives 0.
                                                _itemValue = bool.TryParse((itemvalue.Value != null ? itemvalue.Value.ToString() : "0"), out _b) ? (_b ? 1 : 0) : (((itemvalue.Value != null ? itemvalue.Value.ToString() : "0") == "1") ? 1 : 0);
                                            }
                                            else if (item.ItemByte == (byte)ItemByte.Word)
                                            {
                                                short _s = 0;
                                                // Word parses a signed 16-bit value and writes it as
                                                // four uppercase hex digits: 300 gives "012C" and -1
                                                // gives "FFFF". Text that is not a short, such as
                                                // 40000, becomes "0000".
                                                _itemValue = short.TryParse((itemvalue.Value != null ? itemvalue.Value.ToString() : "0"), out _s) ? _s.ToString("X4") : "0000";
                                            }
                                            else if (item.ItemByte == (byte)ItemByte.DWord)
                                            {
                                                int _i = 0;
                                                // DWord does the same with a 32-bit int and eight
                                                // hex digits: 70000 gives "00011170", and text that
                                                // does not parse gives "00000000".
                                                _itemValue = int.TryParse((itemvalue.Value != null ? itemvalue.Value.ToString() : "0"), out _i) ? _i.ToString("X8") : "00000000";
                                            }
                                            else if (item.ItemByte == (byte)ItemByte.String)
                                            {
                                                string _s = (itemvalue.Value != null ? itemvalue.Value.ToString() : "0");
                                                byte[] bytes1 = new System.Text.ASCIIEncoding().GetBytes(_s);
                                                StringBuilder _os = new StringBuilder();
                                                for (int _i = 0; _i < bytes1.Length; _i++)
                                                {
                                                    _os.AppendFormat("{0:X2}", bytes1[_i]);
                                                }
                                                // String sends the ASCII codes as hex, padded or cut
                                                // to exactly four hex digits, which is two
                                                // characters: "AB" gives "4142", "A" gives "0041"
                                                // and "ABC" gives "4142". A null value is treated as
                                                // the character '0' and gives "0030".
                                                _itemValue = _os.ToString().Length <= 4 ? _os.ToString().PadLeft(4, '0') : _os.ToString().Substring(0, 4);
                                            }
                                            else if (item.ItemByte == (byte)ItemByte.DATA)
                                            {
                                                string _s = (itemvalue.Value != null ? itemvalue.Value.ToString() : "0");
                                                byte[] bytes1 = new System.Text.ASCIIEncoding().GetBytes(_s);
                                                StringBuilder _os = new StringBuilder();
                                                for (int _i = 0; _i < bytes1.Length; _i++)
                                                {
                                                    _os.AppendFormat("{0:X2}", bytes1[_i]);
                                                }
                                                // DATA uses the same scheme with eight hex digits,
                                                // which is four characters: "ABCDE" gives "41424344"
                                                // and "AB" gives "00004142".
                                                _itemValue = _os.ToString().Length <= 8 ? _os.ToString().PadLeft(8, '0') : _os.ToString().Substring(0, 8);
                                            }
                                            // Only Address, ItemByte and the encoded Value are
                                            // passed on; Path and ClientHandle stay on the group
                                            // item.
                                            list.Add(new Model.Item() { Address = item.Address, ItemByte = item.ItemByte, Value = _itemValue });
                                            // WriteFlag marks the item as waiting for
                                            // confirmation; AsyncWriteTimer_Elapsed considers only
                                            // flagged items and clears the flags only when the
                                            // whole batch confirms.
                                            item.WriteFlag = true;
                                        }
                                    }
                                }
                                if (list.Count > 0)
                                {
                                    // The subscriber is called synchronously before the timer is
                                    // stopped and started again, so the first confirmation check
                                    // follows one interval after it returns.
                                    WriteComplete(list.ToArray(), requestHandle);
                                    AsyncWriteTimer.Close();
                                    AsyncWriteTimer.Stop();
                                    AsyncWriteTimer.Start();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// AsyncWrite
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void AsyncWriteTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            // The timer is stopped first so that no further tick fires while this check runs; it
            // is started again only if confirmation is still outstanding.
            AsyncWriteTimer.Close();
            AsyncWriteTimer.Stop();
            try
            {
                List<Item> list = new List<Item>();
                if (Items != null)
                {
                    foreach (Model.Item item in Items)
                    {
                        // Only items still carrying WriteFlag are considered, and the break below
                        // means only the first ServerItems entry with the same Path is used.
                        foreach (Model.Item itemvalue in ServerItems)
                        {
                            if (item.WriteFlag && item.Path == itemvalue.Path)
                            {
                                if (item.ItemByte == (byte)ItemByte.Bit || item.ItemByte == (byte)ItemByte.Word || item.ItemByte == (byte)ItemByte.String)
                                {
                                    // Single-register kinds report the group item's own Value, and
                                    // each entry counts as confirmed once its server entry's
                                    // WriteFlag is false.
                                    list.Add(new Item()
                                    {
                                        Path = item.Path,
                                        Value = item.Value,
                                        Byte = item.ItemByte,
                                        ClientHandle = item.ClientHandle,
                                        DecimalDigit = item.DecimalDigit,
                                        ResultID = item.WriteFlag && !itemvalue.WriteFlag
                                    });
                                }
                                else if (item.ItemByte == (byte)ItemByte.DWord || item.ItemByte == (byte)ItemByte.DATA)
                                {
                                    // A two-register value is built only from the entry with
                                    // PathSort 0 and its partner: the entry with the same
                                    // AddressType, no SystemFlag and an AddressNumber one higher.
                                    // If PathSort is not 0 or the partner is missing, nothing is
                                    // added for the item.
                                    if (itemvalue.PathSort == 0)
                                    {
                                        Model.Item _itemValue = ServerItems.Where(an => an.AddressType == itemvalue.AddressType && !an.SystemFlag && an.AddressNumber == itemvalue.AddressNumber + 1).FirstOrDefault();
                                        if (_itemValue != null)
                                        {
                                            // The partner's text comes first, so a partner holding
                                            // "0001" and this entry holding "1170" give
                                            // "00011170". The write is confirmed only when neither
                                            // entry still has WriteFlag set.
                                            list.Add(new Item()
                                            {
                                                Path = item.Path,
                                                Value = (_itemValue.Value != null ? _itemValue.Value.ToString() : "0") + (itemvalue.Value != null ? itemvalue.Value.ToString() : "0"),
                                                Byte = item.ItemByte,
                                                ClientHandle = item.ClientHandle,
                                                DecimalDigit = item.DecimalDigit,
                                                ResultID = item.WriteFlag && (!itemvalue.WriteFlag && !_itemValue.WriteFlag)
                                            });
                                        }
                                    }
                                }
                                // Scanning of ServerItems stops after the first path match,
                                // whether or not an entry was added.
                                break;
                            }
                        }
                    }
                }
                // The batch is reported all at once. Any entry with ResultID false, an empty list
                // or a missing subscriber leaves every flag in place.
                if (AsyncWriteComplete != null && list.Count > 0 && list.Where(ri => ri.ResultID == false).Count() == 0)
                {
                    // Flags are cleared on every group item, not only those in the list, before
                    // the event is raised.
                    foreach (Model.Item item in Items)
                    {
                        item.WriteFlag = false;
                    }
                    AsyncWriteComplete(list.ToArray(), WriteTransactionID);
                }
                else
                {
                    // Starting the timer again makes this check poll each interval until the batch
                    // confirms or the timer is stopped elsewhere, as Refresh does.
                    AsyncWriteTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion

        #region AsyncRead

        /// <summary>
        /// AsyncRead
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        public override void AsyncRead(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The handle is saved as the one AsyncReadComplete will report, even when the
                // checks below drop the request.
                ReadTransactionID = requestHandle;
                if (AsyncReadTimer != null)
                {
                    if (ReadComplete != null)
                    {
                        if (ItemValues == null)
                        {
                            // A null item list asks for the whole group, and every item in the
                            // group is marked as requested.
                            if (Items != null)
                            {
                                foreach (Model.Item item in Items)
                                {
                                    item.ReadFlag = true;
                                }
                            }
                            // For a whole-group read the subscriber receives the group's own
                            // Items; when Items is null it receives null.
                            ReadComplete(Items == null ? null : Items.ToArray(), requestHandle);
                        }
                        else
                        {
                            List<Model.Item> list = new List<Model.Item>();
                            foreach (Item itemvalue in ItemValues)
                            {
                                foreach (Model.Item item in Items)
                                {
                                    if (itemvalue.Path == item.Path)
                                    {
                                        // Matched items are sent with only Address and ItemByte,
                                        // and ReadFlag on the group item records that a result is
                                        // awaited.
                                        list.Add(new Model.Item() { Address = item.Address, ItemByte = item.ItemByte });
                                        item.ReadFlag = true;
                                    }
                                }
                            }
                            if (list.Count > 0)
                            {
                                ReadComplete(list.ToArray(), requestHandle);
                            }
                        }
                    }
                    // The read timer is restarted whenever it exists, even if no ReadComplete
                    // subscriber received the request.
                    AsyncReadTimer.Close();
                    AsyncReadTimer.Stop();
                    AsyncReadTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// AsyncRead
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void AsyncReadTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            // This follows the same stop, check and restart pattern as the write timer, but is
            // driven by ReadFlag.
            AsyncReadTimer.Close();
            AsyncReadTimer.Stop();
            try
            {
                List<Item> list = new List<Item>();
                if (Items != null)
                {
                    foreach (Model.Item item in Items)
                    {
                        foreach (Model.Item itemvalue in ServerItems)
                        {
                            if (item.ReadFlag && item.Path == itemvalue.Path)
                            {
                                if (item.ItemByte == (byte)ItemByte.Bit || item.ItemByte == (byte)ItemByte.Word || item.ItemByte == (byte)ItemByte.String)
                                {
                                    // Unlike the write check, the reported Value is taken from the
                                    // ServerItems entry, not from the group item.
                                    list.Add(new Item()
                                    {
                                        Path = item.Path,
                                        Value = itemvalue.Value,
                                        Byte = item.ItemByte,
                                        ClientHandle = item.ClientHandle,
                                        DecimalDigit = item.DecimalDigit,
                                        ResultID = item.ReadFlag && !itemvalue.ReadFlag
                                    });
                                }
                                else if (item.ItemByte == (byte)ItemByte.DWord || item.ItemByte == (byte)ItemByte.DATA)
                                {
                                    // Two-register values are joined as in the write check, with
                                    // the partner's text first, and both entries must have
                                    // ReadFlag cleared.
                                    if (itemvalue.PathSort == 0)
                                    {
                                        Model.Item _itemValue = ServerItems.Where(an => an.AddressType == itemvalue.AddressType && !an.SystemFlag && an.AddressNumber == itemvalue.AddressNumber + 1).FirstOrDefault();
                                        if (_itemValue != null)
                                        {
                                            list.Add(new Item()
                                            {
                                                Path = item.Path,
                                                Value = (_itemValue.Value != null ? _itemValue.Value.ToString() : "0") + (itemvalue.Value != null ? itemvalue.Value.ToString() : "0"),
                                                Byte = item.ItemByte,
                                                ClientHandle = item.ClientHandle,
                                                DecimalDigit = item.DecimalDigit,
                                                ResultID = item.ReadFlag && (!itemvalue.ReadFlag && !_itemValue.ReadFlag)
                                            });
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                // Completion clears ReadFlag on every group item and reports with
                // ReadTransactionID; otherwise the timer restarts and the check repeats.
                if (AsyncReadComplete != null && list.Count > 0 && list.Where(ri => ri.ResultID == false).Count() == 0)
                {
                    foreach (Model.Item item in Items)
                    {
                        item.ReadFlag = false;
                    }
                    AsyncReadComplete(list.ToArray(), ReadTransactionID);
                }
                else
                {
                    AsyncReadTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion

        #region DataChange

        /// <summary>
        /// DataChange
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void DataChangeTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            List<Item> list = new List<Item>();
            try
            {
                // The timer is halted during the scan and restarted in finally, so polling
                // continues even after an exception has been logged.
                DataChangeTimer.Stop();
                DataChangeTimer.Close();
                if (Items != null)
                {
                    foreach (Model.Item item in Items)
                    {
                        foreach (Model.Item itemvalue in ServerItems)
                        {
                            // Only the first server entry with the same Path updates the item; if
                            // none matches, the item keeps its previous Value.
                            if (item.Path == itemvalue.Path)
                            {
                                if (item.ItemByte == (byte)ItemByte.Bit || item.ItemByte == (byte)ItemByte.Word || item.ItemByte == (byte)ItemByte.String)
                                {
                                    item.Value = itemvalue.Value;
                                }
                                else if (item.ItemByte == (byte)ItemByte.DWord || item.ItemByte == (byte)ItemByte.DATA)
                                {
                                    // Entries with AddressType "CN" are copied directly. Other
                                    // two-register entries are joined from the PathSort 0 entry
                                    // and the entry at the next address, as in the read and write
                                    // checks.
                                    if (itemvalue.AddressType == "CN")
                                    {
                                        item.Value = itemvalue.Value;
                                    }
                                    else
                                    {
                                        if (itemvalue.PathSort == 0)
                                        {
                                            Model.Item _itemValue = ServerItems.Where(an => an.AddressType == itemvalue.AddressType && !an.SystemFlag && an.AddressNumber == itemvalue.AddressNumber + 1).FirstOrDefault();
                                            if (_itemValue != null)
                                            {
                                                item.Value = (_itemValue.Value != null ? _itemValue.Value.ToString() : "0") + (itemvalue.Value != null ? itemvalue.Value.ToString() : "0");
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        }
                        // The change test runs for every item, matched or not. A null Value is
                        // never reported, and Equals compares by runtime type, so the string "1"
                        // and the int 1 count as different.
                        if (item.Value != null && !item.Value.Equals(item.OldValue))
                        {
                            // OldValue is updated before the event is raised, so a change is
                            // consumed even when DataChanged has no subscriber.
                            item.OldValue = item.Value;
                            // BooleanValue is true only for Bool-typed items whose Value text is
                            // exactly "1"; every other item gets false.
                            list.Add(new Item()
                            {
                                Path = item.Path,
                                Value = item.Value,
                                BooleanValue = item.ItemType == (byte)ItemType.Bool ? (item.Value != null ? (item.Value.ToString() == "1" ? 1 : 0) : 0) == 1 : false,
                                Type = item.ItemType.ToString(),
                                Byte = item.ItemByte,
                                ClientHandle = item.ClientHandle,
                                DecimalDigit = item.DecimalDigit,
                                ResultID = true
                            });
                        }
                    }
                }
                if (DataChanged != null && list.Count > 0)
                {
                    DataChanged(list.ToArray(), TransactionID);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
            finally
            {
                list.Clear();
                DataChangeTimer.Start();
            }
        }

        #endregion

        #region Refresh

        /// <summary>
        /// Refresh
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // Both polling timers are halted and all flags are cleared, so any pending async
                // read or write is dropped without a completion event. The data-change timer keeps
                // running.
                AsyncWriteTimer.Close();
                AsyncWriteTimer.Stop();
                AsyncReadTimer.Close();
                AsyncReadTimer.Stop();
                if (Items != null)
                {
                    foreach (Model.Item item in Items)
                    {
                        item.WriteFlag = false;
                        item.ReadFlag = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion
    }
}
