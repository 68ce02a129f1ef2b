using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UserAuthority.BLL;
using UserAuthority.Model;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 主菜单: the user-rights menu (UserAuthority's B_Api builds it from t_SYS_Menu). A click goes
    /// to the hosting BaseWindow's menu dispatch.
    /// </summary>
    public class ucMenu3 : UserControl
    {
        public delegate void ChangeLangEventArgs(string MenuCode);
        /// <summary>
        /// Raised after the menu texts change language, with the language code.
        /// </summary>
        public event ChangeLangEventArgs ChangeLang;

        private Menu menu = new Menu { VerticalAlignment = VerticalAlignment.Top };
        private readonly B_Api bu = new B_Api();
        private bool loaded;

        public ucMenu3()
        {
            Content = menu;
        }

        /// <summary>
        /// 加载菜单: builds the menu once and joins its clicks to the window.
        /// </summary>
        public void MenuLoad()
        {
            if (loaded)
                return;
            loaded = true;
            bu.GenerateMenu(ref menu);
            bu.MenuSetLanguage(ref menu);
            bu.SetMenuClickDelegentEvent(Menu_Click);
        }

        private void Menu_Click(string pMenuNo, List<AuthModel> pListAuth)
        {
            BaseWindow window = Window.GetWindow(this) as BaseWindow;
            if (window != null)
                window.MenuClick(pMenuNo, pListAuth);
        }

        /// <summary>
        /// 切换语言 of the menu texts.
        /// </summary>
        public void _changeLanguage(string LanguageCode)
        {
            UserAuthority.Common.Mtd.Language = LanguageCode;
            bu.MenuSetLanguage(ref menu);
            if (ChangeLang != null)
                ChangeLang(LanguageCode);
        }
    }
}
