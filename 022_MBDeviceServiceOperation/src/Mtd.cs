/*
 * Builds Modbus TCP request frames, turns Fatek and Siemens PLC point names into five-digit Modbus
 * addresses, and parses response frames back into dictionaries of point name to value text. Each
 * parser first turns the received bytes into hex text with FunctionHelper.byteToHexString, two
 * characters per byte. It then reads the header fields at fixed character offsets into a fresh
 * Mtd, takes the byte count at offset 16, and takes the payload from offset 18. Write echoes are
 * checked by comparing the echoed function code, start address and quantity, giving "0" on a
 * match. The parsers log exceptions and return what they gathered so far, while the request
 * builder and the address converters rethrow.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace MBDeviceService.Operation
{
    /// <summary>
    /// 数据对象封装数据结构体
    /// </summary>
    public class Mtd
    {
        /// <summary>
        /// Defaults to "0000" as four hex characters, so that GetRequestPDU's concatenation yields
        /// the two-byte protocol field without padding.
        /// </summary>
        private string _ProtocolFlag = "0000";

        #region /******公共封装******/

        /// <summary>
        /// 事务标识:(0x0000-0xFFFF),服务端回显与请求一致，一般情况下为0
        /// </summary>
        public string TransFlag { get; set; }

        /// <summary>
        /// 协议标识：0x0000表示为Modbus协议，其余预留
        /// </summary>
        public string ProtocolFlag
        {
            get { return _ProtocolFlag; }
            set { _ProtocolFlag = value; }
        }

        /// <summary>
        /// 表示Modbus协议长度,发送时是整个数据包除了TransFlag和protocolFlag的长度
        /// 不含TransFlag和ProtocolFlag和DataLength总长度
        /// </summary>
        public string DataLength { get; set; }

        /// <summary>
        /// 从设备地址：1个字节 1-247作为从设备地址
        /// </summary>
        public string StationFlag { get; set; }

        /// <summary>
        /// 功能码 收发一致
        /// </summary>
        public string FunctionCode { get; set; }

        #endregion

        #region /******发送******/

        /// <summary>
        /// 初始偏移量
        /// </summary>
        public int BgnAddress { get; set; }

        /// <summary>
        /// 要访问的偏移量个数
        /// </summary>
        public int AddressQty { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string AddressValue { get; set; }

        /// <summary>
        /// 数据包子长度
        /// </summary>
        public string RequestDataLength { get; set; }

        /// <summary>
        /// 写单个地址()
        /// </summary>
        public string WriteSingleAddress { get; set; }

        /// <summary>
        /// 写单个值()
        /// </summary>
        public string WriteSingleHexValue { get; set; }

        /// <summary>
        /// 写多个长度
        /// </summary>
        public int WriteMultiAddrDataLength { get; set; }

        /// <summary>
        /// 写多个值
        /// </summary>
        public string WriteMultiHexValue { get; set; }

        #endregion

        #region /******返回******/

        /// <summary>
        /// 返回数据长度
        /// </summary>
        public int ReadMultiAddrDataLength { get; set; }

        /// <summary>
        /// 返回数据
        /// </summary>
        public string ReadMultiHexValue { get; set; }

        #endregion

        #region /******Byte Buffer******/

        /// <summary>
        /// 获取发送数据包
        /// </summary>
        public byte[] GetRequestPDU(string strPDU)
        {
            try
            {
                // The length field counts the PDU bytes (two hex characters each) plus 2 for the
                // station byte and the function code byte, written as four uppercase hex digits.
                // For example, a PDU "00000010" is 8 characters, so 4 + 2 = 6 gives "0006".
                RequestDataLength = string.Format("{0:X4}", (strPDU.Length / 2) + 2);
                // Fields are joined in frame order: transaction, protocol, length, station,
                // function, PDU. No padding is done here, so TransFlag, StationFlag and
                // FunctionCode must already be hex text of width 4, 2 and 2 before this is called.
                string strnValue = string.Format("{0}{1}{2}{3}{4}{5}", this.TransFlag, this.ProtocolFlag, this.RequestDataLength, this.StationFlag, this.FunctionCode, strPDU);
                // The assembled hex text goes to FunctionHelper.StringToHexByte, and the array it
                // returns is the request to send.
                return FunctionHelper.GetIns().StringToHexByte(strnValue);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region /******Fatek转化Modbus******/

        /// <summary>
        /// Fatek起始地址转换为Modbus起始地址
        /// </summary>
        public string GetModBusPointByFatek(string startPoint)
        {
            try
            {
                string firstPoint = string.Empty;
                // Y points need exactly five characters; the four digits pass through unchanged
                // and are padded to five. For example, "Y0012" gives "00012".
                if (startPoint.StartsWith("Y") && startPoint.Length == 5)
                {
                    firstPoint = startPoint.Substring(1, 4).PadLeft(5, '0');
                }
                else if (startPoint.StartsWith("X") && startPoint.Length == 5)
                {
                    // X points are offset by 1000. For example, "X0003" gives 1003, which pads to
                    // "01003".
                    firstPoint = (Convert.ToInt32(startPoint.Substring(1, 4)) + 1000).ToString().PadLeft(5, '0');
                }
                else if (startPoint.StartsWith("M"))
                {
                    // M has no length check: Substring(1, 4) throws for inputs shorter than five
                    // characters, and the exception is rethrown. For example, "M0010" gives 2010,
                    // which pads to "02010".
                    firstPoint = (Convert.ToInt32(startPoint.Substring(1, 4)) + 2000).ToString().PadLeft(5, '0');
                }
                else if (startPoint.StartsWith("D"))
                {
                    if (startPoint.Length == 6)
                    {
                        // A six-character D point reads five digits after the letter, adds 6000
                        // and prefixes "4". For example, "D00100" gives "4" + "6106" = "46106".
                        firstPoint = "4" + (Convert.ToInt32(startPoint.Substring(1, 5)) + 6000).ToString().PadLeft(4, '0');
                    }
                    else if (startPoint.Length == 7)
                    {
                        // A seven-character point skips a two-character prefix before the same
                        // five digits and the same +6000 offset.
                        firstPoint = "4" + (Convert.ToInt32(startPoint.Substring(2, 5)) + 6000).ToString().PadLeft(4, '0');
                    }
                }
                // Any other prefix, or a Y, X or D point of another length, returns an empty
                // string rather than throwing.
                return firstPoint;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 返回值为BYTE(8bit)
        /// 返回：BYTE值数组
        /// </summary>
        public Dictionary<string, string> GetSeriesPointValueByFatek(byte[] recdata, CommandCode commandCode, string startPoint, int length)
        {
            // The dictionary is created before the try, so a parse failure part way through still
            // returns the entries added up to that point.
            Dictionary<string, string> dicAddress = new Dictionary<string, string>();
            try
            {
                string strAddress = string.Empty;
                // All offsets below count hex characters, not bytes: two characters per byte.
                string strValue = FunctionHelper.GetIns().byteToHexString(recdata, recdata.Length);

                // The header is parsed into a separate Mtd, so this instance's request fields are
                // left untouched.
                Mtd mtd = new Mtd();
                // Header layout: characters 0-3 are the transaction, 4-7 the protocol, 8-11 the
                // length, 12-13 the station and 14-15 the function code.
                mtd.TransFlag = strValue.Substring(0, 4);
                mtd.ProtocolFlag = strValue.Substring(4, 4);
                mtd.DataLength = strValue.Substring(8, 4);
                mtd.StationFlag = strValue.Substring(12, 2);
                mtd.FunctionCode = strValue.Substring(14, 2);
                int[] ValueArray;
                // The switch is on the caller's commandCode, not on the function code in the
                // response. Codes other than the two cases leave the dictionary empty.
                switch (commandCode)
                {
                    case CommandCode.ReadCoils:
                        // Characters 16-17 hold the byte count. The payload is that many bytes, so
                        // count * 2 characters starting at 18. For example, a count of 2 takes 4
                        // characters.
                        mtd.ReadMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(strValue.Substring(16, 2), false);
                        mtd.ReadMultiHexValue = strValue.Substring(18, mtd.ReadMultiAddrDataLength * 2);
                        // Entry i of ValueArray becomes the value of the i-th point from
                        // startPoint. If length exceeds the array size, the
                        // IndexOutOfRangeException is caught and logged, and the entries made so
                        // far are returned.
                        ValueArray = FunctionHelper.GetIns().Convert16To2ForModbusStatus(mtd.ReadMultiHexValue);
                        for (int i = 0; i < length; i++)
                        {
                            // The key keeps the first letter and adds i to the four digits after
                            // it. For example, startPoint "Y0010" with i = 3 gives "Y0013".
                            strAddress = startPoint.Substring(0, 1) + string.Format("{0:0000}", (int.Parse(startPoint.Substring(1, 4)) + i));
                            // The indexer overwrites an existing key where Add would throw.
                            if (!dicAddress.ContainsKey(strAddress))
                            {
                                dicAddress.Add(strAddress, ValueArray[i].ToString());
                            }
                            else
                            {
                                dicAddress[strAddress] = ValueArray[i].ToString();
                            }
                        }
                        break;
                    case CommandCode.ReadHoldingRegisters:
                        mtd.ReadMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(strValue.Substring(16, 2), false);
                        mtd.ReadMultiHexValue = strValue.Substring(18, mtd.ReadMultiAddrDataLength * 2);
                        // Each register becomes one 16-bit signed value, and Value[i] is paired
                        // with the i-th key.
                        short[] Value = FunctionHelper.GetIns().Convert16To10ForModbusReg_16Bit(mtd.ReadMultiHexValue);
                        for (int i = 0; i < length; i++)
                        {
                            // A six-character start steps the five-digit number by 1 per register.
                            // For example, "D00100" gives "D00100", "D00101" and so on.
                            if (startPoint.Length == 6)
                            {
                                strAddress = startPoint.Substring(0, 1) + string.Format("{0:00000}", (int.Parse(startPoint.Substring(1, 5)) + i));
                            }
                            else
                            {
                                // A seven-character start keeps its two-character prefix and steps
                                // by 2 per register. For example, a start ending in "00100" gives
                                // keys ending "00100", "00102" and so on.
                                strAddress = startPoint.Substring(0, 2) + string.Format("{0:00000}", (int.Parse(startPoint.Substring(2, 5)) + i * 2));
                            }
                            if (!dicAddress.ContainsKey(strAddress))
                            {
                                dicAddress.Add(strAddress, Value[i].ToString());
                            }
                            else
                            {
                                dicAddress[strAddress] = Value[i].ToString();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so callers cannot tell a failure from a short
                // read except by the dictionary's size.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ModbusError);
            }
            return dicAddress;
        }

        #endregion

        #region /******Siemens转化Modbus******/

        /// <summary>
        /// 西门子起始地址转换为Modbus起始地址
        /// </summary>
        public string GetModBusPointBySiemens(string startPoint)
        {
            try
            {
                string firstPoint = string.Empty;
                int _doc = 0;
                int addr = 0;
                if (startPoint.StartsWith("Q") && startPoint.Length <= 7)
                {
                    firstPoint = startPoint.Substring(1, startPoint.Length - 1);
                    _doc = Convert.ToInt32(firstPoint.Substring(0, firstPoint.IndexOf(".")));
                    addr = Convert.ToInt32(firstPoint.Substring(firstPoint.IndexOf(".") + 1, firstPoint.Length - (firstPoint.IndexOf(".") + 1)));
                    // The bit address is byte * 8 + bit. For example, "Q1.3" gives 1 * 8 + 3 = 11,
                    // which pads to "00011".
                    firstPoint = (_doc * 8 + addr).ToString().PadLeft(5, '0');
                }
                else if (startPoint.StartsWith("I") && startPoint.Length <= 7)
                {
                    firstPoint = startPoint.Substring(1, startPoint.Length - 1);
                    _doc = Convert.ToInt32(firstPoint.Substring(0, firstPoint.IndexOf(".")));
                    addr = Convert.ToInt32(firstPoint.Substring(firstPoint.IndexOf(".") + 1, firstPoint.Length - (firstPoint.IndexOf(".") + 1)));
                    // Inputs get a leading "1". For example, "I2.5" gives 21, so "1" + "0021" =
                    // "10021".
                    firstPoint = "1" + (_doc * 8 + addr).ToString().PadLeft(4, '0');
                }
                else if ((startPoint.StartsWith("MW") || startPoint.StartsWith("MD") || startPoint.StartsWith("MR")) && startPoint.Length == 6)
                {
                    if (startPoint.StartsWith("MW"))
                    {
                        // MW takes the four digits as a byte offset and halves it to a register
                        // number. For example, "MW0010" gives 5, so "40005".
                        firstPoint = "4" + (Convert.ToInt32(startPoint.Substring(2, 4)) / 2).ToString().PadLeft(4, '0');
                    }
                    else if (startPoint.StartsWith("MD") || startPoint.StartsWith("MR"))
                    {
                        // MD and MR take four bytes per value, two registers each. Integer
                        // division drops a remainder, so "MD0012" gives (12 / 4) * 2 = 6, hence
                        // "40006", and "MD0014" also gives "40006".
                        firstPoint = "4" + ((Convert.ToInt32(startPoint.Substring(2, 4)) / 4) * 2).ToString().PadLeft(4, '0');
                    }
                }
                // Other prefixes, and M prefixes that are not exactly six characters, return an
                // empty string.
                return firstPoint;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 批量读取指定类型，输入1
        /// 返回：BYTE值数组
        /// </summary>
        public Dictionary<string, string> GetSeriesPointValueBySiemens(byte[] recdata, CommandCode commandCode, string startPoint, int length)
        {
            Dictionary<string, string> dicAddress = new Dictionary<string, string>();
            try
            {
                // strAddress starts as startPoint and is rewritten every iteration to the address
                // just produced, so each bit address is derived from the previous one.
                string strAddress = startPoint;
                int _doc = 0;
                int _addr = 0;
                int _tempaddr = 0;
                string _tempAddress = string.Empty;
                string strValue = FunctionHelper.GetIns().byteToHexString(recdata, recdata.Length);
                int[] ValueArray = null;

                Mtd mtd = new Mtd();
                mtd.TransFlag = strValue.Substring(0, 4);
                mtd.ProtocolFlag = strValue.Substring(4, 4);
                mtd.DataLength = strValue.Substring(8, 4);
                mtd.StationFlag = strValue.Substring(12, 2);
                mtd.FunctionCode = strValue.Substring(14, 2);
                switch (commandCode)
                {
                    case CommandCode.ReadCoils:
                        mtd.ReadMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(strValue.Substring(16, 2), false);
                        mtd.ReadMultiHexValue = strValue.Substring(18, mtd.ReadMultiAddrDataLength * 2);
                        ValueArray = FunctionHelper.GetIns().Convert16To2ForModbusStatus(mtd.ReadMultiHexValue);
                        // _tempaddr carries the bit that follows the previous point. Once it
                        // passes 7, the next point rolls to bit 0 of the next byte.
                        _tempaddr = 0;//临时byte值
                        for (int i = 0; i < length; i++)
                        {
                            _tempAddress = strAddress.Substring(0, 1);//是Q开头还是I开头
                            strAddress = strAddress.Substring(1, strAddress.Length - 1);//去首字母
                            _doc = Convert.ToInt32(strAddress.Substring(0, strAddress.IndexOf(".")));//获取byte字节内的地址
                            _addr = Convert.ToInt32(strAddress.Substring(strAddress.IndexOf(".") + 1, strAddress.Length - (strAddress.IndexOf(".") + 1)));//获取Bit位
                            // A trace from "Q0.6" with length 4: i=0 keeps "Q0.6" and sets
                            // _tempaddr to 7. i=1 increments to "Q0.7" and sets 8. i=2 sees 8 > 7,
                            // so it rolls to "Q1.0". i=3 increments to "Q1.1".
                            if (_tempaddr > 7)
                            {
                                _doc++;
                                _addr = 0;
                                _tempaddr = 0;
                            }
                            else
                            {
                                // The first point keeps the start bit as given. Every later point
                                // advances one bit from the previous one.
                                if (i != 0)
                                {
                                    _addr++;
                                }
                            }
                            strAddress = _tempAddress + _doc.ToString() + "." + _addr.ToString();
                            // _tempAddress is reused: it holds only the prefix letter at the top
                            // of the loop and the full address from here down.
                            _tempAddress = strAddress;
                            if (!dicAddress.ContainsKey(_tempAddress))
                            {
                                dicAddress.Add(_tempAddress, ValueArray[i].ToString());//赋值
                            }
                            else
                            {
                                dicAddress[_tempAddress] = ValueArray[i].ToString();
                            }
                            // Set to the bit just used plus 1, so a value of 8 means bit 7 was
                            // just used and the next point rolls over.
                            _tempaddr = _addr + 1;
                        }
                        break;
                    case CommandCode.ReadInputs:
                        mtd.ReadMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(strValue.Substring(16, 2), false);
                        mtd.ReadMultiHexValue = strValue.Substring(18, mtd.ReadMultiAddrDataLength * 2);
                        // Inputs walk the same byte.bit sequence as the coil branch above.
                        ValueArray = FunctionHelper.GetIns().Convert16To2ForModbusStatus(mtd.ReadMultiHexValue);
                        _tempaddr = 0;//临时byte值
                        for (int i = 0; i < length; i++)
                        {
                            _tempAddress = strAddress.Substring(0, 1);//是Q开头还是I开头
                            strAddress = strAddress.Substring(1, strAddress.Length - 1);//去首字母
                            _doc = Convert.ToInt32(strAddress.Substring(0, strAddress.IndexOf(".")));//获取byte字节内的地址
                            _addr = Convert.ToInt32(strAddress.Substring(strAddress.IndexOf(".") + 1, strAddress.Length - (strAddress.IndexOf(".") + 1)));//获取Bit位
                            if (_tempaddr > 7)
                            {
                                _doc++;
                                _addr = 0;
                                _tempaddr = 0;
                            }
                            else
                            {
                                if (i != 0)
                                {
                                    _addr++;
                                }
                            }
                            strAddress = _tempAddress + _doc.ToString() + "." + _addr.ToString();
                            _tempAddress = strAddress;
                            if (!dicAddress.ContainsKey(_tempAddress))
                            {
                                dicAddress.Add(_tempAddress, ValueArray[i].ToString());//赋值
                            }
                            else
                            {
                                dicAddress[_tempAddress] = ValueArray[i].ToString();
                            }
                            _tempaddr = _addr + 1;
                        }
                        break;
                    case CommandCode.ReadHoldingRegisters:
                        mtd.ReadMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(strValue.Substring(16, 2), false);
                        mtd.ReadMultiHexValue = strValue.Substring(18, mtd.ReadMultiAddrDataLength * 2);
                        // Registers are decoded according to the first two characters of
                        // startPoint. Any prefix other than MW, MD or MR adds no entries.
                        if (startPoint.Substring(0, 2) == "MW")//Modbus采集WORD
                        {
                            short[] Value = FunctionHelper.GetIns().Convert16To10ForModbusReg_16Bit(mtd.ReadMultiHexValue);
                            for (int i = 0; i < length; i++)
                            {
                                // Word keys step by 2 bytes per register and use five digits. For
                                // example, "MW0010" gives "MW00010", "MW00012" and so on.
                                _tempAddress = startPoint.Substring(0, 2) + string.Format("{0:00000}", (int.Parse(startPoint.Substring(2, 4)) + i * 2));
                                if (!dicAddress.ContainsKey(_tempAddress))
                                {
                                    dicAddress.Add(_tempAddress, Value[i].ToString());
                                }
                                else
                                {
                                    dicAddress[_tempAddress] = Value[i].ToString();
                                }
                            }
                        }
                        else if (startPoint.Substring(0, 2) == "MD")//Modbus采集DWORD
                        {
                            // Each 32-bit value spans two registers, so length / 2 values are read
                            // and an odd length drops the last register. Keys step by 4 bytes. For
                            // example, "MD0008" gives "MD00008", "MD00012".
                            int[] Value = FunctionHelper.GetIns().Convert16To10ForModbusReg_32Bit(mtd.ReadMultiHexValue);
                            for (int i = 0; i < length / 2; i++)
                            {
                                _tempAddress = startPoint.Substring(0, 2) + string.Format("{0:00000}", (int.Parse(startPoint.Substring(2, 4)) + i * 4));
                                if (!dicAddress.ContainsKey(_tempAddress))
                                {
                                    dicAddress.Add(_tempAddress, Value[i].ToString());
                                }
                                else
                                {
                                    dicAddress[_tempAddress] = Value[i].ToString();
                                }
                            }
                        }
                        else if (startPoint.Substring(0, 2) == "MR")//Modbus采集REAL
                        {
                            // REAL values are decoded as floats, with the same
                            // two-registers-per-value count and 4-byte key step as the MD branch.
                            float[] Value = FunctionHelper.GetIns().Convert16To10ForModbusReg_Float(mtd.ReadMultiHexValue);
                            for (int i = 0; i < length / 2; i++)
                            {
                                _tempAddress = startPoint.Substring(0, 2) + string.Format("{0:00000}", (int.Parse(startPoint.Substring(2, 4)) + i * 4));
                                if (!dicAddress.ContainsKey(_tempAddress))
                                {
                                    dicAddress.Add(_tempAddress, Value[i].ToString());
                                }
                                else
                                {
                                    dicAddress[_tempAddress] = Value[i].ToString();
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ModbusError);
            }
            return dicAddress;
        }

        #endregion

        #region /******通用******/

        /// <summary>
        /// 返回值ABOOL类型(8bit)
        /// 返回：BYTE值数组
        /// </summary>
        public Dictionary<string, string> GetReadSeriesPointValue(byte[] recdata, CommandCode commandCode, string startPoint, int length)
        {
            // strValue is declared outside the try, so the catch block can log the raw hex of the
            // response.
            string strValue = string.Empty;
            Dictionary<string, string> dicAddress = new Dictionary<string, string>();
            try
            {
                string strAddress = startPoint;
                string _tempAddress = string.Empty;
                strValue = FunctionHelper.GetIns().byteToHexString(recdata, recdata.Length);
                int[] ValueArray = null;

                Mtd mtd = new Mtd();
                mtd.TransFlag = strValue.Substring(0, 4);
                mtd.ProtocolFlag = strValue.Substring(4, 4);
                mtd.DataLength = strValue.Substring(8, 4);
                mtd.StationFlag = strValue.Substring(12, 2);
                mtd.FunctionCode = strValue.Substring(14, 2);
                // Function codes above 80 decimal are treated as an error reply: the raw hex is
                // logged and an empty dictionary is returned. Modbus exception replies carry
                // function code + 0x80, so they fall above 80.
                if (FunctionHelper.GetIns().Convert16To10(mtd.FunctionCode, false) > 80)
                {
                    ArrayList alErr = new ArrayList();
                    alErr.Add("GetReadSeriesPointValue - 返回异常结果" + strValue.ToString());
                    Log.GetIns().WriteReadmeLog(alErr, Log.LogType.Modbus, "ModbusProtocol");
                    dicAddress = new Dictionary<string, string>();
                    return dicAddress;
                }
                // Unlike the vendor-specific parsers, this switch is on the function code found in
                // the response, matched against the integer values of CommandCode.
                switch (FunctionHelper.GetIns().Convert16To10(mtd.FunctionCode, false))
                {
                    case (int)CommandCode.ReadCoils:
                        mtd.ReadMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(strValue.Substring(16, 2), false);
                        mtd.ReadMultiHexValue = strValue.Substring(18, mtd.ReadMultiAddrDataLength * 2);
                        ValueArray = FunctionHelper.GetIns().Convert16To2ForModbusStatus(mtd.ReadMultiHexValue);
                        for (int i = 0; i < length; i++)
                        {
                            // For coils and inputs, startPoint must be plain numeric text, such as
                            // the output of the converters above. For example, "00011" gives keys
                            // "00011", "00012" and so on. Text that is not numeric throws
                            // FormatException, which is caught and logged.
                            _tempAddress = (Convert.ToInt32(strAddress) + i).ToString().PadLeft(5, '0');
                            if (!dicAddress.ContainsKey(_tempAddress))
                            {
                                dicAddress.Add(_tempAddress, ValueArray[i].ToString());
                            }
                            else
                            {
                                dicAddress[_tempAddress] = ValueArray[i].ToString();
                            }
                        }
                        break;
                    case (int)CommandCode.ReadInputs:
                        mtd.ReadMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(strValue.Substring(16, 2), false);
                        mtd.ReadMultiHexValue = strValue.Substring(18, mtd.ReadMultiAddrDataLength * 2);
                        ValueArray = FunctionHelper.GetIns().Convert16To2ForModbusStatus(mtd.ReadMultiHexValue);
                        for (int i = 0; i < length; i++)
                        {
                            _tempAddress = (Convert.ToInt32(strAddress) + i).ToString().PadLeft(5, '0');
                            if (!dicAddress.ContainsKey(_tempAddress))
                            {
                                dicAddress.Add(_tempAddress, ValueArray[i].ToString());
                            }
                            else
                            {
                                dicAddress[_tempAddress] = ValueArray[i].ToString();
                            }
                        }
                        break;
                    case (int)CommandCode.ReadHoldingRegisters:
                        mtd.ReadMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(strValue.Substring(16, 2), false);
                        mtd.ReadMultiHexValue = strValue.Substring(18, mtd.ReadMultiAddrDataLength * 2);
                        // For holding registers, startPoint must still carry its MW, MD or MR
                        // prefix, unlike the numeric start the coil and input branches expect.
                        if (startPoint.Substring(0, 2) == "MW")//Modbus采集WORD
                        {
                            short[] Value = FunctionHelper.GetIns().Convert16To10ForModbusReg_16Bit(mtd.ReadMultiHexValue);
                            for (int i = 0; i < length; i++)
                            {
                                _tempAddress = startPoint.Substring(0, 2) + string.Format("{0:00000}", (int.Parse(startPoint.Substring(2, 4)) + i * 2));
                                if (!dicAddress.ContainsKey(_tempAddress))
                                {
                                    dicAddress.Add(_tempAddress, Value[i].ToString());
                                }
                                else
                                {
                                    dicAddress[_tempAddress] = Value[i].ToString();
                                }
                            }
                        }
                        else if (startPoint.Substring(0, 2) == "MD")//Modbus采集DWORD
                        {
                            int[] Value = FunctionHelper.GetIns().Convert16To10ForModbusReg_32Bit(mtd.ReadMultiHexValue);
                            for (int i = 0; i < length / 2; i++)
                            {
                                _tempAddress = startPoint.Substring(0, 2) + string.Format("{0:00000}", (int.Parse(startPoint.Substring(2, 4)) + i * 4));
                                if (!dicAddress.ContainsKey(_tempAddress))
                                {
                                    dicAddress.Add(_tempAddress, Value[i].ToString());
                                }
                                else
                                {
                                    dicAddress[_tempAddress] = Value[i].ToString();
                                }
                            }
                        }
                        else if (startPoint.Substring(0, 2) == "MR")//Modbus采集REAL
                        {
                            float[] Value = FunctionHelper.GetIns().Convert16To10ForModbusReg_Float(mtd.ReadMultiHexValue);
                            for (int i = 0; i < length / 2; i++)
                            {
                                _tempAddress = startPoint.Substring(0, 2) + string.Format("{0:00000}", (int.Parse(startPoint.Substring(2, 4)) + i * 4));
                                if (!dicAddress.ContainsKey(_tempAddress))
                                {
                                    dicAddress.Add(_tempAddress, Value[i].ToString());
                                }
                                else
                                {
                                    dicAddress[_tempAddress] = Value[i].ToString();
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ArrayList alErr = new ArrayList();
                alErr.Add("GetReadSeriesPointValue - 返回异常结果" + strValue.ToString());
                // The raw hex text is logged alongside the exception, so a reply that failed to
                // parse can be inspected later.
                Log.GetIns().WriteReadmeLog(alErr, Log.LogType.ModbusError);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ModbusError);
            }
            return dicAddress;
        }

        /// <summary>
        /// 返回反向记录解析
        /// 用于Write方法返回的验证
        /// </summary>
        public string GetWriteSeriesPointValue(byte[] recdata, CommandCode commandCode, string startPoint, string DataLength)
        {
            // The method returns "-1" only if byteToHexString itself throws. Otherwise strValue
            // already holds the hex text, which is what gets returned if a later step throws.
            string strValue = "-1";
            try
            {
                strValue = FunctionHelper.GetIns().byteToHexString(recdata, recdata.Length);

                // 24 characters is a 12-byte reply: 7 header bytes, the function code, a 2-byte
                // address and a 2-byte quantity or value.
                if (strValue.Length == 24)
                {
                    string fid = strValue.Substring(14, 2);
                    string bgn_addr = strValue.Substring(16, 4);
                    string dlen = strValue.Substring(20, 4);
                    // The function code is compared as two uppercase hex digits. The address and
                    // the quantity are compared as raw text, so startPoint and DataLength must be
                    // four hex characters in exactly the form byteToHexString produces.
                    if (fid == ((int)commandCode).ToString("X2") && bgn_addr == startPoint && dlen == DataLength)
                    {
                        strValue = "0";
                    }
                    else
                    {
                        // A mismatch returns the function code and the byte after it, joined by
                        // "_". For example, an exception reply gives text such as "86_02".
                        strValue = strValue.Substring(14, 2) + "_" + strValue.Substring(16, 2);
                    }
                }
                else
                {
                    // A reply shorter than 18 characters makes Substring throw. The catch logs it,
                    // and the full hex text is returned.
                    strValue = strValue.Substring(14, 2) + "_" + strValue.Substring(16, 2);
                }
            }
            catch (Exception ex)
            {
                ArrayList alErr = new ArrayList();
                alErr.Add("GetWriteSeriesPointValue - 返回异常结果" + strValue.ToString());
                Log.GetIns().WriteReadmeLog(alErr, Log.LogType.ModbusError);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ModbusError);
            }
            return strValue;
        }

        /// <summary>
        /// 写多寄存器和写多线圈的验证
        /// </summary>
        public string GetMixedPointValue(byte[] recdata, CommandCode commandCode, string startPoint, string DataLength)
        {
            // strValue starts as "0", the same text a successful match returns, and stays "0" if
            // byteToHexString throws.
            string strValue = "0";
            try
            {
                strValue = FunctionHelper.GetIns().byteToHexString(recdata, recdata.Length);
                // Any multiple of 24 characters is accepted, but only the fields of the first 12
                // bytes are compared. An empty reply passes this test, and the Substring below
                // then throws.
                if ((strValue.Length % 24) == 0)
                {
                    string fid = strValue.Substring(14, 2);
                    string bgn_addr = strValue.Substring(16, 4);
                    string dlen = strValue.Substring(20, 4);
                    // The echoed quantity must match DataLength, compared as text like the address.
                    if (fid == ((int)commandCode).ToString("X2") && bgn_addr == startPoint && dlen == DataLength)
                    {
                        strValue = "0";
                    }
                    else
                    {
                        strValue = strValue.Substring(14, 2) + "_" + strValue.Substring(16, 2);
                    }
                }
                else
                {
                    strValue = strValue.Substring(14, 2) + "_" + strValue.Substring(16, 2);
                }
            }
            catch (Exception ex)
            {
                // Only the exception is logged here, not the raw hex text.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ModbusError);
            }
            return strValue;
        }

        /// <summary>
        /// 解析梅勒重量数据，MBTCP
        /// </summary>
        /// <param name="recdata"></param>
        /// <returns></returns>
        public int GetMettlerDataValue(byte[] recdata)
        {
            int res = 0;
            string strMsg = string.Empty;
            try
            {
                strMsg = FunctionHelper.GetIns().byteToHexString(recdata, recdata.Length);
                // An empty or blank hex string leaves the result at 0.
                if (!string.IsNullOrWhiteSpace(strMsg))
                {
                    string sbHex = string.Empty;
                    // The byte count at characters 16-17 is parsed directly as hex.
                    int byteCount = int.Parse(strMsg.Substring(16, 2), System.Globalization.NumberStyles.HexNumber);
                    string sHex = strMsg.Substring(18, byteCount * 2); //因为有2个16进制字母表示一个byte，所以front 要*2
                    // The two halves of the payload are swapped: Substring(byteCount) is the
                    // second half, because the payload holds byteCount * 2 characters. For
                    // example, a count of 4 and payload "00010002" gives "00020001".
                    sbHex = sHex.Substring(byteCount) + sHex.Substring(0, byteCount);

                    // The swapped text is read as hex, so "00020001" gives 131073. Eight digits
                    // with the top bit set come out negative, and more than eight digits throw
                    // OverflowException, which is caught so that 0 is returned.
                    res = Convert.ToInt32(sbHex, 16);
                }
            }
            catch (Exception ex)
            {
                ArrayList alErr = new ArrayList();
                alErr.Add(strMsg.ToString());
                Log.GetIns().WriteReadmeLog(alErr, Log.LogType.ModbusError);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ModbusError);
            }
            return res;
        }

        #endregion
    }
}
