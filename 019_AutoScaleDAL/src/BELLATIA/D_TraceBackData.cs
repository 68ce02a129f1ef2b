/*
 * Traces completed-batch barcodes back to the materials weighed into them. GetTraceBackData
 * matches completion barcodes by prefix and pairs each with the weighing records of the same work
 * order and batch. It then attaches any valid material barcode recorded on the same channel, along
 * with that barcode's lot number. The SQL is built as text, with the barcode passed through
 * SqlText, and is run by DB on DBIP.
 */
using AutoScale.dbHelper;
using AutoScale.Model;
using System;
using System.Linq;
using System.Text;
using System.Data;

namespace AutoScale.DAL.BELLATIA
{
    public class D_TraceBackData
    {
        /// <summary>
        /// Passed to the DB helper on each call; it must be set before querying.
        /// </summary>
        public string DBIP { get; set; }

        /// <summary>
        /// 取得追溯資料
        /// </summary>
        /// <param name="Corp"></param>
        /// <param name="MachineID"></param>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public DataTable GetTraceBackData(string Corp, int MachineID, string Barcode)
        {
            try
            {
                //t_MFG_WorkOrderCompletionBarcode 與 t_MFG_WeighingRecord 併起來，把批重、次數、工令等都撈出來
                //t_MFG_WorkOrderCompletionBarcode 與 t_MFG_WeighingRecordBarcode 併起來，撈出原料條碼，如是用LotNO就直接抓LotNo
                var dbObj = new DB(DBIP);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@" select w.WorkOrderNo,w.Batch,w.BatchWeight,w.Barcode,w.MaterialNo ");
                // A weight recorded against a material barcode takes precedence over the plain
                // weighing record weight, and MaterialBarcode is empty when no barcode matched.
                sb.AppendLine(@" ,ISNULL(b.WeighingValue,w.WeighingValue) WeighingValue,ISNULL(b.Barcode,'') as MaterialBarcode ");
                // WeighTime is the completion barcode's CreateTime, formatted by style 20 as text
                // such as 2024-03-05 14:07:09.
                sb.AppendLine(@" ,ISNULL(m.LotNo,'') LotNo,Convert(varchar(20),w.CreateTime,20) WeighTime from ");
                sb.AppendLine(@" 	(SELECT l.[id] ");
                sb.AppendLine(@"       ,l.[WorkOrderNo] ");
                sb.AppendLine(@"       ,l.[Batch] ");
                sb.AppendLine(@"       ,l.[BatchWeight] ");
                sb.AppendLine(@"       ,l.[Barcode] ");
                sb.AppendLine(@"       ,l.[CreateTime] ");
                sb.AppendLine(@" 	  ,r2.ChannelNo ");
                sb.AppendLine(@" 	  ,r2.MaterialNo ");
                sb.AppendLine(@" 	  ,r2.WeighingValue ");
                sb.AppendLine(@"    FROM [dbo].[t_MFG_WorkOrderCompletionBarcode] l ");
                // A left join keeps a completion barcode even when it has no weighing records,
                // leaving MaterialNo, ChannelNo and WeighingValue null.
                sb.AppendLine(@"   left join [dbo].[t_MFG_WeighingRecord]  r2 ");
                sb.AppendLine(@"   on l.WorkOrderNo=r2.WorkOrderNo ");
                sb.AppendLine(@"   and l.Batch=r2.Batch ");

                // Prefix match: ABC returns ABC and ABC123, and an empty barcode returns every
                // completion barcode. SqlText only doubles quotes, so a % or _ in the barcode acts
                // as a wildcard.
                sb.AppendLine(string.Format(@"   where l.Barcode like '{0}%') w ", SqlText(Barcode)));
                sb.AppendLine(@"   left join [dbo].[t_MFG_WeighingRecordBarcode] b ");
                sb.AppendLine(@"   on w.WorkOrderNo=b.WorkOrderNo ");
                sb.AppendLine(@"   and w.Batch=b.Batch ");
                // The channel ties a scanned material barcode to its weighing slot, and only rows
                // with IsValid=1 count. Several valid barcodes on one channel produce one row
                // each.
                sb.AppendLine(@"   and w.ChannelNo=b.ChannelNo ");
                sb.AppendLine(@"   and b.IsValid=1");
                //採用LotNo
                sb.AppendLine(@"   left join t_BAS_MaterialBarcode m  on m.Barcode=b.Barcode /*m.MaterialNo = w.MaterialNo*/");

                // Groups each work order's materials together, with batches in ascending order.
                sb.AppendLine(@"   order by w.WorkOrderNo,w.MaterialNo,w.Batch ");

                return dbObj.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        private static string SqlText(object value)
        {
            // Null becomes an empty string, and single quotes are doubled so the value stays
            // inside its SQL literal.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
