using System;
using System.Windows.Forms;
using UserAuthority.BLL;

namespace LoginDialog
{
    /// <summary>
    /// Opens the login dialog as the station program does after its menu is loaded, and prints who logged in.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Without SQL Server the user list can't be read when the dialog loads: say so and keep the dialog.
            Application.ThreadException += (s, e) => Console.WriteLine(e.Exception.Message);
            new B_Api().Login();
            Console.WriteLine("User: " + (UserAuthority.Common.Mtd.UserName ?? "(none)"));
        }
    }
}
