/*
 * Runs a Modbus TCP slave that answers requests from the shared point lists in RealTimeValueClass
 * and passes client writes to the host through events. RunSocketServer starts a TcpListener and a
 * background accept loop, and each accepted socket gets its own background thread running
 * ReceiveMessage. ReceiveMessage turns each read into a hex string and hands it to CheckMessage.
 * CheckMessage parses the MBAP header, dispatches on the function code, and builds either a normal
 * reply or an exception reply (function code plus 0x80 with code 01 to 04), which SendReplyMessage
 * sends asynchronously. A per-connection ClientModel accumulates byte counts that events report,
 * and the isRun flag, set by RunSocketServer and cleared by StopSocketServer or Dispose, controls
 * when every loop stops.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Security.AccessControl;
using MBDeviceService.Operation;

namespace ModbusTCP.DORRIVIO
{
    /* mbtService Class, service is created by Socket which implements Modbus TCP/IP Protocol */
    public class mbtServer : IDisposable
    {
        #region 定义事件委托方法

        /// <summary>
        /// 监听连接状态改变事件委托方法
        /// </summary>
        /// <param name="ListenState">监听状态</param>	
        public delegate void ParamEventArgs(bool ListenState);
        /// <summary>
        /// Raised with true by RunSocketServer once the listener has started, and with false by
        /// StopSocketServer after it stops.
        /// </summary>
        public event ParamEventArgs ConnectStateChanged;

        /// <summary>
        /// 新客户端接入事件，返回客户端对象
        /// </summary>
        /// <param name="_cm"></param>
        public delegate void ParamEventArgs2(ClientModel _cm);
        /// <summary>
        /// Raised from ReceiveMessage on the per-connection receive thread, so handlers run on a
        /// background thread rather than on the caller's thread.
        /// </summary>
        public event ParamEventArgs2 NewClientConnected;

        /// <summary>
        /// 客户端断开事件，返回客户端对象
        /// </summary>
        /// <param name="_cm"></param>
        public event ParamEventArgs2 ClientDisconnected;

        /// <summary>
        /// 接收影响数据量事件，返回客户端对象
        /// </summary>
        /// <param name="_cm"></param>
        public event ParamEventArgs2 AddReceiveQty;

        /// <summary>
        /// 发送影响数据量事件，返回客户端对象
        /// </summary>
        /// <param name="_cm"></param>
        public event ParamEventArgs2 AddSendQty;

        /// <summary>
        /// 发送成功影响数据量事件，返回客户端对象
        /// </summary>
        /// <param name="_cm"></param>
        public event ParamEventArgs2 AddEndSendQty;

        /// <summary>
        /// 写单位线圈事件委托方法
        /// </summary>
        public delegate void AcceptWriteData(System.Collections.Generic.Dictionary<string, object> _PointValue);
        /// <summary>
        /// The dictionary maps a five-digit coil address such as "00001" to 1 or 0; it is raised by
        /// function codes 05 and 0F before the reply is sent.
        /// </summary>
        public event AcceptWriteData WriteCoilStatus;

        /// <summary>
        /// 写单位继电器事件委托方法
        /// </summary>
        public event AcceptWriteData WriteHoldingRegister;

        /// <summary>
        /// 自定义功能码事件委托方法
        /// </summary>
        public delegate void ParamEventArgs3();
        /// <summary>
        /// Raised with no arguments when a correctly sized frame with function code 41 arrives.
        /// </summary>
        public event ParamEventArgs3 CustomFunCodeRefreshWOEvent;

        #endregion

        /// <summary>
        /// Shared stop flag read by the accept loop and every receive loop; each loop checks it
        /// only between blocking calls.
        /// </summary>
        private Boolean isRun = true;
        /// <summary>
        /// Static, so this socket is shared by every mbtServer instance; only ListenClientConnect
        /// and Dispose use it.
        /// </summary>
        private static Socket serverSocket;
        TcpListener listener;   //监听端口
        string sIP = string.Empty;
        /// <summary>
        /// 502 is the standard Modbus TCP port and is used unless the two-argument constructor
        /// overrides it.
        /// </summary>
        int Port = 502;
        Thread listenThread;   //监听客户端请求的线程
        /// <summary>
        /// Holds only the most recently started receive thread; earlier connection threads are no
        /// longer referenced once a new client connects.
        /// </summary>
        Thread receiveThread;  //记录客户端socket
        Boolean _disposed = false;   //标记资源是否发生释放
        /// <summary>
        /// CheckMessage declares a local with the same name, so the dictionaries handed to the
        /// write events are that local, not this field.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> PointValue;

        /// <summary>
        /// Leaves sIP empty, so RunSocketServer listens on every local interface at port 502.
        /// </summary>
        public mbtServer()
        {
                     
        }

        public mbtServer(string _IpAddress)
        {
            try
            {
                 // The address text is not parsed here; an invalid address only fails later in
                 // IPAddress.Parse inside RunSocketServer.
                 sIP = _IpAddress;
            }
            catch { throw; }
        }

        public mbtServer(string _IpAddress, int _Port)
        {
            try
            {
                sIP = _IpAddress;
                Port = _Port;
            }
            catch { throw; }
        }

        #region 启动监听服务

        /// <summary>
        /// 启动监听
        /// </summary>
        public void RunSocketServer()
        {
            try
            {
                // An empty or null address binds to IPAddress.Any; otherwise the text must parse
                // as an IP address or the exception reaches the caller.
                if (string.IsNullOrEmpty(sIP))
                {
                    listener = new TcpListener(IPAddress.Any, Port);
                }
                else
                {
                    listener = new TcpListener(new IPEndPoint(IPAddress.Parse(sIP), Port));
                }
                // The argument is the backlog, allowing up to 100 connections to queue before
                // AcceptSocket takes them.
                listener.Start(100);
                // Raised only after Start succeeds, so if binding fails the event is not raised
                // and the exception is rethrown to the caller.
                if (ConnectStateChanged != null)
                    ConnectStateChanged(true);
                // Reset to true before the thread starts so a server stopped earlier can run its
                // accept loop again.
                isRun = true;
                //accept the client connection in new thread. 
                listenThread = new Thread(ListenAccept);
                // A background thread does not keep the process alive after the foreground threads
                // end.
                listenThread.IsBackground = true;
                listenThread.Start();
            }
            catch { throw; }
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void StopSocketServer()
        {
            try
            {
                // Cleared before the listener stops, so when Stop makes the blocked AcceptSocket
                // throw, the accept loop sees false and exits instead of looping.
                isRun = false;
                // listener is only assigned in RunSocketServer, so that method must have been
                // called first.
                listener.Stop();
                if (ConnectStateChanged != null)
                    ConnectStateChanged(false);
                // Empties the shared client list in RealTimeValueClass; the sockets of connected
                // clients are not closed here.
                RealTimeValueClass.blClients.Clear();
                // Null when RunSocketServer never reached thread creation.
                if (listenThread != null)
                    listenThread.Abort();
            }
            catch { throw; }
        }

        /// <summary>
        /// 客户端连接
        /// </summary>
        /// <param name="ar"></param>
        private void clientConnect(IAsyncResult ar)
        {
            try
            {
                SocketError se = SocketError.Success;
                // The caller of BeginAcceptSocket must pass the TcpListener as state, because it
                // is recovered here by cast.
                TcpListener listener = (TcpListener)ar.AsyncState;
                Socket client = listener.EndAcceptSocket(ar);
                byte[] bytes = new byte[1024];
                // The buffer goes at index 0 and the socket at index 1; receiveCallback unpacks
                // them by those positions, so the order must match.
                System.Collections.Generic.List<object> objs = new System.Collections.Generic.List<object>();
                objs.Add(bytes);
                objs.Add(client);
                // The out parameter reports an immediate failure of BeginReceive; it is logged
                // below, and the data arrives later in receiveCallback.
                IAsyncResult iar = client.BeginReceive(bytes, 0, 1024, SocketFlags.None, out se, new AsyncCallback(receiveCallback), objs);
                #region 面向日志
                System.Collections.Generic.List<string> t = new System.Collections.Generic.List<string>();
                t.Add(string.Format("BeginReceive:{0}", se.ToString()));
                Log.GetIns().WriteReadmeLog(t, Log.LogType.AsyncLog);
                #endregion
            }
            catch(Exception ex) 
            {
                // Errors are logged and not rethrown, because this runs as an asynchronous
                // callback with no caller to catch them.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 异步接收消息
        /// </summary>
        /// <param name="ar"></param>
        private void receiveCallback(IAsyncResult ar)
        {
            try
            {
                Int32 recv = 0;
                SocketError se = SocketError.Success;
                System.Collections.Generic.List<object> objs = (System.Collections.Generic.List<object>)ar.AsyncState;
                Byte[] bt = (Byte[])objs[0];
                Socket sk = (Socket)objs[1];
                // EndReceive returns the number of bytes placed in the buffer; the out SocketError
                // is logged with the count.
                recv = sk.EndReceive(ar, out se);
                System.Collections.Generic.List<string> t = new System.Collections.Generic.List<string>();
                t.Add(string.Format("EndReceive:{0}|{1}", se.ToString(), recv.ToString()));
                Log.GetIns().WriteReadmeLog(t, Log.LogType.AsyncLog);
                // Only the first recv bytes are meaningful, so only they are converted to hex and
                // logged; no further receive is started from here.
                if (recv > 0)
                {
                    System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                    t1.Add(FunctionHelper.GetIns().byteToHexString(bt, recv));
                    Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                }
                else
                {
                    // A zero-byte receive means the peer closed its side, so the socket is shut
                    // down in both directions and closed.
                    sk.Shutdown(SocketShutdown.Both);
                    sk.Close();
                }
            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); }  
        }

        /// <summary>
        /// 监听客户端连接
        /// </summary>
        private void ListenClientConnect()
        {
            // Each pass blocks on the static serverSocket and gives every accepted socket its own
            // ReceiveMessage thread.
            while (isRun)
            {
                try
                {
                    Socket clientSocket = serverSocket.Accept();
                    receiveThread = new Thread(ReceiveMessage);
                    receiveThread.IsBackground = true;
                    receiveThread.Start(clientSocket);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
        }
        #endregion

        /// <summary>
        /// 监听来自客户端的连接 
        /// </summary>
        private void ListenAccept()
        {
            try
            {
                // The outer try only logs what escapes the loop; the inner catch keeps one failed
                // accept from ending the loop while isRun is true.
                while (isRun)
                {
                    try
                    {
                        // Blocks until a client connects; once StopSocketServer stops the listener
                        // this throws, the empty catch absorbs it, and the loop condition then
                        // ends the thread.
                        Socket clientSocket = listener.AcceptSocket();
                        receiveThread = new Thread(ReceiveMessage);
                        receiveThread.IsBackground = true;
                        // The accepted socket is passed as the thread argument because
                        // ReceiveMessage takes an object.
                        receiveThread.Start(clientSocket);
                    }
                    catch{}
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }
        
        /// <summary>
        /// 接收消息
        /// </summary>
        /// <param name="clientSocket"></param>
        private void ReceiveMessage(object clientSocket)
        {
            Socket clientSk;
            Byte[] nbytes;
            System.Collections.Generic.List<string> alMbs;
            ClientModel cm;
            Exception ex;
            try
            {
                clientSk = (Socket)clientSocket;
                // The 1024-byte buffer is reused for every read on this connection, and each read
                // is parsed on its own, so a request split across two reads is not joined.
                nbytes = new byte[1024];
                alMbs = new System.Collections.Generic.List<string>();
                // One ClientModel per connection; CheckMessage adds to its counters for every
                // frame received on this socket.
                cm = new ClientModel();
                // RemoteEndPoint.ToString gives the address and port, so two connections from one
                // host get different ClientIP values.
                cm.ClientIP = clientSk.RemoteEndPoint.ToString();                
                // A throwing NewClientConnected handler is only logged, so the connection keeps
                // being served.
                try
                {
                    if (NewClientConnected != null)
                        NewClientConnected(cm);
                }
                catch (Exception e)
                {
                    ex = e;
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                }
                while (isRun)
                {
                    try
                    {
                        // Receive blocks until data arrives and returns 0 when the peer has shut
                        // down its side.
                        int num = clientSk.Receive(nbytes);
                        if (num > 0 && clientSk.Connected)
                        {
                            // A read shorter than 8 bytes cannot hold the 7-byte MBAP header plus
                            // a function code, so it is dropped and the next read begins.
                            if(num < 8)
                            {
                                continue;
                            }
                            // cm is passed by ref so the counters CheckMessage adds to belong to
                            // this connection's instance.
                            CheckMessage(FunctionHelper.GetIns().byteToHexString(nbytes, num), clientSk, ref cm);
                        }
                        else
                        {
                            // An orderly close by the peer: the socket is shut down,
                            // ClientDisconnected is raised once, and the thread ends.
                            if (clientSk != null)
                            {
                                clientSk.Shutdown(SocketShutdown.Both);
                                clientSk.Close();
                            }
                            if (ClientDisconnected != null)
                                ClientDisconnected(cm);
                            break;
                        }
                    }
                    catch (Exception ce)
                    {
                        //退出循环
                        ex = ce;
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        if (clientSk != null)
                        {
                            clientSk.Shutdown(SocketShutdown.Both);
                            clientSk.Close();
                        }
                        if (ClientDisconnected != null)
                            ClientDisconnected(cm);
                        break;
                    }
                }                
                // Reached when the loop exits through break or because isRun was cleared; the
                // socket is closed here only if it still reports Connected, so the disconnect
                // event is not raised a second time after the close paths above.
                if (clientSk != null && clientSk.Connected)
                {
                    clientSk.Shutdown(SocketShutdown.Both);
                    clientSk.Close();
                    if (ClientDisconnected != null)
                        ClientDisconnected(cm);
                }
            }
            catch (Exception e)
            {
                ex = e;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }      
        }

        /// <summary>
        /// Parses one Modbus TCP frame from the hex text msg, handles it, sends the reply on sk,
        /// and calls itself again for any bytes left after the frame; the offsets below count two
        /// hex characters per byte.
        /// </summary>
        private void CheckMessage(string msg, Socket sk, ref ClientModel _cm)
        {
            try
            {
                System.Collections.Generic.Dictionary<string, object> PointValue;
                // 16 hex characters are 8 bytes, the MBAP header plus the function code; anything
                // shorter is dropped without a reply or a log entry.
                if (msg.Length < 16) //最小应答字节数
                {
                    return;
                }
                #region 面向对象
                ModbusProtocolClass mpc = new ModbusProtocolClass();
                // Hex character offsets: 0-3 transaction id, 4-7 protocol id, 8-11 length, 12-13
                // unit id, 14-15 function code.
                mpc.TransFlag = msg.Substring(0, 4);
                mpc.ProtocolFlag = msg.Substring(4, 4);
                mpc.DataLength = msg.Substring(8, 4);
                mpc.UnitFlag = msg.Substring(12, 2);
                mpc.FunctionCode = msg.Substring(14, 2);
                // Modbus TCP always carries protocol id 0000; any other value is logged and
                // dropped without a reply.
                if(mpc.ProtocolFlag != "0000")
                {
                    System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                    t1.Add(string.Format("非Modbus协议数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                    Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                    return;
                }
                // The length field counts the bytes after itself, so the frame is 6 + length
                // bytes, or 12 + 2*length hex characters; a read request with length 0006 gives 12
                // + 12 = 24.
                int totalLength = FunctionHelper.GetIns().Convert16To10(mpc.DataLength, false) * 2 + 12;
                // A frame claiming more bytes than were received is logged as incomplete and
                // dropped without a reply.
                if (msg.Length < totalLength)
                {
                    System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                    t1.Add(string.Format("残缺的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                    Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                    return;
                }
                #endregion
                // Adds the frame size in bytes, for example 24 hex characters add 12, to the
                // connection's received total before the request is checked further.
                _cm.TotalRecByte = _cm.TotalRecByte + totalLength / 2;
                if (AddReceiveQty != null)
                    AddReceiveQty(_cm);
                // ret holds the reply data after the function code as hex; on an error the
                // function code is rewritten to code plus 0x80 and ret holds the one-byte
                // exception code.
                string ret = string.Empty;
                bool invalid = false;
                // Cases match the two-character hex text of the function code, so 15 and 16 appear
                // as "0F" and "10".
                switch (mpc.FunctionCode)
                {
                    case "01":  //读线圈
                        // A read request is always 12 bytes (6 header bytes, unit id, function
                        // code, 2-byte start address, 2-byte quantity), so any other length gets
                        // exception 01.
                        if (totalLength != 24)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("错误的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "81";
                            ret = "01";
                            break;
                        }
                        // Start address at characters 16-19 and quantity at 20-23, both big-endian
                        // 16-bit values.
                        mpc.BgnAddress = FunctionHelper.GetIns().Convert16To10(msg.Substring(16, 4), false);
                        mpc.AddressQty = FunctionHelper.GetIns().Convert16To10(msg.Substring(20, 4), false);
                        // 2000 is the protocol's limit for a single coil read; a quantity outside
                        // 1 to 2000 gets exception 03.
                        if (mpc.AddressQty < 1 || mpc.AddressQty > 2000)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("数据包地址个数错误:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "81";
                            ret = "03";
                            break;
                        }
                        StringBuilder coilBits = new StringBuilder();
                        IOModel coilIo;
                        for (int i = 1; i <= mpc.AddressQty; i++)
                        {
                            // Protocol addresses are zero-based and the stored ones one-based and
                            // five digits wide: start 0 with quantity 3 looks up "00001", "00002"
                            // and "00003".
                            string tmpAddress = (mpc.BgnAddress + i).ToString().PadLeft(5, '0');
                            // Each address is found by a linear search of the shared list, so a
                            // request costs quantity times list size comparisons.
                            coilIo = RealTimeValueClass.blCoilStatus.Where(o => o.IOAddress == tmpAddress)
                                .FirstOrDefault();
                            // One unknown address rejects the whole request with exception 02 and
                            // discards the bits already collected.
                            if (coilIo == null)
                            {
                                System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                t1.Add(string.Format("无效地址:{0},来自:{1}", tmpAddress, sk.RemoteEndPoint.ToString()));
                                Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                mpc.FunctionCode = "81";
                                ret = "02";
                                invalid = true;
                                break;
                            }
                            // Bits are appended in address order, so the first requested coil is
                            // the first character of the string.
                            coilBits.Append(coilIo.BitValue ? "1" : "0");
                        }
                        // The break in the inner loop only leaves the loop; this second break
                        // leaves the case before the invalid string is converted.
                        if (invalid)
                            break;
                        // Convert2To16ForModbusStatus turns the "1"/"0" string into the hex reply
                        // data.
                        ret = FunctionHelper.GetIns().Convert2To16ForModbusStatus(coilBits.ToString());
                        break;
                    case "02":  //读离散输入状态
                        if (totalLength != 24)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("错误的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "82";
                            ret = "01";
                            break;
                        }
                        mpc.BgnAddress = FunctionHelper.GetIns().Convert16To10(msg.Substring(16, 4), false);
                        mpc.AddressQty = FunctionHelper.GetIns().Convert16To10(msg.Substring(20, 4), false);
                        if(mpc.AddressQty < 1 || mpc.AddressQty > 2000)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("数据包地址个数错误:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "82";
                            ret = "03";
                            break;
                        }
                        StringBuilder inputBits = new StringBuilder();
                        IOModel inputIo;
                        for (int i = 1; i <= mpc.AddressQty; i++)
                        {
                            // Discrete inputs are stored with a leading 1 and four digits: start 9
                            // with quantity 1 looks up "10010".
                            string tmpAddress = string.Format("1{0}", (mpc.BgnAddress + i).ToString().PadLeft(4, '0'));
                            inputIo = RealTimeValueClass.blInputStatus.Where(o => o.IOAddress == tmpAddress)
                                .FirstOrDefault();
                            if (inputIo == null)
                            {
                                System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                t1.Add(string.Format("无效地址:{0},来自:{1}", tmpAddress, sk.RemoteEndPoint.ToString()));
                                Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                mpc.FunctionCode = "82";
                                ret = "02";
                                invalid = true;
                                break;
                            }
                            inputBits.Append(inputIo.BitValue ? "1" : "0");
                        }
                        if (invalid)
                            break;
                        ret = FunctionHelper.GetIns().Convert2To16ForModbusStatus(inputBits.ToString());
                        break;
                    // Registers are encoded according to each point's data type, and a 32-bit
                    // value takes two register slots.
                    case "03":  //读保持寄存器
                        if (totalLength != 24)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("错误的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "83";
                            ret = "01";
                            break;
                        }
                        mpc.BgnAddress = FunctionHelper.GetIns().Convert16To10(msg.Substring(16, 4), false);
                        mpc.AddressQty = FunctionHelper.GetIns().Convert16To10(msg.Substring(20, 4), false);
                        // 125 is the protocol's limit for a single register read; a quantity
                        // outside 1 to 125 gets exception 03.
                        if (mpc.AddressQty < 1 || mpc.AddressQty > 125)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("数据包地址个数错误:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "83";
                            ret = "03";
                            break;
                        }
                        StringBuilder holdingRegHex = new StringBuilder();
                        IOModel holdingRegIo;
                        for (int i = 1; i <= mpc.AddressQty; i++)
                        {
                            // Holding registers are stored with a leading 4: start 99 with
                            // quantity 2 looks up "40100" and "40101".
                            string tmpAddress = string.Format("4{0}", (mpc.BgnAddress + i).ToString().PadLeft(4, '0'));
                            holdingRegIo = RealTimeValueClass.blHoldingReg.Where(o => o.IOAddress == tmpAddress)
                                .FirstOrDefault();
                            if (holdingRegIo == null)
                            {
                                System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                t1.Add(string.Format("无效地址:{0},来自:{1}", tmpAddress, sk.RemoteEndPoint.ToString()));
                                Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                mpc.FunctionCode = "83";
                                ret = "02";
                                invalid = true;
                                break;
                            }
                            switch (holdingRegIo.ValueDataType)
                            {
                                case DataClass.DataType.INT:      //16位整数
                                    // An INT value outside the signed 16-bit range gets exception
                                    // 04 instead of being truncated.
                                    if (holdingRegIo.Int16Value < -32768 || holdingRegIo.Int16Value > 32767)
                                    {
                                        System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                        t1.Add(string.Format("值超出范围[{0}:{1}],来自:{2}", tmpAddress, holdingRegIo.Int16Value, sk.RemoteEndPoint.ToString()));
                                        Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                        mpc.FunctionCode = "83";
                                        ret = "04";
                                        invalid = true;
                                        break;
                                    }
                                    // Four hex characters, exactly one register, are appended per
                                    // INT point.
                                    holdingRegHex.Append(FunctionHelper.GetIns().Convert10To16(holdingRegIo.Int16Value, 4, true));
                                    break;
                                case DataClass.DataType.DINT:    //32位整数
                                    // A 32-bit value writes 8 hex characters at its own address,
                                    // so it needs another requested address after it; as the last
                                    // requested address it gets exception 04. With start 0 and
                                    // quantity 2, a DINT at 40001 gives 8 characters and a BLANK
                                    // at 40002 adds none, for a byte count of 04.
                                    if (i < mpc.AddressQty)
                                    {
                                        holdingRegHex.Append(FunctionHelper.GetIns().Convert10To16(holdingRegIo.IntValue, 8, true));
                                    }
                                    else
                                    {
                                        System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                        t1.Add(string.Format("不完整的双字地址[{0}],来自:{1}", tmpAddress, sk.RemoteEndPoint.ToString()));
                                        Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                        mpc.FunctionCode = "83";
                                        ret = "04";
                                        invalid = true;
                                        break;
                                    }
                                    break;
                                case DataClass.DataType.REAL:    //32位浮点数
                                    if (i < mpc.AddressQty)
                                    {
                                        // FloatToIntString supplies the hex for the float's two
                                        // registers, under the same rule that another requested
                                        // address must follow.
                                        holdingRegHex.Append(FunctionHelper.GetIns().FloatToIntString(holdingRegIo.FloatValue));
                                    }
                                    else
                                    {
                                        System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                        t1.Add(string.Format("不完整的双字地址[{0}],来自:{1}", tmpAddress, sk.RemoteEndPoint.ToString()));
                                        Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                        mpc.FunctionCode = "83";
                                        ret = "04";
                                        invalid = true;
                                        break;
                                    }
                                    break;
                                // BLANK adds no data, so an address after a two-register value
                                // does not add a third register to the reply.
                                case DataClass.DataType.BLANK:
                                    break;
                                case DataClass.DataType.ASCII:
                                    // An ASCII point fills one register, so it holds at most two
                                    // characters and a longer value gets exception 04.
                                    if (holdingRegIo.StringValue.Length > 2)
                                    {
                                        System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                        t1.Add(string.Format("值超出范围[{0}:{1}],来自:{2}", tmpAddress, holdingRegIo.StringValue, sk.RemoteEndPoint.ToString()));
                                        Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                        mpc.FunctionCode = "83";
                                        ret = "04";
                                        invalid = true;
                                        break;
                                    }
                                    // "2020" is two ASCII spaces appended before cutting to 4 hex
                                    // characters, so a one-character or empty value is padded with
                                    // spaces to fill the register, provided ConvertStringToASCII
                                    // yields two hex characters per character.
                                    holdingRegHex.Append(string.Format("{0}2020", FunctionHelper.GetIns().ConvertStringToASCII(holdingRegIo.StringValue)).Substring(0, 4));
                                    break;
                            }
                            // The break inside the type switch only leaves that switch; this check
                            // leaves the address loop.
                            if (invalid)
                                break;
                        }
                        // Leaves the case with the exception code already in ret, before the byte
                        // count is added.
                        if (invalid)
                            break;
                        // Prefixes the data byte count: three INT registers give 12 hex
                        // characters, so "06" is placed in front.
                        holdingRegHex.Insert(0, string.Format("{0:X2}", holdingRegHex.Length / 2));
                        //完成返回
                        ret = holdingRegHex.ToString();
                        break;
                    case "04":  //读输入寄存器
                        if (totalLength != 24)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("错误的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "84";
                            ret = "01";
                            break;
                        }
                        mpc.BgnAddress = FunctionHelper.GetIns().Convert16To10(msg.Substring(16, 4), false);
                        mpc.AddressQty = FunctionHelper.GetIns().Convert16To10(msg.Substring(20, 4), false);
                        if (mpc.AddressQty < 1 || mpc.AddressQty > 125)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("数据包地址个数错误:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "84";
                            ret = "03";
                            break;
                        }
                        StringBuilder inputRegHex = new StringBuilder();
                        IOModel inputRegIo;
                        for (int i = 1; i <= mpc.AddressQty; i++)
                        {
                            // Input registers are stored with a leading 3: start 0 looks up
                            // "30001" first.
                            string tmpAddress = string.Format("3{0}", (mpc.BgnAddress + i).ToString().PadLeft(4, '0'));
                            inputRegIo = RealTimeValueClass.blInputReg.Where(o => o.IOAddress == tmpAddress)
                                .FirstOrDefault();
                            if (inputRegIo == null)
                            {
                                System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                t1.Add(string.Format("无效地址:{0},来自:{1}", tmpAddress, sk.RemoteEndPoint.ToString()));
                                Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                mpc.FunctionCode = "84";
                                ret = "02";
                                invalid = true;
                                break;
                            }
                            // Same encoding rules as the holding-register read above, applied to
                            // the input-register list.
                            switch (inputRegIo.ValueDataType)
                            {
                                case DataClass.DataType.INT:      //16位整数
                                    if (inputRegIo.Int16Value < -32768 || inputRegIo.Int16Value > 32767)
                                    {
                                        System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                        t1.Add(string.Format("值超出范围[{0}:{1}],来自:{2}", tmpAddress, inputRegIo.Int16Value, sk.RemoteEndPoint.ToString()));
                                        Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                        mpc.FunctionCode = "84";
                                        ret = "04";
                                        invalid = true;
                                        break;
                                    }
                                    inputRegHex.Append(FunctionHelper.GetIns().Convert10To16(inputRegIo.Int16Value, 4, true));
                                    break;
                                case DataClass.DataType.DINT:    //32位整数
                                    if (i < mpc.AddressQty)
                                    {
                                        inputRegHex.Append(FunctionHelper.GetIns().Convert10To16(inputRegIo.IntValue, 8, true));
                                    }
                                    else
                                    {
                                        System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                        t1.Add(string.Format("不完整的双字地址[{0}],来自:{1}", tmpAddress, sk.RemoteEndPoint.ToString()));
                                        Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                        mpc.FunctionCode = "84";
                                        ret = "04";
                                        invalid = true;
                                        break;
                                    }
                                    break;
                                case DataClass.DataType.REAL:    //32位浮点数
                                    if (i < mpc.AddressQty)
                                    {
                                        inputRegHex.Append(FunctionHelper.GetIns().FloatToIntString(inputRegIo.FloatValue));
                                    }
                                    else
                                    {
                                        System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                        t1.Add(string.Format("不完整的双字地址[{0}],来自:{1}", tmpAddress, sk.RemoteEndPoint.ToString()));
                                        Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                        mpc.FunctionCode = "84";
                                        ret = "04";
                                        invalid = true;
                                        break;
                                    }
                                    break;
                                case DataClass.DataType.BLANK:
                                    break;
                                case DataClass.DataType.ASCII:
                                    if (inputRegIo.StringValue.Length > 2)
                                    {
                                        System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                        t1.Add(string.Format("值超出范围[{0}:{1}],来自:{2}", tmpAddress, inputRegIo.StringValue, sk.RemoteEndPoint.ToString()));
                                        Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                        mpc.FunctionCode = "84";
                                        ret = "04";
                                        invalid = true;
                                        break;
                                    }
                                    inputRegHex.Append(string.Format("{0}2020", FunctionHelper.GetIns().ConvertStringToASCII(inputRegIo.StringValue)).Substring(0, 4));
                                    break;
                            }
                            if (invalid)
                                break;
                        }
                        if (invalid)
                            break;
                        // Byte count prefix, computed the same way as for holding registers.
                        inputRegHex.Insert(0, string.Format("{0:X2}", inputRegHex.Length / 2));
                        //完成返回
                        ret = inputRegHex.ToString();
                        break;
                    case "05":  //写单一线圈
                        // Write single coil uses the same fixed 12-byte layout, with the output
                        // value in place of the quantity.
                        if (totalLength != 24)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("错误的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "85";
                            ret = "01";
                            break;
                        }
                        mpc.BgnAddress = FunctionHelper.GetIns().Convert16To10(msg.Substring(16, 4), false);
                        mpc.WriteSingleHexValue = msg.Substring(20, 4);
                        // Only FF00 (on) and 0000 (off) are valid coil values; any other value
                        // gets exception 03.
                        if (mpc.WriteSingleHexValue != "0000"&& mpc.WriteSingleHexValue != "FF00")
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("非法写入值:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "85";
                            ret = "03";
                            break;
                        }
                        // Same zero- to one-based mapping as the coil read: start 4 targets
                        // "00005".
                        mpc.WriteSingleAddress = (mpc.BgnAddress + 1).ToString().PadLeft(5, '0');
                        IOModel singleCoilIo = RealTimeValueClass.blCoilStatus.Where(o => o.IOAddress == mpc.WriteSingleAddress)
                            .FirstOrDefault();
                        if (singleCoilIo == null)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("无效地址:{0},来自:{1}", mpc.WriteSingleAddress, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "85";
                            ret = "02";
                            break;
                        }
                        // The write handler runs on this receive thread before the reply is built;
                        // if it throws, exception 04 replaces the echo.
                        try
                        {
                            PointValue = new System.Collections.Generic.Dictionary<string, object>();
                            // FF00 becomes 1 and 0000 becomes 0 in the dictionary passed to
                            // WriteCoilStatus.
                            PointValue.Add(mpc.WriteSingleAddress, mpc.WriteSingleHexValue == "FF00" ? 1 : 0);
                            if (WriteCoilStatus != null)
                                WriteCoilStatus(PointValue);
                            // A successful write echoes the address and value: start 5 with FF00
                            // gives "0005FF00".
                            ret = string.Format("{0:X4}{1}", mpc.BgnAddress, mpc.WriteSingleHexValue);
                        }
                        catch(Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                            mpc.FunctionCode = "85";
                            ret = "04";
                        }
                        break;
                    case "06":  //写单一继电器
                        if (totalLength != 24)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("错误的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "86";
                            ret = "01";
                            break;
                        }
                        mpc.BgnAddress = FunctionHelper.GetIns().Convert16To10(msg.Substring(16, 4), false);
                        mpc.WriteSingleHexValue = msg.Substring(20, 4);
                        // The single register lands at the one-based holding address: start 0
                        // targets "40001".
                        mpc.WriteSingleAddress = string.Format("4{0}", (mpc.BgnAddress + 1).ToString().PadLeft(4, '0'));
                        IOModel singleRegIo = RealTimeValueClass.blHoldingReg.Where(o => o.IOAddress == mpc.WriteSingleAddress)
                            .FirstOrDefault();
                        if (singleRegIo == null)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("无效地址:{0},来自:{1}", mpc.WriteSingleAddress, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "86";
                            ret = "02";
                            break;
                        }
                        try
                        {
                            PointValue = new System.Collections.Generic.Dictionary<string, object>();
                            // Base-16 Convert.ToInt16 reads the word as two's complement, so
                            // "FFFF" becomes -1 and "0064" becomes 100.
                            PointValue.Add(mpc.WriteSingleAddress, Convert.ToInt16(mpc.WriteSingleHexValue, 16));
                            if (WriteHoldingRegister != null)
                                WriteHoldingRegister(PointValue);
                            // The reply echoes the address and the raw hex value as received.
                            ret = string.Format("{0:X4}{1}", mpc.BgnAddress, mpc.WriteSingleHexValue);
                        }
                        catch(Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                            mpc.FunctionCode = "86";
                            ret = "04";
                        }
                        break;
                    case "0F":  //写多个线圈
                        // Multi-writes have no fixed length, so the byte count at characters 24-25
                        // is read before the frame size can be checked.
                        mpc.BgnAddress = FunctionHelper.GetIns().Convert16To10(msg.Substring(16, 4), false);
                        mpc.AddressQty = FunctionHelper.GetIns().Convert16To10(msg.Substring(20, 4), false);
                        mpc.WriteMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(msg.Substring(24, 2), false);
                        // Header (6 bytes), unit id, function code, address, quantity and byte
                        // count take 13 bytes, so a valid frame is 26 + 2*bytecount hex
                        // characters; 10 coils in 2 bytes gives 30.
                        if (totalLength != (mpc.WriteMultiAddrDataLength * 2 + 26))
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("错误的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "8F";
                            ret = "03";
                            break;
                        }
                        // The packed coil data starts at character 26 and runs for the declared
                        // byte count.
                        mpc.WriteMultiHexValue = msg.Substring(26, mpc.WriteMultiAddrDataLength * 2);
                        // 1968 is the protocol's limit for one multiple-coil write.
                        if (mpc.AddressQty < 1 || mpc.AddressQty > 1968)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("数据包地址个数错误:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "8F";
                            ret = "03";
                            break;
                        }
                        try
                        {
                            // The helper unpacks the data into one value per coil; if it yields
                            // fewer values than the quantity, indexing throws and the catch
                            // answers exception 04.
                            int[] tmpUintValue = FunctionHelper.GetIns().Convert16To2ForModbusStatus(mpc.WriteMultiHexValue);
                            PointValue = new System.Collections.Generic.Dictionary<string, object>();
                            IOModel multiCoilIo;
                            for (int i = 1; i <= mpc.AddressQty; i++)
                            {
                                string tmpAddress = (mpc.BgnAddress + i).ToString().PadLeft(5, '0');
                                multiCoilIo = RealTimeValueClass.blCoilStatus.Where(o => o.IOAddress == tmpAddress)
                                    .FirstOrDefault();
                                // An unknown address rejects the whole write before
                                // WriteCoilStatus is raised, so no coil in the request is changed.
                                if (multiCoilIo == null)
                                {
                                    System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                    t1.Add(string.Format("无效地址:{0}|{1},来自:{2}", (mpc.BgnAddress + i).ToString().PadLeft(5, '0'), msg, sk.RemoteEndPoint.ToString()));
                                    Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                    mpc.FunctionCode = "8F";
                                    ret = "02";
                                    invalid = true;
                                    break;
                                }
                                // Addresses rise strictly within one request, so Add never meets a
                                // duplicate key.
                                PointValue.Add(tmpAddress, tmpUintValue[i - 1]);
                            }
                            if (!invalid)
                            {
                                if (WriteCoilStatus != null)
                                    WriteCoilStatus(PointValue);
                                // The reply echoes start and quantity as two 4-digit hex words:
                                // start 0x13 with 10 coils gives "0013000A".
                                ret = string.Format("{0:X4}{1:X4}", mpc.BgnAddress, mpc.AddressQty);
                            }
                        }
                        catch(Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                            mpc.FunctionCode = "8F";
                            ret = "04";
                        }
                        break;

                    case "10":  //写多个继电器
                        mpc.BgnAddress = FunctionHelper.GetIns().Convert16To10(msg.Substring(16, 4), false);
                        mpc.AddressQty = FunctionHelper.GetIns().Convert16To10(msg.Substring(20, 4), false);
                        mpc.WriteMultiAddrDataLength = FunctionHelper.GetIns().Convert16To10(msg.Substring(24, 2), false);
                        if (totalLength != (mpc.WriteMultiAddrDataLength * 2 + 26))
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("错误的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "90";
                            ret = "03";
                            break;
                        }
                        mpc.WriteMultiHexValue = msg.Substring(26, mpc.WriteMultiAddrDataLength * 2);
                        // 123 is the protocol's limit for one multiple-register write.
                        if (mpc.AddressQty < 1 || mpc.AddressQty > 123)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("数据包地址个数错误:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "90";
                            ret = "03";
                            break;
                        }
                        try
                        {
                            // The data is split into signed 16-bit words, one per register, in
                            // request order.
                            short[] tmpUintValue = FunctionHelper.GetIns().Convert16To10ForModbusReg_16Bit(mpc.WriteMultiHexValue);
                            PointValue = new System.Collections.Generic.Dictionary<string, object>();
                            IOModel multiRegIo;
                            for (int i = 1; i <= mpc.AddressQty; i++)
                            {
                                string tmpAddress = string.Format("4{0}", (mpc.BgnAddress + i).ToString().PadLeft(4, '0'));
                                multiRegIo = RealTimeValueClass.blHoldingReg.Where(o => o.IOAddress == tmpAddress)
                                    .FirstOrDefault();
                                // As with coils, one unknown register rejects the whole request
                                // before WriteHoldingRegister is raised.
                                if (multiRegIo == null)
                                {
                                    System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                                    t1.Add(string.Format("无效地址:{0}|{1},来自:{2}", string.Format("4{0}", (mpc.BgnAddress + i).ToString().PadLeft(4, '0')), msg, sk.RemoteEndPoint.ToString()));
                                    Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                                    mpc.FunctionCode = "90";
                                    ret = "02";
                                    invalid = true;
                                    break;
                                }
                                PointValue.Add(tmpAddress, tmpUintValue[i - 1]);
                            }
                            if (!invalid)
                            {
                                if (WriteHoldingRegister != null)
                                    WriteHoldingRegister(PointValue);
                                // Same echo of start address and quantity as the multiple-coil
                                // write.
                                ret = string.Format("{0:X4}{1:X4}", mpc.BgnAddress, mpc.AddressQty);
                            }
                        }
                        catch(Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                            mpc.FunctionCode = "90";
                            ret = "04";
                        }
                        break;

                    // Function code 41 carries no data beyond the fixed 12-byte layout; on success
                    // ret stays empty, so no reply is sent and the branch below logs the frame.
                    case "41":  //刷新工单
                        if (totalLength != 24)
                        {
                            System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                            t1.Add(string.Format("错误的数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                            Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                            mpc.FunctionCode = "81";
                            ret = "01";
                            break;
                        }
                        else
                        {
                            //PLC唤醒完成，发送信号至WCS可读取工单
                            if (CustomFunCodeRefreshWOEvent != null)
                                CustomFunCodeRefreshWOEvent();
                        }
                        break;
                    // Any other function code is logged and answered with exception 01.
                    default:
                        //指示发送数据包应答字符不支持的功能码
                        System.Collections.Generic.List<string> t = new System.Collections.Generic.List<string>();
                        t.Add(string.Format("不支持的功能码:{0}|{1},来自:{2}", mpc.FunctionCode, msg, sk.RemoteEndPoint.ToString()));
                        Log.GetIns().WriteReadmeLog(t, Log.LogType.DtuLog);
                        //设备应答 0x81~0xFF
                        mpc.FunctionCode = string.Format("{0:X2}", FunctionHelper.GetIns().Convert16To10(mpc.FunctionCode, false) + 0x80);
                        ret = "01";
                        break;
                }
                // mpc.GetReplyADU receives ret together with the parsed request header and the
                // function code, rewritten when there was an error.
                if (!string.IsNullOrEmpty(ret))
                {
                    //反馈数据
                    SendReplyMessage(mpc.GetReplyADU(ret), sk, _cm);
                }
                else
                {
                    System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                    t1.Add(string.Format("异常数据包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                    Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                }
                // Longer input means several frames arrived in one read; the handled frame is cut
                // off and the rest parsed as a new message. Two 12-byte reads give 48 characters,
                // and the second call gets the last 24.
                if (msg.Length > totalLength)
                {
                    System.Collections.Generic.List<string> t1 = new System.Collections.Generic.List<string>();
                    t1.Add(string.Format("粘包:{0},来自:{1}", msg, sk.RemoteEndPoint.ToString()));
                    Log.GetIns().WriteReadmeLog(t1, Log.LogType.DtuLog);
                    // Each frame gets its own counter update and reply; a remainder shorter than
                    // 16 characters ends the recursion at the length check.
                    CheckMessage(msg.Substring(totalLength), sk, ref _cm);
                }
            }
            catch
            {
                // Rethrown to ReceiveMessage, whose catch logs the error and closes this client's
                // connection.
                throw;
            }
        }

        /// <summary>
        /// 发送应答
        /// </summary>
        /// <param name="b"></param>
        /// <param name="sk"></param>
        /// <param name="cm"></param>
        private void SendReplyMessage(byte[] b, Socket sk, ClientModel cm)
        {
            try
            {
                SocketError se = SocketError.Success;
                // The socket is passed as state so SendCallBack can complete the send with
                // EndSend.
                sk.BeginSend(b, 0, b.Length, SocketFlags.None, out se, new AsyncCallback(SendCallBack), sk);
                // The SocketError text is compared case-insensitively with "SUCCESS"; AddSendQty
                // is raised only when the send started without an error code.
                if (se.ToString().ToUpper() != "SUCCESS")
                {
                    System.Collections.Generic.List<string> t = new System.Collections.Generic.List<string>();
                    t.Add(string.Format("SendMessage:{0}", se.ToString()));
                    Log.GetIns().WriteReadmeLog(t, Log.LogType.AsyncLog);
                }
                else
                {
                    if (AddSendQty != null)
                        AddSendQty(cm);
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged rather than rethrown, so a failed send does not end the
                // receive loop.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 异步数据发送回调
        /// </summary>
        /// <param name="iar"></param>
        private void SendCallBack(IAsyncResult iar)
        {
            try
            {
                SocketError se = SocketError.Success;
                Socket sd = (Socket)iar.AsyncState;
                // Completes the asynchronous send; a SocketError other than Success is logged, not
                // raised.
                sd.EndSend(iar, out se);
                if (se.ToString().ToUpper() != "SUCCESS")
                {
                    System.Collections.Generic.List<string> t = new System.Collections.Generic.List<string>();
                    t.Add(string.Format("SendCallBack:{0}", se.ToString()));
                    Log.GetIns().WriteReadmeLog(t, Log.LogType.AsyncLog);
                }
            }
            catch(Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        #region 获取本机静态IP地址
        private string getIPAddress()
        {
            // Returns the first address the host name resolves to, or an empty string when it
            // resolves to none.
            IPAddress[] ipaddrs = Dns.GetHostByName(Dns.GetHostName()).AddressList;
            if (ipaddrs.Length < 1)
                return "";
            else
                return ipaddrs[0].ToString();
        }
        #endregion

        #region 获取本机动态IP地址
        private static string getDynamicIPAddress()
        {
            IPAddress[] ipaddrs = Dns.GetHostByName(Dns.GetHostName()).AddressList;
            // Takes the second resolved address, and an empty string when fewer than two exist.
            if (ipaddrs.Length < 2)
                return "";
            else
                return ipaddrs[1].ToString();
        }
        #endregion

        #region 资源释放

        public void Dispose()
        {
            // Managed cleanup runs here, and suppressing finalization stops the finalizer from
            // running Dispose(false) later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~mbtServer()
        {
            // Called with false, so the finalizer skips the managed cleanup block.
            Dispose(false);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            try
            {
                // The flag makes repeated Dispose calls do nothing after the first.
                if (_disposed)
                    return;

                if (disposing)
                {
                    // Release managed resources
                    isRun = false;
                    // These lists are static in RealTimeValueClass, so clearing them empties the
                    // point data for every user of that class, not just this server.
                    RealTimeValueClass.blClients.Clear();
                    RealTimeValueClass.blCoilStatus.Clear();
                    RealTimeValueClass.blInputStatus.Clear();
                    RealTimeValueClass.blHoldingReg.Clear();
                    RealTimeValueClass.blInputReg.Clear();
                    // serverSocket is static, so disposing one instance closes it for all
                    // instances.
                    if (serverSocket != null)
                    {
                        serverSocket.Shutdown(SocketShutdown.Both);
                        serverSocket.Close();
                    }
                    if (listener != null)
                        listener.Stop();
                    if (listenThread != null)
                        listenThread.Abort();
                    // Only the most recently started receive thread is referenced, so only that
                    // one is aborted here.
                    if (receiveThread != null)
                        receiveThread.Abort();
                }
                // Release unmanaged resources
                _disposed = true;
            }
            catch { }
        }
        #endregion
    }
}
