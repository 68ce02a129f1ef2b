/*
 * Builds and runs T-SQL text for weighing, stock, scale-check, output and barcode reports, and
 * returns each result as a DataTable or DataSet. Every public method follows the same path: it
 * picks one of two query shapes from Mtd.IntegratedDbMode, splices the filter values into the
 * text, and hands the finished string to a new DB instance. In integrated mode the queries add
 * Corp and MachineID filters taken from Mtd.BU_Code and Mtd.MachineID; the other mode has no such
 * filters. Free-text filters pass through EscapeSql before they are placed inside quoted literals,
 * and dates are formatted in C#. Two methods first build a column list from the data and then
 * pivot on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using dbHelper;
using System.Data.SqlClient;
using Common;

namespace AutoScale.DAL.Forms
{
    //class:配料明细报表
    public class D_Rpt_WeighingRecord
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted T-SQL literal; for
        /// example, O'Neil becomes O''Neil, and null stays null. It leaves %, _ and [ untouched, so
        /// inside LIKE patterns they still act as wildcards.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns one row per work order and batch, with one column per material, using two
        /// queries. The first lists the distinct materials and channels and also hands them back
        /// through dt; the second pivots the weighing values onto those materials. Both queries use
        /// the same work-order substring and optional time filter, so the column list matches the
        /// pivoted data.
        /// </summary>
        public DataTable GetWeighingRecord(string WorkOrderNo, string FromTime, string ToTime, ref DataTable dt)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                // Material numbers come back already wrapped in brackets. Rows with an empty
                // material are left out, so no blank pivot column appears. DISTINCT covers
                // material and channel together, so a material used on two channels appears twice
                // here.
                sb.AppendFormat("select distinct '['+MaterialNo+']' as MaterialNo,ChannelNo from t_MFG_WeighingRecord where WorkOrderNo like '%{0}%' and MaterialNo<>''", EscapeSql(WorkOrderNo));
                // The time window applies only when FromTime has text; ToTime is then used as
                // given.
                if (!string.IsNullOrWhiteSpace(FromTime))
                    sb.AppendFormat(" and WeighTime>='{0}' and WeighTime<='{1}'", EscapeSql(FromTime), EscapeSql(ToTime));
                sb.Append(" order by ChannelNo");
                // dt is overwritten with the material and channel list, so the caller can see the
                // channel order alongside the pivot result.
                dt = db.ExecuteDataTable(sb.ToString());

                List<string> materialNoLst = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    string materialNo = dr["MaterialNo"].ToString();
                    // Strips the brackets added in SQL, doubles any ] inside the name and wraps it
                    // again, so it is a valid quoted identifier for PIVOT; for example, [A]1]
                    // becomes A]1 and then [A]]1].
                    string col = "[" + materialNo.Substring(1, materialNo.Length - 2).Replace("]", "]]") + "]";
                    // Drops the repeats caused by one material on several channels, and keeps the
                    // first-seen order, which is channel order, for the columns.
                    if (!materialNoLst.Contains(col)) materialNoLst.Add(col);
                }
                string materislNos = string.Join(",", materialNoLst);
                // With no materials the PIVOT IN list would be empty, so an empty table with only
                // WorkOrderNo and Batch is returned instead; 1=0 matches no row but still yields
                // the schema.
                if (materialNoLst.Count == 0)
                    return db.ExecuteDataTable("select WorkOrderNo,Batch from t_MFG_WeighingRecord where 1=0");

                sb.Clear();
                sb.AppendFormat("select WorkOrderNo,Batch,{0} from (select WorkOrderNo,Batch,MaterialNo, ", materislNos);
                // Each cell is a string: the weight times 1000 rounded to one decimal, a bar, then
                // the IsError flag. For example, 0.0125 with IsError 0 gives 12.5|0, and the
                // caller must split on the bar to get the weight and the flag.
                sb.AppendFormat(" CAST(CAST(WeighingValue*1000 AS DECIMAL(10,1)) AS VARCHAR)+'|'+CAST(IsError AS varchar) WeighingValue from t_MFG_WeighingRecord where WorkOrderNo like '%{0}%' and MaterialNo<>''", EscapeSql(WorkOrderNo));
                if (!string.IsNullOrWhiteSpace(FromTime))
                    sb.AppendFormat(" and WeighTime>='{0}' and WeighTime<='{1}'", EscapeSql(FromTime), EscapeSql(ToTime));
                // PIVOT requires an aggregate, so MAX is used over the strings. When one work
                // order, batch and material has several rows, the value that sorts last as text
                // wins. Rows are ordered by work order, then batch.
                sb.AppendFormat(") p Pivot(MAX(WeighingValue) For MaterialNo in ({0})) AS pvt order by WorkOrderNo,Batch", materislNos);
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Hands the detail report to a stored procedure and passes the filters by position; the
        /// integrated procedure takes two extra trailing arguments for business unit and machine.
        /// </summary>
        public DataSet GetWeighingRecord2(string WorkOrderNo, DateTime FromTime, DateTime ToTime, string FormulaCode, string FormulaName)
        {
            try
            {
                // The procedure's effectiveness flag is always sent as 1.
                int IsEffective = 1;
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                // Times are formatted to the minute, so any seconds in FromTime or ToTime are
                // dropped before they reach the procedure.
                if (!Mtd.IntegratedDbMode)
                    sb.AppendFormat("EXEC p_GetWeighingRecord '{0}','{1}','{2}',{3},'{4}','{5}'", EscapeSql(WorkOrderNo), FromTime.ToString("yyyy-MM-dd HH:mm"), ToTime.ToString("yyyy-MM-dd HH:mm"), IsEffective, EscapeSql(FormulaCode), EscapeSql(FormulaName));
                else
                    sb.AppendFormat("EXEC p_IGetWeighingRecord '{0}','{1}','{2}',{3},'{4}','{5}','{6}',{7}", EscapeSql(WorkOrderNo), FromTime.ToString("yyyy-MM-dd HH:mm"), ToTime.ToString("yyyy-MM-dd HH:mm"), IsEffective, EscapeSql(FormulaCode), EscapeSql(FormulaName), Mtd.BU_Code, Mtd.MachineID);
                // This method calls Query and returns its DataSet as is, while most other methods
                // here call ExecuteDataTable.
                return db.Query(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        // 人工配料历史
        public DataTable GetManualWeighingRecord(DateTime From, DateTime To)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Both bounds are formatted with the shared database date format, and both are
                // inclusive in the WHERE clause.
                string dtFromStr = From.ToString(DateFormatConst.DBDateTimeFormat);
                string dtToStr = To.ToString(DateFormatConst.DBDateTimeFormat);
                if (!Mtd.IntegratedDbMode)
                {
                    // Manual weighings are rows whose work order is the literal ManualWeighed.
                    // Values are multiplied by 1000 with null treated as 0, and only this mode
                    // casts them to float.
                    sb.AppendLine(" SELECT [MaterialNo],cast(isnull([WeighingValue],0)*1000 as float) WeighingValue,[WeighTime] "); 
                    sb.AppendLine(" FROM [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] where WorkOrderNo = 'ManualWeighed'");
                    sb.AppendLine(string.Format(" and WeighTime>='{0}' and WeighTime<='{1}'", dtFromStr, dtToStr));
                }
                else
                {
                    sb.AppendLine(" SELECT [MaterialNo],isnull([WeighingValue],0)*1000 WeighingValue,[WeighTime] ");
                    sb.AppendLine(" FROM [PMS].[dbo].[t_MFG_WeighingRecord] where WorkOrderNo = 'ManualWeighed'");
                    sb.AppendLine(string.Format(" and WeighTime>='{0}' and WeighTime<='{1}'", dtFromStr, dtToStr));
                    // In integrated mode the rows are also limited to the current business unit
                    // and machine.
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        // 工单成本
        public DataTable GetWordOrderCost(string WorkOrderNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Passes the escaped work order and Mtd.MachineType to a stored procedure; the
                // integrated procedure also receives the business unit and machine.
                if (!Mtd.IntegratedDbMode)
                    sb.AppendFormat("exec p_GetWeighingRecordAndStock '" + EscapeSql(WorkOrderNo) + "'," + Mtd.MachineType);
                else
                    sb.AppendFormat("exec p_IGetWeighingRecordAndStock '{0}',{1},'{2}',{3}", EscapeSql(WorkOrderNo), Mtd.MachineType, Mtd.BU_Code, Mtd.MachineID);

                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        //class:配料明细报表
        public DataSet GetWeighingBarcode(string batchBarcode)
        {
            try
            {
                // Weights are scaled by 1000 except when FunctionType is 3 and MachineType is 99,
                // where they stay unscaled. For example, a BatchWeight of 0.25 shows as 250
                // normally and as 0.25 in that case.
                decimal factor = 1000;
                if (Mtd.FunctionType == 3 && Mtd.MachineType == 99) factor = 1;
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    // With MeterDigits of 3 the values are cast to float and keep their precision.
                    // Any other setting rounds them to one decimal through decimal(18,1), so
                    // 0.25004 scaled by 1000 shows as 250.0.
                    if (Mtd.MeterDigits == 3)
                        sb.AppendLine(string.Format(" select w.WorkOrderNo,w.Batch,cast(w.BatchWeight*{0} as float) BatchWeight,w.Barcode,w.MaterialNo,cast(b.WeighingValue*{0} as float) WeighingValue", factor));
                    else
                        sb.AppendLine(string.Format(" select w.WorkOrderNo,w.Batch,cast(w.BatchWeight*{0} as decimal(18,1)) BatchWeight,w.Barcode,w.MaterialNo,cast(b.WeighingValue*{0} as decimal(18,1)) WeighingValue", factor));
                    sb.AppendLine(" ,b.Barcode as MaterialBarcode,w.CreateTime from ");
                    // Inner set w holds one row per completion barcode and per valid weighing
                    // record of the same work order and batch, so a batch with five weighed
                    // materials yields five rows. A barcode with no weighing record still yields
                    // one row, with a null material.
                    sb.AppendLine(" 	(SELECT l.[id] ");
                    sb.AppendLine("       ,l.[WorkOrderNo] ");
                    sb.AppendLine("       ,l.[Batch] ");
                    sb.AppendLine("       ,l.[BatchWeight] ");
                    sb.AppendLine("       ,l.[Barcode] ");
                    sb.AppendLine("       ,l.[CreateTime] ");
                    sb.AppendLine(" 	  ,r2.ChannelNo ");
                    sb.AppendLine(" 	  ,r2.MaterialNo ");
                    sb.AppendLine(" 	  ,r2.WeighingValue ");
                    sb.AppendLine("    FROM [dbo].[t_MFG_WorkOrderCompletionBarcode] l ");
                    sb.AppendLine("   left join [dbo].[t_MFG_WeighingRecord]  r2 ");
                    sb.AppendLine("   on l.WorkOrderNo=r2.WorkOrderNo ");
                    sb.AppendLine("   and l.Batch=r2.Batch ");
                    sb.AppendLine("   and r2.IsValid=1 ");
                    // The barcode filter is a prefix match: the given text followed by any
                    // characters.
                    sb.AppendLine(string.Format("   where l.Barcode like '{0}%') w ", EscapeSql(batchBarcode)));
                    // Each material row is then matched to its material barcode by work order,
                    // batch and channel. The left join keeps rows with no material barcode, and
                    // several valid material barcodes on one channel multiply the row.
                    sb.AppendLine("   left join [dbo].[t_MFG_WeighingRecordBarcode] b ");
                    sb.AppendLine("   on w.WorkOrderNo=b.WorkOrderNo ");
                    sb.AppendLine("   and w.Batch=b.Batch ");
                    sb.AppendLine("   and w.ChannelNo=b.ChannelNo ");
                    sb.AppendLine("   and b.IsValid=1");
                    // Sorting puts all batches of a material together within each work order.
                    sb.AppendLine("   order by w.WorkOrderNo,w.MaterialNo,w.Batch ");
                }
                else
                {
                    // This mode never casts the values, so their precision follows the stored
                    // column type times the factor.
                    sb.AppendLine(string.Format(" select w.WorkOrderNo,w.Batch,w.BatchWeight*{0} BatchWeight,w.Barcode,w.MaterialNo,b.WeighingValue*{0} WeighingValue", factor));
                    sb.AppendLine(" ,b.Barcode as MaterialBarcode,w.CreateTime from ");
                    sb.AppendLine(" 	(SELECT l.[id] ");
                    sb.AppendLine("       ,l.[WorkOrderNo] ");
                    sb.AppendLine("       ,l.[Batch] ");
                    sb.AppendLine("       ,l.[BatchWeight] ");
                    sb.AppendLine("       ,l.[Barcode] ");
                    sb.AppendLine("       ,l.[CreateTime] ");
                    sb.AppendLine(" 	  ,r2.ChannelNo ");
                    sb.AppendLine(" 	  ,r2.MaterialNo ");
                    sb.AppendLine(" 	  ,r2.WeighingValue ");
                    sb.AppendLine(" 	  ,l.Corp,l.MachineID");
                    sb.AppendLine("   FROM PMS.[dbo].[t_MFG_WorkOrderCompletionBarcode] l ");
                    sb.AppendLine("   left join PMS.[dbo].[t_MFG_WeighingRecord]  r2 ");
                    sb.AppendLine("   on l.WorkOrderNo=r2.WorkOrderNo ");
                    sb.AppendLine("   and l.Batch=r2.Batch ");
                    // The join also requires matching Corp and MachineID, so records from other
                    // units or machines that share the work order and batch are not mixed in.
                    sb.AppendLine("   and r2.Corp = l.Corp and r2.MachineID = l.MachineID and r2.IsValid=1");
                    sb.AppendLine(string.Format("   where l.Barcode like '{0}%' ", EscapeSql(batchBarcode)));
                    // Completion barcodes are limited to the current unit and machine before the
                    // joins.
                    sb.AppendLine(string.Format(" 	and l.Corp='{0}' and l.MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                    sb.AppendLine("   ) w");
                    sb.AppendLine("   left join PMS.[dbo].[t_MFG_WeighingRecordBarcode] b ");
                    sb.AppendLine("   on w.WorkOrderNo=b.WorkOrderNo ");
                    sb.AppendLine("   and w.Batch=b.Batch ");
                    sb.AppendLine("   and w.ChannelNo=b.ChannelNo ");
                    sb.AppendLine("   and b.IsValid=1");
                    sb.AppendLine("   and b.Corp= w.Corp and b.MachineID=w.MachineID");
                    sb.AppendLine("   order by w.WorkOrderNo,w.MaterialNo,w.Batch ");
                }
                return db.Query(sb.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //进仓明细
        public DataTable GetStockInRecord(string MaterialNo, DateTime From, DateTime To)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                string dtFromStr = From.ToString(DateFormatConst.DBDateTimeFormat);
                string dtToStr = To.ToString(DateFormatConst.DBDateTimeFormat);
                if (!Mtd.IntegratedDbMode)
                {
                    // UnitBarcodeWeight falls back to the stock row's Qty when the barcode has no
                    // entry in the barcode table. The standalone result also carries LotNo, which
                    // the integrated one does not.
                    sb.AppendLine("select BucketNo,t1.MaterialNo,ISNULL(t2.UnitBarcodeWeight,t1.Qty) UnitBarcodeWeight,t1.Barcode,t1.CreateTime,t2.ExpirationDate,t2.LotNo  ");
                    sb.AppendLine(" from t_BAS_BucketStock t1 left join t_BAS_MaterialBarcode t2 on t1.Barcode=t2.Barcode");
                    // The creation-time bounds are inclusive, and the material filter is a
                    // substring match, so an empty MaterialNo matches every row.
                    sb.AppendFormat("where t1.CreateTime>='{0}' and t1.CreateTime<='{1}' and t1.MaterialNo like '%{2}%'", dtFromStr, dtToStr, EscapeSql(MaterialNo));
                }
                else
                {
                    sb.AppendLine("select BucketNo,t1.MaterialNo,ISNULL(t2.UnitBarcodeWeight,t1.Qty) UnitBarcodeWeight,t1.Barcode,t1.CreateTime,t2.ExpirationDate  ");
                    sb.AppendLine(" from LineInventory.dbo.t_BAS_BucketStock t1 left join LineInventory.dbo.t_BAS_MaterialBarcode t2 on t1.Barcode=t2.Barcode");
                    sb.AppendFormat("where t1.CreateTime>='{0}' and t1.CreateTime<='{1}' and t1.MaterialNo like '%{2}%'", dtFromStr, dtToStr, EscapeSql(MaterialNo));
                    // Integrated rows are limited to the current business unit and machine.
                    sb.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                }

                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        //产量统计
        public DataTable GetMicroMaterialRecord(DateTime From, DateTime To, int iType, string MaterialNo)
        {
            try
            {
                DB db = new DB();
                // From is cut to its midnight and To is moved to the next midnight, and the query
                // compares with >= and <. Every moment of both the From day and the To day is
                // therefore counted.
                DateTime dtFrom = From;
                DateTime dtTo = To.AddDays(1);
                string dtFromStr = dtFrom.ToString("yyyy-MM-dd 00:00:00");
                string dtToStr = dtTo.ToString("yyyy-MM-dd 00:00:00");
                // The grouping key is placed inside the dynamic SQL string, which is why its
                // quotes are doubled. iType 0 groups by year, 1 by year-month, and any other value
                // by year-month-day. Month and day are not zero-padded, so the third month gives a
                // key ending in -3.
                string selcetStr = "";
                if (iType == 0)
                {
                    //统计年度
                    selcetStr = " convert(nvarchar(4),year([WeighTime])) ";
                }
                else if (iType == 1)
                {
                    //统计月份 MM
                    selcetStr = " convert(nvarchar(4),year([WeighTime]))+''-''+convert(nvarchar(2),month([WeighTime])) ";
                }
                else
                {
                    //统计日
                    selcetStr = " convert(nvarchar(4),year([WeighTime]))+''-''+convert(nvarchar(2),month([WeighTime]))+''-''+convert(nvarchar(2),day([WeighTime])) ";
                }

                // The batch runs in two steps. It first collects the distinct material labels into
                // #T1 and turns them into three lists, then builds and runs a dynamic PIVOT, since
                // PIVOT needs its columns spelled out.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" DECLARE @ColName varchar(4000) ");
                sb.AppendLine(" DECLARE @ColNames varchar(4000) ");
                sb.AppendLine(" DECLARE @ColNameAdd varchar(4000) ");
                sb.AppendLine(" DECLARE @selectSQL nvarchar(4000) ");
                sb.AppendLine(" DECLARE @dtFrom varchar(20) ");
                sb.AppendLine(" DECLARE @dtTo varchar(20) ");
                sb.AppendLine(" DECLARE @MaterialNo nvarchar(50) ");
                sb.AppendLine(" BEGIN ");
                // NOCOUNT suppresses the row-count messages of the setup statements, and
                // XACT_ABORT makes any runtime error roll back the whole transaction.
                sb.AppendLine("     SET NOCOUNT ON; ");
                sb.AppendLine("     SET XACT_ABORT ON; ");
                sb.AppendLine("     SET @ColName='' ");
                sb.AppendLine("     SET @ColNames='' ");
                sb.AppendLine("     SET @ColNameAdd='' ");
                sb.AppendLine("     SET @selectSQL='' ");
                sb.AppendLine(string.Format(" set @dtFrom='{0}' ", dtFromStr));
                sb.AppendLine(string.Format(" set @dtTo='{0}' ", dtToStr));
                // EscapeSql makes the value fit this outer literal. The dynamic query later
                // doubles its quotes again with REPLACE, because there it sits inside a second,
                // nested literal.
                sb.AppendLine(string.Format(" set @MaterialNo='{0}' ", EscapeSql(MaterialNo)));
                sb.AppendLine("     BEGIN TRAN ");
                if (!Mtd.IntegratedDbMode)
                {
                    sb.AppendLine("         BEGIN ");
                    // Each label is the material number, a dash and the part name, with the text
                    // NULL when no part matches. The pivoted subquery builds the same label, so
                    // its values line up with these column names.
                    sb.AppendLine("             select distinct t1.MaterialNo+'-'+ISNULL(t2.PartName,'NULL') AS MaterialNo into #T1 from [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] t1 left join [BELLATIA_V5].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo  ");
                    sb.AppendLine("             where [MaterialNo] like '%'+ @MaterialNo +'%' and [WeighTime]>=@dtFrom and [WeighTime]<@dtTo ");
                    // Three lists are built from #T1 in the same order: bracketed names for the
                    // PIVOT IN clause, ISNULL(name,0) aliased back to the name for the select
                    // list, and ISNULL terms joined with + for Total. For labels A-x and B-y these
                    // become [A-x],[B-y], then ISNULL([A-x],0) [A-x],ISNULL([B-y],0) [B-y], then
                    // ISNULL([A-x],0)+ISNULL([B-y],0).
                    sb.AppendLine("             select @ColName=@ColName+'['+REPLACE(MaterialNo,']',']]')+'],' from #T1 order by [MaterialNo] ");
                    sb.AppendLine("             select @ColNames=@ColNames+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0) '+'['+REPLACE(MaterialNo,']',']]')+']'+',' from #T1 order by [MaterialNo] ");
                    sb.AppendLine("             select @ColNameAdd=@ColNameAdd+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0)'+'+' from #T1 order by [MaterialNo] ");
                    sb.AppendLine("             truncate table #T1 ");
                    sb.AppendLine("             drop table #T1 ");
                    sb.AppendLine("         END ");
                    // Each list ends with a spare comma or plus, which is cut off here. An empty
                    // list is skipped so that LEFT is never given a negative length.
                    sb.AppendLine("         if(@ColName<>'') set @ColName=LEFT(@ColName,LEN(@ColName)-1) ");
                    sb.AppendLine("         if(@ColNames<>'') set @ColNames=LEFT(@ColNames,LEN(@ColNames)-1) ");
                    sb.AppendLine("         if(@ColNameAdd<>'') set @ColNameAdd=left(@ColNameAdd,LEN(@ColNameAdd)-1) ");
                    sb.AppendLine("         BEGIN ");
                    // The dynamic query sums weight times 1000 per time key and label, and pivots
                    // the labels into columns. It replaces missing cells with 0, adds a Total
                    // column, and orders rows by the time key as text.
                    sb.AppendLine("             set @selectSQL='select ConsumptionTime,'+@ColNames+', '+@ColNameAdd+' Total from   ");
                    sb.AppendLine("             ( ");
                    sb.AppendLine(string.Format(" SELECT {0} as ConsumptionTime,MaterialNo+''-''+ISNULL(PartName,''NULL'') as MaterialNo,sum(cast([WeighingValue]*1000 as float)) as ConsumptionWeight FROM [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] t1 ", selcetStr));
                    sb.AppendLine("             left join [BELLATIA_V5].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo   ");
                    sb.AppendLine(string.Format(" where [MaterialNo] like ''%'+REPLACE(@MaterialNo,'''','''''')+'%'' and [WeighTime]>='''+@dtFrom+''' and [WeighTime]<'''+@dtTo+''' group by {0},MaterialNo+''-''+ISNULL(PartName,''NULL'')  ", selcetStr));
                    sb.AppendLine("             ) p ");
                    sb.AppendLine("             Pivot(SUM([ConsumptionWeight]) For [MaterialNo] in ('+@ColName+')) AS pvt ");
                    sb.AppendLine("             order by [ConsumptionTime]' ");
                    sb.AppendLine("         END ");
                    // With no matching material the lists are empty and the pivot would be
                    // invalid. In that case a query that returns no rows, with only a MaterialNo
                    // column, runs instead.
                    sb.AppendLine("         if @ColName='' or @ColNameAdd='' ");
                    sb.AppendLine("             BEGIN ");
                    sb.AppendLine("                 set @selectSQL='select MaterialNo from [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] where [id]<0' ");
                    sb.AppendLine("             END ");
                    sb.AppendLine("         EXEC sp_executesql @selectSQL ");
                }
                else
                {
                    // Integrated mode adds unit and machine variables. They are used directly for
                    // #T1 and concatenated as text into the dynamic query.
                    sb.AppendLine(" DECLARE @Corp varchar(50) ");
                    sb.AppendLine(" DECLARE @MachineID int ");
                    sb.AppendLine(string.Format(" set @Corp='{0}' ", Mtd.BU_Code));
                    sb.AppendLine(string.Format(" set @MachineID={0} ", Mtd.MachineID));
                    sb.AppendLine("         BEGIN ");
                    sb.AppendLine("             select distinct t1.MaterialNo+'-'+ISNULL(t2.PartName,'NULL') AS MaterialNo into #T1   ");
                    sb.AppendLine("             from [PMS].[dbo].[t_MFG_WeighingRecord] t1 ");
                    sb.AppendLine("             left join [LineInventory].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo");
                    sb.AppendLine("             where [MaterialNo] like '%'+ @MaterialNo +'%' and [WeighTime]>=@dtFrom and [WeighTime]<@dtTo ");
                    // Only valid records count in this mode, both for the column list and for the
                    // summed values, so the two stay consistent.
                    sb.AppendLine("             and t1.IsValid=1");
                    sb.AppendLine("             and t1.Corp=@Corp and t1.MachineID=@MachineID");
                    sb.AppendLine("             select @ColName=@ColName+'['+REPLACE(MaterialNo,']',']]')+'],' from #T1 order by [MaterialNo] ");
                    sb.AppendLine("             select @ColNames=@ColNames+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0) '+'['+REPLACE(MaterialNo,']',']]')+']'+',' from #T1 order by [MaterialNo] ");
                    sb.AppendLine("             select @ColNameAdd=@ColNameAdd+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0)'+'+' from #T1 order by [MaterialNo] ");
                    sb.AppendLine("             truncate table #T1 ");
                    sb.AppendLine("             drop table #T1 ");
                    sb.AppendLine("         END ");
                    sb.AppendLine("         if(@ColName<>'') set @ColName=LEFT(@ColName,LEN(@ColName)-1) ");
                    sb.AppendLine("         if(@ColNames<>'') set @ColNames=LEFT(@ColNames,LEN(@ColNames)-1) ");
                    sb.AppendLine("         if(@ColNameAdd<>'') set @ColNameAdd=left(@ColNameAdd,LEN(@ColNameAdd)-1) ");
                    sb.AppendLine("         BEGIN ");
                    sb.AppendLine("             set @selectSQL='select ConsumptionTime,'+@ColNames+', '+@ColNameAdd+' Total from   ");
                    sb.AppendLine("             ( ");
                    sb.AppendLine(string.Format("           SELECT {0} as ConsumptionTime,MaterialNo+''-''+ISNULL(PartName,''NULL'') as MaterialNo,sum(cast([WeighingValue]*1000 as float)) as ConsumptionWeight  ", selcetStr));
                    sb.AppendLine("             FROM [PMS].[dbo].[t_MFG_WeighingRecord] t1");
                    sb.AppendLine("             left join [LineInventory].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo   ");
                    sb.AppendLine("             where [MaterialNo] like ''%'+REPLACE(@MaterialNo,'''','''''')+'%'' and [WeighTime]>='''+@dtFrom+''' and [WeighTime]<'''+@dtTo+'''   ");
                    sb.AppendLine("             and t1.IsValid=1");
                    // MachineID is cast to text so it can be joined into the dynamic string.
                    sb.AppendLine("             and t1.Corp=''' + @Corp + ''' and t1.MachineID=' + cast(@MachineID as varchar(10)) +'");
                    sb.AppendLine(string.Format("             group by {0},MaterialNo+''-''+ISNULL(PartName,''NULL'')", selcetStr));
                    sb.AppendLine("             ) p ");
                    sb.AppendLine("             Pivot(SUM([ConsumptionWeight]) For [MaterialNo] in ('+@ColName+')) AS pvt ");
                    sb.AppendLine("             order by [ConsumptionTime]' ");
                    sb.AppendLine("         END ");
                    sb.AppendLine("         if @ColName='' or @ColNameAdd='' ");
                    sb.AppendLine("             BEGIN ");
                    // The empty fallback keeps the same unit, machine and validity filters, and
                    // id<0 still makes it match nothing.
                    sb.AppendLine("                 set @selectSQL='select MaterialNo from [PMS].[dbo].[t_MFG_WeighingRecord] where [id]<0 ");
                    sb.AppendLine("                 and IsValid=1 ");
                    sb.AppendLine("                 and Corp=''' + @Corp + ''' and MachineID=' + cast(@MachineID as varchar(10)) +''");
                    sb.AppendLine("             END ");
                    sb.AppendLine("         EXEC sp_executesql @selectSQL ");
                }
                // The commit comes after the dynamic query, so the temp-table work and the result
                // query share one transaction.
                sb.AppendLine("     COMMIT TRAN ");
                sb.AppendLine(" END ");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        //class:校秤报表
        public DataTable GetScaleCheckRecord(DateTime From, DateTime To)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                string fromStr = From.ToString(DateFormatConst.DBDateTimeFormat);
                string toStr = To.ToString(DateFormatConst.DBDateTimeFormat);
                if (!Mtd.IntegratedDbMode)
                {
                    // IsError is Y when RealValue lies outside StandardValue plus or minus
                    // Tolerance, and values exactly on either limit pass. For example, a standard
                    // of 100 with a tolerance of 0.5 gives N for 100.5 and Y for 100.6.
                    sb.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
                    // DENSE_RANK numbers records by EndTime, so rows sharing an EndTime get the
                    // same RecordNo and the numbers have no gaps. MeterDigits 3 keeps float
                    // values; any other setting rounds to one decimal.
                    if (Mtd.MeterDigits == 3)
                        sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [EndTime]) AS RecordNo,[ScaleNo],cast([Tolerance] as float) Tolerance,cast([StandardValue] as float)StandardValue,cast([RealValue] as float) RealValue,[StartTime],[EndTime] ");
                    else
                        sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [EndTime]) AS RecordNo,[ScaleNo],cast([Tolerance] as decimal(18,1)) Tolerance,cast([StandardValue] as decimal(18,1))StandardValue,cast([RealValue] as decimal(18,1)) RealValue,[StartTime],[EndTime] ");
                    // Both EndTime bounds are exclusive here, unlike the inclusive ranges in the
                    // stock and manual-weighing queries.
                    sb.AppendLine(string.Format(" FROM [BELLATIA_V5].[dbo].[t_MFG_EmptyBucketCheckScale] where [EndTime]>'{0}' and [EndTime]<'{1}') tb ", fromStr.ToString(), toStr.ToString()));
                }
                else
                {
                    sb.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
                    // Integrated mode returns Corp and MachineID as extra columns, ranks by them
                    // before EndTime, and does not cast the values.
                    sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [Corp],[MachineID],[EndTime]) AS RecordNo,[Corp],[MachineID],[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
                    sb.AppendLine(string.Format(" FROM [PMS].[dbo].[t_MFG_EmptyBucketCheckScale] where [Corp]='{0}' and [MachineID]={1} and [EndTime]>'{2}' and [EndTime]<'{3}') tb ", Mtd.BU_Code, Mtd.MachineID, fromStr.ToString(), toStr.ToString()));
                }
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        //class:自动校秤报表
        public DataTable GetAutoCheckScaleRecord(DateTime From, DateTime To)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                string fromStr = From.ToString(DateFormatConst.DBDateTimeFormat);
                string toStr = To.ToString(DateFormatConst.DBDateTimeFormat);
                if (!Mtd.IntegratedDbMode)
                {
                    // Same shape and error rule as the scale-check report, but read from the
                    // automatic check table, with exclusive EndTime bounds.
                    sb.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
                    if (Mtd.MeterDigits == 3)
                        sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [EndTime]) AS RecordNo,[ScaleNo],cast([Tolerance] as float) Tolerance,cast([StandardValue] as float)StandardValue,cast([RealValue] as float) RealValue,[StartTime],[EndTime] ");
                    else
                        sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [EndTime]) AS RecordNo,[ScaleNo],cast([Tolerance] as decimal(18,1)) Tolerance,cast([StandardValue] as decimal(18,1))StandardValue,cast([RealValue] as decimal(18,1)) RealValue,[StartTime],[EndTime] ");
                    sb.AppendLine(string.Format(" FROM [BELLATIA_V5].[dbo].[t_MFG_AutoCheckScaleRecord] where [EndTime]>'{0}' and [EndTime]<'{1}') tb ", fromStr.ToString(), toStr.ToString()));
                }
                else
                {
                    sb.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
                    // As in the scale-check report, integrated ranking restarts its ordering by
                    // unit and machine, and the values are returned uncast.
                    sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [Corp],[MachineID],[EndTime]) AS RecordNo,[Corp],[MachineID],[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
                    sb.AppendLine(string.Format(" FROM [PMS].[dbo].[t_MFG_AutoCheckScaleRecord] where [Corp]='{0}' and [MachineID]={1} and [EndTime]>'{2}' and [EndTime]<'{3}') tb ", Mtd.BU_Code, Mtd.MachineID, fromStr.ToString(), toStr.ToString()));
                }
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 批次条码打印
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        public DataTable GetPrintBarcode(string WorkOrderNo, DateTime? From, DateTime? To, string FormulaCode)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                // Convert.ToDateTime turns a null From or To into DateTime.MinValue before
                // formatting.
                string fromStr = Convert.ToDateTime(From).ToString(DateFormatConst.DBDateTimeFormat);
                string toStr = Convert.ToDateTime(To).ToString(DateFormatConst.DBDateTimeFormat);
                if (!Mtd.IntegratedDbMode)
                {
                    // Null columns get defaults so every printed field has a value: empty text,
                    // batch 0, weight 0, and a fixed creation time when CreateTime is missing.
                    sb.AppendLine(" select isnull(t1.[Barcode],'') Barcode,isnull(t1.[WorkOrderNo],'') WorkOrderNo,isnull(t1.[Batch],0) Batch,isnull(t2.BatchWeight,0) BatchWeight ");
                    sb.AppendLine(" ,isnull(t1.CreateTime,'2000-1-1') WeighingTime ,isnull(t4.FormulaCode,'') FormulaNo,isnull(t4.FormulaName,'') FormulaName,isnull(t4.ProductNo,'') ProductNo ");
                    sb.AppendLine(" from [BELLATIA_V5].[dbo].[t_MFG_WorkOrderCompletionBarcode] t1 ");
                    sb.AppendLine(" left join ");
                    sb.AppendLine(" ( ");
                    // Batch weight is the sum of the valid weighing values for that work order and
                    // batch, times 1000 and rounded to one decimal; for example, 0.1204 and 0.1302
                    // sum to 0.2506 and give 250.6.
                    sb.AppendLine("   select [WorkOrderNo],[Batch],cast(sum(isnull([WeighingValue],0))*1000 as decimal(10,1)) BatchWeight ");
                    sb.AppendLine("   from [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] ");
                    sb.AppendLine("   where [IsValid]=1 group by [WorkOrderNo],[Batch] ");
                    sb.AppendLine("  ) t2 ");
                    sb.AppendLine("  on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch ");
                    // The formula is reached through the work order's FormulaGUID.
                    sb.AppendLine("  left join [BELLATIA_V5].[dbo].[t_MFG_WorkOrder] t3 ");
                    sb.AppendLine("  on t1.WorkOrderNo=t3.WorkOrderNo ");
                    sb.AppendLine("  left join [BELLATIA_V5].[dbo].[t_MFG_Formula] t4 ");
                    sb.AppendLine("  on t3.FormulaGUID=t4.GUID ");
                    // BETWEEN includes both bounds.
                    sb.AppendLine(string.Format("  where (t1.[CreateTime] between '{0}' and '{1}')  ", fromStr, toStr));
                    sb.AppendLine(string.Format("  and t1.[WorkOrderNo] like '%{0}%' ", EscapeSql(WorkOrderNo)));
                    // The formula filter tests t4 in WHERE. A barcode whose work order has no
                    // linked formula therefore has a null code and is left out, even when
                    // FormulaCode is empty.
                    sb.AppendLine(string.Format("  and t4.FormulaCode like '%{0}%' ", EscapeSql(FormulaCode)));
                }
                else
                {
                    sb.AppendLine(" select isnull(t1.[Barcode],'') Barcode,isnull(t1.[WorkOrderNo],'') WorkOrderNo,isnull(t1.[Batch],0) Batch,isnull(t2.BatchWeight,0) BatchWeight ");
                    sb.AppendLine(" ,isnull(t1.CreateTime,'2000-1-1') WeighingTime ,isnull(t4.FormulaCode,'') FormulaNo,isnull(t4.FormulaName,'') FormulaName,isnull(t4.ProductNo,'') ProductNo ");
                    sb.AppendLine(" from [PMS].[dbo].[t_MFG_WorkOrderCompletionBarcode] t1 ");
                    sb.AppendLine(" left join ");
                    sb.AppendLine(" ( ");
                    sb.AppendLine("   select [WorkOrderNo],[Batch],cast(sum(isnull([WeighingValue],0))*1000 as decimal(10,1)) BatchWeight ");
                    sb.AppendLine("   from [PMS].[dbo].[t_MFG_WeighingRecord] ");
                    // The batch-weight sum is limited to the current unit and machine, while the
                    // work order and formula tables are the same as in the standalone branch.
                    sb.AppendLine(string.Format("   where [IsValid]=1 and [Corp]='{0}' and [MachineID]={1} group by [WorkOrderNo],[Batch] ", Mtd.BU_Code, Mtd.MachineID));
                    sb.AppendLine("  ) t2 ");
                    sb.AppendLine("  on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch ");
                    sb.AppendLine("  left join [BELLATIA_V5].[dbo].[t_MFG_WorkOrder] t3 ");
                    sb.AppendLine("  on t1.WorkOrderNo=t3.WorkOrderNo ");
                    sb.AppendLine("  left join [BELLATIA_V5].[dbo].[t_MFG_Formula] t4 ");
                    sb.AppendLine("  on t3.FormulaGUID=t4.GUID ");
                    sb.AppendLine(string.Format("  where (t1.[CreateTime] between '{0}' and '{1}')  ", fromStr, toStr));
                    // Barcodes are also limited to the current unit and machine.
                    sb.AppendLine(string.Format("  and t1.Corp='{0}' and t1.MachineID={1} ", Mtd.BU_Code, Mtd.MachineID));
                    sb.AppendLine(string.Format("  and t1.[WorkOrderNo] like '%{0}%' ", EscapeSql(WorkOrderNo)));
                    sb.AppendLine(string.Format("  and t4.FormulaCode like '%{0}%' ", EscapeSql(FormulaCode)));
                }
                
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
