using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using UserAuthority.dbHelper;

namespace UserAuthority.DAL
{
    /// <summary>
    /// The rights of the user groups (roles) in t_SYS_UserGroupAuthority: a row with AuthNo null gives the group a
    /// menu, a row with AuthNo a right on it.
    /// </summary>
    public class D_Auth : D_Common
    {
        private DB db = new DB();

        /// <summary>The group 'sa' gets every menu of t_SYS_Menu and every right of t_SYS_MenuAuthority.</summary>
        public bool ResetSaAuth()
        {
            db.ExecuteSqlTran(new List<string> {
                "delete from t_SYS_UserGroupAuthority where UserGroupNo='sa'",
                "insert into t_SYS_UserGroupAuthority (UserGroupNo,MenuNo,CreateTime) select 'sa',MenuNo,getdate() from t_SYS_Menu",
                "insert into t_SYS_UserGroupAuthority (UserGroupNo,MenuNo,AuthNo,AuthType,CreateTime) select 'sa',MenuNo,AuthNo,AuthType,getdate() from t_SYS_MenuAuthority" });
            return true;
        }

        /// <summary>Rebuilds the rights of 'sa' and gives every group the menus of its rights.</summary>
        public bool Reset()
        {
            return ResetSaAuth() && ResetAllRoleHaveMenuAuth();
        }

        /// <summary>The menus (MenuNo) a group holds.</summary>
        public DataTable GetRoleAuthMenuByRole(string RoleNo)
        {
            return db.ExecuteDataTable("select distinct MenuNo from t_SYS_UserGroupAuthority where UserGroupNo=@RoleNo", CommandType.Text,
                new[] { new SqlParameter("@RoleNo", RoleNo ?? string.Empty) });
        }

        /// <summary>The rights (AuthNo, AuthType) a group holds on a menu.</summary>
        public DataTable GetRoleAuthByRole(string RoleNo, string MenuNo)
        {
            return db.ExecuteDataTable("select AuthNo,AuthType from t_SYS_UserGroupAuthority where UserGroupNo=@RoleNo and MenuNo=@MenuNo and AuthNo is not null", CommandType.Text,
                new[] { new SqlParameter("@RoleNo", RoleNo ?? string.Empty), new SqlParameter("@MenuNo", MenuNo ?? string.Empty) });
        }

        /// <summary>The rights (AuthNo, AuthType) the logged-in user's groups hold on a menu.</summary>
        public DataTable GetLoginRoleAuth(string pMenuNo)
        {
            List<SqlParameter> ps = new List<SqlParameter> { new SqlParameter("@MenuNo", pMenuNo ?? string.Empty) };
            string sql = "select distinct AuthNo,AuthType from t_SYS_UserGroupAuthority where UserGroupNo in ("
                + D_Api.InList(D_Api.SplitGroupNos(UserAuthority.Common.Mtd.UserRoles), ps) + ") and MenuNo=@MenuNo and AuthNo is not null";
            return db.ExecuteDataTable(sql, CommandType.Text, ps.ToArray());
        }

        /// <summary>Every group gets the menu row of each menu it holds rights on.</summary>
        public bool ResetAllRoleHaveMenuAuth()
        {
            db.ExecuteNonQuery(@"insert into t_SYS_UserGroupAuthority (UserGroupNo,MenuNo,CreateTime)
 select distinct t1.UserGroupNo,t1.MenuNo,getdate() from t_SYS_UserGroupAuthority t1
 where t1.AuthNo is not null and not exists (select 1 from t_SYS_UserGroupAuthority t2
 where t2.UserGroupNo=t1.UserGroupNo and t2.MenuNo=t1.MenuNo and t2.AuthNo is null)");
            return true;
        }
    }
}
