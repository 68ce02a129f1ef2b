using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;
using AutoScale.Model.XML;
using dbHelper;

namespace AutoScale.DAL
{
    /// <summary>
    /// The word bank kept in the XML file (Common.Mtd.filePathWordBank, rows of WordCode, LanguageCode
    /// and LanguageText) in place of the language database: the rows still come from the database,
    /// their texts from the file.
    /// </summary>
    public class D_WordBank_XML
    {
        /// <summary>
        /// The XML word bank is used when the MultiLanguageUseXml setting is "Y" and the file exists.
        /// </summary>
        public bool IfUseXmlWordBank()
        {
            return ConfigurationManager.AppSettings["MultiLanguageUseXml"] != null && ConfigurationManager.AppSettings["MultiLanguageUseXml"].Trim() == "Y"
                && System.IO.File.Exists(Common.Mtd.filePathWordBank);
        }

        public void _ReadXmlToDtMultiWordBank(string pFilePath, ref DataTable pDt)
        {
            Common.Mtd.ReadXmlToDtMultiWordBank(pFilePath, ref pDt);
        }

        /// <summary>
        /// The word bank rows, read from the file on first use; Words() keeps those of the current language.
        /// </summary>
        private IEnumerable<DataRow> AllWords()
        {
            if (Common.Mtd.dtMultiLanguageWordBank == null)
                _ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref Common.Mtd.dtMultiLanguageWordBank);
            return Common.Mtd.dtMultiLanguageWordBank == null ? new DataRow[0] : Common.Mtd.dtMultiLanguageWordBank.AsEnumerable();
        }

        private IEnumerable<DataRow> Words()
        {
            string language = (Common.Mtd.Language ?? string.Empty).Trim();
            return AllWords().Where(w => (w.Field<string>("LanguageCode") ?? string.Empty).Trim() == language);
        }

        /// <summary>
        /// 依wordcode 取得目前語言中的對應字詞; empty when the word bank has none.
        /// </summary>
        public string GetLanguageTextByWordCode(string pWordCode)
        {
            return Words().Where(w => w.Field<string>("WordCode") == pWordCode).Select(w => w.Field<string>("LanguageText")).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// 目前語言中的字詞取得wordcode; empty when no word has this text.
        /// </summary>
        public string GetWordCodeByLanguageText(string LanguageText)
        {
            return Words().Where(w => w.Field<string>("LanguageText") == LanguageText).Select(w => w.Field<string>("WordCode")).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Every word of the word bank, in all its languages.
        /// </summary>
        public List<WordCodeModel> GetWordCodeDetail()
        {
            return AllWords().Select(w => new WordCodeModel()
            {
                WordCode = w.Field<string>("WordCode"),
                LanguageCode = w.Field<string>("LanguageCode"),
                LanguageText = w.Field<string>("LanguageText")
            }).ToList();
        }

        /// <summary>
        /// The word groups of t_SYS_WordBank, each with its words in the current language.
        /// </summary>
        public List<WordCodeGroupModel> GetWordCodeGroupDetail()
        {
            DataTable dt = Translate(new DB().ExecuteDataTable("select WordGroup,LanguageWordCode from t_SYS_WordBank order by WordGroup,SortID"), "LanguageWordCode", "LanguageText");
            string language = Common.Mtd.Language;
            return dt.AsEnumerable().GroupBy(r => r["WordGroup"].ToString()).Select(g => new WordCodeGroupModel()
            {
                WordGroup = g.Key,
                WordCodes = g.Select(r => new WordCodeModel() { WordCode = r["LanguageWordCode"].ToString(), LanguageCode = language, LanguageText = r["LanguageText"].ToString() }).ToList()
            }).ToList();
        }

        /// <summary>
        /// Adds a text column filled from the word bank by the code in codeColumn.
        /// </summary>
        private DataTable Translate(DataTable dt, string codeColumn, string textColumn)
        {
            var texts = Words().GroupBy(w => w.Field<string>("WordCode")).ToDictionary(g => g.Key ?? string.Empty, g => g.First().Field<string>("LanguageText"));
            if (!dt.Columns.Contains(textColumn)) dt.Columns.Add(textColumn);
            foreach (DataRow dr in dt.Rows)
            {
                string text;
                if (texts.TryGetValue(dr[codeColumn].ToString(), out text)) dr[textColumn] = text;
            }
            return dt;
        }

        /// <summary>
        /// 获取词库中的单词显示, as D_WordBank.GetWords. TypeCode 1:单词编码, 2:多语言单词, 3:单词编码+多语言单词,
        /// 4:单词编码-多语言单词. A given str keeps only the words whose code or text contains it.
        /// </summary>
        public DataTable GetWordsXml(string WordClassCode, int TypeCode, string str = null)
        {
            DataTable dt = Translate(new DB().ExecuteDataTable("select WordCode,LanguageWordCode from t_SYS_WordBank where WordGroup=@WordGroup order by SortID", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@WordGroup", WordClassCode ?? string.Empty) }), "LanguageWordCode", "WordName");
            DataTable result = new DataTable();
            if (TypeCode != 2) result.Columns.Add("WordCode");
            if (TypeCode != 1) result.Columns.Add("WordName");
            foreach (DataRow dr in dt.Rows)
            {
                string code = dr["WordCode"].ToString(), name = dr["WordName"].ToString();
                if (!string.IsNullOrEmpty(str) && code.IndexOf(str) < 0 && name.IndexOf(str) < 0) continue;
                switch (TypeCode)
                {
                    case 1: result.Rows.Add(code); break;
                    case 2: result.Rows.Add(name); break;
                    case 3: result.Rows.Add(code, name); break;
                    default: result.Rows.Add(code, code + "-" + name); break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取窗体多语言的单词: ControlName and ControlText of the form's controls.
        /// </summary>
        public DataTable GetMultiLanguageWords(string FormName)
        {
            if (string.IsNullOrWhiteSpace(Common.Mtd.Language))
                return null;
            DataTable dt = Translate(new DB().ExecuteDataTable("select ControlName,WordCode from t_SYS_FormWordMapping where FormName=@FormName", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@FormName", FormName ?? string.Empty) }), "WordCode", "ControlText");
            dt.Columns.Remove("WordCode");
            return dt;
        }

        /// <summary>
        /// The alarm log of a period, as D_Rpt_ErrorLog.GetAlarmLog, with the message in the current language.
        /// </summary>
        public DataTable GetAlarmLog(DateTime DateFrom, DateTime DateTo, string AlarmGroup)
        {
            string sql = "select AlarmGroup,CONVERT(varchar(19),AlarmTime,120) AlarmTime,AlarmCode,AlarmMsg,Notes from t_SYS_AlarmLog where AlarmTime>=@From and AlarmTime<=@To";
            if (!string.IsNullOrEmpty(AlarmGroup))
                sql += " and AlarmGroup=@AlarmGroup";
            DataTable dt = new DB().ExecuteDataTable(sql + " order by AlarmTime", CommandType.Text, new SqlParameter[] {
                new SqlParameter("@From", DateFrom), new SqlParameter("@To", DateTo), new SqlParameter("@AlarmGroup", AlarmGroup ?? string.Empty) });
            var texts = Words().GroupBy(w => w.Field<string>("WordCode")).ToDictionary(g => g.Key ?? string.Empty, g => g.First().Field<string>("LanguageText"));
            foreach (DataRow dr in dt.Rows)
            {
                string text;
                if (texts.TryGetValue(dr["AlarmMsg"].ToString(), out text)) dr["AlarmMsg"] = text;
            }
            return dt;
        }

        /// <summary>
        /// The configuration items of an IO group, as D_Config.GetConfigItems, with their names in the current language.
        /// </summary>
        public DataTable GetConfigItems(string IOGroup)
        {
            string sql = IOGroup == "1"
                ? "select IOGroup2,IOGroup3,LanguageWordCode,0.0 AS IOValue,IOAddress,IOLength,IODecimal,CASE IODecimal WHEN 1 THEN 0 WHEN 10 THEN 1 WHEN 100 THEN 2 END DecimalDigits from t_SYS_IOConfig where IOGroup1=@IOGroup"
                : "select IOGroup2,IOGroup3,LanguageWordCode,0 AS IOValue,IOAddress,IOLength,IODecimal from t_SYS_IOConfig where IOGroup1=@IOGroup";
            DataTable dt = Translate(new DB().ExecuteDataTable(sql, CommandType.Text, new SqlParameter[] { new SqlParameter("@IOGroup", IOGroup ?? string.Empty) }), "LanguageWordCode", "IOName");
            dt.Columns["IOName"].SetOrdinal(2);
            dt.Columns.Remove("LanguageWordCode");
            return dt;
        }

        /// <summary>
        /// The process steps (t_MFG_ProcessConfig), with their names in the current language.
        /// </summary>
        public DataTable GetProcessConfig()
        {
            return Translate(new DB().ExecuteDataTable("select * from t_MFG_ProcessConfig order by ConfigSN"), "LanguageWordCode", "LanguageText");
        }
    }
}
