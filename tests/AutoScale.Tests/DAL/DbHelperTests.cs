using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace AutoScale.Tests.DAL
{
    /// <summary>
    /// dbHelper.DB's own logic, which runs before any connection to SQL Server is opened.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class DbHelperTests
    {
        /// <summary>
        /// The same key must be used for Mtd.Encrypt and by DB to decrypt.
        /// </summary>
        private const string Key = "DECRYPTION_KEY_PLACEHOLDER";

        private static string ConnectionString(global::dbHelper.DB db)
        {
            return (string)typeof(global::dbHelper.DB).GetProperty("connectionString", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(db, null);
        }

        [Fact]
        public void ConnectionStringIsTheDecryptedSettingWithAddressAndTimeout()
        {
            string plain = "Data Source={0};Initial Catalog=AMMWS;Connect Timeout={1};User ID=sa";
            string encrypted = global::Common.Mtd.Encrypt(Key, plain);
            Assert.NotEqual(plain, encrypted);

            // {0} is filled with the given address and {1} with the timeout 15.
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=AMMWS;Connect Timeout=15;User ID=sa",
                ConnectionString(new global::dbHelper.DB(encrypted, "127.0.0.1")));
        }

        [Fact]
        public void DefaultConnectionComesFromTheProgramsConfigFile()
        {
            // The config file beside the test assembly is overwritten and restored. The shared
            // collection keeps tests that touch it from running together.
            string file = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AutoScale.exe.config");
            string before = System.IO.File.Exists(file) ? System.IO.File.ReadAllText(file) : null;
            try
            {
                System.IO.File.WriteAllText(file, "<?xml version=\"1.0\"?><configuration><appSettings>"
                    + "<add key=\"connstring\" value=\"" + global::Common.Mtd.Encrypt(Key, "Data Source={0};Connect Timeout={1}") + "\"/>"
                    + "<add key=\"DBIP\" value=\"127.0.0.1\\SQLEXPRESS\"/></appSettings></configuration>");

                // With no address given, the DBIP setting is used; an explicit address overrides
                // it.
                Assert.Equal("Data Source=127.0.0.1\\SQLEXPRESS;Connect Timeout=15", ConnectionString(new global::dbHelper.DB()));
                Assert.Equal("Data Source=10.1.1.2;Connect Timeout=15", ConnectionString(new global::dbHelper.DB("10.1.1.2")));
            }
            finally
            {
                if (before == null) System.IO.File.Delete(file); else System.IO.File.WriteAllText(file, before);
            }
        }

        [Fact]
        public void TransactionSkipsBlankAndOneCharacterStatements()
        {
            MethodInfo statements = typeof(global::dbHelper.DB).GetMethod("TranStatements", BindingFlags.Static | BindingFlags.NonPublic);
            // The empty string, whitespace, ";" and " x " are dropped, each being one character or
            // less once trimmed.
            ArrayList list = new ArrayList { "update t set a=1", "", "  ", ";", " x ", "delete from t where id=2" };

            List<string> run = (List<string>)statements.Invoke(null, new object[] { list });

            Assert.Equal(new[] { "update t set a=1", "delete from t where id=2" }, run);
            // The ArrayList and List<string> forms give the same statements.
            Assert.Equal(run, (List<string>)statements.Invoke(null, new object[] { new List<string>((string[])list.ToArray(typeof(string))) }));
        }
    }
}
