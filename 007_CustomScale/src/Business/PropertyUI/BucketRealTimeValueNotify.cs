/*
 * Holds the live display state of one bucket, identified by BucketNo, for WPF bindings through
 * INotifyPropertyChanged. Every property setter except BucketNo raises PropertyChanged.
 * MeasuringFlag also raises MeasuringFlagChangeEvent, with the bucket number, when its value
 * really changes. Dispose puts the properties back to their reset values through the same setters,
 * so bound views refresh and listeners see the measuring flag drop.
 */
using System;
using System.ComponentModel;
using CustomScale.Business.BIZ;
using System.Windows;
using CustomScale.Business.Common.SystemManage;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;

namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// 斗仓实时信息通知类
    /// </summary>
    public class BucketRealTimeValueNotify : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 斗仓称量状态发生变化事件
        /// </summary>
        public delegate void MeasuringFlagChangeEventArgs(bool MeasuringFlag, int BucketNo);
        /// <summary>
        /// 斗仓称量状态发生变化事件
        /// </summary>
        public event MeasuringFlagChangeEventArgs MeasuringFlagChangeEvent;

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性改变事件处理方法
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscriber the call is skipped, so the setters still store values before any
            // view is bound.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 斗仓序号, 最大50Kg为1，灌包为2，最大500Kg为3
        /// </summary>
        public int BucketNo
        {
            //斗仓为0时,则为斗仓配置，否则为某个斗仓配置
            get;
            // BucketNo is a plain auto-property, so changing it raises no PropertyChanged and
            // views bound to it are not told.
            set;
        }

        private string _MaterialNo = "";
        /// <summary>
        /// 获取或设置HMI绑定的MaterialNo
        /// </summary>
        public string MaterialNo
        {
            get
            {
                return _MaterialNo;
            }
            set
            {
                // The comparison only guards the store. PropertyChanged below is raised on every
                // assignment, so setting the same text again still refreshes bindings. The other
                // string and bool setters in this class work the same way.
                if (_MaterialNo != value)
                {
                    _MaterialNo = value;
                }
                OnPropertyChanged("MaterialNo");
            }
        }

        private string _MaterialName = "";
        /// <summary>
        /// 获取或设置HMI绑定的MaterialName
        /// </summary>
        public string MaterialName
        {
            get
            {
                return _MaterialName;
            }
            set
            {
                if (_MaterialName != value)
                {
                    _MaterialName = value;
                }
                OnPropertyChanged("MaterialName");
            }
        }

        /// <summary>
        /// Nothing in this class links BucketNoLock to showBucketLock, so callers set the flag and
        /// the icon visibility separately.
        /// </summary>
        private bool _BucketNoLock = false;
        public bool BucketNoLock
        {
            get
            {
                return _BucketNoLock;
            }
            set
            {
                if (this._BucketNoLock != value)
                {
                    this._BucketNoLock = value;
                }
                OnPropertyChanged("BucketNoLock");
            }
        }

        private string _BucketNoStock = "";
        /// <summary>
        /// 获取或设置HMI绑定的BucketNoStock
        /// </summary>
        public string BucketNoStock
        {
            get
            {
                return _BucketNoStock;
            }
            set
            {
                if (_BucketNoStock != value)
                {
                    _BucketNoStock = value;

                }
                OnPropertyChanged("BucketNoStock");
            }
        }

        /// <summary>
        /// It starts as Hidden, which keeps the element's layout space. Dispose resets it to
        /// Collapsed instead, so after a reset the element takes no space.
        /// </summary>
        private Visibility _showBucketLock = Visibility.Hidden;
        public Visibility showBucketLock
        {
            get
            {
                return _showBucketLock;
            }
            set
            {
                if (this._showBucketLock != value)
                {
                    this._showBucketLock = value;
                }
                OnPropertyChanged("showBucketLock");
            }
        }

        private bool _BucketType = false;
        /// <summary>
        /// 获取或设置HMI绑定的BucketType
        /// </summary>
        public bool BucketType
        {
            get
            {
                return _BucketType;
            }
            set
            {
                if (_BucketType != value)
                {
                    _BucketType = value;

                }
                OnPropertyChanged("BucketType");
            }
        }

        private bool _LowLevel = false;
        /// <summary>
        /// 获取或设置HMI绑定的LowLevel
        /// </summary>
        public bool LowLevel
        {
            get
            {
                return _LowLevel;
            }
            set
            {
                if (_LowLevel != value)
                {
                    _LowLevel = value;
                }
                OnPropertyChanged("LowLevel");
            }
        }

        private bool _MeasuringFlag = false;
        /// <summary>
        /// 设置真正当前称量的物料
        /// </summary>
        public bool MeasuringFlag
        {
            get
            {
                return _MeasuringFlag;
            }
            set
            {
                // Only a real change raises MeasuringFlagChangeEvent. Setting true twice in a row
                // notifies listeners once, while PropertyChanged below still fires on both sets.
                if (_MeasuringFlag != value)
                {
                    _MeasuringFlag = value;
                    // The event carries the current BucketNo, so a listener shared by several
                    // buckets can tell which one changed. For example, bucket 3 going false sends
                    // (false, 3).
                    if (this.MeasuringFlagChangeEvent != null)
                    {
                        //触发事件
                        this.MeasuringFlagChangeEvent(value, this.BucketNo);
                    }
                }
                OnPropertyChanged("MeasuringFlag");
            }
        }


        private string _WorkOrderNO = "";
        /// <summary>
        /// 获取或设置HMI绑定的WorkOrderNO
        /// </summary>
        public string WorkOrderNO
        {
            get
            {
                return _WorkOrderNO;
            }
            set
            {
                if (_WorkOrderNO != value)
                {
                    _WorkOrderNO = value;
                }
                OnPropertyChanged("WorkOrderNO");
            }
        }

        /// <summary>
        /// 释放资源，恢复默认化
        /// </summary>
        public void Dispose()
        {
            // Dispose only restores defaults and releases nothing. Event subscribers stay
            // attached, so the object can be reused after this call.
            // The flag is cleared before BucketNo is reset, so a bucket that was measuring reports
            // (false, its own number) through MeasuringFlagChangeEvent.
            this.MeasuringFlag = false;
            // BucketNo is reset without notification. The properties after it each raise
            // PropertyChanged, even when they are already at their defaults.
            this.BucketNo = 0;
            this.MaterialNo = "";
            this.MaterialName = "";
            this.LowLevel = false;
            this.showBucketLock = Visibility.Collapsed;
            this.WorkOrderNO = "";
            this.BucketType = false;
            this.BucketNoStock = "";
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BucketRealTimeValueNotify(int BucketNo)
        {
            // The constructor only stores the number. The other properties keep their field
            // defaults (empty text, false, Hidden) until set, and no event fires because nothing
            // can have subscribed yet.
            this.BucketNo = BucketNo;
        }
    }
}
