/*
 * Gives a sign-in dialog with two tabs: one for a swiped card number and one for a user name and
 * password. The password path fills the user combo box from bl.GetUser when the form loads and
 * again each time its tab is selected. It rejects blank input, then passes the trimmed values to
 * bl.ChkLogin. The card path awaits bl.VerifyUser when Enter is pressed. Either path sets
 * DialogResult to OK on success, which ends a modal ShowDialog call. Error text goes to the red
 * label on the active tab and is cleared once the user edits a field.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using UserAuthority.BLL;
using System.Collections;
using Common;

namespace UserAuthority.FormsStyle2
{
    /// <summary>
    /// 系统登录框-系统登录框使用DataSource绑定模式
    /// </summary>
    public class frm_LoginComboBox : UserAuthority.frm_template
    {

        #region "初始化变量，控件"

        private System.Windows.Forms.TabControl tabLogin;
        private System.Windows.Forms.TabPage tabSwipe;
        private System.Windows.Forms.Label lblCardNo;
        private System.Windows.Forms.Label lblmsg3;
        private System.Windows.Forms.TextBox txtcardnum;
        private System.Windows.Forms.TabPage tabPwdLogin;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btn_Login;
        private System.Windows.Forms.ComboBox cbUsers;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblUser;
        /// <summary>
        /// Serves the user list, the password check and the card check, and lives as long as the
        /// form.
        /// </summary>
        private B_Login bl = new B_Login();
        private B_User bu = new B_User();
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region "构造函数"
        public frm_LoginComboBox()
        {
            InitializeComponent();
        }
        #endregion

        #region "自定义方法"
        /// <summary>
        /// 绑定用户
        /// </summary>
        private void _BindUser()
        {
            try
            {
                // Both members are set before DataSource, so each row binds its UserName as both
                // text and value; the list from bl.GetUser needs a UserName member.
                cbUsers.ValueMember = "UserName";
                cbUsers.DisplayMember = "UserName";
                cbUsers.DataSource = bl.GetUser();
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region "事件处理"

        private void frm_LoginComboBox_Load(object sender, EventArgs e)
        {
            // Fills the combo box before the user can pick a name.
            _BindUser();
        }
        /// <summary>
        /// 改变字符，错误信息也消失，避免让用户看到上次的错误信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbUsers_TextChanged(object sender, EventArgs e)
        {
            lblMsg.Text = "";
            // Also removes the yellow highlight that btn_Login_Click sets on an empty name.
            cbUsers.BackColor = SystemColors.Window;
        }
        /// <summary>
        /// 密码输入框中检查是否按了回车，是的话，则进行登录验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Passes null sender and args; btn_Login_Click reads neither, so Enter acts
                // exactly like a click on the button.
                btn_Login_Click(null, null);
            }
        }
        /// <summary>
        /// //改变字符，错误信息也消失，避免让用户看到上次的错误信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            lblMsg.Text = "";
            txtPassword.BackColor = SystemColors.Window;
        }
        /// <summary>
        /// 验证用户登录的合法性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Login_Click(object sender, EventArgs e)
        {
            try
            {
                // The checks use trimmed text, so a name of only spaces counts as empty. The
                // message is looked up in dtLang by key, and the literal is used when no row
                // matches.
                if (cbUsers.Text.Trim() == "")//用户名为空
                {
                    DataRow[] fdr = dtLang.Select("ControlName='W0657'");
                    string langText = fdr.Length > 0 ? fdr[0]["ControlText"].ToString() : "请输入登录账号！";
                    this.lblMsg.Text = langText;
                    cbUsers.Focus();
                    // The yellow stays until cbUsers_TextChanged restores the window colour.
                    cbUsers.BackColor = Color.Yellow;
                    return;
                }
                if (txtPassword.Text.Trim() == "")//密码为空
                {
                    DataRow[] fdr = dtLang.Select("ControlName='W0066'");
                    string langText = fdr.Length > 0 ? fdr[0]["ControlText"].ToString() : "请输入密码！";
                    this.lblMsg.Text = langText;
                    txtPassword.Focus();
                    txtPassword.BackColor = Color.Yellow;
                    return;
                }
                //验证登录合法性
                bool flag = false;
                try
                {
                    // A failed check may return false or throw. After a throw, flag stays false,
                    // so the dialog stays open.
                    flag = bl.ChkLogin(cbUsers.Text.Trim(), txtPassword.Text.Trim().ToString(), false, false, this, false); ;
                }
                catch (Exception ex)
                {
                    this.lblMsg.Text = ex.Message;
                    // The exception's Source picks the field to reselect: a password failure keeps
                    // the name and selects the password, and any other failure selects the name.
                    if (ex.Source == "password isn't valid")
                    {
                        txtPassword.SelectAll();//将密码全选，以便再次输入正确的密码
                        txtPassword.Focus();
                    }
                    else
                    {
                        cbUsers.SelectAll();//将用户名全选，以便再次输入正确的用户名
                        cbUsers.Focus();
                    }
                }
                if (flag)//验证通过，则登录主框体
                {
                    // On a modally shown form, setting this closes it and hands OK to the caller.
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                // Shows the full exception text, including the stack, for faults outside the login
                // check itself.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Being async void, the handler returns to the message loop at the await, so the form
        /// stays responsive while the card is checked.
        /// </summary>
        private async void txtcardnum_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                #region 
                ArrayList alData = new ArrayList();
                bool result = false;
                try
                {
                    result = false;
                    // Shown before the await, so it is visible while VerifyUser runs.
                    this.lblmsg3.Text = "正在登陆。。。。。。";
                    try
                    {
                        // This static flag turns off cross-thread control checks for the whole
                        // application, not only this form.
                        Control.CheckForIllegalCrossThreadCalls = false;
                        result = await bl.VerifyUser(txtcardnum.Text.Trim(), true);
                        if (result)
                        {
                            this.DialogResult = DialogResult.OK;
                        }
                        // Cleared whether or not the card passed, so a false result leaves no
                        // message.
                        this.lblmsg3.Text = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        this.lblmsg3.Text = ex.Message;
                        txtcardnum.SelectAll();
                        this.txtcardnum.Focus();
                        // Besides showing the message, the error is written to the log with its
                        // details.
                        Log.GetIns().WriteErrorLog(ex);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                #endregion
            }
        }


        /// <summary>
        /// 当窗体激活时，卡号输入框重新聚焦，以保证始终能获得卡号。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frm_LoginComboBox_Activated(object sender, EventArgs e)
        {
            // Runs on every activation, so coming back to the window puts the cursor in the card
            // box.
            this.txtcardnum.Focus();
        }

        private void tabLogin_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int selectedIndex = tabLogin.SelectedIndex;
                // Switching on the page Name rather than its index keeps this right if the tabs
                // are reordered.
                string tabName = tabLogin.TabPages[selectedIndex].Name;
                switch (tabName)
                {
                    case "tabPwdLogin":
                        // Rebinding reloads the user list from bl each time the password tab is
                        // shown.
                        _BindUser();
                        cbUsers.SelectAll();
                        cbUsers.Focus();
                        break;
                    case "tabSwipe":
                        // Clears any earlier card number so a new swipe starts from an empty box.
                        this.txtcardnum.Clear();
                        this.txtcardnum.Focus();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // Releases the designer-created components only on an explicit dispose, then
                    // lets the base form clean up.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The card tab is added first, so it is the page shown at start. The card box masks input
        /// with '*'. btnCancel carries DialogResult.Cancel, so it closes the dialog without a
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabLogin = new System.Windows.Forms.TabControl();
            this.tabSwipe = new System.Windows.Forms.TabPage();
            this.lblCardNo = new System.Windows.Forms.Label();
            this.lblmsg3 = new System.Windows.Forms.Label();
            this.txtcardnum = new System.Windows.Forms.TextBox();
            this.tabPwdLogin = new System.Windows.Forms.TabPage();
            this.lblMsg = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btn_Login = new System.Windows.Forms.Button();
            this.cbUsers = new System.Windows.Forms.ComboBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUser = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            this.tabLogin.SuspendLayout();
            this.tabSwipe.SuspendLayout();
            this.tabPwdLogin.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabLogin
            // 
            this.tabLogin.Controls.Add(this.tabSwipe);
            this.tabLogin.Controls.Add(this.tabPwdLogin);
            this.tabLogin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabLogin.Location = new System.Drawing.Point(0, 0);
            this.tabLogin.Name = "tabLogin";
            this.tabLogin.SelectedIndex = 0;
            this.tabLogin.Size = new System.Drawing.Size(423, 254);
            this.tabLogin.TabIndex = 11;
            this.tabLogin.SelectedIndexChanged += new System.EventHandler(this.tabLogin_SelectedIndexChanged);
            // 
            // tabSwipe
            // 
            this.tabSwipe.Controls.Add(this.lblCardNo);
            this.tabSwipe.Controls.Add(this.lblmsg3);
            this.tabSwipe.Controls.Add(this.txtcardnum);
            this.tabSwipe.Location = new System.Drawing.Point(4, 22);
            this.tabSwipe.Name = "tabSwipe";
            this.tabSwipe.Size = new System.Drawing.Size(415, 228);
            this.tabSwipe.TabIndex = 2;
            this.tabSwipe.Text = "刷卡登录";
            this.tabSwipe.UseVisualStyleBackColor = true;
            // 
            // lblCardNo
            // 
            this.lblCardNo.AutoSize = true;
            this.lblCardNo.Location = new System.Drawing.Point(92, 56);
            this.lblCardNo.Name = "lblCardNo";
            this.lblCardNo.Size = new System.Drawing.Size(35, 12);
            this.lblCardNo.TabIndex = 13;
            this.lblCardNo.Text = "卡号:";
            // 
            // lblmsg3
            // 
            this.lblmsg3.ForeColor = System.Drawing.Color.Red;
            this.lblmsg3.Location = new System.Drawing.Point(92, 105);
            this.lblmsg3.Name = "lblmsg3";
            this.lblmsg3.Size = new System.Drawing.Size(216, 27);
            this.lblmsg3.TabIndex = 12;
            this.lblmsg3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtcardnum
            // 
            this.txtcardnum.Location = new System.Drawing.Point(94, 81);
            this.txtcardnum.Name = "txtcardnum";
            this.txtcardnum.PasswordChar = '*';
            this.txtcardnum.Size = new System.Drawing.Size(214, 21);
            this.txtcardnum.TabIndex = 0;
            this.txtcardnum.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtcardnum_KeyDown);
            // 
            // tabPwdLogin
            // 
            this.tabPwdLogin.Controls.Add(this.lblMsg);
            this.tabPwdLogin.Controls.Add(this.btnCancel);
            this.tabPwdLogin.Controls.Add(this.btn_Login);
            this.tabPwdLogin.Controls.Add(this.cbUsers);
            this.tabPwdLogin.Controls.Add(this.txtPassword);
            this.tabPwdLogin.Controls.Add(this.lblPassword);
            this.tabPwdLogin.Controls.Add(this.lblUser);
            this.tabPwdLogin.Location = new System.Drawing.Point(4, 22);
            this.tabPwdLogin.Name = "tabPwdLogin";
            this.tabPwdLogin.Padding = new System.Windows.Forms.Padding(3);
            this.tabPwdLogin.Size = new System.Drawing.Size(415, 228);
            this.tabPwdLogin.TabIndex = 1;
            this.tabPwdLogin.Text = "密码登录";
            this.tabPwdLogin.UseVisualStyleBackColor = true;
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.lblMsg.ForeColor = System.Drawing.Color.Red;
            this.lblMsg.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblMsg.Location = new System.Drawing.Point(126, 128);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(0, 12);
            this.lblMsg.TabIndex = 1004;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(253, 143);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.TabStop = false;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btn_Login
            // 
            this.btn_Login.Location = new System.Drawing.Point(172, 143);
            this.btn_Login.Name = "btn_Login";
            this.btn_Login.Size = new System.Drawing.Size(75, 23);
            this.btn_Login.TabIndex = 3;
            this.btn_Login.Text = "登录(&L)";
            this.btn_Login.UseVisualStyleBackColor = true;
            this.btn_Login.Click += new System.EventHandler(this.btn_Login_Click);
            // 
            // cbUsers
            // 
            this.cbUsers.FormattingEnabled = true;
            this.cbUsers.Location = new System.Drawing.Point(123, 63);
            this.cbUsers.Name = "cbUsers";
            this.cbUsers.Size = new System.Drawing.Size(205, 20);
            this.cbUsers.TabIndex = 1;
            this.cbUsers.TextChanged += new System.EventHandler(this.cbUsers_TextChanged);
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(123, 99);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(205, 21);
            this.txtPassword.TabIndex = 2;
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            this.txtPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPassword_KeyDown);
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(25, 99);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(92, 23);
            this.lblPassword.TabIndex = 1005;
            this.lblPassword.Text = "密码";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblUser
            // 
            this.lblUser.Location = new System.Drawing.Point(25, 63);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(92, 23);
            this.lblUser.TabIndex = 1006;
            this.lblUser.Text = "用户";
            this.lblUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // frm_LoginComboBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(423, 254);
            this.Controls.Add(this.tabLogin);
            this.Name = "frm_LoginComboBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "用户登录";
            this.Activated += new System.EventHandler(this.frm_LoginComboBox_Activated);
            this.Load += new System.EventHandler(this.frm_LoginComboBox_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            this.tabLogin.ResumeLayout(false);
            this.tabSwipe.ResumeLayout(false);
            this.tabSwipe.PerformLayout();
            this.tabPwdLogin.ResumeLayout(false);
            this.tabPwdLogin.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
