/*
 * Sends datagrams to the NetServer's remote endpoint on one lazily created UdpClient and reports
 * incoming datagrams through NetComplete. The first Send binds, connects and starts a BeginReceive
 * chain with that call's NetCallback, and ReceiveCallback reports each datagram and re-arms
 * itself. SendCount, guarded by lockUDPClient, counts sends since the last reply. Once too many go
 * unanswered, Send closes the socket so the following call starts over.
 */
using NetModule.Operation.Common;
using System;
using System.Net;
using System.Net.Sockets;

namespace NetModule.Operation
{
    /// <summary>
    /// UDP
    /// </summary>
    public class NetUDPClient : IDisposable
    {
        private UDPClient udpClient;     

        public delegate void NetRespondHandler(object sender, NetCallback netCallback,byte[] data);
        public event NetRespondHandler NetComplete;

        private object lockUDPClient = new object();
        /// <summary>
        /// Counts sends since the last received datagram; ReceiveCallback resets it to 0.
        /// </summary>
        private int SendCount = 0;

        public void Send(NetServer netServer, NetCallback netCallback, byte[] data)
        {
            try
            {
                lock (lockUDPClient)
                {
                    if (udpClient == null)
                    {
                        udpClient = new UDPClient();
                    }

                    if (udpClient.UdpClient == null)
                    {
                        IPEndPoint iep = ValidationRules.GetIns().GetLocalIPEndPoint(netServer.RemoteIP, netServer.LocalPort);
                        udpClient.UdpClient = new UdpClient(iep);
                    }

              
                    // On UDP, Connect only fixes the default remote endpoint for Send. The receive
                    // chain starts here once per socket, so only this connecting call's
                    // NetCallback is reported with later datagrams.
                    if (!udpClient.UdpClient.Client.Connected)
                    {                        
                        udpClient.UdpClient.Connect(netServer.RemoteIP, netServer.RemotePort);
                        udpClient.ipLocalEndPoint = (IPEndPoint)udpClient.UdpClient.Client.LocalEndPoint;
                        udpClient.Name = udpClient.ipLocalEndPoint.Port + "->" + udpClient.UdpClient.Client.RemoteEndPoint.ToString();
                        netCallback.UdpClient = udpClient;
                        udpClient.UdpClient.BeginReceive(new AsyncCallback(ReceiveCallback), netCallback);
                    }
                    else
                    {
                        // Trace with no replies: the connecting call sends without counting, and
                        // the next four raise SendCount to 4 and still send. The sixth sees 4 > 3,
                        // closes the socket and returns without sending. The seventh reconnects.
                        if (SendCount > 3)
                        {
                            udpClient.Dispose();
                            SendCount = 0;
                            return;
                        }
                        SendCount++;
                    }
                     
                    //用UdpClient时
                    udpClient.UdpClient.Send(data, data.Length);

                }
               
            }
            catch (Exception e) 
            {               
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);           
            } 
        }

        private void ReceiveCallback(IAsyncResult iAsyncResult)
        {
            lock (lockUDPClient)
            {
                try
                {
                    SendCount = 0;
                    NetCallback netCallback = (NetCallback)iAsyncResult.AsyncState;                    
                    try
                    {
                        if (netCallback == null || netCallback.UdpClient == null)
                        { 
                            return;
                        }

                        if (netCallback.UdpClient.UdpClient != null && netCallback.UdpClient.UdpClient.Client != null && netCallback.UdpClient.UdpClient.Client.Connected)
                        {
                            IPEndPoint iep = netCallback.UdpClient.ipLocalEndPoint;
                            // EndReceive replaces iep with the sender's endpoint, so name reads as
                            // the local port, an arrow and the sender.
                            byte[] data = netCallback.UdpClient.UdpClient.EndReceive(iAsyncResult, ref iep);
                            string name = netCallback.UdpClient.ipLocalEndPoint.Port + "->" + iep.ToString();

                            if (NetComplete != null)
                            {
                                NetComplete.BeginInvoke(name, netCallback, data, null, null);
                            }
                            // Re-arming after each datagram keeps the socket receiving; the chain
                            // stops once an exception or a missing socket ends the callback.
                            netCallback.UdpClient.UdpClient.BeginReceive(new AsyncCallback(ReceiveCallback), netCallback);
                        }
                        else
                        {
                            Log.GetIns().WriteErrorLog(new Exception("ERROR 返回值是异常"), Log.LogType.System);
                        }
                    }
                    catch 
                    {
                        // Any failure in EndReceive or in re-arming closes the socket, and the
                        // next Send then creates and connects a new one.
                        Log.GetIns().WriteErrorLog(new Exception("ERROR 返回值是异常,可能链接中断"), Log.LogType.System);
                        netCallback.UdpClient.Dispose();
                    }
                }
                catch (Exception e)
                {
                    Log.GetIns().WriteErrorLog(e, Log.LogType.Error); 
                }
            }                           
        }

        /// <summary>
        /// Closes the socket, connected or not.
        /// </summary>
        public void Dispose()
        {
            if (udpClient != null )
            {
                udpClient.Close();
            }
        }

        ~NetUDPClient()
        {
            Dispose();
        }
    }
}
