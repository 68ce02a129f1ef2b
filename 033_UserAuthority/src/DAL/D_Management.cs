/*
 * Serves the authority-administration screens. It reads user groups, their granted rows, the
 * authority catalogue and menu-to-authority links, and inserts or deletes grant rows in
 * t_SYS_UserGroupAuthority. When Mtd.UseXml is set, the catalogue and menu links come from the
 * in-memory tables Mtd.dtAuthority and Mtd.dtMenuAuth, while group data is still read from the
 * database. In t_SYS_UserGroupAuthority, a row with a null AuthNo grants a menu to a group,
 * written and removed by UpdateGroupMenu. A row with an AuthNo grants an authority on that menu
 * and is handled by the UpdateGroupAuth overloads. Text values pass through EscapeSql before going
 * into SQL literals.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using UserAuthority.Common;
using UserAuthority.dbHelper;

namespace UserAuthority.DAL
{
    public class D_Management : D_Common
    {
        private DB db = new DB();

        /// <summary>
        /// Doubles single quotes so a value stays one SQL string literal; null becomes an empty
        /// string after string.Format.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        public DataTable GetAuthority(string pGroupNo = "")
        {
            try
            {
                StringBuilder strSqlcmd = new StringBuilder();
                string whereStr = "";
                // A null, empty or whitespace group number leaves out the WHERE clause, so grant
                // rows of all groups are returned, ordered by MenuNo.
                if (!string.IsNullOrWhiteSpace(pGroupNo))
                {
                    whereStr += string.Format("where t2.UserGroupNo = '{0}'", EscapeSql(pGroupNo));
                }
                strSqlcmd.AppendFormat(@"
 select t2.[UserGroupNo]
      ,t2.[MenuNo]
      ,t2.[AuthNo]
      ,t2.[Notes]
      ,t2.[CreateTime]
	  from [t_SYS_UserGroupAuthority] t2
	  {0}
    order by t2.MenuNo
                ", whereStr);
                return db.ExecuteDataTable(strSqlcmd.ToString());
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetAuthAll()
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // DataView.Sort does not reorder the shared table; ToTable builds a new sorted
                    // copy, so Mtd.dtAuthority keeps its own order.
                    return new DataView(Mtd.dtAuthority) { Sort = "AuthNo" }.ToTable();
                }
                else
                {
                    StringBuilder strSqlcmd = new StringBuilder();
                    strSqlcmd.Append(@"
 select * from t_SYS_UserAuthority
 order by AuthNo
                ");
                    return db.ExecuteDataTable(strSqlcmd.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        public bool CheckIfExistAuthNo(string pAuthNo)
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // The value is trimmed and its quotes are doubled for the DataView filter
                    // expression, and a match on any row gives true.
                    DataView dv = new DataView(Mtd.dtAuthority) { RowFilter = "AuthNo = '" + pAuthNo.Trim().Replace("'", "''") + "'" };
                    var dt = dv.ToTable();
                    if (dt == null || dt.Rows.Count < 1)
                    {
                        return false;
                    }
                }
                else
                {
                    StringBuilder strSqlcmd = new StringBuilder();
                    strSqlcmd.AppendFormat("select AuthNo from t_SYS_UserAuthority where AuthNo='{0}'", EscapeSql(pAuthNo));
                    DataTable dt = db.ExecuteDataTable(strSqlcmd.ToString());
                    if (dt == null || dt.Rows.Count < 1)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetAuthNotMenu(string pMenuNo)
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // A blank menu number returns the whole catalogue, sorted by AuthType then
                    // AuthNo, in both branches.
                    if (pMenuNo.Trim() == "")
                    {
                        return new DataView(Mtd.dtAuthority) { Sort = "AuthType,AuthNo" }.ToTable();

                    }
                    else
                    {
                        // Both sides are trimmed before AuthNo is compared, and AuthType must also
                        // match, so a menu link whose type differs from the catalogue entry is
                        // dropped. Results are ordered by AuthType descending, then AuthNo.
                        var rqDt = from ma in Mtd.dtMenuAuth.AsEnumerable()
                                   join a in Mtd.dtAuthority.AsEnumerable()
                                   on ma.Field<string>("AuthNo").Trim() equals a.Field<string>("AuthNo").Trim()
                                   where ma.Field<string>("MenuNo").Trim() == pMenuNo.Trim() && ma.Field<string>("AuthType").Trim() == a.Field<string>("AuthType").Trim()
                                   orderby ma.Field<string>("AuthType") descending, ma.Field<string>("AuthNo")
                                   select new
                                   {
                                       AuthNo = ma.Field<string>("AuthNo"),
                                       Notes = a.Field<string>("Notes"),
                                       AuthType = a.Field<string>("AuthType")
                                   };
                        // Clone copies only the columns. Rows.Add fills them by position, so this
                        // relies on the first three columns of Mtd.dtAuthority being AuthNo, Notes
                        // and AuthType, in that order.
                        DataTable dt = Mtd.dtAuthority.Clone();//仅仅复制结构
                        rqDt.ToList().ForEach(q => dt.Rows.Add(q.AuthNo, q.Notes, q.AuthType));
                        return dt;
                    }
                }
                else
                {
                    StringBuilder strSqlcmd = new StringBuilder();
                    if (pMenuNo.Trim() == "")
                    {
                        strSqlcmd.AppendLine(@"
    select  * from t_SYS_UserAuthority
    order by AuthType,AuthNo
");
                    }
                    else
                    {
                        // The left join keeps a menu link that has no catalogue entry, returning
                        // it with Notes and AuthType null.
                        strSqlcmd.AppendFormat(@"
 select  t1.AuthNo,t2.Notes,t2.AuthType from t_SYS_MenuAuthority t1
 left join t_SYS_UserAuthority t2 on t1.AuthNo=t2.AuthNo
 where t1.MenuNo='{0}'
    order by t2.AuthType,t1.AuthNo
", EscapeSql(pMenuNo));
                    }
                    return db.ExecuteDataTable(strSqlcmd.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetAuthNotMenuByAuth(string pMenuNo)
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // Both branches first find the AuthNo values granted on this menu to any valid
                    // group mapped to the current Mtd.UserName. Requiring B.IsValid=1 also
                    // excludes mappings to groups missing from t_SYS_UserGroup.
                    DataTable dt = db.ExecuteDataTable(string.Format(@"
    select AuthNo from t_SYS_UserGroupAuthority t1
    where t1.UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{0}' and B.IsValid=1
)
and t1.MenuNo='{1}' and t1.AuthNo is not null
", EscapeSql(Mtd.UserName), EscapeSql(pMenuNo)));

                    // Only the granted side is trimmed before the join. AuthNo values missing from
                    // the catalogue are dropped, and a value granted through two groups appears
                    // twice.
                    var rqDt = (from uga in dt.AsEnumerable()
                                join a in Mtd.dtAuthority.AsEnumerable()
                                on uga.Field<string>("AuthNo").Trim() equals a.Field<string>("AuthNo")
                                orderby a.Field<string>("AuthType"), a.Field<string>("AuthNo")
                                select a);
                    // Rows are copied by position into a clone of the catalogue's columns, as in
                    // GetAuthNotMenu.
                    DataTable dtRetval = Mtd.dtAuthority.Clone();
                    rqDt.ToList().ForEach(q => dtRetval.Rows.Add(q.Field<string>("AuthNo"), q.Field<string>("Notes"), q.Field<string>("AuthType")));

                    return dtRetval;
                }
                else
                {
                    StringBuilder strSqlcmd = new StringBuilder();
                    strSqlcmd.AppendFormat(@"
select t2.AuthNo,t2.Notes,t2.AuthType from t_SYS_UserGroupAuthority t1
left join t_SYS_UserAuthority t2 on t1.AuthNo=t2.AuthNo
where t1.UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{0}' and B.IsValid=1
) and t1.MenuNo='{1}' and t1.AuthNo is not null
order by t2.AuthType,t2.AuthNo
", EscapeSql(Mtd.UserName), EscapeSql(pMenuNo));
                    return db.ExecuteDataTable(strSqlcmd.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetUserGroup()
        {
            try
            {
                StringBuilder strSqlcmd = new StringBuilder();
                // Only groups with IsValid=1 are listed.
                strSqlcmd.AppendLine("select * from t_SYS_UserGroup where IsValid=1 order by UserGroupNo");
                return db.ExecuteDataTable(strSqlcmd.ToString());
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetGroupAuth(string pGroupNo)
        {
            try
            {
                StringBuilder strSqlcmd = new StringBuilder();
                // This returns both menu rows with a null AuthNo and authority rows for the group.
                strSqlcmd.AppendFormat(@"
select * from t_SYS_UserGroupAuthority
 where UserGroupNo='{0}'
", EscapeSql(pGroupNo));
                return db.ExecuteDataTable(strSqlcmd.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Add 2015/08/16 功能组默认授权
        /// </summary>
        /// <returns></returns>
        public DataTable GetGroupAuthDefault()
        {
            try
            {
                StringBuilder strSqlcmd = new StringBuilder();
                // TOP(1) picks one default group; if none is flagged, the subquery is NULL and no
                // rows come back.
                strSqlcmd.AppendLine(@"
	  select t2.[UserGroupNo]
          ,t2.[MenuNo]
          ,t2.[AuthNo]
          ,t2.[Notes]
          ,t2.[CreateTime]
	  from  [dbo].[t_SYS_UserGroupAuthority] t2
	  where t2.UserGroupNo=(
		select top(1) UserGroupNo
		from  [dbo].[t_SYS_UserGroup] t1 
		where t1.IsDefault=1 )
	  and t2.UserGroupNo is not null
	  and t2.UserGroupNo != ''
");
                return db.ExecuteDataTable(strSqlcmd.ToString());

            }
            catch
            {
                throw;
            }
        }
        public void UpdateGroupMenu(string pGroupNo, string pMenuNo, int type)
        {
            try
            {
                //type==1  insert
                //type==2  delete
                StringBuilder strSqlcmd = new StringBuilder();
                // Only 1 and 2 are handled; any other type runs no statement.
                if (type == 1)
                {
                    // Leaving AuthNo out makes this a menu row. The type-2 delete below matches
                    // only rows whose AuthNo is null, so authority rows on the same menu are kept.
                    strSqlcmd.AppendFormat(@"
 insert into t_SYS_UserGroupAuthority ([UserGroupNo]
        ,MenuNo
      ,[CreateTime]) values (
 '{0}','{1}' ,getdate() )
", EscapeSql(pGroupNo), EscapeSql(pMenuNo));
                    db.ExecuteNonQuery(strSqlcmd.ToString());
                }
                else if (type == 2)
                {
                    strSqlcmd.AppendFormat(@"
 delete from t_SYS_UserGroupAuthority where [UserGroupNo]='{0}' and 
      [MenuNo]= '{1}' and AuthNo is null
", EscapeSql(pGroupNo), EscapeSql(pMenuNo));
                    db.ExecuteNonQuery(strSqlcmd.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo, string pAuthType, int type)
        {
            try
            {
                //type==1  insert
                //type==2  delete
                StringBuilder strSqlcmd = new StringBuilder();
                if (type == 1)
                {
                    // A null pAuthType is written as an empty string rather than NULL, because
                    // EscapeSql returns null and string.Format prints it as nothing.
                    strSqlcmd.AppendFormat(@"
 insert into t_SYS_UserGroupAuthority (
  [UserGroupNo]
    ,MenuNo
      ,[AuthNo]
        ,AuthType
      ,[CreateTime]) values (
   '{0}','{1}','{2}','{3}',getdate()
  )
", EscapeSql(pGroupNo), EscapeSql(pMenuNo), EscapeSql(pAuthNo), EscapeSql(pAuthType));
                    db.ExecuteNonQuery(strSqlcmd.ToString());
                }
                else if (type == 2)
                {
                    // All four columns must match. Rows whose AuthType is NULL, such as those
                    // inserted by the ParentAuthNo overload, never match, because = against NULL
                    // is not true in SQL.
                    strSqlcmd.AppendFormat(@"
 delete from t_SYS_UserGroupAuthority where
  [UserGroupNo]='{0}' and MenuNo='{1}' and [AuthNo]='{2}' and [AuthType]='{3}'
", EscapeSql(pGroupNo), EscapeSql(pMenuNo), EscapeSql(pAuthNo), EscapeSql(pAuthType));
                    db.ExecuteNonQuery(strSqlcmd.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo, int type, string pParentAuthNo)
        {
            try
            {
                //type==1  insert
                //type==2  delete
                StringBuilder strSqlcmd = new StringBuilder();
                if (type == 1)
                {
                    // This overload stores ParentAuthNo instead of AuthType, leaving AuthType NULL
                    // in the new row.
                    strSqlcmd.AppendFormat(@"
 insert into t_SYS_UserGroupAuthority (
  [UserGroupNo]
    ,MenuNo
      ,[AuthNo]
        ,ParentAuthNo
      ,[CreateTime]) values (
   '{0}','{1}','{2}','{3}',getdate()
  )
", EscapeSql(pGroupNo), EscapeSql(pMenuNo), EscapeSql(pAuthNo), EscapeSql(pParentAuthNo));
                    db.ExecuteNonQuery(strSqlcmd.ToString());
                }
                else if (type == 2)
                {
                    // Rows with a NULL ParentAuthNo, such as those inserted by the AuthType
                    // overload, are never matched by this delete.
                    strSqlcmd.AppendFormat(@"
 delete from t_SYS_UserGroupAuthority where
  [UserGroupNo]='{0}' and MenuNo='{1}' and [AuthNo]='{2}' and [ParentAuthNo]='{3}'
", EscapeSql(pGroupNo), EscapeSql(pMenuNo), EscapeSql(pAuthNo), EscapeSql(pParentAuthNo));
                    db.ExecuteNonQuery(strSqlcmd.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
