using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AutoScale.BLL.Forms;
using AutoScale.Model;
using AutoScale.Tests.Forms;
using Xunit;

namespace AutoScale.Tests.DAL
{
    /// <summary>
    /// B_WeighingRecord over Forms.D_WeighingRecord, its database calls answered by the SQL peer on 127.0.0.1.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class WeighingRecordTests : PeerDatabaseTest
    {



        [Fact]
        public void HostBarcodeIsHeadDateAndPaddedSerialOfThatHeadAndDate()
        {
            // Only the serial-number lookup gets a row (head 2612, serial 7); every other query is
            // answered with null.
            peer.Answer = sql => sql.Contains("t_SYS_BarcodeSerialNumber") ? Table("headTime,serialnumber", "2612", "7") : null;

            // The barcode is the type, the answered head and the serial padded to the given
            // length: "101"+"2612"+"7", and "P1"+"2612"+"007" for length 3. The suffix goes only
            // into the lookup key.
            Assert.Equal("10126127", new B_WeighingRecord().GetHostBarcode("101", "", 1, "YYMM"));
            Assert.Equal("P12612007", new B_WeighingRecord().GetHostBarcode("P1", "ABC", 3, "YYMM"));

            string[] asked = peer.Requests.Where(r => r.Contains("t_SYS_BarcodeSerialNumber")).ToArray();
            Assert.Equal(2, asked.Length);
            // The lookup key is type plus suffix, and its head time is the current date in the
            // given format, not the answered head.
            Assert.Contains("@BarcodeType=101", asked[0]);
            Assert.Contains("@BarcodeType=P1ABC", asked[1]);
            Assert.Contains("@HeadTime=" + DateTime.Now.ToString("yyMM"), asked[1]);
        }

        [Fact]
        public void BatchIsClosedWithItsBarcodeOnlyWhenComplete()
        {
            WorkOrderCompletionBarcodeModel batch = new WorkOrderCompletionBarcodeModel
            {
                WorkOrderNo = "WO7",
                Batch = 3,
                Barcode = "BC0003",
                listWeighingRecordModels = new List<WeighingRecordModel> { new WeighingRecordModel { Batch = 3, ChannelNo = "C1", WeighingValue = 1.5m } },
                listOutsideWeighingRecordModels = new List<WeighingRecordModel> { new WeighingRecordModel { Batch = 3, ChannelNo = "", MaterialNo = "M9", WeighingValue = 0.25m } }
            };

            // Without completion only the weighing rows are inserted, one per record across both
            // lists.
            new B_WeighingRecord().AddWeighingRecord(batch, false);
            string[] open = peer.Requests;
            Assert.Equal(2, open.Count(r => r.Contains("[t_MFG_WeighingRecord]") && r.Contains("'WO7'")));
            Assert.DoesNotContain(open, r => r.Contains("t_MFG_WorkOrderCompletionBarcode") || r.Contains("FinishBatchNum"));

            new B_WeighingRecord().AddWeighingRecord(batch, true);
            // Requests accumulate, so only those sent by the completing call are checked.
            string[] closed = peer.Requests.Skip(open.Length).ToArray();
            string all = string.Join("\n", closed);
            Assert.Contains("t_MFG_WorkOrderCompletionBarcode", all);
            Assert.Contains("'BC0003'", all);
            Assert.Contains("set [FinishBatchNum]=3", all);
            Assert.Contains("'M9'", all);
            Assert.Contains("0.25", all);
        }

        [Fact]
        public void ManualWeighingIsBookedUnderTheOrdersCurrentBatch()
        {
            AutoScale.Model.PELBENOR.Manual.WorkOrderModel order = new AutoScale.Model.PELBENOR.Manual.WorkOrderModel { WorkCommandNo = "WO7", CurrentBatch = 3 };
            order.listFormulaDetails.Add(new AutoScale.Model.PELBENOR.Manual.FormulaDetail { MaterialNO = "M9", WeighingValue = 1.5m });

            Assert.True(new AutoScale.BLL.PELBENOR.Manual.B_WeighingRecord().AddWeighingRecordReaLTime(order));
            // The trailing space keeps Batch=3 from matching a longer number such as 30.
            Assert.Contains(peer.Requests, r => r.Contains("SET @WorkOrderNo='WO7'") && r.Contains("SET @Batch=3 "));
        }

        [Fact]
        public void PcScaleWeighingDrawsTheStockOfItsMaterial()
        {
            AutoScale.Model.ManualPC.WorkOrderModel order = new AutoScale.Model.ManualPC.WorkOrderModel { WorkOrderNo = "WO8", ChannelNo = "5", MaterialNo = "M8", CurrentBatch = 2, WeighingValue = 1.5m };

            Assert.True(new AutoScale.BLL.ManualPC.B_WeighingRecord().AddWeighingRecordReaLTime(order));
            Assert.Contains(peer.Requests, r => r.Contains("SET @WorkOrderNo='WO8'") && r.Contains("SET @MaterialNo='M8'"));
        }

        private static DataTable Table(string columns, params object[] row)
        {
            // Columns added by name hold strings, so the row keeps its values as text.
            DataTable dt = new DataTable();
            foreach (string c in columns.Split(','))
                dt.Columns.Add(c);
            dt.Rows.Add(row);
            return dt;
        }
    }
}
