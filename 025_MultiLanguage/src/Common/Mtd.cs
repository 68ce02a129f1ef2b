/*
 * Holds process-wide static state for the multi-language code: the current language, XML file
 * paths under the application's base directory, and settings, mapping and word tables that start
 * as null. The hashing, encryption and logging methods return an empty string or return without
 * using their arguments.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace MultiLanguage.Common
{
    public class Mtd
    {
        public string MD5(string inStr)
        {
            return "";
        }

        static private byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        /// <summary>
        /// These static tables are shared by the whole process and stay null until some caller
        /// assigns them, so readers must check for null.
        /// </summary>
        public static System.Data.DataTable dtSettings = null;
        public static System.Data.DataTable dtMapping = null;
        public static System.Data.DataTable dtWordCode = null;
        /// <summary>
        /// Defaults to "zh-TW"; the Language setter stores any value, null included, without
        /// checking it.
        /// </summary>
        private static string _Language = "zh-TW";

        /// <summary>
        /// 獲取或設置語言
        /// </summary>
        public static string Language
        {
            get { return _Language; }
            set { _Language = value; }
        }

        /// <summary>
        /// Each path is built once, at type initialization, by appending the relative path to the
        /// base directory with no separator added.
        /// </summary>
        public static String filePathWordBank = AppDomain.CurrentDomain.BaseDirectory + @"Resources/db/WordBank.xml";
        public static String filePathMapping = AppDomain.CurrentDomain.BaseDirectory + @"Resources/db/Mapping.xml";

        public static String filePathWordBank2 = AppDomain.CurrentDomain.BaseDirectory + @"Resources/db/WordBank2.xml";
        public static String filePathMapping2 = AppDomain.CurrentDomain.BaseDirectory + @"Resources/db/Mapping2.xml";

        public static System.Data.DataTable dtMultiLanguageWordBank = null;
        public static System.Data.DataTable dtMultiLanguageMapping = null;

        public static string md5(string inStr)
        {
            return "";
        }

        public static string Encrypt(string Key, string str)
        {
            return "";
        }

        public static string Decrypt(string Key, string DecryptStr)
        {
            return "";
        }

        public static void WriteLog(string str)
        {
        }

        public static void WriteLog(string filePath, string str, int i, bool AppendTime)
        {
        }

        public static void WriteLog(string filePath, List<string> lt, int i)
        {
        }
    }
}
