/*
 * Exercises SemiAutoScale on its own, with no line controller or scale attached, by calling its
 * material-start and weight-reported handlers directly and checking the order's materials,
 * batches, live notifiers and the inserts the peer database receives. The constructor sets the
 * static Mtd settings and builds a fresh machine whose scale port path names no device. Material
 * builds each formula detail and Inserted reads back the records. Because the record may reach the
 * peer after the weight call returns, Inserted polls for it, while the no-material test sleeps
 * before checking that nothing arrived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AutoScale.Business.CustomMachine;
using AutoScale.Model;
using AutoScale.Tests.Forms;
using Xunit;
using Mtd = Common.Mtd;

namespace AutoScale.Tests.Stations
{
    /// <summary>
    /// The semi-automatic station's machine (SemiAutoScale, as its windows create it) weighing a work
    /// order's materials one after the other: the scale's reported weight completes the material being
    /// weighed, adds to its batch and is recorded (the database is a SQL peer on 127.0.0.1), and the
    /// next waiting material starts with its own tolerance. The line controller and the scale port are
    /// absent here, so their writes fail quietly as they do when unplugged.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class SemiAutoScaleTests : PeerDatabaseTest
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every fact gets its own machine and
        /// work order.
        /// </summary>
        private readonly SemiAutoScale machine;

        public SemiAutoScaleTests()
        {
            // Mtd's fields are static and shared by the whole process, so each test sets them
            // again before the machine is built.
            Mtd.FactoryCode = "F1";
            Mtd.FoolProofing = false;
            Mtd.CommType = 0;
            // The "N" format gives 32 hex digits with no hyphens, so each test's port name is a
            // new path under the temp directory that no device answers on.
            machine = new SemiAutoScale(new ScaleModel { PortName = Path.Combine(Path.GetTempPath(), "no_scale_" + Guid.NewGuid().ToString("N")), BaudRate = 9600, DataBits = 8, StopBits = 1 });
        }


        /// <summary>
        /// Each material starts Waiting with a single batch, WO1 batch 1, already Measuring for the
        /// same set value; bucket "2" gives conduit "NO.2".
        /// </summary>
        private static FormulaDetailModel Material(string no, string bucket, double set, double down, double up)
        {
            return new FormulaDetailModel
            {
                MaterialNo = no,
                BucketNo = bucket,
                ConduitNo = "NO." + bucket,
                SetValue = set,
                OverproofDown = down,
                OverproofUp = up,
                MaterialMeteringState = MaterialMeasuringEnum.Waiting,
                listWOBatchs = new List<WorkOrderBatchModel> { new WorkOrderBatchModel { WorkOrderNo = "WO1", Batch = 1, SetValue = set, BatchMeteringState = WOBatchMeasuringEnum.Measuring } }
            };
        }

        private string[] Inserted(int count)
        {
            // Polls at most 50 times, 100 ms apart (5 s), then returns every insert seen, whether
            // or not the count was reached.
            for (int i = 0; i < 50 && peer.Requests.Count(r => r.Contains("insert")) < count; i++)
                Thread.Sleep(100);
            return peer.Requests.Where(r => r.Contains("insert")).ToArray();
        }

        [Fact]
        public void ReportedWeightCompletesTheMaterialAndStartsTheNextWithItsTolerance()
        {
            FormulaDetailModel a = Material("MA", "2", 10, 9.5, 10.5);
            FormulaDetailModel b = Material("MB", "5", 4, 3.9, 4.1);
            machine.CurrentWorkOrder.WorkOrderNo = "WO1";
            machine.CurrentWorkOrder.listBucketFormulas = new List<FormulaDetailModel> { a, b };
            // Marked Measuring first, so that OnS_MaterialStartRun loads this material's bounds
            // into the work order.
            a.MaterialMeteringState = MaterialMeasuringEnum.Measuring;
            machine.OnS_MaterialStartRun();
            // The work order's bounds are a's up and down limits, 10.5 and 9.5 around the set
            // value of 10.
            Assert.Equal(10.5, machine.CurrentWorkOrder.OverproofUp);
            Assert.Equal(9.5, machine.CurrentWorkOrder.OverproofDown);

            // 10.02 lies inside 9.5..10.5, so the weight completes material a.
            machine.scale_EWeightUpLoadCompleted(10.02m);

            Assert.Equal(MaterialMeasuringEnum.MeasurementComplete, a.MaterialMeteringState);
            Assert.Equal(10.02m, a.listWOBatchs[0].ActualValue);
            Assert.Equal(WOBatchMeasuringEnum.MeasurementComplete, a.listWOBatchs[0].BatchMeteringState);
            // Compared as a double to 3 decimal places.
            Assert.Equal(10.02, machine.WoBatchsRealTime.WoBatchNotify_NO_01.ActualTotalValue, 3);
            // Bucket "2" is checked on TankNotify_NO_02 and bucket "5" on TankNotify_NO_05.
            Assert.True(machine.TanksRealTime.TankNotify_NO_02.MeasuringEndFlag);
            Assert.False(machine.TanksRealTime.TankNotify_NO_02.MeasuringFlag);
            // the next waiting material is the one weighed now
            Assert.Equal(MaterialMeasuringEnum.Measuring, b.MaterialMeteringState);
            Assert.True(machine.TanksRealTime.TankNotify_NO_05.MeasuringFlag);
            // Single requires exactly one insert for the one completed material.
            Assert.Contains("WO1", Inserted(1).Single());

            // A second start now loads b's bounds, 4.1 and 3.9.
            machine.OnS_MaterialStartRun();
            Assert.Equal(4.1, machine.CurrentWorkOrder.OverproofUp);
            Assert.Equal(3.9, machine.CurrentWorkOrder.OverproofDown);
        }

        [Fact]
        public void WeightWithNoMaterialBeingWeighedChangesNothing()
        {
            FormulaDetailModel a = Material("MA", "2", 10, 9.5, 10.5);
            machine.CurrentWorkOrder.listBucketFormulas = new List<FormulaDetailModel> { a };

            machine.scale_EWeightUpLoadCompleted(10.02m);

            Assert.Equal(MaterialMeasuringEnum.Waiting, a.MaterialMeteringState);
            Assert.Equal(0m, a.listWOBatchs[0].ActualValue);
            Assert.Equal(0, machine.WoBatchsRealTime.WoBatchNotify_NO_01.ActualTotalValue);
            // Gives any stray insert 300 ms to reach the peer before asserting that none came.
            Thread.Sleep(300);
            Assert.DoesNotContain(peer.Requests, r => r.Contains("insert"));
        }
    }
}
