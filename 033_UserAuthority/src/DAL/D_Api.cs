using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using UserAuthority.Common;
using UserAuthority.dbHelper;
using UserAuthority.FormsStyle2;
using UserAuthority.Model;

namespace UserAuthority.DAL
{
    /// <summary>
    /// The authority API of the WPF stations: the menu built from t_SYS_Menu, the login dialog, and the rights
    /// (t_SYS_UserGroupAuthority) of the logged-in user's groups.
    /// </summary>
    public class D_Api : D_Common
    {
        public delegate void DelegEvent(string[] p);
        public delegate void DelegEventMenuClick(string pMenuNo, List<AuthModel> pListAuth);

        public event DelegEventMenuClick MenuClick;
        /// <summary>Raised after a login and after a logout with the menu numbers the user holds.</summary>
        public static event DelegEvent FormAuthInit;
        public static event DelegEvent FormAuthCheck;

        /// <summary>The generated MenuItems by MenuNo; shared so that any B_Api finds them. Untyped, so that the rights
        /// code loads where WPF doesn't (Mono).</summary>
        private static Hashtable dicMenu = new Hashtable();

        protected DB db = new DB();

        /// <summary>The values of a quoted SQL list such as 'a','b''c' (the form B_Login.GroupNo and Mtd.UserRoles hold).</summary>
        internal static List<string> SplitGroupNos(string pQuotedList)
        {
            return Regex.Matches(pQuotedList ?? string.Empty, "'((?:[^']|'')*)'").Cast<Match>().Select(m => m.Groups[1].Value.Replace("''", "'")).ToList();
        }

        /// <summary>"@g0,@g1,..." for the groups, with their parameters added to ps.</summary>
        internal static string InList(List<string> pGroupNos, List<SqlParameter> ps)
        {
            for (int i = 0; i < pGroupNos.Count; i++)
                ps.Add(new SqlParameter("@g" + i, pGroupNos[i]));
            return pGroupNos.Count == 0 ? "null" : string.Join(",", pGroupNos.Select((g, i) => "@g" + i));
        }

        public void GenerateMenu(ref Menu mRoot)
        {
            DataTable dt = db.ExecuteDataTable("select MenuNo,MenuName,ParentMenuNo from t_SYS_Menu order by SortNo,MenuNo");
            dicMenu.Clear();
            foreach (DataRow dr in dt.Rows)
            {
                string menuNo = dr["MenuNo"].ToString();
                MenuItem mi = new MenuItem { Header = dr["MenuName"].ToString(), Tag = menuNo };
                // Click bubbles up through the parent items; only the item clicked answers.
                mi.Click += (s, e) => { if (e.OriginalSource == s) OnMenuClick(menuNo); };
                dicMenu[menuNo] = mi;
            }
            foreach (DataRow dr in dt.Rows)
            {
                MenuItem parent = dicMenu[dr["ParentMenuNo"].ToString()] as MenuItem;
                if (parent != null)
                    parent.Items.Add(dicMenu[dr["MenuNo"].ToString()]);
                else
                    mRoot.Items.Add(dicMenu[dr["MenuNo"].ToString()]);
            }
        }

        protected virtual void OnMenuClick(string pMenuNo)
        {
            if (MenuClick != null)
                MenuClick(pMenuNo, GetAuthByMenuNo(pMenuNo));
        }

        /// <summary>Menu headers in Mtd.Language from the word bank's "Menu" form, by MenuNo.</summary>
        public void MenuSetLanguage(ref Menu mRoot)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ControlName");
            dt.Columns.Add("ControlText");
            ReadLangWords("Menu", Mtd.Language, dt);
            foreach (DataRow dr in dt.Rows)
            {
                MenuItem mi = dicMenu[dr["ControlName"].ToString()] as MenuItem;
                if (mi != null)
                    mi.Header = dr["ControlText"].ToString();
            }
        }

        public MenuItem GetMenu(string pMenuNo)
        {
            return dicMenu[pMenuNo] as MenuItem;
        }

        /// <summary>Menus the user's groups hold are enabled, the others disabled; menus in Mtd.ArrHideMenu are hidden.</summary>
        public void SetAuthorityWPFMenu()
        {
            List<string> menus = GetUserMenuNos();
            foreach (DictionaryEntry de in dicMenu)
            {
                MenuItem mi = (MenuItem)de.Value;
                mi.IsEnabled = menus.Contains((string)de.Key);
                if (Mtd.ArrHideMenu != null && Mtd.ArrHideMenu.Contains(de.Key))
                    mi.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>The menus the logged-in user's groups hold.</summary>
        private List<string> GetUserMenuNos()
        {
            List<string> groups = SplitGroupNos(Mtd.UserRoles);
            if (groups.Count == 0)
                return new List<string>();
            List<SqlParameter> ps = new List<SqlParameter>();
            string sql = "select distinct MenuNo from t_SYS_UserGroupAuthority where UserGroupNo in (" + InList(groups, ps) + ")";
            return db.ExecuteDataTable(sql, CommandType.Text, ps.ToArray()).AsEnumerable().Select(r => r.Field<string>("MenuNo")).ToList();
        }

        /// <summary>Shows the login dialog; after a login the menus and the forms take the new user's rights.</summary>
        public void Login()
        {
            using (frm_LoginComboBox frm = new frm_LoginComboBox())
            {
                if (frm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
            }
            AuthChanged();
        }

        public void Logout()
        {
            Mtd.UserNo = Mtd.UserName = Mtd.UserGroupNo = Mtd.UserNickName = Mtd.PasswordEncrypt = Mtd.UserRoles = null;
            AuthChanged();
        }

        private void AuthChanged()
        {
            if (dicMenu.Count > 0)
                SetAuthorityWPFMenu();
            string[] menus = GetUserMenuNos().ToArray();
            if (FormAuthInit != null)
                FormAuthInit(menus);
            if (FormAuthCheck != null)
                FormAuthCheck(menus);
        }

        /// <summary>The logged-in user's rights on a menu; none when nobody is logged in.</summary>
        public List<AuthModel> GetAuthByMenuNo(string MenuNo)
        {
            return GetAuth(SplitGroupNos(Mtd.UserRoles), MenuNo);
        }

        public List<AuthModel> GetAuthByGroupNoMenuNo(string UserGroupNo, string MenuNo)
        {
            return GetAuth(new List<string> { UserGroupNo }, MenuNo);
        }

        /// <summary>The rights on a menu of the groups in a quoted list ('g1','g2').</summary>
        public List<AuthModel> GetAuthByGroupNoMenuNos(string UserGroupNo, string MenuNo)
        {
            return GetAuth(SplitGroupNos(UserGroupNo), MenuNo);
        }

        private List<AuthModel> GetAuth(List<string> pGroupNos, string pMenuNo)
        {
            if (pGroupNos.Count == 0)
                return new List<AuthModel>();
            List<SqlParameter> ps = new List<SqlParameter> { new SqlParameter("@MenuNo", pMenuNo ?? string.Empty) };
            string sql = "select distinct MenuNo,AuthNo,AuthType from t_SYS_UserGroupAuthority where UserGroupNo in (" + InList(pGroupNos, ps) + ") and MenuNo=@MenuNo and AuthNo is not null";
            return db.ExecuteDataTable(sql, CommandType.Text, ps.ToArray()).AsEnumerable()
                .Select(r => new AuthModel { MenuNo = r.Field<string>("MenuNo"), AuthNo = r.Field<string>("AuthNo"), AuthType = r.Field<string>("AuthType") }).ToList();
        }

        /// <summary>True when one of the groups in the quoted list exists and is valid.</summary>
        public bool UserGroupNoIsNull(string UserGroupNo)
        {
            List<string> groups = SplitGroupNos(UserGroupNo);
            if (groups.Count == 0)
                return false;
            List<SqlParameter> ps = new List<SqlParameter>();
            string sql = "select count(1) from t_SYS_UserGroup where IsValid=1 and UserGroupNo in (" + InList(groups, ps) + ")";
            return System.Convert.ToInt32(db.ExecuteScalar(sql, CommandType.Text, ps.ToArray())) > 0;
        }

        /// <summary>A user's rights on a menu once the password is checked; none for a wrong password.</summary>
        public List<AuthModel> GetAuthByUserAndMenuNo(string UserName, string Password, string MenuNo)
        {
            DataTable dt = db.ExecuteDataTable(@"select t1.Password,t2.UserGroupNo from t_SYS_User t1
 left join t_SYS_UserGroupMapping t2 on t1.UserName=t2.UserName
 where t1.UserName=@UserName and t1.IsValid=1", CommandType.Text, new[] { new SqlParameter("@UserName", UserName ?? string.Empty) });
            return GetAuth(GroupsIfPassword(dt, Password), MenuNo);
        }

        /// <summary>The groups of a user's rows (Password, UserGroupNo) when Password is the user's; none otherwise.</summary>
        private static List<string> GroupsIfPassword(DataTable dtUser, string Password)
        {
            if (dtUser.Rows.Count == 0 || dtUser.Rows[0]["Password"].ToString() != new Mtd().MD5(Password))
                return new List<string>();
            return dtUser.AsEnumerable().Select(r => r["UserGroupNo"].ToString()).Where(g => g != string.Empty).ToList();
        }
    }
}
