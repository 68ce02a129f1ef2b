/*
 * Builds and runs report queries over weighing, barcode, bucket-stock and scale-check tables, and
 * returns DataTables or DataSets for display. Each public method composes SQL text in a
 * StringBuilder and escapes caller strings with SqlText. Every method except GetWeighingRecord
 * chooses between two query shapes by Mtd.IntegratedDbMode: the standalone shape reads unqualified
 * or fixed-database tables, and the integrated shape uses three-part names and restricts rows to
 * Mtd.BU_Code and Mtd.MachineID. Two reports turn materials into columns: GetWeighingRecord reads
 * the material list first and pivots over it in a second query, while GetMicroMaterialRecord does
 * both steps inside one T-SQL batch with dynamic SQL. The methods share no instance state, and
 * each call creates new DB objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using dbHelper;
using AutoScale.Model;
using Common;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// 称量记录报表
    /// </summary>
    public class D_Rpt_WeighingRecord
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles every single quote so the value can sit inside a '...' literal; for example,
            // a'b becomes a''b. Null passes through as null, which string.Format renders as empty
            // text, so a null filter inside like '%{0}%' matches any non-null value. Percent signs
            // and underscores in the value are left unchanged and still act as LIKE wildcards.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将带方括号的字段名转为方括号标识符（转义其中的右方括号）
        /// </summary>
        private static string BracketName(string bracketed)
        {
            // Expects text already wrapped in one pair of square brackets, as produced by the
            // '['+MaterialNo+']' column in GetWeighingRecord. The first and last characters are
            // dropped without checking them, and input shorter than two characters throws. The
            // MaterialNo<>'' filter keeps the shortest input at three characters.
            string name = bracketed.Substring(1, bracketed.Length - 2);
            // Doubling a closing bracket keeps it inside the identifier: [A]B] unwraps to A]B and
            // comes back as [A]]B], a valid pivot column name.
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// 获取称量记录
        /// </summary>
        /// <param name="FromTime">开始时间</param>
        /// <param name="ToTime">结束时间</param>
        /// <returns>数据</returns>
        public DataTable GetWeighingRecord(string WorkOrderNo, string FromTime,string ToTime, ref DataTable dt)
        {
            // Runs two queries. The first lists the distinct materials for the work-order filter
            // and is written to dt, so the caller also sees materials with their channels. The
            // second returns one row per WorkOrderNo and Batch with one column per material. The
            // time window applies only when FromTime is not blank, and then ToTime is the upper
            // bound, with both ends inclusive.
            try
            {
                DB dbMain = new DB();
                StringBuilder strSql = new StringBuilder();
                //批次+料号（动态字段名）
                strSql.AppendFormat("select distinct '['+MaterialNo+']' as MaterialNo,ChannelNo from t_MFG_WeighingRecord where WorkOrderNo like '%{0}%' and MaterialNo<>''", SqlText(WorkOrderNo));
                if (!string.IsNullOrWhiteSpace(FromTime))
                    strSql.AppendFormat(" and WeighTime>='{0}' and WeighTime<='{1}'", SqlText(FromTime), SqlText(ToTime));
                strSql.Append(" order by ChannelNo");
                dt = dbMain.ExecuteDataTable(strSql.ToString());
                List<string> lstMateial = new List<string>();
                foreach (DataRow row in dt.Rows) {
                    string col = BracketName(row["MaterialNo"].ToString());
                    if (!lstMateial.Contains(col)) lstMateial.Add(col);
                }
                // The joined list, such as [A],[B], serves as both the pivot IN list and the
                // select list, so the result columns follow channel order.
                string MaterialNo = string.Join(",", lstMateial);
                // With no materials there is nothing to pivot; the 1=0 query returns an empty
                // table that still has WorkOrderNo and Batch columns.
                if (lstMateial.Count == 0)
                    return dbMain.ExecuteDataTable("select WorkOrderNo,Batch from t_MFG_WeighingRecord where 1=0");

                strSql.Clear();
                strSql.AppendFormat("select WorkOrderNo,Batch,{0} from (select WorkOrderNo,Batch,MaterialNo, ", MaterialNo);
                // Each cell becomes text of the form weight×1000, rounded to one decimal, then a
                // pipe, then IsError. A WeighingValue of 0.01234 gives 12.34, which the cast to
                // DECIMAL(10,1) rounds to 12.3; with IsError 0 the cell reads 12.3|0. Readers of
                // the table must split on the pipe.
                strSql.AppendFormat(" CAST(CAST(WeighingValue*1000 AS DECIMAL(10,1)) AS VARCHAR)+'|'+CAST(IsError AS varchar) WeighingValue from t_MFG_WeighingRecord where WorkOrderNo like '%{0}%'", SqlText(WorkOrderNo));
                // Both branches close the subquery and pivot the same way; only the time filter
                // differs. MAX picks the greatest string when a batch has several rows for one
                // material, and a material with no row for a batch gives NULL.
                if(!string.IsNullOrWhiteSpace(FromTime))
                    strSql.AppendFormat( " and MaterialNo<>'' and WeighTime>='{0}' and WeighTime<='{1}') p Pivot(MAX(WeighingValue) For MaterialNo in ({2})) AS pvt order by WorkOrderNo,Batch", SqlText(FromTime), SqlText(ToTime), MaterialNo);
                else strSql.AppendFormat(" and MaterialNo<>'') p Pivot(MAX(WeighingValue) For MaterialNo in ({0})) AS pvt order by WorkOrderNo,Batch", MaterialNo);
                return dbMain.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }            
        }

        /// <summary>
        /// 获取称量记录
        /// </summary>
        /// <param name="FromTime">开始时间</param>
        /// <param name="ToTime">结束时间</param>
        /// <returns>数据</returns>
        public DataSet GetWeighingRecord2(string WorkOrderNo, DateTime FromTime, DateTime ToTime, string FormulaCode)
        {
            try
            {
                // CallFrom is passed as the procedure's fourth argument and is fixed at 1 for this
                // method.
                int CallFrom = 1;
                DB dbMain = new DB();
                StringBuilder strSql = new StringBuilder();
                // Times are formatted to the minute, so seconds are dropped: 08:30:59 goes out as
                // 08:30. The integrated procedure takes two more arguments, the BU code in quotes
                // and the machine ID as a bare number.
                if (!Mtd.IntegratedDbMode)
                    strSql.AppendFormat("EXEC p_GetWeighingRecord '{0}','{1}','{2}',{3},'{4}'",
                        SqlText(WorkOrderNo), FromTime.ToString("yyyy-MM-dd HH:mm"), ToTime.ToString("yyyy-MM-dd HH:mm"), CallFrom, SqlText(FormulaCode));
                else
                    strSql.AppendFormat("EXEC p_IGetWeighingRecord '{0}','{1}','{2}',{3},'{4}','{5}',{6}",
                        SqlText(WorkOrderNo), FromTime.ToString("yyyy-MM-dd HH:mm"), ToTime.ToString("yyyy-MM-dd HH:mm"), CallFrom, SqlText(FormulaCode),
                        Mtd.BU_Code, Mtd.MachineID);
                return dbMain.Query(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Lists manual weighings, meaning rows whose WorkOrderNo is the literal ManualWeighed,
        /// between FromTime and ToTime with both ends inclusive. Missing weights count as 0 and
        /// every value is multiplied by 1000, so a stored 0.25 is returned as 250.
        /// </summary>
        public DataTable GetManualWeighingRecord(DateTime FromTime, DateTime ToTime)
        {
            try {
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(" SELECT [MaterialNo],isnull([WeighingValue],0)*1000 WeighingValue,[WeighTime] ");
                    strSql.AppendLine(" FROM [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] where WorkOrderNo = 'ManualWeighed'");
                    // The s format writes sortable yyyy-MM-ddTHH:mm:ss text, which SQL Server
                    // reads the same way under any language setting.
                    strSql.AppendLine(string.Format(" and WeighTime>='{0:s}' and WeighTime<='{1:s}'", FromTime,ToTime));
                }
                else
                {
                    strSql.AppendLine(" SELECT [MaterialNo],isnull([WeighingValue],0)*1000 WeighingValue,[WeighTime] ");
                    // Integrated mode reads the same columns from the integrated database and adds
                    // the Corp and MachineID restriction taken from Mtd.
                    strSql.AppendLine(" FROM [PMS].[dbo].[t_MFG_WeighingRecord] where WorkOrderNo = 'ManualWeighed'");
                    strSql.AppendLine(string.Format(" and WeighTime>='{0:s}' and WeighTime<='{1:s}'", FromTime, ToTime));
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                }
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch {
                throw;
            }
        }

        /// <summary>
        /// 获取工单物料投入记录
        /// </summary>
        public DataTable GetWordOrderCost(string WorkOrderNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Both procedure variants receive the escaped work order and Mtd.MachineType as a
                // bare value; the integrated one also gets the BU code and machine ID.
                if (!Mtd.IntegratedDbMode)
                    strSql.AppendFormat("exec p_GetWeighingRecordAndStock '{0}',{1}", SqlText(WorkOrderNo), Mtd.MachineType);
                else
                    strSql.AppendFormat("exec p_IGetWeighingRecordAndStock '{0}',{1},'{2}',{3}",
                        SqlText(WorkOrderNo), Mtd.MachineType, Mtd.BU_Code, Mtd.MachineID);
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取称量记录报表（批次条码追溯）
        /// </summary>
        /// <param name="batchBarcode">条码</param>
        /// <returns>数据</returns>
        public DataSet GetWeighingBarcode(string batchBarcode)
        {
            try
            {
                // Values are scaled by 1000 by default. Only FunctionType 3 together with
                // MachineType 99 keeps stored values as they are, with a factor of 1. The decimal
                // prints as 1000 or 1 inside the SQL.
                decimal unit = new decimal(1000);// 默认页面显示 克  1000
                if (Mtd.FunctionType == 3 && Mtd.MachineType == 99) unit = new decimal(1);
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    // BatchWeight and WeighingValue are multiplied by the factor in SQL, so with
                    // the default factor a stored 0.5 shows as 500.
                    strSql.AppendLine(string.Format(" select w.WorkOrderNo,w.Batch,w.BatchWeight*{0} BatchWeight,w.Barcode,w.MaterialNo,b.WeighingValue*{0} WeighingValue", unit));
                    strSql.AppendLine(" ,b.Barcode as MaterialBarcode,w.CreateTime from ");
                    // The inner set w takes the completion barcodes that start with batchBarcode.
                    // Each is left-joined to the valid weighing rows of the same work order and
                    // batch, giving one row per weighed channel, or a single row with NULL
                    // material when there are none.
                    strSql.AppendLine(" \t(SELECT l.[id] ");
                    strSql.AppendLine("       ,l.[WorkOrderNo] ");
                    strSql.AppendLine("       ,l.[Batch] ");
                    strSql.AppendLine("       ,l.[BatchWeight] ");
                    strSql.AppendLine("       ,l.[Barcode] ");
                    strSql.AppendLine("       ,l.[CreateTime] ");
                    strSql.AppendLine(" \t  ,r2.ChannelNo ");
                    strSql.AppendLine(" \t  ,r2.MaterialNo ");
                    strSql.AppendLine(" \t  ,r2.WeighingValue ");
                    strSql.AppendLine("    FROM [dbo].[t_MFG_WorkOrderCompletionBarcode] l ");
                    strSql.AppendLine("   left join [dbo].[t_MFG_WeighingRecord]  r2 ");
                    strSql.AppendLine("   on l.WorkOrderNo=r2.WorkOrderNo ");
                    strSql.AppendLine("   and l.Batch=r2.Batch ");
                    strSql.AppendLine("   and r2.IsValid=1 ");
                    // This is a prefix match, so an empty barcode selects every completion
                    // barcode.
                    strSql.AppendLine(string.Format("   where l.Barcode like '{0}%') w ", SqlText(batchBarcode)));
                    // Material barcodes are attached by order, batch and channel, valid rows only.
                    // The output WeighingValue comes from this barcode table, not from the
                    // weighing record, and is NULL when no barcode row matches.
                    strSql.AppendLine("   left join [dbo].[t_MFG_WeighingRecordBarcode] b ");
                    strSql.AppendLine("   on w.WorkOrderNo=b.WorkOrderNo ");
                    strSql.AppendLine("   and w.Batch=b.Batch ");
                    strSql.AppendLine("   and w.ChannelNo=b.ChannelNo ");
                    strSql.AppendLine("   and b.IsValid=1");
                    strSql.AppendLine("   order by w.WorkOrderNo,w.MaterialNo,w.Batch ");
                }
                else
                {
                    strSql.AppendLine(string.Format(" select w.WorkOrderNo,w.Batch,w.BatchWeight*{0} BatchWeight,w.Barcode,w.MaterialNo,b.WeighingValue*{0} WeighingValue", unit));
                    strSql.AppendLine(" ,b.Barcode as MaterialBarcode,w.CreateTime from ");
                    strSql.AppendLine(" \t(SELECT l.[id] ");
                    strSql.AppendLine("       ,l.[WorkOrderNo] ");
                    strSql.AppendLine("       ,l.[Batch] ");
                    strSql.AppendLine("       ,l.[BatchWeight] ");
                    strSql.AppendLine("       ,l.[Barcode] ");
                    strSql.AppendLine("       ,l.[CreateTime] ");
                    strSql.AppendLine(" \t  ,r2.ChannelNo ");
                    strSql.AppendLine(" \t  ,r2.MaterialNo ");
                    strSql.AppendLine(" \t  ,r2.WeighingValue ");
                    // Corp and MachineID are carried out of w so the outer join can match on them
                    // too.
                    strSql.AppendLine(" \t  ,l.Corp,l.MachineID");
                    strSql.AppendLine("   FROM PMS.[dbo].[t_MFG_WorkOrderCompletionBarcode] l ");
                    strSql.AppendLine("   left join PMS.[dbo].[t_MFG_WeighingRecord]  r2 ");
                    strSql.AppendLine("   on l.WorkOrderNo=r2.WorkOrderNo ");
                    strSql.AppendLine("   and l.Batch=r2.Batch ");
                    // In the integrated shape both joins also require the same Corp and MachineID,
                    // so records from another machine with the same order and batch are not mixed
                    // in.
                    strSql.AppendLine("   and r2.Corp = l.Corp and r2.MachineID = l.MachineID and r2.IsValid=1");
                    strSql.AppendLine(string.Format("   where l.Barcode like '{0}%' ", SqlText(batchBarcode)));
                    strSql.AppendLine(string.Format(" \tand l.Corp='{0}' and l.MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                    strSql.AppendLine("   ) w");
                    strSql.AppendLine("   left join PMS.[dbo].[t_MFG_WeighingRecordBarcode] b ");
                    strSql.AppendLine("   on w.WorkOrderNo=b.WorkOrderNo ");
                    strSql.AppendLine("   and w.Batch=b.Batch ");
                    strSql.AppendLine("   and w.ChannelNo=b.ChannelNo ");
                    strSql.AppendLine("   and b.IsValid=1");
                    strSql.AppendLine("   and b.Corp= w.Corp and b.MachineID=w.MachineID");
                    strSql.AppendLine("   order by w.WorkOrderNo,w.MaterialNo,w.Batch ");
                }
                return new DB().Query(strSql.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取物料入仓记录条码
        /// </summary>
        public DataTable GetStockInRecord(string MaterialNo, DateTime FromTime, DateTime ToTime)
        {
            // Lists bucket-stock entries created within the window, both ends inclusive, whose
            // MaterialNo contains the given text. UnitBarcodeWeight falls back to the stock row's
            // Qty when the barcode has no row in the barcode table or its unit weight is NULL.
            try {
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine("select BucketNo,t1.MaterialNo,ISNULL(t2.UnitBarcodeWeight,t1.Qty) UnitBarcodeWeight,t1.Barcode,t1.CreateTime,t2.ExpirationDate  ");
                    strSql.AppendLine(" from t_BAS_BucketStock t1 left join t_BAS_MaterialBarcode t2 on t1.Barcode=t2.Barcode");
                    strSql.AppendFormat("where t1.CreateTime>='{0:s}' and t1.CreateTime<='{1:s}' and t1.MaterialNo like '%{2}%'", FromTime, ToTime, SqlText(MaterialNo));
                }
                else
                {
                    strSql.AppendLine("select BucketNo,t1.MaterialNo,ISNULL(t2.UnitBarcodeWeight,t1.Qty) UnitBarcodeWeight,t1.Barcode,t1.CreateTime,t2.ExpirationDate  ");
                    // Integrated mode reads both tables from the line-inventory database by
                    // three-part name.
                    strSql.AppendLine(" from LineInventory.dbo.t_BAS_BucketStock t1 left join LineInventory.dbo.t_BAS_MaterialBarcode t2 on t1.Barcode=t2.Barcode");
                    strSql.AppendFormat("where t1.CreateTime>='{0:s}' and t1.CreateTime<='{1:s}' and t1.MaterialNo like '%{2}%'", FromTime, ToTime, SqlText(MaterialNo));
                    // The AppendFormat above ends without a line break; the leading space keeps
                    // this condition apart from the material filter.
                    strSql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                }
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch {
                throw;
            }
        }

        /// <summary>
        /// Builds one T-SQL batch that pivots consumed weight (×1000) by period and material, with
        /// ConsumptionTime as the period label, one column per material-name pair, and a Total
        /// column summing them. iType 0 groups by year, 1 by month, and any other value by day.
        /// </summary>
        public DataTable GetMicroMaterialRecord(DateTime From, DateTime To, int iType, string MaterialNo)
        {
            try
            {
                DB dbMain = new DB();
                // The window is whole days. From is cut to its midnight and To moves to the
                // following midnight, which the batch compares with a strict <, so all of To's day
                // is included; From and To on the same day cover 24 hours.
                string dtFrom = From.ToString("yyyy-MM-dd 00:00:00");
                string dtTo = To.AddDays(1).ToString("yyyy-MM-dd 00:00:00");
                string sType = "";
                if (iType == 0)
                {//按年
                    sType = " convert(nvarchar(4),year([WeighTime])) ";
                }
                else if (iType == 1)
                {//按月
                    // Quotes are doubled because sType is spliced into the literal assigned to
                    // @selectSQL; once that text runs, ''-'' becomes a '-' separator. Month and
                    // day are not zero-padded, so March of a year prints as year-3.
                    sType = " convert(nvarchar(4),year([WeighTime]))+''-''+convert(nvarchar(2),month([WeighTime])) ";
                }
                else
                {//按日
                    sType = " convert(nvarchar(4),year([WeighTime]))+''-''+convert(nvarchar(2),month([WeighTime]))+''-''+convert(nvarchar(2),day([WeighTime])) ";
                }
                StringBuilder strSql = new StringBuilder();
                // These variables hold three generated lists built from one material set, plus the
                // dynamic query text. Caller values enter the batch only through the @dtFrom,
                // @dtTo and @MaterialNo literals.
                strSql.AppendLine(" DECLARE @ColName varchar(4000) ");
                strSql.AppendLine(" DECLARE @ColNames varchar(4000) ");
                strSql.AppendLine(" DECLARE @ColNameAdd varchar(4000) ");
                strSql.AppendLine(" DECLARE @selectSQL nvarchar(4000) ");
                strSql.AppendLine(" DECLARE @dtFrom varchar(20) ");
                strSql.AppendLine(" DECLARE @dtTo varchar(20) ");
                strSql.AppendLine(" DECLARE @MaterialNo nvarchar(50) ");
                strSql.AppendLine(" BEGIN ");
                // NOCOUNT suppresses row-count messages from the setup statements. XACT_ABORT
                // makes a runtime error roll back the open transaction and end the batch.
                strSql.AppendLine("     SET NOCOUNT ON; ");
                strSql.AppendLine("     SET XACT_ABORT ON; ");
                strSql.AppendLine("     SET @ColName='' ");
                strSql.AppendLine("     SET @ColNames='' ");
                strSql.AppendLine("     SET @ColNameAdd='' ");
                strSql.AppendLine("     SET @selectSQL='' ");
                strSql.AppendLine(string.Format(" set @dtFrom='{0}' ", dtFrom));
                strSql.AppendLine(string.Format(" set @dtTo='{0}' ", dtTo));
                // SqlText escapes MaterialNo for this literal. Inside the dynamic SQL it is
                // escaped again with REPLACE, because there it is concatenated into a second
                // literal.
                strSql.AppendLine(string.Format(" set @MaterialNo='{0}' ", SqlText(MaterialNo)));
                strSql.AppendLine("     BEGIN TRAN ");
                if (!Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine("         BEGIN ");
                    // #T1 receives the distinct column names: material number and part name joined
                    // by a hyphen, with the text NULL when no part matches. Material A with part X
                    // and material B without a part give A-X and B-NULL.
                    strSql.AppendLine("             select distinct t1.MaterialNo+'-'+ISNULL(t2.PartName,'NULL') AS MaterialNo into #T1 from [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] t1 left join [BELLATIA_V5].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo  ");
                    strSql.AppendLine("             where [MaterialNo] like '%'+ @MaterialNo +'%' and [WeighTime]>=@dtFrom and [WeighTime]<@dtTo ");
                    // All three lists use the same ORDER BY so their columns line up. For A-X and
                    // B-NULL they are [A-X],[B-NULL]; then ISNULL([A-X],0)
                    // [A-X],ISNULL([B-NULL],0) [B-NULL]; and ISNULL([A-X],0)+ISNULL([B-NULL],0).
                    // Closing brackets inside names are doubled.
                    strSql.AppendLine("             select @ColName=@ColName+'['+REPLACE(MaterialNo,']',']]')+'],' from #T1 order by [MaterialNo] ");
                    strSql.AppendLine("             select @ColNames=@ColNames+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0) '+'['+REPLACE(MaterialNo,']',']]')+']'+',' from #T1 order by [MaterialNo] ");
                    strSql.AppendLine("             select @ColNameAdd=@ColNameAdd+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0)'+'+' from #T1 order by [MaterialNo] ");
                    strSql.AppendLine("             truncate table #T1 ");
                    strSql.AppendLine("             drop table #T1 ");
                    strSql.AppendLine("         END ");
                    // Each list ends with one separator, a comma or a plus, which is removed here.
                    // An empty list stays empty so the fallback below can detect it.
                    strSql.AppendLine("         if(@ColName<>'') set @ColName=LEFT(@ColName,LEN(@ColName)-1) ");
                    strSql.AppendLine("         if(@ColNames<>'') set @ColNames=LEFT(@ColNames,LEN(@ColNames)-1) ");
                    strSql.AppendLine("         if(@ColNameAdd<>'') set @ColNameAdd=left(@ColNameAdd,LEN(@ColNameAdd)-1) ");
                    strSql.AppendLine("         BEGIN ");
                    // The dynamic query pivots the SUM of ConsumptionWeight per period over the
                    // material columns. Empty cells become 0 in the select list, and the plus list
                    // becomes the Total column.
                    strSql.AppendLine("             set @selectSQL='select ConsumptionTime,'+@ColNames+', '+@ColNameAdd+' Total from   ");
                    strSql.AppendLine("             ( ");
                    // The material label built here must match the one used for #T1, otherwise the
                    // pivot columns would not find their values.
                    strSql.AppendLine(string.Format(" SELECT {0} as ConsumptionTime,MaterialNo+''-''+ISNULL(PartName,''NULL'') as MaterialNo,sum(cast([WeighingValue]*1000 as float)) as ConsumptionWeight FROM [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] t1 ", sType));
                    strSql.AppendLine("             left join [BELLATIA_V5].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo   ");
                    // The dates use the same half-open range as #T1: WeighTime >= @dtFrom and <
                    // @dtTo.
                    strSql.AppendLine(string.Format(" where [MaterialNo] like ''%'+REPLACE(@MaterialNo,'''','''''')+'%'' and [WeighTime]>='''+@dtFrom+''' and [WeighTime]<'''+@dtTo+''' group by {0},MaterialNo+''-''+ISNULL(PartName,''NULL'')  ", sType));
                    strSql.AppendLine("             ) p ");
                    strSql.AppendLine("             Pivot(SUM([ConsumptionWeight]) For [MaterialNo] in ('+@ColName+')) AS pvt ");
                    strSql.AppendLine("             order by [ConsumptionTime]' ");
                    strSql.AppendLine("         END ");
                    // With no materials there are no pivot columns, so the query is replaced by
                    // one with an id<0 filter that yields a MaterialNo column.
                    strSql.AppendLine("         if @ColName='' or @ColNameAdd='' ");
                    strSql.AppendLine("             BEGIN ");
                    strSql.AppendLine("                 set @selectSQL='select MaterialNo from [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] where [id]<0' ");
                    strSql.AppendLine("             END ");
                    strSql.AppendLine("         EXEC sp_executesql @selectSQL ");
                }
                else
                {
                    // Integrated mode adds Corp and MachineID variables, counts only rows with
                    // IsValid=1, and takes part names from the line-inventory parts table;
                    // otherwise the steps match the standalone branch.
                    strSql.AppendLine(" DECLARE @Corp varchar(50) ");
                    strSql.AppendLine(" DECLARE @MachineID int ");
                    strSql.AppendLine(string.Format(" set @Corp='{0}' ", Mtd.BU_Code));
                    strSql.AppendLine(string.Format(" set @MachineID={0} ", Mtd.MachineID));
                    strSql.AppendLine("         BEGIN ");
                    strSql.AppendLine("             select distinct t1.MaterialNo+'-'+ISNULL(t2.PartName,'NULL') AS MaterialNo into #T1   ");
                    strSql.AppendLine("             from [PMS].[dbo].[t_MFG_WeighingRecord] t1 ");
                    strSql.AppendLine("             left join [LineInventory].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo");
                    strSql.AppendLine("             where [MaterialNo] like '%'+ @MaterialNo +'%' and [WeighTime]>=@dtFrom and [WeighTime]<@dtTo ");
                    strSql.AppendLine("             and t1.IsValid=1");
                    strSql.AppendLine("             and t1.Corp=@Corp and t1.MachineID=@MachineID");
                    strSql.AppendLine("             select @ColName=@ColName+'['+REPLACE(MaterialNo,']',']]')+'],' from #T1 order by [MaterialNo] ");
                    strSql.AppendLine("             select @ColNames=@ColNames+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0) '+'['+REPLACE(MaterialNo,']',']]')+']'+',' from #T1 order by [MaterialNo] ");
                    strSql.AppendLine("             select @ColNameAdd=@ColNameAdd+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0)'+'+' from #T1 order by [MaterialNo] ");
                    strSql.AppendLine("             truncate table #T1 ");
                    strSql.AppendLine("             drop table #T1 ");
                    strSql.AppendLine("         END ");
                    strSql.AppendLine("         if(@ColName<>'') set @ColName=LEFT(@ColName,LEN(@ColName)-1) ");
                    strSql.AppendLine("         if(@ColNames<>'') set @ColNames=LEFT(@ColNames,LEN(@ColNames)-1) ");
                    strSql.AppendLine("         if(@ColNameAdd<>'') set @ColNameAdd=left(@ColNameAdd,LEN(@ColNameAdd)-1) ");
                    strSql.AppendLine("         BEGIN ");
                    strSql.AppendLine("             set @selectSQL='select ConsumptionTime,'+@ColNames+', '+@ColNameAdd+' Total from   ");
                    strSql.AppendLine("             ( ");
                    strSql.AppendLine(string.Format("           SELECT {0} as ConsumptionTime,MaterialNo+''-''+ISNULL(PartName,''NULL'') as MaterialNo,sum(cast([WeighingValue]*1000 as float)) as ConsumptionWeight  ", sType));
                    strSql.AppendLine("             FROM [PMS].[dbo].[t_MFG_WeighingRecord] t1");
                    strSql.AppendLine("             left join [LineInventory].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo   ");
                    strSql.AppendLine("             where [MaterialNo] like ''%'+REPLACE(@MaterialNo,'''','''''')+'%'' and [WeighTime]>='''+@dtFrom+''' and [WeighTime]<'''+@dtTo+'''   ");
                    strSql.AppendLine("             and t1.IsValid=1");
                    // The Corp value is re-quoted inside the dynamic text and MachineID is cast to
                    // text, so the executed query carries both as literals.
                    strSql.AppendLine("             and t1.Corp=''' + @Corp + ''' and t1.MachineID=' + cast(@MachineID as varchar(10)) +'");
                    strSql.AppendLine(string.Format("             group by {0},MaterialNo+''-''+ISNULL(PartName,''NULL'')", sType));
                    strSql.AppendLine("             ) p ");
                    strSql.AppendLine("             Pivot(SUM([ConsumptionWeight]) For [MaterialNo] in ('+@ColName+')) AS pvt ");
                    strSql.AppendLine("             order by [ConsumptionTime]' ");
                    strSql.AppendLine("         END ");
                    strSql.AppendLine("         if @ColName='' or @ColNameAdd='' ");
                    strSql.AppendLine("             BEGIN ");
                    strSql.AppendLine("                 set @selectSQL='select MaterialNo from [PMS].[dbo].[t_MFG_WeighingRecord] where [id]<0 ");
                    strSql.AppendLine("                 and IsValid=1 ");
                    strSql.AppendLine("                 and Corp=''' + @Corp + ''' and MachineID=' + cast(@MachineID as varchar(10)) +''");
                    strSql.AppendLine("             END ");
                    strSql.AppendLine("         EXEC sp_executesql @selectSQL ");
                }
                strSql.AppendLine("     COMMIT TRAN ");
                strSql.AppendLine(" END ");
                return dbMain.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }            
        }

        /// <summary>
        /// 获取空斗秤校对记录
        /// </summary>
        /// <param name="FromTime">开始时间</param>
        /// <param name="ToTime">结束时间</param>
        /// <returns>数据</returns>
        public DataTable GetScaleCheckRecord(DateTime FromTime, DateTime ToTime)
        {
            // Lists empty-bucket scale checks whose EndTime lies strictly between FromTime and
            // ToTime; here both bounds are exclusive.
            try
            {
                DB dbMain = new DB();
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    // IsError is Y only when RealValue falls outside StandardValue±Tolerance, and
                    // the edges count as N. With standard 100 and tolerance 2, values of 98 and
                    // 102 give N, while 97.9 and 102.1 give Y.
                    strSql.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
                    // DENSE_RANK numbers check runs by EndTime without gaps. Rows sharing an
                    // EndTime, such as several scales finished together, get one RecordNo, and the
                    // next distinct EndTime gets the next number.
                    strSql.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [EndTime]) AS RecordNo,[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
                    strSql.AppendLine(string.Format(" FROM [BELLATIA_V5].[dbo].[t_MFG_EmptyBucketCheckScale] where [EndTime]>'{0}' and [EndTime]<'{1}') tb ", FromTime.ToString("s"), ToTime.ToString("s")));
                }
                else
                {
                    strSql.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
                    // The ranking also orders by Corp and MachineID, but the where clause keeps a
                    // single Corp and machine, so the number still follows EndTime alone.
                    strSql.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [Corp],[MachineID],[EndTime]) AS RecordNo,[Corp],[MachineID],[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
                    strSql.AppendLine(string.Format(" FROM [PMS].[dbo].[t_MFG_EmptyBucketCheckScale] where [Corp]='{0}' and [MachineID]={1} and [EndTime]>'{2}' and [EndTime]<'{3}') tb ",
                        Mtd.BU_Code, Mtd.MachineID, FromTime.ToString("s"), ToTime.ToString("s")));
                }
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取自动衡器校对记录
        /// </summary>
        /// <param name="FromTime">开始时间</param>
        /// <param name="ToTime">结束时间</param>
        /// <returns>数据</returns>
        public DataTable GetAutoCheckScaleRecord(DateTime FromTime, DateTime ToTime)
        {
            // Same shape as GetScaleCheckRecord, with exclusive bounds, the tolerance rule and the
            // same RecordNo numbering, but reads the automatic check-scale record table.
            try
            {
                DB dbMain = new DB();
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
                    strSql.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [EndTime]) AS RecordNo,[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
                    strSql.AppendLine(string.Format(" FROM [BELLATIA_V5].[dbo].[t_MFG_AutoCheckScaleRecord] where [EndTime]>'{0}' and [EndTime]<'{1}') tb ", FromTime.ToString("s"), ToTime.ToString("s")));
                }
                else
                {
                    strSql.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
                    strSql.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [Corp],[MachineID],[EndTime]) AS RecordNo,[Corp],[MachineID],[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
                    strSql.AppendLine(string.Format(" FROM [PMS].[dbo].[t_MFG_AutoCheckScaleRecord] where [Corp]='{0}' and [MachineID]={1} and [EndTime]>'{2}' and [EndTime]<'{3}') tb ",
                        Mtd.BU_Code, Mtd.MachineID, FromTime.ToString("s"), ToTime.ToString("s")));
                }
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 打印称量历史条码
        /// </summary>
        /// <param name="WorkOrderNo">工单号</param>
        /// <param name="FromTime">开始时间</param>
        /// <param name="ToTime">结束时间</param>
        /// <param name="FormulaCode">工程编号</param>
        /// <returns>数据</returns>
        public DataTable GetPrintBarcode(string WorkOrderNo,DateTime? FromTime, DateTime? ToTime, string FormulaCode)
        {
            // Lists completion barcodes for printing, each with its batch weight summed from valid
            // weighing rows and the formula reached through work order and formula GUID. Missing
            // values become '', 0 or 2000-1-1.
            try
            {
                DB dbMain = new DB();
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(" select isnull(t1.[Barcode],'') Barcode,isnull(t1.[WorkOrderNo],'') WorkOrderNo,isnull(t1.[Batch],0) Batch,isnull(t2.BatchWeight,0) BatchWeight ");
                    strSql.AppendLine(" ,isnull(t1.CreateTime,'2000-1-1') WeighingTime ,isnull(t4.FormulaCode,'') FormulaNo,isnull(t4.FormulaName,'') FormulaName,isnull(t4.ProductNo,'') ProductNo ");
                    strSql.AppendLine(" from [BELLATIA_V5].[dbo].[t_MFG_WorkOrderCompletionBarcode] t1 ");
                    strSql.AppendLine(" left join ");
                    strSql.AppendLine(" ( ");
                    // BatchWeight sums all valid weighings of a work order and batch, scales by
                    // 1000 and rounds to one decimal: 0.1234 plus 0.2 gives 323.4.
                    strSql.AppendLine("   select [WorkOrderNo],[Batch],cast(sum(isnull([WeighingValue],0))*1000 as decimal(10,1)) BatchWeight ");
                    strSql.AppendLine("   from [BELLATIA_V5].[dbo].[t_MFG_WeighingRecord] ");
                    strSql.AppendLine("   where [IsValid]=1 group by [WorkOrderNo],[Batch] ");
                    strSql.AppendLine("  ) t2 ");
                    strSql.AppendLine("  on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch ");
                    strSql.AppendLine("  left join [BELLATIA_V5].[dbo].[t_MFG_WorkOrder] t3 ");
                    strSql.AppendLine("  on t1.WorkOrderNo=t3.WorkOrderNo ");
                    strSql.AppendLine("  left join [BELLATIA_V5].[dbo].[t_MFG_Formula] t4 ");
                    strSql.AppendLine("  on t3.FormulaGUID=t4.GUID ");
                    // BETWEEN makes both bounds inclusive.
                    strSql.AppendLine(string.Format("  where (t1.[CreateTime] between '{0:s}' and '{1:s}')  ", FromTime, ToTime));
                    strSql.AppendLine(string.Format("  and t1.[WorkOrderNo] like '%{0}%' ", SqlText(WorkOrderNo)));
                    // This filter tests the left-joined formula column, so a barcode whose work
                    // order has no matching formula gets NULL here and is left out. A null or
                    // empty FormulaCode yields '%%', which matches any non-null code.
                    strSql.AppendLine(string.Format("  and t4.FormulaCode like '%{0}%' ", SqlText(FormulaCode)));
                }
                else
                {
                    strSql.AppendLine(" select isnull(t1.[Barcode],'') Barcode,isnull(t1.[WorkOrderNo],'') WorkOrderNo,isnull(t1.[Batch],0) Batch,isnull(t2.BatchWeight,0) BatchWeight ");
                    strSql.AppendLine(" ,isnull(t1.CreateTime,'2000-1-1') WeighingTime ,isnull(t4.FormulaCode,'') FormulaNo,isnull(t4.FormulaName,'') FormulaName,isnull(t4.ProductNo,'') ProductNo ");
                    strSql.AppendLine(" from [PMS].[dbo].[t_MFG_WorkOrderCompletionBarcode] t1 ");
                    strSql.AppendLine(" left join ");
                    strSql.AppendLine(" ( ");
                    strSql.AppendLine("   select [WorkOrderNo],[Batch],cast(sum(isnull([WeighingValue],0))*1000 as decimal(10,1)) BatchWeight ");
                    strSql.AppendLine("   from [PMS].[dbo].[t_MFG_WeighingRecord] ");
                    // The per-batch totals are restricted to this Corp and machine before the
                    // join, and the barcode rows are restricted further below, so both sides come
                    // from the same machine.
                    strSql.AppendLine(string.Format("   where [IsValid]=1 and Corp='{0}' and MachineID={1} group by [WorkOrderNo],[Batch] ", Mtd.BU_Code, Mtd.MachineID));
                    strSql.AppendLine("  ) t2 ");
                    strSql.AppendLine("  on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch ");
                    // In integrated mode the work-order and formula tables are still read from the
                    // standalone database by three-part name, while barcodes and weighings come
                    // from the integrated one.
                    strSql.AppendLine("  left join [BELLATIA_V5].[dbo].[t_MFG_WorkOrder] t3 ");
                    strSql.AppendLine("  on t1.WorkOrderNo=t3.WorkOrderNo ");
                    strSql.AppendLine("  left join [BELLATIA_V5].[dbo].[t_MFG_Formula] t4 ");
                    strSql.AppendLine("  on t3.FormulaGUID=t4.GUID ");
                    strSql.AppendLine(string.Format("  where (t1.[CreateTime] between '{0:s}' and '{1:s}')  ", FromTime, ToTime));
                    strSql.AppendLine(string.Format("  and t1.[WorkOrderNo] like '%{0}%' ", SqlText(WorkOrderNo)));
                    strSql.AppendLine(string.Format("  and t4.FormulaCode like '%{0}%' ", SqlText(FormulaCode)));
                    strSql.AppendLine(string.Format("  and t1.Corp='{0}' and t1.MachineID={1} ", Mtd.BU_Code, Mtd.MachineID));
                }
                return dbMain.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
