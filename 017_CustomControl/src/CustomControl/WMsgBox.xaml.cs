/*
 * Shows a message window with a title and text, in red when raised as an alarm, and closes it
 * after a countdown shown on the close button. Loading the window starts a background task that
 * updates the button once a second through the dispatcher and then closes the window. Pressing the
 * button sets isClose, and the task stops at its next check. Exceptions in each step are caught
 * and ignored.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CustomControl
{
    /// <summary>
    /// 弹框提示对话框
    /// </summary>
    public partial class WMsgBox : Window
    {
        private string MsgTitle = string.Empty;
        private string MsgContent = string.Empty;
        private bool isAlarm = false;
        /// <summary>
        /// Shared between the UI thread and the countdown task: false while counting, true once the
        /// user closes the window.
        /// </summary>
        private bool isClose = true;
        public WMsgBox(string msgTitle, string msgContent)
        {
            InitializeComponent();
            MsgTitle = msgTitle;
            MsgContent = msgContent;
        }
        public WMsgBox(string msgTitle, string msgContent,bool isAlarm)
        {
            InitializeComponent();
            MsgTitle = msgTitle;
            MsgContent = msgContent;
            this.isAlarm = isAlarm;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Title = MsgTitle;
                this.tbMsg.Text = MsgContent;
                if (isAlarm)
                {
                    tbMsg.Foreground = new SolidColorBrush(Colors.Red);
                }
                #region 5s自动关闭
                FunctionClose();//5秒后关闭
                #endregion
            }
            catch (Exception)
            {

            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isClose = true;
                this.Close();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 5s后自动关闭
        /// </summary>
        private void FunctionClose()
        {
            try
            {
                isClose = false;
                Task task = new Task(() =>
                {
                    // Time runs 5, 4, 3, 2, 1, 0, so the button shows Close(5) down to Close(0),
                    // and the window closes after about six one-second sleeps.
                    for (int Time = 5; Time * 1000 >= 0; Time--)
                    {
                        if (isClose)
                        {
                            return;
                        }
                        // Invoke waits for the UI thread to run the update, so the captured Time
                        // is read before the loop decrements it.
                        btnClose.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    btnClose.Content = "Close(" + Time.ToString() + ")";
                                }
                                catch (Exception)
                                {

                                }
                            }));
                        System.Threading.Thread.Sleep(1000);
                    }
                    // Closing must run on the UI thread, so the task goes through the dispatcher.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            this.Close();
                        }
                        catch (Exception)
                        {

                        }
                    }));
                });
                task.Start();
            }
            catch (Exception)
            {
            }

        }
    }
}
