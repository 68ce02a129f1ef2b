using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 双料槽格: one station of the sixty-station machine with its A and B tanks; a tank is lit
    /// while weighed and marked when done.
    /// </summary>
    public class ucBucket : UserControl
    {
        public static readonly DependencyProperty AMaterialNoProperty = Register("AMaterialNo", typeof(string), "");
        public static readonly DependencyProperty AMeasurementProperty = Register("AMeasurement", typeof(bool), false);
        public static readonly DependencyProperty AMeasurementEndProperty = Register("AMeasurementEnd", typeof(bool), false);
        public static readonly DependencyProperty BMaterialNoProperty = Register("BMaterialNo", typeof(string), "");
        public static readonly DependencyProperty BMeasurementProperty = Register("BMeasurement", typeof(bool), false);
        public static readonly DependencyProperty BMeasurementEndProperty = Register("BMeasurementEnd", typeof(bool), false);

        /// <summary>
        /// All six properties share one callback, so a change to any of them redraws both tanks.
        /// </summary>
        private static DependencyProperty Register(string name, System.Type type, object value)
        {
            return DependencyProperty.Register(name, type, typeof(ucBucket), new PropertyMetadata(value, (d, e) => ((ucBucket)d).Refresh()));
        }

        private readonly TextBlock title = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
        private readonly TextBlock tankA = new TextBlock { Margin = new Thickness(1) };
        private readonly TextBlock tankB = new TextBlock { Margin = new Thickness(1) };
        private readonly Border border = new Border { BorderBrush = Brushes.Gray };

        private string station_No = "";
        /// <summary>
        /// 工位号
        /// </summary>
        public string Station_No { get { return station_No; } set { station_No = value; title.Text = value; } }

        private uc.UserControlStyles tbStyle = uc.UserControlStyles.Middle;
        public uc.UserControlStyles TbStyle
        {
            get { return tbStyle; }
            set { tbStyle = value; border.BorderThickness = uc.BorderOf(value); }
        }

        public ucBucket()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(title);
            panel.Children.Add(tankA);
            panel.Children.Add(tankB);
            // The TbStyle setter runs only on assignment, so the default Middle thickness is
            // applied here.
            border.BorderThickness = uc.BorderOf(tbStyle);
            border.Child = panel;
            Content = border;
        }

        private void Refresh()
        {
            // The casts rely on the registered types and defaults: strings start as "" and flags
            // as false.
            Show(tankA, (string)GetValue(AMaterialNoProperty), (bool)GetValue(AMeasurementProperty), (bool)GetValue(AMeasurementEndProperty));
            Show(tankB, (string)GetValue(BMaterialNoProperty), (bool)GetValue(BMeasurementProperty), (bool)GetValue(BMeasurementEndProperty));
        }

        private static void Show(TextBlock tank, string materialNo, bool measuring, bool measured)
        {
            tank.Text = materialNo;
            // Measuring wins over measured, so a tank flagged both ways shows yellow.
            tank.Background = measuring ? Brushes.Yellow : measured ? Brushes.LightGreen : Brushes.Transparent;
        }
    }
}
