/*
 * Reads the alarm groups and the alarm log, and records new alarms. Group descriptions are
 * replaced with text in Common.Mtd.Language from the shared word-bank table, which is loaded from
 * XML the first time it is needed. GetAlarmLog chooses between two join shapes for translated
 * messages. In one, translations are rows keyed by LanguageCode. In the other, each language is
 * its own column, named by GetLanguageCode. AddAlarmLog writes to the local alarm log and, when
 * Common.Mtd.MESExist is set, also to the remote table named in the second insert.
 */
using AutoScale.Model;
using System;
using System.Configuration;
using System.Globalization;
using System.Text;
using System.Data;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    public class D_Rpt_ErrorLog
    {
        /// <summary>
        /// 获取警报分组表
        /// </summary>
        /// <returns></returns>
        public DataTable GetAlarmGroup()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("select WordCode AlarmGroup,WordName GroupDescription,LanguageWordCode from t_SYS_WordBank where WordGroup='AlarmGroup' order by SortID");
                DataTable dt = new DB().ExecuteDataTable(sbSql.ToString());
                // The word bank is shared through Common.Mtd. When it is still null, the ref call
                // fills that same field, and it is read again afterwards.
                DataTable tmpDt = Common.Mtd.dtMultiLanguageWordBank;
                if (tmpDt == null)
                {
                    new D_WordBank_XML()._ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref Common.Mtd.dtMultiLanguageWordBank);
                    tmpDt = Common.Mtd.dtMultiLanguageWordBank;
                }

                DataRow[] drs;
                foreach (DataRow dr in dt.Rows)
                {
                    // The first row matching the word code and current language supplies the
                    // description. With no match, the WordName from the database is kept.
                    drs = tmpDt.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["LanguageWordCode"].ToString(), Common.Mtd.Language));
                    if (drs != null && drs.Length > 0)
                    {
                        dr["GroupDescription"] = drs[0]["LanguageText"].ToString();
                    }
                }
                return dt;
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 获取警报日志
        /// </summary>
        /// <returns></returns>
        public DataTable GetAlarmLog(DateTime DateFrom, DateTime DateTo, string AlarmGroup)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                D_WordBank dw = new D_WordBank();
                string language = Common.Mtd.Language;

                // A non-blank LanguageDB setting means the translation table is read from that
                // database; otherwise it is read from the current database.
                if (ConfigurationManager.AppSettings["LanguageDB"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["LanguageDB"].ToString()))
                {
                    string langdbname = ConfigurationManager.AppSettings["LanguageDB"].ToString();
                    object obj = dw.CheckLanguageIsExist(langdbname, "t_SYS_MultiLanguageWords", "LanguageCode");
                    if (obj != null)
                    {
                        sbSql.Clear();
                        // ISNULL falls back to the raw AlarmMsg when no translation row matches.
                        // AlarmTime is returned as 19-character text in the form yyyy-mm-dd
                        // hh:mi:ss.
                        sbSql.Append(@"select AlarmGroup,CONVERT(varchar(19),AlarmTime,120) AlarmTime,AlarmCode,ISNULL(t2.[LanguageText],AlarmMsg) AS AlarmMsg,Notes from t_SYS_AlarmLog t1 ");
                        sbSql.AppendFormat(" left join [{0}].[dbo].[t_SYS_MultiLanguageWords] t2 on t1.AlarmMsg=t2.WordCode and t2.LanguageCode ='{1}'", langdbname, language);
                        // The dates are written in the culture-independent ISO 8601 form, which SQL
                        // Server parses the same way under any settings. Both bounds are inclusive.
                        sbSql.AppendFormat(CultureInfo.InvariantCulture, " where AlarmTime>='{0:yyyy-MM-ddTHH:mm:ss}' and AlarmTime<='{1:yyyy-MM-ddTHH:mm:ss}'", DateFrom, DateTo);
                        // A blank AlarmGroup returns the alarms of every group.
                        if (!string.IsNullOrWhiteSpace(AlarmGroup))
                            sbSql.AppendFormat(" and AlarmGroup='{0}'", SqlText(AlarmGroup));
                        sbSql.AppendLine(" order by AlarmTime");
                    }
                    else
                    {
                        // In this layout the language is a column, so the code returned here is
                        // used as a bracketed column name instead of a LanguageCode value.
                        language = dw.GetLanguageCode(langdbname, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                        sbSql.Clear();
                        sbSql.AppendFormat(@"select AlarmGroup,CONVERT(varchar(19),AlarmTime,120) AlarmTime,AlarmCode,ISNULL(t2.[{0}],AlarmMsg) AS AlarmMsg,Notes from t_SYS_AlarmLog t1 ", language);
                        sbSql.AppendFormat(" left join [{0}].[dbo].[t_SYS_MultiLanguageWords] t2 on t1.AlarmMsg=t2.WordCode ", langdbname);
                        sbSql.AppendFormat(CultureInfo.InvariantCulture, " where AlarmTime>='{0:yyyy-MM-ddTHH:mm:ss}' and AlarmTime<='{1:yyyy-MM-ddTHH:mm:ss}'", DateFrom, DateTo);
                        if (!string.IsNullOrWhiteSpace(AlarmGroup))
                            sbSql.AppendFormat(" and AlarmGroup='{0}'", SqlText(AlarmGroup));
                        sbSql.AppendLine(" order by AlarmTime");
                    }
                }
                else
                {
                    // Passing string.Empty looks up the language column in the current database,
                    // and the join below uses the unqualified table name to match.
                    language = dw.GetLanguageCode(string.Empty, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                    sbSql.Clear();
                    sbSql.AppendFormat(@"select AlarmGroup,CONVERT(varchar(19),AlarmTime,120) AlarmTime,AlarmCode,ISNULL(t2.[{0}],AlarmMsg) AS AlarmMsg,Notes from t_SYS_AlarmLog t1 ", language);
                    sbSql.Append(" left join [t_SYS_MultiLanguageWords] t2 on t1.AlarmMsg=t2.WordCode ");
                    sbSql.AppendFormat(CultureInfo.InvariantCulture, " where AlarmTime>='{0:yyyy-MM-ddTHH:mm:ss}' and AlarmTime<='{1:yyyy-MM-ddTHH:mm:ss}'", DateFrom, DateTo);
                    if (!string.IsNullOrWhiteSpace(AlarmGroup))
                        sbSql.AppendFormat(" and AlarmGroup='{0}'", SqlText(AlarmGroup));
                    sbSql.AppendLine(" order by AlarmTime");
                }

                DB db = new DB();
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 新增日志
        /// </summary>
        /// <param name="am"></param>
        public void AddAlarmLog(AlarmModel am)
        {
            try
            {
                DB db = new DB();
                StringBuilder sbSql = new StringBuilder();
                // A null field reaches string.Format as null and is stored as an empty string. The
                // time comes from the database server's getdate().
                sbSql.AppendFormat("insert into t_SYS_AlarmLog(AlarmGroup,AlarmTime,AlarmCode,AlarmMsg,Notes) values('{0}',getdate(),'{1}','{2}','{3}')", SqlText(am.AlarmGroup), SqlText(am.AlarmCode), SqlText(am.AlarmMsg), SqlText(am.AlarmNote));
                db.ExecuteNonQuery(sbSql.ToString());

                // The remote insert runs only after the local insert, so if it fails, the
                // exception propagates with the local row already written.
                if (Common.Mtd.MESExist)
                {
                    sbSql.Clear();
                    sbSql.AppendFormat("insert into MES.PY_SFIS.dbo.t_SYS_AlarmLog (AlarmGroup,AlarmTime,AlarmCode,AlarmMsg,Notes,MachineID) values('{0}',getdate(),'{1}','{2}','{3}',{4})", SqlText(am.AlarmGroup), SqlText(am.AlarmCode), SqlText(am.AlarmMsg), SqlText(am.AlarmNote), Common.Mtd.MachineID);
                    db.ExecuteNonQuery(sbSql.ToString());
                }
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// Accepts any object, converts it with ToString, and doubles its single quotes; null stays
        /// null.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }


    }
}
