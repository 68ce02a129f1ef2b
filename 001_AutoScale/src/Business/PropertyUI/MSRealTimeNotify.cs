/*
 * Holds a set of flags and text values as one change-notifying object: thirty wall-light flags,
 * ten flags each for entry covers, discharge covers and short circuits, ten position strings with
 * ten matching weight strings, four single strings and one ArrayList. Every setter takes the same
 * path: compare the incoming value with its backing field, store it only when it differs, then
 * call OnPropertyChanged with the property's own name so PropertyChanged reaches any subscribers
 * such as data bindings. Writing an unchanged value raises nothing, so only real changes reach
 * listeners. Flags start false, strings start empty, and the list starts null. MSRealTime keeps
 * one shared instance of this class in a static field.
 */
using System.Collections;
using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 详细参数页面（实时称重页面）控件绑定值
    /// </summary>
    public class MSRealTimeNotify : INotifyPropertyChanged
    {

        #region INotifyPropertyChanged添加
        /// <summary>
        /// Subscribers attach here; the event stays null while no handler is attached, which is why
        /// OnPropertyChanged tests it before invoking.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter below calls this one method; the string passed in must spell the property
        /// name exactly, because listeners match on PropertyChangedEventArgs.PropertyName and a
        /// misspelled name leaves them showing the old value with no error.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {

            // Invoking a null delegate would throw NullReferenceException, so a setter called
            // before any subscriber is attached just stores the value and returns.
            if (this.PropertyChanged != null)
            {
                // Handlers run synchronously on the thread that called the setter, before the
                // setter returns, and the sender passed to them is this instance.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }
        #endregion

        #region 字段定义
        /// <summary>
        /// 料仓墙灯1
        /// </summary>
        private bool _BucketWallLight_NO1 = false;
        /// <summary>
        /// 料仓墙灯2
        /// </summary>
        private bool _BucketWallLight_NO2 = false;
        /// <summary>
        /// 料仓墙灯3
        /// </summary>
        private bool _BucketWallLight_NO3 = false;
        /// <summary>
        /// 料仓墙灯4
        /// </summary>
        private bool _BucketWallLight_NO4 = false;
        /// <summary>
        /// 料仓墙灯5
        /// </summary>
        private bool _BucketWallLight_NO5 = false;
        /// <summary>
        /// 料仓墙灯6
        /// </summary>
        private bool _BucketWallLight_NO6 = false;
        /// <summary>
        /// 料仓墙灯7
        /// </summary>
        private bool _BucketWallLight_NO7 = false;
        /// <summary>
        /// 料仓墙灯8
        /// </summary>
        private bool _BucketWallLight_NO8 = false;
        /// <summary>
        /// 料仓墙灯9
        /// </summary>
        private bool _BucketWallLight_NO9 = false;
        /// <summary>
        /// 料仓墙灯10
        /// </summary>
        private bool _BucketWallLight_NO10 = false;
        /// <summary>
        /// 料仓墙灯11
        /// </summary>
        private bool _BucketWallLight_NO11 = false;
        /// <summary>
        /// 料仓墙灯12
        /// </summary>
        private bool _BucketWallLight_NO12 = false;
        /// <summary>
        /// 料仓墙灯13
        /// </summary>
        private bool _BucketWallLight_NO13 = false;
        /// <summary>
        /// 料仓墙灯14
        /// </summary>
        private bool _BucketWallLight_NO14 = false;
        /// <summary>
        /// 料仓墙灯15
        /// </summary>
        private bool _BucketWallLight_NO15 = false;
        /// <summary>
        /// 料仓墙灯16
        /// </summary>
        private bool _BucketWallLight_NO16 = false;
        /// <summary>
        /// 料仓墙灯17
        /// </summary>
        private bool _BucketWallLight_NO17 = false;
        /// <summary>
        /// 料仓墙灯18
        /// </summary>
        private bool _BucketWallLight_NO18 = false;
        /// <summary>
        /// 料仓墙灯19
        /// </summary>
        private bool _BucketWallLight_NO19 = false;
        /// <summary>
        /// 料仓墙灯20
        /// </summary>
        private bool _BucketWallLight_NO20 = false;
        /// <summary>
        /// 料仓墙灯21
        /// </summary>
        private bool _BucketWallLight_NO21 = false;
        /// <summary>
        /// 料仓墙灯22
        /// </summary>
        private bool _BucketWallLight_NO22 = false;
        /// <summary>
        /// 料仓墙灯23
        /// </summary>
        private bool _BucketWallLight_NO23 = false;
        /// <summary>
        /// 料仓墙灯24
        /// </summary>
        private bool _BucketWallLight_NO24 = false;
        /// <summary>
        /// 料仓墙灯25
        /// </summary>
        private bool _BucketWallLight_NO25 = false;
        /// <summary>
        /// 料仓墙灯26
        /// </summary>
        private bool _BucketWallLight_NO26 = false;
        /// <summary>
        /// 料仓墙灯27
        /// </summary>
        private bool _BucketWallLight_NO27 = false;
        /// <summary>
        /// 料仓墙灯28
        /// </summary>
        private bool _BucketWallLight_NO28 = false;
        /// <summary>
        /// 料仓墙灯29
        /// </summary>
        private bool _BucketWallLight_NO29 = false;
        /// <summary>
        /// 料仓墙灯30
        /// </summary>
        private bool _BucketWallLight_NO30 = false;
        /// <summary>
        /// 进料口盖信号1
        /// </summary>
        private bool _EntryCoverInput1 = false;
        /// <summary>
        /// 进料口盖信号2
        /// </summary>
        private bool _EntryCoverInput2 = false;
        /// <summary>
        /// 进料口盖信号3
        /// </summary>
        private bool _EntryCoverInput3 = false;
        /// <summary>
        /// 进料口盖信号4
        /// </summary>
        private bool _EntryCoverInput4 = false;
        /// <summary>
        /// 进料口盖信号5
        /// </summary>
        private bool _EntryCoverInput5 = false;
        /// <summary>
        /// 进料口盖信号6
        /// </summary>
        private bool _EntryCoverInput6 = false;
        /// <summary>
        /// 进料口盖信号7
        /// </summary>
        private bool _EntryCoverInput7 = false;
        /// <summary>
        /// 进料口盖信号8
        /// </summary>
        private bool _EntryCoverInput8 = false;
        /// <summary>
        /// 进料口盖信号9
        /// </summary>
        private bool _EntryCoverInput9 = false;
        /// <summary>
        /// 进料口盖信号10
        /// </summary>
        private bool _EntryCoverInput10 = false;
        /// <summary>
        /// 出料口盖信号1
        /// </summary>
        private bool _DischargeCoverInput1 = false;
        /// <summary>
        /// 出料口盖信号2
        /// </summary>
        private bool _DischargeCoverInput2 = false;
        /// <summary>
        /// 出料口盖信号3
        /// </summary>
        private bool _DischargeCoverInput3 = false;
        /// <summary>
        /// 出料口盖信号4
        /// </summary>
        private bool _DischargeCoverInput4 = false;
        /// <summary>
        /// 出料口盖信号5
        /// </summary>
        private bool _DischargeCoverInput5 = false;
        /// <summary>
        /// 出料口盖信号6
        /// </summary>
        private bool _DischargeCoverInput6 = false;
        /// <summary>
        /// 出料口盖信号7
        /// </summary>
        private bool _DischargeCoverInput7 = false;
        /// <summary>
        /// 出料口盖信号8
        /// </summary>
        private bool _DischargeCoverInput8 = false;
        /// <summary>
        /// 出料口盖信号9
        /// </summary>
        private bool _DischargeCoverInput9 = false;
        /// <summary>
        /// 出料口盖信号10
        /// </summary>
        private bool _DischargeCoverInput10 = false;
        /// <summary>
        /// 短路1
        /// </summary>
        private bool _ShortCircuit1 = false;
        /// <summary>
        /// 短路2
        /// </summary>
        private bool _ShortCircuit2 = false;
        /// <summary>
        /// 短路3
        /// </summary>
        private bool _ShortCircuit3 = false;
        /// <summary>
        /// 短路4
        /// </summary>
        private bool _ShortCircuit4 = false;
        /// <summary>
        /// 短路5
        /// </summary>
        private bool _ShortCircuit5 = false;
        /// <summary>
        /// 短路6
        /// </summary>
        private bool _ShortCircuit6 = false;
        /// <summary>
        /// 短路7
        /// </summary>
        private bool _ShortCircuit7 = false;
        /// <summary>
        /// 短路8
        /// </summary>
        private bool _ShortCircuit8 = false;
        /// <summary>
        /// 短路9
        /// </summary>
        private bool _ShortCircuit9 = false;
        /// <summary>
        /// 短路10
        /// </summary>
        private bool _ShortCircuit10 = false;

        /// <summary>
        /// 料仓位置1
        /// </summary>
        private string _ConnectorBucket_NO1 = "";
        /// <summary>
        /// 料仓位置2
        /// </summary>
        private string _ConnectorBucket_NO2 = "";
        /// <summary>
        /// 料仓位置3
        /// </summary>
        private string _ConnectorBucket_NO3 = "";
        /// <summary>
        /// 料仓位置4
        /// </summary>
        private string _ConnectorBucket_NO4 = "";
        /// <summary>
        /// 料仓位置5
        /// </summary>
        private string _ConnectorBucket_NO5 = "";
        /// <summary>
        /// 料仓位置6
        /// </summary>
        private string _ConnectorBucket_NO6 = "";
        /// <summary>
        /// 料仓位置7
        /// </summary>
        private string _ConnectorBucket_NO7 = "";
        /// <summary>
        /// 料仓位置8
        /// </summary>
        private string _ConnectorBucket_NO8 = "";
        /// <summary>
        /// 料仓位置9
        /// </summary>
        private string _ConnectorBucket_NO9 = "";
        /// <summary>
        /// 料仓位置10
        /// </summary>
        private string _ConnectorBucket_NO10 = "";
        /// <summary>
        /// 料仓位置1重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO1 = "";
        /// <summary>
        /// 料仓位置2重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO2 = "";
        /// <summary>
        /// 料仓位置3重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO3 = "";
        /// <summary>
        /// 料仓位置4重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO4 = "";
        /// <summary>
        /// 料仓位置5重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO5 = "";
        /// <summary>
        /// 料仓位置6重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO6 = "";
        /// <summary>
        /// 料仓位置7重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO7 = "";
        /// <summary>
        /// 料仓位置8重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO8 = "";
        /// <summary>
        /// 料仓位置9重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO9 = "";
        /// <summary>
        /// 料仓位置10重量
        /// </summary>
        private string _ConnectorBucketMaterial_NO10 = "";
        /// <summary>
        /// 组合秤编号
        /// </summary>
        private string _ConnectorNo = "";
        /// <summary>
        /// 当前符合要求配方编号
        /// </summary>
        private string _ConnectorMaterialNo = "";
        /// <summary>
        /// 料仓编号
        /// </summary>
        private string _ConnectorBucketNo = "";
        /// <summary>
        /// 报警信息
        /// </summary>
        private string _ConnectorAlarm = "";
        /// <summary>
        /// 错误组合秤编号
        /// </summary>
        private ArrayList _ErrorConnectorNoList;

        #endregion

        #region 属性定义
        /// <summary>
        /// 料仓位置1墙灯
        /// </summary>
        public bool BucketWallLight_NO1
        {
            // Returns the backing field directly; a new instance reads false here until a setter
            // stores true.
            get
            {
                return this._BucketWallLight_NO1;
            }
            set
            {
                // Compare first so repeated writes stay quiet: from false, setting true raises one
                // event, setting true again raises none, and setting false raises a second.
                if (this._BucketWallLight_NO1 != value)
                {
                    this._BucketWallLight_NO1 = value;
                    // Raised after the field is updated, so a handler reading BucketWallLight_NO1
                    // during the event already sees the new value.
                    this.OnPropertyChanged("BucketWallLight_NO1");
                }
            }
        }
        /// <summary>
        ///料仓位置2墙灯
        /// </summary>
        public bool BucketWallLight_NO2
        {
            get
            {
                return this._BucketWallLight_NO2;
            }
            set
            {
                // bool equality means only an actual transition reaches OnPropertyChanged; the
                // same value written many times in a row stops at this comparison.
                if (this._BucketWallLight_NO2 != value)
                {
                    this._BucketWallLight_NO2 = value;
                    // The literal must match the property name character for character; listeners
                    // filter on it, so a typo here would leave them on the old value.
                    this.OnPropertyChanged("BucketWallLight_NO2");
                }
            }
        }
        /// <summary>
        /// 料仓位置3墙灯
        /// </summary>
        public bool BucketWallLight_NO3
        {
            get
            {
                return this._BucketWallLight_NO3;
            }
            set
            {
                // Each flag is independent: changing this one raises an event naming only
                // BucketWallLight_NO3, and listeners of the other lights get nothing.
                if (this._BucketWallLight_NO3 != value)
                {
                    // Storing before the notify call keeps handlers consistent; with the two lines
                    // swapped, a handler would read the previous flag.
                    this._BucketWallLight_NO3 = value;
                    this.OnPropertyChanged("BucketWallLight_NO3");
                }
            }
        }
        /// <summary>
        /// 料仓位置4墙灯
        /// </summary>
        public bool BucketWallLight_NO4
        {
            // No indexer exists over the thirty lights, so code choosing a light by number has to
            // reach this property by its numbered name.
            get
            {
                return this._BucketWallLight_NO4;
            }
            set
            {
                // A handler that writes the same value back during the event stops here, so it
                // cannot start an endless chain of notifications.
                if (this._BucketWallLight_NO4 != value)
                {
                    this._BucketWallLight_NO4 = value;
                    this.OnPropertyChanged("BucketWallLight_NO4");
                }
            }
        }
        /// <summary>
        /// 料仓位置5墙灯
        /// </summary>
        public bool BucketWallLight_NO5
        {
            get
            {
                return this._BucketWallLight_NO5;
            }
            set
            {
                // Works without subscribers too: the value is still stored, and OnPropertyChanged
                // skips the raise when the event is null.
                if (this._BucketWallLight_NO5 != value)
                {
                    this._BucketWallLight_NO5 = value;
                    // Example: field false, caller sets true; the test above passes, the field
                    // becomes true, and one event naming BucketWallLight_NO5 is raised.
                    this.OnPropertyChanged("BucketWallLight_NO5");
                }
            }
        }
        /// <summary>
        /// 料仓位置6墙灯
        /// </summary>
        public bool BucketWallLight_NO6
        {
            get
            {
                return this._BucketWallLight_NO6;
            }
            set
            {
                // Any bool is accepted with no extra check, so the stored flag is exactly what the
                // last differing write supplied.
                if (this._BucketWallLight_NO6 != value)
                {
                    this._BucketWallLight_NO6 = value;
                    // Handlers run before this setter returns, so a slow handler delays the caller
                    // that wrote BucketWallLight_NO6.
                    this.OnPropertyChanged("BucketWallLight_NO6");
                }
            }
        }
        /// <summary>
        /// 料仓位置7墙灯
        /// </summary>
        public bool BucketWallLight_NO7
        {
            get
            {
                return this._BucketWallLight_NO7;
            }
            set
            {
                // Skipping equal writes matters because each raised event makes bound targets read
                // the property again; unchanged state then causes no refresh.
                if (this._BucketWallLight_NO7 != value)
                {
                    this._BucketWallLight_NO7 = value;
                    // Renaming the property without editing this string would silently break
                    // notification for it, because the name is not checked at compile time.
                    this.OnPropertyChanged("BucketWallLight_NO7");
                }
            }
        }
        /// <summary>
        /// 料仓位置8墙灯
        /// </summary>
        public bool BucketWallLight_NO8
        {
            get
            {
                // The getter has no side effects, so a handler can read it without triggering
                // further events.
                return this._BucketWallLight_NO8;
            }
            set
            {
                // Example: starting from false, the writes true, true, false raise events only for
                // the first and third write.
                if (this._BucketWallLight_NO8 != value)
                {
                    this._BucketWallLight_NO8 = value;
                    this.OnPropertyChanged("BucketWallLight_NO8");
                }
            }
        }
        /// <summary>
        /// 料仓位置9墙灯
        /// </summary>
        public bool BucketWallLight_NO9
        {
            get
            {
                return this._BucketWallLight_NO9;
            }
            set
            {
                // Only a differing value gets past this test, so the number of events equals the
                // number of state flips, not the number of writes.
                if (this._BucketWallLight_NO9 != value)
                {
                    this._BucketWallLight_NO9 = value;
                    // Name string pairs with BucketWallLight_NO9; the event carries no value, so
                    // listeners fetch the new state through the getter.
                    this.OnPropertyChanged("BucketWallLight_NO9");
                }
            }
        }
        /// <summary>
        /// 料仓位置10墙灯
        /// </summary>
        public bool BucketWallLight_NO10
        {
            get
            {
                return this._BucketWallLight_NO10;
            }
            set
            {
                // A fresh object holds false, so writing false first raises nothing here.
                if (this._BucketWallLight_NO10 != value)
                {
                    this._BucketWallLight_NO10 = value;
                    // Notification follows the store so the value seen by listeners and the field
                    // never disagree during the event.
                    this.OnPropertyChanged("BucketWallLight_NO10");
                }
            }
        }
        /// <summary>
        /// 料仓位置11墙灯
        /// </summary>
        public bool BucketWallLight_NO11
        {
            get
            {
                return this._BucketWallLight_NO11;
            }
            set
            {
                // Flipping from true to false also notifies, so listeners see a light going off as
                // well as coming on.
                if (this._BucketWallLight_NO11 != value)
                {
                    this._BucketWallLight_NO11 = value;
                    // Event names BucketWallLight_NO11 alone; lights 1 to 10 and 12 to 30 keep
                    // their current state and raise nothing.
                    this.OnPropertyChanged("BucketWallLight_NO11");
                }
            }
        }
        /// <summary>
        /// 料仓位置12墙灯
        /// </summary>
        public bool BucketWallLight_NO12
        {
            get
            {
                return this._BucketWallLight_NO12;
            }
            // The setter stores the incoming value without converting it; bool has just two
            // states, so no range rule applies.
            set
            {
                if (this._BucketWallLight_NO12 != value)
                {
                    this._BucketWallLight_NO12 = value;
                    // If the event has no handlers yet, this call returns without effect while the
                    // stored value remains for a later reader.
                    this.OnPropertyChanged("BucketWallLight_NO12");
                }
            }
        }
        /// <summary>
        /// 料仓位置13墙灯
        /// </summary>
        public bool BucketWallLight_NO13
        {
            get
            {
                return this._BucketWallLight_NO13;
            }
            set
            {
                // Example: writes false, true, true, false, false on a fresh instance raise two
                // events, for the second and fourth writes.
                if (this._BucketWallLight_NO13 != value)
                {
                    this._BucketWallLight_NO13 = value;
                    // Called from inside the if, so no event is raised for a write that leaves the
                    // flag unchanged.
                    this.OnPropertyChanged("BucketWallLight_NO13");
                }
            }
        }
        /// <summary>
        /// 料仓位置14墙灯
        /// </summary>
        public bool BucketWallLight_NO14
        {
            get
            {
                return this._BucketWallLight_NO14;
            }
            set
            {
                // Each setter owns one field and no setter touches another property, so the order
                // of writes between lights does not change the result.
                if (this._BucketWallLight_NO14 != value)
                {
                    this._BucketWallLight_NO14 = value;
                    // This class always passes a specific name, never an empty one, so listeners
                    // get per-property updates rather than refresh-all signals.
                    this.OnPropertyChanged("BucketWallLight_NO14");
                }
            }
        }
        /// <summary>
        /// 料仓位置15墙灯
        /// </summary>
        public bool BucketWallLight_NO15
        {
            get
            {
                // Reading before any write returns false, the field initializer's value.
                return this._BucketWallLight_NO15;
            }
            set
            {
                // Prevents redundant events: ten identical true writes in a row after false raise
                // a single event.
                if (this._BucketWallLight_NO15 != value)
                {
                    this._BucketWallLight_NO15 = value;
                    this.OnPropertyChanged("BucketWallLight_NO15");
                }
            }
        }
        /// <summary>
        /// 料仓位置16墙灯
        /// </summary>
        public bool BucketWallLight_NO16
        {
            get
            {
                return this._BucketWallLight_NO16;
            }
            set
            {
                // Compares against the stored flag, so the decision depends only on this
                // property's own last value.
                if (this._BucketWallLight_NO16 != value)
                {
                    this._BucketWallLight_NO16 = value;
                    // Example: field true, caller sets false; the field becomes false and one
                    // event naming BucketWallLight_NO16 follows.
                    this.OnPropertyChanged("BucketWallLight_NO16");
                }
            }
        }
        /// <summary>
        /// 料仓位置17墙灯
        /// </summary>
        public bool BucketWallLight_NO17
        {
            get
            {
                return this._BucketWallLight_NO17;
            }
            set
            {
                // Writes that do not change the flag leave both the field and subscribers
                // untouched.
                if (this._BucketWallLight_NO17 != value)
                {
                    this._BucketWallLight_NO17 = value;
                    // String is paired with BucketWallLight_NO17; a setter copied from a neighbour
                    // without updating it would notify the wrong property.
                    this.OnPropertyChanged("BucketWallLight_NO17");
                }
            }
        }
        /// <summary>
        /// 料仓位置18墙灯
        /// </summary>
        public bool BucketWallLight_NO18
        {
            get
            {
                return this._BucketWallLight_NO18;
            }
            set
            {
                // Guard, then store, then notify, matching every other setter in the class.
                if (this._BucketWallLight_NO18 != value)
                {
                    this._BucketWallLight_NO18 = value;
                    // Raised once per flip of BucketWallLight_NO18.
                    this.OnPropertyChanged("BucketWallLight_NO18");
                }
            }
        }
        /// <summary>
        /// 料仓位置19墙灯
        /// </summary>
        public bool BucketWallLight_NO19
        {
            get
            {
                return this._BucketWallLight_NO19;
            }
            set
            {
                // Example: field false, caller sets false; the test fails, nothing is stored and
                // no event is raised.
                if (this._BucketWallLight_NO19 != value)
                {
                    this._BucketWallLight_NO19 = value;
                    // Handler exceptions propagate out of this call and out of the setter, after
                    // the new value has already been stored.
                    this.OnPropertyChanged("BucketWallLight_NO19");
                }
            }
        }
        /// <summary>
        /// 料仓位置20墙灯
        /// </summary>
        public bool BucketWallLight_NO20
        {
            get
            {
                return this._BucketWallLight_NO20;
            }
            // The setter is public, so any code holding the shared instance can change this flag;
            // each change notifies all current subscribers.
            set
            {
                if (this._BucketWallLight_NO20 != value)
                {
                    this._BucketWallLight_NO20 = value;
                    // Only subscribers attached at the moment of the call are invoked; one
                    // attached later must read the getter to catch up.
                    this.OnPropertyChanged("BucketWallLight_NO20");
                }
            }
        }
        /// <summary>
        /// 料仓位置21墙灯
        /// </summary>
        public bool BucketWallLight_NO21
        {
            get
            {
                return this._BucketWallLight_NO21;
            }
            set
            {
                // Equal-value writes are dropped here, keeping the event count tied to real
                // changes of BucketWallLight_NO21.
                if (this._BucketWallLight_NO21 != value)
                {
                    this._BucketWallLight_NO21 = value;
                    this.OnPropertyChanged("BucketWallLight_NO21");
                }
            }
        }
        /// <summary>
        /// 料仓位置22墙灯
        /// </summary>
        public bool BucketWallLight_NO22
        {
            get
            {
                return this._BucketWallLight_NO22;
            }
            set
            {
                if (this._BucketWallLight_NO22 != value)
                {
                    this._BucketWallLight_NO22 = value;
                    // Raised after the assignment above, so the event and the stored value agree
                    // for every handler.
                    this.OnPropertyChanged("BucketWallLight_NO22");
                }
            }
        }
        /// <summary>
        /// 料仓位置23墙灯
        /// </summary>
        public bool BucketWallLight_NO23
        {
            get
            {
                return this._BucketWallLight_NO23;
            }
            set
            {
                // Example: on, on, off, on after a fresh start raises three events, for the first,
                // third and fourth writes.
                if (this._BucketWallLight_NO23 != value)
                {
                    this._BucketWallLight_NO23 = value;
                    this.OnPropertyChanged("BucketWallLight_NO23");
                }
            }
        }
        /// <summary>
        /// 料仓位置24墙灯
        /// </summary>
        public bool BucketWallLight_NO24
        {
            get
            {
                return this._BucketWallLight_NO24;
            }
            set
            {
                // Nothing here depends on the other lights; BucketWallLight_NO24 can change while
                // NO23 and NO25 stay put.
                if (this._BucketWallLight_NO24 != value)
                {
                    this._BucketWallLight_NO24 = value;
                    this.OnPropertyChanged("BucketWallLight_NO24");
                }
            }
        } 
        /// <summary>
        /// 料仓位置25墙灯
        /// </summary>
        public bool BucketWallLight_NO25
        {
            get
            {
                return this._BucketWallLight_NO25;
            }
            set
            {
                // Same change test as lights 1 to 24; a write of the current value returns at
                // once.
                if (this._BucketWallLight_NO25 != value)
                {
                    this._BucketWallLight_NO25 = value;
                    // The name literal must stay in step with the property if it is ever renamed.
                    this.OnPropertyChanged("BucketWallLight_NO25");
                }
            }
        }
        /// <summary>
        /// 料仓位置26墙灯
        /// </summary>
        public bool BucketWallLight_NO26
        {
            get
            {
                return this._BucketWallLight_NO26;
            }
            set
            {
                if (this._BucketWallLight_NO26 != value)
                {
                    this._BucketWallLight_NO26 = value;
                    // Handlers may read other properties during this event; those hold whatever
                    // was last written to them, since nothing here updates them together.
                    this.OnPropertyChanged("BucketWallLight_NO26");
                }
            }
        }
        /// <summary>
        /// 料仓位置27墙灯
        /// </summary>
        public bool BucketWallLight_NO27
        {
            get
            {
                return this._BucketWallLight_NO27;
            }
            set
            {
                // Example: fresh instance, set true then false; two events naming
                // BucketWallLight_NO27 are raised and the field ends false.
                if (this._BucketWallLight_NO27 != value)
                {
                    this._BucketWallLight_NO27 = value;
                    this.OnPropertyChanged("BucketWallLight_NO27");
                }
            }
        }
        /// <summary>
        /// 料仓位置28墙灯
        /// </summary>
        public bool BucketWallLight_NO28
        {
            get
            {
                return this._BucketWallLight_NO28;
            }
            set
            {
                // No event without a real change, so bound controls are not asked to read an
                // unchanged flag again.
                if (this._BucketWallLight_NO28 != value)
                {
                    this._BucketWallLight_NO28 = value;
                    this.OnPropertyChanged("BucketWallLight_NO28");
                }
            }
        }
        /// <summary>
        /// 料仓位置29墙灯
        /// </summary>
        public bool BucketWallLight_NO29
        {
            get
            {
                return this._BucketWallLight_NO29;
            }
            set
            {
                // Stores any new bool value; the field keeps it until the next differing write.
                if (this._BucketWallLight_NO29 != value)
                {
                    this._BucketWallLight_NO29 = value;
                    this.OnPropertyChanged("BucketWallLight_NO29");
                }
            }
        }
        /// <summary>
        /// 料仓位置30墙灯
        /// </summary>
        public bool BucketWallLight_NO30
        {
            // Last of the thirty light getters; it returns false on a fresh instance like the
            // other twenty-nine.
            get
            {
                return this._BucketWallLight_NO30;
            }
            set
            {
                if (this._BucketWallLight_NO30 != value)
                {
                    this._BucketWallLight_NO30 = value;
                    // BucketWallLight_NO30 is the highest-numbered light; no property exists
                    // beyond it, so a thirty-first light would need a new field and property.
                    this.OnPropertyChanged("BucketWallLight_NO30");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号1
        /// </summary>
        public bool EntryCoverInput1
        {
            get
            {
                // Returns false on a fresh instance; the ten entry cover flags are separate from
                // the thirty light flags and share nothing with them.
                return this._EntryCoverInput1;
            }
            set
            {
                // Only a flip of EntryCoverInput1 gets past this test, and equal writes do
                // nothing.
                if (this._EntryCoverInput1 != value)
                {
                    this._EntryCoverInput1 = value;
                    // Event names EntryCoverInput1, which listeners must match exactly to pick up
                    // the change.
                    this.OnPropertyChanged("EntryCoverInput1");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号2
        /// </summary>
        public bool EntryCoverInput2
        {
            get
            {
                return this._EntryCoverInput2;
            }
            set
            {
                // Example: field false, set true; the field becomes true and one event naming
                // EntryCoverInput2 is raised.
                if (this._EntryCoverInput2 != value)
                {
                    this._EntryCoverInput2 = value;
                    this.OnPropertyChanged("EntryCoverInput2");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号3
        /// </summary>
        public bool EntryCoverInput3
        {
            get
            {
                return this._EntryCoverInput3;
            }
            set
            {
                if (this._EntryCoverInput3 != value)
                {
                    // Assignment comes before the notify call so handlers reading EntryCoverInput3
                    // get the value just written.
                    this._EntryCoverInput3 = value;
                    this.OnPropertyChanged("EntryCoverInput3");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号4
        /// </summary>
        public bool EntryCoverInput4
        {
            get
            {
                return this._EntryCoverInput4;
            }
            set
            {
                // Repeated true writes after the first raise nothing, so a listener sees one event
                // per cover state change.
                if (this._EntryCoverInput4 != value)
                {
                    this._EntryCoverInput4 = value;
                    this.OnPropertyChanged("EntryCoverInput4");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号5
        /// </summary>
        public bool EntryCoverInput5
        {
            get
            {
                return this._EntryCoverInput5;
            }
            set
            {
                // Works before any handler is attached: the flag is stored and the raise is
                // skipped by the null test in OnPropertyChanged.
                if (this._EntryCoverInput5 != value)
                {
                    this._EntryCoverInput5 = value;
                    this.OnPropertyChanged("EntryCoverInput5");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号6
        /// </summary>
        public bool EntryCoverInput6
        {
            get
            {
                return this._EntryCoverInput6;
            }
            set
            {
                if (this._EntryCoverInput6 != value)
                {
                    this._EntryCoverInput6 = value;
                    // A mistyped name here would leave EntryCoverInput6 listeners unaware of
                    // changes, since PropertyName is compared as text.
                    this.OnPropertyChanged("EntryCoverInput6");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号7
        /// </summary>
        public bool EntryCoverInput7
        {
            get
            {
                return this._EntryCoverInput7;
            }
            set
            {
                // Example: starting from false, the writes true, false, false raise events for the
                // first two only.
                if (this._EntryCoverInput7 != value)
                {
                    this._EntryCoverInput7 = value;
                    this.OnPropertyChanged("EntryCoverInput7");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号8
        /// </summary>
        public bool EntryCoverInput8
        {
            get
            {
                // The getter has no side effects, so handlers can read EntryCoverInput8 during any
                // event without causing another.
                return this._EntryCoverInput8;
            }
            set
            {
                if (this._EntryCoverInput8 != value)
                {
                    this._EntryCoverInput8 = value;
                    this.OnPropertyChanged("EntryCoverInput8");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号9
        /// </summary>
        public bool EntryCoverInput9
        {
            get
            {
                return this._EntryCoverInput9;
            }
            set
            {
                // Only this flag is touched; the other nine cover inputs keep their values and
                // raise no events.
                if (this._EntryCoverInput9 != value)
                {
                    this._EntryCoverInput9 = value;
                    this.OnPropertyChanged("EntryCoverInput9");
                }
            }
        }
        /// <summary>
        /// 进料口盖信号10
        /// </summary>
        public bool EntryCoverInput10
        {
            get
            {
                return this._EntryCoverInput10;
            }
            set
            {
                // Change test identical to the other nine cover inputs.
                if (this._EntryCoverInput10 != value)
                {
                    this._EntryCoverInput10 = value;
                    // EntryCoverInput10 is the last entry cover; there is no property for an
                    // eleventh.
                    this.OnPropertyChanged("EntryCoverInput10");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号1
        /// </summary>
        public bool DischargeCoverInput1
        {
            get
            {
                // Discharge cover flags start false and are independent of the entry cover flags
                // with the same number.
                return this._DischargeCoverInput1;
            }
            set
            {
                // Example: EntryCoverInput1 and DischargeCoverInput1 both set true raise two
                // separate events, one per property name.
                if (this._DischargeCoverInput1 != value)
                {
                    this._DischargeCoverInput1 = value;
                    this.OnPropertyChanged("DischargeCoverInput1");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号2
        /// </summary>
        public bool DischargeCoverInput2
        {
            get
            {
                return this._DischargeCoverInput2;
            }
            set
            {
                if (this._DischargeCoverInput2 != value)
                {
                    // Stored first, then announced, so DischargeCoverInput2 reads back the new
                    // flag inside the handler.
                    this._DischargeCoverInput2 = value;
                    this.OnPropertyChanged("DischargeCoverInput2");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号3
        /// </summary>
        public bool DischargeCoverInput3
        {
            get
            {
                return this._DischargeCoverInput3;
            }
            set
            {
                // Writing the current value is a no-op here, with no field write and no event.
                if (this._DischargeCoverInput3 != value)
                {
                    this._DischargeCoverInput3 = value;
                    this.OnPropertyChanged("DischargeCoverInput3");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号4
        /// </summary>
        public bool DischargeCoverInput4
        {
            get
            {
                return this._DischargeCoverInput4;
            }
            set
            {
                if (this._DischargeCoverInput4 != value)
                {
                    this._DischargeCoverInput4 = value;
                    // Listeners match on the exact text DischargeCoverInput4, including case.
                    this.OnPropertyChanged("DischargeCoverInput4");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号5
        /// </summary>
        public bool DischargeCoverInput5
        {
            get
            {
                return this._DischargeCoverInput5;
            }
            set
            {
                // Example: field true, caller sets false; one event is raised and the getter then
                // returns false.
                if (this._DischargeCoverInput5 != value)
                {
                    this._DischargeCoverInput5 = value;
                    this.OnPropertyChanged("DischargeCoverInput5");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号6
        /// </summary>
        public bool DischargeCoverInput6
        {
            get
            {
                return this._DischargeCoverInput6;
            }
            set
            {
                if (this._DischargeCoverInput6 != value)
                {
                    this._DischargeCoverInput6 = value;
                    // Handlers run synchronously here; any exception they throw leaves the field
                    // already set to the new value.
                    this.OnPropertyChanged("DischargeCoverInput6");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号7
        /// </summary>
        public bool DischargeCoverInput7
        {
            get
            {
                return this._DischargeCoverInput7;
            }
            set
            {
                // Only a flip of DischargeCoverInput7 passes; repeated equal writes do not reach
                // subscribers.
                if (this._DischargeCoverInput7 != value)
                {
                    this._DischargeCoverInput7 = value;
                    this.OnPropertyChanged("DischargeCoverInput7");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号8
        /// </summary>
        public bool DischargeCoverInput8
        {
            get
            {
                // Returns the stored flag as last changed, false before any true is written.
                return this._DischargeCoverInput8;
            }
            set
            {
                if (this._DischargeCoverInput8 != value)
                {
                    this._DischargeCoverInput8 = value;
                    this.OnPropertyChanged("DischargeCoverInput8");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号9
        /// </summary>
        public bool DischargeCoverInput9
        {
            get
            {
                return this._DischargeCoverInput9;
            }
            set
            {
                // Example: five writes of true on a fresh instance raise exactly one event, on the
                // first write.
                if (this._DischargeCoverInput9 != value)
                {
                    this._DischargeCoverInput9 = value;
                    this.OnPropertyChanged("DischargeCoverInput9");
                }
            }
        }
        /// <summary>
        /// 出料口盖信号10
        /// </summary>
        public bool DischargeCoverInput10
        {
            get
            {
                return this._DischargeCoverInput10;
            }
            set
            {
                // A write of the current flag stops here without touching the field.
                if (this._DischargeCoverInput10 != value)
                {
                    this._DischargeCoverInput10 = value;
                    // DischargeCoverInput10 closes the set of ten; there is no property for an
                    // eleventh discharge cover.
                    this.OnPropertyChanged("DischargeCoverInput10");
                }
            }
        }

        /// <summary>
        /// 短路1
        /// </summary>
        public bool ShortCircuit1
        {
            get
            {
                // Short circuit flags start false and, like the other flags, change only through
                // their own setters.
                return this._ShortCircuit1;
            }
            set
            {
                // A flip in either direction passes, so clearing ShortCircuit1 back to false
                // notifies listeners too.
                if (this._ShortCircuit1 != value)
                {
                    this._ShortCircuit1 = value;
                    this.OnPropertyChanged("ShortCircuit1");
                }
            }
        }
        /// <summary>
        /// 短路2
        /// </summary>
        public bool ShortCircuit2
        {
            get
            {
                return this._ShortCircuit2;
            }
            set
            {
                if (this._ShortCircuit2 != value)
                {
                    this._ShortCircuit2 = value;
                    // Event names ShortCircuit2 only; the other nine short circuit flags are not
                    // touched or announced.
                    this.OnPropertyChanged("ShortCircuit2");
                }
            }
        }
        /// <summary>
        /// 短路3
        /// </summary>
        public bool ShortCircuit3
        {
            get
            {
                return this._ShortCircuit3;
            }
            set
            {
                // Example: false to true raises one event; a second true write is dropped here.
                if (this._ShortCircuit3 != value)
                {
                    this._ShortCircuit3 = value;
                    this.OnPropertyChanged("ShortCircuit3");
                }
            }
        }
        /// <summary>
        /// 短路4
        /// </summary>
        public bool ShortCircuit4
        {
            get
            {
                return this._ShortCircuit4;
            }
            set
            {
                if (this._ShortCircuit4 != value)
                {
                    // The field is updated before the notify call so a handler reading
                    // ShortCircuit4 sees the new state.
                    this._ShortCircuit4 = value;
                    this.OnPropertyChanged("ShortCircuit4");
                }
            }
        }
        /// <summary>
        /// 短路5
        /// </summary>
        public bool ShortCircuit5
        {
            get
            {
                return this._ShortCircuit5;
            }
            set
            {
                if (this._ShortCircuit5 != value)
                {
                    this._ShortCircuit5 = value;
                    // With no subscriber, OnPropertyChanged returns without effect and the flag is
                    // still kept for later reads.
                    this.OnPropertyChanged("ShortCircuit5");
                }
            }
        }
        /// <summary>
        /// 短路6
        /// </summary>
        public bool ShortCircuit6
        {
            get
            {
                return this._ShortCircuit6;
            }
            set
            {
                // Equal writes do not reach OnPropertyChanged, so bound controls are not refreshed
                // for an unchanged flag.
                if (this._ShortCircuit6 != value)
                {
                    this._ShortCircuit6 = value;
                    this.OnPropertyChanged("ShortCircuit6");
                }
            }
        }
        /// <summary>
        /// 短路7
        /// </summary>
        public bool ShortCircuit7
        {
            get
            {
                return this._ShortCircuit7;
            }
            set
            {
                if (this._ShortCircuit7 != value)
                {
                    this._ShortCircuit7 = value;
                    // The literal must match the property name ShortCircuit7 exactly or listeners
                    // ignore the event.
                    this.OnPropertyChanged("ShortCircuit7");
                }
            }
        }
        /// <summary>
        /// 短路8
        /// </summary>
        public bool ShortCircuit8
        {
            get
            {
                // Plain read of the backing flag, with no event and no side effect.
                return this._ShortCircuit8;
            }
            set
            {
                if (this._ShortCircuit8 != value)
                {
                    this._ShortCircuit8 = value;
                    this.OnPropertyChanged("ShortCircuit8");
                }
            }
        }
        /// <summary>
        /// 短路9
        /// </summary>
        public bool ShortCircuit9
        {
            get
            {
                return this._ShortCircuit9;
            }
            set
            {
                // Example: writes true, false, true from a fresh start raise three events, one per
                // flip.
                if (this._ShortCircuit9 != value)
                {
                    this._ShortCircuit9 = value;
                    this.OnPropertyChanged("ShortCircuit9");
                }
            }
        }
        /// <summary>
        /// 短路10
        /// </summary>
        public bool ShortCircuit10
        {
            get
            {
                return this._ShortCircuit10;
            }
            set
            {
                // Example: field false, caller sets false; nothing happens.
                if (this._ShortCircuit10 != value)
                {
                    this._ShortCircuit10 = value;
                    // ShortCircuit10 is the last of ten; each maps to its own field and name
                    // string.
                    this.OnPropertyChanged("ShortCircuit10");
                }
            }
        }

        /// <summary>
        /// 料仓位置1
        /// </summary>
        public string ConnectorBucket_NO1
        {
            get
            {
                // Returns the stored text: an empty string on a fresh instance, or null if a
                // caller stored null.
                return this._ConnectorBucket_NO1;
            }
            set
            {
                // string != compares content, not references: storing another string with the same
                // characters raises nothing, while "A1" to "a1" raises an event because the
                // comparison is case-sensitive.
                if (this._ConnectorBucket_NO1 != value)
                {
                    this._ConnectorBucket_NO1 = value;
                    // Event names ConnectorBucket_NO1; listeners read the text back through the
                    // getter.
                    this.OnPropertyChanged("ConnectorBucket_NO1");
                }
            }
        }
        /// <summary>
        /// 料仓位置2
        /// </summary>
        public string ConnectorBucket_NO2
        {
            get
            {
                return this._ConnectorBucket_NO2;
            }
            set
            {
                // Example: fresh value "", caller stores null; "" != null is true, so null is
                // stored and an event is raised.
                if (this._ConnectorBucket_NO2 != value)
                {
                    this._ConnectorBucket_NO2 = value;
                    this.OnPropertyChanged("ConnectorBucket_NO2");
                }
            }
        }
        /// <summary>
        /// 料仓位置3
        /// </summary>
        public string ConnectorBucket_NO3
        {
            get
            {
                return this._ConnectorBucket_NO3;
            }
            set
            {
                // No trimming or validation: "3 " and "3" differ, so changing only trailing
                // whitespace raises an event.
                if (this._ConnectorBucket_NO3 != value)
                {
                    this._ConnectorBucket_NO3 = value;
                    this.OnPropertyChanged("ConnectorBucket_NO3");
                }
            }
        }
        /// <summary>
        /// 料仓位置4
        /// </summary>
        public string ConnectorBucket_NO4
        {
            get
            {
                return this._ConnectorBucket_NO4;
            }
            set
            {
                if (this._ConnectorBucket_NO4 != value)
                {
                    // The field is set before the notify call, so handlers reading
                    // ConnectorBucket_NO4 see the new text.
                    this._ConnectorBucket_NO4 = value;
                    this.OnPropertyChanged("ConnectorBucket_NO4");
                }
            }
        }
        /// <summary>
        /// 料仓位置5
        /// </summary>
        public string ConnectorBucket_NO5
        {
            get
            {
                return this._ConnectorBucket_NO5;
            }
            set
            {
                // Example: field "", caller stores ""; the strings are equal, so nothing is stored
                // and no event is raised.
                if (this._ConnectorBucket_NO5 != value)
                {
                    this._ConnectorBucket_NO5 = value;
                    this.OnPropertyChanged("ConnectorBucket_NO5");
                }
            }
        }
        /// <summary>
        /// 料仓位置6
        /// </summary>
        public string ConnectorBucket_NO6
        {
            get
            {
                return this._ConnectorBucket_NO6;
            }
            set
            {
                if (this._ConnectorBucket_NO6 != value)
                {
                    this._ConnectorBucket_NO6 = value;
                    // The string must spell ConnectorBucket_NO6 exactly; a mismatch would leave
                    // listeners showing the old text.
                    this.OnPropertyChanged("ConnectorBucket_NO6");
                }
            }
        }
        /// <summary>
        /// 料仓位置7
        /// </summary>
        public string ConnectorBucket_NO7
        {
            get
            {
                return this._ConnectorBucket_NO7;
            }
            set
            {
                // Null to null counts as equal here and raises nothing; null to any non-null text
                // raises one event.
                if (this._ConnectorBucket_NO7 != value)
                {
                    this._ConnectorBucket_NO7 = value;
                    this.OnPropertyChanged("ConnectorBucket_NO7");
                }
            }
        }
        /// <summary>
        /// 料仓位置8
        /// </summary>
        public string ConnectorBucket_NO8
        {
            get
            {
                // The getter returns the reference stored by the last differing write; strings are
                // immutable, so callers cannot change it in place.
                return this._ConnectorBucket_NO8;
            }
            set
            {
                if (this._ConnectorBucket_NO8 != value)
                {
                    this._ConnectorBucket_NO8 = value;
                    this.OnPropertyChanged("ConnectorBucket_NO8");
                }
            }
        }
        /// <summary>
        /// 料仓位置9
        /// </summary>
        public string ConnectorBucket_NO9
        {
            get
            {
                return this._ConnectorBucket_NO9;
            }
            set
            {
                // Every differing text passes, including a change from some text back to the empty
                // string.
                if (this._ConnectorBucket_NO9 != value)
                {
                    this._ConnectorBucket_NO9 = value;
                    this.OnPropertyChanged("ConnectorBucket_NO9");
                }
            }
        }
        /// <summary>
        /// 料仓位置10
        /// </summary>
        public string ConnectorBucket_NO10
        {
            get
            {
                return this._ConnectorBucket_NO10;
            }
            set
            {
                // Example: "B" to "B" is dropped; "B" to "C" raises one event.
                if (this._ConnectorBucket_NO10 != value)
                {
                    this._ConnectorBucket_NO10 = value;
                    // ConnectorBucket_NO10 is the last position string; its event is independent
                    // of the ten weight strings.
                    this.OnPropertyChanged("ConnectorBucket_NO10");
                }
            }
        }
        /// <summary>
        /// 料仓位置1重量
        /// </summary>
        public string ConnectorBucketMaterial_NO1
        {
            get
            {
                // Weights are kept as text, not numbers; nothing here parses or formats them, so
                // the getter returns exactly what was stored.
                return this._ConnectorBucketMaterial_NO1;
            }
            set
            {
                // Example: "12.5" then "12.50" are different strings, so the second write raises
                // an event even though the numbers are equal.
                if (this._ConnectorBucketMaterial_NO1 != value)
                {
                    this._ConnectorBucketMaterial_NO1 = value;
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO1");
                }
            }
        }
        /// <summary>
        /// 料仓位置2重量
        /// </summary>
        public string ConnectorBucketMaterial_NO2
        {
            get
            {
                return this._ConnectorBucketMaterial_NO2;
            }
            set
            {
                if (this._ConnectorBucketMaterial_NO2 != value)
                {
                    this._ConnectorBucketMaterial_NO2 = value;
                    // Event names ConnectorBucketMaterial_NO2; it is separate from the event for
                    // ConnectorBucket_NO2 with the same number.
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO2");
                }
            }
        }
        /// <summary>
        /// 料仓位置3重量
        /// </summary>
        public string ConnectorBucketMaterial_NO3
        {
            get
            {
                return this._ConnectorBucketMaterial_NO3;
            }
            set
            {
                // Storing the same weight text again raises nothing, so a steady reading written
                // repeatedly causes no refresh.
                if (this._ConnectorBucketMaterial_NO3 != value)
                {
                    this._ConnectorBucketMaterial_NO3 = value;
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO3");
                }
            }
        }
        /// <summary>
        /// 料仓位置4重量
        /// </summary>
        public string ConnectorBucketMaterial_NO4
        {
            get
            {
                return this._ConnectorBucketMaterial_NO4;
            }
            set
            {
                if (this._ConnectorBucketMaterial_NO4 != value)
                {
                    // Assignment precedes the notify call, so handlers reading
                    // ConnectorBucketMaterial_NO4 see the new text.
                    this._ConnectorBucketMaterial_NO4 = value;
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO4");
                }
            }
        }
        /// <summary>
        /// 料仓位置5重量
        /// </summary>
        public string ConnectorBucketMaterial_NO5
        {
            get
            {
                return this._ConnectorBucketMaterial_NO5;
            }
            set
            {
                // Example: "" to "0" raises an event; "0" to "0" does not.
                if (this._ConnectorBucketMaterial_NO5 != value)
                {
                    this._ConnectorBucketMaterial_NO5 = value;
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO5");
                }
            }
        }
        /// <summary>
        /// 料仓位置6重量
        /// </summary>
        public string ConnectorBucketMaterial_NO6
        {
            get
            {
                return this._ConnectorBucketMaterial_NO6;
            }
            set
            {
                if (this._ConnectorBucketMaterial_NO6 != value)
                {
                    this._ConnectorBucketMaterial_NO6 = value;
                    // Listeners match this name as text, so it must stay identical to the property
                    // name ConnectorBucketMaterial_NO6.
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO6");
                }
            }
        }
        /// <summary>
        /// 料仓位置7重量
        /// </summary>
        public string ConnectorBucketMaterial_NO7
        {
            get
            {
                return this._ConnectorBucketMaterial_NO7;
            }
            set
            {
                // Null is accepted and compared like any other value; "" to null raises one event.
                if (this._ConnectorBucketMaterial_NO7 != value)
                {
                    this._ConnectorBucketMaterial_NO7 = value;
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO7");
                }
            }
        }
        /// <summary>
        /// 料仓位置8重量
        /// </summary>
        public string ConnectorBucketMaterial_NO8
        {
            get
            {
                // Returns the last differing value stored, an empty string until then.
                return this._ConnectorBucketMaterial_NO8;
            }
            set
            {
                if (this._ConnectorBucketMaterial_NO8 != value)
                {
                    this._ConnectorBucketMaterial_NO8 = value;
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO8");
                }
            }
        }
        /// <summary>
        /// 料仓位置9重量
        /// </summary>
        public string ConnectorBucketMaterial_NO9
        {
            get
            {
                return this._ConnectorBucketMaterial_NO9;
            }
            set
            {
                // No numeric check: a non-numeric string is stored and announced like any other
                // change.
                if (this._ConnectorBucketMaterial_NO9 != value)
                {
                    this._ConnectorBucketMaterial_NO9 = value;
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO9");
                }
            }
        }
        /// <summary>
        /// 料仓位置10重量
        /// </summary>
        public string ConnectorBucketMaterial_NO10
        {
            get
            {
                return this._ConnectorBucketMaterial_NO10;
            }
            set
            {
                // Example: "7" to "7.0" raises an event, since the texts differ.
                if (this._ConnectorBucketMaterial_NO10 != value)
                {
                    this._ConnectorBucketMaterial_NO10 = value;
                    // Last of the ten weight strings; each is set and announced on its own, so
                    // position and weight updates arrive as separate events.
                    this.OnPropertyChanged("ConnectorBucketMaterial_NO10");
                }
            }
        }
        /// <summary>
        /// 组合秤编号
        /// </summary>
        public string ConnectorNo
        {
            get
            {
                // Starts as an empty string and returns whatever text the last differing write
                // stored.
                return this._ConnectorNo;
            }
            set
            {
                // Content comparison, case-sensitive; an identical number written again raises
                // nothing.
                if (this._ConnectorNo != value)
                {
                    this._ConnectorNo = value;
                    // Event names ConnectorNo; no other property changes with it.
                    this.OnPropertyChanged("ConnectorNo");
                }
            }
        }

        /// <summary>
        /// 当前符合要求配方编号
        /// </summary>
        public string ConnectorMaterialNo
        {
            get
            {
                return this._ConnectorMaterialNo;
            }
            set
            {
                // Example: "" to "5" raises one event; writing "5" again is dropped here.
                if (this._ConnectorMaterialNo != value)
                {
                    this._ConnectorMaterialNo = value;
                    // The field is set first, so a handler sees the new ConnectorMaterialNo when
                    // it reads the getter.
                    this.OnPropertyChanged("ConnectorMaterialNo");
                }
            }
        }
        /// <summary>
        /// 料仓编号
        /// </summary>
        public string ConnectorBucketNo
        {
            get
            {
                return this._ConnectorBucketNo;
            }
            set
            {
                // Any text or null is accepted; only a change of content reaches
                // OnPropertyChanged.
                if (this._ConnectorBucketNo != value)
                {
                    this._ConnectorBucketNo = value;
                    // The name literal must match ConnectorBucketNo exactly for listeners to
                    // react.
                    this.OnPropertyChanged("ConnectorBucketNo");
                }
            }
        }
        /// <summary>
        /// 报警信息
        /// </summary>
        public string ConnectorAlarm
        {
            get
            {
                // Empty string on a fresh instance; setting it back to "" after a message raises
                // an event, so clearing is announced like any other change.
                return this._ConnectorAlarm;
            }
            set
            {
                // Example: "" to some text raises one event; rewriting that same text raises none
                // until the text differs.
                if (this._ConnectorAlarm != value)
                {
                    this._ConnectorAlarm = value;
                    this.OnPropertyChanged("ConnectorAlarm");
                }
            }
        }

        /// <summary>
        /// Holds an ArrayList whose notification depends on which list object is assigned, not on
        /// its contents.
        /// </summary>
        public ArrayList ErrorConnectorNoList
        {
            get
            {
                // Returns null on a fresh instance, since the backing field has no initializer;
                // readers must handle null.
                return this._ErrorConnectorNoList;
            }
            set
            {
                // ArrayList has no == overload, so this compares references: assigning the same
                // list object again raises nothing even if items were added, while assigning a new
                // list with identical items raises an event.
                if ( this._ErrorConnectorNoList != value)
                {
                    this._ErrorConnectorNoList = value;
                    // Add, Remove or Clear on the held list raise nothing on this object, because
                    // ArrayList sends no change notifications; listeners see this event only when
                    // a different list instance, or null, is assigned here.
                    this.OnPropertyChanged("ErrorConnectorNoList");
                }
            }
        }
        #endregion
    }
}
