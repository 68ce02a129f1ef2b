/*
 * Holds one TCP link for NetTCPClient: the TcpClient, a 1024-byte receive buffer for BeginRead,
 * the bytes gathered in data and naming fields. Close, Dispose and the finalizer all close the
 * socket and set TcpClient to null, which NetTCPClient takes as the sign to build a new socket
 * while reusing this wrapper.
 */
using System;
using System.Net;
using System.Net.Sockets;
namespace NetModule.Operation
{
    /// <summary>
    /// TCP
    /// </summary>
    public class TCPClient : IDisposable 
    {
        /// <summary>
        /// One BeginRead fills at most these 1024 bytes, so longer messages arrive over several
        /// reads.
        /// </summary>
        public byte[] buffer = new byte[1024];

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

        private string _StationNo = "";
        public string StationNo
        {
            get
            {
                return _StationNo;
            }
            set
            {
                _StationNo = value;
            }
        }

        private string _StartPoint = "";
        public string StartPoint
        {
            get
            {
                return _StartPoint;
            }
            set
            {
                _StartPoint = value;
            }
        }

        public int Length { get; set; }

        private IPEndPoint _ipLocalEndPoint;
        public IPEndPoint ipLocalEndPoint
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


        private TcpClient _TcpClient = null;
        public TcpClient TcpClient
        {
            get
            {
                return _TcpClient;
            }
            set
            {
                _TcpClient = value;
            }
        }

        public byte[] data { get; set; }
        public string resultData { get; set; }

        /// <summary>
        /// 关闭结束
        /// </summary>
        public void Close()
        {
            try
            {
                // Any existing client is closed and cleared, including one whose connection
                // has already dropped.
                if (TcpClient != null)
                {
                    try
                    {
                        // GetStream throws InvalidOperationException when the socket is not
                        // connected. The inner catch swallows that so TcpClient.Close and the
                        // reset below still run.
                        if (TcpClient.GetStream() != null)
                            TcpClient.GetStream().Close();
                    }
                    catch (Exception)
                    {
                    }

                    TcpClient.Close();
                    Name = "";
                    TcpClient = null;
                }
            }
            catch (Exception e)
            {
                // Errors from closing are logged and not rethrown, so callers already inside a
                // catch block can call Dispose without raising a second exception.
                Common.Log.GetIns().WriteErrorLog(e, Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        ~TCPClient()
        {
            Close();
        }
    }
}
