/*
 * Declares a WPF control with no behavior of its own, only a large set of bindable dependency
 * properties. Each property is registered in a static field, given a default in its metadata and
 * exposed through a CLR wrapper that only calls GetValue or SetValue. The static constructor
 * points the control at a default style keyed to its own type, and that style is what renders it.
 * Hosts and bindings fill in outer and inner border settings, six row widths and backgrounds, and
 * three numbered slots of batch, total and alarm values for the template to display.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
namespace CustomControl
{
    /// <summary>
    /// Deriving from Control rather than a panel or UserControl means the class supplies no visual
    /// tree itself: everything shown comes from the template in its default style, and the
    /// properties below are the only contract between that template and the code that sets values.
    /// </summary>
    public class ccWoABatch : Control
    {
        #region DependencyProperties

        /// <summary>
        /// Every registration uses a plain string literal as the property name, and XAML and
        /// bindings resolve the property by that string. Renaming a wrapper without renaming the
        /// string breaks those lookups. Registering the same name twice for this owner type throws
        /// when the type is first initialized.
        /// </summary>
        public static readonly DependencyProperty OutsideCornerRadiusProperty = DependencyProperty.Register("OutsideCornerRadius", typeof(CornerRadius), typeof(ccWoABatch), new UIPropertyMetadata(new CornerRadius(0)));
        /// <summary>
        /// Thickness and CornerRadius are value types, so each control reads its own copy of the
        /// zero default. With both outside defaults at zero, the outer border stays invisible until
        /// a host sets a thickness.
        /// </summary>
        public static readonly DependencyProperty OutsideThicknessProperty = DependencyProperty.Register("OutsideThickness", typeof(Thickness), typeof(ccWoABatch), new UIPropertyMetadata(new Thickness(0)));
        /// <summary>
        /// A metadata default is one object shared by every ccWoABatch that never sets its own
        /// value, so this single black SolidColorBrush serves all instances. Replace the brush
        /// through the property rather than changing the shared default object.
        /// </summary>
        public static readonly DependencyProperty OutsideBrushProperty = DependencyProperty.Register("OutsideBrush", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));

        /// <summary>
        /// The inside group mirrors the outside group: zero radius and zero thickness, so the inner
        /// border also draws nothing until it is set.
        /// </summary>
        public static readonly DependencyProperty InsideCornerRadiusProperty = DependencyProperty.Register("InsideCornerRadius", typeof(CornerRadius), typeof(ccWoABatch), new UIPropertyMetadata(new CornerRadius(0)));
        public static readonly DependencyProperty InsideThicknessProperty = DependencyProperty.Register("InsideThickness", typeof(Thickness), typeof(ccWoABatch), new UIPropertyMetadata(new Thickness(0)));
        /// <summary>
        /// Unlike OutsideBrush, this default is built from an RGB triple with Color.FromRgb, which
        /// yields a fully opaque colour. Like the other brush defaults, it is shared across
        /// instances.
        /// </summary>
        public static readonly DependencyProperty InsideBrushProperty = DependencyProperty.Register("InsideBrush", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(170, 170, 170))));

        /// <summary>
        /// The default is written as (double)1 because Register checks that the default value's
        /// type matches the declared type. A bare 1 is an int, and the type initializer would
        /// throw. The same cast is needed on every double registration below.
        /// </summary>
        public static readonly DependencyProperty RowLineWidthProperty = DependencyProperty.Register("RowLineWidth", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        /// <summary>
        /// There are six row-width slots, numbered from the unsuffixed RowLineWidth up to
        /// RowLineWidth6. No validate or coerce callback is supplied, so any double, including zero
        /// or a negative value, is stored exactly as given.
        /// </summary>
        public static readonly DependencyProperty RowLineWidth2Property = DependencyProperty.Register("RowLineWidth2", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowLineWidth3Property = DependencyProperty.Register("RowLineWidth3", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowLineWidth4Property = DependencyProperty.Register("RowLineWidth4", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowLineWidth5Property = DependencyProperty.Register("RowLineWidth5", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowLineWidth6Property = DependencyProperty.Register("RowLineWidth6", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));

        /// <summary>
        /// Only the first row background differs from the rest: BackgroundRow2 through
        /// BackgroundRow6 all default to the same RGB triple, while BackgroundRow uses a different
        /// one.
        /// </summary>
        public static readonly DependencyProperty BackgroundRowProperty = DependencyProperty.Register("BackgroundRow", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(68, 77, 86))));
        /// <summary>
        /// Each of these rows creates its own SolidColorBrush, so the five equal defaults are five
        /// separate objects, each shared only across instances for its own property.
        /// </summary>
        public static readonly DependencyProperty BackgroundRow2Property = DependencyProperty.Register("BackgroundRow2", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 52, 61))));
        public static readonly DependencyProperty BackgroundRow3Property = DependencyProperty.Register("BackgroundRow3", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 52, 61))));
        public static readonly DependencyProperty BackgroundRow4Property = DependencyProperty.Register("BackgroundRow4", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 52, 61))));
        public static readonly DependencyProperty BackgroundRow5Property = DependencyProperty.Register("BackgroundRow5", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 52, 61))));
        public static readonly DependencyProperty BackgroundRow6Property = DependencyProperty.Register("BackgroundRow6", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 52, 61))));

        /// <summary>
        /// All metadata here is UIPropertyMetadata, not FrameworkPropertyMetadata. That means no
        /// AffectsMeasure, AffectsRender or Inherits flags are set, and a change reaches the screen
        /// only through bindings or triggers that watch the property.
        /// </summary>
        public static readonly DependencyProperty TitleScaleProperty = DependencyProperty.Register("TitleScale", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        /// <summary>
        /// Six RowContentWidth slots parallel the six RowLineWidth slots. Both sets default to 1,
        /// and the class computes nothing from either set.
        /// </summary>
        public static readonly DependencyProperty RowContentWidthProperty = DependencyProperty.Register("RowContentWidth", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowContentWidth2Property = DependencyProperty.Register("RowContentWidth2", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowContentWidth3Property = DependencyProperty.Register("RowContentWidth3", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowContentWidth4Property = DependencyProperty.Register("RowContentWidth4", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowContentWidth5Property = DependencyProperty.Register("RowContentWidth5", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        public static readonly DependencyProperty RowContentWidth6Property = DependencyProperty.Register("RowContentWidth6", typeof(double), typeof(ccWoABatch), new UIPropertyMetadata((double)1));
        /// <summary>
        /// ScaleImageVisibility is a bool, not a Visibility. A template binding it to a Visibility
        /// property needs a converter, or must use it in a trigger.
        /// </summary>
        public static readonly DependencyProperty ScaleImageVisibilityProperty = DependencyProperty.Register("ScaleImageVisibility", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        /// <summary>
        /// Boolean flags in this class default to false, with ControlLevelShow as the one
        /// exception.
        /// </summary>
        public static readonly DependencyProperty EmptyScaleProperty = DependencyProperty.Register("EmptyScale", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        /// <summary>
        /// String properties default to an empty string rather than null, so text bound to them
        /// starts blank without a null check. A caller can still set null, because nothing coerces
        /// the value.
        /// </summary>
        public static readonly DependencyProperty SettingValueProperty = DependencyProperty.Register("SettingValue", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        /// <summary>
        /// Each IsShow flag is a separate bool next to its value. Setting the value does not change
        /// the flag, and clearing the flag does not clear the value.
        /// </summary>
        public static readonly DependencyProperty IsShowSettingValueProperty = DependencyProperty.Register("IsShowSettingValue", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ScaleRealValueProperty = DependencyProperty.Register("ScaleRealValue", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        public static readonly DependencyProperty IsShowScaleRealValueProperty = DependencyProperty.Register("IsShowScaleRealValue", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        /// <summary>
        /// Unlike the six-slot row groups, the work order, batch, alarm and total groups have three
        /// slots each: an unsuffixed first slot, then 2 and 3.
        /// </summary>
        public static readonly DependencyProperty WorkOrderNoProperty = DependencyProperty.Register("WorkOrderNo", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        public static readonly DependencyProperty WorkOrderNo2Property = DependencyProperty.Register("WorkOrderNo2", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        public static readonly DependencyProperty WorkOrderNo3Property = DependencyProperty.Register("WorkOrderNo3", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));

        /// <summary>
        /// Scale and batch each have a default brush and an alarm brush. Scale defaults to black
        /// and red, batch to white and red. This class holds no logic that switches between them,
        /// so any switch has to come from a trigger or binding on the alarm flags.
        /// </summary>
        public static readonly DependencyProperty ScaleDefaultBrushProperty = DependencyProperty.Register("ScaleDefaultBrush", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));
        public static readonly DependencyProperty ScaleAlarmBrushProperty = DependencyProperty.Register("ScaleAlarmBrush", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));
        /// <summary>
        /// ScaleAlarm, ScaleAlarm2 and ScaleAlarm3 are independent flags with no callbacks. Setting
        /// one does not affect the others or any brush property.
        /// </summary>
        public static readonly DependencyProperty ScaleAlarmProperty = DependencyProperty.Register("ScaleAlarm", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ScaleAlarm2Property = DependencyProperty.Register("ScaleAlarm2", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ScaleAlarm3Property = DependencyProperty.Register("ScaleAlarm3", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));


        /// <summary>
        /// BatchDefaultBrush defaults to white, whereas ScaleDefaultBrush defaults to black.
        /// </summary>
        public static readonly DependencyProperty BatchDefaultBrushProperty = DependencyProperty.Register("BatchDefaultBrush", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(Colors.White)));
        public static readonly DependencyProperty BatchAlarmBrushProperty = DependencyProperty.Register("BatchAlarmBrush", typeof(Brush), typeof(ccWoABatch), new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));
        /// <summary>
        /// The three BatchAlarm flags follow the same pattern as the ScaleAlarm flags: independent,
        /// false by default, and without change callbacks.
        /// </summary>
        public static readonly DependencyProperty BatchAlarmProperty = DependencyProperty.Register("BatchAlarm", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        public static readonly DependencyProperty BatchAlarm2Property = DependencyProperty.Register("BatchAlarm2", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        public static readonly DependencyProperty BatchAlarm3Property = DependencyProperty.Register("BatchAlarm3", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        /// <summary>
        /// Batch, Batch2 and Batch3 are plain strings with no parsing or format check, so any text,
        /// including an empty string, is accepted.
        /// </summary>
        public static readonly DependencyProperty BatchProperty = DependencyProperty.Register("Batch", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        public static readonly DependencyProperty Batch2Property = DependencyProperty.Register("Batch2", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        public static readonly DependencyProperty Batch3Property = DependencyProperty.Register("Batch3", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
       
        /// <summary>
        /// Totals are stored as strings, not numbers, so formatting and units are entirely up to
        /// whoever sets them. Nothing here sums or compares SetTotalValue with ActualTotalValue.
        /// </summary>
        public static readonly DependencyProperty SetTotalValueProperty = DependencyProperty.Register("SetTotalValue", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        /// <summary>
        /// Only the unsuffixed set-total slot has an IsShow flag. SetTotalValue2 and SetTotalValue3
        /// have no show flag of their own.
        /// </summary>
        public static readonly DependencyProperty IsShowSetTotalValueProperty = DependencyProperty.Register("IsShowSetTotalValue", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        /// <summary>
        /// SetTotalValue2 and SetTotalValue3 carry no display flag, so any hiding of those slots is
        /// left to the template.
        /// </summary>
        public static readonly DependencyProperty SetTotalValue2Property = DependencyProperty.Register("SetTotalValue2", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        public static readonly DependencyProperty SetTotalValue3Property = DependencyProperty.Register("SetTotalValue3", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        /// <summary>
        /// ActualTotalValue follows the same layout as SetTotalValue: three string slots plus a
        /// single IsShowActualTotalValue flag for the first slot.
        /// </summary>
        public static readonly DependencyProperty ActualTotalValueProperty = DependencyProperty.Register("ActualTotalValue", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        public static readonly DependencyProperty IsShowActualTotalValueProperty = DependencyProperty.Register("IsShowActualTotalValue", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ActualTotalValue2Property = DependencyProperty.Register("ActualTotalValue2", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));
        public static readonly DependencyProperty ActualTotalValue3Property = DependencyProperty.Register("ActualTotalValue3", typeof(string), typeof(ccWoABatch), new UIPropertyMetadata(""));

        /// <summary>
        /// ControlLevelShow is the only bool registered with a default of true, so whatever it
        /// gates starts visible or enabled until a host turns it off.
        /// </summary>
        public static readonly DependencyProperty ControlLevelShowProperty = DependencyProperty.Register("ControlLevelShow", typeof(bool), typeof(ccWoABatch), new UIPropertyMetadata(true));

        #endregion

        #region "Properties"
        /// <summary>
        /// Each wrapper only casts GetValue or calls SetValue. Bindings, styles and XAML set the
        /// value through the DependencyProperty directly and skip these accessors, so logic added
        /// to a setter would not run for them. A PropertyChangedCallback in the metadata is the
        /// place for such logic.
        /// </summary>
        public CornerRadius OutsideCornerRadius
        {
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

        /// <summary>
        /// The cast to double in the getter is safe only because every value stored under
        /// RowLineWidthProperty is checked against the registered double type. Setting an int
        /// through SetValue directly throws instead of converting.
        /// </summary>
        public double RowLineWidth
        {
            get { return (double)GetValue(RowLineWidthProperty); }
            set { SetValue(RowLineWidthProperty, value); }
        }

        public double RowLineWidth2
        {
            get { return (double)GetValue(RowLineWidth2Property); }
            set { SetValue(RowLineWidth2Property, value); }
        }

        public double RowLineWidth3
        {
            get { return (double)GetValue(RowLineWidth3Property); }
            set { SetValue(RowLineWidth3Property, value); }
        }

        public double RowLineWidth4
        {
            get { return (double)GetValue(RowLineWidth4Property); }
            set { SetValue(RowLineWidth4Property, value); }
        }

        public double RowLineWidth5
        {
            get { return (double)GetValue(RowLineWidth5Property); }
            set { SetValue(RowLineWidth5Property, value); }
        }

        public double RowLineWidth6
        {
            get { return (double)GetValue(RowLineWidth6Property); }
            set { SetValue(RowLineWidth6Property, value); }
        }

        /// <summary>
        /// Brush getters return the shared metadata default until SetValue or a binding supplies
        /// another brush. The returned object can be that shared default.
        /// </summary>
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

        public Brush BackgroundRow5
        {
            get { return (Brush)GetValue(BackgroundRow5Property); }
            set { SetValue(BackgroundRow5Property, value); }
        }

        public Brush BackgroundRow6
        {
            get { return (Brush)GetValue(BackgroundRow6Property); }
            set { SetValue(BackgroundRow6Property, value); }
        }

        /// <summary>
        /// TitleScale has no link to ScaleImageVisibility or EmptyScale in this class. Each of the
        /// three flags is read and written on its own.
        /// </summary>
        public bool TitleScale
        {
            get { return (bool)GetValue(TitleScaleProperty); }
            set { SetValue(TitleScaleProperty, value); }
        }

        /// <summary>
        /// RowContentWidth is a separate value from RowLineWidth at the same index. Changing one
        /// never updates the other.
        /// </summary>
        public double RowContentWidth
        {
            get { return (double)GetValue(RowContentWidthProperty); }
            set { SetValue(RowContentWidthProperty, value); }
        }

        public double RowContentWidth2
        {
            get { return (double)GetValue(RowContentWidth2Property); }
            set { SetValue(RowContentWidth2Property, value); }
        }

        public double RowContentWidth3
        {
            get { return (double)GetValue(RowContentWidth3Property); }
            set { SetValue(RowContentWidth3Property, value); }
        }

        public double RowContentWidth4
        {
            get { return (double)GetValue(RowContentWidth4Property); }
            set { SetValue(RowContentWidth4Property, value); }
        }

        public double RowContentWidth5
        {
            get { return (double)GetValue(RowContentWidth5Property); }
            set { SetValue(RowContentWidth5Property, value); }
        }

        public double RowContentWidth6
        {
            get { return (double)GetValue(RowContentWidth6Property); }
            set { SetValue(RowContentWidth6Property, value); }
        }
        
        public bool ScaleImageVisibility
        {
            get { return (bool)GetValue(ScaleImageVisibilityProperty); }
            set { SetValue(ScaleImageVisibilityProperty, value); }
        }

        public bool EmptyScale
        {
            get { return (bool)GetValue(EmptyScaleProperty); }
            set { SetValue(EmptyScaleProperty, value); }
        }
        
        /// <summary>
        /// SettingValue can return null if a caller has set null, because only the default is an
        /// empty string.
        /// </summary>
        public string SettingValue
        {
            get { return (string)GetValue(SettingValueProperty); }
            set { SetValue(SettingValueProperty, value); }
        }

        public bool IsShowSettingValue
        {
            get { return (bool)GetValue(IsShowSettingValueProperty); }
            set { SetValue(IsShowSettingValueProperty, value); }
        }

        public string ScaleRealValue
        {
            get { return (string)GetValue(ScaleRealValueProperty); }
            set { SetValue(ScaleRealValueProperty, value); }
        }

        public bool IsShowScaleRealValue
        {
            get { return (bool)GetValue(IsShowScaleRealValueProperty); }
            set { SetValue(IsShowScaleRealValueProperty, value); }
        }

        public string WorkOrderNo
        {
            get { return (string)GetValue(WorkOrderNoProperty); }
            set { SetValue(WorkOrderNoProperty, value); }
        }

        public string WorkOrderNo2
        {
            get { return (string)GetValue(WorkOrderNo2Property); }
            set { SetValue(WorkOrderNo2Property, value); }
        }

        public string WorkOrderNo3
        {
            get { return (string)GetValue(WorkOrderNo3Property); }
            set { SetValue(WorkOrderNo3Property, value); }
        }

        /// <summary>
        /// ScaleDefaultBrush and ScaleAlarmBrush are read independently. Setting ScaleAlarm does
        /// not swap or return either brush.
        /// </summary>
        public Brush ScaleDefaultBrush
        {
            get { return (Brush)GetValue(ScaleDefaultBrushProperty); }
            set { SetValue(ScaleDefaultBrushProperty, value); }
        }

        public Brush ScaleAlarmBrush
        {
            get { return (Brush)GetValue(ScaleAlarmBrushProperty); }
            set { SetValue(ScaleAlarmBrushProperty, value); }
        }
        /// <summary>
        /// This wrapper reads ScaleAlarmProperty, the first of three parallel alarm flags. Code
        /// that walks the slots has to name each property, because the numbered slots are separate
        /// fields rather than an indexed collection.
        /// </summary>
        public bool ScaleAlarm
        {
            get { return (bool)GetValue(ScaleAlarmProperty); }
            set { SetValue(ScaleAlarmProperty, value); }
        }

        public bool ScaleAlarm2
        {
            get { return (bool)GetValue(ScaleAlarm2Property); }
            set { SetValue(ScaleAlarm2Property, value); }
        }

        public bool ScaleAlarm3
        {
            get { return (bool)GetValue(ScaleAlarm3Property); }
            set { SetValue(ScaleAlarm3Property, value); }
        }


        /// <summary>
        /// BatchDefaultBrush is shared in the same way as the other brush defaults: one white brush
        /// for every instance that has not set its own.
        /// </summary>
        public Brush BatchDefaultBrush
        {
            get { return (Brush)GetValue(BatchDefaultBrushProperty); }
            set { SetValue(BatchDefaultBrushProperty, value); }
        }

        public Brush BatchAlarmBrush
        {
            get { return (Brush)GetValue(BatchAlarmBrushProperty); }
            set { SetValue(BatchAlarmBrushProperty, value); }
        }

        public bool BatchAlarm
        {
            get { return (bool)GetValue(BatchAlarmProperty); }
            set { SetValue(BatchAlarmProperty, value); }
        }

        public bool BatchAlarm2
        {
            get { return (bool)GetValue(BatchAlarm2Property); }
            set { SetValue(BatchAlarm2Property, value); }
        }

        public bool BatchAlarm3
        {
            get { return (bool)GetValue(BatchAlarm3Property); }
            set { SetValue(BatchAlarm3Property, value); }
        }

        /// <summary>
        /// The batch slots are addressed by name only: Batch, Batch2 and Batch3. Adding a fourth
        /// slot takes a new registration, a new wrapper and matching template bindings.
        /// </summary>
        public string Batch
        {
            get { return (string)GetValue(BatchProperty); }
            set { SetValue(BatchProperty, value); }
        }
        public string Batch2
        {
            get { return (string)GetValue(Batch2Property); }
            set { SetValue(Batch2Property, value); }
        }

        public string Batch3
        {
            get { return (string)GetValue(Batch3Property); }
            set { SetValue(Batch3Property, value); }
        }

        /// <summary>
        /// SetTotalValue is the only set-total slot paired with a show flag, IsShowSetTotalValue.
        /// </summary>
        public string SetTotalValue
        {
            get { return (string)GetValue(SetTotalValueProperty); }
            set { SetValue(SetTotalValueProperty, value); }
        }

        public bool IsShowSetTotalValue
        {
            get { return (bool)GetValue(IsShowSetTotalValueProperty); }
            set { SetValue(IsShowSetTotalValueProperty, value); }
        }

        public string SetTotalValue2
        {
            get { return (string)GetValue(SetTotalValue2Property); }
            set { SetValue(SetTotalValue2Property, value); }
        }
        public string SetTotalValue3
        {
            get { return (string)GetValue(SetTotalValue3Property); }
            set { SetValue(SetTotalValue3Property, value); }
        }
        /// <summary>
        /// ActualTotalValue is paired with IsShowActualTotalValue. ActualTotalValue2 and
        /// ActualTotalValue3 have no flag.
        /// </summary>
        public string ActualTotalValue
        {
            get { return (string)GetValue(ActualTotalValueProperty); }
            set { SetValue(ActualTotalValueProperty, value); }
        }

        public bool IsShowActualTotalValue
        {
            get { return (bool)GetValue(IsShowActualTotalValueProperty); }
            set { SetValue(IsShowActualTotalValueProperty, value); }
        }

        public string ActualTotalValue2
        {
            get { return (string)GetValue(ActualTotalValue2Property); }
            set { SetValue(ActualTotalValue2Property, value); }
        }

        public string ActualTotalValue3
        {
            get { return (string)GetValue(ActualTotalValue3Property); }
            set { SetValue(ActualTotalValue3Property, value); }
        }

        /// <summary>
        /// Reading ControlLevelShow on a fresh control returns true, from its metadata default.
        /// </summary>
        public bool ControlLevelShow
        {
            get { return (bool)GetValue(ControlLevelShowProperty); }
            set { SetValue(ControlLevelShowProperty, value); }
        }
        /// <summary>
        /// Static fields run their initializers in textual order before this constructor body, so
        /// every registration above exists before the default style key is overridden. Without this
        /// override the control keeps Control's default style key, and with no template of its own
        /// it renders nothing.
        /// </summary>
        static ccWoABatch()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ccWoABatch), new FrameworkPropertyMetadata(typeof(ccWoABatch)));
        }
        #endregion
    }
}
