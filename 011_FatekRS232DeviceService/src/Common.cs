/*
 * Builds outgoing frames and decodes replies for a text-based serial PLC protocol. CheckSumLRC
 * wraps command text in STX, a two-character checksum and ETX. The other methods read the reply
 * bytes back as text, check the one-character error code at position 5, and turn the data after it
 * into a point-to-value map or a status string. The reply parsers expect STX, two station
 * characters, two command characters, the error character, the data, two checksum characters and
 * ETX, which is why nine characters of framing appear throughout. Each method catches its own
 * exceptions, logs them and returns an empty or default result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FatekRS232DeviceService
{
    /// <summary>
    /// Fatek协议特有
    /// </summary>
    public class Common
    {
        /// <summary>
        /// CheckSumLRC检查及封包
        /// 当有方向性控制时 [STX] [ID] [DIR] [CMD] [DAT] [CKS] [ETX] 
        /// 无方向性控制时 [STX] [ID] [CMD] [DAT] [CKS] [ETX] 
        /// CheckSumLRC  csDst[1],csDst[0] ＝ EB
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public byte[] CheckSumLRC(string strValue)
        {
            try
            {
                // Each character of the command text becomes one byte, and the frame body is
                // exactly this byte sequence.
                byte[] data = Encoding.Default.GetBytes(strValue);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in data)
                {
                    // Each byte is written as two hex digits, so the input "0140" becomes
                    // "30313430".
                    sb.AppendFormat("{0:X2}", b);
                }
                strValue = sb.ToString();
                // Row 0 holds STX (0x02) as hex digits. Rows 1 to N hold the high and low hex
                // digit of each body byte, so there is one row for each frame byte that comes
                // before the checksum.
                char[,] charTest = new char[strValue.Length / 2 + 1, 2];
                charTest[0, 0] = '0';
                charTest[0, 1] = '2';
                for (int i = 0; i < strValue.Length; i++)
                {
                    if (i % 2 == 0)
                    {
                        charTest[i / 2 + 1, 0] = strValue[i];
                    }
                    else
                    {
                        charTest[i / 2 + 1, 1] = strValue[i];
                    }
                }
                char[,] charCheckSum = new char[1, 2];
                // The array was created with two columns, so this block always runs.
                if (charTest.GetLength(1) == 2)
                {
                    string change1 = "", change0 = "";
                    int sum = 0;
                    // The low digits (column 1) are added first, the units hex digit of that sum
                    // becomes the low checksum character, and sum/16 is carried into the
                    // high-digit pass. The result is the sum of every byte from STX onward, modulo
                    // 256, as two hex characters. For "0140" the low digits give 2+0+1+4+0 = 7 and
                    // the high digits give 0+3+3+3+3 = 12, so the checksum is "C7", the same as
                    // 0x02+0x30+0x31+0x34+0x30 = 0xC7.
                    for (int k = charTest.GetLength(1) - 1; k >= 0; k--)
                    {
                        for (int j = 0; j < charTest.GetLength(0); j++)
                        {
                            sum += int.Parse(charTest[j, k].ToString(), System.Globalization.NumberStyles.HexNumber);
                        }
                        if (k == 1)
                        {
                            change1 = (sum % 16).ToString("X");
                            sum = sum / 16;
                        }
                        else
                        {
                            // Anything above 15 in the high-digit sum is dropped here, which keeps
                            // the checksum to a single byte.
                            change0 = (sum % 16).ToString("X");
                        }
                    }
                    // Each change string holds one hex digit, so Last() is that digit. The high
                    // digit goes first.
                    charCheckSum[0, 0] = change0.ToCharArray().Last();
                    charCheckSum[0, 1] = change1.ToCharArray().Last();
                }

                // The frame is the body plus four bytes: STX, the body bytes, two checksum
                // characters and ETX. The loop below fills the first N+1 slots.
                byte[] sends = new byte[charTest.GetLength(0) + 3];
                for (int m = 0; m < charTest.GetLength(0); m++)
                {
                    // Each byte is rebuilt from its two hex digits, so sends starts with 0x02
                    // followed by the unchanged body bytes.
                    sends[m] = Convert.ToByte(charTest[m, 0].ToString() + charTest[m, 1].ToString(), 16);
                }

                int n = 3;
                // The ASCII codes of the high and then the low checksum character go into the
                // third-last and second-last slots. Formatting a byte as hex and parsing it back
                // leaves its value unchanged, and the loop stops once both slots are filled. For
                // "C7" these bytes are 0x43 and 0x37.
                foreach (byte item in Encoding.Default.GetBytes(charCheckSum[0, 0].ToString() + charCheckSum[0, 1].ToString()))
                {
                    sends[sends.Length - n] = Convert.ToByte(item.ToString("X"), 16);
                    n--;
                    if (n == 1)
                    {
                        break;
                    }
                }
                // The last byte is ETX (0x03), so for "0140" the whole frame is 02 30 31 34 30 43
                // 37 03.
                sends[sends.Length - 1] = Convert.ToByte("03", 16);
                return sends;
            }
            catch (Exception ex)
            {
                MBDeviceService.Operation.Log.GetIns().WriteErrorLog(ex, MBDeviceService.Operation.Log.LogType.DeviceService);
                // On any failure the error is logged and an empty array is returned.
                return new byte[0];
            }
        }
        /// <summary>
        /// 获取多点状态读取返回
        /// </summary>
        /// <param name="recdata"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetSeriesPointValue(byte[] recdata, CommandCode commandCode
            , string startPoint, int length)
        {
            // The dictionary is created outside the try, so an exception part-way through returns
            // the points decoded so far.
            Dictionary<string, string> dataRes = new Dictionary<string, string>();
            try
            {
                string receive = Encoding.Default.GetString(recdata);
                switch (commandCode)
                {
                    // In a bit reply there is one character per point, from position 6 up to the
                    // checksum. The point count comes from the reply length; length is not read in
                    // this branch.
                    case CommandCode.MultiPointStateReading:
                        //成功 STX+40H+ETX 发送读取X0000H:32 
                        //~ ^ = C:02.0.44.X000000000012.76.3
                        for (int i = 5; i < receive.Length - 3; i++)
                        {
                            // Position 5 is the error code. Anything other than '0' stops the loop
                            // and leaves the result empty.
                            if (i == 5)
                            {
                                if (receive[i].ToString() != "0")
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // The key is the one-letter prefix of startPoint plus its
                                // four-digit number advanced by i-6, the point's offset in the
                                // data. For startPoint "Y0008" and data "10", Y0008 maps to "1"
                                // and Y0009 to "0". An earlier key is overwritten rather than
                                // duplicated.
                                if (!dataRes.ContainsKey(startPoint.Substring(0, 1)
                                + string.Format("{0:0000}", int.Parse(startPoint.Substring(1, 4)) + (i - 6))))
                                {
                                    dataRes.Add(startPoint.Substring(0, 1)
                                        + string.Format("{0:0000}", int.Parse(startPoint.Substring(1, 4)) + (i - 6)), receive[i].ToString());
                                }
                                else
                                {
                                    dataRes[startPoint.Substring(0, 1)
                                        + string.Format("{0:0000}", int.Parse(startPoint.Substring(1, 4)) + (i - 6))] = receive[i].ToString();
                                }
                            }
                        }
                        break;
                    case CommandCode.MultiPointBufferStateReading:
                        // A reply too short to hold the error code gives an empty result.
                        if (receive.Length >= 6)
                        {
                            if (receive[5].ToString() != "0")
                            {
                                break;
                            }

                            // Each value is 4 characters for a 6-character start address and 8
                            // otherwise, and nine framing characters are subtracted. For example,
                            // 3 values from "R00100" need a 21-character reply. A length mismatch
                            // gives an empty result.
                            if ((length) * (startPoint.Length == 6 ? 4 : 8) == receive.Length - 9)
                            {
                                for (int i = 0; i < length; i++)
                                {
                                    string tempValue = "";
                                    for (int j = 1; j <= (startPoint.Length == 6 ? 4 : 8); j++)
                                    {
                                        // Value i occupies reply positions i*width+6 through
                                        // i*width+5+width.
                                        tempValue += receive[i * (startPoint.Length == 6 ? 4 : 8) + 5 + j];
                                    }

                                    if (startPoint.Length == 6)
                                    {
                                        // A 6-character address has a one-letter prefix and a
                                        // five-digit number that steps by one per value, so
                                        // "R00100" with length 2 gives R00100 and R00101.
                                        if (!dataRes.ContainsKey(startPoint.Substring(0, 1)
                                            + string.Format("{0:00000}", int.Parse(startPoint.Substring(1, 5)) + i)))
                                        {
                                            dataRes.Add(startPoint.Substring(0, 1) + string.Format("{0:00000}", int.Parse(startPoint.Substring(1, 5)) + i)
                                                , tempValue);
                                        }
                                        else
                                        {
                                            dataRes[startPoint.Substring(0, 1)
                                                + string.Format("{0:00000}", int.Parse(startPoint.Substring(1, 5)) + i)] = tempValue;
                                        }
                                    }
                                    else
                                    {
                                        // Any other address length uses a two-letter prefix and a
                                        // five-digit number advanced by 2 per value, so "DR00100"
                                        // gives DR00100, DR00102 and so on. An address shorter
                                        // than 7 characters makes Substring throw, and the error
                                        // is logged.
                                        if (!dataRes.ContainsKey(startPoint.Substring(0, 2)
                                            + string.Format("{0:00000}", int.Parse(startPoint.Substring(2, 5)) + i * 2)))
                                        {
                                            dataRes.Add(startPoint.Substring(0, 2) + string.Format("{0:00000}", int.Parse(startPoint.Substring(2, 5)) + i * 2)
                                                , tempValue);
                                        }
                                        else
                                        {
                                            dataRes[startPoint.Substring(0, 2)
                                                + string.Format("{0:00000}", int.Parse(startPoint.Substring(2, 5)) + i * 2)] = tempValue;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MBDeviceService.Operation.Log.GetIns().WriteErrorLog(ex, MBDeviceService.Operation.Log.LogType.DeviceService);
            }
            return dataRes;
        }
        /// <summary>
        /// 获取混合指令读取返回
        /// </summary>
        /// <param name="recdata"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetMixedPointValue(byte[] recdata, CommandCode commandCode
            , string strPointAddress)
        {
            Dictionary<string, string> dataRes = new Dictionary<string, string>();
            try
            {
                string receive = Encoding.Default.GetString(recdata);
                switch (commandCode)
                {
                    case CommandCode.MixedReading:
                        //成功 STX+40H+ETX 
                        if (receive.Length >= 6)
                        {
                            // Position 5 is the error code; any value but '0' leaves the result
                            // empty.
                            if (receive[5].ToString() != "0")
                            {
                                break;
                            }

                            int length = 0;
                            // strPointAddress is the comma-joined address list. An address is 1
                            // character wide for 5 characters, 4 for 6 and 8 for 7, and any other
                            // length adds nothing.
                            string[] arrString = strPointAddress.Split(',');
                            for (int i = 0; i < arrString.Length; i++)
                            {
                                length += arrString[i].Length == 5 ? 1 : (arrString[i].Length == 6 ? 4 : (arrString[i].Length == 7 ? 8 : 0));
                            }
                            // The reply must be exactly the data plus nine framing characters, or
                            // the result is empty. For "X0000,R00100,DR00200" that is 1+4+8+9 = 22
                            // characters.
                            if (length + 9 == receive.Length)
                            {
                                // Data is read in address order from position 6. In the example
                                // above, X0000 gets position 6, R00100 positions 7-10 and DR00200
                                // positions 11-18.
                                int index = 6;
                                for (int i = 0; i < arrString.Length; i++)
                                {
                                    if (arrString[i].Length == 5)
                                    {
                                        // An address listed twice keeps the value of its later
                                        // occurrence. Addresses of other lengths get no entry and
                                        // use up no characters.
                                        if (!dataRes.ContainsKey(arrString[i]))
                                        {
                                            dataRes.Add(arrString[i], receive.Substring(index, 1));
                                        }
                                        else
                                        {
                                            dataRes[arrString[i]] = receive.Substring(index, 1);
                                        }
                                        index++;
                                    }
                                    else if (arrString[i].Length == 6)
                                    {
                                        if (!dataRes.ContainsKey(arrString[i]))
                                        {
                                            dataRes.Add(arrString[i], receive.Substring(index, 4));
                                        }
                                        else
                                        {
                                            dataRes[arrString[i]] = receive.Substring(index, 4);
                                        }
                                        index += 4;
                                    }
                                    else if (arrString[i].Length == 7)
                                    {
                                        if (!dataRes.ContainsKey(arrString[i]))
                                        {
                                            dataRes.Add(arrString[i], receive.Substring(index, 8));
                                        }
                                        else
                                        {
                                            dataRes[arrString[i]] = receive.Substring(index, 8);
                                        }
                                        index += 8;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MBDeviceService.Operation.Log.GetIns().WriteErrorLog(ex, MBDeviceService.Operation.Log.LogType.DeviceService);
            }
            return dataRes;
        }
        /// <summary>
        /// 获取多点状态写入返回
        /// </summary>
        /// <param name="recdata"></param>
        /// <returns></returns>
        public string GetSeriesPointValue(byte[] recdata)
        {
            // The result is "0" on success, the error character at position 5 otherwise, and "100"
            // when the reply is not nine characters long. If decoding throws, this initial "0" is
            // returned.
            string res = "0";
            try
            {
                string receive = Encoding.Default.GetString(recdata);
                // A write acknowledgement carries no data. STX, station, command, error code,
                // checksum and ETX make nine characters.
                if (receive.Length == 9)
                {
                    if (receive[5].ToString() == "0")
                    {
                        res = "0";
                    }
                    else
                    { //[CommandError][60H+LRC]
                        res = receive[5].ToString();
                    }
                }
                else
                {
                    res = "100";
                }
            }
            catch (Exception ex)
            {
                MBDeviceService.Operation.Log.GetIns().WriteErrorLog(ex, MBDeviceService.Operation.Log.LogType.DeviceService);
            }
            return res;
        }
        /// <summary>
        /// 获取混合指令写入返回
        /// </summary>
        /// <param name="recdata"></param>
        /// <returns></returns>
        public string GetMixedPointValue(byte[] recdata)
        {
            // Decoded like the series write reply: "0", the error character, or "100" for a reply
            // that is not nine characters long.
            string res = "0";
            try
            {
                string receive = Encoding.Default.GetString(recdata);
                if (receive.Length == 9)
                {
                    if (receive[5].ToString() == "0")
                    {
                        res = "0";
                    }
                    else
                    { //[CommandError][60H+LRC]
                        res = receive[5].ToString();
                    }
                }
                else
                {
                    res = "100";
                }
            }
            catch (Exception ex)
            {
                MBDeviceService.Operation.Log.GetIns().WriteErrorLog(ex, MBDeviceService.Operation.Log.LogType.DeviceService);
            }
            return res;
        }
        /// <summary>
        /// 获取环回测试返回
        /// </summary>
        /// <param name="recdata"></param>
        /// <returns></returns>
        public string LoopBack(byte[] recdata)
        {
            string res = "";
            try
            {
                string receive = Encoding.Default.GetString(recdata);
                // The result is the text from position 5 up to, but not including, the checksum
                // and ETX. A 12-character reply yields the 4 characters at positions 5-8, and a
                // reply of 8 characters or fewer yields an empty string.
                if (receive.Length > 8)
                {
                    res = receive.Substring(5, receive.Length - 8);
                }
                else
                {
                    res = "";
                }
            }
            catch (Exception ex)
            {
                MBDeviceService.Operation.Log.GetIns().WriteErrorLog(ex, MBDeviceService.Operation.Log.LogType.DeviceService);
            }
            return res;
        }
    }
}
