using System;
using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 物料工位: one material station value (MStationNotify_NO_xx.StationValue).
    /// </summary>
    public class MStationNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// Every setter in this file raises PropertyChanged even when the new value equals the old
        /// one, so rewriting the same value on each poll still sends an event to every subscriber.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The constructor writes the backing field directly, so building a station raises no
        /// event.
        /// </summary>
        public MStationNotify(int stationNo)
        {
            _StationNo = stationNo;
        }

        private int _StationNo;
        /// <summary>
        /// 工位号
        /// </summary>
        public int StationNo
        {
            get { return _StationNo; }
            set { _StationNo = value; OnPropertyChanged("StationNo"); }
        }

        /// <summary>
        /// This starts as "" rather than null, so a bound text shows blank and callers can compare
        /// or concatenate it without a null check.
        /// </summary>
        private string _StationValue = "";
        /// <summary>
        /// 工位值
        /// </summary>
        public string StationValue
        {
            get { return _StationValue; }
            set { _StationValue = value; OnPropertyChanged("StationValue"); }
        }
    }
    /// <summary>
    /// 物料工位机构: direction, speed and position of the station carousel.
    /// </summary>
    public class MStationMachineNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Positive and Reverse are two separate flags, as are the three speed flags below; this
        /// class does not keep them exclusive, so whoever writes them decides which combinations
        /// appear.
        /// </summary>
        private bool _Positive;
        /// <summary>
        /// 正转
        /// </summary>
        public bool Positive
        {
            get { return _Positive; }
            set { _Positive = value; OnPropertyChanged("Positive"); }
        }

        private bool _Reverse;
        /// <summary>
        /// 反转
        /// </summary>
        public bool Reverse
        {
            get { return _Reverse; }
            set { _Reverse = value; OnPropertyChanged("Reverse"); }
        }

        private bool _HighSpeed;
        /// <summary>
        /// 高速
        /// </summary>
        public bool HighSpeed
        {
            get { return _HighSpeed; }
            set { _HighSpeed = value; OnPropertyChanged("HighSpeed"); }
        }

        private bool _MiddleSpeed;
        /// <summary>
        /// 中速
        /// </summary>
        public bool MiddleSpeed
        {
            get { return _MiddleSpeed; }
            set { _MiddleSpeed = value; OnPropertyChanged("MiddleSpeed"); }
        }

        private bool _LowSpeed;
        /// <summary>
        /// 低速
        /// </summary>
        public bool LowSpeed
        {
            get { return _LowSpeed; }
            set { _LowSpeed = value; OnPropertyChanged("LowSpeed"); }
        }

        private bool _NoOperation;
        /// <summary>
        /// 可补料(无操作)
        /// </summary>
        public bool NoOperation
        {
            get { return _NoOperation; }
            set { _NoOperation = value; OnPropertyChanged("NoOperation"); }
        }

        /// <summary>
        /// RealStation is a decimal and CurStationNo an int, each set on its own; nothing here
        /// keeps the two in step.
        /// </summary>
        private decimal _RealStation;
        /// <summary>
        /// 实际工位
        /// </summary>
        public decimal RealStation
        {
            get { return _RealStation; }
            set { _RealStation = value; OnPropertyChanged("RealStation"); }
        }

        private int _CurStationNo;
        /// <summary>
        /// 当前工位号
        /// </summary>
        public int CurStationNo
        {
            get { return _CurStationNo; }
            set { _CurStationNo = value; OnPropertyChanged("CurStationNo"); }
        }
    }

    /// <summary>
    /// 物料工位集合: stations 1 to 30 (Mtd.MachineType / 2 in use) and the carousel state.
    /// </summary>
    public class MStationsNotify
    {
        /// <summary>
        /// The two-digit number in each name matches its constructor argument, and bindings use
        /// these exact names (MStationNotify_NO_07 is station 7), so renaming one or dropping the
        /// leading zero breaks the binding without a compile error.
        /// </summary>
        public MStationNotify MStationNotify_NO_01 { get; private set; } = new MStationNotify(1);
        /// <summary>
        /// The private setters, never used in this class, mean each instance lives as long as the
        /// collection, so handlers attached to it stay attached.
        /// </summary>
        public MStationNotify MStationNotify_NO_02 { get; private set; } = new MStationNotify(2);
        public MStationNotify MStationNotify_NO_03 { get; private set; } = new MStationNotify(3);
        public MStationNotify MStationNotify_NO_04 { get; private set; } = new MStationNotify(4);
        public MStationNotify MStationNotify_NO_05 { get; private set; } = new MStationNotify(5);
        public MStationNotify MStationNotify_NO_06 { get; private set; } = new MStationNotify(6);
        public MStationNotify MStationNotify_NO_07 { get; private set; } = new MStationNotify(7);
        public MStationNotify MStationNotify_NO_08 { get; private set; } = new MStationNotify(8);
        public MStationNotify MStationNotify_NO_09 { get; private set; } = new MStationNotify(9);
        public MStationNotify MStationNotify_NO_10 { get; private set; } = new MStationNotify(10);
        public MStationNotify MStationNotify_NO_11 { get; private set; } = new MStationNotify(11);
        public MStationNotify MStationNotify_NO_12 { get; private set; } = new MStationNotify(12);
        public MStationNotify MStationNotify_NO_13 { get; private set; } = new MStationNotify(13);
        public MStationNotify MStationNotify_NO_14 { get; private set; } = new MStationNotify(14);
        public MStationNotify MStationNotify_NO_15 { get; private set; } = new MStationNotify(15);
        public MStationNotify MStationNotify_NO_16 { get; private set; } = new MStationNotify(16);
        public MStationNotify MStationNotify_NO_17 { get; private set; } = new MStationNotify(17);
        public MStationNotify MStationNotify_NO_18 { get; private set; } = new MStationNotify(18);
        public MStationNotify MStationNotify_NO_19 { get; private set; } = new MStationNotify(19);
        public MStationNotify MStationNotify_NO_20 { get; private set; } = new MStationNotify(20);
        public MStationNotify MStationNotify_NO_21 { get; private set; } = new MStationNotify(21);
        public MStationNotify MStationNotify_NO_22 { get; private set; } = new MStationNotify(22);
        public MStationNotify MStationNotify_NO_23 { get; private set; } = new MStationNotify(23);
        public MStationNotify MStationNotify_NO_24 { get; private set; } = new MStationNotify(24);
        public MStationNotify MStationNotify_NO_25 { get; private set; } = new MStationNotify(25);
        public MStationNotify MStationNotify_NO_26 { get; private set; } = new MStationNotify(26);
        public MStationNotify MStationNotify_NO_27 { get; private set; } = new MStationNotify(27);
        public MStationNotify MStationNotify_NO_28 { get; private set; } = new MStationNotify(28);
        public MStationNotify MStationNotify_NO_29 { get; private set; } = new MStationNotify(29);
        public MStationNotify MStationNotify_NO_30 { get; private set; } = new MStationNotify(30);

        /// <summary>
        /// This is created once with the collection, like the stations, so its subscribers are
        /// never left on a replaced object.
        /// </summary>
        public MStationMachineNotify mStationMachineNotify { get; private set; } = new MStationMachineNotify();
    }
}
