/*
 * Runs the main window of a semi-automatic scale. On load it starts a one-second clock loop and
 * builds the tank grid and the work-order schedule rows. It then hooks refresh events, reads the
 * serial settings, creates a SemiAutoScale and binds the screen areas to its real-time objects.
 * Menu, run-button, key and button handlers mostly pass on to that SemiAutoScale instance, and the
 * shared static MachineAttribute.SystemButtonRun gates reset and auto/manual. The schedule refresh
 * can be reached from a background task, static events and a Modbus event, so it does its UI work
 * through the Dispatcher and needs InitLoadWoSchedule to have filled GWoSchedule with ucWoSchedule
 * controls first.
 */
using System;
using SystemClass = AutoScale.Business.Common.SystemClass;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AutoScale.UserControls;
using Common;
using AutoScale.Business;
using AutoScale.Business.Common;
using UserAuthority.BLL;
using UserAuthority.Model;
using System.Collections;
using AutoScale.Business.CustomMachine;
using AutoScale.Model;
using System.Threading.Tasks;
using System.Threading;
using Common;
using AutoScale.BLL;
using CustomControl;

namespace AutoScale
{
    public partial class SemiScaleBuckets : BaseWindow
    {
        /// <summary>
        /// Reusable buffer of log lines passed to WriteReadmeLog. It is created on load, replaced
        /// on each Start click and cleared before a reset entry.
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// Assigned in Window_Loaded only after the refresh events are hooked, so the event
        /// handlers check it for null in case they fire before construction.
        /// </summary>
        private SemiAutoScale semiAutoScale;
        B_Api bu = new B_Api();
        /// <summary>
        /// Sets the number of schedule rows and also the arguments to GetWorkOrderList. With 8, the
        /// first argument is 8/2-1 = 3 (integer division) and the second is 8.
        /// </summary>
        int WO_ListCount = 8;
        public SemiScaleBuckets()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: the grids are built before any refresh runs, and the events are
        /// hooked before semiAutoScale exists. Any exception in this outer block shows a message,
        /// logs it and skips all later steps.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                arrLog = new ArrayList();
                LineNo.Text = "#"+Mtd.MachineID;
                ScaleTitle.Text = string.Format(Application.Current.FindResource("W1079").ToString(), Mtd.MachineType);
                ErrorMsg.FontColor = UserControls.uc.CellFontColor.Red;

                // The clock loop has no exit condition and keeps running for the life of the
                // process. Each second it pushes the date and time to the UI thread through
                // Dispatcher.Invoke.
                var TimeTask = new Task(() =>
                {
                    while (true)
                    {
                        GridTime.Dispatcher.Invoke(new Action(() =>
                        {
                            DateTime dtime = DateTime.Now;
                            EquipDate.Text = dtime.ToString("yyyy/MM/dd");
                            EquipTime.Text = dtime.ToString("HH:mm:ss");
                        }));
                        Thread.Sleep(1000);
                    }
                });
                TimeTask.Start();

                // The schedule rows must exist before WorkOrderSechdule_Refresh runs, because the
                // refresh casts GWoSchedule children to ucWoSchedule and indexes them.
                InitLoadBucket();
                InitLoadWoSchedule();

                // These are static events reached through the type name. On a general refresh the
                // schedule is redrawn and the scale is told about an empty work order number with
                // batch 1.
                AutoScale.BLL.B_MainForm.RefreshWorkOrder += new B_MainForm.ParamEventArgs(() =>
                {
                    WorkOrderSechdule_Refresh();
                    if (semiAutoScale != null)
                        semiAutoScale.OnS_WorkOrderBatchUpdate("", 1);
                });
                AutoScale.BLL.B_MainForm.UpdateWorkOrderBatch += new B_MainForm.UpdateWorkOrderBatchEventArgs((string WorkOrderNo, int Batch) =>
                {
                    if (semiAutoScale != null)
                        semiAutoScale.OnS_WorkOrderBatchUpdate(WorkOrderNo, Batch);
                });

                // Loads the first schedule off the UI thread, so a slow database query does not
                // block window loading. The failure box is raised on the application dispatcher.
                var WoTask = new Task(() =>
                {
                    if (!Mtd.DatabaseConnectionOK)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new WMsgBox("ERROR", "Database connection failure").ShowDialog();
                        }));
                    }
                    else
                        WorkOrderSechdule_Refresh();
                });
                WoTask.Start();

                ScaleModel wsm = new ScaleModel();
                // Only a setting with exactly five comma-separated fields is applied: port, baud,
                // parity, data bits, stop bits. For example "COM3,9600,0,8,1" gives PortName COM3,
                // BaudRate 9600, Parity 0, DataBits 8 and StopBits 1. Any other count leaves the
                // ScaleModel defaults, and a non-numeric field throws from int.Parse into the
                // outer catch before the scale is created.
                string[] coms = Mtd.ScaleCOM.ToString().Split(',');
                if (coms.Count() == 5)
                {
                    wsm.PortName = coms[0];
                    wsm.BaudRate = int.Parse(coms[1]);
                    wsm.Parity = int.Parse(coms[2]);
                    wsm.DataBits = int.Parse(coms[3]);
                    wsm.StopBits = int.Parse(coms[4]);
                }
                
                semiAutoScale = new SemiAutoScale(wsm);
                // A work-order change raised by the scale redraws the schedule table.
                semiAutoScale.EWorkOrderChange += new SemiAutoScale.WorkOrderChangeEventArgs(semiAutoScale_EWorkOrderChange);

                // The tank buttons built in InitLoadBucket bind paths such as
                // TankNotify_NO_01.MaterialNo, and those paths resolve against TanksRealTime set
                // as the GBucketsArea DataContext here.
                gState.DataContext = semiAutoScale.MachineRealTime;
                PART_FunButton.DataContext = semiAutoScale.MachineRealTime; 
                GBucketsArea.DataContext = semiAutoScale.TanksRealTime;
                uRealWeighing.DataContext = semiAutoScale.CurrentWorkOrder;
                dgWeigtinglist.DataContext = semiAutoScale.CurrentWorkOrder.listFormulaDetails;
                ErrorMsg.DataContext = semiAutoScale.AlarmRealTime;

                // When the weight unit is not kilograms, the column headers use the resource keys
                // ending in 2.
                if (!Mtd.WeightUnitKg)
                {
                    dgnSetValue.Text = Application.Current.FindResource("SetValue2").ToString();
                    dgnWeighingValue.Text = Application.Current.FindResource("WeighingValue2").ToString();
                    dgnTolerance.Text = Application.Current.FindResource("Tolerance2").ToString();
                }
                else
                {
                    dgnSetValue.Text = Application.Current.FindResource("SetValue").ToString();
                    dgnWeighingValue.Text = Application.Current.FindResource("WeighingValue").ToString();
                    dgnTolerance.Text = Application.Current.FindResource("Tolerance").ToString();
                }

                // Kept in its own try so a failure here only shows a message and the KeyDown hook
                // below is still registered.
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

                // Enables the F8 manual barcode entry handled in Window_KeyDown.
                this.KeyDown += Window_KeyDown;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }

        #region 初始化栏位

        /// <summary>
        /// 加载料槽区块
        /// </summary>
        void InitLoadBucket()
        {
            // Up to 10 tanks go in one row. Above that there are two rows with cNum =
            // ceil(MachineType/2). For example, MachineType 15 gives 2 rows and cNum 8: row 0
            // holds odd tanks 1,3,…,15 and row 1 holds even tanks 2,…,14, with 16 skipped.
            // MachineType 6 gives one row of tanks 1 to 6. Column 0 of each row holds a title
            // cell.
            try
            {
                int initMaxRow = 0;
                int cNum = 10; //每排最大格
                ccBucket bucket;
                ccBucket nbucket;
                double rows = 1;
                if (Mtd.MachineType > cNum)
                {
                    rows = 2;
                    cNum = (int)Math.Ceiling(Mtd.MachineType / 2d);
                }
                else
                {
                    cNum = Mtd.MachineType;
                }
                // The outer row gets a weight of 2* for one row of tanks and 3* for two.
                gBuckets.RowDefinitions[0].Height = new GridLength(2 + (rows - 1), GridUnitType.Star);

                for (int i = 0; i < rows; i++)
                {
                    bucket = new ccBucket();
                    bucket.SetResourceReference(ccBucket.TankNoProperty, "TankNo");
                    bucket.SetResourceReference(ccBucket.MaterialNoProperty, "MaterialCode");
                    bucket.SetResourceReference(ccBucket.MaterialStockProperty, "MaterialStorage");
                    bucket.BucketTitle = true;
                    bucket.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                    bucket.OutsideThickness = new Thickness(2, 2, 0, 2);
                    bucket.InsideCornerRadius = new CornerRadius(1.5);
                    bucket.InsideThickness = new Thickness(2, 2, 1, 2);
                    GBucketsArea.Children.Add(bucket);
                    // Each pass adds a star row followed by a 1-pixel separator row. Because
                    // initMaxRow grows with i, the target row i+initMaxRow is 0 and then 2, which
                    // skips the separator.
                    GBucketsArea.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    GBucketsArea.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Pixel) });
                    // The title column is added only once, on the first pass.
                    if (i == 0) GBucketsArea.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    Grid.SetColumn(bucket, 0);
                    Grid.SetRow(bucket, i + initMaxRow);

                    for (int j = 1; j <= cNum; j++)
                    {
                        // In two-row layouts, row 0 takes odd numbers (j*2-1) and row 1 takes even
                        // numbers (j*2). For j=3 that gives tank 5 or tank 6. A single row uses j
                        // directly.
                        int i_odd = 0;
                        if (rows > 1)//单双
                        {
                            if (i % 2 == 0)
                                i_odd = j * 2 - 1;
                            else
                                i_odd = j * 2;
                        }
                        else
                            i_odd = j;
                        // Drops numbers beyond the configured tank count, such as 16 when
                        // MachineType is 15.
                        if (i_odd > Mtd.MachineType) continue;
                        nbucket = new ccBucket();
                        nbucket.BucketTitle = false;
                        nbucket.OutsideCornerRadius = new CornerRadius(3, 3, 3, 3);
                        nbucket.OutsideThickness = new Thickness(0, 2, 0, 2);
                        nbucket.InsideCornerRadius = new CornerRadius(1.5);
                        nbucket.InsideThickness = new Thickness(1, 2, 1, 2);
                        // Column cNum gets the closing right border.
                        if (j == cNum)
                        {
                            nbucket.InsideThickness = new Thickness(1, 2, 2, 2);
                            nbucket.OutsideThickness = new Thickness(0, 2, 2, 2);//最后一个
                        }
                        nbucket.ShowBucketLock = Mtd.FoolProofing ? Visibility.Visible : Visibility.Collapsed; //如果是防呆模式，这里要出现料槽锁定按钮
                        nbucket.TankNo = i_odd.ToString();
                        // The {0:00} format pads to two digits, so tank 5 binds
                        // TankNotify_NO_05.MaterialNo and tank 12 binds TankNotify_NO_12.
                        nbucket.SetBinding(ccBucket.MaterialNoProperty, string.Format("TankNotify_NO_{0:00}.MaterialNo", i_odd));
                        nbucket.SetBinding(ccBucket.MeasurementProperty, string.Format("TankNotify_NO_{0:00}.MeasuringFlag", i_odd));
                        nbucket.SetBinding(ccBucket.MeasurementEndProperty, string.Format("TankNotify_NO_{0:00}.MeasuringEndFlag", i_odd));
                        nbucket.SetBinding(ccBucket.LowLevelProperty, string.Format("TankNotify_NO_{0:00}.LowLevel", i_odd));
                        nbucket.SetBinding(ccBucket.MaterialStockProperty, string.Format("TankNotify_NO_{0:00}.BucketNoStock", i_odd));
                        nbucket.SetBinding(ccBucket.BucketUnLockProperty, string.Format("TankNotify_NO_{0:00}.BucketNoLock", i_odd));

                        if (rows > 1)
                            nbucket.RowHeight1 = new GridLength(10, GridUnitType.Star);//上下料桶比例10:2

                        GBucketsArea.Children.Add(nbucket);
                        // Adds columns until the count reaches cNum+1 (the title column plus cNum
                        // tanks), so the second row does not add duplicates.
                        if (GBucketsArea.ColumnDefinitions.Count <= cNum)
                            GBucketsArea.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                        Grid.SetColumn(nbucket, j); 
                        Grid.SetRow(nbucket, i + initMaxRow);
                    }
                    //初始料桶编号与料名数最大行数
                    initMaxRow++;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }


        /// <summary>
        /// 加载工单队列表
        /// </summary>
        void InitLoadWoSchedule()
        {
            // Tops the row count up to WO_ListCount while keeping rows already defined in XAML. It
            // then places one ucWoSchedule per row, and the row at index WO_ListCount-1 gets the
            // DownSide style.
            try
            {
                while (GWoSchedule.RowDefinitions.Count < WO_ListCount)
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(1, GridUnitType.Star);
                    GWoSchedule.RowDefinitions.Add(row);
                }

                for (int i = 0; i < GWoSchedule.RowDefinitions.Count; i++)
                {
                    var woSchedule = new UserControls.ucWoSchedule();
                    if (i + 1 == WO_ListCount) woSchedule.TbStyle = UserControls.uc.UserControlStyles.DownSide;
                    GWoSchedule.Children.Add(woSchedule);
                    Grid.SetRow(woSchedule, i);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }
        #endregion

        #region UI事件

        /// <summary>
        /// The work order number is not used; the whole table is reloaded.
        /// </summary>
        void semiAutoScale_EWorkOrderChange(string workOrderNo)
        {
            WorkOrderSechdule_Refresh();
        }
        /// <summary>
        /// Reloads scale data after a menu action. Two codes reload the tank assignments through
        /// the bucket grid's dispatcher, and MainWindowClose closes the main window, which goes
        /// through Window_Closing's checks.
        /// </summary>
        private void Menu1_AfterMenuClick(string MenuCode)
        {
            switch (MenuCode)
            {
                case ("MaterialAndBucket"):
                    GBucketsArea.Dispatcher.Invoke(new Action(()=>{semiAutoScale.GetMaterialTank();}));
                    break;
                case ("BucketStock"):
                    semiAutoScale.GetMaterialStock();
                    break;
                case ("FactoryParaConf"):
                    GBucketsArea.Dispatcher.Invoke(new Action(() => { semiAutoScale.GetMaterialTank(); }));
                    break;
                case ("SystemConfig"):
                    semiAutoScale.GetScaleWeighingParams();
                    break;
                case ("MainWindowClose"):
                    Application.Current.MainWindow.Close();
                    break;
            }
        }

        /// <summary>
        /// Left empty, so language changes from this menu do nothing here.
        /// </summary>
        private void Menu1_ChangeLang(string MenuCode)
        {
        }

        /// <summary>
        /// Passes the click on to the base window handling unchanged.
        /// </summary>
        private void MenuClickEvent(string pMenuNo, List<AuthModel> pListAuth)
        {
            base.OnMenuClickEvent(pMenuNo, pListAuth);
        }

        /// <summary>
        /// 语言更改
        /// </summary>
        /// <param name="LanguageCode"></param>
        protected override void OnChangeLanguage(string LanguageCode)
        {
            // Passes the language code on to the menu control.
            Menu1._changeLanguage(LanguageCode);
        }

        /// <summary>
        /// 菜单执行完毕
        /// </summary>
        /// <param name="MenuCode">菜单编号</param>
        protected override void OnMenuAfterMenuClick(string MenuCode)
        {
            Menu1_AfterMenuClick(MenuCode);
        }
        #endregion

        #region 登录框

        /// <summary>
        /// Skipped in the designer. The fingerprint options are copied into UserAuthority's
        /// settings before the menu loads and login starts. ApplyButtonRights is registered for
        /// both the auth-check and auth-init callbacks, so button states are set at login and again
        /// on later checks.
        /// </summary>
        private void WindowRendered(object sender, EventArgs e)
        {
            try
            {
                if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                {
                    UserAuthority.Common.Mtd.IsUseFinger = Mtd.IsUseFinger;
                    UserAuthority.Common.Mtd.IsFingerLogin = Mtd.IsFingerLogin;
                    bu.SetFormAuthCheckDelegentEvent(new UserAuthority.DAL.D_Api.DelegEvent(this.ApplyButtonRights));
                    bu.SetFormAuthInitDelegentEvent(new UserAuthority.DAL.D_Api.DelegEvent(this.ApplyButtonRights));
                    Menu1.MenuLoad();
                    // M007 and M041 get opposite visibility from FoolProofing: M007 shows only in
                    // fool-proofing mode, and M041 shows only outside it.
                    MenuItem m = bu.GetMenu("M007");//防呆开关
                    if (m != null)
                    {
                        m.Visibility = Mtd.FoolProofing ? Visibility.Visible : Visibility.Collapsed;//防呆才有开启
                    }
                    m = bu.GetMenu("M041");//借料
                    if (m != null)
                    {
                        m.Visibility = Mtd.FoolProofing ? Visibility.Collapsed : Visibility.Visible;//自动称没有借料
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
        /// The argument is ignored. Rights come from menu M037: btnReset is enabled only if a
        /// trimmed AuthNo equals "Reset", and btnSetting only if one equals "Param". An empty list
        /// disables both buttons.
        /// </summary>
        private void ApplyButtonRights(string[] p)
        {
            try
            {
                List<AuthModel> l = bu.GetAuthByMenuNo("M037");
                bool s = false;
                foreach (AuthModel m in l)
                {
                    if (m.AuthNo.Trim() == "Reset")
                    {
                        s = true;
                        break;
                    }
                }
                btnReset.IsEnabled = s;

                s = false;
                foreach (AuthModel m in l)
                {
                    if (m.AuthNo.Trim() == "Param")
                    {
                        s = true;
                        break;
                    }
                }
                this.btnSetting.IsEnabled = s;

            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 窗口关闭
        /// <summary>
        /// Closing is refused with a message while the machine is Ready, Running or Paused.
        /// Otherwise the user is asked to confirm, and Yes ends the process at once with
        /// Environment.Exit, which also stops the clock loop.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (semiAutoScale != null)
            {
                if (semiAutoScale.MachineRealTime.Ready || semiAutoScale.MachineRealTime.Running || semiAutoScale.MachineRealTime.Pause)
                {
                    MessageBox.Show(Application.Current.FindResource("A0050").ToString());
                    e.Cancel = true;
                    return;
                }
            }

            MessageBoxResult result = MessageBox.Show(Application.Current.FindResource("A0051").ToString() + "?", Application.Current.FindResource("A0049").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                e.Cancel = true;
            }
            else
                Environment.Exit(0);
        }

        /// <summary>
        /// Exits the whole process whenever the window unloads.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
        }
        #endregion

        #region 工单排程表显示
        /// <summary>
        /// Can run on a worker thread, so the database query runs on the calling thread and only
        /// the control updates go through GWoSchedule.Dispatcher.Invoke. If the connection flag is
        /// down, it shows the failure box and returns without touching the table.
        /// </summary>
        void WorkOrderSechdule_Refresh()
        {
            try
            {
                if (!Mtd.DatabaseConnectionOK)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        new WMsgBox("ERROR", "Database connection failure").ShowDialog();
                    }));
                    return;
                }

                B_MainForm bll = new B_MainForm();
                DataTable dt = bll.GetWorkOrderList((WO_ListCount/2-1), WO_ListCount);
                // Caps the display at WO_ListCount rows even if the query returns more.
                int _listCount = dt.Rows.Count > WO_ListCount ? WO_ListCount : dt.Rows.Count;
                GWoSchedule.Dispatcher.Invoke(new Action(() =>
                {
                    // Every row is blanked first, so when fewer orders come back the remaining
                    // rows show empty.
                    for (int i = 0; i < GWoSchedule.Children.Count; i++)
                    {
                        ucWoSchedule woSchedule = (ucWoSchedule)GWoSchedule.Children[i];
                        woSchedule.C0Text = string.Empty;
                        woSchedule.C1Text = string.Empty;
                        woSchedule.C2Text = string.Empty;
                        woSchedule.C3Text = string.Empty;
                        woSchedule.BindData();
                    }
                    int maxLength = 0;
                    for (int i = 0; i < _listCount; i++)
                    {
                        ucWoSchedule woSchedule = (ucWoSchedule)GWoSchedule.Children[i];
                        woSchedule.C0Text = (i + 1).ToString(); ;
                        woSchedule.C1Text = dt.Rows[i]["WorkOrderNo"].ToString();
                        woSchedule.C2Text = dt.Rows[i]["BatchNum"].ToString();
                        woSchedule.C3Text = dt.Rows[i]["FormulaCode"].ToString();
                        // Pads the work order number and formula code to the same width within the
                        // row. For example "WO123" and "F1" become 5 characters each, "F1" as "F1
                        // ".
                        maxLength = woSchedule.C1Text.Length > woSchedule.C3Text.Length ? woSchedule.C1Text.Length : woSchedule.C3Text.Length;
                        woSchedule.C1Text = woSchedule.C1Text.PadRight(maxLength, ' ');
                        woSchedule.C3Text = woSchedule.C3Text.PadRight(maxLength, ' ');

                        // OrderState 3, 2 and 1 map to Finished, Running and Waiting colours. Any
                        // other value leaves the colour the control already had.
                        switch (dt.Rows[i]["OrderState"].ToString())
                        {
                            case ("3"):
                                woSchedule.TbColor = UserControls.uc.WoScheduleColor.Finished;
                                break;
                            case ("2"):
                                woSchedule.TbColor = UserControls.uc.WoScheduleColor.Running;
                                break;
                            case ("1"):
                                woSchedule.TbColor = UserControls.uc.WoScheduleColor.Waiting;
                                break;
                        }
                        woSchedule.BindData();
                    }
                }));
            }
            catch (Exception ex)
            {
                // Failures are logged as database errors and are not shown to the user.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Database);
            }
        }
        #endregion
     
        #region 功能按钮
        /// <summary>
        /// Stores the run button's state in the static MachineAttribute.SystemButtonRun, which
        /// btnReset_Click and btnAutoManual_Click read to decide whether they act.
        /// </summary>
        private void P_Run_ccRunStateChange(SRunEnum sRun)
        {
            try
            {
                Business.Common.MachineAttribute.SystemButtonRun = sRun;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// Start logs the click and begins a work order only when the machine is neither Loading
        /// nor Running. Setting Loading to true first makes repeat clicks do nothing until that
        /// flag clears. Pause and Abort both pause, and Reset does nothing here because resetting
        /// goes through btnReset_Click.
        /// </summary>
        private void P_Run_ccClick(SRunEnum sRun)
        {
            try
            {
                switch (sRun)
                {
                    case SRunEnum.Start:
                        arrLog = new ArrayList();
                        arrLog.Add("点击启动");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Event, TypeHelper.GetIns().GetDescription(LogTypeEnum.Device));
                        if (semiAutoScale.MachineRealTime.Loading == false && semiAutoScale.MachineRealTime.Running == false)
                        {
                            semiAutoScale.MachineRealTime.Loading = true;
                            semiAutoScale.OnS_WorkOrderStart();
                        }
                        break;
                    case SRunEnum.Run:
                        semiAutoScale.OnS_ShowManual();
                        break;
                    case SRunEnum.Pause:
                    case SRunEnum.Abort:
                        semiAutoScale.OnS_Pause(true);
                        break;
                    case SRunEnum.Continue:
                        semiAutoScale.OnS_Pause(false);
                        break;
                    case SRunEnum.Reset:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }
        #endregion

        #region 按钮事件
        /// <summary>
        /// After Yes, a reset is logged and sent only when a SemiAutoScale exists and the run state
        /// is not already Reset. Otherwise the confirmation has no effect.
        /// </summary>
        private void btnReset_Click()
        {
            try
            {
                MessageBoxResult result = MessageBox.Show(Application.Current.FindResource("A0048").ToString() + "?", Application.Current.FindResource("A0049").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    if (semiAutoScale != null && Business.Common.MachineAttribute.SystemButtonRun != SRunEnum.Reset)
                    {
                        arrLog.Clear();
                        arrLog.Add("手动复归");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Event, TypeHelper.GetIns().GetDescription(LogTypeEnum.Device));
                        semiAutoScale.OnS_SystemRestart();//系统复归
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// Opens the scale's configuration with the UserAuthority language and the word-code groups
        /// loaded from the device XML.
        /// </summary>
        private void btnSetting_Click()
        {
            try
            {
                if (semiAutoScale != null)
                {
                    semiAutoScale.OnS_ShowSystemConfig(UserAuthority.Common.Mtd.Language, SystemClass.LoadDeviceXml.listWordCodeGroupModels);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// The auto/manual switch is sent, with false, only while the run state is Start or Run.
        /// </summary>
        private void btnAutoManual_Click()
        {
            try
            {
                if (semiAutoScale != null)
                {
                    if (Business.Common.MachineAttribute.SystemButtonRun == SRunEnum.Start || Business.Common.MachineAttribute.SystemButtonRun == SRunEnum.Run)
                        semiAutoScale.ONS_SystemAM(false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }
        #endregion

        /// <summary>
        /// Returns true; nothing in the try block can throw.
        /// </summary>
        private bool ct_LicenseEvent() {
            try
            {
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// F8 opens a modal ManualBarcode dialog whose completion event feeds
        /// semiAutoScale.ManualBarcode_DataReceived. Each press creates a new dialog and
        /// subscription, and all other keys are ignored.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    case System.Windows.Input.Key.F8:
                        if (semiAutoScale != null)
                        {
                            ManualBarcode OnManualBarcode = new ManualBarcode();
                            OnManualBarcode.manualBarcodeComplete += semiAutoScale.ManualBarcode_DataReceived;
                            OnManualBarcode.ShowDialog();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
