using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AutoScale.MESApi;
using AutoScale.Model;
using UserAuthority.BLL;
using UserAuthority.DAL;
using UserAuthority.FormsStyle2;
using Xunit;
using Mtd = UserAuthority.Common.Mtd;

namespace AutoScale.Tests.UserAuthority
{
    /// <summary>
    /// Login and rights of 033: what runs before and after the reads of the user tables in SQL Server.
    /// </summary>
    public class LoginTests
    {
        /// <summary>
        /// Invokes a member by name whatever its visibility, so private helpers can be tested. An
        /// unknown name makes GetMethod return null and the call throws, and an overloaded name
        /// throws AmbiguousMatchException.
        /// </summary>
        private static object Call(object target, Type type, string method, params object[] args)
        {
            return type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        /// <summary>A user service on 127.0.0.1 that answers each POST with status and body, and hands back what it got.</summary>
        private static string Serve(int status, string body, out Func<string> received)
        {
            // Port 0 lets the OS pick a free port. The listener is stopped at once so HttpListener
            // can bind the same number.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/user/";
            free.Stop();
            HttpListener http = new HttpListener();
            http.Prefixes.Add(url);
            http.Start();
            string got = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // Only one request is answered. A test that needs another reply calls Serve again and
            // gets a new port.
            http.BeginGetContext(ar =>
            {
                HttpListenerContext ctx = http.EndGetContext(ar);
                got = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                byte[] b = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.OutputStream.Write(b, 0, b.Length);
                ctx.Response.Close();
                done.Set();
            }, null);
            // Waits at most 5 seconds, so got stays null if no POST came. It also stops the
            // listener, so each Serve needs exactly one call.
            received = () => { done.WaitOne(5000); http.Stop(); return got; };
            return url;
        }

        [Fact]
        public async Task CardLoginTakesUserRolesAndMachinesFromTheUserService()
        {
            Func<string> received;
            string url = Serve(200, "{\"meta\":{\"success\":true,\"msg\":\"ok\"},\"data\":{\"user\":{\"sapNum\":\"S001\",\"employeeName\":\"Wang\",\"dicName\":\"Line1\"},"
                + "\"roles\":[{\"code\":\"op\"},{\"code\":\"lead's\"}],\"dataResource\":[{\"code\":\"MC01\",\"typeName\":\"机台\"},{\"code\":\"WS1\",\"typeName\":\"车间\"}]}}", out received);

            // 12345678 is 0xBC614E, padded to eight digits as 00BC614E.
            IcUserModel ium = await AutoScale.MESApi.HttpHelper.GetUserByIcNo(url, "12345678");

            // An all-digit card goes out as 8 hex digits.
            Assert.Equal("{\"systemId\":\"45\",\"userName\":\"00BC614E\"}", received());
            Assert.True(ium.ResponseIsSuccess);
            Assert.Equal(new[] { "S001", "Wang", "Line1" }, new[] { ium.UserID, ium.UserName, ium.GroupNo });
            Assert.Equal(new[] { "op", "lead's" }, ium.RoleList);
            // WS1 is left out because only dataResource entries whose typeName is 机台 become
            // machines.
            Assert.Equal(new[] { "MC01" }, ium.MachineList);

            // A login through the card keeps the user and its roles as the quoted list the rights queries take.
            new B_Login().MtdUser(ium);
            Assert.Equal("S001", Mtd.UserName);
            // Each role is in single quotes with inner quotes doubled, as in an SQL literal.
            // SplitGroupNos undoes this.
            Assert.Equal("'op','lead''s'", Mtd.UserRoles);
            Assert.Equal(new List<string> { "op", "lead's" }, Call(null, typeof(D_Api), "SplitGroupNos", Mtd.UserRoles));
            // Mtd is static state shared by every test, so the roles are cleared for the next one.
            Mtd.UserRoles = null;
        }

        [Fact]
        public async Task CardRefusedByTheUserServiceIsNoSuccess()
        {
            Func<string> received;
            string url = Serve(200, "{\"meta\":{\"success\":false,\"msg\":\"no such card\"}}", out received);
            IcUserModel ium = await AutoScale.MESApi.HttpHelper.GetUserByIcNo(url, "A1B2");
            // A card with letters is sent as typed, not converted to hex.
            Assert.Equal("{\"systemId\":\"45\",\"userName\":\"A1B2\"}", received());
            Assert.False(ium.ResponseIsSuccess);
            Assert.Equal("no such card", ium.ErrMsg);
            Assert.Null(ium.UserID);

            // A 500 with an empty body still yields an IcUserModel, whose ErrMsg takes the status
            // code and reason phrase.
            url = Serve(500, "", out received);
            ium = await AutoScale.MESApi.HttpHelper.GetUserByIcNo(url, "1");
            // Called only to stop the listener.
            received();
            Assert.False(ium.ResponseIsSuccess);
            Assert.Equal("500 (Internal Server Error)", ium.ErrMsg);
        }

        [Fact]
        public void UnlockRightsNeedTheUsersPassword()
        {
            // The rows t_SYS_User joined with t_SYS_UserGroupMapping gives for one user; 123456 is stored as its MD5.
            DataTable dt = new DataTable();
            dt.Columns.Add("Password");
            dt.Columns.Add("UserGroupNo");
            dt.Rows.Add("E10ADC3949BA59ABBE56E057F20F883E", "op");
            dt.Rows.Add("E10ADC3949BA59ABBE56E057F20F883E", "qa");

            // When the MD5 of the password matches, every group row of the user comes back.
            Assert.Equal(new List<string> { "op", "qa" }, Call(null, typeof(D_Api), "GroupsIfPassword", dt, "123456"));
            // A wrong password gives an empty list, not null.
            Assert.Empty((List<string>)Call(null, typeof(D_Api), "GroupsIfPassword", dt, "12345"));
            // Clone copies the columns only, so this is a user with no rows.
            Assert.Empty((List<string>)Call(null, typeof(D_Api), "GroupsIfPassword", dt.Clone(), "123456"));
        }

        [Fact]
        public void AfterLogoutNoRightIsHeld()
        {
            string[] check = null;
            D_Api.DelegEvent onCheck = p => check = p;
            B_Api api = new B_Api();
            // FormAuthCheck is static, so the handler is removed in finally; otherwise later tests
            // would keep writing check.
            api.SetFormAuthCheckDelegentEvent(onCheck);
            try
            {
                Mtd.UserName = "S001";
                Mtd.UserRoles = "'op'";
                api.Logout();
                // Logout raises the check with an empty array, so forms hold no right.
                Assert.Empty(check);
                Assert.Null(Mtd.UserName);
                Assert.Empty(api.GetAuthByMenuNo("M037"));
                Assert.False(new B_Interface().CheckAuth("M037", "Unlock"));
            }
            finally
            {
                D_Api.FormAuthCheck -= onCheck;
            }
        }

        [Fact]
        public void MenuRightsComeFromTheXmlTablesWhenSet()
        {
            Mtd.dtAuthority = new DataTable();
            Mtd.dtAuthority.Columns.Add("AuthNo");
            Mtd.dtAuthority.Columns.Add("Notes");
            Mtd.dtAuthority.Columns.Add("AuthType");
            Mtd.dtAuthority.Rows.Add("Reset", "复归", "B");
            Mtd.dtAuthority.Rows.Add("Unlock", "解锁", "A");
            Mtd.dtAuthority.Rows.Add("Param", "参数", "B");
            Mtd.dtMenuAuth = new DataTable();
            Mtd.dtMenuAuth.Columns.Add("MenuNo");
            Mtd.dtMenuAuth.Columns.Add("AuthNo");
            Mtd.dtMenuAuth.Columns.Add("AuthType");
            Mtd.dtMenuAuth.Rows.Add("M037", "Unlock", "A");
            // Trailing spaces in MenuNo and AuthNo still match, but AuthNo comes back as stored,
            // hence "Reset |B" below.
            Mtd.dtMenuAuth.Rows.Add("M037 ", "Reset ", "B");
            // Dropped because Param is type B in dtAuthority but A here.
            Mtd.dtMenuAuth.Rows.Add("M037", "Param", "A");
            Mtd.dtMenuAuth.Rows.Add("M005", "Param", "B");
            // UseXml is static, so it is reset in finally and later tests take the database path
            // again.
            Mtd.UseXml = true;
            try
            {
                DataTable dt = new B_Menu().GetFormAuth("M037");
                // Only rights whose type agrees with the right's own, B before A.
                Assert.Equal(new[] { "Reset |B", "Unlock|A" }, Rows(dt));
                // An empty filter lists all three rights with type A first, the reverse of
                // GetFormAuth's order.
                Assert.Equal(new[] { "Unlock|A", "Param|B", "Reset|B" }, Rows(new B_Management().GetAuthNotMenu("")));
            }
            finally
            {
                Mtd.UseXml = false;
            }
        }

        private static string[] Rows(DataTable dt)
        {
            List<string> l = new List<string>();
            foreach (DataRow dr in dt.Rows)
                l.Add(dr["AuthNo"] + "|" + dr["AuthType"]);
            return l.ToArray();
        }

        [Fact]
        public void LoginDialogRefusesAnEmptyUserOrPasswordBeforeAskingTheDatabase()
        {
            Display.Ensure();
            using (frm_LoginComboBox frm = new frm_LoginComboBox())
            {
                // The empty-user text is looked up in dtLang by message number. The empty-password
                // text below is fixed.
                frm.dtLang.Rows.Add("W0657", "Enter the user");
                Func<string, System.Windows.Forms.Control> ctl = n => (System.Windows.Forms.Control)typeof(frm_LoginComboBox).GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frm);
                // Whitespace alone counts as no user.
                ctl("cbUsers").Text = "  ";
                ctl("txtPassword").Text = "123456";
                // The handler is called with a null sender and null event args.
                Call(frm, typeof(frm_LoginComboBox), "btn_Login_Click", null, null);
                Assert.Equal("Enter the user", ctl("lblMsg").Text);
                Assert.Equal(System.Drawing.Color.Yellow, ctl("cbUsers").BackColor);

                ctl("cbUsers").Text = "admin";
                ctl("txtPassword").Text = "";
                Call(frm, typeof(frm_LoginComboBox), "btn_Login_Click", null, null);
                Assert.Equal("请输入密码！", ctl("lblMsg").Text);
                // The dialog stays open because nothing set DialogResult.
                Assert.Equal(System.Windows.Forms.DialogResult.None, frm.DialogResult);
            }
        }
    }

    /// <summary>WinForms under Mono needs an X display: a private Xvfb when none is set, ended when this process ends.</summary>
    internal static class Display
    {
        /// <summary>
        /// Held so its stdin stays open. When this process ends the pipe closes, read returns and
        /// the shell kills Xvfb.
        /// </summary>
        private static Process xvfb;

        public static void Ensure()
        {
            // An existing DISPLAY or an Xvfb already started here is reused, so later calls do
            // nothing.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")) || xvfb != null)
                return;
            // Xvfb prints its display number once it accepts clients; the shell kills it when our end of its stdin closes.
            xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"Xvfb -displayfd 1 -nolisten tcp 2>/dev/null & read x; kill $!\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            // ReadLine blocks until Xvfb accepts clients. DISPLAY is set for this process only, so
            // forms created afterwards connect to it.
            Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
        }
    }
}
