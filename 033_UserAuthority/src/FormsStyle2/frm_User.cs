using System;
using System.Windows.Forms;
using UserAuthority.BLL;

namespace UserAuthority.FormsStyle2
{
    /// <summary>
    /// User maintenance: the users in a grid; add or update one (number, name, nick name, password) or delete it.
    /// </summary>
    public class frm_User : UserAuthority.frm_template
    {
        private B_User bu = new B_User();
        private DataGridView dgvUser = new DataGridView { Name = "dgvUser", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private TextBox txtUserNo = new TextBox { Name = "txtUserNo" };
        private TextBox txtUserName = new TextBox { Name = "txtUserName" };
        private TextBox txtUserNickName = new TextBox { Name = "txtUserNickName" };
        private TextBox txtPassword = new TextBox { Name = "txtPassword", UseSystemPasswordChar = true };
        private Button btnSave = new Button { Name = "btnSave", Text = "保存" };
        private Button btnDelete = new Button { Name = "btnDelete", Text = "删除" };

        public frm_User()
        {
            Name = "frm_User";
            Text = "用户信息";
            Width = 800; Height = 500;
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.AddRange(new Control[] {
                new Label { Name = "lblUserNo", Text = "用户编号", AutoSize = true }, txtUserNo,
                new Label { Name = "lblUserName", Text = "用户名", AutoSize = true }, txtUserName,
                new Label { Name = "lblUserNickName", Text = "昵称", AutoSize = true }, txtUserNickName,
                new Label { Name = "lblPassword", Text = "密码", AutoSize = true }, txtPassword, btnSave, btnDelete });
            Controls.Add(dgvUser);
            Controls.Add(top);
            // Saving needs a user name. The password is not trimmed, and an empty box keeps the
            // stored password.
            btnSave.Click += (s, e) => Run(() => bu.SaveUser(txtUserNo.Text.Trim(), txtUserName.Text.Trim(), txtUserNickName.Text.Trim(), txtPassword.Text), txtUserName.Text.Trim() != "");
            // Deletes the user whose name is in the box, which is not necessarily the selected
            // row.
            btnDelete.Click += (s, e) => Run(() => bu.DeleteUser(txtUserName.Text.Trim()), txtUserName.Text.Trim() != "");
            dgvUser.SelectionChanged += (s, e) =>
            {
                if (dgvUser.CurrentRow == null) return;
                // Selecting a row loads it into the boxes so Save updates that user.
                txtUserNo.Text = dgvUser.CurrentRow.Cells["UserNo"].Value.ToString();
                txtUserName.Text = dgvUser.CurrentRow.Cells["UserName"].Value.ToString();
                txtUserNickName.Text = dgvUser.CurrentRow.Cells["UserNickName"].Value.ToString();
                // The password box is cleared, so saving keeps the stored password unless a new
                // one is typed.
                txtPassword.Text = "";
            };
            Load += (s, e) => Run(null, true);
        }

        private void Run(Action act, bool ok)
        {
            try
            {
                if (!ok) return;
                if (act != null) act();
                // Reloads the grid after every action, and on Load, so it shows the change.
                dgvUser.DataSource = bu.GetUsers();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
