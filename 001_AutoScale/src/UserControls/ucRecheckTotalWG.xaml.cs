/*
 * Shows a meter with a target value and a real-time value as text, and swaps the meter image to a
 * red version while AlarmValue is true. AlarmValue's registered property has a callback that
 * forwards into the CLR setter, which stores into the attached Grade property and updates img1.
 * TbStyle is a plain field that only the Loaded handler reads, so it takes effect only if it is
 * set before the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common;

namespace AutoScale.UserControls
{
    /// <summary>
    /// ucRecheckTotalWG.xaml 的交互逻辑
    /// </summary>
    public partial class ucRecheckTotalWG : UserControl
    {
        /// <summary>
        /// Held as a string, so the caller formats the number; the default is null.
        /// </summary>
        public static readonly DependencyProperty xTargetValue =
               DependencyProperty.Register("TargetValue", typeof(string), typeof(ucRecheckTotalWG)
            );

        /// <summary>
        /// 设备目标值
        /// </summary>
        public string TargetValue
        {
            get { return (string)GetValue(xTargetValue); }
            set { SetValue(xTargetValue, value); }
        }

        public static readonly DependencyProperty xRealTimeValue =
               DependencyProperty.Register("RealTimeValue", typeof(string), typeof(ucRecheckTotalWG)
            );

        /// <summary>
        /// 实时值
        /// </summary>
        public string RealTimeValue
        {
            get { return (string)GetValue(xRealTimeValue); }
            set { SetValue(xRealTimeValue, value); }
        }

        public static readonly DependencyProperty GradeProperty = DependencyProperty.RegisterAttached(
                "Grade", typeof(bool), typeof(ucRecheckTotalWG),
                new UIPropertyMetadata(false)
            );

        /// <summary>
        /// The callback fires only on a change, so an initial false leaves the XAML image as it is.
        /// </summary>
        public static readonly DependencyProperty xAlarmValue =
                    DependencyProperty.Register("AlarmValue",
                    typeof(bool), typeof(ucRecheckTotalWG),
                    new PropertyMetadata(
                    default(bool),
                    new PropertyChangedCallback((p, args) =>
                    {
                        ucRecheckTotalWG me = (ucRecheckTotalWG)p;
                        me.AlarmValue = (bool)args.NewValue;
                    })
                    ));

        BitmapImage MeterNormalImageSource = new BitmapImage(new Uri(@"/AutoScale;component/Images/Meter.png", UriKind.Relative));
        BitmapImage MeterErrorImageSource = new BitmapImage(new Uri(@"/AutoScale;component/Images/MeterRed.png", UriKind.Relative));
        /// <summary>
        /// 实时值是否高于设置值
        /// </summary>
        public bool AlarmValue
        {
            // Reads Grade, which only this setter writes.
            get { return (bool)GetValue(GradeProperty); }
            set
            {
                SetValue(GradeProperty, value);

                // 报警时，将图片换成红色
                try
                {
                    // True shows the red meter and false the normal one; an exception here is
                    // written to the UI log rather than dropped.
                    img1.Source = value ? MeterErrorImageSource : MeterNormalImageSource;
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                }
            }
        }

        /// <summary>
        /// A plain field, not a dependency property, so it cannot be a binding target; until it is
        /// set it holds the enum's zero value.
        /// </summary>
        uc.UserControlStyles tbStyle;
        /// <summary>
        /// 控制样式:普通样式 
        /// </summary>
        public uc.UserControlStyles TbStyle
        {
            set { tbStyle = value; }
            get { return tbStyle; }
        }

        public ucRecheckTotalWG()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any style other than NoCorner and RightSide leaves the borders and margins from the
            // XAML unchanged.
            switch (TbStyle)
            {
                case uc.UserControlStyles.NoCorner:

                    // NoCorner gives a 1-wide top line and a 2-wide bottom line with no side
                    // borders, and keeps 1 on each side of the inner margins.
                    bd00.BorderThickness = new Thickness(0, 1, 0, 0);
                    bd01.Margin = new Thickness(1, 2, 1, 0);

                    bd02.BorderThickness = new Thickness(0, 0, 0, 2);
                    bd03.Margin = new Thickness(1, 0, 1, 4);
                    break;
                case uc.UserControlStyles.RightSide:
                    // RightSide adds a 2-wide right edge to both borders and widens the right
                    // margins to 4 and 3 to clear that edge.
                    bd00.BorderThickness = new Thickness(0, 1, 2, 0);
                    bd01.Margin = new Thickness(1, 2, 4, 0);

                    bd02.BorderThickness = new Thickness(0, 0, 2, 2);
                    bd03.Margin = new Thickness(1, 0, 3, 4);
                    break;
            }

            //辅助工具内名称为绿色
            tb01.Foreground = new SolidColorBrush(Color.FromRgb(0x12, 0xfa, 0xb1));// 绿
        }
    }
}
