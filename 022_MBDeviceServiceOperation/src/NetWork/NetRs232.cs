/*
 * Wraps one serial port that is read as text lines. The constructor builds and configures the port
 * and hooks its receive handler, Open and Close switch the port on and off, and the SendData
 * overloads write raw bytes or a string while it is open. Incoming data is split at byte 13, and
 * each line goes to the DataReceived subscriber asynchronously. A flag raised by Close and cleared
 * by Open makes the receive handler ignore events while the port shuts down. Failures are
 * swallowed throughout and show only as false return values or lines that never arrive.
 */
using System;
using System.Text;
using System.IO.Ports;

namespace MBDeviceService.Operation.NetWork
{
    /// <summary>
    /// 232串口
    /// </summary>
    public class NetRs232 : System.IDisposable
    {
        #region 变量
        /// <summary>
        /// The DataReceived event is fired when Data is recieved on the serial COM port.
        /// </summary>
        public event ModbusReceiveEvent.StringDataReceivedHandler DataReceived;

        /// <summary>
        /// Serial Port object used for communication.
        /// </summary>
        private System.IO.Ports.SerialPort ComDevice;
        #endregion

        #region 构造函数
        /// <summary>
        /// Deault constructor.
        /// </summary>
        public NetRs232(string PortName, int BaudRate, Parity Parity, int DataBits, StopBits StopBits)
        {
            // Any failure here is swallowed and leaves ComDevice null. Later SendData and Open
            // calls then throw inside their own try blocks and return false, and Close does
            // nothing.
            try
            {
                ComDevice = new System.IO.Ports.SerialPort(PortName, BaudRate, Parity, DataBits, StopBits);
                ComDevice.PortName = PortName;
                ComDevice.BaudRate = BaudRate;
                ComDevice.Parity = Parity;
                ComDevice.DataBits = DataBits;
                // The 10 ms ReadTimeout bounds each ReadLine in Com_DataReceived. A line whose
                // terminator has not arrived in that time throws TimeoutException, and the
                // handler's catch absorbs it.
                ComDevice.ReadTimeout = 10;
                // ReadLine returns text up to, but not including, the single byte 13 set here.
                // That byte therefore ends every line passed to DataReceived.
                ComDevice.NewLine = Encoding.ASCII.GetString(new byte[]{13});
                // Hooked once per port, so events can fire as soon as Open succeeds. SerialPort
                // raises them on a secondary thread, not the caller's.
                ComDevice.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(Com_DataReceived);
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        #region 发送
        /// <summary>
        /// 收到数据开始时的状态
        /// </summary>
        private bool m_IsReceiving = false;
        /// <summary>
        /// 是否正在关闭串口
        /// </summary>
        private bool m_IsTryToClosePort = false;
        /// <summary>
        /// 发送二
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>   
        public bool SendData(byte[] data)
        {
            // The outer try catches failures while reading IsOpen, such as a null ComDevice. The
            // inner try catches write failures such as a write timeout or a port closed mid-write.
            // Both report false.
            try
            {
                if (ComDevice.IsOpen == true)
                {
                    try
                    {
                        // Writes the whole array synchronously. An empty array writes nothing and
                        // still returns true.
                        ComDevice.Write(data, 0, data.Length);
                        return true;
                    }
                    catch (System.Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 发送一
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SendData(string data)
        {
            try
            {
                if (ComDevice.IsOpen == true)
                {
                    try
                    {
                        // The string is encoded with the port's Encoding, which is ASCII by
                        // default for SerialPort. No line terminator is added, because this calls
                        // Write and not WriteLine.
                        ComDevice.Write(data);
                        return true;
                    }
                    catch (System.Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Data recived on the comm port handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Com_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // Close raises this flag before shutting the port, so events still queued while
            // closing return here without reading.
            if (m_IsTryToClosePort == true)
            {
                return;
            }
            m_IsReceiving = true;
            try
            {
                SerialPort sp = (SerialPort)sender;

                // With no subscriber, nothing is read. The bytes stay in the port's input buffer
                // until a later event that has a subscriber reads them.
                if (DataReceived != null)
                {
                    // ReadLine blocks until byte 13 arrives or ReadTimeout expires. A timeout
                    // jumps to the catch and skips any remaining lines for this event.
                    string OriginalString = sp.ReadLine();
                    // BeginInvoke queues the subscriber call on a pool thread, so this handler
                    // does not wait for it. Lines from one event can therefore reach the
                    // subscriber in any order.
                    DataReceived.BeginInvoke(this, OriginalString, null, null);
                    // One event may follow several readings, so every line already waiting is read.
                    while (sp.BytesToRead > 0)
                        DataReceived.BeginInvoke(this, sp.ReadLine(), null, null);
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Cleared in finally, so it drops back to false on every exit path, including a
                // read timeout.
                m_IsReceiving = false;
            }
        }
        #endregion

        #region 打开/关闭串口
        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            try
            {
                // Cleared before opening, so a port reopened after Close delivers lines again.
                m_IsTryToClosePort = false;
                if (ComDevice.IsOpen == false)
                {
                    ComDevice.Open();
                }
                // Returns true both when the port was already open and when it opened now. Returns
                // false only when Open throws, for example because the port name is unknown or the
                // port is held elsewhere.
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        #region Close
        /// <summary>
        /// Close port.
        /// </summary>
        public void Close()
        {
            try
            {
                // Raised before the port closes, so Com_DataReceived stops reading a port that is
                // going away. It stays raised until the next Open.
                m_IsTryToClosePort = true;
                if (ComDevice.IsOpen)
                {
                    ComDevice.Close();
                }
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Dispose and the finalizer both lead to Close, which checks IsOpen first. Repeated calls
        /// therefore skip an already-closed port.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
        #endregion

        #region 析构函数
        /// <summary>
        /// Deconstructor.
        /// </summary> 
        ~NetRs232()
        {
            // Runs Close when the object is collected without having been disposed.
            Close();
        }
        #endregion
        #endregion
    }
}
