/*
 * Shows a live weighing readout as a WPF user control with four string dependency properties. The
 * constructor binds three named text blocks to RealWeight, OverproofUp and OverproofDown on the
 * control itself, so assigning those properties changes the displayed text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AutoScale.UserControls
{
    /// <summary>
    /// ucMRealWeighing.xaml 的交互逻辑
    /// </summary>
    public partial class ucMRealWeighing : UserControl
    {
        public ucMRealWeighing()
        {
            // This must run before the bindings, because it creates tbRealWeight and the other
            // named text blocks they target.
            InitializeComponent();

            // Source = this reads the control's own property rather than the inherited
            // DataContext.
            BindingOperations.SetBinding(this.tbRealWeight, TextBlock.TextProperty, new Binding("RealWeight") { Source = this });
            BindingOperations.SetBinding(this.tbOverproofUp, TextBlock.TextProperty, new Binding("OverproofUp") { Source = this });
            BindingOperations.SetBinding(this.tbOverproofDown, TextBlock.TextProperty, new Binding("OverproofDown") { Source = this });
        }

        #region 依赖属性

        public string CurBatch
        {
            get { return (string)GetValue(xCurBatchProperty); }
            set { SetValue(xCurBatchProperty, value); }
        }
        public static readonly DependencyProperty xCurBatchProperty =
            DependencyProperty.Register("CurBatch", typeof(string), typeof(ucMRealWeighing));

        public string RealWeight
        {
            get { return (string)GetValue(xRealWeightProperty); }
            set { SetValue(xRealWeightProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so the default is null and the bound text block stays empty
        /// until a value is set.
        /// </summary>
        public static readonly DependencyProperty xRealWeightProperty =
            DependencyProperty.Register("RealWeight", typeof(string), typeof(ucMRealWeighing));

        public string OverproofUp
        {
            get { return (string)GetValue(xOverproofUpProperty); }
            set { SetValue(xOverproofUpProperty, value); }
        }
        public static readonly DependencyProperty xOverproofUpProperty =
            DependencyProperty.Register("OverproofUp", typeof(string), typeof(ucMRealWeighing));

        public string OverproofDown
        {
            get { return (string)GetValue(xOverproofDownProperty); }
            set { SetValue(xOverproofDownProperty, value); }
        }
        public static readonly DependencyProperty xOverproofDownProperty =
            DependencyProperty.Register("OverproofDown", typeof(string), typeof(ucMRealWeighing));

        #endregion
    }
}
