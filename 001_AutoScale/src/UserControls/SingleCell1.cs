using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 单行信息栏: shows its DataContext's ErrorMassage (the alarm text) on one line.
    /// </summary>
    public class SingleCell1 : UserControl
    {
        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };

        public SingleCell1()
        {
            // The binding goes by name, so the DataContext must expose ErrorMassage spelled
            // exactly so, or nothing shows.
            text.SetBinding(TextBlock.TextProperty, new Binding("ErrorMassage"));
            Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = text };
        }

        private uc.CellFontColor fontColor = uc.CellFontColor.Black;
        /// <summary>
        /// 字体颜色
        /// </summary>
        public uc.CellFontColor FontColor
        {
            get { return fontColor; }
            set
            {
                fontColor = value;
                // Only Red and Green have their own brush; any other value shows black.
                text.Foreground = value == uc.CellFontColor.Red ? Brushes.Red : value == uc.CellFontColor.Green ? Brushes.Green : Brushes.Black;
            }
        }
    }
}
