/*
 * Exchanges datagrams with one device over a connected UDP socket and passes every received
 * datagram to each NetComplete subscriber. Send builds and connects the socket on first use,
 * starts a receive loop that ReceiveCallback keeps re-posting, then sends the frame. SendCount
 * counts sends since the last received datagram. ReceiveCallback resets it, and Send disposes the
 * link once too many sends go unanswered. Both methods hold lockUDPClient around the shared link
 * and the counter.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace MBDeviceService.Operation.NetWork
{
    public class NetUDPClient : IDisposable
    {
        private UDPClient udpClient;

        object lockUDPClient = new object();

        #region 委托
        public delegate void NetRespondHandler(object sender, NetCallback netCallback, byte[] data);
        public event NetRespondHandler NetComplete;
        #endregion


        #region full
        /// <summary>
        /// Trace: the send that connects does not count. The next four unanswered sends raise the
        /// count to 4. The sixth call then sees 4 &gt; 3, disposes the link, resets the count and
        /// returns without sending.
        /// </summary>
        int SendCount = 0;
        public void Send(NetServer netServer, NetCallback netCallback, byte[] data)
        {
            try
            {
                lock (this.lockUDPClient)
                {
                    if (this.udpClient == null)
                    {
                        this.udpClient = new UDPClient();
                    }
                    if (this.udpClient.UdpClient == null)
                    {
                        bool bResult = false;
                        IPEndPoint ipLocalEndPoint = ValidationRules.GetIns().GetLocalIPEndPoint(netServer.RemoteIP, netServer.LocalPort, out bResult);
                        this.udpClient.UdpClient = new UdpClient(ipLocalEndPoint);
                    }

                    if (!this.udpClient.UdpClient.Client.Connected)
                    {
                        // Connecting a UDP socket fixes its default remote. Send then needs no
                        // address, and datagrams from other sources are not received.
                        this.udpClient.UdpClient.Connect(netServer.RemoteIP, netServer.RemotePort);
                        this.udpClient.ipLocalEndPoint = (IPEndPoint)this.udpClient.UdpClient.Client.LocalEndPoint;
                        this.udpClient.Name = this.udpClient.ipLocalEndPoint.Port + "->" + this.udpClient.UdpClient.Client.RemoteEndPoint.ToString();

                        // Only the callback from the connecting call joins the receive loop. Every
                        // later datagram is reported with it, whatever callbacks later sends pass.
                        netCallback.UdpClient = udpClient;
                        // Posted once per connection. ReceiveCallback posts each following
                        // receive.
                        this.udpClient.UdpClient.BeginReceive(new AsyncCallback(this.ReceiveCallback), netCallback);
                    }
                    else
                    {
                        if (SendCount > 3)
                        {
                            udpClient.Dispose();
                            SendCount = 0;
                            return;
                        }
                        SendCount++;
                    }
                    // Sends the frame synchronously to the connected remote.
                    this.udpClient.UdpClient.Send(data, data.Length);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private void ReceiveCallback(IAsyncResult iAsyncResult)
        {
            lock (this.lockUDPClient)
            {
                try
                {
                    // Any incoming datagram counts as a reply and resets the unanswered-send
                    // count.
                    SendCount = 0;
                    var netCallback = (NetCallback)iAsyncResult.AsyncState;
                    try
                    {
                        if (netCallback == null || netCallback.UdpClient == null) { return; }

                        if (netCallback.UdpClient.UdpClient != null
                            && netCallback.UdpClient.UdpClient.Client != null
                            && netCallback.UdpClient.UdpClient.Client.Connected)
                        {
                            IPEndPoint ipEndPoint = netCallback.UdpClient.ipLocalEndPoint;
                            // EndReceive replaces ipEndPoint with the address of the datagram's
                            // sender.
                            byte[] buffer = netCallback.UdpClient.UdpClient.EndReceive(iAsyncResult, ref ipEndPoint);
                            // The key is the local port, an arrow and the sender's endpoint. It is
                            // passed to subscribers as their sender argument.
                            string key = netCallback.UdpClient.ipLocalEndPoint.Port + "->" + ipEndPoint;
                            // Re-posted before any event is raised, so the next datagram is
                            // awaited while subscribers run.
                            netCallback.UdpClient.UdpClient.BeginReceive(new AsyncCallback(this.ReceiveCallback), netCallback);

                            NetRespondHandler handler = this.NetComplete;
                            if (handler != null)
                            {
                                // A delegate's BeginInvoke accepts only a single target, so each
                                // subscriber is invoked on its own thread.
                                foreach (NetRespondHandler single in handler.GetInvocationList())
                                {
                                    single.BeginInvoke(key, netCallback, buffer, null, null);  //接收完成触发
                                }
                            }
                        }
                        else
                        {
                            // The socket is gone or not connected, so only a log entry is written.
                            // No receive is posted, and the loop ends.
                            Log.GetIns().WriteErrorLog(new Exception("ERROR 返回值是异常"), Log.LogType.System);
                        }
                    }
                    catch
                    {
                        // A failed EndReceive, for example on a closed socket, ends the loop
                        // before the re-post and disposes the link.
                        Log.GetIns().WriteErrorLog(new Exception("ERROR 返回值是异常,可能链接中断"), Log.LogType.System);
                        netCallback.UdpClient.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                }
            }
        }
        #endregion

        #region 关闭对象
        public void Dispose()
        {
            if (this.udpClient != null)
            {
                this.udpClient.Close();
            }
        }
        #endregion

        #region 析构函数
        ~NetUDPClient()
        {
            Dispose();
        }
        #endregion
    }
}
