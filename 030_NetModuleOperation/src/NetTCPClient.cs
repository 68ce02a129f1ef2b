/*
 * Keeps one TCP connection to the NetServer's remote endpoint and reports what arrives on it.
 * TcpConnect, under lockTcpConnect, creates a socket bound to a local endpoint and connects it
 * with keep-alive when it is not live. It then sets tcpConnect, whose changes raise NetConnect.
 * GetRealTimeSignal repeats TcpConnect every 5 s, and TcpConnectStart runs it once on a thread
 * limited to 2 s. TcpRead loops while tcpConnect is true, issuing one BeginRead at a time and
 * waiting on readDone, which ReceiveCallback sets after handing the bytes to NetComplete.
 */
using NetModule.Operation.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NetModule.Operation
{
    /// <summary>
    /// TCP
    /// </summary>
    public class NetTCPClient : IDisposable 
    {
        /// <summary>
        /// Wrapper shared by TcpConnect, TcpRead and ReceiveCallback. Its TcpClient is set to null
        /// when a dropped link is disposed, which makes the next TcpConnect create a fresh socket.
        /// </summary>
        private TCPClient tcpClient;
        private NetServer netServer; 
        private bool isRun = true;
        private Dountdown tcpConnectDountdown;
        private Thread threadTcpConnect;

        public delegate void NetConnectHandler(object obj);
        public event NetConnectHandler NetConnect;

        public delegate void NetRespondHandler(object sender, NetCallback netCallback, byte[] data);
        public event NetRespondHandler NetComplete;

        private string logName = "NetTCPClient";

        private object lockReceiveCallback = new object();
        /// <summary>
        /// Starts unsignalled. TcpRead waits on it after each BeginRead and ReceiveCallback sets it
        /// in its finally block, so at most one read is pending at a time.
        /// </summary>
        private AutoResetEvent readDone = new AutoResetEvent(false);
        private object lockTcpConnect = new object();

        private bool _tcpConnect = false;
        /// <summary>
        /// NetConnect fires only when the value actually changes, so repeated TcpConnect calls that
        /// keep the same state raise nothing. It runs synchronously on the thread that set the
        /// value.
        /// </summary>
        public bool tcpConnect
        {
            get
            {
                return _tcpConnect;
            }
            set
            {
                if (!_tcpConnect.Equals(value))
                {
                    _tcpConnect = value;
                    if (NetConnect != null)
                        NetConnect(value);
                }
            }
        }

        public NetTCPClient(NetServer netServer)
        {
            this.netServer = netServer;
        }

        /// <summary>
        /// Countdown handler: it reports false while disconnected, restarts the countdown and
        /// attempts a connection on a new thread, so attempts recur every countdown interval. If
        /// anything throws, listeners get false and the TCPClient is disposed.
        /// </summary>
        private void tcpConnectDountdown_TimeElapsedComplete(object[] ActionEventArgs)
        {            
            try
            { 
                if (!tcpConnect)
                { 
                    if (NetConnect != null)
                        NetConnect(false);
                }
                // Stopping before starting resets the countdown so the next interval counts from
                // now.
                tcpConnectDountdown.Stop();
                tcpConnectDountdown.Start();
                TcpConnectStart();
            }
            catch (Exception)
            {
                if (NetConnect != null)
                    NetConnect(false); 
                tcpClient.Dispose();
            }
        }

        private bool IOLineState = false;
        public void GetRealTimeSignal()
        {
            try
            {
                // The loop has no exit, so TcpConnect is retried every 5000 ms for as long as the
                // process runs, and each failure is only logged.
                Task task = new Task(() =>
                {
                    while (true)
                    {
                        try
                        {
                            TcpConnect();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
                        }
                        System.Threading.Thread.Sleep(5000);
                    }
                });

                task.Start();
            }
            catch (Exception)
            {
            }
        }

        public void TcpConnectStart()
        {
            // TcpConnect runs on a separate background thread, so a Connect that hangs blocks the
            // caller no longer than the Join limit and does not keep the process alive.
            threadTcpConnect = new Thread(new ThreadStart(TcpConnect));
            threadTcpConnect.IsBackground = true;
            threadTcpConnect.Start();

            //Join能够使指定的线程加入到到正在执行的当前线程中，
            //换句话说就是该方法可以中断当前正在执行的线程直到指定线程完成工作后才继续执行当前被阻止的线程。
            //Join能够设置执行线程结束的时间限制,比如设置一个时间，那么如果设置的线程没有在此时间内结束，那么用户线程将会继续执行。
            threadTcpConnect.Join(2000);
            //Aborts the thread if it is not done in 2000ms.
            threadTcpConnect.Abort();
        }

        private object lockTcpClientDispose = new object();
         

        /// <summary>
        /// TCP 网络连接
        /// </summary>
        public void TcpConnect()
        {
            try
            {
                lock (lockTcpConnect)
                {
                    bool IPError;
                    // When the out flag comes back false, the link is marked down and nothing else
                    // is attempted.
                    IPEndPoint ipEnd = ValidationRules.GetIns().GetLocalIPEndPoint(netServer.RemoteIP, netServer.LocalPort, out IPError);
                    if (IPError == false)
                    {
                        tcpConnect = false;
                        return;
                    }

                    if (tcpClient == null)
                    {
                        tcpClient = new TCPClient();
                        tcpClient.Dispose();
                    }

                    if (tcpClient.TcpClient == null)
                    {
                        // The socket is bound to ipEnd before connecting, so its local address and
                        // port are fixed rather than chosen by the system.
                        tcpClient.TcpClient = new TcpClient(ipEnd);
                    }

                    bool IsOnline = this.IsOnline(tcpClient.TcpClient);
                    // Connect is attempted only when the socket is neither marked Connected nor
                    // passes IsOnline; a connected, live socket is left alone.
                    if (!(tcpClient.TcpClient.Connected) && !IsOnline)
                    {
                        tcpClient.TcpClient.Connect(IPAddress.Parse(netServer.RemoteIP), netServer.RemotePort);
                        // Keep-alive is switched on with the first probe after 3000 ms of idle
                        // time and further probes every 1000 ms, so the stack checks an idle link
                        // after 3 s instead of after its default delay.
                        tcpClient.TcpClient.Client.IOControl(IOControlCode.KeepAliveValues, KeepAlive(1, 3000, 1000), null);
                        tcpClient.ipLocalEndPoint = (IPEndPoint)tcpClient.TcpClient.Client.LocalEndPoint;
                        // Name records the link as the local port, an arrow and the remote
                        // endpoint; a local port of 50123 gives a name starting with "50123->".
                        tcpClient.Name = tcpClient.ipLocalEndPoint.Port + "->" + tcpClient.TcpClient.Client.RemoteEndPoint.ToString();
                    }

                    // The state is checked again after connecting, so tcpConnect reflects the
                    // socket as it is now, not merely whether Connect was called.
                    bool isOnline = this.IsOnline(tcpClient.TcpClient);
                    if (tcpClient.TcpClient.Connected && isOnline)
                        tcpConnect = true;
                    else
                        tcpConnect = false;
                }                
            }
            catch (Exception e)
            {               
                // On failure the link is reported down and the wrapper's socket is closed and
                // cleared, so the next TcpConnect starts from a new TcpClient.
                tcpConnect = false;
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error, logName);
                tcpClient.Dispose();
            }
        }

        /// <summary>
        /// 接收程序集
        /// </summary>
        /// <param name="obj">实例需要用到的各种参数集</param>
        public void TcpRead(object obj)
        {
            // The loop runs on its own task and stops only when tcpConnect turns false, which
            // TcpConnect sets; an exception ends the task after disposing the socket.
            Task task = new Task(() =>
                {
                    try
                    {
                        NetCallback netCallback = (NetCallback)obj;
                        NetworkStream netStream = null;
                        if (netCallback != null)
                        {
                            while (tcpConnect)
                            {
                                if (tcpClient != null && tcpClient.TcpClient != null && tcpConnect)
                                {
                                    // ReceiveCallback reads through netCallback.TcpClient, so the
                                    // callback must point at this wrapper before BeginRead.
                                    netCallback.TcpClient = tcpClient;

                                    bool IsOnline = this.IsOnline(tcpClient.TcpClient);
                                    if (tcpClient.TcpClient.Connected == true && IsOnline == true)
                                    {
                                        netStream = tcpClient.TcpClient.GetStream();
                                        if (netStream.CanRead)
                                        {
                                            netStream.BeginRead(tcpClient.buffer, 0, tcpClient.buffer.Length, new AsyncCallback(ReceiveCallback), netCallback);
                                            // Blocks until ReceiveCallback signals, then sleeps
                                            // one second, so at most one read per second is
                                            // issued.
                                            readDone.WaitOne();
                                        }

                                        System.Threading.Thread.Sleep(1000);
                                    }

                                    if (!IsOnline)
                                    {
                                        lock (lockTcpConnect)
                                        {
                                            // IsOnline is checked again under lockTcpConnect so
                                            // that a socket TcpConnect has just reconnected is not
                                            // closed.
                                            if (tcpClient != null && !this.IsOnline(tcpClient.TcpClient))
                                            {
                                                tcpClient.Dispose();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ) 
                    {
                        if (tcpClient != null)
                        {
                            tcpClient.Dispose();
                        }
                    }
                });

            task.Start();
        }

        /// <summary>
        /// 接受数据回调
        /// </summary>
        /// <param name="iAsyncResult"></param>
        private void ReceiveCallback(IAsyncResult iAsyncResult)
        { 
            try
            {
                if (iAsyncResult == null)
                    return;

                lock (lockReceiveCallback)
                {
                    NetCallback netCallback = (NetCallback)iAsyncResult.AsyncState;                    
                    if (netCallback != null && netCallback.TcpClient != null && netCallback.TcpClient.TcpClient != null)
                    {
                        try
                        {
                            if (netCallback.TcpClient.TcpClient.Connected)
                            {
                                NetworkStream netStream = netCallback.TcpClient.TcpClient.GetStream();
                                if (iAsyncResult.IsCompleted)
                                {
                                    // EndRead gives the byte count; 0 means the peer closed the
                                    // connection, and that case disposes the socket below.
                                    int bRead = netStream.EndRead(iAsyncResult);
                                    if (bRead > 0)
                                    {
                                        byte[] data = new byte[bRead];
                                        Array.Copy(netCallback.TcpClient.buffer, data, data.Length);

                                        // tcpClient.data is cleared after every delivery, so each
                                        // completed read reaches NetComplete as an array of its
                                        // own. A 1500-byte message needs at least two reads, 1024
                                        // and 476 bytes, and arrives in at least two calls.
                                        byte[] tempAraay = new byte[data.Length + (tcpClient.data != null ? tcpClient.data.Length : 0)];
                                        if (tcpClient.data != null)
                                        {
                                            tcpClient.data.CopyTo(tempAraay, 0);
                                            data.CopyTo(tempAraay, tcpClient.data.Length);
                                        }
                                        else
                                        {
                                            data.CopyTo(tempAraay, 0);
                                        }

                                        tcpClient.data = tempAraay;                                                                             

                                        string PrintHexString = BitConverter.ToString(tempAraay);

                                        
                                        if (NetComplete != null)
                                        {
                                            // NetComplete runs on a thread-pool thread with a null
                                            // sender. The array is not modified afterwards, since
                                            // each read builds a new one.
                                            NetComplete.BeginInvoke(null, netCallback, tcpClient.data, null, null);
                                        }
                                        
                                        tcpClient.data = null;
                                    }
                                    else
                                    {
                                        netCallback.TcpClient.Dispose();
                                    }
                                }
                            }
                            else
                            {
                                netCallback.TcpClient.Dispose();
                            }
                        }
                        catch (Exception )
                        {
                            netCallback.TcpClient.Dispose();
                        }
                    }                 
                }                
            }
            catch (Exception )
            {

            } 
            finally
            {
                // The event is set on every outcome, including early returns and exceptions, so a
                // read that finished in any way releases TcpRead.
                readDone.Set();
            }
        }

        /// <summary>
        /// 检测链接的时间段
        /// </summary>
        /// <param name="onOff">是否启用 Keep-Alive</param>
        /// <param name="keepAliveTime">发送 Keep-Alive 信号前连接的空闲持续时间，以毫秒为单位</param>
        /// <param name="keepAliveInterval">如果未收到响应，则重复 Keep-Alive 数据包的间隔，以毫秒为单位</param>
        /// <returns></returns>
        private byte[] KeepAlive(int onOff, int keepAliveTime, int keepAliveInterval)
        {
            // Builds the 12-byte tcp_keepalive structure that IOControlCode.KeepAliveValues
            // expects: three 32-bit integers for on/off, idle time and probe interval at offsets
            // 0, 4 and 8, in machine byte order. On a little-endian machine, KeepAlive(1, 3000,
            // 1000) gives 01 00 00 00, B8 0B 00 00 and E8 03 00 00.
            byte[] keepAlive = new byte[12];
            try
            {
                BitConverter.GetBytes(onOff).CopyTo(keepAlive,0);
                BitConverter.GetBytes(keepAliveTime).CopyTo(keepAlive, 4);
                BitConverter.GetBytes(keepAliveInterval).CopyTo(keepAlive, 8);
            }
            catch (Exception )
            { }
            return keepAlive;
        }

        private object lockIsOnline = new object();
        /// <summary> 
        /// 验证客户端是否在线
        /// </summary> 
        /// <param name="c">客户端</param> 
        /// <returns></returns> 
        private bool IsOnline(TcpClient c)
        {
            // Poll with 100 microseconds and SelectRead returns true when data is waiting or the
            // connection has closed. With nothing Available, a true result can only mean a closed
            // connection, so that case counts as offline, as does a socket not marked Connected.
            // Null clients and any exception also return false.
            try
            {
                // Only one thread polls at a time; TcpConnect and TcpRead both call this method.
                lock (lockIsOnline)
                {
                if (c != null && c.Client != null)
                {
                    //Available 表示可读取的数据的数量   
                    bool part1 = c.Client.Poll(100, SelectMode.SelectRead);
                    bool part2 = (c.Client.Available == 0);

                    if ((part1 && part2) || !c.Client.Connected)
                    {
                        return false;
                    }
                    else
                        return true;
                }
                else
                {
                    return false;
                }
                  
                }
                
            }
            catch (Exception )
            {
                return false;
            }
        }

        public void Dispose()
        {
            try
            {
                // Closes the current socket under lockTcpClientDispose. The wrapper object stays,
                // so a later TcpConnect can build a new socket inside it.
                lock (lockTcpClientDispose)
                {
                    if (tcpClient != null)
                    {
                        tcpClient.Close();
                    }
                }
            }
            catch (Exception )
            { }
        }

        /// <summary>
        /// The finalizer closes the socket as well when the instance is collected without Dispose.
        /// </summary>
        ~NetTCPClient()
        {
            isRun = false; 
            Dispose();
        }
    }
}
