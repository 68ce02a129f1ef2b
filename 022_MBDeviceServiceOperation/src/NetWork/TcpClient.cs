/*
 * Holds one TCP connection to a device along with the settings of the request sent over it:
 * station number, start address, command code, length, payload bytes and a result string, plus a
 * 1024-byte buffer. Every property simply reads or writes its backing field with no checks, so
 * callers can fill them in and read them back in any order. Close, Dispose and the finalizer all
 * run the same teardown, which logs any failure instead of throwing it and leaves the request
 * fields as they are.
 */
using System;
using System.Net.Sockets;
using System.Net;

namespace MBDeviceService.Operation.NetWork
{
    public class TCPClient: IDisposable
    {
        /// <summary>
        /// Public buffer of 1024 bytes, created once per instance; Close neither clears nor resizes
        /// it.
        /// </summary>
        public byte[] buffer = new byte[1024];
        private System.Net.IPEndPoint _ipLocalEndPoint;
        private string _Name = "";
        private string _StationNo = "";
        private string _StartPoint = "";
        private CommandCode _CommandCode;
        private int _Length;
        private byte[] _data;
        private string _resultData;
        private TcpClient _TcpClient = null;

        /// <summary>
        /// 名称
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
        /// 设备起始地址
        /// </summary>
        public string StartPoint
        {
            get { return _StartPoint; }
            set { _StartPoint = value; }
        }

        /// <summary>
        /// 命令码
        /// </summary>
        public CommandCode CommandCode
        {
            get { return _CommandCode; }
            set { _CommandCode = value; }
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
        /// 本地端点
        /// </summary>
        public IPEndPoint ipLocalEndPoint
        {
            get { return _ipLocalEndPoint; }
            set { _ipLocalEndPoint = value; }
        }

        /// <summary>
        /// Tcp连接
        /// </summary>
        public TcpClient TcpClient
        {
            get { return _TcpClient; }
            set { _TcpClient = value; }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public byte[] data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// 结果数据
        /// </summary>
        public string resultData
        {
            get { return _resultData; }
            set { _resultData = value; }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            try
            {
                if (TcpClient != null)
                {
                    try
                    {
                        // GetStream throws on a client that is not connected, so the stream is
                        // closed only when Connected is true. Any failure here is swallowed so
                        // that the client itself is still closed below.
                        if (TcpClient.Connected)
                        {
                            if (TcpClient.GetStream() != null)
                                TcpClient.GetStream().Close();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    TcpClient.Close();
                    Name = "";
                    // Nulling the reference makes a later Close, Dispose or finalizer run fail the
                    // null check, so repeated calls do nothing.
                    TcpClient = null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not rethrown, so Close never raises an exception to its
                // caller.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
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
        ~TCPClient()
        {
            Close();
        }
    }
}
