/*
 * Builds and drives the main screen for a machine set up as 4 scales with 2 buckets each. On load
 * it creates the PLC control object m_ctPlc (an AScaleForTwoBarrels), binds the bucket and scale
 * tile grids to its notify objects and starts background loops for the clock and the work-order
 * schedule. WoScheduleRefresh fills the schedule panel from B_MainForm.GetWorkOrderList. It runs
 * from the load task, from static B_MainForm events, from PLC state events, and, when MES is on,
 * from a 15-second loop and TCP messages. Menu, function-button and bucket clicks open dialogs or
 * forward to m_ctPlc, and most of them test it for null first. Button rights come from the
 * UserAuthority API once the window has rendered, and the window refuses to close unless the PLC
 * is IDLE or MANUAL.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;

using System.Data;

using AutoScale.BLL;
using AutoScale.UserControls;
using AutoScale.Forms;
using AutoScale.Model;
using AutoScale.Business.Common.SystemClass;

using UserAuthority.Model;

using CustomScale.Business.Common.SystemManage.SystemClass;
using CustomScale;
using CustomControl;
using FormulaDetailModel = CustomScale.Business.CustomModel.FormulaDetailModel;
using VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;
using OPC.MicroScale.Business.CustomMachine;

namespace AutoScale
{
    /// <summary> 単称カスタマイズ画面JD-P8145のタイプ1の「4缶×2台×2斗」TwoマシンMicroScale_IRC-HP_4缶 </summary>
    public partial class M0804_1 : BaseWindow
    {
        #region インスタンス変数

        /// <summary>
        /// The PLC-side control for this machine, created once in Window_Loaded and also added to
        /// PLCStateGrid as a visual element. It is null until then, and stays null if Window_Loaded
        /// throws before constructing it, which is why the menu, button and close handlers test it
        /// before use.
        /// </summary>
        private AScaleForTwoBarrels m_ctPlc;

        #region 設定フォーム

        #endregion

        /// <summary>設定値クラス </summary>
        private SystemSetting m_sysSetting;
        //変数

        private TcpTxRx.DR drRefreshAlarm;

        #endregion インスタンス変数

        #region 構造体

        #endregion 構造体

        #region メソッド

        #region 表面区分係

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public M0804_1()
        {
            // Only builds the XAML tree. PLC creation, event wiring and background tasks all wait
            // for Window_Loaded, so m_ctPlc, m_sysSetting and drRefreshAlarm are still null after
            // construction.
            this.InitializeComponent();
        }

        /// <summary>
        /// アプリケーション開始時処理
        /// </summary>
        /// <param name="sender">イベント発生部品</param>
        /// <param name="e">イベント発生引数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Every step below runs inside one try. An exception at any step is logged under
            // LogType.UI and the remaining steps are skipped, so a failure while building m_ctPlc
            // leaves the bucket and scale grids unbuilt.
            try
            {
                //状態表示のデーター書込先
                this.ErrorMsg.FontColor = AutoScale.UserControls.uc.CellFontColor.Red;

                // 稼働スケジュール
                this.WoSchedule1.TbColor = UserControls.uc.WoScheduleColor.Finished;
                // Starting colours for the schedule rows. WoScheduleRefresh sets TbColor only for
                // the rows it fills whose state is 1, 2 or 3, so any other row keeps the colour it
                // already has.
                this.WoSchedule2.TbColor = UserControls.uc.WoScheduleColor.Finished;
                this.WoSchedule3.TbColor = UserControls.uc.WoScheduleColor.Running;
                this.WoSchedule4.TbColor = UserControls.uc.WoScheduleColor.Waiting;
                this.WoSchedule5.TbColor = UserControls.uc.WoScheduleColor.Waiting;
                this.WoSchedule6.TbColor = UserControls.uc.WoScheduleColor.Waiting;
                this.WoSchedule6.TbStyle = UserControls.uc.UserControlStyles.DownSide;

                // The label is built once from Common.Mtd.MachineID at load and is not refreshed
                // later.
                this.LineNo.Text = "ラインＮｏ：" + Common.Mtd.MachineID;

                // 日時タイマ
                Task task = new Task(
                    () =>
                    {
                        // The clock loop never exits, so it runs for the life of the process.
                        // Task.Start runs it on a thread-pool thread, so each update is marshalled
                        // onto the UI thread through GridTime's Dispatcher.
                        while (true)
                        {
                            this.GridTime.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    DateTime time = System.DateTime.Now;
                                    // The backslash-escaped slashes keep '/' literal instead of
                                    // using the culture's date separator, and dddd appends the
                                    // weekday name in the current culture.
                                    this.EquipDate.Text = time.ToString("yyyy\\/MM\\/dd dddd");
                                    this.EquipTime.Text = time.ToString("HH:mm:ss");
                                }
                                ));
                            // Sleep sits outside Invoke, so the UI thread is never held by the
                            // wait. Each cycle lasts one second plus the Invoke time, so updates
                            // drift slightly.
                            Thread.Sleep(1000); // 1000ミリ秒(1秒)待つ
                        }
                    }
                    );
                task.Start();

                //稼働スケジュールを描く
                AutoScale.BLL.B_MainForm.RefreshWorkOrder += new AutoScale.BLL.B_MainForm.ParamEventArgs(
                    () =>
                    {
                        // RefreshWorkOrder is a static event, so any code raising it redraws this
                        // window's schedule. The handler runs on the raiser's thread, and
                        // WoScheduleRefresh marshals its own UI work to cope with that.
                        this.WoScheduleRefresh();
                    }
                    );
                // This handler is subscribed before m_ctPlc is created. The forwarded
                // UpdateWorkOrderBatch method checks m_ctPlc for null, so an event raised in that
                // gap is dropped.
                AutoScale.BLL.B_MainForm.UpdateWorkOrderBatch += new AutoScale.BLL.B_MainForm.UpdateWorkOrderBatchEventArgs(
                    (_workOrderNo, _batch) =>
                    {
                        this.UpdateWorkOrderBatch(_workOrderNo, _batch);
                    });
                Task refreshWO = new Task(
                    () =>
                    {
                        // The first schedule load runs on a background task so the database query
                        // does not hold up the window. If the connection check fails, the error
                        // box is shown on the UI thread and the refresh is skipped.
                        if (!Common.Mtd.DatabaseConnectionOK)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    new WMsgBox("", System.Windows.Application.Current.FindResource("common.DatabaseConnectionErr").ToString()).ShowDialog();
                                }));
                        }
                        else WoScheduleRefresh();
                    });
                refreshWO.Start();

                //ＰＬＣ　ＸＭＬファイルにより、特殊機種につけた描く
                m_sysSetting = new SystemSetting()
                {
                    ScaleNum = 4,//秤数
                    EachScaleBucketNum = 2,//秤ﾄﾞ-ﾑ数
                    BU_Code = Business.Common.SystemClass.SysteSetting.BU_Code,
                    BucketLowGaugeValue = Business.Common.SystemClass.SysteSetting.BucketLowGaugeValue,
                    ContinuousProduction = AutoScale.Business.Common.SystemClass.SysteSetting.ContinuousProduction,
                    CreateBarcode = Business.Common.SystemClass.SysteSetting.CreateBarcode,
                    FoolProofing = Business.Common.SystemClass.SysteSetting.FoolProofing,
                    MachineID = Business.Common.SystemClass.SysteSetting.MachineID,
                    MESExist = false,
                    PrintBarcode = Business.Common.SystemClass.SysteSetting.PrintBarcode,
                    ScanBarcodeCOM = AutoScale.Business.Common.SystemClass.SysteSetting.ScanBarcodeCOM
                };
                // The settings handed to the PLC control fix ScaleNum at 4 and EachScaleBucketNum
                // at 2. Their product, 4 × 2 = 8, is the bucket count passed to CreateBucketMode
                // below, and ScaleNum drives CreateScaleGrid, so changing either value means
                // keeping those calls in step.
                m_ctPlc = new AScaleForTwoBarrels(
                    OPCSystemSetting.IOPCServer,
                    OPCSystemSetting.deviceService,
                    OPCSystemSetting.printBarcode,
                    OPCSystemSetting.printErrorBarcode,
                    m_sysSetting
                    );
                ((FrameworkElement)m_ctPlc).Margin = new Thickness(10);
                m_ctPlc.MaterialStockChange += new CustomTemplate.MaterialStockChangeEventArgs(
                    (cost) =>
                    {
                    });
                // Any work-order state change reported by the PLC control triggers a full schedule
                // reload from the database.
                m_ctPlc.WorkOrderStateChange += new CustomTemplate.WorkOrderStateChangeEventArgs(
                    (dt) =>
                    {
                        this.WoScheduleRefresh();
                    }
                    );
                // Raised when the PLC control needs a formula picked by hand. A modal chooser is
                // shown, and its FormulaChoosed callback copies the chosen row into a
                // FormulaDetailModel and writes it to the PLC. An exception thrown while creating
                // or showing the dialog is swallowed by the empty catch, with no log entry.
                m_ctPlc.FormualToChoose += new CustomTemplate.ButtonActionEventArgs(
                    (msg) =>
                    {
                        try
                        {
                            frm_ManualChooseFormula dlg = new frm_ManualChooseFormula();
                            dlg.FormulaChoosed += new frm_ManualChooseFormula.PopEventArgs(
                                _model =>
                                {
                                    //frm_ManualChooseFormualに選択情報を設定します
                                    FormulaDetailModel model = new FormulaDetailModel();
                                    // The chooser's field names differ from the model's: ParamID
                                    // goes to ID, FormulaCode to FormulaNo, MaterialWeight to
                                    // SetValue, Inching to Inch and DropDiff to Drop.
                                    model.ID = _model.ParamID;
                                    model.FormulaNo = _model.FormulaCode;
                                    model.BucketNo = _model.BucketNo;
                                    model.ConduitNo = _model.BucketNo;
                                    model.MaterialNo = _model.MaterialNo;
                                    model.SetValue = _model.MaterialWeight;
                                    model.Speed1 = _model.Speed1;
                                    model.Speed2 = _model.Speed2;
                                    model.Speed3 = _model.Speed3;
                                    model.Inch = _model.Inching;
                                    model.Drop = _model.DropDiff;
                                    model.Tolerance = _model.Tolerance;
                                    // ConduitSerialNo is the last two characters of BucketNo,
                                    // parsed as a decimal and rounded up. A BucketNo ending in
                                    // "07" gives 7, and an empty or null BucketNo gives 0. A
                                    // one-character BucketNo, or one whose last two characters are
                                    // not numeric, makes Substring or decimal.Parse throw.
                                    model.ConduitSerialNo = int.Parse(string.IsNullOrEmpty(model.BucketNo) ? "0" : Math.Ceiling(decimal.Parse(model.BucketNo.Substring(model.BucketNo.Length - 2))).ToString());
                                    // m_ctPlc is tested again because this callback runs later,
                                    // from inside the modal chooser. The formula is written only
                                    // when the control exists.
                                    if (m_ctPlc != null)
                                    {
                                        m_ctPlc.ON_CM_FormulaWrite(model);
                                    }
                                }
                            );
                            // ShowDialog blocks this handler until the chooser closes. Any formula
                            // write happens from inside that modal loop, when FormulaChoosed
                            // fires.
                            dlg.ShowDialog();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    );
                // The PLC control's current work order and batch are copied into the static
                // RealTimeValue fields, where other code can read them. This handler redraws
                // nothing.
                m_ctPlc.WorkOrderBatchChange += new CustomTemplate.WorkOrderBatchChangeEventArgs(
                    (workorderno, batch) =>
                    {
                        Business.Common.SystemClass.RealTimeValue.CurrentWorkOrderNo = workorderno;
                        Business.Common.SystemClass.RealTimeValue.CurrentBatch = batch;
                    });
                // Each display area is bound to a different notify object owned by m_ctPlc. The
                // tiles created later in CreateBucketMode and CreateScaleGrid use relative binding
                // paths, which resolve against whatever DataContext each tile inherits.
                this.workOrderBatchGrid.DataContext = m_ctPlc.MeasuringRealValue;

                //エラー情報を描く
                this.ErrorMsg.DataContext = m_ctPlc.Alarm;
                this.FunBtn.DataContext = m_ctPlc.MachineParametersNotify;
                this.GBucketsArea.DataContext = m_ctPlc.bucketRealValueNotify;
                // The barcode display and the error-barcode grid share the same BarcodeNotify
                // object, so both show one barcode state.
                Barcode.DataContext = m_ctPlc.BarcodeNotify;
                this.ErrorBarcodeGrid.DataContext = m_ctPlc.BarcodeNotify;
                // Adding m_ctPlc to PLCStateGrid puts the PLC control itself on screen, using the
                // margin of 10 set just after it was built.
                this.PLCStateGrid.Children.Add(m_ctPlc);

                //2斗ﾓｰﾄﾞ
                CreateBucketMode(true, 8);

                //秤ｸﾞﾘｯﾄﾞ
                CreateScaleGrid(m_sysSetting.ScaleNum);

                //ISO条件対応
                if (Common.Mtd.MESExist)
                {
                    //完了報告があったらﾌﾗｸﾞが落ちます
                    AutoScale.Business.StationUI.MicroScale.BatchComplete += new AutoScale.Business.StationUI.MicroScale.BatchCompleteEventArgs((key, batch) =>
                    {
                        //ISO条件対応
                        Class1 sc = new Class1();
                        sc.MicroScale_BatchComplete(key, batch);
                    });
                    // Only when Common.Mtd.MESExist is set: a TCP receiver is kept in
                    // drRefreshAlarm, and its GetMessage callback refreshes the schedule for a
                    // single message type (see DrRefreshAlarm_GetMessage).
                    drRefreshAlarm = new TcpTxRx.DR();
                    drRefreshAlarm.GetMessage += new TcpTxRx.DR.GetMessageArgs(DrRefreshAlarm_GetMessage);
                    Task task2 = new Task(() =>
                    {
                        while (true)
                        {
                            // This 15-second polling refresh runs on a background thread for the
                            // life of the process, independently of the message-driven refresh.
                            // While the database is down, each pass shows the connection error
                            // box.
                            Thread.Sleep(15000);
                            WoScheduleRefresh();
                        }
                    });
                    task2.Start();
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere in the load sequence ends here and is only logged. The window
                // stays open in whatever partly built state was reached.
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.UI);
            }
        }

        /// <summary>
        /// 2斗ﾓｰﾄﾞの設定
        /// </summary>
        /// <param name="isTwoBucket">2斗ﾓｰﾄﾞか</param>
        /// <param name="num">秤ﾄﾞ-ﾑ数</param>
        private void CreateBucketMode(bool isTwoBucket, int num)
        {
            //秤込ｽｸﾘｰﾝのﾁｬ-ﾄを描く
            try
            {
                #region 初期化

                // Two-bucket mode adds a second row to both the bucket grid and the title grid, so
                // each scale's pair of buckets stacks vertically. Single mode instead sets rows 0
                // and 2 of BucketWorkOrderGrid to 4.5* and 6.5*, so that grid must already have at
                // least three rows.
                if (isTwoBucket)
                //２斗モード
                {
                    this.BucketGrid.RowDefinitions.Add(new RowDefinition());
                    this.BucketGrid.RowDefinitions.Add(new RowDefinition());
                    this.BucketTitleGrid.RowDefinitions.Add(new RowDefinition());
                    this.BucketTitleGrid.RowDefinitions.Add(new RowDefinition());
                }
                else
                {
                    this.BucketWorkOrderGrid.RowDefinitions[0].Height = new GridLength(4.5, GridUnitType.Star);
                    this.BucketWorkOrderGrid.RowDefinitions[2].Height = new GridLength(6.5, GridUnitType.Star);
                }

                #endregion 初期化

                #region ｶﾗﾑ名と秤ﾄﾞ-ﾑ名

                // Adds one title tile per row (two in two-bucket mode, one otherwise), each placed
                // in column 0 of its row.
                for (int i = 0; i < (isTwoBucket ? 2 : 1); i++)
                {
                    CustomControl.ccBucket ccTitle = new CustomControl.ccBucket();
                    ccTitle.BucketTitle = true;
                    ccTitle.OutsideThickness = new Thickness(2, 2, 0, 2);
                    ccTitle.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                    ccTitle.InsideThickness = new Thickness(2, 2, 1, 2);
                    ccTitle.InsideCornerRadius = new CornerRadius(1.5);

                    this.BucketTitleGrid.Children.Add(ccTitle);
                    Grid.SetRow(ccTitle, i);
                    Grid.SetColumn(ccTitle, 0);
                }

                #endregion ｶﾗﾑ名と秤ﾄﾞ-ﾑ名

                #region 秤ﾄﾞ-ﾑパラ設定

                // Tiles are numbered from 1 so that TankNo and the Bucket{i} binding paths match
                // the bucket numbers. num is the total tile count, not a per-scale count.
                for (int i = 1; i <= num; i++)
                //各秤ﾄﾞ-ﾑに割当
                {
                    CustomControl.ccBucket ccBucket = new CustomControl.ccBucket();

                    this.BucketGrid.Children.Add(ccBucket);
                    //表示位置を設定
                    Grid.SetColumn(ccBucket, (int)Math.Ceiling((double)i / (isTwoBucket ? 2 : 1)) - 1);
                    // With two-bucket mode and num = 8, the column is ceil(i/2) − 1. Buckets 1 and
                    // 2 share column 0, 3 and 4 share column 1, and so on up to 7 and 8 in column
                    // 3; odd i goes to row 0 and even i to row 1. A column definition is added
                    // only for row-0 tiles, giving 4 columns for 8 tiles. In single mode every
                    // tile adds its own column and sits in row 0.
                    if (i % 2 == 0 && isTwoBucket)
                    {
                        Grid.SetRow(ccBucket, 1);
                    }
                    else
                    {
                        this.BucketGrid.ColumnDefinitions.Add(new ColumnDefinition());
                        Grid.SetRow(ccBucket, 0);
                    }

                    //各備品の可視性
                    ccBucket.BucketTitle = false;
                    ccBucket.OutsideCornerRadius = new CornerRadius(3, 3, 3, 3);
                    ccBucket.InsideThickness = new Thickness(1, 2, 1, 2);
                    ccBucket.InsideCornerRadius = new CornerRadius(1.5);
                    // Only the tiles whose pair index reaches num get a right border. With num =
                    // 8, ceil(i/2) × 2 equals 8 only for i = 7 and i = 8, so just the last column
                    // is closed on the right and the rest draw top and bottom only.
                    if (Math.Ceiling((double)i / 2) * 2 != num)
                    {
                        ccBucket.OutsideThickness = new Thickness(0, 2, 0, 2);
                    }
                    else
                    {
                        ccBucket.OutsideThickness = new Thickness(0, 2, 2, 2);
                    }
                    // TankNo shows the 1-based index i as text.
                    ccBucket.TankNo = (i).ToString();

                    //秤ﾄﾞ-ﾑのﾃﾞ-ﾀﾊﾞｲﾝﾄﾞ
                    ccBucket.SetBinding(CustomControl.ccBucket.LowLevelProperty, string.Format("Bucket{0}.LowLevel", i));
                    // Each property binds to member Bucket{i} of the inherited DataContext; tile
                    // 3, for example, reads Bucket3.LowLevel, Bucket3.MaterialNo and so on. The
                    // bound object must expose Bucket1 through Bucket{num} for every tile to show
                    // data.
                    ccBucket.SetBinding(CustomControl.ccBucket.MaterialNoProperty, string.Format("Bucket{0}.MaterialNo", i));
                    ccBucket.SetBinding(CustomControl.ccBucket.MeasurementProperty, string.Format("Bucket{0}.MeasuringFlag", i));
                    ccBucket.SetBinding(CustomControl.ccBucket.ShowBucketLockProperty, string.Format("Bucket{0}.showBucketLock", i));//備品状態を決定する
                    ccBucket.SetBinding(CustomControl.ccBucket.BucketUnLockProperty, string.Format("Bucket{0}.BucketNoLock", i));
                    ccBucket.SetBinding(CustomControl.ccBucket.MaterialStockProperty, string.Format("Bucket{0}.BucketNoStock", i));
                    ccBucket.SetBinding(CustomControl.ccBucket.BucketTypeProperty, string.Format("Bucket{0}.BucketType", i));
                    ccBucket.SetBinding(CustomControl.ccBucket.WorkOrderNOProperty, string.Format("Bucket{0}.WorkOrderNO", i));
                    // Every bucket tile shares one click handler, which receives whatever name,
                    // work order number and object the tile's ccClick passes.
                    ccBucket.ccClick += new CustomControl.ccBucket.OnClickEventArgs(CcBucket_Click);
                }

                #endregion 秤ﾄﾞ-ﾑパラ設定
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.UI);
            }
        }

        /// <summary>
        /// 秤のﾊﾟﾗメ-タ
        /// </summary>
        /// <param name="num">秤数</param>
        private void CreateScaleGrid(int num)
        {
            try
            {
                // Adds one column and one tile per scale, numbered from 1. With num = 4 the tiles
                // go to columns 0 to 3 of row 0.
                for (int i = 1; i <= num; i++)
                {
                    CustomControl.ccWoABatch ccwob = new CustomControl.ccWoABatch();
                    ScaleGrid.ColumnDefinitions.Add(new ColumnDefinition());

                    ScaleGrid.Children.Add(ccwob);
                    ccwob.TitleScale = false;

                    ccwob.OutsideCornerRadius = new CornerRadius(3);
                    ccwob.InsideThickness = new Thickness(1, 2, 1, 2);
                    ccwob.InsideCornerRadius = new CornerRadius(1.5);
                    // Only the last scale tile (i == num) gets a right border of 2, closing the
                    // row. The others draw top and bottom only.
                    if (i != num)
                    {
                        ccwob.OutsideThickness = new Thickness(0, 2, 0, 2);
                    }
                    else
                    {
                        ccwob.OutsideThickness = new Thickness(0, 2, 2, 2);
                    }
                    // Bindings use flat names with the scale number appended. Scale 2 binds
                    // WorkOrderNo2, Batch2, ScaleSetValue2, scale2_alarm, batch2_alarm and so on,
                    // so the bound object needs one property of each kind per scale.
                    ccwob.SetBinding(CustomControl.ccWoABatch.WorkOrderNoProperty, "WorkOrderNo" + i);
                    ccwob.SetBinding(CustomControl.ccWoABatch.BatchProperty, "Batch" + i);

                    ccwob.SetBinding(CustomControl.ccWoABatch.SetTotalValueProperty, "SetTotalValue" + i);
                    ccwob.SetBinding(CustomControl.ccWoABatch.ActualTotalValueProperty, "ActualTotalValue" + i);
                    ccwob.SetBinding(CustomControl.ccWoABatch.ScaleRealValueProperty, "ScaleRealValue" + i);
                    ccwob.SetBinding(CustomControl.ccWoABatch.SettingValueProperty, "ScaleSetValue" + i);
                    ccwob.SetBinding(CustomControl.ccWoABatch.ScaleAlarmProperty, "scale" + i + "_alarm");
                    ccwob.SetBinding(CustomControl.ccWoABatch.BatchAlarmProperty, "batch" + i + "_alarm");
                    Grid.SetRow(ccwob, 0);
                    Grid.SetColumn(ccwob, i - 1);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.UI);
            }
        }

        #region 画面を切り替える、稼動ｽｹｼﾞｭ-ﾙを再描画

        /// <summary>
        /// 稼動スケジュールを描く
        /// </summary>
        private void WoScheduleRefresh()
        {
            try
            {
                // When the database is unavailable, an error box is shown on the UI thread and
                // nothing is reloaded. Dispatcher.Invoke waits for the modal box to close, so a
                // background caller is held until the user dismisses it.
                if (!Common.Mtd.DatabaseConnectionOK)
                {
                    Application.Current.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        new WMsgBox("", System.Windows.Application.Current.FindResource("common.DatabaseConnectionErr").ToString()).ShowDialog();
                    }));
                    return;
                }
                //稼働予定表（未稼働の指図、開始日順６個）
                BLL.B_MainForm form = new BLL.B_MainForm();
                // The query runs on the calling thread, which may be a background task, the UI
                // thread or an event raiser's thread. Only the control updates below are
                // marshalled to the UI thread.
                DataTable dt = form.GetWorkOrderList();

                // At most six work orders are shown. A table of 10 rows gives k = 6, 4 rows gives
                // k = 4, and an empty table gives k = 0, so only the clearing pass runs.
                int k = dt.Rows.Count > 6 ? 6 : dt.Rows.Count;
                this.GWoSchedule.Dispatcher.Invoke(new Action(
                () =>
                {
                    int j;
                    // Every schedule child is cleared first, so rows left over from a longer
                    // previous list become blank. Each child is cast to ucWoSchedule; any other
                    // element type throws, and the failure is logged.
                    for (j = 0; j < GWoSchedule.Children.Count; j++)
                    {
                        AutoScale.UserControls.ucWoSchedule ctrl = (AutoScale.UserControls.ucWoSchedule)GWoSchedule.Children[j];
                        ctrl.C0Text = string.Empty;
                        ctrl.C1Text = string.Empty;
                        ctrl.C2Text = string.Empty;
                        ctrl.C3Text = string.Empty;
                        ctrl.BindData();
                    }
                    int maxLength = 0;
                    // Rows 0 to k−1 are filled in table order, with a 1-based sequence number in
                    // C0Text. GWoSchedule must hold at least k children.
                    for (j = 0; j < k; j++)
                    {
                        AutoScale.UserControls.ucWoSchedule ctrl = (AutoScale.UserControls.ucWoSchedule)GWoSchedule.Children[j];
                        ctrl.C0Text = (j + 1).ToString();
                        ctrl.C1Text = dt.Rows[j]["WoScheduleName"].ToString();
                        ctrl.C2Text = dt.Rows[j]["StartDate"].ToString();
                        ctrl.C3Text = dt.Rows[j]["EndDate"].ToString();
                        // Both the name and the end date are right-padded with spaces to the
                        // longer of the two. A 5-character name and a 10-character end date both
                        // end up 10 characters wide. maxLength is recomputed for each row, so
                        // widths can differ between rows.
                        maxLength = ctrl.C1Text.Length > ctrl.C3Text.Length ? ctrl.C1Text.Length : ctrl.C3Text.Length;
                        ctrl.C1Text = ctrl.C1Text.PadRight(maxLength, ' ');
                        ctrl.C3Text = ctrl.C3Text.PadRight(maxLength, ' ');
                        // State "3" colours the row as finished, "1" as running and "2" as
                        // waiting. Any other value matches no case, and the row keeps its current
                        // colour.
                        switch (dt.Rows[j]["State"].ToString())
                        {
                            case "3":
                                ctrl.TbColor = AutoScale.UserControls.uc.WoScheduleColor.Finished;
                                break;
                            case "1":
                                ctrl.TbColor = AutoScale.UserControls.uc.WoScheduleColor.Running;
                                break;
                            case "2":
                                ctrl.TbColor = AutoScale.UserControls.uc.WoScheduleColor.Waiting;
                                break;
                            default:
                                break;
                        }
                        ctrl.BindData();
                    }
                }
                ));
            }
            catch (Exception ex)
            {
                // Errors here are logged under LogType.MACHINE, unlike the UI log type used by
                // most other handlers.
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.MACHINE);
            }
        }

        /// <summary>
        /// 通信メッセージ受信時に稼動スケジュールを再描画
        /// </summary>
        /// <param name="messageType">メッセージ種別</param>
        private void DrRefreshAlarm_GetMessage(TcpTxRx.Function.MessageType messageType)
        {
            // default(MessageType) is the enum's zero value, so only messages of that type trigger
            // a refresh and all others are ignored.
            if (messageType == default(TcpTxRx.Function.MessageType))
            {
                this.WoScheduleRefresh();
            }
        }

        /// <summary>
        /// 原材料詳細画面を開く
        /// </summary>
        private void Menu1_AfterMenuClick(string MenuCode)
        {
            // Codes that act on the PLC control do nothing while m_ctPlc is null, and unknown
            // codes fall through silently. MenuClickEvent and several dialog callbacks reach the
            // PLC control by passing these codes here directly.
            switch (MenuCode)
            {
                //菜単①原材料詳細画面を開く
                case "methods.RawMaterialDetails":
                    if (m_ctPlc != null)
                    {
                        m_ctPlc.GetMaterialBucket();
                    }
                    break;

                //菜単②計量工程画面を開く
                case "methods.MeasuringSections":
                    if (m_ctPlc != null)
                    {
                        m_ctPlc.OnShowFactoryConfig(Common.Mtd.Language);
                    }
                    break;

                //菜単③原料在庫を手動リフレッシュする
                case "methods.ManualRefreshOfMaterial":
                    if (m_ctPlc != null)
                    {
                        m_ctPlc.GetMaterialStock(false);
                    }
                    break;
                //菜単④台選択
                case "methods.Table":
                    // Table selection acts only on the function-button panel and needs no PLC
                    // control.
                    FunBtn.SetButtonStatus();
                    break;

                //菜単④システムパラ
                case "methods.SysPara":
                    if (m_ctPlc != null)
                    {
                        m_ctPlc.OnShowSystemConfig(Common.Mtd.Language);
                    }
                    break;
            }
        }

        /// <summary>
        /// 各機械が一つの画面で言語切替　対応
        /// 表示言語を変更する
        /// </summary>
        /// <param name="MenuCode">言語を表す文字</param>
        private void Menu1_ChangeLang(string MenuCode)
        {
            // Language changes made here reach only the PLC control, and nothing happens if it has
            // not been created.
            if (m_ctPlc != null)
            {
                m_ctPlc.ChangeLanguage(MenuCode);
            }
        }
        #endregion

        #region 共通のボタン(队)

        /// <summary>
        /// リセットボタン押下
        /// </summary>
        private void FunBtn_ClickReset()
        {
            try
            {
                // The prompt text joins the Reset and Confirmation resources. Only a Yes answer
                // goes on to the reset.
                if (MessageBox.Show(System.Windows.Application.Current.FindResource("common.Reset").ToString() + System.Windows.Application.Current.FindResource("common.Confirmation"),
                     System.Windows.Application.Current.FindResource("common.Title").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question)
                     == MessageBoxResult.Yes)
                {
                    // Reset is skipped silently when there is no PLC object or when the PLC is in
                    // Error.
                    if (this.m_ctPlc != null && this.m_ctPlc.runningState != RunningState.Error)
                    {
                        this.m_ctPlc.PCControlReset();
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.MACHINE);
            }
        }

        /// <summary>
        /// 自動手動ボタン押下
        /// </summary>
        private void FunBtn_AutoManualMode()
        {
            // Like Reset, the mode switch is ignored while the PLC is in Error.
            if (this.m_ctPlc != null && this.m_ctPlc.runningState != RunningState.Error)
            {
                this.m_ctPlc.AutoManualMode();
            }
        }

        /// <summary>
        /// 機能ボタンクリック処理
        /// </summary>
        /// <param name="obj">Object型</param>
        private void FunBtn_FuntionButtonClick(object obj)
        {
            try
            {
                string workOrderNo = string.Empty;
                int batch = 0;
                // obj is dispatched on its ToString text. A null obj throws here, and the outer
                // catch logs it.
                switch (obj.ToString())
                {
                    // ucFuncButton's reset and auto/manual buttons
                    case "RESET":
                        FunBtn_ClickReset();
                        break;
                    case "AM":
                        FunBtn_AutoManualMode();
                        break;
                    case "button.ChaDan":
                        // Queue jump. It is refused with a message unless CanJumpOrderQueue allows
                        // it, and it needs a current work order number and a Yes confirmation. The
                        // PLC batch update (with false) and the jump-state update are then made,
                        // in that order.
                        B_MainForm bll = new B_MainForm();
                        //順序ｷｭ-で上へ/下へ移動するか
                        if (!bll.CanJumpOrderQueue())
                        {
                            new WMsgBox("", System.Windows.Application.Current.FindResource("common.NotInStandby").ToString()).ShowDialog();
                            break;
                        }
                        // m_ctPlc is used here without a null check, so a missing PLC control
                        // raises an exception that the outer catch logs.
                        workOrderNo = m_ctPlc.CurrentWorkOrder.WorkOrderNo;
                        batch = m_ctPlc.CurrentWorkOrder.CurrentBatch;
                        if (string.IsNullOrEmpty(workOrderNo))
                        {
                            new WMsgBox("", System.Windows.Application.Current.FindResource("common.PlsSetWoFirst").ToString()).ShowDialog();
                            break;
                        }
                        // Answering No returns straight from the method. Nothing follows the
                        // switch, so this has the same effect as break.
                        if (MessageBox.Show(System.Windows.Application.Current.FindResource("common.OrderQueue").ToString() + System.Windows.Application.Current.FindResource("common.Confirmation"), "",
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return;
                        // The PLC update comes before UpdateJumpState, so an exception in the PLC
                        // call skips the jump flag and the completion message.
                        this.m_ctPlc.UpdateWorkOrderBatch(workOrderNo, batch, false);
                        bll.UpdateJumpState(workOrderNo);
                        new WMsgBox("", System.Windows.Application.Current.FindResource("common.RegisteredCompletion").ToString()).ShowDialog();
                        break;

                    //完了
                    case "button.Finished":
                        // Finish. After the same work-order and confirmation checks as the queue
                        // jump, the work order is saved with TargetBatchNum set to the current
                        // batch; finishing during batch 3 records a target of 3. The PLC is then
                        // told with true, and the list is refreshed.
                        workOrderNo = m_ctPlc.CurrentWorkOrder.WorkOrderNo;
                        batch = m_ctPlc.CurrentWorkOrder.CurrentBatch;
                        if (string.IsNullOrEmpty(workOrderNo))
                        {
                            new WMsgBox("", System.Windows.Application.Current.FindResource("common.PlsSetWoFirst").ToString()).ShowDialog();
                            break;
                        }
                        if (MessageBox.Show(System.Windows.Application.Current.FindResource("common.OrderQueue").ToString() + System.Windows.Application.Current.FindResource("common.Confirmation"), "", MessageBoxButton.YesNo, MessageBoxImage.Question)
                            == MessageBoxResult.No)
                            return;
                        WorkOrderModel Workordermodel = new WorkOrderModel();
                        Workordermodel.WorkOrderNo = workOrderNo;
                        Workordermodel.TargetBatchNum = batch;
                        BLL.Forms.B_WorkOrder bllWorkOrder = new BLL.Forms.B_WorkOrder();
                        bllWorkOrder.UpdateWorkOrder(Workordermodel);
                        //完了报告。
                        this.m_ctPlc.UpdateWorkOrderBatch(workOrderNo, batch, true);
                        // RefreshWorkOrderList is static on B_MainForm, and the completion message
                        // appears only after it returns.
                        AutoScale.BLL.B_MainForm.RefreshWorkOrderList();
                        new WMsgBox("", System.Windows.Application.Current.FindResource("common.RegisteredCompletion").ToString()).ShowDialog();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.UI);
            }
        }

        #endregion 共通のボタン(队)

        #region 画面位置閉じる関係

        /// <summary>
        /// 画面を閉じる
        /// </summary>
        /// <param name="sender">イベント発生部品</param>
        /// <param name="e">イベント発生引数</param>
        private void Window_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unloading this window shuts down the whole application.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// 画面を閉じる際に呼ぶ
        /// </summary>
        /// <param name="sender">イベント発生部品</param>
        /// <param name="e">イベント発生引数</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.m_ctPlc != null)
                {
                    // Closing is allowed only while the PLC is IDLE (reset) or MANUAL. In
                    // any other state the close is cancelled after a message. If there is no PLC
                    // object, the window closes with no prompt.
                    if (this.m_ctPlc.MState != RunningState.IDLE && this.m_ctPlc.MState != RunningState.MANUAL)
                    {
                        System.Windows.MessageBox.Show(System.Windows.Application.Current.FindResource("Error.FinishedWo").ToString());
                        e.Cancel = true;
                        return;
                    }
                    // This prompt appears only after the state check passes. Any answer other than
                    // Yes cancels the close.
                    MessageBoxResult result = System.Windows.MessageBox.Show(System.Windows.Application.Current.FindResource("common.SystemClose").ToString() + System.Windows.Application.Current.FindResource("common.Confirmation"), System.Windows.Application.Current.FindResource("common.Title").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result != System.Windows.MessageBoxResult.Yes)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // The OPC server connection is dropped only after the user confirms, and only
                    // when m_ctPlc exists. If this call throws, the error is logged and the close
                    // still proceeds, because Cancel is not set.
                    OPCSystemSetting.DisConnectServer();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.UI);
            }
        }
        #endregion

        #endregion 表面区分係

        #region 備品重量ク-リック関係

        /// <summary>
        /// 備品をク-リックすることによって配合情報詳細を出す
        /// </summary>
        /// <param name="name">備品番号</param>
        /// <param name="_workOrderNO">指図番号</param>
        /// <param name="obj">Object型</param>
        private void CcBucket_Click(string name, string _workOrderNO, object obj)
        {
            try
            {
                //秤ﾄﾞ-ﾑ入力情報
                if (string.IsNullOrWhiteSpace(name)) return;
                // name must be a non-blank integer string; a blank name returns quietly, while a
                // non-numeric one makes int.Parse throw and the click is only logged. Because the
                // checks run in this order, a non-numeric name throws even when the work order is
                // blank.
                int bucketNo = int.Parse(name);
                if (string.IsNullOrWhiteSpace(_workOrderNO)) return;
                if (m_ctPlc == null) return;

                //管路パラメータ修正画面
                frm_ModifyParameter dlg = new frm_ModifyParameter(_workOrderNO, bucketNo);
                // When the parameter dialog raises FinishUpdate, the PLC control reloads that work
                // order's parameters. m_ctPlc was checked non-null before the dialog opened.
                dlg.FinishUpdate += new frm_ModifyParameter.ParamEventArgs(() =>
                {
                    //稼動中の指図を取得
                    m_ctPlc.UpdateWorkOrderParameter(_workOrderNO);
                });
                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.UI);
            }
        }
        #endregion 備品重量ク-リック関係

        #region 指図情報関係

        #region 初期化

        #endregion 初期化

        /// <summary>
        /// 指図情報ﾃﾞ-ﾀをUpdate
        /// </summary>
        /// <param name="workOrderNo">指図番号</param>
        /// <param name="batch">batch</param>
        private void UpdateWorkOrderBatch(string workOrderNo, int batch)
        {
            // Reached from the static B_MainForm.UpdateWorkOrderBatch event. It always passes
            // true, as the Finish button does, whereas the queue jump passes false.
            if (m_ctPlc != null)
            {
                m_ctPlc.UpdateWorkOrderBatch(workOrderNo, batch, true);
            }
        }
        #endregion

        #region UI内各ボタン

        /// <summary>
        /// WindowRenderedイベント抄造プログラム
        /// </summary>
        /// <param name="sender">イベント発生部品</param>
        /// <param name="e">イベント発生引数</param>
        private void WindowRendered(object sender, EventArgs e)
        {
            //ｲﾍﾞﾝﾄ格納領域
            try
            {
                // Skipped in the XAML designer, so no login or database work runs there.
                if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                {
                    // ApplyButtonRights is registered for both the auth-check and the auth-init
                    // callbacks before MenuLoad and Login run, so it is in place for any callback
                    // those calls raise.
                    UserAuthority.BLL.B_Api bllUserApi = new UserAuthority.BLL.B_Api();
                    //ﾒｲﾝﾌｫ-ﾑのｲﾍﾞﾝﾄであります
                    bllUserApi.SetFormAuthCheckDelegentEvent(new UserAuthority.DAL.D_Api.DelegEvent(ApplyButtonRights));
                    //ログインするイベントであります
                    bllUserApi.SetFormAuthInitDelegentEvent(new UserAuthority.DAL.D_Api.DelegEvent(ApplyButtonRights));
                    Menu1.MenuLoad();
                    bllUserApi.Login();
                    // With FoolProofing on, the PreventForBarrels menu is shown and the
                    // methods.Table menu is hidden; with it off, the reverse. A menu that GetMenu
                    // does not return is left alone.
                    System.Windows.Controls.MenuItem baohan = bllUserApi.GetMenu("IFS.Submenu.PreventForBarrels");
                    if (baohan != null)
                    {
                        baohan.Visibility = Common.Mtd.FoolProofing? Visibility.Visible: Visibility.Collapsed;
                    }
                    System.Windows.Controls.MenuItem biaoshimianban0 = bllUserApi.GetMenu("methods.Table");
                    if (biaoshimianban0 != null)
                    {
                        biaoshimianban0.Visibility = Common.Mtd.FoolProofing ? Visibility.Collapsed : Visibility.Visible;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors here are shown to the user as the full exception text, not logged.
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Enables three function buttons from the user's rights under IFS.FuctionButton: ImgReset
        /// needs MicroScale.ManualReset, ImgChaDan needs MicroScale.Finish and ImgEnd needs
        /// OrderQueue1. Each button is disabled when its code is absent. AuthNo is trimmed before
        /// an exact, case-sensitive comparison.
        /// </summary>
        private void ApplyButtonRights(string[] listMenuNo)
        {
            try
            {
                UserAuthority.BLL.B_Api bllUserApi = new UserAuthority.BLL.B_Api();
                //換刃完了の権限
                List<AuthModel> listAuth = bllUserApi.GetAuthByMenuNo("IFS.FuctionButton");
                bool fg = false;
                foreach (AuthModel item in listAuth)
                {
                    if (item.AuthNo.Trim() == "MicroScale.ManualReset")
                    {
                        fg = true;
                        break;
                    }
                }
                FunBtn.ImgReset.IsEnabled = fg;

                //完了の権限
                fg = false;
                foreach (AuthModel item in listAuth)
                {
                    if (item.AuthNo.Trim() == "MicroScale.Finish")
                    {
                        fg = true;
                        break;
                    }
                }
                FunBtn.ImgChaDan.IsEnabled = fg;

                //順序キーで上は下へ移動する権限  
                fg = false;
                foreach (AuthModel item in listAuth)
                {
                    if (item.AuthNo.Trim() == "OrderQueue1")
                    {
                        fg = true;
                        break;
                    }
                }
                FunBtn.ImgEnd.IsEnabled = fg;
            }
            catch
            {
                // Exceptions are rethrown unchanged to whatever invoked this callback.
                throw;
            }
        }

        /// <summary>
        /// The menu's click (ucMenu3 through BaseWindow) goes to this window's own dispatch.
        /// </summary>
        protected override void OnMenuClickEvent(string pMenuNo, List<AuthModel> pListAuth)
        {
            // Forwards to the private dispatcher with the same menu code and rights list.
            MenuClickEvent(pMenuNo, pListAuth);
        }

        /// <summary>
        /// MenuClickイベント抄造プログラム
        /// </summary>
        /// <param name="pMenuNo">菜單id</param>
        /// <param name="pListAuth">権限情報</param>
        private void MenuClickEvent(string pMenuNo, List<AuthModel> pListAuth)
        {
            try
            {
                UserAuthority.BLL.B_Api bllUserApi = new UserAuthority.BLL.B_Api();
                // Unknown codes and empty cases fall through without effect. Most other cases open
                // a modal dialog and return once it closes.
                switch (pMenuNo)
                {
                    //材料メンテナンス
                    case "methods.RawMaterial":
                        frm_MaterialAndBucket farm = new frm_MaterialAndBucket();
                        farm.listAuthModel = pListAuth;
                        // When the material dialog raises doDelegCommon, the PLC control reloads
                        // the material bucket details.
                        farm.doDelegCommon += new frm_MaterialAndBucket.DelegCommon((strs) =>
                            {
                                Menu1_AfterMenuClick("methods.RawMaterialDetails");
                            });
                        farm.ShowDialog();
                        break;
                    //配合メンテナンス画面を開く
                    case "methods.formulation":
                        frm_Formula frm = new frm_Formula();
                        frm.ShowDialog();
                        break;
                    //シャットダウンを行います
                    case "IFS.Submenu.ShuntDown":
                        // Closes the application's main window, which runs that window's Closing
                        // handling. If this window is the main window, the PLC state check and
                        // confirmation in Window_Closing apply.
                        System.Windows.Application.Current.MainWindow.Close();
                        break;
                    //バーコードメンテ
                    case "methods.Barcode":
                        frm_MaterialBarcode materialBarcode = new frm_MaterialBarcode();
                        materialBarcode.ShowDialog();
                        break;
                    case "methods.Tuning":
                        {
                            //材料在庫調整画面を参照します
                            frm_BucketStockAdjust frms1 = new frm_BucketStockAdjust();
                            // When the stock-adjust dialog raises doDelegCommon, material stock is
                            // refreshed on the PLC control.
                            frms1.doDelegCommon += new AutoScale.Forms.frmTemplates.FrmTemp.DelegCommon((strs) =>
                            {
                                this.Menu1_AfterMenuClick("methods.ManualRefreshOfMaterial");
                            });
                            frms1.ShowDialog();
                        }
                        break;
                    //チャート画面を参照します
                    case "methods.Allay":                        
                        break;
                    //順東指図メンテナンスを参照します
                    case "methods.WOMaintenance":
                        AutoScale.Forms.frm_WorkOrder WorkOrder = new frm_WorkOrder();
                        WorkOrder.ShowDialog();
                        break;
                    //入力指図情報の完了
                    case "methods.CompletionandWrite":
                        frm_FinishWorkOrder finishTask = new frm_FinishWorkOrder();
                        finishTask.ShowDialog();
                        break;
                    //原料出し手歴report
                    case "methods.RawMaterialOpeningReport":
                        break;
                    //秤込報告
                    case "methods.WeighingReport":
                        frm_Rpt_WeighingRecord rpt_WeighingRecord = new frm_Rpt_WeighingRecord();
                        rpt_WeighingRecord.ShowDialog();
                        break;
                    //秤込バーコード報告
                    case "methods.WeighingBarcodeReport":
                        frm_WeighingBarcode rpt_WeighingBarcode = new frm_WeighingBarcode();
                        rpt_WeighingBarcode.ShowDialog();
                        break;
                    //MixerﾛｸﾞGRPHを参照します
                    case "methods.MonitoringScreenInquiry":
                        frm_Rpt_ErrorLog rpt_ErrLog = new frm_Rpt_ErrorLog();
                        rpt_ErrLog.ShowDialog();
                        break;
                    //原料ファイル調整報告
                    case "methods.BucketAdjustmentReport":
                        frm_Rpt_BucketStockAdjust rpt_BucketStockAdjust = new frm_Rpt_BucketStockAdjust();
                        rpt_BucketStockAdjust.ShowDialog();
                        break;
                    //生産原価
                    case "methods.ProductionCost":
                        frm_Rpt_WorkOrderCostAnalysis rpt_WorkOrderCostAnalysis = new frm_Rpt_WorkOrderCostAnalysis();
                        rpt_WorkOrderCostAnalysis.ShowDialog();
                        break;
                    //原料入庫報告
                    case "methods.RawMaterialInventoryReport":
                        frm_Rpt_BucketStockInRecord rpt_BucketStockInRecord = new frm_Rpt_BucketStockInRecord();
                        rpt_BucketStockInRecord.ShowDialog();
                        break;
                    //図ピック情報を参照します
                    case "methods.ChartInformation":
                        break;
                    //手練秤
                    case "methods.ManualScale":
                        frm_Rpt_ManualWeighingInquiry frmWei = new frm_Rpt_ManualWeighingInquiry();
                        frmWei.ShowDialog();
                        break;
                    //件数報告
                    case "methods.NumberReport":
                        break;
                    //パスワード修正
                    case "methods.modifypassword":
                        UserAuthority.FormsStyle2.frm_UserChangePassword frmpassword = new UserAuthority.FormsStyle2.frm_UserChangePassword();
                        frmpassword.ShowDialog();
                        break;
                    //言語-日本語
                    case "methods.language.jpn":
                        break;
                    //言語-魯迅語
                    case "methods.language.rus":
                        break;
                    //言語-英語
                    case "methods.language.eng":
                        // Each language case stores the code in UserAuthority.Common.Mtd.Language
                        // and passes the same code to Menu1. The jpn and rus cases do nothing.
                        UserAuthority.Common.Mtd.Language = "VIE";
                        this.Menu1._changeLanguage("VIE");
                        break;
                    //言語-台湾語
                    case "methods.language.chn_t":
                        UserAuthority.Common.Mtd.Language = "CHT";
                        this.Menu1._changeLanguage("CHT");
                        break;
                    //言語-中国語
                    case "methods.language.chn":
                        UserAuthority.Common.Mtd.Language = "CHS";
                        this.Menu1._changeLanguage("CHS");
                        break;
                    //言語-タイ語
                    case "methods.language.tha":
                        UserAuthority.Common.Mtd.Language = "TIE";
                        this.Menu1._changeLanguage("TIE");
                        break;
                    //システムパラ
                    case "methods.SysPara":
                        // COM connections open the local config dialog, while OPC connections go
                        // to the PLC control's config screen through Menu1_AfterMenuClick. Any
                        // other CommType does nothing.
                        if (Common.Mtd.CommType == (int)CommTypeName.COM口)
                        {
                            frm_SystemConfig frm_config = new frm_SystemConfig();
                            frm_config.ShowDialog();
                        }
                        else if (Common.Mtd.CommType == (int)CommTypeName.OPC工控机)
                        {
                            this.Menu1_AfterMenuClick("methods.SysPara");
                        }
                        break;

                    //設備パラメータ
                    case "methods.FacParameter":
                        if (Common.Mtd.CommType == (int)CommTypeName.COM口)
                        {
                            frm_FactoryConfig frm_parameter = new frm_FactoryConfig();
                            // In COM mode, the factory dialog's ModifyFactoryConfig callback also
                            // opens the PLC control's measuring-sections screen. In OPC mode that
                            // screen is opened directly.
                            frm_parameter.ModifyFactoryConfig += new frm_FactoryConfig.ParamEventArgs(
                                () =>
                                {
                                    //PLCにも書込み必要
                                    this.Menu1_AfterMenuClick("methods.MeasuringSections");
                                }
                            );
                            frm_parameter.ShowDialog();
                        }
                        else if (Common.Mtd.CommType == (int)CommTypeName.OPC工控机)
                        {
                            this.Menu1_AfterMenuClick("methods.MeasuringSections");
                        }
                        break;
                    //ログアウト
                    case "methods.SignOut":
                        // Logout and login use the B_Api created at the top of this method.
                        bllUserApi.Logout();
                        break;
                    //ログイン
                    case "methods.login":
                        bllUserApi.Login();
                        break;
                    //柱ﾒﾆｭ-
                    case "methods.Root":
                        break;
                    //ユーザー権限保守を参照します
                    case "methods.UserRights":
                        UserAuthority.FormsStyle2.frm_UserGroup frm_UserGroup = new UserAuthority.FormsStyle2.frm_UserGroup();
                        frm_UserGroup.ShowDialog();
                        break;
                    //ﾕ-ｻﾞ-ｸﾞﾙ-ﾌﾟ割付を参照します
                    case "methods.UserGroupAssignment":
                        UserAuthority.FormsStyle2.frm_GroupAuthUserWinform fgau = new UserAuthority.FormsStyle2.frm_GroupAuthUserWinform();
                        fgau.ShowDialog();
                        break;                    
                    //転送
                    case "methods.ManuallyTransferring":
                        break;
                    //FTPｺﾏﾝﾄﾞ
                    case "methods.FTP":
                        break;
                    //ﾕ-ｻﾞ-情報を参照します
                    case "methods.UserInformation":
                        UserAuthority.FormsStyle2.frm_User frm_User = new UserAuthority.FormsStyle2.frm_User();
                        frm_User.ShowDialog();
                        break;
                    //ﾕ-ｻﾞ-ｸﾞﾙ-ﾌﾟ保守を参照します
                    case "methods.UserGroupMaintenance":
                        UserAuthority.FormsStyle2.frm_UserGroupMapping UserGroup = new UserAuthority.FormsStyle2.frm_UserGroupMapping();
                        UserGroup.ShowDialog();
                        break;
                    //バッチ情報を参照します
                    case "methods.BatchInformation":
                        frm_Rpt_BatchReport frmb = new frm_Rpt_BatchReport();
                        frmb.ShowDialog();
                        break;
                    //タンク貯留の追加権限を参照します
                    case "methods.TankStrageRight":
                        frm_TankStorageAdd frmtank = new frm_TankStorageAdd();
                        // Like the stock-adjust dialog, the tank storage dialog's doDelegCommon
                        // callback refreshes material stock on the PLC control.
                        frmtank.doDelegCommon += new AutoScale.Forms.frmTemplates.FrmTemp.DelegCommon((strs) =>
                            {
                                this.Menu1_AfterMenuClick("methods.ManualRefreshOfMaterial");
                            });
                        frmtank.ShowDialog();
                        break;
                    //IFS.Submenu.Initialize
                    case "IFS.Submenu.Initialize":
                        UserAuthority.FormsStyle2.frm_Init formInit = new UserAuthority.FormsStyle2.frm_Init();
                        formInit.ShowDialog();
                        break;
                    //FormulaGroup.Maint
                    case "FormulaGroup.Maint":
                        AutoScale.Forms.frm_FormulaGroup frmFormulaGroup = new AutoScale.Forms.frm_FormulaGroup();
                        frmFormulaGroup.ShowDialog();
                        break;
                    //IFS.MFG.InterfaceLog
                    case "IFS.MFG.InterfaceLog":
                        AutoScale.Forms.frm_MFG_InterfaceLog frmMFGInterfaceLog = new AutoScale.Forms.frm_MFG_InterfaceLog();
                        frmMFGInterfaceLog.ShowDialog();
                        break;
                    //データーバックアップ/リストア
                    case "IFS.Submenu.DataBackupRestore":
                        // The backup and restore form receives the current Common.Mtd.Language.
                        DataBackupRestore.PCDataBackRestore frmBackup = new DataBackupRestore.PCDataBackRestore(Common.Mtd.Language);
                        frmBackup.ShowDialog();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening a dialog is shown as full exception text, and no log
                // entry is written.
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        #endregion UI内各ボタン

        #endregion メソッド
    }
}
