using System;
using System.Windows.Forms;
using UserAuthority.BLL;

namespace UserAuthority.FormsStyle2
{
    /// <summary>
    /// User-group assignment: pick a group, see its users in a grid, add a user to it or take one out.
    /// </summary>
    public class frm_GroupAuthUserWinform : UserAuthority.frm_template
    {
        private B_User bu = new B_User();
        private B_Management bm = new B_Management();
        private DataGridView dgvGroupUser = new DataGridView { Name = "dgvGroupUser", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private ComboBox cbUserGroup = new ComboBox { Name = "cbUserGroup", DropDownStyle = ComboBoxStyle.DropDownList };
        private ComboBox cbUser = new ComboBox { Name = "cbUser", DropDownStyle = ComboBoxStyle.DropDownList };
        private Button btnAdd = new Button { Name = "btnAdd", Text = "添加" };
        private Button btnRemove = new Button { Name = "btnRemove", Text = "移除" };

        public frm_GroupAuthUserWinform()
        {
            Name = "frm_GroupAuthUserWinform";
            Text = "用户组分配";
            Width = 600; Height = 450;
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.AddRange(new Control[] {
                new Label { Name = "lblUserGroup", Text = "用户组", AutoSize = true }, cbUserGroup,
                new Label { Name = "lblUser", Text = "用户", AutoSize = true }, cbUser, btnAdd, btnRemove });
            // The Fill grid is added before the Top panel, so the panel claims its strip first and
            // the grid takes the rest. Reversing the order puts the grid under the panel.
            Controls.Add(dgvGroupUser);
            Controls.Add(top);
            // Changing the group only reloads its users.
            cbUserGroup.SelectedIndexChanged += (s, e) => Run(null);
            btnAdd.Click += (s, e) => Run(() =>
            {
                // Nothing is added when there are no users to pick.
                if (cbUser.Text != "")
                    bu.AddUserGroupMapping(cbUser.Text, cbUserGroup.Text);
            });
            btnRemove.Click += (s, e) => Run(() =>
            {
                // Removes the selected row's user from the group shown in the combo box.
                if (dgvGroupUser.CurrentRow != null)
                    bu.DeleteUserGroupMapping(dgvGroupUser.CurrentRow.Cells["UserName"].Value.ToString(), cbUserGroup.Text);
            });
            Load += (s, e) =>
            {
                try
                {
                    cbUser.DisplayMember = "UserName";
                    cbUser.DataSource = bu.GetUsers();
                    cbUserGroup.DisplayMember = "UserGroupNo";
                    // Binding the groups selects the first one, and SelectedIndexChanged then
                    // fills the grid.
                    cbUserGroup.DataSource = bm.GetUserGroup();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
        }

        private void Run(Action act)
        {
            try
            {
                // With no group selected, nothing runs and the grid keeps its old rows.
                if (cbUserGroup.Text == "") return;
                if (act != null) act();
                // The grid is reloaded after every action so it shows the change.
                dgvGroupUser.DataSource = bu.GetUserGroupMapping(cbUserGroup.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
