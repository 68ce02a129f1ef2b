/*
 * Writes and reads weighing data for the formula type 'Formula_D' by building T-SQL text with
 * string formatting and passing it to the helper held in dbo or to a fresh DB instance. Most
 * methods have two SQL variants chosen by Mtd.IntegratedDbMode: the plain one uses unqualified dbo
 * tables, and the integrated one uses tables in the PMS and LineInventory databases and stamps or
 * filters rows by Mtd.BU_Code and Mtd.MachineID. Batch completion writes a barcode header row,
 * sets the work order's finished batch number and inserts one detail row per weighed channel.
 * Real-time weighings draw the weighed amount down from a channel's bucket stock rows, lowest id
 * first, and log each draw as a barcode row; the read methods join detail rows to those draws or
 * sum the stock that is left. Every value placed inside SQL quotes goes through EscapeSqlText
 * first.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using AutoScale.Model.Manual;
using dbHelper;
using Common;
using System.Text;
using System.Collections;


namespace AutoScale.DAL.Manual
{
    /// <summary>
    /// Holds no state except the shared dbo helper, so every method builds its SQL from its
    /// arguments and the static Mtd settings at call time. A change in Mtd.IntegratedDbMode
    /// therefore takes effect on the next call without recreating this object.
    /// </summary>
    public class D_WeighingRecord
    {
        /// <summary>
        /// Created once per D_WeighingRecord instance and shared by the three write paths; the two
        /// read methods create their own DB instance instead.
        /// </summary>
        private DB dbo = new DB();

        /// <summary>
        /// 批量添加称重记录
        /// </summary>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        /// <returns></returns>
        public bool AddWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                // Collects one SQL statement per entry, in the order they are added: header
                // insert, work order update, then the detail inserts. The whole list is passed in
                // a single call to ExecuteSqlTran_1.
                ArrayList listSource = new ArrayList();
                StringBuilder SourceBuilder = new StringBuilder();
                // Plain mode writes to tables without a database prefix and without Corp or
                // MachineID columns; the else branch adds both.
                if (!Mtd.IntegratedDbMode)
                {
                    SourceBuilder.AppendLine(" INSERT INTO [dbo].[t_MFG_WorkOrderCompletionBarcode] ");
                    SourceBuilder.AppendLine("            ([WorkOrderNo] ");
                    SourceBuilder.AppendLine("            ,[Batch] ");
                    SourceBuilder.AppendLine("            ,[FormulaType] ");
                    SourceBuilder.AppendLine("            ,[BatchWeight] ");
                    SourceBuilder.AppendLine("            ,[Barcode] ");
                    SourceBuilder.AppendLine("            ,[CreateTime]) ");
                    SourceBuilder.AppendLine("      VALUES ");
                    // Only the text values are escaped and quoted; numeric values such as
                    // CurrentBatch are written straight into the SQL without quotes.
                    SourceBuilder.AppendLine(string.Format("            ('{0}' ", EscapeSqlText(workOrderCompletionBarcodeModel.WorkOrderNo)));
                    SourceBuilder.AppendLine(string.Format("            ,{0} ", workOrderCompletionBarcodeModel.CurrentBatch));
                    SourceBuilder.AppendLine("            ,'Formula_D' ");
                    // BatchWeight is the sum of every detail record's WeighingValue, so for
                    // records weighing 2.5, 3 and 4.5 the header gets 10. A null list gives 0, and
                    // an empty list also sums to 0.
                    SourceBuilder.AppendLine(string.Format("            ,{0} ",
                        workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 :
                        workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue)));
                    SourceBuilder.AppendLine(string.Format("            ,'{0}' ",
                        EscapeSqlText(workOrderCompletionBarcodeModel.Barcode)));
                    // The timestamp comes from the database server's clock, not from the machine
                    // running this code.
                    SourceBuilder.AppendLine("            ,getdate()) ");
                    listSource.Add(SourceBuilder.ToString());

                    // Sets FinishBatchNum to the batch just completed rather than adding one to
                    // it, so sending the same batch twice leaves the count unchanged.
                    SourceBuilder = new StringBuilder();
                    SourceBuilder.AppendLine("   update [dbo].[t_MFG_WorkOrder] ");
                    SourceBuilder.AppendLine(string.Format("   set [FinishBatchNum]={0} ", workOrderCompletionBarcodeModel.CurrentBatch));
                    SourceBuilder.AppendLine(string.Format("   where WorkOrderNo='{0}' ", EscapeSqlText(workOrderCompletionBarcodeModel.WorkOrderNo)));
                    listSource.Add(SourceBuilder.ToString());
                    // A null list is replaced by an empty sequence, so a header and a work order
                    // update are still produced, only without detail rows.
                    foreach (var weighingRecordModel in workOrderCompletionBarcodeModel.listWeighingRecordModels ?? Enumerable.Empty<WeighingRecordModel>())
                    {
                        SourceBuilder = new StringBuilder();
                        SourceBuilder.AppendLine(" INSERT INTO [dbo].[t_MFG_WeighingRecord] ");
                        SourceBuilder.AppendLine("            ([WorkOrderNo] ");
                        SourceBuilder.AppendLine("            ,[FormulaType] ");
                        SourceBuilder.AppendLine("            ,[Batch] ");
                        SourceBuilder.AppendLine("            ,[ChannelNo] ");
                        SourceBuilder.AppendLine("            ,[MaterialNo] ");
                        SourceBuilder.AppendLine("            ,[WeighingValue] ");
                        SourceBuilder.AppendLine("            ,[IsError] ");
                        SourceBuilder.AppendLine("            ,[WeighTime]) ");
                        SourceBuilder.AppendLine("      VALUES ");
                        SourceBuilder.AppendLine(string.Format("            ('{0}'",
                            EscapeSqlText(workOrderCompletionBarcodeModel.WorkOrderNo)));
                        SourceBuilder.AppendLine("            ,'Formula_D' ");
                        SourceBuilder.AppendLine(string.Format("            ,{0} ", weighingRecordModel.Batch));
                        SourceBuilder.AppendLine(string.Format("            ,'{0}' ", EscapeSqlText(weighingRecordModel.ChannelNo)));
                        // A null MaterialNo is stored as an empty string. EscapeSqlText also maps
                        // null to an empty string, so this check gives the same result as passing
                        // the value directly.
                        SourceBuilder.AppendLine(string.Format("            ,'{0}' ", EscapeSqlText(weighingRecordModel.MaterialNo == null ? "" : weighingRecordModel.MaterialNo)));
                        SourceBuilder.AppendLine(string.Format("            ,{0}", weighingRecordModel.WeighingValue));
                        // IsError is written as it stands from the model, unlike the single-record
                        // upsert below, which always inserts 0.
                        SourceBuilder.AppendLine(string.Format("            ,{0}", weighingRecordModel.IsError));
                        SourceBuilder.AppendLine("            ,getdate()) ");
                        listSource.Add(SourceBuilder.ToString());
                    }
                }
                else
                {
                    // Same three kinds of statement as the plain branch, but every insert names
                    // the PMS database and adds Corp and MachineID. Corp is filled from
                    // Mtd.BU_Code.
                    SourceBuilder.AppendLine(" INSERT INTO PMS.[dbo].[t_MFG_WorkOrderCompletionBarcode] ");
                    SourceBuilder.AppendLine("            ([WorkOrderNo] ");
                    SourceBuilder.AppendLine("            ,[Batch] ");
                    SourceBuilder.AppendLine("            ,[FormulaType] ");
                    SourceBuilder.AppendLine("            ,[BatchWeight] ");
                    SourceBuilder.AppendLine("            ,[Barcode] ");
                    SourceBuilder.AppendLine("            ,[CreateTime] ");
                    SourceBuilder.AppendLine("            ,Corp");
                    SourceBuilder.AppendLine("            ,MachineID");
                    SourceBuilder.AppendLine("      ) VALUES ");
                    SourceBuilder.AppendLine(string.Format("            ('{0}' ", EscapeSqlText(workOrderCompletionBarcodeModel.WorkOrderNo)));
                    SourceBuilder.AppendLine(string.Format("            ,{0} ", workOrderCompletionBarcodeModel.CurrentBatch));
                    SourceBuilder.AppendLine("            ,'Formula_D' ");
                    SourceBuilder.AppendLine(string.Format("            ,{0} ",
                        workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 :
                        workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue)));
                    SourceBuilder.AppendLine(string.Format("            ,'{0}' ",
                        EscapeSqlText(workOrderCompletionBarcodeModel.Barcode)));
                    SourceBuilder.AppendLine("            ,getdate() ");
                    SourceBuilder.AppendLine(string.Format("            ,'{0}' ", EscapeSqlText(Mtd.BU_Code)));
                    SourceBuilder.AppendLine(string.Format("            ,{0} ", Mtd.MachineID));
                    // Closes the VALUES list that was opened without its closing parenthesis at
                    // the getdate() line, because Corp and MachineID follow it.
                    SourceBuilder.AppendLine("             )");
                    listSource.Add(SourceBuilder.ToString());

                    SourceBuilder = new StringBuilder();
                    SourceBuilder.AppendLine("   update [dbo].[t_MFG_WorkOrder] ");
                    SourceBuilder.AppendLine(string.Format("   set [FinishBatchNum]={0} ", workOrderCompletionBarcodeModel.CurrentBatch));
                    SourceBuilder.AppendLine(string.Format("   where WorkOrderNo='{0}' ", EscapeSqlText(workOrderCompletionBarcodeModel.WorkOrderNo)));
                    // Limits the FinishBatchNum update to work orders of this business unit and
                    // machine, so the same work order number used by another machine is not
                    // touched.
                    SourceBuilder.AppendLine(string.Format("  and BU_Code='{0}' and MachineID={1} ", EscapeSqlText(Mtd.BU_Code), Mtd.MachineID));
                    listSource.Add(SourceBuilder.ToString());
                    // Produces one detail insert per record, as in plain mode, with Corp and
                    // MachineID appended to each.
                    foreach (var weighingRecordModel in workOrderCompletionBarcodeModel.listWeighingRecordModels ?? Enumerable.Empty<WeighingRecordModel>())
                    {
                        SourceBuilder = new StringBuilder();
                        SourceBuilder.AppendLine(" INSERT INTO PMS.[dbo].[t_MFG_WeighingRecord] ");
                        SourceBuilder.AppendLine("            ([WorkOrderNo] ");
                        SourceBuilder.AppendLine("            ,[FormulaType] ");
                        SourceBuilder.AppendLine("            ,[Batch] ");
                        SourceBuilder.AppendLine("            ,[ChannelNo] ");
                        SourceBuilder.AppendLine("            ,[MaterialNo] ");
                        SourceBuilder.AppendLine("            ,[WeighingValue] ");
                        SourceBuilder.AppendLine("            ,[IsError] ");
                        SourceBuilder.AppendLine("            ,[WeighTime] ");
                        SourceBuilder.AppendLine("            ,Corp");
                        SourceBuilder.AppendLine("            ,MachineID");
                        SourceBuilder.AppendLine("     ) VALUES ");
                        SourceBuilder.AppendLine(string.Format("            ('{0}'",
                            EscapeSqlText(workOrderCompletionBarcodeModel.WorkOrderNo)));
                        SourceBuilder.AppendLine("            ,'Formula_D' ");
                        SourceBuilder.AppendLine(string.Format("            ,{0} ", weighingRecordModel.Batch));
                        SourceBuilder.AppendLine(string.Format("            ,'{0}' ", EscapeSqlText(weighingRecordModel.ChannelNo)));
                        SourceBuilder.AppendLine(string.Format("            ,'{0}' ", EscapeSqlText(weighingRecordModel.MaterialNo == null ? "" : weighingRecordModel.MaterialNo)));
                        SourceBuilder.AppendLine(string.Format("            ,{0}", weighingRecordModel.WeighingValue));
                        SourceBuilder.AppendLine(string.Format("            ,{0}", weighingRecordModel.IsError));
                        SourceBuilder.AppendLine("            ,getdate()");
                        SourceBuilder.AppendLine(string.Format("            ,'{0}' ", EscapeSqlText(Mtd.BU_Code)));
                        SourceBuilder.AppendLine(string.Format("            ,{0} ", Mtd.MachineID));
                        SourceBuilder.AppendLine("             )");
                        listSource.Add(SourceBuilder.ToString());
                    }

                }


                //插入称重主表
                return dbo.ExecuteSqlTran_1(listSource);
            }
            catch (Exception ex)
            {
                // Any exception from building the SQL or from the helper goes to the caller; no
                // false result is returned for a failure.
                throw ex;
            }
        }


        /// <summary>
        /// 添加称重记录
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        /// <returns></returns>
        public bool AddWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
          

            // Writes or overwrites one detail row keyed by work order, channel and batch. This
            // method always uses the unqualified dbo table, whatever Mtd.IntegratedDbMode is set
            // to.
            try
            {
              
                StringBuilder SourceBuilder = new StringBuilder();
                SourceBuilder = new StringBuilder();
                // The whole upsert is sent as a single batch that opens and commits its own
                // transaction, so the existence check and the write run inside one transaction.
                SourceBuilder.AppendLine(" SET XACT_ABORT OFF ");
                SourceBuilder.AppendLine(" BEGIN TRAN ");
                // Counts the existing rows with the same WorkOrderNo, ChannelNo and Batch. Any
                // count above zero takes the update path; otherwise a new row is inserted.
                SourceBuilder.AppendLine(string.Format(" if((select count(*) from [dbo].[t_MFG_WeighingRecord]  where [WorkOrderNo]='{0}' and [ChannelNo]='{1}' and [Batch]={2})>0) ", EscapeSqlText(weighingRecordModel.WorkOrderNo), EscapeSqlText(weighingRecordModel.ChannelNo), weighingRecordModel.Batch));
                SourceBuilder.AppendLine(" 	begin ");
                // On the update path only WeighingValue changes; FormulaType, MaterialNo, IsError
                // and WeighTime keep their earlier values.
                SourceBuilder.AppendLine(string.Format(" \t update [dbo].[t_MFG_WeighingRecord] set [WeighingValue]={0} ", weighingRecordModel.WeighingValue));
                SourceBuilder.AppendLine(string.Format(" \t where  [WorkOrderNo]='{0}' and [ChannelNo]='{1}' and [Batch]={2} ", EscapeSqlText(weighingRecordModel.WorkOrderNo), EscapeSqlText(weighingRecordModel.ChannelNo), weighingRecordModel.Batch));
                SourceBuilder.AppendLine(" 	end ");
                SourceBuilder.AppendLine(" else ");
                SourceBuilder.AppendLine(" 	begin ");
                // On the insert path the row gets formula 'Formula_D', the server time and IsError
                // 0, whatever the model holds.
                SourceBuilder.AppendLine(" INSERT INTO [dbo].[t_MFG_WeighingRecord] ");
                SourceBuilder.AppendLine("            ([WorkOrderNo] ");
                SourceBuilder.AppendLine("            ,[FormulaType] ");
                SourceBuilder.AppendLine("            ,[Batch] ");
                SourceBuilder.AppendLine("            ,[ChannelNo] ");
                SourceBuilder.AppendLine("            ,[MaterialNo] ");
                SourceBuilder.AppendLine("            ,[WeighingValue] ");
                SourceBuilder.AppendLine("            ,[IsError] ");
                SourceBuilder.AppendLine("            ,[WeighTime]) ");
                SourceBuilder.AppendLine("      VALUES ");
                SourceBuilder.AppendLine(string.Format("            ('{0}'",
                    EscapeSqlText(weighingRecordModel.WorkOrderNo)));
                SourceBuilder.AppendLine("            ,'Formula_D' ");
                SourceBuilder.AppendLine(string.Format("            ,{0} ", weighingRecordModel.Batch));
                SourceBuilder.AppendLine(string.Format("            ,'{0}' ", EscapeSqlText(weighingRecordModel.ChannelNo)));
                SourceBuilder.AppendLine(string.Format("            ,'{0}' ", EscapeSqlText(weighingRecordModel.MaterialNo == null ? "" : weighingRecordModel.MaterialNo)));
                SourceBuilder.AppendLine(string.Format("            ,{0}", weighingRecordModel.WeighingValue));
                SourceBuilder.AppendLine(string.Format("            ,{0}", 0));
                SourceBuilder.AppendLine("            ,getdate()) ");
                SourceBuilder.AppendLine(" 	end  ");
                // COMMIT TRAN ends the transaction opened at the start of the batch; moving the
                // if/else outside those two lines would take it out of the transaction.
                SourceBuilder.AppendLine(" COMMIT TRAN ");
                //插入称重主表
                int i = dbo.ExecuteNonQuery(SourceBuilder.ToString());
                // The count comes back from ExecuteNonQuery, and the method returns true only when
                // that count is above zero.
                if (i > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 添加实时称重扫描数据
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        /// <returns></returns>
        public bool AddRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {


            // Draws one channel's weighed amount down from that channel's bucket stock rows inside
            // a single SQL batch, and records each barcode drawn from in the barcode table.
            try
            {

                StringBuilder SourceBuilder = new StringBuilder();

                SourceBuilder = new StringBuilder();
                // Opens a transaction inside the batch itself, so all bucket updates and barcode
                // inserts for this weighing fall between BEGIN TRAN and the COMMIT TRAN added at
                // the end.
                SourceBuilder.AppendLine(" 	SET XACT_ABORT OFF ");
                SourceBuilder.AppendLine(" 	BEGIN TRAN ");
                // NOCOUNT is left OFF here, so the row counts of the statements in the loop are
                // reported back to ExecuteNonQuery; the list overload below turns it ON.
                SourceBuilder.AppendLine(" 	SET NOCOUNT OFF; ");
                // These T-SQL variables hold the input values, so the loop body can refer to them
                // without formatting them in again for each statement.
                SourceBuilder.AppendLine(" 	declare @WorkOrderNo nvarchar(50) ");
                SourceBuilder.AppendLine(" 	declare @ChannelNo nvarchar(50) ");
                SourceBuilder.AppendLine(" 	declare @WeighingValue decimal(18,4) ");
                SourceBuilder.AppendLine(" 	declare @Batch int ");
                SourceBuilder.AppendLine("  ");
                SourceBuilder.AppendLine("  ");
                SourceBuilder.AppendLine("  ");
                // Working variables for the stock row picked in the current loop pass: its
                // remaining quantity, its barcode and its id.
                SourceBuilder.AppendLine(" 	declare @BarcodeWeight decimal(18,4) ");
                SourceBuilder.AppendLine(" 	declare @Barcode nvarchar(50) ");
                SourceBuilder.AppendLine(" 	declare @StockInID bigint ");
                SourceBuilder.AppendLine("  ");
                // Work order and channel are quoted text; Batch and WeighingValue are written as
                // bare numbers.
                SourceBuilder.AppendLine(string.Format(" SET @WorkOrderNo='{0}' ", EscapeSqlText(weighingRecordModel.WorkOrderNo)));
                SourceBuilder.AppendLine(string.Format(" SET @ChannelNo='{0}' ", EscapeSqlText(weighingRecordModel.ChannelNo)));
                SourceBuilder.AppendLine(string.Format(" SET @Batch={0}", weighingRecordModel.Batch));
                SourceBuilder.AppendLine(string.Format(" SET @WeighingValue={0} ", weighingRecordModel.WeighingValue));
                if (!Mtd.IntegratedDbMode)
                {
                    // Repeats until the weighed amount is fully covered or no usable stock row is
                    // left. Each pass either consumes a whole stock row and keeps looping, or ends
                    // the loop by setting @WeighingValue to 0.
                    SourceBuilder.AppendLine(" 		while(@WeighingValue>0) ");
                    SourceBuilder.AppendLine(" 			begin ");
                    // Resets the row variables on every pass. A SELECT that finds no row leaves
                    // its variables unchanged, so without this reset the previous pass's row would
                    // be used again.
                    SourceBuilder.AppendLine("                 SET @BarcodeWeight=0 ");
                    SourceBuilder.AppendLine("                 SET @Barcode='' ");
                    SourceBuilder.AppendLine("                 SET @StockInID=0 ");
                    // Picks the valid stock row with the lowest id for this bucket, so older stock
                    // is used first. A null SignedQty reads as 0 and ends the loop through the
                    // else branch.
                    SourceBuilder.AppendLine(" 				select top 1 @BarcodeWeight=ISNULL(SignedQty,0) ");
                    SourceBuilder.AppendLine(" 						,@Barcode=[Barcode] ");
                    SourceBuilder.AppendLine(" 						,@StockInID=id ");
                    SourceBuilder.AppendLine(" 						from [dbo].[t_BAS_BucketStock] ");
                    SourceBuilder.AppendLine(" 						where BucketNo=@ChannelNo ");
                    SourceBuilder.AppendLine(" 						and [Validflag]=1 ");
                    SourceBuilder.AppendLine(" 						ORDER BY id  ");
                    // A row with a positive quantity is drawn from; when no row was found, or its
                    // quantity is zero or less, the else branch runs instead.
                    SourceBuilder.AppendLine(" 				if(@BarcodeWeight>0) ");
                    SourceBuilder.AppendLine(" 					begin ");
                    // For example, weighing 12 against rows holding 5 and then 10: the first pass
                    // finds 12-5=7, which is not negative, so the row of 5 is used up and 7
                    // remains to be drawn.
                    SourceBuilder.AppendLine(" 						if((@WeighingValue-@BarcodeWeight)>=0) ");
                    SourceBuilder.AppendLine(" 							begin ");
                    // Subtracts the whole row's quantity, then marks that row empty and invalid so
                    // the next pass picks the following row.
                    SourceBuilder.AppendLine(" 								set @WeighingValue=@WeighingValue-@BarcodeWeight ");
                    SourceBuilder.AppendLine(" 								update [dbo].[t_BAS_BucketStock] ");
                    SourceBuilder.AppendLine(" 										set SignedQty=0 ");
                    SourceBuilder.AppendLine(" 											,[Validflag]=0 ");
                    SourceBuilder.AppendLine(" 										where id=@StockInID ");
                    SourceBuilder.AppendLine(" 								insert into [dbo].[t_MFG_WeighingRecordBarcode] ");
                    SourceBuilder.AppendLine(" 										([WorkOrderNo] ");
                    SourceBuilder.AppendLine(" 										,[Batch] ");
                    SourceBuilder.AppendLine(" 										,[ChannelNo] ");
                    SourceBuilder.AppendLine(" 										,[WeighingValue] ");
                    SourceBuilder.AppendLine(" 										,[Barcode]) values ");
                    SourceBuilder.AppendLine(" 										(@WorkOrderNo ");
                    SourceBuilder.AppendLine(" 										,@Batch ");
                    SourceBuilder.AppendLine(" 										,@ChannelNo ");
                    // Logs the full quantity taken from the used-up row against this work order,
                    // batch and channel, with that row's barcode.
                    SourceBuilder.AppendLine(" 										,@BarcodeWeight ");
                    SourceBuilder.AppendLine(" 										,@Barcode) ");
                    SourceBuilder.AppendLine(" 							end ");
                    SourceBuilder.AppendLine(" 						else ");
                    // The row holds more than is left to draw. Continuing the example, 7 against a
                    // row of 10 leaves 10-7=3 in that row, which stays valid.
                    SourceBuilder.AppendLine(" 							begin ");
                    SourceBuilder.AppendLine(" 								update [dbo].[t_BAS_BucketStock] ");
                    // The remainder stays in the row, so the next weighing on this channel starts
                    // from the same barcode.
                    SourceBuilder.AppendLine(" 										set SignedQty=@BarcodeWeight-@WeighingValue ");
                    SourceBuilder.AppendLine(" 										where id=@StockInID			 ");
                    SourceBuilder.AppendLine(" 								insert into [dbo].[t_MFG_WeighingRecordBarcode] ");
                    SourceBuilder.AppendLine(" 										([WorkOrderNo] ");
                    SourceBuilder.AppendLine(" 										,[Batch] ");
                    SourceBuilder.AppendLine(" 										,[ChannelNo] ");
                    SourceBuilder.AppendLine(" 										,[WeighingValue] ");
                    SourceBuilder.AppendLine(" 										,[Barcode]) values ");
                    SourceBuilder.AppendLine(" 										(@WorkOrderNo ");
                    SourceBuilder.AppendLine(" 										,@Batch ");
                    SourceBuilder.AppendLine(" 										,@ChannelNo ");
                    // Logs only the part drawn from this row, which is 7 in the example, not the
                    // row's full quantity.
                    SourceBuilder.AppendLine(" 										,@WeighingValue ");
                    SourceBuilder.AppendLine(" 										,@Barcode) ");
                    // Setting the remaining amount to 0 ends the loop after a partial draw.
                    SourceBuilder.AppendLine(" 								set @WeighingValue=0 ");
                    SourceBuilder.AppendLine(" 							end ");
                    SourceBuilder.AppendLine(" 					end ");
                    // No row with a positive quantity was found, so the rest of the weight is not
                    // logged against any barcode and the loop ends.
                    SourceBuilder.AppendLine(" 				else ");
                    SourceBuilder.AppendLine(" 					begin ");
                    // Marks the selected row empty and invalid. When no row was found, @StockInID
                    // is still 0 from the reset above, so the update targets id 0.
                    SourceBuilder.AppendLine(" 						update [dbo].[t_BAS_BucketStock] ");
                    SourceBuilder.AppendLine(" 						set SignedQty=0 ");
                    SourceBuilder.AppendLine(" 						,[Validflag]=0 ");
                    SourceBuilder.AppendLine(" 						where id=@StockInID ");
                    // Ends the loop. Any weight still undrawn at this point is dropped and no
                    // barcode row is written for it.
                    SourceBuilder.AppendLine(" 						set @WeighingValue=0 ");
                    SourceBuilder.AppendLine(" 					end ");
                    SourceBuilder.AppendLine(" 			end ");
                }
                else
                {
                    // Integrated mode repeats the same loop, but reads LineInventory stock limited
                    // to this business unit and machine, and logs into PMS with Corp and
                    // MachineID.
                    SourceBuilder.AppendLine(" 	declare @Corp nvarchar(50) ");
                    SourceBuilder.AppendLine(" 	declare @MachineID int ");
                    // Corp and MachineID are set from Mtd once, before the loop, and reused by
                    // each query and insert inside it.
                    SourceBuilder.AppendLine(string.Format(" SET @Corp='{0}' ", EscapeSqlText(Mtd.BU_Code)));
                    SourceBuilder.AppendLine(string.Format(" SET @MachineID={0} ", Mtd.MachineID));
                    SourceBuilder.AppendLine(" 		while(@WeighingValue>0) ");
                    SourceBuilder.AppendLine(" 			begin ");
                    SourceBuilder.AppendLine("                 SET @BarcodeWeight=0 ");
                    SourceBuilder.AppendLine("                 SET @Barcode='' ");
                    SourceBuilder.AppendLine("                 SET @StockInID=0 ");
                    SourceBuilder.AppendLine(" 				select top 1 @BarcodeWeight=ISNULL(SignedQty,0) ");
                    SourceBuilder.AppendLine(" 						,@Barcode=[Barcode] ");
                    SourceBuilder.AppendLine(" 						,@StockInID=id ");
                    SourceBuilder.AppendLine(" 						from LineInventory.[dbo].[t_BAS_BucketStock] ");
                    SourceBuilder.AppendLine(" 						where BucketNo=@ChannelNo ");
                    SourceBuilder.AppendLine(" 						and [Validflag]=1 ");
                    // Only stock rows in area 1 for this Corp and MachineID are drawn from; rows
                    // of other machines on the same bucket number are ignored.
                    SourceBuilder.AppendLine("                         and AreaNo=1");
                    SourceBuilder.AppendLine("                         and Corp=@Corp");
                    SourceBuilder.AppendLine("                         and MachineID=@MachineID");
                    SourceBuilder.AppendLine(" 						ORDER BY id  ");
                    SourceBuilder.AppendLine(" 				if(@BarcodeWeight>0) ");
                    SourceBuilder.AppendLine(" 					begin ");
                    SourceBuilder.AppendLine(" 						if((@WeighingValue-@BarcodeWeight)>=0) ");
                    SourceBuilder.AppendLine(" 							begin ");
                    SourceBuilder.AppendLine(" 								set @WeighingValue=@WeighingValue-@BarcodeWeight ");
                    SourceBuilder.AppendLine(" 								update LineInventory.[dbo].[t_BAS_BucketStock] ");
                    SourceBuilder.AppendLine(" 										set SignedQty=0 ");
                    SourceBuilder.AppendLine(" 											,[Validflag]=0 ");
                    SourceBuilder.AppendLine(" 										where id=@StockInID ");
                    // The barcode rows carry Corp and MachineID as well, so
                    // GetWorkOrderWeighingRecord, which joins only on work order, batch and
                    // channel, will match them too.
                    SourceBuilder.AppendLine(" 								insert into PMS.[dbo].[t_MFG_WeighingRecordBarcode] ");
                    SourceBuilder.AppendLine(" 										([WorkOrderNo] ");
                    SourceBuilder.AppendLine(" 										,[Batch] ");
                    SourceBuilder.AppendLine(" 										,[ChannelNo] ");
                    SourceBuilder.AppendLine(" 										,[WeighingValue] ");
                    SourceBuilder.AppendLine(" 										,[Barcode],Corp,MachineID) values ");
                    SourceBuilder.AppendLine(" 										(@WorkOrderNo ");
                    SourceBuilder.AppendLine(" 										,@Batch ");
                    SourceBuilder.AppendLine(" 										,@ChannelNo ");
                    SourceBuilder.AppendLine(" 										,@BarcodeWeight ");
                    SourceBuilder.AppendLine(" 										,@Barcode,@Corp,@MachineID) ");
                    SourceBuilder.AppendLine(" 							end ");
                    SourceBuilder.AppendLine(" 						else ");
                    SourceBuilder.AppendLine(" 							begin ");
                    SourceBuilder.AppendLine(" 								update LineInventory.[dbo].[t_BAS_BucketStock] ");
                    SourceBuilder.AppendLine(" 										set SignedQty=@BarcodeWeight-@WeighingValue ");
                    SourceBuilder.AppendLine(" 										where id=@StockInID			 ");
                    SourceBuilder.AppendLine(" 								insert into PMS.[dbo].[t_MFG_WeighingRecordBarcode] ");
                    SourceBuilder.AppendLine(" 										([WorkOrderNo] ");
                    SourceBuilder.AppendLine(" 										,[Batch] ");
                    SourceBuilder.AppendLine(" 										,[ChannelNo] ");
                    SourceBuilder.AppendLine(" 										,[WeighingValue] ");
                    SourceBuilder.AppendLine(" 										,[Barcode],Corp,MachineID) values ");
                    SourceBuilder.AppendLine(" 										(@WorkOrderNo ");
                    SourceBuilder.AppendLine(" 										,@Batch ");
                    SourceBuilder.AppendLine(" 										,@ChannelNo ");
                    SourceBuilder.AppendLine(" 										,@WeighingValue ");
                    SourceBuilder.AppendLine(" 										,@Barcode,@Corp,@MachineID) ");
                    SourceBuilder.AppendLine(" 								set @WeighingValue=0 ");
                    SourceBuilder.AppendLine(" 							end ");
                    SourceBuilder.AppendLine(" 					end ");
                    SourceBuilder.AppendLine(" 				else ");
                    SourceBuilder.AppendLine(" 					begin ");
                    SourceBuilder.AppendLine(" 						update LineInventory.[dbo].[t_BAS_BucketStock] ");
                    SourceBuilder.AppendLine(" 						set SignedQty=0 ");
                    SourceBuilder.AppendLine(" 						,[Validflag]=0 ");
                    SourceBuilder.AppendLine(" 						where id=@StockInID ");
                    SourceBuilder.AppendLine(" 						set @WeighingValue=0 ");
                    SourceBuilder.AppendLine(" 					end ");
                    SourceBuilder.AppendLine(" 			end ");
                }
                // Closes the transaction opened at the top of the batch after whichever branch
                // ran.
                SourceBuilder.AppendLine(" 	COMMIT TRAN ");
                int i = dbo.ExecuteNonQuery(SourceBuilder.ToString());
                // The reported count decides the result, and it is true only when that count is
                // above zero.
                if (i > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 添加实时称重扫描数据
        /// </summary>
        /// <param name="weighingRecordModels"></param>
        /// <returns></returns>
        public bool AddRealTimeWeighingRecord(List<WeighingRecordModel> weighingRecordModels)
        {


            // Builds one self-contained batch per record, each with its own BEGIN TRAN and COMMIT
            // TRAN, and sends all of them in one call to ExecuteSqlTran_1.
            try
            {

                // Holds one complete SQL batch per weighing record, in the order of the input
                // list.
                ArrayList listSource = new ArrayList();

                // The list is enumerated directly. An empty list sends an empty batch list to
                // ExecuteSqlTran_1.
                foreach (var weighingRecordModel in weighingRecordModels)
                {
                    // A new builder for each record, so the T-SQL variables are declared once per
                    // batch and the batches do not share any text.
                    StringBuilder SourceBuilder = new StringBuilder();
                    SourceBuilder.AppendLine(" 	SET XACT_ABORT OFF ");
                    SourceBuilder.AppendLine(" 	BEGIN TRAN ");
                    // NOCOUNT is ON in this overload, so the statements inside each batch do not
                    // report their row counts; the result comes from ExecuteSqlTran_1 instead.
                    SourceBuilder.AppendLine(" 	SET NOCOUNT ON; ");
                    SourceBuilder.AppendLine(" 	declare @WorkOrderNo nvarchar(50) ");
                    SourceBuilder.AppendLine(" 	declare @ChannelNo nvarchar(50) ");
                    SourceBuilder.AppendLine(" 	declare @WeighingValue decimal(18,4) ");
                    SourceBuilder.AppendLine(" 	declare @Batch int ");
                    SourceBuilder.AppendLine("  ");
                    SourceBuilder.AppendLine("  ");
                    SourceBuilder.AppendLine("  ");
                    SourceBuilder.AppendLine(" 	declare @BarcodeWeight decimal(18,4) ");
                    SourceBuilder.AppendLine(" 	declare @Barcode nvarchar(50) ");
                    SourceBuilder.AppendLine(" 	declare @StockInID bigint ");
                    SourceBuilder.AppendLine("  ");
                    SourceBuilder.AppendLine(string.Format(" SET @WorkOrderNo='{0}' ", EscapeSqlText(weighingRecordModel.WorkOrderNo)));
                    SourceBuilder.AppendLine(string.Format(" SET @ChannelNo='{0}' ", EscapeSqlText(weighingRecordModel.ChannelNo)));
                    SourceBuilder.AppendLine(string.Format(" SET @Batch={0}", weighingRecordModel.Batch));
                    SourceBuilder.AppendLine(string.Format(" SET @WeighingValue={0} ", weighingRecordModel.WeighingValue));
                    // Same drawing loop as the single-record overload. The only difference is
                    // inside the no-stock branch, where @WeighingValue is set to 0 before the row
                    // update instead of after it.
                    if (!Mtd.IntegratedDbMode)
                    {


                        SourceBuilder.AppendLine(" 		while(@WeighingValue>0) ");
                        SourceBuilder.AppendLine(" 			begin ");
                        SourceBuilder.AppendLine("                 SET @BarcodeWeight=0 ");
                        SourceBuilder.AppendLine("                 SET @Barcode='' ");
                        SourceBuilder.AppendLine("                 SET @StockInID=0 ");
                        SourceBuilder.AppendLine(" 				select top 1 @BarcodeWeight=ISNULL(SignedQty,0) ");
                        SourceBuilder.AppendLine(" 						,@Barcode=[Barcode] ");
                        SourceBuilder.AppendLine(" 						,@StockInID=id ");
                        SourceBuilder.AppendLine(" 						from [dbo].[t_BAS_BucketStock] ");
                        SourceBuilder.AppendLine(" 						where BucketNo=@ChannelNo ");
                        SourceBuilder.AppendLine(" 						and [Validflag]=1 ");
                        SourceBuilder.AppendLine(" 						ORDER BY id  ");
                        SourceBuilder.AppendLine(" 				if(@BarcodeWeight>0) ");
                        SourceBuilder.AppendLine(" 					begin ");
                        SourceBuilder.AppendLine(" 						if((@WeighingValue-@BarcodeWeight)>=0) ");
                        SourceBuilder.AppendLine(" 							begin ");
                        SourceBuilder.AppendLine(" 								set @WeighingValue=@WeighingValue-@BarcodeWeight ");
                        SourceBuilder.AppendLine(" 								update [dbo].[t_BAS_BucketStock] ");
                        SourceBuilder.AppendLine(" 										set SignedQty=0 ");
                        SourceBuilder.AppendLine(" 											,[Validflag]=0 ");
                        SourceBuilder.AppendLine(" 										where id=@StockInID ");
                        SourceBuilder.AppendLine(" 								insert into [dbo].[t_MFG_WeighingRecordBarcode] ");
                        SourceBuilder.AppendLine(" 										([WorkOrderNo] ");
                        SourceBuilder.AppendLine(" 										,[Batch] ");
                        SourceBuilder.AppendLine(" 										,[ChannelNo] ");
                        SourceBuilder.AppendLine(" 										,[WeighingValue] ");
                        SourceBuilder.AppendLine(" 										,[Barcode]) values ");
                        SourceBuilder.AppendLine(" 										(@WorkOrderNo ");
                        SourceBuilder.AppendLine(" 										,@Batch ");
                        SourceBuilder.AppendLine(" 										,@ChannelNo ");
                        SourceBuilder.AppendLine(" 										,@BarcodeWeight ");
                        SourceBuilder.AppendLine(" 										,@Barcode) ");
                        SourceBuilder.AppendLine(" 							end ");
                        SourceBuilder.AppendLine(" 						else ");
                        SourceBuilder.AppendLine(" 							begin ");
                        SourceBuilder.AppendLine(" 								update [dbo].[t_BAS_BucketStock] ");
                        SourceBuilder.AppendLine(" 										set SignedQty=@BarcodeWeight-@WeighingValue ");
                        SourceBuilder.AppendLine(" 										where id=@StockInID			 ");
                        SourceBuilder.AppendLine(" 								insert into [dbo].[t_MFG_WeighingRecordBarcode] ");
                        SourceBuilder.AppendLine(" 										([WorkOrderNo] ");
                        SourceBuilder.AppendLine(" 										,[Batch] ");
                        SourceBuilder.AppendLine(" 										,[ChannelNo] ");
                        SourceBuilder.AppendLine(" 										,[WeighingValue] ");
                        SourceBuilder.AppendLine(" 										,[Barcode]) values ");
                        SourceBuilder.AppendLine(" 										(@WorkOrderNo ");
                        SourceBuilder.AppendLine(" 										,@Batch ");
                        SourceBuilder.AppendLine(" 										,@ChannelNo ");
                        SourceBuilder.AppendLine(" 										,@WeighingValue ");
                        SourceBuilder.AppendLine(" 										,@Barcode) ");
                        SourceBuilder.AppendLine(" 								set @WeighingValue=0 ");
                        SourceBuilder.AppendLine(" 							end ");
                        SourceBuilder.AppendLine(" 					end ");
                        SourceBuilder.AppendLine(" 				else ");
                        SourceBuilder.AppendLine(" 					begin ");
                        // Because the loop condition is only checked at the next pass, setting the
                        // remaining amount to 0 before the update still lets the update run in
                        // this pass.
                        SourceBuilder.AppendLine(" 						set @WeighingValue=0 ");
                        SourceBuilder.AppendLine(" \t\t\t\t\t\t\t\tupdate [dbo].[t_BAS_BucketStock] ");
                        SourceBuilder.AppendLine(" \t\t\t\t\t\t\t\t\t\tset SignedQty=0 ");
                        SourceBuilder.AppendLine(" \t\t\t\t\t\t\t\t\t\t\t,[Validflag]=0 ");
                        SourceBuilder.AppendLine(" \t\t\t\t\t\t\t\t\t\twhere id=@StockInID ");
                        SourceBuilder.AppendLine(" 					end ");
                        SourceBuilder.AppendLine(" 			end ");
                    }
                    else
                    {
                        // The integrated branch matches the single-record one: LineInventory stock
                        // filtered by area 1, Corp and MachineID, and PMS barcode rows stamped
                        // with both.
                        SourceBuilder.AppendLine(" 	declare @Corp nvarchar(50) ");
                        SourceBuilder.AppendLine(" 	declare @MachineID int ");
                        SourceBuilder.AppendLine(string.Format(" SET @Corp='{0}' ", EscapeSqlText(Mtd.BU_Code)));
                        SourceBuilder.AppendLine(string.Format(" SET @MachineID={0} ", Mtd.MachineID));
                        SourceBuilder.AppendLine(" 		while(@WeighingValue>0) ");
                        SourceBuilder.AppendLine(" 			begin ");
                        SourceBuilder.AppendLine("                 SET @BarcodeWeight=0 ");
                        SourceBuilder.AppendLine("                 SET @Barcode='' ");
                        SourceBuilder.AppendLine("                 SET @StockInID=0 ");
                        SourceBuilder.AppendLine(" 				select top 1 @BarcodeWeight=ISNULL(SignedQty,0) ");
                        SourceBuilder.AppendLine(" 						,@Barcode=[Barcode] ");
                        SourceBuilder.AppendLine(" 						,@StockInID=id ");
                        SourceBuilder.AppendLine(" 						from LineInventory.[dbo].[t_BAS_BucketStock] ");
                        SourceBuilder.AppendLine(" 						where BucketNo=@ChannelNo ");
                        SourceBuilder.AppendLine(" 						and [Validflag]=1 ");
                        SourceBuilder.AppendLine("                         and AreaNo=1");
                        SourceBuilder.AppendLine("                         and Corp=@Corp");
                        SourceBuilder.AppendLine("                         and MachineID=@MachineID");
                        SourceBuilder.AppendLine(" 						ORDER BY id  ");
                        SourceBuilder.AppendLine(" 				if(@BarcodeWeight>0) ");
                        SourceBuilder.AppendLine(" 					begin ");
                        SourceBuilder.AppendLine(" 						if((@WeighingValue-@BarcodeWeight)>=0) ");
                        SourceBuilder.AppendLine(" 							begin ");
                        SourceBuilder.AppendLine(" 								set @WeighingValue=@WeighingValue-@BarcodeWeight ");
                        SourceBuilder.AppendLine(" 								update LineInventory.[dbo].[t_BAS_BucketStock] ");
                        SourceBuilder.AppendLine(" 										set SignedQty=0 ");
                        SourceBuilder.AppendLine(" 											,[Validflag]=0 ");
                        SourceBuilder.AppendLine(" 										where id=@StockInID ");
                        SourceBuilder.AppendLine(" 								insert into PMS.[dbo].[t_MFG_WeighingRecordBarcode] ");
                        SourceBuilder.AppendLine(" 										([WorkOrderNo] ");
                        SourceBuilder.AppendLine(" 										,[Batch] ");
                        SourceBuilder.AppendLine(" 										,[ChannelNo] ");
                        SourceBuilder.AppendLine(" 										,[WeighingValue] ");
                        SourceBuilder.AppendLine(" 										,[Barcode],Corp,MachineID) values ");
                        SourceBuilder.AppendLine(" 										(@WorkOrderNo ");
                        SourceBuilder.AppendLine(" 										,@Batch ");
                        SourceBuilder.AppendLine(" 										,@ChannelNo ");
                        SourceBuilder.AppendLine(" 										,@BarcodeWeight ");
                        SourceBuilder.AppendLine(" 										,@Barcode,@Corp,@MachineID) ");
                        SourceBuilder.AppendLine(" 							end ");
                        SourceBuilder.AppendLine(" 						else ");
                        SourceBuilder.AppendLine(" 							begin ");
                        SourceBuilder.AppendLine(" 								update LineInventory.[dbo].[t_BAS_BucketStock] ");
                        SourceBuilder.AppendLine(" 										set SignedQty=@BarcodeWeight-@WeighingValue ");
                        SourceBuilder.AppendLine(" 										where id=@StockInID			 ");
                        SourceBuilder.AppendLine(" 								insert into PMS.[dbo].[t_MFG_WeighingRecordBarcode] ");
                        SourceBuilder.AppendLine(" 										([WorkOrderNo] ");
                        SourceBuilder.AppendLine(" 										,[Batch] ");
                        SourceBuilder.AppendLine(" 										,[ChannelNo] ");
                        SourceBuilder.AppendLine(" 										,[WeighingValue] ");
                        SourceBuilder.AppendLine(" 										,[Barcode],Corp,MachineID) values ");
                        SourceBuilder.AppendLine(" 										(@WorkOrderNo ");
                        SourceBuilder.AppendLine(" 										,@Batch ");
                        SourceBuilder.AppendLine(" 										,@ChannelNo ");
                        SourceBuilder.AppendLine(" 										,@WeighingValue ");
                        SourceBuilder.AppendLine(" 										,@Barcode,@Corp,@MachineID) ");
                        SourceBuilder.AppendLine(" 								set @WeighingValue=0 ");
                        SourceBuilder.AppendLine(" 							end ");
                        SourceBuilder.AppendLine(" 					end ");
                        SourceBuilder.AppendLine(" 				else ");
                        SourceBuilder.AppendLine(" 					begin ");
                        // As in the plain branch, the remaining amount is cleared first, and the
                        // row is then marked empty and invalid.
                        SourceBuilder.AppendLine(" 						set @WeighingValue=0 ");
                        SourceBuilder.AppendLine(" \t\t\t\t\t\t\t\tupdate LineInventory.[dbo].[t_BAS_BucketStock] ");
                        SourceBuilder.AppendLine(" \t\t\t\t\t\t\t\t\t\tset SignedQty=0 ");
                        SourceBuilder.AppendLine(" \t\t\t\t\t\t\t\t\t\t\t,[Validflag]=0 ");
                        SourceBuilder.AppendLine(" \t\t\t\t\t\t\t\t\t\twhere id=@StockInID ");
                        SourceBuilder.AppendLine(" 					end ");
                        SourceBuilder.AppendLine(" 			end ");
                    }
                    // Each record's batch commits its own transaction before the next record's
                    // batch text starts.
                    SourceBuilder.AppendLine(" 	COMMIT TRAN ");
                    // The finished batch is added to the list; batches are sent in the same order
                    // as the records.
                    listSource.Add(SourceBuilder.ToString());
                }

                // The bool from ExecuteSqlTran_1 is returned without change.
                return dbo.ExecuteSqlTran_1(listSource);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取工单称重记录
        /// </summary>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        /// <returns></returns>
        public DataSet GetWorkOrderWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                // Returns the detail rows of one work order, each combined with the barcode draws
                // logged for the same batch and channel.
                StringBuilder sbuilder = new StringBuilder();
                sbuilder.AppendLine(" SELECT l.[id] ");
                sbuilder.AppendLine("       ,l.[WorkOrderNo] ");
                sbuilder.AppendLine("       ,l.[FormulaType] ");
                sbuilder.AppendLine("       ,l.[Batch] ");
                sbuilder.AppendLine("       ,l.[ChannelNo] ");
                sbuilder.AppendLine("       ,l.[MaterialNo] ");
                // WeighingValue and WeighTime are commented out inside the SQL text, so they are
                // not selected columns; the raw weight appears only through the fallback below.
                sbuilder.AppendLine("       --,l.[WeighingValue] as WeighingValue ");
                sbuilder.AppendLine("       ,l.[IsError] ");
                sbuilder.AppendLine("       --,l.[WeighTime] ");
                // When a detail row has a matching barcode row, the value drawn from that barcode
                // is shown; otherwise the detail row's own weight is used, and Barcode and
                // CreateTime come back null.
                sbuilder.AppendLine(" \t  ,ISNULL(r.WeighingValue,l.[WeighingValue]) as RealTimeWeighingValue ");
                sbuilder.AppendLine(" \t  ,r.Barcode ");
                sbuilder.AppendLine(" \t  ,r.[CreateTime] ");
                sbuilder.AppendLine("   FROM [dbo].[t_MFG_WeighingRecord] l ");
                // A left join keeps detail rows with no barcode draws. A detail row drawn from
                // several barcodes appears once per barcode, so a channel weighed 12 across
                // barcodes of 5 and 7 gives two rows.
                sbuilder.AppendLine("   left join [dbo].[t_MFG_WeighingRecordBarcode] r ");
                sbuilder.AppendLine("   on l.WorkOrderNo=r.WorkOrderNo ");
                sbuilder.AppendLine("   and l.Batch=r.Batch ");
                sbuilder.AppendLine("   and l.[ChannelNo]=r.[ChannelNo] ");
                // Only the work order number filters the rows; the query always reads the
                // unqualified dbo tables, whatever Mtd.IntegratedDbMode is set to.
                sbuilder.AppendLine(string.Format("   where l.WorkOrderNo='{0}' ",
                        EscapeSqlText(workOrderCompletionBarcodeModel.WorkOrderNo)));
                // Sorting by batch and then by channel keeps the rows of one batch together.
                sbuilder.AppendLine("   order by l.Batch,l.ChannelNo ");
                // This query runs on a new DB instance rather than on the shared dbo field.
                DB DB = new DB();

                // The DataSet from Query is returned as it is, including when the work order has
                // no rows.
                return DB.Query(sbuilder.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Returns the total remaining quantity in a bucket's valid stock rows, which is the same
        /// pool the real-time drawing loop consumes.
        /// </summary>
        public decimal GetMaterialStock(string BucketNo)
        {
            try
            {
                StringBuilder sbuilder = new StringBuilder();
                // In integrated mode the total is limited to area 1 and this business unit and
                // machine, matching the rows the drawing loop would pick.
                if (!Mtd.IntegratedDbMode)
                {
                    // The inner ISNULL counts null quantities as 0, and the outer one gives 0 when
                    // no valid row exists. Rows of 5, null and 3 sum to 8.
                    sbuilder.AppendLine(" SELECT ISNULL(SUM(ISNULL([SignedQty],0)),0) as MaterialStock");
                    sbuilder.AppendLine(" FROM [dbo].[t_BAS_BucketStock] ");
                    sbuilder.AppendLine(string.Format(" where   [Validflag]=1  and [BucketNo]='{0}' ",
                        EscapeSqlText(BucketNo)));
                }
                else
                {
                    sbuilder.AppendLine(" SELECT ISNULL(SUM(ISNULL([SignedQty],0)),0) as MaterialStock");
                    sbuilder.AppendLine(" FROM LineInventory.[dbo].[t_BAS_BucketStock] ");
                    sbuilder.AppendLine(string.Format(" where   [Validflag]=1  and [BucketNo]='{0}' ",
                        EscapeSqlText(BucketNo)));
                    // Corp is compared with Mtd.BU_Code, the same value the drawing loop stores in
                    // @Corp.
                    sbuilder.AppendLine(string.Format(" and AreaNo=1 and Corp='{0}' and MachineID={1}", EscapeSqlText(Mtd.BU_Code), Mtd.MachineID));
                }
                // Uses its own DB instance, like GetWorkOrderWeighingRecord.
                DB DB = new DB();
                // The scalar is turned into text and parsed back into a decimal. The outer ISNULL
                // in the query means an empty bucket gives 0.
                return decimal.Parse(DB.ExecuteScalar(sbuilder.ToString()).ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 转义SQL字符串字面量中的单引号
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            // Null becomes an empty string; any other value is turned into text, and each single
            // quote is doubled so it stays inside the SQL literal, turning A'B into A''B.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
    }
}
