/*
 * Holds one UDP socket for NetUDPClient, with its local endpoint, a name and received data. Close,
 * Dispose and the finalizer close the socket and clear it, and NetUDPClient creates a new one on
 * its next Send.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace NetModule.Operation
{
    /// <summary>
    /// UDP连接
    /// </summary>
   public class UDPClient:IDisposable 
    {
        private string _Name = "";
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public int Length { get; set; }

        public int TransactionID { get; set; }

        private System.Net.IPEndPoint _ipLocalEndPoint;
        public System.Net.IPEndPoint ipLocalEndPoint
        {
            get
            {
                return _ipLocalEndPoint;
            }
            set
            {
                _ipLocalEndPoint = value;
            }
        }

        private UdpClient _UdpClient = null;
        public UdpClient UdpClient
        {
            get
            {
                return _UdpClient;
            }
            set
            {
                _UdpClient = value;
            }
        }

        public byte[] data { get; set; }

        /// <summary>
        /// 关闭结束
        /// </summary>
        public void Close()
        {
            try
            {
                // The socket is closed whether or not it was connected. Afterwards the property is null, so
                // NetUDPClient.Send creates a new one.
                if (UdpClient != null && UdpClient.Client != null)
                {                    
                    // Name, the socket and data are cleared only after Close succeeds;
                    // ipLocalEndPoint keeps its old value until the next connect overwrites it.
                    UdpClient.Close();
                    Name = "";
                    UdpClient = null;
                    data = null;
                }
            }
            catch (Exception e)
            {
                // Unlike the TCP and serial wrappers, a failure while closing is passed on to the
                // caller rather than logged.
                throw e;
            }
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        ~UDPClient()
        {
            Close();
        }
    }
}
