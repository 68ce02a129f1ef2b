using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AutoScale.Tests.Backup
{
    /// <summary>
    /// Drives the DBDataClear form by reflection on its private fields and handlers, with a real
    /// window under Xvfb.
    /// </summary>
    public class DataClearTests
    {
        private static object Get(object frm, string name)
        {
            return typeof(DBDataClear.DBDataClear).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frm);
        }

        private static object Call(object frm, string name, params object[] args)
        {
            return typeof(DBDataClear.DBDataClear).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(frm, args);
        }

        [Fact]
        public void GridGivesTheTickedDatabasesAndTheDataFolderOfTheClickedOne()
        {
            // The display must be set before the form is created.
            ClearDisplay.Ensure();
            using (DBDataClear.DBDataClear frm = new DBDataClear.DBDataClear())
            {
                frm.Show();
                // the table GetSysDataBase returns for the grid: DBName and DBPath
                DataTable dbs = new DataTable();
                dbs.Columns.Add("DBName");
                dbs.Columns.Add("DBPath");
                // Row 0 is left unticked, so the system database is never chosen.
                dbs.Rows.Add("master （系統庫）", @"C:\SQL\master.mdf");
                dbs.Rows.Add("Shop", @"D:\Data\Shop.mdf");
                dbs.Rows.Add("Stock", @"E:\Db\Stock.mdf");
                DataGridView dgv = (DataGridView)Get(frm, "dgv_DBlist");
                dgv.DataSource = dbs;
                Assert.Equal("Shop", dgv.Rows[1].Cells["DBName"].Value);

                // Only row 1 is ticked. Row 2 is explicitly false, and row 0 has no value at all.
                dgv.Rows[1].Cells["checkBoxColumn"].Value = true;
                dgv.Rows[2].Cells["checkBoxColumn"].Value = false;
                // Clicking row 1 picks its data folder: D:\Data\Shop.mdf gives D:\Data.
                Call(frm, "dgv_DBlist_CellClick", dgv, new DataGridViewCellEventArgs(0, 1));

                Assert.Equal(new object[] { "Shop" }, ((ArrayList)Call(frm, "GetDBNameList")).ToArray());
                Assert.Equal(@"D:\Data", Get(frm, "strBackFilePath"));
            }
        }

        [Fact]
        public void TextsComeFromTheShippedWordBankAndTheLabelNamesTheChosenMonth()
        {
            ClearDisplay.Ensure();
            using (DBDataClear.DBDataClear frm = new DBDataClear.DBDataClear())
            {
                frm.Show();
                Assert.Equal("数据清除", frm.Text);
                DataGridView dgv = (DataGridView)Get(frm, "dgv_DBlist");
                Assert.Equal(new[] { "选择", "数据库名称", "数据文件路径" }, dgv.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).ToArray());
                Assert.Equal("清除", ((Button)Get(frm, "btn_Del")).Text);

                ComboBox cbo = (ComboBox)Get(frm, "cbo_month");
                Label lblDel = (Label)Get(frm, "lblDel");
                // The label is filled with the selected month value: "年月" gives "清除年月个月以前的数据", and
                // "06" gives "清除06个月以前的数据".
                Assert.Equal(14, cbo.Items.Count);
                Assert.Equal("年月", cbo.SelectedValue);
                Assert.Equal("清除年月个月以前的数据", lblDel.Text);
                cbo.SelectedValue = "06";
                Assert.Equal("清除06个月以前的数据", lblDel.Text);
            }
        }

        [Fact]
        public void BackupGoesIntoRecordFileInTheDataFolder()
        {
            ClearDisplay.Ensure();
            // This folder does not exist yet; the form creates RecordFile under it.
            string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (DBDataClear.DBDataClear frm = new DBDataClear.DBDataClear())
            {
                frm.Show();
                DataTable dbs = new DataTable();
                dbs.Columns.Add("DBName");
                dbs.Columns.Add("DBPath");
                dbs.Rows.Add("Shop", data + @"\Shop.mdf");
                DataGridView dgv = (DataGridView)Get(frm, "dgv_DBlist");
                dgv.DataSource = dbs;
                Call(frm, "dgv_DBlist_CellClick", dgv, new DataGridViewCellEventArgs(0, 0));

                // the folder is made, then the backup itself fails: no SQL Server (Windows sign-in) answers here
                DBDataClear.SqlDatabase.DBIP = "127.0.0.1,1";
                Assert.False((bool)Call(frm, "SuccessOrFail", new ArrayList { "Shop" }));
                Assert.True(Directory.Exists(Path.Combine(data, "RecordFile")));
            }
            // The folder exists here only because the form made it.
            Directory.Delete(data, true);
        }
    }

    /// <summary>WinForms under Mono needs an X display: a private Xvfb when none is set.</summary>
    internal static class ClearDisplay
    {
        private static Process xvfb;

        public static void Ensure()
        {
            // Does nothing when a display is already set or this process has already started Xvfb.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")) || xvfb != null)
                return;
            // Display 500–899 is taken from the process id so that parallel test processes rarely
            // clash, e.g. pid 1234 gives :534.
            int n = 500 + Process.GetCurrentProcess().Id % 400;
            // -nolisten tcp leaves only the local unix socket.
            xvfb = Process.Start(new ProcessStartInfo("Xvfb", ":" + n + " -nolisten tcp") { UseShellExecute = false, RedirectStandardError = true });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => xvfb.Kill();
            // Waits up to 50 × 100 ms = 5 s for the socket file, and sets DISPLAY whether or not
            // it appeared.
            for (int i = 0; i < 50 && !File.Exists("/tmp/.X11-unix/X" + n); i++)
                Thread.Sleep(100);
            // Set last, so later calls return at once.
            Environment.SetEnvironmentVariable("DISPLAY", ":" + n);
        }
    }
}
