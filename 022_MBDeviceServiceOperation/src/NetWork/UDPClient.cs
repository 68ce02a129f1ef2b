/*
 * Holds one UDP socket used to reach a device, with its local endpoint, a length, a transaction
 * identifier and a payload buffer, all exposed as plain get/set properties. Close, Dispose and the
 * finalizer share one teardown that closes the socket and clears the name and payload. Unlike the
 * TCP wrapper, this teardown passes any failure on to the caller.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace MBDeviceService.Operation.NetWork
{
    public class UDPClient : IDisposable
    {
        private System.Net.IPEndPoint _ipLocalEndPoint;
        private string _Name = "";
        private Int32 _Length;
        /// <summary>
        /// Only stored and returned through TransactionID; nothing in this class reads or changes
        /// it.
        /// </summary>
        private Int32 _TransactionID;
        private Byte[] _data;
        private UdpClient _UdpClient = null;

        /// <summary>
        /// 名称
        /// </summary>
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

        /// <summary>
        /// 命令长度
        /// </summary>
        public Int32 Length
        {
            get { return _Length; }
            set { _Length = value; }
        }

        /// <summary>
        /// 事务处理标识符
        /// </summary>
        public Int32 TransactionID
        {
            get { return _TransactionID; }
            set { _TransactionID = value; }
        }

        /// <summary>
        /// 本地端点
        /// </summary>
        public IPEndPoint ipLocalEndPoint
        {
            get { return _ipLocalEndPoint; }
            set { _ipLocalEndPoint = value; }
        }

        /// <summary>
        /// Udp端口
        /// </summary>
        public UdpClient UdpClient
        {
            get { return _UdpClient; }
            set { _UdpClient = value; }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public Byte[] data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            try
            {
                // Any client present is released, whether or not its underlying socket is
                // connected.
                if (UdpClient != null)
                {
                    UdpClient.Close();
                    Name = "";
                    // Clearing the reference and the payload after closing means a second Close
                    // finds UdpClient null and does nothing.
                    UdpClient = null;
                    data = null;
                }
            }
            catch (Exception e1)
            {
                // Exceptions from closing are rethrown rather than logged, so callers of Close or
                // Dispose see them.
                throw e1;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// 析构释放资源
        /// </summary>
        ~UDPClient()
        {
            Close();
        }
    }
}
