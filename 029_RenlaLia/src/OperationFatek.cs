using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using SubItem = DriverObject.SubItem;

using Log = Operation.Log;
using NetServer = Operation.NetWork.NetServer;
using NetUDPClient = Operation.NetWork.NetUDPClient;
using SubServer = Operation.SubServer;
using NetCallback = Operation.NetWork.NetCallback;
using Device = DriverObject.Device<DriverObject.Group<DriverObject.Item>>;
using DriverObject;

namespace RenlaLia
{
    public class OperationFatek : SubServer
    {
        private NetUDPClient netUdpClientOperation;     /**操作使用的通信收发客户端类..**/
        private ConcurrentBag<SubItem> ServerItems;                     /**操作使用的链表类信息.**/
        private Device ServerItem;                      /**设备信息.**/
        private NetServer netServer;                    /**服务器信息.**/

        /**操作完成之后通知表示类(true表示读,false表示写,List<SubItem>表示变动的值）**/
        public event Action<bool, List<SubItem>> OperationComplete;

        private SubItem StartItem;//定时器操作开始节点
        private string id;
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        private string deviceName;
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        public OperationFatek(Device ServerItem)
        {
            try
            {
                this.ID = Guid.NewGuid().ToString();  //设备ID
                this.ServerItem = ServerItem;
                netUdpClientOperation = new NetUDPClient();
                netUdpClientOperation.NetComplete += Operation_Complete;
                InitLoadItems(); //加载配置文件.
                LoadTimer();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG);
            }
        }

        /**
         * 加载配置文件.
         * */
        protected override void InitLoadItems()
        {
            try
            {
                ArrayList arr = new ArrayList();
                // This dereferences ServerItem before the null check below, so a null device is
                // only seen as an exception logged by the catch.
                arr.Add(string.Format("加载Fatek-{0},{1}-{2}", this.ID, this.ServerItem.ListItems.Count, this.ServerItem.Name));
                Log.GetIns().WriteReadmeLog(arr, Log.LogType.RUN);
                if (this.ServerItem != null)
                {
                    // ServerItems is rebuilt from scratch, so calling this again drops all pending
                    // read and write flags.
                    this.ServerItems = new ConcurrentBag<SubItem>();
                    this.DeviceName = this.ServerItem.Name;
                    this.ServerItem.ID = this.ID;
                    this.netServer = new NetServer();
                    this.netServer.LocalIP = this.ServerItem.LocalIP;
                    this.netServer.LocalPort = this.ServerItem.LocalPort;
                    this.netServer.RemoteIP = this.ServerItem.RemoteIP;
                    this.netServer.RemotePort = this.ServerItem.RemotePort;
                    foreach (Group<Item> sGroup in this.ServerItem.ListItems)
                    {
                        if (sGroup.ListItems != null)
                        {
                            // Sort is reset for every configured item, so PathSort counts only
                            // within one item: 0 for the first word, 1 for the second word of a
                            // Long.
                            int Sort = 0;
                            foreach (var Item in sGroup.ListItems)
                            {
                                Sort = 0;
                                SubItem subItem = new SubItem();
                                // The first character is taken as the area letter and the rest
                                // must parse as a decimal int, otherwise int.Parse throws and the
                                // whole load stops in the catch below. An address of one character
                                // or less gives an empty type and number 0.
                                string ItemType = Item.Address != null && Item.Address.Length > 1 ? Item.Address.Substring(0, 1) : "";//取出字母.
                                subItem.AddressType = ItemType;
                                // Address is rebuilt from the parsed number, so leading zeros are
                                // dropped: "D0010" becomes "D10".
                                subItem.AddressNumber = Item.Address != null && Item.Address.Length > 1 ? int.Parse(Item.Address.Substring(1, Item.Address.Length - 1)) : 0;    //取出数字.
                                subItem.Address = subItem.AddressType + subItem.AddressNumber;
                                // A DataType other than Boolean, Long or Short leaves ItemByte at
                                // its default, and no branch below sets ItemType for it.
                                if (Item.DataType == "Boolean")
                                {
                                    subItem.ItemByte = 0;//测点类型.按字读取，1,按位读取.0
                                    //单个点按位操作.设置ItemByte为0，读取的时候包含所有位，取.
                                }
                                else if (Item.DataType == "Long")
                                {
                                    subItem.ItemByte = 2;//测点类型.按字读取，1,按位读取.0
                                }
                                else if (Item.DataType == "Short")
                                {
                                    subItem.ItemByte = 1;//测点类型.按字读取，1,按位读取.0
                                }
                                subItem.PathSort = Sort++;//代表地址顺序.
                                // A Long takes two consecutive words. The extra SubItem at
                                // AddressNumber + 1 has the same Path and PathSort 1, and the
                                // words are joined back by Path and PathSort on read and split on
                                // write. For example, D100 gives D100 (PathSort 0) and D101
                                // (PathSort 1).
                                if (subItem.ItemByte == 2)
                                {
                                    subItem.ItemType = 1;//地址类型判断.0代表bool，1代表字.
                                    SubItem secondWordItem = new SubItem();
                                    secondWordItem.AddressType = subItem.AddressType;
                                    secondWordItem.AddressNumber = subItem.AddressNumber + 1;
                                    secondWordItem.Address = secondWordItem.AddressType + secondWordItem.AddressNumber;
                                    secondWordItem.ItemByte = 2;//测点类型.按字读取，1,按位读取.
                                    secondWordItem.ItemType = 1;//地址类型判断.0代表bool，1代表字.
                                    secondWordItem.PathSort = Sort++;//代表地址顺序.

                                    secondWordItem.ClientHandle = Item.ClientHandle;
                                    secondWordItem.DecimalDigit = Item.DecimalDigit;
                                    secondWordItem.Description = Item.Description;
                                    secondWordItem.Name = Item.Name;
                                    secondWordItem.OperationFlag = Item.OperationFlag;
                                    secondWordItem.OperationLength = Item.OperationLength;
                                    secondWordItem.Path = Item.Path;
                                    secondWordItem.ReadFlag = Item.ReadFlag;
                                    secondWordItem.ReadValue = Item.ReadValue;
                                    secondWordItem.ServerHandle = Item.ServerHandle;
                                    secondWordItem.SystemFlag = Item.SystemFlag;
                                    secondWordItem.Value = Item.Value;
                                    secondWordItem.WriteFlag = Item.WriteFlag;
                                    secondWordItem.WriteValue = Item.WriteValue;
                                    this.ServerItems.Add(secondWordItem);
                                }
                                else if (subItem.ItemByte == 1)
                                {
                                    subItem.ItemType = 1;//地址类型判断.0代表bool，1代表字.
                                }
                                else if (subItem.ItemByte == 0)
                                {
                                    subItem.ItemType = 0;//地址类型判断.0代表bool，1代表字.
                                }
                                subItem.ClientHandle = Item.ClientHandle;
                                subItem.DecimalDigit = Item.DecimalDigit;
                                subItem.Description = Item.Description;
                                subItem.Name = Item.Name;
                                subItem.OperationFlag = Item.OperationFlag;
                                subItem.OperationLength = Item.OperationLength;
                                subItem.Path = Item.Path;
                                subItem.ReadFlag = Item.ReadFlag;
                                subItem.ReadValue = Item.ReadValue;
                                subItem.ServerHandle = Item.ServerHandle;
                                subItem.SystemFlag = Item.SystemFlag;
                                subItem.Value = Item.Value;
                                subItem.WriteFlag = Item.WriteFlag;
                                subItem.WriteValue = Item.WriteValue;
                                this.ServerItems.Add(subItem);
                            }
                        }
                    }

                    // A ConcurrentBag gives no order, so this log lists items in no particular
                    // sequence. Sorting is always done explicitly by AddressType and AddressNumber
                    // elsewhere.
                    foreach (SubItem Item in this.ServerItems)
                    {
                        ArrayList arr2 = new ArrayList();

                        arr2.Add(string.Format("Path:{0},Name:{1},Address:{2},PathSort:{3},ItemType:{4},ItemByte:{5},AddressType:{6},AddressNumber:{7},DataType{8},SystemFlag:{9},Description:{10}",
                            Item.Path, Item.Name, Item.Address, Item.PathSort, Item.ItemType, Item.ItemByte, Item.AddressType, Item.AddressNumber, Item.DataType, Item.SystemFlag, Item.Description));
                        Log.GetIns().WriteReadmeLog(arr2, Log.LogType.CONFIG, "Items", ServerItem.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG);
            }
        }

        /**
         * 加载读/写操作项.
         * */
        public override void ReadRun(List<SubItem> ItemValues)
        {
            try
            {
                if (ItemValues != null)
                {
                    lock (this.lockOperation)
                    {
                        foreach (SubItem itemValue in ItemValues)
                        {
                            foreach (SubItem rItem in this.ServerItems.Where(si => si.Path == itemValue.Path))
                            {
                                rItem.ReadFlag = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG, "", ServerItem.Name);
            }
        }

        /// <summary>
        /// Turns requested values into per-word write values. Only the PathSort 0 entry of each
        /// Path is matched, and the inner break stops after it; the word split then spreads the
        /// value over all entries of that Path.
        /// </summary>
        public override void WriteRun(List<SubItem> ItemValues)
        {
            try
            {
                if (ItemValues != null)
                {
                    lock (this.lockOperation)
                    {
                        foreach (SubItem itemValue in ItemValues)
                        {
                            foreach (SubItem item in this.ServerItems)
                            {
                                if (itemValue.Path == item.Path && item.PathSort == 0)
                                {
                                    // The branch is picked by the caller's ItemByte, and the value
                                    // is read from the caller's item. A numeric string wins: any
                                    // non-zero integer becomes 1. Otherwise "true" or "false" is
                                    // used, and anything else becomes 0.
                                    if (itemValue.ItemByte == 0)//按BOOL型写入
                                    {
                                        int Value = 0;
                                        bool Result = int.TryParse((itemValue.Value??"0").ToString(), out Value);
                                        bool Value2 = false;
                                        bool Result2 = bool.TryParse((itemValue.Value ?? "false").ToString(), out Value2);
                                        item.WriteValue = Result ? (Convert.ToBoolean(Value) ? 1 : 0) : (Convert.ToBoolean(Value2) ? 1 : 0);
                                        item.WriteFlag = true;
                                    }
                                    else
                                    {
                                        if (itemValue.Value != null)
                                        {
                                            switch (itemValue.Value.GetType().Name.ToUpper())
                                            {
                                                case "STRING":
                                                    {
                                                        string Value = (itemValue.Value ?? "0").ToString();
                                                        byte[] bList = new ASCIIEncoding().GetBytes(Value);
                                                        StringBuilder R = new StringBuilder();
                                                        for (int i = 0; i < bList.Length; i++)
                                                        {
                                                            R.AppendFormat("{0:X2}", bList[i]);
                                                        }
                                                        // The pattern formats to \w{4}, splitting the hex
                                                        // text into 4-character words. A trailing group
                                                        // shorter than 4 characters is dropped. The text of
                                                        // each group is stored as WriteValue.
                                                        Match[] MatchValues = Regex.Matches(R.ToString(), string.Format(@"\w{1}{0}{2}", 4, "{", "}")).Cast<Match>().ToArray();
                                                        // Words are paired with items in descending PathSort
                                                        // order, so the first hex group goes to the highest
                                                        // PathSort. Items beyond the number of groups keep
                                                        // their old WriteValue and are not flagged.
                                                        var ItemList = this.ServerItems.Where(sItem => sItem.Path == item.Path).OrderByDescending(sItem => sItem.PathSort).ToList();
                                                        if (ItemList != null)
                                                        {
                                                            for (int i = 0; i < ItemList.Count; i++)
                                                            {
                                                                if (MatchValues.Count() > i)
                                                                {
                                                                    ItemList[i].WriteValue = MatchValues[i].ToString();
                                                                    ItemList[i].WriteFlag = true;
                                                                }
                                                            }
                                                        }
                                                        break;
                                                    }
                                                case "INT32":
                                                    {
                                                        int dValue = 0;
                                                        string sdValue = itemValue.Value == null ? "0" : itemValue.Value.ToString();
                                                        // Eight hex digits give two words. For example,
                                                        // 70000 becomes "00011170", split into "0001" and
                                                        // "1170". A value that does not parse as Int32 is
                                                        // written as zeros.
                                                        string fdValue = int.TryParse(sdValue, out dValue) ? dValue.ToString("X8") : "00000000";
                                                        Match[] MatchValues = Regex.Matches(fdValue, string.Format(@"\w{1}{0}{2}", 4, "{", "}")).Cast<Match>().ToArray();
                                                        var ItemList = this.ServerItems.Where(sItem => sItem.Path == item.Path).OrderByDescending(sItem => sItem.PathSort).ToList();
                                                        if (ItemList != null)
                                                        {
                                                            for (int i = 0; i < ItemList.Count; i++)
                                                            {
                                                                if (MatchValues.Count() > i)
                                                                {
                                                                    ItemList[i].WriteValue = MatchValues[i].ToString();
                                                                    ItemList[i].WriteFlag = true;
                                                                }
                                                            }
                                                        }
                                                        break;
                                                    }
                                                case "INT16":
                                                    {
                                                        short dValue = 0;
                                                        string sdValue = itemValue.Value == null ? "0" : itemValue.Value.ToString();
                                                        bool Result = short.TryParse(sdValue, out dValue);
                                                        // Short is written as four hex digits, so -1 becomes
                                                        // "FFFF". A value that does not parse becomes
                                                        // "0000".
                                                        item.WriteValue = (Result ? dValue.ToString("X4") : "0000");
                                                        item.WriteFlag = true;
                                                        break;
                                                    }
                                                case "BOOLEAN":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG, "", ServerItem.Name);
            }
        }

        /// <summary>
        /// On a reply timeout, all progress flags are cleared so the cycle restarts from the lowest
        /// address. System items are switched to 0, meaning no connection, and listeners are told.
        /// </summary>
        protected override void OperationAddressTimeout()
        {
            try
            {
                List<SubItem> ReadItems = new List<SubItem>();
                foreach (SubItem RItem in this.ServerItems)
                {
                    RItem.OperationFlag = 0;
                    RItem.OperationLength = 0;//置系统地址为0.
                    //处理系统标记项目.
                    if (RItem.SystemFlag)
                    {
                        if (RItem.Value == null || (RItem.Value).ToString() == "1")
                        {
                            RItem.Value = 0;
                            RItem.ReadValue = 0;
                            // ReadItems is not cleared inside the loop, so each notification also
                            // carries the system items already added before it.
                            ReadItems.Add(new SubItem() { Path = RItem.Path, ReadValue = 0, Value = 0 });
                            if (OperationComplete != null)
                            {
                                OperationComplete(true, ReadItems);
                            }
                        }
                    }
                }
                // After a timeout the cycle always restarts with reading, even if a write was
                // pending.
                this.isReadOrWrite = true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG, "", ServerItem.Name);
            }
            finally
            {
                // The next cycle is queued even when the handling above throws.
                bWork.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Called on every reply. A system item already at 1 is only refreshed, so listeners hear
        /// about connection-up just once for each change from 0 or null.
        /// </summary>
        protected override void CancelTimeout()
        {
            try
            {
                var SystemItems = ServerItems.Where(Item => Item.SystemFlag);
                foreach (SubItem SystemItem in SystemItems)
                {
                    if (SystemItem.Value == null || (SystemItem.Value).ToString() == "0")
                    {
                        SystemItem.Value = 1;
                        SystemItem.ReadValue = 1;
                        List<SubItem> ReadItems = new List<SubItem>();
                        ReadItems.Add(new SubItem() { Path = SystemItem.Path, ReadValue = 1, Value = 1 });
                        if (OperationComplete != null)
                        {
                            OperationComplete(true, ReadItems);
                        }
                    }
                    else
                    {
                        SystemItem.Value = 1;
                        SystemItem.ReadValue = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG, "", ServerItem.Name);
            }
        }

        protected override void OperationAddress()
        {
            try
            {
                ArrayList arr = new ArrayList();
                arr.Add(string.Format("加载{0},{1}-{2}开始启动", this.ID, this.ServerItem.ListItems.Count, this.ServerItem.Name));
                Log.GetIns().WriteReadmeLog(arr, Log.LogType.RUN);
                // Each call sends exactly one request. Operation_Complete records the result and
                // queues the next call, so the areas are polled one block at a time in ascending
                // address order.
                if (this.isReadOrWrite) //读取.
                {
                    // The lowest unread address starts the block. Ordering by the letter first
                    // keeps a block inside one area.
                    this.StartItem = this.ServerItems.Where(rItem => rItem.OperationFlag == 0 && !rItem.SystemFlag).OrderBy(rItem => rItem.AddressType).ThenBy(rItem => rItem.AddressNumber).FirstOrDefault();
                    if (this.StartItem != null)
                    {
                        if (this.StartItem.ItemType == 0)//按BOOL型读取.
                        {
                            //读取BOOL型.
                            int Lenght = 0;
                            var Value = this.BuildReadBit(this.netServer, this.StartItem, out Lenght);
                            this.netUdpClientOperation.Send(this.netServer, new NetCallback { StartItem = this.StartItem, Length = Lenght, OperationType = true }, Value);
                        }
                        else if (this.StartItem.ItemType == 1)
                        {
                            //读取并进行处理.
                            int Lenght = 0;
                            var Value = this.BuildReadByte(this.netServer, this.StartItem, out Lenght);
                            this.netUdpClientOperation.Send(this.netServer, new NetCallback { StartItem = this.StartItem, Length = Lenght, OperationType = true }, Value);
                        }
                    }
                    else
                    {
                        // With nothing left to read, the flags are reset and the next round
                        // starts. isReadOrWrite stays true here, so writing is reached only
                        // through the switch in Operation_Complete.
                        foreach (SubItem Item in this.ServerItems)
                        {
                            SubItem SItem = Item;
                            SItem.OperationFlag = 0;
                            SItem.OperationLength = 0;
                        }
                        this.bWork.RunWorkerAsync();
                    }
                }
                else
                {//写入
                    this.StartItem = this.ServerItems.Where(wItem => wItem.OperationFlag == 0 && !wItem.SystemFlag && wItem.WriteFlag).OrderBy(wItem => wItem.AddressType).ThenBy(wItem => wItem.AddressNumber).FirstOrDefault();
                    NetCallback CallBack = new NetCallback();
                    CallBack.ItemValues = new List<SubItem>();
                    if (this.StartItem != null)
                    {
                        // A batch holds at most 32 points, taken in address order from any area.
                        // The encoding of each value follows the point's own type.
                        foreach (var item in this.ServerItems.Where(iv => iv.OperationFlag == 0 && !iv.SystemFlag && iv.WriteFlag).OrderBy(s => s.AddressType).ThenBy(s => s.AddressNumber))
                        {
                            if (CallBack.ItemValues.Count < 32)
                            {
                                SubItem AItem = new SubItem();
                                AItem.Address = item.Address;
                                AItem.AddressNumber = item.AddressNumber;
                                AItem.AddressType = item.AddressType;
                                AItem.ItemType = item.ItemType;
                                // The value sent is kept, so the acknowledgement clears only a
                                // WriteFlag whose value has not changed since.
                                AItem.WriteValue = item.WriteValue;
                                if (item.ItemType == 0)
                                {
                                    bool dValue = false;
                                    bool rValue = bool.TryParse(item.WriteValue == null ? "0" : item.WriteValue.ToString(), out dValue);
                                    // WriteValue is either "true"/"false" or a numeric text in
                                    // which only "1" counts as set. A null WriteValue becomes 0.
                                    AItem.Value = rValue ? (dValue ? 1 : 0) : (Convert.ToString(item.WriteValue) == "1" ? 1 : 0);//写取非BOOL类型的布尔值.
                                }
                                else if (item.ItemType == 1)
                                {
                                    // Word values are sent as they are stored, so they must
                                    // already be 4 hex digits, as WriteRun produces.
                                    AItem.Value = item.WriteValue == null ? "0000" : item.WriteValue;
                                }
                                CallBack.ItemValues.Add(AItem);
                            }
                            else
                            {
                                break;
                            }
                        }
                        CallBack.StartItem = this.StartItem;
                        var writeValue = this.BuildWriteRandom(this.netServer, CallBack, out int Length);
                        CallBack.Length = Length;
                        CallBack.OperationType = false;
                        this.netUdpClientOperation.Send(this.netServer, CallBack, writeValue);
                    }
                    else
                    {
                        foreach (var rItem in this.ServerItems)
                        {
                            SubItem SItem = rItem;
                            SItem.OperationFlag = 0;
                            SItem.OperationLength = 0;
                        }
                        // With nothing to write, the cycle switches back to reading.
                        this.isReadOrWrite = !this.isReadOrWrite;
                        this.bWork.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RUN);
            }
            finally
            {
                // The reply timeout is armed after every send attempt. OperationAddressTimeout
                // fires when no reply stops it first.
                this.OperationTimerTimeout.Start();
            }
        }

        protected override void Operation_Complete(object sender, NetCallback netCallback, byte[] data)
        {
            // Any reply, even a failed one, counts as the link being up.
            this.CancelTimeout();
            try
            {
                this.OperationTimerTimeout.Close();
                this.OperationTimerTimeout.Stop();

                if (this.isReadOrWrite) //读取.
                {
                    int Errors = 0;
                    List<SubItem> ItemValues = null;
                    if (netCallback.StartItem.ItemType == 0)
                    {
                        ItemValues = this.ReturnReadBit(data, netCallback.StartItem, out Errors);
                        // An empty or failed parse returns without touching flags. The finally
                        // block still queues the same request again, so a device that keeps
                        // sending error replies is polled in a loop.
                        if (ItemValues == null || ItemValues.Count == 0) { return; }
                    }
                    else
                    {
                        ItemValues = this.ReturnReadByte(data, netCallback.StartItem, out Errors);
                        if (ItemValues == null || ItemValues.Count == 0) { return; }
                    }
                    if (netCallback.StartItem != null && ItemValues != null)
                    {
                        //不要搞错.ItemValue是要读的。rItem和p是原来的列表.
                        var pForRead = this.ServerItems.Where(rItem => rItem.OperationFlag == 0 && !rItem.SystemFlag && rItem.AddressType == netCallback.StartItem.AddressType && netCallback.StartItem.AddressNumber <= rItem.AddressNumber && rItem.AddressNumber < (netCallback.StartItem.AddressNumber + netCallback.StartItem.OperationLength)).OrderBy(rItem => rItem.AddressType).ThenBy(rItem => rItem.AddressNumber);
                        List<SubItem> ReadItems = new List<SubItem>();
                        foreach (var p in pForRead)
                        {
                            foreach (SubItem Item in ItemValues)
                            {
                                SubItem wItem = Item;
                                if (p.AddressType == wItem.AddressType && p.AddressNumber == wItem.AddressNumber)
                                {
                                    p.Value = wItem.Value;
                                    p.ReadValue = wItem.Value;
                                    p.ReadFlag = false;
                                    p.OperationFlag = 1;//已读取标记
                                    var tItem = new SubItem();
                                    var Items = this.ServerItems.Where(sItem => sItem.Path == p.Path).ToList();
                                    if (Items != null)
                                    {
                                        // A one-word point is reported at once. A multi-word point
                                        // is reported only after all its words have cleared
                                        // ReadFlag, with the words joined from the highest
                                        // PathSort down.
                                        if (Items.Count == 1)
                                        {
                                            tItem.Path = p.Path;
                                            tItem.Name = p.Name;
                                            tItem.Value = wItem.Value;
                                            tItem.ReadValue = wItem.Value;
                                            ReadItems.Add(tItem);
                                        }
                                        else if (Items.Where(rf => rf.ReadFlag).Count() == 0)
                                        {
                                            tItem.Path = p.Path;
                                            tItem.Name = p.Name;
                                            tItem.Value = string.Join("", Items.OrderByDescending(Itemvalue => Itemvalue.PathSort).Select(Itemvalue => Itemvalue.Value ?? ""));
                                            tItem.ReadValue = string.Join("", Items.OrderByDescending(Itemvalue => Itemvalue.PathSort).Select(Itemvalue => Itemvalue.ReadValue ?? ""));
                                            ReadItems.Add(tItem);
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        int Count = this.ServerItems.Where(rItem => rItem.OperationFlag == 0 && !rItem.SystemFlag).Count();
                        if (Count > 0)
                        {
                        }
                        else
                        {
                            //所有已经读取完成.
                            foreach (var rItem in this.ServerItems)
                            {
                                SubItem SItem = rItem;
                                // Once the read round is complete, points with a pending write are
                                // reopened (OperationFlag 0) so the write phase can pick them, and
                                // all others are closed.
                                if (!SItem.WriteFlag)
                                {
                                    SItem.OperationFlag = 1;
                                }
                                else
                                {
                                    SItem.OperationFlag = 0;
                                }
                                SItem.OperationLength = 0;
                            }
                            this.isReadOrWrite = !this.isReadOrWrite;
                        }
                    }
                }
                else
                {//写入
                    int Errors = 0;
                    var ItemValues = this.ReturnWriteRandom(data, netCallback, out Errors);
                    if (ItemValues == null || ItemValues.Count == 0) { return; }
                    {
                        if (netCallback.StartItem != null && ItemValues != null)
                        {
                            lock (this.lockOperation)
                            {
                                //已经写入的变为已写.
                                /**
                                 * 从Items中选取，以netCallback.ItemValues列表为准.
                                 * */
                                var pForWrite = this.ServerItems.Where(wItem => wItem.OperationFlag == 0 && !wItem.SystemFlag).OrderBy(wItem => wItem.AddressType).ThenBy(wItem => wItem.AddressNumber);
                                List<SubItem> ReadItems = new List<SubItem>();
                                foreach (var p in pForWrite)
                                {
                                    foreach (SubItem Item in ItemValues)
                                    {
                                        SubItem wItem = Item;
                                        // Replies are matched by area, number and the value sent, so a
                                        // write to D10 also clears the flags of any other item at D10
                                        // holding that value; one given a new value since stays flagged.
                                        if (p.AddressType == wItem.AddressType && p.AddressNumber == wItem.AddressNumber && Equals(p.WriteValue, wItem.WriteValue))
                                        {
                                            p.WriteFlag = false;
                                            p.OperationFlag = 1;//已写入
                                            var tItem = new SubItem();
                                            var Items = this.ServerItems.Where(sItem => sItem.Path == p.Path).ToList();
                                            if (Items != null)
                                            {
                                                if (Items.Count == 1)
                                                {
                                                    tItem.Path = p.Path;
                                                    tItem.Name = p.Name;
                                                    ReadItems.Add(tItem);
                                                }
                                                else if (Items.Where(rf => rf.WriteFlag).Count() == 0)
                                                {
                                                    tItem.Path = p.Path;
                                                    tItem.Name = p.Name;
                                                    ReadItems.Add(tItem);
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            // This count and the reset below run outside lockOperation, unlike the
                            // matching above.
                            int Count = this.ServerItems.Where(wItem => wItem.OperationFlag == 0 && !wItem.SystemFlag).Count();
                            if (Count > 0)
                            {
                            }
                            else
                            {
                                //所有已经写入完成.
                                foreach (var rItem in this.ServerItems)
                                {
                                    SubItem SItem = rItem;
                                    SItem.OperationFlag = 0;
                                    SItem.OperationLength = 0;
                                }
                                this.isReadOrWrite = !this.isReadOrWrite;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RUN);
            }
            finally
            {
                this.bWork.RunWorkerAsync();
            }
        }

        #region ==协议区==

        #region ==位型协议==

        private byte[] BuildReadBit(NetServer netServer, SubItem StartItem, out int Length)
        {
            /**
             * 功能
             * 44:连续位读
             * */
            try
            {
                if (StartItem.AddressType == "X" || StartItem.AddressType == "Y" || StartItem.AddressType == "T" || StartItem.AddressType == "C")
                {
                    // X, Y, T and C read from the start up to address 255. Because the check is
                    // true for any number above 0, every start but 0 reads 256 - n bits. For
                    // example, X10 gives 246.
                    if (StartItem.AddressNumber + 256 > 256)
                    {
                        StartItem.OperationLength = 256 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "M")
                {
                    // M is capped so the block ends at M2001. For example, M1900 gives 102 bits.
                    if (StartItem.AddressNumber + 256 > 2001)
                    {
                        StartItem.OperationLength = 2002 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "S")
                {
                    // S is capped so the block ends at S999.
                    if (StartItem.AddressNumber + 256 > 999)
                    {
                        StartItem.OperationLength = 1000 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }
                }

                if (StartItem.OperationLength > 0xFF)
                {
                    StartItem.OperationLength = 0xFF;
                }
                byte[] sohList = new byte[] { 0x02 };
                // Frame layout: STX, station as 2 hex digits, command 44, count as 2 hex digits,
                // area letter, 4-digit address, then LRC and ETX. The count is kept within two
                // hex digits.
                string mes = string.Format("{0:00}44{1:00}{2}{3}", netServer.StationNo.ToString("X2"), StartItem.OperationLength.ToString("X2"), StartItem.AddressType, StartItem.AddressNumber.ToString().PadLeft(4, '0'));
                byte[] mesList = Encoding.Default.GetBytes(mes);
                byte[] b = new byte[sohList.Length + mesList.Length];
                sohList.CopyTo(b, 0);
                mesList.CopyTo(b, sohList.Length);
                var lrc = this.BuildLRC(b);
                byte[] etxList = new byte[] { 0x03 };
                byte[] lrcList = new byte[b.Length + lrc.Length + etxList.Length];
                b.CopyTo(lrcList, 0);
                lrc.CopyTo(lrcList, b.Length);
                etxList.CopyTo(lrcList, b.Length + lrc.Length);
                // Expected reply size per requested bit, used by the receiver: (n + 9) * 2. For
                // example, 246 bits gives 510.
                Length = (StartItem.OperationLength + 9) * 2; //查询点个数.
                return lrcList;
            }
            catch (Exception ex)
            {
                Length = 2 * 9;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG);
                return new byte[] { };
            }
        }
        private List<SubItem> ReturnReadBit(byte[] recdata, SubItem StartItem, out int Errors)
        {
            try
            {
                List<SubItem> ReItems = new List<SubItem>();
                string mes = Encoding.Default.GetString(recdata);
                // Characters 5 onward are expected to hold the status at index 5 and the data from
                // index 6, with the last 3 characters being LRC and ETX. An error status sets
                // Errors to 100 and returns an empty list.
                if (mes.Length > 7 && mes[5] == '0')
                {
                    Errors = 0;
                    for (int i = 6; i < mes.Length - 3; i++)
                    {
                        // Extra characters beyond the requested count are ignored, and a short
                        // reply just yields fewer points.
                        if (StartItem.OperationLength > (i - 6))
                        {
                            SubItem rItem = new SubItem();
                            rItem.AddressType = StartItem.AddressType;
                            rItem.AddressNumber = StartItem.AddressNumber + (i - 6);
                            rItem.Address = rItem.AddressType + rItem.AddressNumber.ToString().PadLeft(4, '0');
                            rItem.Value = mes[i];
                            ReItems.Add(rItem);
                        }
                    }
                }
                else
                {
                    Errors = 100;
                }
                return ReItems;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG);
                return null;
            }
        }

        private byte[] BuildReadByte(NetServer netServer, SubItem StartItem, out int Length)
        {
            try
            {
                if (StartItem.AddressType == "D")
                {
                    // D is capped so the block ends at D4095, and R so it ends at R8071. Any other
                    // letter asks for 0 words.
                    if (StartItem.AddressNumber + 64 >= 4095)
                    {
                        StartItem.OperationLength = 4096 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 64;
                    }
                }
                else if (StartItem.AddressType == "R")
                {
                    if (StartItem.AddressNumber + 64 >= 8071)
                    {
                        StartItem.OperationLength = 8072 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 64;
                    }
                }
                else
                {
                    StartItem.OperationLength = 0;
                }
                byte[] sohList = new byte[] { 0x02 };
                // Word reads use command 46 with a 5-digit address. The count 64 formats as "40".
                string mes = string.Format("{0:00}46{1:00}{2}{3}", netServer.StationNo.ToString("X2"), StartItem.OperationLength.ToString("X2"), StartItem.AddressType, StartItem.AddressNumber.ToString().PadLeft(5, '0'));
                byte[] mesList = Encoding.Default.GetBytes(mes);
                byte[] b = new byte[sohList.Length + mesList.Length];
                sohList.CopyTo(b, 0);
                mesList.CopyTo(b, sohList.Length);
                var lrc = this.BuildLRC(b);
                byte[] etxList = new byte[] { 0x03 };
                byte[] lrcList = new byte[b.Length + lrc.Length + etxList.Length];
                b.CopyTo(lrcList, 0);
                lrc.CopyTo(lrcList, b.Length);
                etxList.CopyTo(lrcList, b.Length + lrc.Length);
                // Each word comes back as 4 hex characters. For example, 64 words gives (256 + 9)
                // * 2 = 530.
                Length = (StartItem.OperationLength * 4 + 9) * 2;//读取4字节，第一次为1.+9个LRC等.
                return lrcList;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG);
                Length = 2 * 9;
                return new byte[] { };
            }
        }
        private List<SubItem> ReturnReadByte(byte[] recdata, SubItem StartItem, out int Errors)
        {
            try
            {
                List<SubItem> ReItems = new List<SubItem>();
                string mes = Encoding.Default.GetString(recdata);
                if (mes.Length > 7 && mes[5] == '0')
                {
                    Errors = 0;
                    // A reply shorter than 6 + 4 * OperationLength throws here and is logged, and
                    // null is returned.
                    string cMess = mes.Substring(6, StartItem.OperationLength * 4);
                    Match[] mValues = Regex.Matches(cMess, string.Format(@"\w{1}{0}{2}", 4, "{", "}")).Cast<Match>().ToArray();

                    for (int i = 0; i < mValues.Length; i++)
                    {
                        SubItem rItem = new SubItem();
                        rItem.AddressType = StartItem.AddressType;
                        rItem.AddressNumber = StartItem.AddressNumber + i;
                        rItem.Address = rItem.AddressType + rItem.AddressNumber.ToString().PadLeft(5, '0');
                        rItem.Value = mValues[i].ToString();
                        ReItems.Add(rItem);
                    }
                }
                else
                {
                    Errors = 100;
                }
                return ReItems;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG);
                return null;
            }
        }

        #endregion

        #region ==连续写入指令==
        private byte[] BuildWriteBit(NetServer netServer, NetCallback netCallBack, out int Length)
        {
            Length = 0;
            return new byte[] { };
        }
        private List<DriverObject.Item> ReturnWriteBit(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            Errors = 100;
            return null;
        }
        private byte[] BuildWriteRandomBit(NetServer netServer, NetCallback netCallBack, out int Length)
        {
            Length = 0;
            return new byte[] { };
        }
        private List<DriverObject.Item> ReturnWriteRandomBit(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            Errors = 100;
            return null;
        }
        private byte[] BuildWriteByte(NetServer netServer, NetCallback netCallBack, out int Length)
        {
            Length = 0;
            return new byte[] { };
        }
        private List<DriverObject.Item> ReturnWriteByte(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            Errors = 100;
            return null;
        }
        private byte[] BuildWriteRandomByte(NetServer netServer, NetCallback netCallBack, out int Length)
        {
            Length = 0;
            return new byte[] { };
        }
        private List<DriverObject.Item> ReturnWriteRandomByte(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            Errors = 100;
            return null;
        }


        private byte[] BuildWriteRandom(NetServer netServer, NetCallback netCallBack, out int Length)
        {
            try
            {
                // Each entry is the area letter, the address padded to 4 digits for bits or 5 for
                // words, then the value text. The count field is in hex, so 32 items format as
                // "20".
                string DataList = string.Join("", netCallBack.ItemValues.Select(sItem => string.Format("{0}{1}{2}", sItem.AddressType, sItem.AddressNumber.ToString().PadLeft(sItem.ItemType == 0 ? 4 : 5, '0'), sItem.Value.ToString())));
                byte[] sohList = new byte[] { 0x02 };
                string mes = string.Format("{0:00}49{1:00}{2}", netServer.StationNo.ToString("X2"), netCallBack.ItemValues.Count.ToString("X2"), DataList);
                byte[] mesList = Encoding.Default.GetBytes(mes);
                byte[] b = new byte[sohList.Length + mesList.Length];
                sohList.CopyTo(b, 0);
                mesList.CopyTo(b, sohList.Length);
                var lrc = this.BuildLRC(b);
                byte[] etxList = new byte[] { 0x03 };
                byte[] lrcList = new byte[b.Length + lrc.Length + etxList.Length];
                b.CopyTo(lrcList, 0);
                lrc.CopyTo(lrcList, b.Length);
                etxList.CopyTo(lrcList, b.Length + lrc.Length);
                // A write acknowledgement has a fixed expected size, whatever the batch count.
                Length = 2 * 9;
                return lrcList;
            }
            catch (Exception ex)
            {
                Length = 2 + 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG);
                return new byte[] { };
            }
        }



        private List<SubItem> ReturnWriteRandom(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            try
            {
                List<SubItem> ReItems = new List<SubItem>();
                string mes = Encoding.Default.GetString(recdata);
                // Only a 9-character reply with status '0' is taken as success. All points of the
                // batch are then echoed back as written.
                if (mes.Length == 9 && mes[5] == '0')
                {
                    Errors = 0;
                    for (int i = 0; i < netCallBack.ItemValues.Count; i++)
                    {
                        SubItem rItem = new SubItem();
                        rItem.ItemType = netCallBack.ItemValues[i].ItemType;
                        rItem.AddressType = netCallBack.ItemValues[i].AddressType;
                        rItem.AddressNumber = netCallBack.ItemValues[i].AddressNumber;
                        rItem.Address = rItem.AddressType + rItem.AddressNumber;
                        rItem.WriteValue = netCallBack.ItemValues[i].WriteValue;
                        ReItems.Add(rItem);
                    }
                }
                else
                {
                    Errors = 100;
                }
                return ReItems;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG);
                return null;
            }
        }

        #endregion

        #endregion

        #region ==帮助区==

        /// <summary>
        /// 计算校验码.
        /// </summary>
        private byte[] BuildLRC(byte[] ParameterBytes)
        {
            try
            {
                int Lrc = 0;
                for (int i = 0; i < ParameterBytes.Length; i++)
                {
                    Lrc += Convert.ToChar(ParameterBytes[i]);
                }
                var BuildHighValue = 2;
                string LrcStr = Lrc.ToString(string.Format("X{0}", BuildHighValue));
                return Encoding.Default.GetBytes(LrcStr.Substring(LrcStr.Length - 2, 2));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.CONFIG);
                return new byte[] { };
            }
        }

        #endregion

    }
}
