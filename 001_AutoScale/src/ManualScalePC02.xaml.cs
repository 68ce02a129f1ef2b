/*
 * Main manual-scale window: it binds two material controls and the alarm area to shared real-time
 * objects, then on load starts three background tasks. One task updates the date and time each
 * second, one tests the database every ten seconds and stores the result in
 * MachineAlarm.DataBaseError, and one waits for that flag to clear and then loads recipe details
 * once. FormulaRecheckParamsSet, also run when the menu reports FormulaRecheckSetting, clears both
 * lines' shared objects and refills them from the first row for line A and for line B. Every write
 * to those objects goes through a dispatcher so that it runs on the UI thread.
 */
using AutoScale.BLL.Forms;
using AutoScale.Business.Common;
using SystemClass = AutoScale.Business.Common.SystemClass;
using AutoScale.Forms;
using Common;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AutoScale
{
    /// <summary>
    /// ManualScalePC02.xaml 的交互逻辑
    /// </summary>
    public partial class ManualScalePC02 : Window
    {
        /// <summary>
        /// Passed to the station object created in the constructor.
        /// </summary>
        private string StationName = "PCManualScale";
        ArrayList arrLog;
        private AutoScale.Business.StationUI.Manual.ManualScalePC02 ms;
        public ManualScalePC02()
        {
            InitializeComponent();
            ms = new AutoScale.Business.StationUI.Manual.ManualScalePC02(StationName);
            // Both material controls and the alarm area take the shared real-time objects as data
            // context, the same objects that FormulaRecheckParamsSet and MaterialParamsClear write
            // to.
            ucMSMaterialA.DataContext = AutoScale.Business.Common.SystemClass.RealTimeValue.formulaRecheckParamNotifyA;
            ucMSMaterialB.DataContext = AutoScale.Business.Common.SystemClass.RealTimeValue.formulaRecheckParamNotifyB;
            AlarmMsg.DataContext = AutoScale.Business.Common.SystemClass.RealTimeValue.MachineAlarm;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                arrLog = new ArrayList();
                // The loop runs on a pool thread, so each update is marshalled through GridTime's
                // dispatcher; WPF elements may only be touched from the thread that owns them.
                Task t = new Task(() =>
                {
                    while (true)
                    {
                        GridTime.Dispatcher.Invoke(new Action(() =>
                        {
                            DateTime dt = DateTime.Now;
                            // Date is shown as year/month/day and time on a 24-hour clock.
                            EquipDate.Text = dt.ToString("yyyy/MM/dd");
                            EquipTime.Text = dt.ToString("HH:mm:ss");
                        }));
                        Thread.Sleep(1000);
                    }
                });
                t.Start();

                Task tSqlCheck = new Task(() =>
                {
                    while (true)
                    {
                        // The test runs every 1000 * 10 = 10000 ms, and the flag is the inverse of
                        // the connection result, so an unreachable database sets DataBaseError to
                        // true.
                        Mtd.TestDBConn();
                        AutoScale.Business.Common.SystemClass.RealTimeValue.MachineAlarm.DataBaseError = !Mtd.DatabaseConnectionOK;
                        Thread.Sleep(1000 * 10);
                    }
                });
                tSqlCheck.Start();
                // Waits until DataBaseError is clear, then loads each line's recipe once. The Q flag
                // ends the loop after the first successful attempt.
                Task tFormulaParams = new Task(() =>
                {
                    bool Q = true;
                    while (Q)
                    {
                        if (!AutoScale.Business.Common.SystemClass.RealTimeValue.MachineAlarm.DataBaseError)
                        {
                            // Called from a background thread here, which is why
                            // FormulaRecheckParamsSet and MaterialParamsClear marshal their writes
                            // through Dispatcher.Invoke.
                            FormulaRecheckParamsSet();
                            Q = false;
                        }
                        Thread.Sleep(1000);
                    }
                });
                tFormulaParams.Start();
            }
            catch (Exception ex)
            {
                // Only failures while creating or starting the tasks reach this catch; exceptions
                // thrown later inside the task bodies do not.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SysError);
            }
        }
        /// <summary>
        /// 窗体释放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading this window shuts down the whole application, not just the window.
            Application.Current.Shutdown();
        }

        #region 菜单事件
        private void Menu1_AfterMenuClick(string MenuCode)
        {
            // Only the FormulaRecheckSetting code is handled; any other menu code is ignored.
            switch (MenuCode)
            {
                case "FormulaRecheckSetting":
                    FormulaRecheckParamsSet();
                    break;
            }
        }
        /// <summary>
        /// 飞方复核界面赋值
        /// </summary>
        private void FormulaRecheckParamsSet()
        {
            // Clearing first means a line with no row in the result ends up blank instead of
            // keeping the previous recipe; the clear resets code, name, weight and barcode fields,
            // while FormulaGUID keeps its old value until overwritten.
            MaterialParamsClear();
            try
            {
                B_FormulaRecheck bFormulaRecheck = new B_FormulaRecheck();
                DataTable dtFormulaRecheckParam = bFormulaRecheck.GetRecheckParam();
                if ((dtFormulaRecheckParam != null) && (dtFormulaRecheckParam.Rows.Count > 0))
                {

                    // Each line's rows are picked by LineNo, and only the first match per line is
                    // used; a missing line leaves that side cleared.
                    var rowA = dtFormulaRecheckParam.Select("[LineNo]='A'");
                    var rowB = dtFormulaRecheckParam.Select("[LineNo]='B'");
                    if (rowA.Count() > 0)
                    {
                        // Invoke blocks the calling thread until the UI thread has applied all
                        // four assignments.
                        ucMSMaterialA.Dispatcher.Invoke(new Action(() =>
                        {
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyA.FormulaGUID = rowA[0]["FormulaGUID"].ToString();
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyA.FormulaCode = rowA[0]["FormulaCode"].ToString();
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyA.FormulaName = rowA[0]["FormulaName"].ToString();
                            // The weight goes through ToString before conversion, so an empty
                            // value throws a FormatException and lands in the catch below.
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyA.FormulaWeight = Convert.ToDecimal(rowA[0]["MaterialTotalWeight"].ToString());
                        }));
                    }
                    if (rowB.Count() > 0)
                    {
                        ucMSMaterialB.Dispatcher.Invoke(new Action(() =>
                        {
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyB.FormulaGUID = rowB[0]["FormulaGUID"].ToString();
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyB.FormulaCode = rowB[0]["FormulaCode"].ToString();
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyB.FormulaName = rowB[0]["FormulaName"].ToString();
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyB.FormulaWeight = Convert.ToDecimal(rowB[0]["MaterialTotalWeight"].ToString());
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is both shown to the user and logged as a database operation error.
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBOperation);
            }
        }
        /// <summary>
        /// 飞方复核界面参数赋值为空
        /// </summary>
        private void MaterialParamsClear()
        {
            try
            {
                // Strings are reset to empty and weights to 0 for each line, each on its control's
                // dispatcher.
                ucMSMaterialA.Dispatcher.Invoke(new Action(() =>
                {
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyA.FormulaCode = "";
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyA.FormulaName = "";
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyA.FormulaWeight = 0;
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyA.Barcode = "";
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyA.BarcodeBatch = "";
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyA.BarcodeWeight = 0;
                }));
                ucMSMaterialB.Dispatcher.Invoke(new Action(() =>
                {
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyB.FormulaCode = "";
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyB.FormulaName = "";
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyB.FormulaWeight = 0;
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyB.Barcode = "";
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyB.BarcodeBatch = "";
                    SystemClass.RealTimeValue.formulaRecheckParamNotifyB.BarcodeWeight = 0;
                }));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBOperation);
            }
        }
        #endregion
    }
}
