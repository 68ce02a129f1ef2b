using System;
using System.Windows.Forms;
using UserAuthority.BLL;

namespace UserAuthority.FormsStyle2
{
    /// <summary>
    /// User rights: pick a group, see its menus and rights in a grid; give it a menu (no right number) or a right
    /// on a menu, or take the selected one away.
    /// </summary>
    public class frm_UserGroup : UserAuthority.frm_template
    {
        private B_Management bm = new B_Management();
        private DataGridView dgvGroupAuth = new DataGridView { Name = "dgvGroupAuth", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private ComboBox cbUserGroup = new ComboBox { Name = "cbUserGroup", DropDownStyle = ComboBoxStyle.DropDownList };
        private TextBox txtMenuNo = new TextBox { Name = "txtMenuNo" };
        private TextBox txtAuthNo = new TextBox { Name = "txtAuthNo" };
        private TextBox txtAuthType = new TextBox { Name = "txtAuthType" };
        private Button btnAdd = new Button { Name = "btnAdd", Text = "添加" };
        private Button btnRemove = new Button { Name = "btnRemove", Text = "移除" };

        public frm_UserGroup()
        {
            Name = "frm_UserGroup";
            Text = "用户权限";
            Width = 900; Height = 500;
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.AddRange(new Control[] {
                new Label { Name = "lblUserGroup", Text = "用户组", AutoSize = true }, cbUserGroup,
                new Label { Name = "lblMenuNo", Text = "菜单", AutoSize = true }, txtMenuNo,
                new Label { Name = "lblAuthNo", Text = "权限", AutoSize = true }, txtAuthNo,
                new Label { Name = "lblAuthType", Text = "类型", AutoSize = true }, txtAuthType, btnAdd, btnRemove });
            Controls.Add(dgvGroupAuth);
            Controls.Add(top);
            cbUserGroup.SelectedIndexChanged += (s, e) => Run(null);
            // UpdateRight(1) gives the group the menu or right, and UpdateRight(2) takes it away.
            btnAdd.Click += (s, e) => Run(() => UpdateRight(1));
            btnRemove.Click += (s, e) => Run(() => UpdateRight(2));
            dgvGroupAuth.SelectionChanged += (s, e) =>
            {
                if (dgvGroupAuth.CurrentRow == null) return;
                // Selecting a row fills the boxes, so Remove takes away exactly that entry.
                txtMenuNo.Text = dgvGroupAuth.CurrentRow.Cells["MenuNo"].Value.ToString();
                txtAuthNo.Text = dgvGroupAuth.CurrentRow.Cells["AuthNo"].Value.ToString();
                txtAuthType.Text = dgvGroupAuth.CurrentRow.Cells["AuthType"].Value.ToString();
            };
            Load += (s, e) =>
            {
                try
                {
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

        /// <summary>type 1 gives, 2 takes away: the menu itself when no right number is filled in.</summary>
        private void UpdateRight(int type)
        {
            // With no menu number nothing changes, but Run still reloads the grid.
            if (txtMenuNo.Text.Trim() == "") return;
            // An empty right number acts on the menu itself. The type text is passed only together
            // with a right number.
            if (txtAuthNo.Text.Trim() == "")
                bm.UpdateGroupMenu(cbUserGroup.Text, txtMenuNo.Text.Trim(), type);
            else
                bm.UpdateGroupAuth(cbUserGroup.Text, txtMenuNo.Text.Trim(), txtAuthNo.Text.Trim(), txtAuthType.Text.Trim(), type);
        }

        private void Run(Action act)
        {
            try
            {
                // With no group selected, nothing runs and the grid keeps its old rows.
                if (cbUserGroup.Text == "") return;
                if (act != null) act();
                dgvGroupAuth.DataSource = bm.GetGroupAuth(cbUserGroup.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
