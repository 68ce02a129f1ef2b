/*
 * Backs the display of one bucket, identified by the number passed to the constructor, with
 * bindable material, lock, stock, type, level, measuring and work order values. Every setter
 * except the one for BucketNo raises PropertyChanged on each assignment, whether or not the stored
 * value changed, so assigning the same value again still refreshes bound controls. MeasuringFlag
 * is the only property with a second outlet: a real change to it also raises
 * MeasuringFlagChangeEvent, carrying the new flag and the bucket number, for a container to listen
 * to. Dispose drives that path by clearing the flag.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace CustomScale.Business.PropertyUI
{
    public class MBucketRealTimeValueNotify : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// This event is raised only by the MeasuringFlag setter, and only when the flag actually
        /// changes; handlers receive the new value and this instance's BucketNo.
        /// </summary>
        public event MeasuringFlagChangeEventArgs MeasuringFlagChangeEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _BucketNo;

        /// <summary>
        /// BucketNo is set by the constructor, and its setter raises no PropertyChanged, so a later
        /// change does not reach bound views. It is the number passed with every
        /// MeasuringFlagChangeEvent.
        /// </summary>
        public int BucketNo
        {
            get { return _BucketNo; }
            set { _BucketNo = value; }
        }

        public MBucketRealTimeValueNotify(int BucketNo)
        {
            this.BucketNo = BucketNo;
        }

        private string _MaterialNo="";
        public string MaterialNo
        {
            get
            {
                return _MaterialNo;
            }
            set
            {
                // The comparison only guards the store; PropertyChanged below fires either way.
                if (_MaterialNo != value)
                {
                    _MaterialNo = value;
                }
                OnPropertyChanged("MaterialNo");
            }
        }

        private string _MaterialName="";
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

        private bool _BucketNoLock=false;
        /// <summary>
        /// 配货仓锁定状态
        /// True:锁 false:非锁
        /// </summary>
        public bool BucketNoLock
        {
            get
            {
                return _BucketNoLock;
            }
            set
            {
                if (_BucketNoLock != value)
                {
                    _BucketNoLock = value;
                }
                OnPropertyChanged("BucketNoLock");
            }
        }

        private string _BucketNoStock="";
        /// <summary>
        /// 供料仓号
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
        /// This starts as Hidden, so nothing tied to it shows until a caller sets it to Visible.
        /// </summary>
        private Visibility _showBucketLock=Visibility.Hidden;
        public Visibility showBucketLock
        {
            get 
            { 
                return _showBucketLock;
            }
            set
            {
                if (_showBucketLock != value)
                {
                    _showBucketLock = value;
                }
                OnPropertyChanged("showBucketLock");
            }
        }

        private bool _BucketType = false;
        /// <summary>
        /// 仓库类型(0：供销仓，1：配货仓)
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
        /// 仓仓库大于低料位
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
        /// 称重状态
        /// </summary>
        public bool MeasuringFlag
        {
            get
            {
                return _MeasuringFlag;
            }
            set
            {
                // A change, for example false to true on bucket 3, stores the flag, raises
                // MeasuringFlagChangeEvent(true, 3), then raises PropertyChanged. Assigning true
                // again raises only PropertyChanged.
                if (_MeasuringFlag != value)
                {
                    _MeasuringFlag = value;
                    if (MeasuringFlagChangeEvent != null)
                    {
                        MeasuringFlagChangeEvent(value, this.BucketNo);//激发事件
                    }
                }
                OnPropertyChanged("MeasuringFlag");
            }
        }

        /// <summary>
        /// 工单号
        /// </summary>
        private string _WorkOrderNO="";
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
        /// 实例消除时清空相关数据
        /// </summary>
        public void Dispose()
        {
            // If the bucket was measuring, this change raises MeasuringFlagChangeEvent(false,
            // BucketNo) before PropertyChanged; if it was already false, only PropertyChanged
            // fires. All other properties keep their values.
            this.MeasuringFlag = false;//表示没有称量，一定要激发事件
        }

        /// <summary>
        /// Despite its name this is a delegate type, not an EventArgs class; its two parameters are
        /// the new flag and the bucket number.
        /// </summary>
        public delegate void MeasuringFlagChangeEventArgs(bool MeasuringFlag, int BucketNo);
    }
}
