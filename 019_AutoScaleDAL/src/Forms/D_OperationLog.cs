/*
 * Reads and writes an operation log table in SQL Server, replacing stored form, type and field
 * codes with display text from a multilingual word bank. Both read methods use
 * Common.Mtd.dtMultiLanguageWordBank, or load the bank from the XML file when it is null, then
 * join query rows to bank rows for Mtd.Language. GetOperationLog merges rows that share form,
 * type, operator, object and time into one row whose Field lists every change. The insert methods
 * build SQL text with string.Format, and each value passes through SqlEscape first.
 */
using Common;
using AutoScale.Model;
using dbHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace AutoScale.DAL.Forms
{
    public class D_OperationLog
    {
        /// <summary>
        /// Shared by getOperationForm and AddOperationLogs; GetOperationLog and AddOperationLog
        /// each create their own DB instance instead.
        /// </summary>
        DB db = new DB();
        public DataTable getOperationForm()
        {
            StringBuilder sb = new StringBuilder();
            DataTable dt = Common.Mtd.dtMultiLanguageWordBank;
            if (dt == null)
            {
                D_WordBank_XML d_word = new D_WordBank_XML();
                // Fills the local dt through ref so the joins below have a word bank even when the
                // cached table is null.
                d_word._ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref dt);
            }
            // GROUP BY yields each distinct form code once.
            sb.AppendLine("select OperatingForm from t_SYS_OperationLog group by OperatingForm ");
            DataTable dt1 = db.ExecuteDataTable(sb.ToString());
            // Inner join plus the language filter drops any form code with no bank entry in the
            // current language. A null LanguageText falls back to the raw code.
            var Query = (from a in dt1.AsEnumerable()
                        join w in dt.AsEnumerable()
                        on a.Field<string>("OperatingForm").Trim() equals w.Field<string>("WordCode").Trim()
                        select new { a = a, w = w })
                        .Where(a => a.w.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim())
                        .Select(a => new { OperatingForm = a.w.Field<string>("LanguageText") == null ? a.a.Field<string>("OperatingForm") : a.w.Field<string>("LanguageText"), OperatingFormcode = a.a.Field<string>("OperatingForm").Trim() });


            // Each row keeps the display text and the trimmed code, so a caller can show one and
            // filter GetOperationLog by the other.
            DataTable dtRetval = new DataTable();
            dtRetval.Columns.Add("OperatingForm");
            dtRetval.Columns.Add("OperatingFormcode");
            Query.ToList().ForEach(q =>
            {
                dtRetval.Rows.Add(q.OperatingForm, q.OperatingFormcode);
            });
            return dtRetval;
        }


        public DataTable GetOperationLog(string Operator, DateTime From, DateTime To, string OperatingForm, string OperatingType)
        {
            try
            {
                DataTable dt = Common.Mtd.dtMultiLanguageWordBank;
                if (dt == null)
                {
                    D_WordBank_XML d_word = new D_WordBank_XML();
                    d_word._ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref dt);
                }
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                // BETWEEN includes both ends, so rows logged exactly at From or To are returned.
                string d1 = From.ToString(DateFormatConst.DBDateTimeFormat);
                string d2 = To.ToString(DateFormatConst.DBDateTimeFormat);
                sb.AppendLine("SELECT [OperatingForm] ,[OperatingType] ,[Operator] ,[OperatingObject] ,[Field] ,[OldValve] ,[NewValue] ,CONVERT(varchar(19),OperatingTime,120) [OperatingTime] FROM [dbo].[t_SYS_OperationLog]");
                sb.AppendLine(string.Format("  where (OperatingTime between '{0}' and '{1}')  ", d1, d2));
                // A null or empty filter becomes '%%', which matches every non-null value.
                // SqlEscape only doubles quotes, so % and _ typed by a user still act as LIKE
                // wildcards.
                sb.AppendLine(string.Format("  and Operator like '%{0}%' ", SqlEscape(Operator)));
                sb.AppendLine(string.Format("  and OperatingType like '%{0}%' ", SqlEscape(OperatingType)));
                sb.AppendLine(string.Format("  and OperatingForm like '%{0}%' ", SqlEscape(OperatingForm)));
                DataTable dt1 = db.ExecuteDataTable(sb.ToString());
                // Form and type use inner joins limited to the current language by the where
                // clause, so untranslated rows are dropped. Field uses a left join keyed on code
                // and language, so a missing field translation keeps the row with its raw field
                // code. OperatingTime is text in style 120 (yyyy-mm-dd hh:mi:ss), so sorting the
                // strings also sorts by time.
                var Query = from a in dt1.AsEnumerable()
                            join w in dt.AsEnumerable()
                            on a.Field<string>("OperatingForm").Trim() equals w.Field<string>("WordCode").Trim()
                            join w2 in dt.AsEnumerable()
                            on a.Field<string>("OperatingType").Trim() equals w2.Field<string>("WordCode").Trim()
                            join w3 in dt.AsEnumerable()
                            on new { Code = a.Field<string>("Field").Trim(), Lang = Mtd.Language.Trim() } equals new { Code = w3.Field<string>("WordCode").Trim(), Lang = w3.Field<string>("LanguageCode").Trim() }
                            into t
                            from x in t.DefaultIfEmpty()
                            where w.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim() && w2.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim()
                            orderby a.Field<string>("OperatingTime") descending
                            select new
                            {
                                // Field gets a trailing ":" unless it is empty, and OldValve gets
                                // "-->" unless it is empty. Field "Qty", old "5" and new "7"
                                // become "Qty:", "5-->" and "7", which join below into
                                // "Qty:5-->7".
                                OperatingForm = w.Field<string>("LanguageText") == null ? a.Field<string>("OperatingForm") : w.Field<string>("LanguageText"),
                                OperatingType = w2.Field<string>("LanguageText") == null ? a.Field<string>("OperatingType") : w2.Field<string>("LanguageText"),
                                Operator = a.Field<string>("Operator"),
                                OperatingObject = a.Field<string>("OperatingObject"),
                                Field = (x != null ? x.Field<string>("LanguageText") + ":" : (a.Field<string>("Field") == "" ? "" : a.Field<string>("Field") + ":")),
                                NewValue = a.Field<string>("NewValue"),
                                OldValve = (a.Field<string>("OldValve") == "" ? a.Field<string>("OldValve") : a.Field<string>("OldValve") + "-->"),
                                OperatingTime = a.Field<string>("OperatingTime")
                            };

                // Changes saved in the same second with the same form, type, operator and object
                // become one row. Two such changes give a Field such as "Qty:5-->7,Price:1-->2".
                // OperatingObject is prefixed with the translated type.
                var List = (from p in Query.ToList()
                            group p by new
                            {
                                p.OperatingForm,
                                p.OperatingType,
                                p.Operator,
                                p.OperatingObject,
                                p.OperatingTime
                            } into g
                            select new
                            {
                                // 把分组的关键值当做属性
                                g.Key.OperatingForm,
                                g.Key.OperatingType,
                                g.Key.Operator,
                                OperatingObject = g.Key.OperatingType + ":" + g.Key.OperatingObject,
                                g.Key.OperatingTime,
                                Field = String.Join(",", g.Select(s => s.Field + s.OldValve + s.NewValue).ToArray())
                            });




                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("OperatingForm");
                dtRetval.Columns.Add("OperatingType");
                dtRetval.Columns.Add("Operator");
                dtRetval.Columns.Add("OperatingObject");
                dtRetval.Columns.Add("OperatingTime");
                dtRetval.Columns.Add("Field");
                // Groups are emitted in ascending time order, the reverse of the descending order
                // in the query above. That earlier order only decides the order of changes inside
                // each Field.
                List.ToList().OrderBy(o => o.OperatingTime).ToList().ForEach(q =>
                {
                    dtRetval.Rows.Add(q.OperatingForm, q.OperatingType, q.Operator, q.OperatingObject, q.OperatingTime,q.Field);
                });
                return dtRetval;
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }


        /// <summary>
        /// Form, type, operator, object and time come from operationlog and are the same for every
        /// statement. Each item in listOper supplies only Field, OldValve and NewValue, so one item
        /// gives one row.
        /// </summary>
        public void AddOperationLogs(List<OperationLog> listOper, OperationLog operationlog)
        {
            try
            {
                System.Text.StringBuilder _strSql = new System.Text.StringBuilder();
                List<string> listStr = new List<string>();

                foreach (OperationLog item in listOper)
                {
                    _strSql.Clear();
                    _strSql.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                    _strSql.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                        SqlEscape(operationlog.OperatingForm), SqlEscape(operationlog.OperatingType),
                    SqlEscape(operationlog.Operator), SqlEscape(operationlog.OperatingObject), SqlEscape(item.Field), SqlEscape(item.OldValve), SqlEscape(item.NewValue), operationlog.OperatingTime.ToString("yyyy-MM-dd HH:mm:ss")));

                    listStr.Add(_strSql.ToString());
                }
               

                // All statements are handed to ExecuteSqlTran as a single batch rather than
                // executed one at a time.
                db.ExecuteSqlTran( listStr);


                 
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 插入操作日志
        /// </summary>
        /// <param name="operationlog">操作日志</param>
        public void AddOperationLog(OperationLog operationlog)
        {
            try
            {
                System.Text.StringBuilder _strSql = new System.Text.StringBuilder();
                _strSql.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                // SqlEscape turns a null property into null, which string.Format writes as an
                // empty string, so the column receives ''.
                _strSql.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                SqlEscape(operationlog.OperatingForm), SqlEscape(operationlog.OperatingType),
                SqlEscape(operationlog.Operator), SqlEscape(operationlog.OperatingObject), SqlEscape(operationlog.Field),
                SqlEscape(operationlog.OldValve), SqlEscape(operationlog.NewValue), operationlog.OperatingTime.ToString("yyyy-MM-dd HH:mm:ss")));
                DB db = new DB();
                db.ExecuteNonQuery(_strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Doubling each single quote keeps the value inside its quoted SQL literal, so O'Brien is
        /// sent as 'O''Brien'.
        /// </summary>
        private static string SqlEscape(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
