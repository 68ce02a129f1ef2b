using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoScale
{
    /// <summary>
    /// 手动条码 (F8): the operator types a barcode that could not be scanned; OK or Enter hands it on
    /// like a scanned one and closes the dialog. An empty entry is not passed on.
    /// </summary>
    public class ManualBarcode : Window
    {
        public delegate void ManualBarcodeComplete(string data);
        public event ManualBarcodeComplete manualBarcodeComplete;

        private readonly TextBox txtBarcode = new TextBox { Margin = new Thickness(8), MinWidth = 260 };

        public ManualBarcode()
        {
            Title = "Barcode";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            Button btnOK = new Button { Content = "OK", Margin = new Thickness(8), MinWidth = 80, IsDefault = true };
            Button btnCancel = new Button { Content = "Cancel", Margin = new Thickness(8), MinWidth = 80, IsCancel = true };
            btnOK.Click += (s, e) => Confirm();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnOK);
            buttons.Children.Add(btnCancel);
            StackPanel panel = new StackPanel();
            panel.Children.Add(txtBarcode);
            panel.Children.Add(buttons);
            Content = panel;
            Loaded += (s, e) => Keyboard.Focus(txtBarcode);
        }

        private void Confirm()
        {
            string data = txtBarcode.Text.Trim();
            if (data.Length == 0)
                return;
            if (manualBarcodeComplete != null)
                manualBarcodeComplete(data);
            Close();
        }
    }
}
