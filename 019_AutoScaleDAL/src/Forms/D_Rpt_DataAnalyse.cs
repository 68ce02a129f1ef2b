/*
 * Builds three report queries: total batch weight per day, total batch weight per hour, and each
 * material's share of the valid weighing records. Each query has a plain form and a form for
 * Common.Mtd.IntegratedDbMode that reads the PMS.dbo tables and filters by Corp and MachineID.
 * When IsAddVoidValueData is set, the day and hour queries add a zero row for every period in the
 * range through a temporary table, so periods without any weighing still appear. The start and
 * finish times arrive as strings and are placed inside quoted SQL literals.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    public class D_Rpt_DataAnalyse
    {
        /// <summary>
        /// One DB helper is shared by every query run through this instance.
        /// </summary>
        private DB db = new DB();

        /// <summary>
        /// 获取按天称重动作汇总
        /// </summary>
        /// <param name="StartTime">开始日期</param>
        /// <param name="FinishTime">结束日期</param>
        /// <returns></returns>
        public DataTable GetDayCrop(string StartTime, string FinishTime, bool IsAddVoidValueData = false)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // With zero filling, the result covers every day in the range; without it, only
                // days that have at least one completion barcode appear.
                if (IsAddVoidValueData)
                {
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // The loop adds one row per day, keyed as yyyy-mm-dd (style 23) with
                        // weight 0. UNION ALL and GROUP BY then merge these rows with the real
                        // ones, and the zeros add nothing to the sums. For example, from 00:00 on
                        // day 1 to 00:00 on day 3, #TMP gets three days, but barcodes on day 3 are
                        // excluded because CreateTime must be strictly below EndTime. If StartTime
                        // is after EndTime, the loop never runs.
                        sbSql.AppendLine(string.Format(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
 set @StartTime = '{0}'
 set @EndTime = '{1}'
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
    
select [Date],sum(BatchWeight) Weight from ( 
 (select CONVERT(varchar(100), CreateTime,23) [Date],BatchWeight from t_MFG_WorkOrderCompletionBarcode 
 where CreateTime > @StartTime and CreateTime < @EndTime )
 union all
  (SELECT [Date],[Weight] FROM #TMP)
 ) t1 group by [Date] 
 order by [Date] 

DROP TABLE #TMP 
", SqlText(StartTime), SqlText(FinishTime)));
                    }
                    else
                    {
                        // This is the same zero-filled day query, with Corp and MachineID declared
                        // as variables and set from Common.Mtd, so only this machine's barcodes
                        // are summed.
                        sbSql.AppendLine(string.Format(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
declare @Corp varchar(50),@MachineID int 
set @StartTime = '{0}'
set @EndTime = '{1}'
SET @TempTime = @StartTime
set @Corp='{2}'
set @MachineID ={3}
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
", SqlText(StartTime), SqlText(FinishTime), Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    }
                }
                else
                {
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        sbSql.AppendLine(" select [Date],sum(BatchWeight) Weight from ( ");
                        sbSql.AppendLine(" select BatchWeight, CONVERT(varchar(100), CreateTime,23) [Date] from t_MFG_WorkOrderCompletionBarcode ");
                        // Both bounds are exclusive, and the strings must be in a date form that
                        // SQL Server can convert to datetime.
                        sbSql.AppendLine(string.Format(" where CreateTime > '{0}' and CreateTime < '{1}' ", SqlText(StartTime), SqlText(FinishTime)));
                        sbSql.AppendLine(" ) t1 group by [Date] ");
                        sbSql.AppendLine(" order by [Date] ");
                    }
                    else
                    {
                        sbSql.AppendLine(" select [Date],sum(BatchWeight) Weight from ( ");
                        sbSql.AppendLine(" select BatchWeight, CONVERT(varchar(100), CreateTime,23) [Date]  ");
                        sbSql.AppendLine(" from PMS.dbo.t_MFG_WorkOrderCompletionBarcode");
                        sbSql.AppendLine(string.Format(" where CreateTime > '{0}' and CreateTime < '{1}' ", SqlText(StartTime), SqlText(FinishTime)));
                        // In integrated mode the table name includes the database, and rows are
                        // limited to the current company and machine.
                        sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                        sbSql.AppendLine(" ) t1 group by [Date] ");
                        sbSql.AppendLine(" order by [Date] ");
                    }
                }
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// 获取小时称重动作汇总
        /// </summary>
        /// <param name="StartTime">开始日期</param>
        /// <param name="FinishTime">结束日期</param>
        /// <returns></returns>
        public DataTable GetHourCrop(string StartTime, string FinishTime, bool IsAddVoidValueData = false)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // An hour key is built by style 120 cut to 13 characters, which gives yyyy-mm-dd
                // hh, followed by ':00:00'. For example, a record at 14:37:05 falls under the
                // 14:00:00 key of its day.
                if (IsAddVoidValueData)
                {
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // This is the same zero-filling scheme as the day report, but stepping by
                        // one hour. With a start time that is not on the hour, such as 08:30, each
                        // step still produces its whole-hour key, 08:00:00, 09:00:00 and so on.
                        sbSql.AppendLine(string.Format(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
set @StartTime = '{0}'
set @EndTime = '{1}'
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
    
select [Date],sum(BatchWeight) Weight from ( 
 (select CONVERT(varchar(13), CreateTime,120) + ':00:00'  [Date],BatchWeight from t_MFG_WorkOrderCompletionBarcode 
 where CreateTime > @StartTime and CreateTime < @EndTime )
 union all
  (SELECT [Date],[Weight] FROM #TMP)
 ) t1 group by [Date] 
 order by [Date] 

DROP TABLE #TMP 
", SqlText(StartTime), SqlText(FinishTime)));
                    }
                    else
                    {
                        sbSql.AppendLine(string.Format(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
declare @Corp varchar(50),@MachineID int 
set @StartTime = '{0}'
set @EndTime = '{1}'
SET @TempTime = @StartTime
set @Corp='{2}'
set @MachineID ={3}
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
", SqlText(StartTime), SqlText(FinishTime), Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    }
                }
                else
                {
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // Here the ':00:00' suffix is added after grouping on the 13-character
                        // key, so the keys have the same form as in the zero-filled query.
                        sbSql.AppendLine(" select [Date] + ':00:00' [Date],sum(BatchWeight) Weight from ( ");
                        sbSql.AppendLine(" select BatchWeight,CONVERT(varchar(13), CreateTime,120) [Date] from t_MFG_WorkOrderCompletionBarcode ");
                        sbSql.AppendLine(string.Format(" where CreateTime > '{0}' and CreateTime < '{1}' ", SqlText(StartTime), SqlText(FinishTime)));
                        sbSql.AppendLine(" ) t1 group by [Date] ");
                        sbSql.AppendLine(" order by [Date] ");
                    }
                    else
                    {
                        sbSql.AppendLine(" select [Date] + ':00:00' [Date],sum(BatchWeight) Weight from ( ");
                        sbSql.AppendLine(" select BatchWeight,CONVERT(varchar(13), CreateTime,120) [Date]  ");
                        sbSql.AppendLine(" from PMS.dbo.t_MFG_WorkOrderCompletionBarcode");
                        sbSql.AppendLine(string.Format(" where CreateTime > '{0}' and CreateTime < '{1}' ", SqlText(StartTime), SqlText(FinishTime)));
                        sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                        sbSql.AppendLine(" ) t1 group by [Date] ");
                        sbSql.AppendLine(" order by [Date] ");
                    }
                }
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch 
            {
                throw;
            }
        }
    

        /// <summary>
        /// 获取原料使用分析
        /// </summary>
        /// <param name="StartTime">开始日期</param>
        /// <param name="FinishTime">结束日期</param>
        /// <param name="SortByPercent">按百分比排序（true）还是按照原料料号排序（false）</param>
        /// <returns></returns>
        public DataTable GetMaterialUseAnalyse(string StartTime, string FinishTime, bool SortByPercent = true)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Percent is Weight divided by one shared total, so ordering by Weight ascending
                // also orders by percent ascending, with MaterialNo breaking ties.
                string sortBy = SortByPercent ? " order by Weight,MaterialNo" : " order by MaterialNo";
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // @sum is the total of the valid weighing values in the range, with both
                    // bounds inclusive, unlike the barcode reports. Each material's percent is
                    // Weight*100/@sum rounded to two decimals; for example, a Weight of 25 out of
                    // 200 gives 12.50, and the text is MaterialNo followed by five spaces and
                    // 12.50%. When @sum is 0, the text has no percentage and Percent is 0.
                    sbSql.AppendFormat(@"
declare @startTime DateTime,@finishTime DateTime
declare @sum decimal(18,4)
set @startTime='{0}'
set @finishTime='{1}'
select @sum = sum(isnull(WeighingValue,0)) from t_MFG_WeighingRecord
 where IsValid=1 
 and WeighTime>=@startTime and WeighTime<=@finishTime

 -- select MaterialNo,Weight,'[Material NO.]' +MaterialNo + '-[weight]' + convert(varchar(100),Weight) + '-[percent]' + (case @sum when 0 then '' else 
select MaterialNo,Weight,MaterialNo + '     ' + (case @sum when 0 then '' else 
	convert(varchar(100),Convert(decimal(18,2),Weight * 100.0/@sum)) + '%' end) [text] 
    ,(case @sum when 0 then 0 else Convert(decimal(18,2),Weight * 100.0/@sum) end) [Percent]
from (
select MaterialNo ,sum(isnull(WeighingValue,0)) Weight from t_MFG_WeighingRecord
 where IsValid=1 
 and WeighTime>=@startTime and WeighTime<=@finishTime
 group by MaterialNo
 ) t
 {2}", SqlText(StartTime), SqlText(FinishTime), sortBy);
                }
                else
                {
                    // Placeholders {2} and {3} carry Corp and MachineID, so the order-by clause
                    // moves to {4}.
                    sbSql.AppendFormat(
@"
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
 {4}", SqlText(StartTime), SqlText(FinishTime), Common.Mtd.BU_Code, Common.Mtd.MachineID,sortBy);
                }
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; null stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }

}
