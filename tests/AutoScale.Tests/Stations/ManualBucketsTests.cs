using System.Linq;
using AutoScale.Model;
using Xunit;
using Mtd = Common.Mtd;

namespace AutoScale.Tests.Stations
{
    using ManualScaleBuckets = AutoScale.Business.CustomMachine.ManualScaleBuckets;

    /// <summary>
    /// The manual bucket station as ManualScaleBuckets' window (App_Startup's 手动/M0804 case) drives it: the
    /// work order's material opens its bucket through the line controller (MScaleBuckets), the COM scale
    /// weighs it, the stable weight completes it, and the batch is recorded and printed.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class ManualBucketsTests : StationTest
    {
        public class Buckets : Station
        {
            private ManualScaleBuckets machine;

            public void Build(string port)
            {
                FromConfig("FoolProofing", "MSCommType", "ScaleCOM");
                Mtd.FunctionType = (int)ActionType.手动;
                Mtd.MachineType = (int)MachineTypeName.M0804一体式电商设备;
                string[] com = Mtd.ScaleCOM.Split(',');
                machine = new ManualScaleBuckets(new ScaleModel { PortName = port, BaudRate = int.Parse(com[1]), Parity = int.Parse(com[2]), DataBits = int.Parse(com[3]), StopBits = int.Parse(com[4]) });
                scalePort = PortOf(machine, "platformScale", "scalePort");
            }

            /// <summary>
            /// OnS_WorkOrderStart with no lid open: its lid alarm is a WPF box, which Mono cannot load, so
            /// its steps are taken here as it takes them.
            /// </summary>
            public void Start()
            {
                const System.Reflection.BindingFlags call = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                Assert.True((bool)typeof(ManualScaleBuckets).GetMethod("GetWorkOrder", call).Invoke(machine, null));
                machine.MachineRealTime.Ready = true;
                machine.CurrentWorkOrder.SystemMetering = true;
                machine.MachineRealTime.Running = true;
                typeof(ManualScaleBuckets).GetMethod("UpdateWorkOrderState", call).Invoke(machine, new object[] { machine.CurrentWorkOrder.WorkOrderNo, 2 });
                typeof(ManualScaleBuckets).GetMethod("NextMaterialMeteringJudge", call).Invoke(machine, null);
            }
        }

        [Fact]
        public void MaterialOpensItsBucketWeighsOnTheComScaleCompletesOnAStableWeightThenTheNextIsWeighedAfterTheTare()
        {
            peer.Answer = sql => sql.Contains("DENSE_RANK") ? Table("DenseRank,BU_Code,WorkOrderNo,ProductNo,FormulaNo,Batch,CurrentBatch,IsJump,MaterialNo,MaterialName,ConduitNo,SetValue,Tolerance",
                new object[] { "1", "A1", "WO1", "P100", "F1", "1", "1", "False", "MA", "Resin", "NO.03", "500", "10" },
                new object[] { "1", "A1", "WO1", "P100", "F1", "1", "1", "False", "MB", "Filler", "NO.05", "200", "10" }) : null;
            Buckets station = InDomain<Buckets>();
            station.Build(scale.A);
            Weigh(0, 500);
            station.Start();

            // bucket 3 is opened and weighing starts on the empty scale
            Assert.True(Until(() => Point("R00001") == "0003" && Point("M0021") == "1", 10000));
            Weigh(0, 1500);
            Weigh(505, 0);

            // the station sends T with the 505 g still on the scale, and the next bucket's weighing starts from 0
            Assert.True(Until(() => Point("R00001") == "0005", 15000));
            Weigh(505, 1500);
            Weigh(705, 0);
            Assert.True(Until(() => Printed().Any(l => l.Contains("WO: WO1")), 15000));

            // in tolerance the first lamp; each weight recorded in kg, the label with the total
            Assert.Contains(plc.Frames, f => f.Contains("4503M0010100"));
            Assert.Contains(peer.Requests, r => r.Contains("INSERT INTO [dbo].[t_MFG_WeighingRecord]") && r.Contains("'NO.03'") && r.Contains("0.505"));
            Assert.Contains(peer.Requests, r => r.Contains("INSERT INTO [dbo].[t_MFG_WeighingRecord]") && r.Contains("'NO.05'") && r.Contains("0.2"));
            Assert.Contains(Printed(), l => l.Contains("Weight: 705"));
        }
    }
}
