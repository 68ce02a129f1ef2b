using System.Linq;

namespace UserAuthority.DAL
{
    /// <summary>
    /// D_Api for callers that take a menu click as DelegEvent (the menu number in p[0]) and ask single rights.
    /// </summary>
    public class D_Interface : D_Api
    {
        public event DelegEvent menu_click_deleg_event;

        protected override void OnMenuClick(string pMenuNo)
        {
            base.OnMenuClick(pMenuNo);
            if (menu_click_deleg_event != null)
                menu_click_deleg_event(new string[] { pMenuNo });
        }

        /// <summary>True when the logged-in user holds the right pAuthNo on menu pMenuNo.</summary>
        public bool CheckAuth(string pMenuNo, string pAuthNo)
        {
            return GetAuthByMenuNo(pMenuNo).Any(a => a.AuthNo.Trim() == pAuthNo);
        }
    }
}
