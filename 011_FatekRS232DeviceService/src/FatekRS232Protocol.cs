/*
 * Sends read and write commands to a PLC through a serial client and turns the replies into
 * events. Each public Read/Write method takes a lock and records the station, command code, start
 * point(s) and count in a new NetCallback. It then builds the command text (station in two hex
 * digits, the command code's decimal digits, a two-hex-digit count, then addresses and values),
 * frames it with Common.CheckSumLRC, sets the expected reply size on the NetServer and sends it.
 * netRs232Client_NetComplete receives the reply with a callback, uses its command code to pick the
 * Common decoder, and raises the matching Complete event with a point-to-value map. A command code
 * that a method does not handle sends nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MBDeviceService.Operation;
using MBDeviceService.Operation.NetWork;
using FatekRS232DeviceService.NetWork;

namespace FatekRS232DeviceService
{
    /// <summary>
    /// 命令码
    /// </summary>
    public enum CommandCode
    {
        /// <summary>
        /// 系统状态
        /// </summary>
        SystemState = 40,
        /// <summary>
        /// 运行状态
        /// </summary>
        RuningState = 41,
        /// <summary>
        /// 多点状态读取
        /// </summary>
        MultiPointStateReading = 44,
        /// <summary>
        /// 多点状态写入
        /// </summary>
        MultiPointStateWrite = 45,
        /// <summary>
        /// 多点缓存内容读取
        /// </summary>
        MultiPointBufferStateReading = 46,
        /// <summary>
        /// 多点缓存内容写入
        /// </summary>
        MultiPointBufferStateWrite = 47,
        /// <summary>
        /// 混合指令读取
        /// </summary>
        MixedReading = 48,
        /// <summary>
        /// 混合指令写入
        /// </summary>
        MixedWrite = 49,
        /// <summary>
        /// 环回测试
        /// </summary>
        LoopBack = 50
    }

    /// <summary>
    /// 指令错误码
    /// </summary>
    public enum CommandError
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 非法值
        /// </summary>
        IllegalValue = 2,
        /// <summary>
        /// 非法指令格式
        /// </summary>
        IllegalCommandFormat = 4,
        /// <summary>
        /// 不可执行
        /// </summary>
        NotRun_1 = 5,
        /// <summary>
        /// These error codes have no summary. The reply decoders pass the error character on as
        /// text and do not convert it to this enum.
        /// </summary>
        NotRun_2 = 6,
        NotRun_3 = 7,
        NotRun_4 = 9,
        /// <summary>
        /// 非法地址
        /// </summary>
        IllegalAddress = 10
    }

    /// <summary>
    /// FatekRS232协议
    /// </summary>
    public class FatekRS232Protocol
    {
        private ArrayList arrLog = new ArrayList();
        /// <summary>
        /// Serial client used for every send. Replies reach this class only through its NetComplete
        /// event, which is handled by netRs232Client_NetComplete.
        /// </summary>
        private NetRs232Client netRs232Client;
        /// <summary>
        /// Created in the constructor. Each public method takes its own NetServer parameter with
        /// the same name, which hides this field inside that method.
        /// </summary>
        private NetServer netServer;
        /// <summary>
        /// Default callback instance. Each request sends its own callback, and the reply handler reads
        /// the state from the callback it receives.
        /// </summary>
        private NetCallback netCallback;

        /// <summary>
        /// Source name passed with each logged error.
        /// </summary>
        private string logName = "FatekRS232Protocol";
        /// <summary>
        /// 构造
        /// </summary>
        public FatekRS232Protocol()
        {
            netServer = new NetServer();
            netCallback = new NetCallback();

            netRs232Client = new NetRs232Client();
            // The reply handler is attached here, before any Send. The Complete events are raised
            // only from that handler.
            netRs232Client.NetComplete += netRs232Client_NetComplete;
        }

        /// <summary>
        /// Raised with the decoded point map for replies to MultiPointStateReading and
        /// MultiPointBufferStateReading.
        /// </summary>
        public event ReceiveEvent.PLCRespondHandler ReadSeriesDataComplete;
        /// <summary>
        /// Held while a series read is framed and sent, and also while any read reply, series or
        /// mixed, is decoded and dispatched, so these do not overlap within one instance.
        /// </summary>
        object lockReadSeries = new object();
        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="netServer"></param>
        /// <param name="commandCode"></param>
        /// <param name="startPoint"></param>
        /// <param name="length"></param>
        public void ReadSeriesData(NetServer netServer, CommandCode commandCode
            , string startPoint, int length)
        {
            try
            {
                lock (lockReadSeries)
                {
                    // Each request gets a new callback. The reply handler reads StartPoint and
                    // Length from it to name and count the points.
                    NetCallback netCallback = new NetCallback();
                    netCallback.StationNo = netServer.StationNo.ToString();
                    netCallback.FatekCommandCode = (int)commandCode;
                    netCallback.StartPoint = startPoint;
                    netCallback.Length = length;

                    byte[] send;
                    switch (commandCode)
                    {
                        case CommandCode.MultiPointStateReading:
                            // The command code is concatenated as decimal text, so
                            // MultiPointStateReading goes out as "44". Station 1 reading 32 points
                            // from "X0000" gives "014420X0000". Counts above 255 produce three hex
                            // digits.
                            send = new Common().CheckSumLRC(
                                netServer.StationNo.ToString("X2")
                                + Convert.ToInt32(commandCode)
                                + length.ToString("X2")
                                + startPoint);
                            // One character per bit plus nine framing characters, for example 41
                            // for 32 points. This matches what GetSeriesPointValue decodes.
                            netServer.RsReceivedBytesLength = 9 + length;
                            netRs232Client.Send(netServer, netCallback, send);
                            break;
                        case CommandCode.MultiPointBufferStateReading:
                            send = new Common().CheckSumLRC(
                                netServer.StationNo.ToString("X2")
                                + Convert.ToInt32(commandCode)
                                + length.ToString("X2")
                                + startPoint);
                            // 6-character addresses return 4 characters per value and 7-character
                            // addresses return 8 per value.
                            netServer.RsReceivedBytesLength = 9 + length * (startPoint.Length == 7 ? 8 : 4);
                            netRs232Client.Send(netServer, netCallback, send);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DeviceService, logName);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Raised for series write acknowledgements with a one-entry map keyed by the start point.
        /// </summary>
        public event ReceiveEvent.PLCRespondHandler WriteSeriesDataComplete;
        /// <summary>
        /// Held while a series write is sent, and also while any write reply, series or mixed, is
        /// dispatched.
        /// </summary>
        object lockWriteSeries = new object();
        public void WriteSeriesData(NetServer netServer, CommandCode commandCode
            , string startPoint, string[] strValue)
        {
            bool isLock = false;
            try
            {
                // Entering with a ref flag lets the finally block release the lock only if it was
                // actually taken.
                System.Threading.Monitor.Enter(lockWriteSeries, ref isLock);
                NetCallback netCallback = new NetCallback();
                netCallback.StationNo = netServer.StationNo.ToString();
                netCallback.FatekCommandCode = (int)commandCode;
                netCallback.StartPoint = startPoint;
                // The number of values also becomes the two-hex-digit count in the command.
                netCallback.Length = strValue.Length;

                byte[] send;
                string sendValue = "";
                switch (commandCode)
                {
                    case CommandCode.MultiPointStateWrite:
                        // Every value other than exactly "1" is sent as "0", so ["1","true","0"]
                        // becomes "100".
                        sendValue = string.Join("", strValue.Select(n => n == "1" ? "1" : "0"));
                        send = new Common().CheckSumLRC(
                            netServer.StationNo.ToString("X2")
                            + Convert.ToInt32(commandCode)
                            + strValue.Length.ToString("X2")
                            + startPoint
                            + sendValue);
                        // A write reply carries no data, only nine framing and status characters.
                        netServer.RsReceivedBytesLength = 9;
                        netRs232Client.Send(netServer, netCallback, send);
                        break;
                    case CommandCode.MultiPointBufferStateWrite:
                         // Values are fixed-width: 4 characters for a 6-character start address
                         // and 8 otherwise. Longer values keep their first characters and shorter
                         // ones are left-padded with '0', so "1A" becomes "001A" and "12345"
                         // becomes "1234".
                         if(startPoint.Length == 6)
                        {
                            sendValue = string.Join("", strValue.Select(
                            n => n.Length > 4 ? n.Substring(0, 4)
                                : n.PadLeft(4, '0')));
                         }
                         else
                         {
                            sendValue = string.Join("", strValue.Select(
                            n => n.Length > 8 ? n.Substring(0, 8)
                                : n.PadLeft(8, '0')));
                         }
                      
                        send = new Common().CheckSumLRC(
                            netServer.StationNo.ToString("X2")
                            + Convert.ToInt32(commandCode)
                            + strValue.Length.ToString("X2")
                            + startPoint
                            + sendValue);
                        netServer.RsReceivedBytesLength = 9;
                        netRs232Client.Send(netServer, netCallback, send);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Communication, logName);
            }
            finally
            {
                if (isLock)
                    System.Threading.Monitor.Exit(lockWriteSeries);
            }
        }

        /// <summary>
        /// Raised with the map from GetMixedPointValue for MixedReading replies.
        /// </summary>
        public event ReceiveEvent.PLCRespondHandler ReadMixedDataComplete;
        /// <summary>
        /// Held only while a mixed read is framed and sent. Its reply is dispatched under
        /// lockReadSeries.
        /// </summary>
        object lockReadMixed = new object();
        public void ReadMixedData(NetServer netServer, CommandCode commandCode
            , string[] strPointAddress)
        {
            bool isLock = false;
            try
            {
                System.Threading.Monitor.Enter(lockReadMixed, ref isLock);
                NetCallback netCallback = new NetCallback();
                netCallback.StationNo = netServer.StationNo.ToString();
                netCallback.FatekCommandCode = (int)commandCode;
                // Addresses are stored comma-joined because GetMixedPointValue splits them on
                // commas to know each address's width.
                netCallback.StartPoint = string.Join(",", strPointAddress);
                netCallback.Length = strPointAddress.Length;

                byte[] send;
                switch (commandCode)
                {
                    case CommandCode.MixedReading:
                        // Addresses follow the count with no separators. Station 1 reading X0000
                        // and R00100 gives "014802X0000R00100".
                        send = new Common().CheckSumLRC(
                           netServer.StationNo.ToString("X2")
                           + Convert.ToInt32(commandCode)
                           + strPointAddress.Length.ToString("X2")
                           + string.Join("", strPointAddress));
                        // Bit addresses return 1 character, 6-character addresses 4 and
                        // 7-character addresses 8.
                        netServer.RsReceivedBytesLength = 9 + strPointAddress.Sum(
                            a => a.Length == 5 ? 1 : (a.Length == 7 ? 8 : 4));
                        netRs232Client.Send(netServer, netCallback, send);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Communication, logName);
            }
            finally
            {
                if (isLock)
                    System.Threading.Monitor.Exit(lockReadMixed);
            }
        }

        /// <summary>
        /// Raised for MixedWrite acknowledgements. The single map key is the comma-joined address
        /// list.
        /// </summary>
        public event ReceiveEvent.PLCRespondHandler WriteMixedDataComplete;
        /// <summary>
        /// Held only while a mixed write is sent. Its reply is dispatched under lockWriteSeries.
        /// </summary>
        object lockWriteMixed = new object();
        public void WriteMixedData(NetServer netServer, CommandCode commandCode
            , string[,] strPointValue)
        {
            bool isLock = false;
            try
            {
                System.Threading.Monitor.Enter(lockWriteMixed, ref isLock);
                NetCallback netCallback = new NetCallback();
                netCallback.StationNo = netServer.StationNo.ToString();
                // The column-0 addresses, comma-joined, become the single key of the write result
                // in the reply handler.
                netCallback.StartPoint = string.Join(",", Enumerable.Range(0, strPointValue.GetLength(0))
                    .Select(i => strPointValue[i, 0]));
                netCallback.FatekCommandCode = (int)commandCode;
                netCallback.Length = strPointValue.GetLength(0);

                byte[] send;
                string sendValue = "";
                switch (commandCode)
                {
                    case CommandCode.MixedWrite:
                        // Each row is an address in column 0 and a value in column 1, sent as the
                        // address followed by its value. A 5-character address takes one digit
                        // ("1", or else "0"), 6 takes 4 characters and 7 takes 8, cut or
                        // zero-padded as in series writes. {X0000,"1"},{R00100,"1A"} gives
                        // "X00001R00100001A". Rows with other address lengths add nothing to the
                        // payload but are still counted.
                        for (int i = 0; i < strPointValue.GetLength(0); i++)
                        {
                            if (strPointValue[i, 0].Length == 5)
                            {
                                sendValue += (strPointValue[i, 0]
                                    + (strPointValue[i, 1] == "1" ? "1" : "0"));
                            }
                            else if (strPointValue[i, 0].Length == 6)
                            {
                                sendValue += (strPointValue[i, 0]
                                    + (strPointValue[i, 1].Length > 4 ? strPointValue[i, 1].Substring(0, 4) : strPointValue[i, 1].PadLeft(4,'0')));
                            }
                            else if (strPointValue[i, 0].Length == 7)
                            {
                                sendValue += (strPointValue[i, 0]
                                    + (strPointValue[i, 1].Length > 8 ? strPointValue[i, 1].Substring(0, 8) : strPointValue[i, 1].PadLeft(8, '0')));
                            }
                        }
                        send = new Common().CheckSumLRC(
                            netServer.StationNo.ToString("X2")
                            + Convert.ToInt32(commandCode)
                            + strPointValue.GetLength(0).ToString("X2")
                            + sendValue);
                        netServer.RsReceivedBytesLength = 9;
                        netRs232Client.Send(netServer, netCallback, send);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Communication, logName);
            }
            finally
            {
                if (isLock)
                    System.Threading.Monitor.Exit(lockWriteMixed);
            }
        }
        /// <summary>
        /// PLC回复处理
        /// </summary>
        /// <param name="recdata"></param>
        private void netRs232Client_NetComplete(object sender, NetCallback netCallback, byte[] recdata)
        {
            try
            {
                // An empty reply is ignored and raises no event.
                if (recdata.Length > 0)
                {
                    //从callback里面得出点位名称
                    //根据点位内存数据和type触发对应的TYPE
                    switch (netCallback.FatekCommandCode)
                    {
                        // Each branch decodes only when its event has subscribers, so a reply with
                        // no listener is dropped undecoded.
                        case (int)CommandCode.MultiPointStateReading:
                        case (int)CommandCode.MultiPointBufferStateReading:
                            lock (lockReadSeries)
                            {
                                try
                                {
                                    if (ReadSeriesDataComplete != null)
                                    {
                                        // StartPoint and Length come from the callback sent with
                                        // the request, so the keys match the addresses that were
                                        // requested.
                                        Dictionary<string, string> pointValue = new Common().GetSeriesPointValue(recdata, (CommandCode)netCallback.FatekCommandCode, netCallback.StartPoint, netCallback.Length);
                                        // Each subscriber is started separately with BeginInvoke
                                        // and a null sender, so this handler does not wait for
                                        // them and leaves the lock once all have started. Every
                                        // subscriber receives the same dictionary instance.
                                        foreach (ReceiveEvent.PLCRespondHandler single in ReadSeriesDataComplete.GetInvocationList())
                                            single.BeginInvoke(null, pointValue, null, null);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Communication, logName);
                                }
                            }
                            break;
                        case (int)CommandCode.MixedReading:
                            // Mixed-read replies take lockReadSeries, the same lock as series
                            // reads.
                            lock (lockReadSeries)
                            {
                                try
                                {
                                    if (ReadMixedDataComplete != null)
                                    {
                                        Dictionary<string, string> pointValue
                                            = new Common().GetMixedPointValue(recdata
                                            , (CommandCode)netCallback.FatekCommandCode, netCallback.StartPoint);
                                        foreach (ReceiveEvent.PLCRespondHandler single in ReadMixedDataComplete.GetInvocationList())
                                            single.BeginInvoke(null, pointValue, null, null);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Communication, logName);
                                }
                            }
                            break;
                        case (int)CommandCode.MultiPointStateWrite:
                        case (int)CommandCode.MultiPointBufferStateWrite:
                            lock (lockWriteSeries)
                            {
                                try
                                {
                                    if (WriteSeriesDataComplete != null)
                                    {
                                        Dictionary<string, string> pointValue = new Dictionary<string, string>();
                                        // The whole result is one entry: StartPoint maps to "0",
                                        // the PLC's error character, or "100" for a reply of the
                                        // wrong length.
                                        pointValue.Add(netCallback.StartPoint, new Common().GetSeriesPointValue(recdata));

                                        foreach (ReceiveEvent.PLCRespondHandler single in WriteSeriesDataComplete.GetInvocationList())
                                            single.BeginInvoke(null, pointValue, null, null);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Communication, logName);
                                }
                            }
                            break;
                        case (int)CommandCode.MixedWrite:
                            // MixedWrite replies are dispatched under lockWriteSeries.
                            lock (lockWriteSeries)
                            {
                                try
                                {
                                    if (WriteMixedDataComplete != null)
                                    {
                                        Dictionary<string, string> pointValue = new Dictionary<string, string>();
                                        pointValue.Add(netCallback.StartPoint, new Common().GetMixedPointValue(recdata));

                                        foreach (ReceiveEvent.PLCRespondHandler single in WriteMixedDataComplete.GetInvocationList())
                                            single.BeginInvoke(null, pointValue, null, null);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Communication, logName);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-branch handlers, such as a null recdata, are logged and
                // no event is raised.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Communication, logName);
            }
        }
    }
}
