/*
 * A business-layer front over D_Interface, shaped like B_Api: menu generation, language switching,
 * login and logout, and an authority check, each passed to one D_Interface instance and rethrown
 * unchanged. The menu-click handler is added to the instance's event field, while form-init and
 * form-check handlers are added to static events on D_Interface and so are shared by all
 * instances. All three registrations use the same D_Interface.DelegEvent delegate type.
 */
using System.Windows.Controls;
using UserAuthority.Common;
using UserAuthority.DAL;

namespace UserAuthority.BLL
{
    public class B_Interface
    {
        /// <summary>
        /// This data object belongs to the instance; handlers added through
        /// SetMenuClickDelegentEvent are attached to this object only.
        /// </summary>
        private D_Interface du = new D_Interface();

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
        /// 生成Menu对应菜单
        /// </summary>
        /// <param name="mRoot"></param>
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
        public void SetMenuClickDelegentEvent(D_Interface.DelegEvent pDelegEvent)
        {
            try
            {
                // Handlers build up with +=; registering the same delegate again makes it fire
                // once more on each click.
                du.menu_click_deleg_event += new D_Interface.DelegEvent(pDelegEvent);
            }
            catch
            {
                throw;
            }
        }
        public void SetFormAuthInitDelegentEvent(D_Interface.DelegEvent pDe)
        {
            try
            {
                // This is a static event, so the handler is shared by all B_Interface instances
                // rather than tied to this one.
                D_Interface.FormAuthInit += new D_Interface.DelegEvent(pDe);
            }
            catch
            {
                throw;
            }
        }
        public void SetFormAuthCheckDelegentEvent(D_Interface.DelegEvent pDe)
        {
            try
            {
                // Like FormAuthInit, this static event keeps every handler added through any
                // instance.
                D_Interface.FormAuthCheck += new D_Interface.DelegEvent(pDe);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 转换语言，
        /// </summary>
        /// <param name="mRoot"></param>
        public void MenuSetLanguage(ref Menu mRoot)
        {
            try
            {
                // Menu is passed by reference, so D_Interface may replace the caller's Menu
                // variable as well as relabel its items.
                du.MenuSetLanguage(ref mRoot);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 根据MenuNo生成Menu
        /// </summary>
        /// <param name="pMenuNo"></param>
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

        public bool CheckAuth(string pMenuNo, string pAuthNo)
        {
            try
            {
                // The menu and authority numbers are passed as given; nothing is cached here, so
                // every call reaches D_Interface.
                return du.CheckAuth(pMenuNo, pAuthNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 退出登录
        /// </summary>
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
        /// <summary>
        /// 登录
        /// </summary>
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
    }
}
