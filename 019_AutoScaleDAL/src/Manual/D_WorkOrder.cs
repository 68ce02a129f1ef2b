/*
 * Reads and updates work order rows for a machine code by building SQL text and running it through
 * a new DB instance for each call. Common.Mtd.IntegratedDbMode picks the query shape: in
 * integrated mode every statement also filters on Common.Mtd.BU_Code and Common.Mtd.MachineID, and
 * parts are read from the LineInventory database. GetWorkOrder only returns orders in state 1, so
 * the state updates here decide which order it sees. Exceptions from building or running SQL are
 * rethrown to the caller.
 */
using System;
using System.Linq;
using System.Text;
using dbHelper;
using System.Data;

namespace AutoScale.DAL.Manual
{
    public class D_WorkOrder
    {
        /// <summary>
        /// Every string put inside a quoted SQL literal goes through here: it doubles each single
        /// quote so the value cannot end the literal early, e.g. O'Neil becomes O''Neil.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Returns the formula rows of the first pending order for the machine code. The rank is
        /// taken over SortID, then WorkOrderNo, so the lowest-sorted order gets rank 1, and all of
        /// its joined formula rows share that rank.
        /// </summary>
        public DataSet GetWorkOrder(string MachineCode)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // A machine code of exactly "0" allows up to 8 rows. Any other code returns at
                    // most one row, even if the chosen order has several formula rows.
                    sb.AppendLine(String.Format(" select top {0} * from    ", (MachineCode == "0" ? 8 : 1)));
                    sb.AppendLine(" (select    ");
                    sb.AppendLine(" DENSE_RANK() OVER (ORDER BY l.SortID,l.WorkOrderNo) AS DenseRank    ");
                    sb.AppendLine(" ,l.WorkOrderNo as WorkOrderNo    ");
                    sb.AppendLine(" ,l.ProductNo as ProductNo ");
                    sb.AppendLine(" ,l.MachineID as MachineID ");
                    sb.AppendLine(" ,l.[TargetBatchNum] as  Batch  ");
                    // CurrentBatch is the next batch to run. With TargetBatchNum 5 and
                    // FinishBatchNum 4 it is 5, so the order is kept by the Batch>=CurrentBatch
                    // filter. With FinishBatchNum 5 it is 6, and the order is dropped.
                    sb.AppendLine(" ,l.FinishBatchNum+1 as CurrentBatch  ");
                    sb.AppendLine(" ,l.OrderState as OrderState    ");
                    sb.AppendLine(" ,l.[IsJump] as IsJump    ");
                    sb.AppendLine(" ,l.SortID as Sort    ");
                    sb.AppendLine(" ,r.ChannelNo as ChannelNo    ");
                    sb.AppendLine(" ,r.ChannelType as ChannelType    ");
                    sb.AppendLine(" ,r.Section as Section    ");
                    sb.AppendLine(" ,r.FormulaType as FormulaType    ");
                    sb.AppendLine(" ,r.MaterialNo as MaterialNo    ");
                    sb.AppendLine(" ,rm.PartName as MaterialName");
                    sb.AppendLine(" ,r.MaterialWeight as SetValue  ");
                    sb.AppendLine(" ,r.[Tolerance] as Tolerance  ");
                    sb.AppendLine(" ,r.Speed2 ,r.Speed3 ,r.Inching ,r.DropDiff");
                    sb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l    ");
                    sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r    ");
                    sb.AppendLine(" on l.WorkOrderNo=r.WorkOrderNo    ");
                    sb.AppendLine(" left join [dbo].[t_BAS_Parts] rm    ");
                    // Both joins are left joins, so an order with no formula rows, or a formula
                    // with no part of class 5, still returns a row. The missing columns, such as
                    // MaterialName, are null.
                    sb.AppendLine(" on (r.MaterialNo=rm.PartNo and rm.PartClass=5)");
                    sb.AppendLine(" where l.OrderState=1 and l.MachineCode='" + SqlText(MachineCode) + "'   ");
                    sb.AppendLine(" ) wo ");
                    // The rank filter and the batch filter are applied outside the subquery, after
                    // ranking over all state-1 orders for this machine.
                    sb.AppendLine(" where DenseRank=1 ");
                    sb.AppendLine(" and Batch>=CurrentBatch ");
                }
                else
                {
                    sb.AppendLine(String.Format(" select top {0} * from    ", (MachineCode == "0" ? 8 : 1)));
                    sb.AppendLine(" (select    ");
                    sb.AppendLine(" DENSE_RANK() OVER (ORDER BY l.SortID,l.WorkOrderNo) AS DenseRank    ");
                    sb.AppendLine(" ,l.WorkOrderNo as WorkOrderNo    ");
                    sb.AppendLine(" ,l.ProductNo as ProductNo ");
                    sb.AppendLine(" ,l.MachineID as MachineID ");
                    sb.AppendLine(" ,l.[TargetBatchNum] as  Batch  ");
                    sb.AppendLine(" ,l.FinishBatchNum+1 as CurrentBatch  ");
                    sb.AppendLine(" ,l.OrderState as OrderState    ");
                    sb.AppendLine(" ,l.[IsJump] as IsJump    ");
                    sb.AppendLine(" ,l.SortID as Sort    ");
                    sb.AppendLine(" ,r.ChannelNo as ChannelNo    ");
                    sb.AppendLine(" ,r.ChannelType as ChannelType    ");
                    sb.AppendLine(" ,r.Section as Section    ");
                    sb.AppendLine(" ,r.FormulaType as FormulaType    ");
                    sb.AppendLine(" ,r.MaterialNo as MaterialNo    ");
                    sb.AppendLine(" ,rm.PartName as MaterialName");
                    sb.AppendLine(" ,r.MaterialWeight as SetValue  ");
                    sb.AppendLine(" ,r.[Tolerance] as Tolerance  ");
                    sb.AppendLine(" ,r.Speed2 ,r.Speed3 ,r.Inching ,r.DropDiff");
                    sb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l    ");
                    sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r    ");
                    sb.AppendLine(" on l.WorkOrderNo=r.WorkOrderNo ");
                    // In integrated mode a formula row must also match the order's BU_Code and
                    // MachineID. This keeps formulas of other units that share a WorkOrderNo out
                    // of the result.
                    sb.AppendLine(" and r.Corp=l.BU_Code and r.MachineID = l.MachineID ");
                    sb.AppendLine(" left join [LineInventory].[dbo].[t_BAS_Parts] rm ");
                    sb.AppendLine(" on (r.MaterialNo=rm.PartNo and rm.PartClass=5)");
                    sb.AppendLine(" where l.OrderState=1 and l.MachineCode='" + SqlText(MachineCode) + "'   ");
                    // MachineID is concatenated without quotes, so it is used as a numeric value.
                    sb.AppendLine(" and l.BU_Code='" + SqlText(Common.Mtd.BU_Code) + "' and l.MachineID=" + Common.Mtd.MachineID + " ");
                    sb.AppendLine(" ) wo ");
                    sb.AppendLine(" where DenseRank=1 ");
                    sb.AppendLine(" and Batch>=CurrentBatch ");
                }
                DB db = new DB();
                return db.Query(sb.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sets the order's state and returns true when at least one row changed. State 2 stamps
        /// StartTime. Any other state stamps FinishTime.
        /// </summary>
        public Boolean UpdateWorkOrderState(String strWorkOrderNo, int OrderState)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("   update [dbo].[t_MFG_WorkOrder] ");
                sb.AppendLine("   set [OrderState]=" + OrderState + " ");
                // For example, OrderState 2 adds ",StartTime=getdate()" and OrderState 3 adds
                // ",FinishTime=getdate()".
                sb.AppendLine("   ," + (OrderState == 2 ? "StartTime" : "FinishTime") + "=getdate()");
                sb.AppendLine("   where [WorkOrderNo]='" + SqlText(strWorkOrderNo) + "' ");
                if(Common.Mtd.IntegratedDbMode)
                sb.AppendLine(" and BU_Code='" + SqlText(Common.Mtd.BU_Code) + "' and MachineID=" + Common.Mtd.MachineID);

                DB db = new DB();
                int result = db.ExecuteNonQuery(sb.ToString());
                // The state is forwarded to the MES only for states 2 and 3, a non-empty order
                // number and Common.Mtd.MESExist. This runs after the local update whether or not
                // any row was affected, and an exception from it reaches the caller.
                if (!String.IsNullOrEmpty(strWorkOrderNo) && (OrderState == 3 || OrderState == 2) && Common.Mtd.MESExist)
                    new AutoScale.DAL.Forms.D_WorkOrder().UpdateWorkOrderStateToMES(strWorkOrderNo, OrderState);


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

        //启动时判断计量机状态
        public Boolean UpdateWorkOrderState(String MachineCode)
        {
            try
            {
                // Moves every order of this machine code from state 2 back to state 1. That makes
                // them visible again to GetWorkOrder, which reads only state 1.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("   update [dbo].[t_MFG_WorkOrder] ");
                sb.AppendLine("   set [OrderState]=1 ");
                sb.AppendLine("  where OrderState = 2 and  [MachineCode]='" + SqlText(MachineCode) + "' ");
                if(Common.Mtd.IntegratedDbMode)
                sb.AppendLine(" and BU_Code='" + SqlText(Common.Mtd.BU_Code) + "' and MachineID=" + Common.Mtd.MachineID);

                DB db = new DB();
                int result = db.ExecuteNonQuery(sb.ToString());

                // Returns true only when at least one order was reset, so false simply means no
                // order was in state 2.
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
    }
}
