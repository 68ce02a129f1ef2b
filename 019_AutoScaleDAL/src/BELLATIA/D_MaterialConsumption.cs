/*
 * Totals weighed material per day and per material for weighing records that fall in a time range
 * and whose work order and material numbers contain the given text. GetMaterialConsumption
 * assembles one SQL query, passing each search value through SqlText, and returns the table
 * produced by the DB helper on DBIP without changing it.
 */
using AutoScale.dbHelper;
using AutoScale.Model;
using System;
using System.Linq;
using System.Text;
using System.Data;

namespace AutoScale.DAL.BELLATIA
{
    public class D_MaterialConsumption
    {
        /// <summary>
        /// Passed to the DB helper on each call; it must be set before querying.
        /// </summary>
        public string DBIP { get; set; }

        /// <summary>
        /// 取得工令的原料消耗
        /// </summary>
        /// <param name="SearchModel"></param>
        /// <returns></returns>
        public DataTable GetMaterialConsumption(MaterialConsumptionSearchModel SearchModel)
        {
            try
            {
                var dbObj = new DB(DBIP);
                StringBuilder sb = new StringBuilder();
                // The date key is built without zero padding, for example 2024-3-5. As a string it
                // sorts 2024-10-1 before 2024-3-5, so rows are ordered by the day number rather
                // than by this text.
                sb.AppendLine(@" select  convert(nvarchar(4),year([WeighTime]))+'-'+convert(nvarchar(2),month([WeighTime]))+'-'+convert(nvarchar(2),day([WeighTime]))  as ConsumptionTime");
                // When no part matches, the left join leaves PartName null and the number is
                // repeated, so material M01 shows as M01-M01.
                sb.AppendLine(@" ,MaterialNo+'-'+ISNULL(PartName,MaterialNo) as MaterialNo");
                // The sum is cast to float, so callers receive a floating-point total per day and
                // material.
                sb.AppendLine(@" ,cast(sum([WeighingValue]) as float) as WeighingValue ");
                sb.AppendLine(@" FROM ");
                sb.AppendLine(@" ( ");
                sb.AppendLine(@"     select WorkOrderNo,MaterialNo,[WeighingValue],[WeighTime] ");
                sb.AppendLine(@"     from [t_MFG_WeighingRecord] ");
                sb.AppendLine(string.Format(@"     where WeighTime >= '{0}' and WeighTime <= '{1}' "
                    , SqlText(SearchModel.ConsTimeFrom), SqlText(SearchModel.ConsTimeTo)));
                // A contains match: a null or empty search value becomes '%%', which matches every
                // non-null number.
                sb.AppendLine(string.Format(@"     and WorkOrderNo like '%{0}%' and MaterialNo like '%{1}%'", SqlText(SearchModel.WorkOrderNo), SqlText(SearchModel.MaterialNo)));
                sb.AppendLine(@" ) t1");

                sb.AppendLine(@" left join [t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo");
                // The same range and text filters are applied again to the joined rows, using the
                // same values as the inner query.
                sb.AppendLine(string.Format(@" where t1.WeighTime >= '{0}' and t1.WeighTime <= '{1}' "
                    , SqlText(SearchModel.ConsTimeFrom), SqlText(SearchModel.ConsTimeTo)));
                sb.AppendLine(string.Format(@" and t1.WorkOrderNo like '%{0}%' and t1.MaterialNo like '%{1}%'", SqlText(SearchModel.WorkOrderNo), SqlText(SearchModel.MaterialNo)));
                sb.AppendLine(@" group by  convert(nvarchar(4),year([WeighTime]))+'-'+convert(nvarchar(2),month([WeighTime]))+'-'+convert(nvarchar(2),day([WeighTime])) ");
                sb.AppendLine(@" ,MaterialNo+'-'+ISNULL(PartName,MaterialNo)  ");
                // WeighTime is not a grouping column, so min picks one time per group; every row
                // in a group shares a day, so the day count since 1900-01-01 orders the groups by
                // date, with MaterialNo breaking ties.
                sb.AppendLine(@" order by datediff(day,0,min([WeighTime])),MaterialNo");

                return dbObj.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        private static string SqlText(object value)
        {
            // Null becomes an empty string, and single quotes are doubled so the value stays
            // inside its SQL literal.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
