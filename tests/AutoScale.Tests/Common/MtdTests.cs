using System;
using System.Data;
using System.IO;
using Common;
using MultiLanguage.DAL;
using Xunit;

// not AutoScale.Tests.Common: that namespace would capture Common.Mtd written in the other test folders
namespace AutoScale.Tests.CommonLayer
{
    /// <summary>
    /// Common.Mtd as the layers use it: the word bank behind GetWordByCode, the checks of the API
    /// messages, the DES of the connection string and the log clearing at start.
    /// </summary>
    [Collection("Common.Mtd")]
    public class MtdTests
    {
        [Fact]
        public void GetWordByCodeReadsTheMultiLanguageWordBankInTheCurrentLanguage()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // These statics are shared by all of Common.Mtd and are restored in finally.
            string path = Mtd.filePathWordBank, language = Mtd.Language;
            try
            {
                // the word bank as the MultiLanguage tool writes it
                var words = new DataTable();
                foreach (var c in new[] { "FormName", "CtrlType", "CtrlName", "Language", "Text", "Tip" }) words.Columns.Add(c);
                words.Rows.Add("Msg", "", "A0008", "zh-CN", "{0}已存在", "");
                words.Rows.Add("Msg", "", "A0008", "en-US", "{0} already exists", "");
                words.Rows.Add("Word", "", "W0001", "en-US", "Formula", "");
                Mtd.filePathWordBank = Path.Combine(dir, "WordBank.xml");
                new D_WordBank_XML()._WriteDtToXmlMultiWordBank(Mtd.filePathWordBank, words);
                // Clearing the cached table makes the next lookup load the file just written.
                Mtd.dtMultiLanguageWordBank = null;

                Mtd.Language = "en-US";
                // In en-US, A0008 is "{0} already exists" and W0001 is "Formula".
                Assert.Equal("Formula already exists", string.Format(Mtd.GetWordByCode("A0008"), Mtd.GetWordByCode("W0001")));
                Mtd.Language = "zh-CN";
                Assert.Equal("{0}已存在", Mtd.GetWordByCode("A0008"));
                // a word the bank lacks in this language shows its code
                Assert.Equal("W0001", Mtd.GetWordByCode("W0001"));
                // The loaded table names columns 2–4 WordCode, LanguageCode and LanguageText, not
                // the names they were written with.
                Assert.Equal(new[] { "WordCode", "LanguageCode", "LanguageText" },
                    new[] { Mtd.dtMultiLanguageWordBank.Columns[2].ColumnName, Mtd.dtMultiLanguageWordBank.Columns[3].ColumnName, Mtd.dtMultiLanguageWordBank.Columns[4].ColumnName });

                // a missing file leaves the table unloaded, so callers show the untranslated texts
                DataTable dt = null;
                Mtd.ReadXmlToDtMultiWordBank(Path.Combine(dir, "none.xml"), ref dt);
                Assert.Null(dt);
            }
            finally
            {
                Mtd.filePathWordBank = path;
                Mtd.Language = language;
                Mtd.dtMultiLanguageWordBank = null;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void MessageChecksAcceptOnlyWellFormedValues()
        {
            var mtd = new Mtd();
            // Letters, digits, hyphen, underscore and dot pass. An apostrophe, a space or an empty
            // string fails.
            Assert.True(mtd.isRegularWords("WO-2024_01.A"));
            Assert.False(mtd.isRegularWords("WO'1"));
            Assert.False(mtd.isRegularWords("WO 1"));
            Assert.False(mtd.isRegularWords(""));
            Assert.True(mtd.isFloat("-1.5"));
            Assert.False(mtd.isFloat(""));
            Assert.True(mtd.isPosNum("3"));
            // Zero is not positive.
            Assert.False(mtd.isPosNum("0"));
            Assert.False(mtd.isPosNum("-2"));
            Assert.True(mtd.IsDate("2024-02-29"));
            // 2024 is a leap year and 2023 is not.
            Assert.False(mtd.IsDate("2023-02-29"));
            // the order state pattern of B_SearchParamsMsg
            string pattern = @"(^[1,2,3]$)|(^[1,2,3],[1,2,3]$)|(^[1,2,3],[1,2,3],[1,2,3]$)";
            Assert.True(mtd.RegexValidate(pattern, "1,3"));
            // A space after the comma fails the pattern.
            Assert.False(mtd.RegexValidate(pattern, "1, 3"));
            // Null gives false rather than throwing.
            Assert.False(mtd.RegexValidate(pattern, null));
            // 0xA1B2C is padded to 8 digits.
            Assert.Equal("000A1B2C", mtd.longToHexString(0xA1B2C, 8));
        }

        [Fact]
        public void ProcessDataDatabasesAreNamedByYear()
        {
            // The current database takes the year of the date, and the previous one the year
            // before.
            var end = new DateTime(2024, 1, 5);
            Assert.Equal(Mtd.ProcessDbPrefix + "2024", Mtd.getDbName(end));
            Assert.Equal(Mtd.ProcessDbPrefix + "2023", Mtd.getPreDbName(end));
        }

        [Fact]
        public void ConnectionStringRoundTripsThroughDes()
        {
            const string key = "DECRYPTION_KEY_PLACEHOLDER";
            string plain = "Data Source={0};Initial Catalog=AMMWS;User ID=sa;Password=p@ss;Connect Timeout={1}";
            string secret = Mtd.Encrypt(key, plain);
            Assert.NotEqual(plain, secret);
            Assert.Equal(plain, Mtd.Decrypt(key, secret));
            // only the first 8 characters of the key count
            Assert.Equal(plain, Mtd.Decrypt("DECRYPTI", secret));
            // A different first 8 characters does not give the plain text back.
            Assert.NotEqual(plain, Mtd.Decrypt("OTHERKEY", secret));
            // Input that is not Base64 gives an empty string instead of an exception.
            Assert.Equal("", Mtd.Decrypt(key, "not base64!"));
        }

        [Fact]
        public void ClearLogsDeletesOnlyLogsOlderThanTheKeptDays()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string logPath = Log.LogPath;
            try
            {
                Log.LogPath = dir;
                Directory.CreateDirectory(Path.Combine(dir, "Error"));
                // keep.dat is as old as the deleted log but is not a .txt file in a log type
                // folder, and it stays. today.txt keeps its current write time.
                string old = Path.Combine(dir, "Error", "2020-01-01.txt"), recent = Path.Combine(dir, "Error", "today.txt"), other = Path.Combine(dir, "keep.dat");
                File.WriteAllText(old, "x");
                File.WriteAllText(recent, "x");
                File.WriteAllText(other, "x");
                // One day past LogKeepDays.
                File.SetLastWriteTime(old, DateTime.Now.AddDays(-Mtd.LogKeepDays - 1));
                File.SetLastWriteTime(other, DateTime.Now.AddDays(-Mtd.LogKeepDays - 1));

                new Mtd().ClearLogs();

                Assert.False(File.Exists(old));
                Assert.True(File.Exists(recent));
                Assert.True(File.Exists(other));
            }
            finally
            {
                Log.LogPath = logPath;
                Directory.Delete(dir, true);
            }
        }
    }
}
