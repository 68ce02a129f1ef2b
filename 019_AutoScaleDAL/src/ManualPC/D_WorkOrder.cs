/*
 * Builds T-SQL text for reading and updating work orders and runs each statement through a new
 * dbHelper DB instance per call. GetWorkOrder returns the material rows of the first-ranked active
 * order for a machine. The two UpdateWorkOrderState overloads change one order's state and stamp a
 * time, or put every order in state 2 back to state 1. GetWorkOrderSchedule returns the leading
 * orders in states 40, 30 and 20 for one scale. The shared Common.Mtd.IntegratedDbMode flag
 * decides whether queries also filter and join on Common.Mtd.BU_Code and Common.Mtd.MachineID.
 */
using System;
using dbHelper;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using AutoScale.Model.ManualPC;

namespace AutoScale.DAL.ManualPC
{
    public class D_WorkOrder
    {
        /// <summary>
        /// 获取机台工单计划
        /// </summary>
        /// <returns></returns>
        public DataSet GetWorkOrder(string MachineCode)
        {
            try
            {
                StringBuilder stb = new StringBuilder();


                // Both branches return the same columns. The integrated branch also matches
                // formula rows on Corp and MachineID, reads parts from the LineInventory database,
                // and limits orders to the current BU_Code and MachineID.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    stb.AppendLine(" select* from    ");
                    stb.AppendLine(" (select    ");
                    // Every formula row of one order shares that order's rank. Example: order A
                    // (SortID 1) has three materials and order B (SortID 2) has two, so A's three
                    // rows get rank 1 and B's rows get rank 2.
                    stb.AppendLine(" DENSE_RANK() OVER (ORDER BY l.SortID,l.WorkOrderNo) AS DenseRank    ");
                    stb.AppendLine(" ,l.WorkOrderNo as WorkOrderNo    ");
                    stb.AppendLine(" ,l.ProductNo as FormulaNo   ");
                    stb.AppendLine(" ,isnull(rf.FormulaName,'') as FormulaName   ");
                    stb.AppendLine(" ,l.[TargetBatchNum] as  Batch  ");
                    // CurrentBatch is the batch about to run. Example: FinishBatchNum 2 gives
                    // CurrentBatch 3.
                    stb.AppendLine(" ,l.FinishBatchNum+1 as CurrentBatch  ");
                    stb.AppendLine(" ,l.OrderState as OrderState    ");
                    stb.AppendLine(" ,l.[IsJump] as IsJump    ");
                    stb.AppendLine(" ,l.SortID as Sort    ");
                    stb.AppendLine(" ,r.ChannelNo as BucketNO    ");
                    stb.AppendLine(" ,r.MaterialNo as MaterialNo ");
                    stb.AppendLine(" ,rm.PartName as MaterialName ");
                    stb.AppendLine(" ,r.MaterialWeight as SetValue    ");
                    stb.AppendLine(" ,ISNULL(r.Tolerance,0) as Tolerance   ");
                    stb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l    ");
                    // Left joins keep an order that has no formula rows as a single row with null
                    // material columns. Tolerance still comes back as 0 through ISNULL.
                    stb.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r    ");
                    stb.AppendLine(" on l.WorkOrderNo=r.WorkOrderNo ");
                    stb.AppendLine(" left join [dbo].[t_BAS_Parts] rm ");
                    // Only parts with PartClass 5 supply a MaterialName; any other match leaves it
                    // null.
                    stb.AppendLine(" on (r.MaterialNo=rm.PartNo and rm.PartClass=5) ");
                    stb.AppendLine(" left join [dbo].[t_MFG_Formula] rf ");
                    stb.AppendLine(" on l.FormulaGUID=rf.[GUID] ");
                    // A MachineCode of "0" is replaced by Common.Mtd.MachineID. The value is
                    // passed through SqlText before it is placed inside the quotes.
                    stb.AppendLine(string.Format(" where l.OrderState=1 and (l.MachineCode='{0}')    ", SqlText(MachineCode == "0" ? Common.Mtd.MachineID : MachineCode)));
                    stb.AppendLine(" ) wo");
                    // The batch filter runs after ranking. If the rank-1 order has TargetBatchNum
                    // 5 and FinishBatchNum 5, then CurrentBatch is 6, so the query returns no rows
                    // instead of moving on to the next order.
                    stb.AppendLine(" where DenseRank=1   ");
                    stb.AppendLine(" and Batch>=CurrentBatch  ");
                }
                else
                {
                    stb.AppendLine(" select* from    ");
                    stb.AppendLine(" (select    ");
                    stb.AppendLine(" DENSE_RANK() OVER (ORDER BY l.SortID,l.WorkOrderNo) AS DenseRank    ");
                    stb.AppendLine(" ,l.WorkOrderNo as WorkOrderNo    ");
                    stb.AppendLine(" ,l.ProductNo as FormulaNo   ");
                    stb.AppendLine(" ,isnull(rf.FormulaName,'') as FormulaName   ");
                    stb.AppendLine(" ,l.[TargetBatchNum] as  Batch  ");
                    stb.AppendLine(" ,l.FinishBatchNum+1 as CurrentBatch  ");
                    stb.AppendLine(" ,l.OrderState as OrderState    ");
                    stb.AppendLine(" ,l.[IsJump] as IsJump    ");
                    stb.AppendLine(" ,l.SortID as Sort    ");
                    stb.AppendLine(" ,r.ChannelNo as BucketNO    ");
                    stb.AppendLine(" ,r.MaterialNo as MaterialNo ");
                    stb.AppendLine(" ,rm.PartName as MaterialName ");
                    stb.AppendLine(" ,r.MaterialWeight as SetValue    ");
                    stb.AppendLine(" ,ISNULL(r.Tolerance,0) as Tolerance   ");
                    stb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l    ");
                    stb.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r    ");
                    stb.AppendLine(" on l.WorkOrderNo=r.WorkOrderNo ");
                    // In integrated mode, formula rows must also belong to the same BU_Code and
                    // MachineID as the order, so orders with the same number in other units are
                    // not mixed in.
                    stb.AppendLine(" and r.Corp=l.BU_Code and r.MachineID = l.MachineID ");
                    stb.AppendLine(" left join [LineInventory].[dbo].[t_BAS_Parts] rm ");
                    stb.AppendLine(" on (r.MaterialNo=rm.PartNo and rm.PartClass=5) ");
                    stb.AppendLine(" left join [dbo].[t_MFG_Formula] rf ");
                    stb.AppendLine(" on l.FormulaGUID=rf.[GUID] ");
                    stb.AppendLine(string.Format(" where l.OrderState=1 and (l.MachineCode='{0}')    ", SqlText(MachineCode == "0" ? Common.Mtd.MachineID : MachineCode)));
                    // MachineID is inserted without quotes, so it is used as a numeric value here,
                    // as it is in the update statements.
                    stb.AppendLine(string.Format(" and l.BU_Code='{0}' and l.MachineID={1} ", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    stb.AppendLine(" ) wo");
                    stb.AppendLine(" where DenseRank=1   ");
                    stb.AppendLine(" and Batch>=CurrentBatch  ");
                }
                DB DB = new DB();
                return DB.Query(stb.ToString());


            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool UpdateWorkOrderCompleteBatch(WorkOrderModel workOrderModel)
        {
            try
            {
                StringBuilder stb = new StringBuilder();

                DB DB = new DB();
                int result = DB.ExecuteNonQuery(stb.ToString());
                if (result > 0) return true;
                return false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 修改工单状态
        /// </summary>
        /// <returns></returns>
        public bool UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            try
            {
                StringBuilder stb = new StringBuilder();
                stb.AppendLine(" update [dbo].[t_MFG_WorkOrder] ");
                stb.AppendLine(string.Format("   set [OrderState]={0} ", workOrderModel.State));
                // StartTime is stamped only when the new state is 2 and CurrentBatch is 1. Every
                // other case stamps FinishTime. Example: State 2 with CurrentBatch 3 updates
                // FinishTime.
                stb.AppendLine(string.Format("   ,{0}=getdate()", workOrderModel.State == 2 && workOrderModel.CurrentBatch == 1 ? "StartTime" : "FinishTime"));
                stb.AppendLine($"   where [WorkOrderNo]='{SqlText(workOrderModel.WorkOrderNo)}' ");
                // The extra condition continues the WHERE clause with AND, so in integrated mode
                // only this unit's and this machine's order changes.
                if (Common.Mtd.IntegratedDbMode)
                    stb.AppendLine($" and BU_Code='{Common.Mtd.BU_Code}' and MachineID={Common.Mtd.MachineID}");

                DB DB = new DB();
                int result = DB.ExecuteNonQuery(stb.ToString());
                // Returns true when at least one row was updated. Returns false when no order
                // matched the number (and, in integrated mode, the unit filter).
                if (result > 0) return true;
                return false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 重置启动中工单状态
        /// </summary>
        /// <returns></returns>
        public bool UpdateWorkOrderState()
        {
            try
            {
                StringBuilder stb = new StringBuilder();
                // Resets every order currently in state 2 back to state 1. Orders in any other
                // state are left unchanged.
                stb.AppendLine(" update [dbo].[t_MFG_WorkOrder]  set [OrderState]=1 where [OrderState]=2  ");
                if (Common.Mtd.IntegratedDbMode)
                    stb.AppendLine($" and BU_Code='{Common.Mtd.BU_Code}' and MachineID={Common.Mtd.MachineID}");


                DB DB = new DB();
                int result = DB.ExecuteNonQuery(stb.ToString());
                // Returns false when no order was in state 2, so false here does not mean an error
                // happened.
                if (result > 0) return true;
                return false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获取秤台工单排名
        /// </summary>
        /// <returns></returns>
        public DataSet GetWorkOrderSchedule(string ScaleNO)
        {
            try
            {
                StringBuilder stb = new StringBuilder();

                // Each state CTE lists its columns explicitly. Any change to the inner SELECT or
                // to the placeholder row must keep all 13 columns in this order.
                stb.AppendLine(" with OrderState3 (DenseRank,[LineNo],WorkCommandNo,WorkType,ProductNo,ProductName,Batch,BatchDecimal,CurrentBatch,FormulaNo,MaterialNo,OrderState,isShow) as  ");
                stb.AppendLine(" ( ");
                stb.AppendLine(" select top 1 * from    ");
                stb.AppendLine(" (select   ");
                // For states 40 and 30, descending SortID makes the highest SortID rank 1.
                stb.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID] desc) AS DenseRank  ");
                stb.AppendLine(" ,l.LineID as [LineNo]  ");
                stb.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                stb.AppendLine(" ,l.[WorkType1] as WorkType  ");
                stb.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                stb.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                // Example: ProductBatchNum 3.4 gives Batch 4 and BatchDecimal 0.4, and a null
                // value gives 0 for both.
                stb.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch  ");
                stb.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                stb.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0)) as int) as CurrentBatch ");
                stb.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                stb.AppendLine(" ,l.[ProductNo] as MaterialNo ");
                stb.AppendLine(" ,l.OrderState ");
                stb.AppendLine(" ,1 as isShow  ");
                stb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                stb.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                stb.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                stb.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                stb.AppendLine(" on l.ProductNo=p.PartNo  ");
                // TOP 1 binds only to this first SELECT, so the CTE can hold one real order row
                // plus the placeholder row added by the UNION ALL below.
                stb.AppendLine(" where l.OrderState=40 and l.[Retain1]='" + SqlText(ScaleNO) + "') wo where DenseRank=1  ");
                stb.AppendLine(" union ALL ");
                // The placeholder row has an empty WorkCommandNo, WorkType 'X' and this CTE's
                // state. It ensures state 40 still yields a row when the scale has no such order.
                stb.AppendLine(" select 1,0,'','X','','',0,0,0,'','',40,1  ");
                stb.AppendLine(" ), ");
                stb.AppendLine(" OrderState2 (DenseRank,[LineNo],WorkCommandNo,WorkType,ProductNo,ProductName,Batch,BatchDecimal,CurrentBatch,FormulaNo,MaterialNo,OrderState,isShow) as  ");
                stb.AppendLine(" ( ");
                stb.AppendLine(" select top 1 * from    ");
                stb.AppendLine(" (select   ");
                stb.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID] desc) AS DenseRank  ");
                stb.AppendLine(" ,l.LineID as [LineNo]  ");
                stb.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                stb.AppendLine(" ,l.[WorkType1] as WorkType  ");
                stb.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                stb.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                stb.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch  ");
                stb.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                // Only the state-30 CTE adds 1 to the completed batches. Example: CompleteBatchNum
                // 2 shows CurrentBatch 3 here, but 2 in the state-40 and state-20 rows.
                stb.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0))+1 as int) as CurrentBatch ");
                stb.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                stb.AppendLine(" ,l.[ProductNo] as MaterialNo ");
                stb.AppendLine(" ,l.OrderState ");
                stb.AppendLine(" ,1 as isShow  ");
                stb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                stb.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                stb.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                stb.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                stb.AppendLine(" on l.ProductNo=p.PartNo  ");
                stb.AppendLine(" where l.OrderState=30 and l.[Retain1]='" + SqlText(ScaleNO) + "') wo where DenseRank=1  ");
                stb.AppendLine(" union ALL ");
                stb.AppendLine(" select 1,0,'','X','','',0,0,0,'','',30,1   ");
                stb.AppendLine(" ), ");
                stb.AppendLine(" OrderState1 (DenseRank,[LineNo],WorkCommandNo,WorkType,ProductNo,ProductName,Batch,BatchDecimal,CurrentBatch,FormulaNo,MaterialNo,OrderState,isShow) as  ");
                stb.AppendLine(" ( ");
                stb.AppendLine(" select top 1 * from    ");
                stb.AppendLine(" (select   ");
                // State 20 ranks by ascending SortID, so the lowest SortID comes first. This is
                // the opposite of the other two states.
                stb.AppendLine(" DENSE_RANK() OVER (ORDER BY l.[SortID]) AS DenseRank  ");
                stb.AppendLine(" ,l.LineID as [LineNo]  ");
                stb.AppendLine(" ,l.[WorkOrderNo] as WorkCommandNo  ");
                stb.AppendLine(" ,l.[WorkType1] as WorkType  ");
                stb.AppendLine(" ,l.[ProductNo] as ProductNo  ");
                stb.AppendLine(" ,p.PartName+ISNULL(l.[Retain4],'') as ProductName  ");
                stb.AppendLine(" ,cast(CEILING(ISNULL(l.[ProductBatchNum],0)) as int) as Batch  ");
                stb.AppendLine(" ,ISNULL(l.[ProductBatchNum],0)-floor(ISNULL(l.[ProductBatchNum],0)) as BatchDecimal  ");
                stb.AppendLine(" ,cast(CEILING(ISNULL(l.[CompleteBatchNum],0)) as int) as CurrentBatch ");
                stb.AppendLine(" ,f.FormulaCode as FormulaNo  ");
                stb.AppendLine(" ,l.[ProductNo] as MaterialNo  ");
                stb.AppendLine(" ,l.OrderState ");
                stb.AppendLine(" ,1 as isShow  ");
                stb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                stb.AppendLine(" left join [dbo].[t_MFG_FormulaHistory] f  ");
                stb.AppendLine(" on l.FormulaGUID=f.[GUID]  ");
                stb.AppendLine(" left join [dbo].[t_BAS_Parts] p  ");
                stb.AppendLine(" on l.ProductNo=p.PartNo  ");
                // TOP 1 with ORDER BY DenseRank keeps one lowest-SortID order. This CTE has no
                // placeholder, so it returns nothing when the scale has no state-20 order.
                stb.AppendLine(" where l.OrderState=20 and l.[Retain1]='" + SqlText(ScaleNO) + "') wo order by DenseRank  ");
                stb.AppendLine(" ), ");
                stb.AppendLine(" OrderState as ");
                stb.AppendLine(" ( ");
                // Sorting empty WorkCommandNo last makes TOP 1 prefer the real order over the
                // placeholder. Each of states 40 and 30 therefore contributes exactly one row.
                stb.AppendLine(" select * from (select top 1 * from OrderState3 order by case when WorkCommandNo='' then 1 else 0 end) s3 ");
                stb.AppendLine(" union all ");
                stb.AppendLine(" select * from (select top 1 * from OrderState2 order by case when WorkCommandNo='' then 1 else 0 end) s2 ");
                stb.AppendLine(" union all ");
                // The final result has two rows, or three when a state-20 order exists.
                stb.AppendLine(" select * from OrderState1 ");
                stb.AppendLine(" ) ");
                stb.AppendLine(" select * from OrderState ");

                DB DB = new DB();
                return DB.Query(stb.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. Example: A'B
        /// becomes A''B, and null is returned as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
