/*
 * Holds the live state of one weighing work order for a WPF screen: order and formula identity,
 * batch counters, the current channel and material, dosing parameters, scale readings and ten
 * hopper weights. Most properties have change-checked setters that raise PropertyChanged under
 * their own name, so bindings refresh only when a value really changes. The three appearance
 * properties and the plain auto-properties raise nothing. Dispose frees nothing: it resets a
 * subset of the order fields through their setters, which fires change events, and leaves the
 * object usable.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace MODBUS.MicroScale.Business.CustomModel
{
    /// <summary>
    /// 称量界面实时数据
    /// </summary>
    public class SWSWorkOrderModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// String fields start as empty rather than null, so a bound text shows blank and a first
        /// assignment of "" raises no event.
        /// </summary>
        private string _WorkOrderNo = "";

        private string _FormulaNo = "";

        private int _MachineID = 0;

        private int _Batch = 0;

        private int _StartBatch = 0;

        private int _CurrentBatch = 0;

        private int _OrderState = 0;

        private int _ChannelNoSort = 0;

        private string _ChannelNo = "";

        private string _MaterialNo = "";

        private string _MaterialName = "";

        /// <summary>
        /// Decimal fields start at 0. Decimal equality ignores trailing zeros, so writing 2.50 over
        /// 2.5 counts as no change, raises nothing and keeps the stored 2.5 with its old scale.
        /// </summary>
        private decimal _MaterialStock = 0;

        private decimal _SetValue = 0;

        private decimal _Tolerance = 0;

        private decimal _Speed2 = 0;

        private decimal _Speed3 = 0;

        private decimal _Inching = 0;

        private decimal _DropDiff = 0;

        private decimal _WeighingValue = 0;

        private decimal _RealScaleValue = 0;

        private bool _Metering = false;

        private bool _BucketLocking = false;

        /// <summary>
        /// Thickness takes left, top, right, bottom, so this default draws only a one-unit line
        /// along the top edge.
        /// </summary>
        private Thickness _BorderThickness = new Thickness(0, 1, 0, 0);

        /// <summary>
        /// Each instance gets its own white brushes. Because these setters raise no event, a brush
        /// swapped after binding is not picked up until the view reads the property again.
        /// </summary>
        private Brush _BorderColor = new SolidColorBrush(Colors.White);

        private Brush _ForegroundColor = new SolidColorBrush(Colors.White);


        /// <summary>
        /// Backing fields for the ten per-hopper weights exposed as NO_1 to NO_10, all starting at
        /// 0.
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
        /// Raises PropertyChanged synchronously on the caller's thread, so handlers run before the
        /// setter returns. The name each setter passes must match its property name exactly or
        /// bindings will not refresh. The null check skips the call when nothing is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Plain auto-property: changing SerialNo raises no event and Dispose leaves it as is.
        /// </summary>
        public int SerialNo { get; set; }
        public string WorkOrderNo
        {
            get
            {
                return _WorkOrderNo;
            }
            set
            {
                // Strings compare by value, so assigning null over "" counts as a change and
                // raises an event; the getter then returns null.
                if (_WorkOrderNo != value)
                {
                    _WorkOrderNo = value;
                    this.OnPropertyChanged("WorkOrderNo");
                }
            }
        }
        public string FormulaNo
        {
            get
            {
                return _FormulaNo;
            }
            set
            {
                if (_FormulaNo != value)
                {
                    _FormulaNo = value;
                    this.OnPropertyChanged("FormulaNo");
                }
            }
        }
        public int MachineID
        {
            get
            {
                return _MachineID;
            }
            set
            {
                if (_MachineID != value)
                {
                    _MachineID = value;
                    this.OnPropertyChanged("MachineID");
                }
            }
        }
        /// <summary>
        /// Batch, StartBatch and CurrentBatch are stored independently. Nothing here keeps
        /// CurrentBatch within Batch or at or above StartBatch, so callers must keep any such order
        /// themselves.
        /// </summary>
        public int Batch
        {
            get
            {
                return _Batch;
            }
            set
            {
                if (_Batch != value)
                {
                    _Batch = value;
                    this.OnPropertyChanged("Batch");
                }
            }
        }
        public int StartBatch
        {
            get
            {
                return _StartBatch;
            }
            set
            {
                if (_StartBatch != value)
                {
                    _StartBatch = value;
                    this.OnPropertyChanged("StartBatch");
                }
            }
        }
        public int CurrentBatch
        {
            get
            {
                return _CurrentBatch;
            }
            set
            {
                if (_CurrentBatch != value)
                {
                    _CurrentBatch = value;
                    this.OnPropertyChanged("CurrentBatch");
                }
            }
        }
        /// <summary>
        /// OrderState is a bare int whose values are given meaning only by the code that sets it.
        /// </summary>
        public int OrderState
        {
            get
            {
                return _OrderState;
            }
            set
            {
                if (_OrderState != value)
                {
                    _OrderState = value;
                    this.OnPropertyChanged("OrderState");
                }
            }
        }
        /// <summary>
        /// ChannelNoSort and ChannelNo are separate values; neither is derived from the other here.
        /// </summary>
        public int ChannelNoSort
        {
            get
            {
                return _ChannelNoSort;
            }
            set
            {
                if (_ChannelNoSort != value)
                {
                    _ChannelNoSort = value;
                    this.OnPropertyChanged("ChannelNoSort");
                }
            }
        }
        public string ChannelNo
        {
            get
            {
                return _ChannelNo;
            }
            set
            {
                if (_ChannelNo != value)
                {
                    _ChannelNo = value;
                    this.OnPropertyChanged("ChannelNo");
                }
            }
        }
        public string MaterialNo
        {
            get
            {
                return _MaterialNo;
            }
            set
            {
                if (_MaterialNo != value)
                {
                    _MaterialNo = value;
                    this.OnPropertyChanged("MaterialNo");
                }
            }
        }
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
                    this.OnPropertyChanged("MaterialName");
                }
            }
        }
        /// <summary>
        /// MaterialStock is stored as given; nothing here subtracts weighed amounts from it.
        /// </summary>
        public decimal MaterialStock
        {
            get
            {
                return _MaterialStock;
            }
            set
            {
                if (_MaterialStock != value)
                {
                    _MaterialStock = value;
                    this.OnPropertyChanged("MaterialStock");
                }
            }
        }
        /// <summary>
        /// SetValue, Tolerance, Speed2, Speed3, Inching and DropDiff are stored as given, with no
        /// range or sign check. For example, a negative tolerance is accepted and raises an event
        /// like any other change.
        /// </summary>
        public decimal SetValue
        {
            get
            {
                return _SetValue;
            }
            set
            {
                if (_SetValue != value)
                {
                    _SetValue = value;
                    this.OnPropertyChanged("SetValue");
                }
            }
        }
        public decimal Tolerance
        {
            get
            {
                return _Tolerance;
            }
            set
            {
                if (_Tolerance != value)
                {
                    _Tolerance = value;
                    this.OnPropertyChanged("Tolerance");
                }
            }
        }
        public decimal Speed2
        {
            get
            {
                return _Speed2;
            }
            set
            {
                if (_Speed2 != value)
                {
                    _Speed2 = value;
                    this.OnPropertyChanged("Speed2");
                }
            }
        }
        public decimal Speed3
        {
            get
            {
                return _Speed3;
            }
            set
            {
                if (_Speed3 != value)
                {
                    _Speed3 = value;
                    this.OnPropertyChanged("Speed3");
                }
            }
        }
        public decimal Inching
        {
            get
            {
                return _Inching;
            }
            set
            {
                if (_Inching != value)
                {
                    _Inching = value;
                    this.OnPropertyChanged("Inching");
                }
            }
        }
        public decimal DropDiff
        {
            get
            {
                return _DropDiff;
            }
            set
            {
                if (_DropDiff != value)
                {
                    _DropDiff = value;
                    this.OnPropertyChanged("DropDiff");
                }
            }
        }
        /// <summary>
        /// WeighingValue and RealScaleValue are two separate readings; nothing here computes one
        /// from the other.
        /// </summary>
        public decimal WeighingValue
        {
            get
            {
                return _WeighingValue;
            }
            set
            {
                if (_WeighingValue != value)
                {
                    _WeighingValue = value;
                    this.OnPropertyChanged("WeighingValue");
                }
            }
        }
        public decimal RealScaleValue
        {
            get
            {
                return _RealScaleValue;
            }
            set
            {
                if (_RealScaleValue != value)
                {
                    _RealScaleValue = value;
                    this.OnPropertyChanged("RealScaleValue");
                }
            }
        }

        /// <summary>
        /// Metering follows the same change-only rule as the other properties, so setting true
        /// twice raises one event.
        /// </summary>
        public bool Metering
        {
            get
            {
                return _Metering;
            }
            set
            {
                if (_Metering != value)
                {
                    _Metering = value;
                    this.OnPropertyChanged("Metering");
                }
            }
        }

        /// <summary>
        /// BucketLocking is a single flag for the whole order, and Dispose does not clear it.
        /// </summary>
        public bool BucketLocking
        {
            get
            {
                return _BucketLocking;
            }
            set
            {
                if (_BucketLocking != value)
                {
                    _BucketLocking = value;
                    this.OnPropertyChanged("BucketLocking");
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, the three appearance setters store the value without
        /// raising PropertyChanged.
        /// </summary>
        public Thickness BorderThickness
        {
            get
            {
                return _BorderThickness;
            }
            set
            {
                _BorderThickness = value;
            }
        }
        public Brush BorderColor
        {
            get
            {
                return _BorderColor;
            }
            set
            {
                _BorderColor = value;
            }
        }
        public Brush ForegroundColor
        {
            get
            {
                return _ForegroundColor;
            }
            set
            {
                _ForegroundColor = value;
            }
        }
        #region  临时变量
        /// <summary>
        /// These three flags are auto-properties outside the notification scheme. Of them, only
        /// UpdateFormula is reset by Dispose.
        /// </summary>
        public bool workOrderEnd { get; set; }
        public bool isComplete { get; set; }
        public bool UpdateFormula { get; set; }

        #endregion

        #region  1-10号料斗秤重值
        /// <summary>
        /// Same change-only notification as the other properties. Dispose leaves all ten hopper
        /// weights untouched.
        /// </summary>
        public decimal NO_1
        {
            get
            {
                return _NO_1;
            }
            set
            {
                if (_NO_1 != value)
                {
                    _NO_1 = value;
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
        /// <summary>
        /// NO_10 is the last hopper weight. Another hopper would need its own field, property and
        /// matching event name following this pattern.
        /// </summary>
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
                    _NO_10 = value;
                    this.OnPropertyChanged("NO_10");
                }
            }
        }

        #endregion  
        /// <summary>
        /// Resets through the public setters rather than the fields, so each value that actually
        /// changes raises PropertyChanged and bound views clear at once. For example, with Batch 3,
        /// SetValue 12.5 and everything else at default, Dispose raises only "Batch" and
        /// "SetValue".
        /// </summary>
        public void Dispose()
        {
            Batch = 0;
            CurrentBatch = 0;
            MachineID = 0;
            // Strings go back to "" rather than null, matching their initial values.
            MaterialNo = "";
            MaterialName = "";
            OrderState = 0;
            FormulaNo = "";
            SetValue = 0;
            WorkOrderNo = "";
            Metering = false;
            Speed2 = 0;
            Speed3 = 0;
            Inching = 0;
            DropDiff = 0;
            Tolerance = 0;
            // Values not reset here keep their current values: StartBatch, ChannelNo,
            // ChannelNoSort, MaterialStock, WeighingValue, RealScaleValue, BucketLocking, NO_1 to
            // NO_10, SerialNo, workOrderEnd, isComplete and the appearance properties.
            UpdateFormula = false;
        }
    
    }
}
