using System.Data;
using System.IO;
using MultiLanguage.DAL;
using Xunit;

namespace AutoScale.Tests.Foundation
{
    public class MultiLanguageTests
    {
        [Fact]
        public void WritesAndReadsWordBankAndMapping()
        {
            // A random directory keeps runs apart. It is deleted with its contents in finally.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                var dx = new D_WordBank_XML();
                var words = new DataTable();
                foreach (var c in new[] { "FormName", "CtrlType", "CtrlName", "Language", "Text", "Tip" }) words.Columns.Add(c);
                words.Rows.Add("frmMain", "Button", "btnStart", "en-US", "Start", "Start weighing");
                // The zh-TW text and the empty Tip show that non-ASCII and empty values survive
                // the round trip.
                words.Rows.Add("frmLogin", "Label", "lblUser", "zh-TW", "使用者", "");
                dx._WriteDtToXmlMultiWordBank(Path.Combine(dir, "WordBank.xml"), words);
                var readWords = new DataTable();
                dx._ReadXmlToDtMultiWordBank(Path.Combine(dir, "WordBank.xml"), ref readWords);
                Assert.Equal(2, readWords.Rows.Count);
                // Comparing ItemArray checks that both column order and values come back
                // unchanged.
                Assert.Equal(words.Rows[0].ItemArray, readWords.Rows[0].ItemArray);
                Assert.Equal(words.Rows[1].ItemArray, readWords.Rows[1].ItemArray);

                var map = new DataTable();
                foreach (var c in new[] { "CtrlName", "OldText", "NewText" }) map.Columns.Add(c);
                // Both rows share one CtrlName, so the mapping must keep duplicates rather than
                // key on the control.
                map.Rows.Add("btnStart", "開始", "Start");
                map.Rows.Add("btnStart", "停止", "Stop");
                dx._WriteDtToXmlMultiMapping(Path.Combine(dir, "Mapping.xml"), map);
                var readMap = new DataTable();
                dx._ReadXmlToDtMultiMapping(Path.Combine(dir, "Mapping.xml"), ref readMap);
                Assert.Equal(2, readMap.Rows.Count);
                Assert.Equal(map.Rows[1].ItemArray, readMap.Rows[1].ItemArray);
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
