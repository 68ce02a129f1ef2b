/*
 * Keeps one TCP connection to a device and exchanges request and reply frames over it. Send picks
 * a local address for the device's network, connects when needed with keep-alive turned on, posts
 * one asynchronous read and then writes the frame. ReceiveCallback completes that read and hands
 * the bytes to NetComplete. Each Send posts exactly one read and the callback posts none, so each
 * reply is read only after a send. Send and ReceiveCallback share the TCPClient wrapper under one
 * lock and dispose it whenever the connection looks dead or an operation fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;

namespace MBDeviceService.Operation.NetWork
{
    public class NetTCPClient : IDisposable 
    {
        private string logName = "NetTCPClient";
        /// <summary>
        /// Serializes Send and ReceiveCallback, which run on different threads, around the shared
        /// wrapper.
        /// </summary>
        private object lockTCPClient = new object();

        #region  
        private TCPClient tcpClient;
        #endregion

        #region 委托
        public delegate void NetRespondHandler(object sender, NetCallback netCallback, byte[] data);
        public event NetRespondHandler NetComplete;

        #endregion

        #region full
        public void Send(NetServer netServer, NetCallback netCallback, byte[] data)
        {
            try
            {
                lock (this.lockTCPClient)
                {
                    bool bResult;
                    // bResult false means no local address shares the device's network. In that
                    // case the problem is logged and the frame is not sent.
                    IPEndPoint ipLocalEndPoint = ValidationRules.GetIns().GetLocalIPEndPoint(netServer.RemoteIP, netServer.LocalPort, out bResult);
                    if (!bResult)
                    {
                        var arrayList = new System.Collections.ArrayList();
                        arrayList.Add("本地连接与设备IP无同网段地址");
                        Log.GetIns().WriteReadmeLog(arrayList, Log.LogType.Error, logName);
                        return;
                    }
                    if (this.tcpClient == null)
                    {
                        this.tcpClient = new TCPClient();
                    }
                    if (this.tcpClient.TcpClient == null)
                    {
                        // Binding to the chosen local endpoint fixes which local address the
                        // connection leaves from.
                        this.tcpClient.TcpClient = new TcpClient(ipLocalEndPoint);
                    }
                    // Connects only when both checks agree the socket is down. A socket still
                    // marked Connected is left as it is.
                    if (!this.tcpClient.TcpClient.Connected && !this.IsOnline(this.tcpClient.TcpClient))
                    {
                        this.tcpClient.TcpClient.Connect(netServer.RemoteIP, netServer.RemotePort);
                        // Keep-alive on, with the first probe after 3000 ms idle and further
                        // probes every 1000 ms, so a silent dead peer is detected.
                        this.tcpClient.TcpClient.Client.IOControl(IOControlCode.KeepAliveValues, this.KeepAlive(1, 3000, 1000), null);
                        this.tcpClient.ipLocalEndPoint = (IPEndPoint)this.tcpClient.TcpClient.Client.LocalEndPoint;
                        // The name is the local port, an arrow, then the remote endpoint text.
                        this.tcpClient.Name = this.tcpClient.ipLocalEndPoint.Port + "->" + this.tcpClient.TcpClient.Client.RemoteEndPoint.ToString();
                    }

                    // Checked after any connect, so a fresh connection is tested too.
                    var isOnline = this.IsOnline(this.tcpClient.TcpClient);
                    if (this.tcpClient.TcpClient.Connected && isOnline)
                    {
                        if (netCallback != null) netCallback.TcpClient = tcpClient;
                        // The read completes with whatever bytes arrive first, so a reply split
                        // across segments reaches NetComplete as more than one message.
                        // A frame sent without a callback reads its reply into the link's buffer,
                        // and ReceiveCallback drops it.
                        byte[] buffer = netCallback != null ? netCallback.buffer : this.tcpClient.buffer;
                        // The read is posted before the write, so the reply is already awaited
                        // when the frame leaves. The callback receives netCallback as its state.
                        this.tcpClient.TcpClient.GetStream().BeginRead(buffer, 0, buffer.Length, new AsyncCallback(this.ReceiveCallback), netCallback);

                        // Clears the wrapper's previous reply state before each write.
                        this.tcpClient.resultData = null;
                        this.tcpClient.data = null;
                        this.tcpClient.TcpClient.GetStream().Write(data, 0, data.Length); 
                    }
                    // A socket found offline is disposed, and this frame is not sent.
                    if (!isOnline)
                    {
                        if (this.tcpClient != null)
                        {
                            this.tcpClient.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in binding, connecting, posting the read or writing disposes the
                // wrapper and is logged.
                if (this.tcpClient != null)
                {
                    this.tcpClient.Dispose();
                }
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
            }
        }

        private void ReceiveCallback(IAsyncResult iAsyncResult)
        {
            try
            {
                lock (this.lockTCPClient)
                {
                    var netCallback = (NetCallback)iAsyncResult.AsyncState;
                    if (netCallback == null || netCallback.TcpClient == null) { return; }
                    
                    try
                    {
                        if (netCallback.TcpClient.TcpClient.Connected)
                        {
                            var getStream = netCallback.TcpClient.TcpClient.GetStream();
                            // EndRead returns the number of bytes this read produced. Only that
                            // many bytes are copied out of the callback's fixed buffer.
                            byte[] buffer = new byte[getStream.EndRead(iAsyncResult)];
                            // A zero-byte read means the peer closed the connection, so the
                            // wrapper is disposed and nothing is raised.
                            if (buffer.Length == 0) { netCallback.TcpClient.Dispose(); return; }
                            Array.Copy(netCallback.buffer, buffer, buffer.Length);
                        
                            
                            // netCallback.data is set to null after every event below, so this
                            // array normally holds just this chunk.
                            byte[] data = new byte[buffer.Length + ((netCallback.data != null) ? netCallback.data.Length : 0)];                          
                            if (netCallback.data != null)
                            {
                                buffer.CopyTo(data, netCallback.data.Length);
                            }
                            else
                            {
                                buffer.CopyTo(data, 0);
                            }
                           
                            netCallback.data = data;

                            if (this.NetComplete != null)
                            {
                                // Raised asynchronously with a null sender. One event fires per
                                // completed read, even when a reply arrives in pieces.
                                this.NetComplete.BeginInvoke(null, netCallback, netCallback.data, null, null);  //接收完成触发
                            }

                            netCallback.data = null;
                        }
                        else
                        {
                            // The stream is no longer connected, so the event is logged and the
                            // wrapper disposed.
                            Log.GetIns().WriteErrorLog(new Exception("ERROR  返回值是异常,可能链接中断"), Log.LogType.Error, logName);
                           
                            netCallback.TcpClient.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
                        netCallback.TcpClient.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
            }
        }

        /// <summary>
        /// Packs the three values as 32-bit integers in machine byte order at offsets 0, 4 and 8.
        /// That is the 12-byte layout KeepAliveValues takes: an on flag, then the idle time and
        /// probe interval in milliseconds.
        /// </summary>
        private byte[] KeepAlive(int onOff, int keepAliveTime, int keepAliveInterval)
        {
            byte[] buffer = new byte[12];
	        BitConverter.GetBytes(onOff).CopyTo(buffer, 0);
	        BitConverter.GetBytes(keepAliveTime).CopyTo(buffer, 4);
	        BitConverter.GetBytes(keepAliveInterval).CopyTo(buffer, 8);

	        return buffer;
        }

        /// <summary>
        /// Reports whether the socket still looks alive. A null client or socket, or any exception,
        /// counts as offline, and the exception is logged.
        /// </summary>
        private bool IsOnline(TcpClient c)
        {
            try
            {
                if (c != null && c.Client != null)
                {
                    // Poll waits up to 100 microseconds and reports readable when data is waiting
                    // or when the peer has closed.
                    bool part1 = c.Client.Poll(100, SelectMode.SelectRead);
                    bool part2 = (c.Client.Available == 0);
                    // Readable with nothing available means the peer closed. For example, a closed
                    // peer gives Poll true and Available 0, so false. Five waiting bytes give Poll
                    // true and Available 5, so true. An idle live link gives Poll false, so true
                    // unless Connected is false.
                    return ((part1 && part2) || !c.Client.Connected) ? false : true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
                return false;
            }
        }
        #endregion

        #region 关闭对象
        /// <summary>
        /// Closes the wrapper and logs any failure instead of throwing. The finalizer calls this
        /// too.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (this.tcpClient != null)
                {
                    this.tcpClient.Close();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
            }
        }
        #endregion

        #region 析构函数
        ~NetTCPClient()
        {
            Dispose();
        }
        #endregion

        #region 构造函数
        public NetTCPClient()
        {
        }
        #endregion
    }
}
