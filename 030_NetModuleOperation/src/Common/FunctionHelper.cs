/*
 * Converts numbers between decimal, hex and binary text, packs floats and ASCII text as hex, and
 * unpacks status and register payloads held as hex strings. The payload helpers build on the small
 * converters: status bits pass through UpSideDown, Convert2To16 and Convert16To10, and float
 * registers go through StringToFloat, the inverse of FloatToIntString. Most methods catch
 * exceptions and return a fallback such as 0, an empty string or null slots, while the byte and
 * register unpackers let errors reach the caller. Callers share one static instance from GetIns,
 * since the class keeps no per-instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;

namespace NetModule.Operation.Common
{
    /// <summary>
    /// 进制转换类
    /// </summary>
    public class FunctionHelper
    {
        /// <summary>
        /// One shared instance for all callers. No method reads or writes instance fields, so
        /// concurrent use through it shares no mutable state.
        /// </summary>
        private static FunctionHelper _instance = new FunctionHelper();
        public static FunctionHelper GetIns()
        {
            return _instance;
        }
        #region 进制之间的转换
        /// <summary>
        /// 十进制转换为十六进制
        /// </summary>
        /// <param name="intValue">十进制数据</param>
        /// <param name="Length">应该补齐转换后的长度</param>
        /// <param name="HasSymbolBit">是否包含符合位</param>
        public string Convert10To16(int intValue, int Length, bool HasSymbolBit = false)
        {
            string strValue = "0";
            try
            {
                // With the sign flag, the width picks how a negative value is rendered. Without
                // it, a negative int always prints as 8 two's-complement digits whatever Length
                // is.
                if (HasSymbolBit)
                {
                    switch (Length)
                    {
                        case 4:
                            // The Int16 cast keeps only the low 16 bits, so -1 gives "FFFF" rather
                            // than "FFFFFFFF", and 255 gives "00FF". Values outside the Int16
                            // range wrap before printing.
                            strValue = ((Int16)intValue).ToString(string.Format("X{0}", Length));
                            break;
                        case 8:
                            strValue = string.Format("{0:X8}", intValue);
                            break;
                        default:
                            // The X format pads to at least Length digits but never truncates. So
                            // 0x1234 with Length 2 still gives "1234".
                            strValue = intValue.ToString(string.Format("X{0}", Length));
                            break;
                    }
                }
                else
                {
                    // Example: 255 with Length 4 gives "00FF", and 10 with Length 2 gives "0A".
                    strValue = intValue.ToString(string.Format("X{0}", Length));
                }
            }
            catch (Exception ex)
            {
                // The error is written to the shared log under the System type, and strValue is
                // returned as it stood.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                strValue.PadLeft(Length, '0');
            }
            return strValue;
        }
        /// <summary>
        /// 十六进制转换为十进制
        /// </summary>
        /// <param name="strValue">十六进制数据</param>
        /// <param name="HasSymbolBit">是否包含符合位</param>
        /// <returns></returns>
        public int Convert16To10(string strValue, bool HasSymbolBit = false)
        {
            try
            {
                int intResult = 0;
                if (HasSymbolBit)
                {
                    // Length 2 is parsed as a signed byte ("FF" gives -1) and length 4 as Int16.
                    // Any other length with the sign flag leaves the result 0.
                    switch (strValue.Length)
                    {
                        case 2:
                            intResult = Convert.ToSByte(strValue, 16);
                            break;
                        case 4:
                            intResult = Convert.ToInt16(strValue, 16);
                            break;
                        // Eight digits parse as a signed Int32, so "FFFFFFFF" gives -1.
                        case 8:
                            intResult = Convert.ToInt32(strValue, 16);
                            break;
                    }
                }
                else
                {
                    intResult = int.Parse(strValue, System.Globalization.NumberStyles.HexNumber);
                }
                return intResult;
            }
            catch (Exception)
            {
                // This evaluates to 0, so any parse failure, including a null string, comes back
                // as 0.
                return Convert.ToInt32("0", 16);
            }
        }
        /// <summary>
        /// 十进制数字转换为二进制字符串
        /// </summary>
        /// <param name="intValue">十进制数字</param>
        /// <returns>返回二进制字符串</returns>
        public string Convert10To2(int intValue)
        {
            try
            {
                // Negative values come out as the full 32-bit two's-complement pattern. For
                // example, 5 gives "101" and -1 gives 32 ones.
                return Convert.ToString(intValue, 2);
            }
            catch (Exception)
            {
                return "0";
            }
        }
        /// <summary>
        /// 二进制字符串转换为十进制数字
        /// </summary>
        /// <param name="strValue">二进制字符串</param>
        /// <returns>返回十进制数字</returns>
        public int Convert2To10(string strValue)
        {
            try
            {
                // Example: "101" gives 5. A 32-digit string starting with 1 reads as a negative
                // int, and a non-binary character gives 0.
                return Convert.ToInt32(strValue, 2);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// 2进制转换成16进制
        /// </summary>
        /// <param name="strValue">需要转换的二进制十进制字符串</param>
        /// <returns>返回字符串</returns>
        public string Convert2To16(string strValue)
        {
            try
            {
                // X2 pads to at least two hex digits: "1010" gives "0A", and "111111111" gives
                // "1FF". A bad input gives an empty string.
                return string.Format("{0:X2}", Convert.ToInt32(strValue, 2));
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 10进制转2进制再转10进制
        /// </summary>
        /// <param name="intValue"></param>
        /// <returns></returns>
        public int Convert10To2To10(int intValue)
        {
            try
            {
                // Both conversions use the 32-bit two's-complement form, so the round trip returns
                // intValue unchanged, negatives included.
                return Convert.ToInt32(Convert.ToString(intValue, 2), 2);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>  
        /// 单精度浮点型(4字节) 转 4位字符串   
        /// </summary>  
        public String FloatToIntString(float data)
        {
            // On a little-endian host the bytes come least significant first. Inserting each one
            // at the front reverses them into big-endian hex, so 1.0f gives bytes 00 00 80 3F and
            // the text "3F800000".
            byte[] bs = BitConverter.GetBytes(data);
            StringBuilder ret = new StringBuilder(0);
            for (int i = 0; i < bs.Length; i++)
                ret.Insert(0, toHexString(bs[i] & 0xff, 2));
            return ret.ToString();
        }

        /// <summary>  
        /// 4字节表示的(单精度)字符串 转浮点型 
        /// </summary>  
        public float StringToFloat(String data)
        {
            // Only exactly eight hex digits, which is four bytes, are accepted. Any other length
            // returns 0 without parsing.
            if (data.Length < (8) || data.Length > (8)) return 0;

            byte[] b = new byte[4];
            // Pairs are read from the end, so b[0] takes characters 6–7 and b[3] takes characters
            // 0–1. This undoes the reversal in FloatToIntString: "3F800000" gives bytes 00 00 80
            // 3F, which is 1.0 on a little-endian host.
            for (int i = 0; i < 4; i++)
                b[i] = Convert.ToByte(data.Substring((3 - i) * 2, 2), 16);
            return BitConverter.ToSingle(b, 0);
        }

        public String toHexString(int data, int length)
        {
            string str = "";
            // Zero leaves str empty, so the padding below gives all zeros: (0, 2) gives "00", (10,
            // 2) gives "0A". Longer results are not cut, so (0x123, 2) gives "123".
            if (data > 0) str = Convert.ToString(data, 16).ToUpper();
            if (str.Length < length)
            {
                StringBuilder stb = new StringBuilder(0);
                stb.Length = 0;
                stb.Append(str);
                while (stb.Length < length)
                    stb.Insert(0, "0");
                str = stb.ToString();
            }
            return str;
        }

        public String ConvertASCIIToString(string strValue)
        {
            string strResult = "";
            try
            {
                // The slot count is half the text length rounded up. Six characters give 3 slots,
                // and an odd length leaves a single digit in the last slot.
                int length = (int)Math.Ceiling(double.Parse(strValue.Length.ToString()) / double.Parse("2"));
                string[] vb6Bytes = new string[length];
                for (int i = 0; i < strValue.Length; i++)
                {
                    // Characters fill the slots two at a time in order. "4142" becomes {"41",
                    // "42"}.
                    vb6Bytes[i / 2] += strValue[i].ToString();
                }

                byte[] bytes = new byte[vb6Bytes.Length];
                for (int i = 0; i < vb6Bytes.Length; i++)
                {
                    // Each slot is read as a hex number. Digits that are not hex throw, and the
                    // catch then returns an empty string.
                    bytes[i] = (byte)Convert.ToInt32(vb6Bytes[i], 16);
                }
                // ASCII decoding turns {0x41, 0x42} into "AB". Bytes above 0x7F decode as '?'.
                strResult = Encoding.ASCII.GetString(bytes);
            }
            catch (Exception)
            {

            }
            return strResult;
        }

        public string ConvertStringToASCII(string strValue)
        {
            string strResult = "";
            try
            {
                // Characters outside ASCII become '?', which is 0x3F. A null string throws into
                // the catch and gives an empty string.
                byte[] bytes = Encoding.ASCII.GetBytes(strValue);
                StringBuilder result = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Every byte becomes exactly two hex digits, so "AB" gives "4142" and the
                    // output is always twice the input length.
                    result.AppendFormat("{0:X2}", bytes[i]);
                }
                strResult = result.ToString();
            }
            catch (Exception)
            {

            }
            return strResult;
        }
        /// <summary>
        /// 先转ASC码，再转16进制
        /// </summary>
        /// <param name="strValue">String</param>
        /// <returns>String[]</returns>
        public string[] ConvertStringToASCII(string[] strValue, int Length, int Step)
        {
            // Each input string gets Step consecutive slots in the result, so input i owns indexes
            // i*Step through i*Step+Step-1.
            string[] strResult = new string[strValue.Length * Step];
            try
            {
                for (int i = 0; i < strValue.Length; i++)
                {
                    //先按两位拆分并补齐
                    var arrStr = SplitLength(strValue[i], 2);
                    string str = "";
                    foreach (var part in arrStr)
                    {
                        str += part;
                    }
                    byte[] bytes = Encoding.ASCII.GetBytes(str);
                    StringBuilder result = new StringBuilder();
                    for (int j = 0; j < bytes.Length; j++)
                    {
                        result.AppendFormat("{0:X2}", bytes[j]);
                    }
                    // The hex is right-padded with '0' to Length*Step characters. Anything longer
                    // than that is dropped by the slicing below.
                    string strConvert = result.ToString().PadRight(Length * Step, '0');
                    for (int j = 0; j < Step; j++)
                    {
                        // Example: "ABCD" with Length 4 and Step 2 becomes "BADC", then
                        // "42414443", then the slots "4241" and "4443". If an exception occurs,
                        // the loop stops and the slots not yet filled stay null.
                        strResult[i * Step + j] = strConvert.Substring(j * Length, Length);
                    }
                }
            }
            catch (Exception)
            {

            }
            return strResult;
        }
        /// <summary>
        /// 从右向左截取字符串 每个 count位数
        /// </summary>
        /// <param name="strValue">String</param>
        /// <param name="count">int</param>
        /// <returns>返回的长度 遵循如下算法
        /// int.Parse(Math.Ceiling(decimal.Parse(strValue.Length.ToString()) / decimal.Parse(count) ))
        /// 即向上取整
        /// </returns>
        public string[] SplitLength(string strValue, int count)
        {
            // The slot count is the length divided by count, rounded up, so 5 characters with
            // count 2 give 3 slots. A count of 0 throws here, outside the try, so the error
            // reaches the caller.
            string[] strResult = new string[int.Parse(Math.Ceiling(decimal.Parse(strValue.Length.ToString()) / decimal.Parse(count.ToString())).ToString())];
            try
            {
                char[] Char = Encoding.Default.GetChars(Encoding.Default.GetBytes(strValue));
                int head = strResult.Length - 1;
                // Characters are walked from the end backwards, and each one is appended to the
                // current slot, so each piece comes out reversed: the two characters of each
                // register word swap, as 032's SplitLength gives. Only slot 0 can be short.
                for (int i = Char.Length - 1; i >= 0; i--)
                {
                    // A slot takes characters until it holds count of them, then head moves one
                    // slot left.
                    if (strResult[head] == null || strResult[head].Length < count)
                    {
                        strResult[head] += Char[i].ToString();
                    }
                    else
                    {
                        head -= 1;
                        strResult[head] += Char[i].ToString();
                    }
                }
                if (strResult.Length != 0)
                {
                    // The short leftmost piece is padded with trailing spaces to count characters.
                    // For example, "ABC" split by 2 gives {"A ", "CB"}. An empty input gives a
                    // zero-length array, and the length check skips the padding.
                    strResult[0] = strResult[0].PadRight(count);
                }
            }
            catch (Exception)
            {
            }
            return strResult;
        }
        /// <summary>
        /// 字符串转16进制数组
        /// </summary>
        /// <param name="hexString">被转换的16进制字符串</param>
        /// <returns>16进制数组</returns>
        public byte[] StringToHexByte(string hexString)
        {
            //把所有空格去掉
            hexString = hexString.Replace(" ", "");

            //确保长度是2的倍数，如果为奇数补个空格
            if ((hexString.Length % 2) != 0)
                hexString += " ";

            //寄存16进制数组
            byte[] returnBytes = new byte[hexString.Length / 2];

            //遍历字符串，两两进行转换
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);//指定位置的内容只能是0-F,或0-9。
            return returnBytes;
        }
        /// <summary>
        /// 16进制数组转字符串，这里主要考虑到要有特定个数的字符串，后续的0就不要了。
        /// </summary>
        /// <param name="bytes">16进制数组</param>
        /// <param name="l">要多少个字符</param>
        /// <returns></returns>
        public String byteToHexString(byte[] bytes, int l)
        {
            String returnStr = "";
            // A null array gives an empty string. Otherwise exactly the first l bytes are read,
            // and an l larger than the array throws IndexOutOfRangeException.
            if (bytes != null)
            {
                /*x就是将参数用16进制的方式来读取。意义是，bytes[i]转成16进制
                 */
                for (int i = 0; i < l; i++)
                {
                    // Each byte gives two uppercase digits, so {0x0A, 0xFF} with l = 2 gives
                    // "0AFF".
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }
        /// <summary>
        /// 字符串转 ASCII 再转成16进制数组
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public byte[] StringToASCIItoHexByte(string s)
        {
            try
            {
                // Example: "AB" becomes "4142" and then the bytes {0x41, 0x42}.
                return StringToHexByte(ConvertStringToASCII(s));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// ASCII和16进制数组转 字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        public String byteToHexToString(byte[] bytes, int l)
        {
            try
            {
                // Example: {0x41, 0x42} with l = 2 becomes "4142" and then "AB". This is the
                // inverse of StringToASCIItoHexByte.
                return ConvertASCIIToString(byteToHexString(bytes, l));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 转成16进制
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public string Convert2To16ForModbusStatus(string strValue)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(strValue))
                    return string.Empty;
                StringBuilder strBuilder = new StringBuilder();
                int count = 0;
                // The bit string is cut into chunks of 8 from the left. Each chunk is reversed so
                // its first character becomes the lowest bit of that byte.
                while (strValue.Length > 0)
                {
                    count++;
                    var StrSix = strValue.Length > 8 ? strValue.Substring(0, 8) : strValue;
                    StrSix = UpSideDown(StrSix);
                    // Example: "100000001" gives the chunks "10000000" and "1", which reverse to
                    // "00000001" and "1" and both encode as "01". A chunk with a non-binary
                    // character adds an empty string but is still counted.
                    strBuilder.Append(Convert2To16(StrSix));
                    strValue = strValue.Length > 8 ? strValue.Substring(8) : string.Empty;
                }
                // The byte count is put in front as two hex digits, so the example above gives
                // "020101".
                strBuilder.Insert(0, string.Format("{0:X2}", count));
                return strBuilder.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 16进制转成2进制
        /// </summary>
        /// <param name="HexValue"></param>
        /// <returns></returns>
        public int[] Convert16To2ForModbusStatus(string HexValue)
        {
            try
            {
                List<int> lstend = new List<int>();
                while (HexValue.Length > 0)
                {
                    // The input is read two hex digits at a time. An odd length makes Substring
                    // throw, and that error is rethrown to the caller.
                    var StrEight = HexValue.Substring(0, 2);
                    // Convert16To10 returns 0 for digits that are not hex, so a bad pair yields
                    // eight zero bits instead of an error.
                    StrEight = Convert.ToString(Convert16To10(StrEight), 2).PadLeft(8, '0');
                    // After the reversal, index 0 holds the lowest bit. "01" becomes
                    // [1,0,0,0,0,0,0,0], matching the bit order that Convert2To16ForModbusStatus
                    // writes.
                    StrEight = UpSideDown(StrEight);
                    for (int i = 0; i < 8; i++)
                    {
                        lstend.Add(int.Parse(StrEight[i].ToString()));
                    }
                    HexValue = HexValue.Length > 2 ? HexValue.Substring(2) : string.Empty;
                }
                return lstend.ToArray();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 16进制转成10进制
        /// </summary>
        /// <param name="HexValue"></param>
        /// <returns></returns>
        public short[] Convert16To10ForModbusReg_16Bit(string HexValue)
        {
            try
            {
                List<short> lstend = new List<short>();
                while (HexValue.Length > 0)
                {
                    // Each register is four hex digits parsed as a signed Int16, so "FFFF0001"
                    // gives [-1, 1]. A length that is not a multiple of 4 throws.
                    lstend.Add(System.Convert.ToInt16(HexValue.Substring(0, 4), 16));
                    HexValue = HexValue.Length > 4 ? HexValue.Substring(4) : string.Empty;
                }
                return lstend.ToArray();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 16进制转成10进制
        /// </summary>
        /// <param name="HexValue"></param>
        /// <returns></returns>
        public int[] Convert16To10ForModbusReg_32Bit(string HexValue)
        {
            try
            {
                List<int> lstend = new List<int>();
                while (HexValue.Length > 0)
                {
                    // Each value is eight hex digits parsed as a signed Int32, so "FFFFFFFF" gives
                    // -1. A length that is not a multiple of 8 throws.
                    lstend.Add(System.Convert.ToInt32(HexValue.Substring(0, 8), 16));
                    HexValue = HexValue.Length > 8 ? HexValue.Substring(8) : string.Empty;
                }
                return lstend.ToArray();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 16进制转成10进制
        /// </summary>
        /// <param name="HexValue"></param>
        /// <returns></returns>
        public float[] Convert16To10ForModbusReg_Float(string HexValue)
        {
            try
            {
                List<float> lstend = new List<float>();
                while (HexValue.Length > 0)
                {
                    // Each eight-digit group is read as the big-endian float hex that
                    // FloatToIntString writes, so "3F800000" gives 1.0.
                    lstend.Add(StringToFloat(HexValue.Substring(0, 8)));
                    HexValue = HexValue.Length > 8 ? HexValue.Substring(8) : string.Empty;
                }
                return lstend.ToArray();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 倒序
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public string UpSideDown(string strValue)
        {
            string strResult = "";
            try
            {
                // Example: "abc" gives "cba". A null input throws into the catch and comes back as
                // an empty string.
                strResult = new string(strValue.ToCharArray().Reverse().ToArray());
            }
            catch (Exception)
            {

            }
            return strResult;
        }
        #endregion
        /// <summary>
        /// Ping IP或域名，成功返回true，失败返回false
        /// </summary>
        /// <param name="strIpOrDName"></param>
        /// <returns></returns>
        public bool PingIpOrDomainName(string strIpOrDName)
        {
            try
            {
                Ping objPingSender = new Ping();
                PingOptions objPinOptions = new PingOptions();
                // The ping is sent with an empty payload and a 120 ms timeout, so a slower reply
                // counts as failure.
                objPinOptions.DontFragment = true;
                string strData = "";
                byte[] bytDataBuffer = Encoding.UTF8.GetBytes(strData);
                int intTimeout = 120; //expressed in milliseconds
                PingReply Reply = objPingSender.Send(strIpOrDName,
                intTimeout, bytDataBuffer, objPinOptions);
                string strInfo = Reply.Status.ToString();
                // Only a Success status gives true. Timeouts, unreachable replies, and exceptions
                // such as an unresolvable name all give false.
                if (strInfo == "Success")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 验证小数
        /// </summary>
        /// <param name="validateString"></param>
        /// <returns></returns>
        public static bool isFloat(string validateString)
        {
            //验证小数 12.123456
            Regex re = new Regex(@"^\d+(\.\d+)?$");
            // Only plain non-negative decimals match. "12.5" and " 7 " pass, while "-1", ".5" and
            // "1." fail. A null string throws on Trim.
            return re.IsMatch(validateString.Trim());
        }
    }
}
