using System;
using System.Net;
using System.Net.Sockets;

namespace MBDeviceService.Operation
{
    /// <summary>
    /// Holds a TCP link together with the station number, start point, command code and reply
    /// details for one device request.
    /// </summary>
    public class TCPClient : IDisposable
    {
        private IPEndPoint _ipLocalEndPoint;
        private string _Name = "";//链接名称
        private TcpClient _TcpClient = null;//Socket链接
        /// <summary>
        /// This is a fixed 1024-byte receive buffer.
        /// </summary>
        public byte[] buffer = new byte[1024];
        string _StationNo = "";//站号
        string _StartPoint = "";//开始点

        /// <summary>
        /// 连接的客户端名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 站号
        /// </summary>
        public string StationNo
        {
            get { return _StationNo; }
            set { _StationNo = value; }
        }
        /// <summary>
        /// 开始点
        /// </summary>
        public string StartPoint
        {
            get { return _StartPoint; }
            set { _StartPoint = value; }
        }
        /// <summary>
        /// 命令码
        /// </summary>
        private MBDeviceService.Common.CommandCode _CommandCode;
        /// <summary>
        /// 长度
        /// </summary>
        private int _Length;

        public MBDeviceService.Common.CommandCode CommandCode { get => _CommandCode; set => _CommandCode = value; }
        public int Length { get => _Length; set => _Length = value; }
        /// <summary>
        /// 本地终结点
        /// </summary>
        public IPEndPoint ipLocalEndPoint
        {
            get { return _ipLocalEndPoint; }
            set { _ipLocalEndPoint = value; }
        }
        /// <summary>
        /// TCP链接
        /// </summary>
        public TcpClient TcpClient
        {
            get { return _TcpClient; }
            set { _TcpClient = value; }
        }

        /// <summary>
        /// 发送的数据
        /// </summary>
        public byte[] data { get; set; }
        /// <summary>
        /// 返回的值
        /// </summary>
        public string resultData { get; set; }

        /// <summary>
        /// 关闭断开链接
        /// </summary>
        public void Close()
        {
            try
            {
                if (TcpClient != null)
                {
                    // The network stream is closed only while connected (GetStream throws
                    // otherwise); the client is always closed and the references cleared so that
                    // Close can be called again.
                    if (TcpClient.Connected)
                    {
                        if (TcpClient.GetStream() != null)
                            TcpClient.GetStream().Close();
                    }
                    TcpClient.Close();
                    Name = "";
                    TcpClient = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so Dispose and the finalizer never throw.
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.NetClient);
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
        ~TCPClient()
        {
            // The finalizer runs the same Close as Dispose.
            Close();
        }
    }
}
