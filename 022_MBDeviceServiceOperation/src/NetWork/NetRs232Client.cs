/*
 * Sends request frames over a serial port and gathers the reply bytes into frames for the
 * NetComplete event. Send builds the port from a NetServer on first use, opens it, clears both
 * buffers, resets the gathered reply and writes the frame. The port's DataReceived handler appends
 * each chunk it reads to the shared Rs232Client and raises NetComplete once the gathered bytes
 * start with 0x02 and end with 0x03. Both paths hold the same lock, so one send's reset and one
 * chunk's append never interleave. Every completed frame is reported with the callback stored by
 * the latest Send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace MBDeviceService.Operation.NetWork
{
    public class NetRs232Client : IDisposable
    {
        /// <summary>
        /// Name under which every log entry from this class is written.
        /// </summary>
        private string logName = "NetRs232Client";
        private object lockNetRs232Client = new object();

        #region  
        /// <summary>
        /// A single link shared by all sends, created by the first Send. Disposing it after a
        /// failure clears its SerialPort if the port was open, and the next Send then builds a new
        /// port.
        /// </summary>
        private Rs232Client rsClient;
        #endregion

        #region 委托
        public delegate void NetRespondHandler(object sender, NetCallback netCallback,  byte[] data);
        /// <summary>
        /// Raised asynchronously with a null sender, the callback stored by the latest Send, and
        /// the complete frame bytes.
        /// </summary>
        public event NetRespondHandler NetComplete;
        #endregion

        #region 构造函数
        public NetRs232Client()
        { 
            // One scratch list reused for every log message, which is why each message clears it
            // first.
            arrayList = new System.Collections.ArrayList();
        }

        #endregion

        #region Fun
        /// <summary>
        /// Holds only the most recent Send's callback. A reply that arrives after a newer Send is
        /// reported with the newer callback.
        /// </summary>
        private NetCallback netCallbackParm;
        private System.Collections.ArrayList arrayList;
        public void Send(NetServer netServer, NetCallback netCallback, byte[] data)
        {
            try
            {
                lock (this.lockNetRs232Client)
                {
                    if (this.rsClient == null)
                    {
                        this.rsClient = new Rs232Client();
                    }
                    if (this.rsClient.SerialPort == null)
                    {
                        // NetServer's Parity and StopBits integers are cast straight to the
                        // System.IO.Ports enums, so they must hold those enums' numeric values.
                        // The handler is hooked once for each new port object.
                        this.rsClient.SerialPort = new System.IO.Ports.SerialPort(netServer.PortName, netServer.BaudRate, (Parity)netServer.Parity, netServer.DataBits, (System.IO.Ports.StopBits)netServer.StopBits);
                        this.rsClient.SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
                    }

                    if (!this.rsClient.SerialPort.IsOpen)
                    {
                        // Open throws when the port is missing or in use. The outer catch then
                        // logs the error and disposes the link.
                        this.rsClient.SerialPort.Open();
                    }
                    if (this.rsClient.SerialPort.IsOpen)
                    {
                        string PrintHexString = BitConverter.ToString(data);
                        // Any failure from here through the write is rethrown, so the outer catch
                        // logs it and releases the port.
                        try
                        {
                            // Links the callback to the shared link, so whoever handles
                            // NetComplete can reach the port.
                            netCallback.Rs232Client = rsClient;
                            netCallback.Rs232Client.SerialPort.DiscardInBuffer();
                            netCallback.Rs232Client.SerialPort.DiscardOutBuffer();
                            // DataReceived fires once at least this many bytes are waiting;
                            // SerialPort rejects values below 1.
                            // Mono's SerialPort has no threshold (NotImplementedException); the frame still goes out.
                            try { netCallback.Rs232Client.SerialPort.ReceivedBytesThreshold = netServer.RsReceivedBytesLength; } catch (NotImplementedException) { }

                            // Stored before the write, so a reply raised after the write is tied
                            // to this call's callback.
                            this.netCallbackParm = netCallback;
                            this.rsClient.Length = data.Length;
                            this.rsClient.SerialPort.DiscardInBuffer();
                            this.rsClient.SerialPort.DiscardOutBuffer(); 
                            // Clearing data drops any unfinished frame from an earlier exchange,
                            // so the next reply starts a fresh frame.
                            rsClient.resultData = null;
                            rsClient.data = null;
                            try { this.rsClient.SerialPort.ReceivedBytesThreshold = netServer.RsReceivedBytesLength; } catch (NotImplementedException) { }
                            // Writes raw bytes straight to the base stream, bypassing SerialPort's
                            // text encoding. The write completes while the lock is still held.
                            this.rsClient.SerialPort.BaseStream.Write(data, 0, data.Length); 
                        }
                        catch { throw; }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed send leaves no reply pending. The error goes to the error log, and the
                // exception message also goes to the readme log.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
                this.rsClient.Dispose();
                this.arrayList.Clear();
                this.arrayList.Add("******发异常," + ex.Message);
                Log.GetIns().WriteReadmeLog(this.arrayList, Log.LogType.System, logName);
            }
        }

        /// <summary>
        /// 测试232连接发送，使用这个方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        { 
            try
            {
                lock (this.lockNetRs232Client)
                {
                    var sp = (SerialPort)sender;
                    if (this.rsClient.SerialPort.IsOpen)
                    {
                        // 接收数据
                        byte[] buffer = new byte[sp.BytesToRead];
                        // An event that finds nothing waiting ends here without changing any
                        // state. This happens, for example, when an earlier event already read the
                        // bytes.
                        if (buffer.Length == 0)
                        {
                            return;
                        }
                        sp.Read(buffer, 0, buffer.Length);

                        // 拼接报文
                        byte[] data = new byte[buffer.Length + ((this.rsClient.data != null) ? this.rsClient.data.Length : 0)];
                        if (this.rsClient.data != null)
                        {
                            this.rsClient.data.CopyTo(data, 0);
                            buffer.CopyTo(data, this.rsClient.data.Length);
                        }
                        else
                        {
                            buffer.CopyTo(data, 0);
                        }

                        this.rsClient.data = data;
                        string PrintHexString = BitConverter.ToString(data);

                        //判断组成报文
                        if (this.rsClient.data.First<byte>() == 0x02 && this.rsClient.data.Last<byte>() == 0x03)
                        {
                            if (this.NetComplete != null)
                            {
                                this.NetComplete.BeginInvoke(null, netCallbackParm, this.rsClient.data, null, null);  //接收完成触发
                            }
                            // Reset so that the next chunk begins a new frame.
                            this.rsClient.data = null;
                        }
                        else
                        {
                            // An unfinished gathering is logged as hex on every chunk and kept for
                            // the next one. Bytes that never complete a frame stay gathered until
                            // the next Send clears them.
                            this.arrayList.Clear();
                            this.arrayList.Add("######收R错误:" + PrintHexString);
                            Log.GetIns().WriteReadmeLog(this.arrayList, Log.LogType.System, logName);
                        }
                    }
                    else
                    {
                        // The port was found closed when the event arrived, so the event is logged
                        // and the link is disposed.
                        Log.GetIns().WriteErrorLog(new Exception("ERROR  返回值是异常,可能链接中断"), Log.LogType.System, logName);
                        this.rsClient.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read or copy failure lands here. Disposing closes an open port, so the next
                // Send builds a new one.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, logName);
                this.rsClient.Dispose();
                this.arrayList.Clear();
                this.arrayList.Add("######收异常:" + ex.Message);
                Log.GetIns().WriteReadmeLog(this.arrayList, Log.LogType.System, logName);
            }
        }

        #region 关闭对象
        /// <summary>
        /// Closes only the port. The Rs232Client object stays and is reused by the next Send.
        /// </summary>
        public void Dispose()
        {
            if (this.rsClient != null)
            {
                this.rsClient.Close();
            }
        }
        #endregion

        #region 析构函数
        /// <summary>
        /// Finalizer: closes the port if the object was never disposed.
        /// </summary>
        ~NetRs232Client()
        {
            Dispose();
        }
        #endregion
        #endregion

    }
}
