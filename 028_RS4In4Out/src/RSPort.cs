/*
 * Wraps a SerialPort to switch or query four output channels with fixed hex command frames, and
 * turns incoming frames into on/off flags for four inputs and four outputs. The constructor only
 * configures the port, so Open must run before any write can succeed. Incoming bytes go from
 * Com_DataReceived, which buffers them as hex text and cuts a frame at each "0A", into JudgeData.
 * JudgeData updates the shared DicState dictionary and raises ChangeDataReceived with a copy of it
 * when a flag flips or a frame is not recognised.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace RS4In4Out
{
    /// <summary>
    /// Implements IDisposable only to close the port: Dispose and the finalizer both route to
    /// Close, which may run more than once because it checks for null and IsOpen before closing.
    /// </summary>
    public class RSPort : IDisposable
    {

        #region 成员变量

        /// <summary>
        /// 收发串口对象
        /// </summary>
        private SerialPort ComDevice;
        /// <summary>
        /// Holds the last reported state for each StateID key, and the constructor seeds every enum
        /// value. After construction only JudgeData writes to it, and JudgeData runs under the lock
        /// in Com_DataReceived.
        /// </summary>
        private Dictionary<StateID, bool> DicState;

        #endregion

        #region 构造函数

        /// <summary>
        /// 实例话生成RSPort对象
        /// </summary>
        /// <param name="PortName">串口名称</param>
        /// <param name="BaudRate">波特率</param>
        /// <param name="Parity">奇偶校验位</param>
        /// <param name="DataBits">数据位</param>
        /// <param name="StopBits">停止位</param>
        public RSPort(string PortName, int BaudRate, Parity Parity, int DataBits, StopBits StopBits)
        {
            // The port is configured here but not opened.
            try
            {
                //实例化生成SerialPort对象
                ComDevice = new SerialPort(PortName, BaudRate, Parity, DataBits, StopBits);
                //串口名称
                ComDevice.PortName = PortName;
                //串口波特率
                ComDevice.BaudRate = BaudRate;
                //串口奇偶校验位
                ComDevice.Parity = Parity;
                //数据位长度
                ComDevice.DataBits = DataBits;
                //超时时间
                ComDevice.ReadTimeout = 10;
                //绑定收发数据事件
                ComDevice.DataReceived += new SerialDataReceivedEventHandler(Com_DataReceived);

                // Inputs and outputs start false. Error starts true and nothing in this class
                // writes it again, so every unrecognised frame raises ChangeDataReceived.
                DicState = new Dictionary<StateID, bool>();
                DicState.Add(StateID.Input1, false);
                DicState.Add(StateID.Input2, false);
                DicState.Add(StateID.Input3, false);
                DicState.Add(StateID.Input4, false);
                DicState.Add(StateID.Output1, false);
                DicState.Add(StateID.Output2, false);
                DicState.Add(StateID.Output3, false);
                DicState.Add(StateID.Output4, false);
                DicState.Add(StateID.Error, true);

                // With Timeout.Infinite as the period, this fires RealTimeReadData only once, one
                // second after construction. The field keeps the timer referenced.
                ReadTimer = new Timer(RealTimeReadData, null, 1000, Timeout.Infinite);
            }
            catch (Exception ex)
            {
                
            }
        }

        private Timer ReadTimer;

        public bool IsOpen
        {
            get
            {
                return ComDevice.IsOpen;
            }
        }

        bool m_IsReceiving = false;
        int stateTime = 0;

        /// <summary>
        /// Accumulates received bytes as upper-case hex text, two characters per byte, across
        /// events. Complete frames are cut from the front, and a trailing partial frame waits for
        /// the next event.
        /// </summary>
        private string ReceiveData = "";

        private void RealTimeReadData(object state)
        {
        }

        /// <summary>
        /// Sends the same frame WriteData builds for OutputNo.All with OFF. The send result is
        /// dropped, and the frame is only written once the port is open.
        /// </summary>
        public void Initialize()
        {
            //所有输出口置为关闭
            SendData("3A 88 01 00 00 0D 0A");
        }

        public bool OnLine
        {
            get
            {
                return m_IsReceiving;
            }
        }

        #endregion

        #region 写数据
        /// <summary>
        /// 交由设备写数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private  bool SendData(byte[] data)
        {
            // Writes the bytes unchanged. Returns false when the port is closed or Write throws,
            // and true once Write returns.
            try
            {
                if (ComDevice.IsOpen)
                {
                    try
                    {
                        //写数据  
                        ComDevice.Write(data, 0, data.Length);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses a space-separated hex string and writes it as bytes. For example, "3A 88 01 01 FF
        /// 0D 0A" becomes {0x3A, 0x88, 0x01, 0x01, 0xFF, 0x0D, 0x0A}. Parsing finishes before
        /// Write, so a bad token returns false without writing anything.
        /// </summary>
        private bool SendData(string data)
        {
            try
            {
                if (ComDevice.IsOpen)
                {
                    try
                    {
                        string[] hexBytes = data.Split(' ');
                        byte[] bytes = new byte[hexBytes.Length];
                        for (int i = 0; i < bytes.Length; i++)
				        {
                            // Convert.ToInt32 reads the token as base 16, then Convert.ToByte
                            // throws OverflowException for values above 255, such as "1FF", and
                            // the inner catch returns false.
                            bytes[i] = Convert.ToByte(Convert.ToInt32(hexBytes[i], 16));
				        }

                        //写数据  
                        ComDevice.Write(bytes, 0, bytes.Length);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 写输出通道
        /// </summary>
        /// <param name="outputNo">输出口编号</param>
        /// <param name="channelState">输出状态</param>
        /// <returns></returns>
        public bool WriteData(OutputNo outputNo,WriteState channelState)
        {
            // The fourth byte is the channel (01 to 04, or 00 for All) and the fifth is FF for ON,
            // otherwise 00. For example, Three with OFF sends "3A 88 01 03 00 0D 0A". An OutputNo
            // value outside the cases sends nothing.
            try
            {
                if (ComDevice.IsOpen)
                {
                    try
                    {
                        switch (outputNo)
                        {
                            case OutputNo.One:
                                if (channelState == WriteState.ON)
                                {
                                    //置位输出
                                    SendData("3A 88 01 01 FF 0D 0A");
                                }
                                else
                                {
                                    //复位输出
                                    SendData("3A 88 01 01 00 0D 0A");
                                }
                                break;
                            case OutputNo.Two:
                                if (channelState == WriteState.ON)
                                {
                                    //置位输出
                                    SendData("3A 88 01 02 FF 0D 0A");
                                }
                                else
                                {
                                    //复位输出
                                    SendData("3A 88 01 02 00 0D 0A");
                                }
                                break;
                            case OutputNo.Three:
                                if (channelState == WriteState.ON)
                                {
                                    //置位输出
                                    SendData("3A 88 01 03 FF 0D 0A");
                                }
                                else
                                {
                                    //复位输出
                                    SendData("3A 88 01 03 00 0D 0A");
                                }
                                break;
                            case OutputNo.Four:
                                if (channelState == WriteState.ON)
                                {
                                    //置位输出
                                    SendData("3A 88 01 04 FF 0D 0A");
                                }
                                else
                                {
                                    //复位输出
                                    SendData("3A 88 01 04 00 0D 0A");
                                }
                                break;
                            case OutputNo.All:
                                if (channelState == WriteState.ON)
                                {
                                    //置位输出
                                    SendData("3A 88 01 00 FF 0D 0A");
                                }
                                else
                                {
                                    //复位输出
                                    SendData("3A 88 01 00 00 0D 0A");
                                }
                                break;
                            default:
                                break;
                        }
                        
                        // True means only that the port was open and nothing threw, since the
                        // SendData result is not passed on. DicState changes only when the device
                        // reports back through Com_DataReceived.
                        return true;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 读输出通道
        /// </summary>
        /// <param name="outputNo"></param>
        /// <returns></returns>
        public bool ReadData(OutputNo outputNo)
        {
            // Uses 99 as the second byte instead of 88 and has no state byte. Any reply is handled
            // later by Com_DataReceived and surfaces through ChangeDataReceived, not through this
            // return value.
            try
            {
                if (ComDevice.IsOpen)
                {
                    try
                    {
                        switch (outputNo)
                        {
                            case OutputNo.One:
                                //读取数据
                                SendData("3A 99 01 01 0D 0A");
                                break;
                            case OutputNo.Two:
                                //读取数据
                                SendData("3A 99 01 02 0D 0A");
                                break;
                            case OutputNo.Three:
                                //读取数据
                                SendData("3A 99 01 03 0D 0A");
                                break;
                            case OutputNo.Four:
                                //读取数据
                                SendData("3A 99 01 04 0D 0A");
                                break;
                            case OutputNo.All:
                                //读取数据
                                SendData("3A 99 01 00 0D 0A");
                                break;
                            default:
                                break;
                        }
                        
                        return true;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        #endregion

        #region 接收数据事件

        /// <summary>
        /// 当接收到数据的事件
        /// </summary>
        public event ReceiveEvent.DictionaryDataReceivedHandler ChangeDataReceived;

        /// <summary>
        /// Reads up to 30 bytes per notification, appends them as hex to ReceiveData, then passes
        /// each complete frame to JudgeData in arrival order. One notification may hold part of a
        /// frame or several frames, which is why the text is buffered across calls.
        /// </summary>
        private void Com_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Close sets this flag before closing the port, so notifications that arrive during
            // shutdown return here without reading.
            if (m_IsTryToClosePort)
            {
                return;
            }

            // OnLine reads true from the first received data until the port is closed.
            m_IsReceiving = true;
            stateTime = 0;
            try
            {
                // With no subscriber nothing is read, and the bytes stay in the SerialPort buffer.
                // JudgeData is called only from here and invokes ChangeDataReceived without its
                // own null check.
                if (this.ChangeDataReceived != null)
                {
                    // Locks on the current delegate instance, so overlapping notifications update
                    // ReceiveData and DicState one at a time.
                    lock (this.ChangeDataReceived)
                    {
                            StringBuilder builder = new StringBuilder();
                            SerialPort device = (SerialPort)sender;

                            //定义byte数组，30字节，未读到的部分保持0xBB
                            byte[] data = new byte[] {
                                0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB,
                                0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB,
                                0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB, 0xBB };
                            //使用read方法刷新缓存       
                            device.Read(data, 0, data.Length);
                            //转换为十六进制字符串
                            foreach (Byte b in data)
                            {
                                // Formats all 30 bytes, filler included, as two zero-padded
                                // lower-case hex digits each; for example, 0x0D becomes "0d".
                                builder.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
                            }

                            // Upper-cases the text to match JudgeData's literals and trims
                            // trailing 'B' characters to drop the filler. For example, six bytes
                            // A3 01 01 FF 0D 0A followed by 24 filler bytes give "A30101FF0D0A"
                            // plus 48 B's, which trims to "A30101FF0D0A".
                            string revcv_data = builder.ToString().ToUpper().TrimEnd('B');
                            ReceiveData += revcv_data;

                            // Each pass cuts everything up to and including the first "0A" as one
                            // frame. For example, "A30101FF0D0AA501" yields the frame
                            // "A30101FF0D0A" and leaves "A501" for a later event.
                            while (ReceiveData.Contains("0A"))
                            {
                                string frame = ReceiveData.Substring(0, ReceiveData.IndexOf("0A") + 2);
                                ReceiveData = ReceiveData.Substring(ReceiveData.IndexOf("0A") + 2);
                                JudgeData(frame);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Matches six-byte reports, where A3 frames set Output1 to Output4 and A5 frames set
        /// Input1 to Input4. In those frames the third byte is the channel and the fourth is FF for
        /// on or 00 for off. isRaise is set only when a stored flag actually flips, so repeating an
        /// unchanged state raises nothing.
        /// </summary>
        private void JudgeData(string data)
        {
            try
            {
                bool isRaise = false;
                switch (data)
                {
                    case "A30101000D0A":
                        if (DicState[StateID.Output1])
                            isRaise = true;

                        DicState[StateID.Output1] = false;
                        break;
                    case "A30101FF0D0A":
                        if (!DicState[StateID.Output1])
                            isRaise = true;

                        DicState[StateID.Output1] = true;
                        break;
                    case "A30102000D0A":
                        if (DicState[StateID.Output2])
                            isRaise = true;
                        DicState[StateID.Output2] = false;
                        break;
                    case "A30102FF0D0A":
                        if (!DicState[StateID.Output2])
                            isRaise = true;
                        DicState[StateID.Output2] = true;
                        break;
                    case "A30103000D0A":
                        if (DicState[StateID.Output3])
                            isRaise = true;
                        DicState[StateID.Output3] = false;
                        break;
                    case "A30103FF0D0A":
                        if (!DicState[StateID.Output3])
                            isRaise = true;
                        DicState[StateID.Output3] = true;
                        break;
                    case "A30104000D0A":
                        if (DicState[StateID.Output4])
                            isRaise = true;
                        DicState[StateID.Output4] = false;
                        break;
                    case "A30104FF0D0A":
                        if (!DicState[StateID.Output4])
                            isRaise = true;
                        DicState[StateID.Output4] = true;
                        break;
                    case "A50101000D0A":
                        if (DicState[StateID.Input1])
                            isRaise = true;
                        DicState[StateID.Input1] = false;
                        break;
                    case "A50101FF0D0A":
                        if (!DicState[StateID.Input1])
                            isRaise = true;
                        DicState[StateID.Input1] = true;
                        break;
                    case "A50102000D0A":
                        if (DicState[StateID.Input2])
                            isRaise = true;
                        DicState[StateID.Input2] = false;
                        break;
                    case "A50102FF0D0A":
                        if (!DicState[StateID.Input2])
                            isRaise = true;
                        DicState[StateID.Input2] = true;
                        break;
                    case "A50103000D0A":
                        if (DicState[StateID.Input3])
                            isRaise = true;
                        DicState[StateID.Input3] = false;
                        break;
                    case "A50103FF0D0A":
                        if (!DicState[StateID.Input3])
                            isRaise = true;
                        DicState[StateID.Input3] = true;
                        break;
                    case "A50104000D0A":
                        if (DicState[StateID.Input4])
                            isRaise = true;
                        DicState[StateID.Input4] = false;
                        break;
                    case "A50104FF0D0A":
                        if (!DicState[StateID.Input4])
                            isRaise = true;
                        DicState[StateID.Input4] = true;
                        break;
                    // Reaches here for any frame not listed above, including six-byte reports
                    // whose state byte is neither 00 nor FF. Frames that fail the A3 01 test below
                    // leave DicState unchanged and raise with the Error entry, which is true.
                    default:
                        // An eight-byte A3 01 frame reports all four outputs at string offsets 4,
                        // 6, 8 and 10, where FF means on and any other value off. For example,
                        // "A301FF00FF000D0A" sets Output1 and Output3 true and Output2 and Output4
                        // false.
                        if (data.Length == 16 && data.StartsWith("A301") && data.EndsWith("0D0A"))
                        {
                            if (data.Substring(4, 2) == "FF")
                            {
                                if (!DicState[StateID.Output1])
                                    isRaise = true;
                                DicState[StateID.Output1] = true;
                            }
                            else
                            {
                                if (DicState[StateID.Output1])
                                    isRaise = true;
                                DicState[StateID.Output1] = false;
                            }
                            if (data.Substring(6, 2) == "FF")
                            {
                                if (!DicState[StateID.Output2])
                                    isRaise = true;
                                DicState[StateID.Output2] = true;
                            }
                            else
                            {
                                if (DicState[StateID.Output2])
                                    isRaise = true;
                                DicState[StateID.Output2] = false;
                            }
                            if (data.Substring(8, 2) == "FF")
                            {
                                if (!DicState[StateID.Output3])
                                    isRaise = true;
                                DicState[StateID.Output3] = true;
                            }
                            else
                            {
                                if (DicState[StateID.Output3])
                                    isRaise = true;
                                DicState[StateID.Output3] = false;
                            }
                            if (data.Substring(10, 2) == "FF")
                            {
                                if (!DicState[StateID.Output4])
                                    isRaise = true;
                                DicState[StateID.Output4] = true;
                            }
                            else
                            {
                                if (DicState[StateID.Output4])
                                    isRaise = true;
                                DicState[StateID.Output4] = false;
                            }
                        }
                        else
                        {
                            //非法
                            isRaise = DicState[StateID.Error];

                            //不改变状态
                        }
                        break;
                }

                // Passes subscribers a copy, so later frames cannot change the dictionary they
                // hold. BeginInvoke returns without waiting for the handler, which frees the lock
                // at once.
                if (isRaise)
                    ChangeDataReceived.BeginInvoke(this, new Dictionary<StateID, bool>(DicState), null, null);
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region 打开关闭资源
        /// <summary>
        /// 打开设备通讯端口
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // Clears the closing flag first so notifications are processed again. Returns true
            // whether the port was already open or is opened now, and false if SerialPort.Open
            // throws.
            try
            {
                m_IsTryToClosePort = false;
                if (!ComDevice.IsOpen)
                {
                    ComDevice.Open();
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Set by Close and cleared by Open. While it is set, Com_DataReceived drops every
        /// notification.
        /// </summary>
        private bool m_IsTryToClosePort = false;

        /// <summary>
        /// 关闭设备通讯端口，释放资源
        /// </summary>
        public void Close()
        {
            // Sets both flags before closing, so a concurrent notification returns early and
            // OnLine reads false straight away.
            try
            {
                m_IsTryToClosePort = true;
                m_IsReceiving = false;
                if (ComDevice != null)
                {
                    if (ComDevice.IsOpen)
                    {
                        ComDevice.Close();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        #region IDisposable
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Close();
        }
        #endregion

        /// <summary>
        /// 析构函数
        /// </summary>
        ~RSPort()
        {
            Close();
        }

        #endregion
    }
}
