/*
 * Writes operation log entries to t_SYS_OperationLog, one row for each changed field.
 */
using AutoScale.Model;
using System;
using System.Collections.Generic;
using System.Text;
using dbHelper;
using Common;
using System.Data;
using System.Data.SqlClient;
namespace AutoScale.DAL.BELLATIA
{
    public class D_OperationLog
    {
        /// <summary>
        /// One DB instance is created for each D_OperationLog and reused across calls.
        /// </summary>
        DB db = new DB();

        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 批量写入操作日志
        /// </summary>
        public  void AddOperationLogs(List<OperationLog> listOper,OperationLog operationlog)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                List<string> str = new List<string>();
                // Each item supplies only Field, OldValve and NewValue; form, type, operator,
                // object and time come from operationlog and are the same on every row. All
                // inserts go to ExecuteSqlTran in a single call, and an empty input list leads to
                // an empty statement list.
                foreach (OperationLog it in listOper)
                {
                    sb.Clear();
                    sb.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                    sb.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')", SqlText(operationlog.OperatingForm), SqlText(operationlog.OperatingType), SqlText(operationlog.Operator), SqlText(operationlog.OperatingObject), SqlText(it.Field), SqlText(it.OldValve), SqlText(it.NewValue), operationlog.OperatingTime.ToString(DateFormatConst.DBDateTimeFormat)));
                    str.Add(sb.ToString());
                }
                db.ExecuteSqlTran(str);
            }
            catch (Exception)
            {
                throw;
            }

        }

    }
}
