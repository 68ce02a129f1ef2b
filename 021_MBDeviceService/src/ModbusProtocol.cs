/*
 * Builds Modbus request frames as hex strings, sends them to a device over TCP and turns the
 * replies into completion events. Each public request method sets the target IP and port on the
 * shared netServer, creates a fresh NetCallback holding the station, command code, start point and
 * count, and turns the request into bytes through Mtd (ReadMettlerData builds its bytes by hand).
 * It then sends the bytes through the single NetTCPClient and starts a five-second timeout.
 * Replies arrive in netTCPClient_NetComplete, which stops the timer and branches on the callback's
 * command code. Each branch decodes the reply and, when someone is subscribed, raises the matching
 * event on the thread pool with the connection name and a point-to-value dictionary. If no reply
 * comes, the timer handler logs a timeout and disposes the client; SiemensModbusProtocol changes
 * point mapping and read decoding through two virtual hooks.
 */
using MBDeviceService.Operation.NetWork;
using MBDeviceService.Operation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;

namespace MBDeviceService
{
    /// <summary>
    /// Instances keep state between a request and its reply: netServer holds the last target and
    /// netCallback the last request's parameters, and the next request overwrites both.
    /// </summary>
    public class ModbusProtocol_2
    {
        /// <summary>
        /// Source name passed to every log call of this class and of its subclass.
        /// </summary>
        private string logName = "ModbusProtocol";

        /// <summary>
        /// Reusable list of log lines for the timeout handler; it is cleared before each entry is
        /// added, so each log call carries a single line.
        /// </summary>
        private ArrayList arrLog;

        /// <summary>
        /// 设备超时计时器
        /// </summary>
        private System.Timers.Timer OperationTimerTimeout;

        /// <summary>
        /// TCPIP连接对象
        /// </summary>
        private NetTCPClient netTCPClient;

        /// <summary>
        /// Modbus协议数据对象
        /// </summary>
        private NetServer netServer;

        /// <summary>
        /// Modbus协议回调对象
        /// </summary>
        private NetCallback netCallback;

        #region 事件消息定义，锁定线程

        /// <summary>
        /// After the constructor runs, all six lock fields refer to this one object, so locking any
        /// of them also excludes the others.
        /// </summary>
        private object lockReadSeries = new object();

        private object lockWriteSeries = new object();

        private object lockWriteMixed = new object();

        private object lockLoopBack = new object();

        private object lockCustomFunCode = new object();

        private object lockReadMettlerData = new object();

        /// <summary>
        /// 读取数据完成
        /// </summary>
        public event ModbusReceiveEvent.MDRespondHandler ReadSeriesDataComplete;

        /// <summary>
        /// 写入数据完成
        /// </summary>
        public event ModbusReceiveEvent.MDRespondHandler WriteSeriesDataComplete;

        /// <summary>
        /// 写入数据完成
        /// </summary>
        public event ModbusReceiveEvent.MDRespondHandler WriteMixedDataComplete;

        /// <summary>
        /// 自检数据完成
        /// </summary>
        public event ModbusReceiveEvent.MDRespondHandler LoopBackComplete;

        /// <summary>
        /// 自定义命令数据完成
        /// </summary>
        private event ModbusReceiveEvent.MDRespondHandler CustomFunCodeComplete;

        /// <summary>
        /// 梅特勒读取数据完成
        /// </summary>
        public event ModbusReceiveEvent.MDRespondHandler ReadMettlerDataComplete;
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化 Modbus协议
        /// </summary>
        public ModbusProtocol_2()
        {
            // Any exception during setup is written to the PLC error log and is not rethrown, so
            // the constructor itself never throws.
            try
            {
                arrLog = new ArrayList();

                //初始化协议对象
                this.netServer = new NetServer();

                //初始化协议回调对象
                this.netCallback = new NetCallback();

                // All operations share one lock, as they share netServer and netCallback.
                lockWriteSeries = lockWriteMixed = lockLoopBack = lockCustomFunCode = lockReadMettlerData = lockReadSeries;

                //初始化TCPIP连接对象
                this.netTCPClient = new NetTCPClient();
                this.netTCPClient.Dispose();
                // Every reply the client delivers, for any request, arrives in
                // netTCPClient_NetComplete, which dispatches on the callback that was passed to
                // Send.
                this.netTCPClient.NetComplete += netTCPClient_NetComplete;

                #region 超时批量设备连接倒计时
                // The timer starts disabled. Each request method starts it in its finally block,
                // even after a failure, and the reply handler or the Elapsed handler stops it.
                this.OperationTimerTimeout = new System.Timers.Timer();
                this.OperationTimerTimeout.Enabled = false;
                // Five seconds (5 * 1000 ms) is how long a reply may take before the Elapsed
                // handler logs a timeout and disposes the client.
                this.OperationTimerTimeout.Interval = 5 * 1000;
                this.OperationTimerTimeout.Elapsed += new ElapsedEventHandler(OperationTimerTimeout_Elapsed);
                #endregion
            }
            catch (Exception ex)
            {
                //写错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC, logName);
            }
        }
        #endregion

        #region Read Data
        /// <summary>
        /// 读取数据
        /// </summary>
        public void ReadSeriesData(string IP, int Port, string StationNo, CommandCode CommandCode, string StartPoint, int Length)
        {
            // Reads a run of coils, discrete inputs or registers starting at StartPoint. The
            // values come back later through ReadSeriesDataComplete, not from this method.
            try
            {
                // The operations share one lock, and each request takes a callback of its own, so
                // a later request cannot change how an earlier reply is decoded.
                lock (lockReadSeries)
                {
                    this.netCallback = new NetCallback();
                    // The target is stored on the shared netServer and stays set until the next
                    // request overwrites it.
                    this.netServer.RemoteIP = IP;
                    this.netServer.RemotePort = Port;
                    this.netCallback.StationNo = StationNo;
                    this.netCallback.CommandCode = CommandCode;
                    this.netCallback.StartPoint = StartPoint;
                    this.netCallback.Length = Length;


                    string strRequestPDU = string.Empty;
                    byte[] requestPDU = null;

                    Mtd Modbus = new Mtd();
                    // GetModBusPoint may map the point name, as SiemensModbusProtocol does.
                    // Characters 1 to 4 of the result are used as the decimal address, so the
                    // result needs at least five characters; otherwise Substring throws and the
                    // request is only logged.
                    strRequestPDU = GetModBusPoint(StartPoint);
                    strRequestPDU = strRequestPDU.Substring(1, 4);

                    switch (CommandCode)
                    {
                        case CommandCode.ReadBool:
                            // TransFlag is the command code in two hex digits padded with zeros to
                            // four, so a code value of 3 gives "03" and then "0300". StationFlag
                            // is the decimal station number in two hex digits, so "17" gives "11".
                            Modbus.TransFlag = ((int)CommandCode.ReadBool).ToString("X2").PadRight(4, '0');
                            Modbus.StationFlag = int.Parse(StationNo).ToString("X2");
                            Modbus.FunctionCode = ((int)CommandCode.ReadBool).ToString("X2");
                            break;

                        case CommandCode.ReadBoolInput:
                            Modbus.TransFlag = ((int)CommandCode.ReadBoolInput).ToString("X2").PadRight(4, '0');
                            Modbus.StationFlag = int.Parse(StationNo).ToString("X2");
                            Modbus.FunctionCode = ((int)CommandCode.ReadBoolInput).ToString("X2");
                            break;

                        case CommandCode.ReadInt16:
                            // The prefix test uses the caller's StartPoint, not the mapped point,
                            // and needs it to be at least two characters long.
                            if (StartPoint.Substring(0, 2) == "MW")
                            {
                            }
                            else if (StartPoint.Substring(0, 2) == "MD" || StartPoint.Substring(0, 2) == "MR")
                            {
                                // Each MD or MR value spans two 16-bit registers, so the count is
                                // doubled. The callback's Length is updated as well, so the
                                // decoder expects 6 registers for a Length of 3.
                                Length = Length * 2;
                                netCallback.Length = Length;
                            }

                            Modbus.TransFlag = ((int)CommandCode.ReadInt16).ToString("X2").PadRight(4, '0');
                            Modbus.StationFlag = int.Parse(StationNo).ToString("X2");
                            Modbus.FunctionCode = ((int)CommandCode.ReadInt16).ToString("X2");
                            break;
                    }

                    // The four decimal digits become a four-digit hex address and the hex count
                    // follows, so "0010" with Length 2 gives "000A0002".
                    strRequestPDU = int.Parse(strRequestPDU).ToString("X4");
                    strRequestPDU += Length.ToString("X4");
                    requestPDU = Modbus.GetRequestPDU(strRequestPDU);

                    // If Mtd returns null or no bytes, nothing is sent.
                    if (requestPDU != null && requestPDU.Length > 0)
                    {
                        this.netTCPClient.Send(this.netServer, this.netCallback, requestPDU);
                    }
                }
            }
            catch (Exception ex)
            {
                //写错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC, logName);
            }
            finally
            {
                // The timer is started in finally, so a failed build or send still ends in the
                // timeout handler, which disposes the client.
                this.OperationTimerTimeout.Start();
            }
        }
        #endregion

        #region Write Data
        /// <summary>
        /// 写入数据
        /// </summary>
        public void WriteSeriesData(string IP, int Port, string StationNo, CommandCode CommandCode, string StartPoint, string[] StrValue)
        {
            // Writes StrValue to consecutive coils (FoceCoil) or registers (WirteInt16) starting
            // at StartPoint. WriteSeriesDataComplete reports the outcome once the reply arrives.
            try
            {
                lock (lockWriteSeries)
                {
                    this.netCallback = new NetCallback();
                    this.netServer.RemoteIP = IP;
                    this.netServer.RemotePort = Port;
                    this.netCallback.StationNo = StationNo;
                    this.netCallback.CommandCode = CommandCode;
                    this.netCallback.StartPoint = StartPoint;
                    // Length starts as the number of values. For MD and MR it is doubled below, so
                    // the reply check uses the register count.
                    this.netCallback.Length = StrValue.Length;


                    string strValue = "";
                    string strRequestPDU = string.Empty;
                    byte[] requestPDU = null;

                    Mtd Modbus = new Mtd();
                    strRequestPDU = GetModBusPoint(StartPoint);
                    strRequestPDU = strRequestPDU.Substring(1, 4);

                    switch (CommandCode)
                    {
                        #region FoceCoil
                        case CommandCode.FoceCoil:
                            Modbus.TransFlag = ((int)CommandCode.FoceCoil).ToString("X2").PadRight(4, '0');
                            Modbus.StationFlag = int.Parse(StationNo).ToString("X2");
                            Modbus.FunctionCode = ((int)CommandCode.FoceCoil).ToString("X2");

                            // Each entry that is exactly "1" becomes a 1 bit and anything else a
                            // 0, so {"1","0","true"} gives "100". FunctionHelper then turns the
                            // bit string into hex.
                            strValue = string.Join("", StrValue.Select(n => n == "1" ? "1" : "0"));
                            strValue = FunctionHelper.GetIns().Convert2To16ForModbusStatus(strValue);

                            strRequestPDU = int.Parse(strRequestPDU).ToString("X4");
                            // The count sent is the number of coils, not the number of data bytes,
                            // and the converted bit data follows it directly.
                            strRequestPDU += StrValue.Length.ToString("X4");
                            strRequestPDU += strValue;
                            break;
                        #endregion

                        #region WriteInt16S
                        case CommandCode.WirteInt16:
                            Modbus.TransFlag = ((int)CommandCode.WirteInt16).ToString("X2").PadRight(4, '0');
                            Modbus.StationFlag = int.Parse(StationNo).ToString("X2");
                            Modbus.FunctionCode = ((int)CommandCode.WirteInt16).ToString("X2");
                            int writecount;
                            // The prefix of the caller's StartPoint sets the value width: MW
                            // writes one register per value, while MD and MR write two.
                            if (StartPoint.Substring(0, 2) == "MW")
                            {
                                strValue = "";
                                StringBuilder sb = new StringBuilder();
                                writecount = 0;
                                foreach (string val in StrValue)
                                {
                                    writecount++;
                                    // Convert.ToInt16 throws for values outside -32768 to 32767.
                                    // The catch block then logs the error and nothing is sent.
                                    sb.Append(FunctionHelper.GetIns().Convert10To16(Convert.ToInt16(val), 4, true));
                                }
                                // The byte count goes in front of the data: 2 bytes per 16-bit
                                // value, so 3 values give "06".
                                sb.Insert(0, string.Format("{0:X2}", writecount * 2));
                                strValue = sb.ToString();
                                // The request reads address, register count, byte count and data.
                                // Address 10 with two values gives "000A", "0002" and "04",
                                // followed by the two converted values.
                                strRequestPDU = int.Parse(strRequestPDU).ToString("X4");
                                strRequestPDU += StrValue.Length.ToString("X4");
                                strRequestPDU += strValue;
                            }
                            else if (StartPoint.Substring(0, 2) == "MD" || StartPoint.Substring(0, 2) == "MR")
                            {
                                // The callback length is doubled to match the register count sent
                                // below, so two MD values give 4 registers.
                                netCallback.Length = netCallback.Length * 2;
                                strValue = "";
                                StringBuilder sb = new StringBuilder();
                                writecount = 0;
                                if (StartPoint.Substring(0, 2) == "MD")
                                {
                                    foreach (string val in StrValue)
                                    {
                                        writecount++;
                                        // MD values are parsed as 32-bit integers and converted
                                        // with a width argument of 8, so each one fills two
                                        // registers.
                                        sb.Append(FunctionHelper.GetIns().Convert10To16(Convert.ToInt32(val), 8, true));
                                    }
                                }
                                else if (StartPoint.Substring(0, 2) == "MR")
                                {
                                    foreach (string val in StrValue)
                                    {
                                        writecount++;
                                        // MR values are parsed as decimal and narrowed to float
                                        // before FunctionHelper converts them, so any digits
                                        // beyond float precision are lost.
                                        sb.Append(FunctionHelper.GetIns().FloatToIntString((float)Convert.ToDecimal(val)));
                                    }
                                }
                                // Here there are four bytes per value, so three values give a byte
                                // count of "0C" and a register count of "0006".
                                sb.Insert(0,string.Format("{0:X2}", writecount * 4));
                                strValue = sb.ToString();
                                strRequestPDU = int.Parse(strRequestPDU).ToString("X4");
                                strRequestPDU += (StrValue.Length * 2).ToString("X4");
                                strRequestPDU += strValue;
                            }
                            break;
                        #endregion
                    }

                    requestPDU = Modbus.GetRequestPDU(strRequestPDU);

                    if (requestPDU != null && requestPDU.Length > 0)
                    {
                        this.netTCPClient.Send(this.netServer, this.netCallback, requestPDU);
                    }
                }
            }
            catch (Exception ex)
            {
                //写错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC, logName);
            }
            finally
            {
                this.OperationTimerTimeout.Start();
            }
        }
        #endregion

        #region WriteMixedData
        /// <summary>
        /// 写入数据
        /// </summary>
        public void WriteMixedData(string IP, int Port, string StationNo, CommandCode CommandCode, string[,] strPointValue)
        {
            // Writes one coil per row of strPointValue, with the point name in column 0 and the
            // value in column 1. Each row is sent as a separate request, and only the last request
            // is tied to the callback that raises WriteMixedDataComplete.
            try
            {
                lock (lockWriteMixed)
                {
                    this.netCallback = new NetCallback();
                    this.netServer.RemoteIP = IP;
                    this.netServer.RemotePort = Port;
                    this.netCallback.StationNo = StationNo;
                    this.netCallback.CommandCode = CommandCode;
                    // The callback records only the first row's point, and the reply handler
                    // reports its result under that name.
                    this.netCallback.StartPoint = strPointValue[0, 0];
                    this.netCallback.Length = strPointValue.GetLength(1);


                    string strValue = string.Empty;
                    string strRequestPDU = string.Empty;
                    byte[] requestPDU = null;

                    Mtd Modbus = new Mtd();

                    switch (CommandCode)
                    {
                        #region WriteMixed
                        case CommandCode.WriteMixed:

                            // An array with no rows sends nothing, but the finally block still
                            // starts the timeout.
                            int PointCount = strPointValue.GetLength(0);
                            for (int i = 0; i < PointCount; i++)
                            {
                                Modbus = new Mtd();
                                Modbus.TransFlag = ((int)CommandCode.WriteMixed).ToString("X2").PadRight(4, '0');
                                Modbus.StationFlag = int.Parse(StationNo).ToString("X2");
                                Modbus.FunctionCode = ((int)CommandCode.WriteMixed).ToString("X2");

                                strValue = string.Empty;

                                strValue = GetModBusPoint(strPointValue[i, 0]);
                                strValue = strValue.Substring(1, 4);
                                // The address is converted as in ReadSeriesData: four decimal
                                // digits become four hex digits.
                                strValue = int.Parse(strValue).ToString("X4");
                                // Only the exact text "1" writes FF00, which Modbus single-coil
                                // writes use for on. Every other value, including "01" or "true",
                                // writes 0000.
                                strValue += strPointValue[i, 1].ToString() == "1" ? "FF00" : "0000";

                                requestPDU = null;
                                requestPDU = Modbus.GetRequestPDU(strValue);

                                if (requestPDU != null && requestPDU.Length > 0)
                                {
                                    // Earlier rows are sent with a null callback; only the last
                                    // row carries this request's NetCallback.
                                    if (i == (PointCount - 1))
                                        this.netTCPClient.Send(this.netServer, this.netCallback, requestPDU);
                                    else
                                        this.netTCPClient.Send(this.netServer, null, requestPDU);
                                    // The 50 ms pause follows every send while the shared lock is
                                    // held, so ten rows keep other requests and reply handling
                                    // waiting at least half a second.
                                    Thread.Sleep(50);
                                }
                            }

                            break;
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                //写错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC, logName);
            }
            finally
            {
                this.OperationTimerTimeout.Start();
            }
        }
        #endregion

        #region LoopBack
        /// <summary>
        /// 自检
        /// </summary>
        /// <param name="IP">ip地址</param>
        /// <param name="Port">端口号</param>
        /// <param name="StationNo">从站号</param>
        public void LoopBack(string IP, int Port, string StationNo,string StartPoint)
        {
            // Checks a device by reading one coil at StartPoint. Success is reported through
            // LoopBackComplete as "1" for that point, and an exception while building or sending
            // reports "ERROR".
            try
            {
                lock (lockLoopBack)
                {
                    this.netCallback = new NetCallback();
                    this.netServer.RemoteIP = IP;
                    this.netServer.RemotePort = Port;
                    this.netCallback.StationNo = StationNo;
                    // The callback is marked LoopBack while the frame below uses ReadBool's codes,
                    // so the reply goes to the LoopBack branch instead of being decoded as a read.
                    this.netCallback.CommandCode = CommandCode.LoopBack;
                    this.netCallback.StartPoint = StartPoint;
                    this.netCallback.Length = 1;

                    string strValue = string.Empty;
                    string strRequestPDU = string.Empty;
                    byte[] requestPDU = null;

                    Mtd Modbus = new Mtd();

                    strRequestPDU = GetModBusPoint(StartPoint);
                    strRequestPDU = strRequestPDU.Substring(1, 4);

                    Modbus.TransFlag = ((int)CommandCode.ReadBool).ToString("X2").PadRight(4, '0');
                    Modbus.StationFlag = int.Parse(StationNo).ToString("X2");
                    Modbus.FunctionCode = ((int)CommandCode.ReadBool).ToString("X2");

                    strRequestPDU = int.Parse(strRequestPDU).ToString("X4");
                    // The count is fixed at one coil, which formats as "0001".
                    strRequestPDU += 1.ToString("X4");
                    requestPDU = Modbus.GetRequestPDU(strRequestPDU);

                    if (requestPDU != null && requestPDU.Length > 0)
                    {
                        this.netTCPClient.Send(this.netServer, this.netCallback, requestPDU);
                    }
                }
            }
            catch (Exception ex)
            {
                //返回自检闪烁异常
                if (this.LoopBackComplete != null)
                {
                    // On failure, each subscriber is invoked asynchronously with "ERROR" in place
                    // of a connection name and an empty dictionary.
                    Dictionary<string,string> kSuccess = new Dictionary<string, string>();
                    foreach (ModbusReceiveEvent.MDRespondHandler single in this.LoopBackComplete.GetInvocationList())
                        single.BeginInvoke("ERROR", kSuccess, null, null);
                }

                //写错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC, logName);
            }
            finally
            {
                this.OperationTimerTimeout.Start();
            }
        }
        #endregion

        #region Custom Function Code
        /// <summary>
        /// 自定义功能码
        /// </summary>
        /// <param name="IP">ip地址</param>
        /// <param name="Port">端口号</param>
        /// <param name="StationNo">从站号</param>
        public void TxCustomFunCode(string IP, int Port, string StationNo, CommandCode CommandCode,string StartPoint="01", int Length=1)
        {
            // StartPoint is parsed here as a decimal number directly, without GetModBusPoint. The
            // defaults "01" and Length 1 therefore give "0001" for the address and "0001" for the
            // count.
            try
            {
                lock (lockCustomFunCode)
                {
                    this.netCallback = new NetCallback();
                    this.netServer.RemoteIP = IP;
                    this.netServer.RemotePort = Port;
                    this.netCallback.StationNo = StationNo;
                    this.netCallback.CommandCode = CommandCode;
                    this.netCallback.StartPoint = StartPoint;
                    // The callback length stays 1 whatever Length is passed.
                    this.netCallback.Length = 1;

                    string strRequestPDU = string.Empty;
                    byte[] requestPDU = null;

                    switch (CommandCode)
                    {
                        // Only CustomFunctionCode builds a frame. Any other code leaves requestPDU
                        // null, so nothing is sent, but the timeout still starts.
                        case CommandCode.CustomFunctionCode:
                            Mtd Modbus = new Mtd();
                            Modbus.TransFlag = ((int)CommandCode.CustomFunctionCode).ToString("X2").PadRight(4, '0');
                            Modbus.StationFlag = int.Parse(StationNo).ToString("X2");
                            Modbus.FunctionCode = ((int)CommandCode.CustomFunctionCode).ToString("X2");

                            strRequestPDU = int.Parse(StartPoint).ToString("X4");
                            strRequestPDU += Length.ToString("X4");
                            requestPDU = Modbus.GetRequestPDU(strRequestPDU);
                            break;
                    }

                    if (requestPDU != null && requestPDU.Length > 0)
                    {
                        this.netTCPClient.Send(this.netServer, this.netCallback, requestPDU);
                    }
                }
            }
            catch (Exception ex)
            {
                //写错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC, logName);
            }
            finally
            {
                this.OperationTimerTimeout.Start();
            }
        }
        #endregion

        #region ReadMettlerData
        /// <summary>
        /// 读取天平数据
        /// </summary>
        /// <param name="IP">ip地址</param>
        /// <param name="Port">端口号</param>
        /// <param name="StationNo">从站号</param>
        public void ReadMettlerData(string IP, int Port, string StationNo, int TransFlag)
        {
            // Builds the whole frame by hand instead of through Mtd. It is 2 bytes from TransFlag,
            // 4 fixed bytes, the station byte and 5 fixed bytes: 24 hex digits that become 12
            // bytes.
            try
            {
                lock (lockReadMettlerData)
                {
                    this.netCallback = new NetCallback();
                    this.netServer.RemoteIP = IP;
                    this.netServer.RemotePort = Port;
                    this.netCallback.StationNo = StationNo;
                    // StartPoint and Length stay at the NetCallback defaults, and the reply branch
                    // keys its result by StationNo instead.
                    this.netCallback.CommandCode = CommandCode.ReadMettlerData;

                    string commandHex = string.Empty;
                    // TransFlag is cast to short before formatting, so 5 gives "0005" and 40000
                    // wraps to -25536, which still formats as "9C40". The station number must fit
                    // two hex digits (0 to 255) for the frame to keep this layout.
                    commandHex = ((short)TransFlag).ToString(string.Format("X{0}",4)) + "00000006" + int.Parse(StationNo).ToString("X2") + "03000B0002";
                    byte[] requestPDU = new byte[commandHex.Length / 2];
                    // Each pair of hex digits is parsed as one byte, in order.
                    for (int i = 0; i < requestPDU.Length; i++)
                        requestPDU[i] = Convert.ToByte(commandHex.Substring(i * 2, 2).Trim(), 16);

                    if (requestPDU != null && requestPDU.Length > 0)
                    {
                        this.netTCPClient.Send(this.netServer, this.netCallback, requestPDU);
                    }
                }
            }
            catch (Exception ex)
            {
                //写错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC, logName);
            }
            finally
            {
                this.OperationTimerTimeout.Start();
            }
        }
        #endregion

        #region NetTCPClient_NetComplete
        /// <summary>
        /// Runs for each reply the client delivers. The netCallback parameter is the one given to
        /// Send and hides the field, so decoding uses the values recorded when that request was
        /// built.
        /// </summary>
        void netTCPClient_NetComplete(object sender, NetCallback netCallback, byte[] data)
        {
            try
            {
                // Stopping the timer first keeps a reply that arrives within five seconds from
                // being followed by the timeout handler's dispose.
                this.OperationTimerTimeout.Stop();
                // An empty reply skips decoding and raises no event, but the client is still
                // disposed below.
                if (data.Length > 0)
                {
                    // The connection's name is what each completion event receives as its first
                    // argument.
                    string strConnectName = netCallback.TcpClient.Name;

                    // Several case labels share one branch: ReadBool, ReadBoolInput and ReadInt16
                    // fall into the read branch, and FoceCoil falls into the WirteInt16 branch
                    // below.
                    switch (netCallback.CommandCode)
                    {
                        #region 系列值
                        case CommandCode.ReadBool:

                            #region Response
                            //    TransFlag = "0B";
                            //    ProtocolFlag = "A0";
                            //    MessegeLength = "0015";
                            //    StationFlag = "01";
                            //    FunctionCode = "01";
                            //    DataBytes = "01";
                            //    Values = "07";
                            //    CRC = "CF9E";
                            #endregion

                        case CommandCode.ReadBoolInput:

                            #region Response
                            //    TransFlag = "02";
                            //    ProtocolFlag = "A0";
                            //    MessegeLength = "0015";
                            //    StationFlag = "01";
                            //    FunctionCode = "02";
                            //    DataBytes = "01";
                            //    Values = "07";
                            //    CRC = "CF9E";
                            #endregion

                        case CommandCode.ReadInt16:

                            #region Response
                            //    TransFlag = "0D";
                            //    ProtocolFlag = "A0";
                            //    MessegeLength = "0017";
                            //    StationFlag = "01";
                            //    FunctionCode = "03";
                            //    DataBytes = "02";
                            //    Values = "3039";
                            //    CRC = "CF9E";
                            #endregion

                            lock (lockReadSeries)
                            {
                                // The reply is decoded only when someone is subscribed; each
                                // subscriber runs on the thread pool through its own BeginInvoke.
                                if (ReadSeriesDataComplete != null)
                                {
                                    // The dictionary comes from the virtual GetSeriesPointValue,
                                    // so SiemensModbusProtocol can decode differently. The same
                                    // dictionary instance is handed to every subscriber.
                                    Dictionary<string, string> strPointValue = GetSeriesPointValue(data, netCallback.CommandCode, netCallback.StartPoint, netCallback.Length);
                                    foreach (ModbusReceiveEvent.MDRespondHandler single in ReadSeriesDataComplete.GetInvocationList())
                                        single.BeginInvoke(strConnectName, strPointValue, null, null);
                                }
                            }
                            break;
                        #endregion

                        #region 强置线圈
                        case CommandCode.FoceCoil:

                            #region Response
                            //    TransFlag = "0F";
                            //    ProtocolFlag = "A0";
                            //    MessegeLength = "0017";
                            //    StationFlag = "01";
                            //    FunctionCode = "05";
                            //    StartingAddressHi = "00";
                            //    StartingAddressLo = "14";
                            //    ForceDataHigh = "FF";
                            //    ForceDataLow = "00";
                            //    CRC = "CE55";
                            #endregion 
                        #endregion

                        #region 写入Int16
                        case CommandCode.WirteInt16:
                            #endregion

                            // FoceCoil and WirteInt16 replies both land here. The address and
                            // count are rebuilt as in the request, with Length already doubled for
                            // MD and MR, and passed to Mtd together with the reply bytes.
                            lock (lockWriteSeries)
                            {
                                if (WriteSeriesDataComplete != null)
                                {
                                    Mtd Modbus = new Mtd();
                                    string StartPoint = GetModBusPoint(netCallback.StartPoint);
                                    StartPoint = int.Parse(StartPoint.Substring(1, 4)).ToString("X4");
                                    string Length = netCallback.Length.ToString("X4");
                                    Dictionary<string, string> returnValue = new Dictionary<string, string>();
                                    // The result is keyed by the caller's point name, not by the
                                    // mapped address.
                                    returnValue.Add(netCallback.StartPoint, Modbus.GetWriteSeriesPointValue(data, netCallback.CommandCode, StartPoint, Length));
                                    foreach (ModbusReceiveEvent.MDRespondHandler single in WriteSeriesDataComplete.GetInvocationList())
                                        single.BeginInvoke(strConnectName, returnValue, null, null);
                                }
                            }
                            break;

                        #region 强置多线圈
                        case CommandCode.WriteMixed:
                        case CommandCode.WriteDataInMixed:

                            #region Response
                            //    TransFlag = "00";
                            //    ProtocolFlag = "0F";
                            //    MessegeLength = "0005";
                            //    StationFlag = "01";
                            //    FunctionCode = "0F";
                            //    StartingAddressHi = "00";
                            //    StartingAddressLo = "13";
                            //    QuantityOfOutputsHi = "00";
                            //    QuantityOfOutputsLo = "0A";
                            #endregion   

                            lock (lockWriteMixed)
                            {
                                // WriteMixed and WriteDataInMixed replies report "0" under the
                                // first row's point name, whatever the reply holds.
                                if (WriteMixedDataComplete != null)
                                {
                                    Mtd Modbus = new Mtd();
                                    string StartPoint = GetModBusPoint(netCallback.StartPoint);
                                    StartPoint = int.Parse(StartPoint.Substring(1, 4)).ToString("X4");
                                    string Length = netCallback.Length.ToString("X4");
                                    Dictionary<string, string> returnValue = new Dictionary<string, string>();
                                    returnValue.Add(netCallback.StartPoint, "0");
                                    foreach (ModbusReceiveEvent.MDRespondHandler single in WriteMixedDataComplete.GetInvocationList())
                                        single.BeginInvoke(strConnectName, returnValue, null, null);
                                }
                            }
                            break;
                        #endregion

                        #region 自检闪烁
                        case CommandCode.LoopBack:
                            #region Response
                            //    TransFlag = "0B";
                            //    ProtocolFlag = "A0";
                            //    MessegeLength = "0015";
                            //    StationFlag = "01";
                            //    FunctionCode = "01";
                            //    DataBytes = "01";
                            //    Values = "07";
                            //    CRC = "CF9E";
                            #endregion   

                            lock (lockLoopBack)
                            {
                                // Reports "1" for the point without looking at the reply bytes.
                                if (LoopBackComplete != null)
                                {
                                    Dictionary<string, string> returnValue = new Dictionary<string, string>();
                                    returnValue.Add(netCallback.StartPoint, "1");
                                    foreach (ModbusReceiveEvent.MDRespondHandler single in LoopBackComplete.GetInvocationList())
                                        single.BeginInvoke(strConnectName, returnValue, null, null);
                                }
                            }
                            break;
                        #endregion

                        #region 自定义命令
                        case CommandCode.CustomFunctionCode:
                            lock (lockCustomFunCode)
                            {
                                if (CustomFunCodeComplete != null)
                                {

                                    Dictionary<string, string> returnValue = new Dictionary<string, string>();
                                    returnValue.Add(netCallback.StartPoint, "1");
                                    CustomFunCodeComplete.BeginInvoke(strConnectName, returnValue, null, null);
                                }
                            }
                            break;
                        #endregion

                        #region 读取梅特勒值
                        case CommandCode.ReadMettlerData:

                            lock (lockReadMettlerData)
                            {
                                // The reply is decoded even when nobody is subscribed. Subscribers
                                // get the integer as text, keyed by the station number.
                                int mettler = new Mtd().GetMettlerDataValue(data);

                                if (ReadMettlerDataComplete != null)
                                {
                                    Dictionary<string, string> tempData = new Dictionary<string, string>();
                                    tempData.Add(netCallback.StationNo, mettler.ToString());

                                    foreach (ModbusReceiveEvent.MDRespondHandler single in ReadMettlerDataComplete.GetInvocationList())
                                        single.BeginInvoke(strConnectName, tempData, null, null);
                                }
                            }
                            break;
                        #endregion

                        // None, and any code without a case, raises no event.
                        case CommandCode.None:
                            break;
                    }

                }

                // Dispose is called after every handled reply, empty or not. An exception during
                // decoding jumps to the catch block and skips this call.
                this.netTCPClient.Dispose();
            }
            catch (Exception ex)
            {
                //写错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC, this.logName);
            }
        }
        #endregion

        #region GetModBusPoint
        /// <summary>
        /// 获取Modbus点位
        /// </summary>
        /// <param name="StartPoint">点位首值</param>
        protected virtual string GetModBusPoint(string StartPoint)
        {
            // The base version returns the name unchanged, so the name itself must carry decimal
            // digits in characters 1 to 4; for example, "40010" gives address 10.
            return StartPoint;
        }
        #endregion

        #region GetSeriesPointValue
        /// <summary>
        /// Base decoding hands the reply, command code, start point and length to
        /// Mtd.GetReadSeriesPointValue.
        /// </summary>
        protected virtual Dictionary<string, string> GetSeriesPointValue(byte[] recdata, CommandCode commandCode, string startPoint, int length)
        {
            return new Mtd().GetReadSeriesPointValue(recdata, commandCode, startPoint, length);
        }
        #endregion

        #region OperationTimerTimeout_Elapsed

        #region 超时计数器
        /// <summary>
        /// Runs on a timer thread when five seconds pass after a request without a reply. It stops
        /// the timer so it does not fire again, writes two timeout log entries and disposes the
        /// client.
        /// </summary>
        void OperationTimerTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                this.OperationTimerTimeout.Stop();

                arrLog.Clear();
                this.arrLog.Add("返回超时 ");
                Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.Timeout, this.logName);

                if (this.netTCPClient != null)
                {
                    arrLog.Clear();
                    this.arrLog.Add("netTCPClient.Dispose ");
                    Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.Timeout, this.logName);

                    this.netTCPClient.Dispose();
                }
            }
            catch (Exception ex)
            {
                //写错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC, this.logName);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Drops the request in progress: the timeout stops and the connection closes, so its
        /// reply is not waited for. The object stays usable for the next request.
        /// </summary>
        public void Dispose()
        {
            this.OperationTimerTimeout.Stop();
            if (this.netTCPClient != null) this.netTCPClient.Dispose();
        }
    }

    /// <summary>
    /// Overrides only the two hooks: point names go through Mtd.GetModBusPointBySiemens before the
    /// address is taken, and read replies through Mtd.GetSeriesPointValueBySiemens. Every request
    /// and reply path is inherited unchanged.
    /// </summary>
    public class SiemensModbusProtocol : ModbusProtocol_2
    {
        public SiemensModbusProtocol()
            : base() { }

        protected override string GetModBusPoint(string StartPoint)
        {
            return new Mtd().GetModBusPointBySiemens(StartPoint);
        }

        protected override Dictionary<string, string> GetSeriesPointValue(byte[] recdata, CommandCode commandCode, string startPoint, int length)
        {
            return new Mtd().GetSeriesPointValueBySiemens(recdata, commandCode, startPoint, length);
        }
    }
}
