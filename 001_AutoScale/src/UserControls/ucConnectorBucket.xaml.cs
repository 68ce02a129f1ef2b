/*
 * Shows a bucket-connection station: a link image for whether the buckets are connected, entry and
 * discharge lock images, and three text numbers. Each bool state uses two properties. A registered
 * dependency property has a change callback that forwards the new value into the CLR setter. A
 * separate attached "Grade" property is where that setter stores the value before swapping the
 * image. So a binding on the registered property and a direct assignment to the CLR property both
 * reach the same setter. The string numbers are plain dependency properties with no callback, and
 * the entry lock image can be hidden through a set-only property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 矽鋼連桶皮帶机构用户控件
    /// </summary>
    public partial class ucConnectorBucket : UserControl
    {
        /// <summary>
        /// Store that the ConnectorBucketStatus CLR getter and setter read and write, separate from
        /// the registered property below.
        /// </summary>
        public static readonly DependencyProperty GradeProperty = DependencyProperty.RegisterAttached(
                "Grade", typeof(bool), typeof(ucConnectorBucket),
                new UIPropertyMetadata(false)
            );

        /// <summary>
        /// Binding target for ConnectorBucketStatus. The callback runs only when the value changes,
        /// so with the default false, an initial false never reaches the setter and the image keeps
        /// whatever the XAML set.
        /// </summary>
        public static readonly DependencyProperty xConnectorBucketStatus =
            DependencyProperty.Register("ConnectorBucketStatus",
            typeof(bool), typeof(ucConnectorBucket),
            new PropertyMetadata(
            default(bool),
            new PropertyChangedCallback((p, args) =>
            {
                ucConnectorBucket me = (ucConnectorBucket)p;
                // Forwards into the CLR setter so that bound values also swap the image.
                me.ConnectorBucketStatus = (bool)args.NewValue;
            })
            ));

        /// <summary>
        /// Created once per control instance and reused on every swap; these URIs use a relative
        /// ../Images path, while the lock images below use the component path.
        /// </summary>
        private BitmapImage ConnectorBucketLinkImageSource = new BitmapImage(new Uri(@"../Images/ConnectorBucket_Link.png", UriKind.Relative));
        private BitmapImage ConnectorBucketUnLinkImageSource = new BitmapImage(new Uri(@"../Images/ConnectorBucket_UnLink.png", UriKind.Relative));
        public ucConnectorBucket()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 连桶状态
        /// </summary>
        public bool ConnectorBucketStatus
        {
            // Reads the Grade store, not xConnectorBucketStatus, so it returns the last value
            // passed through this setter.
            get { return (bool)GetValue(GradeProperty); }
            set
            {
                SetValue(GradeProperty, value);

                try
                {
                    // True shows the linked image and false the unlinked one; any exception is
                    // caught and dropped, so the stored value stays set even if the image did not
                    // change.
                    imgConnnectorBucket.Source = value ?
                        ConnectorBucketLinkImageSource :
                        ConnectorBucketUnLinkImageSource;
                }
                catch (Exception )
                {

                }
            }
        }

        public static readonly DependencyProperty GradeProperty1 = DependencyProperty.RegisterAttached(
        "Grade1", typeof(bool), typeof(ucConnectorBucket),
        new UIPropertyMetadata(false)
    );

        /// <summary>
        /// Same forwarding pattern as ConnectorBucketStatus, with Grade1 as the store.
        /// </summary>
        public static readonly DependencyProperty xEntryBucketLockStatus =
            DependencyProperty.Register("EntryBucketLockStatus",
            typeof(bool), typeof(ucConnectorBucket),
            new PropertyMetadata(
            default(bool),
            new PropertyChangedCallback((p, args) =>
            {
                ucConnectorBucket me = (ucConnectorBucket)p;
                me.EntryBucketLockStatus = (bool)args.NewValue;
            })
            ));

        /// <summary>
        /// Shared by both lock indicators; field initializers run before the constructor body, so
        /// both images exist before InitializeComponent or any setter runs.
        /// </summary>
        private BitmapImage LockBucketImageSource = new BitmapImage(new Uri(@"/AutoScale;component/Images/Lock2.png", UriKind.Relative));
        private BitmapImage UnLockBucketImageSource = new BitmapImage(new Uri(@"/AutoScale;component/Images/UnLock2.png", UriKind.Relative));

        /// <summary>
        /// 入口料桶锁状态
        /// </summary>
        public bool EntryBucketLockStatus
        {
            get { return (bool)GetValue(GradeProperty1); }
            set
            {
                SetValue(GradeProperty1, value);

                try
                {
                    // The mapping is inverted relative to the name: true shows the unlocked image
                    // and false shows the locked image.
                    EntryBucketLock.Source = value ?
                        UnLockBucketImageSource :
                       LockBucketImageSource;
                }
                catch (Exception )
                {

                }
            }
        }

        public static readonly DependencyProperty GradeProperty2 = DependencyProperty.RegisterAttached(
"Grade2", typeof(bool), typeof(ucConnectorBucket),
new UIPropertyMetadata(false)
);

        public static readonly DependencyProperty xDischargeBucketLockStatus =
            DependencyProperty.Register("DischargeBucketLockStatus",
            typeof(bool), typeof(ucConnectorBucket),
            new PropertyMetadata(
            default(bool),
            new PropertyChangedCallback((p, args) =>
            {
                ucConnectorBucket me = (ucConnectorBucket)p;
                me.DischargeBucketLockStatus = (bool)args.NewValue;
            })
            ));

        /// <summary>
        /// 出口料桶锁状态
        /// </summary>
        public bool DischargeBucketLockStatus
        {
            // Reads Grade2, which only the setter below writes.
            get { return (bool)GetValue(GradeProperty2); }
            set
            {
                SetValue(GradeProperty2, value);

                try
                {
                    // Same inverted mapping as the entry lock: true shows unlocked and false shows
                    // locked.
                    DischargeBucketLock.Source = value ?
                        UnLockBucketImageSource :
                       LockBucketImageSource;
                }
                catch (Exception )
                {

                }
            }
        }

        /// <summary>
        /// Plain string with a null default and no change callback, like MaterialNo and BucketNo
        /// below.
        /// </summary>
        public static readonly DependencyProperty xConnnectorNo =
            DependencyProperty.Register("ConnnectorNo", typeof(string), typeof(ucConnectorBucket)
            );
        /// <summary>
        /// 连桶编号
        /// </summary>
        public string ConnnectorNo
        {
            get { return (string)GetValue(xConnnectorNo); }
            set { SetValue(xConnnectorNo, value); }
        }

        public static readonly DependencyProperty xMaterialNo =
            DependencyProperty.Register("MaterialNo", typeof(string), typeof(ucConnectorBucket)
            );
        /// <summary>
        /// 物料编号
        /// </summary>
        public string MaterialNo
        {
            get { return (string)GetValue(xMaterialNo); }
            set { SetValue(xMaterialNo, value); }
        }

        public static readonly DependencyProperty xBucketNo =
            DependencyProperty.Register("BucketNo", typeof(string), typeof(ucConnectorBucket)
            );
        /// <summary>
        /// 料桶编号
        /// </summary>
        public string BucketNo
        {
            get { return (string)GetValue(xBucketNo); }
            set { SetValue(xBucketNo, value); }
        }

        /// <summary>
        /// 是否显示入口料桶是否锁紧状态
        /// </summary>
        public bool ShowEntryBucketLock
        {
            // This is a set-only CLR property, not a dependency property, so it can be assigned in
            // code or as a XAML attribute but cannot be a binding target; false collapses the
            // image so it takes no layout space.
            set { EntryBucketLock.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
