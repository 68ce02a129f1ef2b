/*
 * Builds T-SQL text for a weighing station on SQL Server and runs it through the DB helper.
 * AddWeighingRecord collects several statements for a finished batch: a completion-barcode insert,
 * a work-order batch-count update and one weighing-record insert per formula detail. It hands the
 * whole list to DB.ExecuteSqlTran_1. AddRealTimeWeighingRecord builds a single script that draws a
 * live weight down from bucket-stock rows, lowest id first, and logs each barcode it takes from.
 * GetBarcode asks a database routine for a new barcode string. Settings on Common.Mtd choose
 * between plain dbo tables and PMS/LineInventory-qualified tables with Corp and MachineID scoping.
 */
using AutoScale.Model.ManualPC;
using dbHelper;
using System;
using System.Collections;
using System.Linq;
namespace AutoScale.DAL.ManualPC
{
    /// <summary>
    /// Has no fields, and each method creates its own DB instance, so calls share no state on the
    /// C# side.
    /// </summary>
    public class D_WeighingRecord
    {

        /// <summary>
        /// Doubles every single quote so the text can sit between quotes in the SQL, for example
        /// O'Neil becomes O''Neil. A null value returns null, and string.Format writes null as
        /// empty, so '{0}' becomes ''.
        /// </summary>
        private static string SqlQuote(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds all statements first and runs them only at the end. The list order is completion
        /// barcode, then work-order update, then one weighing row per formula detail. The method
        /// returns whatever bool ExecuteSqlTran_1 reports.
        /// </summary>
        public bool AddWeighingRecord(WorkOrderModel workOrderModel)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                ArrayList sqlList = new ArrayList();
                // Without integrated mode, the table names have no database prefix, so they
                // resolve in the connection's own database, and no Corp or MachineID columns are
                // written.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(" INSERT INTO [dbo].[t_MFG_WorkOrderCompletionBarcode] ");
                    sb.AppendLine("            ([WorkOrderNo] ");
                    sb.AppendLine("            ,[Batch] ");
                    sb.AppendLine("            ,[BatchWeight] ");
                    sb.AppendLine("            ,Barcode ");
                    sb.AppendLine("            ,[CreateTime]) ");
                    sb.AppendLine("      VALUES ");
                    sb.AppendLine(string.Format("            ('{0}' ",
                                      SqlQuote(workOrderModel.WorkOrderNo)));
                    sb.AppendLine(string.Format("            ,{0} ",
                                      workOrderModel.CurrentBatch));
                    // BatchWeight is the sum of the details' WeighingValue, for example 12.5 and
                    // 7.5 give 20. A null list gives 0.
                    sb.AppendLine(string.Format("            ,{0} ",
                                      workOrderModel.listFormulaDetails == null ? 0 : workOrderModel.listFormulaDetails.Sum(w => w.WeighingValue)));
                    sb.AppendLine(string.Format("            ,'{0}' ", SqlQuote(workOrderModel.Barcode)));
                    // The time comes from getdate(), so it is the database server's clock, not the
                    // station's.
                    sb.AppendLine("            ,getdate()) ");

                    sqlList.Add(sb.ToString());

                    #region 更新生产工单的完成批次数量
                    // A new builder is needed because the previous text has already been copied
                    // into sqlList by ToString.
                    sb = new System.Text.StringBuilder();
                    sb.AppendLine(" update [dbo].[t_MFG_WorkOrder] ");
                    // FinishBatchNum is overwritten with CurrentBatch, not incremented, so saving
                    // batch 3 writes 3 however many times it runs.
                    sb.AppendLine(string.Format("   set [FinishBatchNum]={0} ",
                        workOrderModel.CurrentBatch));
                    sb.AppendLine(string.Format("   where [WorkOrderNo]='{0}' ",
                        SqlQuote(workOrderModel.WorkOrderNo)));

                    sqlList.Add(sb.ToString());
                    #endregion

                    #region 插入上一批称重的所有称重值
                    // A null or empty detail list adds no weighing rows, but the barcode insert
                    // and the work-order update still run.
                    if (workOrderModel.listFormulaDetails != null)
                    foreach (var item in workOrderModel.listFormulaDetails)
                    {
                        sb = new System.Text.StringBuilder();
                        sb.AppendLine(" INSERT INTO [dbo].[t_MFG_WeighingRecord] ");
                        sb.AppendLine("            ([WorkOrderNo] ");
                        sb.AppendLine("            ,[FormulaType] ");
                        sb.AppendLine("            ,[Batch] ");
                        sb.AppendLine("            ,[ChannelNo] ");
                        sb.AppendLine("            ,[MaterialNo] ");
                        sb.AppendLine("            ,[WeighingValue] ");
                        sb.AppendLine("            ,[IsError] ");
                        sb.AppendLine("            ,[WeighTime]) ");
                        sb.AppendLine("      VALUES ");
                        sb.AppendLine(string.Format("            ('{0}'",
                                          SqlQuote(workOrderModel.WorkOrderNo)));
                        // FormulaType is written as the constant 'Formula_D' on every row.
                        sb.AppendLine("            ,'Formula_D' ");
                        // The batch comes from each detail's own CurrentBatch, not from the work
                        // order.
                        sb.AppendLine(string.Format("            ,{0} ",
                                          item.CurrentBatch));
                        // With MSBucket set, ChannelNo holds the detail's BucketNO text. Otherwise
                        // a subquery looks up the parts id by MaterialNO; it gives NULL when no
                        // part matches and raises an SQL error when several do.
                        if (Common.Mtd.MSBucket)
                        {
                            sb.AppendLine(string.Format("            ,'{0}' ", SqlQuote(item.BucketNO)));
                        }
                        else
                        {
                            sb.AppendLine(string.Format(" ,(select id from [t_BAS_Parts] where PartNo='{0}')",
                                              SqlQuote(item.MaterialNO)));
                        }
                        // A null MaterialNO is stored as an empty string rather than NULL.
                        sb.AppendLine(string.Format("            ,'{0}' ",
                                          SqlQuote(item.MaterialNO == null ? "" : item.MaterialNO)
                                          ));
                        // The number is written unquoted through its ToString form.
                        sb.AppendLine(string.Format("            ,{0}",
                                          item.WeighingValue));
                        // IsError is always 0 for these rows.
                        sb.AppendLine(string.Format("            ,{0}",
                                          0));
                        sb.AppendLine("            ,getdate()) ");

                        sqlList.Add(sb.ToString());
                    }
                    #endregion
                }
                else
                {
                    // In integrated mode the inserts go to the PMS database and also store Corp,
                    // taken from BU_Code, and MachineID.
                    sb.AppendLine(" INSERT INTO PMS.[dbo].[t_MFG_WorkOrderCompletionBarcode] ");
                    sb.AppendLine("            ([WorkOrderNo] ");
                    sb.AppendLine("            ,[Batch] ");
                    sb.AppendLine("            ,[BatchWeight] ");
                    sb.AppendLine("            ,Barcode ");
                    sb.AppendLine("            ,[CreateTime] ");
                    sb.AppendLine("            ,Corp");
                    sb.AppendLine("            ,MachineID");
                    sb.AppendLine("      ) VALUES ");
                    sb.AppendLine(string.Format("            ('{0}' ",
                                      SqlQuote(workOrderModel.WorkOrderNo)));
                    sb.AppendLine(string.Format("            ,{0} ",
                                      workOrderModel.CurrentBatch));
                    sb.AppendLine(string.Format("            ,{0} ",
                                      workOrderModel.listFormulaDetails == null ? 0 : workOrderModel.listFormulaDetails.Sum(w => w.WeighingValue)));
                    sb.AppendLine(string.Format("            ,'{0}' ", SqlQuote(workOrderModel.Barcode)));
                    sb.AppendLine("            ,getdate() ");
                    sb.AppendLine(string.Format("            ,'{0}' ", SqlQuote(Common.Mtd.BU_Code)));
                    sb.AppendLine(string.Format("            ,{0} ", Common.Mtd.MachineID));
                    sb.AppendLine("             )");


                    sqlList.Add(sb.ToString());

                    #region 更新生产工单的完成批次数量
                    sb = new System.Text.StringBuilder();
                    // This update has no PMS prefix, so it runs against t_MFG_WorkOrder in the
                    // connection's database. It is narrowed to rows whose BU_Code and MachineID
                    // match this station.
                    sb.AppendLine(" update [dbo].[t_MFG_WorkOrder] ");
                    sb.AppendLine(string.Format("   set [FinishBatchNum]={0} ",
                        workOrderModel.CurrentBatch));
                    sb.AppendLine(string.Format("   where [WorkOrderNo]='{0}' ",
                        SqlQuote(workOrderModel.WorkOrderNo)));
                    sb.AppendLine(string.Format("  and BU_Code='{0}' and MachineID={1} ",
                                                                    SqlQuote(Common.Mtd.BU_Code),
                                                                    Common.Mtd.MachineID));
                    sqlList.Add(sb.ToString());
                    #endregion

                    #region 插入上一批称重的所有称重值
                    if (workOrderModel.listFormulaDetails != null)
                    foreach (var item in workOrderModel.listFormulaDetails)
                    {
                        sb = new System.Text.StringBuilder();
                        sb.AppendLine(" INSERT INTO PMS.[dbo].[t_MFG_WeighingRecord] ");
                        sb.AppendLine("            ([WorkOrderNo] ");
                        sb.AppendLine("            ,[FormulaType] ");
                        sb.AppendLine("            ,[Batch] ");
                        sb.AppendLine("            ,[ChannelNo] ");
                        sb.AppendLine("            ,[MaterialNo] ");
                        sb.AppendLine("            ,[WeighingValue] ");
                        sb.AppendLine("            ,[IsError] ");
                        sb.AppendLine("            ,[WeighTime] ");
                        sb.AppendLine("            ,Corp");
                        sb.AppendLine("            ,MachineID");
                        sb.AppendLine("     ) VALUES ");
                        sb.AppendLine(string.Format("            ('{0}'",
                                          SqlQuote(workOrderModel.WorkOrderNo)));
                        sb.AppendLine("            ,'Formula_D' ");
                        sb.AppendLine(string.Format("            ,{0} ",
                                          item.CurrentBatch));
                        // In integrated mode ChannelNo is always looked up through the
                        // LineInventory parts table, whatever MSBucket says.
                        sb.AppendLine(string.Format(" ,(select id from LineInventory.dbo.[t_BAS_Parts] where PartNo='{0}')",
                                          SqlQuote(item.MaterialNO)));
                        sb.AppendLine(string.Format("            ,'{0}' ",
                                          SqlQuote(item.MaterialNO == null ? "" : item.MaterialNO)
                                          ));
                        sb.AppendLine(string.Format("            ,{0}",
                                          item.WeighingValue));
                        sb.AppendLine(string.Format("            ,{0}",
                                          0));
                        sb.AppendLine("            ,getdate()");
                        sb.AppendLine(string.Format("            ,'{0}' ", SqlQuote(Common.Mtd.BU_Code)));
                        sb.AppendLine(string.Format("            ,{0} ", Common.Mtd.MachineID));
                        sb.AppendLine("             )");
                        sqlList.Add(sb.ToString());
                    }
                    #endregion

                }

                // If building any statement throws, nothing reaches the database.
                DB db = new DB();
                return db.ExecuteSqlTran_1(sqlList);
            }
            catch (Exception ex)
            {
                // Rethrows the caught exception to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Sends one script in one call. The script first marks earlier barcode rows for the same
        /// work order, batch and channel as invalid. It then draws the weight down from bucket
        /// stock, lowest id first, inserting one barcode row per stock row used. It returns true
        /// when the reported count is positive or -1.
        /// </summary>
        public bool AddRealTimeWeighingRecord(WorkOrderModel workOrderModel)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                DB db = new DB();
                #region 将实时称重值按条码库存扣减并插入到条码称重记录表
                sb = new System.Text.StringBuilder();
                // With XACT_ABORT ON, a runtime error in any statement rolls back the whole outer
                // transaction opened on the next line.
                sb.AppendLine(" 	SET XACT_ABORT ON ");
                sb.AppendLine(" 	BEGIN TRAN ");
                sb.AppendLine(" 	SET NOCOUNT ON; ");
                sb.AppendLine(" 	declare @WorkOrderNo nvarchar(50) ");
                sb.AppendLine(" 	declare @ChannelNo nvarchar(50) ");
                sb.AppendLine(" 	declare @MaterialNo nvarchar(50) ");
                // Weights are held as decimal(18,4), so any extra decimal places in the C# value
                // are rounded by SQL Server when assigned.
                sb.AppendLine(" 	declare @WeighingValue decimal(18,4) ");
                sb.AppendLine(" 	declare @Batch int ");

                sb.AppendLine(" 	declare @BarcodeWeight decimal(18,4) ");
                sb.AppendLine(" 	declare @Barcode nvarchar(50) ");
                sb.AppendLine(" 	declare @StockInID bigint ");
                sb.AppendLine(string.Format(" SET @WorkOrderNo='{0}' ",
                              SqlQuote(workOrderModel.WorkOrderNo)));

                // A blank channel or the text "0" means no channel was given. In that case
                // @ChannelNo becomes the parts id found by MaterialNo, which is NULL when no part
                // matches.
                if (string.IsNullOrWhiteSpace(workOrderModel.ChannelNo) || workOrderModel.ChannelNo == "0")
                {
                  if(!Common.Mtd.IntegratedDbMode)
                  {
                    sb.AppendLine(string.Format(" SET @ChannelNo= (select id from [t_BAS_Parts] where PartNo='{0}') ",
                      SqlQuote(workOrderModel.MaterialNo)));
                  }
                  else
                  {
                    sb.AppendLine(string.Format(" SET @ChannelNo= (select id from LineInventory.dbo.[t_BAS_Parts] where PartNo='{0}') ",
                      SqlQuote(workOrderModel.MaterialNo)));
                  }

                }
                else
                {
                    // Otherwise the given channel text is used as it stands.
                    sb.AppendLine(string.Format(" SET @ChannelNo='{0}' ",
                      SqlQuote(workOrderModel.ChannelNo)));
                }
                sb.AppendLine(string.Format(" SET @MaterialNo='{0}' ",
                              SqlQuote(workOrderModel.MaterialNo)));
                sb.AppendLine(string.Format(" SET @Batch={0}",
                              workOrderModel.CurrentBatch));
                // A zero or negative weight skips the loop below, so only the invalidation step
                // takes effect.
                sb.AppendLine(string.Format(" SET @WeighingValue={0} ",
                              workOrderModel.WeighingValue));
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Earlier barcode rows for this work order, batch and channel are flagged
                    // IsValid=0 before any new rows are inserted.
                    sb.AppendLine("   update  ");
                    sb.AppendLine("   [dbo].[t_MFG_WeighingRecordBarcode] ");
                    sb.AppendLine("   set [IsValid]=0 ");
                    sb.AppendLine("   where [WorkOrderNo]= @WorkOrderNo ");
                    sb.AppendLine("   and [Batch]=@Batch ");
                    sb.AppendLine("   and [ChannelNo]=@ChannelNo ");


                    // Worked example: need 30, valid stock rows of 20 then 25. Pass one takes the
                    // whole 20 row, logs 20 and leaves 10 to find. Pass two takes 10 from the 25
                    // row, leaves 15 in it, logs 10 and sets the need to 0, ending the loop.
                    sb.AppendLine(" 		while(@WeighingValue>0) ");
                    sb.AppendLine(" 			begin ");
                    // The variables are reset on every pass because a SELECT that finds no row
                    // leaves them unchanged. With no matching row, @BarcodeWeight stays 0 and the
                    // pass goes to the else branch below.
                    sb.AppendLine("SET @BarcodeWeight=0 ");
                    sb.AppendLine("SET @Barcode='' ");
                    sb.AppendLine("SET @StockInID=0 ");
                    // TOP 1 with ORDER BY id picks the valid stock row with the lowest id, and a
                    // NULL SignedQty is read as 0.
                    sb.AppendLine(" 				select top 1 @BarcodeWeight=ISNULL(SignedQty,0) ");
                    sb.AppendLine(" 						,@Barcode=[Barcode] ");
                    sb.AppendLine(" 						,@StockInID=id ");
                    sb.AppendLine(" 						from [dbo].[t_BAS_BucketStock] ");
                    // With MSBucket set, stock is matched by bucket number against the channel;
                    // otherwise it is matched by material number.
                    if (Common.Mtd.MSBucket)
                    {
                        sb.AppendLine(" 						where BucketNo=@ChannelNo ");
                    }
                    else
                    {
                        sb.AppendLine(" 						where MaterialNo=@MaterialNo ");
                    }
                    sb.AppendLine(" 						and [Validflag]=1 ");
                    sb.AppendLine(" 						ORDER BY id  ");

                    sb.AppendLine(" 				if(@BarcodeWeight>0) ");
                    sb.AppendLine(" 					begin ");
                    // If the need is at least the barcode's quantity, the whole stock row is used
                    // up and closed.
                    sb.AppendLine(" 						if((@WeighingValue-@BarcodeWeight)>=0) ");
                    sb.AppendLine(" 							begin ");
                    // These inner BEGIN/COMMIT pairs are nested inside the outer transaction. In
                    // SQL Server an inner COMMIT only lowers @@TRANCOUNT, so nothing is final
                    // until the outer COMMIT.
                    sb.AppendLine(" 	                        BEGIN TRAN ");
                    sb.AppendLine(" 	                        SET NOCOUNT ON; ");
                    sb.AppendLine(" 								update [dbo].[t_BAS_BucketStock] ");
                    sb.AppendLine(" 										set SignedQty=0 ");
                    sb.AppendLine(" 											,[Validflag]=0 ");
                    sb.AppendLine(" 										where id=@StockInID      ");
                    sb.AppendLine(" 								insert into [dbo].[t_MFG_WeighingRecordBarcode] ");
                    sb.AppendLine(" 										([WorkOrderNo] ");
                    sb.AppendLine(" 										,[Batch] ");
                    sb.AppendLine(" 										,[ChannelNo] ");
                    sb.AppendLine(" 										,[WeighingValue] ");
                    sb.AppendLine(" 										,[Barcode]) values ");
                    sb.AppendLine(" 										(@WorkOrderNo ");
                    sb.AppendLine(" 										,@Batch ");
                    sb.AppendLine(" 										,@ChannelNo ");
                    // The row logs the barcode's full quantity, not the total need.
                    sb.AppendLine(" 										,@BarcodeWeight ");
                    sb.AppendLine(" 										,@Barcode) ");
                    sb.AppendLine(" 								set @WeighingValue=@WeighingValue-@BarcodeWeight ");
                    sb.AppendLine(" 	                        COMMIT TRAN ");
                    sb.AppendLine(" 							end ");
                    sb.AppendLine(" 						else ");
                    sb.AppendLine(" 							begin ");
                    // If the need is smaller, the row stays valid and keeps the rest, for example
                    // 25 minus 10 leaves 15.
                    sb.AppendLine(" 	                        BEGIN TRAN ");
                    sb.AppendLine(" 	                        SET NOCOUNT ON; ");
                    sb.AppendLine(" 								update [dbo].[t_BAS_BucketStock] ");
                    sb.AppendLine(" 										set SignedQty=@BarcodeWeight-@WeighingValue ");
                    sb.AppendLine(" 										where id=@StockInID			 ");
                    sb.AppendLine(" 								insert into [dbo].[t_MFG_WeighingRecordBarcode] ");
                    sb.AppendLine(" 										([WorkOrderNo] ");
                    sb.AppendLine(" 										,[Batch] ");
                    sb.AppendLine(" 										,[ChannelNo] ");
                    sb.AppendLine(" 										,[WeighingValue] ");
                    sb.AppendLine(" 										,[Barcode]) values ");
                    sb.AppendLine(" 										(@WorkOrderNo ");
                    sb.AppendLine(" 										,@Batch ");
                    sb.AppendLine(" 										,@ChannelNo ");
                    // The row logs only the amount still needed.
                    sb.AppendLine(" 										,@WeighingValue ");
                    sb.AppendLine(" 										,@Barcode) ");
                    sb.AppendLine(" 								set @WeighingValue=0 ");
                    sb.AppendLine(" 	                        COMMIT TRAN ");
                    sb.AppendLine(" 							end ");
                    sb.AppendLine(" 					end ");

                    // This branch runs when no stock row is found or the row's quantity is 0. The
                    // update is still issued with the current @StockInID (0 when no row was
                    // found), the need is set to 0 and the loop ends. Any remaining weight is not
                    // logged against a barcode.
                    sb.AppendLine(" 				else ");
                    sb.AppendLine(" 					begin ");
                    sb.AppendLine("                 	update [dbo].[t_BAS_BucketStock] ");
                    sb.AppendLine("                 	set SignedQty=0 ");
                    sb.AppendLine("                 	,[Validflag]=0 ");
                    sb.AppendLine("                 	where id=@StockInID ");
                    sb.AppendLine(" 						set @WeighingValue=0 ");
                    sb.AppendLine(" 					end ");

                    sb.AppendLine(" 			end ");



                }
                else
                {
                    // Integrated mode adds Corp, from BU_Code, and MachineID to the variables, and
                    // both are used as filters and stored columns below.
                    sb.AppendLine(" 	declare @Corp nvarchar(50) ");
                    sb.AppendLine(" 	declare @MachineID int ");
                    sb.AppendLine(string.Format(" SET @Corp='{0}' ",
                                  SqlQuote(Common.Mtd.BU_Code)));
                    sb.AppendLine(string.Format(" SET @MachineID={0} ",
                                  Common.Mtd.MachineID));

                    sb.AppendLine("   update  ");
                    sb.AppendLine("   PMS.[dbo].[t_MFG_WeighingRecordBarcode] ");
                    sb.AppendLine("   set [IsValid]=0 ");
                    sb.AppendLine("   where [WorkOrderNo]= @WorkOrderNo ");
                    sb.AppendLine("   and [Batch]=@Batch ");
                    sb.AppendLine("   and [ChannelNo]=@ChannelNo ");
                    // Only this station's earlier rows are invalidated.
                    sb.AppendLine("   and Corp=@Corp and MachineID=@MachineID");

                    sb.AppendLine(" 		while(@WeighingValue>0) ");
                    sb.AppendLine(" 			begin ");
                    sb.AppendLine("SET @BarcodeWeight=0 ");
                    sb.AppendLine("SET @Barcode='' ");
                    sb.AppendLine("SET @StockInID=0 ");
                    sb.AppendLine(" 				select top 1 @BarcodeWeight=ISNULL(SignedQty,0) ");
                    sb.AppendLine(" 						,@Barcode=[Barcode] ");
                    sb.AppendLine(" 						,@StockInID=id ");
                    // Stock is read from the LineInventory database. It is further limited to
                    // AreaNo 1 and to this Corp and MachineID.
                    sb.AppendLine(" 						from LineInventory.[dbo].[t_BAS_BucketStock] ");
                    if (Common.Mtd.MSBucket)
                    {
                        sb.AppendLine(" 						where BucketNo=@ChannelNo ");
                    }
                    else
                    {
                        sb.AppendLine(" 						where MaterialNo=@MaterialNo ");
                    }
                    sb.AppendLine(" 						and [Validflag]=1 ");
                    sb.AppendLine("                         and AreaNo=1");
                    sb.AppendLine("                         and Corp=@Corp");
                    sb.AppendLine("                         and MachineID=@MachineID");
                    sb.AppendLine(" 						ORDER BY id  ");

                    sb.AppendLine(" 				if(@BarcodeWeight>0) ");
                    sb.AppendLine(" 					begin ");
                    // The same draw-down rules apply as in the non-integrated branch, but with
                    // database-qualified tables and Corp and MachineID on each barcode row.
                    sb.AppendLine(" 						if((@WeighingValue-@BarcodeWeight)>=0) ");
                    sb.AppendLine(" 							begin ");
                    sb.AppendLine(" 	                        BEGIN TRAN ");
                    sb.AppendLine(" 	                        SET NOCOUNT ON; ");
                    sb.AppendLine(" 								update LineInventory.[dbo].[t_BAS_BucketStock] ");
                    sb.AppendLine(" 										set SignedQty=0 ");
                    sb.AppendLine(" 											,[Validflag]=0 ");
                    sb.AppendLine(" 										where id=@StockInID      ");
                    sb.AppendLine(" 								insert into PMS.[dbo].[t_MFG_WeighingRecordBarcode] ");
                    sb.AppendLine(" 										([WorkOrderNo] ");
                    sb.AppendLine(" 										,[Batch] ");
                    sb.AppendLine(" 										,[ChannelNo] ");
                    sb.AppendLine(" 										,[WeighingValue] ");
                    sb.AppendLine(" 										,[Barcode],Corp,MachineID) values ");
                    sb.AppendLine(" 										(@WorkOrderNo ");
                    sb.AppendLine(" 										,@Batch ");
                    sb.AppendLine(" 										,@ChannelNo ");
                    sb.AppendLine(" 										,@BarcodeWeight ");
                    sb.AppendLine(" 										,@Barcode,@Corp,@MachineID) ");
                    sb.AppendLine(" 								set @WeighingValue=@WeighingValue-@BarcodeWeight ");
                    sb.AppendLine(" 	                        COMMIT TRAN ");
                    sb.AppendLine(" 							end ");
                    sb.AppendLine(" 						else ");
                    sb.AppendLine(" 							begin ");
                    sb.AppendLine(" 	                        BEGIN TRAN ");
                    sb.AppendLine(" 	                        SET NOCOUNT ON; ");
                    sb.AppendLine(" 								update LineInventory.[dbo].[t_BAS_BucketStock] ");
                    sb.AppendLine(" 										set SignedQty=@BarcodeWeight-@WeighingValue ");
                    sb.AppendLine(" 										where id=@StockInID			 ");
                    sb.AppendLine(" 								insert into PMS.[dbo].[t_MFG_WeighingRecordBarcode] ");
                    sb.AppendLine(" 										([WorkOrderNo] ");
                    sb.AppendLine(" 										,[Batch] ");
                    sb.AppendLine(" 										,[ChannelNo] ");
                    sb.AppendLine(" 										,[WeighingValue] ");
                    sb.AppendLine(" 										,[Barcode],Corp,MachineID) values ");
                    sb.AppendLine(" 										(@WorkOrderNo ");
                    sb.AppendLine(" 										,@Batch ");
                    sb.AppendLine(" 										,@ChannelNo ");
                    sb.AppendLine(" 										,@WeighingValue ");
                    sb.AppendLine(" 										,@Barcode,@Corp,@MachineID) ");
                    sb.AppendLine(" 								set @WeighingValue=0 ");
                    sb.AppendLine(" 	                        COMMIT TRAN ");
                    sb.AppendLine(" 							end ");
                    sb.AppendLine(" 					end ");

                    sb.AppendLine(" 				else ");
                    sb.AppendLine(" 					begin ");
                    sb.AppendLine("                 	update LineInventory.[dbo].[t_BAS_BucketStock] ");
                    sb.AppendLine("                 	set SignedQty=0 ");
                    sb.AppendLine("                 	,[Validflag]=0 ");
                    sb.AppendLine("                 	where id=@StockInID ");
                    sb.AppendLine(" 						set @WeighingValue=0 ");
                    sb.AppendLine(" 					end ");

                    sb.AppendLine(" 			end ");
                }
                // This outer COMMIT is what makes every update and insert in the script final.
                sb.AppendLine(" 	COMMIT TRAN ");
                int row = db.ExecuteNonQuery(sb.ToString());
                // A positive count or -1 is treated as success; 0 returns false.
                if (row > 0 || row == -1) return true;
                return false;

                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs a script that executes [dbo].[fn_GetCompleteBarcode] with the two type strings and
        /// then SELECTs its output. The first column of the first row is returned, cast to string.
        /// </summary>
        public string GetBarcode(string FactoryType, string BarcodeType)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The output variable is nvarchar(50), so a longer barcode would be cut to 50
                // characters.
                sb.AppendLine(" DECLARE	@Result nvarchar(50) ");
                sb.AppendLine(" EXEC	[dbo].[fn_GetCompleteBarcode] ");
                // Both arguments are sent as N'' Unicode literals after their quotes are doubled.
                sb.AppendLine(string.Format(" 		@FactoryType = N'{0}', ", SqlQuote(FactoryType)));
                sb.AppendLine(string.Format(" 		@BarcodeType = N'{0}', ", SqlQuote(BarcodeType)));
                sb.AppendLine(" 		@Result = @Result OUTPUT ");
                // The output parameter is returned as a result set so that ExecuteScalar can read
                // it.
                sb.AppendLine(" SELECT	@Result as N'@Result' ");
                DB db = new DB();
                return (string)db.ExecuteScalar(sb.ToString());
            }
            catch (Exception ex)
            {
                // Rethrows the caught exception to the caller.
                throw ex;
            }
        }
    }
}
