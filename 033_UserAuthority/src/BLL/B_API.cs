/*
 * A business-layer front for the UI that hands menu building, language switching, login, logout
 * and authority lookups to a D_Api object held in a field. Each method wraps its call in try/catch
 * with a bare throw, so D_Api's exceptions reach the caller with their original stack trace. The
 * hidden-menu list lives in the static Mtd.ArrHideMenu, so every B_Api instance reads and writes
 * the same list. Menu-click handlers attach to this instance's D_Api, while form-init and
 * form-check handlers attach to static D_Api events that all instances share.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

using UserAuthority.Common;
using System.Data.SqlClient;
using UserAuthority.DAL;
using UserAuthority.Model;
using System.Windows;
using System.Windows.Controls;

namespace UserAuthority.BLL
{
    public class B_Api
    {
        /// <summary>
        /// Each B_Api has its own D_Api, so menu-click handlers registered through one B_Api are
        /// attached only to that instance's data object.
        /// </summary>
        private D_Api du = new D_Api();

        public ArrayList ArrHideMenu
        {
            get
            {
                // The getter creates the shared list the first time it is read, so callers never
                // get null from it; the setter can still store null, and the next read then
                // replaces it with an empty list.
                if (Mtd.ArrHideMenu == null)
                {
                    Mtd.ArrHideMenu = new ArrayList();
                }
                return Mtd.ArrHideMenu;
            }
            set
            {
                Mtd.ArrHideMenu = value;
            }
        }

        public void SetAuthorityWPFMenu()
        {
            try
            {
                du.SetAuthorityWPFMenu();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Menu is passed by reference, so D_Api can replace the caller's Menu variable as well as
        /// change its items.
        /// </summary>
        public void GenerateMenu(ref Menu mRoot)
        {
            try
            {
                du.GenerateMenu(ref mRoot);
            }
            catch
            {
                throw;
            }
        }
        public void SetMenuClickDelegentEvent(D_Api.DelegEventMenuClick pDelegEvent)
        {
            try
            {
                // This adds to the event rather than replacing it; registering the same handler
                // twice makes it run twice per click, because delegate combination keeps
                // duplicates.
                du.MenuClick += new D_Api.DelegEventMenuClick(pDelegEvent);
            }
            catch
            {
                throw;
            }
        }
        public void SetFormAuthInitDelegentEvent(D_Api.DelegEvent pDe)
        {
            try
            {
                // FormAuthInit is a static event, so the handler is shared by every B_Api instance
                // and is not tied to this object.
                D_Api.FormAuthInit += new D_Api.DelegEvent(pDe);
            }
            catch
            {
                throw;
            }
        }
        public void SetFormAuthCheckDelegentEvent(D_Api.DelegEvent pDe)
        {
            try
            {
                D_Api.FormAuthCheck += new D_Api.DelegEvent(pDe);
            }
            catch
            {
                throw;
            }
        }

        public void MenuSetLanguage(ref Menu mRoot)
        {
            try
            {
                du.MenuSetLanguage(ref mRoot);
            }
            catch
            {
                throw;
            }
        }

        public MenuItem GetMenu(string pMenuNo)
        {
            try
            {
                return du.GetMenu(pMenuNo);
            }
            catch
            {
                throw;
            }
        }
        public void Logout()
        {
            try
            {
                du.Logout();
            }
            catch
            {
                throw;
            }
        }
        public void Login()
        {
            try
            {
                du.Login();
            }
            catch
            {
                throw;
            }
        }
        public List<AuthModel> GetAuthByMenuNo(string MenuNo)
        {
            try
            {
                return du.GetAuthByMenuNo(MenuNo);
            }
            catch
            {
                throw;
            }
        }

        public List<AuthModel> GetAuthByGroupNoMenuNo(string UserGroupNo, string MenuNo)
        {
            try
            {
                return du.GetAuthByGroupNoMenuNo(UserGroupNo, MenuNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// B_Login.CheckUserUnlock passes a comma-joined list of quoted roles here, built by
        /// B_Login.GroupNo, not a single group number.
        /// </summary>
        public List<AuthModel> GetAuthByGroupNoMenuNos(string UserGroupNo, string MenuNo)
        {
            try
            {
                return du.GetAuthByGroupNoMenuNos(UserGroupNo, MenuNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetUser()
        {
            try
            {
                // Unlike the other methods, this one creates a fresh D_Login instead of using the
                // du field.
                return new D_Login().GetUser();
            }
            catch
            {
                throw;
            }
        }

        public List<AuthModel> GetAuthByUserAndMenuNo(string UserName, string Password, string MenuNo)
        {
            try
            {
                return du.GetAuthByUserAndMenuNo(UserName, Password, MenuNo);
            }
            catch
            {
                throw;
            }
        }

        public bool UserGroupNoIsNull(string UserGroupNo)
        {
            try
            {
                // B_Login expects a list of quoted roles here and treats a false result as "role
                // not found", so true means the roles exist despite the method's name.
                return du.UserGroupNoIsNull(UserGroupNo);
            }
            catch
            {
                throw;
            }
        }
    }
}
