using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AutoScale.Business.CustomMachine;
using AutoScale.Model;
using Xunit;
using FatekPeer = AutoScale.Tests.DeviceService.FatekPeer;
using Mtd = Common.Mtd;

namespace AutoScale.Tests.Stations
{
    /// <summary>
    /// The semi-automatic station's batch steps go through the line controller: SemiAutoScale writes
    /// the status flag to the PLC (a Fatek peer on 127.0.0.1 that DeviceSettings.xml points at) and
    /// takes the step only when the PLC has taken the flag. The device map is read once per process,
    /// so each run has its own AppDomain.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class StatusFlagTests : IDisposable
    {
        private readonly FatekPeer plc = new FatekPeer();
        private readonly string devices = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceSettings.xml");
        private readonly AppDomain domain;
        private readonly Station station;

        public class Station : MarshalByRefObject
        {
            private SemiAutoScale machine;

            public void Start()
            {
                Mtd.FactoryCode = "F1";
                Mtd.FoolProofing = false;
                Mtd.CommType = 0;
                Mtd.FunctionType = 6;
                machine = new SemiAutoScale(new ScaleModel { PortName = Path.Combine(Path.GetTempPath(), "no_scale_" + Guid.NewGuid().ToString("N")), BaudRate = 9600, DataBits = 8, StopBits = 1 });
                FormulaDetailModel a = new FormulaDetailModel { MaterialNo = "MA", BucketNo = "2", SetValue = 10, OverproofDown = 9.5, OverproofUp = 10.5, MaterialMeteringState = MaterialMeasuringEnum.Measuring };
                machine.CurrentWorkOrder.listBucketFormulas = new List<FormulaDetailModel> { a };
            }

            public void Flag(int flag)
            {
                machine.OsS_SystemStatusFlag(flag);
            }

            /// <summary>The tolerance the station weighs to, once weighing has started.</summary>
            public double Tolerance(int waitMs)
            {
                for (int t = 0; t < waitMs && machine.CurrentWorkOrder.OverproofUp == 0; t += 50)
                    Thread.Sleep(50);
                return machine.CurrentWorkOrder.OverproofUp;
            }
        }

        public StatusFlagTests()
        {
            File.WriteAllText(devices, "<?xml version=\"1.0\"?><DeviceServices>"
                + "<DeviceService IP=\"127.0.0.1\" Port=\"" + plc.Port + "\" StationNo=\"01\" Name=\"SemiScale06\">"
                + "<Group Name=\"SystemStatusFlag\" Sort=\"1\"><Device IO_Address=\"R00100\" Length=\"1\" Title=\"StatusFlag\" Step=\"1\" DecimalDigit=\"0\" Byte=\"4\"/></Group>"
                + "</DeviceService></DeviceServices>");
            domain = AppDomain.CreateDomain("semi", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            station = (Station)domain.CreateInstanceAndUnwrap(typeof(Station).Assembly.FullName, typeof(Station).FullName);
            station.Start();
        }

        public void Dispose()
        {
            plc.Dispose();
            File.Delete(devices);
            StationTest.Unload(domain);
        }

        [Fact]
        public void WeighingStartsOnlyOnceThePlcHasTakenTheFlag()
        {
            plc.Silent = true;
            station.Flag(1);
            Assert.Equal(0, station.Tolerance(800));

            plc.Silent = false;
            // the unanswered write is sent again after its second, and now taken
            Assert.Equal(10.5, station.Tolerance(4000));
            Assert.Equal("0001", plc.Points["R00100"]);
        }
    }
}
