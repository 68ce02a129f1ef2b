/*
 * Builds and runs T-SQL reports on production output and material use over a time range, returning
 * each result as a DataTable through the shared DB instance. Every public method picks one of two
 * query shapes by Common.Mtd.IntegratedDbMode: local tables, or PMS.dbo tables narrowed to
 * Mtd.BU_Code and Mtd.MachineID. The two output methods group completion-barcode BatchWeight by a
 * text key, per day or per hour, and can pad the range with zero rows so periods without output
 * still appear. The time strings go through EscapeSql before being placed in quoted literals.
 */
using dbHelper;
using System;
using System.Linq;
using System.Text;
using System.Data;
using Common;

namespace AutoScale.DAL.Forms
{
    public class D_Rpt_DataAnalyse
    {
        /// <summary>
        /// One helper per instance, shared by the three report methods; each method sends exactly
        /// one batch through it.
        /// </summary>
        DB db = new DB();

        /// <summary>
        /// Doubles each single quote so the value fits inside a T-SQL string literal (a'b becomes
        /// a''b); null stays null, which concatenation renders as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取日产出数据
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="FinishTime"></param>
        /// <param name="IsAddVoidValueData"></param>
        /// <returns></returns>
        public DataTable GetDayCrop(string StartTime, string FinishTime, bool IsAddVoidValueData = false)
        {
            // Returns one row per day key 'yyyy-mm-dd' (CONVERT style 23) with the summed
            // BatchWeight of barcodes whose CreateTime lies strictly between StartTime and
            // FinishTime; both strings must be convertible to datetime by SQL Server.
            try
            {
                StringBuilder sb = new StringBuilder();
                // Padding mode: #TMP holds a zero row per day key, and UNION ALL plus GROUP BY
                // merges it with the real rows, so an idle day shows Weight 0 and a busy day gets
                // 0 + its real sum.
                if (IsAddVoidValueData)
                {
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // The loop steps @TempTime by one day from StartTime while BETWEEN
                        // (inclusive) holds: midnight day 1 to midnight day 3 gives day 1, 2 and
                        // 3. If StartTime's time of day is later than FinishTime's, the last day
                        // gets no zero row. Only this branch casts the sum to float; #TMP is
                        // dropped at the end of the batch.
                        sb.AppendLine(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
 set @StartTime = '" + EscapeSql(StartTime) + @"'
 set @EndTime = '" + EscapeSql(FinishTime) + @"'
 SET @TempTime = @StartTime
    --创建字临时表#TMP
    CREATE TABLE #TMP    (
        [Date] varchar(100),
		[Weight] decimal(15,4)    )
    --将给时间段内的日期插入临时表#TMP
    WHILE(@TempTime BETWEEN @StartTime AND @EndTime)
        BEGIN
            INSERT INTO #TMP VALUES(
                CONVERT(varchar(100), @TempTime,23),0
            )
            SET @TempTime = DATEADD(DAY,1,@TempTime)
        END
    
select [Date],cast(sum(BatchWeight) as float) Weight from ( 
 (select CONVERT(varchar(100), CreateTime,23) [Date],BatchWeight from t_MFG_WorkOrderCompletionBarcode 
 where CreateTime > @StartTime and CreateTime < @EndTime )
 union all
  (SELECT [Date],[Weight] FROM #TMP)
 ) t1 group by [Date] 
 order by [Date] 

DROP TABLE #TMP 
");
                    }
                    else
                    {
                        // Same padding over PMS.dbo; only the real barcode rows are limited to
                        // @Corp and @MachineID, and the sum is not cast to float.
                        sb.AppendLine(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
declare @Corp varchar(50),@MachineID int 
set @StartTime = '" + EscapeSql(StartTime) + @"'
set @EndTime = '" + EscapeSql(FinishTime) + @"'
SET @TempTime = @StartTime
set @Corp='" + Mtd.BU_Code + @"'
set @MachineID =" + Mtd.MachineID + @"
--创建字临时表#TMP
CREATE TABLE #TMP    (
[Date] varchar(100),
[Weight] decimal(15,4)    )
--将给时间段内的日期插入临时表#TMP
WHILE(@TempTime BETWEEN @StartTime AND @EndTime)
BEGIN
    INSERT INTO #TMP VALUES(
        CONVERT(varchar(100), @TempTime,23),0
    )
    SET @TempTime = DATEADD(DAY,1,@TempTime)
END
    
select [Date],sum(BatchWeight) Weight from 
( 
    select CONVERT(varchar(100), CreateTime,23) [Date],BatchWeight 
    from PMS.dbo.t_MFG_WorkOrderCompletionBarcode 
    where CreateTime > @StartTime and CreateTime < @EndTime
    and Corp=@Corp and MachineID= @MachineID 
    union all
    SELECT [Date],[Weight] FROM #TMP 
) t1 group by [Date] 
order by [Date] 

DROP TABLE #TMP 
");
                    }
                }
                else
                {
                    // Without padding only days that have barcodes come back; a range with none
                    // yields an empty table.
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        sb.AppendLine(" select [Date],sum(BatchWeight) Weight from ( ");
                        sb.AppendLine(" select BatchWeight, CONVERT(varchar(100), CreateTime,23) [Date] from t_MFG_WorkOrderCompletionBarcode ");
                        sb.AppendLine(" where CreateTime > '" + EscapeSql(StartTime) + "' and CreateTime < '" + EscapeSql(FinishTime) + "' ");
                        sb.AppendLine(" ) t1 group by [Date] ");
                        sb.AppendLine(" order by [Date] ");
                    }
                    else
                    {
                        sb.AppendLine(" select [Date],sum(BatchWeight) Weight from ( ");
                        sb.AppendLine(" select BatchWeight, CONVERT(varchar(100), CreateTime,23) [Date]  ");
                        sb.AppendLine(" from PMS.dbo.t_MFG_WorkOrderCompletionBarcode");
                        sb.AppendLine(" where CreateTime > '" + EscapeSql(StartTime) + "' and CreateTime < '" + EscapeSql(FinishTime) + "' ");
                        sb.AppendLine(" and Corp='" + Mtd.BU_Code + "' and MachineID=" + Mtd.MachineID+"");
                        sb.AppendLine(" ) t1 group by [Date] ");
                        sb.AppendLine(" order by [Date] ");
                    }
                }
                // The whole multi-statement batch runs as one command; the catch rethrows
                // unchanged, so database errors reach the caller as they are.
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 小时产出数据
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="FinishTime"></param>
        /// <returns></returns>
        public DataTable GetHourCrop(string StartTime, string FinishTime, bool IsAddVoidValueData = false)
        {
            // Same scheme as GetDayCrop keyed by hour: style 120 into varchar(13) keeps
            // 'yyyy-mm-dd hh' and ':00:00' is appended, so a CreateTime of 14:37:05 lands in the
            // key ending ' 14:00:00'.
            try
            {
                StringBuilder sb = new StringBuilder();
                if (IsAddVoidValueData)
                {
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // Zero rows are one hour apart from StartTime and get the same truncation,
                        // so a StartTime of 08:30 still yields keys ending 08:00:00, 09:00:00 and
                        // so on that line up with the real keys.
                        sb.AppendLine(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
set @StartTime = '" + EscapeSql(StartTime) + @"'
set @EndTime = '" + EscapeSql(FinishTime) + @"'
SET @TempTime = @StartTime
--创建字临时表#TMP
CREATE TABLE #TMP    (
[Date] varchar(100),
[Weight] decimal(15,4)    )
--将给时间段内的日期插入临时表#TMP
WHILE(@TempTime BETWEEN @StartTime AND @EndTime)
BEGIN
    INSERT INTO #TMP VALUES(
        CONVERT(varchar(13), @TempTime,120) + ':00:00' ,0
    )
    SET @TempTime = DATEADD(Hour,1,@TempTime)
END
    
select [Date],cast(sum(BatchWeight) as float) Weight from ( 
 (select CONVERT(varchar(13), CreateTime,120) + ':00:00'  [Date],BatchWeight from t_MFG_WorkOrderCompletionBarcode 
 where CreateTime > @StartTime and CreateTime < @EndTime )
 union all
  (SELECT [Date],[Weight] FROM #TMP)
 ) t1 group by [Date] 
 order by [Date] 

DROP TABLE #TMP 
");
                    }
                    else
                    {
                        sb.AppendLine(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
declare @Corp varchar(50),@MachineID int 
set @StartTime = '" + EscapeSql(StartTime) + @"'
set @EndTime = '" + EscapeSql(FinishTime) + @"'
SET @TempTime = @StartTime
set @Corp='" + Mtd.BU_Code + @"'
set @MachineID =" + Mtd.MachineID + @"
--创建字临时表#TMP
CREATE TABLE #TMP    (
[Date] varchar(100),
[Weight] decimal(15,4)    )
--将给时间段内的日期插入临时表#TMP
WHILE(@TempTime BETWEEN @StartTime AND @EndTime)
BEGIN
    INSERT INTO #TMP VALUES(
        CONVERT(varchar(13), @TempTime,120) + ':00:00' ,0
    )
    SET @TempTime = DATEADD(Hour,1,@TempTime)
END
    
select [Date],sum(BatchWeight) Weight from 
( 
    select CONVERT(varchar(13), CreateTime,120) + ':00:00'  [Date],BatchWeight 
    from PMS.dbo.t_MFG_WorkOrderCompletionBarcode 
    where CreateTime > @StartTime and CreateTime < @EndTime 
    and Corp=@Corp and MachineID= @MachineID 
    union all
    SELECT [Date],[Weight] FROM #TMP
) t1 group by [Date] 
order by [Date] 

DROP TABLE #TMP 
");
                    }
                }
                else
                {
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // Here the inner query groups on the bare 'yyyy-mm-dd hh' text and
                        // ':00:00' is added after grouping, giving the same key format as the
                        // padded branches.
                        sb.AppendLine(" select [Date] + ':00:00' [Date],sum(BatchWeight) Weight from ( ");
                        sb.AppendLine(" select BatchWeight,CONVERT(varchar(13), CreateTime,120) [Date] from t_MFG_WorkOrderCompletionBarcode ");
                        sb.AppendLine(" where CreateTime > '" + EscapeSql(StartTime) + "' and CreateTime < '" + EscapeSql(FinishTime) + "' ");
                        sb.AppendLine(" ) t1 group by [Date] ");
                        sb.AppendLine(" order by [Date] ");
                    }
                    else
                    {
                        sb.AppendLine(" select [Date] + ':00:00' [Date],sum(BatchWeight) Weight from ( ");
                        sb.AppendLine(" select BatchWeight,CONVERT(varchar(13), CreateTime,120) [Date]  ");
                        sb.AppendLine(" from PMS.dbo.t_MFG_WorkOrderCompletionBarcode");
                        sb.AppendLine(" where CreateTime > '" + EscapeSql(StartTime) + "' and CreateTime < '" + EscapeSql(FinishTime) + "' ");
                        sb.AppendLine(" and Corp='" + Mtd.BU_Code + "' and MachineID=" + Mtd.MachineID + "");
                        sb.AppendLine(" ) t1 group by [Date] ");
                        sb.AppendLine(" order by [Date] ");
                    }
                }
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 原料使用占比分析
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="FinishTime"></param>
        /// <param name="SortByPercent"></param>
        /// <returns></returns>
        public DataTable GetMaterialUseAnalyse(string StartTime, string FinishTime, bool SortByPercent = true)
        {
            // Per material, sums WeighingValue of IsValid=1 records with WeighTime inclusively
            // between the two times and gives its share of the total; @sum is computed first with
            // the same filter, so the per-material weights add up to it, and NULL weights count as
            // 0.
            try
            {
                StringBuilder sb = new StringBuilder();
                // Ascending Weight also orders by share, since every row divides by the same @sum;
                // MaterialNo breaks ties.
                string orderByDef = SortByPercent ? " order by Weight,MaterialNo" : " order by MaterialNo";
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Worked case: @sum 200 and a material weight of 50 give Percent 25.00 and
                    // text MaterialNo plus five spaces plus '25.00%'. With @sum 0 the text has no
                    // percent and Percent is 0, so no division runs. This branch left-joins
                    // t_BAS_Parts for PartName (null when no part row matches) and casts Weight to
                    // float.
                    sb.AppendFormat(@"
declare @startTime DateTime,@finishTime DateTime
declare @sum decimal(18,4)
set @startTime='{0}'
set @finishTime='{1}'
select @sum = sum(isnull(WeighingValue,0)) from t_MFG_WeighingRecord
 where IsValid=1 
 and WeighTime>=@startTime and WeighTime<=@finishTime

 -- select MaterialNo,Weight,'[Material NO.]' +MaterialNo + '-[weight]' + convert(varchar(100),Weight) + '-[percent]' + (case @sum when 0 then '' else 
select MaterialNo,PartName,Weight,MaterialNo + '     ' + (case @sum when 0 then '' else 
	convert(varchar(100),Convert(decimal(18,2),Weight * 100.0/@sum)) + '%' end) [text] 
    ,(case @sum when 0 then 0 else Convert(decimal(18,2),Weight * 100.0/@sum) end) [Percent]
from (
select MaterialNo,r.[PartName] ,cast(sum(isnull(WeighingValue,0)) as float) Weight from t_MFG_WeighingRecord l
left join t_BAS_Parts r on l.MaterialNo=r.PartNo
 where IsValid=1 
 and WeighTime>=@startTime and WeighTime<=@finishTime
 group by MaterialNo,r.PartName
 ) t
 {2}", EscapeSql(StartTime), EscapeSql(FinishTime), orderByDef);
                }
                else
                {
                    // The integrated query returns no PartName column and keeps Weight uncast;
                    // total and per-material sums are both limited to the current Corp and
                    // MachineID, so shares add up within that machine.
                    sb.AppendFormat(@"
declare @startTime DateTime,@finishTime DateTime
declare @sum decimal(18,4)
declare @Corp varchar(50),@MachineID int 
set @startTime='{0}'
set @finishTime='{1}'
set @Corp='{2}'
set @MachineID ={3}

select @sum = sum(isnull(WeighingValue,0)) 
from PMS.dbo.t_MFG_WeighingRecord
where IsValid=1
and WeighTime>=@startTime and WeighTime<=@finishTime
and Corp=@Corp and MachineID= @MachineID
  
select MaterialNo,Weight,MaterialNo + '     ' + (case @sum when 0 then '' else 
convert(varchar(100),Convert(decimal(18,2),Weight * 100.0/@sum)) + '%' end) [text] 
,(case @sum when 0 then 0 else Convert(decimal(18,2),Weight * 100.0/@sum) end) [Percent]
from (
    select MaterialNo ,sum(isnull(WeighingValue,0)) Weight 
    from PMS.dbo.t_MFG_WeighingRecord
    where IsValid=1
    and WeighTime>=@startTime and WeighTime<=@finishTime
    and Corp=@Corp and MachineID= @MachineID
    group by MaterialNo
 ) t
 {4}", EscapeSql(StartTime), EscapeSql(FinishTime), Mtd.BU_Code, Mtd.MachineID, orderByDef);
                }

                // The SELECT that assigns @sum sends no rows to the client, so the table holds
                // only the report rows.
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
