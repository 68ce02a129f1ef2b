using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 批次面板: one batch of the running work order with its set and actual total weights; lit
    /// while the batch is being weighed.
    /// </summary>
    public class ucWorkingOrder : UserControl
    {
        public static readonly DependencyProperty MeasurementProperty = DependencyProperty.Register("Measurement", typeof(bool), typeof(ucWorkingOrder), new PropertyMetadata(false, Changed));
        public static readonly DependencyProperty SetTotalValueProperty = DependencyProperty.Register("SetTotalValue", typeof(double), typeof(ucWorkingOrder), new PropertyMetadata(0d, Changed));
        public static readonly DependencyProperty ActualTotalValueProperty = DependencyProperty.Register("ActualTotalValue", typeof(double), typeof(ucWorkingOrder), new PropertyMetadata(0d, Changed));

        private readonly TextBlock text = new TextBlock { TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private readonly Border border = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };

        public bool Measurement { get { return (bool)GetValue(MeasurementProperty); } set { SetValue(MeasurementProperty, value); } }
        public double SetTotalValue { get { return (double)GetValue(SetTotalValueProperty); } set { SetValue(SetTotalValueProperty, value); } }
        public double ActualTotalValue { get { return (double)GetValue(ActualTotalValueProperty); } set { SetValue(ActualTotalValueProperty, value); } }

        private string batchNo = "";
        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo { get { return batchNo; } set { batchNo = value; Refresh(); } }

        private uc.UserControlStyles tbStyle = uc.UserControlStyles.Normal;
        public uc.UserControlStyles TbStyle
        {
            get { return tbStyle; }
            set { tbStyle = value; border.BorderThickness = uc.BorderOf(value); }
        }

        /// <summary>
        /// Default values raise no change callback, so the text stays empty until a property is
        /// set.
        /// </summary>
        public ucWorkingOrder()
        {
            border.Child = text;
            Content = border;
        }

        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ucWorkingOrder)d).Refresh();
        }

        private void Refresh()
        {
            // Weights show up to three decimals with trailing zeros dropped: 12.5 shows "12.5", 0
            // shows "0", and 1.23456 shows "1.235".
            text.Text = string.Format("{0}\n{1:0.###}\n{2:0.###}", BatchNo, SetTotalValue, ActualTotalValue);
            border.Background = Measurement ? Brushes.Yellow : Brushes.Transparent;
        }
    }
}
