/*
 * Sends bytes to a TCP server over one lazily opened connection, kept in a TCPClient wrapper, and
 * reports incoming bytes through DataReceived. SendDataSync first calls Connect. On the first
 * call, or after a disconnect, Connect creates a new CustomTCPClient, connects it, names the
 * wrapper, starts an asynchronous read loop and turns on keep-alive. TCPCallBack keeps that loop
 * running: each completed read is copied out, passed to DataReceived asynchronously and followed
 * by the next read, until zero bytes or an error disconnect the wrapper. Errors are logged through
 * Log rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using COMMDevice.NetWork;
using System.Net.Sockets;

namespace COMMDevice
{
    public class NetTCPClient : ICommunication,IDisposable
    {
        #region 委托
        public event COMMDevice.NetWork.ReceiveEvent.DataReceivedHandler DataReceived;
        #endregion



        #region 私有
        /// <summary>
        /// Shared by Connect, the read loop and the send methods, and null until the first Connect.
        /// Whether Connect reconnects depends on this wrapper's Connected flag, not on the socket's
        /// own state.
        /// </summary>
        private COMMDevice.NetWork.TCPClient tcpClient;
        private bool Connect(string ServerIP, int ServerPort)
        {
            bool BoolResult = false;
            try
            {
                if (tcpClient == null)
                {
                    tcpClient = new TCPClient();
                }
                // Only DisConnect or Dispose clears the flag. A socket that dropped without the
                // read loop noticing still counts as connected, and Connect returns true without
                // reconnecting.
                if (!tcpClient.Connected)
                {
                    try
                    {
                        // Assigning NetWork runs SetName before the connect, when it has no
                        // effect. The wrapper gets its endpoint name only from the explicit
                        // SetName after the connect.
                        tcpClient.NetWork = new CustomTCPClient();
                        tcpClient.NetWork.Connect(ServerIP, ServerPort);
                        tcpClient.Connected = true;
                        // After the connect the flag is set and the wrapper named. Then the read
                        // loop is started on the wrapper's buffer and keep-alive is enabled with
                        // KeepAlive(1, 500, 1000). A throw in any of these steps goes to the catch
                        // below.
                        tcpClient.SetName();
                        //隔多久开始检测，断开后隔多久继续检测连接活性 
                        tcpClient.NetWork.GetStream().BeginRead(tcpClient.buffer, 0, tcpClient.buffer.Length, 
                            new AsyncCallback(TCPCallBack), tcpClient);
                        //回调读取
                        tcpClient.NetWork.Client.IOControl(IOControlCode.KeepAliveValues, KeepAlive(1, 500, 1000), null);
                        //TCP保活
                        BoolResult = true;
                    }
                    catch (Exception ex)
                    {
                        // DisConnect clears the flag and closes the socket, so the next Connect
                        // builds a fresh CustomTCPClient; this call returns false.
                        Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
                        //释放连接-判后
                        tcpClient.DisConnect();
                        
                    }
                }
                else
                {
                    BoolResult = true;
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }

            return BoolResult;
        }

        /// <summary>
        /// Builds the 12-byte tcp_keepalive structure that IOControlCode.KeepAliveValues expects.
        /// It holds three 4-byte integers: on/off, idle time before the first probe, and interval
        /// between probes, both times in milliseconds. With (1, 500, 1000), probing starts after
        /// 500 ms idle and repeats every 1000 ms.
        /// </summary>
        private byte[] KeepAlive(int onOff, int keepAliveTime, int keepAliveInterval)
        {
            byte[] inArray = new byte[12];
            BitConverter.GetBytes(onOff).CopyTo(inArray, 0);
            BitConverter.GetBytes(keepAliveTime).CopyTo(inArray, 4);
            BitConverter.GetBytes(keepAliveInterval).CopyTo(inArray, 8);
            return inArray;
        }

        private void TCPCallBack(IAsyncResult ar)
        {
            try
            {
                //先获取当前客户端
                TCPClient client = (TCPClient)ar.AsyncState;
                // EndRead is called only while the socket reports connected; otherwise the wrapper
                // is disconnected straight away.
                if (client.NetWork.Connected)
                {
                    //客户端连接则获取流
                    NetworkStream stream = client.NetWork.GetStream();
                    //获取接收数据包
                    byte[] ReceiveBuffer = new byte[stream.EndRead(ar)];
                    //数据缓存
                    Array.Copy(client.buffer, ReceiveBuffer, ReceiveBuffer.Length);
                    // EndRead returns the number of bytes that arrived, at most the 1024-byte
                    // buffer, so a longer transmission comes over several callbacks. Zero means
                    // the server closed its side: the wrapper is disconnected and no further read
                    // is started.
                    if (ReceiveBuffer.Length > 0)
                    {
                        if (DataReceived != null)
                        {
                            // BeginInvoke runs the handler on a thread-pool thread with its own
                            // copy of the bytes. That lets the next read reuse client.buffer at
                            // once, but a handler may still be running when the next chunk
                            // arrives.
                            DataReceived.BeginInvoke(client, ReceiveBuffer, null, null);
                        }
                        // Starting the next read from inside the callback is what keeps reception
                        // going. Any path that skips it stops receiving until the next Connect.
                        stream.BeginRead(client.buffer, 0, client.buffer.Length, new AsyncCallback(TCPCallBack), client);
                    }
                    else
                    {
                        client.DisConnect();
                    }
                }
                else
                {
                    //不可用的连接
                    client.DisConnect();
                }
            }
            catch (Exception ex)
            {
                COMMDevice.Log.Log.GetIns().WriteErrorLog(ex, COMMDevice.Log.Log.LogType.Error);
                // The wrapper is fetched from AsyncState again here because the cast inside the
                // try may not have run.
                TCPClient failed = ar.AsyncState as TCPClient;
                if (failed != null)
                {
                    failed.DisConnect();
                }
            }
        }

        #region 判断是否在线
        public  bool IsOnline(TcpClient c)
        {
            try
            {
                // Poll waits up to 100 microseconds. A readable socket with zero bytes available
                // means the peer has closed, so that counts as offline, and so does a socket whose
                // Connected is false.
                return !(c.Client.Poll(100, SelectMode.SelectRead) && c.Client.Available == 0) && c.Client.Connected;
            }
            catch (Exception ex)
            {
                COMMDevice.Log.Log.GetIns().WriteErrorLog(ex, COMMDevice.Log.Log.LogType.Error);
                return false;
            }
        }
        #endregion

        #endregion
        public bool SendDataSync(string ServerIP, int ServerPort, byte[] data, string BackMsg)
        {
            try
            {
                // Connect reuses or opens the connection, so the first send also connects.
                // ServerIP and ServerPort matter only when a new connection has to be made.
                if (!Connect(ServerIP, ServerPort))
                {
                    return false;
                }
                if (tcpClient.NetWork.Connected && IsOnline(tcpClient.NetWork))
                {
                    // Write blocks until the bytes are handed to the socket. BackMsg is stored in
                    // SendMsg only after the write succeeds.
                    tcpClient.NetWork.GetStream().Write(data, 0, data.Length);
                    tcpClient.SendMsg = BackMsg;
                    return true;
                }
                // False is returned when the liveness check failed and nothing was written.
                return false;
            }
            catch (Exception ex)
            {
                COMMDevice.Log.Log.GetIns().WriteErrorLog(ex, COMMDevice.Log.Log.LogType.Error);
                return false;
            }
        }

        public void SendDataAsync(string ServerIP, int ServerPort, byte[] data)
        {
            try
            {
                if (tcpClient.NetWork.Connected && IsOnline(tcpClient.NetWork))
                { 
                
                }
            }
            catch (Exception ex)
            {
                COMMDevice.Log.Log.GetIns().WriteErrorLog(ex, COMMDevice.Log.Log.LogType.Error);
            }
        }

        ~NetTCPClient()
        {
            if (tcpClient != null)
            {
                tcpClient.Dispose();
            }
        }

        /// <summary>
        /// Closes the connection through the wrapper; nothing happens if Connect was never called.
        /// </summary>
        public void Dispose()
        {
            if (tcpClient != null)
            {
                tcpClient.Dispose();
            }
        }
    }
}
