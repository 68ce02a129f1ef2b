using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using AutoScale.BLL;
using AutoScale.Business.CustomScale;
using AutoScale.Business.PropertyUI;
using AutoScale.Tests.Forms;
using AutoScale.Tests.Foundation;
using Xunit;
using Mtd = Common.Mtd;

namespace AutoScale.Tests.Stations
{
    /// <summary>
    /// What the station windows do beside the line controller: the fool-proofing scanner on FoolProofingCOM
    /// (a pty pair) books each scanned label into its bucket, and the work-order queue lists once the start's
    /// database test has passed (the database a SQL peer).
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class ScannerAndQueueTests : PeerDatabaseTest
    {
        [Fact]
        public void EachScannedLineArrivesWholeAndIsBookedWithTheLabelsWeight()
        {
            Mtd.StandardBarcode = false;
            // SubWgIndex 2 takes the third comma field as the quantity: 25 from "MAT01,LOT1,25".
            Mtd.SubWgIndex = 2;
            // The count query answers 0 and the bucket lookup 3; every other statement, the
            // inserts included, gets one row affected.
            peer.Answer = sql => sql.Contains("select COUNT(1)") ? Table("v", new object[] { "0" }) : sql.Contains("select top 1 BucketNo") ? Table("v", new object[] { "3" }) : null;
            using (PtyPair scanner = new PtyPair())
            using (PtyPair modbusScanner = new PtyPair())
            {
                Mtd.FoolProofingCOM = scanner.A + ",9600,0,8,1";
                BarcodeScanning scanning = new BarcodeScanning(new TanksNotify());
                SerialPort port = StationTest.PortOf(scanning, "netBarcode");
                // Both lines go in one write, each ended by CR, yet each must be booked whole.
                scanner.Device.Write("MAT01,LOT1,25\rMAT02,LOT2,40\r");
                // The pty raises no DataReceived by itself, so the test raises it once per line.
                Loopback.RaiseDataReceived(port);
                Loopback.RaiseDataReceived(port);
                Assert.True(Loopback.Wait(() => peer.Requests.Count(r => r.Contains("insert into")) == 2, 5000));
                // The stored barcode is the label followed by a comma and more.
                Assert.Contains(peer.Requests, r => r.Contains("@Qty=25") && r.Contains("@Barcode=MAT01,LOT1,25,"));
                Assert.Contains(peer.Requests, r => r.Contains("@Qty=40") && r.Contains("@Barcode=MAT02,LOT2,40,"));

                // 022's copy of the reader, under 007's and 016's scanners
                var lines = new BlockingCollection<string>();
                var net = new MBDeviceService.Operation.NetWork.NetRs232(modbusScanner.A, 9600, Parity.None, 8, StopBits.One);
                net.DataReceived += (s, line) => lines.Add(line);
                Assert.True(net.Open());
                modbusScanner.Device.Write("BC-001\rBC-002\r");
                Loopback.RaiseDataReceived(StationTest.PortOf(net));
                Loopback.RaiseDataReceived(StationTest.PortOf(net));
                string first = null, second = null;
                Assert.True(lines.TryTake(out first, 3000) && lines.TryTake(out second, 3000));
                // Lines may come back in either order, so they are compared sorted.
                Assert.Equal(new[] { "BC-001", "BC-002" }, new[] { first, second }.OrderBy(l => l));
                net.Close();
            }
        }

        [Fact]
        public void AnEmptyLineOrOneWithoutMaterialIsRefusedAndNothingIsBooked()
        {
            peer.Answer = sql => sql.Contains("select COUNT(1)") ? Table("v", new object[] { "0" }) : sql.Contains("select top 1 BucketNo") ? Table("v", new object[] { "3" }) : null;
            using (PtyPair scanner = new PtyPair())
            {
                Mtd.FoolProofingCOM = scanner.A + ",9600,0,8,1";
                BarcodeScanning scanning = new BarcodeScanning(new TanksNotify());
                var lamps = new BlockingCollection<Dictionary<string, int>>();
                scanning.ScanBarcodeComplete += (dic, o) => lamps.Add(dic);
                SerialPort port = StationTest.PortOf(scanning, "netBarcode");
                // An empty line, then a line whose material field is empty.
                scanner.Device.Write("\r,LOT3,30\r");
                Loopback.RaiseDataReceived(port);
                Loopback.RaiseDataReceived(port);
                // Each refused line reports one lamp.
                for (int i = 0; i < 2; i++)
                {
                    Dictionary<string, int> lamp;
                    Assert.True(lamps.TryTake(out lamp, 5000));
                    Assert.Equal(0, lamp["ScanningOK"]);     // red lamp, no bucket
                    Assert.False(lamp.ContainsKey("BucketNo"));
                }

                // the manual station's scanner gives the same label code 91 (条码转换有误,请重新扫码)
                Mtd.FoolProofingCOM = "";
                Mtd.StandardBarcode = false;
                MBarcodeScanning check = new MBarcodeScanning(new TanksNotify());
                // The handler is called directly with a line, with no port involved.
                check.netBarcode_DataReceived(null, ",LOT3,30,2099-01-01");
                Assert.Equal(91, check.WriteBucketNo);
                // Neither scanner booked anything.
                Assert.DoesNotContain(peer.Requests, r => r.Contains("insert into"));
            }
        }

        [Fact]
        public void TheQueueListsOnceTheStartsDatabaseTestPassed()
        {
            peer.Answer = sql => sql.Contains("t_MFG_WorkOrder t1") ? Table("WorkOrderNo,FormulaCode,OrderState,SortID,BatchNum,FormulaName", new object[] { "WO1", "F1", "1", "1", "5", "Blue" }) : null;

            // App_Startup's test, then the windows' check before they list the queue
            new B_MainForm().TestDBConn();
            Assert.True(Mtd.DatabaseConnectionOK);
            DataTable queue = new B_MainForm().GetWorkOrderList(3, 8);
            Assert.Equal("WO1", queue.Rows[0]["WorkOrderNo"]);

            // ManualScalePC02's periodic test clears it when the database is gone
            peer.Dispose();
            Mtd.TestDBConn();
            Assert.False(Mtd.DatabaseConnectionOK);
        }
    }
}
