using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using AutoScale.Business.CustomScale;
using AutoScale.Business.PropertyUI;
using AutoScale.Tests.Forms;
using Xunit;
using Mtd = Common.Mtd;

namespace AutoScale.Tests.Stations
{
    /// <summary>
    /// The manual bucket station's fool-proof barcode check (MBarcodeScanning, as ManualScaleBuckets
    /// creates it over its tanks): a scanned label is checked against the database, answered by a SQL
    /// peer on 127.0.0.1, and against the tank being weighed or the one open lid. The result is the
    /// code in WriteBucketNo: 100 + bucket when the label is booked into that bucket, 9x when refused.
    /// (The alarm box that follows is WPF and does not show under Mono.)
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class BarcodeCheckTests : PeerDatabaseTest
    {
        private readonly TanksNotify tanks = new TanksNotify();
        private readonly MBarcodeScanning scanner;

        public BarcodeCheckTests()
        {
            // a plant's customer label (App.config's StandardBarcode N, SubWgIndex 2, SubExpDateIndex 3): material, lot, weight, expiry
            Mtd.StandardBarcode = false;
            Mtd.SubWgIndex = 2;
            Mtd.SubExpDateIndex = 3;
            Mtd.FoolProofingCOM = "";
            scanner = new MBarcodeScanning(tanks);
        }


        private static DataTable Value(string value)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("v");
            dt.Rows.Add(value);
            return dt;
        }

        /// <summary>Label MAT01 not yet fed, held by bucket 3.</summary>
        private void MaterialInBucket3(string fedCount = "0")
        {
            peer.Answer = sql => sql.Contains("select COUNT(1)") && sql.Contains("t_BAS_BucketStock") ? Value(fedCount)
                : sql.Contains("select top 1 BucketNo") ? Value("3") : null;
        }

        private bool Booked(int waitMs = 5000)
        {
            for (int t = 0; t < waitMs; t += 100)
            {
                if (peer.Requests.Any(r => r.Contains("insert into") && r.Contains("t_BAS_BucketStock")))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public void LabelOfTheTankBeingWeighedIsBookedIntoItsStock()
        {
            MaterialInBucket3();
            tanks.TankNotify_NO_03.MeasuringFlag = true;

            scanner.netBarcode_DataReceived(null, "MAT01,LOT1,25,2099-01-01");

            Assert.Equal(103, scanner.WriteBucketNo);
            Assert.True(Booked());
            string insert = peer.Requests.First(r => r.Contains("insert into"));
            Assert.Contains("@MaterialNo=MAT01", insert);
            Assert.Contains("@Barcode=MAT01,LOT1,25,2099-01-01", insert);
            Assert.Contains("@LotNo=LOT1", insert);
            Assert.True(scanner.isScanComplete);
        }

        [Fact]
        public void LabelOfAnotherMaterialWhileATankIsWeighedIsRefused()
        {
            MaterialInBucket3();
            tanks.TankNotify_NO_05.MeasuringFlag = true;

            scanner.netBarcode_DataReceived(null, "MAT01,LOT1,25,2099-01-01");

            Assert.Equal(97, scanner.WriteBucketNo);
            Assert.False(Booked(1000));
        }

        [Fact]
        public void WithNothingWeighedTheOneOpenLidDecides()
        {
            MaterialInBucket3();
            tanks.TankNotify_NO_04.BucketNoLock = true;
            scanner.netBarcode_DataReceived(null, "MAT01,LOT1,25,2099-01-01");
            Assert.Equal(95, scanner.WriteBucketNo);

            tanks.TankNotify_NO_03.BucketNoLock = true;
            scanner.netBarcode_DataReceived(null, "MAT01,LOT1,25,2099-01-01");
            Assert.Equal(96, scanner.WriteBucketNo);

            tanks.TankNotify_NO_04.BucketNoLock = false;
            scanner.netBarcode_DataReceived(null, "MAT01,LOT1,25,2099-01-01");
            Assert.Equal(103, scanner.WriteBucketNo);
            Assert.True(Booked());
        }

        [Fact]
        public void ExpiredFedOrUnreadableLabelsAreRefusedBeforeAnyBucket()
        {
            tanks.TankNotify_NO_03.MeasuringFlag = true;
            MaterialInBucket3();
            scanner.netBarcode_DataReceived(null, "MAT01,LOT1,25,2001-01-01");
            Assert.Equal(93, scanner.WriteBucketNo);
            Assert.Empty(peer.Requests);

            scanner.netBarcode_DataReceived(null, "MAT01,LOT1,abc,2099-01-01");
            Assert.Equal(91, scanner.WriteBucketNo);

            MaterialInBucket3("1");
            scanner.netBarcode_DataReceived(null, "MAT01,LOT1,25,2099-01-01");
            Assert.Equal(92, scanner.WriteBucketNo);
            Assert.False(Booked(1000));
        }
    }
}
