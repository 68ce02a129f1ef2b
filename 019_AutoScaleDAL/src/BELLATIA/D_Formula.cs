using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace AutoScale.DAL.BELLATIA
{
    public class D_Formula
    {
        /// <summary>
        /// The process steps (t_MFG_ProcessConfig) with their names in the current language, from the
        /// language database when one is set.
        /// </summary>
        public DataTable GetProcessConfig()
        {
            string languageDB = ConfigurationManager.AppSettings["LanguageDB"];
            string words = string.IsNullOrWhiteSpace(languageDB) ? "t_SYS_MultiLanguageWords" : string.Format("[{0}].[dbo].[t_SYS_MultiLanguageWords]", languageDB.Replace("]", "]]"));
            return new dbHelper.DB().ExecuteDataTable(string.Format("select t1.*,t2.LanguageText from t_MFG_ProcessConfig t1 left join {0} t2 on t1.LanguageWordCode=t2.WordCode and t2.LanguageCode=@LanguageCode order by t1.ConfigSN", words),
                CommandType.Text, new SqlParameter[] { new SqlParameter("@LanguageCode", Common.Mtd.Language ?? string.Empty) });
        }
    }
}
