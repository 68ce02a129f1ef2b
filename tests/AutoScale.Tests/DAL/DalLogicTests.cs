using System.Data;
using AutoScale.DAL;
using AutoScale.DAL.Forms;
using Xunit;

namespace AutoScale.Tests.DAL
{
    /// <summary>
    /// DAL logic that runs before or after the database call: the XML word bank lookups of the alarm
    /// list, and the machine and bucket ids that resetting the factory configuration writes.
    /// </summary>
    [Collection("Common.Mtd")]
    public class DalLogicTests
    {
        [Fact]
        public void WordBankLooksUpTextsOfTheCurrentLanguageOnly()
        {
            // Both statics are shared and are restored in finally.
            DataTable before = global::Common.Mtd.dtMultiLanguageWordBank;
            string language = global::Common.Mtd.Language;
            try
            {
                DataTable words = new DataTable();
                words.Columns.Add("WordCode");
                words.Columns.Add("LanguageCode");
                words.Columns.Add("LanguageText");
                words.Rows.Add("A0011", "zh-CN", "条码不存在");
                words.Rows.Add("A0011", "en-US", "Unknown barcode");
                words.Rows.Add("A0012", "en-US", "Barcode used");
                global::Common.Mtd.dtMultiLanguageWordBank = words;
                // The trailing space still matches en-US rows, so the language is compared
                // trimmed.
                global::Common.Mtd.Language = "en-US ";

                D_WordBank_XML wordBank = new D_WordBank_XML();
                Assert.Equal("A0012", wordBank.GetWordCodeByLanguageText("Barcode used"));
                Assert.Equal("Unknown barcode", wordBank.GetLanguageTextByWordCode("A0011"));
                // The zh-CN text is not found while en-US is current, and the result is empty.
                Assert.Equal(string.Empty, wordBank.GetWordCodeByLanguageText("条码不存在"));
                // An unknown code gives an empty string, not the code itself.
                Assert.Equal(string.Empty, wordBank.GetLanguageTextByWordCode("A0099"));
            }
            finally
            {
                global::Common.Mtd.dtMultiLanguageWordBank = before;
                global::Common.Mtd.Language = language;
            }
        }

        [Fact]
        public void FactoryRowsTakeThisMachineAndCorp()
        {
            string corp = global::Common.Mtd.BU_Code, machine = global::Common.Mtd.MachineID;
            try
            {
                global::Common.Mtd.BU_Code = "B7";
                global::Common.Mtd.MachineID = "12";
                DataTable dt = new DataTable();
                dt.Columns.Add("Corp");
                dt.Columns.Add("MachineID");
                dt.Columns.Add("MachineCode");
                dt.Rows.Add("A1", "1", "1");

                // Corp and MachineID take BU_Code and MachineID. MachineCode is kept unless the
                // second argument is true.
                new D_SystemConfig().UptMachineID(dt);
                Assert.Equal(new object[] { "B7", "12", "1" }, dt.Rows[0].ItemArray);

                new D_SystemConfig().UptMachineID(dt, true);
                Assert.Equal("12", dt.Rows[0]["MachineCode"]);
            }
            finally
            {
                global::Common.Mtd.BU_Code = corp;
                global::Common.Mtd.MachineID = machine;
            }
        }

        [Fact]
        public void ChannelsPointAtTheBucketOfTheirNumber()
        {
            DataTable buckets = new DataTable();
            buckets.Columns.Add("id", typeof(int));
            buckets.Columns.Add("BucketNo");
            buckets.Rows.Add(31, "01");
            buckets.Rows.Add(32, "02");
            DataTable channels = new DataTable();
            channels.Columns.Add("ChannelNo");
            channels.Columns.Add("BucketID", typeof(int));
            channels.Rows.Add("02", 0);
            channels.Rows.Add("01", 0);

            // Channels are matched to buckets by ChannelNo = BucketNo, whatever the row order:
            // "02" gets 32.
            new D_SystemConfig().UptBucketID(channels, buckets);

            Assert.Equal(32, channels.Rows[0]["BucketID"]);
            Assert.Equal(31, channels.Rows[1]["BucketID"]);
        }
    }
}
