/*
 * Tests SemiScale against Plc, an in-memory ISubServer that completes each group write and each
 * handshake at once and records it in a blocking collection. Plc accepts writes unless Refuse is
 * set. Scale installs a one-channel DeviceServer and this Plc in the static
 * SystemClass.SubsystemSetting, builds a SemiScale, and waits for the groups in groupsMade to be
 * created. Each test then calls one SemiScale method, takes the matching write or handshake with
 * Next, and checks the item values, the client handles, the handle passed with the write, and the
 * events SemiScale raises in return. The shared collection attribute keeps these tests from
 * running in parallel with others that set the same static settings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork;
using Melvirix.MicroScale.Business.Common.SystemManage;
using Melvirix.MicroScale.Business.CustomScale;
using Xunit;

namespace AutoScale.Tests.Templates
{
    /// <summary>
    /// 023's SemiScale against a PLC sub-server. No sub-server implementation is built (034 is left
    /// out), so the PLC here is the test's own: it keeps what is written and answers each write and
    /// handshake as a PLC that accepts them, or refuses them when told to.
    /// </summary>
    [Collection("SubsystemSetting")]
    public class SemiScaleTests
    {
        private class Plc : ISubServer
        {
            /// <summary>
            /// Each entry holds the group name, copies of the written items, and the handle passed
            /// with the write.
            /// </summary>
            public readonly BlockingCollection<Tuple<string, Item[], object>> Writes = new BlockingCollection<Tuple<string, Item[], object>>();
            public readonly BlockingCollection<string> Handshakes = new BlockingCollection<string>();
            /// <summary>
            /// GetOrAdd keys groups by name, so creating a name a second time returns the Group
            /// made first.
            /// </summary>
            public readonly ConcurrentDictionary<string, Group> Groups = new ConcurrentDictionary<string, Group>();
            /// <summary>
            /// Volatile because the test thread sets it while writes may run on SemiScale's
            /// threads.
            /// </summary>
            public volatile bool Refuse;

            public ISubGroup CreateGroup(Group<Item> g) { return Groups.GetOrAdd(g.Name, n => new Group(this, g)); }
            public ISubGroup CreateGroup(Channel<Group<Item>> channel, string name)
            {
                // A name missing from the channel gets an empty group of that name instead of
                // failing.
                return CreateGroup(channel.ListItems.FirstOrDefault(g => g.Name == name) ?? new Group<Item> { Name = name, ListItems = new List<Item>() });
            }
            public IPCRequestHandshake CreatePCRequestHandshake(Group<Item> g) { return new Handshake(this, g.Name); }
            public IPCRequestHandshake CreatePCRequestHandshake(Channel<Group<Item>> channel, string name) { return new Handshake(this, name); }
            /// <summary>
            /// PLC-request handshakes are not created; both overloads return null.
            /// </summary>
            public IPLCRepuestHandshake CreatePLCRepuestHandshake(Group<Item> g) { return null; }
            public IPLCRepuestHandshake CreatePLCRepuestHandshake(Channel<Group<Item>> channel, string name) { return null; }

            public class Group : ISubGroup
            {
                private readonly Plc plc;
                public Group(Plc plc, Group<Item> g) { this.plc = plc; DeviceGroup = g; }
                public Group<Item> DeviceGroup { get; set; }
                public event ReceiveEvent.AsyncReadCompleteEventHandler AsyncReadComplete;
                public event ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;
                public event ReceiveEvent.DataChangedEventHandler DataChanged;
                /// <summary>
                /// Reads complete at once and hand back the items unchanged; no values are filled
                /// in.
                /// </summary>
                public void AsyncRead(Item[] items, object handle) { AsyncReadComplete?.Invoke(items, handle); }
                /// <summary>
                /// Clears every item's Value and reports success.
                /// </summary>
                public bool ResetDeviceGroupValue() { DeviceGroup.ListItems.ForEach(i => i.Value = null); return true; }
                public void AsyncWrite(Item[] items, object handle)
                {
                    // Copies are taken before ResultID is set and before any handler runs, so
                    // later changes to the items do not alter what was recorded; null items stay
                    // null and keep their positions.
                    Item[] sent = items.Select(i => i == null ? null : new Item { ClientHandle = i.ClientHandle, Name = i.Name, Value = i.Value }).ToArray();
                    plc.Writes.Add(Tuple.Create(DeviceGroup.Name, sent, handle));
                    // The completion event fires in both cases; a refusal shows only as ResultID
                    // false on each item.
                    foreach (Item i in items.Where(i => i != null)) i.ResultID = !plc.Refuse;
                    AsyncWriteComplete?.Invoke(items, handle);
                }
                /// <summary>
                /// Raises DataChanged with the group's TransactionID, as a PLC-side value change
                /// would.
                /// </summary>
                public void Change(Item[] items) { DataChanged?.Invoke(items, DeviceGroup.TransactionID); }
            }

            private class Handshake : IPCRequestHandshake
            {
                private readonly Plc plc; private readonly string name;
                public Handshake(Plc plc, string name) { this.plc = plc; this.name = name; }
                public event ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;
                /// <summary>
                /// Records the handshake name, then reports completion immediately with a null
                /// argument.
                /// </summary>
                public void DeviceAction() { plc.Handshakes.Add(name); DeviceActionComplete?.Invoke(null); }
                public void Refresh() { }
                public void Dispose() { }
            }
        }

        private static Item Point(string name, int handle, int digits = 0) { return new Item { Name = name, ClientHandle = handle, DecimalDigit = digits }; }

        private static Group<Item> G(string name, int transactionId, params Item[] items) { return new Group<Item> { Name = name, TransactionID = transactionId, ListItems = items.ToList() }; }

        /// <summary>
        /// Scale waits for these five groups; DeviceState is not among them.
        /// </summary>
        private static readonly string[] groupsMade = { "SystemReset", "PCControlPause", "SystemStatusFlag", "WeighingLight", "MStationManual" };

        /// <summary>
        /// Skips items that do not match until one does, within 5 s overall. Math.Max keeps the
        /// timeout at least 1 ms, because TryTake treats -1 as an infinite wait and throws on other
        /// negative values.
        /// </summary>
        private static T Next<T>(BlockingCollection<T> c, Func<T, bool> wanted)
        {
            T item;
            DateTime end = DateTime.Now.AddSeconds(5);
            while (c.TryTake(out item, Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds)))
                if (wanted(item)) return item;
            throw new TimeoutException("nothing came");
        }

        /// <summary>
        /// A scale on channel SemiScale01, with its groups created.
        /// </summary>
        private static SemiScale Scale(Plc plc)
        {
            // Each group's TransactionID (100 to 500) is what later comes back as the handle of
            // its writes.
            var channel = new Channel<Group<Item>>
            {
                LineNo = "SemiScale01",
                ListItems = new List<Group<Item>>
                {
                    G("DeviceState", 100, Point("State", 1)),
                    G("SystemReset", 200, Point("Reset1", 1), Point("Reset2", 2)),
                    G("PCControlPause", 300, Point("Pause", 1)),
                    G("SystemStatusFlag", 350, Point("STA_FG", 1)),
                    G("WeighingLight", 400, Point("R", 1), Point("G", 2), Point("Y", 3)),
                    G("MStationManual", 500, Point("UpRealSubt", (int)MStationOperationEnum.MStationUpRealSubtInit), Point("StepDeviation", 1064, 1),
                        Point("PositStop", 1113), Point("Station", 1066), Point("Door", 1072), Point("Feeding", 1073)),
                }
            };
            // Static settings that SemiScale reads when it is built, so they must be set before
            // the constructor runs.
            SystemClass.SubsystemSetting.IDeviceService = new DeviceServer { ListItems = new List<Channel<Group<Item>>> { channel } };
            SystemClass.SubsystemSetting.ISubServer = plc;
            SemiScale scale = new SemiScale();
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!groupsMade.All(plc.Groups.ContainsKey) && DateTime.Now < end) Thread.Sleep(20);
            Thread.Sleep(200);
            return scale;
        }

        [Fact]
        public void Reset_zeroes_the_control_points_then_runs_the_restart_handshake()
        {
            Plc plc = new Plc();
            SemiScale scale = Scale(plc);
            var resets = new BlockingCollection<bool>();
            scale.ESystemReset += () => resets.Add(true);

            scale.SystemResetOFF();

            var write = Next(plc.Writes, w => w.Item1 == "SystemReset");
            // Both reset points are written "0" before the DeviceRestart handshake, and
            // ESystemReset fires after it.
            Assert.Equal(new[] { "0", "0" }, write.Item2.Select(i => i.Value));
            Assert.Equal("DeviceRestart", Next(plc.Handshakes, h => h == "DeviceRestart"));
            Assert.True(resets.TryTake(out _, 5000));
        }

        [Fact]
        public void Pause_on_and_off_reach_the_plc_and_come_back_as_the_pause_state()
        {
            Plc plc = new Plc();
            SemiScale scale = Scale(plc);
            var paused = new BlockingCollection<bool>();
            scale.EPCPause += v => paused.Add(v);

            scale.MPause(true);
            var on = Next(plc.Writes, w => w.Item1 == "PCControlPause");
            Assert.Equal("1", on.Item2.Single().Value);
            // The handle is PCControlPause's TransactionID of 300.
            Assert.Equal(300, on.Item3);
            Assert.True(paused.TryTake(out bool state, 5000) && state);

            scale.MPause(false);
            var off = Next(plc.Writes, w => w.Item1 == "PCControlPause");
            Assert.Equal("0", off.Item2.Single().Value);
            Assert.True(paused.TryTake(out state, 5000));
            Assert.False(state);

            // the status flag (1 production, 2 pause) comes back as the flag that was written
            var flags = new BlockingCollection<int>();
            scale.ESystemStatusFlag += f => flags.Add(f);
            // Status flag 2 is written, and ESystemStatusFlag reports the same value back.
            scale.WriteSystemStatusFlag(2);
            Assert.Equal("2", Next(plc.Writes, w => w.Item1 == "SystemStatusFlag").Item2.Single().Value);
            Assert.True(flags.TryTake(out int flag, 5000));
            Assert.Equal(2, flag);

            // a write the PLC refuses leaves the pause state unreported
            plc.Refuse = true;
            scale.MPause(true);
            Next(plc.Writes, w => w.Item1 == "PCControlPause");
            // A short 500 ms wait is enough, since no event is expected.
            Assert.False(paused.TryTake(out state, 500));
        }

        [Fact]
        public void Weighing_light_lights_one_lamp_and_reports_the_signal_back()
        {
            Plc plc = new Plc();
            SemiScale scale = Scale(plc);
            var lights = new BlockingCollection<WeighingLightSignalEnum>();
            scale.EWeighingLight += s => lights.Add(s);

            scale.WriteWeighingLightSignal(WeighingLightSignalEnum.Red);
            var red = Next(plc.Writes, w => w.Item1 == "WeighingLight");
            // Values follow the group's item order R, G, Y, so only the red point is set.
            Assert.Equal(new[] { "1", "0", "0" }, red.Item2.Select(i => i.Value));
            // The handle is WeighingLight's TransactionID plus the signal's enum value.
            Assert.Equal(400 + (int)WeighingLightSignalEnum.Red, red.Item3);
            Assert.True(lights.TryTake(out WeighingLightSignalEnum back, 5000));
            Assert.Equal(WeighingLightSignalEnum.Red, back);

            // any signal other than red, green or yellow puts all lamps out
            scale.WriteWeighingLightSignal(WeighingLightSignalEnum.Under);
            Assert.Equal(new[] { "0", "0", "0" }, Next(plc.Writes, w => w.Item1 == "WeighingLight").Item2.Select(i => i.Value));
        }

        [Fact]
        public void Station_position_is_sent_with_its_flag_in_the_point_units()
        {
            Plc plc = new Plc();
            SemiScale scale = Scale(plc);

            scale.WriteMStationPosit(MStationOperationEnum.MStationUpRealSubtInit, 12);

            var write = Next(plc.Writes, w => w.Item1 == "MStationManual");
            // The first item is the operation's flag point, set to "1".
            Assert.Equal("1", write.Item2[0].Value);
            Assert.Equal(1064, write.Item2[1].ClientHandle);
            // 12 at 1 decimal digit is sent as 120, the value times 10.
            Assert.Equal("120", write.Item2[1].Value);
        }

        [Fact]
        public void Feed_in_sends_the_station_and_door_with_the_stop_and_feeding_flags()
        {
            Plc plc = new Plc();
            SemiScale scale = Scale(plc);

            scale.WriteMStationFeedin(5, 3);

            var write = Next(plc.Writes, w => w.Item1 == "MStationManual");
            // PositStop 1, station 5, door 3 and Feeding 1 go out together in one write, in the
            // group's item order.
            Assert.Equal(new[] { "1113=1", "1066=5", "1072=3", "1073=1" }, write.Item2.Select(i => i.ClientHandle + "=" + i.Value));
        }
    }
}
