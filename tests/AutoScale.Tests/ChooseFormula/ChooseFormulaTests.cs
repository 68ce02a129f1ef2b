using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AutoScale.Forms;
using AutoScale.Model;
using AutoScale.Tests.Forms;
using DataBackupRestore;
using Xunit;

namespace AutoScale.Tests.ChooseFormula
{
    /// <summary>
    /// The two dialogs of M0804_1 that open over the database: the formula chosen by hand for the PLC, and the
    /// data backup/restore of its menu; under Mono and Xvfb against the SQL peer.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class ChooseFormulaTests : PeerDatabaseTest
    {
        /// <summary>
        /// Every form here needs the display, so it is ensured before any test creates one.
        /// </summary>
        public ChooseFormulaTests()
        {
            Display.Ensure();
        }



        [Fact]
        public void TheChosenEntryOfTheChosenFormulaIsHandedOnWithItsBucket()
        {
            // The entry columns the form reads from t_MFG_Formula's steps.
            const string entries = "id,MFormulaGUID,StepNo,MaterialNo,PartName,MaterialWeight,IsManualMaterial,Speed1,ParamID,Speed2,Speed3,Inching,DropDiff,Tolerance";
            // The peer answers by SQL text: the formula list, the bucket list and the two entries
            // of G2. Any other GUID gets an empty entry table, and every other query gets null.
            peer.Answer = sql => sql.Contains("from t_MFG_Formula where ValidFlag=1") ? Table("GUID,FormulaCode,FormulaName,GroupNo", new object[] { "G1", "F1", "", "" }, new object[] { "G2", "F2", "", "" })
                : sql.Contains("t1.BucketStation") ? Table("BucketNo,BucketStation,BucketDoor,PartNo,PartName", new object[] { "B02", "", "", "M2", "" }, new object[] { "B07", "", "", "M7", "" })
                : sql.Contains("@GUID=G2") ? Table(entries, new object[] { "1", "G2", "1", "M2", "", "2.5", "0", "0.4", "2", "0.5", "0.6", "0.04", "0.05", "0.06" },
                    new object[] { "2", "G2", "2", "M7", "", "7.5", "0", "0.7", "3", "0.8", "0.9", "0.07", "0.08", "0.09" })
                : sql.Contains("@GUID=") ? Table(entries) : null;
            List<FormulaParameterModel> chosen = new List<FormulaParameterModel>();
            using (frm_ManualChooseFormula frm = new frm_ManualChooseFormula())
            {
                frm.FormulaChoosed += m => chosen.Add(m);
                Assert.Empty(Dialogs.Catch(frm.Show));
                // Index 1 is F2, whose entries belong to G2.
                Field<ComboBox>(frm, "cboFormula").SelectedIndex = 1;
                DataGridView dgv = Field<DataGridView>(frm, "dgvFormula");
                // Row 1 is step 2, material M7.
                dgv.CurrentCell = dgv.Rows[1].Cells["MaterialNo"];
                Assert.Empty(Click(frm, "btnOK_Click"));
                FormulaParameterModel m = chosen.Single();
                // ParamID 3 comes from the entry. B07 is the bucket whose PartNo is M7. The
                // weights and speeds arrive as decimals.
                Assert.Equal(new object[] { 3, "F2", "B07", "M7", 7.5m, 0.7m, 0.8m, 0.9m, 0.07m, 0.08m, 0.09m },
                    new object[] { m.ParamID, m.FormulaCode, m.BucketNo, m.MaterialNo, m.MaterialWeight, m.Speed1, m.Speed2, m.Speed3, m.Inching, m.DropDiff, m.Tolerance });
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
        }

        [Fact]
        public void TheTickedDatabasesAreBackedUpIntoTheChosenFolder()
        {
            peer.Answer = sql => sql.Contains("From master.dbo.sysdatabases") ? Table("DBName", new object[] { "A" }, new object[] { "B" }) : null;
            using (PCDataBackRestore frm = new PCDataBackRestore("zh-CN"))
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                // A path alone is not enough: at least one database must also be ticked.
                Field<TextBox>(frm, "txtBackupPath").Text = "D:\\Bak";
                // nothing ticked: nothing is backed up
                Assert.Equal(new[] { "请选择数据库和路径" }, Click(frm, "btnBackup_Click"));
                Assert.DoesNotContain(peer.Requests, r => r.Contains("BACKUP"));

                // Row 1 is database B.
                Field<DataGridView>(frm, "dgvDataBase").Rows[1].Cells["colCheck"].Value = true;
                Assert.Equal(new[] { "备份成功" }, Click(frm, "btnBackup_Click"));
                string backup = peer.Requests.Single(r => r.Contains("BACKUP"));
                // The file name is the database, an underscore, the date as yyMMdd and another
                // underscore; the rest is not checked. The separator is the platform's own.
                Assert.Contains("BACKUP DATABASE [B] TO DISK = 'D:\\Bak" + Path.DirectorySeparatorChar + "B_" + DateTime.Now.ToString("yyMMdd") + "_", backup);
            }
        }

        [Fact]
        public void TheCurrentDatabaseIsRestoredFromTheChosenFile()
        {
            peer.Answer = sql => sql.Contains("From master.dbo.sysdatabases") ? Table("DBName", new object[] { "A" }, new object[] { "B" }) : null;
            using (PCDataBackRestore frm = new PCDataBackRestore("zh-CN"))
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                DataGridView dgv = Field<DataGridView>(frm, "dgvDataBase");
                // The current row chooses the database to restore: B.
                dgv.CurrentCell = dgv.Rows[1].Cells["DBName"];
                Field<TextBox>(frm, "txtRestoreFile").Text = "D:\\Bak\\B_1.BAK";
                Field<TextBox>(frm, "txtRestorePath").Text = "D:\\Data\\";
                Assert.Equal(new[] { "还原成功" }, Click(frm, "btnRestore_Click"));
                string restore = peer.Requests.Single(r => r.Contains("restore database"));
                // The two spaces match the statement exactly as it is sent.
                Assert.Contains("restore database  [B] From disk = 'D:\\Bak\\B_1.BAK'", restore);
                // The log file goes to the restore path as name_log.ldf.
                Assert.Contains("MOVE 'B_log' TO 'D:\\Data\\B_log.ldf'", restore);
            }
        }
    }
}
