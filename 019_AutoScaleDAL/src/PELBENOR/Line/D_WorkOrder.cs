/*
 * Reads and updates production work orders for a line by building T-SQL text and running it
 * through a new dbHelper.DB created inside each call. Row values that go into quoted literals pass
 * through SqlText. Line numbers and IDs taken as strings pass through SqlInteger before they are
 * placed unquoted. GetWorkOrderBatchCode returns a batch-code ID, and AddDataCollection,
 * UpdatePackingNum and AddPackingBarcode later use that ID to look up the work order number and
 * batch. The class has no fields, so calls share nothing but the database, and each public method
 * passes any exception on to its caller.
 */
using Common;
using AutoScale.Model.PELBENOR.Line;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;

namespace AutoScale.DAL.PELBENOR.Line
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls; every method opens its own
    /// dbHelper.DB.
    /// </summary>
    public class D_WorkOrder
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // A null value becomes an empty string, so the quoted literal built from it is '' and
            // not the text null; for example A'B becomes A''B, which SQL reads back as A'B.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 校验SQL中直接拼接的整数值
        /// </summary>
        private static string SqlInteger(string value)
        {
            // Null or empty input is returned unchanged without any check; only non-empty text is
            // parsed.
            if (string.IsNullOrEmpty(value))
                return value;
            long number;
            // Integer style with the invariant culture allows surrounding spaces and a leading
            // sign, so ' 12' and '-3' pass while '12a', '1.5' or a value beyond the long range
            // throw ArgumentException.
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                throw new ArgumentException("Not a valid number: " + value);
            // Returning the reformatted number instead of the input drops spaces, a plus sign and
            // leading zeros, so '007' becomes '7' and only digits and an optional minus sign reach
            // the SQL text.
            return number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 在生产执行界面中，读取生产线上待加工工单信息
        /// </summary>
        /// <param name="LineNO"></param>
        /// <returns></returns>
        public DataSet GetWorkOrder(string LineNO)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                #region SQL Statement
                // The outer select keeps DenseRank 1 only, which is every formula row of the
                // lowest-SortID order among this line's orders in state 20; if two orders share
                // that SortID, rows of both come back.
                sbSQL.AppendLine(" select * from    ");
                sbSQL.AppendLine(" (select   ");
                // The rank is computed after the WHERE clause, so only rows that pass the state,
                // line and channel filters are ranked.
                sbSQL.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID]) AS DenseRank  ");
                sbSQL.AppendLine(" ,l.LineID as [LineNo]  ");
                sbSQL.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                sbSQL.AppendLine(" ,l.[WorkType1] as WorkType  ");
                sbSQL.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                sbSQL.AppendLine(" ,ISNULL(l.FormulaRate,1) as FormulaRate ");
                sbSQL.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch ");
                sbSQL.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                // CompleteBatchNum is rounded up and one is added. For example, 2 completed
                // batches give CurrentBatch 3, and a null count gives 1.
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0))+1 as int) as CurrentBatch ");
                sbSQL.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                sbSQL.AppendLine(" ,f.[FormulaName] as FormulaName  ");
                sbSQL.AppendLine(" ,l.[Retain3]  ");
                sbSQL.AppendLine(" ,r.[ScaleNo] as ScaleNo ");
                sbSQL.AppendLine(" ,r.[AreaNo]  ");
                sbSQL.AppendLine(" ,r.[PlcBucketNo]  ");
                sbSQL.AppendLine(" ,r.[MaterialNo] as MaterialNO  ");
                sbSQL.AppendLine(" ,ISNULL(r.[WeighingWeight],0) as SetValue  ");
                sbSQL.AppendLine(" ,r.[Speed1]  ");
                sbSQL.AppendLine(" ,r.[Speed2]  ");
                sbSQL.AppendLine(" ,r.[DropDiff]  ");
                sbSQL.AppendLine(" ,ISNULL(r.[Tolerance],0) as Tolerance ");
                // When no bucket matches the material, BucketNO is an empty string; ConduitNo,
                // Enabled and FormulaType fall back to '0', 0 and 10 when no channel row matches.
                sbSQL.AppendLine(" ,ISNULL(b.BucketNo,'') as BucketNO ");
                sbSQL.AppendLine(" ,ISNULL(mc.[Enabled],0) as [Enabled]  ");
                sbSQL.AppendLine(" ,cast(ISNULL(mc.ChannelNo,0) as nvarchar) as ConduitNo ");
                sbSQL.AppendLine(" ,cast(ISNULL(mc.ChannelType,10) as int) as FormulaType");
                sbSQL.AppendLine(" ,ISNULL(ll.[MixedLiquor],0) as  MixedLiquor ");
                sbSQL.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                sbSQL.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r  ");
                sbSQL.AppendLine(" on l.[WorkOrderNo]=r.[WorkOrderNo]  ");
                sbSQL.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                sbSQL.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                sbSQL.AppendLine(" on l.ProductNo=p.PartNo ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_Buckets] b ");
                // Buckets are joined on material alone, so a material held in two buckets repeats
                // its formula row once per bucket before the channel filter.
                sbSQL.AppendLine(" on r.MaterialNo=b.MaterialNo ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_MachineChannels] mc ");
                // A channel row must match both the bucket and a machine whose ID equals the
                // order's line ID.
                sbSQL.AppendLine(" on (b.id=mc.BucketID and l.LineID=mc.MachineID) ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_Lines] ll ");
                sbSQL.AppendLine(" on ll.LineCode=l.LineID ");
                // Testing mc and r in WHERE keeps a formula row only when its channel on this line
                // is enabled or its ScaleNo is 10. An order with no formula rows has both null and
                // drops out. LineNO goes through SqlInteger, so non-numeric text throws before any
                // query runs.
                sbSQL.AppendLine(" where (mc.[Enabled]=1 or r.ScaleNo=10) and l.OrderState=20 and (l.LineID=" + SqlInteger(LineNO) + "))" + " wo ");
                sbSQL.AppendLine(" where DenseRank=1 ");
                #endregion
                dbHelper.DB db = new dbHelper.DB();
                return db.Query(sbSQL.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uses the same columns and joins as GetWorkOrder but picks one order by number with no
        /// state filter. Every returned row belongs to that single order and shares its SortID, so
        /// each carries DenseRank 1 without an outer filter.
        /// </summary>
        public DataSet GetUpdatedWorkOrder(string LineNO,string workOrderNo)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                #region SQL Statement
                sbSQL.AppendLine(" select * from     ");
                sbSQL.AppendLine(" (select    ");
                sbSQL.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID]) AS DenseRank   ");
                sbSQL.AppendLine(" ,l.LineID as [LineNo]   ");
                sbSQL.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo   ");
                sbSQL.AppendLine(" ,l.[WorkType1] as WorkType   ");
                sbSQL.AppendLine(" ,l.[ProductNo] as ProductNo   ");
                sbSQL.AppendLine(" ,ISNULL(l.FormulaRate,1) as FormulaRate  ");
                sbSQL.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName   ");
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch  ");
                sbSQL.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal   ");
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0))+1 as int) as CurrentBatch   ");
                sbSQL.AppendLine(" ,f.FormulaCode as FormulaNo   ");
                sbSQL.AppendLine(" ,f.[FormulaName] as FormulaName   ");
                sbSQL.AppendLine(" ,l.[Retain3]   ");
                sbSQL.AppendLine(" ,r.[ScaleNo] as ScaleNo  ");
                sbSQL.AppendLine(" ,r.[AreaNo]   ");
                sbSQL.AppendLine(" ,r.[PlcBucketNo]   ");
                sbSQL.AppendLine(" ,r.[MaterialNo] as MaterialNO   ");
                sbSQL.AppendLine(" ,ISNULL(r.[WeighingWeight],0) as SetValue   ");
                sbSQL.AppendLine(" ,r.[Speed1]   ");
                sbSQL.AppendLine(" ,r.[Speed2]   ");
                sbSQL.AppendLine(" ,r.[DropDiff]   ");
                sbSQL.AppendLine(" ,ISNULL(r.[Tolerance],0) as Tolerance  ");
                sbSQL.AppendLine(" ,ISNULL(b.BucketNo,'') as BucketNO  ");
                sbSQL.AppendLine(" ,ISNULL(mc.[Enabled],0) as [Enabled] ");
                sbSQL.AppendLine(" ,cast(ISNULL(mc.ChannelNo,0) as nvarchar) as ConduitNo  ");
                sbSQL.AppendLine(" ,cast(ISNULL(mc.ChannelType,10) as int) as FormulaType ");
                sbSQL.AppendLine(" ,ISNULL(ll.[MixedLiquor],0) as  MixedLiquor  ");
                sbSQL.AppendLine(" from [dbo].[t_MFG_WorkOrder] l   ");
                sbSQL.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r   ");
                sbSQL.AppendLine(" on l.[WorkOrderNo]=r.[WorkOrderNo]   ");
                sbSQL.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f   ");
                sbSQL.AppendLine(" on l.FormulaGUID=f.[GUID]   ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_Parts] p   ");
                sbSQL.AppendLine(" on l.ProductNo=p.PartNo  ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_Buckets] b  ");
                sbSQL.AppendLine(" on r.MaterialNo=b.MaterialNo  ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_MachineChannels] mc  ");
                sbSQL.AppendLine(" on (b.id=mc.BucketID and l.LineID=mc.MachineID)  ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_Lines] ll  ");
                sbSQL.AppendLine(" on ll.LineCode=l.LineID  ");
                // Both the line and the order number must match. workOrderNo is quoted and
                // escaped, and LineNO is checked as an integer.
                sbSQL.AppendLine(" where (mc.[Enabled]=1 or r.ScaleNo=10) and  (l.LineID=" + SqlInteger(LineNO) + ") and l.WorkOrderNo='" + SqlText(workOrderNo) + "') " + "wo ");
                #endregion
                dbHelper.DB db = new dbHelper.DB();
                return db.Query(sbSQL.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 更新生产工单已完成批次
        /// </summary>
        /// <param name="workOrderModel">生产工单</param>
        /// <returns>True:成功 False:失败</returns>
        public bool UpdateWorkOrderCompleteBatch(WorkOrderModel workOrderModel)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                #region SQL Statement
                sbSQL.AppendLine(" update [dbo].[t_MFG_WorkOrder] ");
                // CurrentBatch is written unquoted as the new completed count. For example, if
                // CompleteBatchNum is 2, GetWorkOrder shows CurrentBatch 3; writing that 3 here
                // makes the next read show 4.
                sbSQL.AppendLine("   set [CompleteBatchNum]=" + workOrderModel.CurrentBatch);
                // Every row with this order number is updated; the number is escaped by SqlText.
                sbSQL.AppendLine("   where [WorkOrderNo]='" + SqlText(workOrderModel.WorkCommandNo) + "' ");
                #endregion
                dbHelper.DB db = new dbHelper.DB();
                int result = db.ExecuteNonQuery(sbSQL.ToString());
                // True when at least one row changed, and false when no order has that number.
                if (result > 0)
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
        /// 改变工单状态
        /// </summary>
        /// <param name="workOrderModel">生产工单</param>
        /// <returns>True:成功 False:失败</returns>
        public bool UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                #region SQL Statement
                sbSQL.AppendLine(" update [dbo].[t_MFG_WorkOrder] ");
                // State is written unquoted and unchecked. GetWorkOrder reads only state 20 and
                // the schedule reads 20, 30 and 40, so the value set here decides where the order
                // appears next.
                sbSQL.AppendLine("   set [OrderState]=" + workOrderModel.State);
                sbSQL.AppendLine("   where [WorkOrderNo]='" + SqlText(workOrderModel.WorkCommandNo) + "' ");
                #endregion
                dbHelper.DB db = new dbHelper.DB();
                int result = db.ExecuteNonQuery(sbSQL.ToString());
                if (result > 0)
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
        /// 读取生产线上工单（已完成，生产中，下一条）信息
        /// </summary>
        /// <param name="LineNO">生产线编号</param>
        /// <returns></returns>
        public DataSet GetWorkOrderSchedule(string LineNO)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                #region SQL Statement
                // Three CTEs with the same 13 columns each select orders of one state, 40, 30 or
                // 20, for the line. The final OrderState CTE stacks them in that order.
                sbSQL.AppendLine(" with OrderState3 (DenseRank,[LineNo],WorkCommandNo,WorkType,ProductNo,ProductName,Batch,BatchDecimal,CurrentBatch,FormulaNo,MaterialNo,OrderState,isShow) as  ");
                sbSQL.AppendLine(" (  ");
                sbSQL.AppendLine(" select top 1 * from    ");
                sbSQL.AppendLine(" (select   ");
                // Ranking by SortID descending makes DenseRank 1 the order with the highest SortID
                // in this state.
                sbSQL.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID] desc) AS DenseRank  ");
                sbSQL.AppendLine(" ,l.LineID as [LineNo]  ");
                sbSQL.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                sbSQL.AppendLine(" ,l.[WorkType1] as WorkType  ");
                sbSQL.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                sbSQL.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch ");
                sbSQL.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0)) as int) as CurrentBatch ");
                sbSQL.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                sbSQL.AppendLine(" ,l.[Retain3] as MaterialNo ");
                sbSQL.AppendLine(" ,l.OrderState ");
                sbSQL.AppendLine(" ,1 as isShow  "); 
                sbSQL.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                sbSQL.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                sbSQL.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                sbSQL.AppendLine(" on l.ProductNo=p.PartNo ");
                sbSQL.AppendLine(" where l.OrderState=40 and l.LineID=" + SqlInteger(LineNO) + ") wo where DenseRank=1 ");
                sbSQL.AppendLine(" union ALL ");
                // This placeholder has an empty order number, WorkType 'X', zero counts and state
                // 40, so the schedule has a row for this state even when the line has no such
                // order.
                sbSQL.AppendLine(" select 1,0,'','X','','',0,0,0,'','',40,1  ");
                sbSQL.AppendLine(" ), ");
                sbSQL.AppendLine(" OrderState2 (DenseRank,[LineNo],WorkCommandNo,WorkType,ProductNo,ProductName,Batch,BatchDecimal,CurrentBatch,FormulaNo,MaterialNo,OrderState,isShow) as  ");
                sbSQL.AppendLine(" (  ");
                sbSQL.AppendLine(" select top 1 * from    ");
                sbSQL.AppendLine(" (select   ");
                sbSQL.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID] desc) AS DenseRank  ");
                sbSQL.AppendLine(" ,l.LineID as [LineNo]  ");
                sbSQL.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                sbSQL.AppendLine(" ,l.[WorkType1] as WorkType  ");
                sbSQL.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                sbSQL.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch ");
                sbSQL.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0))+1 as int) as CurrentBatch ");
                sbSQL.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                sbSQL.AppendLine(" ,l.[Retain3] as MaterialNo ");
                sbSQL.AppendLine(" ,l.OrderState ");
                sbSQL.AppendLine(" ,1 as isShow  "); 
                sbSQL.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                sbSQL.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                sbSQL.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                sbSQL.AppendLine(" on l.ProductNo=p.PartNo ");
                sbSQL.AppendLine(" where l.OrderState=30 and l.LineID=" + SqlInteger(LineNO) + ") wo where DenseRank=1 ");
                sbSQL.AppendLine(" union ALL ");
                // This is the same placeholder for state 30, so OrderState2 always holds at least
                // one row.
                sbSQL.AppendLine(" select 1,0,'','X','','',0,0,0,'','',30,1   ");
                sbSQL.AppendLine(" ), ");
                sbSQL.AppendLine(" OrderState1 (DenseRank,[LineNo],WorkCommandNo,WorkType,ProductNo,ProductName,Batch,BatchDecimal,CurrentBatch,FormulaNo,MaterialNo,OrderState,isShow) as  ");
                sbSQL.AppendLine(" (  ");
                // Takes up to four state-20 rows in ascending SortID. With no placeholder, this
                // part can be empty.
                sbSQL.AppendLine(" select top 4 * from    ");
                sbSQL.AppendLine(" (select   ");
                sbSQL.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID]) AS DenseRank  ");
                sbSQL.AppendLine(" ,l.LineID as [LineNo]  ");
                sbSQL.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                sbSQL.AppendLine(" ,l.[WorkType1] as WorkType  ");
                sbSQL.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                sbSQL.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch ");
                sbSQL.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                sbSQL.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0)) as int) as CurrentBatch ");
                sbSQL.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                sbSQL.AppendLine(" ,l.[Retain3] as MaterialNo  ");
                sbSQL.AppendLine(" ,l.OrderState ");
                sbSQL.AppendLine(" ,1 as isShow  "); 
                sbSQL.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                sbSQL.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                sbSQL.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                sbSQL.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                sbSQL.AppendLine(" on l.ProductNo=p.PartNo ");
                sbSQL.AppendLine(" where l.OrderState=20 and l.LineID=" + SqlInteger(LineNO) + ") wo order by DenseRank ");
                sbSQL.AppendLine(" ), ");
                sbSQL.AppendLine(" OrderState as ");
                sbSQL.AppendLine(" ( ");
                // Sorting empty WorkCommandNo last makes TOP 1 keep the real order over the
                // placeholder. For example, with no state-40 order only the 'X' row remains.
                sbSQL.AppendLine(" select * from (select top 1 * from OrderState3 order by case when WorkCommandNo='' then 1 else 0 end) s3 ");
                sbSQL.AppendLine(" union all ");
                sbSQL.AppendLine(" select * from (select top 1 * from OrderState2 order by case when WorkCommandNo='' then 1 else 0 end) s2 ");
                sbSQL.AppendLine(" union all ");
                sbSQL.AppendLine(" select * from OrderState1 ");
                sbSQL.AppendLine(" ) ");
                // The result has 2 to 6 rows: one for state 40 and one for state 30, each real or
                // placeholder, then up to four for state 20.
                sbSQL.AppendLine(" select * from OrderState ");
                #endregion
                dbHelper.DB db = new dbHelper.DB();
                return db.Query(sbSQL.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Inserts a batch-code row for an order and batch and returns its new identity ID, which
        /// the data-collection and packing methods use to find that order and batch.
        /// </summary>
        public int GetWorkOrderBatchCode(WorkOrderBatchCodeModel workOrderBatchCodeModel)
        {
            try
            {
                #region SQL Statement
                StringBuilder sbSQL=new StringBuilder();
                sbSQL.AppendLine("   insert into  ");
                sbSQL.AppendLine("   [PY_DC_SOLRETRO].[dbo].[t_MFG_WorkOrderBatchCode] ");
                sbSQL.AppendLine("   ( ");
                sbSQL.AppendLine("   [WorkOrderNo], ");
                sbSQL.AppendLine("   [Batch] ");
                sbSQL.AppendLine("   ) ");
                sbSQL.AppendLine("    values( ");
                sbSQL.AppendLine("    '" + SqlText(workOrderBatchCodeModel.WorkOrderNo) + "' ");
                // Batch is placed unquoted, as its text form.
                sbSQL.AppendLine("    ," + workOrderBatchCodeModel.Batch + " ");
                sbSQL.AppendLine("    ) ");
                // @@IDENTITY is the last identity value created in this session; ISNULL turns a
                // missing value into 0.
                sbSQL.AppendLine("   select ISNULL(@@IDENTITY,0) ");
                #endregion
                dbHelper.DB db = new dbHelper.DB();
                object wookOrderBatchCode = db.ExecuteScalar(sbSQL.ToString());
                // The identity is numeric with no fraction, so its text such as 15 parses to 15; a
                // value above int.MaxValue throws OverflowException.
                return int.Parse(wookOrderBatchCode.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Builds one INSERT…SELECT per model and returns whatever db.ExecuteSqlTran_1 reports for
        /// the whole list; an empty list passes an empty ArrayList on.
        /// </summary>
        public bool AddDataCollection(List<DataCollectionModel> listDataCollectionModels)
        {
            try
            {
                ArrayList arraylist = new ArrayList();
                #region SQL Statement
                StringBuilder sbSQL = new StringBuilder();
                foreach (DataCollectionModel dataCollectionModel in listDataCollectionModels)
                {
                    // A fresh builder per model keeps each list entry to a single statement.
                    sbSQL = new StringBuilder();
                    sbSQL.AppendLine(" INSERT INTO [PY_DC_SOLRETRO].[dbo].[t_MFG_DataCollection] ");
                    sbSQL.AppendLine("            ([WorkOrderNo]           ");
                    sbSQL.AppendLine("            ,[Batch] ");
                    sbSQL.AppendLine(" 		   ,[LineID] ");
                    sbSQL.AppendLine("            ,[MachineType] ");
                    sbSQL.AppendLine("            ,[AttributeID] ");
                    sbSQL.AppendLine("            ,[AttributeName] ");
                    sbSQL.AppendLine("            ,[AttributeValue])		  ");
                    // The order number and batch are copied from the batch-code row and joined
                    // with the model's literal fields. If no row has that ID, the SELECT yields
                    // nothing and the statement inserts no row without raising an error.
                    sbSQL.AppendLine(" 		   (select top 1  ");
                    sbSQL.AppendLine(" 		    [WorkOrderNo] ");
                    sbSQL.AppendLine(" 		   ,[Batch] ");
                    // LineID and MachineType are placed unquoted, as their text forms.
                    sbSQL.AppendLine(" 		   ," + dataCollectionModel.LineID);
                    sbSQL.AppendLine(" 		   ," + dataCollectionModel.MachineType);
                    sbSQL.AppendLine(" 		   ,'" + SqlText(dataCollectionModel.AttributeID) + "'");
                    sbSQL.AppendLine(" 		   ,'" + SqlText(dataCollectionModel.AttributeName) + "'");
                    sbSQL.AppendLine(" 		   ,'" + SqlText(dataCollectionModel.AttributeValue) + "'");
                    sbSQL.AppendLine(" 		   from [PY_DC_SOLRETRO].[dbo].[t_MFG_WorkOrderBatchCode] ");
                    // The model's WorkOrderNo is used here as the batch-code ID, not as an order
                    // number. It is converted to text and checked by SqlInteger, so a non-numeric
                    // value throws before any statement runs.
                    sbSQL.AppendLine(" 		   where ID=" + SqlInteger(Convert.ToString(dataCollectionModel.WorkOrderNo)) +") ");
                    arraylist.Add(sbSQL.ToString());
                }
                #endregion
                dbHelper.DB db = new dbHelper.DB();
                return db.ExecuteSqlTran_1(arraylist);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds one to CompleteProductQty of a work order and returns the new count, or 0 when no
        /// order row was updated.
        /// </summary>
        public int UpdatePackingNum(int WorkOrderID,int LineNo,int MachineType)
        {
            try
            {
                StringBuilder sbSQL=new StringBuilder();
                sbSQL.AppendLine(" declare @WorkOrderNo nvarchar(50) ");
                sbSQL.AppendLine(" declare @PackingWorkOrderNo nvarchar(50) ");
                sbSQL.AppendLine("   ");
                // First looks for the order assigned to the equipment with this line and machine
                // type, joined to a work order on the same line.
                sbSQL.AppendLine(" SELECT top 1 ");
                // If the equipment exists but its order does not, ISNULL stores ''; if no
                // equipment row matches, the variable stays NULL.
                sbSQL.AppendLine(" @WorkOrderNo=ISNULL(r.WorkOrderNo,'') ");
                sbSQL.AppendLine(" FROM  [dbo].[t_BAS_Equipments] l  ");
                sbSQL.AppendLine(" left join [dbo].[t_MFG_WorkOrder] r ");
                sbSQL.AppendLine(" on (l.LineID=r.LineID and l.WorkOrderNo=r.WorkOrderNo) ");
                sbSQL.AppendLine(" where l.LineID=" + LineNo);
                sbSQL.AppendLine(" and l.MachineType=" +MachineType);
                sbSQL.AppendLine("  ");
                // Both '' and NULL fail this test, since NULL<>'' is not true, so either case
                // takes the else branch.
                sbSQL.AppendLine(" if(@WorkOrderNo<>'') ");
                sbSQL.AppendLine(" 	begin  ");
                sbSQL.AppendLine(" 		update [dbo].[t_MFG_WorkOrder] ");
                sbSQL.AppendLine(" 		set [CompleteProductQty]=ISNULL([CompleteProductQty],0)+1 ");
                // OUTPUT returns the value after the update, and ExecuteScalar reads it as the
                // method's result. For example, a count of 4 returns 5.
                sbSQL.AppendLine(" 		output ISNULL(inserted.CompleteProductQty,0) ");
                sbSQL.AppendLine(" 		where WorkOrderNo=@WorkOrderNo ");
                sbSQL.AppendLine(" 	end ");
                sbSQL.AppendLine(" else ");
                sbSQL.AppendLine(" 	begin ");
                // The fallback uses the order number stored with the batch-code row WorkOrderID.
                // If that ID does not exist, the variable stays NULL, the update matches nothing
                // and the method returns 0.
                sbSQL.AppendLine(" 		SELECT TOP 1 @PackingWorkOrderNo=WorkOrderNo FROM [PY_DC_SOLRETRO].[dbo].[t_MFG_WorkOrderBatchCode] where ID=" + WorkOrderID);
                sbSQL.AppendLine(" 		update [dbo].[t_MFG_WorkOrder] ");
                sbSQL.AppendLine(" 		set [CompleteProductQty]=ISNULL([CompleteProductQty],0)+1 ");
                sbSQL.AppendLine(" 		output ISNULL(inserted.CompleteProductQty,0) ");
                sbSQL.AppendLine(" 		where WorkOrderNo=@PackingWorkOrderNo ");
                sbSQL.AppendLine(" 	end ");
                dbHelper.DB db = new dbHelper.DB();
                object obj = db.ExecuteScalar(sbSQL.ToString());
                // A null scalar, which is what the code gets when no row was output, is mapped to
                // 0.
                return int.Parse(obj == null ? "0" : obj.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Inserts one carton row. It links the equipment's current order, or else the batch-code
        /// order, with the batch-code order and batch, the line, a composed carton number and the
        /// server time.
        /// </summary>
        public bool AddPackingBarcode(PackingBarcodeModel packingBarcodeModel,int WorkOrderID, int LineNo, int MachineType)
        {
            try
            {
                StringBuilder sbSQL=new StringBuilder();
                sbSQL.AppendLine(" declare @WorkOrderNo nvarchar(50)  ");
                sbSQL.AppendLine(" declare @PackingWorkOrderNo nvarchar(50)  ");
                sbSQL.AppendLine(" declare @Batch int                    ");
                sbSQL.AppendLine(" SELECT top 1  ");
                sbSQL.AppendLine(" @WorkOrderNo=ISNULL(r.WorkOrderNo,'')  ");             
                sbSQL.AppendLine(" FROM  [dbo].[t_BAS_Equipments] l   ");
                sbSQL.AppendLine(" left join [dbo].[t_MFG_WorkOrder] r  ");
                sbSQL.AppendLine(" on (l.LineID=r.LineID and l.WorkOrderNo=r.WorkOrderNo)  ");
                sbSQL.AppendLine(" where l.LineID='" + LineNo + "' ");
                sbSQL.AppendLine(" and l.MachineType=" + MachineType);
                sbSQL.AppendLine("                    ");
                // Both variables come from the batch-code row WorkOrderID; with no such row they
                // stay NULL.
                sbSQL.AppendLine(" SELECT TOP 1 @PackingWorkOrderNo=WorkOrderNo,@Batch=Batch FROM [PY_DC_SOLRETRO].[dbo].[t_MFG_WorkOrderBatchCode] where ID=" + WorkOrderID);
                sbSQL.AppendLine("  ");
                sbSQL.AppendLine("   insert into [dbo].[t_MFG_PackingCarton] ");
                sbSQL.AppendLine("   ([PackingWorkOrderNo] ");
                sbSQL.AppendLine("   ,[WorkOrderNo] ");
                sbSQL.AppendLine("   ,[Batch] ");
                sbSQL.AppendLine("   ,[LineID] ");
                sbSQL.AppendLine("   ,[CartonNo] ");
                sbSQL.AppendLine("   ,[CreateTime]) ");
                sbSQL.AppendLine("   values ");
                // An empty @WorkOrderNo selects the batch-code order. When no equipment row
                // matched, @WorkOrderNo is NULL, the WHEN '' test fails and the column gets NULL.
                sbSQL.AppendLine("   (case @WorkOrderNo when '' then @PackingWorkOrderNo else @WorkOrderNo end ");
                sbSQL.AppendLine("   ,@PackingWorkOrderNo ");
                sbSQL.AppendLine("   ,@Batch ");
                sbSQL.AppendLine("   ," + LineNo);
                // CartonNo is concatenated in SQL from six escaped fields in this order:
                // BarcodeData, FactoryType, LineNo, PalletNo, SerialNumber, BarcodeTime. For
                // example, 'ab','F','1','P2','007','1200' gives abF1P20071200, and a null field
                // adds nothing.
                sbSQL.AppendLine("   ,'" + SqlText(packingBarcodeModel.BarcodeData) + "'+'" + SqlText(packingBarcodeModel.FactoryType) + "'+'" + SqlText(packingBarcodeModel.LineNo) + "'+'" + SqlText(packingBarcodeModel.PalletNo) + "'+'" + SqlText(packingBarcodeModel.SerialNumber) + "'+'" + SqlText(packingBarcodeModel.BarcodeTime) + "'");
                // CreateTime comes from the database server's clock, not from the calling machine.
                sbSQL.AppendLine("   ,getdate() ");
                sbSQL.AppendLine("   ) ");
                dbHelper.DB db=new dbHelper.DB();
                int result = db.ExecuteNonQuery(sbSQL.ToString());
                // True when the insert reports at least one affected row.
                if (result > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Clears the line's TankChanged flag and returns its previous value, 1 for true and 0 for
        /// false or when no line matched.
        /// </summary>
        public int UpdateWorkOrderParamChange(int LineNo)
        {
            try
            {
                StringBuilder sbSQL=new StringBuilder();
                sbSQL.AppendLine(" update [dbo].[t_BAS_Lines] ");
                sbSQL.AppendLine(" set [TankChanged]=0 ");
                // OUTPUT deleted returns the value from before the update, so a single statement
                // both reads and resets the flag.
                sbSQL.AppendLine(" output deleted.TankChanged ");
                sbSQL.AppendLine(" where LineCode='" + LineNo + "' ");
                dbHelper.DB db=new dbHelper.DB();
                object obj=db.ExecuteScalar(sbSQL.ToString());
                // The flag's text is parsed as a bool. For example, a previously set flag returns
                // 1 and an unset one returns 0; a null scalar, with no line of that code, returns
                // 0.
                return int.Parse(obj == null ? "0" : (bool.Parse(obj.ToString()))==true?"1":"0");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void AddCheckWeightRecord(List<CheckWeightValue> ltcwv)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                List<string> sqlCmdList = new List<string>();
                // Builds one INSERT per check value and runs the whole list through
                // db.ExecuteSqlTran.
                foreach (CheckWeightValue cwv in ltcwv)
                {
                    sbSQL.Append("insert into [PY_DC_SOLRETRO].[dbo].[t_MFG_CheckWeightRecord](WorkOrderNo,LineCode,ScaleNo,CheckValue,CheckTime) values(");
                    // ScaleValue is placed unquoted as a number, and the other four values are
                    // quoted and escaped.
                    sbSQL.AppendFormat("'{0}','{1}','{2}',{3},'{4}')",SqlText(cwv.WorkOrderNo),SqlText(cwv.LineCode),SqlText(cwv.ScaleNo),cwv.ScaleValue,SqlText(cwv.CheckTime));
                    sqlCmdList.Add(sbSQL.ToString());
                    // Clearing the builder keeps each list entry to one statement; without it,
                    // each entry would repeat all earlier inserts.
                    sbSQL.Clear();
                }
                dbHelper.DB db = new dbHelper.DB();
                db.ExecuteSqlTran(sqlCmdList);
            }
            catch
            {
                throw;
            }
        }
    }
}
