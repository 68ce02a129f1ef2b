/*
 * Reads and writes the weighing-line work-order tables by building SQL text and running it through
 * dbHelper.DB, with every text value passed through SqlText before it goes between quotes. Orders
 * move through states 1, 2 and 3. Creation and import write t_MFG_WorkOrder, and import also
 * copies per-material setpoints into t_MFG_WorkOrderFormula. The GetWorkOrder and
 * GetUpdateWorkOrder families read those setpoints back for the first pending order on each line.
 * The update, switch and end methods change state, batch counts and SortID, and the machine-wide
 * multi-tank table t_BAS_MultiTankChoice decides which bucket rows the read methods hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using AutoScale.Model;
using System.Windows.Forms;

namespace AutoScale.DAL.BELLATIA
{
    /// <summary>
    /// Holds no fields, so each call opens its own dbHelper.DB and any instance can be used from
    /// anywhere; all shared state lives in the database and in the static Common.Mtd settings.
    /// </summary>
    public class D_WorkOrder
    {
        /// <summary>
        /// Doubles each single quote so the text can sit inside a '...' SQL literal, e.g. A'B
        /// becomes A''B; null stays null, and AppendFormat or string concatenation then renders it
        /// as empty text.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// With isDefault the filters are ignored and the list shows today's orders plus any older
        /// order not yet at state 3; otherwise it filters by product, date range and states.
        /// FinishWeight is not the stored column but the sum of BatchWeight over completion
        /// barcodes, so an order with no barcodes shows 0.
        /// </summary>
        public DataTable GetWorkOrder(string ProductNo, string DateF, string dateT, List<string> ltState,bool isDefault)
        {
            try
            {
                string strState = string.Empty;
                // Builds a quoted IN list, e.g. ["1","2"] gives '1','2'; a null list leaves it
                // empty and the state filter is then skipped.
                if (ltState != null) strState = string.Join(",", ltState.Select(s => "'" + SqlText(s) + "'"));
                StringBuilder sb=new StringBuilder();
                if (isDefault)
                {
                    sb.Append("select tb.id,tb.WorkOrderNo,FormDate,ProductNo,FormulaGUID,OrderBatchNum,");
                    sb.Append("OrderWeight,TargetBatchNum,FinishBatchNum,SUM(ISNULL(BatchWeight,0)) FinishWeight,");
                    sb.Append("StartTime,FinishTime,OrderState,RejectsWeight,tb.CreateTime,UpdateTime,SortID from ");
                    sb.Append("(select id,WorkOrderNo,FormDate,ProductNo,FormulaGUID,OrderBatchNum,OrderWeight,TargetBatchNum,FinishBatchNum,FinishWeight,");
                    sb.Append("StartTime,FinishTime,OrderState,RejectsWeight,CreateTime,UpdateTime,SortID ");
                    // CONVERT style 120 cut to varchar(10) yields the yyyy-mm-dd date, which
                    // FormDate is compared with as text, so this half picks every order dated
                    // today whatever its state.
                    sb.Append(" from t_MFG_WorkOrder where FormDate=CONVERT(varchar(10),GETDATE(),120) union all ");
                    sb.Append(" select id,WorkOrderNo,FormDate,ProductNo,FormulaGUID,OrderBatchNum,OrderWeight,TargetBatchNum,FinishBatchNum,FinishWeight,");
                    sb.Append("StartTime,FinishTime,OrderState,RejectsWeight,CreateTime,UpdateTime,SortID");
                    // The second half adds earlier orders still below state 3, so unfinished work
                    // carries over from past days; the derived table is then left-joined to
                    // completion barcodes so orders without batches still appear.
                    sb.Append(" from t_MFG_WorkOrder where FormDate<CONVERT(varchar(10),GETDATE(),120) and OrderState<3) tb left join t_MFG_WorkOrderCompletionBarcode tb2 on tb.WorkOrderNo=tb2.WorkOrderNo");
                    sb.Append(" group by tb.id,tb.WorkOrderNo,FormDate,ProductNo,FormulaGUID,OrderBatchNum,OrderWeight,TargetBatchNum,FinishBatchNum,");
                    // Higher states sort first, so running orders (2) come before pending ones
                    // (1), and SortID orders the rest.
                    sb.Append("StartTime,FinishTime,OrderState,RejectsWeight,tb.CreateTime,UpdateTime,SortID order by OrderState desc,SortID");
                }
                else
                {
                    sb.Append("select t1.id,t1.WorkOrderNo,FormDate,ProductNo,FormulaGUID,OrderBatchNum,OrderWeight,TargetBatchNum,FinishBatchNum,SUM(ISNULL(BatchWeight,0)) FinishWeight,");
                    sb.Append("StartTime,FinishTime,OrderState,RejectsWeight,t1.CreateTime,UpdateTime,SortID ");
                    // A null or empty ProductNo turns into like '%%', which keeps every row with a
                    // non-null ProductNo.
                    sb.AppendFormat(" from t_MFG_WorkOrder t1 left join t_MFG_WorkOrderCompletionBarcode t2 on t1.WorkOrderNo=t2.WorkOrderNo where ProductNo like '%{0}%'", SqlText(ProductNo));
                    // The date range is applied only when DateF is given, and dateT is then used
                    // as the inclusive upper bound.
                    if(!string.IsNullOrEmpty(DateF)) sb.AppendFormat(" and FormDate>='{0}' and FormDate<='{1}' ", SqlText(DateF), SqlText(dateT));
                    if(ltState != null && ltState.Count>0) sb.AppendFormat(" and OrderState in ({0}) ", strState);
                    sb.Append(" group by t1.id,t1.WorkOrderNo,FormDate,ProductNo,FormulaGUID,OrderBatchNum,OrderWeight,TargetBatchNum,FinishBatchNum,");
                    sb.Append("StartTime,FinishTime,OrderState,RejectsWeight,t1.CreateTime,UpdateTime,SortID order by OrderState desc,SortID");                    
                }                
                return new dbHelper.DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Lists the materials and weights of one formula, taking PartName from the Tanks linked
        /// server's part table; the left join keeps entries whose part is missing, with a null
        /// name.
        /// </summary>
        public DataTable GetFormulaEntry(string FGUID)
        {
            try
            {
                return new dbHelper.DB().ExecuteDataTable("select MaterialNo,PartName,MaterialWeight from t_MFG_FormulaEntry t1 left join Tanks.LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo where MFormulaGUID='" + SqlText(FGUID) + "'");
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// True when, on the channels of Common.Mtd.MachineID, some material sits in two or more
        /// buckets whose area-bucket keys are not yet in t_BAS_MultiTankChoice. For example,
        /// material M in buckets 1-A and 1-B, neither recorded, gives a count of 2 and returns
        /// true.
        /// </summary>
        public bool IsMultiTankExist()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("select t2.MaterialNo from Tanks.LineInventory.dbo.t_BAS_MachineChannels t1 left join Tanks.LineInventory.dbo.t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                // Buckets are keyed as AreaNo + '-' + BucketNo text, the same key the choice table
                // is matched on here and in AddWorkOrder.
                sb.AppendFormat(" where MachineID={0} and ISNULL(BucketID,0)>0 and CAST(t2.AreaNo AS varchar)+'-'+t2.BucketNo not in (select CAST(AreaNo AS varchar)+'-'+BucketNo from t_BAS_MultiTankChoice)",Common.Mtd.MachineID);
                sb.Append(" group by t2.MaterialNo having COUNT(t2.MaterialNo)>1");
                DataTable dt=new dbHelper.DB().ExecuteDataTable(sb.ToString());
                return dt.Rows.Count>0;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Queues three or four statements and hands them together to ExecuteSqlTran: clearing
        /// stale multi-tank choices, possibly recording new ones, inserting the order, and running
        /// p_CreateWorkOrderNo. The order in the list is the order they are built in.
        /// </summary>
        public void AddWorkOrder(WorkOrderModel wom)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                List<string> ltSql = new List<string>();
                //1.清除上一次多槽缓存
                string Guid = System.Guid.NewGuid().ToString("N");
                // Drops recorded choices for any material that no longer sits in more than one
                // bucket on this machine's channels, so later reads stop hiding those buckets.
                sb.Append("delete from t_BAS_MultiTankChoice where MaterialNo not in (select t2.MaterialNo from Tanks.LineInventory.dbo.t_BAS_MachineChannels t1 left join Tanks.LineInventory.dbo.t_BAS_Buckets t2 ");
                sb.AppendFormat(" on t1.BucketID=t2.id where MachineID={0} and ISNULL(BucketID,0)>0 group by t2.MaterialNo having COUNT(t2.MaterialNo)>1)",Common.Mtd.MachineID);
                ltSql.Add(sb.ToString());sb.Clear();
                //2.更新多槽缓存
                if (IsMultiTankExist())
                {
                    // For each material with several unrecorded buckets, the smallest area-bucket
                    // key (text MIN) is kept and every other t_BAS_Buckets row of that material is
                    // inserted as a choice. For example, keys 1-A, 1-B and 2-A keep 1-A and insert
                    // 1-B and 2-A. The outer t1 is not filtered by machine.
                    sb.Append("insert into t_BAS_MultiTankChoice select t1.MaterialNo,t1.AreaNo,t1.BucketNo,t1.PlcBucketNo from Tanks.LineInventory.dbo.t_BAS_Buckets t1,(select t2.MaterialNo,MIN(CAST(AreaNo AS varchar)+'-'+BucketNo) BucketNo ");
                    sb.AppendLine(" from Tanks.LineInventory.dbo.t_BAS_MachineChannels t1 left join Tanks.LineInventory.dbo.t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                    sb.AppendFormat(" where MachineID={0} and ISNULL(BucketID,0)>0 and CAST(t2.AreaNo AS varchar)+'-'+t2.BucketNo not in (select CAST(AreaNo AS varchar)+'-'+BucketNo from t_BAS_MultiTankChoice) group by t2.MaterialNo having COUNT(t2.MaterialNo)>1) t2", Common.Mtd.MachineID);
                    sb.AppendLine(" where t1.MaterialNo=t2.MaterialNo and CAST(t1.AreaNo AS varchar)+'-'+t1.BucketNo<>t2.BucketNo");
                    ltSql.Add(sb.ToString());sb.Clear();
                }
                //3.生成工单
                sb.Append("insert into t_MFG_WorkOrder(BU_Code,FormDate,ProductNo,FormulaGUID,OrderBatchNum,OrderWeight,MachineID,TargetBatchNum,WOGUID,LineID) VALUES(");
                // TargetBatchNum starts equal to OrderBatchNum, MachineID and BU_Code come from
                // Common.Mtd, and WorkOrderNo is not set here.
                sb.AppendFormat("'{0}','{1}','{2}','{3}',{4},{5},'{6}',{7},'{8}','{9}')", Common.Mtd.BU_Code, SqlText(wom.FormDate), SqlText(wom.ProductNo), SqlText(wom.FormulaGUID), wom.OrderBatchNum, wom.OrderWeight, Common.Mtd.MachineID, wom.OrderBatchNum,Guid,SqlText(wom.LineID));
                ltSql.Add(sb.ToString());sb.Clear();
                // The procedure gets the same WOGUID, the only key this batch holds for the row
                // just inserted.
                sb.AppendFormat("exec p_CreateWorkOrderNo '{0}'", Guid);
                ltSql.Add(sb.ToString());sb.Clear();
                new dbHelper.DB().ExecuteSqlTran(ltSql);                
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Each DataTable row is expected to hold, by position, work order number, date, product,
        /// formula code and batch count. Rows that fail a check are skipped silently, and each
        /// accepted row is written by its own ExecuteSqlTran call, so earlier rows stay written if
        /// a later one throws. Returns how many rows were written.
        /// </summary>
        public int ImportWorkOrder(DataTable dt)
        {
            try
            {
                Common.Mtd mtd = new Common.Mtd();
                int ImportCount = 0;
                dbHelper.DB db = new dbHelper.DB();
                StringBuilder sb = new StringBuilder();
                List<string> ltSql = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    if (string.IsNullOrWhiteSpace(dr[0].ToString()))
                    {
                        continue;
                    }
                    if (!mtd.IsDate(dr[1].ToString()) || string.IsNullOrWhiteSpace(dr[1].ToString()))
                    {
                        continue;
                    }
                    if (string.IsNullOrWhiteSpace(dr[2].ToString()))
                    {
                        continue;
                    }
                    if (string.IsNullOrWhiteSpace(dr[3].ToString()))
                    {
                        continue;
                    }
                    // The batch count must pass isPosNum and must not be the literal "0".
                    if (!mtd.isPosNum(dr[4].ToString()) || string.IsNullOrWhiteSpace(dr[4].ToString()) || dr[4].ToString()=="0")
                    {
                        continue;
                    }
                    // Skips numbers already in the table; since each accepted row is written
                    // before the next is read, a number repeated within the same sheet is imported
                    // only once.
                    if (int.Parse(db.ExecuteScalar("select COUNT(id) from t_MFG_WorkOrder where WorkOrderNo='" + SqlText(dr[0]) + "'").ToString()) > 0)
                    {
                        continue;
                    }

                    // A formula code with no match leaves dtFormula empty, so the row is skipped
                    // without an error and not counted.
                    DataTable dtFormula=db.ExecuteDataTable("select [GUID],ISNULL(MaterialTotalWeight,0) wt from t_MFG_Formula where FormulaCode='" + SqlText(dr[3]) + "'");
                    string FGUID = string.Empty; decimal decTotalWeight = 0;
                    if (dtFormula.Rows.Count > 0)
                    {
                        FGUID = dtFormula.Rows[0]["GUID"].ToString();
                        // Order weight is the formula total times the batch count, e.g. 25.5 × 4 =
                        // 102; a null total was turned into 0 by the query.
                        decTotalWeight = decimal.Parse(dtFormula.Rows[0]["wt"].ToString()) * decimal.Parse(dr[4].ToString());

                        // The list is reused per row, so it is cleared so that only this row's two
                        // statements run.
                        ltSql.Clear();
                        string Guid = System.Guid.NewGuid().ToString("N");
                        sb.Append("insert into t_MFG_WorkOrder(BU_Code,FormDate,ProductNo,FormulaGUID,OrderBatchNum,OrderWeight,MachineID,TargetBatchNum,WOGUID,WorkOrderNo) VALUES(");
                        sb.AppendFormat("'{0}','{1}','{2}','{3}',{4},{5},'{6}',{7},'{8}','{9}')", Common.Mtd.BU_Code, SqlText(dr[1]), SqlText(dr[2]), SqlText(FGUID), dr[4].ToString(), decTotalWeight, Common.Mtd.MachineID, dr[4].ToString(), Guid, SqlText(dr[0]));                        
                        ltSql.Add(sb.ToString());
                        sb.Clear();
                        // Copies each formula entry into the order's own formula rows with
                        // FormulaType 'formula_D', pulling speed, tolerance, drop and inching from
                        // t_MFG_FormulaParameter for the same formula code, version (null treated
                        // as ''), machine and material. The channel comes through the local bucket
                        // and channel tables. Left joins keep entries with no matching parameters
                        // or channel, leaving those values null.
                        sb.Append("INSERT INTO t_MFG_WorkOrderFormula([WorkOrderNo],[ChannelNo],[ChannelType],[FormulaType],[MaterialNo],[MaterialWeight],[Speed2],[Speed3],[Tolerance],[DropDiff],[Inching]) ");
                        sb.AppendLine(" select WorkOrderNo,t6.ChannelNo,t6.ChannelType,'formula_D',t2.MaterialNo,t2.MaterialWeight,t4.Speed2,t4.Speed3,t4.Tolerance,t4.DropDiff,t4.Inching from t_MFG_WorkOrder t1 ");
                        sb.AppendLine(" left join t_MFG_FormulaEntry t2 on t1.FormulaGUID=t2.MFormulaGUID ");
                        sb.AppendLine(" left join t_MFG_Formula t3 on t1.FormulaGUID=t3.[GUID] ");
                        sb.AppendLine(" left join t_MFG_FormulaParameter t4 on t3.FormulaCode=t4.FormulaCode and ISNULL(t3.FormulaVersion,'')=ISNULL(t4.FormulaVersion,'') and t1.MachineID=t4.MachineID and t2.MaterialNo=t4.MaterialNo ");
                        sb.AppendLine(" left join t_BAS_Buckets t5 on t2.MaterialNo=t5.PartNo and t1.MachineID=t5.MachineID ");
                        sb.AppendLine(" left join t_BAS_MachineChannels t6 on t5.MachineID=t6.MachineID and t5.id=t6.BucketID ");
                        // The new order is found by its WOGUID because the order number came from
                        // the sheet but the GUID is what this batch generated.
                        sb.AppendFormat(" where t1.WOGUID='{0}'", Guid);
                        ltSql.Add(sb.ToString());
                        sb.Clear();
                        db.ExecuteSqlTran(ltSql);
                        ImportCount += 1;
                    }

                }
                return ImportCount;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletable only while the order is pending (state below 2) and no batch is finished (null
        /// counts as 0).
        /// </summary>
        public bool CanBeDeleteWorkOrder(string ID)
        {
            try
            {
                return int.Parse(new dbHelper.DB().ExecuteScalar("select COUNT(id) from t_MFG_WorkOrder where OrderState<2 and ISNULL(FinishBatchNum,0)=0 and WorkOrderNo='" + SqlText(ID) + "'").ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Removes the order and its formula, blowdown routing and process rows in one
        /// ExecuteSqlTran call; it does not check CanBeDeleteWorkOrder itself.
        /// </summary>
        public void DeleteWorkOrder(string ID)
        {
            try
            {
                List<string> ltSql = new List<string>();
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DELETE FROM t_MFG_WorkOrder WHERE WorkOrderNo='{0}'", SqlText(ID));
                ltSql.Add(sb.ToString());sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_WorkOrderFormula WHERE WorkOrderNo='{0}'", SqlText(ID));
                ltSql.Add(sb.ToString());sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_WorkOrderBlowdownRouting WHERE WorkOrderNo='{0}'", SqlText(ID));
                ltSql.Add(sb.ToString());sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_WorkOrderProcess WHERE WorkOrderNo='{0}'", SqlText(ID));
                ltSql.Add(sb.ToString());sb.Clear();

                new dbHelper.DB().ExecuteSqlTran(ltSql);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the order's current OrderState, or -1 when no row has that id.
        /// </summary>
        public int CanBeModifyTargetBatchNum(WorkOrderModel wom)
        {
            int iState = -1;
            try
            {
                
                DataTable dt = new dbHelper.DB().ExecuteDataTable("select OrderState from t_MFG_WorkOrder WHERE id=" +wom.id);
                if (dt.Rows.Count > 0) iState = int.Parse(dt.Rows[0]["OrderState"].ToString());

            }
            catch
            {
                throw;
            }
            return iState;
        }
        /// <summary>
        /// True when the finished count is below the proposed target, e.g. finished 5 and target 6
        /// is true, target 5 is false; a null FinishBatchNum makes the comparison unknown, so it
        /// returns false.
        /// </summary>
        public bool isTargetBatchNumOK(WorkOrderModel wom)
        {
            try
            {
                return int.Parse(new dbHelper.DB().ExecuteScalar("select COUNT(id) from t_MFG_WorkOrder WHERE id=" + wom.id+" and FinishBatchNum<"+wom.TargetBatchNum).ToString())>0;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// The id statement is built first but replaced when WorkOrderNo is set, so the order
        /// number takes precedence over id.
        /// </summary>
        public void UpdateWorkOrder(WorkOrderModel wom)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("UPDATE t_MFG_WorkOrder SET TargetBatchNum={0} ,UpdateTime=getdate() WHERE id={1}", wom.TargetBatchNum, wom.id);
                if (!string.IsNullOrEmpty(wom.WorkOrderNo))
                {
                    sb.Clear();
                    sb.AppendFormat("UPDATE t_MFG_WorkOrder SET TargetBatchNum={0} ,UpdateTime=getdate() WHERE WorkOrderNo='{1}'", wom.TargetBatchNum, SqlText(wom.WorkOrderNo));                    
                }
                new dbHelper.DB().ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// A null FinishBatchNum means nothing is written; otherwise, as in UpdateWorkOrder,
        /// WorkOrderNo takes precedence over id.
        /// </summary>
        public void UpdateFinishBatchNum(WorkOrderModel wom)
        {
            try
            {
                StringBuilder sb;
                if (wom.FinishBatchNum.HasValue)
                {
                    sb = new StringBuilder();
                    sb.AppendFormat("UPDATE t_MFG_WorkOrder SET [FinishBatchNum]={0},UpdateTime=getdate() WHERE id={1}", wom.FinishBatchNum, wom.id);
                    if (!string.IsNullOrEmpty(wom.WorkOrderNo))
                    {
                        sb.Clear();
                        sb.AppendFormat("UPDATE t_MFG_WorkOrder SET [FinishBatchNum]={0},UpdateTime=getdate() WHERE WorkOrderNo='{1}'", wom.FinishBatchNum, SqlText(wom.WorkOrderNo));
                    }
                    new dbHelper.DB().ExecuteNonQuery(sb.ToString());
                }                
            }
            catch
            {
                throw;
            }
        }        
        /// <summary>
        /// Swaps positions: id1 gets SortID2 and id2 gets SortID1. For example, id 10 at 3 and id
        /// 11 at 4 end as 10 at 4 and 11 at 3.
        /// </summary>
        public void UpdateWorkOrderSort(int id1,int id2,int SortID1,int SortID2)
        {
            try
            {
                List<string> ltSql = new List<string>();
                ltSql.Add("UPDATE t_MFG_WorkOrder SET SortID=" + SortID2 + ",UpdateTime=getdate() WHERE id=" + id1);
                ltSql.Add("UPDATE t_MFG_WorkOrder SET SortID=" + SortID1 + ",UpdateTime=getdate() WHERE id=" + id2);
                new dbHelper.DB().ExecuteSqlTran(ltSql);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 工单打开时获取工单
        /// </summary>
        /// <param name="LineNo"></param>
        /// <returns></returns>
        public DataSet GetWorkOrderEach(string[] LineNo)
        {

            #region 查询语句
            // Returns every formula row of the first pending order per line, with raw setpoints
            // (Speed1, DropDiff, Speed2, Tolerance) passed through unchanged.
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(" select *  ");
                // Sequence numbers materials within each scale and step by weighing sequence, then
                // conduit, then material; the partition does not include LineNo, so rows from
                // several lines share the numbering.
                sb.AppendLine(" ,rank() over(partition by [FormulaType],[Section] order by [WeighingSequenceNo],[ConduitNo],[MaterialNo]) as [Sequence] ");
                sb.AppendLine(" from (select  ");
                // rank() over the line ordered by SortID and WorkOrderNo gives every formula row
                // of one order the same value, so DenseRank=1 keeps all rows of the top pending
                // order rather than a single row.
                sb.AppendLine(" rank() over(partition by LineID order by l.SortID,l.WorkOrderNo) as DenseRank");
                sb.AppendLine(" ,l.LineID as [LineNo] ");
                sb.AppendLine(" ,l.WorkOrderNo as [WorkOrderNo] ");
                sb.AppendLine(" ,l.ProductNo as [FormulaNo] ");
                sb.AppendLine(" ,l.TargetBatchNum as [Batch] ");
                sb.AppendLine(" ,l.FinishBatchNum as CurrentBatch ");
                sb.AppendLine(" ,l.FinishBatchNum+1 as StartBatch ");
                sb.AppendLine(" ,cast(r.ScaleNo as nvarchar) as [FormulaType]");
                sb.AppendLine(" ,r.StepNo as [Section] ");
                sb.AppendLine(" ,r.MaterialNo as [MaterialNo] ");
                sb.AppendLine(" ,ISNULL(r.MaterialClass,5) as [MaterialType] ");
                sb.AppendLine(" ,ISNULL(r.MaterialWeight,0) as [Weight] ");
                // Formats the channel as two digits, e.g. 7 gives NO.07 and null gives NO.00;
                // RIGHT keeps only the last two, so 123 gives NO.23.
                sb.AppendLine(" ,'NO.'+RIGHT('00'+CAST(ISNULL(r.ChannelNo,0) as varchar(10)),2) as [ConduitNo]");
                sb.AppendLine(" ,ISNULL(r.Speed1,0) as [Speed] ");
                sb.AppendLine(" ,ISNULL(r.DropDiff,0) as [Drop] ");
                sb.AppendLine(" ,ISNULL(r.Speed2,0)  as [StopValue] ");
                sb.AppendLine(" ,ISNULL(r.Tolerance,0) as [OverproofUp] ");
                sb.AppendLine(" ,ISNULL(r.Tolerance,0) as [OverproofDown] ");
                // Shifts AreaNo down by one, so area 1 becomes 0 and a null area becomes -1.
                sb.AppendLine(" ,cast(ISNULL(r.AreaNo,0) as int)-1 as [AreaNo] ");
                sb.AppendLine(" ,cast(ISNULL(r.PlcBucketNo,0) as int) as [BarrelNo] ");
                sb.AppendLine(" ,r.WeighingSequenceNo  ");
                sb.AppendLine(" ,ISNULL(r2.Interval,0) as [Interval] ");
                // pbn is the multi-tank choice's PlcBucketNo, or 0 when the bucket has no choice
                // row; the outer pbn=0 filter drops buckets recorded in t_BAS_MultiTankChoice.
                sb.AppendLine(" ,ISNULL(r3.PlcBucketNo,0) as pbn ");
                sb.AppendLine(" ,r.BucketNo as BucketNo ");
                sb.AppendLine(" ,ISNULL(b.BucketGroup,ISNULL(r.BucketNo,'')) as BucketGroupNo ");
                sb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r  ");
                sb.AppendLine(" on l.WorkOrderNo=r.WorkOrderNo  ");
                sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderBlowdownRouting] r2  ");
                sb.AppendLine(" on (l.WorkOrderNo=r2.WorkOrderNo  ");
                sb.AppendLine(" and r.StepNo=r2.StepNo and r.ScaleNo=r2.ScaleNo) ");
                sb.AppendLine(" left join [dbo].[t_BAS_MultiTankChoice] r3  ");
                sb.AppendLine(" on (r.AreaNo=r3.AreaNo and r.BucketNo=r3.BucketNo) ");
                sb.AppendLine(" left join Tanks.LineInventory.dbo.t_BAS_Buckets b ");
                sb.AppendLine(" on r.BucketNo=b.BucketNo ");
                // Each line ID is quote-doubled and joined as 'a','b'; a null array throws, and an
                // empty one yields IN (''), matching only an empty LineID.
                sb.AppendLine(String.Format(" where  l.OrderState=1 and (l.LineID in ('{0}'))) wo ", string.Join("','", LineNo.Select(x => SqlText(x)))));
                sb.AppendLine(" where  DenseRank=1 ");
                sb.AppendLine(" and pbn =0 ");
                dbHelper.DB db = new dbHelper.DB();
                return db.Query(sb.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion
        }

        /// <summary>
        /// Same selection as GetWorkOrderEach but with BU_Code and with setpoints converted into
        /// weight thresholds: Speed, Drop and StopValue are the target weight minus Speed1,
        /// DropDiff and Speed2, floored at 0, and Overproof is weight plus or minus Tolerance.
        /// </summary>
        public DataSet GetWorkOrder(string[] LineNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(" select *   ");
                sb.AppendLine(" ,rank() over(partition by [FormulaType],[Section] order by [WeighingSequenceNo],[ConduitNo],[MaterialNo]) as [Sequence]  ");
                sb.AppendLine(" from (select    ");
                sb.AppendLine(" rank() over(partition by LineID order by l.SortID,l.WorkOrderNo) as DenseRank ");
                sb.AppendLine(" ,l.BU_Code as [BU_Code]   ");
                sb.AppendLine(" ,l.LineID as [LineNo]   ");
                sb.AppendLine(" ,l.WorkOrderNo as [WorkOrderNo]   ");
                sb.AppendLine(" ,l.ProductNo as [FormulaNo]   ");
                sb.AppendLine(" ,l.TargetBatchNum as [Batch]   ");
                sb.AppendLine(" ,l.FinishBatchNum as CurrentBatch   ");
                sb.AppendLine(" ,l.FinishBatchNum+1 as StartBatch   ");
                sb.AppendLine(" ,cast(r.ScaleNo as nvarchar) as [FormulaType] ");
                sb.AppendLine(" ,r.StepNo as [Section]   ");
                sb.AppendLine(" ,r.MaterialNo as [MaterialNo]   ");
                sb.AppendLine(" ,ISNULL(r.MaterialClass,5) as [MaterialType]   ");
                sb.AppendLine(" ,ISNULL(r.MaterialWeight,0) as [Weight]   ");
                sb.AppendLine(" ,'NO.'+RIGHT('00'+CAST(ISNULL(r.ChannelNo,0) as varchar(10)),2) as [ConduitNo]  ");
                // For example, weight 10 and Speed1 2 give 8, while Speed1 12 would give -2 and is
                // floored to 0.
                sb.AppendLine(" ,case when (ISNULL(r.MaterialWeight,0)-ISNULL(r.Speed1,0))>0 then ISNULL(r.MaterialWeight,0)-ISNULL(r.Speed1,0) else  0 end as [Speed]  ");
                sb.AppendLine(" ,case when (ISNULL(r.MaterialWeight,0)-ISNULL(r.DropDiff,0))>0 then ISNULL(r.MaterialWeight,0)-ISNULL(r.DropDiff,0) else  0 end as [Drop]  ");
                sb.AppendLine(" ,case when (ISNULL(r.MaterialWeight,0)-ISNULL(r.Speed2,0))>0 then ISNULL(r.MaterialWeight,0)-ISNULL(r.Speed2,0) else  0 end as [StopValue]  ");
                // For example, weight 10 and Tolerance 0.5 give OverproofUp 10.5 and OverproofDown
                // 9.5, the lower bound also floored at 0.
                sb.AppendLine(" ,ISNULL(r.MaterialWeight,0)+ISNULL(r.Tolerance,0) as [OverproofUp]  ");
                sb.AppendLine(" ,case when (ISNULL(r.MaterialWeight,0)-ISNULL(r.Tolerance,0))>0 then ISNULL(r.MaterialWeight,0)-ISNULL(r.Tolerance,0) else  0 end as [OverproofDown]  ");
                sb.AppendLine(" ,cast(ISNULL(r.AreaNo,0) as int)-1 as [AreaNo]  ");
                sb.AppendLine(" ,cast(ISNULL(r.PlcBucketNo,0) as int) as [BarrelNo]  ");
                sb.AppendLine(" ,r.WeighingSequenceNo   ");
                sb.AppendLine(" ,ISNULL(r2.Interval,0) as [Interval]  ");
                sb.AppendLine(" ,ISNULL(r3.PlcBucketNo,0) as pbn  ");
                // Unlike the raw variant, a null BucketNo comes back as empty text.
                sb.AppendLine(" ,ISNULL(r.BucketNo,'') as BucketNo ");
                sb.AppendLine(" ,ISNULL(b.BucketGroup,ISNULL(r.BucketNo,'')) as BucketGroupNo ");
                sb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l  ");
                sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r  ");
                sb.AppendLine(" on l.WorkOrderNo=r.WorkOrderNo  ");
                sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderBlowdownRouting] r2  ");
                sb.AppendLine(" on (l.WorkOrderNo=r2.WorkOrderNo  ");
                sb.AppendLine(" and r.StepNo=r2.StepNo and r.ScaleNo=r2.ScaleNo) ");
                sb.AppendLine(" left join [dbo].[t_BAS_MultiTankChoice] r3  ");
                sb.AppendLine(" on (r.AreaNo=r3.AreaNo and r.BucketNo=r3.BucketNo) ");
                sb.AppendLine(" left join Tanks.LineInventory.dbo.t_BAS_Buckets b ");
                sb.AppendLine(" on r.BucketNo=b.BucketNo ");
                sb.AppendLine(String.Format(" where  l.OrderState=1 and (l.LineID in ('{0}'))) wo ", string.Join("','",LineNo.Select(x => SqlText(x)))));
                sb.AppendLine(" where  DenseRank=1  ");
                sb.AppendLine(" and pbn =0 ");
                dbHelper.DB db = new dbHelper.DB();
                return db.Query(sb.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// 切换工单时获取工单
        /// </summary>
        /// <param name="strWorkOrderNo"></param>
        /// <returns></returns>
        public DataSet GetUpdateWorkOrderEach(string strWorkOrderNo)
        {
            // Same columns as GetWorkOrderEach but for one named order in any state; since all its
            // rows share one SortID and number, they rank 1 together and the DenseRank filter
            // keeps them all.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select *   ");
                sb.AppendLine(" ,rank() over(partition by [FormulaType],[Section] order by [WeighingSequenceNo],[ConduitNo],[MaterialNo]) as [Sequence]  ");
                sb.AppendLine(" from (select   ");
                sb.AppendLine(" rank() over(partition by LineID order by l.SortID,l.WorkOrderNo) as DenseRank ");
                sb.AppendLine(" ,l.LineID as [LineNo]  ");
                sb.AppendLine(" ,l.WorkOrderNo as [WorkOrderNo]  ");
                sb.AppendLine(" ,l.ProductNo as [FormulaNo]  ");
                sb.AppendLine(" ,l.TargetBatchNum as [Batch]  ");
                sb.AppendLine(" ,l.FinishBatchNum as CurrentBatch  ");
                sb.AppendLine(" ,l.FinishBatchNum+1 as StartBatch  ");
                sb.AppendLine(" ,cast(r.ScaleNo as nvarchar) as [FormulaType] ");
                sb.AppendLine(" ,r.StepNo as [Section]  ");
                sb.AppendLine(" ,r.MaterialNo as [MaterialNo]  ");
                sb.AppendLine(" ,ISNULL(r.MaterialClass,5) as [MaterialType]  ");
                sb.AppendLine(" ,ISNULL(r.MaterialWeight,0) as [Weight]  ");
                sb.AppendLine(" ,'NO.'+RIGHT('00'+CAST(ISNULL(r.ChannelNo,0) as varchar(10)),2) as [ConduitNo] ");
                sb.AppendLine(" ,ISNULL(r.Speed1,0) as [Speed]  ");
                sb.AppendLine(" ,ISNULL(r.DropDiff,0) as [Drop]  ");
                sb.AppendLine(" ,ISNULL(r.Speed2,0)  as [StopValue]  ");
                sb.AppendLine(" ,ISNULL(r.Tolerance,0) as [OverproofUp]  ");
                sb.AppendLine(" ,ISNULL(r.Tolerance,0) as [OverproofDown]  ");
                sb.AppendLine(" ,cast(ISNULL(r.AreaNo,0) as int)-1 as [AreaNo]  ");
                sb.AppendLine(" ,cast(ISNULL(r.PlcBucketNo,0) as int) as [BarrelNo]  ");
                sb.AppendLine(" ,r.WeighingSequenceNo   ");
                sb.AppendLine(" ,ISNULL(r2.Interval,0) as [Interval]  ");
                sb.AppendLine(" ,ISNULL(r3.PlcBucketNo,0) as pbn  ");
                sb.AppendLine(" ,r.BucketNo as BucketNo  ");
                sb.AppendLine(" ,ISNULL(b.BucketGroup,ISNULL(r.BucketNo,'')) as BucketGroupNo  ");
                sb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l   ");
                sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r   ");
                sb.AppendLine(" on l.WorkOrderNo=r.WorkOrderNo   ");
                sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderBlowdownRouting] r2   ");
                sb.AppendLine(" on (l.WorkOrderNo=r2.WorkOrderNo   ");
                sb.AppendLine(" and r.StepNo=r2.StepNo and r.ScaleNo=r2.ScaleNo)  ");
                sb.AppendLine(" left join [dbo].[t_BAS_MultiTankChoice] r3   ");
                sb.AppendLine(" on (r.AreaNo=r3.AreaNo and r.BucketNo=r3.BucketNo)  ");
                sb.AppendLine(" left join Tanks.LineInventory.dbo.t_BAS_Buckets b  ");
                sb.AppendLine(" on r.BucketNo=b.BucketNo  ");
                sb.AppendLine(string.Format(" where l.WorkOrderNo='{0}') wo ", SqlText(strWorkOrderNo)));
                sb.AppendLine(" where  DenseRank=1  ");
                sb.AppendLine(" and pbn =0  ");
                dbHelper.DB db = new dbHelper.DB();
                return db.Query(sb.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }



        /// <summary>
        /// 切换工单时获取工单
        /// </summary>
        /// <param name="strWorkOrderNo"></param>
        /// <returns></returns>
        public DataSet GetUpdateWorkOrder(string strWorkOrderNo)
        {


            // Threshold form of GetUpdateWorkOrderEach, computed as in GetWorkOrder(string[]), for
            // one named order in any state.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select *    ");
                sb.AppendLine(" ,rank() over(partition by [FormulaType],[Section] order by [WeighingSequenceNo],[ConduitNo],[MaterialNo]) as [Sequence]   ");
                sb.AppendLine(" from (select    ");
                sb.AppendLine(" rank() over(partition by LineID order by l.SortID,l.WorkOrderNo) as DenseRank  ");
                sb.AppendLine(" ,l.BU_Code as [BU_Code]   ");
                sb.AppendLine(" ,l.LineID as [LineNo]   ");
                sb.AppendLine(" ,l.WorkOrderNo as [WorkOrderNo]   ");
                sb.AppendLine(" ,l.ProductNo as [FormulaNo]   ");
                sb.AppendLine(" ,l.TargetBatchNum as [Batch]   ");
                sb.AppendLine(" ,l.FinishBatchNum as CurrentBatch   ");
                sb.AppendLine(" ,l.FinishBatchNum+1 as StartBatch   ");
                sb.AppendLine(" ,cast(r.ScaleNo as nvarchar) as [FormulaType]  ");
                sb.AppendLine(" ,r.StepNo as [Section]   ");
                sb.AppendLine(" ,r.MaterialNo as [MaterialNo]   ");
                sb.AppendLine(" ,ISNULL(r.MaterialClass,5) as [MaterialType]   ");
                sb.AppendLine(" ,ISNULL(r.MaterialWeight,0) as [Weight]   ");
                sb.AppendLine(" ,'NO.'+RIGHT('00'+CAST(ISNULL(r.ChannelNo,0) as varchar(10)),2) as [ConduitNo]  ");
                sb.AppendLine(" ,case when (ISNULL(r.MaterialWeight,0)-ISNULL(r.Speed1,0))>0 then ISNULL(r.MaterialWeight,0)-ISNULL(r.Speed1,0) else  0 end as [Speed]   ");
                sb.AppendLine(" ,case when (ISNULL(r.MaterialWeight,0)-ISNULL(r.DropDiff,0))>0 then ISNULL(r.MaterialWeight,0)-ISNULL(r.DropDiff,0) else  0 end as [Drop]   ");
                sb.AppendLine(" ,case when (ISNULL(r.MaterialWeight,0)-ISNULL(r.Speed2,0))>0 then ISNULL(r.MaterialWeight,0)-ISNULL(r.Speed2,0) else  0 end as [StopValue]   ");
                sb.AppendLine(" ,ISNULL(r.MaterialWeight,0)+ISNULL(r.Tolerance,0) as [OverproofUp]   ");
                sb.AppendLine(" ,case when (ISNULL(r.MaterialWeight,0)-ISNULL(r.Tolerance,0))>0 then ISNULL(r.MaterialWeight,0)-ISNULL(r.Tolerance,0) else  0 end as [OverproofDown]   ");
                sb.AppendLine(" ,cast(ISNULL(r.AreaNo,0) as int)-1 as [AreaNo]   ");
                sb.AppendLine(" ,cast(ISNULL(r.PlcBucketNo,0) as int) as [BarrelNo]   ");
                sb.AppendLine(" ,r.WeighingSequenceNo    ");
                sb.AppendLine(" ,ISNULL(r2.Interval,0) as [Interval]   ");
                sb.AppendLine(" ,ISNULL(r3.PlcBucketNo,0) as pbn   ");
                sb.AppendLine(" ,ISNULL(r.BucketNo,'') as BucketNo  ");
                sb.AppendLine(" ,ISNULL(b.BucketGroup,ISNULL(r.BucketNo,'')) as BucketGroupNo  ");
                sb.AppendLine(" from [dbo].[t_MFG_WorkOrder] l   ");
                sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderFormula] r   ");
                sb.AppendLine(" on l.WorkOrderNo=r.WorkOrderNo   ");
                sb.AppendLine(" left join [dbo].[t_MFG_WorkOrderBlowdownRouting] r2   ");
                sb.AppendLine(" on (l.WorkOrderNo=r2.WorkOrderNo   ");
                sb.AppendLine(" and r.StepNo=r2.StepNo and r.ScaleNo=r2.ScaleNo)  ");
                sb.AppendLine(" left join [dbo].[t_BAS_MultiTankChoice] r3   ");
                sb.AppendLine(" on (r.AreaNo=r3.AreaNo and r.BucketNo=r3.BucketNo)  ");
                sb.AppendLine(" left join Tanks.LineInventory.dbo.t_BAS_Buckets b  ");
                sb.AppendLine(" on r.BucketNo=b.BucketNo  ");
                sb.AppendLine(string.Format(" where l.WorkOrderNo='{0}') wo ", SqlText(strWorkOrderNo)));
                sb.AppendLine(" where  DenseRank=1   ");
                sb.AppendLine(" and pbn =0  ");
                dbHelper.DB db = new dbHelper.DB();
                return db.Query(sb.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }
        /// <summary>
        /// 更新工单的OrderState，StartTime，FinishTime
        /// </summary>
        /// <param name="workOrderModel"></param>
        /// <returns></returns>
        public bool UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {

            // Each state write sets only OrderState, plus StartTime for state 2 or FinishTime for
            // state 3; other states leave both times alone.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("   update [dbo].[t_MFG_WorkOrder] ");
                sb.AppendLine(string.Format("   set [OrderState]={0} ", workOrderModel.OrderState));

                if (workOrderModel.OrderState == 2)
                {
                    sb.AppendLine("    ,[StartTime]=getdate() ");
                }

                if (workOrderModel.OrderState == 3)
                {
                    sb.AppendLine("    ,[FinishTime]=getdate() ");
                }

                sb.AppendLine(string.Format("   where [WorkOrderNo]='{0}' ", SqlText(workOrderModel.WorkOrderNo)));

                dbHelper.DB db = new dbHelper.DB();
                int iResult = db.ExecuteNonQuery(sb.ToString());
                // The MES upload task is queued for state 3 even when no row matched, because it
                // depends only on the flag and the requested state.
                if (Common.Mtd.MESExist && workOrderModel.OrderState == 3)
                {
                    UpdateWorkOrderStateToMES(workOrderModel.WorkOrderNo);
                }
                if (iResult > 0)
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
        /// Records a t_SYS_UploadTasks row carrying the order number and then asks
        /// D_Mtd.ExecuteUploadTasks to process that task code; if that call throws, the inserted
        /// row stays.
        /// </summary>
        private void UpdateWorkOrderStateToMES(string WorkOrderNo)
        {
            try
            {
                dbHelper.DB db = new dbHelper.DB();
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("INSERT INTO t_SYS_UploadTasks(TaskCode,Parameter1) VALUES('p_UpdateWorkOrderStateToMES','{0}')", SqlText(WorkOrderNo));
                db.ExecuteNonQuery(sb.ToString());
                CommonClass.D_Mtd.ExecuteUploadTasks("p_UpdateWorkOrderStateToMES");
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 将执行中的工单重置为待执行
        /// </summary>
        /// <param name="workOrderModel"></param>
        /// <returns></returns>
        public bool UpdateWorkOrderResetState(WorkOrderModel workOrderModel)
        {

            // Resets every order in state 2 to state 1, across all machines and lines, whatever
            // the model holds; returns true when at least one row changed.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("   update [dbo].[t_MFG_WorkOrder] ");
                sb.AppendLine(string.Format("   set [OrderState]={0} ", 1));
                sb.AppendLine(string.Format("   where [OrderState]={0} ", 2));

                dbHelper.DB db = new dbHelper.DB();
                int iResult = db.ExecuteNonQuery(sb.ToString());
                if (iResult > 0)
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
        /// 更新工单的FinishBatch
        /// </summary>
        /// <param name="workOrderModel"></param>
        /// <returns></returns>
        public bool UpdateWorkOrderFinishBatch(WorkOrderModel workOrderModel)
        {
            // Unlike UpdateFinishBatchNum, this matches only by WorkOrderNo and leaves UpdateTime
            // unchanged.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("   update [dbo].[t_MFG_WorkOrder] ");
                sb.AppendLine(string.Format("   set [FinishBatchNum]={0} ", workOrderModel.FinishBatchNum));
                sb.AppendLine(string.Format("   where [WorkOrderNo]='{0}' ", SqlText(workOrderModel.WorkOrderNo)));
                dbHelper.DB db = new dbHelper.DB();
                int iResult = db.ExecuteNonQuery(sb.ToString());
                if (iResult > 0)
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
        /// 工单批次更新时获取相应的参数
        /// </summary>
        /// <param name="strWorkOrderNo"></param>
        /// <returns></returns>
        public DataSet GetWorkOrderUpdateParameter(string strWorkOrderNo)
        {
            // Converts setpoints into thresholds as the GetWorkOrder queries do: weight minus
            // Speed2, Speed3, DropDiff or Inching, each floored at 0, and Overproof as weight plus
            // Tolerance. SetValue is the raw weight and may be null.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" SELECT  ");
                sb.AppendLine(" 	[WorkOrderNo] ");
                sb.AppendLine(" 	,[ChannelNo]      ");
                sb.AppendLine(" 	,[MaterialWeight] as SetValue ");
                sb.AppendLine(" 	,case when (ISNULL(MaterialWeight,0)-ISNULL(Speed2,0))>0 then ISNULL(MaterialWeight,0)-ISNULL(Speed2,0) else  0 end   as Speed2    ");
                sb.AppendLine(" 	,case when (ISNULL(MaterialWeight,0)-ISNULL(Speed3,0))>0 then ISNULL(MaterialWeight,0)-ISNULL(Speed3,0) else  0 end   as Speed3    ");
                sb.AppendLine(" 	,ISNULL(MaterialWeight,0)+ISNULL(Tolerance,0) as Overproof   ");
                sb.AppendLine(" 	,case when (ISNULL(MaterialWeight,0)-ISNULL(DropDiff,0))>0 then ISNULL(MaterialWeight,0)-ISNULL(DropDiff,0) else  0 end   as [Drop]    ");
                sb.AppendLine(" 	,case when (ISNULL(MaterialWeight,0)-ISNULL(Inching,0))>0 then ISNULL(MaterialWeight,0)-ISNULL(Inching,0) else  0 end   as [Inch]    ");
                sb.AppendLine(" FROM [dbo].[t_MFG_WorkOrderFormula] ");
                sb.AppendLine(string.Format(" where [WorkOrderNo]='{0}' ", SqlText(strWorkOrderNo)));
                dbHelper.DB db = new dbHelper.DB();
                return db.Query(sb.ToString());
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// 判断当前工单是否可以结束
        /// </summary>
        /// <param name="strWorkOrderNo"></param>
        /// <returns></returns>
        public bool CanBeEndWorkOrder(string strWorkOrderNo)
        {
            try
            {
                // An order can be ended while running (state 2), or while pending if at least one
                // batch is already finished.
                return int.Parse(new dbHelper.DB().ExecuteScalar("select COUNT(id) from t_MFG_WorkOrder where WorkOrderNo='" + SqlText(strWorkOrderNo) + "' and (OrderState=2 or (ISNULL(FinishBatchNum,0)>0 and OrderState<2))").ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 结束工单
        /// </summary>
        /// <param name="strWorkOrderNo"></param>
        /// <returns></returns>
        public void EndWorkOrder(string strWorkOrderNo)
        {
            // Sets state 3 without touching FinishTime, then queues the MES upload whenever
            // MESExist is set, without checking how many rows changed.
            try
            {
                dbHelper.DB db = new dbHelper.DB();
                db.ExecuteNonQuery("Update t_MFG_WorkOrder set OrderState=3 where WorkOrderNo='" + SqlText(strWorkOrderNo) + "'");
                if (Common.Mtd.MESExist)
                {
                    UpdateWorkOrderStateToMES(strWorkOrderNo);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 结束人工秤下机台正在执行的工单
        /// </summary>
        public void EndWorkOrderForManualScale(int MachineID)
        {
            try
            {
                dbHelper.DB db = new dbHelper.DB();
                // Closes every running order on the given machine in one statement.
                db.ExecuteNonQuery("Update t_MFG_WorkOrder set OrderState=3 where OrderState=2 and MachineID=" + MachineID);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetSwitchWorkOrder(int MachineID)
        {
            try
            {
                // Returns at most one pending (state 1) order of the machine, with its id and
                // SortID, for use with SwitchWorkOrder.
                return new dbHelper.DB().ExecuteDataTable(string.Format("select top 1 id,SortID from t_MFG_WorkOrder where MachineID={0} and OrderState=1",MachineID));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Trades places between pending row nID and the chosen order, then marks the chosen one
        /// pending. For example, if row nID sits at 2 and the chosen order at 7, nID gets 7 and the
        /// chosen order gets 2, assuming nSortID is nID's old SortID.
        /// </summary>
        public void SwitchWorkOrder(string WorkOrderNo, int nID, int nSortID)
        {
            try
            {
                List<string> ltSql = new List<string>();
                StringBuilder sb = new StringBuilder();
                // This must come first: it reads the chosen order's SortID before the next
                // statement overwrites it.
                sb.AppendFormat("update t_MFG_WorkOrder set SortID=t1.SortID from (select SortID from t_MFG_WorkOrder where WorkOrderNo='{0}') t1 where id={1}",SqlText(WorkOrderNo),nID);
                ltSql.Add(sb.ToString());sb.Clear();
                sb.AppendFormat("update t_MFG_WorkOrder set SortID={0},OrderState=1 where WorkOrderNo='{1}'",nSortID,SqlText(WorkOrderNo));
                ltSql.Add(sb.ToString());sb.Clear();
                new dbHelper.DB().ExecuteSqlTran(ltSql);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetWorkOrderFormula(string WorkOrderNo)
        {
            try
            {
                // Hides formula rows whose bucket is a recorded multi-tank choice; ISNULL turns a
                // missing area or bucket into '0' so those rows are kept instead of dropping out
                // through a null NOT IN test.
                return new dbHelper.DB().ExecuteDataTable("select ScaleNo,StepNo,MaterialNo,MaterialWeight,Speed1,Speed2,DropDiff,Tolerance from t_MFG_WorkOrderFormula where WorkOrderNo='" + SqlText(WorkOrderNo) + "' and ISNULL(CAST(AreaNo as varchar)+'-'+BucketNo,'0') not in (select CAST(AreaNo as varchar)+'-'+BucketNo from t_BAS_MultiTankChoice) order by ScaleNo,StepNo,WeighingSequenceNo");
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 库存更新
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Flag">更新类型 0 表示执行工单前的库存sorKey=MaterialNo,Value=溢出时量 1表示执行工单后的库存sorKey=MaterialNo,Value=溢出时量 2表示执行前物料条码的值sorKey=MaterialNo,Value=UnitBarcodeWeight 3表示执行后物料条码的值sorKey=MaterialNo,Value=UnitBarcodeWeight</param>
        /// <returns></returns>
        public bool BucketStockWorkOrder(string WorkOrderNo,int Flag)
        {
            // Inserts two snapshots for the order in one statement: per-material stock totals from
            // valid bucket stock under Flag, and unused barcode weight for materials that have a
            // bucketed stock row under Flag + 2.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("   insert into [dbo].[t_BAS_BucketStockWorkOrder] ");
                sb.AppendLine("   ( ");
                sb.AppendLine(" 	[WorkOrderNo] ");
                sb.AppendLine(" 	,[Flag] ");
                sb.AppendLine(" 	,[MaterialNo] ");
                sb.AppendLine(" 	,[Qty] ");
                sb.AppendLine("   ) ");
                sb.AppendLine("   select  ");
                sb.AppendLine(string.Format("   '{0}' ",SqlText(WorkOrderNo)));
                sb.AppendLine(string.Format("   ,{0} ", Flag));
                sb.AppendLine("   ,[MaterialNo] ");
                sb.AppendLine("   ,SUM(ISNULL( [SignedQty],0)) ");
                sb.AppendLine("    from [dbo].[t_BAS_BucketStock] ");
                sb.AppendLine("    where [Validflag]=1 ");
                sb.AppendLine("   group by [MaterialNo] ");

                sb.AppendLine(" union ");
                sb.AppendLine(" all ");

                sb.AppendLine(" SELECT  ");
                sb.AppendLine(string.Format("   '{0}' ",SqlText(WorkOrderNo)));
                // Flag 0 thus also writes 2, and Flag 1 also writes 3, matching the Flag 0 and 1
                // rows read by GetWorkOrderForExport_Stock.
                sb.AppendLine(string.Format("   ,{0} ", Flag + 2));
                sb.AppendLine(" ,l.[MaterialNo] ");
                sb.AppendLine(" ,SUM(ISNULL(l.[UnitBarcodeWeight],0))  as  BarcodeWeight   ");
                sb.AppendLine(" FROM [dbo].[t_BAS_MaterialBarcode] l ");
                sb.AppendLine(" where exists (select 1 from [dbo].[t_BAS_BucketStock] r ");
                sb.AppendLine(" where l.MaterialNo=r.MaterialNo ");
                sb.AppendLine(" and r.BucketNo is not null) ");
                sb.AppendLine(" and l.BeUsed=0 ");
                sb.AppendLine(" group by l.[MaterialNo] ");
                dbHelper.DB db = new dbHelper.DB();
                int iResult = db.ExecuteNonQuery(sb.ToString());
                // True when the snapshot inserted at least one row; with no valid stock and no
                // unused barcodes it returns false.
                if (iResult > 0)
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
        /// 获取已经结束的工单
        /// </summary>
        /// <param name="DtFrom"></param>
        /// <param name="DtTo"></param>
        /// <returns></returns>
        public DataTable GetFinishedWorkOrder(string DtFrom,string DtTo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // FormDate is compared as text, so the range is inclusive at both ends only when
                // both bounds use the same date format as the stored values.
                sb.AppendFormat("select id,WorkOrderNo,ProductNo,TargetBatchNum,FinishBatchNum,OrderWeight,RejectsWeight from t_MFG_WorkOrder where FormDate>='{0}' and FormDate<='{1}' and OrderState=3 order by WorkOrderNo",SqlText(DtFrom),SqlText(DtTo));
                return new dbHelper.DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 保存修改之后的DataTable
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveRejectsWeight(DataTable dt, DataGridView dgv)
        {
            try
            {
                // The where 1=0 query returns no rows, only the column list, which is the same
                // list GetFinishedWorkOrder selects, so dt must keep those columns.
                new dbHelper.DB().SaveDgvChg("select id,WorkOrderNo,ProductNo,TargetBatchNum,FinishBatchNum,OrderWeight,RejectsWeight from t_MFG_WorkOrder where 1=0",dt,dgv);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 导出工单数据
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <returns></returns>
        public DataTable GetWorkOrderForExport(string WorkOrderNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Column aliases carry both a Chinese and an English heading because they become
                // the export headers.
                sb.Append("select t1.WorkOrderNo 工单编号WorkOrderNo,t1.Batch 批次Batch,BatchWeight 批次重量BatchWeight,t1.Barcode 批次条码BatchBarcode,t2.MaterialNo 物料编号MaterialCode, ");
                // Uses the barcode weighing value when one exists and otherwise the weighing
                // record's value; each completion batch yields one row per formula material.
                sb.AppendLine(" ISNULL(t3.WeighingValue,t4.WeighingValue) 称量重量WeighingWeight,ISNULL(t3.Barcode,'') 物料条码MaterialBarcode from t_MFG_WorkOrderCompletionBarcode t1 ");
                sb.AppendLine(" left join t_MFG_WorkOrderFormula t2 on t1.WorkOrderNo=t2.WorkOrderNo ");
                sb.AppendLine(" left join t_MFG_WeighingRecord t4 on t2.WorkOrderNo=t4.WorkOrderNo and t1.Batch=t4.Batch and t2.ChannelNo=t4.ChannelNo ");
                sb.AppendLine(" left join t_MFG_WeighingRecordBarcode t3 on t4.WorkOrderNo=t3.WorkOrderNo and t4.Batch=t3.Batch and t4.ChannelNo=t3.ChannelNo ");
                sb.AppendFormat(" where t1.WorkOrderNo='{0}' order by t1.Batch,t2.MaterialNo",SqlText(WorkOrderNo));
                return new dbHelper.DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetWorkOrderForExport_Stock(string WorkOrderNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Consumption is stock before production (Flag 0) minus stock after (Flag 1), e.g.
                // 50 − 30 = 20; IssueQty sums used barcodes booked to this order. Both snapshots
                // come from BucketStockWorkOrder.
                sb.Append("select t1.WorkOrderNo 工单编号WorkOrderNo,t1.MaterialNo 物料编号MaterialCode,SUM(ISNULL(t4.UnitBarcodeWeight,0)) 领料量IssueQty,SUM(ISNULL(t2.Qty,0)-ISNULL(t3.Qty,0)) 耗用量Consumption, ");
                sb.AppendLine(" SUM(ISNULL(t2.Qty,0)) AS 工单生产前存量StockOfProductionStarted,SUM(ISNULL(t3.Qty,0)) 工单生产后存量StockOfProductionFinished from t_MFG_WorkOrderFormula t1 ");
                sb.AppendLine(" left join t_BAS_BucketStockWorkOrder t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.MaterialNo=t2.MaterialNo and t2.Flag=0");
                sb.AppendLine(" left join t_BAS_BucketStockWorkOrder t3 on t1.WorkOrderNo=t3.WorkOrderNo and t1.MaterialNo=t3.MaterialNo and t3.Flag=1");
                sb.AppendLine(" left join (select WorkOrderNo,MaterialNo,SUM(ISNULL(UnitBarcodeWeight,0)) UnitBarcodeWeight from t_BAS_MaterialBarcode where BeUsed=1 group by WorkOrderNo,MaterialNo) t4 on t1.WorkOrderNo=t4.WorkOrderNo and t1.MaterialNo=t4.MaterialNo");
                sb.AppendFormat(" where t1.WorkOrderNo='{0}' group by t1.WorkOrderNo,t1.MaterialNo",SqlText(WorkOrderNo));
                return new dbHelper.DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Exports alarms whose Notes contain the order number, translated where possible and
        /// falling back to the raw AlarmMsg. Which translation layout is used depends on the
        /// LanguageDB setting and on CheckLanguageIsExist.
        /// </summary>
        public DataTable GetWorkOrderForExport_Alarm(string WorkOrderNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                D_WordBank db_WordBank = new D_WordBank();
                string langCode = Common.Mtd.Language;
                if (System.Configuration.ConfigurationManager.AppSettings["LanguageDB"] != null &&
                         !string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["LanguageDB"].ToString()))
                {
                    string masterDB = System.Configuration.ConfigurationManager.AppSettings["LanguageDB"].ToString();
                    object isExist = db_WordBank.CheckLanguageIsExist(masterDB, "t_SYS_MultiLanguageWords", "LanguageCode");
                    // A non-null result leads to a words table with one row per language, matched
                    // on LanguageCode.
                    if (isExist != null)
                    {
                        sb.Clear();
                        sb.Append("select AlarmTime 异常时间AlarmTime,ISNULL(t2.[LanguageText],AlarmMsg) 异常内容AlarmMessage ");
                        sb.Append(" from t_SYS_AlarmLog t1 ");
                        sb.AppendFormat(" left join [{0}].[dbo].t_SYS_MultiLanguageWords t2 on t1.AlarmMsg=t2.WordCode and t2.LanguageCode ='{1}'", masterDB, SqlText(langCode));
                        sb.AppendFormat("  where Notes like '%{0}%' order by AlarmTime", SqlText(WorkOrderNo));
                    }
                    else
                    {
                        // Otherwise each language is a column, whose name GetLanguageCode supplies
                        // and which is placed in brackets in the select list.
                        langCode = db_WordBank.GetLanguageCode(masterDB, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                        sb.Clear();
                        sb.AppendFormat("select AlarmTime 异常时间AlarmTime,ISNULL(t2.[{0}],AlarmMsg) 异常内容AlarmMessage ", langCode);
                        sb.Append(" from t_SYS_AlarmLog t1 ");
                        sb.AppendFormat(" left join [{0}].[dbo].t_SYS_MultiLanguageWords t2 on t1.AlarmMsg=t2.WordCode ", masterDB);
                        sb.AppendFormat("  where Notes like '%{0}%' order by AlarmTime", SqlText(WorkOrderNo));
                    }
                }
                else
                {
                    // Without a LanguageDB setting, the local words table is read in the
                    // per-column layout.
                    langCode = db_WordBank.GetLanguageCode(string.Empty, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                    sb.Clear();
                    sb.AppendFormat("select AlarmTime 异常时间AlarmTime,ISNULL(t2.[{0}],AlarmMsg) 异常内容AlarmMessage ", langCode);
                    sb.Append(" from t_SYS_AlarmLog t1 ");
                    sb.Append(" left join t_SYS_MultiLanguageWords t2 on t1.AlarmMsg=t2.WordCode ");
                    sb.AppendFormat("  where Notes like '%{0}%' order by AlarmTime", SqlText(WorkOrderNo));
                }
                return new dbHelper.DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
