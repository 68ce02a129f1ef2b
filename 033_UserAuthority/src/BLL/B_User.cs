using System.Data;
using UserAuthority.Common;
using UserAuthority.DAL;

namespace UserAuthority.BLL
{
    /// <summary>
    /// The login dialog holds one; the user-management screens keep users, groups and the mapping through it.
    /// </summary>
    public class B_User
    {
        private D_User du = new D_User();
        /// <summary>
        /// Null or empty becomes "" rather than a hash, and SaveUser then keeps the stored
        /// password. Any other text is passed through Mtd.MD5.
        /// </summary>
        private static string Md5(string s) { return string.IsNullOrEmpty(s) ? string.Empty : new Mtd().MD5(s); }

        public DataTable GetUsers() { return du.GetUsers(); }
        public void SaveUser(string UserNo, string UserName, string UserNickName, string Password) { du.SaveUser(UserNo, UserName, UserNickName, Md5(Password)); }
        /// <summary>
        /// Users are keyed by UserName, here and in every other call, not by UserNo.
        /// </summary>
        public void DeleteUser(string UserName) { du.DeleteUser(UserName); }
        public bool ChangePassword(string UserName, string OldPassword, string NewPassword) { return du.ChangePassword(UserName, Md5(OldPassword), Md5(NewPassword)); }
        public void SaveUserGroup(string UserGroupNo) { du.SaveUserGroup(UserGroupNo); }
        public void DeleteUserGroup(string UserGroupNo) { du.DeleteUserGroup(UserGroupNo); }
        public DataTable GetUserGroupMapping(string UserGroupNo) { return du.GetUserGroupMapping(UserGroupNo); }
        public void AddUserGroupMapping(string UserName, string UserGroupNo) { du.AddUserGroupMapping(UserName, UserGroupNo); }
        public void DeleteUserGroupMapping(string UserName, string UserGroupNo) { du.DeleteUserGroupMapping(UserName, UserGroupNo); }
    }
}
