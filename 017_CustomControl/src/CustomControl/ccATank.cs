/*
 * Defines a templated WPF control that shows the state of one tank or bucket. The static
 * constructor registers every dependency property with its default value and redirects
 * default-style lookup to this type. The CLR properties forward to GetValue and SetValue, so XAML,
 * styles and bindings can drive any of them. OnApplyTemplate finds the grid part named
 * PART_BucketTitle and turns a left mouse press on it into the ccClick event. Apart from TankNo
 * and WorkOrderNO, which ccClick passes to handlers, this class only stores its properties and
 * puts no logic on them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace CustomControl
{
    /// <summary>
    /// The attribute only advertises the part to designers and tools; OnApplyTemplate looks it up
    /// by this same literal string, so renaming the part means changing the attribute, the lookup
    /// and the template's element name together.
    /// </summary>
    [TemplatePart(Name = "PART_BucketTitle", Type = typeof(Grid))]
    public class ccATank : Control
    {

        #region Fields

        /// <summary>
        /// Each identifier field is the key its CLR property passes to GetValue and SetValue; it is
        /// assigned exactly once, in the static constructor, which is why the fields can be
        /// readonly without initializers.
        /// </summary>
        public static readonly DependencyProperty OutsideCornerRadiusProperty;
        public static readonly DependencyProperty OutsideThicknessProperty;
        public static readonly DependencyProperty OutsideBrushProperty;
        public static readonly DependencyProperty InsideCornerRadiusProperty;
        public static readonly DependencyProperty InsideThicknessProperty;
        public static readonly DependencyProperty InsideBrushProperty;
        public static readonly DependencyProperty RowLineWidthProperty;
        public static readonly DependencyProperty RowLineWidth3Property;
        public static readonly DependencyProperty RowContentWidth4Property;
        public static readonly DependencyProperty BackgroundRowProperty;
        public static readonly DependencyProperty BackgroundRow2Property;
        public static readonly DependencyProperty BackgroundRow3Property;
        public static readonly DependencyProperty BackgroundRow4Property;

        /// <summary>
        /// TankNo and WorkOrderNO are the only values this class reads itself, and only to pass
        /// them to ccClick handlers.
        /// </summary>
        public static readonly DependencyProperty TankNoProperty;     

        public static readonly DependencyProperty MaterialNoProperty;

        public static readonly DependencyProperty MaterialStockProperty;

        public static readonly DependencyProperty IsShowMaterialStockProperty;

        public static readonly DependencyProperty BarrelTypeProperty;

        /// <summary>
        /// ShowBucketLock is typed as Visibility rather than bool, so a template element can bind
        /// its Visibility to it without a converter, unlike the bool flags declared around it.
        /// </summary>
        public static readonly DependencyProperty ShowBucketLockProperty;

        public static readonly DependencyProperty BucketUnLockProperty;

        public static readonly DependencyProperty BucketTypeProperty;

        public static readonly DependencyProperty BucketTitleProperty;

        public static readonly DependencyProperty LowLevelBrushProperty;

        public static readonly DependencyProperty LowLevelProperty;

        public static readonly DependencyProperty MeasurementBrushProperty;

        public static readonly DependencyProperty MeasurementProperty;

        public static readonly DependencyProperty MeterOverProperty;

        public static readonly DependencyProperty AuthPassProperty;

        public static readonly DependencyProperty IsAlarmProperty;

        public static readonly DependencyProperty IsAutoProperty;

        /// <summary>
        /// The two command properties are holders only; nothing in this class executes either
        /// command.
        /// </summary>
        public static readonly DependencyProperty CommandErrorContinueProperty;

        public static readonly DependencyProperty CommandErrorDischargeProperty;

        public static readonly DependencyProperty WorkOrderNOProperty;

        #endregion

        #region Construtors
        /// <summary>
        /// The runtime runs this static constructor once, before the first instance is created or
        /// any static member is used, so every property is registered before any GetValue or
        /// SetValue call can reach it.
        /// </summary>
        static ccATank()
        {
            // Register throws if the same name is registered twice for ccATank, so each name
            // string here must stay unique within the class; an exception here surfaces as a
            // TypeInitializationException on the first use of ccATank.
            OutsideCornerRadiusProperty = DependencyProperty.Register("OutsideCornerRadius",typeof(CornerRadius),typeof(ccATank),new UIPropertyMetadata(new CornerRadius(0)));
            OutsideThicknessProperty = DependencyProperty.Register("OutsideThickness",typeof(Thickness),typeof(ccATank),new UIPropertyMetadata(new Thickness(0)));
            // A default value in metadata is one object shared by every ccATank that has no local,
            // styled or bound value, so the default brushes are single instances used by all tanks
            // at once.
            OutsideBrushProperty = DependencyProperty.Register("OutsideBrush",typeof(Brush),typeof(ccATank),new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));
            InsideCornerRadiusProperty = DependencyProperty.Register("InsideCornerRadius",typeof(CornerRadius),typeof(ccATank),new UIPropertyMetadata(new CornerRadius(0)));
            InsideThicknessProperty = DependencyProperty.Register("InsideThickness",typeof(Thickness),typeof(ccATank),new UIPropertyMetadata(new Thickness(0)));
            InsideBrushProperty = DependencyProperty.Register("InsideBrush",typeof(Brush),typeof(ccATank),new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xaa,0xaa,0xaa))));

            // Defaults are written as 1.0 and 0.0 because Register checks the default against the
            // declared type; an int literal such as 1 for a double property would make
            // registration throw.
            RowLineWidthProperty = DependencyProperty.Register("RowLineWidth",typeof(double),typeof(ccATank),new UIPropertyMetadata(1.0));

            RowLineWidth3Property = DependencyProperty.Register("RowLineWidth3",typeof(double),typeof(ccATank),new UIPropertyMetadata(0.0));
            RowContentWidth4Property = DependencyProperty.Register("RowContentWidth4",typeof(double),typeof(ccATank),new UIPropertyMetadata(0.0));

            // Only the first row has its own default colour; BackgroundRow2, BackgroundRow3 and
            // BackgroundRow4 all start from the same RGB triple until set.
            BackgroundRowProperty = DependencyProperty.Register("BackgroundRow",typeof(Brush),typeof(ccATank),new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x44,0x4D,0x56))));
            BackgroundRow2Property = DependencyProperty.Register("BackgroundRow2",typeof(Brush),typeof(ccATank),new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x2B,0x34,0x3D))));
            BackgroundRow3Property = DependencyProperty.Register("BackgroundRow3",typeof(Brush),typeof(ccATank),new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x2B,0x34,0x3D))));
            BackgroundRow4Property = DependencyProperty.Register("BackgroundRow4",typeof(Brush),typeof(ccATank),new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x2B,0x34,0x3D))));

            // String defaults are empty strings rather than null, so a click before TankNo is set
            // passes "" to ccClick handlers, not null.
            TankNoProperty = DependencyProperty.Register("TankNo",typeof(string),typeof(ccATank),new UIPropertyMetadata(""));          

            MaterialNoProperty = DependencyProperty.Register("MaterialNo",typeof(string),typeof(ccATank),new UIPropertyMetadata(""));

            MaterialStockProperty = DependencyProperty.Register("MaterialStock",typeof(string),typeof(ccATank),new UIPropertyMetadata(""));

            // IsShowMaterialStock is a bool, unlike ShowBucketLock, so anything that maps it to an
            // element's visibility has to convert it.
            IsShowMaterialStockProperty = DependencyProperty.Register("IsShowMaterialStock",typeof(bool),typeof(ccATank),new UIPropertyMetadata(false));

            BarrelTypeProperty = DependencyProperty.Register("BarrelType",typeof(string),typeof(ccATank),new UIPropertyMetadata(""));

            ShowBucketLockProperty = DependencyProperty.Register("ShowBucketLock",typeof(Visibility),typeof(ccATank),new UIPropertyMetadata(Visibility.Collapsed));

            BucketUnLockProperty = DependencyProperty.Register("BucketUnLock",typeof(bool),typeof(ccATank),new UIPropertyMetadata(false));

            BucketTypeProperty = DependencyProperty.Register("BucketType",typeof(bool),typeof(ccATank),new UIPropertyMetadata(false));

            // BucketTitle shares its name stem with the PART_BucketTitle template part, but no
            // code here links them: a click on that part does not change this property.
            BucketTitleProperty = DependencyProperty.Register("BucketTitle", typeof(bool), typeof(ccATank), new UIPropertyMetadata(false));

            LowLevelBrushProperty = DependencyProperty.Register("LowLevelBrush",typeof(Brush),typeof(ccATank),new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));

            LowLevelProperty = DependencyProperty.Register("LowLevel",typeof(bool),typeof(ccATank),new UIPropertyMetadata(false));

            MeasurementBrushProperty = DependencyProperty.Register("MeasurementBrush",typeof(Brush),typeof(ccATank),new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0,0xfe,0 ))));

            MeasurementProperty = DependencyProperty.Register("Measurement",typeof(bool),typeof(ccATank),new UIPropertyMetadata(false));

            MeterOverProperty = DependencyProperty.Register("MeterOver",typeof(bool),typeof(ccATank),new UIPropertyMetadata(false));

            AuthPassProperty = DependencyProperty.Register("AuthPass",typeof(bool),typeof(ccATank),new UIPropertyMetadata(false));

            IsAlarmProperty = DependencyProperty.Register("IsAlarm",typeof(bool),typeof(ccATank),new UIPropertyMetadata(false));

            IsAutoProperty = DependencyProperty.Register("IsAuto",typeof(bool),typeof(ccATank),new UIPropertyMetadata(false));

            // Both commands default to null, so until one is assigned the property holds nothing
            // to execute.
            CommandErrorContinueProperty = DependencyProperty.Register("CommandErrorContinue", typeof(ICommand), typeof(ccATank), new PropertyMetadata(null));

            CommandErrorDischargeProperty = DependencyProperty.Register("CommandErrorDischarge", typeof(ICommand), typeof(ccATank), new PropertyMetadata(null));

            // Same empty-string default as TankNo, so ccClick handlers receive "" for the work
            // order number when none has been set.
            WorkOrderNOProperty = DependencyProperty.Register("WorkOrderNO", typeof(string), typeof(ccATank), new UIPropertyMetadata(""));


            // Without this override the control would keep Control's default style key, which
            // supplies no template, and nothing would render; with it, WPF looks for a style keyed
            // by typeof(ccATank) in the assembly's generic theme dictionary.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ccATank), new FrameworkPropertyMetadata(typeof(ccATank)));
        }
        #endregion

        #region Properties

        /// <summary>
        /// 外边框圆角度数
        /// </summary>
        public CornerRadius OutsideCornerRadius
        {
            // These CLR wrappers only forward to the dependency property; XAML and bindings call
            // SetValue directly and skip the wrapper, so logic placed in any accessor here would
            // not run for them and belongs in a property-changed callback instead.
            get { return (CornerRadius)this.GetValue(OutsideCornerRadiusProperty); }
            set { this.SetValue(OutsideCornerRadiusProperty, value); }
        }
        /// <summary>
        /// 外边框边宽
        /// </summary>
        public Thickness OutsideThickness
        {
            get { return (Thickness)this.GetValue(OutsideThicknessProperty); }
            set { this.SetValue(OutsideThicknessProperty, value); }
        }
        /// <summary>
        /// 外边框颜色
        /// </summary>
        public Brush OutsideBrush
        {
            get { return (Brush)this.GetValue(OutsideBrushProperty); }
            set { this.SetValue(OutsideBrushProperty, value); }
        }
        /// <summary>
        /// 内边距圆角
        /// </summary>
        public CornerRadius InsideCornerRadius
        {
            get { return (CornerRadius)this.GetValue(InsideCornerRadiusProperty); }
            set { this.SetValue(InsideCornerRadiusProperty, value); }
        }
        /// <summary>
        /// 内边距宽度
        /// </summary>
        public Thickness InsideThickness
        {
            get { return (Thickness)this.GetValue(InsideThicknessProperty); }
            set { this.SetValue(InsideThicknessProperty, value); }
        }
        /// <summary>
        /// 背景颜色
        /// </summary>
        public Brush InsideBrush
        {
            get { return (Brush)this.GetValue(InsideBrushProperty); }
            set { this.SetValue(InsideBrushProperty, value); }
        }

        /// <summary>
        /// 第1&2行之间的分隔线宽度(黑线)
        /// </summary>
        public double RowLineWidth
        {
            // RowLineWidth is the only size with a non-zero default (1.0); RowLineWidth3 and
            // RowContentWidth4 start at 0.0 until a style or caller sets them.
            get { return (double)this.GetValue(RowLineWidthProperty); }
            set { this.SetValue(RowLineWidthProperty, value); }
        }
        /// <summary>
        /// 第3行高度
        /// </summary>
        public double RowLineWidth3
        {
            get { return (double)this.GetValue(RowLineWidth3Property); }
            set { this.SetValue(RowLineWidth3Property, value); }
        }
        /// <summary>
        /// 第4行高度
        /// </summary>
        public double RowContentWidth4
        {
            get { return (double)this.GetValue(RowContentWidth4Property); }
            set { this.SetValue(RowContentWidth4Property, value); }
        }
        /// <summary>
        /// 第1行 批次的背景色
        /// </summary>
        public Brush BackgroundRow
        {
            get { return (Brush)this.GetValue(BackgroundRowProperty); }
            set { this.SetValue(BackgroundRowProperty, value); }
        }
        /// <summary>
        /// 第2行 桶类型,品牌名称,是否允许称量 背景色
        /// </summary>
        public Brush BackgroundRow2
        {
            get { return (Brush)this.GetValue(BackgroundRow2Property); }
            set { this.SetValue(BackgroundRow2Property, value); }
        }
        /// <summary>
        /// 第3行 桶号1, 物料名称, Recorded, 上限提醒色抽送 背景色
        /// </summary>
        public Brush BackgroundRow3
        {
            get { return (Brush)this.GetValue(BackgroundRow3Property); }
            set { this.SetValue(BackgroundRow3Property, value); }
        }
        /// <summary>
        /// 第4行 桶号2, 元素明细 背景色
        /// </summary>
        public Brush BackgroundRow4
        {
            get { return (Brush)this.GetValue(BackgroundRow4Property); }
            set { this.SetValue(BackgroundRow4Property, value); }
        }

        /// <summary>
        /// 桶号1
        /// </summary>
        public string TankNo
        {
            get{return (string)this.GetValue(TankNoProperty);}
            set{this.SetValue(TankNoProperty, value);}
        }
        /// <summary>
        /// 物料名
        /// </summary>
        public string MaterialNo
        {
            get { return (string)this.GetValue(MaterialNoProperty); }
            set { this.SetValue(MaterialNoProperty, value); }
        }
        /// <summary>
        /// 物料库存
        /// </summary>
        public string MaterialStock
        {
            get { return (string)this.GetValue(MaterialStockProperty); }
            set { this.SetValue(MaterialStockProperty, value); }
        }
        /// <summary>
        /// 物料库存 是否显示
        /// </summary>
        public bool IsShowMaterialStock
        {
            get { return (bool)this.GetValue(IsShowMaterialStockProperty); }
            set { this.SetValue(IsShowMaterialStockProperty, value); }
        }

        /// <summary>
        /// 桶类型
        /// </summary>
        public string BarrelType
        {
            get { return (string)this.GetValue(BarrelTypeProperty); }
            set { this.SetValue(BarrelTypeProperty, value); }
        }
        /// <summary>
        /// 桶锁
        /// </summary>
        public Visibility ShowBucketLock
        {
            // The default is Collapsed, so the element bound to this property stays hidden until a
            // caller sets Visible.
            get { return (Visibility)this.GetValue(ShowBucketLockProperty); }
            set { this.SetValue(ShowBucketLockProperty, value); }
        }
        /// <summary>
        /// 允许称重 true
        /// </summary>
        public bool BucketUnLock
        {
            get { return (bool)this.GetValue(BucketUnLockProperty); }
            set { this.SetValue(BucketUnLockProperty, value); }
        }
        /// <summary>
        /// 普通桶 true  IBC桶 false
        /// </summary>
        public bool BucketType
        {
            get { return (bool)this.GetValue(BucketTypeProperty); }
            set { this.SetValue(BucketTypeProperty, value); }
        }
        /// <summary>
        /// 鼠标选中桶 true
        /// </summary>
        public bool BucketTitle
        {
            get { return (bool)this.GetValue(BucketTitleProperty); }
            set { this.SetValue(BucketTitleProperty, value); }
        }
        /// <summary>
        /// 低限报警位颜色
        /// </summary>
        public Brush LowLevelBrush
        {
            get { return (Brush)this.GetValue(LowLevelBrushProperty); }
            set { this.SetValue(LowLevelBrushProperty, value); }
        }
        /// <summary>
        /// 低限报警位
        /// </summary>
        public bool LowLevel
        {
            get { return (bool)this.GetValue(LowLevelProperty); }
            set { this.SetValue(LowLevelProperty, value); }
        }
        /// <summary>
        /// 称查有物理
        /// </summary>
        public Brush MeasurementBrush
        {
            get { return (Brush)this.GetValue(MeasurementBrushProperty); }
            set { this.SetValue(MeasurementBrushProperty, value); }
        }
        /// <summary>
        /// 称查有物理
        /// </summary>
        public bool Measurement
        {
            get { return (bool)this.GetValue(MeasurementProperty); }
            set { this.SetValue(MeasurementProperty, value); }
        }
        /// <summary>
        /// 是否正在排空(MeterOver && Measurement)
        /// </summary>
        public bool MeterOver
        {
            // MeterOver is stored independently; nothing in this class combines it with
            // Measurement, so any such combination has to happen wherever these values are
            // consumed.
            get { return (bool)this.GetValue(MeterOverProperty); }
            set { this.SetValue(MeterOverProperty, value); }
        }
        /// <summary>
        /// 限制作业中确认
        /// </summary>
        public bool AuthPass
        {
            get { return (bool)this.GetValue(AuthPassProperty); }
            set { this.SetValue(AuthPassProperty, value); }
        }
        /// <summary>
        /// 报警
        /// </summary>
        public bool IsAlarm
        {
            get { return (bool)this.GetValue(IsAlarmProperty); }
            set { this.SetValue(IsAlarmProperty, value); }
        }
        /// <summary>
        /// PLC是否在自动状态
        /// </summary>
        public bool IsAuto
        {
            get { return (bool)this.GetValue(IsAutoProperty); }
            set { this.SetValue(IsAutoProperty, value); }
        }
        /// <summary>
        /// 继续
        /// </summary>
        public ICommand CommandErrorContinue
        {
            get { return (ICommand)this.GetValue(CommandErrorContinueProperty); }
            set { this.SetValue(CommandErrorContinueProperty, value); }
        }
        /// <summary>
        /// 排空
        /// </summary>
        public ICommand CommandErrorDischarge
        {
            get { return (ICommand)this.GetValue(CommandErrorDischargeProperty); }
            set { this.SetValue(CommandErrorDischargeProperty, value); }
        }
        /// <summary>
        /// 工单NO
        /// </summary>
        public string WorkOrderNO
        {
            get { return (string)this.GetValue(WorkOrderNOProperty); }
            set { this.SetValue(WorkOrderNOProperty, value); }
        }
   
        #endregion

        #region Events
        /// <summary>
        /// Despite its name, OnClickEventArgs is a delegate type, not an EventArgs class; handlers
        /// receive the tank number, the work order number, and an object that this class always
        /// passes as null.
        /// </summary>
        public delegate void OnClickEventArgs(string BucketNO, string WorkOrderNo, object obj);
        /// <summary>
        /// ccClick is a plain CLR event, not a routed event, so it does not bubble through the
        /// element tree and is subscribed to in code rather than through an EventSetter.
        /// </summary>
        public event OnClickEventArgs ccClick;

        #endregion

        #region OverrideMethods
        /// <summary>
        /// Holds the grid found by the most recent OnApplyTemplate call; it stays null if the
        /// template has no part with that name.
        /// </summary>
        private Grid BucketGrid;
        public override void OnApplyTemplate()
        {
            // The base implementation runs first so that the template's children exist when
            // GetTemplateChild is called below.
            base.OnApplyTemplate();

            try
            {
                // GetTemplateChild returns null when the template has no element with this name,
                // which the null check covers; an element with this name that is not a Grid makes
                // the cast throw instead.
                BucketGrid = (Grid)this.GetTemplateChild("PART_BucketTitle");
                if (BucketGrid != null)
                {
                    // The handler is attached to whichever grid the current template supplies, so
                    // a template that leaves out the part still works but never raises ccClick.
                    BucketGrid.MouseLeftButtonDown += new MouseButtonEventHandler(BucketGrid_MouseLeftButtonDown);

                }
            }
            catch (Exception )
            {
                // Reached when the cast fails: the method ends quietly, BucketGrid keeps its
                // earlier value, and no click handler is attached to the new part.
                return;
            }
        }

        /// <summary>
        /// This handler runs on mouse press rather than release, and it does not set e.Handled, so
        /// the press keeps routing to the grid's ancestors after ccClick fires.
        /// </summary>
        void BucketGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The null check skips raising the event when nobody has subscribed; TankNo and
            // WorkOrderNO are read at click time, so handlers see the latest bound values.
            if (ccClick != null)
                ccClick(TankNo, WorkOrderNO, null);
        }
        #endregion
    }
}
