/*
 * Gives callers per-machine settings read from an XML file, and reachability checks built on those
 * settings. The static constructor loads the file once into a shared DataTable.
 * GetMachineAttributeValue looks up one attribute of one machine in that table. The PC checks use
 * that lookup to turn an attribute name into a host, then either ping the host or try a TCP
 * connect to it. CheckSQLState instead takes the host directly and tries to open a SQL Server
 * connection.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using System.Configuration;

namespace Common
{
    /// <summary>
    /// 机台调用帮助类
    /// </summary>
    public class ServiceHelper
    {
        /// <summary>
        /// XML配置文件中机台列表
        /// </summary>
        private static DataTable dtMachineIDs = new DataTable();

        /// <summary>
        /// Runs once, before the first use of ServiceHelper. If loading fails, the exception is
        /// rethrown, so type initialization fails and every later call into this class throws
        /// TypeInitializationException.
        /// </summary>
        static ServiceHelper()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Trimming the trailing backslash keeps the joined path from containing a doubled
                // separator.
                string strFile = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                strFile += "\\XML\\Machines.xml";
                xmlDoc.Load(strFile);

                Mtd mtd = new Mtd();
                // Only the first table is kept, and lookups expect it to have BU_Code and
                // MachineID columns.
                dtMachineIDs = mtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0];
            }
            catch
            {
                throw;
            }
        }
        #region 获取机台配置
        /// <summary>
        /// 获取机台配置属性值
        /// </summary>
        /// <param name="Corp"></param>
        /// <param name="MachineID"></param>
        /// <param name="AttributeName">属性值</param>
        /// <returns></returns>
        public static string GetMachineAttributeValue(string Corp, string MachineID, string AttributeName)
        {
            // Stays empty when the table has no rows, no row matches, or the matching attribute is
            // blank or whitespace, so callers test for emptiness rather than null.
            string strRes = string.Empty;
            try
            {
                if (dtMachineIDs != null && dtMachineIDs.Rows.Count > 0)
                {
                    // Both keys must match exactly. If several rows match, the first one wins.
                    DataRow dr = dtMachineIDs.AsEnumerable().Where(q => q.Field<string>("BU_Code").Equals(Corp)
                                                                   && q.Field<string>("MachineID").Equals(MachineID)).FirstOrDefault();
                    if (dr != null && !string.IsNullOrWhiteSpace(dr.Field<string>(AttributeName)))
                    {
                        strRes = dr.Field<string>(AttributeName);
                    }
                }
            }
            catch
            {
                throw;
            }
            return strRes;
        }
        #endregion

        #region 探测PC,SQL机器是否启动
        /// <summary>
        /// 检查PC机器是否启动
        /// </summary>
        /// <returns></returns>
        public static bool GetPCStartState(string Corp, string MachineID, string PCIP)
        {
            try
            {
                // PCIP is an attribute name, not an address. For example, passing "DBIP" pings
                // whatever host is stored in that machine's DBIP column.
                string strHost = GetMachineAttributeValue(Corp, MachineID, PCIP);
                if (!string.IsNullOrWhiteSpace(strHost))
                {
                    System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
                    System.Net.NetworkInformation.PingOptions options = new System.Net.NetworkInformation.PingOptions();
                    options.DontFragment = true;
                    string data = "Test Data!";
                    byte[] buffer = Encoding.ASCII.GetBytes(data);
                    int timeout = 500;
                    // Waits at most 500 ms. Any status other than Success, such as TimedOut,
                    // yields false.
                    System.Net.NetworkInformation.PingReply reply = pingSender.Send(strHost, timeout, buffer, options);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查PC机器状态
        /// </summary>
        /// <returns></returns>
        public static bool CheckPCState(string Corp, string MachineID, string PCIP)
        {
            try
            {
                string strHost = GetMachineAttributeValue(Corp, MachineID, PCIP);
                if (!string.IsNullOrWhiteSpace(strHost))
                {
                    // Reachability here means a TCP connection on port 135 is accepted within 500
                    // ms, rather than an ICMP echo reply.
                    if (TestConnection(strHost, 135, 500))//正常状态
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        public static bool TestConnection(string host,int port, int millisecondsTimeout)
        {
            var tcpClient = new System.Net.Sockets.TcpClient();

            try
            {
                var ar = tcpClient.BeginConnect(host, port, null, null);
                // Waits up to the timeout without ending the connect. Connected is true only if
                // the handshake finished in time, and the finally block closes the client either
                // way.
                ar.AsyncWaitHandle.WaitOne(millisecondsTimeout);
                return tcpClient.Connected;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                tcpClient.Close();
            }
        }

        public static bool CheckSQLState(string strHost)
        {
            bool blRes = false;

            // The decrypted "connstring" setting is used as a format string that receives strHost
            // and 3. Only SqlException maps to false, so a missing setting or a failed decryption
            // still throws.
            using (SqlConnection conn = new SqlConnection(string.Format(Mtd.Decrypt("DECRYPTION_KEY_PLACEHOLDER", ConfigurationManager.AppSettings["connstring"].ToString()), strHost, 3)))
            {
                try
                {
                    conn.Open();
                    blRes = true;
                }
                catch (SqlException)
                {
                    blRes = false;
                }
            }

            return blRes;
        }
        #endregion
    }
}
