using System.Windows;
using System.Windows.Controls;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 工位格: one material station, its number, its live value (StationValue) and a box for the
    /// value to set (txtStation).
    /// </summary>
    public class ucStationCell : UserControl
    {
        public static readonly DependencyProperty StationValueProperty = DependencyProperty.Register("StationValue", typeof(string), typeof(ucStationCell),
            new PropertyMetadata("", (d, e) => ((ucStationCell)d).lblValue.Text = (string)e.NewValue));

        private readonly TextBlock lblNo = new TextBlock { Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock lblValue = new TextBlock { Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// This is public so the owner reads and writes the value to set directly; the control
        /// itself never reads it.
        /// </summary>
        public TextBox txtStation { get; private set; }

        public string StationValue { get { return (string)GetValue(StationValueProperty); } set { SetValue(StationValueProperty, value); } }

        /// <summary>
        /// StationNo is kept only in the label and is not bindable.
        /// </summary>
        public string StationNo { get { return lblNo.Text; } set { lblNo.Text = value; } }

        public ucStationCell()
        {
            txtStation = new TextBox { Margin = new Thickness(2), MinWidth = 60 };
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(lblNo);
            panel.Children.Add(lblValue);
            panel.Children.Add(txtStation);
            Content = panel;
        }
    }
}
