using System;
using System.Windows.Forms;
using UserAuthority.BLL;

namespace UserAuthority.FormsStyle2
{
    /// <summary>
    /// User-group maintenance: the groups in a grid; add a group or delete one (with its users and rights).
    /// </summary>
    public class frm_UserGroupMapping : UserAuthority.frm_template
    {
        private B_User bu = new B_User();
        private B_Management bm = new B_Management();
        private DataGridView dgvUserGroup = new DataGridView { Name = "dgvUserGroup", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private TextBox txtUserGroupNo = new TextBox { Name = "txtUserGroupNo" };
        private Button btnSave = new Button { Name = "btnSave", Text = "保存" };
        private Button btnDelete = new Button { Name = "btnDelete", Text = "删除" };

        public frm_UserGroupMapping()
        {
            Name = "frm_UserGroupMapping";
            Text = "用户组维护";
            Width = 600; Height = 450;
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblUserGroupNo", Text = "用户组", AutoSize = true }, txtUserGroupNo, btnSave, btnDelete });
            Controls.Add(dgvUserGroup);
            Controls.Add(top);
            // Saving a group that already exists only marks it valid again.
            btnSave.Click += (s, e) => Run(() => bu.SaveUserGroup(txtUserGroupNo.Text.Trim()), txtUserGroupNo.Text.Trim() != "");
            // Deleting a group also removes its user mappings and its rights.
            btnDelete.Click += (s, e) => Run(() => bu.DeleteUserGroup(txtUserGroupNo.Text.Trim()), txtUserGroupNo.Text.Trim() != "");
            dgvUserGroup.SelectionChanged += (s, e) =>
            {
                if (dgvUserGroup.CurrentRow != null)
                    txtUserGroupNo.Text = dgvUserGroup.CurrentRow.Cells["UserGroupNo"].Value.ToString();
            };
            Load += (s, e) => Run(null, true);
        }

        private void Run(Action act, bool ok)
        {
            try
            {
                if (!ok) return;
                if (act != null) act();
                // Reloads the group list after every action, and on Load.
                dgvUserGroup.DataSource = bm.GetUserGroup();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
