/*
 * Runs a TCP polling cycle against a PLC whose points are configured in an encrypted XML file.
 * GetDevice loads this device's settings and fills ServerItems, the shared list of points, and
 * CreateGroupTemp binds client groups to those points. OperationAddress alternates between a read
 * phase and a write phase selected by isReadOrWrite; each call picks the lowest unprocessed point,
 * builds one binary request with a Build method and sends it. Operation_Complete decodes the reply
 * with the matching Return method, copies values or clears write flags, and marks points done with
 * OperationFlag 1. Once no non-system point is left at OperationFlag 0 the phase flips, so reading
 * and writing take turns, and client writes enter through CreateGroup_WriteComplete under the same
 * lockWrite the write acknowledgement uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.IO;
using System.Xml;
using NorteFen.Groups;
using NorteFen.Model;
using DeviceCommon.Network;
using DeviceServiceEx;
using DeviceCommon;
using System.Text;
using DeviceCommon.Log;
using DeviceServiceEx.Device;
using DeviceServiceEx.Model;
using System.Text.RegularExpressions;
using System.Threading;
using Item = NorteFen.Model.Item;
using DeviceItem = DeviceServiceEx.Device.Item;
using LogType = DeviceCommon.Log.Log.LogType;

namespace NorteFen
{
    /// <summary>
    /// Holds StartItem, the point that opens the request in flight. OperationAddress assigns it
    /// before building each request, and BuildWriteByte takes the start address and type from this
    /// field rather than from its callback, so that call depends on OperationAddress having set the
    /// field first.
    /// </summary>
    public class SubQServer : SubTypeServer
    {
        //三菱
        Item StartItem;

        /// <summary>
        /// Adds nothing beyond the base constructor; points and groups are set up later by
        /// GetDevice and CreateGroupTemp.
        /// </summary>
        public SubQServer(DeviceServer DeviceServer)
            : base(DeviceServer)
        {

        }

        /// <summary>
        /// Builds a bit-read request for the run of addresses starting at StartItem and reports
        /// through Length the reply size to expect. It first writes the batch size into
        /// StartItem.OperationLength: 256 points, or fewer so the run stops at the end of the
        /// address range for that type. On any exception, including an AddressType that
        /// QSoftElementEnum cannot parse, it logs, sets Length to 2 and returns an empty array.
        /// </summary>
        internal override byte[] BuildReadBit(DeviceServer DeviceServer, Item StartItem, out int Length)
        {
            try
            {
                #region 计算批次

                // X and Y share a range capped at 2048. Example: AddressNumber 100 gives 100 + 256
                // = 356, below 2047, so 256 points; AddressNumber 1900 gives 2156, so 2048 - 1900
                // = 148 points.
                if (StartItem.AddressType == "X" || StartItem.AddressType == "Y")
                {
                    if (StartItem.AddressNumber + (256) < 2047)
                    {
                        StartItem.OperationLength = (256);
                    }
                    else
                    {
                        StartItem.OperationLength = 2048 - StartItem.AddressNumber;
                    }
                }
                else if (StartItem.AddressType == "L" || StartItem.AddressType == "S")
                {
                    // L and S follow the same rule with their range capped at 8192.
                    if (StartItem.AddressNumber + (256) < 8191)
                    {
                        StartItem.OperationLength = (256);
                    }
                    else
                    {
                        StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                    }
                }
                else if (StartItem.AddressType == "M")
                {
                    // M has two ranges: one capped at 8192, and one starting at 9000 and capped at
                    // 9216. A number from 8192 to 8999 falls into neither and gets a batch of 0.
                    if (StartItem.AddressNumber <= 8191)
                    {
                        if (StartItem.AddressNumber + (256) < 8191)
                        {
                            StartItem.OperationLength = (256);
                        }
                        else
                        {
                            StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                        }
                    }
                    else if (StartItem.AddressNumber >= 9000)
                    {
                        if (StartItem.AddressNumber + (256) < 9215)
                        {
                            StartItem.OperationLength = (256);
                        }
                        else
                        {
                            StartItem.OperationLength = 9216 - StartItem.AddressNumber;
                        }
                    }
                    else
                    {
                        StartItem.OperationLength = 0;
                    }
                }
                else if (StartItem.AddressType == "F" || StartItem.AddressType == "TS" || StartItem.AddressType == "TC")
                {
                    // F, TS and TC are capped at 2048, as X and Y are.
                    if (StartItem.AddressNumber + (256) < 2047)
                    {
                        StartItem.OperationLength = (256);
                    }
                    else
                    {
                        StartItem.OperationLength = 2048 - StartItem.AddressNumber;
                    }
                }
                else if (StartItem.AddressType == "CC" || StartItem.AddressType == "CS")
                {
                    // CC and CS are capped at 1024.
                    if (StartItem.AddressNumber + (256) < 1023)
                    {
                        StartItem.OperationLength = (256);
                    }
                    else
                    {
                        StartItem.OperationLength = 1024 - StartItem.AddressNumber;
                    }
                }
                else if (StartItem.AddressType == "B")
                {
                    // B is capped at 4096.
                    if (StartItem.AddressNumber + (256) < 4095)
                    {
                        StartItem.OperationLength = (256);
                    }
                    else
                    {
                        StartItem.OperationLength = 4096 - StartItem.AddressNumber;
                    }
                }
                else
                {
                    // Any type not listed above gets a batch of 0 points.
                    StartItem.OperationLength = 0;
                }

                #endregion

                // Fixed 15-byte prefix; the address, device code and point count are appended
                // after it. It differs from the word-read prefix in BuildReadByte only at index
                // 13.
                var commandPre = new byte[] { 0x50, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00, 0x0C, 0x00, 0x10, 0x00, 0x01, 0x04, 0x01, 0x00 };
                // Encodes the start address as three little-endian bytes: the number is written as
                // six hex digits, the pattern \w{2} built by string.Format splits it into
                // two-digit pairs, and the pairs are reversed. Example: 100 is "000064", giving
                // pairs 00, 00, 64 and bytes 64 00 00.
                string s = Convert.ToString(StartItem.AddressNumber, 16).PadLeft(6, '0');
                Match[] strArr = Regex.Matches(s, string.Format(@"\w{1}{0}{2}", 2, "{", "}")).Cast<Match>().ToArray();
                byte[] rangeData = new byte[strArr.Length];
                for (int i = 0; i < strArr.Length; i++)
                {
                    rangeData[i] = (byte)Convert.ToInt32(strArr[i].ToString(), 16);
                }
                Array.Reverse(rangeData);

                // The type name is parsed to its QSoftElementEnum value and cast to one
                // device-code byte; a name the enum lacks throws and ends in the catch.
                var ssEumn = (int)Enum.Parse(typeof(QSoftElementEnum), StartItem.AddressType);
                var deviceCode = (byte)ssEumn;
                // Point count as a two-byte Int16 in machine byte order, which is little-endian on
                // common platforms.
                var dotNumber = BitConverter.GetBytes(Int16.Parse(StartItem.OperationLength.ToString()));

                // Request layout: 15-byte prefix, 3 address bytes, device code, 2 count bytes, 21
                // bytes in all when the address fits in six hex digits.
                byte[] commands = new byte[commandPre.Length + rangeData.Length + 1 + dotNumber.Length];
                commandPre.CopyTo(commands, 0);
                rangeData.CopyTo(commands, commandPre.Length);
                commands[commandPre.Length + rangeData.Length] = deviceCode;
                dotNumber.CopyTo(commands, commandPre.Length + rangeData.Length + 1);

                // Expected reply is 11 header bytes plus the points packed two per byte, rounded
                // up: 256 points give 128 + 11 = 139, 3 points give 2 + 11 = 13.
                Length = (int)Math.Ceiling(StartItem.OperationLength / 2.0) + 11;
                return commands;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
                Length = 2;
                return new byte[0];
            }
        }

        /// <summary>
        /// Turns a bit-read reply into one Item per point, numbered from StartItem.AddressNumber. A
        /// reply that fails the length or status check gives Errors 100 and an empty list; an
        /// exception gives Errors 0 and null. Operation_Complete treats null and empty alike and
        /// leaves the points pending.
        /// </summary>
        internal override List<Item> ReturnReadBit(byte[] recdata, Item StartItem, out int Errors)
        {
            try
            {
                List<Item> lists = new List<Item>();
                // A reply of 11 bytes or fewer holds no point data.
                if (recdata.Length > 11)
                {
                    // Bytes 9 and 10 must both be zero for the data to be decoded.
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        Errors = 0;
                        // Each hex digit after byte 11 holds one point. Example: data bytes 10 01
                        // become "1001", giving four points whose Value is the char '1', '0', '0',
                        // '1' at AddressNumber, +1, +2 and +3.
                        string hexStr = Regex.Replace(BitConverter.ToString(recdata, 11), @"-", "");
                        for (int i = 0; i < hexStr.Length; i++)
                        {
                            // Only the first OperationLength digits are used, which drops the
                            // padding digit left by an odd point count.
                            if (StartItem.OperationLength > i)
                            {
                                Item _item = new Item();
                                _item.AddressType = StartItem.AddressType;
                                _item.AddressNumber = StartItem.AddressNumber + i;
                                // Address is rebuilt with a five-digit decimal number, such as
                                // M00012; Operation_Complete matches on AddressType and
                                // AddressNumber, not on this text.
                                _item.Address = _item.AddressType + _item.AddressNumber.ToString().PadLeft(5, '0');
                                _item.Value = hexStr[i];
                                lists.Add(_item);
                            }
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
                return lists;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
                return null;
            }
        }

        /// <summary>
        /// Builds a word-read request with the same layout as BuildReadBit; only prefix byte 13 and
        /// the batch rules differ. Batches are 64 words, shortened at the end of the range for each
        /// type, and any type not listed gets 0. Failure handling matches BuildReadBit.
        /// </summary>
        internal override byte[] BuildReadByte(DeviceServer DeviceServer, Item StartItem, out int Length)
        {
            try
            {
                #region 计算批次

                if (StartItem.AddressType == "D")
                {
                    // D has a range capped at 8192 and a second one from 9000 capped at 9256; 8192
                    // to 8999 gets 0. Example: D8150 gives 8150 + 64 = 8214, not below 8191, so
                    // 8192 - 8150 = 42 words.
                    if (StartItem.AddressNumber <= 8191)
                    {
                        if (StartItem.AddressNumber + (64) < 8191)
                        {
                            StartItem.OperationLength = (64);
                        }
                        else
                        {
                            StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                        }
                    }
                    else if (StartItem.AddressNumber >= 9000)
                    {
                        if (StartItem.AddressNumber + (64) < 9255)
                        {
                            StartItem.OperationLength = (64);
                        }
                        else
                        {
                            StartItem.OperationLength = 9256 - StartItem.AddressNumber;
                        }
                    }
                    else
                    {
                        StartItem.OperationLength = 0;
                    }
                }
                else if (StartItem.AddressType == "R")
                {
                    // R is capped at 8192.
                    if (StartItem.AddressNumber + (64) < 8191)
                    {
                        StartItem.OperationLength = (64);
                    }
                    else
                    {
                        StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                    }
                }
                else if (StartItem.AddressType == "ZR")
                {
                    // ZR has the widest range, capped at 524288.
                    if (StartItem.AddressNumber + (64) < 524287)
                    {
                        StartItem.OperationLength = (64);
                    }
                    else
                    {
                        StartItem.OperationLength = 524288 - StartItem.AddressNumber;
                    }
                }
                else if (StartItem.AddressType == "TN")
                {
                    // TN is capped at 2048.
                    if (StartItem.AddressNumber + (64) < 2047)
                    {
                        StartItem.OperationLength = (64);
                    }
                    else
                    {
                        StartItem.OperationLength = 2048 - StartItem.AddressNumber;
                    }
                }
                else if (StartItem.AddressType == "CN")
                {
                    // CN is capped at 1024.
                    if (StartItem.AddressNumber + (64) < 1023)
                    {
                        StartItem.OperationLength = (64);
                    }
                    else
                    {
                        StartItem.OperationLength = 1024 - StartItem.AddressNumber;
                    }
                }
                else
                {
                    StartItem.OperationLength = 0;
                }

                #endregion

                // Same 15-byte prefix as BuildReadBit except at index 13.
                var commandPre = new byte[] { 0x50, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00, 0x0C, 0x00, 0x10, 0x00, 0x01, 0x04, 0x00, 0x00 };
                // Start address as three little-endian bytes, built exactly as in BuildReadBit.
                string s = Convert.ToString(StartItem.AddressNumber, 16).PadLeft(6, '0');
                Match[] strArr = Regex.Matches(s, string.Format(@"\w{1}{0}{2}", 2, "{", "}")).Cast<Match>().ToArray();
                byte[] rangeData = new byte[strArr.Length];
                for (int i = 0; i < strArr.Length; i++)
                {
                    rangeData[i] = (byte)Convert.ToInt32(strArr[i].ToString(), 16);
                }
                Array.Reverse(rangeData);

                // Device code comes from QSoftElementEnum as in BuildReadBit; an unknown type
                // throws into the catch.
                var ssEumn = (int)Enum.Parse(typeof(QSoftElementEnum), StartItem.AddressType);
                var deviceCode = (byte)ssEumn;
                var dotNumber = BitConverter.GetBytes(Int16.Parse(StartItem.OperationLength.ToString()));

                byte[] commands = new byte[commandPre.Length + rangeData.Length + 1 + dotNumber.Length];
                commandPre.CopyTo(commands, 0);
                rangeData.CopyTo(commands, commandPre.Length);
                commands[commandPre.Length + rangeData.Length] = deviceCode;
                dotNumber.CopyTo(commands, commandPre.Length + rangeData.Length + 1);

                // Expected reply is 11 header bytes plus two bytes per word: 64 words give 64 * 2
                // + 11 = 139.
                Length = StartItem.OperationLength * 2 + 11;
                return commands;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
                Length = 2;
                return new byte[0];
            }
        }

        /// <summary>
        /// Decodes a word-read reply with the same length and status checks and the same Errors and
        /// null results as ReturnReadBit. Every complete word in the data becomes an Item, with no
        /// cap at OperationLength.
        /// </summary>
        internal override List<Item> ReturnReadByte(byte[] recdata, Item StartItem, out int Errors)
        {
            try
            {
                List<Item> lists = new List<Item>();
                if (recdata.Length > 11)
                {
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        Errors = 0;
                        string hexStr = Regex.Replace(BitConverter.ToString(recdata, 11), @"-", "");
                        // The pattern built here is \w{4}, one match per 16-bit word; a trailing
                        // partial group is not matched.
                        Match[] hexArr = Regex.Matches(hexStr, string.Format(@"\w{1}{0}{2}", 4, "{", "}")).Cast<Match>().ToArray();
                        for (int i = 0; i < hexArr.Length; i++)
                        {
                            Item _item = new Item();
                            _item.AddressType = StartItem.AddressType;
                            _item.AddressNumber = StartItem.AddressNumber + i;
                            _item.Address = _item.AddressType + _item.AddressNumber.ToString().PadLeft(5, '0');
                            // Each group is parsed as a UInt16 and written back through
                            // BitConverter, which on a little-endian machine swaps the two bytes.
                            // Example: reply bytes 34 12 give "3412", parsed as 0x3412, stored as
                            // bytes 12 34 and written as "1234", so Value reads high byte first.
                            byte[] byteValue = BitConverter.GetBytes(Convert.ToUInt16(hexArr[i].ToString(), 16));
                            _item.Value = Regex.Replace(BitConverter.ToString(byteValue), @"-", "");
                            lists.Add(_item);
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
                return lists;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
                return null;
            }
        }

        /// <summary>
        /// Builds one request that sets each point in netCallBack.ItemValues to its own bit value,
        /// in any order and with any gaps between addresses. OperationAddress fills the list with
        /// at most 20 points of one type. Length is the fixed 11-byte reply expected for a write,
        /// and failure handling matches the read builders.
        /// </summary>
        internal override byte[] BuildWriteRandomBit(DeviceServer DeviceServer, NetCallback netCallBack, out int Length)
        {
            try
            {
                var commandPre = new byte[] { 0x50, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00 };
                var commandSufHead = new byte[] { 0x10, 0x00, 0x02, 0x14, 0x01, 0x00 };

                List<byte> byteLengths = new List<byte>();
                // Two-byte length field equal to the bytes that follow it: the 6-byte suffix head,
                // the count byte and 5 bytes per point. Example: 3 points give 3 * 5 + 7 = 22.
                var dotNumberLen = BitConverter.GetBytes(Int16.Parse((netCallBack.ItemValues.Count * 5 + 7).ToString()));

                byteLengths.AddRange(commandPre);
                byteLengths.AddRange(dotNumberLen);
                byteLengths.AddRange(commandSufHead);

                // Point count in a single byte, so the list must hold no more than 255 entries.
                var number = (byte)(netCallBack.ItemValues.Count);

                List<byte> Bytes = new List<byte>();

                foreach (var v in netCallBack.ItemValues)
                {
                    // Each point adds three little-endian address bytes, built as in BuildReadBit,
                    // then its device code and one value byte.
                    string s = Convert.ToString(v.AddressNumber, 16).PadLeft(6, '0');
                    Match[] strArr = Regex.Matches(s, string.Format(@"\w{1}{0}{2}", 2, "{", "}")).Cast<Match>().ToArray();
                    byte[] rangeData = new byte[strArr.Length];
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        rangeData[i] = (byte)Convert.ToInt32(strArr[i].ToString(), 16);
                    }
                    Array.Reverse(rangeData);

                    var s_3Eumn = (int)Enum.Parse(typeof(QSoftElementEnum), v.AddressType);
                    var code = (byte)s_3Eumn;
                    // Value is parsed as hex text; OperationAddress stores 1 or 0, which gives
                    // byte 1 or 0.
                    var value = (byte)Convert.ToInt32(v.Value.ToString(), 16);
                    Bytes.AddRange(rangeData);
                    Bytes.Add(code);
                    Bytes.Add(value);
                }

                // Layout: prefix, length field, suffix head, count byte, then the five-byte
                // records in list order.
                byte[] restful = new byte[byteLengths.Count + 1 + Bytes.Count];
                byteLengths.CopyTo(restful, 0);
                restful[byteLengths.Count] = number;
                Bytes.CopyTo(restful, byteLengths.Count + 1);

                Length = 11;
                return restful;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
                Length = 2;
                return new byte[0];
            }
        }

        /// <summary>
        /// Checks a write reply, which must be at least 11 bytes with bytes 9 and 10 zero, and on
        /// success echoes each sent point as a new Item with its Address rebuilt and its WriteValue
        /// copied. Operation_Complete compares that echoed WriteValue with the point's current one
        /// before clearing WriteFlag. Failure gives Errors 100 and an empty list; an exception
        /// gives Errors 0 and null.
        /// </summary>
        internal override List<Item> ReturnWriteRandomBit(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            try
            {
                List<Item> lists = new List<Item>();
                if (recdata.Length >= 11)
                {
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        Errors = 0;
                        for (int i = 0; i < netCallBack.ItemValues.Count; i++)
                        {
                            Item _item = new Item();
                            _item.AddressType = netCallBack.ItemValues[i].AddressType;
                            _item.AddressNumber = netCallBack.ItemValues[i].AddressNumber;
                            _item.Address = _item.AddressType + _item.AddressNumber.ToString().PadLeft(5, '0');
                            _item.WriteValue = netCallBack.ItemValues[i].WriteValue;
                            lists.Add(_item);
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
                return lists;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
                return null;
            }
        }

        /// <summary>
        /// Builds a request that writes a consecutive block of words starting at the StartItem
        /// field, one value per entry of netCallBack.ItemValues in list order. The address and type
        /// come from the field, not from netCallBack.StartItem, so OperationAddress must assign the
        /// field before calling. Length is the 11-byte reply expected for a write.
        /// </summary>
        internal override byte[] BuildWriteByte(DeviceServer DeviceServer, NetCallback netCallBack, out int Length)
        {
            try
            {
                var commandPre = new byte[] { 0x50, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00 };
                var commandSufHead = new byte[] { 0x10, 0x00, 0x01, 0x14, 0x00, 0x00 };

                List<byte> byteLengths = new List<byte>();
                // Length field for two-byte values: 6-byte suffix head, 3 address bytes, device
                // code, 2-byte count and 2 bytes per value, 12 + 2 * count. Example: 5 words give
                // 22.
                var dotNumberLen = BitConverter.GetBytes(Int16.Parse((netCallBack.ItemValues.Count * 2 + 12).ToString()));

                byteLengths.AddRange(commandPre);
                byteLengths.AddRange(dotNumberLen);
                byteLengths.AddRange(commandSufHead);

                // Word count as a two-byte Int16 in machine byte order.
                var number = BitConverter.GetBytes(Int16.Parse(netCallBack.ItemValues.Count.ToString()));

                string s = Convert.ToString(StartItem.AddressNumber, 16).PadLeft(6, '0');
                Match[] strArr = Regex.Matches(s, string.Format(@"\w{1}{0}{2}", 2, "{", "}")).Cast<Match>().ToArray();
                byte[] rangeData = new byte[strArr.Length];
                for (int i = 0; i < strArr.Length; i++)
                {
                    rangeData[i] = (byte)Convert.ToInt32(strArr[i].ToString(), 16);
                }
                Array.Reverse(rangeData);
                var s_3Eumn = (int)Enum.Parse(typeof(QSoftElementEnum), StartItem.AddressType);
                var code = (byte)s_3Eumn;

                // Values are hex text; OperationAddress substitutes "0000" where a point has no
                // WriteValue.
                string[] values = netCallBack.ItemValues.Select(v => v.Value.ToString()).ToArray();
                List<byte> valueBytes = new List<byte>();
                for (int i = 0; i < values.Length; i++)
                {
                    //CN 双字处理
                    if (StartItem.AddressType == "CN")
                    {
                        // CN values are parsed as a 32-bit hex number and written as four bytes;
                        // all other types as a 16-bit number in two bytes. Example: "1234" becomes
                        // bytes 34 12 on a little-endian machine.
                        var byteLen = BitConverter.GetBytes(Convert.ToInt32(values[i].ToString(), 16));
                        valueBytes.AddRange(byteLen);
                    }
                    else
                    {
                        var byteLen = BitConverter.GetBytes(Convert.ToInt16(values[i].ToString(), 16));
                        valueBytes.AddRange(byteLen);
                    }

                }

                // Layout: prefix, length field, suffix head, address, device code, count, then the
                // values.
                byte[] restful = new byte[byteLengths.Count + rangeData.Length + 1 + number.Length + valueBytes.Count];
                byteLengths.CopyTo(restful, 0);
                rangeData.CopyTo(restful, byteLengths.Count);
                restful[byteLengths.Count + rangeData.Length] = code;
                number.CopyTo(restful, byteLengths.Count + rangeData.Length + 1);
                valueBytes.CopyTo(restful, byteLengths.Count + rangeData.Length + 1 + number.Length);

                Length = 11;
                return restful;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
                Length = 2;
                return new byte[0];
            }
        }

        /// <summary>
        /// Same reply checks, echo of sent points and error results as ReturnWriteRandomBit, for
        /// word writes.
        /// </summary>
        internal override List<Item> ReturnWriteByte(byte[] recdata, NetCallback netCallBack, out int Errors)
        {
            try
            {
                List<Item> lists = new List<Item>();
                if (recdata.Length >= 11)
                {
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        Errors = 0;
                        for (int i = 0; i < netCallBack.ItemValues.Count; i++)
                        {
                            Item _item = new Item();
                            _item.AddressType = netCallBack.ItemValues[i].AddressType;
                            _item.AddressNumber = netCallBack.ItemValues[i].AddressNumber;
                            _item.Address = _item.AddressType + _item.AddressNumber.ToString().PadLeft(5, '0');
                            _item.WriteValue = netCallBack.ItemValues[i].WriteValue;
                            lists.Add(_item);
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
                return lists;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
                return null;
            }
        }

        /// <summary>
        /// Loads this server's configuration from the encrypted file NorteFen.van in the
        /// application base directory. Each Device element whose Name equals
        /// DeviceServer.ServerName becomes a Server in ListServerItems with its connection settings
        /// and groups, and each typed point is added to ServerItems unless its Address is already
        /// there. ListServerItems is cleared first; ServerItems is not. Any exception is logged and
        /// stops the load where it happened, keeping what was built before.
        /// </summary>
        internal override void GetDevice(DeviceServer DeviceServer)
        {
            try
            {
                #region 读取配置

                Item ItemModel = null;
                XmlDocument xmlDoc = new XmlDocument();
                string path = AppDomain.CurrentDomain.BaseDirectory + @"\NorteFen.van";
                xmlDoc = new XmlDocument();
                string XMLData = FileEncryptDecrypt.Decrypt(path, "CHANGEME");
                xmlDoc.InnerXml = XMLData;
                XmlElement root = xmlDoc.DocumentElement;

                XmlNodeList Devices = root.GetElementsByTagName("Device");
                ListServerItems.Clear();
                foreach (XmlNode Device in Devices)
                {
                    // Devices with another Name are skipped, so the file can describe several
                    // devices.
                    if (Device.Attributes["Name"] != null && Device.Attributes["Name"].Value == DeviceServer.ServerName)
                    {
                        Server<Group<DeviceItem>> S = new Server<Group<DeviceItem>>();
                        S.ListItems = new List<Group<DeviceItem>>();
                        if (Device.Attributes["Name"] != null) S.ServerName = Device.Attributes["Name"].Value;
                        if (Device.Attributes["RemoteIP"] != null) S.RemoteIP = Device.Attributes["RemoteIP"].Value;
                        // Numeric attributes use int.Parse, so bad text throws and ends the whole
                        // load; Parity, StopBits and Model use TryParse and stay unset on bad
                        // text.
                        if (Device.Attributes["RemotePort"] != null) S.RemotePort = int.Parse(Device.Attributes["RemotePort"].Value);
                        if (Device.Attributes["LocalIP"] != null) S.LocalIP = Device.Attributes["LocalIP"].Value;
                        if (Device.Attributes["LocalPort"] != null) S.LocalPort = int.Parse(Device.Attributes["LocalPort"].Value);
                        if (Device.Attributes["StationNo"] != null) S.StationNo = int.Parse(Device.Attributes["StationNo"].Value);
                        if (Device.Attributes["PortName"] != null) S.PortName = Device.Attributes["PortName"].Value;
                        if (Device.Attributes["BaudRate"] != null) S.BaudRate = int.Parse(Device.Attributes["BaudRate"].Value);
                        if (Device.Attributes["Parity"] != null)
                        {
                            System.IO.Ports.Parity Parity;
                            bool result = Enum.TryParse<System.IO.Ports.Parity>(Device.Attributes["Parity"].Value, out Parity);
                            if (result)
                            {
                                S.Parity = Parity;
                            }
                        }
                        if (Device.Attributes["DataBits"] != null) S.DataBits = int.Parse(Device.Attributes["DataBits"].Value);
                        if (Device.Attributes["StopBits"] != null)
                        {
                            System.IO.Ports.StopBits StopBits;
                            bool result = Enum.TryParse<System.IO.Ports.StopBits>(Device.Attributes["StopBits"].Value, out StopBits);
                            if (result)
                            {
                                S.StopBits = StopBits;
                            }
                        }
                        if (Device.Attributes["Model"] != null)
                        {
                            PLCModelEnum PM;
                            bool result = Enum.TryParse<PLCModelEnum>(Device.Attributes["Model"].Value, out PM);
                            if (result)
                            {
                                S.PMEnum = PM;
                            }
                        }

                        // Each child of the Device element is read as a group, and each child of a
                        // group as a point.
                        XmlNodeList Groups = ((XmlElement)Device).ChildNodes;

                        //默认组
                        Group<DeviceItem> HGroup = new Group<DeviceItem>();
                        // Every device gets a default group _RealTime holding _NoError. Its Item
                        // is a system item, and the polling queries skip SystemFlag items, so it
                        // is never read or written; it is added to ServerItems without a duplicate
                        // check.
                        HGroup.ListItems = new List<DeviceItem>();
                        HGroup.Name = "_RealTime";

                        DeviceItem HLTempY = new DeviceItem();
                        ItemModel = new Item();
                        ItemModel.Name = "_NoError";
                        // The _NoError path has no server prefix, unlike configured points.
                        HLTempY.Path = HGroup.Name + "." + ItemModel.Name;
                        HLTempY.Name = "_NoError";
                        HGroup.ListItems.Add(HLTempY);

                        ItemModel.SystemFlag = true;
                        ServerItems.Add(ItemModel);

                        S.ListItems.Add(HGroup);

                        foreach (XmlNode Group in Groups)
                        {
                            Group<DeviceItem> 组 = new Group<DeviceItem>();
                            组.ListItems = new List<DeviceItem>();
                            if (Group.Attributes["Name"] != null) 组.Name = Group.Attributes["Name"].Value;

                            XmlNodeList Items = ((XmlElement)Group).ChildNodes;

                            foreach (XmlNode item in Items)
                            {
                                DeviceItem Y = new DeviceItem();
                                ItemModel = new Item();

                                if (item.Attributes["Name"] != null)
                                {
                                    ItemModel.Name = item.Attributes["Name"].Value;
                                    // Paths join server name, group name and point name with dots;
                                    // CreateGroupTemp matches client items by this path.
                                    ItemModel.Path = S.Name + "." + 组.Name + "." + ItemModel.Name;
                                    Y.Path = S.Name + "." + 组.Name + "." + ItemModel.Name;
                                    Y.Name = item.Attributes["Name"].Value;
                                }
                                if (item.Attributes["Address"] != null)
                                {
                                    ItemModel.Address = item.Attributes["Address"].Value;
                                    Y.Address = item.Attributes["Address"].Value;
                                }

                                // The address type is the first character, or the first two when
                                // that character is T, C or Z. An address of one character or none
                                // gives an empty type.
                                ItemModel.AddressType = ItemModel.Address != null && ItemModel.Address.Length > 1 ? ItemModel.Address.Substring(0, 1) : "";
                                if (ItemModel.AddressType == "T" || ItemModel.AddressType == "C" || ItemModel.AddressType == "Z")
                                {
                                    ItemModel.AddressType = ItemModel.Address != null && ItemModel.Address.Length > 2 ? ItemModel.Address.Substring(0, 2) : "";
                                    // ZR numbers are read as hexadecimal and the address is
                                    // rewritten with a five-digit decimal number; if parsing
                                    // fails, break leaves the loop over this group's points, so
                                    // its remaining points are skipped.
                                    if (ItemModel.AddressType == "ZR")
                                    {
                                        var mm = ItemModel.Address != null && ItemModel.Address.Length > 1 ? ItemModel.Address.Substring(1, ItemModel.Address.Length - 1) : "0";
                                        try
                                        {
                                            ItemModel.AddressNumber = Convert.ToInt32(mm,16);
                                            Y.Address = ItemModel.AddressType + ItemModel.AddressNumber.ToString("00000");
                                            ItemModel.Address = ItemModel.AddressType + ItemModel.AddressNumber.ToString("00000");
                                        }
                                        catch
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Other two-letter types take the decimal number after the
                                        // type, for example TN5 gives 5; the address text is kept
                                        // as written.
                                        ItemModel.AddressNumber = ItemModel.Address != null && ItemModel.Address.Length > 2 ? int.Parse(ItemModel.Address.Substring(2, ItemModel.Address.Length - 2)) : 0;
                                    }
                                }
                                else
                                {
                                    // X, Y, B and W numbers are hexadecimal. Example: X1F gives 31
                                    // and the address becomes X00031. A parse failure skips the
                                    // rest of the group as for ZR.
                                    if (ItemModel.AddressType == "X" || ItemModel.AddressType == "Y" || ItemModel.AddressType == "B"||ItemModel.AddressType=="W")
                                    {
                                        var mm = ItemModel.Address != null && ItemModel.Address.Length > 1 ? ItemModel.Address.Substring(1, ItemModel.Address.Length - 1) : "0";
                                        try
                                        {
                                            ItemModel.AddressNumber = Convert.ToInt32(mm, 16);
                                            Y.Address = ItemModel.AddressType + ItemModel.AddressNumber.ToString("00000");
                                            ItemModel.Address = ItemModel.AddressType + ItemModel.AddressNumber.ToString("00000");
                                        }
                                        catch
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // All other types read a decimal number after the first
                                        // character, for example D100 gives 100.
                                        ItemModel.AddressNumber = ItemModel.Address != null && ItemModel.Address.Length > 1 ? int.Parse(ItemModel.Address.Substring(1, ItemModel.Address.Length - 1)) : 0;
                                    }
                                }

                                //long读取字基础属性
                                Item ItemModel_T = new Item();

                                // Only points with DataType Boolean, Short or Long go into
                                // ServerItems; other points are still listed in their group.
                                // ItemType 0 makes OperationAddress use bit requests and ItemType
                                // 1 word requests, and ItemByte is what the read and write
                                // handlers branch on.
                                if (item.Attributes["DataType"] != null)
                                {
                                    //位输入.位输出
                                    if (item.Attributes["DataType"].Value == "Boolean")
                                    {
                                        ItemModel.ItemByte = 0;
                                        ItemModel.ItemType = 0;
                                        ItemModel.PathSort = 0; 
                                        Y.Byte = 0;
                                        if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                        {
                                            ItemModel.SystemFlag = false;
                                            ServerItems.Add(ItemModel);
                                        }
                                    }//短整数
                                    else if (item.Attributes["DataType"].Value == "Short")
                                    {
                                        ItemModel.ItemByte = 1;
                                        ItemModel.ItemType = 1;
                                        ItemModel.PathSort = 0; 
                                        Y.Byte = 1;
                                        if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                        {
                                            ItemModel.SystemFlag = false;
                                            ServerItems.Add(ItemModel);
                                        }
                                    }//整数
                                    else if (item.Attributes["DataType"].Value == "Long")
                                    {
                                        ItemModel.ItemByte = 1;
                                        ItemModel.ItemType = 1;
                                        ItemModel.PathSort = 0;
                                        // A Long spans two words. The point keeps ItemByte 1 while
                                        // its group item gets Byte 2, and a second Item with
                                        // PathSort 1 is added at AddressNumber + 1 for the upper
                                        // word. Example: D100 also adds D101, whose address is
                                        // type plus plain number without zero padding.
                                        Y.Byte = 2;
                                        if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                        {
                                            ItemModel.SystemFlag = false;
                                            ServerItems.Add(ItemModel);
                                        }
                                        //long读取字基础属性
                                        ItemModel_T.PathSort = 1;
                                        ItemModel_T.Path = S.Name + "." + 组.Name + "." + ItemModel.Name;
                                        ItemModel_T.Name = ItemModel.Name;
                                        ItemModel_T.AddressType = ItemModel.AddressType;
                                        ItemModel_T.AddressNumber = ItemModel.AddressNumber + 1;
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

                                // The group item is kept even when its point was not added to
                                // ServerItems.
                                组.ListItems.Add(Y);
                            }
                            S.ListItems.Add(组);
                        }
                        ListServerItems.Add(S);
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.SevicesOperation);
            }
        }

        #region ReadWrite_Complete

        /// <summary>
        /// Handles a group's read completion under lockWrite. Each given item gets ReadFlag, and so
        /// does the first ServerItems entry with the same Address: alone for ItemByte 0, 1 or 101,
        /// or together with its upper word for 2 or 102. Any other ItemByte flags nothing in
        /// ServerItems.
        /// </summary>
        internal override void CreateGroup_ReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                lock (lockWrite)
                {
                    foreach (Item i in ItemValues)
                    {
                        i.ReadFlag = true;
                        foreach (Item ii in ServerItems)
                        {
                            if (i.Address == ii.Address)
                            {
                                if (ii.ItemByte == 0 || ii.ItemByte == 1 || ii.ItemByte == 101)
                                {
                                    ii.ReadFlag = true;
                                }
                                else if (ii.ItemByte == 2 || ii.ItemByte == 102)
                                {
                                    // The upper word is found as a non-system point of the same
                                    // type at AddressNumber + 1, which is how GetDevice adds the
                                    // second half of a Long; without it neither entry is flagged.
                                    var iii = ServerItems.Where(an => an.AddressType == ii.AddressType && !an.SystemFlag && an.AddressNumber == ii.AddressNumber + 1).FirstOrDefault();
                                    if (iii != null)
                                    {
                                        ii.ReadFlag = true;
                                        iii.ReadFlag = true;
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
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
            }
        }

        /// <summary>
        /// Queues client writes under lockWrite: each item's value is copied as WriteValue into the
        /// ServerItems entry with the same Address and WriteFlag is set, so the next write phase of
        /// OperationAddress sends it. Unlike the read handler, the branch is chosen by the incoming
        /// item's ItemByte. An item matching no entry only gets its own WriteFlag.
        /// </summary>
        internal override void CreateGroup_WriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                lock (lockWrite)
                {
                    foreach (Item i in ItemValues)
                    {
                        i.WriteFlag = true;
                        foreach (Item ii in ServerItems)
                        {
                            if (i.Address == ii.Address)
                            {
                                // Bit and single-word values are copied unchanged; only two-word
                                // values are split.
                                if (i.ItemByte == 0)
                                {
                                    ii.WriteValue = i.Value;
                                    ii.WriteFlag = true;
                                }
                                else if (i.ItemByte == 1 || i.ItemByte == 101)
                                {
                                    ii.WriteValue = i.Value;
                                    ii.WriteFlag = true;
                                }
                                else if (i.ItemByte == 2 || i.ItemByte == 102)
                                {
                                    // A two-word value is eight hex digits split across two
                                    // points: digits 4 to 7 go to this address, digits 0 to 3 to
                                    // the next. Example: "12345678" writes "5678" to D100 and
                                    // "1234" to D101. A shorter string throws; the exception is
                                    // logged and the remaining items are not processed.
                                    var iii = ServerItems.Where(an => an.AddressType == ii.AddressType && !an.SystemFlag && an.AddressNumber == ii.AddressNumber + 1).FirstOrDefault();
                                    if (iii != null)
                                    {
                                        ii.WriteValue = i.Value.ToString().Substring(4, 4);
                                        ii.WriteFlag = true;
                                        iii.WriteValue = i.Value.ToString().Substring(0, 4);
                                        iii.WriteFlag = true;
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
                Log.GetIns().WriteErrorLog(ex, LogType.SubQServer);
            }
        }

        #endregion

        /// <summary>
        /// Creates a SubQGroup for a client group and links its items to configured points. A name
        /// already in use is logged and gives null. Each client item is looked up by Path in this
        /// server's configuration; a match adds an Item carrying the configured Address and Byte
        /// and copies Byte back onto the client item, while an unknown path is logged and skipped.
        /// If no configured server has this name, the group gets no items.
        /// </summary>
        protected override ISubGroup CreateGroupTemp(Group<DeviceItem> Group, string GroupName)
        {
            try
            {
                if (this.ExistGroup(Group.Name))
                {
                    ArrayList errors = new ArrayList();
                    errors.Add(string.Format("{0} 组已存在", Group.Name));
                    Log.GetIns().WriteReadmeLog(errors, DeviceCommon.Log.Log.LogType.Exist, "Exist");
                    return null;
                }

                SubGroup SG = new SubQGroup(Group.Write, Group.Read, Group.DataChange, Group.UpdateRate, Group.TransactionID, ServerItems);
                SG.DeviceGroup = Group;
                SG.GroupName = Group.Name;
                SG.Items = new List<Item>();

                Server<Group<DeviceItem>> ptemp = ListServerItems.Where(n => n.Name == DeviceServer.ServerName).FirstOrDefault();
                foreach (DeviceItem item in Group.ListItems)
                {
                    if (ptemp != null && ptemp.ListItems != null)
                    {
                        // The configured group is the first one holding an item with this Path;
                        // the inner loop then takes that item's Address and Byte.
                        Group<DeviceItem> gtemp = ptemp.ListItems.Where(g => g.ListItems.Any(Ipath => Ipath.Path.Equals(item.Path))).FirstOrDefault();
                        if (gtemp != null && gtemp.ListItems != null && gtemp.ListItems.Count > 0)
                        {
                            foreach (DeviceItem i in gtemp.ListItems)
                            {
                                if (i.Path == item.Path)
                                {
                                    SG.Items.Add(new Item() { Path = item.Path, ClientHandle = item.ClientHandle, DecimalDigit = item.DecimalDigit, Address = i.Address, ItemByte = i.Byte });
                                    item.Byte = i.Byte;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            ArrayList errors = new ArrayList();
                            errors.Add(string.Format("{0}Server中不存在", item.Path));
                            Log.GetIns().WriteReadmeLog(errors, DeviceCommon.Log.Log.LogType.Exist, "Exist");
                        }
                    }
                }

                // Handlers are attached only for the directions the group enables, so a read-only
                // group never queues writes.
                if (Group.Write)
                {
                    SG.WriteComplete += new SubGroup.WriteCompleteEventHandler(CreateGroup_WriteComplete);
                }
                if (Group.Read)
                {
                    SG.ReadComplete += new SubGroup.ReadCompleteEventHandler(CreateGroup_ReadComplete);
                }
                SubGroups.Add(SG);

                return SG;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.SevicesOperation);
                return null;
            }
        }

        /// <summary>
        /// 操作数据包
        /// </summary>
        protected override void OperationAddress()
        {
            // isReadOrWrite true means the read phase. Each call sends at most one request;
            // Operation_Complete handles the reply, marks points done and decides when the phase
            // flips.
            try
            {
                //添加服务需要操作的点位
                if (this.isReadOrWrite)
                {
                    #region 读取

                    //读取开始点位
                    StartItem = (from Item in ServerItems where Item.OperationFlag == 0 && !Item.SystemFlag orderby Item.AddressType, Item.AddressNumber select Item).FirstOrDefault();
                    // StartItem is the non-system point still at OperationFlag 0 with the smallest
                    // AddressType, compared as text, then the smallest AddressNumber, so B comes
                    // before D and D before M. If none remains, the read phase sends nothing on
                    // this call.
                    if (StartItem != null)
                    {
                        // ItemType 0 is read as bits and ItemType 1 as words; the batch covers
                        // OperationLength addresses of the same type from StartItem, configured or
                        // not. Requests go out only over NetTcp; for SerialPort and NetUdp the
                        // request is built but not sent.
                        if (StartItem.ItemType == 0)
                        {
                            int length = 0;
                            byte[] bi = this.BuildReadBit(this.DeviceServer, StartItem, out length);
                            if (this.IsConnect)
                            {
                                switch (this.DeviceServer.DDTEnum)
                                {
                                    case DeviceDriverTypeEnum.NetTcp:
                                        netTcpClientOperation.Send(DeviceServer, new NetCallback() { StartItem = StartItem, Length = length, OperationType = true }, bi);
                                        break;
                                    case DeviceDriverTypeEnum.SerialPort:
                                        break;
                                    case DeviceDriverTypeEnum.NetUdp:
                                        break;
                                }
                            }
                        }
                        else if (StartItem.ItemType == 1)
                        {
                            int length = 0;
                            byte[] bi = this.BuildReadByte(this.DeviceServer, StartItem, out length);
                            if (this.IsConnect)
                            {
                                switch (this.DeviceServer.DDTEnum)
                                {
                                    case DeviceDriverTypeEnum.NetTcp:
                                        netTcpClientOperation.Send(DeviceServer, new NetCallback() { StartItem = StartItem, Length = length, OperationType = true }, bi);
                                        break;
                                    case DeviceDriverTypeEnum.SerialPort:
                                        break;
                                    case DeviceDriverTypeEnum.NetUdp:
                                        break;
                                }
                            }
                        }
                    }

                    #endregion
                }
                else
                {
                    #region 写入

                    //写入开始点位
                    StartItem = (from Item in ServerItems where Item.OperationFlag == 0 && !Item.SystemFlag && Item.WriteFlag orderby Item.AddressType, Item.AddressNumber select Item).FirstOrDefault();

                    //写入开始点位
                    NetCallback netCallback = new NetCallback();
                    // Write phase: StartItem is the lowest point with a pending WriteFlag, ordered
                    // as in the read phase.
                    netCallback.ItemValues = new List<Item>();
                    if (StartItem != null)
                    {
                        if (StartItem.ItemType == 0)
                        {
                            // Bit writes: pending points of the StartItem type, in address order,
                            // go into one random-write request regardless of gaps; points beyond
                            // the first 20 wait for later requests.
                            var iValues = (from s in ServerItems where s.OperationFlag == 0 && !s.SystemFlag && s.WriteFlag && s.AddressType == StartItem.AddressType orderby s.AddressType, s.AddressNumber select s).ToList();
                            foreach (Item iv in iValues)
                            {
                                Item lv = iv;
                                // The 20-point cap also keeps the count within the single count
                                // byte of BuildWriteRandomBit.
                                if (netCallback.ItemValues.Count < 20)
                                {

                                    Item ItemValue = new Item();
                                    ItemValue.Address = lv.Address;
                                    ItemValue.AddressNumber = lv.AddressNumber;
                                    ItemValue.AddressType = lv.AddressType;
                                    bool result = false;
                                    // WriteValue is reduced to 1 or 0: "True" in any case or "1"
                                    // give 1, while "False", null or any other text give 0.
                                    bool result_ = bool.TryParse(lv.WriteValue == null ? "0" : lv.WriteValue.ToString(), out result);
                                    ItemValue.Value = result_ ? (result == true ? 1 : 0) : (Convert.ToString(lv.WriteValue) == "1" ? 1 : 0);
                                    // The value sent is kept, so the acknowledgement clears only
                                    // a WriteFlag whose value has not changed since.
                                    ItemValue.WriteValue = lv.WriteValue;
                                    netCallback.ItemValues.Add(ItemValue);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // StartItem travels in the callback so Operation_Complete knows the
                            // type and, for words, where the block starts.
                            netCallback.StartItem = StartItem;

                            int length = 0;
                            byte[] bi = this.BuildWriteRandomBit(this.DeviceServer, netCallback, out length);
                            netCallback.Length = length;
                            netCallback.OperationType = false;

                            if (this.IsConnect)
                            {
                                switch (this.DeviceServer.DDTEnum)
                                {
                                    case DeviceDriverTypeEnum.NetTcp:
                                        netTcpClientOperation.Send(DeviceServer, netCallback, bi);
                                        break;
                                    case DeviceDriverTypeEnum.SerialPort:
                                        break;
                                    case DeviceDriverTypeEnum.NetUdp:
                                        break;
                                }
                            }
                        }
                        else if (StartItem.ItemType == 1)
                        {
                            // Word writes: from StartItem, pending points are taken while their
                            // numbers stay consecutive, inside a 64-address window; the first gap
                            // ends the block. Example: pending D100, D101 and D103 send D100 and
                            // D101, and D103 starts a later request.
                            Int32 numbers = StartItem.AddressNumber;
                            var iValues = (from s in ServerItems where s.OperationFlag == 0 && !s.SystemFlag && s.WriteFlag && s.AddressType == StartItem.AddressType && s.AddressNumber < StartItem.AddressNumber + 64 orderby s.AddressType, s.AddressNumber select s).ToList();
                            foreach (Item iv in iValues)
                            {
                                Item lv = iv;
                                if (lv.AddressNumber == numbers)
                                {
                                    // The cap matches the 64-address window, so at most 64 words
                                    // go in one request.
                                    if (netCallback.ItemValues.Count < 64)
                                    {
                                        Item ItemValue = new Item();
                                        ItemValue.Address = lv.Address;
                                        ItemValue.AddressNumber = lv.AddressNumber;
                                        ItemValue.AddressType = lv.AddressType;

                                        // A missing WriteValue is sent as "0000".
                                        ItemValue.Value = lv.WriteValue == null ? "0000" : lv.WriteValue;
                                        ItemValue.WriteValue = lv.WriteValue;

                                        netCallback.ItemValues.Add(ItemValue);
                                        numbers++;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }

                            netCallback.StartItem = StartItem;

                            int length = 0;
                            // BuildWriteByte reads the StartItem field assigned at the start of
                            // this phase.
                            byte[] bi = this.BuildWriteByte(this.DeviceServer, netCallback, out length);
                            netCallback.Length = length;
                            netCallback.OperationType = false;

                            if (this.IsConnect)
                            {
                                switch (this.DeviceServer.DDTEnum)
                                {
                                    case DeviceDriverTypeEnum.NetTcp:
                                        netTcpClientOperation.Send(DeviceServer, netCallback, bi);
                                        break;
                                    case DeviceDriverTypeEnum.SerialPort:
                                        break;
                                    case DeviceDriverTypeEnum.NetUdp:
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // No pending write remains: every point goes back to OperationFlag 0, the
                        // phase flips to reading, and OperationTimer is restarted because nothing
                        // was sent and no reply will trigger it.
                        foreach (Item ii in ServerItems)
                        {
                            ii.OperationFlag = 0;
                            ii.OperationLength = 0;
                        }
                        this.isReadOrWrite = !this.isReadOrWrite;

                        //被动操作服务
                        ArrayList err = new ArrayList();
                        err.Add("无点位需要写入");
                        Log.GetIns().WriteReadmeLog(err, LogType.Exist);
                        if (this.IsConnect)
                        {
                            this.OperationTimer.Start();
                        }
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.SevicesOperation);
            }
            finally
            {
                //启动超时
                if (this.IsConnect)
                {
                    // While connected, the timeout timer starts after every call, including calls
                    // that sent nothing.
                    this.OperationTimerTimeout.Start();
                }
            }
        }

        internal override void Operation_Complete(object sender, NetCallback netCallback, byte[] data)
        {
            try
            {
                // A reply has arrived, so the timeout timer is stopped before anything else is
                // done.
                this.OperationTimerTimeout.Close();
                this.OperationTimerTimeout.Stop();

                // Replies arriving while disconnected are ignored, and the finally block skips its
                // work as well.
                if (this.IsConnect)
                {
                    // The current phase decides whether the reply is decoded as read data or as a
                    // write acknowledgement.
                    if (isReadOrWrite)
                    {
                        List<Item> list_V;
                        int errors = 0;
                        // StartItem.ItemType picks the bit or word decoder matching the request. A
                        // null or empty result returns at once with every OperationFlag unchanged,
                        // so the same points are requested again; the finally block still runs.
                        if (netCallback.StartItem.ItemType == 0)
                        {
                            list_V = this.ReturnReadBit(data, netCallback.StartItem, out errors);

                            if (list_V == null || list_V.Count == 0)
                            {
                                return;
                            }
                        }
                        else
                        {
                            list_V = this.ReturnReadByte(data, netCallback.StartItem, out errors);

                            if (list_V == null || list_V.Count == 0)
                            {
                                return;
                            }
                        }
                        // Logged before values are applied, with the request's start address and
                        // batch size.
                        ArrayList err = new ArrayList();
                        err.Add(string.Format("获取成功点位{0}，长度{1}", netCallback.StartItem.Address, netCallback.StartItem.OperationLength));
                        Log.GetIns().WriteReadmeLog(err, DeviceCommon.Log.Log.LogType.Exist);

                        if (netCallback.StartItem != null && list_V != null)
                        {
                            // Decoded values go to pending points of the same type with the same
                            // number, which get Value, ReadValue, ReadFlag false and OperationFlag
                            // 1. Decoded addresses without a configured point are ignored, and
                            // points past the batch stay pending for the next request.
                            var iValues = from Item in this.ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag && Item.AddressType == netCallback.StartItem.AddressType) orderby Item.AddressType, Item.AddressNumber select Item;
                            foreach (Item i in iValues)
                            {
                                Item li = i;
                                foreach (Item ii in list_V)
                                {
                                    Item lii = ii;
                                    if (li.AddressType == lii.AddressType && li.AddressNumber == lii.AddressNumber)
                                    {
                                        li.Value = lii.Value;
                                        li.ReadValue = lii.Value;
                                        li.ReadFlag = false;
                                        li.OperationFlag = 1;
                                        break;
                                    }
                                }
                            }

                            #region 判断是否读取完成

                            // When every non-system point has been read, points with a pending
                            // WriteFlag return to OperationFlag 0 for the write phase and all
                            // others to 1, then the phase flips to writing.
                            var iValues_ = (from Item in this.ServerItems where Item.OperationFlag == 0 && !Item.SystemFlag select Item).Count();
                            if (iValues_ > 0)
                            {

                            }
                            else
                            {
                                foreach (Item s in this.ServerItems)
                                {
                                    Item temps = s;
                                    if (!temps.WriteFlag)
                                    {
                                        temps.OperationFlag = 1;
                                    }
                                    else
                                    {
                                        temps.OperationFlag = 0;
                                    }
                                    temps.OperationLength = 0;
                                }
                                this.isReadOrWrite = !this.isReadOrWrite;
                            }

                            #endregion
                        }
                    }
                    else
                    {
                        List<Item> list_V;
                        int errors = 0;
                        if (netCallback.StartItem.ItemType == 0)
                        {
                            // Write acknowledgement: the Return method echoes the sent points; a
                            // null or empty result returns early and the points stay pending.
                            list_V = this.ReturnWriteRandomBit(data, netCallback, out errors);

                            if (list_V == null || list_V.Count == 0)
                            {
                                return;
                            }
                        }
                        else
                        {
                            list_V = this.ReturnWriteByte(data, netCallback, out errors);

                            if (list_V == null || list_V.Count == 0)
                            {
                                return;
                            }
                        }

                        if (netCallback.StartItem != null && list_V != null)
                        {
                            bool lockWriteTaken = false;
                            try
                            {
                                // lockWrite is the lock CreateGroup_WriteComplete holds, so a
                                // client write cannot change WriteValue or WriteFlag while sent
                                // values are compared and cleared.
                                Monitor.Enter(lockWrite, ref lockWriteTaken);
                                // Bit writes match any pending point of the type. A point whose
                                // current WriteValue no longer equals the one sent keeps WriteFlag
                                // and OperationFlag 0, so the write phase sends it again.
                                if (netCallback.StartItem.ItemType == 0)
                                {
                                    var iValues = from Item in this.ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag && Item.AddressType == netCallback.StartItem.AddressType) orderby Item.AddressType, Item.AddressNumber select Item;
                                    foreach (Item i in iValues)
                                    {
                                        Item li = i;
                                        foreach (Item ii in list_V)
                                        {
                                            Item lii = ii;
                                            if (li.AddressType == lii.AddressType && li.AddressNumber == lii.AddressNumber && Equals(li.WriteValue, lii.WriteValue))
                                            {
                                                li.WriteFlag = false;
                                                li.OperationFlag = 1;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Word writes match only points inside the block sent, from
                                    // StartItem.AddressNumber up to that number plus
                                    // ItemValues.Count minus 1. Example: a 2-word block from D100
                                    // covers D100 and D101.
                                    var iValues = from Item in this.ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag && Item.AddressType == netCallback.StartItem.AddressType && netCallback.StartItem.AddressNumber <= Item.AddressNumber && Item.AddressNumber < (netCallback.StartItem.AddressNumber + netCallback.ItemValues.Count)) orderby Item.AddressType, Item.AddressNumber select Item;
                                    foreach (Item i in iValues)
                                    {
                                        Item li = i;
                                        foreach (Item ii in list_V)
                                        {
                                            Item lii = ii;
                                            if (li.AddressType == lii.AddressType && li.AddressNumber == lii.AddressNumber && Equals(li.WriteValue, lii.WriteValue))
                                            {
                                                li.WriteFlag = false;
                                                li.OperationFlag = 1;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                if (lockWriteTaken) Monitor.Exit(lockWrite);
                            }

                            #region 判断是否读取完成

                            // When no point is pending, every point returns to OperationFlag 0 and
                            // the phase flips back to reading, so the next cycle reads all points
                            // again.
                            var iValues_ = (from Item in this.ServerItems where Item.OperationFlag == 0 && !Item.SystemFlag select Item).Count();
                            if (iValues_ > 0)
                            {

                            }
                            else
                            {
                                foreach (Item s in this.ServerItems)
                                {
                                    Item temps = s;
                                    temps.OperationFlag = 0;
                                    temps.OperationLength = 0;
                                }
                                this.isReadOrWrite = !this.isReadOrWrite;
                            }

                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.SevicesOperation);
            }
            finally
            {
                //启动超时
                if (this.IsConnect)
                {
                    // While connected, the base handler runs for every reply, including replies
                    // that returned early above, and polling resumes on OperationTimer.
                    base.Operation_Complete(sender, netCallback, data);

                    // ConnectionTimeOut is cleared because a reply has just been received.
                    ConnectionTimeOut = false;
                    this.OperationTimer.Start();
                }
            }
        }
    }
}
