/*
 * Records finished batches and their weighings, and draws weighed material out of bucket stock.
 * AddWeighingRecord writes the completion-barcode row, advances the work order's completed batch
 * count and adds one weighing row per formula detail, all in a single ExecuteSqlTran_1 call.
 * AddWeighingRecordReaLTime instead runs one self-contained SQL batch per detail; each batch
 * consumes the oldest valid buckets for that material and copies vendor and production date back
 * onto the detail. GetBarcode fetches a new number from a stored procedure.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using AutoScale.Model.PELBENOR.Manual;
namespace AutoScale.DAL.PELBENOR.Manual
{
    /// <summary>
    /// 称量记录
    /// </summary>
    public class D_WeighingRecord
    {
        /// <summary>
        /// Null gives an empty string and each single quote is doubled, so the value can sit inside
        /// a quoted literal.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 添加称量记录
        /// </summary>
        /// <param name="workOrderModel">称量记录</param>
        public bool AddWeighingRecord(WorkOrderModel workOrderModel)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Statements are collected in execution order: the completion row, then the work
                // order update, then one weighing row per detail.
                ArrayList arrList = new ArrayList();
                strSql.AppendLine(" INSERT INTO [dbo].[t_MFG_WorkOrderCompletionBarcode] ");
                strSql.AppendLine("            ([WorkOrderNo] ");
                strSql.AppendLine("            ,[Batch] ");
                strSql.AppendLine("            ,[BatchWeight] ");
                strSql.AppendLine("            ,Barcode ");
                strSql.AppendLine("            ,[CreateTime]) ");
                strSql.AppendLine("      VALUES ");
                strSql.AppendLine(string.Format("            ('{0}' ", SqlText(workOrderModel.WorkCommandNo)));
                strSql.AppendLine(string.Format("            ,{0} ", workOrderModel.CurrentBatch));
                // BatchWeight is the sum of this batch's weighed values; a null list stores 0
                // and writes no weighing rows.
                strSql.AppendLine(string.Format("            ,{0} ", workOrderModel.listFormulaDetails == null ? 0:
                    workOrderModel.listFormulaDetails.Sum(w=>w.WeighingValue)));
                strSql.AppendLine(string.Format("            ,'{0}' ", SqlText(workOrderModel.Barcode)));
                strSql.AppendLine("            ,getdate()) ");
                arrList.Add(strSql.ToString());

                strSql = new StringBuilder();
                strSql.AppendLine(" update [dbo].[t_MFG_WorkOrder] ");
                strSql.AppendLine(string.Format("   set [CompleteAmount]={0} ", workOrderModel.CurrentBatch));
                // CompleteAmount is overwritten with the current batch number, while
                // CompleteBatchNum grows by BatchDecimal, or by 1 when BatchDecimal is 0. With
                // BatchDecimal 0.5 and 2 batches already complete, the count becomes 2.5.
                strSql.AppendLine(string.Format("   ,[CompleteBatchNum]=[CompleteBatchNum]+{0} ", workOrderModel.BatchDecimal == 0?1: workOrderModel.BatchDecimal));
                strSql.AppendLine(string.Format("   where [WorkOrderNo]='{0}' ", SqlText(workOrderModel.WorkCommandNo)));
                arrList.Add(strSql.ToString());
                
                if (workOrderModel.listFormulaDetails != null)
                foreach (FormulaDetail fd in workOrderModel.listFormulaDetails)
                {
                    strSql = new StringBuilder();
                    strSql.AppendLine(" INSERT INTO [dbo].[t_MFG_WeighingRecord] ");
                    strSql.AppendLine("            ([WorkOrderNo] ");
                    strSql.AppendLine("            ,[Batch] ");
                    strSql.AppendLine("            ,[ScaleNo] ");
                    strSql.AppendLine("            ,[ChannelNo] ");
                    strSql.AppendLine("            ,[MaterialNo] ");
                    strSql.AppendLine("            ,[WeighingValue] ");
                    strSql.AppendLine("            ,[IsError] ");
                    strSql.AppendLine("            ,[WeighTime]) ");
                    strSql.AppendLine("      VALUES ");
                    strSql.AppendLine(string.Format("            ('{0}'", SqlText(workOrderModel.WorkCommandNo)));
                    strSql.AppendLine(string.Format("            ,{0} ", workOrderModel.CurrentBatch));
                    // ScaleNo, ChannelNo and IsError are written as fixed zeros; the char '0' is
                    // formatted into a quoted string.
                    strSql.AppendLine(string.Format("            ,{0} ", 0));
                    strSql.AppendLine(string.Format("            ,'{0}' ", '0'));
                    // A null material number is stored as an empty string rather than failing.
                    strSql.AppendLine(string.Format("            ,'{0}' ", SqlText(fd.MaterialNO==null?"":fd.MaterialNO)));
                    strSql.AppendLine(string.Format("            ,{0}", fd.WeighingValue));
                    strSql.AppendLine(string.Format("            ,{0}", 0));
                    strSql.AppendLine("            ,getdate()) ");
                    arrList.Add(strSql.ToString());
                }
                
                dbHelper.DB db = new dbHelper.DB();
                // The method returns exactly what ExecuteSqlTran_1 reports for the whole list.
                bool rs = db.ExecuteSqlTran_1(arrList);

                return rs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unlike AddWeighingRecord, this method throws when listFormulaDetails is null. Each
        /// detail gets its own batch with its own BEGIN TRAN and COMMIT, so a failure on a later
        /// detail leaves the stock changes of earlier details committed. It returns true whenever
        /// no exception occurs.
        /// </summary>
        public bool AddWeighingRecordReaLTime(WorkOrderModel workOrderModel)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                dbHelper.DB db = new dbHelper.DB();
                DataSet dsWorkOrder;
                foreach (FormulaDetail fd in workOrderModel.listFormulaDetails)
                {
                    strSql = new StringBuilder();
                    // XACT_ABORT ON makes any runtime error inside the batch roll back the whole
                    // transaction.
                    strSql.AppendLine(" SET XACT_ABORT ON   ");
                    strSql.AppendLine(" BEGIN TRAN   ");
                    strSql.AppendLine(" SET NOCOUNT ON;   ");
                    strSql.AppendLine(" declare @WorkOrderNo nvarchar(50)   ");
                    strSql.AppendLine(" declare @WeighingValue decimal(18,4)   ");
                    strSql.AppendLine(" declare @Batch int  ");
                    strSql.AppendLine(" declare @MaterialNo varchar(20)            ");
                    strSql.AppendLine("  ");
                    strSql.AppendLine(" declare @BarcodeWeight decimal(18,4)   ");
                    strSql.AppendLine(" declare @Barcode nvarchar(50)   ");
                    strSql.AppendLine(" declare @StockInID bigint   ");
                    strSql.AppendLine("  ");
                    strSql.AppendLine(string.Format("  SET @WorkOrderNo='{0}' ", SqlText(workOrderModel.WorkCommandNo)));
                    // Batch is the work order's current batch.
                    strSql.AppendLine(string.Format("  SET @Batch={0}  ", workOrderModel.CurrentBatch));
                    strSql.AppendLine(string.Format("  SET @WeighingValue={0} ", fd.WeighingValue));
                    strSql.AppendLine(string.Format("  SET @MaterialNo='{0}'  ", SqlText(fd.MaterialNO)));
                    strSql.AppendLine("  ");
                    // Buckets of this material are consumed oldest first, meaning the lowest id
                    // with Validflag 1. Example: weighing 30 against buckets holding 20 and 25
                    // empties and invalidates the first with a record of 20, leaving 10; the
                    // second drops to 15 with a record of 10, and the loop stops.
                    strSql.AppendLine("     while(@WeighingValue>0)   ");
                    strSql.AppendLine("         begin  ");
                    
                    // The reset matters because a SELECT that finds no row leaves the variables
                    // unchanged. With no bucket left, @BarcodeWeight stays 0 and the else branch
                    // below ends the loop.
                    strSql.AppendLine("		SET @BarcodeWeight=0 ");
                    strSql.AppendLine("		SET @Barcode='' ");
                    strSql.AppendLine("		SET @StockInID=0 ");
                    strSql.AppendLine("		SELECT  top 1  ");
                    strSql.AppendLine("		@BarcodeWeight=ISNULL(SignedQty,0)   ");
                    strSql.AppendLine("		,@Barcode=ISNULL(Barcode,'')   ");
                    strSql.AppendLine("		,@StockInID=id                 ");
                    strSql.AppendLine("		FROM [dbo].[t_BAS_BucketStock]  ");
                    strSql.AppendLine("		where Validflag=1     ");
                    strSql.AppendLine("		and MaterialNo=@MaterialNo ");
                    strSql.AppendLine("		order by id	 ");
                    strSql.AppendLine("  ");
                    strSql.AppendLine("         if(@BarcodeWeight>0)   ");
                    strSql.AppendLine("             begin ");
                    // The weighing covers the whole bucket: empty it, record its full remaining
                    // quantity, subtract it and try the next bucket.
                    strSql.AppendLine("             if((@WeighingValue-@BarcodeWeight)>=0)   ");
                    strSql.AppendLine("                 begin                    					 ");
                    strSql.AppendLine("                     update [dbo].[t_BAS_BucketStock]   ");
                    strSql.AppendLine("                             set SignedQty=0,[Validflag]=0   ");
                    strSql.AppendLine("                             where [Validflag]=1 and id=@StockInID ");
                    strSql.AppendLine("                     insert into [dbo].[t_MFG_WeighingRecordBarcode]   ");
                    strSql.AppendLine("                             ([WorkOrderNo]   ");
                    strSql.AppendLine("                             ,[Batch]   ");
                    strSql.AppendLine("             			,[StepNo]  ");
                    strSql.AppendLine("                             ,[ChannelNo]   ");
                    strSql.AppendLine("                             ,[MaterialNo]   ");
                    strSql.AppendLine("                             ,[WeighingValue]   ");
                    strSql.AppendLine("                             ,[Barcode]  ");
                    strSql.AppendLine("             			,[IsValid]) values   ");
                    strSql.AppendLine("                             (@WorkOrderNo   ");
                    strSql.AppendLine("                             ,@Batch  ");
                    strSql.AppendLine("             			,1  ");
                    strSql.AppendLine("                             ,''   ");
                    strSql.AppendLine("                             ,@MaterialNo   ");
                    strSql.AppendLine("                             ,@BarcodeWeight   ");
                    strSql.AppendLine("                             ,@Barcode  ");
                    strSql.AppendLine("             			,1) ");
                    strSql.AppendLine("		    set @WeighingValue=@WeighingValue-@BarcodeWeight						  ");
                    strSql.AppendLine("					continue					 ");
                    strSql.AppendLine("                 end   ");
                    // The bucket holds more than is still needed: reduce its SignedQty by the
                    // remainder, record that remainder and stop.
                    strSql.AppendLine("             else   ");
                    strSql.AppendLine("                 begin   ");
                    strSql.AppendLine("                     update [dbo].[t_BAS_BucketStock]   ");
                    strSql.AppendLine("                             set SignedQty=@BarcodeWeight-@WeighingValue   ");
                    strSql.AppendLine("                             where [Validflag]=1 and id=@StockInID			   ");
                    strSql.AppendLine("                     insert into [dbo].[t_MFG_WeighingRecordBarcode]   ");
                    strSql.AppendLine("                             ([WorkOrderNo]   ");
                    strSql.AppendLine("                             ,[Batch]   ");
                    strSql.AppendLine("             			,[StepNo]  ");
                    strSql.AppendLine("                             ,[ChannelNo]   ");
                    strSql.AppendLine("                             ,[MaterialNo]   ");
                    strSql.AppendLine("                             ,[WeighingValue]   ");
                    strSql.AppendLine("                             ,[Barcode]  ");
                    strSql.AppendLine("             			,[IsValid]) values   ");
                    strSql.AppendLine("                             (@WorkOrderNo   ");
                    strSql.AppendLine("                             ,@Batch  ");
                    strSql.AppendLine("             			,1  ");
                    strSql.AppendLine("                             ,''   ");
                    strSql.AppendLine("                             ,@MaterialNo   ");
                    strSql.AppendLine("                             ,@WeighingValue   ");
                    strSql.AppendLine("                             ,@Barcode  ");
                    strSql.AppendLine("             			,1)   ");
                    strSql.AppendLine("                     set @WeighingValue=0 				  ");
                    strSql.AppendLine("					break ");
                    strSql.AppendLine("                 end   ");
                    strSql.AppendLine("             end   ");
                    // This branch is reached when no valid bucket was found or the oldest has
                    // SignedQty 0. The row with @StockInID is zeroed and invalidated, and the loop
                    // ends without a weighing record even if weight is still owed.
                    strSql.AppendLine("         else   ");
                    strSql.AppendLine("             begin   ");
                    strSql.AppendLine("                 update [dbo].[t_BAS_BucketStock]   ");
                    strSql.AppendLine("                 set SignedQty=0   ");
                    strSql.AppendLine("                 ,[Validflag]=0   ");
                    strSql.AppendLine("             where id=@StockInID   ");
                    strSql.AppendLine("             set @WeighingValue=0  ");
                    strSql.AppendLine("			break ");
                    strSql.AppendLine("             end   ");
                    strSql.AppendLine("         end   ");
                    // Looks up the stock entry for the last barcode consumed to get its date and
                    // vendor name. When the weighing value was 0 or less the loop never ran,
                    // @Barcode is still NULL and nothing matches.
                    strSql.AppendLine("		SELECT top 1  ");
                    strSql.AppendLine("		l.[PartNo] ");
                    strSql.AppendLine("		,l.[Qty] ");
                    strSql.AppendLine("		,ISNULL(l.[MfgDate],'') as MfgDate ");
                    strSql.AppendLine("		,l.[Vendor] ");
                    strSql.AppendLine("		,l.[Barcode] ");
                    strSql.AppendLine("		,ISNULL(r.VendorName,'') as VendorName ");
                    strSql.AppendLine("		FROM [dbo].[t_STK_InOutRecordEntry] l ");
                    strSql.AppendLine("		left join [dbo].[t_BAS_Vendors] r ");
                    strSql.AppendLine("		on l.Vendor=r.VendorCode ");
                    strSql.AppendLine("		where l.Barcode=@Barcode ");
                    strSql.AppendLine(" COMMIT TRAN   ");
                    strSql.AppendLine("  ");
                    dsWorkOrder = db.Query(strSql.ToString());
                    // Manufacturer and ProductionTime on the detail are overwritten only when the
                    // lookup returned a row; otherwise their earlier values stay.
                    if (dsWorkOrder.Tables.Count > 0)
                    {
                        if (dsWorkOrder.Tables[0].Rows.Count > 0)
                        {
                            fd.Manufacturer = dsWorkOrder.Tables[0].Rows[0]["VendorName"].ToString();
                            fd.ProductionTime = dsWorkOrder.Tables[0].Rows[0]["MfgDate"].ToString();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs fn_GetCompleteBarcode with the two inputs and selects its output parameter as a
        /// one-row result for ExecuteScalar. A NULL output arrives as DBNull, and the string cast
        /// then throws InvalidCastException.
        /// </summary>
        public string GetBarcode(string FactoryType,string BarcodeType)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" DECLARE	@Result nvarchar(50) ");
                strSql.AppendLine(" EXEC	[dbo].[fn_GetCompleteBarcode] ");
                strSql.AppendLine(string.Format(" 		@FactoryType = N'{0}', ", SqlText(FactoryType)));
                strSql.AppendLine(string.Format(" 		@BarcodeType = N'{0}', ", SqlText(BarcodeType)));
                strSql.AppendLine(" 		@Result = @Result OUTPUT ");

                strSql.AppendLine(" SELECT	@Result as N'@Result' ");
                dbHelper.DB db = new dbHelper.DB();
                return (string)db.ExecuteScalar(strSql.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
