/*
 * Reads and writes operator records in the t_SYS_WordBank table, keyed by WordGroup and WordCode,
 * and reads checker accounts from the user tables. Each method builds a SQL string, passes text
 * values through SqlText to double single quotes, and runs it on one shared DB helper. For the
 * "checker" group the [zh-CN] column holds the password: AddOperator fills it only for that group,
 * and the password methods read or overwrite it by row id. Every catch block rethrows, so database
 * errors reach the caller unchanged.
 */
using System;
using System.Text;
using System.Data;
using dbHelper;
using System.Windows.Forms;
using AutoScale.Model;

namespace AutoScale.DAL.BELLATIA
{
    /// <summary>
    ///操作员DAL
    /// </summary>
    public class D_Operator
    {
        /// <summary>
        /// One DB helper per D_Operator instance, used by every method.
        /// </summary>
        DB db = new DB();
        /// <summary>
        /// 初始化
        /// </summary>
        public D_Operator() { }


        /// <summary>
        /// 判断操作员是否已存在
        /// </summary>
        /// <param name="wbm"></param>
        public bool ExistingOP(WordBankModel wbm)
        {
            try
            {
                // The scalar COUNT comes back as an object, goes through ToString and int.Parse,
                // and any existing row with the same group and code gives true.
                return int.Parse(db.ExecuteScalar(
                     string.Format(
                    "select COUNT(WordCode) from t_SYS_WordBank where WordGroup='{0}' and WordCode='{1}'"
                    , SqlText(wbm.WordGroup), SqlText(wbm.WordCode))).ToString()) > 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 增加一个操作员
        /// </summary>
        /// <param name="wbm"></param>
        public void AddOperator(WordBankModel wbm)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("INSERT INTO t_SYS_WordBank(");
                sbSql.AppendLine("[WordGroup]");
                sbSql.AppendLine(",[WordCode]");
                // The column list and the value list must stay in step: [zh-CN] is added here and
                // its value below under the same test, or the column and value counts would
                // differ. The test is exact string equality, so "Checker" does not match.
                if (wbm.WordGroup == "checker")//检针员必须初始化密码
                    sbSql.AppendLine(",[zh-CN]");
                sbSql.AppendLine(",[WordName])");
                sbSql.AppendLine("VALUES(");
                sbSql.AppendLine(string.Format("'{0}'", SqlText(wbm.WordGroup)));
                sbSql.AppendLine("," + string.Format("'{0}'", SqlText(wbm.WordCode)));
                if (wbm.WordGroup == "checker")
                    sbSql.AppendLine("," + string.Format("'{0}'", SqlText(wbm.zhCN)));
                // This line also closes the VALUES parenthesis.
                sbSql.AppendLine("," + string.Format("'{0}')", SqlText(wbm.WordName)));

                db.ExecuteNonQuery(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 初始化检针员密码
        /// </summary>
        public void IniCheckerPwd(WordBankModel wbm)
        {
            try
            {
                // Selects the row by id alone, without checking WordGroup; the statement is the
                // same one ModifyCheckerPwd runs.
                db.ExecuteNonQuery(string.Format(""
                + "update t_SYS_WordBank set [zh-CN]='{0}' where id={1}"
                , SqlText(wbm.zhCN), wbm.id));
            }
            catch { throw; }
        }

        /// <summary>
        /// 获取操作员
        /// WordBank
        /// </summary>
        /// <param name="WordGroup"></param>
        public DataTable GetOperator(string WordGroup)
        {
            try
            {
                // WordText joins code and name with a dash, so code "01" and name "A" give "01-A";
                // rows come back sorted by WordCode.
                return db.ExecuteDataTable(string.Format(
                    "select id,WordCode,WordName,WordCode+'-'+WordName WordText from t_SYS_WordBank where WordGroup='{0}' order by WordCode"
                    , SqlText(WordGroup)));

            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveOperator(DataTable dt, DataGridView dgv)
        {
            try
            {
                // The where 1=0 filter matches no rows, so this query yields only the columns. Its
                // WordText is "[01]A" style, unlike the dash form GetOperator returns.
                db.SaveDgvChg("select id,WordCode,WordName,'['+WordCode+']'+WordName WordText from t_SYS_WordBank where 1=0", dt, dgv);
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        public void DeleteOperator(int id)
        {
            try
            {
                // id is an int, so the concatenation always yields a numeric literal.
                db.ExecuteNonQuery("delete from t_SYS_WordBank where id=" + id);
            }
            catch { throw; }
        }

        /// <summary>
        /// 修改密码时,原密码是否正确
        /// </summary>
        public bool CorrectCheckerOldPwd(WordBankModel wbm)
        {
            try
            {
                // Counts only a row matching both id and old password, so an unknown id also
                // returns false.
                return int.Parse(db.ExecuteScalar(string.Format(
                    "select COUNT(*) from t_SYS_WordBank where id={0} and [zh-CN]='{1}'"
                    , wbm.id, SqlText(wbm.OldPwd))).ToString()) > 0;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更改检针员密码
        /// </summary>
        /// <param name="wbm"></param>
        public void ModifyCheckerPwd(WordBankModel wbm)
        {
            try
            {
                db.ExecuteNonQuery(string.Format(""
                + "update t_SYS_WordBank set [zh-CN]='{0}' where id={1}"
                , SqlText(wbm.zhCN), wbm.id));
            }
            catch { throw; }
        }


        /// <summary>
        /// 获取检针员
        ///用户名及密码
        /// </summary>
        /// <returns></returns>
        public DataTable GetCheckers()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // UserNameTxt joins login and nickname, for example "U1-Nick"; the password is
                // taken from t_SYS_User.
                sbSql.AppendLine(" select t1.UserName, (t1.UserName + '-' + t2.UserNickName) UserNameTxt,t1.UserGroupNo ,t2.[Password]");
                sbSql.AppendLine(" from t_SYS_UserGroupMapping t1");
                sbSql.AppendLine(" left join t_SYS_User t2");
                sbSql.AppendLine(" on t2.UserName = t1.UserName");
                // A mapping row with no matching user has a NULL t2.UserName, which fails this
                // test, so the left join keeps only matched users.
                sbSql.AppendLine(" where t1.UserGroupNo='PM' and t2.UserName != ''");
                sbSql.AppendLine(" order by t1.UserName");

                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// SQL文本转义
        /// </summary>
        private static string SqlText(object value)
        {
            // Doubles each single quote, so a'b becomes a''b; a null stays null, and string.Format
            // then writes it as an empty string between the quotes.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
