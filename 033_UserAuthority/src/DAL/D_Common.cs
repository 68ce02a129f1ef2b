using System.Data;
using System.IO;
using System.Linq;
using WordBank = MultiLanguage.Common.Mtd;

namespace UserAuthority.DAL
{
    /// <summary>
    /// The names under which the user-authority layer reaches MultiLanguage's D_Common and D_WordBank_XML.
    /// </summary>
    public class D_Common : MultiLanguage.DAL.D_Common
    {
        /// <summary>
        /// Adds to dtLang (ControlName, ControlText) the word-bank texts of a form in a language;
        /// the word bank is read from its XML file on first use.
        /// </summary>
        public void ReadLangWords(string FormName, string Language, DataTable dtLang)
        {
            if (WordBank.dtMultiLanguageWordBank == null && File.Exists(WordBank.filePathWordBank))
            {
                DataTable wb = new DataTable();
                new D_WordBank_XML()._ReadXmlToDtMultiWordBank(WordBank.filePathWordBank, ref wb);
                WordBank.dtMultiLanguageWordBank = wb;
            }
            DataTable dt = WordBank.dtMultiLanguageWordBank;
            if (dt == null || !dt.Columns.Contains("FormName"))
                return;
            foreach (DataRow dr in dt.AsEnumerable().Where(r => r.Field<string>("FormName") == FormName && r.Field<string>("Language") == Language))
                dtLang.Rows.Add(dr["CtrlName"], dr["Text"]);
        }
    }

    public class D_WordBank_XML : MultiLanguage.DAL.D_WordBank_XML
    {
    }
}
