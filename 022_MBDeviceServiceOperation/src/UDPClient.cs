using System;
using System.Net;
using System.Net.Sockets;

namespace MBDeviceService.Operation
{
    /// <summary>
    /// Holds the UDP socket and link details that NetUDPClient shares between Send and
    /// ReceiveCallback.
    /// </summary>
    public class UDPClient : IDisposable
    {
        private IPEndPoint _ipLocalEndPoint;
        private string _Name = "";//链接名称
        private UdpClient _UdpClient = null;//Socket链接
        private int _Length;
        private int _TransactionID;
        private byte[] _data;
        /// <summary>
        /// 连接的客户端名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 长度
        /// </summary>
        public int Length { get { return _Length; } set { _Length = value; } }
        /// <summary>
        /// 事务标识
        /// </summary>
        public int TransactionID { get { return _TransactionID; } set { _TransactionID = value; } }
        /// <summary>
        /// 本地终结点
        /// </summary>
        public IPEndPoint ipLocalEndPoint
        {
            get { return _ipLocalEndPoint; }
            set { _ipLocalEndPoint = value; }
        }
        /// <summary>
        /// UDP链接
        /// </summary>
        public UdpClient UdpClient
        {
            get { return _UdpClient; }
            set { _UdpClient = value; }
        }
        /// <summary>
        /// 发送的数据
        /// </summary>
        public byte[] data { get { return _data; } set { _data = value; } }
        /// <summary>
        /// 关闭断开链接
        /// </summary>
        public void Close()
        {
            try
            {
                // Any socket is closed and cleared, connected or not. NetUDPClient.Send relies
                // on UdpClient becoming null here so that it creates a fresh socket on the next
                // call.
                if (UdpClient != null)
                {
                    UdpClient.Close();
                    Name = "";
                    UdpClient = null;
                    data = null;
                }
            }
            catch (Exception ex)
            {
                // Unlike the TCP and serial classes, an exception here is rethrown to the caller,
                // and that includes the finalizer.
                throw ex;
            }
        }

        /// <summary>
        /// 关闭释放
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        ~UDPClient()
        {
            // The finalizer runs the same Close as Dispose.
            Close();
        }
    }
}
