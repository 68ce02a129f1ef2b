using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using UserAuthority.dbHelper;
using UserAuthority.Model;

namespace UserAuthority.DAL
{
    /// <summary>
    /// The menus (t_SYS_Menu: MenuNo, MenuName, ParentMenuNo, SortNo) and the rights each menu offers
    /// (t_SYS_MenuAuthority: MenuNo, AuthNo, AuthType).
    /// </summary>
    public class D_Menu : D_Common
    {
        private DB db = new DB();

        public void SaveMenus(DataTable dt, DataGridView dgv)
        {
            db.SaveDgvChg("select MenuNo,MenuName,ParentMenuNo,SortNo from t_SYS_Menu", dt, dgv);
        }

        public DataTable GetMenus()
        {
            return db.ExecuteDataTable("select MenuNo,MenuName,ParentMenuNo,SortNo from t_SYS_Menu order by SortNo,MenuNo");
        }

        /// <summary>The name of the root menu.</summary>
        public string GetMenuName()
        {
            return System.Convert.ToString(db.ExecuteScalar("select top(1) MenuName from t_SYS_Menu where isnull(ParentMenuNo,'')='' order by SortNo,MenuNo"));
        }

        public void AddMenus(MenuModel pMm)
        {
            db.ExecuteNonQuery("insert into t_SYS_Menu (MenuNo,MenuName,ParentMenuNo,SortNo) values (@MenuNo,@MenuName,@ParentMenuNo,@SortNo)", CommandType.Text, new[] {
                new SqlParameter("@MenuNo", pMm.MenuNo ?? string.Empty), new SqlParameter("@MenuName", pMm.MenuName ?? string.Empty),
                new SqlParameter("@ParentMenuNo", pMm.ParentMenuNo ?? string.Empty), new SqlParameter("@SortNo", pMm.SortNo) });
        }

        /// <summary>The rights a menu's form offers, as D_Management.GetAuthNotMenu.</summary>
        public DataTable GetFormAuth(string MenuNo)
        {
            return new D_Management().GetAuthNotMenu(MenuNo);
        }

        public DataTable GetTreeMenu()
        {
            return GetMenus();
        }

        /// <summary>The rights the logged-in user holds on a menu, as D_Management.GetAuthNotMenuByAuth.</summary>
        public DataTable GetTreeMenuByAuth(string pMenuNo)
        {
            return new D_Management().GetAuthNotMenuByAuth(pMenuNo);
        }

        /// <summary>type 1 adds the right to the menu, type 2 removes it.</summary>
        public void UpdateMenuAuth(string pMenuNo, string pAuthNo, string pAuthType, int type)
        {
            SqlParameter[] ps = { new SqlParameter("@MenuNo", pMenuNo ?? string.Empty), new SqlParameter("@AuthNo", pAuthNo ?? string.Empty), new SqlParameter("@AuthType", pAuthType ?? string.Empty) };
            if (type == 1)
                db.ExecuteNonQuery("insert into t_SYS_MenuAuthority (MenuNo,AuthNo,AuthType) values (@MenuNo,@AuthNo,@AuthType)", CommandType.Text, ps);
            else if (type == 2)
                db.ExecuteNonQuery("delete from t_SYS_MenuAuthority where MenuNo=@MenuNo and AuthNo=@AuthNo and AuthType=@AuthType", CommandType.Text, ps);
        }
    }
}
