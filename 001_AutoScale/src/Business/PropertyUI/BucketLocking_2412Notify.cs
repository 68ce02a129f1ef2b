using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 2412料仓锁定状态: the lock flag of each of the 24 hoppers of the 2412 micro-scale station, set by
    /// ucBarcodeScan_2412MS from the door bits it polls (true while a hopper's door is shut).
    /// </summary>
    public class BucketLocking_2412Notify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// There are 25 slots so that a hopper number indexes its slot directly; slot 0 is never
        /// used. A number above 24 throws IndexOutOfRangeException.
        /// </summary>
        private readonly bool[] _BucketLocking = new bool[25];

        private bool Get(int no) { return _BucketLocking[no]; }

        private void Set(int no, bool value)
        {
            _BucketLocking[no] = value;
            // The name is built from the number, for example 7 gives "BucketLocking_NO7". It must
            // match the property name for bindings to update. It is raised on every set, even when
            // the value is unchanged.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("BucketLocking_NO" + no));
        }

        /// <summary>
        /// Each property passes its own suffix number; a mismatch would store one hopper's flag
        /// under another hopper's notification.
        /// </summary>
        public bool BucketLocking_NO1 { get { return Get(1); } set { Set(1, value); } }
        public bool BucketLocking_NO2 { get { return Get(2); } set { Set(2, value); } }
        public bool BucketLocking_NO3 { get { return Get(3); } set { Set(3, value); } }
        public bool BucketLocking_NO4 { get { return Get(4); } set { Set(4, value); } }
        public bool BucketLocking_NO5 { get { return Get(5); } set { Set(5, value); } }
        public bool BucketLocking_NO6 { get { return Get(6); } set { Set(6, value); } }
        public bool BucketLocking_NO7 { get { return Get(7); } set { Set(7, value); } }
        public bool BucketLocking_NO8 { get { return Get(8); } set { Set(8, value); } }
        public bool BucketLocking_NO9 { get { return Get(9); } set { Set(9, value); } }
        public bool BucketLocking_NO10 { get { return Get(10); } set { Set(10, value); } }
        public bool BucketLocking_NO11 { get { return Get(11); } set { Set(11, value); } }
        public bool BucketLocking_NO12 { get { return Get(12); } set { Set(12, value); } }
        public bool BucketLocking_NO13 { get { return Get(13); } set { Set(13, value); } }
        public bool BucketLocking_NO14 { get { return Get(14); } set { Set(14, value); } }
        public bool BucketLocking_NO15 { get { return Get(15); } set { Set(15, value); } }
        public bool BucketLocking_NO16 { get { return Get(16); } set { Set(16, value); } }
        public bool BucketLocking_NO17 { get { return Get(17); } set { Set(17, value); } }
        public bool BucketLocking_NO18 { get { return Get(18); } set { Set(18, value); } }
        public bool BucketLocking_NO19 { get { return Get(19); } set { Set(19, value); } }
        public bool BucketLocking_NO20 { get { return Get(20); } set { Set(20, value); } }
        public bool BucketLocking_NO21 { get { return Get(21); } set { Set(21, value); } }
        public bool BucketLocking_NO22 { get { return Get(22); } set { Set(22, value); } }
        public bool BucketLocking_NO23 { get { return Get(23); } set { Set(23, value); } }
        public bool BucketLocking_NO24 { get { return Get(24); } set { Set(24, value); } }
    }
}
