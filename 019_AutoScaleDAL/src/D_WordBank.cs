/*
 * Reads localized word lists and form control captions from SQL Server, choosing at run time
 * between two storage layouts. GetWords and GetMultiLanguageWords probe the catalogue through
 * CheckLanguageIsExist. When the multi-language table has a LanguageCode column, texts are rows
 * filtered by language code; otherwise each language is its own column, and GetLanguageCode picks
 * which one. The optional LanguageDB app setting moves the multi-language tables into another
 * database, addressed by three-part names. Each query is built as text, with string values quoted
 * through SqlText, and run through a new DB helper; the class holds no fields.
 */
namespace AutoScale.DAL
{
    using System;
    using System.Text;
    using System.Data;
    using System.Configuration;
    using dbHelper;

    public class D_WordBank
    {

        /// <summary>
        /// 获取词库中的单词显示
        /// </summary>
        /// <param name="WordClassCode">单词类型 分类</param>
        /// <param name="TypeCode">查询方式 1:单词编码,2:,多语言单词,3:单词编码+多语言单词,4:单词编码-多语言单词</param>
        /// <returns></returns>
        public DataTable GetWords(string WordClassCode, int TypeCode)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                D_WordBank _dWordBank = new D_WordBank();
                // A non-null result means t_SYS_WordBank in the default database has a
                // LanguageWordCode column, the key that links a word to the multi-language table.
                object obj = _dWordBank.CheckLanguageIsExist(string.Empty, "t_SYS_WordBank", "LanguageWordCode");
                // Starts as the current UI language; the branches below that read language-named
                // columns overwrite it with the column name to select.
                string WordCode = Common.Mtd.Language;

                if (obj != null)//LanguageWordCode 存在
                {
                    // The language database is used only for TypeCode 2 to 4 with a non-blank
                    // LanguageDB setting; TypeCode 1 needs no text and falls through to the plain
                    // WordCode query below.
                    if (TypeCode > 1 && ConfigurationManager.AppSettings["LanguageDB"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["LanguageDB"].ToString()))
                    {
                        string strwordColumns = string.Empty;
                        // {0} is filled later with the column that holds the text. For TypeCode 4,
                        // a word with code 01 and text Box yields WordName 01-Box; a word with no
                        // matching text row gets a NULL WordName under SQL Server's default null
                        // concatenation.
                        switch (TypeCode)
                        {
                            case 2:
                                strwordColumns = " B.[{0}] AS WordName ";
                                break;
                            case 3:
                                strwordColumns = " A.WordCode,B.[{0}] AS WordName ";
                                break;
                            case 4:
                                strwordColumns = "A.WordCode,A.WordCode+'-'+B.[{0}] AS WordName";
                                break;
                        }
                        string LanguageDB = ConfigurationManager.AppSettings["LanguageDB"].ToString();

                        // Decides the layout of the multi-language table: a LanguageCode column
                        // means one row per word and language, so the text column is LanguageText
                        // and the join also filters on the language.
                        obj = _dWordBank.CheckLanguageIsExist(LanguageDB, "t_SYS_MultiLanguageWords", "LanguageCode");
                        if (obj != null)
                        {
                            strSql.Clear();
                            strSql.Append("select  " + string.Format(strwordColumns, "LanguageText"));
                            strSql.Append(" from t_SYS_WordBank A ");
                            strSql.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B ", LanguageDB);
                            strSql.AppendFormat(" On A.LanguageWordCode = B.WordCode and B.LanguageCode ='{0}'", SqlText(WordCode));
                            strSql.AppendFormat(" where WordGroup='{0}' order by SortID", SqlText(WordClassCode));
                        }
                        else
                        {
                            // Without a LanguageCode column each language is a column, so the join
                            // matches on WordCode only, and the selected column is the one named
                            // after the current language or the fallback from GetLanguageCode.
                            WordCode = _dWordBank.GetLanguageCode(LanguageDB, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                            strSql.Clear();
                            strSql.Append("select  " + string.Format(strwordColumns, WordCode));
                            strSql.Append(" from t_SYS_WordBank A ");
                            strSql.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B ", LanguageDB);
                            strSql.Append(" On A.LanguageWordCode = B.WordCode");
                            strSql.AppendFormat(" where WordGroup='{0}' order by SortID", SqlText(WordClassCode));
                        }
                    }
                    else
                    {
                        // Here the texts live in language-named columns of t_SYS_WordBank itself,
                        // so the current language is checked against that table's columns.
                        WordCode = _dWordBank.GetLanguageCode(string.Empty, "t_SYS_WordBank", Common.Mtd.Language);
                        switch (TypeCode)
                        {
                            case 1:
                                strSql.AppendFormat("select WordCode from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlText(WordClassCode));
                                break;
                            case 2:
                                strSql.AppendFormat("select [{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlText(WordClassCode), WordCode);
                                break;
                            case 3:
                                strSql.AppendFormat("select WordCode,[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlText(WordClassCode), WordCode);
                                break;
                            case 4:
                                strSql.AppendFormat("select WordCode,WordCode+'-'+[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlText(WordClassCode), WordCode);
                                break;
                        }
                    }
                }
                else
                {
                    // Builds the same queries as the branch above; this path is taken when
                    // t_SYS_WordBank has no LanguageWordCode column to link to the language
                    // database.
                    WordCode = _dWordBank.GetLanguageCode(string.Empty, "t_SYS_WordBank", Common.Mtd.Language);
                    switch (TypeCode)
                    {
                        case 1:
                            strSql.AppendFormat("select WordCode from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlText(WordClassCode));
                            break;
                        case 2:
                            strSql.AppendFormat("select [{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlText(WordClassCode), WordCode);
                            break;
                        case 3:
                            strSql.AppendFormat("select WordCode,[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlText(WordClassCode), WordCode);
                            break;
                        case 4:
                            strSql.AppendFormat("select WordCode,WordCode+'-'+[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlText(WordClassCode), WordCode);
                            break;
                    }
                }
                DB db = new DB();
                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                // Rethrows unchanged, keeping the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// 获取窗体多语言的单词
        /// </summary>
        /// <param name="FormName">窗体名</param>
        /// <returns></returns>
        public DataTable GetMultiLanguageWords(string FormName)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // A blank current language returns null rather than an empty table, so callers
                // must handle null.
                if (string.IsNullOrWhiteSpace(Common.Mtd.Language))
                    return null;
                string LanguageCode = Common.Mtd.Language;

                //如有语言数据库,并存在多语言表,则只读取语言数据库多语言表中的数据,否则读取预设数据库中的
                if (ConfigurationManager.AppSettings["LanguageDB"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["LanguageDB"].ToString()))
                {
                    string LanguageDB = ConfigurationManager.AppSettings["LanguageDB"].ToString();
                    // WeighingType must be present in the configuration whenever LanguageDB is
                    // set; if the key is missing, ToString is called on null and throws.
                    string WeighingCode = ConfigurationManager.AppSettings["WeighingType"].ToString();
                    // Runs the same layout probe as GetWords, against t_SYS_MultiLanguageWords in
                    // the language database.
                    object obj = CheckLanguageIsExist(LanguageDB, "t_SYS_MultiLanguageWords", "LanguageCode");
                    if (obj != null)
                    {
                        strSql.Clear();
                        // The left join keeps every mapped control of the form; a control with no
                        // text in this language gets a NULL ControlText.
                        strSql.AppendFormat(" select ControlName,LanguageText AS ControlText from [{0}].[dbo].t_SYS_FormWordMapping t1 ", LanguageDB);
                        strSql.AppendFormat(" left join [{0}].[dbo].t_SYS_MultiLanguageWords t2 on t1.WordCode=t2.WordCode and t2.LanguageCode='{1}' ", LanguageDB, SqlText(LanguageCode));
                        strSql.AppendFormat(" where WeighingType='{0}' and FormName='{1}'", SqlText(WeighingCode), SqlText(FormName));
                    }
                    else
                    {
                        // Column layout: the column named after the current language, or the
                        // configured fallback, supplies ControlText.
                        LanguageCode = GetLanguageCode(LanguageDB, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                        strSql.Clear();
                        strSql.AppendFormat(" select ControlName,[{0}] AS ControlText from [{1}].[dbo].t_SYS_FormWordMapping t1 ", LanguageCode, LanguageDB);
                        strSql.AppendFormat(" left join [{0}].[dbo].t_SYS_MultiLanguageWords t2 on t1.WordCode=t2.WordCode ", LanguageDB);
                        strSql.AppendFormat(" where WeighingType='{0}' and FormName='{1}'", SqlText(WeighingCode), SqlText(FormName));
                    }

                }
                else
                {
                    // Without LanguageDB both tables come from the default database and only the
                    // column layout is queried; the WeighingType filter is not applied on this
                    // path.
                    LanguageCode = GetLanguageCode(string.Empty, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                    strSql.AppendFormat(" select ControlName,[{0}] AS ControlText from t_SYS_FormWordMapping t1 ", LanguageCode);
                    strSql.Append(" left join t_SYS_MultiLanguageWords t2 on t1.WordCode=t2.WordCode ");
                    strSql.AppendFormat(" where FormName='{0}'", SqlText(FormName));
                }
                DB db = new DB();
                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查数据库是否存在指定的列
        /// </summary>
        /// <param name="LanguageDB">数据库名</param>
        /// <param name="TableName">表名</param>
        /// <param name="ColumnName">列名</param>
        /// <returns></returns>
        public object CheckLanguageIsExist(string LanguageDB, string TableName, string ColumnName)
        {
            object results;

            try
            {
                StringBuilder strSql = new StringBuilder();

                // With a database name, the catalogue views are read through that database's dbo
                // schema; otherwise the connection's current database is searched.
                if (!string.IsNullOrWhiteSpace(LanguageDB))
                {
                    // The inner query yields a 1 for each matching table and column pair; callers
                    // compare the scalar result with null to decide whether the column exists.
                    strSql.Append("select IsExist from(");
                    strSql.AppendFormat(" SELECT 1 as IsExist FROM [{0}].[dbo].SYSOBJECTS  T1 INNER JOIN [{0}].[dbo].SYSCOLUMNS T2 ON T1.ID=T2.ID", LanguageDB);
                    strSql.AppendFormat("  WHERE T1.NAME='{0}' AND T2.NAME='{1}'", SqlText(TableName), SqlText(ColumnName));
                    strSql.Append(") A ");
                }
                else
                {
                    strSql.Append("select IsExist from(");
                    strSql.Append(" SELECT 1 as IsExist FROM [dbo].SYSOBJECTS  T1 INNER JOIN [dbo].SYSCOLUMNS T2 ON T1.ID=T2.ID");
                    strSql.AppendFormat("  WHERE T1.NAME='{0}' AND T2.NAME='{1}'", SqlText(TableName), SqlText(ColumnName));
                    strSql.Append(") A ");

                }

                DB db = new DB();
                results = db.ExecuteScalar(strSql.ToString());
            }
            catch
            {
                throw;
            }

            return results;
        }

        /// <summary>
        /// 获取数据库中存在的语言列名
        /// </summary>
        /// <param name="LanguageDB">数据库名</param>
        /// <param name="TableName">表名</param>
        /// <param name="ColumnName">列名</param>
        /// <returns></returns>
        public string GetLanguageCode(string LanguageDB, string TableName, string ColumnName)
        {

            string LanguageCode = string.Empty;
            // ColumnName is checked as a column of TableName; callers pass the current language,
            // so this tests whether a column for that language exists.
            object obj = CheckLanguageIsExist(LanguageDB, TableName, ColumnName);
            // On a match the current language is returned, not ColumnName; the two are equal for
            // every caller in this class.
            if (obj != null)
                LanguageCode = Common.Mtd.Language;
            else
            {
                // Fallback: the Language app setting, then zh-CN if that setting is blank. For
                // example, current language fr-FR with no fr-FR column and Language set to en-US
                // gives en-US; with Language empty it gives zh-CN. The fallback itself is not
                // checked against the table, and if the Language key is missing, ToString is
                // called on null and throws.
                LanguageCode = ConfigurationManager.AppSettings["Language"].ToString();
                if (string.IsNullOrWhiteSpace(LanguageCode))
                    LanguageCode = "zh-CN";
            }
            return LanguageCode;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal; for example,
        /// O'Brien becomes O''Brien. A null input returns null, which string.Format writes as an
        /// empty string, so the filter then compares against ''.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }
    }
}
