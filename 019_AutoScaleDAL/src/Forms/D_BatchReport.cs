using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using AutoScale.Model;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// Data of B_BatchReport: the batch report's queries (over the work-order batch report's where it has them)
    /// and the parameter view of one batch, its weighing records in grams.
    /// </summary>
    public class D_BatchReport
    {
        private dbHelper.DB db = new dbHelper.DB();
        private D_Rpt_WorkOrderBatch drw = new D_Rpt_WorkOrderBatch();

        private static DateTime? ToDate(string value)
        {
            DateTime d;
            return DateTime.TryParse(value, out d) ? d : (DateTime?)null;
        }

        public DataTable GetFormula()
        {
            return db.ExecuteDataTable("select [GUID],FormulaCode,FormulaName from t_MFG_Formula order by FormulaCode");
        }

        public DataTable GetWorkOrder(ReportsModel rm)
        {
            return drw.GetWorkOrder(rm.WorkOrderNo, rm.FormulaCode, ToDate(rm.DateFrom), ToDate(rm.DateTo));
        }

        public DataTable GetCompletedBatch(ReportsModel rm)
        {
            return db.ExecuteDataTable("select WorkOrderNo,Batch,Barcode,BatchWeight,CreateTime from t_MFG_WorkOrderCompletionBarcode where WorkOrderNo=@WorkOrderNo order by Batch",
                CommandType.Text, new[] { new SqlParameter("@WorkOrderNo", rm.WorkOrderNo ?? string.Empty) });
        }

        public DataTable GetWeighingRecord(ReportsModel rm)
        {
            return drw.GetWeighingRecord(rm.WorkOrderNo, rm.Batch);
        }

        public DataTable GetAlarmMsg(ReportsModel rm)
        {
            return drw.GetAlarm(rm.WorkOrderNo, rm.Batch);
        }

        public DataTable GetTraceData(ReportsModel rm)
        {
            return drw.GetProcess(rm.WorkOrderNo, rm.Batch);
        }

        public DataTable GetWorkOrderFormula(ReportsModel rm)
        {
            return db.ExecuteDataTable("select WorkOrderNo,ChannelNo,MaterialNo,MaterialWeight,Tolerance from t_MFG_WorkOrderFormula where WorkOrderNo=@WorkOrderNo order by ChannelNo",
                CommandType.Text, new[] { new SqlParameter("@WorkOrderNo", rm.WorkOrderNo ?? string.Empty) });
        }

        /// <summary>
        /// Writes the table as a UTF-8 CSV file, its column captions as the header line.
        /// </summary>
        public bool Export(string pSaveToFilePath, DataTable pSourceDt)
        {
            Func<object, string> csv = v => "\"" + Convert.ToString(v).Replace("\"", "\"\"") + "\"";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join(",", pSourceDt.Columns.Cast<DataColumn>().Select(c => csv(c.Caption))));
            foreach (DataRow dr in pSourceDt.Rows)
                sb.AppendLine(string.Join(",", dr.ItemArray.Select(csv)));
            File.WriteAllText(pSaveToFilePath, sb.ToString(), Encoding.UTF8);
            return true;
        }

        /// <summary>
        /// The valid weighing records of one batch (id, WorkOrderNo, Batch, FormulaNo, FormulaName, MaterialNo,
        /// MaterialName, WeighingValue in grams).
        /// </summary>
        public DataTable GetParamView(string WorkOrderNo, int Batch)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" select t1.id,t1.WorkOrderNo,t1.Batch,t3.FormulaCode FormulaNo,t3.FormulaName,t1.MaterialNo,t4.PartName MaterialName");
            sb.AppendLine(" ,cast(t1.WeighingValue*1000 as decimal(18,1)) WeighingValue");
            sb.AppendLine(" from t_MFG_WeighingRecord t1");
            sb.AppendLine(" left join t_MFG_WorkOrder t2 on t1.WorkOrderNo=t2.WorkOrderNo");
            sb.AppendLine(" left join t_MFG_Formula t3 on t2.FormulaGUID=t3.[GUID]");
            sb.AppendLine(" left join t_BAS_Parts t4 on t1.MaterialNo=t4.PartNo");
            sb.AppendLine(" where t1.WorkOrderNo=@WorkOrderNo and t1.Batch=@Batch and t1.IsValid=1 order by t1.ChannelNo");
            return db.ExecuteDataTable(sb.ToString(), CommandType.Text,
                new[] { new SqlParameter("@WorkOrderNo", WorkOrderNo ?? string.Empty), new SqlParameter("@Batch", Batch) });
        }

        /// <summary>
        /// Stores the weights (grams) of the rows of dt whose weight differs from the same row of dtOld, in one
        /// batch of statements; nothing is sent when no weight changed.
        /// </summary>
        public void SaveParamView(DataTable dtOld, DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            List<SqlParameter> ps = new List<SqlParameter>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                if (i < dtOld.Rows.Count && Equals(dtOld.Rows[i]["WeighingValue"], dr["WeighingValue"]))
                    continue;
                sb.AppendLine(string.Format("update t_MFG_WeighingRecord set WeighingValue=@v{0}/1000 where id=@id{0};", i));
                ps.Add(new SqlParameter("@v" + i, dr["WeighingValue"]));
                ps.Add(new SqlParameter("@id" + i, dr["id"]));
            }
            if (ps.Count > 0)
                db.ExecuteNonQuery(sb.ToString(), CommandType.Text, ps.ToArray());
        }

        /// <summary>
        /// Deletes the weighing records of one batch.
        /// </summary>
        public void DeleteParamView(string WorkOrderNo, int Batch)
        {
            db.ExecuteNonQuery("delete from t_MFG_WeighingRecord where WorkOrderNo=@WorkOrderNo and Batch=@Batch", CommandType.Text,
                new[] { new SqlParameter("@WorkOrderNo", WorkOrderNo ?? string.Empty), new SqlParameter("@Batch", Batch) });
        }
    }
}
