/*
 * A WPF window drives a manual bucket-scale station. On load it starts a once-per-second clock
 * loop, builds one tile per tank bound to the tank real-time data, and builds fixed work-order
 * rows that a background task and several refresh events then fill from the database. It parses
 * the serial-port settings for the scale, creates the business object, and binds the state,
 * buttons, tanks and weighing grid to its real-time objects. Menu authority enables the Reset and
 * Setting buttons. Closing is refused while the machine is ready, running or paused; otherwise the
 * process is terminated.
 */
using AutoScale.Business;
using Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AutoScale.Model;
using System.Threading.Tasks;
using AutoScale.BLL;
using System.Data;
using System.Collections;
using System.Windows.Threading;
using UserAuthority.BLL;
using CustomControl;
using UserAuthority.Common;
using UserAuthority.Model;
using System.Collections.Generic;
using System.ComponentModel;
using AutoScale.UserControls;
using Mtd = Common.Mtd;

namespace AutoScale
{
    /// <summary>
    /// ManualScaleBuckets.xaml 的交互逻辑
    /// </summary>
    public partial class ManualScaleBuckets : BaseWindow
    {
        /// <summary>
        /// Shared buffer of log lines handed to WriteReadmeLog; it is created in Window_Loaded and
        /// replaced or cleared before each start or reset entry.
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// Business object for the scale, created in Window_Loaded; it stays null if loading fails
        /// before that point, which is why the button and key handlers check it.
        /// </summary>
        private AutoScale.Business.CustomMachine.ManualScaleBuckets manualScale;
        /// <summary>
        /// Number of work-order rows shown; InitLoadWoSchedule creates at least this many rows and
        /// WorkOrderSechdule_Refresh fills no more than this many.
        /// </summary>
        private int WO_ListCount = 8;
        /// <summary>
        /// Authority and menu API; used to register the rights callbacks, look up menus and log in.
        /// </summary>
        private B_Api bu = new B_Api();

        public ManualScaleBuckets()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order of steps matters: the tank tiles and work-order rows are created before any
        /// data is bound or loaded, because WorkOrderSechdule_Refresh casts and indexes the rows
        /// that InitLoadWoSchedule adds.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                arrLog = new ArrayList();
                
                // Machine number shown with a leading '#'.
                LineNo.Text = "#" + Mtd.MachineID;

                //load machine ID & Type
                ScaleTitle.Text = string.Format(System.Windows.Application.Current.FindResource("W1079").ToString(), Mtd.MachineType);
                // Error messages are drawn in red.
                ErrorMsg.FontColor = UserControls.uc.CellFontColor.Red;
                //initial 時間
                Task taskInitDateTime = new Task(() =>
                {
                    // The loop has no exit condition; it ends only with the process, which
                    // Window_Closing and Window_Unloaded end via Environment.Exit.
                    while (true)
                    {
                        // The loop runs on a pool thread, so the date and time text is set through
                        // the grid's dispatcher.
                        GridTime.Dispatcher.Invoke(new Action(() =>
                        {
                            DateTime d = DateTime.Now;
                            EquipDate.Text = d.ToString( "yyyy/MM/dd");
                            EquipTime.Text = d.ToString("HH:mm:ss");
                        }));

                        // One update per second keeps the seconds field current.
                        System.Threading.Thread.Sleep(1000);
                    }
                });
                taskInitDateTime.Start();

                // Tiles use relative binding paths, so they can be created before
                // GBucketsArea.DataContext is set further down.
                InitLoadBucket();
                //initial WO List
                InitLoadWoSchedule();
                //Work Order 更新
                AutoScale.BLL.B_MainForm.RefreshWorkOrder += new B_MainForm.ParamEventArgs(() => { WorkOrderSechdule_Refresh(); });
                // The first load of work orders runs off the UI thread; the database check repeats
                // the one inside WorkOrderSechdule_Refresh, and on failure shows the error box
                // through the application dispatcher.
                Task taskWoList = new Task(() =>
                {
                    if (!Mtd.DatabaseConnectionOK)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                            new WMsgBox("ERROR", "Database connection failure").ShowDialog();
                        }));
                        return;
                    }
                    else
                        WorkOrderSechdule_Refresh();
                });
                taskWoList.Start();



                // initial Scale
                ScaleModel sModel = new ScaleModel();

                // The setting must split into exactly five comma-separated parts, for example
                // "COM3,9600,0,8,1" gives port COM3, baud 9600, parity 0, 8 data bits and 1 stop
                // bit. With any other count the model keeps its defaults.
                string[] obj_COM = Mtd.ScaleCOM.ToString().Split(',');
                if (obj_COM.Count() == 5)
                {
                    sModel.PortName = obj_COM[0];
                    // A non-numeric part makes int.Parse throw; the outer catch then shows and
                    // logs the error, manualScale stays null, and the bindings, Modbus
                    // subscription and key handler below are never set.
                    sModel.BaudRate = int.Parse(obj_COM[1]);
                    sModel.Parity = int.Parse(obj_COM[2]);
                    sModel.DataBits = int.Parse(obj_COM[3]);
                    sModel.StopBits = int.Parse(obj_COM[4]);
                }

                manualScale = new AutoScale.Business.CustomMachine.ManualScaleBuckets(sModel);

                // A work-order change reported by the scale logic reloads the schedule rows.
                manualScale.EWorkOrderChange += new AutoScale.Business.CustomMachine.ManualScaleBuckets.WorkOrderChangeEventArgs(semiAutoScale_EWorkOrderChange);

                // The state panel and function buttons share the machine real-time object; the
                // tank tiles bind their TankNotify_NO_xx paths against the tank real-time object.
                gState.DataContext = manualScale.MachineRealTime;
                PART_FunButton.DataContext = manualScale.MachineRealTime;
                GBucketsArea.DataContext = manualScale.TanksRealTime;

                //last running info
                uRealWeighing.DataContext = manualScale.CurrentWorkOrder;
                // The weighing grid lists the formula details of the current work order.
                dgWeigtinglist.DataContext = manualScale.CurrentWorkOrder.listFormulaDetails;

                //set dg head value depend on unit
                if (Mtd.WeightUnitKg == false)
                {
                    // When WeightUnitKg is false, the alternate resource keys ending in "2" are
                    // used for the set-value, weighing-value and tolerance headers.
                    this.dgnSetValue.Text = System.Windows.Application.Current.FindResource("SetValue2").ToString();
                    this.dgnWeighingValue.Text = System.Windows.Application.Current.FindResource("WeighingValue2").ToString();
                    this.dgnTolerance.Text = System.Windows.Application.Current.FindResource("Tolerance2").ToString();
                }
                else
                {
                    this.dgnSetValue.Text = System.Windows.Application.Current.FindResource("SetValue").ToString();
                    this.dgnWeighingValue.Text = System.Windows.Application.Current.FindResource("WeighingValue").ToString();
                    this.dgnTolerance.Text = System.Windows.Application.Current.FindResource("Tolerance").ToString();
                }
                // This inner try keeps a failure while subscribing to the Modbus refresh event
                // from skipping the key handler registration below.
                try
                {
                    if (Mtd.UseModbusInterface)
                    {
                        ModbusServer.CustomFunCodeRefreshWOEvent += new ModbusServer.CustomFunCodeRefreshWOArgs(this.WorkOrderSechdule_Refresh);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);                    
                }

                // Attached last, so the F8 barcode dialog is only available once the scale object
                // exists.
                KeyDown += Window_KeyDown;                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                //Log = err
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RollBackLog);
            }
        }


        /// <summary>
        /// 倉筒初始化
        /// </summary>
        private void InitLoadBucket()
        {
            // Tank tiles are laid out in one row when MachineType is 10 or less, and in two rows
            // otherwise. For MachineType 16: iRowCount 2 and iMaxBucket = ceil(16 / 2) = 8. Row 0
            // then shows tanks 1,3,…,15 and row 1 shows tanks 2,4,…,16. For MachineType 6: one row
            // with tanks 1 to 6.
            try
            {

                int iRow = 0;
                int iMaxBucket = 10;
                double iRowCount = 1;
                if (Mtd.MachineType > iMaxBucket)
                {
                    iRowCount = 2;
                    iMaxBucket = (int)Math.Ceiling(Convert.ToDouble(Mtd.MachineType) / 2);
                }
                else
                {
                    iMaxBucket = Mtd.MachineType;
                }

                // The outer row gets 2 star for one tank row and 3 star for two, so the area grows
                // with the second row.
                gBuckets.RowDefinitions[0].Height = new GridLength(2 + (iRowCount - 1), GridUnitType.Star);

                for (int row = 0; row < iRowCount; row++)
                {
                    CustomControl.ccBucket ccBucketTemp;
                    // Each tank row starts with a header tile in column 0 whose labels come from
                    // resources rather than from bindings.
                    CustomControl.ccBucket ccBucket = new CustomControl.ccBucket();
                    ccBucket.SetResourceReference(CustomControl.ccBucket.TankNoProperty, "TankNo");
                    ccBucket.SetResourceReference(CustomControl.ccBucket.MaterialNoProperty, "MaterialCode");
                    ccBucket.SetResourceReference(CustomControl.ccBucket.MaterialStockProperty, "MaterialStorage");
                    ccBucket.BucketTitle = true;
                    ccBucket.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                    ccBucket.OutsideThickness = new Thickness(2, 2, 0, 2);
                    ccBucket.InsideCornerRadius = new CornerRadius(1.5);
                    ccBucket.InsideThickness = new Thickness(2, 2, 1, 2);
                    GBucketsArea.Children.Add(ccBucket);
                    // Two grid rows are added for each tank row: a star row for the tiles and a
                    // 1-pixel separator. Tiles are placed at row + iRow, which is 0 for the first
                    // row and 2 for the second, so the separator at 1 lies between them.
                    GBucketsArea.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    GBucketsArea.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Pixel) });
                    // The header column is only added once; the second tank row reuses the columns
                    // created by the first.
                    if (row == 0) GBucketsArea.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    Grid.SetColumn(ccBucket, 0);
                    Grid.SetRow(ccBucket, row + iRow);
                    for (int i = 1; i <= iMaxBucket; i++)
                    {
                        int countValue = 0;
                        if (iRowCount > 1)
                        {
                            // Even rows take odd tank numbers and odd rows take even ones: i = 3
                            // gives tank 5 in row 0 and tank 6 in row 1.
                            if (row % 2 == 0)
                                countValue = i * 2 - 1;
                            else
                                countValue = i * 2;

                        }
                        else
                            countValue = i;

                        ccBucketTemp = new CustomControl.ccBucket();
                        ccBucketTemp.BucketTitle = false;
                        ccBucketTemp.OutsideCornerRadius = new CornerRadius(3, 3, 3, 3);
                        ccBucketTemp.OutsideThickness = new Thickness(0, 2, 0, 2);
                        ccBucketTemp.InsideCornerRadius = new CornerRadius(1.5);
                        ccBucketTemp.InsideThickness = new Thickness(1, 2, 1, 2);
                        // The last tile in a row gets a right border of 2 so that the frame of the
                        // row is closed.
                        if (i == iMaxBucket)
                        {
                            ccBucketTemp.InsideThickness = new Thickness(1, 2, 2, 2);
                            ccBucketTemp.OutsideThickness = new Thickness(0, 2, 2, 2);
                        }
                        //倉筒初始化
                        ccBucketTemp.ShowBucketLock= Mtd.FoolProofing ? Visibility.Visible : Visibility.Collapsed;
                        ccBucketTemp.TankNo = countValue.ToString();
                        // The {0:00} format pads the number to two digits, so tank 3 binds to
                        // TankNotify_NO_03.MaterialNo; a different property name would leave the
                        // tile blank without raising an error.
                        ccBucketTemp.SetBinding(CustomControl.ccBucket.MaterialNoProperty, string.Format("TankNotify_NO_{0:00}.MaterialNo", countValue));
                        ccBucketTemp.SetBinding(CustomControl.ccBucket.MeasurementProperty, string.Format("TankNotify_NO_{0:00}.MeasuringFlag", countValue));
                        ccBucketTemp.SetBinding(CustomControl.ccBucket.MeasurementEndProperty, string.Format("TankNotify_NO_{0:00}.MeasuringEndFlag", countValue));
                        ccBucketTemp.SetBinding(CustomControl.ccBucket.LowLevelProperty, string.Format("TankNotify_NO_{0:00}.LowLevel", countValue));
                        ccBucketTemp.SetBinding(CustomControl.ccBucket.MaterialStockProperty, string.Format("TankNotify_NO_{0:00}.BucketNoStock", countValue));
                        ccBucketTemp.SetBinding(CustomControl.ccBucket.BucketUnLockProperty, string.Format("TankNotify_NO_{0:00}.BucketNoLock", countValue));
                        // In the two-row layout each tile sets RowHeight1 to 10 star.
                        if (iRowCount > 1)
                            ccBucketTemp.RowHeight1 = new GridLength(10, GridUnitType.Star);
                        GBucketsArea.Children.Add(ccBucketTemp);
                        // Columns are only added until there are iMaxBucket + 1 of them (header
                        // plus tanks); the second row finds them already present.
                        if (GBucketsArea.ColumnDefinitions.Count <= iMaxBucket)
                            GBucketsArea.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        Grid.SetColumn(ccBucketTemp, i);
                        Grid.SetRow(ccBucketTemp, row + iRow);
                    }
                    iRow++;
                }

            }
            catch (Exception ex)
            {
                //Log = err
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RollBackLog);
            }
        }

        /// <summary>
        /// load Work Order List
        /// </summary>
        private void InitLoadWoSchedule()
        {
            try
            {
                // Rows defined in XAML are kept; rows are only added until there are WO_ListCount
                // of them.
                while (GWoSchedule.RowDefinitions.Count < WO_ListCount)
                {
                    RowDefinition rDef = new RowDefinition();
                    rDef.Height = new GridLength(1, GridUnitType.Star);
                    GWoSchedule.RowDefinitions.Add(rDef);
                }

                // One schedule control goes into each row, so GWoSchedule.Children lines up by
                // index with the rows that WorkOrderSechdule_Refresh writes to.
                for (int r1 = 0; r1 < GWoSchedule.RowDefinitions.Count; r1++)
                {
                    UserControls.ucWoSchedule ucWo = new UserControls.ucWoSchedule();
                    // Only the row at position WO_ListCount (the eighth) gets the DownSide style.
                    if (r1 + 1 == WO_ListCount)
                        ucWo.TbStyle = uc.UserControlStyles.DownSide;
                    GWoSchedule.Children.Add(ucWo);
                    Grid.SetRow(ucWo, r1);
                }
            }
            catch (Exception ex)
            {
                //Log = err
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RollBackLog);
            }
        }





        /// <summary>
        /// WorkOrderChange
        /// </summary>
        /// <param name="workOrderNo"></param>
        private void semiAutoScale_EWorkOrderChange(string workOrderNo)
        {
            // The work-order number passed in is ignored; the whole list is reloaded.
            WorkOrderSechdule_Refresh();
        }





        /// <summary>
        /// menu after click event
        /// </summary>
        /// <param name="MenuCode"></param>
        private void Menu1_AfterMenuClick(string MenuCode)
        {
            // Codes that do not match a case are ignored.
            switch (MenuCode)
            {
                case "MaterialAndBucket": //物料+倉筒ID倉筒物料表
                    // Tank material data is reloaded through the bucket area's dispatcher, so any
                    // UI updates it triggers happen on that thread.
                    GBucketsArea.Dispatcher.Invoke(new Action(() =>
                    {
                        manualScale.GetMaterialTank();
                    }));
                    break;
                case "BucketStock": //物料自動庫存通知
                    // The stock reload is called directly with false.
                    manualScale.GetMaterialStock(false);
                    break;
                case "FactoryParaConf": //Factory ParaConf
                    GBucketsArea.Dispatcher.Invoke(new Action(() =>
                    {
                        manualScale.GetMaterialTank();
                    }));
                    break;
                case "SystemConfig":
                    // After the system configuration menu, the weighing parameters are read again.
                    manualScale.GetScaleWeighingParams();
                    break;
                case "MainWindowClose":
                    Application.Current.MainWindow.Close();
                    break;
            }
        }



        private void Menu1_ChangeLang(string MenuCode)
        {
        }

        /// <summary>
        /// Passes the menu number and its authority list to the base window.
        /// </summary>
        private void MenuClickEvent(string pMenuNo, List<AuthModel> pListAuth)
        {
            base.OnMenuClickEvent(pMenuNo, pListAuth);
        }

        /// <summary>
        /// 改變視窗語言
        /// </summary>
        /// <param name="LanguageCode">語言id</param>
        protected override void OnChangeLanguage(string LanguageCode)
        {
            // The language change is forwarded to the menu control.
            Menu1._changeLanguage(LanguageCode);
        }

        /// <summary>
        /// 點擊 Menu
        /// </summary>
        /// <param name="MenuCode">Menu code</param>
        protected override void OnMenuAfterMenuClick(string MenuCode)
        {
            // Menu clicks reported to the base window go through the same switch as the local menu
            // handler.
            Menu1_AfterMenuClick(MenuCode);
        }




        private void WindowRendered(object sender, EventArgs e)
        {
            try
            {
                // Nothing runs in the designer, where authority and login must not be invoked.
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    //user staff the same as master
                    UserAuthority.Common.Mtd.IsUseFinger = global::Common.Mtd.IsUseFinger;
                    // The fingerprint flags are copied into the authority library's own settings
                    // before the menu is loaded and the login starts.
                    UserAuthority.Common.Mtd.IsFingerLogin = Mtd.IsFingerLogin;
                    // The same rights routine is registered for both the init and the check
                    // callbacks, and both are set before MenuLoad and Login.
                    bu.SetFormAuthCheckDelegentEvent(this.ApplyButtonRights);
                    bu.SetFormAuthInitDelegentEvent(this.ApplyButtonRights);
                    Menu1.MenuLoad();
                    // Exactly one of menus M007 and M041 is shown, depending on FoolProofing. A
                    // null check covers a menu that does not exist.
                    MenuItem menu1 = bu.GetMenu("M007");
                    if (menu1 != null)
                    {
                        menu1.Visibility = Mtd.FoolProofing ? Visibility.Visible : Visibility.Collapsed;
                    }
                    menu1 = bu.GetMenu("M041");
                    if (menu1 != null)
                    {
                        menu1.Visibility = Mtd.FoolProofing ? Visibility.Collapsed : Visibility.Visible;
                    }
                    bu.Login();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// The argument is not used. The M037 authority list is searched by trimmed AuthNo: an
        /// entry "Reset" enables btnReset and an entry "Param" enables btnSetting. An empty list
        /// disables both buttons.
        /// </summary>
        private void ApplyButtonRights(String[] p)
        {
            try
            {
                List<AuthModel> lstAuth = bu.GetAuthByMenuNo("M037");
                bool b = false;
                //M037 Reset
                foreach (AuthModel subAuth in lstAuth)
                {
                    if (subAuth.AuthNo.Trim() == "Reset")
                    {
                        b = true;
                        break;
                    }
                }
                btnReset.IsEnabled = b;

                b = false;
                //M037 Param
                foreach (AuthModel subAuth in lstAuth)
                {
                    if (subAuth.AuthNo.Trim() == "Param")
                    {
                        b = true;
                        break;
                    }
                }
                btnSetting.IsEnabled = b;

            }
            catch
            {
                throw;
            }
        }




        /// <summary>
        /// Closing is refused while the machine is ready, running or paused. Otherwise the user
        /// must confirm with Yes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (manualScale != null)
            {
                if (manualScale.MachineRealTime.Ready || manualScale.MachineRealTime.Running || manualScale.MachineRealTime.Pause)
                {
                    MessageBox.Show(System.Windows.Application.Current.FindResource("A0050").ToString());
                    e.Cancel = true;
                    return;
                }
            }

            // Choosing No cancels the close; choosing Yes ends the whole process, which also stops
            // the clock loop.
            MessageBoxResult result = MessageBox.Show(System.Windows.Application.Current.FindResource("A0051").ToString() + "?", System.Windows.Application.Current.FindResource("A0049").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }

            //強制退出 
            System.Environment.Exit(0);
        }


        /// <summary>
        /// Unloading the window likewise ends the process.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //強制退出 
            System.Environment.Exit(0);
        }



        /// <summary>
        /// Called from the UI thread, the background load task and event handlers. The database
        /// query runs on the calling thread, and the controls are written only inside
        /// GWoSchedule.Dispatcher.Invoke.
        /// </summary>
        private void WorkOrderSechdule_Refresh()
        {
            try
            {
                if (!Mtd.DatabaseConnectionOK)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                        new WMsgBox("ERROR", "Database connection failure").ShowDialog();
                    }));
                    return;
                }

                B_MainForm StateBLL = new B_MainForm();
                // With WO_ListCount 8 the arguments are 3 and 8.
                DataTable dt = StateBLL.GetWorkOrderList(WO_ListCount / 2 - 1, WO_ListCount);

                // At most WO_ListCount rows are shown even if more are returned.
                int irow = dt.Rows.Count > WO_ListCount ? WO_ListCount : dt.Rows.Count;

                GWoSchedule.Dispatcher.Invoke(new Action(() =>
                {
                    // Every row is blanked first, so fewer results than rows leave the extra rows
                    // empty rather than showing stale orders.
                    for(int irw = 0; irw < GWoSchedule.Children.Count; ++irw)
                    {
                        UserControls.ucWoSchedule wo1 = ((UserControls.ucWoSchedule)GWoSchedule.Children[irw]);
                        wo1.C0Text = string.Empty;
                        wo1.C1Text = string.Empty;
                        wo1.C2Text = string.Empty;
                        wo1.C3Text = string.Empty;
                        wo1.BindData();
                    }

                    int maxLength = 0;
                    for (int irw = 0; irw < irow; ++irw)
                    {
                        UserControls.ucWoSchedule wo = ((UserControls.ucWoSchedule)GWoSchedule.Children[irw]);
                        // The displayed sequence number starts at 1.
                        wo.C0Text = (irw + 1).ToString();
                        wo.C1Text = dt.Rows[irw]["WorkOrderNo"].ToString();
                        wo.C2Text = dt.Rows[irw]["BatchNum"].ToString();
                        wo.C3Text = dt.Rows[irw]["FormulaCode"].ToString();

                        // The work-order number and formula code are padded to the same width:
                        // "WO123" and "F1" both become five characters.
                        maxLength = wo.C1Text.Length > wo.C3Text.Length ? wo.C1Text.Length : wo.C3Text.Length;
                        wo.C1Text = wo.C1Text.PadRight(maxLength, ' ');
                        wo.C3Text = wo.C3Text.PadRight(maxLength, ' ');

                        // OrderState values 3, 2 and 1 select the Finished, Running and Waiting
                        // colors. Any other value leaves the row's previous color, because the
                        // clearing pass does not reset TbColor.
                        switch (dt.Rows[irw]["OrderState"].ToString())
                        {
                            case "3":
                                wo.TbColor = UserControls.uc.WoScheduleColor.Finished;
                                break;
                            case "2":
                                wo.TbColor = UserControls.uc.WoScheduleColor.Running;
                                break;
                            case "1":
                                wo.TbColor = UserControls.uc.WoScheduleColor.Waiting;
                                break;
                        }
                        wo.BindData();
                    }
                }));
            }
            catch (Exception ex)
            {
                // Failures are written to the batch log only, with no message box, since this can
                // run on background threads.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BatchLog);
            }
        }



        /// <summary>
        /// 操作Manual Scale.
        /// </summary>
        /// <param name="sRun"></param>
        private void P_Run_ccRunStateChange(SRunEnum sRun)
        {
            try
            {
                // The run state is kept in a shared static; btnReset_Click reads it to skip a
                // reset while the state is already EReset.
                Business.Common.MachineAttribute.SystemButtonRun = sRun;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RollBackLog);
            }
        }


        /// <summary>
        /// call manual cs logic.
        /// </summary>
        /// <param name="sRun"></param>
        private void P_Run_ccClick(SRunEnum sRun)
        {
            try
            {
                // Only the start action is handled; other run states do nothing here.
                switch (sRun)
                {
                    case SRunEnum.EStart:
                        arrLog = new ArrayList();
                        arrLog.Add("点击启动");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.AlarmLog, Common.TypeHelper.GetIns().GetDescription(Common.LogTypeEnum.RecipeChangeLog));
                        // Loading is set before the start call, so a second click while loading or
                        // running is ignored.
                        if (!manualScale.MachineRealTime.Loading && !manualScale.MachineRealTime.Running)
                        {
                            manualScale.MachineRealTime.Loading = true;
                            manualScale.OnS_WorkOrderStart();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RollBackLog);
            }
        }

        private void btnReset_Click()
        {
            try
            {
                // A reset needs a Yes confirmation, and it is skipped when there is no scale
                // object or the run state is already EReset.
                MessageBoxResult result = MessageBox.Show(System.Windows.Application.Current.FindResource("A0048").ToString() + "?", System.Windows.Application.Current.FindResource("A0049").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    if (manualScale != null && Business.Common.MachineAttribute.SystemButtonRun != SRunEnum.EReset)
                    {
                        // The shared log buffer is cleared, given the reset entry and written
                        // before the restart call.
                        arrLog.Clear();
                        arrLog.Add("手动复归");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.AlarmLog, Common.TypeHelper.GetIns().GetDescription(Common.LogTypeEnum.RecipeChangeLog));
                        manualScale.OnS_SystemRestart();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                //Log = err
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RollBackLog);
            }
        }



        private void btnSetting_Click()
        {
            try
            {
                if (manualScale != null)
                {
                    // The configuration dialog gets the current language and the word-code groups
                    // loaded from the device XML.
                    manualScale.OnS_ShowSystemConfig(UserAuthority.Common.Mtd.Language, AutoScale.Business.Common.SystemClass.LoadDeviceXml.listWordCodeGroupModels);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                //Log = err
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RollBackLog);
            }
        }



        private void btnAutoManual_Click()
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                //Log = err
                Log.GetIns().WriteErrorLog(ex, Log.LogType.RollBackLog);
            }
        }


        private bool ct_LicenseEvent()
        {
            try
            {
                // Returns true in every case.
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    // F8 opens a modal manual-barcode dialog whose completion event goes straight
                    // to the scale object's barcode handler; nothing happens if the scale object
                    // was never created.
                    case System.Windows.Input.Key.F8:
                        if (manualScale != null)
                        {
                            ManualBarcode uc = new ManualBarcode();
                            uc.manualBarcodeComplete += new ManualBarcode.ManualBarcodeComplete(manualScale.ManualBarcode_DataReceived);
                            uc.ShowDialog();
                        }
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
