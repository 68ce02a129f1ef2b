using System.Collections.Generic;
using System.Linq;
using AutoScale.Business.CustomMachine;
using AutoScale.Business.CustomScale;
using AutoScale.Model;
using Common;
using Xunit;
using Mtd = Common.Mtd;

namespace AutoScale.Tests.Stations
{
    /// <summary>
    /// The PLC stations as their windows drive them: SemiScaleMain's SemiAutoScale and SemiScaleSixty's
    /// SemiAutoScaleSixty start a work order read from the database, write each material's formula to the line
    /// controller, weigh it on the scale to its tolerance, light the lamps, record and print the batch; the
    /// manual window's buttons write the PLC through SemiScale.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class SemiStationTests : StationTest
    {
        public class Semi : Station
        {
            private SemiAutoScale machine;

            /// <summary>The window's start: the settings App_Startup reads, the scale on ScaleCOM (here the pty).</summary>
            public void Build(string port, bool sixty)
            {
                FromConfig("FunctionType", "MachineType", "CommType", "FoolProofing", "MSCommType", "ScaleCOM");
                if (sixty)
                {
                    Mtd.FunctionType = (int)ActionType.自动PLC拨盘;
                    Mtd.MachineType = (int)MachineTypeName.M0412台虹PVC自动上料系统;
                }
                string[] com = Mtd.ScaleCOM.Split(',');
                ScaleModel model = new ScaleModel { PortName = port, BaudRate = int.Parse(com[1]), Parity = int.Parse(com[2]), DataBits = int.Parse(com[3]), StopBits = int.Parse(com[4]) };
                machine = sixty ? new SemiAutoScaleSixty(model) : new SemiAutoScale(model);
                scalePort = PortOf(machine, "scale", "platformScale", "scalePort");
            }

            /// <summary>The resets the station sends at start (and at the end of an order) are done.</summary>
            public bool Reset()
            {
                const System.Reflection.BindingFlags field = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                object link = typeof(SemiAutoScale).GetField("saScale", field).GetValue(machine);
                return !(bool)typeof(SemiAutoScale).GetField("isSystemRestart", field).GetValue(machine)
                    && !((global::DeviceService.Handshake.PCRequestHandshake)typeof(SemiScale).GetField("H_Restart", field).GetValue(link)).isRunning;
            }

            public void Start()
            {
                machine.OnS_WorkOrderStart();
            }

            public string Weighed()
            {
                return string.Join(",", machine.CurrentWorkOrder.listBucketFormulas.Select(f => f.MaterialNo + "=" + f.listWOBatchs[0].ActualValue));
            }

            /// <summary>SemiScaleManual's buttons, as SemiAutoScale hands them to its SemiScale.</summary>
            public void Button(MStationOperationEnum m, BStationOperationEnum b, object value)
            {
                FromConfig("FunctionType");
                SemiScale scale = new SemiScale();
                scale.WriteMStationPosit(m, value);
                scale.WriteBStationPosit(b, null);
            }

            /// <summary>SemiAutoScale's link to the line controller, on its own.</summary>
            public void Link()
            {
                FromConfig("FunctionType");
                new SemiScale();
            }

            /// <summary>A rotation or speed button of SemiScaleManual, as SemiAutoScale hands it on.</summary>
            public void Operate(MStationOperationEnum m, object value)
            {
                typeof(SemiAutoScale).GetMethod("semiScaleManual_EMStationOperation", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(machine, new[] { m, value });
            }

            /// <summary>The direction and speed the manual screen's indicators show.</summary>
            public string Shown()
            {
                var n = machine.MStationsRealTime.mStationMachineNotify;
                return (n.Positive ? "forward" : n.Reverse ? "reverse" : "-") + "," + (n.HighSpeed ? "high" : n.MiddleSpeed ? "middle" : n.LowSpeed ? "low" : "-");
            }
        }

        /// <summary>Work order WO1, one batch, of the materials (no, conduit, station, set value g, tolerance g).</summary>
        private void WorkOrder(params object[][] materials)
        {
            peer.Answer = sql => sql.Contains("DENSE_RANK") ? Table("DenseRank,BU_Code,WorkOrderNo,ProductNo,FormulaNo,Batch,CurrentBatch,IsJump,MaterialNo,MaterialName,ConduitNo,BucketStation,BucketDoor,SetValue,Tolerance",
                materials.Select(m => new object[] { "1", "A1", "WO1", "P100", "F1", "1", "1", "False", m[0], m[0], m[1], m[2], "1", m[3], m[4] }).ToArray()) : null;
        }

        /// <summary>
        /// Starts the order once the station's two resets at start (SemiAutoScale's and SemiScale's) are done,
        /// then weighs its materials as the PLC is told to start each, the scale empty first; gives the places
        /// the formula register was given in turn, once the batch label is printed.
        /// </summary>
        private List<string> RunBatch(Semi station, string formula, params int[] grams)
        {
            Assert.True(Until(station.Reset, 15000));
            System.Threading.Thread.Sleep(1500);
            Assert.True(Until(station.Reset, 15000));
            station.Start();
            for (int i = 0; i < grams.Length; i++)
            {
                Assert.True(Until(() => Started(formula, i), 15000));
                Weigh(0, 1500);
                Weigh(grams[i], 0);
            }
            Assert.True(Until(() => Printed().Any(l => l.Contains("WO: WO1")), 15000));
            return Written(formula).Distinct().ToList();
        }

        /// <summary>The PLC told to start weighing the i-th material: status flag 1 after its formula.</summary>
        private bool Started(string formula, int i)
        {
            List<string> frames = plc.Frames.ToList(), values = Written(formula).Distinct().ToList();
            return values.Count > i && frames.Skip(frames.FindIndex(f => f.Contains("47") && f.Contains(formula + values[i]))).Any(f => f.Contains("4901R000000001"));
        }

        [Fact]
        public void SemiAutomaticBatchWritesItsFormulaWeighsBothMaterialsToToleranceLightsAndPrints()
        {
            AnswerHandshakes("SemiScale06");
            WorkOrder(new object[] { "MA", "NO.02", "1", "1000", "20" }, new object[] { "MB", "NO.05", "2", "400", "10" });
            Semi station = InDomain<Semi>();
            station.Build(scale.A, false);

            Assert.Equal(new[] { "0002", "0005" }, RunBatch(station, "R00001", 1004, 398));
            Assert.Equal("MA=1004,MB=398", station.Weighed());
            // in tolerance the white lamp, after each weight all off
            Assert.Contains(plc.Frames, f => f.Contains("4503M0024100"));
            Assert.Contains(plc.Frames, f => f.Contains("4503M0024000"));
            // each weight recorded, then the batch with its barcode
            Assert.Equal(2, peer.Requests.Count(r => r.Contains("INSERT INTO [dbo].[t_MFG_WeighingRecord]")));
            Assert.Contains(peer.Requests, r => r.Contains("t_MFG_WorkOrderCompletionBarcode") && r.Contains("'WO1'"));
            Assert.Contains(Printed(), l => l.Contains("Weight: 1402"));
            // the end of the order resets the line
            Assert.True(Until(() => Point("R00000") == "0000" && station.Reset(), 15000));
        }

        [Fact]
        public void SixtyStationTurntableWeighsTheNearestStationFirstAndClosesTheDoorAtTheEnd()
        {
            AnswerHandshakes("SemiScale60");
            // the turntable stands at 550; station 3 is at 200, station 7 at 600
            plc.Points["R00102"] = "00C8";
            plc.Points["R00106"] = "0258";
            plc.Points["R00143"] = "0226";
            WorkOrder(new object[] { "MA", "NO.05", "3", "1000", "20" }, new object[] { "MB", "NO.13", "7", "400", "10" });
            Semi station = InDomain<Semi>();
            station.Build(scale.A, true);

            Assert.Equal(new[] { "0007", "0003" }, RunBatch(station, "R00002", 402, 995));
            Assert.Equal("MA=995,MB=402", station.Weighed());
            // the batch done, the loading station's door is closed before the reset
            Assert.True(Until(() => plc.Frames.Any(f => f.Contains("M00161")), 15000));
            Assert.True(Until(station.Reset, 15000));
        }

        [Fact]
        public void ManualWindowButtonsWriteTheirPlcPoints()
        {
            Semi station = InDomain<Semi>();
            // 工位位置 7: the carousel runs to station 7; the small station starts running
            station.Button(MStationOperationEnum.操作产品工位_工位位置, BStationOperationEnum.操作小称工位_小称工位开始运转, 7m);

            Assert.True(Until(() => Point("M0301") == "1" && Point("R00144") == "0007" && Point("M0311") == "1", 5000));
        }

        [Fact]
        public void PlcRotationRequestIsAnsweredThenReleased()
        {
            // the PLC asks for the 10-station rotation: start and request on
            plc.Points["M0020"] = plc.Points["M0021"] = "1";
            InDomain<Semi>().Link();
            Assert.True(Until(() => Point("M0022") == "1", 5000));
            plc.Points["M0021"] = "0";
            Assert.True(Until(() => Point("M0022") == "0", 5000));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ManualWindowDirectionAndSpeedAreReadBackAsTheStations(bool sixty)
        {
            Semi station = InDomain<Semi>();
            station.Build(scale.A, sixty);
            Assert.True(Until(() => station.Shown() == "forward,low", 5000));

            station.Operate(MStationOperationEnum.操作产品工位_产品工位旋转, StationRotateEnum.REVERSE);
            Assert.True(Until(() => station.Shown() == "reverse,low", 5000));
            station.Operate(MStationOperationEnum.操作产品工位_产品工位速度, StationSpeedEnum.HIGH);
            Assert.True(Until(() => station.Shown() == "reverse,high", 5000));
        }
    }
}
