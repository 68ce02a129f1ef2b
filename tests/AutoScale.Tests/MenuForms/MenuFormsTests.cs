using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AutoScale.Forms;
using AutoScale.Model;
using AutoScale.Tests.Forms;
using Common;
using UserAuthority.Model;
using Xunit;
using WordBank = MultiLanguage.Common.Mtd;

namespace AutoScale.Tests.MenuForms
{
    /// <summary>
    /// The forms M0804_1's menu and the scale classes open, under Mono and Xvfb, their queries answered by a SQL
    /// peer on 127.0.0.1 that the program's settings point at.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class MenuFormsTests : PeerDatabaseTest
    {

        public MenuFormsTests()
        {
            // Every test shows real forms, so a display has to be up before the first one is
            // created.
            Display.Ensure();
        }





        /// <summary>
        /// Walks the whole control tree depth first, so grids nested inside panels or tabs are
        /// found in control order.
        /// </summary>
        private static IEnumerable<DataGridView> Grids(Control c)
        {
            foreach (Control child in c.Controls)
            {
                if (child is DataGridView)
                    yield return (DataGridView)child;
                foreach (DataGridView g in Grids(child))
                    yield return g;
            }
        }

        /// <summary>
        /// Columns with an empty DataPropertyName are left out, so only the columns bound to the
        /// query's fields are compared, in grid order.
        /// </summary>
        private static string[] Bound(DataGridView dgv)
        {
            return dgv.Columns.Cast<DataGridViewColumn>().Where(c => c.DataPropertyName != "").Select(c => c.Name).ToArray();
        }

        /// <summary>
        /// Each row gives the form's class name, a fragment that only that form's list query
        /// contains, and the columns the peer returns, in the order the grid must bind them.
        /// </summary>
        [Theory]
        [InlineData("frm_Rpt_ErrorLog", "from t_SYS_AlarmLog", "AlarmGroup,AlarmTime,AlarmCode,AlarmMsg,Notes")]
        [InlineData("frm_Rpt_BucketStockAdjust", "t_BAS_BucketStockAdjustment t1", "BucketNo,MaterialNo,MaterialName,OriginalQty,AdjustQty,op1,CreateTime")]
        [InlineData("frm_Rpt_ManualWeighingInquiry", "'ManualWeighed'", "MaterialNo,WeighingValue,WeighTime")]
        [InlineData("frm_Rpt_BucketStockInRecord", "from t_BAS_BucketStock t1", "BucketNo,MaterialNo,UnitBarcodeWeight,Barcode,CreateTime,ExpirationDate")]
        [InlineData("frm_Rpt_WeighingRecord", "EXEC p_GetWeighingRecord", "WorkOrderNo,FormulaCode,Batch,WeighTime,EPN,Total")]
        [InlineData("frm_Rpt_WorkOrderCostAnalysis", "exec p_GetWeighingRecordAndStock", "MaterialNo,A-01,Qty")]
        [InlineData("frm_WeighingBarcode", "w.BatchWeight*", "WorkOrderNo,Batch,BatchWeight,Barcode,MaterialNo,WeighingValue,MaterialBarcode,CreateTime")]
        [InlineData("frm_MFG_InterfaceLog", "FROM t_SYS_InterfaceLog", "ID,IFType,IFCode,IFParams,IFState,Notes,CreateTime")]
        [InlineData("frm_Rpt_BatchReport", "t2.FormDate WorkOrderDate", "WorkOrderNo,LineID,TargetBatchNum,FinishBatchNum,StartTime,FinishTime,WorkOrderDate,FormulaCode,FormulaName")]
        [InlineData("frm_WorkOrder", "FormDate=CONVERT", "id,WorkOrderNo,FormDate,ProductNo,FormulaGUID,OrderBatchNum,OrderWeight,TargetBatchNum,FinishBatchNum,FinishWeight,StartTime,FinishTime,OrderState,RejectsWeight,CreateTime,UpdateTime,SortID")]
        [InlineData("frm_FinishWorkOrder", "OrderState in ('0','1','2')", "id,WorkOrderNo,FormDate,ProductNo,OrderState")]
        [InlineData("frm_BucketStockAdjust", "t1.BucketGroup<>'MT'", "BucketNo,MaterialNo,MaterialName,Qty")]
        [InlineData("frm_MaterialAndBucket", "t_BAS_Parts order by PartNo", "id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag,EditTime")]
        [InlineData("frm_MaterialBarcode", "from t_BAS_MaterialBarcode t1", "id,Barcode,MaterialNo,PartName,UnitBarcodeWeight,ExpirationDate,BarcodeState,CreateTime")]
        [InlineData("frm_TankStorageAdd", "select BucketNo,PartNo from t_BAS_Buckets", "BucketNo,PartNo")]
        [InlineData("frm_FactoryConfig", "from t_BAS_IOConfig2 t1", "id,IOGroup,IOName,IOAddress,IOValue,UpdateTime,pid,Speed2,Speed3,Inching,DropDiff,Tolerance")]
        [InlineData("frm_SystemConfig", "from t_BAS_MachineParameter where", "pid,ChannelNo,Speed2,Speed3,Inching,DropDiff,Tolerance")]
        public void MenuFormShowsItsQueryInAGrid(string form, string query, string columns)
        {
            // The list query gets one row whose cells are the column names plus "1" (e.g.
            // "AlarmGroup1"); an "as IsExist" check gets "1"; any other query gets null.
            peer.Answer = sql => sql.Contains(query) ? Table(columns, columns.Split(',').Select(c => (object)(c + "1")).ToArray())
                : sql.Contains("as IsExist") ? Table("IsExist", new object[] { "1" }) : null;
            // Forms are looked up by name in the assembly that holds frm_WorkOrder, so the name
            // must match the class exactly.
            Type type = typeof(frm_WorkOrder).Assembly.GetType("AutoScale.Forms." + form);
            string first = columns.Split(',')[0];
            // The word bank is static and shared by every form, so it is saved here and put back
            // in finally for the tests that follow.
            DataTable before = WordBank.dtMultiLanguageWordBank;
            // A row whose CtrlName is the form's own name gives its title; the second row names
            // the first column's header.
            WordBank.dtMultiLanguageWordBank = Table("FormName,Language,CtrlName,Text",
                new object[] { form, "CHS", form, "Title of " + form }, new object[] { form, "CHS", first, "Header of " + first });
            try
            {
                using (Form frm = (Form)Activator.CreateInstance(type))
                {
                    Assert.Empty(Dialogs.Catch(frm.Show));
                    // Some forms run their query as they load and others only on search; which one
                    // happened decides whether Search is clicked.
                    bool boundOnLoad = peer.Requests.Any(r => r.Contains(query));
                    if (!boundOnLoad)
                        Assert.Empty(Click(frm, "btnSearch_Click"));
                    // Exactly one grid may have rows: the one filled from the peer's answer.
                    DataGridView dgv = Grids(frm).Single(g => g.Rows.Count > 0);
                    Assert.Equal(columns.Split(','), Bound(dgv));
                    Assert.Equal("Title of " + form, frm.Text);
                    // the word bank names the columns of the grids the form binds as it loads
                    if (boundOnLoad)
                        Assert.Equal("Header of " + first, dgv.Columns[first].HeaderText);
                }
            }
            finally
            {
                WordBank.dtMultiLanguageWordBank = before;
            }
        }

        [Fact]
        public void AlarmReportNamesThePeersAlarmGroupsFromTheShippedWordBank()
        {
            peer.Answer = sql => sql.Contains("WordGroup='AlarmGroup'")
                ? Table("AlarmGroup,GroupDescription,LanguageWordCode", new object[] { "E1", "PLC", "E1" }, new object[] { "E9", "Other", "E9" }) : null;
            using (frm_Rpt_ErrorLog frm = new frm_Rpt_ErrorLog())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                DataTable groups = (DataTable)Field<ComboBox>(frm, "cboAlarmGroup").DataSource;
                // E1 takes its text from the word bank the program ships, while E9 keeps the
                // description the peer sent.
                Assert.Equal(new[] { "设备报警", "Other" }, groups.AsEnumerable().Select(r => r["GroupDescription"].ToString()).ToArray());
            }
        }

        [Fact]
        public void StockAdjustmentSetsOnlyTheTypedBucketsAndTellsTheStation()
        {
            peer.Answer = sql => sql.Contains("t1.BucketGroup<>'MT'")
                ? Table("BucketNo,MaterialNo,MaterialName,Qty", new object[] { "A01", "M1", "Salt", "20" }, new object[] { "A02", "M2", "Sugar", "5" }) : null;
            // The operator's name is static and goes into the save as @op1, so it is fixed here.
            global::UserAuthority.Common.Mtd.UserName = "op";
            int told = 0;
            using (frm_BucketStockAdjust frm = new frm_BucketStockAdjust())
            {
                frm.doDelegCommon += strs => told++;
                Assert.Empty(Dialogs.Catch(frm.Show));
                DataGridView dgv = Field<DataGridView>(frm, "dgvStock");
                Assert.False(dgv.Columns["AdjustQty"].ReadOnly);
                Assert.True(dgv.Columns["Qty"].ReadOnly);

                // nothing typed: nothing is written
                int n = peer.Requests.Length;
                Assert.Empty(Click(frm, "btnSave_Click"));
                Assert.Equal(n, peer.Requests.Length);
                Assert.Equal(0, told);

                // Only the second grid row is typed, yet its parameters carry index 0
                // (@BucketNo0=A02), so the indexes count typed rows, not grid rows.
                dgv.Rows[1].Cells["AdjustQty"].Value = "12.5";
                Assert.Empty(Click(frm, "btnSave_Click"));
                string save = peer.Requests[n];
                Assert.Contains("update t_BAS_BucketStock set Validflag=0 where BucketNo=@BucketNo0", save);
                Assert.DoesNotContain("@BucketNo1", save);
                Assert.EndsWith("@BucketNo0=A02, @MaterialNo0=M2, @AdjustQty0=12.5, @op10=op", save);
                Assert.Equal(1, told);
            }
        }

        [Fact]
        public void ChannelParametersAreShownInGramsAndStoredInKilograms()
        {
            // The peer returns the weight already in grams; the other parameters are stored in
            // kilograms and shown in grams.
            peer.Answer = sql => sql.Contains("MaterialWeight*1000 MaterialWeight")
                ? Table("WorkOrderNo,ChannelNo,MaterialNo,MaterialWeight,Speed2,Speed3,Tolerance,DropDiff,Inching",
                    new object[] { "WO1", "NO.03", "M1", "2500", "300", "100", "20", "15", "5" })
                : sql.Contains("select t4.id") ? Table("id", new object[] { "77" }) : null;
            int finished = 0;
            using (frm_ModifyParameter frm = new frm_ModifyParameter("WO1", 3))
            {
                frm.FinishUpdate += () => finished++;
                Assert.Empty(Dialogs.Catch(frm.Show));
                Assert.Contains("'WO1'", peer.Requests.Single(r => r.Contains("MaterialWeight*1000")));
                DataGridView dgv = Field<DataGridView>(frm, "dgvParameter");
                Assert.True(dgv.Columns["MaterialWeight"].ReadOnly);
                dgv.Rows[0].Cells["Speed2"].Value = "250";
                Assert.Empty(Click(frm, "btnSave_Click"));
                string update = peer.Requests.Single(r => r.Contains("update t_MFG_WorkOrderFormula"));
                // Each gram value is divided by 1000 on save: 250 becomes 0.25, 100 becomes 0.1, 5
                // becomes 0.005, 15 becomes 0.015, and 20 becomes 0.02.
                Assert.Contains("set Speed2=0.25,Speed3=0.1,Inching=0.005,DropDiff=0.015,Tolerance=0.02", update);
                // Channel 3 matches "NO.03", because RIGHT('NO.03',2) is "03", which casts to 3.
                Assert.Contains("where WorkOrderNo='WO1' and CAST(RIGHT(ChannelNo,2) AS int)=3", update);
                // The parameter row is updated by the id that "select t4.id" returned.
                Assert.Contains("where id=77", peer.Requests.Single(r => r.Contains("update t_MFG_FormulaParameter")));
                Assert.Equal(1, finished);
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
        }

        [Fact]
        public void ChannelParametersAreSavedWhenTheFormulaHasNoParameterRow()
        {
            peer.Answer = sql => sql.Contains("MaterialWeight*1000 MaterialWeight")
                ? Table("WorkOrderNo,ChannelNo,MaterialNo,MaterialWeight,Speed2,Speed3,Tolerance,DropDiff,Inching",
                    new object[] { "WO1", "NO.03", "M1", "2500", "300", "100", "20", "15", "5" })
                : sql.Contains("select t4.id") ? Table("id", new object[] { DBNull.Value }) : null;
            using (frm_ModifyParameter frm = new frm_ModifyParameter("WO1", 3))
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                Assert.Empty(Click(frm, "btnSave_Click"));
                Assert.Contains(peer.Requests, r => r.Contains("update t_MFG_WorkOrderFormula"));
            }
        }

        [Fact]
        public void ScaleSettingsAreAskedShownAndSavedThroughTheScale()
        {
            // A single MachineParam page with handles 11 and 12. W1 has an en-US text, and W2 has
            // none, so its Name "Delay" is shown instead.
            List<SystemSettingGroup> groups = new List<SystemSettingGroup> { new SystemSettingGroup { Name = "MachineParam", LineNo = 1, ListItems = new List<SystemSettingItem> {
                new SystemSettingItem { ClientHandle = 11, Name = "Speed", WordCode = "W1" }, new SystemSettingItem { ClientHandle = 12, Name = "Delay", WordCode = "W2" } } } };
            List<AutoScale.Model.XML.WordCodeGroupModel> words = new List<AutoScale.Model.XML.WordCodeGroupModel> { new AutoScale.Model.XML.WordCodeGroupModel { WordGroup = "G",
                WordCodes = new List<AutoScale.Model.XML.WordCodeModel> { new AutoScale.Model.XML.WordCodeModel { WordCode = "W1", LanguageCode = "en-US", LanguageText = "Fast speed" },
                    new AutoScale.Model.XML.WordCodeModel { WordCode = "W1", LanguageCode = "zh-CN", LanguageText = "快速" } } } };
            List<SystemSettingTypeEnum> asked = new List<SystemSettingTypeEnum>();
            List<Dictionary<int, double>> saved = new List<Dictionary<int, double>>();
            int modified = 0;
            using (frm_SystemConfig frm = new frm_SystemConfig(groups, "en-US", words))
            {
                // Showing the form must ask the scale once for its page's values; the database is
                // never touched.
                frm.TagSelected += t => asked.Add(t);
                frm.SaveDoubleValue += (t, d) => { Assert.Equal(SystemSettingTypeEnum.MachineParam, t); saved.Add(d); };
                frm.ModifySystemConfig += () => modified++;
                Assert.Empty(Dialogs.Catch(frm.Show));
                Assert.Equal(SystemSettingTypeEnum.MachineParam, Assert.Single(asked));
                DataGridView dgv = Grids(frm).Single();
                Assert.Equal(new object[] { "Fast speed", "Delay" }, dgv.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value).ToArray());

                // the scale answers on its own thread; a handle the page lacks is ignored
                Thread t = new Thread(() => frm.RefreshDoubleValue(SystemSettingTypeEnum.MachineParam, new Dictionary<int, double> { { 12, 1.5 }, { 99, 7 } }));
                t.Start();
                t.Join();
                // A refresh for a different setting type is ignored, so handle 11 stays blank.
                frm.RefreshDoubleValue(SystemSettingTypeEnum.连线, new Dictionary<int, double> { { 11, 9 } });
                Application.DoEvents();
                // Handle 12 gets 1.5, handle 99 is dropped, and handle 11 keeps its empty value.
                Assert.Equal(new object[] { "", "1.5" }, dgv.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Value"].Value.ToString()).ToArray());

                // only values that read as numbers go back to the scale
                dgv.Rows[0].Cells["Value"].Value = "x";
                Assert.Empty(Click(frm, "btnSave_Click"));
                // Row 0 now holds "x", so only handle 12 is sent back.
                Assert.Equal(new Dictionary<int, double> { { 12, 1.5 } }, saved.Single());
                Assert.Equal(1, modified);
                Assert.Empty(peer.Requests);
            }
        }

        [Fact]
        public void OnlyAPausedOrStartedOrderIsEnded()
        {
            bool canEnd = false;
            // The COUNT answer decides whether the order may end: 0 refuses it with a message, and
            // 1 sets OrderState to 3.
            peer.Answer = sql => sql.Contains("OrderState in ('0','1','2')") ? Table("id,WorkOrderNo,OrderState", new object[] { "1", "WO7", "1" })
                : sql.Contains("select COUNT(id)") ? Table("n", new object[] { canEnd ? "1" : "0" }) : null;
            using (frm_FinishWorkOrder frm = new frm_FinishWorkOrder())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                Assert.Equal(new[] { "工单WO7不能结束" }, Click(frm, "btnFinish_Click"));
                Assert.DoesNotContain(peer.Requests, r => r.Contains("OrderState=3"));
                canEnd = true;
                Assert.Empty(Click(frm, "btnFinish_Click"));
                Assert.Contains(peer.Requests, r => r.Contains("Update t_MFG_WorkOrder set OrderState=3 where WorkOrderNo='WO7'"));
            }
        }

        [Fact]
        public void AStartedOrderIsNotDeleted()
        {
            // The order comes back in state "1", and deleting it must be refused before any DELETE
            // is sent.
            peer.Answer = sql => sql.Contains("FormDate=CONVERT") ? Table("id,WorkOrderNo,OrderState", new object[] { "1", "WO8", "1" })
                : sql.Contains("select COUNT(id)") ? Table("n", new object[] { "0" }) : null;
            using (frm_WorkOrder frm = new frm_WorkOrder())
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                Assert.Equal(new[] { "工单WO8已开始生产，不能删除" }, Click(frm, "btnDelete_Click"));
                Assert.DoesNotContain(peer.Requests, r => r.Contains("DELETE"));
            }
        }

        [Fact]
        public void MaterialEditingNeedsTheRightsTheMenuGives()
        {
            using (frm_MaterialAndBucket frm = new frm_MaterialAndBucket())
            {
                // Rights are set before Show so the load sees them. Only btnSave under
                // "methods.RawMaterial" is granted, so the other buttons stay disabled.
                frm.listAuthModel = new List<AuthModel> { new AuthModel { MenuNo = "methods.RawMaterial", AuthNo = "btnSave" } };
                Assert.Empty(Dialogs.Catch(frm.Show));
                Assert.True(Field<Button>(frm, "btnSave").Enabled);
                Assert.False(Field<Button>(frm, "btnDelete").Enabled);
                Assert.False(Field<Button>(frm, "btnSaveBucket").Enabled);
            }
        }
    }
}
