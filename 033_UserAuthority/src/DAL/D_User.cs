using System.Data;
using System.Data.SqlClient;
using UserAuthority.dbHelper;

namespace UserAuthority.DAL
{
    /// <summary>
    /// The users (t_SYS_User), the user groups (t_SYS_UserGroup) and which user is in which group
    /// (t_SYS_UserGroupMapping), for the user-management screens. Passwords are stored as their MD5.
    /// </summary>
    public class D_User : D_Common
    {
        private DB db = new DB();

        /// <summary>
        /// Null is sent as an empty string. SaveUser relies on '' to mean "keep the stored
        /// password".
        /// </summary>
        private static SqlParameter P(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        public DataTable GetUsers()
        {
            return db.ExecuteDataTable("select UserNo,UserName,UserNickName,IsValid from t_SYS_User order by UserName");
        }

        /// <summary>Adds the user, or updates its number, nick name and (when given) password.</summary>
        public void SaveUser(string UserNo, string UserName, string UserNickName, string PasswordMd5)
        {
            // This is an upsert keyed on UserName. Saving an existing user also sets IsValid back
            // to 1. A new user saved with no password gets Password ''.
            db.ExecuteNonQuery(@"if exists (select 1 from t_SYS_User where UserName=@UserName)
 update t_SYS_User set UserNo=@UserNo,UserNickName=@UserNickName,IsValid=1,Password=case when @Password='' then Password else @Password end where UserName=@UserName
else
 insert into t_SYS_User (UserNo,UserName,Password,UserNickName,IsValid) values (@UserNo,@UserName,@Password,@UserNickName,1)", CommandType.Text,
                new[] { P("@UserNo", UserNo), P("@UserName", UserName), P("@UserNickName", UserNickName), P("@Password", PasswordMd5) });
        }

        public void DeleteUser(string UserName)
        {
            // Both deletes run in one batch, with the user's group mappings removed first. Group
            // rights are not touched.
            db.ExecuteNonQuery("delete from t_SYS_UserGroupMapping where UserName=@UserName; delete from t_SYS_User where UserName=@UserName", CommandType.Text,
                new[] { P("@UserName", UserName) });
        }

        /// <summary>Sets the new password when the old one matches; returns whether it did.</summary>
        public bool ChangePassword(string UserName, string OldPasswordMd5, string NewPasswordMd5)
        {
            // Returns false when the user name is unknown or the stored hash differs from the old
            // one.
            return db.ExecuteNonQuery("update t_SYS_User set Password=@New where UserName=@UserName and Password=@Old", CommandType.Text,
                new[] { P("@UserName", UserName), P("@Old", OldPasswordMd5), P("@New", NewPasswordMd5) }) > 0;
        }

        public void SaveUserGroup(string UserGroupNo)
        {
            // Saving an existing group only sets IsValid back to 1.
            db.ExecuteNonQuery(@"if exists (select 1 from t_SYS_UserGroup where UserGroupNo=@UserGroupNo)
 update t_SYS_UserGroup set IsValid=1 where UserGroupNo=@UserGroupNo
else
 insert into t_SYS_UserGroup (UserGroupNo,IsValid) values (@UserGroupNo,1)", CommandType.Text, new[] { P("@UserGroupNo", UserGroupNo) });
        }

        public void DeleteUserGroup(string UserGroupNo)
        {
            // The group's mappings and rights are deleted before the group row itself.
            db.ExecuteNonQuery(@"delete from t_SYS_UserGroupMapping where UserGroupNo=@UserGroupNo;
 delete from t_SYS_UserGroupAuthority where UserGroupNo=@UserGroupNo;
 delete from t_SYS_UserGroup where UserGroupNo=@UserGroupNo", CommandType.Text, new[] { P("@UserGroupNo", UserGroupNo) });
        }

        public DataTable GetUserGroupMapping(string UserGroupNo)
        {
            return db.ExecuteDataTable("select UserName,UserGroupNo from t_SYS_UserGroupMapping where UserGroupNo=@UserGroupNo order by UserName", CommandType.Text,
                new[] { P("@UserGroupNo", UserGroupNo) });
        }

        public void AddUserGroupMapping(string UserName, string UserGroupNo)
        {
            // Adding a user to a group it is already in does nothing, so duplicate mappings never
            // arise.
            db.ExecuteNonQuery(@"if not exists (select 1 from t_SYS_UserGroupMapping where UserName=@UserName and UserGroupNo=@UserGroupNo)
 insert into t_SYS_UserGroupMapping (UserName,UserGroupNo) values (@UserName,@UserGroupNo)", CommandType.Text,
                new[] { P("@UserName", UserName), P("@UserGroupNo", UserGroupNo) });
        }

        public void DeleteUserGroupMapping(string UserName, string UserGroupNo)
        {
            // Deleting a mapping that does not exist affects no rows and raises no error.
            db.ExecuteNonQuery("delete from t_SYS_UserGroupMapping where UserName=@UserName and UserGroupNo=@UserGroupNo", CommandType.Text,
                new[] { P("@UserName", UserName), P("@UserGroupNo", UserGroupNo) });
        }
    }
}
