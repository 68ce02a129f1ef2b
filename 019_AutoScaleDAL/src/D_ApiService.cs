/*
 * Reads completed-batch barcode records and the production data tied to them, all through one
 * DB_ApiSrv helper held by each instance. GetBatchId walks the completion-barcode table in
 * ascending id order: given the last id handled, it returns the next one, or 0 when there is none.
 * An id can then be passed to either GetUploadData method. Each of those sends five SELECT
 * statements in one command, all filtered on that id: header, formula materials, weighing records,
 * weighing barcodes and alarms.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace AutoScale.DAL
{
    public class D_ApiService
    {
        /// <summary>
        /// All three methods send their SQL through this one helper instance.
        /// </summary>
        AutoScale.dbHelper.DB_ApiSrv db = new dbHelper.DB_ApiSrv();

        /// <summary>
        /// Returns the smallest id greater than beginId. For example, with ids 5, 7 and 9, a
        /// beginId of 5 gives 7, and a beginId of 9 gives 0. Passing 0 starts from the lowest id
        /// above zero.
        /// </summary>
        public int GetBatchId(int beginId)
        {
            try
            {
                // The ORDER BY makes "top 1" return the lowest id above beginId, so batches are
                // picked in order.
                var ret = db.ExecuteScalar("select top 1 id from t_MFG_WorkOrderCompletionBarcode where id>" + beginId + " order by id");
                // When the query returns no row, 0 is passed back as the "no further batch" value.
                if (ret == null) return 0;
                // The scalar is turned into text and parsed. int.Parse throws if the text is not
                // an integer or does not fit in the int range.
                return int.Parse(ret.ToString());
            }
            catch
            {
                // Rethrows the exception unchanged, so database and parse errors reach the caller
                // with their original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Five SELECT statements go to the server as one batch, and results come back in the order
        /// they are written. Each statement uses the same "where t1.id" filter, so every result set
        /// describes the same completed batch.
        /// </summary>
        public DataSet GetUploadData_BELLATIA(int id)
        {
            try
            {
                // Statements are separated only by line breaks from AppendLine. SQL Server runs
                // several statements in one batch without needing semicolons.
                var sqlBuilder = new StringBuilder();
                sqlBuilder.AppendLine("select ISNULL(t2.BU_Code,'') as Plant");
                sqlBuilder.AppendLine(",t2.MachineID");
                sqlBuilder.AppendLine(",ISNULL(t3.ShiftName,'') as ShiftName");
                sqlBuilder.AppendLine(",t1.WorkOrderNo");
                // Style 23 gives the date as yyyy-mm-dd, and style 20 below gives yyyy-mm-dd
                // hh:mi:ss.
                sqlBuilder.AppendLine(",CONVERT(varchar,t2.FormDate,23) as OrderDate");
                sqlBuilder.AppendLine(",t4.FormulaCode");
                sqlBuilder.AppendLine(",t4.FormulaName");
                // Weight of one batch is the order weight divided by the batch count, rounded to
                // four decimals. For example, 120 over 8 batches gives 15.
                sqlBuilder.AppendLine(",CAST(ROUND(t2.OrderWeight/t2.OrderBatchNum,4) as float) as FormulaWeight");
                sqlBuilder.AppendLine(",t2.OrderState");
                sqlBuilder.AppendLine(",t2.TargetBatchNum as OrderBatch");
                sqlBuilder.AppendLine(",t1.Batch");
                sqlBuilder.AppendLine(",t1.BatchWeight");
                sqlBuilder.AppendLine(",ISNULL(t1.Barcode,'') as Barcode");
                sqlBuilder.AppendLine(",CONVERT(varchar,t1.CreateTime,20) as MfgTime");

                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                // A left join keeps the barcode row even when no work order matches. The t2
                // columns are then null, and only Plant is replaced by an empty string.
                sqlBuilder.AppendLine("left join t_MFG_WorkOrder t2 on t1.WorkOrderNo=t2.WorkOrderNo");


                // The shift row must match ShiftGuid, and the creation time must fall inside its
                // minute-of-day window. The start is inclusive and the end is exclusive. For
                // example, 14:30 becomes 870, which matches a window from 480 to 960. With no
                // match, ShiftName is empty.
                sqlBuilder.AppendLine("left join t_BAS_ShiftsEntry t3 on t1.ShiftGuid=t3.ShiftGuid");
                sqlBuilder.AppendLine("and DATEPART(hour,t1.CreateTime)*60+DATEPART(minute,t1.CreateTime)>=t3.StartTimeMinutes");
                sqlBuilder.AppendLine("and DATEPART(hour,t1.CreateTime)*60+DATEPART(minute,t1.CreateTime)<t3.EndTimeMinutes");
                sqlBuilder.AppendLine("left join t_MFG_Formula t4 on t2.FormulaGUID=t4.[GUID]");
                // id is an int, so only digits are placed into the SQL.
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                // The inner join means this result set is empty when the work order has no formula
                // lines.
                sqlBuilder.AppendLine("select t2.MaterialNo");
                sqlBuilder.AppendLine(",t3.PartName as MaterialName");
                sqlBuilder.AppendLine(",t2.MaterialWeight");
                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                sqlBuilder.AppendLine("inner join t_MFG_WorkOrderFormula t2 on t1.WorkOrderNo=t2.WorkOrderNo");
                // ValidFlag is tested in the ON clause. An inactive part leaves MaterialName null
                // instead of removing the material row.
                sqlBuilder.AppendLine("left join t_BAS_Parts t3 on t2.MaterialNo=t3.PartNo and t3.ValidFlag=1");
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                // Only valid weighing records whose work order and batch both match the barcode
                // row are returned.
                sqlBuilder.AppendLine("select t2.ChannelNo");
                sqlBuilder.AppendLine(",t2.MaterialNo");
                sqlBuilder.AppendLine(",t3.PartName as MaterialName");
                sqlBuilder.AppendLine(",t2.WeighingValue");
                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                sqlBuilder.AppendLine("inner join t_MFG_WeighingRecord t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch and t2.IsValid=1");
                sqlBuilder.AppendLine("left join t_BAS_Parts t3 on t2.MaterialNo=t3.PartNo and t3.ValidFlag=1");
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                sqlBuilder.AppendLine("select t2.ChannelNo");
                sqlBuilder.AppendLine(",t2.WeighingValue as [Weight]");
                sqlBuilder.AppendLine(",t2.Barcode as MaterialBarcode");
                sqlBuilder.AppendLine(",ISNULL(t3.LotNo,'') as LotNo");
                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                sqlBuilder.AppendLine("inner join t_MFG_WeighingRecordBarcode t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch and t2.IsValid=1");
                sqlBuilder.AppendLine("left join t_BAS_MaterialBarcode t3 on t2.Barcode=t3.Barcode");
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                // Alarms match on work order and batch. A batch with no alarms gives an empty
                // fifth table.
                sqlBuilder.AppendLine("select t2.AlarmMsg as AlarmCode");
                sqlBuilder.AppendLine(",CONVERT(varchar,t2.AlarmTime,20) as AlarmTime");
                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                sqlBuilder.AppendLine("inner join t_SYS_AlarmLog t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch");
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                return db.Query(sqlBuilder.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same five tables as GetUploadData_BELLATIA. This version adds LineNo, StepNo and
        /// WeighingTime, and leaves out ChannelNo and LotNo.
        /// </summary>
        public DataSet GetUploadData_MWS(int id)
        {
            try
            {
                var sqlBuilder = new StringBuilder();
                sqlBuilder.AppendLine("select ISNULL(t2.BU_Code,'') as Plant");
                sqlBuilder.AppendLine(",t2.MachineID");
                sqlBuilder.AppendLine(",ISNULL(t3.ShiftName,'') as ShiftName");
                sqlBuilder.AppendLine(",t1.WorkOrderNo");
                sqlBuilder.AppendLine(",CONVERT(varchar,t2.FormDate,23) as OrderDate");
                // LINENO is a reserved word in T-SQL, so the alias has to be bracketed.
                sqlBuilder.AppendLine(",t2.LineID [LineNo]");
                sqlBuilder.AppendLine(",t4.FormulaCode");
                sqlBuilder.AppendLine(",t4.FormulaName");
                sqlBuilder.AppendLine(",CAST(ROUND(t2.OrderWeight/t2.OrderBatchNum,4) as float) as FormulaWeight");
                sqlBuilder.AppendLine(",t2.OrderState");
                sqlBuilder.AppendLine(",t2.TargetBatchNum as OrderBatch");
                sqlBuilder.AppendLine(",t1.Batch");
                sqlBuilder.AppendLine(",t1.BatchWeight");
                sqlBuilder.AppendLine(",ISNULL(t1.Barcode,'') as Barcode");
                sqlBuilder.AppendLine(",CONVERT(varchar,t1.CreateTime,20) as MfgTime");

                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                sqlBuilder.AppendLine("left join t_MFG_WorkOrder t2 on t1.WorkOrderNo=t2.WorkOrderNo");


                sqlBuilder.AppendLine("left join t_BAS_ShiftsEntry t3 on t1.ShiftGuid=t3.ShiftGuid");
                sqlBuilder.AppendLine("and DATEPART(hour,t1.CreateTime)*60+DATEPART(minute,t1.CreateTime)>=t3.StartTimeMinutes");
                sqlBuilder.AppendLine("and DATEPART(hour,t1.CreateTime)*60+DATEPART(minute,t1.CreateTime)<t3.EndTimeMinutes");
                sqlBuilder.AppendLine("left join t_MFG_Formula t4 on t2.FormulaGUID=t4.[GUID]");
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                sqlBuilder.AppendLine("select t2.MaterialNo");
                sqlBuilder.AppendLine(",t3.PartName as MaterialName");
                sqlBuilder.AppendLine(",t2.MaterialWeight");
                sqlBuilder.AppendLine(",t2.StepNo");
                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                sqlBuilder.AppendLine("inner join t_MFG_WorkOrderFormula t2 on t1.WorkOrderNo=t2.WorkOrderNo");
                sqlBuilder.AppendLine("left join t_BAS_Parts t3 on t2.MaterialNo=t3.PartNo and t3.ValidFlag=1");
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                sqlBuilder.AppendLine("select t2.MaterialNo");
                sqlBuilder.AppendLine(",t3.PartName as MaterialName");
                sqlBuilder.AppendLine(",t2.WeighingValue");
                sqlBuilder.AppendLine(",t2.StepNo");
                // WeighingTime is taken from the record's StartTime, formatted with style 20.
                sqlBuilder.AppendLine(",CONVERT(varchar,t2.StartTime,20) as WeighingTime");
                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                sqlBuilder.AppendLine("inner join t_MFG_WeighingRecord t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch and t2.IsValid=1");
                sqlBuilder.AppendLine("left join t_BAS_Parts t3 on t2.MaterialNo=t3.PartNo and t3.ValidFlag=1");
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                sqlBuilder.AppendLine("select t2.MaterialNo");
                sqlBuilder.AppendLine(",t2.WeighingValue as [Weight]");
                sqlBuilder.AppendLine(",t2.StepNo");
                sqlBuilder.AppendLine(",t2.Barcode as MaterialBarcode");
                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                sqlBuilder.AppendLine("inner join t_MFG_WeighingRecordBarcode t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch and t2.IsValid=1");
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                sqlBuilder.AppendLine("select t2.AlarmMsg as AlarmCode");
                sqlBuilder.AppendLine(",CONVERT(varchar,t2.AlarmTime,20) as AlarmTime");
                sqlBuilder.AppendLine("from t_MFG_WorkOrderCompletionBarcode t1");
                sqlBuilder.AppendLine("inner join t_SYS_AlarmLog t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch");
                sqlBuilder.AppendLine(string.Format("where t1.id={0}", id));

                return db.Query(sqlBuilder.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
