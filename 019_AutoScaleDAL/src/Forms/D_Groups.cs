/*
 * Builds SQL text for the t_BAS_Groups table and runs it through the DB helper to list groups,
 * check whether a group number exists, insert a group, look for references in the shift tables,
 * and delete by group number. When Common.Mtd.IntegratedDbMode is set, the list, existence check,
 * insert and delete are limited to the current Corp and MachineID, but the reference check is not.
 * Nothing here calls isGroupExisting before AddGroups or CanBeDeleteGroups before DeleteGroups;
 * callers must do that themselves.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using AutoScale.Model;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    public class D_Groups
    {        
        /// <summary>
        /// Only GetGroups uses this instance; the other methods create a new DB for each call.
        /// </summary>
        private DB db = new DB();

        /// <summary>
        /// Doubles single quotes so a value stays inside a quoted SQL literal, e.g. O'Neil becomes
        /// O''Neil. A null value returns null, which formatting and concatenation write as empty
        /// text, so a null group number matches GroupNo=''.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
        
        /// <summary>
        /// 获取组别下拉菜单
        /// </summary>
        public DataTable GetGroups()
        {
            // The catch rethrows the original exception unchanged, so database errors reach the
            // caller as they are.
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select id,GroupNo,Notes");
                sbSql.AppendLine(" from t_BAS_Groups");
                // MachineID is written without quotes, so it is compared as a number, while Corp
                // is quoted as text.
                if (Common.Mtd.IntegratedDbMode) sbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}"
                    , Common.Mtd.BU_Code, Common.Mtd.MachineID));
                sbSql.AppendLine(" order by id ");
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch { throw; }
        }


        /// <summary>
        /// 新增时需比对该组是否已存在
        /// </summary>
        /// <param name="GroupNo"></param>
        public bool isGroupExisting(string GroupNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select COUNT(id) from t_BAS_Groups ");
                sbSql.AppendLine(string.Format(" where GroupNo='{0}'", SqlText(GroupNo)));
                if (Common.Mtd.IntegratedDbMode) sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}"
                    , Common.Mtd.BU_Code, Common.Mtd.MachineID));
                // The scalar COUNT goes through ToString and int.Parse; any count of one or more
                // means the group exists.
                int i = int.Parse(new DB().ExecuteScalar(sbSql.ToString()).ToString());
                return i > 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 增加组别
        /// </summary>
        /// <param name="gm"></param>
        public void AddGroups(GroupsModel gm)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // In integrated mode the Corp and MachineID columns are also filled, so the scoped
                // queries in this class can later find the row.
                if (!Common.Mtd.IntegratedDbMode)
                    sbSql.AppendFormat("insert into t_BAS_Groups ([GroupNo],Notes) values ('{0}','{1}') ",
                        SqlText(gm.GroupNo), SqlText(gm.Notes));
                else
                    sbSql.AppendFormat("insert into t_BAS_Groups ([GroupNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}',{3}) ",
                        SqlText(gm.GroupNo), SqlText(gm.Notes), Common.Mtd.BU_Code, Common.Mtd.MachineID);
               
                new DB().ExecuteNonQuery(sbSql.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 查数据库组别班次管理、历史班次中是否有引用
        /// </summary>
        public bool CanBeDeleteGroups(string GroupNo)
        {
            try
            {
                // b1 and b2 are true when no current or historical shift entry uses the group.
                // These counts ignore Corp and MachineID, so a reference under any corp blocks
                // deletion.
                bool b1 = int.Parse(new DB().ExecuteScalar("select COUNT(id) from t_BAS_ShiftsEntry where GroupNo='" + SqlText(GroupNo) + "'").ToString()) <= 0;
                bool b2 = int.Parse(new DB().ExecuteScalar("select COUNT(id) from t_BAS_ShiftsEntryHistory where GroupNo='" + SqlText(GroupNo) + "'").ToString()) <= 0;
                // Returns true only when both counts are zero, the same as b1 && b2.
                return b1 ? b2 : false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除组别
        /// </summary>
        /// <param name="GroupNo"></param>
        public void DeleteGroups(string GroupNo)
        {
            try
            {                
                StringBuilder sbSql = new StringBuilder();
                // Removes every row with this GroupNo; in integrated mode, only the rows of the
                // current corp and machine.
                sbSql.AppendFormat(" delete from t_BAS_Groups where [GroupNo]= '{0}'", SqlText(GroupNo));
                if (Common.Mtd.IntegratedDbMode) sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}"
                    , Common.Mtd.BU_Code, Common.Mtd.MachineID));
                new DB().ExecuteNonQuery(sbSql.ToString());
            }
            catch { throw; }
        }
    }
}
