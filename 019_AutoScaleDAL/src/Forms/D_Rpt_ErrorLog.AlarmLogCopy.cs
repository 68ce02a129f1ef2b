/*
 * Reads and writes alarm records: lists alarm groups with descriptions in the current language,
 * queries the alarm log for a time span with messages translated where a translation exists, and
 * inserts new alarms locally and, when Mtd.MESExist is set, into MES.PY_SFIS.dbo.t_SYS_AlarmLog as
 * well. Translations come from the static Mtd.dtMultiLanguageWordBank, loaded from XML on first
 * need, and from t_SYS_MultiLanguageWords, either in the database named by the LanguageDB app
 * setting or locally.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using dbHelper;
using Common;
using AutoScale.Model;
using System.Configuration;

namespace AutoScale.DAL.Forms
{
    public class D_Rpt_ErrorLog
    {
        /// <summary>
        /// Turns the value to text and doubles each single quote for a T-SQL literal; null stays
        /// null and formats as empty text.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Rows come from word-bank group 'AlarmGroup' ordered by SortID; GroupDescription takes
        /// the LanguageText of the first row matching WordCode and Mtd.Language, and keeps WordName
        /// when none matches.
        /// </summary>
        public DataTable GetAlarmGroup()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("select WordCode AlarmGroup,WordName GroupDescription,LanguageWordCode from t_SYS_WordBank where WordGroup='AlarmGroup' order by SortID");
                DataTable dt = new DB().ExecuteDataTable(sb.ToString());
                DataTable dtMulti = Mtd.dtMultiLanguageWordBank;
                // The table is cached in shared static state and read from the XML file only while
                // still null; the loader fills that field by ref.
                if (dtMulti == null)
                {
                    new D_WordBank_XML()._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref Common.Mtd.dtMultiLanguageWordBank);
                    dtMulti = Mtd.dtMultiLanguageWordBank;
                }
                foreach (DataRow row in dt.Rows)
                {
                    DataRow[] rows = dtMulti.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", row["LanguageWordCode"].ToString(), Mtd.Language));
                    if (rows != null && rows.Length > 0)
                    {
                        row["GroupDescription"] = rows[0]["LanguageText"].ToString();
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
        /// AlarmTime comes back as 19-character style-120 text, the span is inclusive at both ends,
        /// a blank AlarmGroup means every group, and ISNULL falls back to the stored AlarmMsg when
        /// no translation matches.
        /// </summary>
        public DataTable GetAlarmLog(DateTime From, DateTime To, string AlarmGroup)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                string sFrom = Convert.ToDateTime(From).ToString(DateFormatConst.DBDateTimeFormat);
                string sTo = Convert.ToDateTime(To).ToString(DateFormatConst.DBDateTimeFormat);
                D_WordBank daoWordBank = new D_WordBank();
                string LanguageCode = Mtd.Language;
                if ((ConfigurationManager.AppSettings["LanguageDB"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["LanguageDB"].ToString())))
                {
                    string languageDB = ConfigurationManager.AppSettings["LanguageDB"].ToString();
                    object obj = daoWordBank.CheckLanguageIsExist(languageDB, "t_SYS_MultiLanguageWords", "LanguageCode");
                    // With a non-null check result the table is read as one row per language: the
                    // join matches WordCode and the LanguageCode column, and the text is
                    // LanguageText.
                    if (obj != null)
                    {
                        sb.Clear();
                        sb.Append("select AlarmGroup,CONVERT(varchar(19),AlarmTime,120) AlarmTime,AlarmCode,ISNULL(t2.[LanguageText],AlarmMsg) AS AlarmMsg,Notes from t_SYS_AlarmLog t1 ");
                        sb.AppendFormat(" left join [{0}].[dbo].[t_SYS_MultiLanguageWords] t2 on t1.AlarmMsg=t2.WordCode and t2.LanguageCode ='{1}'",languageDB,EscapeSql(LanguageCode));
                        sb.AppendFormat(" where AlarmTime>='{0}' and AlarmTime<='{1}'", sFrom, sTo);
                        if (!string.IsNullOrWhiteSpace(AlarmGroup))
                            sb.AppendFormat(" and AlarmGroup='{0}'", EscapeSql(AlarmGroup));
                        sb.AppendLine(" order by AlarmTime");
                    }
                    else
                    {
                        // Otherwise the table is read as one column per language: GetLanguageCode
                        // yields the column name, bracketed into the select list.
                        LanguageCode = daoWordBank.GetLanguageCode(languageDB, "t_SYS_MultiLanguageWords", Mtd.Language);
                        sb.Clear();
                        sb.AppendFormat("select AlarmGroup,CONVERT(varchar(19),AlarmTime,120) AlarmTime,AlarmCode,ISNULL(t2.[{0}],AlarmMsg) AS AlarmMsg,Notes from t_SYS_AlarmLog t1 ", LanguageCode);
                        sb.AppendFormat(" left join [{0}].[dbo].[t_SYS_MultiLanguageWords] t2 on t1.AlarmMsg=t2.WordCode ",languageDB);
                        sb.AppendFormat(" where AlarmTime>='{0}' and AlarmTime<='{1}'", sFrom, sTo);
                        if (!string.IsNullOrWhiteSpace(AlarmGroup))
                            sb.AppendFormat(" and AlarmGroup='{0}'", EscapeSql(AlarmGroup));
                        sb.AppendLine(" order by AlarmTime");
                    }
                }
                else
                {
                    // Without a LanguageDB setting the same column-per-language lookup runs on the
                    // local table.
                    LanguageCode = daoWordBank.GetLanguageCode(string.Empty, "t_SYS_MultiLanguageWords", Mtd.Language);
                    sb.Clear();
                    sb.AppendFormat("select AlarmGroup,CONVERT(varchar(19),AlarmTime,120) AlarmTime,AlarmCode,ISNULL(t2.[{0}],AlarmMsg) AS AlarmMsg,Notes from t_SYS_AlarmLog t1 ", LanguageCode);
                    sb.Append(" left join [t_SYS_MultiLanguageWords] t2 on t1.AlarmMsg=t2.WordCode ");
                    sb.AppendFormat(" where AlarmTime>='{0}' and AlarmTime<='{1}'", sFrom, sTo);
                    if (!string.IsNullOrWhiteSpace(AlarmGroup))
                        sb.AppendFormat(" and AlarmGroup='{0}'", EscapeSql(AlarmGroup));
                    sb.AppendLine(" order by AlarmTime");
                }
                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The local insert runs first and the MES copy, which adds MachineID, only afterwards; if
        /// the copy throws, the local row is already written. Each insert calls getdate() itself,
        /// so the two AlarmTime values can differ slightly.
        /// </summary>
        public void AddAlarmLog(AlarmModel am)
        {
            try
            {
                //本机
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("insert into t_SYS_AlarmLog(AlarmGroup,AlarmTime,AlarmCode,AlarmMsg,Notes) values('{0}',getdate(),'{1}','{2}','{3}')",
                    EscapeSql(am.AlarmGroup), EscapeSql(am.AlarmCode), EscapeSql(am.AlarmMsg), EscapeSql(am.AlarmNote));
                db.ExecuteNonQuery(sb.ToString());
                //MES
                if (Common.Mtd.MESExist)
                {
                    sb.Clear();
                    sb.AppendFormat("insert into MES.PY_SFIS.dbo.t_SYS_AlarmLog (AlarmGroup,AlarmTime,AlarmCode,AlarmMsg,Notes,MachineID) values('{0}',getdate(),'{1}','{2}','{3}',{4})",
                    EscapeSql(am.AlarmGroup), EscapeSql(am.AlarmCode), EscapeSql(am.AlarmMsg), EscapeSql(am.AlarmNote), Common.Mtd.MachineID);
                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
