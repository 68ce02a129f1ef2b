using System.Windows;
using System.Windows.Controls;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 加密狗状态: the station's dongle label in the status bar.
    /// </summary>
    public class ucSoftDogState : UserControl
    {
        public ucSoftDogState()
        {
            Content = new TextBlock { Text = "SoftDog", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
        }
    }
}
