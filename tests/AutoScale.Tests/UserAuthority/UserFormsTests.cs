using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AutoScale.Tests.Forms;
using UserAuthority.FormsStyle2;
using Xunit;

namespace AutoScale.Tests.UserAuthority
{
    /// <summary>
    /// The user screens M0804_1's menu opens, under Mono and Xvfb, over a SQL peer on 127.0.0.1 that the settings point at.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class UserFormsTests : PeerDatabaseTest
    {

        /// <summary>
        /// xUnit builds a new instance for each test. Ensure starts Xvfb only the first time.
        /// </summary>
        public UserFormsTests()
        {
            Display.Ensure();
        }



        [Fact]
        public void LoginDialogListsThePeersUsersAndLogsInWithTheRightPassword()
        {
            // Each query is recognised by a fragment of its SQL, and any other query gets null.
            // The stored password is the MD5 of 123456, so the 123456 typed below must match.
            peer.Answer = sql => sql.Contains("select distinct t1.UserName") ? Table("UserName", new object[] { "op" })
                : sql.Contains("where t1.UserName='op' and t1.IsValid=1")
                    ? Table("UserNo,UserName,Password,UserNickName,UserGroupNo", new object[] { "7", "op", new global::Common.Mtd().MD5("123456"), "Operator", "line" })
                : sql.Contains("select distinct MenuNo") ? Table("MenuNo", new object[] { "M005" }, new object[] { "M031" }, new object[] { "M032" }) : null;
            using (frm_LoginComboBox frm = new frm_LoginComboBox())
            {
                // Loading the form must raise nothing that Dialogs.Catch collects.
                Assert.Empty(Dialogs.Catch(frm.Show));
                // The first listed user is preselected.
                Assert.Equal("op", Field<ComboBox>(frm, "cbUsers").Text);
                Field<TextBox>(frm, "txtPassword").Text = "123456";
                Assert.Empty(Click(frm, "btn_Login_Click"));
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
        }

        [Fact]
        public void UserScreenListsUsersAndSavesTheTypedOneWithItsPasswordHashed()
        {
            peer.Answer = sql =>
            {
                // Only the user list query is answered.
                if (!sql.Contains("from t_SYS_User order by UserName")) return null;
                DataTable dt = new DataTable();
                foreach (string c in "UserNo,UserName,UserNickName,IsValid".Split(','))
                    dt.Columns.Add(c);
                dt.Rows.Add("1", "op", "Operator", "1");
                return dt;
            };
            using (frm_User frm = new frm_User())
            {
                frm.Show();
                DataGridView dgv = Field<DataGridView>(frm, "dgvUser");
                Assert.Equal(new[] { "UserNo", "UserName", "UserNickName", "IsValid" }, dgv.Columns.Cast<DataGridViewColumn>().Select(c => c.DataPropertyName).ToArray());
                // The first row fills the edit fields on load.
                Assert.Equal("op", Field<TextBox>(frm, "txtUserName").Text);

                Field<TextBox>(frm, "txtUserName").Text = "qc";
                Field<TextBox>(frm, "txtPassword").Text = "123456";
                Field<Button>(frm, "btnSave").PerformClick();
                // Single fails if saving sends no insert or more than one.
                string save = peer.Requests.Single(r => r.Contains("insert into t_SYS_User"));
                Assert.Contains("@UserName=qc", save);
                // The password goes out as its MD5, the form the login check compares.
                Assert.Contains("@Password=" + new global::Common.Mtd().MD5("123456"), save);
            }
        }
    }
}
