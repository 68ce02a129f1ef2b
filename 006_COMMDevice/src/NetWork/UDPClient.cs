/*
 * Holds the state of one UDP endpoint: a UdpClient socket, a name, a start point, a length, the
 * local endpoint and the last data bytes, all freely settable. Close releases the socket and
 * resets the name, start point and data. Length and ipLocalEndPoint keep their values. Dispose and
 * the finalizer both go through Close.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace COMMDevice.NetWork
{
    public class UDPClient : IDisposable
    {

        #region 客户端名称
        private string _Name = "";

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        #endregion

        #region 客户端初始化对象名称【PLC 交换机地址 PLC内存地址】
        private string _StartPoint = "";
        /// <summary>
        /// 客户端初始化对象名称
        /// </summary>

        public string StartPoint
        {
            get { return _StartPoint; }
            set { _StartPoint = value; }
        }
        #endregion

        private int _Length;
        public int Length
        {
            get { return _Length; }
            set { _Length = value; }
        }


        private IPEndPoint _ipLocalEndPoint;
        public IPEndPoint ipLocalEndPoint
        {
            get { return _ipLocalEndPoint; }
            set { _ipLocalEndPoint = value; }
        }

        private UdpClient _UdpClient = null;
        public UdpClient UdpClient
        {
            get { return _UdpClient; }
            set { _UdpClient = value; }
        }

        private byte[] _data;
        /// <summary>
        /// 数据返回对象转换字节
        /// </summary>
        public byte[] data
        {
            get { return _data; }
            set { _data = value; }
        }

        #region 关闭连接
        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            try
            {
                // The socket is closed and the fields reset whenever a UdpClient is present,
                // whether or not it is connected.
                if (_UdpClient != null)
                {
                    _UdpClient.Close();
                    Name = "";
                    // Nulling the field makes every later call to Close do nothing.
                    _UdpClient = null;
                    _data = null;
                    _StartPoint = "";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from closing the socket are rethrown to the caller, unlike the
                // logging wrappers elsewhere.
                throw ex;
            }
        }
        #endregion

        public void Dispose()
        {
            // A second Close, from Dispose after an explicit Close or from the finalizer, finds
            // _UdpClient null and returns.
            Close();
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~UDPClient()
        {
            Close();//关闭UDP
        }
    }
}
