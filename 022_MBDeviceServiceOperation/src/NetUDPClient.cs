/*
 * Keeps one long-lived UDP socket to a remote device, sends byte packets over it and raises
 * NetComplete for each datagram that comes back. Send creates and connects the socket under
 * lockUDPClient when needed and, on first connect, starts the receive loop. ReceiveCallback takes
 * the same lock, hands each datagram to subscribers and re-arms the receive. SendCount links the
 * two: Send counts sends since the last reply and ReceiveCallback resets it, so a silent device
 * makes Send close the socket and a later call build a new one. Errors are logged rather than
 * thrown.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace MBDeviceService.Operation
{
    /// <summary>
    /// 网络客户端,长链接
    /// </summary>
    public class NetUDPClient : IDisposable
    {
        #region 锁定声明
        /// <summary>
        /// Shared by Send and ReceiveCallback so that socket setup, sending, closing and the
        /// counter are not changed by both at once.
        /// </summary>
        private  object lockUDPClient = new object();
        /// <summary>
        /// Number of sends on an already connected socket since the last received datagram.
        /// </summary>
        private  int SendCount = 0;
        #endregion

        #region 全局变长
        private UDPClient udpClient = null;
        public delegate void NetRespondHandler(object sender, NetCallback netCallback, byte[] data);
        public event NetRespondHandler NetComplete;
        #endregion

        #region 长连接
        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="netServer"></param>
        /// <param name="netCallback"></param>
        /// <param name="data"></param>
        public void Send(NetServer netServer, NetCallback netCallback, byte[] data)
        {
            try
            {
                lock (lockUDPClient)
                {
                    #region 判断是否为空,创建链接对象
                    if (udpClient == null) udpClient = new UDPClient();
                    if (udpClient.UdpClient == null)
                    {
                        // The local endpoint to bind is chosen by ValidationRules from the remote
                        // IP and the configured local port.
                        IPEndPoint ipLocalEndPoint = MBDeviceService.Common.ValidationRules.GetIns().GetLocalIPEndPoint(netServer.RemoteIP, netServer.LocalPort);
                        udpClient.UdpClient = new UdpClient(ipLocalEndPoint);
                    }
                    // Connect and BeginReceive run only when the socket is not yet connected, so
                    // only one receive is pending at a time on a connection.
                    if (!udpClient.UdpClient.Client.Connected)
                    {
                        udpClient.UdpClient.Connect(netServer.RemoteIP, netServer.RemotePort);
                        udpClient.ipLocalEndPoint = (IPEndPoint)udpClient.UdpClient.Client.LocalEndPoint;
                        udpClient.Name = udpClient.ipLocalEndPoint.Port + "->" + udpClient.UdpClient.Client.RemoteEndPoint.ToString();
                        // This callback object becomes the async state for every later receive on
                        // this socket, because later sends do not pass theirs on.
                        netCallback.UdpClient = udpClient;
                        udpClient.UdpClient.BeginReceive(ReceiveCallback, netCallback);
                    }
                    else
                    {
                        // After a reply the count is 0, and the next four sends raise it to 4. The
                        // fifth send finds it above 3, closes the socket and returns without
                        // sending its data. UDPClient.Close sets UdpClient to null, so the next
                        // Send binds and connects afresh.
                        if (SendCount > 3)
                        {
                            udpClient.Dispose();//防止长链接中断
                            SendCount = 0;
                            return;
                        }
                        SendCount++;
                    }
                    #endregion

                    // Exceptions here or during setup reach the catch below and are only logged,
                    // so the caller sees no failure.
                    udpClient.UdpClient.Send(data, data.Length);
                }
            }
            catch (Exception ex)
            {
                //错误信息记录
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.NetClient);
            }
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        /// <param name="iAsyncResult"></param>
        private void ReceiveCallback(IAsyncResult iAsyncResult)
        {
            lock (lockUDPClient)
            {
                try
                {
                    // Any completed receive counts as a reply and resets the silence counter that
                    // Send checks.
                    SendCount = 0;
                    NetCallback netCallback = (NetCallback)iAsyncResult.AsyncState;
                    try
                    {
                        if (netCallback != null || netCallback.UdpClient != null)
                        {
                            if (netCallback.UdpClient.UdpClient != null && netCallback.UdpClient.UdpClient.Client != null && netCallback.UdpClient.UdpClient.Client.Connected)
                            {
                                IPEndPoint ipLocalEndPoint = netCallback.UdpClient.ipLocalEndPoint;
                                // EndReceive overwrites the local variable with the sender's
                                // endpoint. With local port 5000, the name reads "5000->" followed
                                // by the sender's address and port.
                                byte[] data = netCallback.UdpClient.UdpClient.EndReceive(iAsyncResult, ref ipLocalEndPoint);
                                string name = netCallback.UdpClient.ipLocalEndPoint.Port + "->" + ipLocalEndPoint.ToString();
                                if (NetComplete != null)
                                {
                                    // Subscribers are invoked asynchronously on another thread,
                                    // outside this lock, with the name as sender.
                                    NetComplete.BeginInvoke(name, netCallback, data, null, null);
                                }
                                // Re-arming here continues the loop started in Send. If this line
                                // is not reached, no further datagrams are read until Send closes
                                // and rebuilds the socket.
                                netCallback.UdpClient.UdpClient.BeginReceive(ReceiveCallback, netCallback);
                            }
                            else
                            {
                                Common.Log.GetIns().WriteErrorLog(new Exception("ERROR 返回值是异常"), Common.Log.LogType.Error);
                            }
                        }
                    }
                    catch
                    {
                        Common.Log.GetIns().WriteErrorLog(new Exception("ERROR 返回值是异常,可能链接中断"), Common.Log.LogType.Error);
                        netCallback.TcpClient.Dispose();
                    }

                }
                catch (Exception ex)
                {
                    //错误信息记录
                    Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.NetClient);
                }
            }
        }


        #endregion

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Dispose()
        {
            // Closing the wrapper releases the socket, and the finalizer reaches the same path.
            if (udpClient != null)
            {
                udpClient.Close();
            }

        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~NetUDPClient()
        {
            Dispose();
        }
    }
}
