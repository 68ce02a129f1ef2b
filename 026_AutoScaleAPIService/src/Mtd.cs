/*
 * Provides static helpers for configuration, encryption and connectivity. GetAppConfigValue reads
 * appSettings straight from AutoScale.exe.config in the base directory on every call, and DB
 * combines it with Decrypt to build its connection string. Encrypt and Decrypt apply DES with the
 * first eight characters of the key as UTF-8 bytes and the fixed IV, and pass the ciphertext
 * around as Base64. TestConnection checks whether a TCP connection to a host and port succeeds
 * within a timeout.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Xml;

namespace AutoScale.APIService
{
    public class Mtd
    {
        private static byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
        public static bool MESConnectionOK = false;
        /// <summary>
        ///app.config值
        /// </summary>
        /// <param name="ConfigKey">app.config的key值</param>
        /// <returns></returns>
        public static string GetAppConfigValue(string ConfigKey)
        {
            // Stays empty when no appSettings entry has the requested key; the first matching
            // entry wins.
            string value = string.Empty;
            try
            {
                System.Xml.XmlReaderSettings set = new System.Xml.XmlReaderSettings();
                System.Xml.XmlDataDocument doc = new System.Xml.XmlDataDocument();

                set.IgnoreComments = true;//忽略文档里面的注释
                XmlReader reader = System.Xml.XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoScale.exe.config"), set);
                doc.Load(reader);
                XmlNode xn = doc.SelectSingleNode("configuration");
                // A file without a configuration or appSettings element leaves a null node, and
                // the next lookup fails with a NullReferenceException.
                XmlNode xns = xn.SelectSingleNode("appSettings");
                XmlNodeList xnl = xns.ChildNodes;
                int n = 0;
                foreach (XmlNode xn1 in xnl)
                {
                    // The cast holds because the reader settings drop comment nodes, leaving only
                    // elements among the appSettings children.
                    XmlElement xe1 = (XmlElement)xn1;
                    if (xe1.GetAttribute("key").ToString() == ConfigKey)
                    {
                        value = xe1.GetAttribute("value").ToString();
                        break;
                    }
                }
                reader.Close();
            }
            catch
            {
                throw;
            }
            return value;
        }

        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Encrypt(string Key, string str)
        {
            // This Substring runs before the try, so a key shorter than eight characters throws
            // here, whereas Decrypt catches the same error and returns an empty string.
            byte[] rgbKey = Encoding.UTF8.GetBytes(Key.Substring(0, 8));
            byte[] rgbIV = IV;
            byte[] inputByteArray = Encoding.UTF8.GetBytes(str);
            try
            {
                // DES needs exactly 8 key bytes: if any of the first eight characters takes more
                // than one UTF-8 byte, the key is too long, creating the encryptor fails, and an
                // empty string is returned.
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="DecryptStr"></param>
        /// <returns></returns>
        public static string Decrypt(string Key, string DecryptStr)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(Key.Substring(0, 8));
                byte[] rgbIV = IV;
                byte[] inputByteArray = Convert.FromBase64String(DecryptStr);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                // An empty string is returned on bad Base64, a wrong key or damaged data, so
                // callers cannot tell a failure from an empty plaintext.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 测试ip输入有效
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="millisecondsTimeout"></param>
        /// <returns></returns>
        public static bool TestConnection(string host, int port, int millisecondsTimeout)
        {
            TcpClient tc = new TcpClient();
            try
            {
                var ar = tc.BeginConnect(host, port, null, null);
                // WaitOne returns when the attempt finishes or the timeout passes, whichever comes
                // first; a refused or unfinished attempt leaves Connected false, and Close
                // abandons it.
                ar.AsyncWaitHandle.WaitOne(millisecondsTimeout);
                return tc.Connected;
            }
            catch (Exception ep)
            {
                throw ep;
            }
            finally
            {
                tc.Close();
            }
        }
    }
}
