using System.Windows;
using System.Windows.Controls;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 按钮: a button whose enabled and selected state can be bound (xBtnEnabled, xBtnState).
    /// </summary>
    public class ucButton : UserControl
    {
        public static readonly DependencyProperty xBtnEnabled = DependencyProperty.Register("BtnEnabled", typeof(bool), typeof(ucButton),
            new PropertyMetadata(true, (d, e) => ((ucButton)d).button.IsEnabled = (bool)e.NewValue));
        public static readonly DependencyProperty xBtnState = DependencyProperty.Register("BtnState", typeof(bool), typeof(ucButton),
            new PropertyMetadata(false, (d, e) => ((ucButton)d).button.FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal));

        private readonly Button button = new Button { Padding = new Thickness(8, 2, 8, 2) };

        public delegate void ClickEventArgs(object sender);
        /// <summary>
        /// Raised when the button is pressed.
        /// </summary>
        public event ClickEventArgs Click;

        /// <summary>
        /// 按钮文字
        /// </summary>
        public object BtnContent { get { return button.Content; } set { button.Content = value; } }

        public ucButton()
        {
            Content = button;
            button.Click += (s, e) => { if (Click != null) Click(this); };
        }
    }
}
