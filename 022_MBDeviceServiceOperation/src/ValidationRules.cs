/*
 * Works with IPv4 addresses given as dotted-quad strings: it checks their format, turns them into
 * 32-bit numbers, compares them and tests whether an address falls in a range. GetLocalIPEndPoint
 * uses the format check and IsSameLanNet, which compares the first three octets through the
 * Winsock inet_addr call, to pick which local IPv4 address to bind when talking to a remote
 * device. IsInclude and Compare first validate with ValidateIPAddress and then compare the values
 * TransNum produces. GetIns hands out one shared instance, and the class keeps no state of its
 * own.
 */
using System;
using System.Runtime.InteropServices; //DllImport
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Linq;

namespace MBDeviceService.Operation
{
    internal class ValidationRules
    {
        private static ValidationRules _instance = new ValidationRules();

        [DllImport("Ws2_32.dll")]
        private static extern UInt32 inet_addr(String ipaddr);

        public static ValidationRules GetIns()
        {
            return _instance;
        }

        #region 正则表达式解决IP地址验证

        /// <summary>
        /// 验证IP4地址
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public Boolean IsCorrectIP(string ip)
        {
            return Regex.IsMatch(ip, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
        }
        #endregion

        #region 通过内部函数判断是否同一个局域网
        /// <summary>
        /// 判断是否同一个局域网
        /// </summary>
        public Boolean IsSameLanNet(IPEndPoint ipA, IPEndPoint ipB)
        {
            Int64 k = 256 * 256 * 256;
            if (inet_addr(ipA.Address.ToString()) % k == inet_addr(ipB.Address.ToString()) % k)  //同一内网
                return true;
            else
                return false;
        }
        #endregion

        #region 获取本地IP
        /// <summary>
        /// 获取本地IP
        /// </summary>
        /// 
        public IPEndPoint GetLocalIPEndPoint(String RemoteIPAddress, Int32 LocalPort, out bool SameLan)
        {
            SameLan = false;
            try
            {
                String hostName = Dns.GetHostName();   //获取本机名  
                IPAddress[] localIP = Dns.GetHostAddresses(hostName);
                // Only IPv4 local addresses are candidates.
                // The loopback address is this machine too, so a device on 127.0.0.1 is reached.
                IPAddress[] ipadd = localIP.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork).Concat(new[] { IPAddress.Loopback }).ToArray(); //只取IPv4的地址

                if (IsCorrectIP(RemoteIPAddress))
                {
                    // This IPAddress.Any endpoint with the requested port is returned whenever no
                    // local address shares the remote's first three octets, and SameLan then stays
                    // false.
                    IPEndPoint ipLocalEndPoint = new IPEndPoint(IPAddress.Any, LocalPort); //缺省值

                    foreach (var ip in ipadd)
                    {
                        // The first match wins, in the order Dns returns the host's addresses,
                        // with loopback tried last; the port plays no part in the comparison.
                        if (IsSameLanNet(new IPEndPoint(ip, LocalPort), new IPEndPoint(IPAddress.Parse(RemoteIPAddress), LocalPort)))  //通过默认子网掩码判断是否同一个局域网更为简单实用
                        {
                            ipLocalEndPoint = new IPEndPoint(ip, LocalPort);
                            SameLan = true;
                            break;
                        }
                    }
                    return ipLocalEndPoint;
                }
                else
                    return new IPEndPoint(IPAddress.Any, LocalPort);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return new IPEndPoint(IPAddress.Any, LocalPort); //返回默认值，不影响接下去操作，只是不在同一个局域网        
            }
        }
        #endregion

        #region 获取局域网可用IP范围非后续扩展用
        /// <summary>
        /// 获取局域网可用IP范围
        /// </summary>
        /// <param name="Ip">本机IP</param>
        /// <param name="ipsubnet">子网掩码IP</param>
        /// <param name="IpStart">最小IP</param>
        /// <param name="IpEnd">最大IP</param>
        private void GetLanRange(string Ip, string ipsubnet, out string[] IpStart, out string[] IpEnd)
        {
            try
            {
                string[] ipstring = Ip.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);//取出本机IP地址每一位
                string[] subnetstring = ipsubnet.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);//取出子网掩码每一位
                IpStart = new string[ipstring.Length];
                string[] exip = new string[ipstring.Length];
                for (int i = 0; i < ipstring.Length; i++)
                {
                    for (int j = 0; j < subnetstring.Length; j++)
                    {
                        if (i == j)
                        {
                            IpStart[i] = (int.Parse(ipstring[i]) & int.Parse(subnetstring[j])).ToString();//子网掩码与本机ip按位与得到起始IP地址
                            exip[i] = Convert.ToString(int.Parse(ipstring[i]) & int.Parse(subnetstring[j]), 2).PadLeft(8, '0');
                        }
                    }
                }
                byte[] IpStartTemp = System.Text.Encoding.Default.GetBytes(string.Join("", exip));
                // Only the last mask octet is inverted, and padding it to 32 digits lines its host
                // bits up with the last octet of the 32-character start string. A last mask octet
                // of 0 gives 24 '0' characters followed by eight '1' characters.
                byte[] hostBits = System.Text.Encoding.Default.GetBytes(Convert.ToString(int.Parse(subnetstring.LastOrDefault()) ^ 255, 2).PadLeft(32, '0'));
                byte[] byteresult = new byte[IpStartTemp.Length];
                IpEnd = new string[ipstring.Length];
                for (int i = 0; i < IpStartTemp.Length; i++)
                {
                    for (int j = 0; j < hostBits.Length; j++)
                    {
                        if (i == j)
                        {
                            byteresult[i] = byte.Parse((IpStartTemp[i] | hostBits[j]).ToString());
                        }
                    }
                }
                string str = System.Text.Encoding.Default.GetString(byteresult);

                for (int i = 0; i < IpEnd.Length; i++)
                {
                    // Each octet is read back from its eight binary digits; the length check
                    // leaves an octet null if the joined string is too short.
                    if (str.Length >= i * 8 + 8)
                        IpEnd[i] = Convert.ToInt32(str.Substring(i * 8, 8), 2).ToString();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                // On failure both outputs become four-element arrays of nulls, so the out
                // parameters are always assigned.
                IpStart = new string[4];
                IpEnd = new string[4];
            }
        }
        #endregion

        #region 判断是否是有效合法的IP地址
        /// <summary>
        /// 判断是否是有效合法的IP地址
        /// </summary>
        /// <param name="strIP"></param>
        /// <returns></returns>
        public Boolean ValidateIPAddress(String strIP)
        {
            // Null or blank input returns false before the regex runs, so this check, unlike
            // IsCorrectIP, does not throw on null.
            if (null == strIP || "" == strIP.Trim() || Convert.IsDBNull(strIP)) return false;
            return Regex.IsMatch(strIP, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
        }
        #endregion

        #region 转化IP地址为数字
        /// <summary>
        /// 转化IP地址为数字
        /// </summary>
        /// <param name="IPAddr"></param>
        /// <returns></returns>
        public UInt32 TransNum(String IPAddr)
        {
            if (!ValidateIPAddress(IPAddr)) throw new Exception("IP Address isn't Well Format!");
            String[] sArray = new String[4];
            sArray = IPAddr.Split(new Char[] { '.' });
            return MAKELONG(MAKEWORD(Byte.Parse(sArray[3]), Byte.Parse(sArray[2])), MAKEWORD(Byte.Parse(sArray[1]), Byte.Parse(sArray[0])));
        }

        private UInt16 MAKEWORD(Byte bLow, Byte bHigh)
        {
            return (UInt16)(bLow | (bHigh << 8));
        }

        private UInt32 MAKELONG(UInt16 bLow, UInt16 bHigh)
        {
            return bLow | ((UInt32)bHigh << 16);
        }
        #endregion

        #region 是否在IP范围之类
        /// <summary>
        /// 是否在IP范围之类
        /// </summary>
        /// <param name="IPRegion"></param>
        /// <param name="IP"></param>
        /// <returns></returns>
        public Boolean IsInclude(String[] IPRegion, String IP)
        {
            if (null == IPRegion || null == IP || 0 == IPRegion.Length) return false;
            if (!ValidateIPAddress(IP)) return false;
            // A one-element region means an exact match. With two or more elements, only the first
            // two are used as the ends, in either order.
            if (1 == IPRegion.Length)
            {
                if (!ValidateIPAddress(IPRegion[0])) return false;
                if (0 == Compare(IPRegion[0], IP)) return true;
                return false;
            }
            if (!ValidateIPAddress(IPRegion[0]) || !ValidateIPAddress(IPRegion[1])) return false;
            UInt32 ipValue = TransNum(IP);
            UInt32 startValue = TransNum(IPRegion[0]);
            UInt32 endValue = TransNum(IPRegion[1]);
            // Both ends are included, so an IP equal to the start or the end returns true.
            if (Math.Min(startValue, endValue) <= ipValue && Math.Max(startValue, endValue) >= ipValue) return true;
            return false;
        }
        #endregion

        #region 判断IP地址
        /// <summary>
        /// 判断IP地址
        /// </summary>
        /// <param name="IP1"></param>
        /// <param name="IP2"></param>
        /// <returns></returns>
        public Int32 Compare(String IP1, String IP2)
        {
            if (!ValidateIPAddress(IP1) || !ValidateIPAddress(IP2)) throw new Exception("IP Address isn't Well Format!");
            UInt32 ip1, ip2;
            ip1 = TransNum(IP1);
            ip2 = TransNum(IP2);
            if (ip1 == ip2) return 0;
            return ip1 > ip2 ? 1 : -1;
        }
        #endregion
    }
}
