using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 实时称重: the running work order's number, batch, live weight and tolerance (its
    /// DataContext is the machine's CurrentWorkOrder).
    /// </summary>
    public class ucRealWeighing : UserControl
    {
        public ucRealWeighing()
        {
            StackPanel panel = new StackPanel();
            foreach (string path in new[] { "WorkOrderNo", "CurrentBatch", "RealTimeWeight", "OverproofUp", "OverproofDown" })
            {
                TextBlock t = new TextBlock { Margin = new Thickness(4, 2, 4, 2) };
                t.SetBinding(TextBlock.TextProperty, new Binding(path) { StringFormat = path + ": {0}" });
                panel.Children.Add(t);
            }
            Content = panel;
        }
    }
}
