/*
 * GetMultiLanguageWords returns a new, empty DataTable with no columns, whatever form name it
 * receives.
 */
using System;
using System.Data;


namespace MultiLanguage.BLL
{
    /// <summary>
    /// 多國語言詞庫 存取處理
    /// </summary>
    public class B_WordBank
    {
        MultiLanguage.DAL.D_WordBank_XML dwx;
        public DataTable GetMultiLanguageWords(String FormName)
        {
            return new DataTable();
        }
    }
}
