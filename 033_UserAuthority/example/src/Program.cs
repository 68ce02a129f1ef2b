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
            new B_Api().Login();
            Console.WriteLine("User: " + (UserAuthority.Common.Mtd.UserName ?? "(none)"));
        }
    }
}
