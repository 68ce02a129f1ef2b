using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using AutoScale.BarcodePrint;
using AutoScale.BLL.Forms;
using AutoScale.Business.StationUI;
using AutoScale.Business.StationUI.OnLineManual;
using AutoScale.Tests.DeviceService;
using AutoScale.Tests.Forms;
using Device = DeviceService.Device.Device;
using Group = DeviceService.Device.Group;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

namespace AutoScale.Tests.MSOld
{
    /// <summary>
    /// The online micro-scale station (MicroScaleMS_Old) is a WPF control; what runs without WPF is the work
    /// order it feeds into the containers (the next ready order read through B_WorkOrder, the database a SQL
    /// peer) and its PLC link, MicroScaleMSLink, against a Fatek peer on 127.0.0.1. Its manual scale
    /// (ManualScaleMS_Old) runs from a copy of AutoScale.exe whose two station controls derive from object,
    /// as Mono has no WPF.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class MicroScaleMSTests : PeerDatabaseTest
    {
        [Fact]
        public void NextWorkOrderGivesChannelLinesToTheLineAndTheRestToTheManualScale()
        {
            peer.Answer = sql => sql.Contains("t_MFG_WorkOrder") ? Table("DenseRank,WorkOrderNo,ProductNo,Batch,CurrentBatch,IsJump,ChannelNo,MaterialNo,MaterialName,SetValue,Tolerance",
                new object[] { "1", "WO1", "P1", "5", "3", "False", "3", "M3", "Pigment", "0.25", "0.01" },
                new object[] { "1", "WO1", "P1", "5", "3", "False", "", "M9", "Resin", "1.5", "0.1" }) : null;

            // The peer answers this query with one channel line and one hand line.
            WorkCommandModel order = WorkCommandModel.FromWorkOrder(new B_WorkOrder().GetWorkOrder((object)0).Tables[0]);

            Assert.Equal("WO1", order.WorkOrderNo);
            Assert.Equal(3, order.CurrentBatch);
            var line = order.listFormulaModels.Single();
            // ChannelNo "3" becomes "NO.03" and sorts as 3.
            Assert.Equal("NO.03", line.ChannelNo);
            Assert.Equal(3, line.ChannelNo_Sort);
            // The upper limit is the set value plus tolerance: 0.25 + 0.01 = 0.26.
            Assert.Equal(0.26m, line.OverproofUp);
            // A line with an empty ChannelNo goes to the outside list, which the manual scale
            // weighs.
            Assert.Equal("M9", order.listOutsideFormulaModels.Single().MaterialNo);
            // The lower limit is 1.5 - 0.1 = 1.4.
            Assert.Equal(1.4m, order.listOutsideFormulaModels.Single().OverproofDown);
            var container = order.Lines(order.listOutsideFormulaModels).Single();
            Assert.Equal(3, container.CurrentBatch);
            Assert.Equal(AutoScale.Model.ManualPC.MaterialMeteringStateEnum.DownLoad, container.MaterialMeteringState);
        }

        [Fact]
        public void UploadHandshakeReadsTheChannelWeightsAndEndsOnceThePlcDropsItsRequest()
        {
            using (FatekPeer plc = new FatekPeer())
            {
                // The device map is built in code with only the groups and points the link uses.
                var ds = new global::DeviceService.Device.DeviceService { Name = "MicroScaleMS", IP = "127.0.0.1", Port = plc.Port, StationNo = "1", listGroups = new List<Group>
                {
                    new Group { Name = "RealTime", listDevices = new List<Device> { new Device { Title = "Handshake", IO_Address = "M0100", Length = 2 } } },
                    new Group { Name = "Handshake", listDevices = new List<Device> { new Device { Title = "DataUpLoadStart", IO_Address = "M0100" }, new Device { Title = "DataUpLoadRequest", IO_Address = "M0101" } } },
                    new Group { Name = "DataUpLoad", listDevices = new List<Device> { new Device { Title = "Receive", IO_Address = "M0200" } } },
                    new Group { Name = "GetWeighings", listDevices = new List<Device> { new Device { Title = "01", IO_Address = "DD02300" }, new Device { Title = "02", IO_Address = "DD02302" } } },
                    new Group { Name = "Formula", listDevices = new List<Device> { new Device { Title = "MeteringControl", IO_Address = "R00100" }, new Device { Title = "NO.01", IO_Address = "DD00200", DecimalDigit = 1 } } }
                } };
                // The PLC is mid-upload: start and request are both set, and channel 01 holds
                // 000004D2, which is 1234.
                plc.Points["M0100"] = "1";
                plc.Points["M0101"] = "1";
                plc.Points["DD02300"] = "000004D2";
                var weights = new BlockingCollection<Dictionary<string, string>>();
                MicroScaleMSLink link = new MicroScaleMSLink(ds);
                link.FpUpLoad.ReadMixedDataComplete += (sender, pointValue) => weights.Add(pointValue);

                // One Poll sees the request, reads the weights and acknowledges through M0200.
                link.Poll();
                Dictionary<string, string> read;
                Assert.True(weights.TryTake(out read, 10000));
                Assert.Equal("000004D2", read["DD02300"]);
                Assert.Equal("1", plc.Points["M0200"]);

                // NO.01's 0.25 with DecimalDigit 1 is 2500, or 000009C4. Every other channel gets
                // 0, and MeteringControl goes to R00100 as four hex digits.
                link.WriteFormula((int)MeteringControl.DifferentMeasurementInBarrel, channelNo => channelNo == "NO.01" ? 0.25m : 0);
                link.EndUpLoad();
                Assert.True(SpinWait.SpinUntil(() => plc.Points.ContainsKey("DD00200"), 5000));
                Assert.Equal("0002", plc.Points["R00100"]);
                Assert.Equal("000009C4", plc.Points["DD00200"]);
                // M0200 stays set until the PLC drops its request.
                Assert.Equal("1", plc.Points["M0200"]);

                // With the request dropped, the next Poll clears M0200 and M0201 and reads no more
                // weights.
                plc.Points["M0101"] = "0";
                link.Poll();
                Assert.True(SpinWait.SpinUntil(() => plc.Points["M0200"] == "0" && plc.Points["M0201"] == "0", 5000));
                Assert.False(weights.TryTake(out read, 500));
            }
        }

        [Fact]
        public void ManualScaleWeighsBothHandLinesOfTheContainerThenRecordsAndLabelsIt()
        {
            // The whole bin is copied to a temp directory so AutoScale.exe can be rewritten there
            // while the bin copy stays as it is.
            string bin = AppDomain.CurrentDomain.BaseDirectory, dir = Path.Combine(Path.GetTempPath(), "msold" + Guid.NewGuid().ToString("N")) + "/";
            string labels = Path.Combine(dir, "labels.txt"), shipped = Path.Combine(bin, "../../../../001_AutoScale");
            Directory.CreateDirectory(Path.Combine(dir, "XML"));
            foreach (string file in Directory.GetFiles(bin, "*", SearchOption.AllDirectories))
            {
                // dir ends in "/" and file starts with bin, so the relative path is appended as it
                // stands.
                Directory.CreateDirectory(Path.GetDirectoryName(dir + file.Substring(bin.Length)));
                File.Copy(file, dir + file.Substring(bin.Length), true);
            }
            using (AssemblyDefinition exe = AssemblyDefinition.ReadAssembly(Path.Combine(bin, "AutoScale.exe")))
            {
                foreach (string name in new[] { "MicroScaleMS_Old", "ManualScaleMS_Old" })
                {
                    // Each class is made to derive from object: base constructor calls,
                    // non-framework interfaces, explicit overrides and fields of WPF types are all
                    // rerouted or dropped.
                    TypeDefinition type = exe.MainModule.GetType("AutoScale.Business.StationUI.OnLineManual." + name);
                    MethodReference objectCtor = exe.MainModule.ImportReference(typeof(object).GetConstructor(Type.EmptyTypes));
                    // This compares against the old base type, so it must run before BaseType is
                    // replaced.
                    foreach (Instruction call in type.Methods.Where(m => m.IsConstructor && m.HasBody).SelectMany(m => m.Body.Instructions))
                        if (call.OpCode == OpCodes.Call && ((MethodReference)call.Operand).DeclaringType.FullName == type.BaseType.FullName)
                            call.Operand = objectCtor;
                    type.BaseType = exe.MainModule.TypeSystem.Object;
                    foreach (InterfaceImplementation wpf in type.Interfaces.Where(i => i.InterfaceType.Scope.Name != "mscorlib" && i.InterfaceType.Scope.Name != "System").ToList())
                        type.Interfaces.Remove(wpf);
                    foreach (MethodDefinition method in type.Methods)
                        method.Overrides.Clear();
                    foreach (FieldDefinition field in type.Fields.Where(f => f.FieldType.Scope.Name.StartsWith("Presentation") || f.FieldType.Scope.Name == "WindowsBase"))
                        field.FieldType = exe.MainModule.TypeSystem.Object;
                }
                exe.Write(Path.Combine(dir, "AutoScale.exe"));
            }
            // The shipped print settings and scale parameters overwrite the ones copied from bin.
            File.Copy(Path.Combine(shipped, "PrintSettings.xml"), Path.Combine(dir, "PrintSettings.xml"), true);
            File.Copy(Path.Combine(shipped, "XML/ScaleParam.xml"), Path.Combine(dir, "XML/ScaleParam.xml"), true);
            using (FatekPeer plc = new FatekPeer())
            {
                File.WriteAllText(Path.Combine(dir, "DeviceSettings.xml"), File.ReadAllText(Path.Combine(shipped, "DeviceSettings.xml")).Replace("Port=\"500\"", "Port=\"" + plc.Port + "\""));
                Environment.SetEnvironmentVariable("TSCLIB_OUT", labels);
                // The domain runs from the copy with its own config, so it loads the rewritten
                // AutoScale.exe.
                AppDomain domain = AppDomain.CreateDomain("msold", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "AutoScale.exe.config") });
                try
                {
                    // a work order with channel line M3 (weighed on the line: 100 g) and hand lines M8 (200 g) and M9 (400 g)
                    ManualScale station = (ManualScale)domain.CreateInstanceFromAndUnwrap(Path.Combine(dir, "AutoScale.Tests.dll"), typeof(ManualScale).FullName);
                    // the start-up writes: system reset, PCReady OFF
                    Assert.True(SpinWait.SpinUntil(() => plc.Frames.Any(f => f.Contains("014501M01000")), 10000));
                    station.ContainerLeavesTheLine();
                    // the manual scale's PLC: it asks for each formula, doses its set value and hands the weight up
                    int weighed = 0, phase = 0;
                    // Points the PLC has not set read as "0".
                    Func<string, string> point = a => { string v; return plc.Points.TryGetValue(a, out v) ? v : "0"; };
                    // The dosed weight is the set value the PC wrote to DD00620, returned in
                    // DD00700 with M0105 and M0106 raised.
                    Action weigh = () => { plc.Points["DD00700"] = point("DD00620"); plc.Points["M0105"] = plc.Points["M0106"] = "1"; weighed++; };
                    // This plays the manual scale's PLC every 20 ms until the label file appears
                    // or 60 s pass. Phases 3 and 4 repeat once per hand line.
                    for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end && !File.Exists(labels); Thread.Sleep(20))
                    {
                        if (phase == 0 && point("M0100") == "1") { plc.Points["M0103"] = plc.Points["M0104"] = "1"; phase = 1; }
                        else if (phase == 1 && point("M0110") == "1") { plc.Points["M0103"] = plc.Points["M0104"] = "0"; phase = 2; }
                        else if (phase == 2 && point("M0110") == "0") { weigh(); phase = 3; }
                        else if (phase == 3 && point("M0112") == "1") { plc.Points["M0105"] = plc.Points["M0106"] = "0"; phase = 4; }
                        else if (phase == 4 && point("M0112") == "0" && weighed < 2) { weigh(); phase = 3; }
                    }
                    Assert.Equal(2, weighed);
                    Assert.True(SpinWait.SpinUntil(() => new[] { "'M8'", "'M9'" }.All(m => peer.Requests.Any(r => r.Contains("t_MFG_WeighingRecord") && r.Contains(m))), 5000));
                    // 700 is 100 g on the line plus 200 g and 400 g by hand.
                    Assert.Contains("700", File.ReadAllText(labels));
                    // "Collection was modified" is the InvalidOperationException message for a
                    // list changed while being enumerated; no log may hold it.
                    Assert.DoesNotContain(Directory.GetFiles(dir, "*.txt", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("Collection was modified"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("TSCLIB_OUT", null);
                    AutoScale.Tests.Stations.StationTest.Unload(domain);
                    try { Directory.Delete(dir, true); } catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// MicroScaleMS_Old as its constructor joins it to its manual scale (ManualScaleMS_Old on device
        /// service OnlinePCMS), in the domain of the copy; the container leaves the line with its channel
        /// line weighed and joins the manual scale's queue (OnLineManualScaleType 2: after it leaves).
        /// </summary>
        public class ManualScale : MarshalByRefObject
        {
            /// <summary>
            /// This resolves in the copy's domain, so it is the rewritten MicroScaleMS_Old.
            /// </summary>
            private static readonly Type MicroScale = typeof(WorkCommandModel).Assembly.GetType("AutoScale.Business.StationUI.OnLineManual.MicroScaleMS_Old");
            /// <summary>
            /// The constructor never runs; Set fills the fields the test needs.
            /// </summary>
            private readonly object station = FormatterServices.GetUninitializedObject(MicroScale);

            /// <summary>
            /// A null lease keeps the proxy alive however long the test runs.
            /// </summary>
            public override object InitializeLifetimeService() { return null; }

            public ManualScale()
            {
                // The static constructor runs explicitly so statics such as
                // listWorkOrderCompletionBarcodeModels exist before use.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(MicroScale.TypeHandle);
                global::Common.Mtd.OnLineManualScaleType = 2;
                Set("arrLog", new ArrayList());
                Set("b_WorkOrder", new B_WorkOrder());
                Set("b_WeighingRecord", new B_WeighingRecord());
                Set("barcodePrinter", new Printer("MicroScale01"));
                object manual = Activator.CreateInstance(MicroScale.Assembly.GetType("AutoScale.Business.StationUI.OnLineManual.ManualScaleMS_Old"), "OnlinePCMS");
                EventInfo complete = manual.GetType().GetEvent("WorkOrderBatchCompplete");
                // The manual scale's completion event is bound to the station's
                // MSScaleBatchComplete.
                complete.AddEventHandler(manual, Delegate.CreateDelegate(complete.EventHandlerType, station, "MSScaleBatchComplete"));
                Set("manualScaleMS", manual);
            }

            private void Set(string field, object value)
            {
                MicroScale.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(station, value);
            }

            public void ContainerLeavesTheLine()
            {
                // WO1 is on batch 1 of 2. M3 is on channel 3 (0.1 kg); M8 (0.2 kg) and M9 (0.4 kg)
                // are hand lines.
                WorkCommandModel order = WorkCommandModel.FromWorkOrder(Table("DenseRank,WorkOrderNo,ProductNo,Batch,CurrentBatch,IsJump,ChannelNo,MaterialNo,MaterialName,SetValue,Tolerance",
                    new object[] { "1", "WO1", "P1", "2", "1", "False", "3", "M3", "Pigment", "0.1", "0.01" },
                    new object[] { "1", "WO1", "P1", "2", "1", "False", "", "M8", "Resin", "0.2", "0.01" },
                    new object[] { "1", "WO1", "P1", "2", "1", "False", "", "M9", "Filler", "0.4", "0.01" }));
                ScaleSchedulingNotify container = new ScaleSchedulingNotify();
                order.Fill(container);
                // what the line's upload adds for the container that leaves, its channel line weighed
                ((IList)MicroScale.GetField("listWorkOrderCompletionBarcodeModels").GetValue(null)).Add(new AutoScale.Model.WorkOrderCompletionBarcodeModel
                {
                    WorkOrderNo = "WO1", ProductNo = "P1", Batch = 1, Barcode = "WO100001",
                    listWeighingRecordModels = new List<AutoScale.Model.WeighingRecordModel> { new AutoScale.Model.WeighingRecordModel { MaterialNo = "M3", ChannelNo = "NO.03", SetValue = 0.1m, WeighingValue = 0.1m } },
                    listOutsideWeighingRecordModels = new List<AutoScale.Model.WeighingRecordModel>()
                });
                // The container joins the manual scale's queue.
                MicroScale.GetMethod("AddMSScaleSchedulingModelsOut").Invoke(station, new object[] { container });
            }
        }
    }
}
