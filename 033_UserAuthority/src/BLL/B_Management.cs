/*
 * A business-layer pass-through over D_Management for reading authorities and user groups, and for
 * adding or removing a group's menus and authorities. Each method passes its arguments to one
 * D_Management field and rethrows any exception unchanged. B_Login calls UpdateGroupMenu with its
 * default type to give a role the menus it lacks at password login.
 */
using UserAuthority.DAL;
using System.Data;

namespace UserAuthority.BLL
{
    public class B_Management
    {
        /// <summary>
        /// The field is created together with each B_Management, so every new B_Management() in
        /// B_Login also creates a new D_Management.
        /// </summary>
        private D_Management dm = new D_Management();

        public DataTable GetAuthAll()
        {
            try
            {
                return dm.GetAuthAll();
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
                return dm.CheckIfExistAuthNo(pAuthNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetAuthNotMenu(string pMenuNo = "")
        {
            try
            {
                // When the menu number is omitted, an empty string is passed down; how that
                // filters is decided in D_Management.
                return dm.GetAuthNotMenu(pMenuNo);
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
                return dm.GetAuthNotMenuByAuth(pMenuNo);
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
                return dm.GetUserGroup();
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
                return dm.GetGroupAuth(pGroupNo);
            }
            catch
            {
                throw;
            }
        }

        //插入或刪除菜单
        public void UpdateGroupMenu(string pGroupNo, string pMenuNo, int type = 1)
        {
            // type defaults to 1, the value B_Login relies on when adding missing default menus;
            // D_Management decides what other values mean.
            try
            {
                dm.UpdateGroupMenu(pGroupNo, pMenuNo, type);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// The two UpdateGroupAuth overloads differ in parameter order: this one takes an
        /// authority-type string before the int type, and the other takes the int type followed by
        /// a parent authority number, so the order of the arguments selects the overload.
        /// </summary>
        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo,string pAuthType,int type)
        {
            try
            {
                dm.UpdateGroupAuth(pGroupNo, pMenuNo, pAuthNo,pAuthType, type);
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
                // This overload passes the parent authority number to D_Management in place of an
                // authority type.
                dm.UpdateGroupAuth(pGroupNo, pMenuNo, pAuthNo, type, pParentAuthNo);
            }
            catch
            {
                throw;
            }
        }
    }
}
