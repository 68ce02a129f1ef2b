/*
 * A WPF templated control that drives a single run button from the weighing system's running
 * state, and holds the notify objects, queues and lists that the rest of the partial class works
 * with. The static constructor points WPF at this type's own default style. OnApplyTemplate then
 * finds PART_ButtonStart, hooks its click and binds five button properties to RunButtonAttribute.
 * Setting MState writes the matching title, colours and enable flag into RunButtonAttribute and
 * mirrors the state into runningState, but only once the button exists. mStateAssigned lets a
 * state set before the template arrives be replayed when it does. Every method here logs
 * exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common;
using System.Windows.Data;
using CustomScale.Business;
using CustomScale.Business.Common;
using CustomScale.Business.CustomScale;
using CustomScale.Business.SystemConfig;
using AutoScale.Model;
using CustomScale.Business.PropertyUI;
using CustomScale.Business.CustomModel;
using CustomScale.Business.Common.SystemManage;
using AutoScale.BLL.Forms;
using AutoScale.Model.ManualPC;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;
using PrintBarcode = AutoScale.BarcodePrint.SystemClass.PrintBarcode;
using RunButtonAttributeNotify = MODBUS.MicroScale.Business.PropertyUI.RunButtonAttributeNotify;
using FormulaDetailModel = AutoScale.Model.FormulaDetailModel;
using WorkOrderCompletionBarcodeModel = AutoScale.Model.WorkOrderCompletionBarcodeModel;
using System.IO;
using Microsoft.Win32;
using System.Windows.Threading;
using Common;
using System.Collections;
using System.Collections.ObjectModel;
using CustomScale.Business.Common.SystemManage.SystemClass;
using System.Data;
using AutoScale.BLL;


namespace CustomScale
{
    [TemplatePart(Name = "PART_ButtonStart", Type = typeof(Button))]
    public partial class CustomTemplate : Control
    {
        #region 用尾字母控件
        /// <summary>
        /// Stays null until a template containing PART_ButtonStart is applied, and the MState
        /// setter checks it to decide whether to touch the button at all.
        /// </summary>
        private Button btnStart;
        #endregion

        #region 全局变量
        protected SystemSetting systemSetting;
        protected PrintBarcode printBarcode = null;
        protected PrintBarcode printErrorBarcode = null;
        /// <summary>
        /// Binding source for the button's title, brushes, enable flag and font size. It keeps
        /// these values even while no button exists, so a later template picks them up through the
        /// bindings.
        /// </summary>
        private RunButtonAttributeNotify RunButtonAttribute = new RunButtonAttributeNotify();
        /// <summary>
        /// Starts as Error to match the Error title and colours the constructor puts on the button.
        /// It changes only inside the MState setter and only while btnStart is non-null.
        /// </summary>
        public SystemEnum.RunningState runningState = SystemEnum.RunningState.Error;
        /// <summary>
        /// Starts as IDLE while runningState starts as Error, so the two disagree until MState is
        /// set with a button present.
        /// </summary>
        private SystemEnum.RunningState _MState = SystemEnum.RunningState.IDLE;
        /// <summary>
        /// Becomes true on the first MState assignment. OnApplyTemplate replays MState only when
        /// this is set, so an untouched default IDLE never overwrites the Error look the
        /// constructor sets up.
        /// </summary>
        private bool mStateAssigned = false;

        /// <summary>
        /// 警告主体的属性
        /// </summary>
        public BucketRealValueNotify bucketRealValueNotify = new BucketRealValueNotify();
        /// <summary>
        /// Field initializers run before the constructor body, so Alarm, bucketRealValueNotify and
        /// MachineParametersNotify already exist when the constructor subscribes to their events.
        /// </summary>
        public MeasuringRealValueNotify MeasuringRealValue = new MeasuringRealValueNotify();
        public AlarmNotify Alarm = new AlarmNotify();
        public MachineParametersNotify MachineParametersNotify = new MachineParametersNotify();        

        /// <summary>
        /// 条码模型的第一种表示-条码扫描器转换的条码
        /// </summary>
        public BarcodeNotify BarcodeNotify = new BarcodeNotify();

        /// <summary>
        /// 手动上料的累加重量
        /// </summary>
        public MBucketRealValueNotify MBucketRealValueNotify = new MBucketRealValueNotify();

        /// <summary>
        /// 系统状态报错
        /// </summary>
        public static ObservableCollection<ErrorListNotify> AlarmLists = new ObservableCollection<ErrorListNotify>();
        public string msLogName = "OnlinePCMS";

        /// <summary>
        /// 自动化所存的PE
        /// </summary>
        protected List<GetDataCompleteModel> listDataUpLoads = new List<GetDataCompleteModel>();

        /// <summary>
        /// 砝码称重校准的情况
        /// </summary>
        protected System.Collections.ArrayList arrLog;

        public BarcodeScanning BarcodeScanning;

        /// <summary>
        /// 队列生产单的实体类
        /// </summary>
        public Queue<WorkBatch> QueueWorkBatchs = new Queue<WorkBatch>();

        /// <summary>
        /// 配置表的查询出来的数据表
        /// </summary>
        public List<ConduitModel> listConduitModels = new List<ConduitModel>();        

        /// <summary>
        /// 当前生产单的实体类；
        /// </summary>
        public CustomScale.Business.CustomModel.WorkOrderModel CurrentWorkOrder = new CustomScale.Business.CustomModel.WorkOrderModel();

        /// <summary>
        /// 当前转台的地址序号
        /// </summary>
        private SystemEnum.NextMeasuringEnum CurrentMeasuringFlag = SystemEnum.NextMeasuringEnum.MeasuringDefault;

        /// <summary>
        /// 系统重置称重系统时，判断警报是第一次出现时需要取消称重批结束状态，当第二次进来时不对称重批结束状态进行修改
        /// </summary>
        protected Dictionary<int, bool> dicSystemResetInitLoad = new Dictionary<int,bool>();

        private ConvertHelper<FormulaDetailModel> chFormulaDetailModel = new ConvertHelper<FormulaDetailModel>();

        protected FactoryConfigBase factoryConfigBase;
        protected SystemConfigBase systemConfigBase;

        protected B_WorkOrder b_WorkOrder = new B_WorkOrder();
        protected B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();
        private B_MaterialAndBucket bmb = new B_MaterialAndBucket();
         private B_Alarm b_alarm = new B_Alarm();

         /// <summary>
         /// Stays an empty DataSet unless the constructor finds XML/Barcode.xml under the startup
         /// folder and reads it in.
         /// </summary>
         private DataSet printDs = new DataSet();
        #endregion
        /// <summary>
        /// 线下电子秤的站名称
        /// </summary>
        public string MSStationName = "OnlinePCMS";

        /// <summary>
        /// 用户判断是否是线下称重
        /// </summary>
        public bool isOutsideWeighing = false;
        public List<WorkOrderCompletionBarcodeModel> listWorkOrderCompletionBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();

        /// <summary>
        /// 线下电子称的生产单称完后需要存条码
        /// </summary>
        public List<WorkOrderCompletionBarcodeModel> listMSWorkOrderCompletionBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();

        /// <summary>
        /// 线下电子秤获取的称量公差的生产单实体列表
        /// </summary>
        public Queue<WorkBatch> QueueMSWorkBatchs = new Queue<WorkBatch>();

        /// <summary>
        /// 主生产单列表
        /// </summary>
        public ObservableCollection<MS_WorkOrderNotify> listWorkOrderNotifys = new ObservableCollection<MS_WorkOrderNotify>();

        /// <summary>
        /// 子生产单列表
        /// </summary>
        public ObservableCollection<MS_WorkOrderNotify> listMSWorkOrderNotifys = new ObservableCollection<MS_WorkOrderNotify>();

        /// <summary>
        /// 成品库区校验
        /// </summary>
        public List<WorkOrderCompletionBarcodeModel> listPrintBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();

        private string pbLogName = "PrintBarcode";    

        #region 事件
        #region 原料库存发生变化
        /// <summary>
        /// 原料库存发生变化
        /// </summary>
        public event MaterialStockChangeEventArgs MaterialStockChange;
        #endregion

        #region 生产单状态发生变化
        /// <summary>
        /// 生产单状态发生变化
        /// </summary>
        public event WorkOrderStateChangeEventArgs WorkOrderStateChange;
        #endregion


        #region 生产单称量批发生变化
        /// <summary>
        /// 生产单称量批发生变化
        /// </summary>
        public event WorkOrderBatchChangeEventArgs WorkOrderBatchChange;
        #endregion

        #region 左树中按钮事件
        /// <summary>
        /// 左树中按钮的事件
        /// </summary>
        public event ButtonActionEventArgs FormualToChoose;
        #endregion        

        #region 自定义事件
        /// <summary>
        /// 自定义事件，返回一个object类型的值
        /// </summary>
        public event CustomActionEventArgs LicenseEvent;
        #endregion

        #region 维修状态改变的事件
        /// <summary>
        /// 维修状态改变条码绑定成功和维修单号绑定成功的事件
        /// </summary>
        public event RepairStateChangeEventArgs RepairStateChange;

        /// <summary>
        /// 维修状态改变条码绑定成功和维修单号绑定成功的事件
        /// </summary>
        public event RepairStateProcessChangeEventArgs RepairStateProcessChange;
        #endregion

        #region 打印条码的事件
        /// <summary>
        /// 打印条码的事件
        /// </summary>
        public event PrintBarcodeEventArgs PrintBarcodeEvent;
        #endregion

        /// <summary>
        /// 线下电子秤的落料成功事件
        /// </summary>
        public event CustomActionEventArgs MScaleBucketRuning;

        #endregion
        #region 事件

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the theme style keyed by CustomTemplate
        /// rather than Control's. Without this the control would get no template, and
        /// PART_ButtonStart would never be found.
        /// </summary>
        static CustomTemplate()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTemplate), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        /// <summary>
        /// WPF can call this again whenever the template is replaced, and each call looks the part
        /// up afresh from the new template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            try
            {
                // GetTemplateChild returns null when the part is absent, and casting null is
                // harmless. A part of another type throws InvalidCastException, which is caught
                // and logged below, leaving the button unbound.
                btnStart = (Button)this.GetTemplateChild("PART_ButtonStart");
                if (btnStart != null)
                {
                    btnStart.Click += new RoutedEventHandler(btnStart_Click);
                    // Each binding names RunButtonAttribute as its Source, so it works whatever
                    // the DataContext is and the button follows RunButtonAttribute's property
                    // values.
                    btnStart.SetBinding(Button.ContentProperty, new Binding("TitleName") { Source = RunButtonAttribute });
                    btnStart.SetBinding(Button.BackgroundProperty, new Binding("Background") { Source = RunButtonAttribute });
                    btnStart.SetBinding(Button.ForegroundProperty, new Binding("Foreground") { Source = RunButtonAttribute });
                    btnStart.SetBinding(Button.IsEnabledProperty, new Binding("Enable") { Source = RunButtonAttribute });
                    btnStart.SetBinding(Button.FontSizeProperty, new Binding("FontSize") { Source = RunButtonAttribute });
                    // Re-runs the setter now that btnStart is non-null. For example, if MState was
                    // set to RUNNING before the template arrived, the button now shows the W0512
                    // title in green and runningState becomes RUNNING.
                    if (mStateAssigned) MState = _MState;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemInfo);
            }
        }

        /// <summary>
        /// Scales the button text with the control's rendered height, not the button's own height.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            try
            {
                double width = sizeInfo.NewSize.Width;
                double height = sizeInfo.NewSize.Height;
                // A zero or negative size, such as a collapsed layout pass, would give a font size
                // of zero or less, so the update is skipped.
                if (width <= 0 || height <= 0) return;
                // For example, a control 50 units high gets a font size of 50 / 2.5 = 20.
                RunButtonAttribute.FontSize = height / 2.5;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemInfo);
            }
        }
        #region 四种不同状态下的输入颜色

        /// <summary>
        /// 初始化状态下背景颜色-橘黄色
        /// </summary>
        private SolidColorBrush IDLEBackgroundColor = new SolidColorBrush(Colors.Orange);

        /// <summary>
        /// 初始化状态下前景颜色-白色
        /// </summary>
        private SolidColorBrush IDLEForegroundColor = new SolidColorBrush(Colors.White);

        /// <summary>
        /// 准备状态下背景颜色-蓝色
        /// </summary>
        private SolidColorBrush READYBackgroundColor = new SolidColorBrush(Colors.Blue);

        /// <summary>
        /// 准备状态下前景颜色-白色
        /// </summary>
        private SolidColorBrush READYForegroundColor = new SolidColorBrush(Colors.White);

        /// <summary>
        /// 运行状态下背景颜色-绿色
        /// </summary>
        private SolidColorBrush RUNNINGBackgroundColor = new SolidColorBrush(Colors.Green);

        /// <summary>
        /// 运行状态下前景颜色-白色
        /// </summary>
        private SolidColorBrush RUNNINGForegroundColor = new SolidColorBrush(Colors.White);
        /// <summary>
        /// 暂停状态下背景颜色-绿色
        /// </summary>
        private SolidColorBrush PAUSEBackgroundColor = new SolidColorBrush(Colors.Green);

        /// <summary>
        /// 暂停状态下前景颜色-白色
        /// </summary>
        private SolidColorBrush PAUSEForegroundColor = new SolidColorBrush(Colors.White);

        /// <summary>
        /// 手动称量状态 背景颜色-橘黄色
        /// </summary>
        private SolidColorBrush MANUALBackgroundColor = new SolidColorBrush(Colors.Orange);

        /// <summary>
        /// 手动称量状态前景颜色-白色
        /// </summary>
        private SolidColorBrush MANUALForegroundColor = new SolidColorBrush(Colors.White);

        /// <summary>
        /// 故障状态下的背景颜色-红色
        /// </summary>
        private SolidColorBrush ErrorBackgroundColor = new SolidColorBrush(Colors.Red);

        /// <summary>
        /// 故障状态下前景颜色-白色
        /// </summary>
        private SolidColorBrush ErrorForegroundColor = new SolidColorBrush(Colors.White);

        #endregion

        #region 系统状态的变更
        /// <summary>
        /// 运行状态
        /// </summary>
        public SystemEnum.RunningState MState
        {
            get
            {
                return _MState;
            }
            set
            {
                // mStateAssigned is set before the btnStart check so that OnApplyTemplate can
                // replay a value stored while no button existed.
                _MState = value;
                mStateAssigned = true;

                // While no template has been applied, only _MState changes. The button and
                // runningState keep their old values until OnApplyTemplate replays the
                // current MState.
                if (btnStart != null)
                {
                    try
                    {
                        // Only these six states change the button and runningState. Any other
                        // value is stored in _MState and leaves both as they were.
                        switch (value)
                        {
                            case SystemEnum.RunningState.IDLE:
                                // FindResource throws when the key is missing from application
                                // resources. Because the title is assigned first, that exception
                                // skips the colours, the enable flag and runningState for this
                                // case, and the catch only logs it.
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0510").ToString(); //"复位";
                                RunButtonAttribute.Background = IDLEBackgroundColor;
                                RunButtonAttribute.Foreground = IDLEForegroundColor;
                                // Every handled state leaves the button enabled, so clicks still
                                // reach btnStart_Click in Error and Pause as well as in the other
                                // states.
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.IDLE;
                                break;
                            case SystemEnum.RunningState.Ready:
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0511").ToString(); //"运行就绪";
                                RunButtonAttribute.Background = READYBackgroundColor;
                                RunButtonAttribute.Foreground = READYForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.Ready;
                                break;
                            case SystemEnum.RunningState.RUNNING:
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0512").ToString(); //"运行中";
                                RunButtonAttribute.Background = RUNNINGBackgroundColor;
                                RunButtonAttribute.Foreground = RUNNINGForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.RUNNING;
                                break;
                            // Pause uses the same green brushes as RUNNING, so only the W0513
                            // title tells the two apart on screen.
                            case SystemEnum.RunningState.Pause:
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0513").ToString(); //"暂停中";
                                RunButtonAttribute.Background = PAUSEBackgroundColor;
                                RunButtonAttribute.Foreground = PAUSEForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.Pause;
                                break;
                            case SystemEnum.RunningState.MANUAL:
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0515").ToString();  //"人工称量中";
                                RunButtonAttribute.Background = MANUALBackgroundColor;
                                RunButtonAttribute.Foreground = MANUALForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.MANUAL;
                                break;
                            case SystemEnum.RunningState.Error:
                                // Uses the same W0514 resource key the constructor uses for the
                                // initial title.
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                                RunButtonAttribute.Background = ErrorBackgroundColor;
                                RunButtonAttribute.Foreground = ErrorForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.Error;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged as ErrorInfo, while the other handlers in this file log as
                        // SystemInfo.
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorInfo);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region 构造方法
        /// <summary>
        /// The whole body runs in one try, so an exception at any step skips every later step and
        /// is only logged. The caller always gets an instance back, even if only part of it has
        /// been set up.
        /// </summary>
        public CustomTemplate(PrintBarcode printBarcode, PrintBarcode printErrorBarcode, SystemSetting systemSetting)
        {
            try
            {
                //初始化
                arrLog = new System.Collections.ArrayList();

                // Gives the button the Error title and colours directly instead of going through
                // MState, so _MState stays IDLE and mStateAssigned stays false. runningState
                // already holds Error from its initializer.
                RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();

                RunButtonAttribute.Background = ErrorBackgroundColor;
                RunButtonAttribute.Foreground = ErrorForegroundColor;

                // These references are stored before the init helpers run, so the helpers can see
                // the setting and both printers.
                this.systemSetting = systemSetting;
                this.printBarcode = printBarcode;
                this.printErrorBarcode = printErrorBarcode;
                // Event handlers are attached before the init helpers run, so any notification
                // those helpers trigger already reaches this control.
                Alarm.FirstScaleBatchCannelEvent += new AlarmNotify.FirstScaleBatchCannelEventArgs(Alarm_FirstScaleBatchCannelEvent);
                Alarm.ScaleAlarmEvent += new AlarmNotify.ScaleAlarmEventArgs(Alarm_ScaleAlarmEvent);
                bucketRealValueNotify.MeasuringFlagChangeEvent += new BucketRealValueNotify.MeasuringFlagChangeEventArgs(bucketRealValueNotify_MeasuringFlagChangeEvent);
                MachineParametersNotify.AttributeChange += new MachineParametersNotify.AttributeChangeEventArgs(MachineParametersNotify_AttributeChange);
                MachineParametersNotify.BarcodePrintEvent += new MachineParametersNotify.PrintBarcodeEventArgs(MachineParametersNotify_BarcodePrintEvent);
                // Barcode scanning, locked-bucket display, material-bucket loading and scale-queue
                // setup run in this order. A failure in one skips the rest and the Barcode.xml
                // load.
                InitBarcodeScan();
                ShowLockBucket();
                GetMaterialBucket();
                InitScaleQueue();
                // The path is the WinForms startup folder followed by /XML/Barcode.xml. When the
                // file is absent, printDs stays empty and no exception is raised.
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "/XML/Barcode.xml"))
                {
                    // ReadXml loads the file's tables and rows into printDs, which is otherwise
                    // left empty.
                    printDs.ReadXml(System.Windows.Forms.Application.StartupPath + "/XML/Barcode.xml");
                }
            }
            catch (Exception ex)
            {
                // Constructor failures end here, so the control exists but may be missing
                // scanning, bucket, queue or barcode data.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemInfo);
            }
        }
        #endregion
    }
}
