using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 料槽: one tank's live state, bound by the bucket tiles as TankNotify_NO_xx.Name.
    /// </summary>
    public class TankNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The bucket number goes straight into the field, so construction raises no event; all
        /// other values start at their defaults.
        /// </summary>
        public TankNotify(int bucketNo)
        {
            _BucketNo = bucketNo;
        }

        private int _BucketNo;
        /// <summary>
        /// 料槽号
        /// </summary>
        public int BucketNo
        {
            get { return _BucketNo; }
            set { _BucketNo = value; OnPropertyChanged("BucketNo"); }
        }

        /// <summary>
        /// Unlike the string fields in the other classes, this has no initialiser, so MaterialNo is
        /// null until first set; code reading it must allow for null.
        /// </summary>
        private string _MaterialNo;
        /// <summary>
        /// 原料编号
        /// </summary>
        public string MaterialNo
        {
            get { return _MaterialNo; }
            set { _MaterialNo = value; OnPropertyChanged("MaterialNo"); }
        }

        /// <summary>
        /// MeasuringFlag and MeasuringEndFlag are independent, and nothing here clears one when the
        /// other is set.
        /// </summary>
        private bool _MeasuringFlag;
        /// <summary>
        /// 计量中
        /// </summary>
        public bool MeasuringFlag
        {
            get { return _MeasuringFlag; }
            set { _MeasuringFlag = value; OnPropertyChanged("MeasuringFlag"); }
        }

        private bool _MeasuringEndFlag;
        /// <summary>
        /// 计量完成
        /// </summary>
        public bool MeasuringEndFlag
        {
            get { return _MeasuringEndFlag; }
            set { _MeasuringEndFlag = value; OnPropertyChanged("MeasuringEndFlag"); }
        }

        private bool _LowLevel;
        /// <summary>
        /// 低料位
        /// </summary>
        public bool LowLevel
        {
            get { return _LowLevel; }
            set { _LowLevel = value; OnPropertyChanged("LowLevel"); }
        }

        /// <summary>
        /// BucketNoStock is the value the tile shows; BucketStock below is a separate field, and
        /// nothing here copies one into the other.
        /// </summary>
        private decimal _BucketNoStock;
        /// <summary>
        /// 料槽库存(料槽图块显示)
        /// </summary>
        public decimal BucketNoStock
        {
            get { return _BucketNoStock; }
            set { _BucketNoStock = value; OnPropertyChanged("BucketNoStock"); }
        }

        private bool _BucketNoLock;
        /// <summary>
        /// 料槽锁定
        /// </summary>
        public bool BucketNoLock
        {
            get { return _BucketNoLock; }
            set { _BucketNoLock = value; OnPropertyChanged("BucketNoLock"); }
        }

        private decimal _BucketStock;
        /// <summary>
        /// 料槽库存
        /// </summary>
        public decimal BucketStock
        {
            get { return _BucketStock; }
            set { _BucketStock = value; OnPropertyChanged("BucketStock"); }
        }

        private decimal _MaterialStock;
        /// <summary>
        /// 原料库存
        /// </summary>
        public decimal MaterialStock
        {
            get { return _MaterialStock; }
            set { _MaterialStock = value; OnPropertyChanged("MaterialStock"); }
        }
    }

    /// <summary>
    /// 料槽集合: tanks 1 to 60 (Mtd.MachineType of them are in use), found by name through reflection.
    /// </summary>
    public class TanksNotify
    {
        /// <summary>
        /// Lookups build the name from the tank number with two digits, e.g. tank 7 gives
        /// "TankNotify_NO_07"; renaming a property or changing the padding fails only at run time.
        /// </summary>
        public TankNotify TankNotify_NO_01 { get; private set; } = new TankNotify(1);
        public TankNotify TankNotify_NO_02 { get; private set; } = new TankNotify(2);
        public TankNotify TankNotify_NO_03 { get; private set; } = new TankNotify(3);
        public TankNotify TankNotify_NO_04 { get; private set; } = new TankNotify(4);
        public TankNotify TankNotify_NO_05 { get; private set; } = new TankNotify(5);
        public TankNotify TankNotify_NO_06 { get; private set; } = new TankNotify(6);
        public TankNotify TankNotify_NO_07 { get; private set; } = new TankNotify(7);
        public TankNotify TankNotify_NO_08 { get; private set; } = new TankNotify(8);
        public TankNotify TankNotify_NO_09 { get; private set; } = new TankNotify(9);
        public TankNotify TankNotify_NO_10 { get; private set; } = new TankNotify(10);
        public TankNotify TankNotify_NO_11 { get; private set; } = new TankNotify(11);
        public TankNotify TankNotify_NO_12 { get; private set; } = new TankNotify(12);
        public TankNotify TankNotify_NO_13 { get; private set; } = new TankNotify(13);
        public TankNotify TankNotify_NO_14 { get; private set; } = new TankNotify(14);
        public TankNotify TankNotify_NO_15 { get; private set; } = new TankNotify(15);
        public TankNotify TankNotify_NO_16 { get; private set; } = new TankNotify(16);
        public TankNotify TankNotify_NO_17 { get; private set; } = new TankNotify(17);
        public TankNotify TankNotify_NO_18 { get; private set; } = new TankNotify(18);
        public TankNotify TankNotify_NO_19 { get; private set; } = new TankNotify(19);
        public TankNotify TankNotify_NO_20 { get; private set; } = new TankNotify(20);
        public TankNotify TankNotify_NO_21 { get; private set; } = new TankNotify(21);
        public TankNotify TankNotify_NO_22 { get; private set; } = new TankNotify(22);
        public TankNotify TankNotify_NO_23 { get; private set; } = new TankNotify(23);
        public TankNotify TankNotify_NO_24 { get; private set; } = new TankNotify(24);
        public TankNotify TankNotify_NO_25 { get; private set; } = new TankNotify(25);
        public TankNotify TankNotify_NO_26 { get; private set; } = new TankNotify(26);
        public TankNotify TankNotify_NO_27 { get; private set; } = new TankNotify(27);
        public TankNotify TankNotify_NO_28 { get; private set; } = new TankNotify(28);
        public TankNotify TankNotify_NO_29 { get; private set; } = new TankNotify(29);
        public TankNotify TankNotify_NO_30 { get; private set; } = new TankNotify(30);
        public TankNotify TankNotify_NO_31 { get; private set; } = new TankNotify(31);
        public TankNotify TankNotify_NO_32 { get; private set; } = new TankNotify(32);
        public TankNotify TankNotify_NO_33 { get; private set; } = new TankNotify(33);
        public TankNotify TankNotify_NO_34 { get; private set; } = new TankNotify(34);
        public TankNotify TankNotify_NO_35 { get; private set; } = new TankNotify(35);
        public TankNotify TankNotify_NO_36 { get; private set; } = new TankNotify(36);
        public TankNotify TankNotify_NO_37 { get; private set; } = new TankNotify(37);
        public TankNotify TankNotify_NO_38 { get; private set; } = new TankNotify(38);
        public TankNotify TankNotify_NO_39 { get; private set; } = new TankNotify(39);
        public TankNotify TankNotify_NO_40 { get; private set; } = new TankNotify(40);
        public TankNotify TankNotify_NO_41 { get; private set; } = new TankNotify(41);
        public TankNotify TankNotify_NO_42 { get; private set; } = new TankNotify(42);
        public TankNotify TankNotify_NO_43 { get; private set; } = new TankNotify(43);
        public TankNotify TankNotify_NO_44 { get; private set; } = new TankNotify(44);
        public TankNotify TankNotify_NO_45 { get; private set; } = new TankNotify(45);
        public TankNotify TankNotify_NO_46 { get; private set; } = new TankNotify(46);
        public TankNotify TankNotify_NO_47 { get; private set; } = new TankNotify(47);
        public TankNotify TankNotify_NO_48 { get; private set; } = new TankNotify(48);
        public TankNotify TankNotify_NO_49 { get; private set; } = new TankNotify(49);
        public TankNotify TankNotify_NO_50 { get; private set; } = new TankNotify(50);
        public TankNotify TankNotify_NO_51 { get; private set; } = new TankNotify(51);
        public TankNotify TankNotify_NO_52 { get; private set; } = new TankNotify(52);
        public TankNotify TankNotify_NO_53 { get; private set; } = new TankNotify(53);
        public TankNotify TankNotify_NO_54 { get; private set; } = new TankNotify(54);
        public TankNotify TankNotify_NO_55 { get; private set; } = new TankNotify(55);
        public TankNotify TankNotify_NO_56 { get; private set; } = new TankNotify(56);
        public TankNotify TankNotify_NO_57 { get; private set; } = new TankNotify(57);
        public TankNotify TankNotify_NO_58 { get; private set; } = new TankNotify(58);
        public TankNotify TankNotify_NO_59 { get; private set; } = new TankNotify(59);
        public TankNotify TankNotify_NO_60 { get; private set; } = new TankNotify(60);
    }
}
