/*
 * A business-layer pass-through over D_Menu for loading, adding and saving menu definitions, and
 * for reading and updating the authorities attached to a menu. Every method passes its call to one
 * D_Menu field and rethrows failures unchanged. SaveMenus hands both the data table and the
 * WinForms DataGridView to the data layer.
 */
using UserAuthority.Common;
using System.Data;
using System.Windows.Forms;
using UserAuthority.DAL;
using UserAuthority.Model;

namespace UserAuthority.BLL
{
    public class B_Menu
    {
        private D_Menu dm = new D_Menu();

        public void SaveMenus(DataTable dt, DataGridView dgv)
        {
            try
            {
                dm.SaveMenus(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetMenus()
        {
            // The empty table made here is replaced by dm.GetMenus' result on success; on failure
            // the exception propagates, so the empty table is never returned.
            DataTable dt = new DataTable();
            try
            {
                dt = dm.GetMenus();
            }
            catch
            {
                throw;
            }

            return dt;
        }

        public string GetMenuName()
        {
            try
            {
                return dm.GetMenuName();
            }
            catch
            {
                throw;
            }
        }

        public void AddMenus(MenuModel pMm)
        {
            try
            {
                // The model is passed to D_Menu as it is; this layer does not check it.
                dm.AddMenus(pMm);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetFormAuth(string MenuNo)
        {
            try
            {
                return dm.GetFormAuth(MenuNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetTreeMenu()
        {
            try
            {
                return dm.GetTreeMenu();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetTreeMenuByAuth(string pMenuNo)
        {
            try
            {
                return dm.GetTreeMenuByAuth(pMenuNo);
            }
            catch
            {
                throw;
            }
        }

        public void UpdateMenuAuth(string pMenuNo, string pAuthNo, string pAuthType,int type =1)
        {
            try
            {
                // type defaults to 1 when omitted; its meaning, like that of pAuthType, is decided
                // in D_Menu.UpdateMenuAuth.
                dm.UpdateMenuAuth(pMenuNo, pAuthNo, pAuthType, type);
            }
            catch
            {
                throw;
            }
        }
    }
}
