/*
 * Reads alarm log rows from the database for a time window and optional group, then translates
 * each alarm message and group text into the current language. The translation uses a word bank
 * table held in a shared static field, loaded from XML on first use. If nothing is found, or no
 * word bank can be loaded, the raw query result is returned untranslated and in ascending time
 * order. Otherwise a new table is built, newest alarms first.
 */
using AutoScale.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using AutoScale.dbHelper;

namespace AutoScale.DAL.MWS
{
    public class D_Alarm
    {
        #region Properties
        /// <summary>
        /// Connection target passed to DB for every query; set it before calling GetAlarmLog.
        /// </summary>
        public string DBIP { get; set; }
        #endregion

        /// <summary>
        /// Search Alarm Log List
        /// </summary>
        /// <param name="SearchModel"></param>
        /// <returns></returns>
        public DataTable GetAlarmLog(AlarmLogSearchModel SearchModel)
        {
            try
            {
                DB db = new DB(DBIP);
                #region Alarm List
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select AlarmGroup,t2.LanguageWordCode AlarmGroupText,AlarmCode,AlarmMsg ");
                sb.AppendLine(" ,CONVERT(varchar(20),AlarmTime,120) AlarmTime,WorkOrderNo,Batch");
                sb.AppendLine(" from t_SYS_AlarmLog t1");
                sb.AppendLine(" left join [dbo].[t_SYS_WordBank] t2");
                sb.AppendLine(" on t2.WordCode = t1.AlarmGroup and t2.WordGroup='AlarmGroup'");
                // Both ends of the window are inclusive. The values are turned into text and any
                // single quote is doubled so it stays inside the SQL literal.
                sb.AppendLine(string.Format("  where AlarmTime >= '{0}' and AlarmTime <= '{1}'",
                    Convert.ToString(SearchModel.AlarmTimeFrom).Replace("'", "''"),
                    Convert.ToString(SearchModel.AlarmTimeTo).Replace("'", "''")));
                // A blank or null group applies no group filter, so all groups are returned.
                if (!string.IsNullOrWhiteSpace(SearchModel.AlarmGroup))
                {
                    sb.AppendLine(string.Format(" and AlarmGroup='{0}'", SearchModel.AlarmGroup.Replace("'", "''")));
                }
                sb.AppendLine(" order by AlarmTime");
                DataTable dt = db.ExecuteDataTable(sb.ToString());
                // On an empty result the raw table comes back with its database column types, not
                // the layout built below.
                if (dt == null || dt.Rows.Count == 0)
                    return dt;
                // Shared word bank cache; when it is null it is filled through the ref parameter
                // and then read again.
                DataTable dtMes = Common.Mtd.dtMultiLanguageWordBank_MWS;
                if (dtMes == null)
                {
                    Common.Mtd.ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank_MWS, ref Common.Mtd.dtMultiLanguageWordBank_MWS);
                    dtMes = Common.Mtd.dtMultiLanguageWordBank_MWS;
                }
                if (dtMes == null)
                    return dt;
                // Two left joins match AlarmMsg and the group's word code against WordCode,
                // limited to the current language. When no row matches, or LanguageText is null,
                // the original text is kept. If the bank holds several rows for one code and
                // language, the alarm appears once per match. Sorting on the text time works
                // because style 120 gives yyyy-mm-dd hh:mi:ss, which sorts lexically.
                var query = from a in dt.AsEnumerable()
                            join w in dtMes.AsEnumerable()
                            on a.Field<string>("AlarmMsg").Trim() equals w.Field<string>("WordCode").Trim()
                            into g1 from ww1 in g1.Where(x => x.Field<string>("LanguageCode").Trim() == Common.Mtd.Language.Trim()).DefaultIfEmpty()
                            where ww1 == null || (ww1 != null && ww1.Field<string>("LanguageCode").Trim() == Common.Mtd.Language.Trim())
                            join w2 in dtMes.AsEnumerable()
                            on (a.Field<string>("AlarmGroupText") ?? string.Empty).Trim() equals w2.Field<string>("WordCode").Trim()
                            into g2 from ww2 in g2.Where(x => x.Field<string>("LanguageCode").Trim() == Common.Mtd.Language.Trim()).DefaultIfEmpty()
                            where ww2 == null || (ww2 != null && ww2.Field<string>("LanguageCode").Trim() == Common.Mtd.Language.Trim())
                            orderby a.Field<string>("AlarmTime") descending
                            select new
                            {
                                AlarmGroup = a.Field<string>("AlarmGroup"),
                                AlarmGroupText = ww2 == null ? a.Field<string>("AlarmGroupText") :
                                ww2.Field<string>("LanguageText") == null ? a.Field<string>("AlarmGroupText") : ww2.Field<string>("LanguageText"),
                                AlarmCode = a.Field<string>("AlarmCode"),
                                AlarmMsg = ww1 == null ? a.Field<string>("AlarmMsg") :
                                ww1.Field<string>("LanguageText") == null ? a.Field<string>("AlarmMsg") : ww1.Field<string>("LanguageText"),
                                AlarmTime = a.Field<string>("AlarmTime"),
                                WorkOrderNo = a.Field<string>("WorkOrderNo"),
                                Batch = a.Field<object>("Batch") == null ? "" : a.Field<Int32>("Batch").ToString()
                            };
                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("AlarmGroup");
                dtRetval.Columns.Add("AlarmGroupText");
                dtRetval.Columns.Add("AlarmCode");
                dtRetval.Columns.Add("AlarmMsg");
                dtRetval.Columns.Add("AlarmTime");
                dtRetval.Columns.Add("WorkOrderNo");
                // Only Batch is typed int; the other columns default to string.
                dtRetval.Columns.Add("Batch",typeof(int));
                query.ToList().ForEach(q =>
                {
                    // An empty Batch string is stored as 0, so a null batch in the database reads
                    // as 0 here.
                    dtRetval.Rows.Add(q.AlarmGroup, q.AlarmGroupText, q.AlarmCode, q.AlarmMsg,
                        q.AlarmTime, q.WorkOrderNo,
                        !string.IsNullOrWhiteSpace(q.Batch) ? Convert.ToInt32(q.Batch) : 0);
                });
                #endregion
                return dtRetval;
            }
            catch
            {
                // Rethrows with the original stack trace.
                throw;
            }
        }

    }
}
