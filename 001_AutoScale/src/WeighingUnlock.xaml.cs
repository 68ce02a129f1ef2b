/*
 * A WPF dialog that lets an authorised user unlock a weighing that is out of tolerance, or reset
 * it instead. The constructor stores the work order, batch and material, and Window_Loaded fills
 * the user combo box. The unlock handler checks the password and the "Unlock" right, writes a log
 * entry, raises UnlockEvent and closes. The reset handler asks for confirmation, raises ResetEvent
 * and closes. Callers must subscribe to these events before the dialog closes, or nothing reacts
 * to the outcome.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Common;
using UserAuthority.BLL;
using UserAuthority.Model;

namespace AutoScale
{
    /// <summary>
    /// WeighingUnlock.xaml 的交互逻辑
    /// </summary>
    public partial class WeighingUnlock : Window
    {
        /// <summary>
        /// Both events share this parameterless delegate, so subscribers learn only which outcome
        /// happened, not who chose it.
        /// </summary>
        public delegate void UnlockEventArgs();
        public event UnlockEventArgs UnlockEvent;
        public event UnlockEventArgs ResetEvent;

        /// <summary>
        /// Window_Loaded fills the three placeholders in order: work order, batch, material.
        /// </summary>
        private string msg = "工单号-{0}，批次-{1}，原料-{2}，计量超差";
        private string WorkOrderNo = string.Empty;
        private string Batch = string.Empty;
        private string MaterialNo = string.Empty;

        B_Api bu = new B_Api();
        ConvertHelper<UserModel> listUserModel = new ConvertHelper<UserModel>();

        public WeighingUnlock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With the parameterless constructor these fields stay empty strings, so the formatted
        /// text has blank fields.
        /// </summary>
        public WeighingUnlock(string workorderno, string batch, string materialno)
        {
            InitializeComponent();
            WorkOrderNo = workorderno;
            Batch = batch;
            MaterialNo = materialno;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                msg = string.Format(msg, WorkOrderNo, Batch, MaterialNo);
                List<UserModel> listUser = listUserModel.ConvertToList(bu.GetUser());
                // Both paths are UserName, so SelectedValue is the user-name string that is later
                // passed to the authority lookup.
                cbUser.DisplayMemberPath = "UserName";
                cbUser.SelectedValuePath = "UserName";
                cbUser.ItemsSource = listUser;
                cbUser.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void cbUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, SelectedValue is null, ToString throws, and the
                // catch shows that message.
                string user = cbUser.SelectedValue.ToString();//真正选中的值
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Answering No returns before any event is raised, so the dialog stays open.
            if (MessageBox.Show(Application.Current.FindResource("A0048").ToString() + "?", Application.Current.FindResource("A0049").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            if (ResetEvent != null)
            {
                ResetEvent();
            }
            this.Close();
        }

        /// <summary>
        /// Despite its name, this handler performs the unlock.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToString turns a null selection into an empty string, so no selection
                // gives the prompt below instead of an exception.
                string user = Convert.ToString(cbUser.SelectedValue);
                if (string.IsNullOrWhiteSpace(user))
                {
                    MessageBox.Show("请输入用户名");
                    return;
                }

                if (string.IsNullOrWhiteSpace(txtPwd.Password.ToString()))
                {
                    MessageBox.Show("请输入密码");
                    return;
                }

                // The lookup takes the user, the password and menu "M037". The unlock is allowed
                // only if some returned entry's AuthNo equals "Unlock" after trimming,
                // case-sensitively; for example, "Unlock " matches.
                List<AuthModel> listAuth=bu.GetAuthByUserAndMenuNo(user, txtPwd.Password.ToString(), "M037");
                bool authorised = false;
                foreach (AuthModel am in listAuth)
                {
                    if (am.AuthNo.Trim() == "Unlock")
                    {
                        authorised = true;
                        break;
                    }
                }

                if (authorised)
                {
                    System.Collections.ArrayList list = new System.Collections.ArrayList();
                    list.Add(string.Format("用户名-{0}，计量超差，解锁成功", user));
                    // The log line is written before the event, so it is recorded even if a
                    // subscriber throws.
                    Log.GetIns().WriteReadmeLog(list, Log.LogType.E, TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.exception));

                    if (UnlockEvent != null)
                    {
                        // The event runs before Close, so its subscribers run while the dialog is
                        // still open.
                        UnlockEvent();
                    }
                    this.Close();
                }
                else
                {
                    // This one message covers both an empty lookup result and a result that lacks
                    // the "Unlock" entry.
                    MessageBox.Show("账号密码错误或没有解锁权限");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }

    /// <summary>
    /// The combo box binds this type's UserName property by name.
    /// </summary>
    public class UserModel
    {
        public UserModel()
        { }

        private string _username;

        public string UserName
        {
            get { return _username; }
            set { _username = value; }
        }

    }
}
