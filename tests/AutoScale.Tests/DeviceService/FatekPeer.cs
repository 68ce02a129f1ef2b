using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AutoScale.Tests.DeviceService
{
    /// <summary>
    /// A Fatek PLC on 127.0.0.1 (port picked here): checks each frame's LRC, keeps the points
    /// written, answers 44-49 and 4E, or answers with Error, or stays Silent.
    /// </summary>
    public class FatekPeer : IDisposable
    {
        public readonly ConcurrentDictionary<string, string> Points = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentQueue<string> Frames = new ConcurrentQueue<string>();
        public char Error = '0';
        public bool Silent;
        public readonly int Port;
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back once listening.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public FatekPeer()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(() =>
            {
                try
                {
                    // Stopping the listener makes AcceptTcpClient throw, which ends this loop.
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        // Each connection carries one request and at most one reply, then is
                        // closed.
                        Task.Run(() => Serve(client));
                    }
                }
                catch (Exception) { }
            });
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                StringBuilder sb = new StringBuilder();
                int b;
                // A frame ends at ETX or at end of stream; ETX itself is not kept.
                while ((b = stream.ReadByte()) != -1 && b != 3)
                    sb.Append((char)b);
                string frame = sb.ToString();
                Frames.Enqueue(frame);
                if (Silent)
                {
                    // Holds the connection past a short client timeout without answering.
                    Thread.Sleep(1500);
                    return;
                }
                // A frame is STX, body, then two LRC characters; the body is station (2), command
                // (2), then data.
                string body = frame.Substring(1, frame.Length - 3);
                // A frame whose LRC does not match is dropped unanswered.
                if (Lrc("\x02" + body) != frame.Substring(frame.Length - 2))
                    return;
                // Data follows only a zero error code; any other code is sent alone.
                string reply = body.Substring(0, 4) + Error + (Error == '0' ? Answer(body.Substring(2, 2), body.Substring(4)) : "");
                byte[] bytes = Encoding.ASCII.GetBytes("\x02" + reply + Lrc("\x02" + reply) + "\x03");
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private static string Lrc(string s)
        {
            // Low byte of the character sum, STX included, as two upper-case hex digits: STX+"01"
            // is 2+48+49=99, giving "63".
            return (s.Sum(c => (int)c) & 0xFF).ToString("X2");
        }

        private static int AddressLength(string s)
        {
            // DR and DD addresses take 7 characters, R and D take 6, bit addresses such as M0010
            // take 5.
            return s.StartsWith("DR") || s.StartsWith("DD") ? 7 : (s[0] == 'R' || s[0] == 'D' ? 6 : 5);
        }

        private static int Width(string address)
        {
            // Value width in characters: a bit 1, a register 4 hex digits, a double word 8.
            return address.Length == 5 ? 1 : (address.Length == 6 ? 4 : 8);
        }

        private static string Next(string address, int i)
        {
            int digits = address.Length == 5 ? 4 : 5;
            string prefix = address.Substring(0, address.Length - digits);
            // Steps the numeric part and keeps its zero padding; double words step by two: R00100
            // +1 is R00101, DR00300 +1 is DR00302.
            return prefix + (int.Parse(address.Substring(prefix.Length)) + i * (address.Length == 7 ? 2 : 1)).ToString(new string('0', digits));
        }

        private string Read(string address)
        {
            string v;
            return Points.TryGetValue(address, out v) ? v : new string('0', Width(address));
        }

        private string Answer(string command, string data)
        {
            if (command == "4E")
                return data;
            // Data begins with the point count in two hex digits.
            int n = Convert.ToInt32(data.Substring(0, 2), 16);
            string rest = data.Substring(2);
            StringBuilder answer = new StringBuilder();
            if (command == "44" || command == "46")
            {
                for (int i = 0; i < n; i++)
                    answer.Append(Read(Next(rest, i)));
            }
            else if (command == "45" || command == "47")
            {
                // Series write: the start address, then the count's values back to back.
                string start = rest.Substring(0, AddressLength(rest));
                for (int i = 0; i < n; i++)
                    Points[Next(start, i)] = rest.Substring(start.Length + i * Width(start), Width(start));
            }
            else
            {
                // Mixed read (48) lists the addresses; mixed write puts each value after its
                // address.
                for (int i = 0; i < n; i++)
                {
                    string address = rest.Substring(0, AddressLength(rest));
                    rest = rest.Substring(address.Length);
                    if (command == "48")
                        answer.Append(Read(address));
                    else
                    {
                        Points[address] = rest.Substring(0, Width(address));
                        rest = rest.Substring(Width(address));
                    }
                }
            }
            return answer.ToString();
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
