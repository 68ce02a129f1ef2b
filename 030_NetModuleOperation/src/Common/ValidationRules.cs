/*
 * Validates and compares IPv4 addresses given as dotted text, and picks the local IPv4 endpoint
 * that shares the first three octets with a remote address. TransNum turns a validated address
 * into a big-endian UInt32, which Compare and IsInclude use for numeric ordering and inclusive
 * ranges. GetLocalIPEndPoint lists the host's IPv4 addresses and tests each with IsSameLanNet,
 * falling back to IPAddress.Any on the given port. Invalid input makes TransNum and Compare throw,
 * while IsInclude and the endpoint lookups return false or a fallback instead.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace NetModule.Operation.Common
{
    /// <summary>
    /// 验证类
    /// </summary>
    public class ValidationRules
    {
        #region 构造
        /// <summary>
        /// One shared instance, which holds no other fields.
        /// </summary>
        private static ValidationRules _instance = new ValidationRules();
        /// <summary>
        /// 获取ValidationRules这个类的实例
        /// </summary>
        /// <returns></returns>
        public static ValidationRules GetIns()
        {
            return _instance;
        }
        #endregion

        #region IP验证
        /// <summary>
        /// 判断是否是IP
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public bool IsCorrectIP(string ip)
        {
            // Each octet must be 0–255 with up to three digits, and leading zeros such as "010"
            // are allowed. There is no surrounding whitespace or port, and a null string throws.
            return Regex.IsMatch(ip, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
        }

        /// <summary>
        /// 判断是否同一网段
        /// </summary>
        /// <param name="ipA"></param>
        /// <param name="ipB"></param>
        /// <returns></returns>
        public bool IsSameLanNet(IPEndPoint ipA, IPEndPoint ipB)
        {
            long n = 16777216;
            return (inet_addr(ipA.Address.ToString()) % n) == (inet_addr(ipB.Address.ToString()) % n);
        }
        /// <summary>
        /// Uses the Windows Winsock library, so this check works only where Ws2_32.dll exists.
        /// </summary>
        [DllImport("Ws2_32.dll", EntryPoint = "inet_addr")]
        static extern uint inet_addr(string ipaddr);
        /// <summary>
        /// 获取本机IP
        /// </summary>
        /// <param name="RemoteIPAddress"></param>
        /// <param name="LocalPort"></param>
        /// <param name="SameLan"></param>
        /// <returns></returns>
        public IPEndPoint GetLocalIPEndPoint(string RemoteIPAddress, int LocalPort, out bool SameLan)
        {
            SameLan = false;
            try
            {
                string HostName = Dns.GetHostName();                                //得到本机名
                IPAddress[] ips = Dns.GetHostAddresses(HostName);                   ////得到本机IP
                // Only IPv4 addresses are kept, which matches the dotted-quad check on the remote
                // address.
                IPAddress[] Local_IP = ips.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork).ToArray();//只用IPV4
                if (IsCorrectIP(RemoteIPAddress))
                {
                    // IPAddress.Any is the default. It is kept when no local address shares the
                    // remote's first three octets, and SameLan then stays false.
                    IPEndPoint localIpEndPoint = new IPEndPoint(IPAddress.Any, LocalPort);
                    //比对远方IP与本机IP的网段,如果同一网段就返回本机IP,如果不是就返回0.0.0.0(用Socket绑定到0.0.0.0,会取系统默认的一个IP(路由优先级最高))
                    foreach (var item in Local_IP)
                    {
                        var localTemp = new IPEndPoint(item, LocalPort);
                        if (IsSameLanNet(localTemp, new IPEndPoint(IPAddress.Parse(RemoteIPAddress), LocalPort)))
                        {
                            // The first matching local address wins. Later matches on other
                            // adapters are not considered.
                            localIpEndPoint = localTemp;
                            SameLan = true;
                            break;
                        }
                    }
                    return localIpEndPoint;
                }
                else
                {
                    // An address that fails the IPv4 pattern, including a host name, gives
                    // IPAddress.Any and SameLan false.
                    return new IPEndPoint(IPAddress.Any, LocalPort);
                }
            }
            catch (Exception ex)
            {
                // Errors from the DNS lookup or parsing are written to the Error log, and the Any
                // endpoint is returned.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return new IPEndPoint(IPAddress.Any, LocalPort);
            }
        }
        /// <summary>
        /// 获取本机IP
        /// </summary>
        /// <param name="RemoteIPAddress"></param>
        /// <param name="LocalPort"></param>
        /// <returns></returns>
        public IPEndPoint GetLocalIPEndPoint(string RemoteIPAddress, int LocalPort)
        {
            try
            {
                string HostName = Dns.GetHostName();                                //得到本机名
                IPAddress[] ips = Dns.GetHostAddresses(HostName);                   ////得到本机IP
                IPAddress[] Local_IP = ips.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork).ToArray();//只用IPV4
                if (IsCorrectIP(RemoteIPAddress))
                {
                    IPEndPoint localIpEndPoint = new IPEndPoint(IPAddress.Any, LocalPort);
                    //比对远方IP与本机IP的网段,如果同一网段就返回本机IP,如果不是就返回0.0.0.0(用Socket绑定到0.0.0.0,会取系统默认的一个IP(路由优先级最高))
                    foreach (var item in Local_IP)
                    {
                        var localTemp = new IPEndPoint(item, LocalPort);
                        // Same selection as the overload above, without reporting whether a match
                        // was found.
                        if (IsSameLanNet(localTemp, new IPEndPoint(IPAddress.Parse(RemoteIPAddress), LocalPort)))
                        {
                            localIpEndPoint = localTemp;
                            break;
                        }
                    }
                    return localIpEndPoint;
                }
                else
                {
                    return new IPEndPoint(IPAddress.Any, LocalPort);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return new IPEndPoint(IPAddress.Any, LocalPort);
            }
        }

        private void GetLanRange(string Ip, string ipsubnet, out string[] IpStart, out string[] IpEnd)
        {
            try
            {
                string[] arrip = Ip.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);       //IP值
                string[] ipend = ipsubnet.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);   //子网掩码

                IpStart = new string[arrip.Length];
                string[] intValue = new string[arrip.Length];

                for (int i = 0; i < arrip.Length; i++)
                {
                    for (int j = 0; j < ipend.Length; j++)
                    {
                        // The index check pairs each IP octet with the mask octet at the same
                        // position. A mask with fewer parts leaves the extra slots null.
                        if (i == j)
                        {
                            IpStart[i] = ((int.Parse(arrip[i]) & int.Parse(ipend[i]))).ToString();
                            intValue[i] = Convert.ToString(int.Parse(arrip[i]) & int.Parse(ipend[i]), 2).PadLeft(8, '0');
                        }
                    }
                }
                byte[] IpStartTemp = System.Text.Encoding.Default.GetBytes(string.Join("", intValue));
                // The host bits come only from the last mask octet: 0 XOR 255 gives "11111111",
                // left-padded to 32 characters. Earlier mask octets add no host bits.
                byte[] hostBits = System.Text.Encoding.Default.GetBytes(Convert.ToString((int.Parse(ipend.LastOrDefault()) ^ 255), 2).PadLeft(32, '0'));
                byte[] EndSpace = new byte[IpStartTemp.Length];
                IpEnd = new string[arrip.Length];
                for (int i = 0; i < IpStartTemp.Length; i++)
                {
                    for (int j = 0; j < hostBits.Length; j++)
                    {
                        if (i == j)
                        {
                            // The bytes are the character codes of '0' and '1', and ORing them
                            // character by character gives '1' wherever either string has a '1'.
                            // This ORs the two bit strings.
                            EndSpace[i] = byte.Parse((IpStartTemp[i] | hostBits[j]).ToString());
                        }
                    }
                }
                string ipV = System.Text.Encoding.Default.GetString(EndSpace);
                for (int i = 0; i < IpEnd.Length; i++)
                {
                    // Missing 8-bit slices, from an IP with fewer than four octets, leave that end
                    // slot null. With full input the example above ends at {192,168,1,255}.
                    if (ipV.Length < (i * 8 + 8))
                    {
                        continue;
                    }
                    else
                    {
                        IpEnd[i] = Convert.ToInt32(ipV.Substring(i * 8, 8), 2).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                // On any error both outputs become empty four-slot arrays, so callers always get
                // arrays back.
                IpStart = new string[4];
                IpEnd = new string[4];
            }
        }
        /// <summary>
        /// 校验是否为正确的IP地址
        /// </summary>
        /// <param name="strIP">待校验的字符串</param>
        /// <returns>正确返回True，错误返回false</returns>
        public Boolean ValidateIPAddress(string strIP)
        {
            // A null, empty or all-whitespace string is rejected before the regex runs.
            if (strIP == null || "" ==strIP.Trim() || Convert.IsDBNull(strIP))
            {
                return false;
            }

            return Regex.IsMatch(strIP, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
        }

        /// <summary>
        /// 把字符串类型的IP转换成UInt32类型的数字
        /// </summary>
        /// <param name="IPAddr">待转成UInt32的IP</param>
        /// <returns>转换后的数字，格式错误时抛出异常</returns>
        public UInt32 TransNum(string IPAddr)
        {
            if (!ValidateIPAddress(IPAddr))
            {
                throw (new Exception("IP Address isn't Well Format!"));
            }

            string[] arrStr = new string[4];
            arrStr = IPAddr.Split(new char[] { '.' });
            return MAKELONG(MAKEWORD(byte.Parse(arrStr[3]), byte.Parse(arrStr[2])),
                            MAKEWORD(byte.Parse(arrStr[1]), byte.Parse(arrStr[0])));
        }

        private UInt16 MAKEWORD(byte bLow, byte bHigh)
        {
            // Example: (10, 1) gives 0x010A.
            return (UInt16)(bLow | bHigh << 8);
        }

        private UInt32 MAKELONG(UInt16 bLow, UInt16 bHigh)
        {
            // Example: (0x010A, 0xC0A8) gives 0xC0A8010A.
            return (UInt32)bLow | (UInt32)bHigh << 16;
        }

        /// <summary>
        /// 判断某给定IP是否在IP段中
        /// </summary>
        /// <param name="IPRegion">IP段数组</param>
        /// <param name="IP">要判断的IP</param>
        /// <returns>在返回true，不在返回false</returns>
        public bool IsInclude(string[] IPRegion, string IP)
        {
            // Null or empty arguments give false rather than an exception.
            if (IPRegion == null || IP == null || IPRegion.Length == 0)
            {
                return false;
            }
            if (!ValidateIPAddress(IP))
            {
                return false;
            }
            if (1 == IPRegion.Length)
            {
                if (!ValidateIPAddress(IPRegion[0]))
                {
                    return false;
                }

                if (0 == Compare(IPRegion[0], IP))
                {
                    return true;
                }

                return false;
            }
            // Either end failing validation gives false. The two ends may come in either order,
            // since Min and Max are taken below.
            if (!ValidateIPAddress(IPRegion[0]) || !ValidateIPAddress(IPRegion[1]))
            {
                return false;
            }
            UInt32 intIP = TransNum(IP);
            UInt32 ipr0 = TransNum(IPRegion[0]);
            UInt32 ipr1 = TransNum(IPRegion[1]);

            // Both ends are included, so an address equal to either end of a two-element region
            // is inside it. Elements beyond the second are ignored.
            return Math.Min(ipr0, ipr1) <= intIP && Math.Max(ipr0, ipr1) >= intIP;


        }

        /// <summary>
        /// 判断两个IP的大小
        /// </summary>
        /// <param name="IP1">第一个IP</param>
        /// <param name="IP2">第二个IP</param>
        /// <returns>
        /// IP1等于IP2 返回0 
        /// IP1大于IP2 返回1
        /// IP1小于IP2 返回-1
        /// </returns>
        public int Compare(string IP1, string IP2)
        {
            if (!ValidateIPAddress(IP1) || !ValidateIPAddress(IP2))
            {
                throw (new Exception("IP Address isn't Well Format!"));
            }
            UInt32 uintIP1 = TransNum(IP1);
            UInt32 uintIP2 = TransNum(IP2);
            int result;
            if (uintIP1 == uintIP2)
            {
                result = 0;
            }
            else if (uintIP1 > uintIP2)
            {
                result = 1;
            }
            else
            {
                result = -1;
            }
            return result;
        }

        #endregion
    }
}
