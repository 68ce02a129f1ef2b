/*
 * Reads and writes customer rows and the links between customers and formulas by building SQL text
 * and running it through the DB helper. Each value is passed through Quote before it is placed
 * inside a quoted literal. Each method then returns a count test, a DataTable or nothing.
 * DelCustomer removes a customer's formula links before the customer row. It does not itself run
 * CanBeDelCustomer, the separate check for work orders that still use the code.
 */
using dbHelper;
using System;
using System.Data;
using System.Text;

namespace AutoScale.DAL.BELLATIA
{
    public class D_CustomerFormula
    {
        /// <summary>
        /// One helper instance per object, used by every method except DelCustomer, which creates
        /// its own.
        /// </summary>
        DB db = new DB();

        /// <summary>
        /// Doubles each single quote so the value stays inside a SQL string literal; for example
        /// ab'c becomes ab''c. A null input returns null, and string.Format then writes it as empty
        /// text, so the query compares against ''.
        /// </summary>
        private static string Quote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 判定客户编码是否存在
        /// </summary>
        /// <param name="CusCode">客户编码</param>
        /// <returns></returns>
        public bool isCustomerExist(string CusCode)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select COUNT(CusCode) from t_SYS_Customers");
                strSql.AppendLine(string.Format(" where CusCode='{0}'", Quote(CusCode)));
                // COUNT always yields one row, so the scalar is parsed as an int and any count
                // above zero means the code exists.
                return int.Parse(db.ExecuteScalar(strSql.ToString()).ToString()) > 0;
            }
            catch
            {
                // A bare throw passes the exception up with its original stack trace; the same
                // pattern ends every method here.
                throw;
            }
        }
        public void AddCustomers(string CusCode, string CusName)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendFormat("insert into t_SYS_Customers(CusCode,CusName) VALUES('{0}','{1}')",
                        Quote(CusCode), Quote(CusName));
                db.ExecuteNonQuery(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetCustomers(Boolean HasNull = false)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // With HasNull the query starts with a blank row (id 0, empty strings), for
                // example above a list of choices. Its five columns must match the second select
                // in number and order for union all to work.
                if (HasNull) strSql.Append(" SELECT 0 id,'' CusCode,'' CusName,'' CusCodeName,'' CreateTime union all ");
                // CusCodeName joins code and name with a hyphen, so C01 and North give C01-North.
                strSql.AppendLine("select id,CusCode,CusName, (CusCode + '-' + CusName) CusCodeName ,CreateTime from t_SYS_Customers");
                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetCusFormulas(string CusCode)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select t1.CusCode,t1.FormulaGUID,t2.FormulaCode,t2.FormulaName");
                strSql.AppendLine(" from [dbo].[t_SYS_CusFormula] t1");
                // A left join keeps link rows whose formula GUID has no match in t_MFG_Formula;
                // those rows come back with null FormulaCode and FormulaName.
                strSql.AppendLine(" left join t_MFG_Formula t2");
                strSql.AppendLine(" on t2.[GUID] = t1.FormulaGUID");
                strSql.AppendLine(string.Format(" where t1.CusCode='{0}'", Quote(CusCode)));
                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public bool CanBeDelCustomer(string CusCode)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select COUNT(id) from t_MFG_WorkOrder");
                strSql.AppendLine(string.Format(" where CusCode='{0}'", Quote(CusCode)));
                // True only when no work order refers to the customer code, that is when the count
                // is zero.
                return int.Parse(db.ExecuteScalar(strSql.ToString()).ToString()) <= 0;
            }
            catch
            {
                throw;
            }
        }

        public bool DelCustomer(string CusCode)
        {
            try
            {
                System.Collections.ArrayList sqlList = new System.Collections.ArrayList();
                StringBuilder strSql = new StringBuilder();
                // Formula links are deleted first, then the customer row, so no link is left
                // pointing at a removed customer.
                strSql.AppendFormat("DELETE FROM t_SYS_CusFormula WHERE CusCode='{0}'", Quote(CusCode));
                sqlList.Add(strSql.ToString());
                strSql.Clear();
                strSql.AppendFormat("DELETE FROM t_SYS_Customers WHERE CusCode='{0}'", Quote(CusCode));
                sqlList.Add(strSql.ToString());
                var db = new dbHelper.DB();
                // Both statements go to ExecuteSqlTran_1 as one list, and its bool result is
                // returned as is.
                return db.ExecuteSqlTran_1(sqlList);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存DGV的改動
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveCusName(DataTable dt, System.Windows.Forms.DataGridView dgv)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select id,CusCode,CusName,CreateTime");
                // The condition 1=0 matches no row, so this query gives only the column layout of
                // t_SYS_Customers for SaveDgvChg to use with the edited table and grid.
                strSql.AppendLine(" from t_SYS_Customers where 1=0");
                db.SaveDgvChg(strSql.ToString(), dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        //T_SYS_CusFormula
        /// <summary>
        /// 判斷客戶配方中是否存在記錄
        /// </summary>
        /// <param name="CusCode">客戶代碼</param>
        /// <param name="FormualGuid">配方GUID</param>
        /// <returns></returns>
        public bool isCustomerFormulaExist(string CusCode, string FormualGuid)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select COUNT(CusCode) from t_SYS_CusFormula");
                strSql.AppendLine(string.Format(" where CusCode='{0}' and [FormulaGUID]='{1}'", Quote(CusCode), Quote(FormualGuid)));
                // The pair of customer code and formula GUID is tested; a count above zero means
                // the link already exists.
                return int.Parse(db.ExecuteScalar(strSql.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
        public bool AddCusFormulas(string CusCode, string FormulaGuid)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" insert into t_SYS_CusFormula (CusCode,FormulaGUID)");
                strSql.AppendLine(string.Format(" values('{0}','{1}')", Quote(CusCode), Quote(FormulaGuid)));
                // Returns true when the row count reported by ExecuteNonQuery is above zero.
                return db.ExecuteNonQuery(strSql.ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
        public bool DelCusFormula(string CusCode, string FormulaGuid)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" delete from  t_SYS_CusFormula ");
                strSql.AppendLine(string.Format("  where CusCode='{0}' and FormulaGUID='{1}'", Quote(CusCode), Quote(FormulaGuid)));
                // False means no link with this code and GUID was found to delete.
                return db.ExecuteNonQuery(strSql.ToString()) > 0;
            }
            catch
            {
                throw;
            }

        }
        public DataTable GetCustomersByWO(string WorkOrderNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select t2.CusCode,t2.CusName");
                strSql.AppendLine(" from t_MFG_WorkOrder t1");
                // Starting from the work order with a left join gives one row for each matching
                // work order, with null CusCode and CusName when its customer code is not in
                // t_SYS_Customers. An unknown order number gives an empty table.
                strSql.AppendLine(" left join t_SYS_Customers  t2");
                strSql.AppendLine(" on t2.CusCode = t1.CusCode");
                strSql.AppendLine(string.Format(" where t1.WorkOrderNo='{0}'", Quote(WorkOrderNo)));
                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

    }
}
