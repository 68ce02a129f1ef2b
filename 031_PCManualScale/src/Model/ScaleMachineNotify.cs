/*
 * Tracks the live connection or working status of the small scale, the large scale and the PLC as
 * three booleans for binding. Each setter raises PropertyChanged only when the value actually
 * changes, so polling code can assign the same status over and over without flooding listeners.
 * All three start false. Dispose does nothing, so disposing leaves the instance and its
 * subscribers as they were.
 */
using System;
using System.ComponentModel;

namespace PCManualScale.Model
{
    /// <summary>
    /// 称量机通讯模型类(2016-12-29)
    /// </summary>
    public class ScaleMachineNotify:INotifyPropertyChanged,IDisposable
    {
        #region  INotifyPropertyChanged实现

        /// <summary>
        /// 属性值经过更改的事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = null;
        /// <summary>
        /// 属性值经过更改的方法
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // Skips raising when nobody has subscribed, which avoids a null reference when no view
            // is bound yet.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// 小称实时状态
        /// </summary>
        private bool _SmallScaleRealState = false;
        public bool SmallScaleRealState
        {
            get { return _SmallScaleRealState; }
            set
            {
                // Comparing first means a repeated true or false stays silent, and only a real
                // transition reaches subscribers.
                if (_SmallScaleRealState != value)
                {
                    _SmallScaleRealState = value;
                    OnPropertyChanged("SmallScaleRealState");
                }
            }
        }

        /// <summary>
        /// 大称实时状态
        /// </summary>
        private bool _ScaleRealState = false;
        public bool ScaleRealState
        {
            get { return _ScaleRealState; }
            set
            {
                if (_ScaleRealState != value)
                {
                    _ScaleRealState = value;
                    OnPropertyChanged("ScaleRealState");
                }
            }
        }

        /// <summary>
        /// PLC实时状态
        /// </summary>
        private bool _PLCRealState = false;
        public bool PLCRealState
        {
            get { return _PLCRealState; }
            set
            {
                if (_PLCRealState != value)
                {
                    _PLCRealState = value;
                    OnPropertyChanged("PLCRealState");
                }
            }
        }

        /// <summary>
        /// Empty body: implementing IDisposable here releases nothing and resets no state.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
