using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AutoScale.Forms;
using AutoScale.Tests.Forms;
using Xunit;

namespace AutoScale.Tests.Formula
{
    /// <summary>
    /// The formula and formula-group forms of M0804_1's menu under Mono and Xvfb, through B_Formula and the Forms
    /// D_Formula to a SQL peer on 127.0.0.1 that the program's settings point at.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class FormulaFormsTests : PeerDatabaseTest
    {
        public FormulaFormsTests()
        {
            Display.Ensure();
            global::Common.Mtd.BU_Code = "A1";
            global::Common.Mtd.MachineID = "1";
            global::Common.Mtd.AllowDeleteFormula = false;
        }

        /// <summary>
        /// Reset so a test that allows deletion does not carry the setting into the next test.
        /// </summary>
        public override void Dispose()
        {
            global::Common.Mtd.AllowDeleteFormula = false;
            base.Dispose();
        }



        /// <summary>
        /// Every request containing the text, in the order sent.
        /// </summary>
        private string[] Sent(string text)
        {
            return peer.Requests.Where(r => r.Contains(text)).ToArray();
        }

        /// <summary>
        /// Fragments the answers use to recognise a query.
        /// </summary>
        private const string Formulas = "from t_MFG_Formula where 1=1";
        private const string Entries = "from t_MFG_FormulaEntry t1 join t_MFG_Formula t2";

        /// <summary>The peer's formulas F1 (g1, two entries) and F2 (g2), the tank T01 of M1 and the manual material M9.</summary>
        private Func<string, DataTable> FormulaData(Func<string, DataTable> more)
        {
            // more is asked first, so a test's answer wins. Entries exist only for g1, which is
            // the first row and so fills the entry grid at load.
            return sql => more(sql) ?? (sql.Contains(Formulas)
                ? Table("id,GUID,FormulaCode,FormulaName,FormulaVersion,GroupNo,MaterialTotalWeight,ReviewState,CreateTime,UpdateTime",
                    new object[] { "1", "g1", "F1", "Base", null, "1", "3", "1", "", "" }, new object[] { "2", "g2", "F2", "Top", null, null, "0", "0", "", "" })
                : sql.Contains(Entries) && sql.Contains("@GUID=g1")
                ? Table("id,MFormulaGUID,StepNo,MaterialNo,PartName,MaterialWeight,IsManualMaterial,Speed1,ParamID,Speed2,Speed3,Inching,DropDiff,Tolerance",
                    new object[] { "11", "g1", "1", "M1", "Salt", "2", "0", "0.5", "21", "0.3", "0.1", "0.005", "0.015", "0.02" },
                    new object[] { "12", "g1", "2", "M2", "Sugar", "1", "0", null, null, null, null, null, null, null })
                : sql.Contains("select BucketNo,PartNo from t_BAS_Buckets") ? Table("BucketNo,PartNo", new object[] { "T01", "M1" })
                : sql.Contains("PartName MaterialName") ? Table("MaterialNo,MaterialName", new object[] { "M9", "Pigment" })
                : sql.Contains("from t_SYS_FormulaGroup where 1=1") ? Table("GroupNo", new object[] { "1" }, new object[] { "2" })
                : null);
        }

        [Fact]
        public void GroupFormOffersTheNextNumberAndAddsAGroupOnce()
        {
            string existing = "1";
            // The lambda reads existing at each query, so changing it below changes the count
            // check's answer.
            peer.Answer = sql => sql.Contains("from t_SYS_FormulaGroup where 1=1") ? Table("GroupNo", new object[] { "1" }, new object[] { "2" })
                : sql.Contains("ISNULL(MAX(CAST(GroupNo as int)),0)+1") ? Table("n", new object[] { "3" })
                : sql.Contains("select COUNT(GroupNo) from t_SYS_FormulaGroup") ? Table("n", new object[] { existing }) : null;
            using (frm_FormulaGroup frm = new frm_FormulaGroup())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                Assert.Equal(2, Field<DataGridView>(frm, "dgvGroup").Rows.Count);
                Assert.Equal("3", Field<TextBox>(frm, "txtGroupNo").Text);

                // A count of 1 for group 3 means it exists, so nothing is inserted.
                Assert.Equal(new[] { "配方组已存在: 3" }, Click(frm, "btnAdd_Click"));
                Assert.Empty(Sent("insert into t_SYS_FormulaGroup"));

                existing = "0";
                Assert.Empty(Click(frm, "btnAdd_Click"));
                Assert.Equal("insert into t_SYS_FormulaGroup(Corp,MachineID,GroupNo) values(@Corp,@MachineID,@GroupNo) | @Corp=A1, @MachineID=1, @GroupNo=3",
                    Assert.Single(Sent("insert into t_SYS_FormulaGroup")));
            }
        }

        [Fact]
        public void AGroupThatAFormulaBelongsToIsNotDeleted()
        {
            string used = "1";
            peer.Answer = sql => sql.Contains("from t_SYS_FormulaGroup where 1=1") ? Table("GroupNo", new object[] { "7" })
                : sql.Contains("from t_MFG_Formula where GroupNo=@GroupNo") ? Table("n", new object[] { used }) : null;
            using (frm_FormulaGroup frm = new frm_FormulaGroup())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                // Group 7 is the only row, so it is the one chosen.
                Assert.Equal(new[] { "配方组已被配方使用，不能删除: 7" }, Click(frm, "btnDelete_Click"));
                Assert.Empty(Sent("delete from t_SYS_FormulaGroup"));

                used = "0";
                Assert.Empty(Click(frm, "btnDelete_Click"));
                Assert.EndsWith("@GroupNo=7", Assert.Single(Sent("delete from t_SYS_FormulaGroup where GroupNo=@GroupNo")));
            }
        }

        [Fact]
        public void FormulaFormShowsTheEntriesAndSavesOnlyTheEditedOnes()
        {
            peer.Answer = FormulaData(sql => null);
            using (frm_Formula frm = new frm_Formula())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                Assert.Equal(2, Field<DataGridView>(frm, "dgvFormula").Rows.Count);
                DataGridView dgv = Field<DataGridView>(frm, "dgvEntry");
                Assert.Equal(new[] { "M1", "M2" }, dgv.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["MaterialNo"].Value.ToString()).ToArray());
                Assert.True(dgv.Columns["MaterialNo"].ReadOnly);
                Assert.False(dgv.Columns["Speed2"].ReadOnly);
                Assert.False(dgv.Columns["ParamID"].Visible);

                // nothing edited: nothing is written
                int n = peer.Requests.Length;
                // Unedited rows are not written, so this save sends nothing.
                Assert.Empty(Click(frm, "btnSaveEntry_Click"));
                Assert.Equal(n, peer.Requests.Length);

                // Row 1 is M2, id 12, which has no parameters yet.
                dgv.Rows[1].Cells["MaterialWeight"].Value = "2.5";
                dgv.Rows[1].Cells["Speed2"].Value = "0.25";
                Assert.Empty(Click(frm, "btnSaveEntry_Click"));
                string save = Assert.Single(Sent("update t_MFG_FormulaEntry set MaterialWeight=@MaterialWeight0"));
                // Row 0 was not edited and is left out. The suffix is the row's position among the
                // saved rows, not its grid row: the first is 0, so Speed1 becomes @Speed10.
                Assert.DoesNotContain("@id1", save);
                // Empty cells are sent as empty values.
                Assert.Contains("@GUID=g1, @FormulaCode=F1, @FormulaVersion=, @id0=12, @MaterialNo0=M2, @MaterialWeight0=2.5, @Speed10=, @Speed20=0.25, @Speed30=,", save);
                // Parameters are updated, or inserted when the entry had none.
                Assert.Contains("if @@ROWCOUNT=0 insert into t_MFG_FormulaParameter", save);
                // A save puts the formula back to unreviewed.
                Assert.Contains("ReviewState=0", save);

                // the edited formula is verified again
                Assert.Empty(Click(frm, "btnVerify_Click"));
                Assert.EndsWith("@GUID=g1", Assert.Single(Sent("update t_MFG_Formula set ReviewState=1")));
            }
        }

        [Fact]
        public void ADeletedEntryTakesItsParametersAlong()
        {
            peer.Answer = FormulaData(sql => null);
            using (frm_Formula frm = new frm_Formula())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                DataGridView dgv = Field<DataGridView>(frm, "dgvEntry");
                // Row 1 is M2, id 12.
                dgv.CurrentCell = dgv.Rows[1].Cells["MaterialNo"];
                Assert.Empty(Click(frm, "btnDelEntry_Click"));
                string delete = Assert.Single(Sent("delete from t_MFG_FormulaEntry where id=@id"));
                Assert.Contains("delete t1 from t_MFG_FormulaParameter t1", delete);
                // The entry and its parameters go in one statement, which takes the formula's GUID
                // as well as the entry id.
                Assert.EndsWith("@id=12, @GUID=g1", delete);
            }
        }

        [Fact]
        public void ANewFormulaNeedsAFreeCodeAndTakesTheChosenGroup()
        {
            string existing = "1";
            peer.Answer = FormulaData(sql => sql.Contains("select COUNT(id) from t_MFG_Formula where FormulaCode=@FormulaCode") ? Table("n", new object[] { existing }) : null);
            using (frm_Formula frm = new frm_Formula())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                Field<TextBox>(frm, "txtFormulaCode").Text = "F3";
                Field<TextBox>(frm, "txtFormulaName").Text = "New";
                // The group list starts with an empty choice, so index 2 is group 2.
                Field<ComboBox>(frm, "cboGroup").SelectedIndex = 2;
                // A count of 1 for F3 refuses the code, so nothing is inserted.
                Assert.Equal(new[] { "配方已存在: F3" }, Click(frm, "btnAdd_Click"));
                Assert.Empty(Sent("insert into t_MFG_Formula("));

                existing = "0";
                Assert.Empty(Click(frm, "btnAdd_Click"));
                string insert = Assert.Single(Sent("insert into t_MFG_Formula("));
                Assert.Contains("@FormulaCode=F3, @FormulaName=New, @FormulaVersion=, @GroupNo=2", insert);

                // the copy of the chosen formula under the typed code
                existing = "0";
                // The copy is of the selected formula, F1 (g1), under the code F4.
                Field<TextBox>(frm, "txtFormulaCode").Text = "F4";
                Assert.Empty(Click(frm, "btnCopy_Click"));
                Assert.Contains("@GUID=g1, @NewGUID=", Assert.Single(Sent("select @NewGUID,StepNo")));
            }
        }

        [Fact]
        public void AFormulaInUseIsDeletedOnlyWhenTheSettingAllowsIt()
        {
            // Two work orders use g1, so F1 counts as in use.
            peer.Answer = FormulaData(sql => sql.Contains("from t_MFG_WorkOrder where FormulaGUID=@GUID") ? Table("n", new object[] { "2" }) : null);
            using (frm_Formula frm = new frm_Formula())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                Assert.Equal(new[] { "配方已被工单使用，不能删除: F1" }, Click(frm, "btnDelete_Click"));
                Assert.Empty(Sent("delete from t_MFG_Formula where"));

                // With the setting on, the use check no longer blocks the delete.
                global::Common.Mtd.AllowDeleteFormula = true;
                Assert.Empty(Click(frm, "btnDelete_Click"));
                string delete = Assert.Single(Sent("delete from t_MFG_Formula where [GUID]=@GUID"));
                Assert.Contains("delete from t_MFG_FormulaEntry where MFormulaGUID=@GUID", delete);
                Assert.EndsWith("@GUID=g1", delete);
            }
        }

        [Fact]
        public void ATankMaterialIsAddedOnlyWhileTheFormulaHasATankForIt()
        {
            // The count of the formula's non-manual entries. There is one tank, T01, which holds
            // M1.
            string entries = "1";
            // The same-material check answers 0 here, so only the tank count decides.
            peer.Answer = FormulaData(sql => sql.Contains("and MaterialNo=@MaterialNo") ? Table("n", new object[] { "0" })
                : sql.Contains("ISNULL(IsManualMaterial,0)=0") ? Table("n", new object[] { entries }) : null);
            using (frm_Formula frm = new frm_Formula())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                ComboBox cbo = Field<ComboBox>(frm, "cboMaterial");
                // M1 from the tank, then the manual M9.
                Assert.Equal(2, cbo.Items.Count);
                Field<NumericUpDown>(frm, "numWeight").Value = 1.5m;

                // one tank, one tank material already
                Assert.Equal(new[] { "原料数已达料罐数" }, Click(frm, "btnAddEntry_Click"));
                // One tank material against one tank is refused, so nothing is inserted.
                Assert.Empty(Sent("insert into t_MFG_FormulaEntry"));

                // a manual material needs no tank
                cbo.SelectedIndex = 1;
                // Index 1 is M9.
                Assert.Empty(Click(frm, "btnAddEntry_Click"));
                Assert.Contains("@GUID=g1, @MaterialNo=M9, @MaterialWeight=1.5, @Speed1=, @IsManualMaterial=1", Assert.Single(Sent("insert into t_MFG_FormulaEntry")));

                // With no tank material yet, M1 fits the one tank.
                entries = "0";
                cbo.SelectedIndex = 0;
                Assert.Empty(Click(frm, "btnAddEntry_Click"));
                // Last, because the manual insert was sent before.
                Assert.Contains("@MaterialNo=M1, @MaterialWeight=1.5, @Speed1=, @IsManualMaterial=0", Sent("insert into t_MFG_FormulaEntry").Last());
            }
        }

        [Fact]
        public void TheChosenGroupIsSetOnTheChosenFormula()
        {
            peer.Answer = FormulaData(sql => null);
            using (frm_Formula frm = new frm_Formula())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                DataGridView dgv = Field<DataGridView>(frm, "dgvFormula");
                // Row 1 is F2, g2.
                dgv.CurrentCell = dgv.Rows[1].Cells["FormulaCode"];
                // Index 1 is group 1, after the empty choice at 0.
                Field<ComboBox>(frm, "cboGroup").SelectedIndex = 1;
                Assert.Empty(Click(frm, "btnGroup_Click"));
                Assert.EndsWith("@GroupNo=1, @GUID=g2", Assert.Single(Sent("update t_MFG_Formula set GroupNo=@GroupNo")));

                // the empty choice takes the formula out of its group
                Field<ComboBox>(frm, "cboGroup").SelectedIndex = 0;
                Assert.Empty(Click(frm, "btnGroup_Click"));
                // The empty choice sends an empty GroupNo.
                Assert.EndsWith("@GroupNo=, @GUID=g2", Sent("update t_MFG_Formula set GroupNo=@GroupNo").Last());
            }
        }
    }
}
