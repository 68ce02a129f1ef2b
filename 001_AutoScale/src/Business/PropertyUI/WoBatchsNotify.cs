using System;
using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 工单批次: one batch panel of the work-order queue.
    /// </summary>
    public class WoBatchNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The batch number goes straight into the field, so construction raises no event.
        /// </summary>
        public WoBatchNotify(int batch)
        {
            _Batch = batch;
        }

        private int _Batch;
        /// <summary>
        /// 批次
        /// </summary>
        public int Batch
        {
            get { return _Batch; }
            set { _Batch = value; OnPropertyChanged("Batch"); }
        }

        private bool _MeasuringFlag;
        /// <summary>
        /// 计量中
        /// </summary>
        public bool MeasuringFlag
        {
            get { return _MeasuringFlag; }
            set { _MeasuringFlag = value; OnPropertyChanged("MeasuringFlag"); }
        }

        /// <summary>
        /// The totals are double, while the tank stocks are decimal; C# has no implicit conversion
        /// between the two, so mixing them needs an explicit cast.
        /// </summary>
        private double _SetTotalValue;
        /// <summary>
        /// 设定总重
        /// </summary>
        public double SetTotalValue
        {
            get { return _SetTotalValue; }
            set { _SetTotalValue = value; OnPropertyChanged("SetTotalValue"); }
        }

        private double _ActualTotalValue;
        /// <summary>
        /// 实际总重
        /// </summary>
        public double ActualTotalValue
        {
            get { return _ActualTotalValue; }
            set { _ActualTotalValue = value; OnPropertyChanged("ActualTotalValue"); }
        }

        /// <summary>
        /// Clears the values back to their start.
        /// </summary>
        public void Dispose()
        {
            // Dispose resets the values rather than releasing anything. Batch is kept, so the
            // panel keeps its number. Each assignment raises its own event, three in all.
            MeasuringFlag = false;
            SetTotalValue = 0;
            ActualTotalValue = 0;
        }
    }

    /// <summary>
    /// 工单批次集合: batches 1 to 30, found by name (WoBatchNotify_NO_xx) through reflection.
    /// </summary>
    public class WoBatchsNotify
    {
        /// <summary>
        /// Lookups build the name from the batch number with two digits, e.g. batch 12 gives
        /// "WoBatchNotify_NO_12"; only 1 to 30 resolve, and the instances are never replaced.
        /// </summary>
        public WoBatchNotify WoBatchNotify_NO_01 { get; private set; } = new WoBatchNotify(1);
        public WoBatchNotify WoBatchNotify_NO_02 { get; private set; } = new WoBatchNotify(2);
        public WoBatchNotify WoBatchNotify_NO_03 { get; private set; } = new WoBatchNotify(3);
        public WoBatchNotify WoBatchNotify_NO_04 { get; private set; } = new WoBatchNotify(4);
        public WoBatchNotify WoBatchNotify_NO_05 { get; private set; } = new WoBatchNotify(5);
        public WoBatchNotify WoBatchNotify_NO_06 { get; private set; } = new WoBatchNotify(6);
        public WoBatchNotify WoBatchNotify_NO_07 { get; private set; } = new WoBatchNotify(7);
        public WoBatchNotify WoBatchNotify_NO_08 { get; private set; } = new WoBatchNotify(8);
        public WoBatchNotify WoBatchNotify_NO_09 { get; private set; } = new WoBatchNotify(9);
        public WoBatchNotify WoBatchNotify_NO_10 { get; private set; } = new WoBatchNotify(10);
        public WoBatchNotify WoBatchNotify_NO_11 { get; private set; } = new WoBatchNotify(11);
        public WoBatchNotify WoBatchNotify_NO_12 { get; private set; } = new WoBatchNotify(12);
        public WoBatchNotify WoBatchNotify_NO_13 { get; private set; } = new WoBatchNotify(13);
        public WoBatchNotify WoBatchNotify_NO_14 { get; private set; } = new WoBatchNotify(14);
        public WoBatchNotify WoBatchNotify_NO_15 { get; private set; } = new WoBatchNotify(15);
        public WoBatchNotify WoBatchNotify_NO_16 { get; private set; } = new WoBatchNotify(16);
        public WoBatchNotify WoBatchNotify_NO_17 { get; private set; } = new WoBatchNotify(17);
        public WoBatchNotify WoBatchNotify_NO_18 { get; private set; } = new WoBatchNotify(18);
        public WoBatchNotify WoBatchNotify_NO_19 { get; private set; } = new WoBatchNotify(19);
        public WoBatchNotify WoBatchNotify_NO_20 { get; private set; } = new WoBatchNotify(20);
        public WoBatchNotify WoBatchNotify_NO_21 { get; private set; } = new WoBatchNotify(21);
        public WoBatchNotify WoBatchNotify_NO_22 { get; private set; } = new WoBatchNotify(22);
        public WoBatchNotify WoBatchNotify_NO_23 { get; private set; } = new WoBatchNotify(23);
        public WoBatchNotify WoBatchNotify_NO_24 { get; private set; } = new WoBatchNotify(24);
        public WoBatchNotify WoBatchNotify_NO_25 { get; private set; } = new WoBatchNotify(25);
        public WoBatchNotify WoBatchNotify_NO_26 { get; private set; } = new WoBatchNotify(26);
        public WoBatchNotify WoBatchNotify_NO_27 { get; private set; } = new WoBatchNotify(27);
        public WoBatchNotify WoBatchNotify_NO_28 { get; private set; } = new WoBatchNotify(28);
        public WoBatchNotify WoBatchNotify_NO_29 { get; private set; } = new WoBatchNotify(29);
        public WoBatchNotify WoBatchNotify_NO_30 { get; private set; } = new WoBatchNotify(30);
    }
}
