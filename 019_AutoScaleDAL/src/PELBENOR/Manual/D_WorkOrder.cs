/*
 * Reads work orders for a given scale and writes their batch progress and state back, keyed by
 * work order number. GetWorkOrder returns the formula lines of the first-sorted order with
 * OrderState 20 on that scale. GetWorkOrderSchedule summarises one order each for states 40 and 30
 * plus the first state-20 order. Each method builds its own helper and query text, quoting caller
 * strings through SqlText.
 */
namespace AutoScale.DAL.PELBENOR.Manual
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;
    using AutoScale.Model.PELBENOR.Manual;

    public class D_WorkOrder
    {
        /// <summary>
        /// Nulls become empty strings and single quotes are doubled before values go inside quoted
        /// literals.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        public DataSet GetWorkOrder(string ScaleNO)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select * from    ");
                strSql.AppendLine(" (select   ");
                // DENSE_RANK over ascending SortID gives rank 1 to every row of the lowest-SortID
                // order. The outer filter therefore keeps all formula lines of that order, or of
                // several orders if they share the SortID.
                strSql.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID]) AS DenseRank  ");
                strSql.AppendLine(" ,l.LineID as [LineNo]  ");
                strSql.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                strSql.AppendLine(" ,l.[WorkType1] as WorkType  ");
                strSql.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                strSql.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                // Batch rounds the planned count up, so 2.5 planned batches gives 3.
                strSql.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch ");
                // BatchDecimal comes from WorkType2, not from the planned count: NULL or 'F' gives
                // 0, anything else gives 0.5.
                strSql.AppendLine(" ,(case ISNULL(l.WorkType2,'F') when 'F' then 0 else 0.5 end) as BatchDecimal  ");
                // CurrentBatch is the next batch to weigh: CompleteBatchNum 2 gives 3, and 1.5
                // rounds up to 2 then gives 3.
                strSql.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0))+1 as int) as CurrentBatch  ");
                strSql.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                strSql.AppendLine(" ,l.[ProductNo] as HalfProductNo ");
                strSql.AppendLine(" ,r.[ScaleNo] as ScaleNo  ");
                strSql.AppendLine(" ,ISNULL(r.[ChannelNo],'') as ConduitNo  ");
                strSql.AppendLine(" ,r.[AreaNo]  ");
                strSql.AppendLine(" ,r.[PlcBucketNo]  ");
                strSql.AppendLine(" ,r.[MaterialNo] as MaterialNO  ");
                strSql.AppendLine(" ,m.PartName as MaterialName  ");
                strSql.AppendLine(" ,ISNULL(r.[WeighingWeight],0) as SetValue  ");
                strSql.AppendLine(" ,r.[Speed1]  ");
                strSql.AppendLine(" ,r.[Speed2]  ");
                strSql.AppendLine(" ,r.[DropDiff]  ");
                strSql.AppendLine(" ,ISNULL(r.[Tolerance],0) as Tolerance  ");
                strSql.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                strSql.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r  ");
                strSql.AppendLine(" on l.[WorkOrderNo]=r.[WorkOrderNo]  ");
                strSql.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                strSql.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                strSql.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                strSql.AppendLine(" on (l.ProductNo=p.PartNo and p.PartClass=1)  ");
                strSql.AppendLine(" left join [dbo].[t_BAS_Parts] m  ");
                strSql.AppendLine(" on (r.MaterialNo=m.PartNo and m.PartClass=5)  ");
                // The ScaleNo test in the WHERE keeps only formula lines assigned to this scale,
                // so orders with no such line do not appear at all.
                strSql.AppendLine(string.Format(" where l.OrderState=20 and (r.ScaleNo='{0}')) wo ", SqlText(ScaleNO)));
                strSql.AppendLine(" where DenseRank=1 ");

                dbHelper.DB db = new dbHelper.DB();
                return db.Query(strSql.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Stores the completed count for the batch just finished. With BatchDecimal 0 it is
        /// CurrentBatch itself; otherwise the last batch counts as a fraction, so CurrentBatch 3
        /// with BatchDecimal 0.5 stores 2.5. Returns true only when ExecuteNonQuery reports at
        /// least one row.
        /// </summary>
        public bool UpdateWorkOrderCompleteBatch(WorkOrderModel workOrderModel)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" update [dbo].[t_MFG_WorkOrder] ");
                strSql.AppendLine(string.Format("   set [CompleteBatchNum]={0} ", workOrderModel.BatchDecimal == 0 ? workOrderModel.CurrentBatch : (workOrderModel.CurrentBatch-1) + workOrderModel.BatchDecimal));
                strSql.AppendLine(string.Format("   where [WorkOrderNo]='{0}' ", SqlText(workOrderModel.WorkCommandNo)));

                dbHelper.DB db = new dbHelper.DB();
                int i = db.ExecuteNonQuery(strSql.ToString());
                if (i > 0) return true;
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes State unquoted as the new OrderState. Returns true when at least one row is
        /// reported changed, and false when no work order has that number.
        /// </summary>
        public bool UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" update [dbo].[t_MFG_WorkOrder] ");
                strSql.AppendLine(string.Format("   set [OrderState]={0} ", workOrderModel.State));
                strSql.AppendLine(string.Format("   where [WorkOrderNo]='{0}' ", SqlText(workOrderModel.WorkCommandNo)));

                dbHelper.DB db = new dbHelper.DB();
                int i = db.ExecuteNonQuery(strSql.ToString());
                if (i > 0) return true;
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns up to three rows for the scale, matched on Retain1: one for OrderState 40, one
        /// for OrderState 30 and, if any exists, the first state-20 order. All three parts share
        /// one column list so they can be stacked with UNION ALL, and isShow is always 1.
        /// </summary>
        public DataSet GetWorkOrderSchedule(string ScaleNO)
        {
            try{
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" with OrderState3 (DenseRank,[LineNo],WorkCommandNo,WorkType,ProductNo,ProductName,Batch,BatchDecimal,CurrentBatch,FormulaNo,MaterialNo,OrderState,isShow) as  ");
                strSql.AppendLine(" ( ");
                strSql.AppendLine(" select top 1 * from    ");
                strSql.AppendLine(" (select   ");
                // Descending SortID gives rank 1 to the highest-SortID state-40 order.
                strSql.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID] desc) AS DenseRank  ");
                strSql.AppendLine(" ,l.LineID as [LineNo]  ");
                strSql.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                strSql.AppendLine(" ,l.[WorkType1] as WorkType  ");
                strSql.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                strSql.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                strSql.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch  ");
                // Here BatchDecimal is the fractional part of ProductBatchNum, so 2.5 gives 0.5,
                // unlike GetWorkOrder, which derives it from WorkType2.
                strSql.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                // For state-40 and state-20 rows, CurrentBatch is the completed count rounded up,
                // so 2.5 gives 3. The state-30 part adds 1, so 2.5 gives 4.
                strSql.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0)) as int) as CurrentBatch ");
                strSql.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                strSql.AppendLine(" ,l.[ProductNo] as MaterialNo ");
                strSql.AppendLine(" ,l.OrderState ");
                strSql.AppendLine(" ,1 as isShow  ");
                strSql.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                strSql.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                strSql.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                strSql.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                strSql.AppendLine(" on l.ProductNo=p.PartNo  ");
                strSql.AppendLine(string.Format(" where l.OrderState=40 and l.[Retain1]='{0}') wo where DenseRank=1  ", SqlText(ScaleNO)));
                strSql.AppendLine(" union ALL ");
                // Placeholder row with WorkType 'X'; the top 1 below keeps it only when there is no
                // real row.
                strSql.AppendLine(" select 1,0,'','X','','',0,0,0,'','',40,1  ");
                strSql.AppendLine(" ), ");
                strSql.AppendLine(" OrderState2 (DenseRank,[LineNo],WorkCommandNo,WorkType,ProductNo,ProductName,Batch,BatchDecimal,CurrentBatch,FormulaNo,MaterialNo,OrderState,isShow) as  ");
                strSql.AppendLine(" ( ");
                strSql.AppendLine(" select top 1 * from    ");
                strSql.AppendLine(" (select   ");
                strSql.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID] desc) AS DenseRank  ");
                strSql.AppendLine(" ,l.LineID as [LineNo]  ");
                strSql.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                strSql.AppendLine(" ,l.[WorkType1] as WorkType  ");
                strSql.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                strSql.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                strSql.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch  ");
                strSql.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                strSql.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0))+1 as int) as CurrentBatch ");
                strSql.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                strSql.AppendLine(" ,l.[ProductNo] as MaterialNo ");
                strSql.AppendLine(" ,l.OrderState ");
                strSql.AppendLine(" ,1 as isShow  ");
                strSql.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                strSql.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                strSql.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                strSql.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                strSql.AppendLine(" on l.ProductNo=p.PartNo  ");
                strSql.AppendLine(string.Format(" where l.OrderState=30 and l.[Retain1]='{0}') wo where DenseRank=1  ", SqlText(ScaleNO)));
                strSql.AppendLine(" union ALL ");
                // Same placeholder as in the state-40 part, carrying OrderState 30.
                strSql.AppendLine(" select 1,0,'','X','','',0,0,0,'','',30,1   ");
                strSql.AppendLine(" ), ");
                strSql.AppendLine(" OrderState1 (DenseRank,[LineNo],WorkCommandNo,WorkType,ProductNo,ProductName,Batch,BatchDecimal,CurrentBatch,FormulaNo,MaterialNo,OrderState,isShow) as  ");
                strSql.AppendLine(" ( ");
                strSql.AppendLine(" select top 1 * from    ");
                strSql.AppendLine(" (select   ");
                // The state-20 part ranks by ascending SortID, keeps one row (the lowest) and has
                // no placeholder, so it adds no row when no such order exists.
                strSql.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID]) AS DenseRank  ");
                strSql.AppendLine(" ,l.LineID as [LineNo]  ");
                strSql.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                strSql.AppendLine(" ,l.[WorkType1] as WorkType  ");
                strSql.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                strSql.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                strSql.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch  ");
                strSql.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                strSql.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0)) as int) as CurrentBatch ");
                strSql.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                strSql.AppendLine(" ,l.[ProductNo] as MaterialNo  ");
                strSql.AppendLine(" ,l.OrderState ");
                strSql.AppendLine(" ,1 as isShow  ");
                strSql.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                strSql.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                strSql.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                strSql.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                strSql.AppendLine(" on l.ProductNo=p.PartNo  ");
                strSql.AppendLine(string.Format(" where l.OrderState=20 and l.[Retain1]='{0}') wo order by DenseRank  ", SqlText(ScaleNO)));
                strSql.AppendLine(" ), ");
                strSql.AppendLine(" OrderState as ");
                strSql.AppendLine(" ( ");
                // The CASE sort gives rows with an empty WorkCommandNo key 1, so they fall behind
                // any real order before top 1 is taken. The first two parts therefore yield
                // exactly one row each.
                strSql.AppendLine(" select * from (select top 1 * from OrderState3 order by case when WorkCommandNo='' then 1 else 0 end) s3 ");
                strSql.AppendLine(" union all ");
                strSql.AppendLine(" select * from (select top 1 * from OrderState2 order by case when WorkCommandNo='' then 1 else 0 end) s2 ");
                strSql.AppendLine(" union all ");
                strSql.AppendLine(" select * from OrderState1 ");
                strSql.AppendLine(" ) ");
                strSql.AppendLine(" select * from OrderState ");

                dbHelper.DB db = new dbHelper.DB();
                return db.Query(strSql.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
