using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using AutoScale.BLL.Forms;
using AutoScale.Business.StationUI;
using AutoScale.Business.StationUI.OnLineManual;
using AutoScale.Tests.DeviceService;
using AutoScale.Tests.Forms;
using Device = DeviceService.Device.Device;
using Group = DeviceService.Device.Group;
using Xunit;

namespace AutoScale.Tests.MSOld
{
    /// <summary>
    /// The online micro-scale station (MicroScaleMS_Old) is a WPF control; what runs without WPF is the work
    /// order it feeds into the containers (the next ready order read through B_WorkOrder, the database a SQL
    /// peer) and its PLC link, MicroScaleMSLink, against a Fatek peer on 127.0.0.1.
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

            WorkCommandModel order = WorkCommandModel.FromWorkOrder(new B_WorkOrder().GetWorkOrder((object)0).Tables[0]);

            Assert.Equal("WO1", order.WorkOrderNo);
            Assert.Equal(3, order.CurrentBatch);
            var line = order.listFormulaModels.Single();
            Assert.Equal("NO.03", line.ChannelNo);
            Assert.Equal(3, line.ChannelNo_Sort);
            Assert.Equal(0.26m, line.OverproofUp);
            Assert.Equal("M9", order.listOutsideFormulaModels.Single().MaterialNo);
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
                var ds = new global::DeviceService.Device.DeviceService { Name = "MicroScaleMS", IP = "127.0.0.1", Port = plc.Port, StationNo = "1", listGroups = new List<Group>
                {
                    new Group { Name = "RealTime", listDevices = new List<Device> { new Device { Title = "Handshake", IO_Address = "M0100", Length = 2 } } },
                    new Group { Name = "Handshake", listDevices = new List<Device> { new Device { Title = "DataUpLoadStart", IO_Address = "M0100" }, new Device { Title = "DataUpLoadRequest", IO_Address = "M0101" } } },
                    new Group { Name = "DataUpLoad", listDevices = new List<Device> { new Device { Title = "Receive", IO_Address = "M0200" } } },
                    new Group { Name = "GetWeighings", listDevices = new List<Device> { new Device { Title = "01", IO_Address = "DD02300" }, new Device { Title = "02", IO_Address = "DD02302" } } },
                    new Group { Name = "Formula", listDevices = new List<Device> { new Device { Title = "MeteringControl", IO_Address = "R00100" }, new Device { Title = "NO.01", IO_Address = "DD00200", DecimalDigit = 1 } } }
                } };
                plc.Points["M0100"] = "1";
                plc.Points["M0101"] = "1";
                plc.Points["DD02300"] = "000004D2";
                var weights = new BlockingCollection<Dictionary<string, string>>();
                MicroScaleMSLink link = new MicroScaleMSLink(ds);
                link.FpUpLoad.ReadMixedDataComplete += (sender, pointValue) => weights.Add(pointValue);

                link.Poll();
                Dictionary<string, string> read;
                Assert.True(weights.TryTake(out read, 10000));
                Assert.Equal("000004D2", read["DD02300"]);
                Assert.Equal("1", plc.Points["M0200"]);

                link.WriteFormula((int)MeteringControl.DifferentMeasurementInBarrel, channelNo => channelNo == "NO.01" ? 0.25m : 0);
                link.EndUpLoad();
                Assert.True(SpinWait.SpinUntil(() => plc.Points.ContainsKey("DD00200"), 5000));
                Assert.Equal("0002", plc.Points["R00100"]);
                Assert.Equal("000009C4", plc.Points["DD00200"]);
                Assert.Equal("1", plc.Points["M0200"]);

                plc.Points["M0101"] = "0";
                link.Poll();
                Assert.True(SpinWait.SpinUntil(() => plc.Points["M0200"] == "0" && plc.Points["M0201"] == "0", 5000));
                Assert.False(weights.TryTake(out read, 500));
            }
        }
    }
}
