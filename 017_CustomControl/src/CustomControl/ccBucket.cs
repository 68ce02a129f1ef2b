/*
 * A WPF lookless control with many dependency properties for colours, sizes, text and flags, which
 * its template binds to for drawing. It also turns left-button clicks on two named grids in that
 * template into events. The static constructor sets the default style key, so the control's look
 * comes from a style keyed by this type. OnApplyTemplate looks up PART_BucketTitle and
 * PART_BucketType and attaches mouse handlers. Each handler raises its event with the current
 * TankNo and WorkOrderNO and a null third argument. The properties have no change callbacks, so a
 * new value only has an effect through the template's bindings and triggers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomControl
{
    /// <summary>
    /// These attributes declare the two named parts a template is expected to supply. The lookups
    /// in OnApplyTemplate check for null, so a template without them still renders; clicks on it
    /// then raise no events.
    /// </summary>
    [TemplatePart(Name = "PART_BucketTitle", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_BucketType", Type = typeof(Grid))]
    public class ccBucket : Control
    {
        /// <summary>
        /// Each registration gives a default through UIPropertyMetadata. The corner radius and
        /// thickness default to zero, so a template that binds them draws no rounding and no border
        /// until they are set.
        /// </summary>
        public static readonly DependencyProperty OutsideCornerRadiusProperty = DependencyProperty.Register("OutsideCornerRadius", typeof(CornerRadius), typeof(ccBucket), new UIPropertyMetadata(new CornerRadius(0)));
        public static readonly DependencyProperty OutsideThicknessProperty = DependencyProperty.Register("OutsideThickness", typeof(Thickness), typeof(ccBucket), new UIPropertyMetadata(new Thickness(0)));
        /// <summary>
        /// The brush default is one object, created once when the type is initialised. It is stored
        /// in the property metadata and serves as the default for every instance that does not set
        /// its own brush.
        /// </summary>
        public static readonly DependencyProperty OutsideBrushProperty = DependencyProperty.Register("OutsideBrush", typeof(Brush), typeof(ccBucket), new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));
        public static readonly DependencyProperty InsideCornerRadiusProperty = DependencyProperty.Register("InsideCornerRadius", typeof(CornerRadius), typeof(ccBucket), new UIPropertyMetadata(new CornerRadius(0)));
        public static readonly DependencyProperty InsideThicknessProperty = DependencyProperty.Register("InsideThickness", typeof(Thickness), typeof(ccBucket), new UIPropertyMetadata(new Thickness(0)));
        public static readonly DependencyProperty InsideBrushProperty = DependencyProperty.Register("InsideBrush", typeof(Brush), typeof(ccBucket), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(170, 170, 170))));
        /// <summary>
        /// The default is cast to double because Register checks that the default value's type
        /// matches the property type. A plain int literal 1 would be boxed as an int and fail that
        /// check with an ArgumentException when the type is initialised.
        /// </summary>
        public static readonly DependencyProperty RowLineWidthProperty = DependencyProperty.Register("RowLineWidth", typeof(double), typeof(ccBucket), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowLineWidth3Property = DependencyProperty.Register("RowLineWidth3", typeof(double), typeof(ccBucket), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowContentWidth4Property = DependencyProperty.Register("RowContentWidth4", typeof(double), typeof(ccBucket), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty BackgroundRowProperty = DependencyProperty.Register("BackgroundRow", typeof(Brush), typeof(ccBucket), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(68, 77, 86))));
        public static readonly DependencyProperty BackgroundRow2Property = DependencyProperty.Register("BackgroundRow2", typeof(Brush), typeof(ccBucket), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(43, 52, 61))));
        public static readonly DependencyProperty BackgroundRow3Property = DependencyProperty.Register("BackgroundRow3", typeof(Brush), typeof(ccBucket), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(43, 52, 61))));
        public static readonly DependencyProperty BackgroundRow4Property = DependencyProperty.Register("BackgroundRow4", typeof(Brush), typeof(ccBucket), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(43, 52, 61))));
        /// <summary>
        /// The string properties default to an empty string, so the getters and the click events
        /// return "" rather than null until a value is set. A caller can still set null explicitly.
        /// </summary>
        public static readonly DependencyProperty TankNoProperty = DependencyProperty.Register("TankNo", typeof(string), typeof(ccBucket), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MaterialNoProperty = DependencyProperty.Register("MaterialNo", typeof(string), typeof(ccBucket), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MaterialStockProperty = DependencyProperty.Register("MaterialStock", typeof(string), typeof(ccBucket), new UIPropertyMetadata(""));
        public static readonly DependencyProperty BucketStockProperty = DependencyProperty.Register("BucketStock", typeof(string), typeof(ccBucket), new UIPropertyMetadata(""));
        public static readonly DependencyProperty BarrelTypeProperty = DependencyProperty.Register("BarrelType", typeof(string), typeof(ccBucket), new UIPropertyMetadata(""));
        /// <summary>
        /// ShowBucketLock is typed as Visibility, so a template can bind it straight to a
        /// Visibility property without a converter. It defaults to Collapsed, which hides the bound
        /// element and gives it no layout space.
        /// </summary>
        public static readonly DependencyProperty ShowBucketLockProperty = DependencyProperty.Register("ShowBucketLock", typeof(Visibility), typeof(ccBucket), new UIPropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// BucketUnLock, BucketType and BucketTitle default to false and are not read anywhere in
        /// this class. Their meaning is whatever the template's bindings or triggers give them.
        /// </summary>
        public static readonly DependencyProperty BucketUnLockProperty = DependencyProperty.Register("BucketUnLock", typeof(bool), typeof(ccBucket), new UIPropertyMetadata(false));
        public static readonly DependencyProperty BucketTypeProperty = DependencyProperty.Register("BucketType", typeof(bool), typeof(ccBucket), new UIPropertyMetadata(false));
        public static readonly DependencyProperty BucketTitleProperty = DependencyProperty.Register("BucketTitle", typeof(bool), typeof(ccBucket), new UIPropertyMetadata(false));
        /// <summary>
        /// LowLevel, Measurement and MeasurementEnd each have a matching brush property. This class
        /// does not link a flag to its brush; any link between them is made in the template.
        /// </summary>
        public static readonly DependencyProperty LowLevelBrushProperty = DependencyProperty.Register("LowLevelBrush", typeof(Brush), typeof(ccBucket), new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));
        public static readonly DependencyProperty LowLevelProperty = DependencyProperty.Register("LowLevel", typeof(bool), typeof(ccBucket), new UIPropertyMetadata(false));
        public static readonly DependencyProperty MeasurementBrushProperty = DependencyProperty.Register("MeasurementBrush", typeof(Brush), typeof(ccBucket), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 254, 0))));
        public static readonly DependencyProperty MeasurementProperty = DependencyProperty.Register("Measurement", typeof(bool), typeof(ccBucket), new UIPropertyMetadata(false));
        public static readonly DependencyProperty MeasurementEndBrushProperty = DependencyProperty.Register("MeasurementEndBrush", typeof(Brush), typeof(ccBucket), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(215, 215, 215))));
        public static readonly DependencyProperty MeasurementEndProperty = DependencyProperty.Register("MeasurementEnd", typeof(bool), typeof(ccBucket), new UIPropertyMetadata(false));
        public static readonly DependencyProperty WorkOrderNOProperty = DependencyProperty.Register("WorkOrderNO", typeof(string), typeof(ccBucket), new UIPropertyMetadata(""));
        public static readonly DependencyProperty ControlLevelShowProperty = DependencyProperty.Register("ControlLevelShow", typeof(bool), typeof(ccBucket), new UIPropertyMetadata(false));
        /// <summary>
        /// The default is written as 70.0 so it boxes as a double and passes the type check in
        /// Register.
        /// </summary>
        public static readonly DependencyProperty ViewContentWidthProperty = DependencyProperty.Register("ViewContentWidth", typeof(double), typeof(ccBucket), new UIPropertyMetadata(70.0));
        /// <summary>
        /// A star GridLength shares space in proportion to the weights. For example, a 5* row
        /// beside a 1* row gets 5/6 of the height left after fixed and auto rows; for 120 left,
        /// that is 100 and 20.
        /// </summary>
        public static readonly DependencyProperty RowHeight1Property = DependencyProperty.Register("RowHeight1", typeof(GridLength), typeof(ccBucket), new UIPropertyMetadata(new GridLength(5, GridUnitType.Star)));

        /// <summary>
        /// Handlers receive TankNo as the first argument and WorkOrderNO as the second. This class
        /// always passes null as the third argument.
        /// </summary>
        public delegate void OnClickEventArgs(string BucketNO, string WorkOrderNo, object obj);
        /// <summary>
        /// ccClick is raised on left button down over PART_BucketTitle.
        /// </summary>
        public event OnClickEventArgs ccClick;
        /// <summary>
        /// ccTypeClick is raised on left button up over PART_BucketType, not on button down.
        /// </summary>
        public event OnClickEventArgs ccTypeClick;

        static ccBucket()
        {
            // This override makes WPF look for a style whose key is typeof(ccBucket) in the theme
            // or application resources. Without it, the control would keep Control's default style
            // and show none of its own template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ccBucket), new FrameworkPropertyMetadata(typeof(ccBucket)));
        }

        public CornerRadius OutsideCornerRadius
        {
            // The CLR wrappers only pass values to GetValue and SetValue. XAML and data bindings
            // call the property system directly and skip these accessors, so logic added here
            // would not run for values set that way.
            get { return (CornerRadius)GetValue(OutsideCornerRadiusProperty); }
            set { SetValue(OutsideCornerRadiusProperty, value); }
        }

        public Thickness OutsideThickness
        {
            get { return (Thickness)GetValue(OutsideThicknessProperty); }
            set { SetValue(OutsideThicknessProperty, value); }
        }

        public Brush OutsideBrush
        {
            get { return (Brush)GetValue(OutsideBrushProperty); }
            set { SetValue(OutsideBrushProperty, value); }
        }
        public CornerRadius InsideCornerRadius
        {
            get { return (CornerRadius)GetValue(InsideCornerRadiusProperty); }
            set { SetValue(InsideCornerRadiusProperty, value); }
        }

        public Thickness InsideThickness
        {
            get { return (Thickness)GetValue(InsideThicknessProperty); }
            set { SetValue(InsideThicknessProperty, value); }
        }

        public Brush InsideBrush
        {
            get { return (Brush)GetValue(InsideBrushProperty); }
            set { SetValue(InsideBrushProperty, value); }
        }

        public double RowLineWidth
        {
            get { return (double)GetValue(RowLineWidthProperty); }
            set { SetValue(RowLineWidthProperty, value); }
        }

        public double RowLineWidth3
        {
            get { return (double)GetValue(RowLineWidth3Property); }
            set { SetValue(RowLineWidth3Property, value); }
        }

        public double RowContentWidth4
        {
            get { return (double)GetValue(RowContentWidth4Property); }
            set { SetValue(RowContentWidth4Property, value); }
        }
        public Brush BackgroundRow
        {
            get { return (Brush)GetValue(BackgroundRowProperty); }
            set { SetValue(BackgroundRowProperty, value); }
        }

        public Brush BackgroundRow2
        {
            get { return (Brush)GetValue(BackgroundRow2Property); }
            set { SetValue(BackgroundRow2Property, value); }
        }
        public Brush BackgroundRow3
        {
            get { return (Brush)GetValue(BackgroundRow3Property); }
            set { SetValue(BackgroundRow3Property, value); }
        }
        public Brush BackgroundRow4
        {
            get { return (Brush)GetValue(BackgroundRow4Property); }
            set { SetValue(BackgroundRow4Property, value); }
        }
        public string TankNo
        {
            get { return (string)GetValue(TankNoProperty); }
            set { SetValue(TankNoProperty, value); }
        }

        public string MaterialNo
        {
            get { return (string)GetValue(MaterialNoProperty); }
            set { SetValue(MaterialNoProperty, value); }
        }

        public string MaterialStock
        {
            get { return (string)GetValue(MaterialStockProperty); }
            set { SetValue(MaterialStockProperty, value); }
        }

        public string BucketStock
        {
            get { return (string)GetValue(BucketStockProperty); }
            set { SetValue(BucketStockProperty, value); }
        }
        public string BarrelType
        {
            get { return (string)GetValue(BarrelTypeProperty); }
            set { SetValue(BarrelTypeProperty, value); }
        }
        public Visibility ShowBucketLock
        {
            get { return (Visibility)GetValue(ShowBucketLockProperty); }
            set { SetValue(ShowBucketLockProperty, value); }
        }
        public bool BucketUnLock
        {
            get { return (bool)GetValue(BucketUnLockProperty); }
            set { SetValue(BucketUnLockProperty, value); }
        }
        public bool BucketType
        {
            get { return (bool)GetValue(BucketTypeProperty); }
            set { SetValue(BucketTypeProperty, value); }
        }

        public bool BucketTitle
        {
            get { return (bool)GetValue(BucketTitleProperty); }
            set { SetValue(BucketTitleProperty, value); }
        }
        public Brush LowLevelBrush
        {
            get { return (Brush)GetValue(LowLevelBrushProperty); }
            set { SetValue(LowLevelBrushProperty, value); }
        }
        public bool LowLevel
        {
            get { return (bool)GetValue(LowLevelProperty); }
            set { SetValue(LowLevelProperty, value); }
        }

        public Brush MeasurementBrush
        {
            get { return (Brush)GetValue(MeasurementBrushProperty); }
            set { SetValue(MeasurementBrushProperty, value); }
        }
        public bool Measurement
        {
            get { return (bool)GetValue(MeasurementProperty); }
            set { SetValue(MeasurementProperty, value); }
        }

        public Brush MeasurementEndBrush
        {
            get { return (Brush)GetValue(MeasurementEndBrushProperty); }
            set { SetValue(MeasurementEndBrushProperty, value); }
        }
        public bool MeasurementEnd
        {
            get { return (bool)GetValue(MeasurementEndProperty); }
            set { SetValue(MeasurementEndProperty, value); }
        }

        public string WorkOrderNO
        {
            get { return (string)GetValue(WorkOrderNOProperty); }
            set { SetValue(WorkOrderNOProperty, value); }
        }

        public bool ControlLevelShow
        {
            get { return (bool)GetValue(ControlLevelShowProperty); }
            set { SetValue(ControlLevelShowProperty, value); }
        }
        public double ViewContentWidth
        {
            get { return (double)GetValue(ViewContentWidthProperty); }
            set { SetValue(ViewContentWidthProperty, value); }
        }
        public GridLength RowHeight1
        {
            get { return (GridLength)GetValue(RowHeight1Property); }
            set { SetValue(RowHeight1Property, value); }
        }

        /// <summary>
        /// Only the title grid is kept in a field; the type grid is held in a local variable inside
        /// OnApplyTemplate.
        /// </summary>
        private Grid BucketGrid;
        public override void OnApplyTemplate()
        {
            // The base call runs before the part lookups.
            base.OnApplyTemplate();
            // The direct casts throw InvalidCastException if a named part exists but is not a
            // Grid. The empty catch absorbs that exception, and any hookup after the failing cast
            // is then skipped.
            try
            {
                // OnApplyTemplate runs again whenever a new template is applied. Each run looks up
                // the parts of the current template and attaches handlers to them.
                BucketGrid = (Grid)this.GetTemplateChild("PART_BucketTitle");
                if (BucketGrid != null)
                    BucketGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(BucketGrid_MouseLeftButtonDown);
                Grid BucketTypeGrid = (Grid)this.GetTemplateChild("PART_BucketType");
                if (BucketTypeGrid != null)
                    BucketTypeGrid.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(BucketTypeGrid_MouseLeftButtonUp);
            }
            catch
            {
            }
        }

        private void BucketTypeGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // An event with no subscribers is null, and invoking it would throw
            // NullReferenceException, so the call is guarded.
            if (ccTypeClick != null)
            {
                // TankNo and WorkOrderNO are read when the button is released, so handlers get the
                // current values, not the values from when the template was applied.
                ccTypeClick(TankNo, WorkOrderNO, null);
            }
        }

        private void BucketGrid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // Same null guard as the type handler: with no subscriber, nothing is raised.
            if (ccClick != null)
            {
                // Both events send the same two values; a handler can only tell the title click
                // from the type click by which event it subscribed to.
                ccClick(TankNo, WorkOrderNO, null);
            }
        }
    }

}
