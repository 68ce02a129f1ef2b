/*
 * Builds SQL text for work-order queues, formula step parameters, order reordering, target batch
 * counts, bucket lookups, alarm logging and table reloads, and runs each statement through a new
 * DB object. Most queries branch on Common.Mtd.IntegratedDbMode and, when it is on, add BU_Code or
 * Corp and MachineID filters from Common.Mtd. The queue queries share one pattern: orders in
 * OrderState 3 whose StartTime falls on today form the head, and orders in states 1 and 2 follow,
 * with state 2 ahead of 1. Updates that touch two rows per item are collected in a list and passed
 * together to ExecuteSqlTran.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using dbHelper;
using AutoScale.Model;
using AutoScale.Model.BELLATIA;
using Common;

namespace AutoScale.DAL.BELLATIA
{
    public class D_MainForm
    {
        /// <summary>
        /// Doubles every single quote in the value's text and passes null through as null.
        /// </summary>
        private static string Esc(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
        public DataTable GetMenuLevel()
        {
            try
            {
                DB obj = new DB();
                // No corp or machine filter is applied, so every menu level row is returned in
                // both modes.
                return obj.ExecuteDataTable("select id,MenuName,LevelID from t_SYS_MenuLevel");
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetWorkOrderList()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The head takes today's two highest SortID finished orders and re-sorts them
                // ascending; style 120 makes the first 10 characters yyyy-mm-dd, so the comparison
                // matches dates only. Example: finished SortIDs 5, 7 and 9 today give rows 7 then
                // 9. Up to six pending orders follow. Because union takes its column names from
                // the first select, pending rows show TargetBatchNum under the BatchNum column.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine("select * from (select top 2 * from (select top 2 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum from t_MFG_WorkOrder ");
                    strSql.AppendLine(" where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3 order by SortID desc) tb order by SortID) tt ");
                    strSql.AppendLine(" union all ");
                    strSql.AppendLine("select * from (select top 6 WorkOrderNo,OrderState,SortID,TargetBatchNum from t_MFG_WorkOrder where OrderState in (1,2) order by OrderState desc,SortID) tb2");
                }
                else
                {
                    strSql.AppendLine("select * from (select top 2 * from (select top 2 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum from t_MFG_WorkOrder ");
                    strSql.AppendLine("  where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3");
                    strSql.AppendLine(string.Format(" and BU_Code='{0}' and MachineID={1} order by SortID desc) tb order by SortID) tt ", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    strSql.AppendLine(" union all ");
                    strSql.AppendLine(" select * from (select top 6 WorkOrderNo,OrderState,SortID,TargetBatchNum from t_MFG_WorkOrder where OrderState in (1,2)");
                    strSql.AppendLine(string.Format(" and BU_Code='{0}' and MachineID={1} order by OrderState desc,SortID) tb2", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                DB obj = new DB();
                return obj.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// FinishRows caps the finished-today head and AllRows the pending tail; both are formatted
        /// straight into the top clauses.
        /// </summary>
        public DataTable GetWorkOrderList(int FinishRows, int AllRows)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // This branch also returns FormulaName while the integrated one does not, so the
                // two modes give tables with different columns.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(string.Format("select * from (select top {0} * from (select top {1} WorkOrderNo,t2.FormulaCode,OrderState,SortID,FinishBatchNum BatchNum,t2.FormulaName from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID] ", FinishRows, FinishRows));
                    strSql.AppendLine(" where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3 order by SortID desc) tb order by SortID) tt ");
                    strSql.AppendLine(" union all ");
                    strSql.AppendLine(string.Format("select * from (select top {0} WorkOrderNo,t2.FormulaCode,OrderState,SortID,TargetBatchNum,t2.FormulaName from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID] where OrderState in (1,2) order by OrderState desc,SortID) tb2", AllRows));
                }
                else
                {
                    // Same query shape as the plain branch, with the BU_Code and MachineID filters
                    // applied to the work order table t1 in both halves.
                    strSql.AppendLine(string.Format(" select * from (select top {0} * from (", FinishRows));
                    strSql.AppendLine(string.Format("select top {0} WorkOrderNo,t2.FormulaCode,OrderState,SortID,FinishBatchNum BatchNum  ", FinishRows));
                    strSql.AppendLine(" from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID]");
                    strSql.AppendLine(" where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3");
                    strSql.AppendLine(string.Format(" and t1.BU_Code='{0}' and t1.MachineID={1} order by SortID desc) tb order by SortID) tt ", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    strSql.AppendLine(" union all ");
                    strSql.AppendLine(string.Format("select * from (select top {0} WorkOrderNo,t2.FormulaCode,OrderState,SortID,TargetBatchNum  ", AllRows));
                    strSql.AppendLine(" from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID]");
                    strSql.AppendLine(string.Format(" where OrderState in (1,2) and t1.BU_Code='{0}' and t1.MachineID={1} order by OrderState desc,SortID) tb2", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                DB obj = new DB();
                return obj.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetWorkOrderListNew()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Gives each order an OrderWeight, the sum of its formula step MaterialWeight
                // times TargetBatchNum, and a FinishWeight, the sum of its valid weighing records
                // (IsValid=1), with no records counting as 0. Example: step weights 10 and 15 with
                // TargetBatchNum 4 give OrderWeight 100; valid weighings 20 and 25 give
                // FinishWeight 45.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine("select tb.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo,OrderWeight,cast(SUM(ISNULL(WeighingValue,0)) as float) FinishWeight from (");
					strSql.AppendLine("select tt.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo,SUM(tf.MaterialWeight)*tt.TargetBatchNum OrderWeight from ");
					strSql.AppendLine("(select top 2 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum,TargetBatchNum,ProductNo from t_MFG_WorkOrder  ");
					strSql.AppendLine("where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3 order by SortID desc )tt");
					strSql.AppendLine("left join t_MFG_WorkOrderFormula tf on tf.WorkOrderNo=tt.WorkOrderNo  group by tt.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo");
                    strSql.AppendLine("union all ");
                    strSql.AppendLine("select tw.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo,SUM(tf.MaterialWeight)*tw.TargetBatchNum OrderWeight from ");
                    strSql.AppendLine("(");
                    // Up to 1000 pending orders are taken; the final order by OrderState desc then
                    // puts today's finished orders first, then state 2, then state 1, each by
                    // SortID.
                    strSql.AppendLine("select top 1000 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum,TargetBatchNum,ProductNo from t_MFG_WorkOrder");
                    strSql.AppendLine("where OrderState in (1,2) order by OrderState desc,SortID");
                    strSql.AppendLine(") tw ");
					strSql.AppendLine("left join t_MFG_WorkOrderFormula tf on tf.WorkOrderNo=tw.WorkOrderNo  group by tw.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo");
                    strSql.AppendLine(" ) tb left join t_MFG_WeighingRecord tb2 on tb.WorkOrderNo=tb2.WorkOrderNo and tb2.IsValid=1");
                    strSql.AppendLine("group by tb.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo,OrderWeight order by OrderState desc,SortID");
                }
                else
                {
                    // The integrated branch returns only work order columns, without OrderWeight
                    // or FinishWeight, and keeps the two-row finished head in ascending SortID.
                    strSql.AppendLine("select * from (select top 2 * from (select top 2 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum,TargetBatchNum,ProductNo from t_MFG_WorkOrder ");
                    strSql.AppendLine(" where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3");
                    strSql.AppendLine(string.Format(" and BU_Code='{0}' and MachineID={1} order by SortID desc) tb order by SortID) tt ", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    strSql.AppendLine(" union all ");
                    strSql.AppendLine(" select * from (select top 1000 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum,TargetBatchNum,ProductNo from t_MFG_WorkOrder where OrderState in (1,2)");
                    strSql.AppendLine(string.Format(" and BU_Code='{0}' and MachineID={1} order by OrderState desc,SortID) tb2",  Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                DB obj = new DB();
                return obj.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkingParameter(string WorkOrderNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Returns one row per formula step of the order, with part name and the order's
                // FormulaGUID, in WeighingSequenceNo order; the left joins keep steps with no
                // matching part or order, leaving those columns null. No corp or machine filter
                // applies here.
                sbSql.AppendLine("select t1.id,t3.FormulaGUID,t1.WorkOrderNo,ScaleNo,StepNo,MaterialNo,PartName,MaterialWeight,Speed1,DropDiff,Tolerance,Inch from t_MFG_WorkOrderFormula t1 ");
                sbSql.AppendLine("left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                sbSql.AppendLine("left join t_MFG_WorkOrder t3 on t1.WorkOrderNo=t3.WorkOrderNo ");
                sbSql.AppendFormat("where t1.WorkOrderNo='{0}' order by WeighingSequenceNo", Esc(WorkOrderNo));
                DB obj = new DB();
                return obj.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public void UpdateWorkingParameter(List<FormulaEntryModel> lt)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                List<string> lsSql = new List<string>();
                // Each entry queues two updates: the work order step found by id, and the master
                // formula entry found by MFormulaGUID, StepNo and MaterialNo, so both hold the
                // same Speed1, DropDiff, Tolerance and Inch. Placeholders follow argument order,
                // which is why Inch is {4} in the first and {6} in the second.
                foreach (FormulaEntryModel fem in lt)
                {
                    sbSql.AppendFormat(
                        "update t_MFG_WorkOrderFormula set Speed1={0},DropDiff={1},Tolerance={2},Inch={4},UpdateTime=getdate() where id={3}",
                        fem.Speed1, fem.DropDiff, fem.Tolerance, fem.id, fem.Inch);
                    lsSql.Add(sbSql.ToString());
                    // Clearing after each Add keeps one statement in the builder; without it every
                    // later list entry would repeat all the earlier statements.
                    sbSql.Clear();
                    sbSql.AppendFormat(
                      "update t_MFG_FormulaEntry set Speed1={0},DropDiff={1},Tolerance={2},Inch={6},UpdateTime=getdate() where MFormulaGUID='{3}' and StepNo={4} and MaterialNo='{5}'",
                      fem.Speed1, fem.DropDiff, fem.Tolerance, Esc(fem.MFormulaGUID), fem.StepNo, Esc(fem.MaterialNo), fem.Inch);
                    lsSql.Add(sbSql.ToString());
                    sbSql.Clear();
                }
                DB obj = new DB();
                obj.ExecuteSqlTran(lsSql);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetNextWorkOrder()
        {
            try
            {
                string strSql;
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // The next order is the state 1 order with the lowest SortID; the table is
                    // empty when none is waiting.
                    strSql = "select top 1 WorkOrderNo,SortID from t_MFG_WorkOrder where OrderState=1 order by SortID";
                }
                else
                {
                    strSql = string.Format("select top 1 WorkOrderNo,SortID from t_MFG_WorkOrder where OrderState=1 and BU_Code='{0}' and MachineID={1} order by SortID", Common.Mtd.BU_Code, Common.Mtd.MachineID);
                }
                DB obj = new DB();
                return obj.ExecuteDataTable(strSql);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 调整查单
        /// </summary>
        /// <param name="wo1">要被调整的查单号</param>
        /// <param name="wo2">被跳的查单号</param>
        /// <param name="sid2">被跳查单的顺序号</param>
        public void UpdateSortIDForChaDan(string wo1, string wo2, int sid2)
        {
            try
            {
                DB obj = new DB();
                // wo1's current SortID is read first because the second update gives it to wo2.
                // Example: wo1 at 8 and sid2 = 3 leave wo1 at 3 with IsJump=1 and wo2 at 8. sid2
                // comes from the caller and is not re-read.
                int sid1 = int.Parse(obj.ExecuteScalar("select SortID from t_MFG_WorkOrder where WorkOrderNo='" + Esc(wo1) + "'").ToString());
                StringBuilder strSql = new StringBuilder();
                List<string> lsSql = new List<string>();
                strSql.AppendFormat("update t_MFG_WorkOrder set SortID={0},IsJump=1,UpdateTime=getdate() where WorkOrderNo='{1}'", sid2, Esc(wo1));
                lsSql.Add(strSql.ToString());
                strSql.Clear();
                strSql.AppendFormat("update t_MFG_WorkOrder set SortID={0},UpdateTime=getdate() where WorkOrderNo='{1}'", sid1, Esc(wo2));
                lsSql.Add(strSql.ToString());
                strSql.Clear();
                obj.ExecuteSqlTran(lsSql);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 从监控/监视界面修改目标查单批次数
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="BatchNum"></param>
        public void UpdateTargetBatchNum(string WorkOrderNo, string BatchNum)
        {
            try
            {
                DB obj = new DB();
                // Parsing and re-printing with the invariant culture puts a dot decimal point and
                // no group separators into the SQL, e.g. "1,000.50" becomes 1000.50; text that is
                // not a number throws FormatException before any update runs.
                string batch = decimal.Parse(BatchNum, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                obj.ExecuteNonQuery("update t_MFG_WorkOrder set TargetBatchNum=" + batch + ",UpdateTime=getdate() where WorkOrderNo='" + Esc(WorkOrderNo) + "'");
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 手动与半自动模式下取料斗
        /// </summary>
        /// <param name="ChannelType">通道类型</param>
        /// <param name="ChannelNo">通道号</param>
        /// <returns></returns>
        public DataTable GetBucketNoForManualMode(int ChannelType, int ChannelNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();                
                // A channel with no bucket gives AreaNo -1 and PlcBucketNo 0, and any found area
                // is shifted down by one, e.g. area 3 becomes 2.
                strSql.AppendLine(" select ISNULL(AreaNo,0)-1 AreaNo,ISNULL(PlcBucketNo,0) PlcBucketNo from t_BAS_MachineChannels t1 left join t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                strSql.AppendFormat(" where MachineID='{0}' and ChannelType={1} and ChannelNo={2}",Common.Mtd.MachineID, ChannelType, ChannelNo);
                  // The Corp filter starts with a space because the where clause before it is
                  // appended with no trailing newline.
                  if (Common.Mtd.IntegratedDbMode) strSql.AppendLine(string.Format(" and t1.Corp='{0}'", Common.Mtd.BU_Code));
                DB obj = new DB();
                return obj.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }        
        public void AddAlarmMsg(AlarmModel am)
        {
            try
            {                
                DB obj = new DB();
                StringBuilder strSql = new StringBuilder();
                
                // In plain mode the alarm goes to the local t_SYS_AlarmLog and, when
                // Common.Mtd.MESExist is set, to the four-part named t_SYS_ZAlarmLog as a second
                // statement without WorkOrderNo and Batch. In integrated mode only
                // [PMS].[dbo].[t_SYS_ZAlarmLog] is written, with Corp added. am.Batch is put into
                // the SQL without quotes.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    strSql.AppendFormat("insert into t_SYS_AlarmLog(AlarmGroup,AlarmCode,AlarmMsg,MachineID,AlarmTime,Notes,WorkOrderNo,Batch) values('{0}','{1}','{2}',{3},getdate(),'{4}','{5}',{6})",
                    Esc(am.AlarmGroup), Esc(am.AlarmCode), Esc(am.AlarmCode), Common.Mtd.MachineID, Esc(am.AlarmNote), Esc(am.WorkOrderNo), am.Batch);
                    obj.ExecuteNonQuery(strSql.ToString());
                    if (Common.Mtd.MESExist)
                    {
                        strSql.Clear();
                        strSql.AppendFormat("insert into MES.PY_SFIS.dbo.t_SYS_ZAlarmLog (AlarmGroup,AlarmCode,AlarmMsg,MachineID,AlarmTime,Notes) values('{0}','{1}','{2}',{3},getdate(),'{4}')",
                            Esc(am.AlarmGroup), Esc(am.AlarmCode), Esc(am.AlarmCode), Common.Mtd.MachineID, Esc(am.AlarmNote));
                        obj.ExecuteNonQuery(strSql.ToString());
                    }
                }
                else
                {
                    strSql.AppendFormat("insert into [PMS].[dbo].[t_SYS_ZAlarmLog](AlarmGroup,AlarmCode,AlarmMsg,MachineID,AlarmTime,Notes,WorkOrderNo,Batch,Corp) values('{0}','{1}','{2}',{3},getdate(),'{4}','{5}',{6},'{7}')",
                        Esc(am.AlarmGroup), Esc(am.AlarmCode), Esc(am.AlarmCode), Common.Mtd.MachineID, Esc(am.AlarmNote), Esc(am.WorkOrderNo), am.Batch,Common.Mtd.BU_Code);
                    obj.ExecuteNonQuery(strSql.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
        public void SaveDataTableToDB(string TableName, DataTable dt)
        {
            try
            {
                DB obj = new DB();
                StringBuilder strSql = new StringBuilder();
                // TableName is put into the SQL as given. After the table is emptied, the select
                // with where 1=0 matches no rows but still carries the table's columns, and it is
                // passed with dt to DB.SaveDataTableToDB.
                strSql.AppendFormat("truncate table {0}", TableName);
                obj.ExecuteNonQuery(strSql.ToString());
                DB db = new DB();
                db.SaveDataTableToDB(string.Format("select * from {0} where 1=0", TableName), dt);
            }
            catch
            {
                throw;
            }
        }
    }
}
