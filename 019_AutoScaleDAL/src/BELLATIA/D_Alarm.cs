/*
 * Reads alarm log entries in an inclusive time range, optionally for one alarm group, and returns
 * them with the message and group text translated into the current language. GetAlarmLog builds
 * the SQL text with each search value passed through SqlText and runs it through DB on DBIP. It
 * then joins the rows in memory with the word bank held in Mtd, loading that bank from its XML
 * file into the shared static field the first time it is needed. Where no translation in
 * Mtd.Language exists, a row keeps its SQL text, and the result is sorted newest first. If the
 * query returns nothing, or the word bank still cannot be loaded, the raw query table is returned
 * as is.
 */
using AutoScale.dbHelper;
using AutoScale.Model;
using Common;
using System;
using System.Linq;
using System.Text;
using System.Data;

namespace AutoScale.DAL.BELLATIA
{
    public class D_Alarm
    {


        /// <summary>
        /// Handed to the DB helper on every call, so it must be set before GetAlarmLog runs.
        /// </summary>
        public string DBIP { get; set; }

        /// <summary>
        /// 取得報警記錄
        /// </summary>
        /// <param name="SearchModel"></param>
        /// <returns></returns>
        public DataTable GetAlarmLog(AlarmLogSearchModel SearchModel)
        {
            try
            {
                //取得報警Log
                var dbObj = new DB(DBIP);
                StringBuilder sb = new StringBuilder();
                // AlarmGroupText comes from a left join, so it is null when the group has no word
                // bank entry; the in-memory join later treats that null as an empty code.
                sb.AppendLine(@" select AlarmGroup,t2.LanguageWordCode AlarmGroupText,AlarmCode,AlarmMsg ");
                // Style 120 gives a fixed-width text such as 2024-03-05 14:07:09, so the later
                // descending sort on this string is also chronological; isnull turns a missing
                // Batch into 0.
                sb.AppendLine(@" ,CONVERT(varchar(20),AlarmTime,120) AlarmTime,WorkOrderNo,isnull(Batch,0) Batch");
                sb.AppendLine(@" from t_SYS_AlarmLog t1");
                sb.AppendLine(@" left join [dbo].[t_SYS_WordBank] t2");
                sb.AppendLine(@" on t2.WordCode = t1.AlarmGroup and t2.WordGroup='AlarmGroup'");
                // Both bounds are inclusive, and each value goes through SqlText before it is
                // placed inside the quotes.
                sb.AppendLine(string.Format(@"  where AlarmTime >= '{0}' and AlarmTime <= '{1}'"
                    , SqlText(SearchModel.AlarmTimeFrom), SqlText(SearchModel.AlarmTimeTo)));
                // A blank or null group adds no filter, so alarms of every group are returned.
                if (!string.IsNullOrWhiteSpace(SearchModel.AlarmGroup))
                {
                    sb.AppendLine(string.Format(@" and AlarmGroup='{0}'", SqlText(SearchModel.AlarmGroup)));
                }
                // This ascending order only matters for the early returns below; the translated
                // result is re-sorted newest first.
                sb.AppendLine(@" order by AlarmTime");

                DataTable dt = dbObj.ExecuteDataTable(sb.ToString());
                // An empty or null result skips translation and keeps the SQL column layout.
                if (dt == null || dt.Rows.Count == 0)
                    return dt;

                //載入多語系資料表
                DataTable dtMultiLangWordBank = Mtd.dtMultiLanguageWordBank_BELLATIA;
                // The word bank is cached in a static field, so the XML file is read only while
                // that field is still null.
                if (dtMultiLangWordBank == null)
                {
                    Mtd.ReadXmlToDtMultiWordBank(Mtd.filePathWordBank_BELLATIA, ref Mtd.dtMultiLanguageWordBank_BELLATIA);
                    dtMultiLangWordBank = Mtd.dtMultiLanguageWordBank_BELLATIA;
                }
                // If loading left the bank null, the alarms are returned untranslated instead of
                // failing.
                if (dtMultiLangWordBank == null)
                    return dt;

                // Two left outer joins against the word bank, one for AlarmMsg and one for
                // AlarmGroupText. Each Where keeps rows with no match or with a match in
                // Mtd.Language. Each joined word bank sequence holds only Mtd.Language entries,
                // so a code with no entry in that language keeps the alarm row untranslated. A
                // code with several entries in the current language duplicates the row.
                var data = dt.AsEnumerable()
                                .GroupJoin(dtMultiLangWordBank.AsEnumerable().Where(w => w.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim()),
                                                  a => a.Field<string>("AlarmMsg").Trim(),
                                                  w => w.Field<string>("WordCode").Trim(),
                                                  (a, g1) => new { a, g1 })
                                .SelectMany(temp => temp.g1.DefaultIfEmpty(),
                                             (a, ww1) => new { a, ww1 })
                                .Where(a => a.ww1 == null || (a.ww1 != null && a.ww1.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim()))
                                .GroupJoin(dtMultiLangWordBank.AsEnumerable().Where(w => w.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim()),
                                                  a => (a.a.a.Field<string>("AlarmGroupText") ?? "").Trim(),
                                                  w2 => w2.Field<string>("WordCode").Trim(),
                                                  (a, g2) => new { a, g2 })
                                .SelectMany(temp => temp.g2.DefaultIfEmpty(),
                                             (a, ww2) => new { a, ww2 })
                                .Where(a => a.ww2 == null || (a.ww2 != null && a.ww2.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim()))
                                .OrderByDescending(a => a.a.a.a.a.Field<string>("AlarmTime"))
                                .Select(a => new
                                {
                                    AlarmGroup = a.a.a.a.a.Field<string>("AlarmGroup"),
                                    AlarmGroupText = a.ww2 == null ? a.a.a.a.a.Field<string>("AlarmGroupText") :
                                                          (a.ww2.Field<string>("LanguageText") == null ? a.a.a.a.a.Field<string>("AlarmGroupText") :
                                                          a.ww2.Field<string>("LanguageText")),
                                    AlarmCode = a.a.a.a.a.Field<string>("AlarmCode"),
                                    AlarmMsg = a.a.a.ww1 == null ? a.a.a.a.a.Field<string>("AlarmMsg") :
                                                          (a.a.a.ww1.Field<string>("LanguageText") == null ? a.a.a.a.a.Field<string>("AlarmMsg") :
                                                          a.a.a.ww1.Field<string>("LanguageText")),
                                    AlarmTime = a.a.a.a.a.Field<string>("AlarmTime"),
                                    WorkOrderNo = a.a.a.a.a.Field<string>("WorkOrderNo"),
                                    Batch = a.a.a.a.a.Field<object>("Batch") == null ? "" : a.a.a.a.a.Field<int>("Batch").ToString()
                                });
                // In the query above, the alarm row sits at a.a.a.a.a, the message match at
                // a.a.a.ww1 and the group match at a.ww2. A missing match, or a null LanguageText,
                // falls back to the SQL text. The result table reuses the SQL column names, with
                // only Batch typed as int.
                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("AlarmGroup");
                dtRetval.Columns.Add("AlarmGroupText");
                dtRetval.Columns.Add("AlarmCode");
                dtRetval.Columns.Add("AlarmMsg");
                dtRetval.Columns.Add("AlarmTime");
                dtRetval.Columns.Add("WorkOrderNo");
                dtRetval.Columns.Add("Batch",typeof(int));
                // ToList is where the deferred joins and sort actually run, and rows are added in
                // that newest-first order.
                data.ToList().ForEach(q => { dtRetval.Rows.Add(q.AlarmGroup, q.AlarmGroupText, q.AlarmCode, q.AlarmMsg, q.AlarmTime, q.WorkOrderNo, q.Batch); });

                return dtRetval;
            }
            catch
            {
                // Rethrows with the original stack trace, so callers see the database or
                // conversion error unchanged.
                throw;
            }
        }

        private static string SqlText(object value)
        {
            // Convert.ToString turns null into an empty string, and each quote is doubled, so
            // O'Neil becomes O''Neil and stays inside the surrounding literal.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
