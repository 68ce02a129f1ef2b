/*
 * Runs the ModbusProtocol_2 and SiemensModbusProtocol clients against an mbtServer on loopback.
 * Tests seed points into the static RealTimeValueClass lists that the server serves. Each client
 * completion event pushes into a per-test queue, and the server's write events push the written
 * points into the shared written queue, so a test can check both sides. One test replaces the
 * server with a raw TcpListener, so that it controls when the reply is sent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using MBDeviceService;
using ModbusTCP.DORRIVIO;
using Xunit;

namespace AutoScale.Tests.Drivers
{
    /// <summary>
    /// 021's Modbus TCP client against 024's mbtServer, both on 127.0.0.1 and a port picked here.
    /// </summary>
    public class ModbusTcpTests : IDisposable
    {
        private readonly int port;
        private readonly mbtServer server;
        private readonly BlockingCollection<Dictionary<string, object>> written = new BlockingCollection<Dictionary<string, object>>();

        public ModbusTcpTests()
        {
            // Binds to port 0 to let the system pick a free port, then stops the listener so the
            // server can bind that number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new mbtServer("127.0.0.1", port);
            server.WriteCoilStatus += v => written.Add(v);
            server.WriteHoldingRegister += v => written.Add(v);
            // Started in the constructor, so each test finds the server already listening.
            server.RunSocketServer();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Seeds coils at server addresses 00013 onward. Clients name the same points one lower, so
        /// a read from "00012" returns these values.
        /// </summary>
        private static void Coils(params bool[] values)
        {
            for (int i = 0; i < values.Length; i++)
                RealTimeValueClass.blCoilStatus.Add(new IOModel { IOAddress = (13 + i).ToString("00000"), BitValue = values[i] });
        }

        /// <summary>
        /// Server keys are "4" plus four digits. For example, first = 6 with two values gives 40006
        /// and 40007.
        /// </summary>
        private static void Registers(int first, params int[] values)
        {
            for (int i = 0; i < values.Length; i++)
                RealTimeValueClass.blHoldingReg.Add(new IOModel { IOAddress = "4" + (first + i).ToString("0000"), ValueDataType = DataClass.DataType.INT, Int16Value = values[i] });
        }

        /// <summary>
        /// Fails the test, rather than blocking, when nothing arrives within the time limit (4 s by
        /// default).
        /// </summary>
        private static T Wait<T>(BlockingCollection<T> items, int ms = 4000)
        {
            T item;
            Assert.True(items.TryTake(out item, ms), "nothing arrived");
            return item;
        }

        [Fact]
        public void ReadsCoils()
        {
            Coils(true, false, true);
            var replies = new BlockingCollection<Dictionary<string, string>>();
            ModbusProtocol_2 client = new ModbusProtocol_2();
            client.ReadSeriesDataComplete += (s, v) => replies.Add(v);

            client.ReadSeriesData("127.0.0.1", port, "1", CommandCode.ReadBool, "00012", 3);

            Dictionary<string, string> values = Wait(replies);
            Assert.Equal("1", values["00012"]);
            Assert.Equal("0", values["00013"]);
            Assert.Equal("1", values["00014"]);
        }

        [Fact]
        public void EverySubscriberGetsTheReply()
        {
            Coils(true, false, true);
            var first = new BlockingCollection<Dictionary<string, string>>();
            var second = new BlockingCollection<Dictionary<string, string>>();
            ModbusProtocol_2 client = new ModbusProtocol_2();
            client.ReadSeriesDataComplete += (s, v) => first.Add(v);
            client.ReadSeriesDataComplete += (s, v) => second.Add(v);

            client.ReadSeriesData("127.0.0.1", port, "1", CommandCode.ReadBool, "00012", 3);

            Assert.Equal("1", Wait(first)["00014"]);
            Assert.Equal("1", Wait(second)["00014"]);
        }

        [Fact]
        public void AReplyIsDecodedAsTheRequestItAnswers()
        {
            // a device that answers the read only once a write from another thread has gone out too
            TcpListener device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            var reads = new BlockingCollection<Dictionary<string, string>>();
            ModbusProtocol_2 client = new ModbusProtocol_2();
            client.ReadSeriesDataComplete += (s, v) => reads.Add(v);
            try
            {
                // The read goes out first. The device then takes that frame, starts a write from
                // another thread and takes its frame as well, before answering only the read.
                client.ReadSeriesData("127.0.0.1", ((IPEndPoint)device.LocalEndpoint).Port, "1", CommandCode.ReadBool, "00012", 3);
                using (TcpClient link = device.AcceptTcpClient())
                {
                    NetworkStream stream = link.GetStream();
                    stream.ReadTimeout = 4000;
                    Frame(stream);
                    new System.Threading.Thread(() => client.WriteSeriesData("127.0.0.1", ((IPEndPoint)device.LocalEndpoint).Port, "1", CommandCode.FoceCoil, "00020", new[] { "1" })).Start();
                    Frame(stream);
                    // coils 12..14 read 1, 0, 1
                    stream.Write(new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00, 0x04, 0x01, 0x01, 0x01, 0x05 }, 0, 10);

                    Dictionary<string, string> values = Wait(reads);
                    Assert.Equal(new[] { "1", "0", "1" }, new[] { values["00012"], values["00013"], values["00014"] });
                }
            }
            finally
            {
                client.Dispose();
                device.Stop();
            }
        }

        /// <summary>Reads one Modbus TCP frame: the 6-byte header, then as many bytes as it gives.</summary>
        private static void Frame(NetworkStream stream)
        {
            byte[] head = new byte[6];
            for (int got = 0; got < 6; ) got += stream.Read(head, got, 6 - got);
            // The last two header bytes give, big-endian, how many bytes follow.
            byte[] rest = new byte[(head[4] << 8) | head[5]];
            for (int got = 0; got < rest.Length; ) got += stream.Read(rest, got, rest.Length - got);
        }

        [Fact]
        public void WritesCoils()
        {
            Coils(false, false, false);
            var replies = new BlockingCollection<Dictionary<string, string>>();
            ModbusProtocol_2 client = new ModbusProtocol_2();
            client.WriteSeriesDataComplete += (s, v) => replies.Add(v);

            client.WriteSeriesData("127.0.0.1", port, "1", CommandCode.FoceCoil, "00012", new[] { "1", "0", "1" });

            Dictionary<string, object> points = Wait(written);
            // Written coils arrive as boxed ints at the server addresses, one above the client's
            // "00012".
            Assert.Equal(new object[] { 1, 0, 1 }, new[] { points["00013"], points["00014"], points["00015"] });
            // The write's completion reports status "0" under the start address that the client
            // passed.
            Assert.Equal("0", Wait(replies)["00012"]);
        }

        [Fact]
        public void WritesMixedCoilsOneFrameEach()
        {
            Coils(false, false);
            var replies = new BlockingCollection<Dictionary<string, string>>();
            ModbusProtocol_2 client = new ModbusProtocol_2();
            client.WriteMixedDataComplete += (s, v) => replies.Add(v);

            client.WriteMixedData("127.0.0.1", port, "1", CommandCode.WriteMixed, new[,] { { "00012", "1" }, { "00013", "0" } });

            // Each mixed point is sent in its own frame, so the server raises one write event per
            // point, in order.
            Assert.Equal(1, Wait(written)["00013"]);
            Assert.Equal(0, Wait(written)["00014"]);
            Assert.Equal("0", Wait(replies)["00012"]);
        }

        [Fact]
        public void ReadsRegistersBySiemensAddress()
        {
            // MW0010 is byte 10, register 5, which the server keeps as 40006
            Registers(6, 1234, -5);
            var replies = new BlockingCollection<Dictionary<string, string>>();
            SiemensModbusProtocol client = new SiemensModbusProtocol();
            client.ReadSeriesDataComplete += (s, v) => replies.Add(v);

            // The byte address MW0010 maps to register 5, which the server stores as 40006.
            client.ReadSeriesData("127.0.0.1", port, "1", CommandCode.ReadInt16, "MW0010", 2);

            Dictionary<string, string> values = Wait(replies);
            // Reply keys use five digits and step by two, one register being two bytes.
            Assert.Equal("1234", values["MW00010"]);
            Assert.Equal("-5", values["MW00012"]);
        }

        [Fact]
        public void WritesRegistersBySiemensAddress()
        {
            Registers(6, 0, 0);
            var replies = new BlockingCollection<Dictionary<string, string>>();
            SiemensModbusProtocol client = new SiemensModbusProtocol();
            client.WriteSeriesDataComplete += (s, v) => replies.Add(v);

            client.WriteSeriesData("127.0.0.1", port, "1", CommandCode.WirteInt16, "MW0010", new[] { "7", "-2" });

            Dictionary<string, object> points = Wait(written);
            // Register writes reach the server as shorts, with the sign kept.
            Assert.Equal((short)7, points["40006"]);
            Assert.Equal((short)-2, points["40007"]);
            // The status is keyed by the address exactly as passed ("MW0010"), not in the
            // five-digit form the reads use.
            Assert.Equal("0", Wait(replies)["MW0010"]);
        }

        [Fact]
        public void LoopBackAnswers()
        {
            Coils(true);
            var replies = new BlockingCollection<Dictionary<string, string>>();
            ModbusProtocol_2 client = new ModbusProtocol_2();
            client.LoopBackComplete += (s, v) => replies.Add(v);

            client.LoopBack("127.0.0.1", port, "1", "00012");

            // The value of server coil 00013 is reported under the client address "00012".
            Assert.Equal("1", Wait(replies)["00012"]);
        }

        [Fact]
        public void ReadsMettlerWeight()
        {
            // the weight 123456 = 0x0001E240 comes low word first from registers 11 and 12
            Registers(12, unchecked((short)0xE240), 0x0001);
            var replies = new BlockingCollection<Dictionary<string, string>>();
            ModbusProtocol_2 client = new ModbusProtocol_2();
            client.ReadMettlerDataComplete += (s, v) => replies.Add(v);

            client.ReadMettlerData("127.0.0.1", port, "1", 5);

            // Registers(12, ...) seeds 40012 and 40013, and the combined 32-bit value is reported
            // under the key "1".
            Assert.Equal("123456", Wait(replies)["1"]);
        }

        [Fact]
        public void CustomFunctionCodeRefreshesThenTimesOut()
        {
            var events = new BlockingCollection<string>();
            // The server raises refresh on function 0x41 and ClientDisconnected when the link
            // drops, and the test expects them in that order.
            server.CustomFunCodeRefreshWOEvent += () => events.Add("refresh");
            server.ClientDisconnected += c => events.Add("closed");
            ModbusProtocol_2 client = new ModbusProtocol_2();

            client.TxCustomFunCode("127.0.0.1", port, "1", CommandCode.CustomFunctionCode);

            Assert.Equal("refresh", Wait(events));
            // 0x41 has no reply, so the client gives up after its 5 s timeout and drops the link
            Assert.Equal("closed", Wait(events, 8000));
        }

        [Fact]
        public void ExceptionRepliesGiveNoValuesAndTheErrorCode()
        {
            var reads = new BlockingCollection<Dictionary<string, string>>();
            var writes = new BlockingCollection<Dictionary<string, string>>();
            ModbusProtocol_2 reader = new ModbusProtocol_2();
            reader.ReadSeriesDataComplete += (s, v) => reads.Add(v);
            SiemensModbusProtocol writer = new SiemensModbusProtocol();
            writer.WriteSeriesDataComplete += (s, v) => writes.Add(v);

            // no such points on the server: exception 02, illegal data address
            reader.ReadSeriesData("127.0.0.1", port, "1", CommandCode.ReadBool, "00050", 1);
            writer.WriteSeriesData("127.0.0.1", port, "1", CommandCode.WirteInt16, "MW0100", new[] { "1" });

            // An exception reply to a read gives an empty dictionary.
            Assert.Empty(Wait(reads));
            // "90" is the write-multiple-registers function 0x10 with the Modbus exception bit
            // 0x80 set, and "02" is the exception code.
            Assert.Equal("90_02", Wait(writes)["MW0100"]);
        }
    }
}
