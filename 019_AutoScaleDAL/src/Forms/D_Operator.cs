/*
 * Supplies the users in group PM as one table for choosing a weighing operator. It joins the group
 * mappings to the user records, and each row gives a display text of the form name-nickname.
 */
using System.Text;
using System.Data;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    public class D_Operator
    {
        /// <summary>
        /// One DB helper is shared by the calls on this instance.
        /// </summary>
        private DB db = new DB();
        /// <summary>
        /// 获取称量员列表
        /// </summary>

        public DataTable GetCheckers()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select t1.UserName, (t1.UserName + '-' + t2.UserNickName) UserNameTxt,t1.UserGroupNo ,t2.[Password]");
                sbSql.AppendLine(" from t_SYS_UserGroupMapping t1");
                sbSql.AppendLine(" left join t_SYS_User t2");
                sbSql.AppendLine(" on t2.UserName = t1.UserName");
                // The check on t2.UserName also drops mappings that have no matching user, because
                // a NULL compared with '' is never true.
                sbSql.AppendLine(" where t1.UserGroupNo='PM' and t2.UserName != ''");
                sbSql.AppendLine(" order by t1.UserName");

                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
