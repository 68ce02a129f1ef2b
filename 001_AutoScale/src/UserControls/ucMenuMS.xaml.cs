/*
 * Menu control for the recheck screen: it ticks the menu item for the current language, shows the
 * assembly version with its file date, opens the recheck parameter dialog and switches language
 * resources. After the dialog signals through its own event, the control raises AfterMenuClick
 * with FormulaRecheckSetting, the code that ManualScalePC02.Menu1_AfterMenuClick handles. A
 * language change stores the chosen Tag in Mtd.Language, loads the matching resource dictionary
 * and raises ChangeLang.
 */
using AutoScale.Forms;
using AutoScale.Forms.Classes;
using Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoScale.UserControls
{
    /// <summary>
    /// ucMenuMS.xaml 的交互逻辑
    /// </summary>
    public partial class ucMenuMS : UserControl
    {
        #region 字段
        /// <summary>
        /// 菜单代理
        /// </summary>
        /// <param name="MenuCode"></param>
        public delegate void ParamEventArgs(string MenuCode);

        /// <summary>
        /// 菜单事件
        /// </summary>
        public event ParamEventArgs AfterMenuClick;

        /// <summary>
        /// 语言
        /// </summary>
        public event ParamEventArgs ChangeLang;
        #endregion
        /// <summary>
        /// 飞方复核界面菜单组件
        /// </summary>
        public ucMenuMS()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each item's Tag is compared with the stored language, so exactly the items whose Tag
            // matches are ticked.
            foreach (MenuItem item in mLanguage.Items)
            {
                item.IsChecked = item.Tag.ToString() == Common.Mtd.Language;
            }

            // Shows the assembly version followed by the assembly file's last write date in
            // yyyyMMdd form inside brackets.
            AppVer.Text = string.Format("v:{0}[{1}]", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), System.IO.File.GetLastWriteTime(this.GetType().Assembly.Location).ToString("yyyyMMdd"));
        }
        /// <summary>
        /// 退出按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mExit_Click(object sender, RoutedEventArgs e)
        {
           
            // Closes the application's main window rather than this control's own window.
            Application.Current.MainWindow.Close();
        }
        /// <summary>
        /// 飞方复核参数设定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mFormulaRecheckSetting_Click(object sender, RoutedEventArgs e)
        {
            frm_FormulaRecheckParamSet frm = new frm_FormulaRecheckParamSet();
            // The menu event is raised only if the dialog fires its event; ShowDialog keeps this
            // call blocked until the dialog closes.
            frm.FormulaRecheckParamEvent += new frm_FormulaRecheckParamSet.FormulaRecheckParamArgs(() =>
            {
                if (AfterMenuClick != null)
                    AfterMenuClick("FormulaRecheckSetting");
            });
            frm.ShowDialog();
        }
        /// <summary>
        /// 统一系统界面快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppVer_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            //自制键盘
            Class1.KeyboardSend.KeyDown(System.Windows.Forms.Keys.LWin);
            // A key-down followed by a key-up of the left Windows key simulates one press of that
            // key.
            Class1.KeyboardSend.KeyUp(System.Windows.Forms.Keys.LWin);
        }
        /// <summary>
        /// 语言变更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mLangCN_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item's Tag becomes the stored language, and the same Tag selects the
            // resource file below.
            Common.Mtd.Language = ((MenuItem)sender).Tag.ToString();
            foreach (MenuItem item in mLanguage.Items)
            {
                item.IsChecked = false;
                item.IsChecked = item.Tag.ToString() == Common.Mtd.Language;
            }
            // A Tag of en would give Resources/Resources.en.xaml.
            string source = string.Format("Resources/Resources.{0}.xaml", Common.Mtd.Language);
            // The new dictionary is appended, and in WPF a later merged dictionary wins on
            // duplicate keys, so the new language's strings take effect while earlier dictionaries
            // remain loaded.
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri(source, UriKind.RelativeOrAbsolute)
            });

            // Subscribers receive an empty string; the new language is read from Mtd.Language.
            if (ChangeLang != null)
                ChangeLang("");
        }
    }
}
