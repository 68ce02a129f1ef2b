/*
 * Marks basic data as changed by writing a new random GUID into t_BAS_BasicDataChange.
 */
using AutoScale.dbHelper;
using System;
using System.Text;

namespace AutoScale.DAL.MWS
{
    public class D_Common
    {
        #region Properties
        public string DBIP { get; set; }
        #endregion

        /// <summary>
        /// 更新基本数据改变标志
        /// </summary>
        /// <returns></returns>
        public bool UpdateBasicDataChange()
        {
            bool flag = false;
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" update t_BAS_BasicDataChange ");
                // The N format gives 32 hex digits with no hyphens. With no WHERE clause, every
                // row gets the same value.
                sb.AppendLine(string.Format(" set DataChangeGUID = '{0}' ",Guid.NewGuid().ToString("N")));
                // The result is false if the table has no rows to update.
                if (db.ExecuteNonQuery(sb.ToString()) > 0)
                {
                    flag = true;
                }
            }
            catch
            {
                throw;
            }
            return flag;
        }
    }
}
