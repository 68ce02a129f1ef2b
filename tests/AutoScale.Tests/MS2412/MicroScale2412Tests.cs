using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using AutoScale.Business.StationUI;
using AutoScale.Tests.DeviceService;
using AutoScale.Tests.Forms;
using AutoScale.Tests.Foundation;
using PCManualScale.CustomScale;
using Xunit;

namespace AutoScale.Tests.MS2412
{
    /// <summary>
    /// The 2412 station (MicroScale_2412PCMS, hand-added lines weighed once the container has left) runs its
    /// line as the program joins it: the PLC is a Fatek peer on 127.0.0.1 (the shipped DeviceSettings.xml
    /// block MMicroScale2412, its port pointed at the peer), the PC manual scale's platform scale is a socat
    /// pty pair (App.config's ScaleCOM), the database a SQL peer and the label printer the TSC stand-in. The
    /// device map and the label layouts are read once per AppDomain, so the station runs in one of its own.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class MicroScale2412Tests : PeerDatabaseTest
    {
        /// <summary>
        /// This class is created inside the separate domain and reached through a proxy, so the
        /// station and its statics live there; only strings and bools cross back.
        /// </summary>
        public class Station : MarshalByRefObject
        {
            private MicroScale_2412PCMS station;
            private ManualScaleMS.PCManualScale manualScale;
            private SerialPort scale;

            public bool Run()
            {
                // These statics are set inside the station's domain, where it reads them; 2 means
                // the manual scale weighs after the container leaves.
                global::Common.Mtd.OnLineManualScaleType = 2;
                AutoScale.BarcodePrint.SystemClass.SysteSetting.PrintBarcode = true;
                station = new MicroScale_2412PCMS();
                // Private fields are walked down to the platform scale's SerialPort, so
                // ScaleReading can raise its DataReceived.
                manualScale = Loopback.Field<ManualScaleMS.PCManualScale>(station, "PCManualScale");
                object template = typeof(ManualScaleMS.PCManualScale).GetField("template", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manualScale);
                object port = typeof(PlatformScale).GetField("scalePort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(((global::PCManualScale.CustomScaleTemplate.PCManualScaleTemplate)template).platformScale);
                scale = Loopback.Field<SerialPort>(port, "ComDevice");
                return station.Run();
            }

            /// <summary>the containers on the line, the one that leaves next first ("" for an empty one)</summary>
            public string[] Line()
            {
                return station.qScaleSchedulingModels.Select(c => c.isWeighing ? c.WorkOrderNo + "/" + c.CurrentBatch : "").ToArray();
            }

            public string OnManualScale()
            {
                // " weighing" is appended only while SystemMetering is set.
                return manualScale.CurrentWorkOrder.WorkOrderNo + "/" + manualScale.CurrentWorkOrder.CurrentBatch + (manualScale.CurrentWorkOrder.CurrentState.SystemMetering ? " weighing" : "");
            }

            public void ScaleReading()
            {
                Loopback.RaiseDataReceived(scale);
            }
        }

        private readonly FatekPeer plc = new FatekPeer();
        private readonly PtyPair pty = new PtyPair();
        private readonly string label = Path.Combine(Path.GetTempPath(), "tsclib-" + Guid.NewGuid().ToString("N") + ".txt");
        private readonly string[] files = { "DeviceSettings.xml", "PrintSettings.xml", "XML/ScaleParam.xml" };
        private readonly string[] filesBefore;
        private readonly AppDomain domain;
        private readonly Station station;

        public MicroScale2412Tests()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string config = Path.Combine(bin, "AutoScale.exe.config");
            // Only the text up to the first comma is replaced, so settings after it stay; the
            // platform scale reads from end A of the pty pair.
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "key=\"ScaleCOM\" value=\"[^,]*", "key=\"ScaleCOM\" value=\"" + pty.A));
            string repo = bin;
            while (!File.Exists(Path.Combine(repo, "001_AutoScale", "DeviceSettings.xml")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            // Earlier contents are kept, null where a file did not exist, so Dispose can restore
            // or delete each one.
            filesBefore = files.Select(f => File.Exists(Path.Combine(bin, f)) ? File.ReadAllText(Path.Combine(bin, f)) : null).ToArray();
            // Every Port="500" in the shipped device map becomes the PLC peer's port.
            File.WriteAllText(Path.Combine(bin, files[0]), File.ReadAllText(Path.Combine(repo, "001_AutoScale", "DeviceSettings.xml")).Replace("Port=\"500\"", "Port=\"" + plc.Port + "\""));
            for (int i = 1; i < files.Length; i++)
                File.Copy(Path.Combine(repo, "001_AutoScale", files[i]), Path.Combine(bin, files[i]), true);
            // The label printer writes to this file, which the test reads back.
            Environment.SetEnvironmentVariable("TSCLIB_OUT", label);
            // WO1 has 2 batches and is on batch 1. M1 is channel 1's line (0.25 kg) and M9, with
            // no channel, the hand line (0.3 kg). Other queries get null.
            peer.Answer = sql => sql.Contains("DENSE_RANK") ? Table("DenseRank,WorkOrderNo,ProductNo,Batch,CurrentBatch,IsJump,ChannelNo,MaterialNo,MaterialName,SetValue,Tolerance",
                new object[] { "1", "WO1", "P1", "2", "1", "False", "1", "M1", "Pigment", "0.25", "0.01" },
                new object[] { "1", "WO1", "P1", "2", "1", "False", "", "M9", "Resin", "0.3", "0.01" }) : null;
            // ApplicationBase is bin, so the domain loads the same assemblies and the files just
            // written.
            domain = AppDomain.CreateDomain("ms2412", null, new AppDomainSetup { ApplicationBase = bin });
            station = (Station)domain.CreateInstanceAndUnwrap(typeof(Station).Assembly.FullName, typeof(Station).FullName);
        }

        public override void Dispose()
        {
            Stations.StationTest.Unload(domain);
            for (int i = 0; i < files.Length; i++)
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, files[i]);
                // null means the file was absent before, so it is deleted rather than written.
                if (filesBefore[i] == null) File.Delete(file); else File.WriteAllText(file, filesBefore[i]);
            }
            plc.Dispose();
            pty.Dispose();
            base.Dispose();
        }

        /// <summary>One upload handshake of the PLC: the weight of channel 1 is 250 g, the PC reads it and ends the handshake.</summary>
        private void Upload()
        {
            // 0x9C4 is 2500, the 250 g in tenths of a gram.
            plc.Points["DD02300"] = "000009C4";
            plc.Points["M0100"] = "1";
            plc.Points["M0101"] = "1";
            // The PC signals M0200 once it has read; dropping M0101 must make it clear M0200. Each
            // wait is capped at 5 s.
            Assert.True(SpinWait.SpinUntil(() => plc.Points.ContainsKey("M0200") && plc.Points["M0200"] == "1", 5000));
            plc.Points["M0101"] = "0";
            Assert.True(SpinWait.SpinUntil(() => plc.Points["M0200"] == "0", 5000));
        }

        /// <summary>
        /// A reading is sent every 100 ms for ms milliseconds, so the scale sees a steady weight
        /// that long; 3500 ms gives 35 readings.
        /// </summary>
        private void Hold(string reading, int ms)
        {
            for (int t = 0; t < ms; t += 100)
            {
                pty.Device.Write(reading + "\r");
                station.ScaleReading();
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void ContainerIsWeighedOnBothScalesThenLabelledAndRecordedAndTheNextStarts()
        {
            Assert.True(station.Run());
            string[] line = station.Line();
            Assert.Equal(12, line.Length);
            // The newest container is at the end of the line: WO1/1 has just entered.
            Assert.Equal("WO1/1", line.Last());
            Assert.True(SpinWait.SpinUntil(() => plc.Points.ContainsKey("DD00200"), 5000));
            // Channel 1's formula is 0.25 kg, which is 2500 tenths of a gram, or 000009C4.
            Assert.Equal("000009C4", plc.Points["DD00200"]);

            // the container passes the twelve scales; the order's second batch enters behind it
            for (int i = 0; i < 12; i++)
                Upload();
            Assert.Equal(new[] { "WO1/2" }, station.Line().Where(c => c != "").ToArray());
            Assert.Contains(peer.Requests, r => r.Contains("[t_MFG_WeighingRecord]") && r.Contains("'M1'") && r.Contains("0.25"));
            Assert.True(SpinWait.SpinUntil(() => station.OnManualScale() == "WO1/1 weighing", 5000));
            Upload();

            // A steady 0.30 kg, M9's set value, ends the hand weighing, and the manual scale moves
            // on to WO1/2.
            Hold("+  0.30 kg", 3500);
            Assert.True(SpinWait.SpinUntil(() => station.OnManualScale() == "WO1/2 weighing", 5000));
            string closed = string.Join("\n", peer.Requests.Where(r => r.Contains("t_MFG_WorkOrderCompletionBarcode") || r.Contains("'M9'")));
            Assert.Contains("'WO1'", closed);
            Assert.Contains("0.3", closed);
            string[] printed = File.ReadAllLines(label);
            Assert.Contains(printed, l => l.Contains("WO: WO1"));
            Assert.Contains(printed, l => l.Contains("Batch: 1"));
            // 550 g is the 250 g from channel 1 plus the 300 g weighed by hand.
            Assert.Contains(printed, l => l.Contains("Weight: 550 g"));
        }
    }
}
