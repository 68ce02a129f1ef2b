using System;
using System.Collections;
using System.Configuration;
using System.Data;

namespace UserAuthority.Common
{
    /// <summary>
    /// Process-wide state of the user-authority layer: the logged-in user, the language and the settings the card login reads.
    /// </summary>
    public class Mtd
    {
        public static ArrayList ArrHideMenu;

        public static string UserNo;
        public static string UserName;
        public static string UserGroupNo;
        public static string UserNickName;
        public static string PasswordEncrypt;
        /// <summary>The logged-in user's groups as a quoted SQL list, e.g. 'g1','g2'.</summary>
        public static string UserRoles;
        public static DateTime LoginTime;

        public static string Language = "CHS";
        public static bool IsUseFinger;
        public static bool IsFingerLogin;

        /// <summary>Rights (AuthNo, Notes, AuthType) and menu rights (MenuNo, AuthNo, AuthType) when they are kept in XML.</summary>
        public static bool UseXml;
        public static DataTable dtAuthority;
        public static DataTable dtMenuAuth;

        /// <summary>The user service a swiped card is resolved by, this station's machine number there, and the roles it may grant (comma list).</summary>
        public static string UserAuthApi = ConfigurationManager.AppSettings["UserAuthApi"] ?? string.Empty;
        public static string MESMachineID = ConfigurationManager.AppSettings["MESMachineID"] ?? string.Empty;
        public static string RoleList = ConfigurationManager.AppSettings["RoleList"] ?? string.Empty;

        /// <summary>The stored form of a password (Common's MD5: upper-case hex of the UTF-8 bytes).</summary>
        public string MD5(string inStr)
        {
            return new global::Common.Mtd().MD5(inStr);
        }

        public static string Encrypt(string Key, string str)
        {
            return global::Common.Mtd.Encrypt(Key, str);
        }

        public static string Decrypt(string Key, string DecryptStr)
        {
            return global::Common.Mtd.Decrypt(Key, DecryptStr);
        }
    }
}
