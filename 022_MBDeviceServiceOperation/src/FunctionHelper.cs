/*
 * Converts values between decimal, hex, binary, ASCII-hex and float text forms for Modbus-style
 * register and coil data, and adds a ping check and a number-format check. Many conversions are
 * built from one another: bit splitting goes through Convert16To10, the 8-bit group encoders
 * through Convert2To16, the coil-status pair through UpSideDown to reverse bit order, and the
 * float register reader through StringToFloat. Simple converters catch errors and return a
 * fallback such as 0, "0" or an empty string, while the others let exceptions reach the caller.
 * Callers share one instance through GetIns.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace MBDeviceService.Operation
{
    public partial class FunctionHelper
    {
        /// <summary>
        /// 【静态】初始化对象
        /// </summary>
        /// <returns></returns>
        public static FunctionHelper GetIns()
        {
            // Returns the shared instance created when the type is initialised.
            return _instance;
        }

        private static FunctionHelper _instance = new FunctionHelper();
        /// <summary>
        /// 十进制 -> 16进制
        /// </summary>
        /// <param name="intValue">被转换数</param>
        /// <param name="Length">补足位数</param>
        /// <param name="HasSymbolBit">是否包括符号位</param>
        public string Convert10To16(int intValue, int Length, bool HasSymbolBit = false)
        {
            // Fallback result; on an exception it is padded to "0...0" of the requested width.
            string strValue = "0";

            // The width is only a minimum and int values are never cut down, so a negative input
            // on the unsigned path gives eight digits; for example, -1 with width 4 gives
            // "FFFFFFFF".
            try
            {
                if (HasSymbolBit)
                    switch (Length)
                    {
                        case 4:
                            // Casting to Int16 keeps only the low 16 bits, so -1 gives "FFFF" and
                            // 70000 gives "1170" (70000 - 65536 = 4464 = 0x1170).
                            Int16 tmpInt16 = (Int16)intValue;
                            strValue = tmpInt16.ToString(string.Format("X{0}", Length));
                            break;
                        case 8:
                            // Eight digits hold a full int, so -2 becomes "FFFFFFFE".
                            strValue = string.Format("{0:X8}", intValue);
                            break;
                        default:
                            // Other widths format the full int, so a signed request for width 2
                            // with -1 still gives "FFFFFFFF".
                            strValue = intValue.ToString(string.Format("X{0}", Length));
                            break;
                    }
                else
                    strValue = intValue.ToString(string.Format("X{0}", Length));
            }
            catch (Exception ex)
            {
                // The error is logged to the System log through the shared Log instance before the
                // fallback is padded.
                Operation.Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                strValue = strValue.PadLeft(Length, '0');
            }

            return strValue;
        }

        /// <summary>
        /// 16进制 -> 十进制
        /// </summary>
        /// <param name="strValue">被转换的字符串</param>
        /// <param name="HasSymbolBit">是否包括符号位</param>
        public int Convert16To10(string strValue, bool HasSymbolBit = false)
        {
            try
            {
                int iResult = 0;
                // Signed parsing takes its width from the string length and reads the digits as
                // two's complement, so "FFFE" gives -2; a signed request of any length other than
                // 2, 4 or 8 returns 0.
                if (HasSymbolBit)
                    switch (strValue.Length)
                    {
                        case 2:
                            // Two digits are one signed byte, so "FF" gives -1, as "FFFF" does.
                            iResult = Convert.ToSByte(strValue, 16);
                            break;
                        case 4:
                            iResult = Convert.ToInt16(strValue, 16);
                            break;
                        case 8:
                            iResult = Convert.ToInt32(strValue, 16);
                            break;
                        default:
                            break;
                    }
                else
                    iResult = int.Parse(strValue, System.Globalization.NumberStyles.HexNumber);

                return iResult;
            }
            catch (Exception ex)
            {
                // Any parse failure, including null or non-hex text, yields 0.
                return Convert.ToInt32("0", 16);
            }
        }

        public int[] Convert16To2(string strValue)
        {
            try
            {
                // Bits come out two hex digits at a time, most significant bit first; an empty
                // string gives an empty array.
                List<int> ltBit = new List<int>();
                while (strValue.Length > 0)
                {
                    // On an odd-length string a single digit is left here, which makes Substring
                    // throw; the exception is rethrown to the caller.
                    string strHex = strValue.Substring(0, 2);
                    // Pads to 8 bits, so each byte yields exactly 8 bits, e.g. "05" gives
                    // 0,0,0,0,0,1,0,1 and "00" gives eight zeros.
                    strHex = Convert.ToString(Convert16To10(strHex), 2).PadLeft(8, '0');

                    // Convert16To10 returns 0 for a pair that is not hex, so "ZZ" gives eight
                    // zeros instead of an error.
                    for (int i = 0; i < strHex.Length; i++)
                    {
                        ltBit.Add(int.Parse(strHex[i].ToString()));
                    }
                    strValue = strValue.Length > 2 ? strValue.Substring(2) : string.Empty;
                }
                return ltBit.ToArray();
            }
            catch
            {
                throw;
            }
        }

        public string Convert10To2(int intValue)
        {
            try
            {
                // Negative values come back as their full 32-bit two's complement pattern, so -1
                // gives 32 ones; 5 gives "101" with no padding.
                return Convert.ToString(intValue, 2);
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        public int Convert2To10(string strValue)
        {
            try
            {
                // Accepts up to 32 binary digits, and a 32-digit string starting with 1 is read as
                // negative; invalid or overlong input returns 0.
                return Convert.ToInt32(strValue, 2);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public string Convert2To16(string strValue)
        {
            try
            {
                // X2 pads to at least two digits but never truncates: "101" gives "05", while the
                // nine bits "111111111" give "1FF". Invalid binary text returns an empty string.
                return string.Format("{0:X2}", Convert.ToInt32(strValue, 2));
            }
            catch
            {
                return string.Empty;
            }
        }

        public string Convert2To16A(string strValue)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(strValue)) return string.Empty;

                StringBuilder sb = new StringBuilder();
                int valueLength = 0;

                // Splits the input into 8-bit groups from the left and converts each group on its
                // own, so a short final group is read as its own value: "1111000011" gives "F0"
                // then "03", that is "F003".
                while (strValue.Length > 0)
                {
                    valueLength++;
                    string strHex = strValue.Length > 8 ? strValue.Substring(0, 8) : strValue;
                    sb.Append(Convert2To16(strHex));
                    strValue = strValue.Length > 8 ? strValue.Substring(8) : string.Empty;
                }

                return sb.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 转换10进制->2进制->10进制
        /// </summary>
        /// <param name="intValue"></param>
        /// <returns></returns>
        public int Convert10To2To10(int intValue)
        {
            try
            {
                // The binary round trip gives back the input for every int, negatives included,
                // because the 32-digit pattern of a negative value parses back to the same value.
                return Convert.ToInt32(Convert.ToString(intValue, 2), 2);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// 浮点型转Int字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string FloatToIntString(float data)
        {
            // GetBytes returns the bytes in machine order, and inserting each one at the front
            // reverses them; on a little-endian machine 1.0f (bytes 00 00 80 3F) becomes
            // "3F800000", most significant byte first.
            byte[] dataInts = BitConverter.GetBytes(data);
            StringBuilder sb = new StringBuilder(0);
            for (int i = 0; i < dataInts.Length; i++)
            {
                sb.Insert(0, toHexString(dataInts[i] & 0xFF, 2));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 字符串转浮点型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public float StringToFloat(string data)
        {
            // Only exactly eight hex characters are decoded, and any other length returns 0
            // without error; non-hex text makes Convert.ToByte throw, and that is not caught.
            if (data.Length < 8 || data.Length > 8)
            {
                return 0;
            }
            else
            {
                byte[] dataArray = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    // Byte i is read from pair 3 - i, so the last pair becomes byte 0; this
                    // reverses FloatToIntString, turning "3F800000" back into 1.0f on a
                    // little-endian machine.
                    dataArray[i] = Convert.ToByte(data.Substring((3 - i) * 2, 2), 16);
                }
                return BitConverter.ToSingle(dataArray, 0);
            }
        }


        /// <summary>
        /// 转换成字符串的长度
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public String toHexString(int data, int length)
        {
            String hexString = "";
            // Zero and negative values produce no digits here and so end up as all zeros; for
            // example, 0 or -1 with length 2 gives "00".
            if (data > 0)
                hexString = Convert.ToString(data, 16).ToUpper();
            // Padding only adds leading zeros, so a longer result such as 0x1234 with length 2
            // stays "1234".
            if (hexString.Length < length)
            {
                StringBuilder sb = new StringBuilder(0);
                sb.Length = 0;
                sb.Append(hexString);
                while (sb.Length < length)
                    sb.Insert(0, "0");
                hexString = sb.ToString();
            }
            return hexString;
        }

        /// <summary>
        /// 字符串转ASCII
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public string ConvertStringToASCII(string strValue)
        {
            string sASCII = "";
            try
            {
                // ASCIIEncoding replaces characters outside the ASCII range with '?', so they
                // appear as "3F"; "AB" gives "4142".
                byte[] bytes = new ASCIIEncoding().GetBytes(strValue);

                StringBuilder sHex = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    sHex.AppendFormat("{0:X2}", bytes[i]);
                }
                sASCII = sHex.ToString();
            }
            catch (Exception ex)
            {

            }

            // A null input ends in the catch, and the empty string is returned.
            return sASCII;
        }

        public string[] ConvertStringToASCII(string[] strValue, int Length, int Step)
        {
            // Each input string owns Step consecutive slots of Length hex characters, so the
            // result holds strValue.Length * Step entries.
            string[] arrAddr = new string[strValue.Length * Step];
            try
            {
                for (int i = 0; i < strValue.Length; i++)
                {
                    // SplitLength reverses each piece, so the two characters of each register
                    // word come out swapped, e.g. "ABCD" gives "BADC".
                    string[] strTemp = SplitLength(strValue[i], 2);
                    string strT = "";
                    foreach (string s in strTemp)
                    {
                        strT += s;
                    }

                    byte[] bytes = new ASCIIEncoding().GetBytes(strT);

                    StringBuilder sHex = new StringBuilder();
                    for (int j = 0; j < bytes.Length; j++)
                    {
                        sHex.AppendFormat("{0:X2}", bytes[j]);
                    }
                    // Right-padding with '0' fills short text to exactly Length * Step characters;
                    // longer text is not trimmed here, and the slicing below drops its extra
                    // characters.
                    string sASCII = sHex.ToString().PadRight(Length * Step, '0');

                    for (int k = 0; k < Step; k++)
                    {
                        // With Length 4 and Step 2, the hex "42414443" is split into "4241" and
                        // "4443" for slots i*2 and i*2+1.
                        arrAddr[i * Step + k] = sASCII.Substring(k * Length, Length);
                    }
                }
            }
            catch (Exception ex)
            {

            }

            // If an exception stops the loop, any slots not yet filled stay null.
            return arrAddr;
        }

        /// <summary>
        /// 16进制字符串转byte数组
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public byte[] StringToHexByte(string hexString)
        {
            // All spaces are removed first, so "0A 1B" and "0A1B" give the same bytes.
            hexString = hexString.Replace(" ", "");
            // An odd count gets a trailing space so that the last pair holds one digit, which is
            // trimmed and parsed alone: "ABC" gives 0xAB and 0x0C.
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            return returnBytes;
        }

        /// <summary>
        /// byte转字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        public string byteToHexString(byte[] bytes, int l)
        {
            string returnStr = "";
            if (bytes != null)
            {
                // Reads the first l bytes, so an l larger than the array throws; {0x01, 0xAB} with
                // l = 2 gives "01AB", and a null array gives the empty string.
                for (int i = 0; i < l; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        /// <summary>
        ///  英文字符串转二进制
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public byte[] StringToASCIItoHexByte(string s)
        {
            try
            {
                // Goes through hex text and back, so "AB" becomes "4142" and then the bytes 0x41
                // and 0x42.
                return StringToHexByte(ConvertStringToASCII(s));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        ///  二进制转字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        public string byteToHexToString(byte[] bytes, int l)
        {
            try
            {
                // The first l bytes become hex text, which ConvertASCIIToString then turns back
                // into characters.
                return ConvertASCIIToString(byteToHexString(bytes, l));
            }
            catch
            {
                throw;
            }
        }

        public string Convert2To16ForModbusStatus(string strValue)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(strValue)) return string.Empty;

                StringBuilder sb = new StringBuilder();
                int valueLength = 0;

                while (strValue.Length > 0)
                {
                    valueLength++;
                    string strHex = strValue.Length > 8 ? strValue.Substring(0, 8) : strValue;
                    // Each group of up to eight bits is reversed before conversion so that its
                    // first bit becomes the lowest bit, as in a Modbus coil status byte;
                    // "10000000" becomes "00000001" and gives "01".
                    strHex = UpSideDown(strHex);
                    sb.Append(Convert2To16(strHex));
                    strValue = strValue.Length > 8 ? strValue.Substring(8) : string.Empty;
                }

                // 内容内前面加 Byte Count
                sb.Insert(0, string.Format("{0:X2}", valueLength));

                // The prefix is the group count as at least two hex digits, so "100000001" gives
                // "02" + "01" + "01" = "020101".
                return sb.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public int[] Convert16To2ForModbusStatus(string HexValue)
        {
            try
            {
                List<int> ltBit = new List<int>();
                // Each hex pair becomes eight bits, lowest bit first, so "01" gives
                // 1,0,0,0,0,0,0,0. This reverses Convert2To16ForModbusStatus except for its
                // byte-count prefix, which must be removed first or it is decoded as bits too; an
                // odd length throws.
                while (HexValue.Length > 0)
                {
                    string strTmp = HexValue.Substring(0, 2);
                    strTmp = Convert.ToString(Convert16To10(strTmp), 2).PadLeft(8, '0');
                    strTmp = UpSideDown(strTmp);
                    for (int i = 0; i < 8; i++)
                    {
                        ltBit.Add(int.Parse(strTmp[i].ToString()));
                    }
                    HexValue = HexValue.Length > 2 ? HexValue.Substring(2) : string.Empty;
                }
                return ltBit.ToArray();
            }
            catch
            {
                throw;
            }
        }

        public short[] Convert16To10ForModbusReg_16Bit(string HexValue)
        {
            try
            {
                List<short> ltInt = new List<short>();
                while (HexValue.Length > 0)
                {
                    // Each four hex digits form one signed 16-bit register, so "FFFF0001" gives -1
                    // and 1; a length that is not a multiple of four makes Substring throw.
                    ltInt.Add(Convert.ToInt16(HexValue.Substring(0, 4), 16));
                    HexValue = HexValue.Length > 4 ? HexValue.Substring(4) : string.Empty;
                }
                return ltInt.ToArray();
            }
            catch
            {
                throw;
            }
        }

        public int[] Convert16To10ForModbusReg_32Bit(string HexValue)
        {
            try
            {
                List<int> ltInt = new List<int>();
                while (HexValue.Length > 0)
                {
                    // Each value uses eight digits with the first four as the high word, so
                    // "FFFFFFFE" gives -2 and "00010000" gives 65536.
                    ltInt.Add(Convert.ToInt32(HexValue.Substring(0, 8), 16));
                    HexValue = HexValue.Length > 8 ? HexValue.Substring(8) : string.Empty;
                }
                return ltInt.ToArray();
            }
            catch
            {
                throw;
            }
        }

        public float[] Convert16To10ForModbusReg_Float(string HexValue)
        {
            try
            {
                List<float> ltFloat = new List<float>();
                while (HexValue.Length > 0)
                {
                    // Each eight-digit slice goes through StringToFloat, so "3F800000" gives 1.0
                    // on a little-endian machine; a short final slice makes Substring throw.
                    ltFloat.Add(StringToFloat(HexValue.Substring(0, 8)));
                    HexValue = HexValue.Length > 8 ? HexValue.Substring(8) : string.Empty;
                }
                return ltFloat.ToArray();
            }
            catch
            {
                throw;
            }
        }

        public string UpSideDown(string strValue)
        {
            string strNew = "";
            try
            {
                // Reverses the character order; a null input is caught and gives the empty string.
                strNew = new string(strValue.ToCharArray().Reverse().ToArray());
            }
            catch (Exception ex)
            {

            }

            return strNew;
        }

        /// <summary>
        /// ping某一Ip或主机名
        /// </summary>
        /// <param name="strIpOrDName">Ip或主机名</param>
        public bool PingIpOrDomainName(string strIpOrDName)
        {
            try
            {
                System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
                System.Net.NetworkInformation.PingOptions options = new System.Net.NetworkInformation.PingOptions();

                options.DontFragment = true;
                string data = "";
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(data);
                // The reply must arrive within 120 milliseconds; the payload is empty and
                // fragmentation is not allowed.
                int timeout = 120;
                System.Net.NetworkInformation.PingReply reply = pingSender.Send(strIpOrDName, timeout, buffer, options);
                string strInfo = reply.Status.ToString();
                // Only a Success status counts; timeouts, unreachable hosts and exceptions such as
                // a host name that cannot be resolved all return false.
                if (strInfo == "Success")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 验证是否为浮点数
        /// </summary>
        public static bool isFloat(string validateString)
        {
           // Accepts only unsigned decimals with digits on each side of an optional point: "12"
           // and "3.5" pass, while "-1", ".5", "1." and "1e3" fail. Surrounding spaces are trimmed
           // first, and a null input throws.
           System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"^\d+(\.\d+)?$");
            return rex.IsMatch(validateString.Trim());
        }
    }
}
