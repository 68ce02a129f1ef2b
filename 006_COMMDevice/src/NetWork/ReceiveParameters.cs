using System;
using System.Net;

namespace COMMDevice.NetWork
{
    /// <summary>
    /// UDP -> TCP 通信异常统一备用参数类
    /// </summary>
    public class ReceiveParameters:IDisposable
    {
        /// <summary>
        /// UDP客户端
        /// </summary>
        public UDPClient udpClient { get; set; }
        /// <summary>
        /// 地址节点
        /// </summary>
        public object addressPoint { get; set; }
        /// <summary>
        /// 本地终结点
        /// </summary>
        public IPEndPoint ipLocalEndPoint { get; set; }
        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
            // udpClient must be set before Dispose is called; the references are cleared
            // afterwards.
            udpClient.Dispose();
            addressPoint = null;
            ipLocalEndPoint = null;
        }
    }
}
