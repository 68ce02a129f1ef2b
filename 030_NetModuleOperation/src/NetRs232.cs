/*
 * Wraps one SerialPort for line-based text exchange. The constructor configures the port with a
 * carriage return as line end, Open and Close toggle it, and the SendData overloads write bytes or
 * text. The port's DataReceived handler reads complete lines and hands each to the DataReceived
 * event asynchronously. The m_IsTryToClosePort flag is set by Close and cleared by Open, and it
 * makes the handler ignore data once a close has begun. Each method catches its own exceptions, so
 * callers learn of a failure only through a false return or an event that never comes.
 */
using NetModule.Operation.Common;
using System;
using System.IO.Ports;
using System.Text;

namespace NetModule.Operation
{
    /// <summary>
    /// Rs232串口类
    /// </summary>
    public class NetRs232 : IDisposable
    {
        SerialPort ComDevice;

        private bool m_IsReceiving = false;
        private bool m_IsTryToClosePort = false;

        /// <summary>
        /// 串口类构造
        /// </summary>
        /// <param name="PortName">连接端口</param>
        /// <param name="BaudRate">比特率</param>
        /// <param name="Parity">检测方法</param>
        /// <param name="DataBits">数据位</param>
        /// <param name="StopBits">停止位</param>
        public NetRs232(string PortName, int BaudRate, Parity Parity, int DataBits, StopBits StopBits)
        {
            // If the SerialPort constructor throws, for example on an invalid setting, the
            // exception is swallowed and ComDevice stays null. Later SendData and Open calls then
            // end in their catch blocks and return false, and Close does nothing.
            try
            {
                ComDevice = new SerialPort(PortName, BaudRate, Parity, DataBits, StopBits);
                ComDevice.PortName = PortName;
                ComDevice.BaudRate = BaudRate;
                ComDevice.Parity = Parity;
                ComDevice.DataBits = DataBits;
                // Reads give up after 10 ms, so a line whose carriage return has not arrived yet
                // makes ReadLine in the receive handler throw TimeoutException instead of blocking
                // the event thread.
                ComDevice.ReadTimeout = 10;
                // ReadLine splits on this, so a device reply must end with \r; a reply of "OK\r"
                // arrives as "OK".
                ComDevice.NewLine = "\r";
                ComDevice.DataReceived += Com_DataReceived;
            }
            catch (Exception )
            {                
            }
        }

        /// <summary>
        /// 发送字节数组
        /// </summary>
        /// <param name="data">字节数组</param>
        /// <returns></returns>
        public bool SendData(byte[] data)
        {
            try
            {
                // A closed port is reported as false rather than opened on demand, so Open must be
                // called first.
                if (ComDevice.IsOpen)
                {
                    try
                    {
                        ComDevice.Write(data, 0, data.Length);
                        return true;
                    }
                    catch (Exception  )
                    {
                        return false;
                    } 
                }
                else
                {

                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 发送字符串
        /// </summary>
        /// <param name="data">字符串</param>
        /// <returns></returns>
        public bool SendData(string data)
        {
            try
            {
                if (ComDevice.IsOpen)
                {
                    try
                    {
                        // Text is encoded with the port's Encoding, ASCII by default, and no
                        // NewLine is appended, so the caller adds any terminator itself.
                        ComDevice.Write(data);
                        return true;
                    }
                    catch (Exception  )
                    {
                        return false;
                    } 
                }
                else
                {

                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 数据包返回事件
        /// </summary>
        public event ReceiveEvent.StringDataReceivedHandler DataReceived;

        private void Com_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Events still queued when Close is called are dropped here instead of reading from a
            // port that is being closed.
            if (m_IsTryToClosePort)
            { return; }

            this.m_IsReceiving = true;
            try
            {
                SerialPort serialport = (SerialPort)sender;
                // Nothing is read while no handler is subscribed, so incoming data stays in the
                // input buffer until a later event with a subscriber reads it.
                if (DataReceived != null)
                {                
                    string OriginalString = serialport.ReadLine();
                    // BeginInvoke runs the handler on a thread-pool thread, so consecutive lines
                    // may be handled concurrently and in any order.
                    DataReceived.BeginInvoke(this, OriginalString,null,null);
                    // One event may follow several readings, so every line already waiting is read.
                    while (serialport.BytesToRead > 0)
                        DataReceived.BeginInvoke(this, serialport.ReadLine(), null, null);
                } 
            }
            catch (Exception )
            {
                   
            }
            finally
            {
                this.m_IsReceiving = false;
            }  
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            try
            {
                // The flag is cleared before opening so that data arriving right after a reopen is
                // delivered again; opening a port that is already open counts as success.
                m_IsTryToClosePort = false;
                if (!ComDevice.IsOpen)
                {
                    ComDevice.Open();
                }
                return true;
            }
            catch (Exception )
            {                
                return false;
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public void Close()
        {
            try
            {
                m_IsTryToClosePort = true;
                if (ComDevice.IsOpen)
                {
                    ComDevice.Close();
                }
            }
            catch (Exception )
            {                   
            }
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The finalizer closes the port as well, so a NetRs232 dropped without Dispose still
        /// releases the port when collected.
        /// </summary>
        ~NetRs232()
        {
            Close();
        }
    }
}
