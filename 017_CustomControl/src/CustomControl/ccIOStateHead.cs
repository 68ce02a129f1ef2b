/*
 * Defines a templated WPF control with the same property names as ccIOState, except that Status is
 * a string and there are no images. The static constructor registers the dependency properties and
 * points default-style lookup at this type, and the CLR wrappers forward to GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomControl
{
    public class ccIOStateHead : Control
    {
        #region Static Fields
        /// <summary>
        /// Each identifier field is registered once, in the static constructor, with ccIOStateHead
        /// as its owner.
        /// </summary>
        public static readonly DependencyProperty SNoProperty;

        public static readonly DependencyProperty DescriptionProperty;

        public static readonly DependencyProperty AddressProperty;

        public static readonly DependencyProperty StatusProperty;

        public static readonly DependencyProperty ContentForegroundProperty;
        #endregion

        #region Construtors
        static ccIOStateHead()
        {
            // The property names repeat those of ccIOState, but Register keys each one on its
            // owner type, so both classes can register them without a conflict.
            SNoProperty = DependencyProperty.Register("SNo",typeof(string),typeof(ccIOStateHead),new UIPropertyMetadata("0"));

            DescriptionProperty = DependencyProperty.Register("Description",typeof(string),typeof(ccIOStateHead),new UIPropertyMetadata(""));

            AddressProperty = DependencyProperty.Register("Address",typeof(string),typeof(ccIOStateHead),new UIPropertyMetadata(""));

            // Status is registered as a string with an empty default, so a value such as a column
            // caption can be shown without converting a bool.
            StatusProperty = DependencyProperty.Register("Status",typeof(string),typeof(ccIOStateHead),new UIPropertyMetadata(""));

            ContentForegroundProperty = DependencyProperty.Register("ContentForeground",typeof(Brush),typeof(ccIOStateHead),new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));

            // This override makes WPF look for a style keyed by typeof(ccIOStateHead); without it
            // the control has no template and renders nothing.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ccIOStateHead), new FrameworkPropertyMetadata(typeof(ccIOStateHead)));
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
        public string Status
        {
            get { return (string)this.GetValue(StatusProperty); }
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
        #endregion
    }
}
