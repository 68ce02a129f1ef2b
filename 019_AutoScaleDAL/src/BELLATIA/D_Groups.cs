/*
 * Lists, checks, adds and deletes rows of t_BAS_Groups by building SQL text and running it through
 * DB objects. Each group number or note placed in a quoted literal first goes through Esc. When
 * Common.Mtd.IntegratedDbMode is on, the list, existence check, insert and delete also carry Corp
 * and MachineID taken from Common.Mtd. CanBeDeleteGroups answers whether any shift entry uses a
 * group, but DeleteGroups does not call it, so a caller must check first if that matters.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using dbHelper;
using AutoScale.Model;

namespace AutoScale.DAL.BELLATIA
{
    public class D_Groups
    {
        DB db = new DB();
        /// <summary>
        /// Returns null for null; otherwise the value's text with each single quote doubled, e.g.
        /// O'Brien becomes O''Brien, so the text stays inside its quoted SQL literal.
        /// </summary>
        private static string Esc(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
        public DataTable GetGroups()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select id,GroupNo,Notes");
                sbSql.AppendLine(" from t_BAS_Groups");
                // In integrated mode only the current corp's and machine's groups come back;
                // otherwise every row of the table, in id order.
                if (Common.Mtd.IntegratedDbMode)
                    sbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                sbSql.AppendLine(" order by id ");
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public bool isGroupExisting(string GroupNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select COUNT(id) from t_BAS_Groups ");
                sbSql.AppendLine(string.Format(" where GroupNo='{0}'", Esc(GroupNo)));
                  // Without integrated mode a group number counts as existing if any row has it,
                  // whatever its corp or machine.
                  if (Common.Mtd.IntegratedDbMode) sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                DB obj = new DB();
                // The scalar count is turned to text and parsed, so 0 gives false and any match
                // gives true.
                return int.Parse(obj.ExecuteScalar(sbSql.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
        public void AddGroups(GroupsModel gm)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Integrated mode adds the Corp text and MachineID number to the row; the plain
                // insert fills only GroupNo and Notes.
                if (!Common.Mtd.IntegratedDbMode)
                     sbSql.AppendFormat("insert into t_BAS_Groups ([GroupNo],Notes) values ('{0}','{1}') ", Esc(gm.GroupNo), Esc(gm.Notes));
                else
                     sbSql.AppendFormat("insert into t_BAS_Groups ([GroupNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}',{3}) ", Esc(gm.GroupNo), Esc(gm.Notes), Common.Mtd.BU_Code, Common.Mtd.MachineID);
                DB obj = new DB();
                obj.ExecuteNonQuery(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public bool CanBeDeleteGroups(string GroupNo)
        {
            try
            {
                bool Flag = false, Flag1 = false;
                DB obj = new DB();
                // Both counts must be zero for a delete to be allowed; neither is filtered by Corp
                // or MachineID, so in integrated mode a use by another machine still blocks it.
                if (int.Parse(obj.ExecuteScalar("select COUNT(id) from t_BAS_ShiftsEntry where GroupNo='" + Esc(GroupNo) + "'").ToString()) <= 0)
                    Flag = true;
                if (int.Parse(obj.ExecuteScalar("select COUNT(id) from t_BAS_ShiftsEntryHistory where GroupNo='" + Esc(GroupNo) + "'").ToString()) <= 0)
                    Flag1 = true;
                return (Flag && Flag1);
            }
            catch
            {
                throw;
            }
        }
        public void DeleteGroups(string GroupNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendFormat(" delete from t_BAS_Groups where [GroupNo]= '{0}'", Esc(GroupNo));
                // The delete has no trailing newline, so this filter must begin with a space to
                // keep the SQL valid.
                if(Common.Mtd.IntegratedDbMode)
                    sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                DB obj = new DB();
                obj.ExecuteNonQuery(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
