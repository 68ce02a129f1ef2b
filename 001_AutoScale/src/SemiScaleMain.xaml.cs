/*
 * Main window of a semi-automatic scale. It builds the tank, batch-queue and work-order grids in
 * code, creates a SemiAutoScale from the serial-port setting, and binds each panel to one of that
 * object's real-time models. The work-order list is refreshed in four ways: a 15-second polling
 * task, a refresh event, a Modbus custom function code event, and the scale's work-order-change
 * event. All four go through WorkOrderSechdule_Refresh, which queries on the caller's thread and
 * marshals the grid update onto the UI dispatcher. Function buttons and menus forward to
 * SemiAutoScale methods, and login rights decide whether Reset and Param are enabled.
 */
using Common;
using AutoScale.BarcodePrint;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using AutoScale.Business.CustomMachine;
using System.Threading;
using UserAuthority.BLL;
using AutoScale.Model;
using System.Data;
using UserAuthority.DAL;
using UserAuthority.Model;
using System.Threading.Tasks;
using CustomControl;
using AutoScale.BLL;
using AutoScale.Business.Common;
using AutoScale.UserControls;


namespace AutoScale
{
    /// <summary>
    /// SemiScaleMain.xaml 的交互逻辑
    /// </summary>
    public partial class SemiScaleMain : BaseWindow
    {
        //定义logArgsList
        ArrayList arrLog;


        /// <summary>
        /// Created in Window_Loaded only after the serial settings parse. If loading throws before
        /// that, it stays null, which is why the button and key handlers check it.
        /// </summary>
        SemiAutoScale semiAutoScale;
        /// <summary>
        /// Number of rows in the work-order list. It sets the row count in InitLoadWoSchedule and
        /// the query window and display cap in WorkOrderSechdule_Refresh.
        /// </summary>
        private int WO_ListCount = 8;
        /// <summary>
        /// Created in WindowRendered. ApplyButtonRights reads menu rights through it, so that
        /// method only works once rendering has run.
        /// </summary>
        B_Api bu;
        public SemiScaleMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the grids before any DataContext is assigned, so the string-path bindings created
        /// in the Init methods resolve once the real-time models are attached below. Any exception
        /// here is shown and logged, and every step after the failing one is skipped.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {

                arrLog = new ArrayList();

                this.LineNo.Text = "#" + Mtd.MachineID;
                this.ScaleTitle.Text = string.Format( Application.Current.FindResource("W1079").ToString(), Mtd.MachineType);
                this.ErrorMsg.FontColor = UserControls.uc.CellFontColor.Red;

                #region  放一个定时任务 更新时间
                // Clock loop on a thread-pool task. It never ends on its own and stops only when
                // the process exits through Environment.Exit.
                Task t = new Task(() =>
                {
                    while (true)
                    {
                        // The task runs off the UI thread, so the text blocks can only be set
                        // through the dispatcher.
                        GridTime.Dispatcher.Invoke(new Action(() =>
                        {
                            DateTime newd = DateTime.Now;
                            EquipDate.Text = newd.ToString("yyyy/MM/dd");
                            EquipTime.Text = newd.ToString("HH:mm:ss");
                        }));

                        Thread.Sleep(1000);
                    }
                });
                t.Start();
                #endregion

                // InitLoadGridLayout must run before InitLoadWoBatch, which creates one batch
                // control per QueueGrid column.
                this.InitLoadGridLayout();
                this.InitLoadBucket();

                this.InitLoadWoBatch();


                this.InitLoadWoSchedule();

                //放一个事件接收刷新命令

                B_MainForm.ParamEventArgs pa = new B_MainForm.ParamEventArgs(delegate() { this.WorkOrderSechdule_Refresh(); });
                // A raised refresh event reloads the list at once, without waiting for the next
                // poll.
                B_MainForm.RefreshWorkOrder += pa;

                #region 生产指令表无事件通知，使用轮询
                // Polls every 15 seconds. The refresh runs its database query on this background
                // thread and only the grid update is dispatched.
                Task t1 = new Task(() =>
                {
                    while (true)
                    {
                        this.WorkOrderSechdule_Refresh();
                        Thread.Sleep(15 * 1000);
                    }
                });
                t1.Start();
                #endregion

                ScaleModel scaleModel = new ScaleModel();
                // Expected form is five comma-separated fields: port, baud rate, parity, data
                // bits, stop bits, e.g. "COM3,9600,0,8,1". int.Parse throws on a non-numeric
                // field, and the outer catch then ends loading.
                string[] tmpArray = Mtd.ScaleCOM.ToString().Split(',');
                // With any other field count, the ScaleModel keeps its default values.
                if ( tmpArray.Count() == 5)
                {
                    scaleModel.PortName = tmpArray[0];
                    scaleModel.BaudRate = int.Parse(tmpArray[1]);
                    scaleModel.Parity = int.Parse(tmpArray[2]);
                    scaleModel.DataBits = int.Parse(tmpArray[3]);
                    scaleModel.StopBits = int.Parse(tmpArray[4]);
                }
                semiAutoScale = new SemiAutoScale(scaleModel);
                // When the scale changes work order, the list is reloaded.
                semiAutoScale.EWorkOrderChange += new SemiAutoScale.WorkOrderChangeEventArgs(semiAutoScale_EWorkOrderChange);

                // The status grid and the function buttons share the same MachineRealTime object.
                // The button's runningState, read by the click and closing handlers, reflects this
                // state.
                this.gState.DataContext = semiAutoScale.MachineRealTime;
                this.ucFuncButton.DataContext = semiAutoScale.MachineRealTime;

                //绑定数据
                this.GBucketsArea.DataContext = semiAutoScale.TanksRealTime;

                //数据绑定
                this.uRealWeighing.DataContext = semiAutoScale.CurrentWorkOrder;


                // Each batch control binds to a WoBatchNotify_NO_xx property of this object
                // through the inherited DataContext.
                this.QueueGrid.DataContext = semiAutoScale.WoBatchsRealTime;


                this.ErrorMsg.DataContext = semiAutoScale.AlarmRealTime;

                //开机第一步需要对灯光亮灯熄灭
                semiAutoScale.CurrentWorkOrder.weighingLightSignal = WeighingLightSignalEnum.PowerOnStart;

                //用于Modbus Server，在收到CMD233时，发起刷新UI生产指令的指令队列
                //将CMD233扔给SemiAutoScale处理，然后翻译成Event通知此类，刷新指令队列
                try
                {
                    // Kept in its own try so a failed subscription only shows a message and the
                    // key handler below is still attached.
                    if (Mtd.UseModbusInterface)
                    {
                        Business.ModbusServer.CustomFunCodeRefreshWOEvent += new Business.ModbusServer.CustomFunCodeRefreshWOArgs(this.WorkOrderSechdule_Refresh);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

                // F8 opens manual barcode entry, see Window_KeyDown.
                this.KeyDown += new KeyEventHandler(Window_KeyDown);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// 初始化布局
        /// </summary>
        private void InitLoadGridLayout()
        {
            try
            {

                // Adds star-width columns until the count reaches Mtd.BStationNum. Columns already
                // declared in XAML count toward that total, and none are removed if there are
                // more.
                while (this.QueueGrid.ColumnDefinitions.Count < Mtd.BStationNum)
                {
                    ColumnDefinition cd = new ColumnDefinition();
                    cd.Width = new GridLength(1, GridUnitType.Star);
                    this.QueueGrid.ColumnDefinitions.Add(cd);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }

        }

        /// <summary>
        /// 初始料罐
        /// </summary>
        private void InitLoadBucket()
        {
            try
            {

                // Lays the tanks out in rows of at most six. Example: MachineType 8 gives
                // ColNumber 6 and MaxRowNumber ceil(8/6) = 2.
                int CurrentRow = 0;//当前所在行
                int ColNumber = 6;//允许的列数量
                if (Mtd.MachineType < ColNumber) ColNumber = Mtd.MachineType;

                ccBucket cc;
                ccBucket bcc;

                //最大显示的行数
                double MaxRowNumber = Math.Ceiling((double)Mtd.MachineType / ColNumber);

                // The first outer row grows by 2 stars per extra tank row while the other two
                // shrink by 1. With 2 rows the heights are 6, 3 and 3 stars, and with 1 row they
                // are 4, 4 and 4.
                this.gBuckets.RowDefinitions[0].Height = new GridLength((4) + ((MaxRowNumber - 1) * 2), GridUnitType.Star);
                this.gBuckets.RowDefinitions[1].Height = new GridLength(4 - (MaxRowNumber - 1), GridUnitType.Star);
                this.gBuckets.RowDefinitions[2].Height = new GridLength(4 - (MaxRowNumber - 1), GridUnitType.Star);


                // Each pass adds a star row for the controls and a 5-pixel separator row.
                // CurrentRow equals r, so the controls land on row 2r (0, 2, 4 …) and odd rows
                // stay as the horizontal lines.
                for (int r = 0; r < MaxRowNumber; r++)
                {
                    // Column 0 of every row holds a title bucket that shows localized labels
                    // through resource references instead of tank data.
                    cc = new ccBucket();
                    cc.SetResourceReference(CustomControl.ccBucket.TankNoProperty, "TankNo");

                    cc.SetResourceReference(CustomControl.ccBucket.MaterialNoProperty, "MaterialCode");
                    cc.SetResourceReference(CustomControl.ccBucket.MaterialStockProperty, "MaterialStorage");
                    cc.SetResourceReference(CustomControl.ccBucket.BucketStockProperty, "BucketStorage");
                    cc.BucketTitle = true;
                    cc.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                    cc.OutsideThickness = new Thickness(2, 2, 0, 2);
                    cc.InsideCornerRadius = new CornerRadius(1.5);
                    cc.InsideThickness = new Thickness(2, 2, 1, 2);

                    this.GBucketsArea.Children.Add(cc);
                    this.GBucketsArea.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    this.GBucketsArea.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5, GridUnitType.Pixel) });//主要用于画表 横线的
                    // The title column is added only once. The tank columns are added by the check
                    // in the inner loop.
                    if (r == 0) this.GBucketsArea.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    Grid.SetColumn(cc, 0);
                    Grid.SetRow(cc, r + CurrentRow);



                    // Tank number num = i + r * ColNumber. With ColNumber 6, row 1 column 1 is
                    // tank 7.
                    for (int i = 1; i <= ColNumber; i++)
                    {
                        int num = i + (r * ColNumber);
                        bcc = new ccBucket();
                        bcc.BucketTitle = false;
                        bcc.OutsideCornerRadius = new CornerRadius(3, 3, 3, 3);
                        bcc.OutsideThickness = new Thickness(0, 2, 0, 2);
                        bcc.InsideCornerRadius = new CornerRadius(1.5);
                        bcc.InsideThickness = new Thickness(1, 2, 1, 2);
                        if (i == ColNumber)
                        {
                            bcc.InsideThickness = new Thickness(1, 2, 2, 2);
                            bcc.OutsideThickness = new Thickness(0, 2, 2, 2);
                        }
                        bcc.ShowBucketLock = Visibility.Collapsed;
                        bcc.TankNo = num.ToString();

                        // The path is relative to TanksRealTime, inherited from GBucketsArea.
                        // Format {0:00} pads to two digits, so tank 7 binds to
                        // TankNotify_NO_07.MaterialNo.
                        bcc.SetBinding(ccBucket.MaterialNoProperty, String.Format("TankNotify_NO_{0:00}.MaterialNo", num));

                        bcc.SetBinding(ccBucket.MeasurementProperty, String.Format("TankNotify_NO_{0:00}.MeasuringFlag", num));
                        bcc.SetBinding(ccBucket.MeasurementEndProperty, String.Format("TankNotify_NO_{0:00}.MeasuringEndFlag", num));

                        bcc.SetBinding(ccBucket.LowLevelProperty, String.Format("TankNotify_NO_{0:00}.LowLevel", num));
                        bcc.SetBinding(ccBucket.BucketStockProperty, String.Format("TankNotify_NO_{0:00}.BucketStock", num));
                        bcc.SetBinding(ccBucket.MaterialStockProperty, String.Format("TankNotify_NO_{0:00}.MaterialStock", num));
                        this.GBucketsArea.Children.Add(bcc);
                        // Adds columns only during the first row, ending with ColNumber + 1
                        // columns, title column included.
                        if (this.GBucketsArea.ColumnDefinitions.Count <= ColNumber)
                            this.GBucketsArea.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        Grid.SetColumn(bcc, i);
                        Grid.SetRow(bcc, r + CurrentRow);

                    }

                    CurrentRow += 1;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }

        }


        /// <summary>
        /// 制作每盘的容器
        /// </summary>
        private void InitLoadWoBatch()
        {
            try
            {

                // One ucWorkingOrder per QueueGrid column, numbered from 1. The last one gets the
                // RightBoss style to close the right edge.
                for (int i = 0; i < this.QueueGrid.ColumnDefinitions.Count; i++)
                {
                    ucWorkingOrder uc = new ucWorkingOrder();
                    int batchNo = i + 1;
                    uc.BatchNo = batchNo.ToString();
                    uc.TbStyle = (batchNo == this.QueueGrid.ColumnDefinitions.Count ? UserControls.uc.UserControlStyles.RightBoss
                                                                        : UserControls.uc.UserControlStyles.Normal);

                    // Batch 3, for example, binds to WoBatchNotify_NO_03 on WoBatchsRealTime.
                    uc.SetBinding(ucWorkingOrder.MeasurementProperty, new Binding(String.Format("WoBatchNotify_NO_{0:00}.MeasuringFlag", batchNo)));


                    uc.SetBinding(ucWorkingOrder.SetTotalValueProperty, new Binding(String.Format("WoBatchNotify_NO_{0:00}.SetTotalValue", batchNo)));
                    uc.SetBinding(ucWorkingOrder.ActualTotalValueProperty, new Binding(String.Format("WoBatchNotify_NO_{0:00}.ActualTotalValue", batchNo)));

                    this.QueueGrid.Children.Add(uc);
                    Grid.SetColumn(uc, i);


                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 制作生产指令列表的容器
        /// </summary>
        private void InitLoadWoSchedule()
        {
            try
            {

                // Pads the rows up to WO_ListCount. A control is then made for every row,
                // including any extra rows declared in XAML.
                while (this.GWoSchedule.RowDefinitions.Count < WO_ListCount)
                {
                    RowDefinition rd = new RowDefinition();
                    rd.Height = new GridLength(1, GridUnitType.Star);
                    this.GWoSchedule.RowDefinitions.Add(rd);
                }

                for (int i = 0; i < this.GWoSchedule.RowDefinitions.Count; i++)
                {
                    ucWoSchedule uc = new ucWoSchedule();
                    // Only the row at index WO_ListCount - 1 gets the DownSide style.
                    if ((i + 1) == this.WO_ListCount) uc.TbStyle = UserControls.uc.UserControlStyles.DownSide;
                    this.GWoSchedule.Children.Add(uc);
                    Grid.SetRow(uc, i);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }


        /// <summary>
        /// 生产指令变更时刷新生产指令列表
        /// </summary>
        /// <param name="workOrderNo"></param>
        void semiAutoScale_EWorkOrderChange(string workOrderNo)
        {
            // The work-order number argument is not used, and the whole list is reloaded.
            this.WorkOrderSechdule_Refresh();
        }

        #region 菜单控制
        private void Menu1_AfterMenuClick(string MenuCode)
        {
            // Menu codes are matched as exact strings. Unknown codes are ignored.
            switch (MenuCode)
            {
                case "MaterialAndBucket":
                    // Dispatcher.Invoke runs the tank reload on the UI thread, synchronously if
                    // the caller is already on it.
                    this.GBucketsArea.Dispatcher.Invoke(new Action(() =>
                    {
                        semiAutoScale.GetMaterialTank();//取得缓存的料罐信息
                    }));
                    break;
                case "BucketStock":
                    // false is passed through unchanged to GetBucketStock.
                    semiAutoScale.GetBucketStock(false);
                    break;
                case "MaterialStock":
                    semiAutoScale.GetMaterialStock();
                    break;
                case "FactoryParaConf": //工厂调试
                    this.GBucketsArea.Dispatcher.Invoke(new Action(() =>
                    {
                        semiAutoScale.GetMaterialTank();//取得缓存的料罐信息，因为工厂调试数据，会跟系统的不一样，所以需要再次使用传统的数据库更新
                    }));
                    break;
                case "SystemConfig":
                    semiAutoScale.GetScaleWeighingParams();//使用单称参数刷新界面
                    break;
                case "MainWindowClose":
                    // Menu close calls the closing handler with null arguments. The handler only
                    // touches e when it is not null.
                    this.Window_Closing(null, null);
                    break; 
                default:
                    break;

            }
        }
        private void Menu1_ChangeLang(string MenuCode)
        {
            // Re-applies the localized resources of the batch-queue header after a language
            // switch.
            this.WorkingOrderHead.BindResource();
        }
        #endregion

        //菜单点击
        private void MenuClickEvent(string pMenuNo, List<AuthModel> pListAuth)
        {
            // Menu clicks are handled by the base window, which later calls back through
            // OnMenuAfterMenuClick.
            base.OnMenuClickEvent(pMenuNo, pListAuth);
        }

        //变更语言刷新语言显示
        protected override void OnChangeLanguage(string LanguageCode)
        {
            // Passes the new language code to the menu control.
            this.Menu1._changeLanguage(LanguageCode);
        }

        protected override void OnMenuAfterMenuClick(string MenuCode)
        {
            // Routes the base window's post-click notification into the local menu switch.
            Menu1_AfterMenuClick(MenuCode);
        }

        private void WindowRendered(object sender, EventArgs e)
        {
            try
            {
                // Reset and Param stay disabled until ApplyButtonRights grants them from the M037 rights
                // after login.
                ucFuncButton.btnReset.IsEnabled = false;
                ucFuncButton.btnSetting.IsEnabled = false;
                // Both callbacks are registered before MenuLoad and Login, so the button rights
                // are applied by the time login completes.
                bu = new B_Api();//用户加锁模式
                bu.SetFormAuthCheckDelegentEvent(ApplyButtonRights);
                bu.SetFormAuthInitDelegentEvent(ApplyButtonRights);

                //加载菜单
                this.Menu1.MenuLoad();

                //根据防呆配置，调整菜单
                System.Windows.Controls.MenuItem mi = this.bu.GetMenu("M007");
                if (mi != null)
                {
                    // M007 and M041 are mutually exclusive: M007 is shown only when
                    // Mtd.FoolProofing is set, and M041 only when it is not. A menu that GetMenu
                    // does not return is left alone.
                    mi.Visibility = (Mtd.FoolProofing)? Visibility.Visible : Visibility.Collapsed;
                }
                mi = this.bu.GetMenu("M041");
                if (mi != null)
                {
                    mi.Visibility = (Mtd.FoolProofing) ? Visibility.Collapsed : Visibility.Visible;
                }

                //登陆系统
                bu.Login();
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Used for both the auth-check and auth-init callbacks. The argument is ignored, and each
        /// call recomputes both buttons from the current rights under menu M037.
        /// </summary>
        private void ApplyButtonRights(string[] p)
        {
            try
            {
                //依据权限设定复归与参数按钮
                List<AuthModel> authModelList = bu.GetAuthByMenuNo("M037");
                bool enabled = false;
                foreach (AuthModel auth in authModelList)
                {
                    // Rights are matched after trimming, so " Reset " also enables the button. A
                    // missing right leaves the button disabled rather than keeping its old state.
                    if (auth.AuthNo.Trim() == "Reset")
                    {
                        enabled = true;
                        break;
                    }
                }
                ucFuncButton.btnReset.IsEnabled = enabled;

                enabled = false;
                foreach (AuthModel auth in authModelList)
                {
                    if (auth.AuthNo.Trim() == "Param")
                    {
                        enabled = true;
                        break;
                    }
                }
                ucFuncButton.btnSetting.IsEnabled = enabled;
            }
            catch
            {
                // Exceptions are rethrown to the caller that invoked the callback.
                throw;
            }
        }

        /// <summary>
        /// Reached both as the window's Closing handler and from the MainWindowClose menu with null
        /// arguments.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused while a batch is starting, running or paused. The event is
            // cancelled and the exit confirmation is skipped.
            if (this.ucFuncButton.runningState == RunState.AT_START || this.ucFuncButton.runningState == RunState.AT_RUNNING || this.ucFuncButton.runningState == RunState.AT_STOP)
            {
                MessageBox.Show(Application.Current.FindResource("A0050").ToString());
                if (e != null) e.Cancel = true;
            }
            else
            {
                MessageBoxResult exit;
                // On Yes the whole process is ended, which also stops the clock and polling tasks.
                // On No a real Closing event is cancelled.
                exit = MessageBox.Show(Application.Current.FindResource("A0051").ToString() + "?", Application.Current.FindResource("A0049").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (exit == MessageBoxResult.Yes)
                    System.Environment.Exit(0);
                else if (e != null)
                    e.Cancel = true;
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading the window also ends the process.
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Called from the UI thread and from background tasks. Only the part inside
        /// GWoSchedule.Dispatcher.Invoke touches controls, so the query must stay outside it.
        /// </summary>
        private void WorkOrderSechdule_Refresh()
        {
            try
            {
                // While the connection flag is false, each call shows a modal error dialog and
                // skips the query. From the polling task that happens every 15 seconds.
                if (!Mtd.DatabaseConnectionOK)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {

                        WMsgBox MBox;
                        MBox = new WMsgBox("ERROR", "Database connection failure");
                        MBox.ShowDialog();
                    }));
                    return;             
                }

                B_MainForm bll = new B_MainForm();
                // With WO_ListCount 8, the arguments are 8/2 - 1 = 3 and 8. Integer division drops
                // any remainder.
                DataTable dt=bll.GetWorkOrderList(WO_ListCount/2-1, WO_ListCount);
                // k caps the rows shown at WO_ListCount, so extra rows from the query are ignored.
                int k = dt.Rows.Count > WO_ListCount ? WO_ListCount : dt.Rows.Count;
                this.GWoSchedule.Dispatcher.Invoke(new Action(() =>
                {
                    // Clears every row first, so rows beyond k end up blank. TbColor is not reset
                    // here.
                    for (int i = 0; i < this.GWoSchedule.Children.Count; i++)
                    {
                        ucWoSchedule uc = (ucWoSchedule)this.GWoSchedule.Children[i];
                        uc.C0Text = string.Empty;
                        uc.C1Text = string.Empty;
                        uc.C2Text = string.Empty;
                        uc.C3Text = string.Empty;
                        uc.BindData();
                    }
                    int maxLength = 0;

                    for (int i = 0; i < k; i++ )
                    {
                         

                        // The cast assumes every GWoSchedule child is a ucWoSchedule, as
                        // InitLoadWoSchedule builds it.
                        ucWoSchedule uc = (ucWoSchedule)this.GWoSchedule.Children[i];
                        uc.C0Text = (i + 1).ToString();
                        uc.C1Text = dt.Rows[i]["WorkOrderNo"].ToString();
                        uc.C2Text = dt.Rows[i]["BatchNum"].ToString();
                        uc.C3Text = dt.Rows[i]["FormulaCode"].ToString();
                        // Both columns are padded to the longer of the two. For example, "WO1234"
                        // and "F12" give maxLength 6 and C3Text "F12   ".
                        maxLength = uc.C1Text.Length > uc.C3Text.Length ? uc.C1Text.Length : uc.C3Text.Length;
                        uc.C1Text = uc.C1Text.PadRight(maxLength, ' ');
                        uc.C3Text = uc.C3Text.PadRight(maxLength, ' ');
                        // OrderState 1 means waiting, 2 running and 3 finished. Any other value
                        // keeps whatever color the row had from an earlier refresh.
                        switch (dt.Rows[i]["OrderState"].ToString())
                        {
                            case "3":
                                uc.TbColor = UserControls.uc.WoScheduleColor.Finished;
                                break;
                            case "2":
                                uc.TbColor = UserControls.uc.WoScheduleColor.Running;
                                break;
                            case "1":
                                uc.TbColor = UserControls.uc.WoScheduleColor.Waiting;
                                break;
                            default:
                                break;
                        }
                        uc.BindData();
                        

                    }
                }));


            }
            catch (Exception e1)
            {
                // Refresh failures are only logged at INFO level, and the list keeps its previous
                // contents.
                Log.GetIns().WriteErrorLog(e1, Log.LogType.INFO);
            }
        }
        private void FunBtn_FuntionButtonClick(object obj)
        {
            try
            {
                // The meaning of START depends on the current running state shown by the button
                // control.
                switch ((ucFuncButton.FunctionType)obj)
                {
                    case ucFuncButton.FunctionType.START:
                        switch (ucFuncButton.runningState)
                        {
                            case RunState.AT_CONFIGURED:
                                if (semiAutoScale != null)
                                {
                                    // From the configured state, START begins the current work
                                    // order.
                                    semiAutoScale.OnS_WorkOrderStart();
                                }
                                break;
                            case RunState.AT_MANUAL:
                                if (semiAutoScale != null)
                                {
                                    semiAutoScale.OnS_ShowManual(); 
                                }
                                break;
                            case RunState.AT_RUNNING:
                                if (semiAutoScale != null)
                                {
                                    // While running, START pauses with true. In the stopped state
                                    // it resumes with false. While starting it does nothing.
                                    semiAutoScale.OnS_Pause(true);
                                }
                                break;
                            case RunState.AT_STOP:
                                if (semiAutoScale != null)
                                {
                                    semiAutoScale.OnS_Pause(false);
                                }
                                break;
                            case RunState.AT_START:
                                break;
                            default:
                                break;
                        }
                        break;
                    case ucFuncButton.FunctionType.RESET:
                        //按下系统复归
                        if (MessageBox.Show(Application.Current.FindResource("A0048").ToString() + "?", Application.Current.FindResource("A0049").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            //点击系统复归
                            if (semiAutoScale != null && ucFuncButton.runningState != RunState.INITIALIZING)
                            {
                                // arrLog is reused: it is cleared so each reset writes a single
                                // entry.
                                arrLog.Clear();
                                arrLog.Add( "手动复归");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO_BUTTON_CLICK, TypeHelper.GetIns().GetDescription(LogTypeEnum.RESTART));

                                semiAutoScale.OnS_SystemRestart();
                            }
                        }
                        break;
                    case ucFuncButton.FunctionType.PARAM:
                        if (semiAutoScale != null)
                        {
                            // Passes the current language and the loaded word-code groups to the
                            // configuration screen.
                            semiAutoScale.OnS_ShowSystemConfig(UserAuthority.Common.Mtd.Language, Business.Common.SystemClass.LoadDeviceXml.listWordCodeGroupModels);
                        }
                        break;
                    case ucFuncButton.FunctionType.AM:
                        if (semiAutoScale != null)
                        {
                            // AM switches mode: from configured it calls ONS_SystemAM(false), and
                            // from manual it calls ONS_SystemAM(true). Other states are ignored.
                            switch (ucFuncButton.runningState)
                            {
                                case RunState.AT_CONFIGURED:
                                    this.semiAutoScale.ONS_SystemAM(false);
                                    break;
                                case RunState.AT_MANUAL:
                                    this.semiAutoScale.ONS_SystemAM(true);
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        private bool ct_LicenseEvent()
        {
            try
            {
                // Returns true.
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only F8 is handled. It opens the manual barcode dialog and feeds its completed
                // entry into SemiAutoScale.ManualBarcode_DataReceived.
                switch (e.Key)
                {
                    case Key.F8:
                        if (this.semiAutoScale != null)
                        {
                            ManualBarcode mb = new ManualBarcode();
                            mb.manualBarcodeComplete += new ManualBarcode.ManualBarcodeComplete(this.semiAutoScale.ManualBarcode_DataReceived);
                            mb.ShowDialog();
                        }
                        break;
                    default:
                        break;

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }


}
