/*
 * Shows the connector being paired with a bucket. BindData copies the connector number from the
 * shared real-time weighing state into a text box. Material number, bucket number and alarm text
 * are dependency properties that bindings can drive. Closing only hides the window, so one
 * instance can be shown again and keeps its values.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AutoScale.BLL;
using AutoScale.Model;
using AutoScale.Business.Common;
using SystemClass = AutoScale.Business.Common.SystemClass;

namespace AutoScale
{
    /// <summary>
    /// ConnectorAndBucket.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectorAndBucket : Window
    {
        public ConnectorAndBucket()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Plain field-backed property with no change notification. BindData does not read it; it
        /// takes the number from the shared state instead.
        /// </summary>
        private string _ConnectorNo;
        public string ConnectorNo
        {
            get { return _ConnectorNo; }
            set { _ConnectorNo = value; }
        }
        public static readonly DependencyProperty xMaterialNo =
        DependencyProperty.Register("MaterialNo", typeof(string), typeof(ConnectorAndBucket));

        public static readonly DependencyProperty xBucketNo =
        DependencyProperty.Register("BucketNo", typeof(string), typeof(ConnectorAndBucket));

        public static readonly DependencyProperty xAlarmMsg =
        DependencyProperty.Register("AlarmMsg", typeof(string), typeof(ConnectorAndBucket));

        /// <summary>
        /// Copies the value once rather than binding to it, so the text box shows a later change
        /// only after another call.
        /// </summary>
        public void BindData()
        {
            txtConectorNo.Text = SystemClass.MSRealTime.RealTimeWeighing.ConnectorNo;
        }

        public string MaterialNo
        {
            get
            {
                return (string)GetValue(xMaterialNo);
            }
            set
            {
                SetValue(xMaterialNo, value);
            }
        }
        public string BucketNo
        {
            get
            {
                return (string)GetValue(xBucketNo);
            }
            set
            {
                SetValue(xBucketNo, value);
            }
        }

        public string AlarmMsg
        {
            get
            {
                return (string)GetValue(xAlarmMsg);
            }
            set
            {
                SetValue(xAlarmMsg, value);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Hide first, then cancel the close, so the window and its property values stay alive
            // for reuse.
            this.Hide();
            e.Cancel = true;
        }
    }
}
