using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DeviceService.NetWork;
using Log = NetModule.Operation.Common.Log;

namespace DeviceService
{
    /// <summary>
    /// 命令码: the request a caller makes, valued by the Fatek command that carries it
    /// (44/45 discrete, 46/47 registers, 48/49 mixed, 4E loop back). Series reads and writes take
    /// the discrete or the register command from the start address, as the frame widths do.
    /// </summary>
    public enum CommandCode
    {
        ReadRegister = 0x46,
        Read = 0x48, Read01H = 0x48, ReadContinuous = 0x48, Read_SingleCoils = 0x48, UserDefDef = 0x48,
        WriteRegister = 0x47, Write_Register = 0x47, DoubleWord = 0x47, Write2 = 0x47, Download = 0x47, Response = 0x47,
        Write_SingleCoil = 0x45, WriteMultipleCoil = 0x45,
        Write = 0x49, Write02H = 0x49, Write49 = 0x49, WriteContinuous = 0x49, Write_SingleCoils = 0x49, LoadB = 0x49,
        LoopBack = 0x4E, LoopBackTest = 0x4E, PLCMonitor = 0x4E, Reply = 0x4E
    }

    /// <summary>
    /// 永宏 (Fatek) mixed read and write
    /// </summary>
    public interface FatekProtocolYH
    {
        event ReceiveEvent.PLCRespondHandler ReadMixedDataComplete;
        event ReceiveEvent.PLCRespondHandler WriteMixedDataComplete;
        void ReadMixedData(string ip, int port, string stationNo, CommandCode commandCode, string[] strPointAddress);
        void WriteMixedData(string ip, int port, string stationNo, CommandCode commandCode, string[,] strPointValue);
    }

    /// <summary>
    /// Fatek协议 over TCP: the frames of FatekRS232Protocol ([STX][ID][CMD][DAT][LRC][ETX], ASCII),
    /// each exchange on a connection to the (ip, port) the call names. The exchanges with one PLC
    /// (ip, port, station) go one at a time across all instances, as over one link, in the order they
    /// were asked, and each reply raises the matching Complete event before the next exchange starts.
    /// Each exchange runs on its own thread (the stations' polling loops hold pool threads, and an
    /// exchange queued behind them would miss its callers' waits). The reply is raised once the thread
    /// that asked has done asking (it waits or has ended); a handler that waits, as one does for another
    /// exchange of the same PLC, lets the link go on. A call that gets no reply within Timeout, or
    /// whose turn does not come within it, raises nothing, and callers retry on their own wait.
    /// </summary>
    public class FatekProtocol : FatekProtocolYH
    {
        /// <summary>
        /// 一个PLC的链路: tickets in the order the exchanges were asked, the one whose turn it is, and
        /// the thread raising that turn's reply
        /// </summary>
        private class Link
        {
            public long Asked = -1;
            public long Turn;
            public System.Threading.Thread Handler;
        }

        private static readonly Dictionary<string, Link> links = new Dictionary<string, Link>();
        private string logName = "FatekProtocol";

        /// <summary>
        /// 等待回复的毫秒数
        /// </summary>
        public int Timeout { get; set; } = 3000;

        public event ReceiveEvent.PLCRespondHandler ReadSeriesDataComplete;
        public event ReceiveEvent.PLCRespondHandler WriteSeriesDataComplete;
        public event ReceiveEvent.PLCRespondHandler ReadMixedDataComplete;
        public event ReceiveEvent.PLCRespondHandler WriteMixedDataComplete;
        public event ReceiveEvent.PLCRespondHandler LoopBackComplete;

        /// <summary>
        /// 连续读取: bits (5-character address such as M0100) one character each, registers
        /// (R00100) 4 hex digits, double words (DR00100) 8.
        /// </summary>
        public void ReadSeriesData(string ip, int port, string stationNo, CommandCode commandCode, string startPoint, int length)
        {
            bool bit = startPoint.Length == 5;
            Send(ip, port, stationNo, bit ? "44" : "46", length.ToString("X2") + startPoint, receive =>
            {
                Dictionary<string, string> pointValue = new Dictionary<string, string>();
                int width = bit ? 1 : (startPoint.Length == 6 ? 4 : 8);
                if (receive[5] == '0' && receive.Length - 9 == length * width)
                {
                    for (int i = 0; i < length; i++)
                    {
                        string address = bit ? startPoint.Substring(0, 1) + (int.Parse(startPoint.Substring(1)) + i).ToString("0000")
                            : startPoint.Substring(0, startPoint.Length - 5) + (int.Parse(startPoint.Substring(startPoint.Length - 5)) + i * (width / 4)).ToString("00000");
                        pointValue[address] = receive.Substring(6 + i * width, width);
                    }
                }
                Raise(ReadSeriesDataComplete, pointValue);
            });
        }

        /// <summary>
        /// 连续写入: bits take "1" or "0"; register values are hex, cut or left-padded with zeros
        /// to the width of the address. The reply gives the start address with its error code
        /// ("0" done).
        /// </summary>
        public void WriteSeriesData(string ip, int port, string stationNo, CommandCode commandCode, string startPoint, string[] strValue)
        {
            bool bit = startPoint.Length == 5;
            string data = string.Join("", strValue.Select(v => PointValue(startPoint, v)));
            Send(ip, port, stationNo, bit ? "45" : "47", strValue.Length.ToString("X2") + startPoint + data,
                receive => Raise(WriteSeriesDataComplete, Status(startPoint, receive)));
        }

        /// <summary>
        /// 混合读取: any addresses, each answered at its own width.
        /// </summary>
        public void ReadMixedData(string ip, int port, string stationNo, CommandCode commandCode, string[] strPointAddress)
        {
            Send(ip, port, stationNo, "48", strPointAddress.Length.ToString("X2") + string.Join("", strPointAddress), receive =>
            {
                Dictionary<string, string> pointValue = new Dictionary<string, string>();
                if (receive[5] == '0' && receive.Length - 9 == strPointAddress.Sum(a => Width(a)))
                {
                    int index = 6;
                    foreach (string address in strPointAddress)
                    {
                        pointValue[address] = receive.Substring(index, Width(address));
                        index += Width(address);
                    }
                }
                Raise(ReadMixedDataComplete, pointValue);
            });
        }

        /// <summary>
        /// 混合写入: rows of (address, value). The reply gives the first address with the error code.
        /// </summary>
        public void WriteMixedData(string ip, int port, string stationNo, CommandCode commandCode, string[,] strPointValue)
        {
            StringBuilder data = new StringBuilder();
            for (int i = 0; i < strPointValue.GetLength(0); i++)
            {
                data.Append(strPointValue[i, 0] + PointValue(strPointValue[i, 0], strPointValue[i, 1]));
            }
            string first = strPointValue.GetLength(0) > 0 ? strPointValue[0, 0] : "";
            Send(ip, port, stationNo, "49", strPointValue.GetLength(0).ToString("X2") + data,
                receive => Raise(WriteMixedDataComplete, Status(first, receive)));
        }

        /// <summary>
        /// 环回测试: the PLC echoes the text; a good echo gives {text: echo}, an error reply an
        /// empty map.
        /// </summary>
        public void LoopBack(string ip, int port, string stationNo, CommandCode commandCode, string loopBackCurrent)
        {
            Send(ip, port, stationNo, "4E", loopBackCurrent, receive =>
            {
                Dictionary<string, string> pointValue = new Dictionary<string, string>();
                if (receive[5] == '0' && receive.Substring(6, receive.Length - 9) == loopBackCurrent)
                {
                    pointValue.Add(loopBackCurrent, loopBackCurrent);
                }
                Raise(LoopBackComplete, pointValue);
            });
        }

        private static int Width(string address)
        {
            return address.Length == 5 ? 1 : (address.Length == 6 ? 4 : (address.Length == 7 ? 8 : 0));
        }

        private static string PointValue(string address, string value)
        {
            int width = Width(address);
            if (width == 1)
                return value == "1" ? "1" : "0";
            return value.Length > width ? value.Substring(0, width) : value.PadLeft(width, '0');
        }

        /// <summary>
        /// "0" done, the error code of an error reply, "100" for a reply of another length
        /// </summary>
        private static Dictionary<string, string> Status(string address, string receive)
        {
            return new Dictionary<string, string> { { address, receive.Length == 9 ? receive[5].ToString() : "100" } };
        }

        private void Raise(ReceiveEvent.PLCRespondHandler handler, Dictionary<string, string> pointValue)
        {
            if (handler != null)
                handler(this, pointValue);
        }

        /// <summary>
        /// CheckSumLRC: the low byte of the sum of every byte from STX to the end of the data,
        /// as two hex characters
        /// </summary>
        public static byte[] BuildFrame(string body)
        {
            string frame = "\x02" + body;
            int sum = Encoding.ASCII.GetBytes(frame).Sum(b => b);
            return Encoding.ASCII.GetBytes(frame + (sum & 0xFF).ToString("X2") + "\x03");
        }

        private void Send(string ip, int port, string stationNo, string command, string data, Action<string> reply)
        {
            byte[] send;
            Link link;
            try
            {
                send = BuildFrame(int.Parse(stationNo).ToString("X2") + command + data);
                lock (links)
                {
                    string key = ip + ":" + port + ":" + int.Parse(stationNo);
                    if (!links.TryGetValue(key, out link))
                        links[key] = link = new Link();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DtuLog, logName);
                return;
            }
            long ticket = System.Threading.Interlocked.Increment(ref link.Asked);
            System.Threading.Thread asker = System.Threading.Thread.CurrentThread;
            DateTime asked = DateTime.Now;
            new System.Threading.Thread(() =>
            {
                string receive = null;
                lock (link)
                {
                    // the turn before ends when its handler returns, or waits
                    while (link.Turn != ticket)
                    {
                        if (link.Turn == ticket - 1 && Waiting(link, link.Handler))
                        {
                            link.Turn = ticket;
                            link.Handler = null;
                        }
                        else
                            System.Threading.Monitor.Wait(link, 10);
                    }
                }
                try
                {
                    // one whose turn came after Timeout (the PLC is silent, or busy) gets no reply
                    if ((DateTime.Now - asked).TotalMilliseconds < Timeout)
                        receive = Exchange(ip, port, send);
                    lock (link)
                    {
                        // raised once the caller has done asking (or has gone on for 100 ms), as a reply
                        // over a link comes after it
                        for (int look = 0; receive != null && look < 10 && !Waiting(link, asker); look++)
                            System.Threading.Monitor.Wait(link, 10);
                        link.Handler = System.Threading.Thread.CurrentThread;
                    }
                    if (receive != null)
                        reply(receive);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.DtuLog, logName);
                }
                finally
                {
                    lock (link)
                    {
                        if (link.Turn == ticket)
                            link.Turn++;
                        if (link.Handler == System.Threading.Thread.CurrentThread)
                            link.Handler = null;
                        System.Threading.Monitor.PulseAll(link);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A thread waits (Sleep, Wait, Join, a lock) at two looks 10 ms apart, or has ended
        /// </summary>
        private static bool Waiting(Link link, System.Threading.Thread thread)
        {
            for (int look = 0; thread != null; look++)
            {
                if ((thread.ThreadState & (System.Threading.ThreadState.WaitSleepJoin | System.Threading.ThreadState.Stopped)) == 0)
                    return false;
                if (look == 1)
                    return true;
                for (DateTime next = DateTime.Now.AddMilliseconds(10); DateTime.Now < next; )
                    System.Threading.Monitor.Wait(link, Math.Max(1, (int)(next - DateTime.Now).TotalMilliseconds));
            }
            return false;
        }

        /// <summary>
        /// One frame sent and its reply read, on a connection of its own; null for no reply
        /// </summary>
        private string Exchange(string ip, int port, byte[] send)
        {
            try
            {
                string receive;
                using (TcpClient client = new TcpClient())
                {
                    // connected on this thread: Mono completes an asynchronous connect on a pool thread
                    client.Client.Blocking = false;
                    try { client.Client.Connect(System.Net.IPAddress.Parse(ip), port); }
                    catch (SocketException ex) when (ex.SocketErrorCode == SocketError.WouldBlock || ex.SocketErrorCode == SocketError.InProgress) { }
                    if (!client.Client.Poll(Timeout * 1000, SelectMode.SelectWrite) || !client.Client.Connected)
                        throw new TimeoutException(ip + ":" + port + " 连接超时");
                    client.Client.Blocking = true;
                    client.ReceiveTimeout = Timeout;
                    NetworkStream stream = client.GetStream();
                    stream.Write(send, 0, send.Length);
                    StringBuilder sb = new StringBuilder();
                    int b;
                    while ((b = stream.ReadByte()) != -1)
                    {
                        sb.Append((char)b);
                        if (b == 0x03)
                            break;
                    }
                    receive = sb.ToString();
                }
                // [STX][ID][CMD][ERR] ... [LRC][ETX]: anything shorter or unterminated is no reply
                if (!(receive.Length >= 9 && receive[0] == '\x02' && receive.EndsWith("\x03")))
                    throw new TimeoutException(ip + ":" + port + " 无回复 " + receive);
                return receive;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DtuLog, logName);
                return null;
            }
        }
    }
}
