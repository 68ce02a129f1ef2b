/*
 * Hosts a grid of alarm entries bound to AlarmList and opens a help topic for the alarm on a
 * clicked row. When the grid loads, it hides the help column if Mtd.ISOpenCHM is false. The click
 * handler builds the topic name from the alarm number's two-character prefix and the multilingual
 * word bank held in Mtd, loading that bank from XML first if it is not yet loaded. Exceptions in
 * either handler are shown in a message box.
 */
using CustomScale.Business.PropertyUI;
using Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using HelpNavigator = System.Windows.Forms.HelpNavigator;
using Help = System.Windows.Forms.Help;
using MessageBox = System.Windows.MessageBox;

namespace AutoScale.UserControls
{
    /// <summary>
    /// ucMachineAlarm.xaml 的交互逻辑
    /// </summary>
    public partial class ucMachineAlarm : UserControl
    {
        public ucMachineAlarm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The property is registered under the name "AlarmList", which is the name bindings
        /// resolve against.
        /// </summary>
        public static readonly DependencyProperty ListAlarmInfo
           = DependencyProperty.Register("AlarmList", typeof(System.Collections.ObjectModel.ObservableCollection<ErrorListNotify>), typeof(ucMachineAlarm));

        public System.Collections.ObjectModel.ObservableCollection<ErrorListNotify> AlarmList
        {
            get
            {
                return (System.Collections.ObjectModel.ObservableCollection<ErrorListNotify>)GetValue(ListAlarmInfo);
            }
            set
            {
                this.SetValue(ListAlarmInfo, value);
            }
        }

        private void dgAlarmList_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Column index 2 is the help button column, so no help can be opened while it
                // stays hidden.
                if (!Mtd.ISOpenCHM)
                {
                    //隐藏帮助按钮列
                    this.dgAlarmList.Columns[2].Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The row whose button was clicked is taken from the button's data context; if it
                // is not an alarm row the error is shown in the message box.
                ErrorListNotify dc = (ErrorListNotify)((FrameworkElement)sender).DataContext;

                string htmlNo = dc.NO;
                // A number shorter than two characters throws here and is reported by the catch
                // below.
                string chmNO = htmlNo.Substring(0, 2);

                DataTable dtWordBank = Mtd.dtMultiLanguageWordBank;
                // The table is passed by ref, so the shared Mtd.dtMultiLanguageWordBank is filled
                // once and reused on later clicks.
                if (dtWordBank == null)//如果为空读取文件
                {
                    UserAuthority.DAL.D_WordBank_XML dWord = new UserAuthority.DAL.D_WordBank_XML();
                    dWord._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref Mtd.dtMultiLanguageWordBank);
                    dtWordBank = Mtd.dtMultiLanguageWordBank;
                }

                DataRow[] drsWordBank =
                    dtWordBank.Select("WordCode like '" + chmNO + "%'");

                // This drops the prefix's "000" code and yields the remaining codes sorted and
                // without duplicates.
                IEnumerable<string> selectRowWordNo = drsWordBank.AsEnumerable()
                    .Where(t => t.Field<string>("WordCode") != chmNO + "000")
                    .OrderBy(t => t.Field<string>("WordCode"))
                    .GroupBy(t => new { t1 = t.Field<string>("WordCode"), })
                    .Select(m => m.Key.t1);

                //报警的首位多语言编号
                string first = selectRowWordNo.FirstOrDefault().ToString();

                //报警的末位多语言编号
                string last = selectRowWordNo.LastOrDefault().ToString();

                // For example, prefix "AB" with codes AB000, AB001 and AB010 gives the topic
                // "AB001-AB010.htm". If no code matches, the ToString calls above throw and the
                // error is shown.
                if (chmNO == "AG")
                {
                    htmlNo = htmlNo + ".htm";
                }
                else
                {
                    htmlNo = first + "-" + last + ".htm";
                }
                //打开CHM文件
                string PathCHM
                    = AppDomain.CurrentDomain.BaseDirectory + "\\CHM\\bellatia_zh_CN.chm";

                // The topic is looked up inside the Chinese CHM file in the CHM folder under the
                // application's base directory.
                Help.ShowHelp(null, PathCHM, HelpNavigator.Topic, htmlNo);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
