/*
 * Provides file-saving and folder-copying helpers plus a shared set of conversions for fixed-width
 * hex, binary and ASCII-hex strings, along with DES encryption, MD5 hashing, inch/centimetre/pixel
 * arithmetic and a two-hex-digit checksum. FilesOperation keeps one lock per instance for its
 * appends, and its directory copy recurses through copyFile. Function is used through the instance
 * from GetIns and holds no instance state. The string-array overload of ConvertStringToASCII
 * relies on SplitLength. Most Function methods catch exceptions, log them through Log and return a
 * fallback value, while the DES, MD5, unit and checksum methods let exceptions reach the caller.
 */
using System;
using System.IO;
using System.Data;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

using System.Data.Common;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Text;
using System.Globalization;
using System.Linq;
namespace Common
{
    //文件操作类
    public class FilesOperation
    {

        /// <summary>
        /// Each FilesOperation has its own lock object, so appends are serialized only among
        /// callers that share the same instance.
        /// </summary>
        private object obj_FileWriterLock = new object();

        /// <summary>
        /// Appends content to path + fileName, which are joined by plain concatenation, so path
        /// must end with its separator. It returns true only after the write has run, and any
        /// failure inside the lock is swallowed and gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveFile(string path, string fileName, string content, string encoding = "UTF-8")
        {
            bool flag;
            try
            {
                flag = false;
                lock (obj_FileWriterLock)
                {
                    try
                    {
                        // The result is ignored here, because false also means the folder already
                        // exists, which is the normal case after the first save.
                        this.CreateDirectory(path);
                        // Append mode creates a missing file and starts at its end, so repeated
                        // calls add to the file rather than replace it.
                        using (FileStream stream = new FileStream(path + fileName, FileMode.Append, FileAccess.Write))
                        {
                            using (StreamWriter writer = new StreamWriter(stream, Encoding.GetEncoding(encoding)))
                            {
                                writer.Write(content);
                                flag = true;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
                return flag;
            }
            catch (Exception exception)
            {
                return false;
            }
        }

        //创建文件夹
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreateDirectory(string path)
        {

            // Returns true only when this call created the folder. An existing folder and a failed
            // creation both return false, so callers can't tell them apart.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);//创建目录
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception exception)
            {

                return false;
            }

        }
        /// <summary>
        /// Copies the top-level files first, then recurses into each subfolder. A missing source
        /// folder is created, so the copy then yields an empty destination. IO exceptions are not
        /// caught and reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void copyDirectory(string sourceDirectory, string destDirectory)
        {

            if (!Directory.Exists(sourceDirectory))
            {
                Directory.CreateDirectory(sourceDirectory);
            }

            if (!Directory.Exists(destDirectory))
            {
                Directory.CreateDirectory(destDirectory);
            }
            copyFile(sourceDirectory, destDirectory);

            string[] directionName = Directory.GetDirectories(sourceDirectory);

            foreach (string directionPath in directionName)
            {

                // The part of the subfolder path after sourceDirectory is appended, e.g. source
                // "C:\a", subfolder "C:\a\b" and destination "D:\x" give "D:\x\\b".
                string destDirectionName = destDirectory + "\\" + directionPath.Substring(sourceDirectory.Length);
                copyDirectory(directionPath, destDirectionName);

            }

        }
        /// <summary>
        /// Copies only the files directly inside sourceDirectory, using the same path-suffix rule
        /// as copyDirectory, and replaces files that already exist at the destination.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void copyFile(string sourceDirectory, string destDirectory)
        {

            string[] filePath = Directory.GetFiles(sourceDirectory);
            foreach (string path in filePath)
            {
                string destFileName = destDirectory + "\\" + path.Substring(sourceDirectory.Length);
                if (File.Exists(destFileName))
                {
                    File.Copy(path, destFileName, true);
                }
                else
                {
                    File.Copy(path, destFileName);
                }


            }

        }

    }

    //函数集
    public class Function
    {
        //函数变量
        private readonly static Function _pFnInstance = new Function();

        //取得实例
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Function GetIns()
        {
            // Every caller gets this one static instance. The class has no instance fields, so
            // sharing it carries no state between calls.
            return _pFnInstance;
        }

        //变换进制
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Convert10To16(int intValue, int Length)
        {
            // "FFFF" is the starting result, returned as-is when case 8 gets a negative value and
            // padded with zeros for unsupported lengths.
            string str = "FFFF";
            try
            {
                switch (Length)
                {
                    case 4:
                        // The cast keeps the low 16 bits, so negatives appear in two's complement:
                        // -1 gives "FFFF" and 255 gives "00FF".
                        var a16 = (Int16)intValue;

                        str = a16.ToString(string.Format("X{0}", Length));
                        break;
                    case 8:

                        //如果输入的值转16进制后  大于4位时
                        //要用两个16位转义
                        Int16 a = 0;
                        Int16 b = 0;
                        // Values of 65536 and above are split into two 16-bit halves, e.g. 70000
                        // gives a=1 and b=4464 (0x1170), so the result is "00011170". A negative
                        // input leaves "FFFF".
                        if (intValue >= 0)
                        {
                            a = (Int16)(intValue / 65536);
                            b = (Int16)(intValue % 65536);
                            if (a > 0)
                            {
                                str = a.ToString(string.Format("X{0}", 4)) + b.ToString(string.Format("X{0}", 4));
                            }
                            else
                            {
                                // Below 65536 the value is formatted to eight digits, e.g. 300
                                // gives "0000012C".
                                var a32 = (Int16)intValue;
                                str = a32.ToString(string.Format("X{0}", Length));
                            }
                        }
                        else
                        {
                        }
                        break;
                    default:
                        // Other lengths pad "FFFF" with zeros on the left, e.g. Length 6 gives
                        // "00FFFF". Lengths under 4 leave "FFFF".
                        str = str.PadLeft(Length, '0');
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                str = str.PadLeft(Length, '0');
            }

            return str;
        }
        //变换进制                  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Convert10To2(int intValue, int Length)
        {
            try
            {
                // Gives binary with no leading zeros, e.g. 5 gives "101". Negative values give all
                // 32 two's-complement digits.
                return Convert.ToString(intValue, 2);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                return "FFFF";
            }

        }
        //变换进制   16进制转成2进制                
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Convert16To2(string strValue)
        {
            var num = 0U;
            try
            {
                // Only lengths 4 and 8 are parsed. Any other length leaves num at 0 and gives
                // length×4 zeros. For example, "00A1" is 161 and pads to "0000000010100001".
                switch (strValue.Length)
                {
                    case 4:
                        num = System.Convert.ToUInt16(strValue, 16);
                        break;
                    case 8:
                        num = System.Convert.ToUInt32(strValue, 16);
                        break;
                }
                var str = System.Convert.ToString((long)num, 2);
                return str.PadLeft(strValue.Length * 4, '0');
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                return "FFFF";
            }

        }

        //2进制转成10进制
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Convert2To10(string strValue)
        {
            try
            {
                // Any 32-digit input that starts with 1 parses as a negative int. Invalid digits
                // are logged and give 0.
                return Convert.ToInt32(strValue, 2);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                return 0;
            }

        }
        //10进制转换到2进制，在转换成10进制
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Convert10To2To10(int intValue)
        {
            try
            {
                // Formatting to binary and parsing it back yields the input unchanged for every
                // int, because negatives round-trip through their 32-digit two's-complement form.
                return Convert.ToInt32(Convert.ToString(intValue, 2), 2);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                return 0;
            }
        }

        //变换进制   16进制转成10进制                
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Convert16To10(string strValue)
        {
            try
            {
                var flage = 0;
                // Four-digit input is read as Int16 and sign-extended, so "FFFF" gives -1 and
                // "7FFF" gives 32767. Eight digits are read as Int32. Other lengths give 0.
                switch (strValue.Length)
                {
                    case 4:
                        flage = Convert.ToInt16(strValue, 16);
                        break;
                    case 8:
                        flage = Convert.ToInt32(strValue, 16);
                        break;
                }
                return flage;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                // On a parse failure the result is 65535.
                return Convert.ToInt32("FFFF", 16);
            }

        }

        //字符转ASCII       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertStringToASCII(string strValue, int Length)
        {
            string flag = "";
            try
            {
                // Characters outside ASCII are encoded as '?' (0x3F). For example, "AB" becomes
                // bytes 0x41 and 0x42, giving "4142" before padding.
                Byte[] byteArray = new System.Text.ASCIIEncoding().GetBytes(strValue);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < byteArray.Length; i++)
                {
                    // Each byte is written with no zero padding, so a byte below 0x10 adds only
                    // one hex digit.
                    sb.AppendFormat("{0:X}", byteArray[i]);
                }
                // PadLeft only lengthens, so text longer than Length is returned whole.
                flag = sb.ToString().PadLeft(Length, '0');
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
            return flag;
        }

        //字符转ASCII       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] ConvertStringToASCII(string[] strValue, int Length, int Step)
        {
            // Each input string fills Step consecutive slots of Length hex digits each. If an
            // exception occurs, the slots not yet filled stay null.
            string[] flag = new string[strValue.Length * Step];
            try
            {
                for (int i = 0; i < strValue.Length; i++)
                {
                    // SplitLength reverses each two-character chunk, so joining the chunks swaps
                    // each pair: "abcd" becomes "badc" and "abc" becomes "ba c".
                    var st2 = SplitLength(strValue[i], 2);
                    string str = "";
                    foreach (var item in st2)
                    {
                        str += item;
                    }
                    Byte[] byteArray = new System.Text.ASCIIEncoding().GetBytes(str);
                    StringBuilder sb = new StringBuilder();
                    for (int j = 0; j < byteArray.Length; j++)
                    {
                        sb.AppendFormat("{0:X}", byteArray[j]);
                    }

                    // Zeros are added on the right to reach Length×Step digits. Anything beyond
                    // that is dropped by the Substring calls below.
                    var sbstr = sb.ToString().PadRight(Length * Step, '0');

                    for (int j = 0; j < Step; j++)
                    {
                        // Example: "AB" with Length 4 and Step 2 becomes "BA", then "4241", then
                        // "42410000", so its slots hold "4241" and "0000".
                        flag[i * Step + j] = sbstr.Substring(j * Length, Length);
                    }

                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
            return flag;
        }



        //字符串倒序  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string UpSideDown(string strValue)
        {
            string str = "";
            try
            {
                // Builds the reversed string one char at a time. A null input is logged and gives
                // "".
                for (var i = strValue.Length - 1; i >= 0; i--)
                {
                    str += strValue[i];
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
            return str;
        }

        //字符转Unicode字符
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string StringToUnicode(string strValue)
        {
            string flag = "";
            try
            {


                var chars = strValue.ToCharArray();
                foreach (var item in chars)
                {
                    // Each UTF-16 code unit becomes four hex digits, e.g. "A" gives "0041", and a
                    // surrogate pair gives eight digits.
                    flag += ((int)item).ToString("X4");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
            return flag;
        }

        //数据+位数分割
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] SplitLength(string strValue, int count)
        {
            // The array holds ceil(length/count) chunks, e.g. 5 chars with count 2 make 3. This
            // line runs outside the try, so a count of 0 throws to the caller, and empty input
            // returns an empty array.
            var strValues = new string[int.Parse(Math.Ceiling(decimal.Parse(strValue.Length.ToString()) / decimal.Parse(count.ToString())).ToString())];
            try
            {
                // The text is round-tripped through Encoding.Default bytes before being split.
                char[] charValues = System.Text.Encoding.Default.GetChars(System.Text.Encoding.Default.GetBytes(strValue));

                int num = 0;
                for (int i = 0; i < charValues.Length; i++)
                {
                    if (num < strValues.Length)
                    {
                        if (strValues[num] == null || strValues[num].Length < count)
                        {
                            // Each char is placed in front of the chunk, so chunks come out
                            // reversed: "abcd" with count 2 gives "ba" and "dc".
                            strValues[num] = charValues[i] + strValues[num];
                        }
                        else
                        {
                            num++;
                            strValues[num] = charValues[i] + strValues[num];
                        }


                    }
                    else { }
                }
                for (int i = 0; i < strValues.Length; i++)
                {
                    // Short chunks are padded with spaces on the left, e.g. "abc" with count 2
                    // gives "ba" and " c".
                    strValues[i] = strValues[i].PadLeft(count);

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
            return strValues;
        }

        //对像克隆
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Clone<T>(T RealObject)
        {
            try
            {
                using (Stream objectStream = new MemoryStream())
                {
                    // Deep-copies through XML, so T must be usable by XmlSerializer and only its
                    // serialized public members survive. A failure is logged and returns
                    // default(T).
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(objectStream, RealObject);
                    //序列化完毕
                    objectStream.Seek(0, SeekOrigin.Begin);//反序列化
                    // The rewind above is required because Serialize leaves the stream at its end,
                    // and Deserialize reads from the current position.
                    return (T)serializer.Deserialize(objectStream);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                return default(T);
            }
        }

        //des 加密
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string DESEncrypt(string pToEncrypt, string sKey)
        {
            //实例化加/解密类对象   
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            //定义字节数组，用来存储要加密的字符串  
            byte[] inputByteArray = System.Text.Encoding.Default.GetBytes(pToEncrypt);
            //设置密钥及密钥向量  
            des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
            // A fresh random IV for each value, written ahead of the ciphertext for DESDecrypt
            des.GenerateIV();
            // DES needs an 8-byte key, so sKey must be eight ASCII characters. The output is the
            // IV followed by the ciphertext, two uppercase hex digits per byte.
            var memoryStream = new System.IO.MemoryStream();
            memoryStream.Write(des.IV, 0, des.IV.Length);
            //实例化加密流对象  
            CryptoStream cStream = new CryptoStream(memoryStream, des.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            //将字节数组中的数据写入加密流  
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            //清空缓冲区  
            cStream.FlushFinalBlock();
            StringBuilder sb = new StringBuilder();
            // Padding always adds at least one block, so a 5-byte input gives 8 bytes of IV plus 8
            // of ciphertext, which is 32 hex characters.
            foreach (byte item in memoryStream.ToArray())
            {
                // Returns a stringbuilder representing the encrypted text  
                sb.AppendFormat("{0:X2}", item);
            }
            sb.ToString();
            return sb.ToString();
        }

        //des 解密   
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string DESDecrypt(string pToDecrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // Reads hex pairs into bytes. An odd trailing character is ignored.
            Byte[] inputByteArray = new Byte[pToDecrypt.Length / 2];
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                inputByteArray[x] = (byte)i;
            }
            des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
            // The first 8 bytes are the IV that DESEncrypt wrote ahead of the ciphertext
            des.IV = inputByteArray.Take(8).ToArray();
            var memoryStream = new System.IO.MemoryStream();
            CryptoStream cStream = new CryptoStream(memoryStream, des.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            // Decrypts everything after the 8-byte IV. The padding is checked in FlushFinalBlock,
            // where a mismatched key or altered text can raise CryptographicException.
            cStream.Write(inputByteArray, 8, inputByteArray.Length - 8);
            cStream.FlushFinalBlock();
            StringBuilder sb = new StringBuilder();
            // Encoding.Default matches the encoding DESEncrypt used for the plaintext, so text
            // decodes back as it went in.
            return System.Text.Encoding.Default.GetString(memoryStream.ToArray());
        }
        //生成 des 加密 密钥
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateKey()
        {
            //实例化一个加/解密类对象  
            DESCryptoServiceProvider des = (DESCryptoServiceProvider)System.Security.Cryptography.DES.Create();

            //// Use the automatically generated Key and IV.  
            return System.Text.Encoding.ASCII.GetString(des.Key);
        }

        //MD5 加密
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMd5(string strValue)
        {
            // Hashes the UTF-8 bytes and returns 32 uppercase hex characters.
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            string strOutMd5 = string.Empty;
            byte[] by = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(strValue));
            for (int i = 0; i < by.Length; i++)
            {
                strOutMd5 += by[i].ToString("x2");
            }
            return strOutMd5.ToUpper();
        }

        //英寸转厘米
        [MethodImpl(MethodImplOptions.NoInlining)]
        public decimal ConvertInToCm(decimal decimalIn)
        {
            // Uses 2.54 cm per inch, e.g. 2 inches gives 5.08.
            return decimalIn * decimal.Parse("2.54");
        }

        //厘米转英寸
        [MethodImpl(MethodImplOptions.NoInlining)]
        public decimal ConvertCmToIn(decimal decimalCm)
        {
            return decimalCm / decimal.Parse("2.54");
        }

        //英寸转像素
        [MethodImpl(MethodImplOptions.NoInlining)]
        public decimal ConvertInToPixel(decimal decimalIn)
        {
            // Uses a fixed 96 pixels per inch, e.g. 2 inches gives 192.
            return decimalIn * decimal.Parse("96");
        }

        //像素转英寸
        [MethodImpl(MethodImplOptions.NoInlining)]
        public decimal ConvertPixelToIn(decimal decimalPixel)
        {
            return decimalPixel / decimal.Parse("96");
        }

        //判断是否为数字 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isNumberic(string message)
        {
            try
            {
                // Accepts signed integers and decimals with an optional exponent, such as
                // "-1.5e3", values that begin with a dot, such as ".5", and hex written as "0x1F".
                // A null message throws inside IsMatch and returns false.
                System.Text.RegularExpressions.Regex rex =
        new System.Text.RegularExpressions.Regex(@"^[+-]?[0-9]+(.[0-9]+)?([e|E][+-]?[0-9]+)?$"
            + @"|^[+-]?(0.[0-9]+|.[0-9]+)([e|E][+-]?[0-9]+)?$"
            + @"|^0[x|X][0-9|a-f|A-F]+$"
            );
                if (rex.IsMatch(message))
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                return false;
            }

        }

        /// <summary>
        /// Treats each row as one byte written as two hex chars, adds the bytes and returns the low
        /// byte of the sum as two hex chars. For example, rows "3A" and "1F" give column 1 A+F=25,
        /// so digit 9 with carry 1, then column 0 1+3+1=5, so the result is "59" (0x3A+0x1F=0x59).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public char[,] CheckSumLRC(char[,] ASCIIValue)
        {

            char[,] CheckSumLRC = new char[1, 2];
            // Input without exactly two columns returns the 1×2 array holding two '\0' chars.
            if (ASCIIValue.GetLength(1) == 2)
            {
                string CheckSumValue = "";
                string lowByte = "";
                int SumNum = 00;
                for (int j = ASCIIValue.GetLength(1) - 1; j >= 0; j--)
                {
                    //依次取得每行数
                    for (int i = 0; i < ASCIIValue.GetLength(0); i++)
                    {
                        SumNum += int.Parse(ASCIIValue[i, j].ToString(), System.Globalization.NumberStyles.HexNumber);
                    }
                    // Column 1 is summed first and gives the low digit, and its carry is kept in
                    // SumNum for column 0. Sums of 256 or more lose their high part, because only
                    // SumNum % 16 is kept.
                    if (j == 1)//第一次做为高位
                    {
                        CheckSumValue = (SumNum % 16).ToString("X");
                        SumNum = SumNum / 16;
                    }
                    else//第二次做为低位
                    {
                        lowByte = (SumNum % 16).ToString("X");
                    }
                }
                // The digit from column 0 goes first, so the result reads in normal hex order.
                CheckSumLRC[0, 0] = lowByte.ToCharArray().Last();
                CheckSumLRC[0, 1] = CheckSumValue.ToCharArray().Last();
            }
            return CheckSumLRC;
        }
    }
}
