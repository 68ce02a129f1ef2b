/*
 * Sends request frames over one lazily created serial port and assembles the replies. Send builds
 * the port from NetServer settings on first use, clears its buffers and the partial reply, and
 * writes the request. The DataReceived handler appends each chunk to Rs232Client.data until the
 * data starts with 0x02 and ends with 0x03. It then raises NetComplete with the frame and the
 * latest Send's NetCallback. ReceiveCallback does the same for a BeginRead completion and also
 * requires the length to equal ReceivedBytesThreshold. Send and both receive paths hold
 * lockNetRs232Client, and most errors are logged and close the port so a later Send reopens it.
 */
using NetModule.Operation.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;

namespace NetModule.Operation
{
    /// <summary>
    /// Rs232 客户端
    /// </summary>
    public class NetRs232Client : IDisposable
    {
        /// <summary>
        /// Created on the first Send and reused for every later one. Its SerialPort, buffer and
        /// data hold the connection and the reply being assembled.
        /// </summary>
        private Rs232Client rsClient;
        /// <summary>
        /// Holds the callback of the most recent Send, which is the one replies are reported with.
        /// When two requests overlap, both replies carry the second request's callback.
        /// </summary>
        private NetCallback netCallbackParm;
        /// <summary>
        /// Scratch list for log lines, shared by all paths and cleared before each use.
        /// </summary>
        private ArrayList arrayList;
        public NetRs232Client()
        {
            arrayList = new ArrayList();
        }

        public delegate void NetRespondHandler(object sender,NetCallback netCallback, byte[] data);
        public event NetRespondHandler NetComplete;

        private string logName = "NetRs232Client";

        private object lockNetRs232Client = new object();

        public void Send(NetServer netServer, NetCallback netCallback, byte[] data)
        {
            try
            {
                lock (lockNetRs232Client)
                {
                    if (rsClient == null)
                    {
                        rsClient = new Rs232Client();
                    }

                    if (rsClient.SerialPort == null)
                    {
                        // Parity and StopBits arrive as integers and are cast to the enums, so
                        // NetServer must hold the enums' numeric values, for example 1 for
                        // StopBits.One. The handler is attached once, when the port object is
                        // created.
                        rsClient.SerialPort = new SerialPort(netServer.PortName, netServer.BaudRate, (Parity)netServer.Parity, netServer.DataBits, (StopBits)netServer.StopBits);
                        rsClient.SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived); //添加事件注册
                    }

                    if (!rsClient.SerialPort.IsOpen)
                    {
                        // The port is opened on any Send that finds it closed, which also retries
                        // a port whose earlier Open failed.
                        rsClient.SerialPort.Open();
                    }

                    if (rsClient.SerialPort.IsOpen)
                    {
                        string PrintHexString = BitConverter.ToString(data);

                        try
                        {
                            netCallback.Rs232Client = rsClient;                                                      
                            // Buffers are discarded before writing so that bytes left from an
                            // earlier reply cannot be prefixed to this one; data is reset for the
                            // same reason.
                            netCallback.Rs232Client.SerialPort.DiscardInBuffer();
                            netCallback.Rs232Client.SerialPort.DiscardOutBuffer();
                            // DataReceived fires once at least this many bytes are waiting, so
                            // matching the expected reply length avoids most partial-chunk events.
                            // A value of zero or less throws and goes to the outer catch.
                            netCallback.Rs232Client.SerialPort.ReceivedBytesThreshold = netServer.RsReceivedBytesLength;
                            netCallbackParm = netCallback;
                            rsClient.Length = data.Length;                            
                            rsClient.SerialPort.DiscardInBuffer();
                            rsClient.SerialPort.DiscardOutBuffer();
                            rsClient.resultData = null;
                            rsClient.data = null;
                            rsClient.SerialPort.ReceivedBytesThreshold = netServer.RsReceivedBytesLength;
                            // Writing to BaseStream sends the raw bytes; the reply arrives later
                            // through SerialPort_DataReceived, not as a return value here.
                            rsClient.SerialPort.BaseStream.Write(data, 0, data.Length); 
                        }
                        catch
                        {
                            throw;
                             
                        } 
                    }  
                }                  
            }
            catch (Exception e)
            {
                // Any failure, including one in Open, is logged and closes the port.
                // Rs232Client.Close only clears SerialPort when the port was open, so a port that
                // never opened is retried as it stands on the next Send.
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error ,logName);
                rsClient.Dispose();
                arrayList.Clear();
                arrayList.Add("******发异常," + e.Message);
                Log.GetIns().WriteReadmeLog(arrayList, Log.LogType.System, logName);
            } 
        }

        /// <summary>
        /// 串口数据接收
        /// </summary>
        /// <param name="sender">对象</param>
        /// <param name="e"> 数据</param>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                lock (lockNetRs232Client)
                {
                    SerialPort serialport = (SerialPort)sender;

                    if (rsClient.SerialPort.IsOpen)
                    {
                        // The event can arrive after an earlier handler has already drained the
                        // buffer, so a zero count returns without touching the partial reply.
                        byte[] BytesData = new byte[serialport.BytesToRead];
                        if (BytesData.Length == 0)
                        {
                            return;
                        }
                        serialport.Read(BytesData, 0, BytesData.Length);

                        // The new chunk is appended to what earlier events left in rsClient.data,
                        // so the reply is built up across events.
                        byte[] tempAraay = new byte[BytesData.Length + (rsClient.data != null ? rsClient.data.Length : 0)];
                        if (rsClient.data != null)
                        {
                            rsClient.data.CopyTo(tempAraay, 0);
                            BytesData.CopyTo(tempAraay, rsClient.data.Length);
                        }
                        else
                        {
                            BytesData.CopyTo(tempAraay, 0);
                        }

                        rsClient.data = tempAraay;
                        string PrintHexString = BitConverter.ToString(tempAraay);
                        // A frame is complete when its first byte is 0x02 and its last is 0x03.
                        // Example: chunks 02 41 and then 42 03 first give 02 41, which is logged
                        // as incomplete and kept. The second chunk makes 02 41 42 03, which is
                        // delivered.
                        if (rsClient.data.First().ToString("X2") == 2.ToString("X2") &&
                   rsClient.data.Last().ToString("X2") == 3.ToString("X2"))
                        {
                            if (NetComplete != null)
                            {
                                // The handler runs on a thread-pool thread with a null sender. The
                                // array it receives is not changed afterwards, since each event
                                // builds a new one.
                                NetComplete.BeginInvoke(null, netCallbackParm, rsClient.data, null, null);
                            }

                            rsClient.data = null;
                        }
                        else
                        {
                            // An incomplete buffer is kept for the next event and logged in hex. A
                            // buffer that never starts with 0x02 keeps growing until the next Send
                            // resets data.
                            arrayList.Clear();
                            arrayList.Add("######收R错误:" + PrintHexString);
                            Log.GetIns().WriteReadmeLog(arrayList, Log.LogType.System, logName); 
                        }
                    }
                    else
                    {
                        Log.GetIns().WriteErrorLog(new Exception("ERROR  返回值是异常,可能链接中断"), Log.LogType.System, logName);
                        rsClient.Dispose();
                    }
                }
                
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
                rsClient.Dispose();
                arrayList.Clear();
                arrayList.Add("######收异常:" + ex.Message);
                Log.GetIns().WriteReadmeLog(arrayList, Log.LogType.System, logName);
            } 
        }

        /// <summary>
        /// Completion callback for BaseStream.BeginRead, with the NetCallback as state. It reads
        /// into the Rs232Client buffer and either reports a full frame or starts the next read with
        /// itself as the callback.
        /// </summary>
        private void ReceiveCallback(IAsyncResult iAsyncResult)
        {
            try
            {
                lock (lockNetRs232Client)
                {
                    NetCallback netCallback = (NetCallback)iAsyncResult.AsyncState;
                    if (netCallback == null || netCallback.Rs232Client == null || netCallback.Rs232Client.SerialPort == null)
                    { return; }

                    try
                    {
                        if (netCallback.Rs232Client.SerialPort.IsOpen)
                        {
                            if (netCallback.Rs232Client.SerialPort.BaseStream != null)
                            {
                                System.Threading.Thread.Sleep(10);
                                Stream stream = netCallback.Rs232Client.SerialPort.BaseStream;
                                // EndRead returns the number of bytes read into the 1024-byte
                                // buffer, and only that many are copied and appended to
                                // rsClient.data.
                                byte[] data = new byte[stream.EndRead(iAsyncResult)];
                                Array.Copy(netCallback.Rs232Client.buffer, data, data.Length);

                                string PrintHexString = BitConverter.ToString(data);

                                byte[] tempAraay = new byte[data.Length + (rsClient.data != null ? rsClient.data.Length : 0)];
                                if (rsClient.data != null)
                                {
                                    rsClient.data.CopyTo(tempAraay, 0);
                                    data.CopyTo(tempAraay, rsClient.data.Length);
                                }
                                else
                                {
                                    data.CopyTo(tempAraay, 0);
                                }

                                rsClient.data = tempAraay;

                                // Here the frame must also be exactly ReceivedBytesThreshold bytes
                                // long. Example: with a threshold of 8, a 5-byte read starting
                                // with 0x02 re-arms the read. A following 3-byte read ending in
                                // 0x03 makes 8 bytes and completes the frame.
                                if (rsClient.data.Length == netCallback.Rs232Client.SerialPort.ReceivedBytesThreshold && rsClient.data.First().ToString("X2") == 2.ToString("X2") && rsClient.data.Last().ToString("X2") == 3.ToString("X2"))
                                {
                                    string strData = BitConverter.ToString(tempAraay);
                                    arrayList.Clear();
                                    arrayList.Add("######收R:" + strData);
                                    Log.GetIns().WriteReadmeLog(arrayList, Log.LogType.System, logName);
                                    if (NetComplete != null)
                                    {
                                        NetComplete.BeginInvoke(null, netCallback, rsClient.data, null, null);
                                    }

                                    rsClient.data = null;
                                }
                                else
                                {
                                    // The read is re-armed into rsClient.buffer with the same
                                    // NetCallback, so assembly continues until the frame condition
                                    // holds or an exception ends it.
                                    stream.BeginRead(rsClient.buffer, 0, rsClient.buffer.Length, new AsyncCallback(ReceiveCallback), netCallback);
                                }
                            }
                            else
                            {
                                Log.GetIns().WriteErrorLog(new Exception("BaseStream 数据为空"), Log.LogType.System, logName);
                            }
                        }
                        else
                        {
                            Log.GetIns().WriteErrorLog(new Exception("ERROR  返回值是异常,可能链接中断"), Log.LogType.System, logName);
                            netCallback.Rs232Client.Dispose();

                        }

                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
                        netCallback.Rs232Client.Dispose();
                        arrayList.Clear();
                        arrayList.Add("######收异常:" + ex.Message);
                        Log.GetIns().WriteReadmeLog(arrayList, Log.LogType.System, logName);
                    }
                }                
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error, logName);
                arrayList.Clear();
                arrayList.Add("######收异常:" + e.Message);
                Log.GetIns().WriteReadmeLog(arrayList, Log.LogType.System, logName);
            }
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Closes the port but keeps the Rs232Client, so a Send after Dispose builds a new
            // SerialPort and attaches the handler again.
            if (rsClient != null)
            {
                rsClient.Close();
            }
        }

        ~NetRs232Client()
        {
            Dispose();
        }
    }
}
