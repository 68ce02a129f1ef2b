/*
 * Reads valid parts from the MES database, with each part's class name from its part
 * configuration, and returns them as a DataTable. The constructor builds the DB helper from the
 * Mtd settings once, and GetParts reuses it.
 */
using System;
using System.Text;
using AutoScale.dbHelper;
using System.Data;
using System.Data.SqlClient;
using Common;
using System.Windows.Forms;

namespace AutoScale.DAL.MES
{
    public class D_Parts
    {
        private DB mesDB;
        public D_Parts()
        {
            mesDB = new DB(Mtd.MESconnstring, Mtd.MESDBIP);
        }

        /// <summary>
        /// 查询部件
        /// </summary>
        /// <returns></returns>
        public DataTable GetParts()
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine(" SELECT  [PartNo],[PartName],[GroupNo1],[UnitWeight],[UsefulLife],t2.ClassName ");
                sql.AppendLine(" FROM [t_BAS_Parts] t1 ");
                sql.AppendLine(" left join [t_BAS_PartConfig] t2 ");
                sql.AppendLine(" on t2.ClassNo = t1.GroupNo1 and t2.IsValid=1 ");
                // Because the WHERE clause tests t2.MachineType, a part without a matching valid
                // configuration row is dropped, even though the join is a left join.
                sql.AppendLine(" where t1.IsValid=1 and t2.MachineType=1 ");

                return mesDB.ExecuteDataTable(sql.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
