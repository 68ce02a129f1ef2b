using System;
using System.Text;

namespace MBDeviceService.Operation
{
    /// <summary>
    /// The rest of FunctionHelper: the two helpers its ASCII conversions call, as the sibling
    /// NetModule.Operation.Common.FunctionHelper (030) writes them.
    /// </summary>
    public partial class FunctionHelper
    {
        public String ConvertASCIIToString(string strValue)
        {
            string strResult = "";
            try
            {
                // Each pair of hex digits becomes one byte; an odd trailing digit forms a byte on
                // its own. For example, "414" gives bytes 0x41 and 0x04.
                int length = (int)Math.Ceiling(double.Parse(strValue.Length.ToString()) / double.Parse("2"));
                string[] vb6Bytes = new string[length];
                for (int i = 0; i < strValue.Length; i++)
                {
                    // Integer division groups characters two at a time into the same slot.
                    vb6Bytes[i / 2] += strValue[i].ToString();
                }

                byte[] bytes = new byte[vb6Bytes.Length];
                for (int i = 0; i < vb6Bytes.Length; i++)
                {
                    bytes[i] = (byte)Convert.ToInt32(vb6Bytes[i], 16);
                }
                strResult = Encoding.ASCII.GetString(bytes);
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
            // The array length is the character count divided by count, rounded up. For example, 5
            // characters in pairs gives 3 slots.
            string[] strResult = new string[int.Parse(Math.Ceiling(decimal.Parse(strValue.Length.ToString()) / decimal.Parse(count.ToString())).ToString())];
            try
            {
                char[] Char = Encoding.Default.GetChars(Encoding.Default.GetBytes(strValue));
                int head = strResult.Length - 1;
                // Characters are walked from the end backwards, and each one is prepended into the
                // current slot. Pieces are therefore filled right-aligned, and only slot 0 can be
                // short.
                for (int i = Char.Length - 1; i >= 0; i--)
                {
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
                    // For example, "ABC" split by 2 gives {"A ", "BC"}. An empty input gives a
                    // zero-length array, and the length check skips the padding.
                    strResult[0] = strResult[0].PadRight(count);
                }
            }
            catch (Exception)
            {
            }
            return strResult;
        }
    }
}
