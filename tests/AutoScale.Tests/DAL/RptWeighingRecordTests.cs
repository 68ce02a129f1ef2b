/*
 * Checks the SQL that the weighing report queries send to a peer database on 127.0.0.1. The peer
 * answers every query with a one-row table and records the text of each request. Each test picks
 * the single request that touches t_MFG_WorkOrderCompletionBarcode and looks for the expected
 * filters in it. The global Common.Mtd settings that shape the SQL are saved first and restored in
 * finally, because they are static and other tests read them.
 */
using System;
using System.Linq;
using AutoScale.BLL.Forms;
using AutoScale.DAL.Forms;
using AutoScale.Tests.Forms;
using Xunit;

namespace AutoScale.Tests.DAL
{
    /// <summary>
    /// The weighing reports of D_Rpt_WeighingRecord: the SQL they send to the peer on 127.0.0.1.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class RptWeighingRecordTests : PeerDatabaseTest
    {
        [Fact]
        public void BarcodeHistoryOfTheSharedDatabaseIsThisLinesOnly()
        {
            // Saves the three static settings so that the finally block can put them back even
            // when an assertion fails.
            bool integrated = global::Common.Mtd.IntegratedDbMode;
            string corp = global::Common.Mtd.BU_Code, machine = global::Common.Mtd.MachineID;
            try
            {
                global::Common.Mtd.IntegratedDbMode = true;
                global::Common.Mtd.BU_Code = "B7";
                global::Common.Mtd.MachineID = "12";
                // Every query gets the same one-row table, so the Single check below only shows
                // that the peer's result came back; the filters are checked in the recorded SQL.
                peer.Answer = sql => Table("Barcode,WorkOrderNo,Batch,BatchWeight", new object[] { "BC1", "WO7", "1", "750.0" });

                Assert.Single(new D_Rpt_WeighingRecord().GetPrintBarcode("WO7", DateTime.Today, DateTime.Today.AddDays(1), "").Rows);

                string sql = peer.Requests.Single(r => r.Contains("t_MFG_WorkOrderCompletionBarcode"));
                // In integrated mode the corporation and machine filters are expected twice: once
                // on t1 and once inside the grouped part. Corp is quoted as a string, and
                // MachineID is compared as a bare number.
                Assert.Contains("t1.Corp='B7' and t1.MachineID=12", sql);
                Assert.Contains("[IsValid]=1 and Corp='B7' and MachineID=12 group by", sql);
            }
            finally
            {
                global::Common.Mtd.IntegratedDbMode = integrated;
                global::Common.Mtd.BU_Code = corp;
                global::Common.Mtd.MachineID = machine;
            }
        }

        [Fact]
        public void BatchBarcodeTraceLeavesOutInvalidatedWeighings()
        {
            bool integrated = global::Common.Mtd.IntegratedDbMode;
            try
            {
                // Non-integrated mode is set explicitly, so the trace query is checked without the
                // shared-database filters.
                global::Common.Mtd.IntegratedDbMode = false;
                peer.Answer = sql => Table("WorkOrderNo,Batch,MaterialNo,WeighingValue", new object[] { "WO7", "1", "M1", "250" });

                Assert.Single(new B_Rpt_WeighingRecord().GetWeighingBarcode("BC1").Tables[0].Rows);

                string sql = peer.Requests.Single(r => r.Contains("t_MFG_WorkOrderCompletionBarcode"));
                // Only weighings whose r2 row is still valid may appear in the barcode trace.
                Assert.Contains("r2.IsValid=1", sql);
            }
            finally
            {
                global::Common.Mtd.IntegratedDbMode = integrated;
            }
        }
    }
}
