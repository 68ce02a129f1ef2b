/*
 * Runs a polling cycle against a device over TCP, alternating a read phase and a write phase.
 * GetDevice loads point definitions from an encrypted XML file into ListServerItems and
 * ServerItems, and CreateGroupTemp binds client groups to those points. OperationAddress then
 * picks the lowest pending point, builds a binary request with one of the Build methods and sends
 * it, and Operation_Complete hands the reply to the matching Return method and applies the result
 * to ServerItems. OperationFlag marks points already handled in the current phase, WriteFlag marks
 * points with a pending write, and isReadOrWrite selects the phase, which flips once no pending
 * point is left. The group completion handlers set ReadFlag, WriteFlag and WriteValue on the
 * shared ServerItems under lockWrite, and the write acknowledgement path takes the same lock.
 */
using DeviceCommon;
using DeviceCommon.Log;
using DeviceServiceEx;
using DeviceServiceEx.Device;
using DeviceServiceEx.Model;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using NorteFen.Model;
using DeviceItem = DeviceServiceEx.Device.Item;
using Item = NorteFen.Model.Item;

namespace NorteFen
{
    /// <summary>
    /// Each overridden method catches and logs its own exceptions, so a failure reaches the caller
    /// as an empty frame, a null list or skipped work rather than as an exception.
    /// </summary>
    public class SubFx3uServer: SubTypeServer
    {
        /// <summary>
        /// Holds the point chosen by the latest OperationAddress call. BuildWriteByte,
        /// ReturnWriteByte and Operation_Complete read its AddressType, so they depend on it still
        /// referring to the point of the request in flight.
        /// </summary>
        private Item StartItem;
        public SubFx3uServer(DeviceServer DeviceServer):base(DeviceServer)
        {
        }

        /// <summary>
        /// 读取线圈,输入点
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="StartItem"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal override byte[] BuildReadBit(DeviceServer DeviceServer, Item StartItem, out int Length)
        {
            // Caps how many points one request covers and stores that count in
            // StartItem.OperationLength, where ReturnReadBit and Operation_Complete use it. It
            // then packs a 12-byte frame: four fixed bytes, the 4-byte start number, the 2-byte
            // element code from FXSoftElementEnum and a 2-byte count. A type outside the listed
            // ones keeps whatever OperationLength it already had.
            try
            {
                if (StartItem.AddressType == "X" || StartItem.AddressType == "Y")
                {
                    // This test is true for any start above 0, so such a request runs up to point
                    // 255; only a start of 0 reads the full 256. Example: number 16 gives 240.
                    if (StartItem.AddressNumber + 256 > 256)
                    {
                        StartItem.OperationLength = 256 - StartItem.AddressNumber;
                    }
                    else {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "M")
                {
                    // M numbers fall into two ranges, 0–7679 and 8000–8511, and a request never
                    // crosses the end of its range. A start of 7650 gives 30 points, and a start
                    // between 7680 and 7999 gets length 0.
                    if (StartItem.AddressNumber <= 7679)
                    {
                        if (StartItem.AddressNumber + 256 > 7680)
                        {
                            StartItem.OperationLength = 7680 - StartItem.AddressNumber;
                        }
                        else {
                            StartItem.OperationLength = 256;
                        }
                    }
                    else if (StartItem.AddressNumber >= 8000)
                    {
                        if (StartItem.AddressNumber + 256 > 8512)
                        {
                            StartItem.OperationLength = 8512 - StartItem.AddressNumber;
                        }
                        else {
                            StartItem.OperationLength = 256;
                        }
                    }
                    else {
                        StartItem.OperationLength = 0;
                    }
                }
                else if (StartItem.AddressType == "S")
                {
                    // S stops at 4095: a start of 3900 gives 196 points.
                    if (StartItem.AddressNumber + 256 > 4096)
                    {
                        StartItem.OperationLength = 4096 - StartItem.AddressNumber;
                    }
                    else {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "TS")
                {
                    // TS stops at 511: a start of 400 gives 112 points.
                    if (StartItem.AddressNumber + 256 > 512)
                    {
                        StartItem.OperationLength = 512 - StartItem.AddressNumber;
                    }
                    else {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "CS")
                {
                    // CS uses the same rule as X and Y: any start above 0 reads up to point 255.
                    if (StartItem.AddressNumber + 256 > 256)
                    {
                        StartItem.OperationLength = 256 - StartItem.AddressNumber;
                    }
                    else {
                        StartItem.OperationLength = 256;
                    }
                }
                // Only the first byte differs among the request builders in this class, and each
                // Return method expects that byte back with 0x80 added.
                byte[] sendData1 = { 0x00, 0xFF,0xA,0 };
                // BitConverter follows the machine's byte order, so on a little-endian host the
                // start number goes out as four bytes, low byte first.
                byte[] sendData2 = BitConverter.GetBytes(StartItem.AddressNumber);
                // Enum.Parse throws for a type name that FXSoftElementEnum lacks, and the catch
                // then returns an empty frame.
                int SoftElementEnum = (int)Enum.Parse(typeof(FXSoftElementEnum), StartItem.AddressType);
                byte[] sendData3 = BitConverter.GetBytes(Int16.Parse(SoftElementEnum.ToString()));
                // A full 256-point request is sent with count 0, and any shorter length is sent as
                // itself.
                byte[] sendData4 = BitConverter.GetBytes(Int16.Parse(StartItem.OperationLength >= 256 ? "0" : StartItem.OperationLength.ToString()));
                byte[] sendDatall = new byte[sendData1.Length + sendData2.Length + sendData3.Length + sendData4.Length];
                sendData1.CopyTo(sendDatall, 0);
                sendData2.CopyTo(sendDatall, sendData1.Length);
                sendData3.CopyTo(sendDatall, sendData1.Length + sendData2.Length);
                sendData4.CopyTo(sendDatall, sendData1.Length + sendData2.Length + sendData3.Length);
                // Each reply byte carries two points, so the expected size is half the count
                // rounded up, plus the two header bytes: 256 points give 130 and 5 points give 5.
                Length = (int)Math.Ceiling((StartItem.OperationLength / 2.0))+2;
                return sendDatall;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                // On failure the out length is the bare two-byte header size and the frame is
                // empty.
                Length = 2;
                return new byte[0];
            }
        }
        /// <summary>
        /// 返回读取线圈,输入点
        /// </summary>
        /// <param name="recdata"></param>
        /// <param name="StartItem"></param>
        /// <param name="Errors"></param>
        /// <returns></returns>
        internal override List<Item> ReturnReadBit(byte[] recdata, Item StartItem, out int Errors)
        {
            // Accepts a reply only if it is longer than the header and starts with 0x80 0x00.
            // Every hex digit after the header is then one point, counted up from StartItem, and
            // only the first OperationLength digits become items, because the last byte holds a
            // spare digit when the count is odd. Errors is 100 for a rejected reply and 0
            // otherwise, including when an exception produces a null result.
            try
            {
                List<Item> ListItem = new List<Item>();
                if (recdata.Length > 2)
                {
                    if (recdata[0] == 0x80 && recdata[1] == 0x00)
                    {
                        Errors = 0;
                        // Example: the reply 80 00 10 11 00 gives the text 101100, and with
                        // OperationLength 5 the points get '1', '0', '1', '1', '0'.
                        var buf = Regex.Replace(BitConverter.ToString(recdata, 2), "-", "");
                        for (int indexq = 0; indexq < buf.Length; indexq++)
                        {
                            if (StartItem.OperationLength > indexq)
                            {
                                Item items = new Item();
                                items.AddressType = StartItem.AddressType;
                                items.AddressNumber = StartItem.AddressNumber + indexq;
                                // Address is rebuilt as the type plus a five-digit number, for
                                // example X00016; Operation_Complete matches on AddressType and
                                // AddressNumber, not on this text.
                                items.Address = items.AddressType + items.AddressNumber.ToString().PadLeft(5, '0');
                                // Value is set to the digit as a char, not as a number or a
                                // string.
                                items.Value = buf[indexq];
                                ListItem.Add(items);
                            }
                        }
                    }
                    else {
                        Errors = 100;
                    }
                }
                else {
                    Errors = 100;
                }
                return ListItem;
            }
            catch (Exception ex)
            {
                // An exception gives Errors 0 and a null list, which Operation_Complete treats the
                // same way as an empty list.
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                return null;
            }
        }
        /// <summary>
        /// 读取数据寄存器,定时器,计数器
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="StartItem"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal override byte[] BuildReadByte(DeviceServer DeviceServer, Item StartItem, out int Length)
        {
            // Uses the same frame layout as BuildReadBit with a different first byte. Here the
            // count is in words, is capped at 64 (32 for CN) and is never sent as 0.
            try
            {
                if (StartItem.AddressType == "D")
                {
                    // D is split at 8000. Below it, a request stops at 7999, so a start of 7950
                    // gives 50; from 8000 up it stops at 8511, so a start of 8480 gives 32.
                    if (StartItem.AddressNumber <= 7999)
                    {
                        if (StartItem.AddressNumber + 64 >= 7999)
                        {
                            StartItem.OperationLength = 8000 - StartItem.AddressNumber;
                        }
                        else {
                            StartItem.OperationLength = 64;
                        }
                    }
                    else if (StartItem.AddressNumber >= 8000)
                    {
                        if (StartItem.AddressNumber + 64 >= 8512)
                        {
                            StartItem.OperationLength = 8512 - StartItem.AddressNumber;
                        }
                        else {
                            StartItem.OperationLength = 64;
                        }
                    }
                    else
	                {
		                StartItem.OperationLength=0;
	                }
                }
                else if (StartItem.AddressType == "R")
                {
                    // R reads 64 words unless the request would reach 32767, in which case it runs
                    // to 32767: a start of 32740 gives 28.
                    if (StartItem.AddressNumber + 64 < 32767)
                    {
                        StartItem.OperationLength = 64;
                    }
                    else {
                        StartItem.OperationLength = 32768 - StartItem.AddressNumber;
                    }
                }
                else if(StartItem.AddressType == "TN")
                {
                    // TN stops at 511: a start of 480 gives 32 words.
                    if (StartItem.AddressNumber + 64 > 512)
                    {
                        StartItem.OperationLength = 512 - StartItem.AddressNumber;
                    }
                    else {
                        StartItem.OperationLength = 64;
                    }
                }
                else if (StartItem.AddressType == "CN")
                {
                    // CN is read 32 counters at a time and stops at 255: a start of 240 gives 16.
                    if (StartItem.AddressNumber + 32 > 256)
                    {
                        StartItem.OperationLength = 256 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 32;
                    }
                }
                byte[] sendData1 = { 0x01, 0xFF,0xA,0x00 };
                byte[] sendData2 = BitConverter.GetBytes(StartItem.AddressNumber);
                int SoftElementEnum = (int)Enum.Parse(typeof(FXSoftElementEnum), StartItem.AddressType);
                byte[] sendData3 = BitConverter.GetBytes(Int16.Parse(SoftElementEnum.ToString()));
                // For CN the count sent is twice OperationLength, because each CN value takes four
                // bytes in the reply; other types send OperationLength as it is.
                byte[] sendData4 = BitConverter.GetBytes(StartItem.AddressType == "CN" ? Int16.Parse((StartItem.OperationLength * 2).ToString()) : Int16.Parse(StartItem.OperationLength.ToString()));
                byte[] sendDatall = new byte[sendData1.Length + sendData2.Length + sendData3.Length + sendData4.Length];
                sendData1.CopyTo(sendDatall, 0);
                sendData2.CopyTo(sendDatall, sendData1.Length);
                sendData3.CopyTo(sendDatall, sendData1.Length + sendData2.Length);
                sendData4.CopyTo(sendDatall, sendData1.Length + sendData2.Length + sendData3.Length);
                // The expected reply is two header bytes plus two bytes per word, or four bytes
                // per CN counter. For example, 64 words give 130 bytes.
                Length = (StartItem.OperationLength * (StartItem.AddressType == "CN" ? 4 : 2)) + 2;
                return sendDatall;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                Length = 2;
                return new byte[0];
            }
        }
        /// <summary>
        /// 返回读取数据寄存器,定时器,计数器
        /// </summary>
        /// <param name="recdata"></param>
        /// <param name="StartItem"></param>
        /// <param name="Errors"></param>
        /// <returns></returns>
        internal override List<Item> ReturnReadByte(byte[] recdata, Item StartItem, out int Errors)
        {

            // Accepts a reply longer than the header that starts with 0x81 0x00. The bytes after
            // the header become hex text, which is cut into 8-digit pieces for CN or 4-digit
            // pieces otherwise, and each piece becomes one item numbered up from StartItem. Unlike
            // ReturnReadBit, the item count follows the reply size, not OperationLength.
            try
            {
                List<Item> ListItem = new List<Item>();
                if (recdata.Length > 2)
                {
                    if (recdata[0] == 0x81 && recdata[1] == 0x00)
                    {
                        Errors = 0;
                        var buf = Regex.Replace(BitConverter.ToString(recdata, 2), "-", "");
                        Match[] Pattern;
                        Item items;
                        if (StartItem.AddressType == "CN")
                        {
                            // The format string yields the pattern \w{8}; the braces are passed as
                            // arguments so that string.Format leaves them in place.
                            Pattern= Regex.Matches(buf, string.Format(@"\w{1}{0}{2}", 8, "{", "}")).Cast<Match>().ToArray();
                            for (int indexq = 0; indexq < Pattern.Length; indexq++)
                            {
                                items = new Item();
                                items.AddressType = StartItem.AddressType;
                                items.AddressNumber = StartItem.AddressNumber + indexq;
                                items.Address = items.AddressType + items.AddressNumber.ToString().PadLeft(5, '0');
                                // Parsing the digits as a number and then taking its bytes
                                // reverses them on a little-endian host: reply bytes 78 56 34 12
                                // become the text 12345678, most significant digit first.
                                byte[] buff = BitConverter.GetBytes(Convert.ToUInt32(Pattern[indexq].ToString(), 16));
                                items.Value = Regex.Replace(BitConverter.ToString(buff), "-", "");
                                ListItem.Add(items);
                            }
                        }
                        else {
                            Pattern= Regex.Matches(buf, string.Format(@"\w{1}{0}{2}", 4, "{", "}")).Cast<Match>().ToArray();
                            for (int indexq = 0; indexq < Pattern.Length; indexq++)
                            {
                                items = new Item();
                                items.AddressType = StartItem.AddressType;
                                items.AddressNumber = StartItem.AddressNumber + indexq;
                                items.Address = items.AddressType + items.AddressNumber.ToString().PadLeft(5, '0');
                                // The same reversal applies to one word: reply bytes 34 12 give
                                // the text 1234.
                                byte[] buff = BitConverter.GetBytes(Convert.ToUInt16(Pattern[indexq].ToString(), 16));
                                items.Value = Regex.Replace(BitConverter.ToString(buff), "-", "");
                                ListItem.Add(items);
                            }
                        }
                    }
                    else {
                        Errors = 100;
                    }
                }
                else {
                    Errors = 100;
                }
                return ListItem;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                return null;
            }
        }
        /// <summary>
        /// 写入线圈,输入点
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="netCallBack"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal override byte[] BuildWriteRandomBit(DeviceServer DeviceServer, NetCallback netCallBack, out int Length)
        {
            try
            {
                // Builds a write for scattered bit points: the four fixed bytes, a 2-byte item
                // count, then for each item its 4-byte number, 2-byte element code and one value
                // byte. Three items give 4 + 2 + 3 × 7 = 27 bytes. Length 2 asks for only the two
                // header bytes back.
                byte[] sendData1 = { 0x04, 0xFF,0xA,0 };
                byte[] sendData2 = BitConverter.GetBytes(Int16.Parse(netCallBack.ItemValues.Count.ToString()));
                List<byte> SendData3 = new List<byte>();
                foreach (Item items in netCallBack.ItemValues)
                {
                    byte[] b1 = BitConverter.GetBytes(items.AddressNumber);
                    int SoftElementEnum = (int)Enum.Parse(typeof(FXSoftElementEnum), items.AddressType);
                    byte[] b2 = BitConverter.GetBytes(Int16.Parse(SoftElementEnum.ToString()));
                    // Value is read as hex text and cast to a byte; OperationAddress always
                    // supplies 1 or 0 here.
                    byte b3 = (byte)Convert.ToInt32(items.Value.ToString(), 16);
                    SendData3.AddRange(b1);
                    SendData3.AddRange(b2);
                    SendData3.Add(b3);
                }
                byte[] sendDatall = new byte[sendData1.Length + sendData2.Length + SendData3.Count];
                sendData1.CopyTo(sendDatall, 0);
                sendData2.CopyTo(sendDatall, sendData1.Length);
                SendData3.CopyTo(sendDatall, sendData1.Length + sendData2.Length);
                Length = 2;
                return sendDatall;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                Length = 2;
                return new byte[0];
            }
        }
        /// <summary>
        /// 返回写入线圈,输入点
        /// </summary>
        /// <param name="recdata"></param>
        /// <param name="netCallBack"></param>
        /// <param name="Errors"></param>
        /// <returns></returns>
        internal override List<Item> ReturnWriteRandomBit(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            // A reply of at least two bytes that starts with 0x84 0x00 counts as success. The sent
            // items are then echoed back, each carrying the WriteValue captured when the frame was
            // built, so Operation_Complete can compare it with the live value.
            try
            {
                List<Item> ListItem = new List<Item>();
                if (!(recdata.Length < 2))
                {
                    if (recdata[0] == 0x84 && recdata[1] == 0x00)
                    {
                        Errors = 0;
                        for (int indexq = 0; indexq < netCallBack.ItemValues.Count; indexq++)
                        {
                            Item items = new Item();
                            items.AddressType = netCallBack.ItemValues[indexq].AddressType;
                            items.AddressNumber = netCallBack.ItemValues[indexq].AddressNumber;
                            items.Address = items.AddressType + items.AddressNumber.ToString().PadLeft(5, '0');
                            items.WriteValue = netCallBack.ItemValues[indexq].WriteValue;
                            ListItem.Add(items);
                        }
                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else {
                    Errors = 100;
                }
                return ListItem;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                return null;
            }
        }
        /// <summary>
        /// 写入线圈,输入点
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="netCallBack"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal override byte[] BuildWriteBit(DeviceServer DeviceServer, NetCallback netCallBack, out int Length)
        {
            try
            {
                // Builds a write for a contiguous run of bit points starting at
                // netCallBack.StartItem: the four fixed bytes, the 4-byte start number, the 2-byte
                // element code, a 2-byte point count, then the values packed two to a byte.
                byte[] sendData1 = { 0x02, 0xFF,0xA,0x00 };
                byte[] sendData2 = BitConverter.GetBytes(netCallBack.StartItem.AddressNumber);
                int SoftElementEnum = (int)Enum.Parse(typeof(FXSoftElementEnum), netCallBack.StartItem.AddressType);
                byte[] sendData3 = BitConverter.GetBytes(Int16.Parse(SoftElementEnum.ToString()));
                byte[] sendData4 = BitConverter.GetBytes(Int16.Parse(netCallBack.ItemValues.Count.ToString()));
                int Count=(int)Math.Ceiling((double)netCallBack.ItemValues.Count / 2) * 2;
                // Values are joined as text and padded with '0' to an even length, and each pair
                // of digits is then read as one hex byte with the first point in the high digit.
                // Values 1, 0, 1 give 1010, which becomes the bytes 0x10 0x10.
                var buf=string.Join("", netCallBack.ItemValues.Select(v => v.Value)).PadRight(Count,'0');
                Match[] Pattern = Regex.Matches(buf, string.Format(@"\w{1}{0}{2}", 2, "{", "}")).Cast<Match>().ToArray();
                byte[] sendData5 = new byte[Pattern.Length];
                for (int i = 0; i < sendData5.Length; i++)
                {
                    sendData5[i] = (byte)Convert.ToInt32(Pattern[i].ToString(), 16);
                }
                byte[] sendData6 = new byte[sendData1.Length + sendData2.Length + sendData3.Length + sendData4.Length + sendData5.Length];
                sendData1.CopyTo(sendData6, 0);
                sendData2.CopyTo(sendData6, sendData1.Length);
                sendData3.CopyTo(sendData6, sendData1.Length + sendData2.Length);
                sendData4.CopyTo(sendData6, sendData1.Length + sendData2.Length + sendData3.Length);
                sendData5.CopyTo(sendData6, sendData1.Length + sendData2.Length + sendData3.Length + sendData4.Length);
                Length = 2;
                return sendData6;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                Length = 2;
                return new byte[0];
            }
        }
        /// <summary>
        /// 返回写入线圈,输入点
        /// </summary>
        /// <param name="recdata"></param>
        /// <param name="netCallBack"></param>
        /// <param name="Errors"></param>
        /// <returns></returns>
        internal override List<Item> ReturnWriteBit(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            // Success requires a reply of at least two bytes that starts with 0x82 0x00; the
            // echoed items carry no WriteValue.
            try
            {
                List<Item> ListItem = new List<Item>();
                if (!(recdata.Length < 2))
                {
                    if (recdata[0] == 0x82 && recdata[1] == 0x00)
                    {
                        Errors = 0;
                        for (int indexq = 0; indexq < netCallBack.ItemValues.Count; indexq++)
                        {
                            Item items = new Item();
                            items.AddressType = netCallBack.ItemValues[indexq].AddressType;
                            items.AddressNumber = netCallBack.ItemValues[indexq].AddressNumber;
                            items.Address = items.AddressType + items.AddressNumber.ToString().PadLeft(5, '0');
                            ListItem.Add(items);
                        }
                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else
                {
                    Errors = 100;
                }
                return ListItem;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                return null;
            }
        }
        /// <summary>
        /// 写入数据寄存器,定时器,计数器
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="netCallBack"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal override byte[] BuildWriteByte(DeviceServer DeviceServer, NetCallback netCallBack, out int Length)
        {
            try
            {
                // Builds a write for a contiguous run of words: the four fixed bytes, the 4-byte
                // start number, the 2-byte element code, a 2-byte word count, then the values. The
                // CN check reads the StartItem field rather than netCallBack.StartItem, and
                // OperationAddress sets both to the same point before calling here.
                byte[] sendData1 = { 0x03, 0xFF,0xA,0x00 };
                byte[] sendData2 = BitConverter.GetBytes(netCallBack.StartItem.AddressNumber);
                int SoftElementEnum = (int)Enum.Parse(typeof(FXSoftElementEnum), netCallBack.StartItem.AddressType);
                byte[] sendData3 = BitConverter.GetBytes(Int16.Parse(SoftElementEnum.ToString()));
                byte[] sendData4;
                if (StartItem.AddressType == "CN")
                {
                    // Each CN value goes out as four bytes, so the word count is doubled: 3
                    // counters are sent as 6.
                    sendData4 = BitConverter.GetBytes(Int16.Parse((netCallBack.ItemValues.Count * 2).ToString()));
                }
                else
                {
                    sendData4 = BitConverter.GetBytes(Int16.Parse(netCallBack.ItemValues.Count.ToString()));
                }
                // Each value is hex text that is parsed and written low byte first on a
                // little-endian host, which reverses what ReturnReadByte does: 1234 goes out as 34
                // 12. Text wider than the target type (four digits, or eight for CN) throws, and
                // an empty frame is returned.
                string[] ss2 = netCallBack.ItemValues.Select(v => v.Value.ToString()).ToArray();
                List<byte> SendData5 = new List<byte>();
                for (int i = 0; i < ss2.Length; i++)
                {
                    if (StartItem.AddressType == "CN") {
                        byte[] b1 = BitConverter.GetBytes(Convert.ToInt32(ss2[i].ToString(), 16));
                        SendData5.AddRange(b1);
                    }
                    else {
                        byte[] b1 = BitConverter.GetBytes(Convert.ToInt16(ss2[i].ToString(), 16));
                        SendData5.AddRange(b1);
                    }
                }
                byte[] sendDatall = new byte[sendData1.Length + sendData2.Length + sendData3.Length + sendData4.Length + SendData5.Count];
                sendData1.CopyTo(sendDatall, 0);
                sendData2.CopyTo(sendDatall, sendData1.Length);
                sendData3.CopyTo(sendDatall, sendData1.Length + sendData2.Length);
                sendData4.CopyTo(sendDatall, sendData1.Length + sendData2.Length + sendData3.Length);
                SendData5.CopyTo(sendDatall, sendData1.Length + sendData2.Length + sendData3.Length + sendData4.Length);
                Length = 2;
                return sendDatall;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                Length = 2;
                return new byte[0];
            }
        }
        /// <summary>
        /// 返回写入数据寄存器,定时器,计数器
        /// </summary>
        /// <param name="recdata"></param>
        /// <param name="netCallBack"></param>
        /// <param name="Errors"></param>
        /// <returns></returns>
        internal override List<Item> ReturnWriteByte(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            // Success requires a reply of at least two bytes that starts with 0x83 0x00. Address
            // here is padded to five digits for R and four for other types, based on the StartItem
            // field; Operation_Complete matches on AddressType and AddressNumber instead.
            try
            {
                List<Item> ListItem = new List<Item>();
                if (!(recdata.Length < 2))
                {
                    if (recdata[0] == 0x83 && recdata[1] == 0x00)
                    {
                        Errors = 0;
                        for (int indexq = 0; indexq < netCallBack.ItemValues.Count; indexq++)
                        {
                            Item items = new Item();
                            items.AddressType = netCallBack.ItemValues[indexq].AddressType;
                            items.AddressNumber = netCallBack.ItemValues[indexq].AddressNumber;
                            items.Address = items.AddressType + items.AddressNumber.ToString().PadLeft(StartItem.AddressType == "R" ? 5 : 4, '0');
                            items.WriteValue = netCallBack.ItemValues[indexq].WriteValue;
                            ListItem.Add(items);
                        }
                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else {
                    Errors = 100;
                }
                return ListItem;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
                return null;
            }
        }

        /// <summary>
        /// 读取点位值
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        internal override void CreateGroup_ReadComplete(Item[] ItemValues, object requestHandle)
        {
            // Sets ReadFlag on every requested item and on its ServerItems entry, found by
            // Address. Only the first entry with a matching Address is considered. An entry whose
            // ItemByte is 2 or 102 is flagged only together with the non-system entry of the same
            // type at the next number; without that partner, neither entry gets the flag.
            try
            {
                // lockWrite is also held by CreateGroup_WriteComplete and by the acknowledgement
                // handling in Operation_Complete.
                lock (lockWrite)
                {
                    foreach (var s in ItemValues)
                    {
                        s.ReadFlag = true;
                        foreach (var item in ServerItems)
                        {
                            if (s.Address == item.Address)
                            {
                                if (item.ItemByte == 0 || item.ItemByte == 1 || item.ItemByte == 101)
                                {
                                    item.ReadFlag = true;
                                }
                                else if (item.ItemByte == 2 || item.ItemByte == 102)
                                {
                                    var item2 = ServerItems.Where(an => an.AddressType == item.AddressType && !an.SystemFlag && an.AddressNumber == item.AddressNumber + 1).FirstOrDefault();
                                    if (item2 != null)
                                    {
                                        item.ReadFlag = true;
                                        item2.ReadFlag = true;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
            }
        }

        /// <summary>
        /// 写入点位值
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        internal override void CreateGroup_WriteComplete(Item[] ItemValues, object requestHandle)
        {

            // Copies each written value onto its ServerItems entry and sets WriteFlag there;
            // OperationAddress uses that flag to choose points for the next write phase. The
            // branch follows the incoming item's ItemByte, whereas CreateGroup_ReadComplete
            // follows the stored entry's.
            try
            {
                lock (lockWrite)
                {
                    foreach (var s in ItemValues)
                    {
                        s.WriteFlag = true;
                        foreach (var item in ServerItems)
                        {
                            if (s.Address == item.Address)
                            {
                                if (s.ItemByte == 0)
                                {
                                    item.WriteValue = s.Value;
                                    item.WriteFlag = true;
                                }
                                else if (s.ItemByte == 1 || s.ItemByte == 101)
                                {
                                    item.WriteValue = s.Value;
                                    item.WriteFlag = true;
                                }
                                else if (s.ItemByte == 2 || s.ItemByte == 102)
                                {
                                    // A CN entry keeps its whole eight-digit value in one point;
                                    // other two-word points are split across the entry and the one
                                    // after it.
                                    if (item.AddressType == "CN")
                                    {
                                        item.WriteValue = s.Value;
                                        item.WriteFlag = true;
                                    }
                                    else {
                                        var item2 = ServerItems.Where(an => an.AddressType == item.AddressType && !an.SystemFlag && an.AddressNumber == item.AddressNumber + 1).FirstOrDefault();
                                        if (item2 != null)
                                        {
                                            // The text must have at least eight characters. Digits
                                            // 4–7 go to the lower number and digits 0–3 to the
                                            // next one, so 0001E240 puts E240 on N and 0001 on
                                            // N+1. Shorter text throws, which ends the loop and
                                            // leaves the later items of this call unapplied.
                                            item.WriteValue = s.Value.ToString().Substring(4, 4);
                                            item.WriteFlag = true;
                                            item2.WriteValue = s.Value.ToString().Substring(0, 4);
                                            item2.WriteFlag = true;
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Server);
            }
        }

        /// <summary>
        /// 创建组
        /// </summary>
        /// <param name="Group"></param>
        /// <param name="GroupName"></param>
        /// <returns></returns>
        protected override ISubGroup CreateGroupTemp(Group<DeviceItem> Group, string GroupName)
        {
            // Refuses a group name that already exists, logging a note and returning null.
            // Otherwise it builds a SubFx3uGroup that shares ServerItems, then looks up each group
            // item's Path in the configuration that GetDevice stored for this server and copies
            // the configured Address and Byte into a new Model.Item. GetDevice must run first; if
            // no matching server entry is found, every item is skipped silently.
            try
            {
                if (ExistGroup(Group.Name))
                {
                    ArrayList mlist = new ArrayList();
                    mlist.Add(string.Format("{0} 组已存在", Group.Name));
                    Log.GetIns().WriteReadmeLog(mlist, Log.LogType.Readme, "Exist");
                    return null;
                }
                var subGroup = new Groups.SubFx3uGroup(Group.Write, Group.Read, Group.DataChange, Group.UpdateRate, Group.TransactionID, ServerItems);
                subGroup.DeviceGroup = Group;
                subGroup.GroupName = Group.Name;
                subGroup.Items = new List<Model.Item>();
                // The ListServerItems entry whose Name equals DeviceServer.ServerName supplies the
                // configured groups.
                var server = ListServerItems.Cast<Server<Group<DeviceItem>>>().Where(n => n.Name == DeviceServer.ServerName).FirstOrDefault();
                foreach (var item in Group.ListItems)
                {
                    if (server != null && server.ListItems != null)
                    {
                        // Searches the configured groups for one that holds an item with this
                        // Path; the first such group wins, and a Path found nowhere is logged and
                        // left out of the group.
                        var group = server.ListItems.Where(g => g.ListItems.Any(Ipath => Ipath.Path.Equals(item.Path))).FirstOrDefault();
                        if (group != null && group.ListItems != null && group.ListItems.Count > 0)
                        {
                            foreach (var items in group.ListItems)
                            {
                                if (items.Path == item.Path)
                                {
                                    subGroup.Items.Add(new Model.Item()
                                    {
                                        Path = item.Path,
                                        ClientHandle = item.ClientHandle,
                                        DecimalDigit=item.DecimalDigit,
                                        Address = items.Address,
                                        ItemByte = items.Byte
                                    });
                                    // Byte is also written back onto the caller's item, so it
                                    // carries the same 0, 1 or 2 that GetDevice set from DataType.
                                    item.Byte = items.Byte;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            ArrayList mlist = new ArrayList();
                            mlist.Add(string.Format("{0}Server中不存在", item.Path));
                            Log.GetIns().WriteReadmeLog(mlist, Log.LogType.Readme, "Exist");
                        }
                    }
                }
                // Only the directions the group enables get a completion handler attached.
                if (Group.Write)
                {
                    subGroup.WriteComplete += CreateGroup_WriteComplete;
                }
                if (Group.Read)
                {
                    subGroup.ReadComplete += CreateGroup_ReadComplete;
                }
                // The group is registered only after its handlers are attached.
                SubGroups.Add(subGroup);
                return subGroup;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RWFile);
                return null;
            }
        }
        /// <summary>
        /// 加载设备点位
        /// </summary>
        /// <param name="DeviceServer"></param>
        internal override void GetDevice(DeviceServer DeviceServer)
        {
            // Loads this server's configuration from the encrypted file NorteFen.van in the base
            // directory. The Device element whose Name equals ServerName becomes a server entry in
            // ListServerItems, each child element becomes a group and each grandchild a point.
            // Points are also added to ServerItems as Model.Item entries, which the polling cycle
            // reads and writes. A malformed number in a matching Device aborts the load at that
            // point; ServerItems entries already added stay, and the error is logged.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                string path = AppDomain.CurrentDomain.BaseDirectory + "\\NorteFen.van";
                xmlDoc = new XmlDocument();
                // With no resolver set, external references in the XML are not fetched while it is
                // parsed.
                xmlDoc.XmlResolver = null;
                var text = FileEncryptDecrypt.Decrypt(path, "<FILE_DECRYPT_KEY>");
                xmlDoc.InnerXml = text;
                XmlElement root = xmlDoc.DocumentElement;
                XmlNodeList NodeList = root.GetElementsByTagName("Device");
                ListServerItems.Clear();
                foreach (XmlNode node in NodeList)
                {
                    if (node.Attributes["Name"] != null && node.Attributes["Name"].Value == DeviceServer.ServerName)
                    {
                        Server<Group<DeviceItem>> serverItem = new Server<Group<DeviceItem>>();
                        serverItem.ListItems = new List<Group<DeviceItem>>();
                        if (node.Attributes["Name"] != null) serverItem.ServerName = node.Attributes["Name"].Value;
                        if (node.Attributes["RemoteIP"] != null) serverItem.RemoteIP = node.Attributes["RemoteIP"].Value;
                        // int.Parse throws on a non-numeric value, which ends the whole load in
                        // the catch.
                        if (node.Attributes["RemotePort"] != null) serverItem.RemotePort = int.Parse(node.Attributes["RemotePort"].Value);
                        if (node.Attributes["LocalIP"] != null) serverItem.LocalIP = node.Attributes["LocalIP"].Value;
                        if (node.Attributes["LocalPort"] != null) serverItem.LocalPort = int.Parse(node.Attributes["LocalPort"].Value);
                        if (node.Attributes["StationNo"] != null) serverItem.StationNo = int.Parse(node.Attributes["StationNo"].Value);
                        if (node.Attributes["PortName"] != null) serverItem.PortName = node.Attributes["PortName"].Value;
                        if (node.Attributes["BaudRate"] != null) serverItem.BaudRate = int.Parse(node.Attributes["BaudRate"].Value);
                        if (node.Attributes["Parity"] != null)
                        {
                            // An enum name that fails to parse leaves the property at its default
                            // instead of failing the load.
                            var be = Enum.TryParse(node.Attributes["Parity"].Value, out System.IO.Ports.Parity by);
                            if (be)
                            {
                                serverItem.Parity = by;
                            }
                        }
                        if (node.Attributes["DataBits"] != null) serverItem.DataBits = int.Parse(node.Attributes["DataBits"].Value);
                        if (node.Attributes["StopBits"] != null)
                        {
                            var be = Enum.TryParse(node.Attributes["StopBits"].Value, out System.IO.Ports.StopBits by);
                            if (be)
                            {
                                serverItem.StopBits = by;
                            }
                        }
                        if (node.Attributes["Model"] != null)
                        {
                            var be = Enum.TryParse(node.Attributes["Model"].Value, out PLCModelEnum by);
                            if (be)
                            {
                                serverItem.PMEnum = by;
                            }
                        }
                        XmlNodeList NodeListGerChild0 = ((XmlElement)node).ChildNodes;
                        Group<DeviceItem> group = new Group<DeviceItem>();
                        group.ListItems = new List<DeviceItem>();
                        // Each server starts with a _RealTime group holding _NoError. Its
                        // Model.Item is marked SystemFlag, so the polling selections, which all
                        // filter on !SystemFlag, skip it.
                        group.Name = "_RealTime";
                        DeviceItem item = new DeviceItem();
                        Model.Item ItemModel = new Model.Item();
                        ItemModel.Name = "_NoError";
                        item.Path = group.Name + "." + ItemModel.Name;
                        item.Name = "_NoError";
                        group.ListItems.Add(item);
                        ItemModel.SystemFlag = true;
                        ServerItems.Add(ItemModel);
                        serverItem.ListItems.Add(group);
                        foreach (XmlNode nodeGer in NodeListGerChild0)
                        {
                            group = new Group<DeviceItem>();
                            group.ListItems = new List<DeviceItem>();
                            if (nodeGer.Attributes["Name"] != null) group.Name = nodeGer.Attributes["Name"].Value;
                            XmlNodeList NodeListGerChild = ((XmlElement)nodeGer).ChildNodes;
                            foreach (XmlNode nodechild2 in NodeListGerChild)
                            {
                                item = new DeviceItem();
                                Model.Item ItemModel_T = null;
                                ItemModel = new Model.Item();
                                if (nodechild2.Attributes["Name"] != null)
                                {
                                    ItemModel.Name = nodechild2.Attributes["Name"].Value;
                                    // Paths join serverItem.Name, the group name and the point
                                    // name with dots, and CreateGroupTemp matches client items on
                                    // this text.
                                    ItemModel.Path = serverItem.Name + "." + group.Name + "." + ItemModel.Name;
                                    item.Path = serverItem.Name + "." + group.Name + "." + ItemModel.Name;
                                    item.Name = nodechild2.Attributes["Name"].Value;
                                }
                                if (nodechild2.Attributes["Address"] != null)
                                {
                                    ItemModel.Address = nodechild2.Attributes["Address"].Value;
                                }
                                // The first letter gives the type. T and C take two letters, such
                                // as TN or CS, and the rest is a decimal number, so CN100 gives
                                // type CN and number 100.
                                ItemModel.AddressType = (ItemModel.Address != null && ItemModel.Address.Length > 1) ? ItemModel.Address.Substring(0, 1) : "";
                                if (ItemModel.AddressType == "T" || ItemModel.AddressType == "C")
                                {
                                    ItemModel.AddressType = (ItemModel.Address != null && ItemModel.Address.Length > 2) ? ItemModel.Address.Substring(0, 2) : "";
                                    ItemModel.AddressNumber = (ItemModel.Address != null && ItemModel.Address.Length > 2) ? int.Parse(ItemModel.Address.Substring(2, ItemModel.Address.Length - 2)) : 0;
                                    item.Address = nodechild2.Attributes["Address"].Value;
                                }
                                else {
                                    // X and Y numbers are octal in the file: X17 becomes number
                                    // 15, and both Address texts are rewritten as X00015.
                                    if (ItemModel.AddressType == "X" || ItemModel.AddressType == "Y")
                                    {
                                        string Text = (ItemModel.Address != null && ItemModel.Address.Length > 1) ? ItemModel.Address.Substring(1, ItemModel.Address.Length - 1) : "0";
                                        try
                                        {
                                            ItemModel.AddressNumber = Convert.ToInt32(Text, 8);
                                            item.Address = ItemModel.AddressType + ItemModel.AddressNumber.ToString("00000");
                                            ItemModel.Address = ItemModel.AddressType + ItemModel.AddressNumber.ToString("00000");
                                        }
                                        catch {
                                            // If the octal text does not parse, break leaves the
                                            // loop over this group's points. This point and every
                                            // later one in the group are dropped, but the group
                                            // itself is still added.
                                            break;
                                        }
                                    }
                                    else {
                                        // Other types read the rest as decimal, so D100 gives 100;
                                        // an int.Parse failure aborts the whole load.
                                        ItemModel.AddressNumber = (ItemModel.Address != null && ItemModel.Address.Length > 1) ? int.Parse(ItemModel.Address.Substring(1, ItemModel.Address.Length - 1)) : 0;
                                        item.Address = nodechild2.Attributes["Address"].Value;
                                    }
                                }
                                // A point whose DataType is missing, or is not Boolean, Short or
                                // Long, still joins its group but gets no ServerItems entry, so
                                // the polling cycle never reads or writes it.
                                if (nodechild2.Attributes["DataType"] != null)
                                {
                                    if (nodechild2.Attributes["DataType"].Value == "Boolean")
                                    {
                                        // Boolean points use ItemType 0, which sends them down the
                                        // bit read and write paths; Short and Long use ItemType 1,
                                        // the word paths.
                                        ItemModel.ItemByte = 0;
                                        ItemModel.ItemType = 0;
                                        ItemModel.PathSort = 0;
                                        item.Byte = 0;
                                        // Only the first point with a given Address gets an entry;
                                        // later points with the same Address reach that entry
                                        // through Address matching in the completion handlers.
                                        if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                        {
                                            ItemModel.SystemFlag = false;
                                            ServerItems.Add(ItemModel);
                                        }
                                    }
                                    else if (nodechild2.Attributes["DataType"].Value == "Short")
                                    {
                                        ItemModel.ItemByte = 1;
                                        ItemModel.ItemType = 1;
                                        ItemModel.PathSort = 0;
                                        item.Byte = 1;
                                        if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                        {
                                            ItemModel.SystemFlag = false;
                                            ServerItems.Add(ItemModel);
                                        }
                                    }
                                    else if (nodechild2.Attributes["DataType"].Value == "Long")
                                    {
                                        // A Long keeps ItemByte 1 on its server entry but Byte 2
                                        // on its configuration item. CreateGroupTemp passes that 2
                                        // on as the group item's ItemByte, and
                                        // CreateGroup_WriteComplete branches on it.
                                        ItemModel.ItemByte = 1;
                                        ItemModel.ItemType = 1;
                                        ItemModel.PathSort = 0;
                                        item.Byte = 2;
                                        // A CN counter already holds a whole long in one point, so
                                        // only non-CN types get a second entry at the next number.
                                        if (ItemModel.AddressType == "CN")
                                        {
                                            if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                            {
                                                ItemModel.SystemFlag = false;
                                                ServerItems.Add(ItemModel);
                                            }
                                        }
                                        else {
                                            if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                            {
                                                ItemModel.SystemFlag = false;
                                                ServerItems.Add(ItemModel);
                                            }
                                            ItemModel_T = new Model.Item();
                                            ItemModel_T.Path = serverItem.Name + "." + group.Name + "." + ItemModel.Name;
                                            ItemModel_T.PathSort = 0;
                                            ItemModel_T.Name = ItemModel.Name;
                                            ItemModel_T.AddressType = ItemModel.AddressType;
                                            ItemModel_T.AddressNumber = ItemModel.AddressNumber + 1;
                                            // The partner's Address has no zero padding, for
                                            // example D101 for a point at D100; the completion
                                            // handlers find it by type and number, not by this
                                            // text.
                                            ItemModel_T.Address = ItemModel_T.AddressType + ItemModel_T.AddressNumber;
                                            ItemModel_T.ItemByte = ItemModel.ItemByte;
                                            ItemModel_T.ItemType = ItemModel.ItemType;
                                            if (!ServerItems.Any(ii => ii.Address == ItemModel_T.Address))
                                            {
                                                ItemModel_T.SystemFlag = false;
                                                ServerItems.Add(ItemModel_T);
                                            }
                                        }
                                    }
                                }
                                group.ListItems.Add(item);
                            }
                            serverItem.ListItems.Add(group);
                        }
                        ListServerItems.Add(serverItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RWFile);
            }
        }
        /// <summary>
        /// 开始读取或写入
        /// </summary>
        protected override void OperationAddress()
        {
            // Performs one step of the cycle. In the read phase it sends one read request for the
            // lowest pending point. In the write phase it gathers flagged points into one write
            // request, or, if none remain, resets the per-point flags and switches to reading.
            // Points are ordered by the AddressType text and then by number, and only a connected
            // TCP client sends anything; the UDP and COM cases do nothing.
            try
            {
                if (isReadOrWrite)
                {
                    // OperationFlag 0 means the point has not yet been handled in this phase. The
                    // Build call below also sets the point's OperationLength, which
                    // Operation_Complete uses to find the range just read.
                    StartItem = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag).OrderBy(Item => Item.AddressType).ThenBy(Item => Item.AddressNumber).FirstOrDefault();
                    if (StartItem != null)
                    {
                        if (StartItem.ItemType == 0)
                        {
                            // The request is built even while disconnected; only the send depends
                            // on IsConnect.
                            var buf = BuildReadBit(DeviceServer, StartItem, out int Length);
                            if (IsConnect)
                            {
                                switch (DeviceServer.DDTEnum)
                                {
                                    case DeviceDriverTypeEnum.NetTcpClient:
                                        netTcpClientOperation.Send(DeviceServer, new NetCallback()
                                        {
                                            StartItem = StartItem,
                                            Length = Length,
                                            OperationType = true
                                        }, buf);
                                        break;
                                    case DeviceDriverTypeEnum.NetUdpClient:
                                        break;
                                    case DeviceDriverTypeEnum.COM:
                                        break;
                                }
                            }
                        }
                        else if (StartItem.ItemType == 1)
                        {
                            var buf = BuildReadByte(DeviceServer, StartItem, out int Length);
                            if (IsConnect)
                            {
                                switch (DeviceServer.DDTEnum)
                                {
                                    case DeviceDriverTypeEnum.NetTcpClient:
                                        netTcpClientOperation.Send(DeviceServer, new NetCallback()
                                        {
                                            StartItem = StartItem,
                                            Length = Length,
                                            OperationType = true
                                        }, buf);
                                        break;
                                    case DeviceDriverTypeEnum.NetUdpClient:
                                        break;
                                    case DeviceDriverTypeEnum.COM:
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Only points with a pending WriteFlag are candidates. After a read pass,
                    // points without one have OperationFlag 1, so they are not picked here.
                    StartItem = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag && Item.WriteFlag).OrderBy(Item => Item.AddressType).ThenBy(Item => Item.AddressNumber).FirstOrDefault();
                    NetCallback netCallback = new NetCallback();
                    netCallback.ItemValues = new List<Item>();
                    if (StartItem != null)
                    {
                        if (StartItem.ItemType == 0)
                        {
                            // Bit writes go out as a random write, so the points need not be
                            // contiguous; up to 80 points of the same type are taken in number
                            // order.
                            foreach (var s in ServerItems.Where(iv => iv.OperationFlag == 0 && !iv.SystemFlag && iv.WriteFlag && iv.AddressType == StartItem.AddressType).OrderBy(s => s.AddressNumber))
                            {
                                Item item = s;
                                if (netCallback.ItemValues.Count < 80)
                                {
                                    Item item1 = new Item();
                                    item1.Address = item.Address;
                                    item1.AddressNumber = item.AddressNumber;
                                    item1.AddressType = item.AddressType;
                                    var be = bool.TryParse((item.WriteValue == null ? "0" : item.WriteValue.ToString()), out bool val);
                                    // WriteValue text true or false, in any case, maps to 1 or 0.
                                    // Any other value gives 1 only when its text is exactly 1, and
                                    // null gives 0.
                                    item1.Value = be ? val ? 1 : 0 : Convert.ToString(item.WriteValue) == "1" ? 1 : 0;
                                    // The value sent is kept, so the acknowledgement clears only
                                    // a WriteFlag whose value has not changed since.
                                    item1.WriteValue = item.WriteValue;
                                    netCallback.ItemValues.Add(item1);
                                }
                                else {
                                    break;
                                }
                            }
                        }
                        else if (StartItem.ItemType == 1)
                        {
                            // Word writes must be contiguous. iStartItem tracks the next number
                            // expected, and the loop stops at the first gap: from D10, D11 and
                            // D13, only D10 and D11 go into this request, and D13 waits for a
                            // later step.
                            int iStartItem = StartItem.AddressNumber;
                            foreach (var s in ServerItems.Where(iv => iv.OperationFlag == 0 && !iv.SystemFlag && iv.WriteFlag && iv.AddressType == StartItem.AddressType && iv.AddressNumber < StartItem.AddressNumber + 64).OrderBy(s => s.AddressNumber))
                            {
                                Item item = s;
                                if (item.AddressNumber == iStartItem)
                                {
                                    if (StartItem.AddressType == "CN")
                                    {
                                        // CN writes stop at 32 counters, and other word writes
                                        // stop at 64.
                                        if (netCallback.ItemValues.Count < 32)
                                        {
                                            Item item1 = new Item();
                                            item1.Address = item.Address;
                                            item1.AddressNumber = item.AddressNumber;
                                            item1.AddressType = item.AddressType;
                                            item1.Value = item.WriteValue == null ? "00000000" : item.WriteValue;
                                            item1.WriteValue = item.WriteValue;
                                            netCallback.ItemValues.Add(item1);
                                            iStartItem++;
                                        }
                                    }
                                    else {
                                        if (netCallback.ItemValues.Count < 64)
                                        {
                                            Item item1 = new Item();
                                            item1.Address = item.Address;
                                            item1.AddressNumber = item.AddressNumber;
                                            item1.AddressType = item.AddressType;
                                            item1.Value = item.WriteValue == null ? "0000" : item.WriteValue;
                                            item1.WriteValue = item.WriteValue;
                                            netCallback.ItemValues.Add(item1);
                                            iStartItem++;
                                        }
                                    }
                                }
                                else {
                                    break;
                                }
                            }
                        }
                        // BuildWriteByte takes its start number from netCallback.StartItem and its
                        // CN check from the StartItem field, so both now refer to the same point.
                        netCallback.StartItem = StartItem;
                        if (StartItem.ItemType == 0)
                        {
                            var buf = BuildWriteRandomBit(DeviceServer, netCallback, out int Length);
                            netCallback.Length = Length;
                            netCallback.OperationType = false;
                            if (IsConnect)
                            {
                                switch (DeviceServer.DDTEnum)
                                {
                                    case DeviceDriverTypeEnum.NetTcpClient:
                                        netTcpClientOperation.Send(DeviceServer, netCallback, buf);
                                        break;
                                    case DeviceDriverTypeEnum.NetUdpClient:
                                        break;
                                    case DeviceDriverTypeEnum.COM:
                                        break;
                                }
                            }
                        }
                        else if (StartItem.ItemType == 1)
                        {
                            var buf = BuildWriteByte(DeviceServer, netCallback, out int Length);
                            netCallback.Length = Length;
                            netCallback.OperationType = false;
                            if (IsConnect)
                            {
                                switch (DeviceServer.DDTEnum)
                                {
                                    case DeviceDriverTypeEnum.NetTcpClient:
                                        netTcpClientOperation.Send(DeviceServer, netCallback, buf);
                                        break;
                                    case DeviceDriverTypeEnum.NetUdpClient:
                                        break;
                                    case DeviceDriverTypeEnum.COM:
                                        break;
                                }
                            }
                        }
                    }
                    else {
                        // With nothing left to write, every point is made pending again and the
                        // phase flips to reading, so the next step starts a fresh pass from the
                        // lowest point.
                        foreach(var items in ServerItems) {
                            Item item = items;
                            item.OperationFlag = 0;
                            item.OperationLength = 0;
                        }
                        isReadOrWrite = !isReadOrWrite;
                        ArrayList list = new ArrayList();
                        list.Add("无点位需要写入");
                        Log.GetIns().WriteReadmeLog(list, Log.LogType.Readme);
                        if (IsConnect)
                        {
                            // This branch sends nothing, so it restarts OperationTimer itself;
                            // otherwise Operation_Complete restarts it when a reply arrives.
                            OperationTimer.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RWFile);
            }
            finally
            {
                // OperationTimerTimeout starts after every step while connected, including steps
                // that sent nothing, and Operation_Complete stops it when a reply arrives.
                if (IsConnect)
                {
                    OperationTimerTimeout.Start();
                }
            }
        }
        
        /// <summary>
        /// 传值给上个操作函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="netCallback"></param>
        /// <param name="data"></param>
        internal override void Operation_Complete(object sender, NetCallback netCallback, byte[] data)
        {
            // Handles one reply: it stops the timeout timer, applies the reply to ServerItems
            // according to the current phase, and flips the phase when no pending point is left.
            // An unusable reply returns early without touching any flag, so the same point is
            // picked and sent again on the next step.
            try
            {
                OperationTimerTimeout.Close();
                OperationTimerTimeout.Stop();
                // After a disconnect the reply is dropped, and the finally block does nothing
                // because it also checks IsConnect.
                if (!IsConnect) return;
                if (isReadOrWrite)
                {
                    List<Item> ListItem;
                    if (netCallback.StartItem.ItemType == 0)
                    {
                        ListItem = ReturnReadBit(data, netCallback.StartItem, out int Errors);
                        // A header mismatch, a short reply and a parse failure all arrive here as
                        // a null or empty list.
                        if (ListItem == null || ListItem.Count == 0)
                        {
                            return;
                        }
                    }
                    else
                    {
                        ListItem = ReturnReadByte(data, netCallback.StartItem, out int Errors);
                        if (ListItem == null || ListItem.Count == 0)
                        {
                            return;
                        }
                    }
                    ArrayList mlist = new ArrayList();
                    mlist.Add(string.Format("获取成功点位{0}，长度{1}", netCallback.StartItem.Address, netCallback.StartItem.OperationLength));
                    Log.GetIns().WriteReadmeLog(mlist, Log.LogType.Readme);
                    if (netCallback.StartItem != null && ListItem != null)
                    {
                        // Selects unhandled points of the same type from the requested start over
                        // the span just read. For X and Y, the span is OperationLength written in
                        // octal and read as decimal, so 256 gives 400. Only points whose number
                        // appears in ListItem are updated, so the wider span brings in nothing the
                        // reply lacks.
                        var orderServerItems = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag && Item.AddressType == netCallback.StartItem.AddressType && netCallback.StartItem.AddressNumber <= Item.AddressNumber && Item.AddressNumber < netCallback.StartItem.AddressNumber + (((StartItem.AddressType == "X" || StartItem.AddressType == "Y")) ? int.Parse(Convert.ToString(netCallback.StartItem.OperationLength, 8)) : netCallback.StartItem.OperationLength)).OrderBy(Item => Item.AddressType).ThenBy(Item => Item.AddressNumber);
                        foreach (var s in orderServerItems)
                        {
                            Item item = s;
                            foreach (var s1 in ListItem)
                            {
                                Item item1 = s1;
                                if (item.AddressType == item1.AddressType && item.AddressNumber == item1.AddressNumber )
                                {
                                    // A point that received a value is marked handled for this
                                    // phase, and the ReadFlag set by CreateGroup_ReadComplete is
                                    // cleared.
                                    item.OperationFlag = 1;
                                    item.Value =  item1.Value;
                                    item.ReadValue = item1.Value;
                                    item.ReadFlag = false;
                                    break;
                                }
                            }
                        }
                        // While any unhandled point remains, the read phase continues, and the
                        // next OperationAddress picks the lowest such point.
                        int ncount = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag).Count();
                        if (ncount > 0)
                        {

                        }
                        else
                        {
                            // At the end of a read pass, points with a pending write get
                            // OperationFlag 0 and all others 1, so the write phase selects only
                            // flagged points.
                            foreach (var s in ServerItems)
                            {
                                Item item = s;
                                if (!(item.WriteFlag))
                                {
                                    item.OperationFlag = 1;

                                }
                                else
                                {
                                    item.OperationFlag = 0;
                                }
                                item.OperationLength = 0;
                            }
                            isReadOrWrite = !isReadOrWrite;
                        }
                    }
                }
                else
                {
                    List<Item> ListItem;
                    if (netCallback.StartItem.ItemType == 0)
                    {
                        ListItem = ReturnWriteRandomBit(data, netCallback, out int Errors);
                        if (ListItem == null || ListItem.Count == 0)
                        {
                            return;
                        }
                    }
                    else
                    {
                        ListItem = ReturnWriteByte(data, netCallback, out int Errors);
                        if (ListItem == null || ListItem.Count == 0)
                        {
                            return;
                        }
                    }
                    if (netCallback.StartItem != null && ListItem != null)
                    {
                        // lockWrite stops CreateGroup_WriteComplete from changing WriteValue or
                        // WriteFlag while they are compared and cleared here.
                        lock (lockWrite)
                        {
                            if (netCallback.StartItem.ItemType == 0)
                            {
                                // Bit writes may be scattered, so every unhandled point of this
                                // type is checked against the echoed list.
                                var orderServerItems = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag && Item.AddressType == netCallback.StartItem.AddressType).OrderBy(Item => Item.AddressType).ThenBy(Item => Item.AddressNumber);
                                foreach (var s in orderServerItems)
                                {
                                    Item item = s;
                                    foreach (var s1 in ListItem)
                                    {
                                        Item item1 = s1;
                                        if (item.AddressType == item1.AddressType && item.AddressNumber == item1.AddressNumber && Equals(item.WriteValue, item1.WriteValue))
                                        {
                                            // Clearing WriteFlag keeps the same value from being
                                            // written again in the next write phase; a value
                                            // changed since the frame was built stays flagged.
                                            item.WriteFlag = false;
                                            item.OperationFlag = 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Word writes were contiguous from the start point, so only
                                // numbers from the start up to the start plus the item count are
                                // checked: with start D10 and two items, that is D10 and D11.
                                var orderServerItems = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag && Item.AddressType == netCallback.StartItem.AddressType && netCallback.StartItem.AddressNumber <= Item.AddressNumber && Item.AddressNumber < netCallback.StartItem.AddressNumber + netCallback.ItemValues.Count).OrderBy(Item => Item.AddressType).ThenBy(Item => Item.AddressNumber);
                                foreach (var s in orderServerItems)
                                {
                                    Item item = s;
                                    foreach (var s1 in ListItem)
                                    {
                                        Item item1 = s1;
                                        if (item.AddressType == item1.AddressType && item.AddressNumber == item1.AddressNumber && Equals(item.WriteValue, item1.WriteValue))
                                        {
                                            item.WriteFlag = false;
                                            item.OperationFlag = 1;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Once no unhandled point is left, all flags return to 0 and the phase
                        // flips back to reading.
                        int ncount = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag).Count();
                        if (ncount > 0)
                        {

                        }
                        else
                        {
                            // This resets every point, system points included, so the next read
                            // pass covers all points again.
                            foreach (var s in ServerItems)
                            {
                                Item item = s;
                                item.OperationFlag = 0;
                                item.OperationLength = 0;
                            }
                            isReadOrWrite = !isReadOrWrite;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RWFile);
            }
            finally
            {
                if (IsConnect)
                {
                    // The base handler runs, ConnectionTimeOut is cleared and OperationTimer
                    // restarts only while connected, and this also happens after an early return
                    // above.
                    base.Operation_Complete(sender, netCallback, data);
                    ConnectionTimeOut = false;
                    OperationTimer.Start();
                }
            }
        }
    }
}
