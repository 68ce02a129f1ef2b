/*
 * Defines a templated WPF control that displays one input or output point: a serial number,
 * description, address, a boolean status, a text brush and two bitmap images. The static
 * constructor registers the dependency properties and redirects default-style lookup to this type,
 * and the CLR properties forward to GetValue and SetValue. The class has no behaviour of its own;
 * anything that reacts to Status has to come from the control's style or template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CustomControl
{
    public class ccIOState : Control
    {
        #region Static Fields
        
        /// <summary>
        /// Each field is assigned once in the static constructor and serves as the key the matching
        /// CLR property uses with GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty SNoProperty;

        public static readonly DependencyProperty DescriptionProperty;

        public static readonly DependencyProperty AddressProperty;

        public static readonly DependencyProperty StatusProperty;

        public static readonly DependencyProperty ContentForegroundProperty;

        public static readonly DependencyProperty True_ImageProperty;

        public static readonly DependencyProperty False_ImageProperty;
        #endregion

        #region Construtors
        static ccIOState()
        {
            // SNo defaults to the string "0" rather than an empty string, so an unnumbered row
            // shows 0.
            SNoProperty = DependencyProperty.Register("SNo",typeof(string),typeof(ccIOState),new UIPropertyMetadata("0"));

            DescriptionProperty = DependencyProperty.Register("Description",typeof(string),typeof(ccIOState),new UIPropertyMetadata(""));

            AddressProperty = DependencyProperty.Register("Address",typeof(string),typeof(ccIOState),new UIPropertyMetadata(""));

            StatusProperty = DependencyProperty.Register("Status",typeof(bool),typeof(ccIOState),new UIPropertyMetadata(false));

            ContentForegroundProperty = DependencyProperty.Register("ContentForeground",typeof(Brush),typeof(ccIOState),new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));

            // Metadata without a default value gives these BitmapImage properties null, so neither
            // image exists until one is assigned.
            True_ImageProperty = DependencyProperty.Register("True_Image",typeof(BitmapImage),typeof(ccIOState),new UIPropertyMetadata());

            False_ImageProperty = DependencyProperty.Register("False_Image",typeof(BitmapImage),typeof(ccIOState),new UIPropertyMetadata());
            

            // Without this override the control would keep Control's style key and render nothing;
            // with it, WPF looks up a style keyed by typeof(ccIOState).
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ccIOState), new FrameworkPropertyMetadata(typeof(ccIOState)));
        }
        #endregion

        #region Properties
       

        /// <summary>
        /// 序号
        /// </summary>
        public string SNo
        {
            get { return (string)this.GetValue(SNoProperty); }
            set { this.SetValue(SNoProperty, value); }
        }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return (string)this.GetValue(DescriptionProperty); }
            set { this.SetValue(DescriptionProperty, value); }
        }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get { return (string)this.GetValue(AddressProperty); }
            set { this.SetValue(AddressProperty, value); }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public bool Status
        {
            // Status is a bool here, while ccIOStateHead registers a property with the same name
            // as a string; the two registrations belong to different owner types and do not clash.
            get { return (bool)this.GetValue(StatusProperty); }
            set { this.SetValue(StatusProperty, value); }
        }
        /// <summary>
        /// 文字颜色
        /// </summary>
        public Brush ContentForeground
        {
            get { return (Brush)this.GetValue(ContentForegroundProperty); }
            set { this.SetValue(ContentForegroundProperty, value); }
        }
       
        public BitmapImage True_Image
        {
            get { return (BitmapImage)this.GetValue(True_ImageProperty); }
            set { this.SetValue(True_ImageProperty, value);  }
        }

        public BitmapImage False_Image
        {
            get { return (BitmapImage)this.GetValue(False_ImageProperty); }
            set { this.SetValue(False_ImageProperty, value); }
        }
        #endregion

    }
}
