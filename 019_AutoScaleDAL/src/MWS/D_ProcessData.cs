/*
 * Builds a time-by-attribute table of process values for one work order batch. It reads from the
 * database named by Mtd.DbName and also from the one named by Mtd.PreDbName when that database
 * exists. Rows from both are joined with UNION ALL inside a derived table. They are then grouped
 * by their timestamp, at one-second resolution, to pivot into Pressure, Speed, Temperature, Power
 * and Current columns.
 */
using System;
using System.Data;
using System.Text;
using AutoScale.Model;
using AutoScale.dbHelper;
using Common;

namespace AutoScale.DAL.MWS
{
    public class D_ProcessData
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

        public DataTable GetProcessData(ProcessDataSearchModel SearchModel)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();

                string lastSql = string.Empty;

                //库存复制时不存在数据库，判断后再执行查询
                sb.AppendFormat("select count(name) ct from sys.sysdatabases where name='{0}'", Mtd.PreDbName);
                // The sys.sysdatabases count is 0 when no database has that name. In that case
                // only the Mtd.DbName database is queried.
                if (int.Parse(db.ExecuteScalar(sb.ToString()).ToString()) > 0)
                {
                    sb.Clear();
                    sb.AppendLine(" select  ");
                    // decimal(4,1) holds values up to 999.9, so a larger AttributeValue makes the
                    // cast fail with an overflow error.
                    sb.AppendLine(" cast([AttributeValue] as decimal(4,1)) as Value ");
                    // Style 20 gives yyyy-mm-dd hh:mi:ss, so all readings within the same second
                    // share one Time value.
                    sb.AppendLine(" , CONVERT(CHAR(19), [CreateTime],20) as [Time] ");
                    sb.AppendLine(" ,AttributeID ");
                    sb.AppendLine(string.Format(" from {0}.dbo.[t_MFG_ProcessDataCollection]  ",Mtd.PreDbName));
                    sb.AppendLine(string.Format(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} "
                        , SqlText(SearchModel.WorkOrderNo), SearchModel.OrderBatch));
                    // The trailing UNION ALL is completed by the select appended later, so lastSql
                    // is only valid as a prefix of that select.
                    sb.AppendLine("   union all");
                    
                    lastSql = sb.ToString();
                }

                // Clearing here drops the existence-check text or the copied query. lastSql
                // already holds the copied query when it was built.
                sb.Clear();
                sb.AppendLine(" select [Time] ");
                // max over the CASE picks this attribute's value for each second. If one attribute
                // has two readings in the same second, the larger wins. A missing attribute gives
                // NULL.
                sb.AppendLine(" , max(case attributeID when 'Pressure' then Value else null end) Pressure ");
                sb.AppendLine(" , max(case attributeID when 'Speed' then Value else null end) Speed ");
                sb.AppendLine(" , max(case attributeID when 'Temperature' then Value else null end) Temperature ");
                sb.AppendLine(" , max(case attributeID when 'Power' then Value else null end) [Power] ");
                sb.AppendLine(" , max(case attributeID when 'Current' then Value else null end) [Current] ");

                sb.AppendLine(" from   ( ");
                // lastSql stays empty when the Mtd.PreDbName database is missing, and then the
                // derived table holds only the current rows.
                if (!string.IsNullOrWhiteSpace(lastSql))
                {
                    sb.AppendLine(lastSql);
                }

                sb.AppendLine(" select  ");
                sb.AppendLine(" cast([AttributeValue] as decimal(4,1)) as Value ");
                sb.AppendLine(" , CONVERT(CHAR(19), [CreateTime],20) as [Time] ");
                sb.AppendLine(" ,AttributeID ");
                sb.AppendLine(string.Format(" from {0}.dbo.[t_MFG_ProcessDataCollection]  ",Mtd.DbName));
                sb.AppendLine(string.Format(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} "
                    , SqlText(SearchModel.WorkOrderNo), SearchModel.OrderBatch));


                sb.AppendLine(" ) t1 ");
                sb.AppendLine(" group by [Time] ");
                sb.AppendLine(" order by [Time] ");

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
