using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DeviceService;
using DeviceService.Handshake;
using Xunit;
using DeviceGroup = DeviceService.Device.Group;
using DevicePoint = DeviceService.Device.Device;

namespace AutoScale.Tests.DeviceService
{
    /// <summary>
    /// FatekProtocol driven against FatekPeer; results arrive through events, so each step waits on
    /// a Replies queue.
    /// </summary>
    public class FatekProtocolTests
    {
        /// <summary>
        /// Subscribes to one event of the protocol and waits for what it raises
        /// </summary>
        private class Replies
        {
            public readonly BlockingCollection<Dictionary<string, string>> Got = new BlockingCollection<Dictionary<string, string>>();
            public void Add(object sender, Dictionary<string, string> pointValue) { Got.Add(pointValue); }
            /// <summary>
            /// Null means nothing was raised in time, which the tests keep apart from an empty
            /// dictionary.
            /// </summary>
            public Dictionary<string, string> Next(int ms = 3000)
            {
                Dictionary<string, string> pointValue;
                return Got.TryTake(out pointValue, ms) ? pointValue : null;
            }
        }

        [Fact]
        public void Series_write_then_read_registers_and_bits()
        {
            using (FatekPeer peer = new FatekPeer())
            {
                FatekProtocol fp = new FatekProtocol();
                Replies write = new Replies(), read = new Replies();
                fp.WriteSeriesDataComplete += write.Add;
                fp.ReadSeriesDataComplete += read.Add;

                // Register values are padded to four hex digits (1F4 becomes 01F4); the write
                // result is keyed by the start address with error code 0.
                fp.WriteSeriesData("127.0.0.1", peer.Port, "1", CommandCode.WriteRegister, "R00100", new[] { "1F4", "2" });
                Assert.Equal("0", write.Next()["R00100"]);
                Assert.Equal("01F4", peer.Points["R00100"]);
                Assert.Equal("0002", peer.Points["R00101"]);
                // Station 01, command 47, count 02, start R00100.
                Assert.StartsWith("\x02" + "0147" + "02R00100", peer.Frames.Last());

                fp.WriteSeriesData("127.0.0.1", peer.Port, "1", CommandCode.Write_SingleCoil, "M0010", new[] { "1", "0", "1" });
                Assert.Equal("0", write.Next()["M0010"]);

                fp.ReadSeriesData("127.0.0.1", peer.Port, "1", CommandCode.ReadRegister, "R00100", 3);
                Dictionary<string, string> registers = read.Next();
                // Keys run on from the start address, one register each.
                Assert.Equal(new[] { "R00100", "R00101", "R00102" }, registers.Keys.ToArray());
                Assert.Equal(new[] { "01F4", "0002", "0000" }, registers.Values.ToArray());

                // A bit address passed with ReadRegister still goes out as command 44 and yields
                // one character per point.
                fp.ReadSeriesData("127.0.0.1", peer.Port, "1", CommandCode.ReadRegister, "M0010", 3);
                Assert.Equal(new[] { "1", "0", "1" }, read.Next().Values.ToArray());
                Assert.StartsWith("\x02" + "014403M0010", peer.Frames.Last());
            }
        }

        [Fact]
        public void Mixed_write_then_read_through_FatekProtocolYH()
        {
            using (FatekPeer peer = new FatekPeer())
            {
                // The mixed calls go through the FatekProtocolYH type of the same FatekProtocol.
                FatekProtocolYH fp = new FatekProtocol();
                Replies write = new Replies(), read = new Replies();
                fp.WriteMixedDataComplete += write.Add;
                fp.ReadMixedDataComplete += read.Add;

                // A register keeps only the first four characters (123456 gives 1234); a double
                // word is padded to eight (A gives 0000000A).
                fp.WriteMixedData("127.0.0.1", peer.Port, "2", CommandCode.Write02H, new string[,] { { "M0100", "1" }, { "R00200", "123456" }, { "DR00300", "A" } });
                Assert.Equal("0", write.Next()["M0100"]);
                Assert.Equal("1234", peer.Points["R00200"]);
                Assert.Equal("0000000A", peer.Points["DR00300"]);

                // Read in a different order than written; values are keyed by address.
                fp.ReadMixedData("127.0.0.1", peer.Port, "2", CommandCode.Read01H, new[] { "DR00300", "M0100", "R00200" });
                Dictionary<string, string> values = read.Next();
                Assert.Equal("0000000A", values["DR00300"]);
                Assert.Equal("1", values["M0100"]);
                Assert.Equal("1234", values["R00200"]);
            }
        }

        [Fact]
        public void LoopBack_answers_with_the_echo_and_an_error_reply_with_nothing()
        {
            using (FatekPeer peer = new FatekPeer())
            {
                FatekProtocol fp = new FatekProtocol();
                Replies loop = new Replies();
                fp.LoopBackComplete += loop.Add;

                fp.LoopBack("127.0.0.1", peer.Port, "1", CommandCode.LoopBack, "ABC");
                // The echoed text is both key and value.
                Assert.Equal("ABC", loop.Next()["ABC"]);
                Assert.StartsWith("\x02" + "014EABC", peer.Frames.Last());

                // With a nonzero error the reply has no data, and LoopBack raises an empty
                // dictionary.
                peer.Error = '4';
                fp.LoopBack("127.0.0.1", peer.Port, "1", CommandCode.LoopBack, "ABC");
                Assert.Empty(loop.Next());
            }
        }

        [Fact]
        public void Error_reply_gives_the_error_code_for_a_write_and_no_values_for_a_read()
        {
            using (FatekPeer peer = new FatekPeer())
            {
                peer.Error = 'A';
                FatekProtocol fp = new FatekProtocol();
                Replies write = new Replies(), read = new Replies();
                fp.WriteSeriesDataComplete += write.Add;
                fp.ReadMixedDataComplete += read.Add;

                fp.WriteSeriesData("127.0.0.1", peer.Port, "1", CommandCode.DoubleWord, "R00100", new[] { "1" });
                // A failed write reports the PLC's error code in place of 0.
                Assert.Equal("A", write.Next()["R00100"]);
                // The peer stores nothing when it answers with an error.
                Assert.False(peer.Points.ContainsKey("R00100") && peer.Points["R00100"] != "0000");

                fp.ReadMixedData("127.0.0.1", peer.Port, "1", CommandCode.Read, new[] { "R00100" });
                // A failed read raises an empty dictionary rather than nothing.
                Assert.Empty(read.Next());
            }
        }

        [Fact]
        public void No_reply_within_Timeout_raises_nothing_and_the_next_call_goes_through()
        {
            using (FatekPeer peer = new FatekPeer())
            {
                peer.Silent = true;
                // The silent peer holds the connection for 1.5 s, well past this 300 ms timeout.
                FatekProtocol fp = new FatekProtocol { Timeout = 300 };
                Replies read = new Replies();
                fp.ReadSeriesDataComplete += read.Add;

                fp.ReadSeriesData("127.0.0.1", peer.Port, "1", CommandCode.ReadRegister, "R00100", 1);
                Assert.Null(read.Next(1000));

                // After a timeout the same instance still serves the next request.
                peer.Silent = false;
                fp.ReadSeriesData("127.0.0.1", peer.Port, "1", CommandCode.ReadRegister, "R00100", 1);
                // Nothing was written, so the register reads as zeros.
                Assert.Equal("0000", read.Next()["R00100"]);
            }
        }

        [Fact]
        public void PCRequestHandshake_runs_Start_Request_ON_then_OFF_as_the_PLC_answers()
        {
            using (FatekPeer peer = new FatekPeer())
            {
                // The titles name the four handshake points, M0001 to M0004.
                DeviceGroup group = new DeviceGroup
                {
                    Name = "WOMeteringStart",
                    listDevices = new[] { "Start:M0001", "Request:M0002", "Receive:M0003", "Complete:M0004" }
                        .Select(s => new DevicePoint { Title = s.Split(':')[0], IO_Address = s.Split(':')[1] }).ToList()
                };
                PCRequestHandshake handshake = new PCRequestHandshake(group, "S1", "127.0.0.1", peer.Port, "1");
                BlockingCollection<object> done = new BlockingCollection<object>();
                handshake.DeviceActionComplete += e => done.Add(e);

                // DeviceAction returns before the handshake ends; the test then plays the PLC
                // side.
                handshake.DeviceAction();
                // the PLC side: answers Start and Request ON with Receive and Complete ON, and a
                // Request turned OFF by dropping both
                SpinWait.SpinUntil(() => peer.Points.ContainsKey("M0002") && peer.Points["M0002"] == "1", 3000);
                Assert.Equal("1", peer.Points["M0001"]);
                peer.Points["M0003"] = "1";
                peer.Points["M0004"] = "1";
                // The PC drops Request once Receive and Complete are ON, keeping Start ON.
                SpinWait.SpinUntil(() => peer.Points["M0002"] == "0", 3000);
                Assert.Equal("0", peer.Points["M0002"]);
                Assert.Equal("1", peer.Points["M0001"]);
                peer.Points["M0003"] = "0";
                peer.Points["M0004"] = "0";

                object result;
                // Once Receive and Complete drop, the handshake raises 0 and turns Start OFF.
                Assert.True(done.TryTake(out result, 3000));
                Assert.Equal("0", result);
                Assert.Equal("0", peer.Points["M0001"]);
            }
        }

        [Fact]
        public void MoreDeviceWrite_then_MoreDeviceRead_fill_every_segment()
        {
            using (FatekPeer peer = new FatekPeer())
            {
                List<MoreDeviceValue> segments = new List<MoreDeviceValue>
                {
                    new MoreDeviceValue { Title = "Alarm", IO_Address = "M0100", Length = 2, Value = new[] { "1", "1" } },
                    new MoreDeviceValue { Title = "RealTime", IO_Address = "R00010", Length = 1, Value = new[] { "64" } }
                };
                MoreDeviceWrite write = new MoreDeviceWrite(segments, "127.0.0.1", peer.Port, "1");
                List<MoreDeviceValue> written = null;
                write.DeviceActionComplete += v => written = v;
                write.WriteMixedValue();
                // The event hands back the same list that was written.
                Assert.Same(segments, written);
                // 64 is written as the register value 0064.
                Assert.Equal("0064", peer.Points["R00010"]);

                MoreDeviceRead read = new MoreDeviceRead(segments, "127.0.0.1", peer.Port, "1");
                int raised = 0;
                read.DeviceActionComplete += v => raised++;
                // Even when disposed before reading, it still reads and raises exactly once.
                read.Dispose();
                read.GetMoreDeviceValue();
                Assert.Equal(1, raised);
                // AddressValue holds every point of a segment: Alarm covers M0100 and M0101.
                Assert.Equal("1", segments[0].AddressValue["M0101"]);
                Assert.Equal("0064", segments[1].AddressValue["R00010"]);
            }
        }

        [Fact]
        public void PLCRepuestHandshake_raises_on_Start_and_Request_ON_and_on_Request_OFF_after_GetRequestOFF()
        {
            // No network here: setting the properties plays the PLC points.
            PLCRepuestHandshake handshake = new PLCRepuestHandshake("S1");
            List<string> events = new List<string>();
            handshake.DeviceActionComplete += e => events.Add("action");
            handshake.RequestActionComplete += e => events.Add("requestOFF");

            // Start alone raises nothing; Start with Request ON raises the action.
            handshake.Start = true;
            Assert.Empty(events);
            handshake.Request = true;
            // Request OFF raises nothing until GetRequestOFF has been called.
            handshake.Request = false;
            Assert.Equal(new[] { "action" }, events);
            // A second Request ON raises the action again.
            handshake.Request = true;
            handshake.GetRequestOFF();
            handshake.Request = false;
            Assert.Equal(new[] { "action", "action", "requestOFF" }, events);
        }
    }
}
