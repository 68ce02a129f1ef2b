/*
 * Runs the main window of a weighing station. On load it builds grids of tank, batch and schedule
 * cells sized from machine settings. It binds each cell by path to the live state objects of a
 * SemiAutoScaleSixty service and starts a one-second clock. Schedule rows are refilled from the
 * database by WorkOrderSechdule_Refresh: once at startup on a background task, and again when the
 * service, the static B_MainForm event or the Modbus server reports a work-order change. After
 * rendering, an authority API hides several menus, logs the user in and enables the Reset and
 * Setting buttons. Function buttons and menu codes are passed to the scale service according to
 * the button control's running state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Collections;
using System.Data;

using AutoScale.UserControls;
using CustomControl;
using Mtd = Common.Mtd;
using Common;
using AutoScale.BLL;
using PCManualScale;

using System.Threading;
using UserAuthority.BLL;
using UserAuthority.Common;
using System.Threading.Tasks;

namespace AutoScale
{
    /// <summary>
    /// SemiScaleSixty.xaml 的交互逻辑
    /// </summary>
    public partial class SemiScaleSixty : BaseWindow
    {
        /// <summary>
        /// Reusable buffer for the readme log. The RESET branch clears it before adding its one
        /// entry, so each write carries only that entry.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// Number of schedule rows shown and the upper bound passed to the work-order query. With
        /// 8, the query gets 8 / 2 - 1 = 3 and 8, and at most 8 rows are filled.
        /// </summary>
        private int WO_ListCount = 8;

        #region 声明私有变量
        /// <summary>
        /// Declared as the base type but assigned a SemiAutoScaleSixty in Window_Loaded. Its
        /// real-time objects serve as the DataContext of most panels. It stays null if
        /// Window_Loaded fails before that assignment, which is why the button handlers test it for
        /// null.
        /// </summary>
        AutoScale.Business.CustomMachine.SemiAutoScale semiAutoScale;
        #endregion

        #region 权限认证控件
        /// <summary>
        /// Authority API created in WindowRendered. ApplyButtonRights reads its rights after login,
        /// so the window must render before rights can be applied.
        /// </summary>
        B_Api bu;
        #endregion

        //引入窗体设计文件
        public SemiScaleSixty()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the layout first, because the cell bindings only give paths and resolve against
        /// DataContexts that are assigned near the end of this method. An exception anywhere in the
        /// outer try shows a message box, logs the error and skips every step after the failing
        /// one.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                arrLog = new ArrayList();
                LineNo.Text = "#" + Mtd.MachineID;
                ScaleTitle.Text = string.Format(Application.Current.FindResource("W1079").ToString(), Common.Mtd.MachineType);
                ErrorMsg.FontColor = AutoScale.UserControls.uc.CellFontColor.Red;

                // Clock loop on a thread-pool task. Every second it marshals to the UI thread with
                // a synchronous Invoke to write the date and time. It has no exit condition, so it
                // runs until the process ends.
                Task ptask = new Task(() =>
                {
                    while (true)
                    {
                        GridTime.Dispatcher.Invoke(new Action(() =>
                        {
                            DateTime CurrentTime = DateTime.Now;
                            EquipDate.Text = CurrentTime.ToString("yyyy/MM/dd");
                            EquipTime.Text = CurrentTime.ToString("HH:mm:ss");
                        }));
                        Thread.Sleep(1000);
                    }
                });
                ptask.Start();

                //加载底桶区域格子
                InitLoadGridLayout();

                //加载底桶状态面板
                InitLoadBucket();

                //加载作业状态
                InitLoadWoBatch();

                //加载生产计划
                InitLoadWoSchedule();

                // Subscribed through B_MainForm's type name, so any holder of that static event
                // can refresh this window's schedule. The anonymous delegate cannot be
                // unsubscribed later.
                B_MainForm.RefreshWorkOrder += delegate()
                {
                    WorkOrderSechdule_Refresh();
                };
                // The first schedule load runs off the UI thread, so the database query does not
                // block rendering. WorkOrderSechdule_Refresh marshals its own UI updates and
                // checks the connection flag again itself.
                Task ptask1 = new Task(() =>
                {
                    if (!Common.Mtd.DatabaseConnectionOK)
                    {
                        App.Current.Dispatcher.Invoke(new Action(() =>
                        {

                            new WMsgBox("ERROR", "Database connection failure").ShowDialog();


                        }), null);
                    }
                    else
                    {
                        WorkOrderSechdule_Refresh();
                    }
                });
                ptask1.Start();

                AutoScale.Model.ScaleModel scale = new AutoScale.Model.ScaleModel();

                // ScaleCOM must hold exactly five comma-separated parts, for example
                // "COM3,9600,0,8,1": port name, baud rate, then parity, data bits and stop bits as
                // integers. With any other count the model keeps its defaults. A non-numeric part
                // makes int.Parse throw, which jumps to the outer catch before the scale service
                // is created.
                string[] ComParam = Common.Mtd.ScaleCOM.ToString().Split(',');
                if (ComParam.Count() == 5)
                {
                    scale.PortName = ComParam[0];
                    scale.BaudRate = int.Parse(ComParam[1]);
                    scale.Parity = int.Parse(ComParam[2]);
                    scale.DataBits = int.Parse(ComParam[3]);
                    scale.StopBits = int.Parse(ComParam[4]);
                }


                //启动计量服务
                semiAutoScale = new AutoScale.Business.CustomMachine.SemiAutoScaleSixty(scale);
                // The service's work-order change event refreshes the schedule panel in the same
                // way as the other triggers.
                semiAutoScale.EWorkOrderChange += new AutoScale.Business.CustomMachine.SemiAutoScale.WorkOrderChangeEventArgs(semiAutoScale_EWorkOrderChange);

                //绑定设备状态数据、设备工作日志
                this.gState.DataContext = semiAutoScale.MachineRealTime;
                // gState and the function buttons share MachineRealTime. The button control's
                // runningState, which the START, AM and closing logic read, is exposed from this
                // same object.
                this.ucFuncButton.DataContext = semiAutoScale.MachineRealTime;

                //绑定物料信息
                this.GBucketsArea.DataContext = semiAutoScale.TanksRealTime;

                //绑定称量信息
                this.uRealWeighing.DataContext = semiAutoScale.CurrentWorkOrder;

                //绑定生产批次信息
                this.QueueGrid.DataContext = semiAutoScale.WoBatchsRealTime;

                //错误、报警信息
                this.ErrorMsg.DataContext = semiAutoScale.AlarmRealTime;

                //信号塔状态设置
                semiAutoScale.CurrentWorkOrder.weighingLightSignal = Common.WeighingLightSignalEnum.BG_Nomal;


                // Kept in its own try so that a failure to subscribe to the Modbus refresh event
                // only shows a message. It is not logged and does not stop the rest of the load.
                try
                {
                    if (Common.Mtd.UseModbusInterface)
                    {
                        AutoScale.Business.ModbusServer.CustomFunCodeRefreshWOEvent += new AutoScale.Business.ModbusServer.CustomFunCodeRefreshWOArgs(WorkOrderSechdule_Refresh);
                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }




            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoScale);
            }
        }


        /// <summary>
        /// 加载线面上的格子
        /// </summary>
        private void InitLoadGridLayout()
        {
            // Adds star-sized columns until each target count is reached. Columns already defined
            // in XAML count toward the target, and extra columns are never removed. For
            // MachineType 60, integer division gives 60 / 2 / 3 = 10 columns per bucket row. The
            // loop tests only Buckets1, so Buckets2 and Buckets3 each gain exactly as many columns
            // as Buckets1 does.
            try
            {
                System.Windows.Controls.ColumnDefinition cd;

                while (Buckets1.ColumnDefinitions.Count < Common.Mtd.MachineType / 2 / 3)
                {
                    cd = new ColumnDefinition();
                    cd.Width = new GridLength(1, GridUnitType.Star);
                    Buckets1.ColumnDefinitions.Add(cd);

                    cd = new ColumnDefinition();
                    cd.Width = new GridLength(1, GridUnitType.Star);
                    Buckets2.ColumnDefinitions.Add(cd);

                    cd = new ColumnDefinition();
                    cd.Width = new GridLength(1, GridUnitType.Star);
                    Buckets3.ColumnDefinitions.Add(cd);
                }

                // One queue column per station count in BStationNum. InitLoadWoBatch later creates
                // one batch cell for each column here.
                while (QueueGrid.ColumnDefinitions.Count < Common.Mtd.BStationNum)
                {
                    cd = new ColumnDefinition();
                    cd.Width = new GridLength(1, GridUnitType.Star);
                    QueueGrid.ColumnDefinitions.Add(cd);
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoScale);
            }
        }

        /// <summary>
        /// 加载底桶状态
        /// </summary>
        private void InitLoadBucket()
        {
            // Puts one bucket cell in each column of the three rows. Each cell shows two tanks: A
            // gets the odd tank number and B the next even one. Station numbers continue from row
            // to row. With 10 columns, row 1 covers stations 1–10 and tanks 1–20, row 2 covers
            // stations 11–20 and tanks 21–40, and row 3 covers stations 21–30 and tanks 41–60.
            try
            {
                int mNo = 0;
                

                //第一排底桶
                for (int i = 0; i < Buckets1.ColumnDefinitions.Count; i++)
                {
                    AutoScale.UserControls.ucBucket cBucket = new UserControls.ucBucket();
                    cBucket.Station_No = (i + 1).ToString();
                    // Only the last cell of the row gets a different border style; every other
                    // cell uses the row's common style.
                    cBucket.TbStyle = (i + 1) == Buckets1.ColumnDefinitions.Count ? AutoScale.UserControls.uc.UserControlStyles.LeftSide : AutoScale.UserControls.uc.UserControlStyles.Middle;
                    // For i = 0 this gives tank 1, and the format "{0:00}" writes it as "01", so
                    // the path becomes TankNotify_NO_01. Tank numbers of 100 or more would produce
                    // three digits.
                    mNo = i * 2 + 1;
                    cBucket.SetBinding(UserControls.ucBucket.AMaterialNoProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MaterialNo", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.AMeasurementProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringFlag", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.AMeasurementEndProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringEndFlag", mNo)));
                    mNo = (i + 1) * 2;
                    cBucket.SetBinding(UserControls.ucBucket.BMaterialNoProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MaterialNo", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.BMeasurementProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringFlag", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.BMeasurementEndProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringEndFlag", mNo)));
                    this.Buckets1.Children.Add(cBucket);
                    Grid.SetColumn(cBucket, i);
                }

                //第二排底桶
                for (int i = 0; i < Buckets2.ColumnDefinitions.Count; i++)
                {
                    AutoScale.UserControls.ucBucket cBucket = new UserControls.ucBucket();
                    // Offsets by the first row's column count, so with 10 columns i = 0 gives
                    // station 11. The comparison with twice that count picks out the row's last
                    // cell.
                    cBucket.Station_No = (i + 1 + Buckets1.ColumnDefinitions.Count).ToString();
                    cBucket.TbStyle = (i + 1 + Buckets1.ColumnDefinitions.Count) == Buckets1.ColumnDefinitions.Count * 2 ? AutoScale.UserControls.uc.UserControlStyles.Right : AutoScale.UserControls.uc.UserControlStyles.Normal;
                    // With 10 columns, i = 0 gives A = (0 + 10) * 2 + 1 = 21, and the next step
                    // gives B = 22.
                    mNo = (i + Buckets1.ColumnDefinitions.Count) * 2 + 1;
                    cBucket.SetBinding(UserControls.ucBucket.AMaterialNoProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MaterialNo", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.AMeasurementProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringFlag", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.AMeasurementEndProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringEndFlag", mNo)));
                    mNo = (i + Buckets1.ColumnDefinitions.Count + 1) * 2;
                    cBucket.SetBinding(UserControls.ucBucket.BMaterialNoProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MaterialNo", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.BMeasurementProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringFlag", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.BMeasurementEndProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringEndFlag", mNo)));
                    this.Buckets2.Children.Add(cBucket);
                    Grid.SetColumn(cBucket, i);
                }

                //第三排底桶
                for (int i = 0; i < Buckets3.ColumnDefinitions.Count; i++)
                {
                    AutoScale.UserControls.ucBucket cBucket = new UserControls.ucBucket();
                    // Offsets by twice the first row's column count. With 10 columns the stations
                    // run 21–30 and the tanks run 41–60, the last cell pairing tanks 59 and 60.
                    cBucket.Station_No = (i + 1 + Buckets1.ColumnDefinitions.Count * 2).ToString();
                    cBucket.TbStyle = (i + 1 + Buckets1.ColumnDefinitions.Count * 2) == Buckets1.ColumnDefinitions.Count * 3 ? AutoScale.UserControls.uc.UserControlStyles.LeftUpCorner : AutoScale.UserControls.uc.UserControlStyles.LeftDownCorner;
                    mNo = (i + Buckets1.ColumnDefinitions.Count * 2) * 2 + 1;
                    cBucket.SetBinding(UserControls.ucBucket.AMaterialNoProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MaterialNo", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.AMeasurementProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringFlag", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.AMeasurementEndProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringEndFlag", mNo)));
                    mNo = (i + Buckets1.ColumnDefinitions.Count * 2 + 1) * 2;
                    cBucket.SetBinding(UserControls.ucBucket.BMaterialNoProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MaterialNo", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.BMeasurementProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringFlag", mNo)));
                    cBucket.SetBinding(UserControls.ucBucket.BMeasurementEndProperty, new System.Windows.Data.Binding(String.Format("TankNotify_NO_{0:00}.MeasuringEndFlag", mNo)));
                    this.Buckets3.Children.Add(cBucket);
                    Grid.SetColumn(cBucket, i);
                }

                // The three row headers get fixed styles, independent of the column counts.
                this.BucketHead1.TbStyle = UserControls.uc.UserControlStyles.LeftUpCorner;
                this.BucketHead2.TbStyle = UserControls.uc.UserControlStyles.LeftSide;
                this.BucketHead3.TbStyle = UserControls.uc.UserControlStyles.LeftDownCorner;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoScale);
            }
        }

        /// <summary>
        /// 加载作业状态
        /// </summary>
        private void InitLoadWoBatch()
        {
            // Creates one batch cell per queue column, numbered from 1. Each cell binds the
            // measuring flag and the set and actual totals of WoBatchNotify_NO_01, _02 and so on,
            // resolved against WoBatchsRealTime once Window_Loaded assigns it to QueueGrid.
            try
            {
                for (int i = 0; i < QueueGrid.ColumnDefinitions.Count; i++)
                {
                    AutoScale.UserControls.ucWorkingOrder cWO = new UserControls.ucWorkingOrder();
                    cWO.BatchNo = (i + 1).ToString();
                    cWO.TbStyle = (i + 1) == QueueGrid.ColumnDefinitions.Count ? AutoScale.UserControls.uc.UserControlStyles.Right : AutoScale.UserControls.uc.UserControlStyles.Normal;
                    cWO.SetBinding(UserControls.ucWorkingOrder.MeasurementProperty, new System.Windows.Data.Binding(String.Format("WoBatchNotify_NO_{0:00}.MeasuringFlag", (i + 1))));
                    cWO.SetBinding(UserControls.ucWorkingOrder.SetTotalValueProperty, new System.Windows.Data.Binding(String.Format("WoBatchNotify_NO_{0:00}.SetTotalValue", (i + 1))));
                    cWO.SetBinding(UserControls.ucWorkingOrder.ActualTotalValueProperty, new System.Windows.Data.Binding(String.Format("WoBatchNotify_NO_{0:00}.ActualTotalValue", (i + 1))));
                    QueueGrid.Children.Add(cWO);
                    Grid.SetColumn(cWO, i);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoScale);
            }
        }

        /// <summary>
        /// 加载生产计划
        /// </summary>
        private void InitLoadWoSchedule()
        {
            // Tops the schedule grid up to WO_ListCount rows, then fills every row with a
            // ucWoSchedule. WorkOrderSechdule_Refresh relies on that invariant because it casts
            // each child of GWoSchedule to ucWoSchedule.
            try
            {
                while (GWoSchedule.RowDefinitions.Count < WO_ListCount)
                {
                    RowDefinition rd = new RowDefinition();
                    rd.Height = new GridLength(1, GridUnitType.Star);
                    GWoSchedule.RowDefinitions.Add(rd);
                }

                for (int i = 0; i < GWoSchedule.RowDefinitions.Count; i++)
                {
                    ucWoSchedule ucWO = new ucWoSchedule();
                    // Only row index WO_ListCount - 1, the eighth row, gets the bottom border
                    // style.
                    if (i + 1 == WO_ListCount)
                        ucWO.TbStyle = AutoScale.UserControls.uc.UserControlStyles.DownSide;

                    GWoSchedule.Children.Add(ucWO);
                    Grid.SetRow(ucWO, i);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoScale);
            }
        }

        #region 事件接收
        /// <summary>
        /// Ignores the work-order number and reloads the whole visible schedule.
        /// </summary>
        void semiAutoScale_EWorkOrderChange(string workOrderNo)
        {
            this.WorkOrderSechdule_Refresh();
        }
        #endregion 事件接收


        #region 导航菜单操作
        /// <summary>
        /// Menu codes not listed here are ignored. Both material and parameter codes reload the
        /// tank data on the bucket area's dispatcher. That Invoke is synchronous, so the click
        /// waits until the reload finishes.
        /// </summary>
        private void Menu1_AfterMenuClick(string MenuCode)
        {
            switch (MenuCode)
            {
                case "MaterialAndBucket": //物料与底桶
                case "FactoryParaConf": //工场部品参数
                    this.GBucketsArea.Dispatcher.Invoke(new Action(() =>
                    {
                        semiAutoScale.GetMaterialTank();
                    }), null);
                    break;
                case "SystemConfig":
                    semiAutoScale.GetScaleWeighingParams();
                    break;
                // Ends the process at once, so Window_Closing and its running-state check are not
                // consulted on this path.
                case "MainWindowClose":
                    System.Environment.Exit(0);
                    break;
            }
        }
        #endregion 导航菜单操作

        /// <summary>
        /// Only the working-order header is rebound to the current language resources; other
        /// controls are not touched here.
        /// </summary>
        private void Menu1_ChangeLang(string MenuCode)
        {
            this.WorkingOrderHead.BindResource();
        }

        private void MenuClickEvent(string pMenuNo, List<UserAuthority.Model.AuthModel> pListAuth)
        {
            base.OnMenuClickEvent(pMenuNo, pListAuth);
        }

        /// <summary>
        /// Language changes and menu clicks routed through the base window are forwarded to the
        /// menu control and the local click handler.
        /// </summary>
        protected override void OnChangeLanguage(string LanguageCode)
        {
            this.Menu1._changeLanguage(LanguageCode);
        }

        protected override void OnMenuAfterMenuClick(string MenuCode)
        {
            this.Menu1_AfterMenuClick(MenuCode);
        }

        #region 窗体开启完成以后

        /// <summary>
        /// 窗体开启完成以后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowRendered(object sender, EventArgs e)
        {
            // Menu1.MenuLoad runs before the GetMenu lookups. A null result means that menu code
            // was not found, and it is skipped. Login runs last, after the delegates are
            // registered, so the rights callback can update the buttons. Any exception here only
            // shows its message.
            try
            {
                // Reset and Setting stay disabled until ApplyButtonRights finds the matching rights after
                // login.
                this.ucFuncButton.btnReset.IsEnabled = false;

                this.ucFuncButton.btnSetting.IsEnabled = false;

                bu = new B_Api();

                // One handler serves both the authority check and the authority init callbacks, so
                // the buttons are re-evaluated on either.
                bu.SetFormAuthCheckDelegentEvent(ApplyButtonRights);
                bu.SetFormAuthInitDelegentEvent(ApplyButtonRights);

                this.Menu1.MenuLoad();

                //系统共通

                System.Windows.Controls.MenuItem mi = bu.GetMenu("M006");
                if (mi != null)
                {
                    mi.Visibility = System.Windows.Visibility.Collapsed;
                }

                System.Windows.Controls.MenuItem mi2 = bu.GetMenu("M014");
                if (mi2 != null)
                {
                    mi2.Visibility = System.Windows.Visibility.Collapsed;
                }



                System.Windows.Controls.MenuItem mi4 = bu.GetMenu("M016");
                if (mi4 != null)
                {
                    mi4.Visibility = System.Windows.Visibility.Collapsed;
                }

                System.Windows.Controls.MenuItem mi5 = bu.GetMenu("M017");
                if (mi5 != null)
                {
                    mi5.Visibility = System.Windows.Visibility.Collapsed;
                }


                System.Windows.Controls.MenuItem mi6 = bu.GetMenu("M018");
                if (mi6 != null)
                {
                    mi6.Visibility = System.Windows.Visibility.Collapsed;
                }

                System.Windows.Controls.MenuItem mi7 = bu.GetMenu("M019");
                if (mi7 != null)
                {
                    mi7.Visibility = System.Windows.Visibility.Collapsed;
                }


                System.Windows.Controls.MenuItem mi12 = bu.GetMenu("M047");
                if (mi12 != null)
                {
                    mi12.Visibility = System.Windows.Visibility.Collapsed;
                }



                bu.Login();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 操作权限设置委托
        /// </summary>
        /// <param name="p"></param>
        private void ApplyButtonRights(string[] p)
        {
            try
            {
                // Both buttons are decided from the rights of menu M037. A right matches only when
                // its AuthNo, trimmed, equals "Reset" or "Param" exactly, with the same case. For
                // example, a list holding only "Param " leaves Reset disabled and enables Setting.
                // An empty list disables both.
                List<UserAuthority.Model.AuthModel> authList = bu.GetAuthByMenuNo("M037");
                bool isAuthOk = false;
                foreach (UserAuthority.Model.AuthModel ma in authList)
                {
                    if (ma.AuthNo.Trim() == "Reset")
                    {
                        isAuthOk = true;
                        break;
                    }

                }
                this.ucFuncButton.btnReset.IsEnabled = isAuthOk;

                // The flag is reset so that a Reset match cannot carry over into the Setting
                // decision.
                isAuthOk = false;
                foreach (UserAuthority.Model.AuthModel ma in authList)
                {
                    if (ma.AuthNo.Trim() == "Param")
                    {
                        isAuthOk = true;
                        break;
                    }

                }
                this.ucFuncButton.btnSetting.IsEnabled = isAuthOk;
            }
            catch
            {
                // Rethrows the original exception with its stack, leaving handling to the caller
                // of the delegate.
                throw;
            }

        }

        #endregion

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused while the machine is InGear or OutGear. The confirmation dialog
            // appears only in other states.
            if (ucFuncButton.runningState == RunState.InGear || ucFuncButton.runningState == RunState.OutGear)
            {
                MessageBox.Show(Application.Current.FindResource("A0050").ToString());
                e.Cancel = true;
                return;
            }

            // On Yes the process exits directly instead of letting the close finish. On No the
            // close is cancelled.
            MessageBoxResult result = MessageBox.Show(Application.Current.FindResource("A0051").ToString() + "?", Application.Current.FindResource("A0049").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
                System.Environment.Exit(0);
            else
                e.Cancel = true;
        }

        /// <summary>
        /// Any unload of this window also terminates the process.
        /// </summary>
        private void Window_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Environment.Exit(0);
        }

        /// <summary>
        /// 刷新生产计划
        /// </summary>
        private void WorkOrderSechdule_Refresh()
        {
            // Can be called from the UI thread, the startup task, the B_MainForm event or the
            // Modbus event. The database query runs on the caller's thread, and all control
            // updates go through GWoSchedule's dispatcher. When the connection flag is false, an
            // error dialog is shown on the application dispatcher and nothing is changed.
            try
            {
                if (!Common.Mtd.DatabaseConnectionOK)
                {
                    App.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        WMsgBox msg = new WMsgBox("ERROR", "Database connection failure");
                        msg.ShowDialog();

                    }), null);
                    return;
                }


                B_MainForm bll = new B_MainForm();
                DataTable dt = bll.GetWorkOrderList(WO_ListCount / 2 - 1, WO_ListCount);//获取当前生产计划
                // Caps the rows used at WO_ListCount, so a 12-row result fills 8 cells and a 3-row
                // result fills 3.
                int k = dt.Rows.Count > WO_ListCount ? WO_ListCount : dt.Rows.Count;

                GWoSchedule.Dispatcher.Invoke(new Action(() =>
                {
                    int i;

                    // Clears every cell first, so that rows beyond the new result do not keep text
                    // from an earlier refresh.
                    for (i = 0; i < GWoSchedule.Children.Count; i++)
                        {
                            AutoScale.UserControls.ucWoSchedule ucWO = (AutoScale.UserControls.ucWoSchedule)GWoSchedule.Children[i];
                            ucWO.C0Text = String.Empty;
                            ucWO.C1Text = String.Empty;
                            ucWO.C2Text = String.Empty;
                            ucWO.C3Text = String.Empty;
                            ucWO.BindData();
                        }


                    int iLen = 0;
                    for (i = 0; i < k; i++)
                    {
                        AutoScale.UserControls.ucWoSchedule ucWO = (AutoScale.UserControls.ucWoSchedule)GWoSchedule.Children[i];
                        ucWO.C0Text = (i + 1).ToString();
                        ucWO.C1Text = dt.Rows[i]["WorkOrderNo"].ToString();
                        ucWO.C2Text = dt.Rows[i]["BatchNum"].ToString();
                        ucWO.C3Text = dt.Rows[i]["FormulaCode"].ToString();
                        // Pads the work-order number and the formula code to the same width. For
                        // example, "WO123" and "F1" give a width of 5, and "F1" becomes "F1"
                        // followed by three spaces.
                        iLen = ucWO.C1Text.Length > ucWO.C3Text.Length ? ucWO.C1Text.Length : ucWO.C3Text.Length;
                        ucWO.C1Text = ucWO.C1Text.PadRight(iLen, ' ');
                        ucWO.C3Text = ucWO.C3Text.PadRight(iLen, ' ');
                        // Order state "3", "2" and "1" set the Finished, Running and Waiting
                        // colours. Any other value leaves the cell's previous colour unchanged.
                        switch (dt.Rows[i]["OrderState"].ToString())
                        {
                            case "3":
                                ucWO.TbColor = AutoScale.UserControls.uc.WoScheduleColor.Finished;
                                break;
                            case "2":
                                ucWO.TbColor = AutoScale.UserControls.uc.WoScheduleColor.Running;
                                break;
                            case "1":
                                ucWO.TbColor = AutoScale.UserControls.uc.WoScheduleColor.Waiting;
                                break;
                        }
                        ucWO.BindData();
                    }

                }), null);



            }
            catch (Exception ex)
            {
                // Errors are logged under the BLL log type and are not shown to the user.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        #region 功能按钮服务

        private void FunBtn_FuntionButtonClick(object obj)
        {
            try
            {
                // The sender passes the function type boxed in obj. A value of another type fails
                // the cast, and the catch shows and logs the error.
                switch ((AutoScale.UserControls.ucFuncButton.FunctionType)obj)
                {
                    case UserControls.ucFuncButton.FunctionType.START:
                        // START does different things depending on the running state: from End it
                        // starts a work order, from ManualReady it shows the manual view, and from
                        // InGear or OutGear it calls OnS_Pause with true or false. In any other
                        // state it does nothing.
                        switch (ucFuncButton.runningState)
                        {
                            case RunState.End:
                                if (semiAutoScale != null)
                                    semiAutoScale.OnS_WorkOrderStart();
                                break;
                            case RunState.ManualReady:
                                if (semiAutoScale != null)
                                    semiAutoScale.OnS_ShowManual();
                                break;
                            case RunState.InGear:
                                if (semiAutoScale != null)
                                    semiAutoScale.OnS_Pause(true);
                                break;
                            case RunState.OutGear:
                                if (semiAutoScale != null)
                                    semiAutoScale.OnS_Pause(false);
                                break;
                        }
                        break;
                    case UserControls.ucFuncButton.FunctionType.RESET:
                        if (MessageBox.Show(Application.Current.FindResource("A0048").ToString() + "?", Application.Current.FindResource("A0049").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                        // The reset runs only after confirmation and not while the state is
                        // System. The readme entry is written before the service restarts.
                        if (semiAutoScale != null && ucFuncButton.runningState != RunState.System)
                        {
                            arrLog.Clear();
                            arrLog.Add("手动复归");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, TypeHelper.GetIns().GetDescription<LogTypeEnum>(LogTypeEnum.ManualReset));
                            semiAutoScale.OnS_SystemRestart();
                        }
                        break;
                    case UserControls.ucFuncButton.FunctionType.PARAM:
                        if (semiAutoScale != null)
                        {
                            //系统参数清单
                            semiAutoScale.OnS_ShowSystemConfig(UserAuthority.Common.Mtd.Language, AutoScale.Business.Common.SystemClass.LoadDeviceXml.listWordCodeGroupModels);
                        }
                        break;
                    case UserControls.ucFuncButton.FunctionType.AM:
                        if (semiAutoScale != null)
                        {
                            // AM calls ONS_SystemAM with false from End and with true from
                            // ManualReady. In other states it does nothing.
                            switch (ucFuncButton.runningState)
                            {
                                case RunState.End:
                                    semiAutoScale.ONS_SystemAM(false);
                                    break;
                                case RunState.ManualReady:
                                    semiAutoScale.ONS_SystemAM(true);
                                    break;
                            }
                        }
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoScale);
            }
        }

 
        #endregion 功能按钮服务
        #region Cat License flg
        /// <summary>
        /// Returns true on every call.
        /// </summary>
        bool ct_LicenseEvent()
        {
            try
            {
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
