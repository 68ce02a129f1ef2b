/*
 * Creates, replaces and removes work orders, and reads them for lists and checks. Add, update and
 * delete collect SQL strings in an ArrayList through AddWorkOrderSQL and DeleteWorkOrderSQL. They
 * pass the whole list in one call to ExecuteSqlTran_1 and return its bool. An update is therefore
 * the delete statements followed by a fresh insert. AddWorkOrderSQL looks up the formula through
 * D_Formula and writes FormulaGUID and OrderWeight onto the caller's model. The GetWorkOrder
 * overloads return DataTables. CheckBucketMaterial counts formula materials that no enabled
 * channel of the machine supplies.
 */
using System;
using System.Data;
using System.Text;
using AutoScale.Model;
using AutoScale.dbHelper;
using System.Collections;

namespace AutoScale.DAL.MWS
{
    public class D_WorkOrder
    {
        /// <summary>
        /// 数据库IP
        /// </summary>
        public string DBIP { get; set; }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 将逗号分隔的整数列表规范化为SQL IN列表
        /// </summary>
        private static string SqlIntList(string value)
        {
            // Each item is trimmed of spaces and single quotes and then parsed as an int, so
            // '1','2' and 1, 2 both give 1,2. An empty or non-numeric item, such as one left by a
            // trailing comma, makes int.Parse throw FormatException. A null value throws before
            // Split.
            string[] items = value.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = int.Parse(items[i].Trim().Trim('\'').Trim()).ToString();
            }
            return string.Join(",", items);
        }

        #region 批量增加
        public bool AddWorkOrder(WorkOrderModel wom)
        {
            try
            {
                DB db = new DB(DBIP);

                ArrayList arr = new ArrayList();
                // Queues an INSERT and a stored procedure call. Nothing runs until
                // ExecuteSqlTran_1 receives the list.
                AddWorkOrderSQL(wom, arr);

                return db.ExecuteSqlTran_1(arr);
            }
            catch
            {
                throw;
            }
        }

        public bool UpdateWorkOrder(WorkOrderModel wom)
        {
            try
            {
                DB db = new DB(DBIP);

                ArrayList arr = new ArrayList();
                // The delete statements come first so the old rows for this WorkOrderNo are gone
                // before the new insert; in the reverse order they would remove the row just
                // inserted. An update also marks the order's weighing and barcode records invalid
                // and gives the order a new WOGUID.
                DeleteWorkOrderSQL(wom, arr);
                AddWorkOrderSQL(wom, arr);

                return db.ExecuteSqlTran_1(arr);
            }
            catch
            {
                throw;
            }
        }

        public bool DeleteWorkOrder(WorkOrderModel wom)
        {
            try
            {
                DB db = new DB(DBIP);

                ArrayList arr = new ArrayList();
                // Only t_MFG_WorkOrder and three related tables lose rows. Weighing and barcode
                // records stay but get IsValid=0.
                DeleteWorkOrderSQL(wom, arr);

                return db.ExecuteSqlTran_1(arr);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// ProductNo is returned under the name FormulaCode. ISNULL turns missing batch counts and
        /// finish weight into 0.
        /// </summary>
        public DataTable GetWorkOrder(WorkOrderModel wom)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();


                sb.AppendLine("select [id],[WOGUID],[BU_Code],[WorkOrderNo],[FormDate],[ProductNo] FormulaCode");
                sb.AppendLine(" ,ISNULL([OrderBatchNum],0) OrderBatchNum,ISNULL([TargetBatchNum],0) TargetBatchNum ");
                sb.AppendLine(" ,ISNULL([FinishBatchNum],0) FinishBatchNum,ISNULL([FinishWeight],0) FinishWeight");
                sb.AppendLine(" ,[OrderState]");
                sb.AppendLine(" FROM [t_MFG_WorkOrder]");
                sb.AppendLine(string.Format(" where [WorkOrderNo]='{0}'", SqlText(wom.WorkOrderNo)));
                sb.AppendLine(" order by WorkOrderNo");

                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 生成工单(新增工单和更新工单时共用)
        /// </summary>
        public void AddWorkOrderSQL(WorkOrderModel wom, ArrayList arr)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // D_Formula gets the same DBIP, so the formula lookup runs against the same server
                // as the work order statements.
                D_Formula dal = new D_Formula();
                dal.DBIP = DBIP;

                FormulaModel fm = new FormulaModel();
                fm.Corp = wom.Corp;
                fm.MachineID = wom.MachineID;
                fm.FormulaCode = wom.ProductNo;
                // The formula is found by company, machine and product number, and only its first
                // row is used. When no row comes back, dt.Rows[0] below throws
                // IndexOutOfRangeException and nothing is queued.
                DataTable dt = dal.GetFormulaEntryParam(fm);

                //GUID由客户端生成
                string gThisGUID = Guid.NewGuid().ToString("N");
                // FormulaGUID is written onto the caller's model, replacing any value it held, and
                // is then used in the INSERT.
                wom.FormulaGUID = dt.Rows[0]["MFormulaGUID"].ToString();

                // OrderWeight is the batch count times the formula's total weight, e.g. 4 batches
                // of 25.5 give 102.0. An empty total weight gives 0, and text that decimal.Parse
                // cannot read throws FormatException.
                wom.OrderWeight = string.IsNullOrWhiteSpace(dt.Rows[0]["MaterialTotalWeight"].ToString())
                     ? (decimal?)0 : wom.OrderBatchNum * decimal.Parse(dt.Rows[0]["MaterialTotalWeight"].ToString());

                sb.Clear();
                sb.AppendLine("insert into t_MFG_WorkOrder(BU_Code,FormDate,ProductNo,FormulaGUID,OrderBatchNum,OrderWeight,MachineID,TargetBatchNum,WOGUID,WorkOrderNo,LineID) VALUES(");
                // OrderBatchNum fills both OrderBatchNum and TargetBatchNum, so a new order starts
                // with its target equal to the ordered batches. The numbers go in unquoted.
                sb.AppendLine(string.Format("'{0}','{1}','{2}','{3}',{4},{5},'{6}',{7},'{8}','{9}','{10}')"                    
                            , SqlText(wom.Corp), SqlText(wom.FormDate), SqlText(wom.ProductNo), SqlText(wom.FormulaGUID), wom.OrderBatchNum, wom.OrderWeight, SqlText(wom.MachineID), wom.OrderBatchNum,gThisGUID,SqlText(wom.WorkOrderNo)
                            , SqlText(wom.LineNo)));

                arr.Add(sb.ToString());

                sb.Clear();
                // The procedure receives the new WOGUID, so it must come after the INSERT that
                // stores that GUID, which the list order keeps.
                sb.AppendFormat("exec p_CreateWorkOrderNo '{0}'", gThisGUID);

                arr.Add(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Four tables lose the order's rows outright. Weighing records, weighing barcodes and
        /// completion barcodes are kept but flagged IsValid=0, which the weighing queries in this
        /// code filter on. Every statement matches on WorkOrderNo only.
        /// </summary>
        public void DeleteWorkOrderSQL(WorkOrderModel wom, ArrayList arr)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_WorkOrder WHERE WorkOrderNo='{0}'", SqlText(wom.WorkOrderNo));
                arr.Add(sb.ToString());

                sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_WorkOrderFormula WHERE WorkOrderNo='{0}'", SqlText(wom.WorkOrderNo));
                arr.Add(sb.ToString());

                sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_WorkOrderBlowdownRouting WHERE WorkOrderNo='{0}'", SqlText(wom.WorkOrderNo));
                arr.Add(sb.ToString());

                sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_WorkOrderProcess WHERE WorkOrderNo='{0}'", SqlText(wom.WorkOrderNo));
                arr.Add(sb.ToString());

                sb.Clear();
                sb.AppendFormat("update t_MFG_WeighingRecord set IsValid=0 where WorkOrderNo='{0}'", SqlText(wom.WorkOrderNo));
                arr.Add(sb.ToString());

                sb.Clear();
                sb.AppendFormat("update t_MFG_WeighingRecordBarcode set IsValid=0 where WorkOrderNo='{0}'", SqlText(wom.WorkOrderNo));
                arr.Add(sb.ToString());

                sb.Clear();
                sb.AppendFormat("update t_MFG_WorkOrderCompletionBarcode set IsValid=0 where WorkOrderNo='{0}'", SqlText(wom.WorkOrderNo));
                arr.Add(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        #region 查询方法

        /// <summary>
        /// With isDefault true, SearchModel is ignored and the list holds orders dated today plus
        /// orders from other days whose OrderState is below 3. Otherwise the search fields filter
        /// all orders.
        /// </summary>
        public DataTable GetWorkOrder(WorkOrderSearchModel SearchModel, bool isDefault)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();

                if (isDefault)
                {
                    sb.AppendLine("  select tb.id,tb.WorkOrderNo,tb.LineID [LineNo],convert(nvarchar(30),FormDate,23) OrderDate ,ProductNo FormulaCode,FormulaGUID,OrderBatchNum,cast(OrderWeight as float) OrderWeight,TargetBatchNum,FinishBatchNum");
                    // FinishWeight is the sum of the order's valid weighing values joined below, 0
                    // when there are none, and not the stored column of the same name.
                    sb.AppendLine(" ,cast(SUM(ISNULL(WeighingValue,0)) as float) FinishWeight,tb.StartTime,FinishTime,OrderState,RejectsWeight,tb.CreateTime,UpdateTime,SortID  ");
                    sb.AppendLine(" from");
                    sb.AppendLine(" (");
                    // OrderWeight is recomputed as the order's formula material weights summed and
                    // multiplied by TargetBatchNum, e.g. 10 and 15.5 with 4 target batches give
                    // 102. It is NULL when the order has no formula rows.
                    sb.AppendLine(" \tselect t1.*,SUM(t2.MaterialWeight)*t1.TargetBatchNum OrderWeight from");
                    sb.AppendLine("     (");
                    sb.AppendLine("         select id,WorkOrderNo,FormDate,LineID,ProductNo,FormulaGUID,OrderBatchNum,TargetBatchNum,FinishBatchNum");
                    sb.AppendLine("         ,FinishWeight,StartTime,FinishTime,OrderState,RejectsWeight,CreateTime,UpdateTime,SortID ");
                    // DATEADD(DAY,0,DATEDIFF(DAY,0,GETDATE())) is today at midnight, so this
                    // branch takes orders whose FormDate equals today's date with no time part.
                    sb.AppendLine("         from t_MFG_WorkOrder where FormDate=DATEADD(DAY,0,DATEDIFF(DAY,0,GETDATE()))  ");
                    sb.AppendLine("         union all");
                    sb.AppendLine("         select id,WorkOrderNo,FormDate,LineID,ProductNo,FormulaGUID,OrderBatchNum,TargetBatchNum,FinishBatchNum, FinishWeight,");
                    sb.AppendLine("        StartTime,FinishTime,OrderState,RejectsWeight,CreateTime,UpdateTime,SortID");
                    // The <> test keeps today's rows out of this branch, so UNION ALL adds no
                    // duplicates. A NULL FormDate falls out of both branches.
                    sb.AppendLine("         from t_MFG_WorkOrder where FormDate<>DATEADD(DAY,0,DATEDIFF(DAY,0,GETDATE())) and OrderState<3");
                    sb.AppendLine("     ) t1 left join t_MFG_WorkOrderFormula t2 on t2.[WorkOrderNo]=t1.WorkOrderNo");
                    sb.AppendLine("        group by t1.id,t1.WorkOrderNo,FormDate,LineID,ProductNo,FormulaGUID,OrderBatchNum,TargetBatchNum,FinishBatchNum,TargetBatchNum,FinishBatchNum,");
                    sb.AppendLine("        FinishWeight, t1.StartTime,FinishTime,OrderState,RejectsWeight,t1.CreateTime,t1.UpdateTime,SortID ");
                    sb.AppendLine(" ) tb ");
                    sb.AppendLine(" left join t_MFG_WeighingRecord tb2 on tb.WorkOrderNo=tb2.WorkOrderNo and tb2.IsValid=1");
                    sb.AppendLine(" group by tb.id,tb.WorkOrderNo,FormDate,tb.LineID,ProductNo,FormulaGUID,OrderBatchNum,TargetBatchNum,FinishBatchNum");
                    // Sorted by OrderState descending, then by SortID.
                    sb.AppendLine(" ,tb.StartTime,FinishTime,OrderState,OrderWeight,RejectsWeight,tb.CreateTime,UpdateTime,SortID order by OrderState desc,SortID");

                }
                else
                {
                    sb.AppendLine("  select tb.id,tb.WorkOrderNo,tb.LineID [LineNo],convert(nvarchar(30),FormDate,23) OrderDate ,ProductNo FormulaCode,FormulaGUID,OrderBatchNum,cast(OrderWeight as float) OrderWeight,TargetBatchNum,FinishBatchNum");
                    sb.AppendLine(" ,cast(SUM(ISNULL(WeighingValue,0)) as float) FinishWeight,tb.StartTime,FinishTime,OrderState,RejectsWeight,tb.CreateTime,UpdateTime,SortID  ");
                    sb.AppendLine(" from");
                    sb.AppendLine(" (");
                    sb.AppendLine(" \tselect t1.*,SUM(t2.MaterialWeight)*t1.TargetBatchNum OrderWeight from");
                    sb.AppendLine("     (");
                    sb.AppendLine("         select id,WorkOrderNo,FormDate,LineID,ProductNo,FormulaGUID,OrderBatchNum,TargetBatchNum,FinishBatchNum, FinishWeight,");
                    sb.AppendLine("        StartTime,FinishTime,OrderState,RejectsWeight,CreateTime,UpdateTime,SortID   from t_MFG_WorkOrder");
                    // Empty search text gives '%%', which keeps every non-null value.
                    sb.AppendLine(string.Format(" where WorkOrderNo like '%{0}%' ", SqlText(SearchModel.WorkOrderNo)));
                    sb.AppendLine(string.Format(" and ProductNo like '%{0}%'", SqlText(SearchModel.FormulaCode)));
                    if (!string.IsNullOrWhiteSpace(SearchModel.OrderDateFrom))
                    {
                        // Convert.ToDateTime parses the text using the current culture, and the
                        // result is rewritten as yyyy-MM-dd, dropping any time part. Text it
                        // cannot parse throws FormatException. Both bounds are inclusive.
                        sb.AppendLine(string.Format(" and FormDate>='{0}'  ", Convert.ToDateTime(SearchModel.OrderDateFrom).ToString("yyyy-MM-dd")));
                    }

                    if (!string.IsNullOrWhiteSpace(SearchModel.OrderDateTo))
                    {
                        sb.AppendLine(string.Format(" and FormDate<='{0}' ", Convert.ToDateTime(SearchModel.OrderDateTo).ToString("yyyy-MM-dd")));
                    }

                    if (!string.IsNullOrWhiteSpace(SearchModel.OrderState))
                    {
                        // OrderState may be a comma list such as 1,2. SqlIntList rebuilds it from
                        // parsed integers for the IN clause.
                        sb.AppendLine(string.Format(" and OrderState in ({0}) ", SqlIntList(SearchModel.OrderState)));
                    }
                    sb.AppendLine("     ) t1 left join t_MFG_WorkOrderFormula t2 on t2.[WorkOrderNo]=t1.WorkOrderNo");
                    sb.AppendLine("        group by t1.id,t1.WorkOrderNo,FormDate,LineID,ProductNo,FormulaGUID,OrderBatchNum,TargetBatchNum,FinishBatchNum,TargetBatchNum,FinishBatchNum,");
                    sb.AppendLine("        FinishWeight, t1.StartTime,FinishTime,OrderState,RejectsWeight,t1.CreateTime,t1.UpdateTime,SortID ");
                    sb.AppendLine(" ) tb ");
                    sb.AppendLine(" left join t_MFG_WeighingRecord tb2 on tb.WorkOrderNo=tb2.WorkOrderNo and tb2.IsValid=1");
                    sb.AppendLine(" group by tb.id,tb.WorkOrderNo,FormDate,tb.LineID,ProductNo,FormulaGUID,OrderBatchNum,TargetBatchNum,FinishBatchNum");
                    sb.AppendLine(" ,tb.StartTime,FinishTime,OrderState,OrderWeight,RejectsWeight,tb.CreateTime,UpdateTime,SortID order by OrderState desc,SortID");
                }

                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 检查料斗是否有配方包含的物料(完工包装界面需要判断)
        /// </summary>
        public bool CheckBucketMaterial(WorkOrderModel wom)
        {
            try
            {
                // Returns true when the formula has at least one entry with ScaleNo above 0 whose
                // material is held by no enabled channel of the machine; the left join leaves
                // tb.MaterialNo null for such entries. A FormulaCode with no formula or no such
                // entries gives 0 and false.
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(" select COUNT(*) ");
                sb.AppendLine(" from t_MFG_Formula t0 ");
                sb.AppendLine(" left join  t_MFG_FormulaEntry t1 ");
                sb.AppendLine(" on t1.MFormulaGUID=t0.[GUID]");
                sb.AppendLine(" left join");
                sb.AppendLine(" (");
                sb.AppendLine("     select t1.ChannelType,t1.ChannelNo,t2.MaterialNo ");
                sb.AppendLine("     from t_BAS_MachineChannels t1 ");
                sb.AppendLine("     left join t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                sb.AppendLine(string.Format("     where t1.MachineID='{0}' and t1.IsEnabled=1", SqlText(wom.MachineID)));
                // A match needs the channel type to equal the entry's ScaleNo and the material to
                // be the same, so a material loaded only under another channel type still counts
                // as missing.
                sb.AppendLine(" ) tb  on t1.ScaleNo=tb.ChannelType and t1.MaterialNo=tb.MaterialNo ");
                sb.AppendLine(string.Format(" where [FormulaCode]='{0}' and ScaleNo>0 and tb.MaterialNo is null", SqlText(wom.ProductNo)));

                int ct = int.Parse(db.ExecuteScalar(sb.ToString()).ToString());

                return ct > 0;
            }
            catch
            {
                throw;
            }
        }
        #endregion


    }
}
