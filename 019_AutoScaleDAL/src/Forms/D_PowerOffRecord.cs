/*
 * Builds SQL text for power-off records and runs it through one shared database helper, returning
 * each result as a DataTable. One query lists records filtered by work order, formula code and a
 * creation-time range. The other expands a single record, chosen by its RGuid, into one row per
 * weighing entry with its planned material weight. Every input string is placed inline in the SQL
 * after its quotes are escaped.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

using System.Data.SqlClient;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// 断电记录数据处理
    /// </summary>
    public class D_PowerOffRecord
    {
        /// <summary>
        /// 数据库访问
        /// </summary>
        private dbHelper.DB db = new dbHelper.DB();

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null becomes empty, and each quote is doubled, so O'Neil becomes O''Neil and stays
            // inside its literal.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// 查询断电记录
        /// </summary>
        /// <param name="WorkOrderNo">工单号</param>
        /// <param name="FormulaCode">配方编码</param>
        /// <param name="DateTimeFrom">开始时间</param>
        /// <param name="DateTimeTo">结束时间</param>
        /// <returns></returns>
        public DataTable GetPowerOffRecord(string WorkOrderNo, string FormulaCode, string DateTimeFrom, string DateTimeTo)
        {
            try
            {
                StringBuilder SQL = new StringBuilder();
                // Style 120 formats the time as yyyy-mm-dd hh:mi:ss.
                SQL.AppendLine(" select t1.RGuid,t1.WorkOrderNo,t1.Batch,Convert(varchar(20),t1.CreateTime,120) CreateTime");
                SQL.AppendLine(" ,t3.FormulaCode,t3.FormulaName,t3.MaterialTotalWeight");
                SQL.AppendLine(" from t_MFG_PowerOffRecord t1");
                SQL.AppendLine(" left join t_MFG_WorkOrder t2");
                SQL.AppendLine(" on t2.WorkOrderNo = t1.WorkOrderNo");
                SQL.AppendLine(" left join t_MFG_Formula t3");
                SQL.AppendLine(" on t3.[GUID]=t2.FormulaGUID");
                // An empty filter gives '%%', which matches any non-null value.
                SQL.AppendLine(" where t1.WorkOrderNo like '%" + EscapeSql(WorkOrderNo) + "%'");
                // Because this tests a left-joined column, records whose work order has no
                // matching formula give NULL here and are dropped.
                SQL.AppendLine(" and t3.FormulaCode like '%" + EscapeSql(FormulaCode) + "%'");
                // Both bounds are inclusive, and the strings must be in a form the server can
                // convert to the CreateTime type.
                SQL.AppendLine(" and (t1.CreateTime >='"+EscapeSql(DateTimeFrom)+"' and t1.CreateTime <='"+EscapeSql(DateTimeTo)+"') ");
                return db.ExecuteDataTable(SQL.ToString());
            }
            catch
            {
                // Rethrows unchanged, so the caller gets the original exception and stack.
                throw;
            }
        }
        /// <summary>
        /// 查询断电称重记录
        /// </summary>
        /// <param name="RGuid">断电记录RGuid</param>
        /// <returns></returns>
        public DataTable GetPowerOffWeighingRecord(string RGuid)
        {
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.AppendLine(" select t1.RGuid,t1.WorkOrderNo,t1.Batch");
                SQL.AppendLine(" ,t3.FormulaCode,t3.FormulaName,t3.MaterialTotalWeight");
                SQL.AppendLine(" ,t4.MaterialNo ,t5.PartName,cast(t6.MaterialWeight as float) MaterialWeight,cast(t4.WeighingValue as float) WeighingValue ,t4.StepNo");
                SQL.AppendLine(" ,Convert(varchar(20),t1.CreateTime,120) CreateTime");
                SQL.AppendLine(" from t_MFG_PowerOffRecord t1");
                SQL.AppendLine(" left join t_MFG_WorkOrder t2 on t2.WorkOrderNo = t1.WorkOrderNo");
                SQL.AppendLine(" left join t_MFG_Formula t3 on t3.[GUID]=t2.FormulaGUID");
                // A record with no weighing rows still returns one row, with NULL material
                // columns.
                SQL.AppendLine(" left join t_MFG_PowerOffWeighingRecord t4 on t4.RGuid = t1.RGuid");
                 // Part names come from a table in another database, reached by a four-part name.
                 SQL.AppendLine(" left join Tanks.LineInventory.dbo.t_BAS_Parts t5 on t5.PartNo = t4.MaterialNo");
                SQL.AppendLine(" left join t_MFG_FormulaEntry t6 on t6.MFormulaGUID = t3.[GUID]");
                // The entry must match on formula, material, step and scale, so the planned
                // MaterialWeight lines up with the measured WeighingValue.
                SQL.AppendLine(" and t6.MaterialNo = t4.MaterialNo and t6.StepNo = t4.StepNo and t6.ScaleNo = t4.ScaleNo");
                // Exact match, so the result holds rows for only one record.
                SQL.AppendLine(" where t1.RGuid='"+EscapeSql(RGuid)+"'");
                return db.ExecuteDataTable(SQL.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
