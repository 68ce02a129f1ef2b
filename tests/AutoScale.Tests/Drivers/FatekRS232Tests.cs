/*
 * Runs FatekRS232Protocol over a socat pseudo-terminal pair. The protocol writes requests to end
 * A, and the test reads each request on the device end, checks its STX and LRC, and writes a reply
 * frame back. Mono never raises DataReceived, so every reply is followed by a reflective raise on
 * the protocol's own SerialPort. All four completion events feed one blocking queue, from which
 * Result takes the next dictionary. xUnit builds a new pair and protocol for each test, and
 * Dispose closes the device port and kills socat.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AutoScale.Tests.Foundation;
using FatekRS232DeviceService;
using MBDeviceService.Operation.NetWork;
using Xunit;

namespace AutoScale.Tests.Drivers
{
    /// <summary>
    /// 011's Fatek protocol on one end of a socat pseudo-terminal pair; the test plays the PLC on
    /// the other end.
    /// </summary>
    public class FatekRS232Tests : IDisposable
    {
        private readonly PtyPair pty = new PtyPair();
        private readonly FatekRS232Protocol plc = new FatekRS232Protocol();
        private readonly NetServer port;
        private readonly BlockingCollection<Dictionary<string, string>> replies = new BlockingCollection<Dictionary<string, string>>();

        public FatekRS232Tests()
        {
            // With station number 1, every request and reply begins with "01".
            port = new NetServer { PortName = pty.A, BaudRate = 9600, Parity = 0, DataBits = 8, StopBits = 1, StationNo = 1 };
            plc.ReadSeriesDataComplete += (s, v) => replies.Add(v);
            plc.WriteSeriesDataComplete += (s, v) => replies.Add(v);
            plc.ReadMixedDataComplete += (s, v) => replies.Add(v);
            plc.WriteMixedDataComplete += (s, v) => replies.Add(v);
        }

        public void Dispose()
        {
            pty.Dispose();
        }

        /// <summary>
        /// Sums the character codes, keeps the low byte and writes it as two upper-case hex digits.
        /// For example, STX plus "01" gives 2 + 48 + 49 = 99, which is "63".
        /// </summary>
        private static string Lrc(string s)
        {
            return (s.Sum(c => (int)c) & 0xFF).ToString("X2");
        }

        /// <summary>Reads the request up to ETX, checks its LRC and returns what lies between STX and the LRC.</summary>
        private string Request()
        {
            StringBuilder sb = new StringBuilder();
            char c;
            // Reads one byte at a time until ETX. The device port's 2 s ReadTimeout turns a silent
            // protocol into an exception instead of a hang.
            while ((c = (char)pty.Read(1)[0]) != '\x03')
                sb.Append(c);
            string frame = sb.ToString();
            Assert.Equal('\x02', frame[0]);
            // The LRC covers STX and the body, and sits in the last two characters before ETX. The
            // returned string drops both STX and the LRC.
            Assert.Equal(Lrc(frame.Substring(0, frame.Length - 2)), frame.Substring(frame.Length - 2));
            return frame.Substring(1, frame.Length - 3);
        }

        private void Reply(string body, int cut = -1)
        {
            byte[] bytes = Encoding.ASCII.GetBytes("\x02" + body + Lrc("\x02" + body) + "\x03");
            // Reaches through the private fields netRs232Client and then rsClient, because the
            // event must be raised on the SerialPort that the protocol actually reads.
            SerialPort sp = Loopback.Field<Rs232Client>(Loopback.Field<NetRs232Client>(plc, "netRs232Client"), "rsClient").SerialPort;
            // A cut below zero sends the whole frame at once. Otherwise the first cut bytes go out
            // with no ETX, and the test asserts that nothing is reported for 300 ms before sending
            // the rest.
            int first = cut < 0 ? bytes.Length : cut;
            pty.Device.Write(bytes, 0, first);
            Loopback.RaiseDataReceived(sp);
            if (first < bytes.Length)
            {
                Dictionary<string, string> early;
                Assert.False(replies.TryTake(out early, 300), "a frame without ETX was reported");
                pty.Device.Write(bytes, first, bytes.Length - first);
                Loopback.RaiseDataReceived(sp);
            }
        }

        private Dictionary<string, string> Result()
        {
            Dictionary<string, string> result;
            Assert.True(replies.TryTake(out result, 3000), "no result");
            return result;
        }

        [Fact]
        public void ReadsRegisters()
        {
            plc.ReadSeriesData(port, CommandCode.MultiPointBufferStateReading, "R00010", 2);

            // The request reads as station "01", command "46", count "02", then the start point.
            Assert.Equal("014602R00010", Request());
            // The reply is station, command, error digit "0", then four hex characters per
            // register, assigned to consecutive addresses.
            Reply("01460" + "1234" + "ABCD");
            Dictionary<string, string> values = Result();
            Assert.Equal("1234", values["R00010"]);
            Assert.Equal("ABCD", values["R00011"]);
        }

        [Fact]
        public void ASecondSubscriberGetsTheReadToo()
        {
            var second = new BlockingCollection<Dictionary<string, string>>();
            // Registered after the constructor's handler, so both subscribers must receive the
            // same read.
            plc.ReadSeriesDataComplete += (s, v) => second.Add(v);
            plc.ReadSeriesData(port, CommandCode.MultiPointBufferStateReading, "R00010", 1);

            Assert.Equal("014601R00010", Request());
            Reply("01460" + "1234");
            Assert.Equal("1234", Result()["R00010"]);
            Dictionary<string, string> values;
            Assert.True(second.TryTake(out values, 3000), "no result");
            Assert.Equal("1234", values["R00010"]);
        }

        [Fact]
        public void ReadsRelays()
        {
            plc.ReadSeriesData(port, CommandCode.MultiPointStateReading, "Y0003", 3);

            // Relay points take one character each, so a count of 3 from Y0003 covers Y0003 to
            // Y0005.
            Assert.Equal("014403Y0003", Request());
            Reply("01440" + "101");
            Dictionary<string, string> values = Result();
            Assert.Equal(new[] { "1", "0", "1" }, new[] { values["Y0003"], values["Y0004"], values["Y0005"] });
        }

        [Fact]
        public void WritesRegisters()
        {
            plc.WriteSeriesData(port, CommandCode.MultiPointBufferStateWrite, "R00010", new[] { "12", "ABCDE" });

            // Register values are fixed at four characters: "12" is padded to "0012" and "ABCDE"
            // is cut to "ABCD".
            Assert.Equal("014702R00010" + "0012" + "ABCD", Request());
            Reply("01470");
            // A write reply carries only its error digit, which is reported under the start
            // address.
            Assert.Equal("0", Result()["R00010"]);
        }

        [Fact]
        public void ReadsAndWritesMixedPoints()
        {
            plc.ReadMixedData(port, CommandCode.MixedReading, new[] { "M0001", "R00020", "DR00030" });

            // A mixed read lists every point. The reply values are then split by point width: one
            // character for M, four for R and eight for DR.
            Assert.Equal("014803M0001R00020DR00030", Request());
            Reply("01480" + "1" + "00FF" + "0001E240");
            Dictionary<string, string> values = Result();
            Assert.Equal("1", values["M0001"]);
            Assert.Equal("00FF", values["R00020"]);
            Assert.Equal("0001E240", values["DR00030"]);

            plc.WriteMixedData(port, CommandCode.MixedWrite, new[,] { { "Y0001", "1" }, { "R00020", "7" } });

            // Each point is followed by its value, with registers padded to four digits ("7"
            // becomes "0007").
            Assert.Equal("014902Y00011R000200007", Request());
            Reply("01490");
            Assert.Equal("0", Result().Values.Single());
        }

        [Fact]
        public void MixedWriteAsFirstRequestIsReported()
        {
            plc.WriteMixedData(port, CommandCode.MixedWrite, new[,] { { "Y0001", "1" } });

            Assert.Equal("014901Y00011", Request());
            Reply("01490");
            Assert.Equal("0", Result()["Y0001"]);
        }

        [Fact]
        public void ErrorReplyGivesItsCodeOrNoValues()
        {
            plc.WriteSeriesData(port, CommandCode.MultiPointStateWrite, "Y0001", new[] { "1" });
            Assert.Equal("014501Y00011", Request());
            // An error digit "A" on a write is reported under the start address. A read whose
            // reply has error "2" yields an empty dictionary.
            Reply("0145A");
            Assert.Equal("A", Result()["Y0001"]);

            plc.ReadSeriesData(port, CommandCode.MultiPointBufferStateReading, "R00010", 1);
            Request();
            Reply("01462");
            Assert.Empty(Result());
        }

        [Fact]
        public void ReplyIsHeldUntilItsEtxArrives()
        {
            plc.ReadSeriesData(port, CommandCode.MultiPointBufferStateReading, "R00010", 1);

            Request();
            // The first six bytes are STX and "01460", so the frame stops short of its data, LRC
            // and ETX.
            Reply("01460" + "0042", 6);
            Assert.Equal("0042", Result()["R00010"]);
        }

        [Fact]
        public void AnEventWithNothingWaitingKeepsTheLinkForTheReply()
        {
            plc.ReadSeriesData(port, CommandCode.MultiPointBufferStateReading, "R00010", 1);

            Request();
            SerialPort sp = Loopback.Field<Rs232Client>(Loopback.Field<NetRs232Client>(plc, "netRs232Client"), "rsClient").SerialPort;
            // No bytes are waiting here, so RaiseDataReceived polls for about 2 s and then raises
            // anyway. The handler must return within 5 s and still deliver the real reply that
            // follows.
            Assert.True(Task.Run(() => Loopback.RaiseDataReceived(sp)).Wait(5000), "the handler blocked");
            Reply("01460" + "0042");
            Assert.Equal("0042", Result()["R00010"]);
        }
    }
}
