using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Xml;
using AutoScale.Forms;
using AutoScale.Forms.ReportsForms;
using Xunit;
using WordBank = MultiLanguage.Common.Mtd;

namespace AutoScale.Tests.Forms
{
    /// <summary>
    /// 001's WinForms dialogs and report forms under Mono and Xvfb, their database calls answered by a SQL peer
    /// on 127.0.0.1 that the program's settings point at.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class FormsTests : PeerDatabaseTest
    {

        /// <summary>
        /// Runs before any form is built, because a form created with no X display fails under
        /// Mono.
        /// </summary>
        public FormsTests()
        {
            Display.Ensure();
        }



        /// <summary>
        /// The name must match exactly one non-public instance method. An exception thrown inside
        /// it arrives wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }


        [Fact]
        public void FormulaFilterGivesTheChosenCodeOnceTheLineTakesIt()
        {
            DataTable recheck = Table("id,FormulaGuid,FormulaCode,FormulaName,MaterialTotalWeight,IsRecheck");
            // The recheck table starts empty, so the first choice finds the recipe not yet on the
            // line. Every other query is answered with null.
            peer.Answer = sql => sql.Contains("select t1.id,[GUID]")
                ? Table("id,GUID,FormulaCode,FormulaName,MaterialTotalWeight,Tolerance",
                    new object[] { 1, "g1", "A120", "Base", 500, 5 }, new object[] { 2, "g2", "B300", "Top", 300, 3 },
                    new object[] { 3, "g3", "X912", "Mix", 200, 2 }, new object[] { 4, "g4", "K[12]", "Kit", 100, 1 })
                : sql.Contains("from [t_MFG_FormulaRecheckParam]") ? recheck : null;
            List<string> chosen = new List<string>();
            using (frm_FormulaSelect frm = new frm_FormulaSelect("L1"))
            {
                frm.FormulaSelectEvent += code => chosen.Add(code);
                Assert.Empty(Dialogs.Catch(frm.Show));
                DataGridView dgv = Field<DataGridView>(frm, "dgvFormula");
                TextBox txt = Field<TextBox>(frm, "txtFormula");
                // Codes come in grid order, so the expected arrays also check that filtering keeps
                // the list's order.
                Func<string[]> codes = () => dgv.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["FormulaCode"].Value.ToString()).ToArray();
                Assert.Equal(4, dgv.Rows.Count);

                // the text is found anywhere in the code, a bracket as itself
                txt.Text = "12";
                // "12" is matched inside the code, not only at its start. B300 holds no match.
                Assert.Equal(new[] { "A120", "X912", "K[12]" }, codes());
                txt.Text = "[1";
                // Only K[12] holds the characters "[1" in that order.
                Assert.Equal(new[] { "K[12]" }, codes());
                txt.Text = "12";
                // With "12" typed, the grid shows A120, X912 and K[12], so row 1 is X912 (guid
                // g3).
                dgv.CurrentCell = dgv.Rows[1].Cells["FormulaCode"];
                // The handler is given null event args and must not read them.
                Assert.Empty(Dialogs.Catch(() => Call(frm, "dgvFormula_CellMouseDoubleClick", dgv, null)));

                Assert.Equal(new[] { "X912" }, chosen);
                // sent[0] is the list query at load, sent[1] the check whether line L1 already has
                // g3, and sent[2] the statement that stores the pair.
                string[] sent = peer.Requests;
                Assert.Contains("where t1.[LineNo]='L1'", sent[1]);
                Assert.Contains("and t1.[FormulaGuid]='g3'", sent[1]);
                Assert.Contains("('L1','g3')", sent[2]);

                // a recipe the line already has is refused before it is stored again
                recheck.Rows.Add(9, "g3", "X912", "Mix", 200, 0);
                // The row added above now answers the check, so the choice ends in a message.
                Assert.Equal(new[] { "L1产线已添加配方X912" }, Dialogs.Catch(() => Call(frm, "dgvFormula_CellMouseDoubleClick", dgv, null)));
                // Still four requests: the load, the two of the first choice, and only the check
                // of the second.
                Assert.Equal(4, peer.Requests.Length);
                // The event is not raised for a refused recipe.
                Assert.Single(chosen);
                txt.Text = "";
                // An empty filter text brings back all four rows.
                Assert.Equal(4, dgv.Rows.Count);
            }
        }

        [Fact]
        public void RecheckSettingMarksTheChosenRecipeOfTheLineAndTellsTheStation()
        {
            // IsRecheck comes back as the strings "False" and "True".
            peer.Answer = sql => sql.Contains("from [t_MFG_FormulaRecheckParam] t1")
                ? Table("id,FormulaGuid,FormulaCode,FormulaName,MaterialTotalWeight,IsRecheck",
                    new object[] { 11, "g1", "A120", "Base", 500, "False" }, new object[] { 12, "g3", "X912", "Mix", 200, "True" })
                : null;
            int told = 0;
            using (frm_FormulaRecheckParamSet frm = new frm_FormulaRecheckParamSet())
            {
                frm.FormulaRecheckParamEvent += () => told++;
                Assert.Empty(Dialogs.Catch(frm.Show));
                // Index 1 of the line list is line B here. Picking it reloads the grid for that
                // line.
                Field<ComboBox>(frm, "cboLine").SelectedIndex = 1;
                Assert.Contains("where t1.[LineNo]='B'", peer.Requests.Last());
                DataGridView dgv = Field<DataGridView>(frm, "dgvParams");
                // Row 0 is id 11, the recipe not yet marked.
                dgv.CurrentCell = dgv.Rows[0].Cells["FormulaCode"];
                // Requests sent before the click are skipped, so the click's own requests are
                // indexed from 0.
                int n = peer.Requests.Length;

                Assert.Empty(Dialogs.Catch(() => Call(frm, "btnRecheck_Click", null, EventArgs.Empty)));
                string[] sent = peer.Requests.Skip(n).ToArray();
                // Marking the chosen row and clearing the line's other rows sit in one
                // transaction. The grid is reloaded only after the commit.
                Assert.Equal("begin tran", sent[0]);
                Assert.Contains("set IsRecheck=1", sent[1]);
                // The double space before id is part of the sent text, and the match is exact.
                Assert.Contains("where [LineNo]='B' and  id =11", sent[1]);
                Assert.Contains("where [LineNo]='B' and id !=11", sent[2]);
                Assert.Equal("commit tran", sent[3]);
                Assert.Contains("where t1.[LineNo]='B'", sent[4]);
                // The station is told once per change.
                Assert.Equal(1, told);

                dgv.CurrentCell = dgv.Rows[1].Cells["FormulaCode"];
                Assert.Empty(Dialogs.Catch(() => Call(frm, "btnDelete_Click", null, EventArgs.Empty)));
                // n+0 to n+4 belong to the marking and its reload, so n+5 is the delete of row 1,
                // id 12.
                Assert.Contains("where id =12", peer.Requests[n + 5]);
                Assert.Equal(2, told);
            }
        }

        [Fact]
        public void ParamViewSavesTheChangedWeightsAndDeletesTheBatch()
        {
            peer.Answer = sql => sql.Contains("from t_MFG_WeighingRecord t1")
                ? Table("id,WorkOrderNo,Batch,FormulaNo,FormulaName,MaterialNo,MaterialName,WeighingValue",
                    new object[] { 7, "WO1", 3, "F1", "Base", "M01", "Salt", "250.0" }, new object[] { 8, "WO1", 3, "F1", "Base", "M02", "Sugar", "120.5" })
                : null;
            List<string> ended = new List<string>();
            using (frm_ParamView frm = new frm_ParamView("WO1", 3))
            {
                frm.EndParamView += (wo, batch) => ended.Add(wo + "/" + batch);
                Assert.Empty(Dialogs.Catch(frm.Show));
                DataGridView dgv = Field<DataGridView>(frm, "dgvWeighing");
                Assert.Equal("Sugar", dgv.Rows[1].Cells["MaterialName"].Value);
                // Showing the form sends exactly this one query.
                string select = peer.Requests.Single();
                // The peer records each request as its text, then " | ", then the parameters as
                // @name=value joined by ", ".
                Assert.EndsWith(" | @WorkOrderNo=WO1, @Batch=3", select);

                // nothing changed: nothing is written, the station still switches
                Assert.Empty(Dialogs.Catch(() => Call(frm, "tsmiSave_Click", null, EventArgs.Empty)));
                // No update is sent. The second request is the same select, reloading the batch
                // after the save.
                Assert.Equal(new[] { select, select }, peer.Requests);

                dgv = Field<DataGridView>(frm, "dgvWeighing");
                dgv.Rows[1].Cells["WeighingValue"].Value = "121.0";
                Assert.Empty(Dialogs.Catch(() => Call(frm, "tsmiSave_Click", null, EventArgs.Empty)));
                // Only the changed row, id 8, is written. The suffix 1 is that row's index in the
                // grid.
                Assert.Equal("update t_MFG_WeighingRecord set WeighingValue=@v1/1000 where id=@id1;" + Environment.NewLine + " | @v1=121.0, @id1=8", peer.Requests[2]);
                // Every save, with or without changes, reloads the batch.
                Assert.Equal(select, peer.Requests[3]);

                Assert.Empty(Dialogs.Catch(() => Call(frm, "tsmiDelete_Click", null, EventArgs.Empty)));
                // The delete takes the whole batch by work order and batch number, not by row ids.
                Assert.Equal("delete from t_MFG_WeighingRecord where WorkOrderNo=@WorkOrderNo and Batch=@Batch | @WorkOrderNo=WO1, @Batch=3", peer.Requests[4]);
                // Each save raises the event with batch 3; the delete raises it with batch 0.
                Assert.Equal(new[] { "WO1/3", "WO1/3", "WO1/0" }, ended);
                Assert.Equal(DialogResult.OK, frm.DialogResult);
                Assert.Equal(0, dgv.Rows.Count);
            }
        }

        [Fact]
        public void TraceReportTitlesComeFromTheWordBankOfTheFormsLanguage()
        {
            // The report form reads its layout beside the running program, so the check runs in a
            // separately built program.
            ProgramDir.Run(nameof(TraceReportTitles));
        }

        public static void TraceReportTitles()
        {
            // The word bank is static. It is put back in finally so a failed assertion still
            // leaves the old table in place.
            DataTable before = WordBank.dtMultiLanguageWordBank;
            // Only the en-US rows for this form apply. The ja-JP row must not reach an en-US form.
            WordBank.dtMultiLanguageWordBank = Table("FormName,Language,CtrlName,Text",
                new object[] { "frm_Rpt_RdlcWeighingBarcode", "en-US", "WorkOrderNo", "Work order" },
                new object[] { "frm_Rpt_RdlcWeighingBarcode", "en-US", "Batch", "Batch no." },
                new object[] { "frm_Rpt_RdlcWeighingBarcode", "ja-JP", "MaterialNo", "材料" });
            try
            {
                DataTable weighing = Table("WorkOrderNo,Batch,BatchWeight,Barcode,MaterialNo,WeighingValue,MaterialBarcode,CreateTime",
                    new object[] { "WO1", 3, 370.5, "B0003", "M01", 250.0, "MB01", "2026-12-14 05:00" });
                // The language is set before Show, which is when the titles are read.
                using (frm_Rpt_RdlcWeighingBarcode frm = new frm_Rpt_RdlcWeighingBarcode(weighing, null) { Language = "en-US" })
                {
                    Assert.Empty(Dialogs.Catch(frm.Show));
                    Control viewer = Field<Control>(frm, "reportViewer1");
                    string[] shown = viewer.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
                    // WorkOrderNo and Batch take the en-US words. Every other parameter keeps the
                    // form's own text, MaterialNo included despite its ja-JP word.
                    Assert.Equal(new[] { "PTitle: 批次称量追溯报表", "WorkOrderNo: Work order", "Batch: Batch no.", "BatchWeight: 批次重量", "Barcode: 批次条码",
                        "MaterialNo: 原料编号", "WeighingValue: 称量重量", "MaterialBarcode: 原料条码", "CreateTime: 称量时间" }, shown);
                    // The table given to the form is bound as the same object.
                    Assert.Same(weighing, viewer.Controls.OfType<DataGridView>().Single().DataSource);
                }
            }
            finally
            {
                WordBank.dtMultiLanguageWordBank = before;
            }
        }

        /// <summary>
        /// A TablixRow holds Height and then TablixCells, so ChildNodes[1] of the first row is the
        /// header cells.
        /// </summary>
        private static string[] Titles(XmlDocument rdlc)
        {
            XmlNode header = rdlc.GetElementsByTagName("TablixRows")[0].FirstChild.ChildNodes[1];
            // Names are matched by local-name() because RDLC elements sit in a default namespace
            // that an unprefixed XPath step would not match.
            return header.ChildNodes.Cast<XmlNode>().Select(c => c.SelectSingleNode("descendant::*[local-name()='Value']").InnerText).ToArray();
        }

        [Fact]
        public void ConsumptionReportTakesTheCaptionsOfItsColumnsAsTitles()
        {
            ProgramDir.Run(nameof(ConsumptionReportTitles));
        }

        public static void ConsumptionReportTitles()
        {
            // Qty gets no caption, so DataColumn.Caption falls back to its column name.
            DataTable cost = Table("MaterialNo,A-01,Qty", new object[] { "M01", "250.0", "3" });
            cost.Columns["MaterialNo"].Caption = "Material";
            cost.Columns["A-01"].Caption = "Bucket A-01";
            using (frm_Rpt_RdlcMaterialConsumption frm = new frm_Rpt_RdlcMaterialConsumption(cost, null))
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                // the columns the form handed the report, renamed for its fields
                Assert.Equal(new[] { "MaterialNo", "A01", "Qty" }, cost.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // Called again on the table that Show already renamed.
                XmlDocument rdlc = (XmlDocument)Call(frm, "ModifyRdlc", cost);
                // Captions give the titles. "checked" is the template's own first column, kept in
                // front.
                Assert.Equal(new[] { "checked", "Material", "Bucket A-01", "Qty" }, Titles(rdlc));
                // Cell 2 of the data row follows checked and Material, and binds to the renamed
                // field.
                Assert.Equal("=Fields!A01.Value", rdlc.GetElementsByTagName("TablixRows")[0].ChildNodes[1].ChildNodes[1].ChildNodes[2].SelectSingleNode("descendant::*[local-name()='Value']").InnerText);
                // the template's own column is hidden
                Assert.Equal("true", rdlc.GetElementsByTagName("TablixColumnHierarchy")[0].FirstChild.FirstChild.InnerText);
            }
        }

        [Fact]
        public void WeighingReportPutsTheMaterialsAfterEpnInGramsAndTotalLast()
        {
            ProgramDir.Run(nameof(WeighingReportColumns));
        }

        public static void WeighingReportColumns()
        {
            // EPN and Total sit among the materials, with M2 after Total. The report must still
            // order M1, M2 and then the total.
            DataTable records = Table("WorkOrderNo,FormulaCode,Batch,WeighTime,EPN,M1,Total,M2",
                new object[] { "WO1", "F1", 1, "2026-12-14 05:00", "M2", "250.0", "370.5", "120.5" });
            using (frm_Rpt_RdlcWeighingRecord frm = new frm_Rpt_RdlcWeighingRecord(records))
            {
                Assert.Empty(Dialogs.Catch(frm.Show));
                XmlDocument rdlc = (XmlDocument)Call(frm, "ModifyRdlc");
                // The first four titles are report parameters. EPN gets no column, and Total comes
                // last.
                Assert.Equal(new[] { "=Parameters!WorkOrderNo.Value", "=Parameters!FormulaCode.Value", "=Parameters!Batch.Value", "=Parameters!WeighTime.Value",
                    "M1(g)", "M2(g)", "合计(g)" }, Titles(rdlc));
                // Cell 5 of the data row comes after the four parameter columns and M1.
                XmlNode m2 = rdlc.GetElementsByTagName("TablixRows")[0].ChildNodes[1].ChildNodes[1].ChildNodes[5];
                // A material named in the row's EPN prints red. Here EPN is "M2", so the M2 cell
                // is red.
                Assert.Equal("=IIf(Fields!EPN.Value.IndexOf(\"M2\") >= 0, \"Red\", \"Black\")", m2.SelectSingleNode("descendant::*[local-name()='Color']").InnerText);
            }
        }
    }

    /// <summary>
    /// Runs a static method of FormsTests in a program of its own under mono, from a folder that holds the report
    /// layouts as the station program's does: the report forms read them beside the program (Application.StartupPath).
    /// </summary>
    public static class ProgramDir
    {
        public static void Run(string method)
        {
            // A fresh folder for each run.
            string dir = Path.Combine(Path.GetTempPath(), "autoscale-forms-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The path is quoted in case the temp path holds spaces. The method name is the
                // only argument.
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Build(dir) + "\" " + method) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                // Lets mono find the test and program assemblies in the test output folder, which
                // is not the built program's folder.
                psi.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
                using (Process p = Process.Start(psi))
                {
                    // Standard error is read in the background while standard output is read to
                    // its end. Reading the two in turn could hang once the unread pipe fills.
                    System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
                    string output = p.StandardOutput.ReadToEnd();
                    // Sixty seconds, so a form stuck on a dialog fails the test instead of hanging
                    // it.
                    Assert.True(p.WaitForExit(60000), "the program did not end");
                    Assert.True(p.ExitCode == 0, output + err.Result);
                }
            }
            finally
            {
                // Removed recursively, even when the run fails.
                Directory.Delete(dir, true);
            }
        }

        private static string Build(string dir)
        {
            // The layouts go under Forms/Reports beside the built program, the same place as in
            // the test output folder.
            string reports = Path.Combine(dir, "Forms", "Reports");
            Directory.CreateDirectory(reports);
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Forms", "Reports")))
                File.Copy(f, Path.Combine(reports, Path.GetFileName(f)));
            // Save access writes the assembly into dir. This API exists on .NET Framework and
            // Mono.
            AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("FormsHost"), AssemblyBuilderAccess.Save, dir);
            TypeBuilder tb = ab.DefineDynamicModule("FormsHost", "FormsHost.exe").DefineType("FormsHost", TypeAttributes.Public);
            MethodBuilder main = tb.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { typeof(string[]) });
            ILGenerator il = main.GetILGenerator();
            // Main(string[]) only passes its args on to ProgramDir.Main.
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(ProgramDir).GetMethod("Main"));
            il.Emit(OpCodes.Ret);
            tb.CreateType();
            // The entry point is set before Save writes the file.
            ab.SetEntryPoint(main, PEFileKinds.WindowApplication);
            ab.Save("FormsHost.exe");
            return Path.Combine(dir, "FormsHost.exe");
        }

        /// <summary>In the program: runs the named method; a failure ends it with code 1.</summary>
        public static void Main(string[] args)
        {
            try
            {
                // args[0] names a public static method of FormsTests that takes no parameters.
                typeof(FormsTests).GetMethod(args[0]).Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                // The inner exception is the test's own failure; Run reads it from standard error.
                Console.Error.WriteLine(e.InnerException);
                Environment.Exit(1);
            }
        }
    }

    /// <summary>Closes the message boxes an action shows and gives their texts.</summary>
    internal static class Dialogs
    {
        public static List<string> Catch(Action action)
        {
            List<string> texts = new List<string>();
            // A WinForms timer ticks on the UI thread. A message box runs its own message loop, so
            // ticks still arrive while a box blocks the action.
            using (Timer t = new Timer { Interval = 50 })
            {
                t.Tick += (s, e) =>
                {
                    // MessageBoxForm and msgbox_text are Mono's message box internals. The list is
                    // copied first because closing a form changes OpenForms.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f));
                        f.Close();
                    }
                };
                t.Start();
                // Texts are gathered only while the action runs. Disposing the timer stops any
                // later tick.
                action();
            }
            return texts;
        }
    }

    /// <summary>WinForms under Mono needs an X display: a private Xvfb when none is set, ended when this process ends.</summary>
    internal static class Display
    {
        /// <summary>
        /// Held statically so the shell's stdin pipe stays open for the life of this process.
        /// </summary>
        private static Process xvfb;

        public static void Ensure()
        {
            // Nothing to do when a display is already set, whether by the caller or by an earlier
            // call.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")) || xvfb != null)
                return;
            // -displayfd 1 makes Xvfb pick a free display and print its number once ready. When
            // this process ends, its stdin closes, read returns, and kill $! ends Xvfb.
            xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"Xvfb -displayfd 1 -nolisten tcp 2>/dev/null & read x; kill $!\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            // ReadLine blocks until the display is up. Child processes started later inherit this
            // variable.
            Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
        }
    }
}
