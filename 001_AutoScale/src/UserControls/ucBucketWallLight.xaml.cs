/*
 * Shows one bucket's wall-light state as an open or closed image, plus the bucket's part number. A
 * status change reaches the image by one of two routes, and both meet in the BucketWallLightStatus
 * setter. One route is direct assignment; the other is a change to the registered status property,
 * whose callback calls that setter. The setter writes the Grade1 property, which the getter reads,
 * and the status property, then swaps the image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AutoScale.UserControls
{
    /// <summary>
    /// ucBucketWallLight.xaml 的交互逻辑
    /// </summary>
    public partial class ucBucketWallLight : UserControl
    {
        /// <summary>
        /// Both images are created once per control and swapped by reference on each status change.
        /// </summary>
        BitmapImage BucketWallLightOpenImageSource = new BitmapImage(new Uri("../Images/ManualButton4.png", UriKind.Relative));
        BitmapImage BucketWallLightCloseImageSource = new BitmapImage(new Uri("../Images/ManualButton3.png", UriKind.Relative));

        public ucBucketWallLight()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty GradeProperty1 =
        DependencyProperty.RegisterAttached("Grade1", typeof(Boolean), typeof(ucBucketWallLight),
        new UIPropertyMetadata(false));

        /// <summary>
        /// 料门应比灯光状态 
        /// true 为开  false 为关
        /// </summary>
        public static readonly DependencyProperty xBucketWallLightStatus =
        DependencyProperty.Register("BucketWallLightStatus", typeof(bool), typeof(ucBucketWallLight),
        new PropertyMetadata(false, new PropertyChangedCallback((p, args) =>
        {
            ucBucketWallLight ucbw = (ucBucketWallLight)p;
            // Calling the setter here keeps Grade1 and the image in step with bound values. The
            // setter's own SetCurrentValue passes the same value, so WPF raises no further change
            // and the callback does not recur.
            ucbw.BucketWallLightStatus = (bool)args.NewValue;
        })));

        public bool BucketWallLightStatus
        {
            get
            {
                return (bool)GetValue(GradeProperty1);
            }
            set
            {
                this.SetValue(GradeProperty1, value);
                this.SetCurrentValue(xBucketWallLightStatus, value);
                // Any exception while assigning the image is discarded, leaving the previous image
                // shown.
                try
                {
                    this.imgBucketWallLight.Source = value ? BucketWallLightOpenImageSource : BucketWallLightCloseImageSource;
                }
                catch
                { }
            }
        }
        public static readonly DependencyProperty xBucket_No =
        DependencyProperty.Register("Bucket_No", typeof(string), typeof(ucBucketWallLight));

        public string Bucket_No
        {
            get
            {
                return (string)GetValue(xBucket_No);
            }
            set
            {
                SetValue(xBucket_No, value);
            }
        }


        private string _Bucket_PN;
        public string  Bucket_PN
        {
            get { return _Bucket_PN; }
            set { _Bucket_PN = value; }
        }


        /// <summary>
        /// Bucket_PN raises no notification, so the text shows a new part number only after this is
        /// called again.
        /// </summary>
        public void BindData()
        {
            this.BucketPN.Text = Bucket_PN;
        }
    }
}
