/*
 * Writes weighing results for a work order batch and deducts weighed amounts from bucket stock.
 * AddWeighingRecord records the batch as a completion barcode row with the summed weight, updates
 * the order's completed batch count and adds one weighing row per formula detail.
 * AddWeighingRecordReaLTime and AddWeighingRecordMixedLiquor instead consume t_BAS_BucketStock
 * rows oldest id first, through a T-SQL loop built as text. The first runs one batch per detail,
 * the second one batch for the mixed liquor. Each method builds its SQL from the WorkOrderModel,
 * quotes strings through SqlText and runs it on a new DB helper.
 */
using AutoScale.Model.PELBENOR.Line;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using dbHelper;
namespace AutoScale.DAL.PELBENOR.Line
{
    public class D_WeighingRecord
    {
        /// <summary>
        /// Doubles single quotes for use inside quoted SQL literals; null stays null.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Collects the completion row, the batch count update and one weighing row per detail, in
        /// that order, and returns the bool from ExecuteSqlTran_1.
        /// </summary>
        public bool AddWeighingRecord(WorkOrderModel workOrderModel)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                ArrayList ltSql = new ArrayList();//sql数组
                sb.AppendLine(" INSERT INTO [dbo].[t_MFG_WorkOrderCompletionBarcode] ");
                sb.AppendLine("            ([WorkOrderNo] ");
                sb.AppendLine("            ,[Batch] ");
                sb.AppendLine("            ,[BatchWeight] ");
                sb.AppendLine("            ,[CreateTime]) ");
                sb.AppendLine("      VALUES ");
                sb.AppendLine(string.Format("            ('{0}' ",SqlText(workOrderModel.WorkCommandNo)));
                // CurrentBatch is written as this row's batch and, below, as the order's
                // CompleteBatchNum; the next value sums the detail weights, so 12.5 and 7.5 give
                // 20.
                sb.AppendLine(string.Format("            ,{0} ", workOrderModel.CurrentBatch));
                // A null list gives a batch weight of 0 and no weighing rows.
                sb.AppendLine(string.Format("            ,{0} ", workOrderModel.listFormulaDetails!=null? workOrderModel.listFormulaDetails.Sum(w=>w.WeighingValue):0));
                sb.AppendLine("            ,getdate()) ");
                ltSql.Add(sb.ToString());

                sb = new StringBuilder();
                sb.AppendLine(" update [dbo].[t_MFG_WorkOrder] ");
                // CompleteBatchNum is overwritten with the current batch, not incremented, so
                // writing the same batch twice leaves it unchanged.
                sb.AppendLine(string.Format("   set [CompleteBatchNum]={0} ",workOrderModel.CurrentBatch));
                sb.AppendLine(string.Format("   where [WorkOrderNo]='{0}' ",SqlText(workOrderModel.WorkCommandNo)));
                ltSql.Add(sb.ToString());

                if (workOrderModel.listFormulaDetails != null)
                foreach (AutoScale.Model.PELBENOR.Line.FormulaDetail item in workOrderModel.listFormulaDetails)
                {
                    sb = new StringBuilder();
                    sb.AppendLine(" INSERT INTO [dbo].[t_MFG_WeighingRecord] ");
                    sb.AppendLine("            ([WorkOrderNo] ");
                    sb.AppendLine("            ,[Batch] ");
                    sb.AppendLine("            ,[ScaleNo] ");
                    sb.AppendLine("            ,[ChannelNo] ");
                    sb.AppendLine("            ,[MaterialNo] ");
                    sb.AppendLine("            ,[WeighingValue] ");                                           
                    sb.AppendLine("            ,[IsError] ");
                    sb.AppendLine("            ,[WeighTime]) ");
                    sb.AppendLine("      VALUES ");
                    // Each weighing row repeats the order number and batch of the completion row.
                    sb.AppendLine(string.Format("            ('{0}'", SqlText(workOrderModel.WorkCommandNo)));
                    sb.AppendLine(string.Format("            ,{0} ", workOrderModel.CurrentBatch));
                    // ScaleNo stores the numeric value of the detail's FormulaType enum.
                    sb.AppendLine(string.Format("            ,{0} ", (int)item.FormulaType));
                    sb.AppendLine(string.Format("            ,'{0}' ", SqlText(item.ConduitNo)));
                    // A null material number is stored as an empty string; IsError is always
                    // written as 0.
                    sb.AppendLine(string.Format("            ,'{0}' ", SqlText(item.MaterialNO==null?"":item.MaterialNO)));
                    sb.AppendLine(string.Format("            ,{0}", item.WeighingValue));   
                    sb.AppendLine( string.Format("            ,{0}",0));
                    sb.AppendLine("            ,getdate()) ");

                    ltSql.Add(sb.ToString());
                }

                DB dbTmp = new DB();
                return dbTmp.ExecuteSqlTran_1(ltSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 入库记录方法：实时“已称料量”的出库方式
        /// </summary>
        /// <param name="workOrderModel"></param>
        /// <returns></returns>
        public bool AddWeighingRecordReaLTime(WorkOrderModel workOrderModel)
        {
           
            try
            {
                StringBuilder sb = new StringBuilder();
               
                ArrayList ltSql = new ArrayList();//sql数组
                // Each detail gets its own self-contained batch with BEGIN TRAN and COMMIT; under
                // XACT_ABORT ON a run-time error rolls that batch's transaction back. The list is
                // not null-checked here, so a null listFormulaDetails throws
                // NullReferenceException before any SQL runs.
                foreach (AutoScale.Model.PELBENOR.Line.FormulaDetail item in workOrderModel.listFormulaDetails)
                {
                    // A fresh builder per detail keeps each batch separate.
                    sb = new StringBuilder();
                    sb.AppendLine(" SET XACT_ABORT ON   ");
                    sb.AppendLine(" BEGIN TRAN   ");
                    sb.AppendLine(" SET NOCOUNT ON;   ");
                    sb.AppendLine(" declare @WorkOrderNo nvarchar(50)   ");
                    sb.AppendLine(" declare @WeighingValue decimal(18,4)   ");
                    sb.AppendLine(" declare @Batch int  ");
                    sb.AppendLine(" declare @MaterialNo varchar(20)            ");
                    sb.AppendLine("  ");
                    sb.AppendLine(" declare @BarcodeWeight decimal(18,4)   ");
                    sb.AppendLine(" declare @Barcode nvarchar(50)   ");
                    sb.AppendLine(" declare @StockInID bigint   ");
                    sb.AppendLine("  ");
                    sb.AppendLine("  ");
                    sb.AppendLine("  ");
                    sb.AppendLine(" declare @BarcodeWeight1 decimal(18,4)   ");
                    sb.AppendLine(" declare @Barcode1 nvarchar(50)  ");
                    sb.AppendLine(" declare @StockInID1 bigint   ");
                    sb.AppendLine("  ");
                                           
                    // @WeighingValue is the amount still to deduct; zero or less skips the loop,
                    // so the batch only opens and commits.
                    sb.AppendLine(string.Format("  SET @WorkOrderNo='{0}' ", SqlText(workOrderModel.WorkCommandNo)));
                    sb.AppendLine(string.Format("  SET @Batch={0}  ", workOrderModel.CurrentBatch));
                    sb.AppendLine(string.Format("  SET @WeighingValue={0} ", item.WeighingValue));
                    sb.AppendLine(string.Format("  SET @MaterialNo='{0}'  ", SqlText(item.MaterialNO)));                 
                    sb.AppendLine("  ");
                    sb.AppendLine("     while(@WeighingValue>0)   ");
                    sb.AppendLine("         begin  ");
                    // Variables are reset every pass because SELECT leaves them untouched when no
                    // row matches; without this, the previous row's weight and id would be charged
                    // again.
                    sb.AppendLine(" 		SET @BarcodeWeight=0 ");
                    sb.AppendLine(" 		SET @Barcode='' ");
                    sb.AppendLine(" 		SET @StockInID=0 ");
                    // Takes the valid stock row with the lowest id for the material, so stock is
                    // consumed oldest first.
                    sb.AppendLine(" 		SELECT  top 1  ");
                    sb.AppendLine(" 		@BarcodeWeight=ISNULL(SignedQty,0)   ");
                    sb.AppendLine(" 		,@Barcode=ISNULL(Barcode,'')   ");
                    sb.AppendLine(" 		,@StockInID=id                 ");
                    sb.AppendLine(" 		FROM [dbo].[t_BAS_BucketStock]  ");
                    sb.AppendLine(" 		where Validflag=1     ");
                    sb.AppendLine(" 		and MaterialNo=@MaterialNo ");
                    // Raw materials are also matched on the detail's bucket; other types take that
                    // material from any bucket.
                    if (item.FormulaType == FormulaTypeEnum.RawMaterials)
                    {
                        sb.AppendLine(string.Format(" 		and BucketNo='{0}' ",SqlText(item.BucketNO)));

                    }
                    sb.AppendLine(" 		order by id	 ");
                    sb.AppendLine("  ");
                    // There are three cases. A row at or below the remainder is zeroed and
                    // invalidated, its full weight is recorded, the remainder shrinks and the loop
                    // goes on. A row above the remainder loses only the remainder, which is
                    // recorded, and the loop stops. With no row, or a row of weight 0 or less,
                    // that id is zeroed and invalidated and the loop stops.
                    sb.AppendLine("         if(@BarcodeWeight>0)   ");
                    sb.AppendLine("             begin ");
                    // Example: with 30 to deduct and rows of 20 and 25, the first is consumed,
                    // recording 20 and leaving 10. The second drops to 15, recording 10, and the
                    // loop ends.
                    sb.AppendLine("             if((@WeighingValue-@BarcodeWeight)>=0)   ");
                    sb.AppendLine("                 begin                    					 ");
                    sb.AppendLine("                     update [dbo].[t_BAS_BucketStock]   ");
                    sb.AppendLine("                             set SignedQty=0,[Validflag]=0   ");
                    // Validflag=1 in the WHERE keeps an already invalidated row from being updated
                    // again.
                    sb.AppendLine("                             where [Validflag]=1 and id=@StockInID ");
                    sb.AppendLine("                     insert into [dbo].[t_MFG_WeighingRecordBarcode]   ");
                    sb.AppendLine("                             ([WorkOrderNo]   ");
                    sb.AppendLine("                             ,[Batch]   ");
                    sb.AppendLine("                  			,[StepNo]  ");
                    sb.AppendLine("                             ,[ChannelNo]   ");
                    sb.AppendLine("                             ,[MaterialNo]   ");
                    sb.AppendLine("                             ,[WeighingValue]   ");
                    sb.AppendLine("                             ,[Barcode]  ");
                    sb.AppendLine("                  			,[IsValid]) values   ");
                    sb.AppendLine("                             (@WorkOrderNo   ");
                    sb.AppendLine("                             ,@Batch  ");
                    // Barcode records get StepNo 1, an empty ChannelNo and IsValid 1.
                    sb.AppendLine("                  			,1  ");
                    sb.AppendLine("                             ,''   ");
                    sb.AppendLine("                             ,@MaterialNo   ");
                    sb.AppendLine("                             ,@BarcodeWeight   ");
                    sb.AppendLine("                             ,@Barcode  ");
                    sb.AppendLine("                  			,1) ");
                    // continue returns to the while test, where the reduced remainder decides
                    // whether another row is taken.
                    sb.AppendLine("						    set @WeighingValue=@WeighingValue-@BarcodeWeight					  ");
                    sb.AppendLine("						 	continue					 ");
                    sb.AppendLine("                 end   ");
                    sb.AppendLine("             else   ");
                    sb.AppendLine("                 begin   ");
                    sb.AppendLine("                     update [dbo].[t_BAS_BucketStock]   ");
                    sb.AppendLine("                             set SignedQty=@BarcodeWeight-@WeighingValue   ");
                    sb.AppendLine("                             where [Validflag]=1 and id=@StockInID			   ");
                    sb.AppendLine("                     insert into [dbo].[t_MFG_WeighingRecordBarcode]   ");
                    sb.AppendLine("                             ([WorkOrderNo]   ");
                    sb.AppendLine("                             ,[Batch]   ");
                    sb.AppendLine("                  			,[StepNo]  ");
                    sb.AppendLine("                             ,[ChannelNo]   ");
                    sb.AppendLine("                             ,[MaterialNo]   ");
                    sb.AppendLine("                             ,[WeighingValue]   ");
                    sb.AppendLine("                             ,[Barcode]  ");
                    sb.AppendLine("                  			,[IsValid]) values   ");
                    sb.AppendLine("                             (@WorkOrderNo   ");
                    sb.AppendLine("                             ,@Batch  ");
                    sb.AppendLine("                  			,1  ");
                    sb.AppendLine("                             ,''   ");
                    sb.AppendLine("                             ,@MaterialNo   ");
                    sb.AppendLine("                             ,@WeighingValue   ");
                    sb.AppendLine("                             ,@Barcode  ");
                    sb.AppendLine("                  			,1)   ");
                    sb.AppendLine("                     set @WeighingValue=0 					  ");
                    // break leaves the while loop, after which COMMIT TRAN closes the batch.
                    sb.AppendLine("						 	break ");
                    sb.AppendLine("                 end   ");
                    sb.AppendLine("             end   ");
                    sb.AppendLine("         else   ");
                    sb.AppendLine("             begin   ");
                    // Reached with @StockInID still 0 when nothing matched, or with the id of a
                    // row whose SignedQty is 0, null or negative; any remaining amount is not
                    // recorded.
                    sb.AppendLine("                 update [dbo].[t_BAS_BucketStock]   ");
                    sb.AppendLine("                 set SignedQty=0   ");
                    sb.AppendLine("                 ,[Validflag]=0   ");
                    sb.AppendLine("             where id=@StockInID   ");
                    sb.AppendLine("             set @WeighingValue=0  ");
                    sb.AppendLine("						 	break ");
                    sb.AppendLine("             end   ");
                    sb.AppendLine("         end   ");
                    sb.AppendLine(" COMMIT TRAN   ");
                    sb.AppendLine("  ");
                    ltSql.Add(sb.ToString());

                }

                DB dbTmp = new DB();
                // All per-detail batches go to ExecuteSqlTran_1 together, and its bool is
                // returned.
                return dbTmp.ExecuteSqlTran_1(ltSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// Runs the same oldest-first deduction as AddWeighingRecordReaLTime for one amount,
        /// MixedLiquor, against stock rows whose MaterialNo is the formula number. AddFeedinData
        /// creates such rows in bucket 'CB', keyed by formula code. Returns the integer from
        /// db.ExecuteNonQuery.
        /// </summary>
        public int AddWeighingRecordMixedLiquor(WorkOrderModel workOrderModel)
        {

            try
            {
                StringBuilder sb = new StringBuilder();

               
                // The whole deduction runs in one transaction; with XACT_ABORT ON a run-time error
                // rolls all of it back.
                sb.AppendLine(" SET XACT_ABORT ON   ");
                sb.AppendLine(" BEGIN TRAN   ");
                sb.AppendLine(" SET NOCOUNT ON;   ");
                sb.AppendLine(" declare @WorkOrderNo nvarchar(50)   ");
                sb.AppendLine(" declare @WeighingValue decimal(18,4)   ");
                sb.AppendLine(" declare @Batch int  ");
                sb.AppendLine(" declare @MaterialNo varchar(20)            ");
                sb.AppendLine("  ");
                sb.AppendLine(" declare @BarcodeWeight decimal(18,4)   ");
                sb.AppendLine(" declare @Barcode nvarchar(50)   ");
                sb.AppendLine(" declare @StockInID bigint   ");
                sb.AppendLine("  ");

                sb.AppendLine(string.Format("  SET @WorkOrderNo='{0}' ", SqlText(workOrderModel.WorkCommandNo)));
                // Batch is the work order's current batch.
                sb.AppendLine(string.Format("  SET @Batch={0}  ", workOrderModel.CurrentBatch));
                // MixedLiquor is the amount to deduct; zero or less skips the loop.
                sb.AppendLine(string.Format("  SET @WeighingValue={0} ", workOrderModel.MixedLiquor));
                sb.AppendLine(string.Format("  SET @MaterialNo='{0}'  ", SqlText(workOrderModel.FormulaNo)));
                sb.AppendLine("  ");
                sb.AppendLine("     while(@WeighingValue>0)   ");
                sb.AppendLine("         begin  ");
                sb.AppendLine(" 		SET @BarcodeWeight=0 ");
                sb.AppendLine(" 		SET @Barcode='' ");
                sb.AppendLine(" 		SET @StockInID=0 ");
                sb.AppendLine(" 		SELECT  top 1  ");
                sb.AppendLine(" 		@BarcodeWeight=ISNULL(SignedQty,0)   ");
                sb.AppendLine(" 		,@Barcode=ISNULL(Barcode,'')   ");
                sb.AppendLine(" 		,@StockInID=id                 ");
                sb.AppendLine(" 		FROM [dbo].[t_BAS_BucketStock]  ");
                sb.AppendLine(" 		where Validflag=1     ");
                // There is no bucket condition: the oldest valid row of the formula in any bucket
                // is used first.
                sb.AppendLine(" 		and MaterialNo=@MaterialNo ");
             
                sb.AppendLine(" 		order by id	 ");
                sb.AppendLine("  ");
                sb.AppendLine("         if(@BarcodeWeight>0)   ");
                sb.AppendLine("             begin ");
                sb.AppendLine("             if((@WeighingValue-@BarcodeWeight)>=0)   ");
                sb.AppendLine("                 begin                    					 ");
                sb.AppendLine("                     update [dbo].[t_BAS_BucketStock]   ");
                sb.AppendLine("                             set SignedQty=0,[Validflag]=0   ");
                sb.AppendLine("                             where [Validflag]=1 and id=@StockInID ");
                sb.AppendLine("                     insert into [dbo].[t_MFG_WeighingRecordBarcode]   ");
                sb.AppendLine("                             ([WorkOrderNo]   ");
                sb.AppendLine("                             ,[Batch]   ");
                sb.AppendLine("                  			,[StepNo]  ");
                sb.AppendLine("                             ,[ChannelNo]   ");
                sb.AppendLine("                             ,[MaterialNo]   ");
                sb.AppendLine("                             ,[WeighingValue]   ");
                sb.AppendLine("                             ,[Barcode]  ");
                sb.AppendLine("                  			,[IsValid]) values   ");
                sb.AppendLine("                             (@WorkOrderNo   ");
                sb.AppendLine("                             ,@Batch  ");
                sb.AppendLine("                  			,1  ");
                sb.AppendLine("                             ,''   ");
                sb.AppendLine("                             ,@MaterialNo   ");
                sb.AppendLine("                             ,@BarcodeWeight   ");
                sb.AppendLine("                             ,@Barcode  ");
                sb.AppendLine("                  			,1) ");
                // Example: with 50 to deduct and rows of 30 and 40, the first is consumed,
                // recording 30 and leaving 20. The second keeps 20 and records 20.
                sb.AppendLine("						    set @WeighingValue=@WeighingValue-@BarcodeWeight  ");
                sb.AppendLine("						 	continue					 ");
                sb.AppendLine("                 end   ");
                sb.AppendLine("             else   ");
                sb.AppendLine("                 begin   ");
                sb.AppendLine("                     update [dbo].[t_BAS_BucketStock]   ");
                // The new SignedQty is the row's weight minus the remainder, and the row stays
                // valid.
                sb.AppendLine("                             set SignedQty=@BarcodeWeight-@WeighingValue   ");
                sb.AppendLine("                             where [Validflag]=1 and id=@StockInID			   ");
                sb.AppendLine("                     insert into [dbo].[t_MFG_WeighingRecordBarcode]   ");
                sb.AppendLine("                             ([WorkOrderNo]   ");
                sb.AppendLine("                             ,[Batch]   ");
                sb.AppendLine("                  			,[StepNo]  ");
                sb.AppendLine("                             ,[ChannelNo]   ");
                sb.AppendLine("                             ,[MaterialNo]   ");
                sb.AppendLine("                             ,[WeighingValue]   ");
                sb.AppendLine("                             ,[Barcode]  ");
                sb.AppendLine("                  			,[IsValid]) values   ");
                sb.AppendLine("                             (@WorkOrderNo   ");
                sb.AppendLine("                             ,@Batch  ");
                sb.AppendLine("                  			,1  ");
                sb.AppendLine("                             ,''   ");
                sb.AppendLine("                             ,@MaterialNo   ");
                sb.AppendLine("                             ,@WeighingValue   ");
                sb.AppendLine("                             ,@Barcode  ");
                sb.AppendLine("                  			,1)   ");
                sb.AppendLine("                     set @WeighingValue=0 					  ");
                sb.AppendLine("						 	break ");
                sb.AppendLine("                 end   ");
                sb.AppendLine("             end   ");
                sb.AppendLine("         else   ");
                sb.AppendLine("             begin   ");
                // If no row matched, this update targets id 0; either way the loop ends and any
                // remaining amount is neither deducted nor recorded.
                sb.AppendLine("                 update [dbo].[t_BAS_BucketStock]   ");
                sb.AppendLine("                 set SignedQty=0   ");
                sb.AppendLine("                 ,[Validflag]=0   ");
                sb.AppendLine("             where id=@StockInID   ");
                sb.AppendLine("             set @WeighingValue=0  ");
                sb.AppendLine("						 	break ");
                sb.AppendLine("             end   ");
                sb.AppendLine("         end   ");
                sb.AppendLine(" COMMIT TRAN   ");
                sb.AppendLine("  ");

        
                DB dbTmp = new DB();
                return dbTmp.ExecuteNonQuery(sb.ToString());

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
