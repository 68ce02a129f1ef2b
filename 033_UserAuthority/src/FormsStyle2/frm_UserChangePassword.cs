using System;
using System.Windows.Forms;
using UserAuthority.BLL;
using UserAuthority.Common;

namespace UserAuthority.FormsStyle2
{
    /// <summary>
    /// Changes the logged-in user's (Mtd.UserName) password: the old one, the new one twice.
    /// </summary>
    public class frm_UserChangePassword : UserAuthority.frm_template
    {
        private B_User bu = new B_User();
        private TextBox txtOldPassword = new TextBox { Name = "txtOldPassword", UseSystemPasswordChar = true };
        private TextBox txtNewPassword = new TextBox { Name = "txtNewPassword", UseSystemPasswordChar = true };
        private TextBox txtConfirmPassword = new TextBox { Name = "txtConfirmPassword", UseSystemPasswordChar = true };
        private Button btnOK = new Button { Name = "btnOK", Text = "确定" };
        private Button btnCancel = new Button { Name = "btnCancel", Text = "取消", DialogResult = DialogResult.Cancel };
        private Label lblMsg = new Label { Name = "lblMsg", AutoSize = true };

        public frm_UserChangePassword()
        {
            Name = "frm_UserChangePassword";
            Text = "修改密码";
            Width = 320; Height = 260;
            FlowLayoutPanel p = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            p.Controls.AddRange(new Control[] {
                new Label { Name = "lblUser", Text = Mtd.UserName, AutoSize = true },
                new Label { Name = "lblOldPassword", Text = "旧密码", AutoSize = true }, txtOldPassword,
                new Label { Name = "lblNewPassword", Text = "新密码", AutoSize = true }, txtNewPassword,
                new Label { Name = "lblConfirmPassword", Text = "确认密码", AutoSize = true }, txtConfirmPassword,
                btnOK, btnCancel, lblMsg });
            Controls.Add(p);
            // Esc presses btnCancel, which closes the dialog with DialogResult.Cancel.
            CancelButton = btnCancel;
            btnOK.Click += btnOK_Click;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // No logged-in user or an empty new password also shows this message, not only a
                // mismatch.
                if (string.IsNullOrEmpty(Mtd.UserName) || txtNewPassword.Text == "" || txtNewPassword.Text != txtConfirmPassword.Text)
                {
                    lblMsg.Text = "新密码不一致";
                    return;
                }
                // Returns false when the old password does not match or the user row is missing.
                if (!bu.ChangePassword(Mtd.UserName, txtOldPassword.Text, txtNewPassword.Text))
                {
                    lblMsg.Text = "旧密码错误";
                    return;
                }
                // The cached hash changes only after the database has accepted the new password,
                // so the two stay the same.
                Mtd.PasswordEncrypt = new Mtd().MD5(txtNewPassword.Text);
                // Setting DialogResult closes the dialog when it is shown modally.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
