/*
 * Displays one material record as a panel: seven dependency properties hold the line number,
 * material code, name, set weight, barcode, batch and barcode weight. The constructor binds each
 * property to a named TextBlock, with the control itself as the source. Values set on the control,
 * directly or by outer bindings, flow one way into the TextBlocks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AutoScale.UserControls
{
    /// <summary>
    /// ucMS_PC.xaml 的交互逻辑
    /// </summary>
    public partial class ucMS_PC : UserControl
    {
        #region 依赖属性
        //料线号
        public static readonly DependencyProperty LineNoProperty =
            DependencyProperty.Register("LineNo",
                typeof(string), typeof(ucMS_PC));
        //物料编码
        public static readonly DependencyProperty FormulaNoProperty =
            DependencyProperty.Register("FormulaCode",
                typeof(string), typeof(ucMS_PC));
        //物料名称
        public static readonly DependencyProperty FormulaNameProperty =
           DependencyProperty.Register("FormulaName",
               typeof(string), typeof(ucMS_PC));
        //物料重量
        public static readonly DependencyProperty FormulaWeightProperty =
            DependencyProperty.Register("FormulaWeight",
                typeof(decimal), typeof(ucMS_PC));
        //条码
        public static readonly DependencyProperty BarcodeProperty =
            DependencyProperty.Register("Barcode",
                typeof(string), typeof(ucMS_PC));
        //批号
        public static readonly DependencyProperty BarcodeBatchProperty =
            DependencyProperty.Register("BarcodeBatch",
                typeof(decimal), typeof(ucMS_PC));
        //实际重量
        public static readonly DependencyProperty BarcodeWeightProperty =
            DependencyProperty.Register("BarcodeWeight",
                typeof(decimal), typeof(ucMS_PC));


        #endregion
        #region 依赖属性的 CLR属性包装
        //料线号
        public string LineNo
        {
            // Returns the effective value, which may come from a binding on the control rather
            // than a direct set; an unset string reads as null and shows as empty text.
            get { return (string)GetValue(LineNoProperty); }
            // WPF bindings and XAML write through SetValue directly, so logic added to these
            // setters would be skipped for them.
            set { SetValue(LineNoProperty, value); }
        }

        //物料编码
        public string FormulaCode
        {
            // The field is registered under the name "FormulaCode", so this wrapper and the
            // binding path below use that name rather than the field's.
            get { return (string)GetValue(FormulaNoProperty); }
            set { SetValue(FormulaNoProperty, value); }
        }

        //物料名称
        public string FormulaName
        {
            get { return (string)GetValue(FormulaNameProperty); }
            set { SetValue(FormulaNameProperty, value); }
        }

        //物料重量
        public decimal FormulaWeight
        {
            // Registered without metadata, a decimal property defaults to 0, so this cast never
            // meets null and an unset weight shows as 0.
            get { return (decimal)GetValue(FormulaWeightProperty); }
            set { SetValue(FormulaWeightProperty, value); }
        }
        //条码
        public string Barcode
        {
            get { return (string)GetValue(BarcodeProperty); }
            set { SetValue(BarcodeProperty, value); }
        }
        //条码批号
        public decimal BarcodeBatch
        {
            // The batch is a decimal too, so an unset batch also reads as 0 rather than empty.
            get { return (decimal)GetValue(BarcodeBatchProperty); }
            set { SetValue(BarcodeBatchProperty, value); }
        }
        //条码重量
        public decimal BarcodeWeight
        {
            get { return (decimal)GetValue(BarcodeWeightProperty); }
            set { SetValue(BarcodeWeightProperty, value); }
        }
        #endregion
        public ucMS_PC()
        {
            // Must run before the bindings, because it creates the named TextBlocks, which are
            // null until then.
            InitializeComponent();
            // Source = this ties each binding to the control itself rather than to its
            // DataContext, so a DataContext set from outside does not change what these TextBlocks
            // show.
            BindingOperations.SetBinding(tbLineNo, TextBlock.TextProperty,
                new Binding("LineNo") { Source = this });
            BindingOperations.SetBinding(tbMaterialNo, TextBlock.TextProperty,
                new Binding("FormulaCode") { Source = this });
            BindingOperations.SetBinding(tbMaterialName, TextBlock.TextProperty,
                new Binding("FormulaName") { Source = this });
            // The binding turns the decimal into text with its default conversion and no format
            // string.
            BindingOperations.SetBinding(tbSetWeight, TextBlock.TextProperty,
                new Binding("FormulaWeight") { Source = this });
            BindingOperations.SetBinding(tbBarcode, TextBlock.TextProperty,
                new Binding("Barcode") { Source = this });
            BindingOperations.SetBinding(tbBatch, TextBlock.TextProperty,
                new Binding("BarcodeBatch") { Source = this });
            BindingOperations.SetBinding(tbBatchWeight, TextBlock.TextProperty,
                new Binding("BarcodeWeight") { Source = this });      
        }
    }
}
