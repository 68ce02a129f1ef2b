/*
 * Reports how much of each material was weighed per day within a time window, with substring
 * filters on work order and material number. An inner query selects the matching weighing rows,
 * and a left join to t_BAS_Parts adds the part name. The outer query then sums WeighingValue per
 * day key and material label. The DataTable has columns ConsumptionTime, MaterialNo and
 * WeighingValue.
 */
using System;
using System.Data;
using System.Text;
using AutoScale.Model;
using AutoScale.dbHelper;

namespace AutoScale.DAL.MWS
{
    public class D_MaterialConsumption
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

        #region 查询方法

        /// <summary>
        /// Both time bounds are inclusive and are compared against text, so ConsTimeFrom and
        /// ConsTimeTo must be strings SQL Server can convert to datetime. An empty WorkOrderNo or
        /// MaterialNo turns its LIKE into '%%', which keeps every non-null value.
        /// </summary>
        public DataTable GetMaterialConsumption(MaterialConsumptionSearchModel SearchModel)
        {
            try
            {
                DB db = new DB(DBIP);

                StringBuilder sb = new StringBuilder(); 
                // Builds the day key as year-month-day without zero padding, e.g. 2024-3-5, so
                // rows are ordered by the day number rather than by this text.
                sb.AppendLine(" select  convert(nvarchar(4),year([WeighTime]))+'-'+convert(nvarchar(2),month([WeighTime]))+'-'+convert(nvarchar(2),day([WeighTime]))  as ConsumptionTime");
                // The label joins number and part name, e.g. M01 with part name Resin gives
                // M01-Resin. When no part matches, ISNULL repeats the number and gives M01-M01.
                sb.AppendLine(" ,MaterialNo+'-'+ISNULL(PartName,MaterialNo) as MaterialNo");
                // The cast to float makes the summed value arrive as a double in the DataTable.
                sb.AppendLine(" ,cast(sum([WeighingValue]) as float) as WeighingValue ");

                sb.AppendLine(" FROM ");
                sb.AppendLine(" ( ");
                //需按WorkOrderNo过滤
                sb.AppendLine("     select WorkOrderNo,MaterialNo,[WeighingValue],[WeighTime] ");
                sb.AppendLine("     from [t_MFG_WeighingRecord] ");
                sb.AppendLine(string.Format("     where WeighTime >= '{0}' and WeighTime <= '{1}' ", SqlText(SearchModel.ConsTimeFrom), SqlText(SearchModel.ConsTimeTo)));
                sb.AppendLine(string.Format("     and WorkOrderNo like '%{0}%' and MaterialNo like '%{1}%'", SqlText(SearchModel.WorkOrderNo), SqlText(SearchModel.MaterialNo)));

                sb.AppendLine(" ) t1");
                // The left join keeps weighing rows whose material has no part record.
                sb.AppendLine(" left join [t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo");

                //需按WorkOrderNo过滤
                sb.AppendLine(string.Format(" where t1.WeighTime >= '{0}' and t1.WeighTime <= '{1}' ", SqlText(SearchModel.ConsTimeFrom), SqlText(SearchModel.ConsTimeTo)));
                sb.AppendLine(string.Format(" and t1.WorkOrderNo like '%{0}%' and t1.MaterialNo like '%{1}%'", SqlText(SearchModel.WorkOrderNo), SqlText(SearchModel.MaterialNo)));


                // The grouping repeats the select-list expressions exactly, as SQL Server requires
                // for output columns that are not aggregated.
                sb.AppendLine(" group by  convert(nvarchar(4),year([WeighTime]))+'-'+convert(nvarchar(2),month([WeighTime]))+'-'+convert(nvarchar(2),day([WeighTime])) ");
                sb.AppendLine(" ,MaterialNo+'-'+ISNULL(PartName,MaterialNo)  ");
                // min(WeighTime) as a day count sorts days in time order, where the unpadded text
                // would put 2024-10-1 before 2024-9-30.
                sb.AppendLine(" order by datediff(day,0,min([WeighTime])),MaterialNo");

                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
