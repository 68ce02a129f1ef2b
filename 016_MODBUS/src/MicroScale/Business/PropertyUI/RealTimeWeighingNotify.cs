/*
 * Holds live weights for hoppers 1 to 10 and a remembered lock flag for hoppers 1 to 8, for WPF
 * binding. Each setter stores the value and raises PropertyChanged under its own name only when
 * the value differs. A caller can therefore write every reading on each cycle, and bindings
 * refresh only for the values that moved. Values are stored as given, with no range checks, and
 * nothing here ties a weight to its lock flag.
 */
using System.ComponentModel;

namespace MODBUS.MicroScale.Business.PropertyUI
{
    public class RealTimeWeighingNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// Weight backing fields, all starting at 0. Decimal equality ignores trailing zeros, so
        /// writing 3.50 after 3.5 raises nothing and the stored value keeps its old form.
        /// </summary>
        private decimal _NO_1 = 0;
        private decimal _NO_2 = 0;
        private decimal _NO_3 = 0;
        private decimal _NO_4 = 0;
        private decimal _NO_5 = 0;
        private decimal _NO_6 = 0;
        private decimal _NO_7 = 0;
        private decimal _NO_8 = 0;
        private decimal _NO_9 = 0;
        private decimal _NO_10 = 0;

        /// <summary>
        /// Lock flags exist only for hoppers 1 to 8. Hoppers 9 and 10 have a weight but no lock
        /// flag in this class.
        /// </summary>
        private bool _BucketLocking_NO1 = false;
        private bool _BucketLocking_NO2 = false;
        private bool _BucketLocking_NO3 = false;
        private bool _BucketLocking_NO4 = false;
        private bool _BucketLocking_NO5 = false;
        private bool _BucketLocking_NO6 = false;
        private bool _BucketLocking_NO7 = false;
        private bool _BucketLocking_NO8 = false;
        /// <summary>
        /// The constructor does nothing; all state comes from the field initializers.
        /// </summary>
        public RealTimeWeighingNotify()
        {
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Runs handlers synchronously on whatever thread called the setter, before the setter
        /// returns. If that thread is not the UI thread, a handler that touches controls directly
        /// must marshal itself. The null check skips the call when nothing is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #region  1-10号料斗秤重值
        public decimal NO_1
        {
            get
            {
                return _NO_1;
            }
            set
            {
                // Every setter in this class follows this pattern: compare, store, then notify.
                // The string passed must equal the property name for a binding to match it.
                if (_NO_1 != value)
                {
                    // The value is stored before the event fires, so a handler that reads NO_1
                    // sees the new weight.
                    _NO_1 = value;
                    // Example: with NO_1 at 0, setting 12.3 raises "NO_1"; setting 12.3 again
                    // raises nothing.
                    this.OnPropertyChanged("NO_1");
                }
            }
        }
        public decimal NO_2
        {
            get
            {
                return _NO_2;
            }
            set
            {
                if (_NO_2 != value)
                {
                    _NO_2 = value;
                    this.OnPropertyChanged("NO_2");
                }
            }
        }
        public decimal NO_3
        {
            get
            {
                return _NO_3;
            }
            set
            {
                if (_NO_3 != value)
                {
                    _NO_3 = value;
                    this.OnPropertyChanged("NO_3");
                }
            }
        }
        public decimal NO_4
        {
            get
            {
                return _NO_4;
            }
            set
            {
                if (_NO_4 != value)
                {
                    _NO_4 = value;
                    this.OnPropertyChanged("NO_4");
                }
            }
        }
        public decimal NO_5
        {
            get
            {
                return _NO_5;
            }
            set
            {
                if (_NO_5 != value)
                {
                    _NO_5 = value;
                    this.OnPropertyChanged("NO_5");
                }
            }
        }
        public decimal NO_6
        {
            get
            {
                return _NO_6;
            }
            set
            {
                if (_NO_6 != value)
                {
                    _NO_6 = value;
                    this.OnPropertyChanged("NO_6");
                }
            }
        }
        public decimal NO_7
        {
            get
            {
                return _NO_7;
            }
            set
            {
                if (_NO_7 != value)
                {
                    _NO_7 = value;
                    this.OnPropertyChanged("NO_7");
                }
            }
        }
        public decimal NO_8
        {
            get
            {
                return _NO_8;
            }
            set
            {
                if (_NO_8 != value)
                {
                    _NO_8 = value;
                    this.OnPropertyChanged("NO_8");
                }
            }
        }
        public decimal NO_9
        {
            get
            {
                return _NO_9;
            }
            set
            {
                if (_NO_9 != value)
                {
                    _NO_9 = value;
                    this.OnPropertyChanged("NO_9");
                }
            }
        }
        public decimal NO_10
        {
            get
            {
                return _NO_10;
            }
            set
            {
                if (_NO_10 != value)
                {
                    // Same pattern for the last weight; a further hopper would need its own field,
                    // property and event name.
                    _NO_10 = value;
                    this.OnPropertyChanged("NO_10");
                }
            }
        }

        #endregion

        #region  1-8号料斗称重值状态（记忆）
        /// <summary>
        /// Lock flags use the same change-only rule. Setting true on a flag that is already true
        /// raises no event, so listeners see only transitions.
        /// </summary>
        public bool BucketLocking_NO1
        {
            get
            {
                return _BucketLocking_NO1;
            }
            set
            {
                if (_BucketLocking_NO1 != value)
                {
                    _BucketLocking_NO1 = value;
                    this.OnPropertyChanged("BucketLocking_NO1");
                }
            }
        }
        public bool BucketLocking_NO2
        {
            get
            {
                return _BucketLocking_NO2;
            }
            set
            {
                if (_BucketLocking_NO2 != value)
                {
                    _BucketLocking_NO2 = value;
                    this.OnPropertyChanged("BucketLocking_NO2");
                }
            }
        }
        public bool BucketLocking_NO3
        {
            get
            {
                return _BucketLocking_NO3;
            }
            set
            {
                if (_BucketLocking_NO3 != value)
                {
                    _BucketLocking_NO3 = value;
                    this.OnPropertyChanged("BucketLocking_NO3");
                }
            }
        }
        public bool BucketLocking_NO4
        {
            get
            {
                return _BucketLocking_NO4;
            }
            set
            {
                if (_BucketLocking_NO4 != value)
                {
                    _BucketLocking_NO4 = value;
                    this.OnPropertyChanged("BucketLocking_NO4");
                }
            }
        }
        public bool BucketLocking_NO5
        {
            get
            {
                return _BucketLocking_NO5;
            }
            set
            {
                if (_BucketLocking_NO5 != value)
                {
                    _BucketLocking_NO5 = value;
                    this.OnPropertyChanged("BucketLocking_NO5");
                }
            }
        }
        public bool BucketLocking_NO6
        {
            get
            {
                return _BucketLocking_NO6;
            }
            set
            {
                if (_BucketLocking_NO6 != value)
                {
                    _BucketLocking_NO6 = value;
                    this.OnPropertyChanged("BucketLocking_NO6");
                }
            }
        }
        public bool BucketLocking_NO7
        {
            get
            {
                return _BucketLocking_NO7;
            }
            set
            {
                if (_BucketLocking_NO7 != value)
                {
                    _BucketLocking_NO7 = value;
                    this.OnPropertyChanged("BucketLocking_NO7");
                }
            }
        }
        public bool BucketLocking_NO8
        {
            get
            {
                return _BucketLocking_NO8;
            }
            set
            {
                // BucketLocking_NO8 is the last flag. A ninth flag would need its own field,
                // property and event name following this pattern.
                if (_BucketLocking_NO8 != value)
                {
                    _BucketLocking_NO8 = value;
                    this.OnPropertyChanged("BucketLocking_NO8");
                }
            }
        }

        #endregion
    }
}
