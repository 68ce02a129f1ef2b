/*
 * Defines a templated WPF control that holds a QR code bitmap and a Visibility value. The static
 * constructor registers both properties and points default-style lookup at this type, and the CLR
 * wrappers forward to GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace CustomControl
{
    public class ccQRCode : Control
    {
        #region Fields
        public static readonly DependencyProperty IsShowProperty;

        public static readonly DependencyProperty QRCodeImageProperty;
        #endregion

        #region Construtors
        static ccQRCode()
        {
            // IsShow is typed as Visibility and defaults to Visible, so a template element can
            // bind to it without a converter; QRCodeImage has no default and is null until set.
            IsShowProperty = DependencyProperty.Register("IsShow", typeof(Visibility), typeof(ccQRCode), new UIPropertyMetadata(Visibility.Visible));
            QRCodeImageProperty = DependencyProperty.Register("QRCodeImage", typeof(BitmapSource), typeof(ccQRCode), new UIPropertyMetadata());

            // Without this override the control keeps Control's style key and renders nothing.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ccQRCode), new FrameworkPropertyMetadata(typeof(ccQRCode)));
        }
        #endregion


        #region Properties

        /// <summary>
        /// 是否显示
        /// </summary>
        public Visibility IsShow
        {
            get { return (Visibility)this.GetValue(IsShowProperty); }
            set { this.SetValue(IsShowProperty, value); }
        }
        /// <summary>
        /// 二维码图片
        /// </summary>
        public BitmapSource QRCodeImage
        {
            get { return (BitmapSource)this.GetValue(QRCodeImageProperty); }
            set { this.SetValue(QRCodeImageProperty, value); }
        }

        #endregion
    }
}
