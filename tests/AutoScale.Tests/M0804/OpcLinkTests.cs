/*
 * Each step has one side set points and the other observe them. The PLC client writes and reads
 * through its own subscription. The scale's events are collected as labels in a queue that saw
 * drains in order, while until polls a point or a field for up to five seconds. The second test
 * connects one DeviceOpcNetEx.Server twice, the second time to a name other than the one
 * OPCDA_SERVERS is set to.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CustomScale.Business.Common.SystemManage.SystemClass;
using CustomScale.Business.CustomModel;
using CustomScale.Business.PropertyUI;
using Opc;
using Opc.Da;
using OPC.MicroScale.Business.CustomScale;
using Xunit;

namespace AutoScale.Tests.M0804
{
    /// <summary>
    /// M0804's OPC link as the program joins it: OPCSystemSetting connects to the server that the
    /// shipped OPCSettings.xml names (the OPC DA stand-in, told by OPCDA_SERVERS that it runs here), and
    /// the machine class's PLC link (TwoBarrelsScale, as AScaleForTwoBarrels makes it over the template's
    /// MeasuringRealValue; the template itself is WPF and does not run here) works over that server. The
    /// test plays the PLC as a second client of the same server: it writes the points a PLC sets and
    /// reads those the station writes.
    /// </summary>
    public class OpcLinkTests
    {
        [Fact]
        public void StationAndPlcMeetInTheServersPoints()
        {
            string settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OPCSettings.xml");
            // Sets OPCDA_SERVERS to the ServerName of the DeviceServer element in OPCSettings.xml
            // before OPCSystemSetting's connection is checked.
            Environment.SetEnvironmentVariable("OPCDA_SERVERS", XDocument.Load(settings).Root.Element("DeviceServer").Attribute("ServerName").Value);
            Assert.True(OPCSystemSetting.IOPCServer.ConnectionStatus);

            var line = OPCSystemSetting.deviceService.ListItems.Single(c => c.LineNo == "1");
            var plc = (Opc.Da.Server)new OpcCom.ServerEnumerator().GetAvailableServers(Specification.COM_DA_20, "127.0.0.1", null).Single();
            plc.Connect();
            Subscription points = plc.CreateSubscription(new SubscriptionState { Name = "PLC", Active = true });
            // An item's full name is the line name, a dot and the point's ItemID, and it carries
            // the point's Byte as DeviceByte; on a line named L1, "FormulaWrite.FormulaNo" becomes
            // L1.FormulaWrite.FormulaNo.
            Func<string, Item> point = name => line.ListItems.SelectMany(g => g.ListItems.Select(p => new Item { ItemName = line.Name + "." + p.ItemID, DeviceByte = p.Byte }))
                .Single(i => i.ItemName == line.Name + "." + name);
            // A write passes only if the server's result for its single item succeeded.
            Action<string, object> set = (name, value) => Assert.True(points.Write(new[] { new ItemValue(point(name)) { Value = value } })[0].ResultID.Succeeded());
            Func<string, object> get = name => points.Read(new[] { point(name) })[0].Value;

            // Handlers add labels from whatever thread raises them; saw skips labels that came
            // before the one expected and fails once five seconds pass with nothing new taken.
            var seen = new BlockingCollection<string>();
            Action<string> saw = expected =>
            {
                string s;
                while (seen.TryTake(out s, 5000)) if (s == expected) return;
                Assert.Fail("not raised: " + expected);
            };
            // Polls every 20 ms for up to five seconds, then asserts the condition once more, so a
            // success that arrives at the deadline still passes.
            Action<Func<bool>> until = done =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                while (!done() && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
                Assert.True(done());
            };
            var realValue = new MeasuringRealValueNotify();
            var scale = new TwoBarrelsScale(OPCSystemSetting.IOPCServer, OPCSystemSetting.deviceService, 1, realValue);
            scale.EConnectionRealTime += value => seen.Add("link " + value);
            scale.EFormulaRequest += () => seen.Add("formula request");
            scale.ESystemRunComplete += () => seen.Add("run complete");
            // Only alarms whose value is true go into the label, joined with commas.
            scale.EAlarmRealTime += alarms => seen.Add(string.Join(",", alarms.Where(a => a.Value).Select(a => "alarm " + a.Key)));

            set("DeviceState.Connection", true);
            // The PLC's Connection point must reach the station as an EConnectionRealTime of true.
            saw("link True");

            set("SystemReset.Run", true);
            // The reset must run its callback and clear the Run point set just before, along with
            // Pause.
            scale.SystemReset(() => seen.Add("reset"));
            saw("reset");
            Assert.Equal(false, get("SystemReset.Run"));
            Assert.Equal(false, get("SystemReset.Pause"));

            scale.AutoManual(false, () => seen.Add("manual"));
            saw("manual");
            Assert.Equal(false, get("PCControlAutoManual.Auto"));
            Assert.Equal(true, get("PCControlAutoManual.Manual"));

            // SetValue 12.5m must read back as the string "12.5", and ConduitSerialNo as the
            // integer 3.
            scale.FormulaWrite(new FormulaDetailModel { FormulaNo = "F07", BucketNo = "B03", ConduitSerialNo = 3, SetValue = 12.5m });
            until(() => Equals(get("FormulaWrite.FormulaNo"), "F07"));
            Assert.Equal("B03", get("FormulaWrite.BucketNo"));
            Assert.Equal(3, get("FormulaWrite.ConduitSerialNo"));
            Assert.Equal("12.5", get("FormulaWrite.SetValue"));

            // the PLC asks for a formula: Start and Request on, the station answers, the PLC lets go
            set("FormulaRequest.Start", true);
            set("FormulaRequest.Request", true);
            // The station must raise both Receive and Complete while Request is on, and once the
            // PLC releases Request and Start, Receive must drop again.
            until(() => Equals(get("FormulaRequest.Receive"), true) && Equals(get("FormulaRequest.Complete"), true));
            set("FormulaRequest.Request", false);
            set("FormulaRequest.Start", false);
            saw("formula request");
            Assert.Equal(false, get("FormulaRequest.Receive"));

            set("Alarm.EmergencyStop", true);
            saw("alarm 1001");

            set("RealTime.WorkOrderNo1", "WO7");
            set("RealTime.ScaleRealValue1", 1234);
            set("RealTime.scale1_alarm", true);
            // ScaleRealValue1 is written as 1234 and must read back as "12.34", two decimal places
            // down.
            until(() => realValue.WorkOrderNo1 == "WO7" && realValue.ScaleRealValue1 == "12.34" && realValue.scale1_alarm);

            set("SystemRun.RunComplete", true);
            saw("run complete");
        }

        [Fact]
        public void ConnectToAServerNotFoundFailsAfterAnEarlierConnect()
        {
            XElement named = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OPCSettings.xml")).Root.Element("DeviceServer");
            string name = named.Attribute("ServerName").Value, host = named.Attribute("RemoteIP").Value;
            Environment.SetEnvironmentVariable("OPCDA_SERVERS", name);
            var server = new DeviceOpcNetEx.Server();
            Assert.True(server.ConnectRemoteServer(new global::DeviceService.Device.DeviceServer { ServerName = name, RemoteIP = host }));
            // The same server object has already connected once, and the second connect, with 2
            // appended to the name, must still return false.
            Assert.False(server.ConnectRemoteServer(new global::DeviceService.Device.DeviceServer { ServerName = name + "2", RemoteIP = host }));
        }
    }
}
