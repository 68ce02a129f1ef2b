/*
 * Reads rows from the t_SYS_AppConfig table and checks whether the database server's date matches
 * this machine's date. Before querying config, it loads the shared word bank held in Mtd if that
 * table is still empty. Both methods use the DB instance owned by each object.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AutoScale.Model;
using dbHelper;
using Common;
using Common;

namespace AutoScale.DAL.Forms
{
    public class D_AppConfig
    {
        private DB db = new DB();

        /// <summary>
        /// 获取表[t_SYS_AppConfig]的内容
        /// </summary>
        public DataTable GetAppConfig(string GroupCode)
        {
            try
            {
                DataTable dtMulti = Mtd.dtMultiLanguageWordBank;
                if (dtMulti == null)
                {
                    // Runs only when the shared table is null, filling it by ref so later calls
                    // reuse the same table.
                    new D_WordBank_XML()._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref Mtd.dtMultiLanguageWordBank);
                    dtMulti = Mtd.dtMultiLanguageWordBank;
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id,GroupCode,ConfigItem,ConfigValue,ConfigTitle,[SerialNumber],[LanguageWordCode] ");
                sb.AppendLine(" from t_SYS_AppConfig");
                // An empty or whitespace GroupCode returns every group; otherwise quotes are
                // doubled, so O'Neil becomes O''Neil inside the literal.
                if (!string.IsNullOrWhiteSpace(GroupCode))
                    sb.AppendLine(string.Format(" where GroupCode='{0}'", GroupCode.Replace("'", "''")));

                DataTable dt = db.ExecuteDataTable(sb.ToString());
              
                return dt;
            }
            catch
            {
                throw;
            }
        }

        public bool GetSQLDateTime()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Style 112 formats the date as yyyyMMdd, the same form as the local string below.
                sb.AppendLine("select CONVERT (nvarchar(12),GETDATE(),112)");
                string sqlDateTime = db.ExecuteScalar(sb.ToString()).ToString();
                string serverDateTime = DateTime.Now.ToString("yyyyMMdd");
                // Only dates are compared, so clocks hours apart on the same day still give true.
                return sqlDateTime == serverDateTime ? true : false;
            }
            catch
            {
                throw;
            }
        }

    }
}
