/*
 * Lists valid weighing records with their work order's formula code and the completion time of
 * their batch. They are filtered by work order, formula code and an optional completion time
 * range. Each record joins to its work order, the work order to its formula, and the record to the
 * completion barcode row for the same work order and batch.
 */
using System;
using System.Data;
using System.Text;
using AutoScale.Model;
using AutoScale.dbHelper;

namespace AutoScale.DAL.MWS
{
    public class D_WeighingRecord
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

        public DataTable GetWeighingRecord(WeighingRecordSearchModel SearchModel)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(" select t1.WorkOrderNo,t3.FormulaCode,t1.Batch ");
                sb.AppendLine(" ,t1.MaterialNo,CAST(WeighingValue as float) WeighingValue  ");
                // WeighTime is the completion barcode's CreateTime in yyyy-mm-dd hh:mi:ss form,
                // not the time the weighing row was written.
                sb.AppendLine(" ,Convert(varchar(20),t4.CreateTime,20) WeighTime,t1.IsError ");
                
                sb.AppendLine(" from t_MFG_WeighingRecord t1");
                sb.AppendLine(" left join t_MFG_WorkOrder t2 on t1.WorkOrderNo=t2.WorkOrderNo ");
                sb.AppendLine(" left join t_MFG_Formula t3 on t2.FormulaGUID=t3.[GUID]");
                sb.AppendLine(" left join t_MFG_WorkOrderCompletionBarcode t4 on t1.WorkOrderNo=t4.WorkOrderNo and t1.Batch=t4.Batch");

                sb.AppendLine(" where t1.IsValid = 1 ");
                // Rows with an empty WorkOrderNo are always excluded, even when the search text is
                // empty.
                sb.AppendLine(string.Format(" and t1.WorkOrderNo like '%{0}%' and t1.WorkOrderNo<>'' ", SqlText(SearchModel.WorkOrderNo)));
                
                // NULL never satisfies LIKE, so rows without a matching formula drop out here, and
                // this left join behaves like an inner join.
                sb.AppendLine(string.Format(" and t3.FormulaCode like '%{0}%' ", SqlText(SearchModel.FormulaCode)));

                // Each time bound is applied only when it has a value, and both are inclusive.
                // Once either bound is set, rows without a completion barcode drop out, because
                // their CreateTime is NULL.
                if (!string.IsNullOrWhiteSpace(SearchModel.WeighTimeFrom))
                {
                    sb.AppendLine(string.Format(" and t4.CreateTime>='{0}'  ", SqlText(SearchModel.WeighTimeFrom)));
                }

                if (!string.IsNullOrWhiteSpace(SearchModel.WeighTimeTo))
                {
                    sb.AppendLine(string.Format(" and t4.CreateTime<='{0}' ", SqlText(SearchModel.WeighTimeTo)));
                }

                // If one work order and batch have several completion barcode rows, each weighing
                // row appears once per such row.
                sb.AppendLine(" order by t1.WorkOrderNo ,t1.Batch ,t1.MaterialNo ");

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
