using System.Data;
using AutoScale.Model;
using AutoScale.Tests.Forms;
using Xunit;

namespace AutoScale.Tests.DAL
{
    /// <summary>
    /// The alarm log search of the MWS interface, its alarm rows answered by the SQL peer on 127.0.0.1.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class AlarmTests : PeerDatabaseTest
    {
        [Fact]
        public void AlarmWithNoTextInThisLanguageNorGroupTextKeepsItsOwnMessage()
        {
            // E01 has text only in ja-JP.
            DataTable words = Table("WordCode,LanguageCode,LanguageText", new object[] { "E01", "ja-JP", "Motor" });
            global::Common.Mtd.dtMultiLanguageWordBank_MWS = words;
            // The alarm has no group text.
            peer.Answer = sql => sql.Contains("t_SYS_AlarmLog") ? Table("AlarmGroup,AlarmGroupText,AlarmCode,AlarmMsg,AlarmTime,WorkOrderNo,Batch",
                new object[] { "G1", null, "C1", "E01", "2024-03-01 10:00:00", "WO7", null }) : null;

            DataTable dt = new AutoScale.DAL.MWS.D_Alarm().GetAlarmLog(new AlarmLogSearchModel { AlarmTimeFrom = "2024-03-01", AlarmTimeTo = "2024-03-02" });

            // With no text in the current language and no group text, the stored message E01 is
            // shown as it is.
            Assert.Equal("E01", ((DataRow)Assert.Single(dt.Rows))["AlarmMsg"]);
        }
    }
}
