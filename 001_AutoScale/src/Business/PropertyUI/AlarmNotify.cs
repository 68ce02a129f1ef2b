using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 报警变化: AlarmNo is the alarm's text, StationNo the station (0 for machine alarms).
    /// </summary>
    public delegate void AlarmChangeEventArgs(AlarmEnum AlarmType, int StationNo, bool AlarmFlag, string AlarmNo);

    /// <summary>
    /// 报警: the semi-automatic line's station and machine alarms. Each change is raised as
    /// ScaleAlarmEvent (the machine records it) and the active alarms' texts are shown as
    /// ErrorMassage.
    /// </summary>
    public class AlarmNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// obj is always the AlarmNotify that raised the event.
        /// </summary>
        public delegate void ScaleAlarmEventArgs(AlarmEnum AlarmType, int StationNo, bool AlarmFlag, string AlarmNo, object obj);
        public event ScaleAlarmEventArgs ScaleAlarmEvent;

        /// <summary>
        /// 当前报警 (text, in the order raised)
        /// </summary>
        private readonly List<string> ImportantAlarm = new List<string>();

        /// <summary>
        /// The active alarm texts joined with ",", for example "急停,料站3工位报警". It is empty when no
        /// alarm is active.
        /// </summary>
        private string _ErrorMassage = "";
        public string ErrorMassage
        {
            get { return _ErrorMassage; }
            // Raises PropertyChanged on every set, even when the text is unchanged.
            set { _ErrorMassage = value; OnPropertyChanged("ErrorMassage"); }
        }

        private bool _PCAlarm;
        /// <summary>
        /// PC报警
        /// </summary>
        public bool PCAlarm
        {
            get { return _PCAlarm; }
            set
            {
                // Reported only on a change, with type Abnormal and station 0. The field is stored
                // after the handlers run, so a handler that reads PCAlarm still sees the old
                // value.
                if (_PCAlarm != value)
                    OnAlarmChange(AlarmEnum.Abnormal, 0, value, "PC报警");
                _PCAlarm = value;
            }
        }

        /// <summary>
        /// The setters are private, so these instances stay the ones the constructor subscribed to;
        /// a replaced instance would lose its handler.
        /// </summary>
        public BucketStationOtherAlarm BucketStationOtherAlarms { get; private set; } = new BucketStationOtherAlarm();
        public BatchStationOtherAlarm BatchStationOtherAlarms { get; private set; } = new BatchStationOtherAlarm();
        public OtherAlarm OtherAlarms { get; private set; } = new OtherAlarm();
        /// <summary>
        /// Stations 1 to 30. The constructor finds them by the "BucketStationAlarm_NO_" prefix, so
        /// renaming one silently drops its alarms. A property with that prefix but another type
        /// makes the constructor throw InvalidCastException.
        /// </summary>
        public BucketStationAlarm BucketStationAlarm_NO_01 { get; private set; } = new BucketStationAlarm(1);
        public BucketStationAlarm BucketStationAlarm_NO_02 { get; private set; } = new BucketStationAlarm(2);
        public BucketStationAlarm BucketStationAlarm_NO_03 { get; private set; } = new BucketStationAlarm(3);
        public BucketStationAlarm BucketStationAlarm_NO_04 { get; private set; } = new BucketStationAlarm(4);
        public BucketStationAlarm BucketStationAlarm_NO_05 { get; private set; } = new BucketStationAlarm(5);
        public BucketStationAlarm BucketStationAlarm_NO_06 { get; private set; } = new BucketStationAlarm(6);
        public BucketStationAlarm BucketStationAlarm_NO_07 { get; private set; } = new BucketStationAlarm(7);
        public BucketStationAlarm BucketStationAlarm_NO_08 { get; private set; } = new BucketStationAlarm(8);
        public BucketStationAlarm BucketStationAlarm_NO_09 { get; private set; } = new BucketStationAlarm(9);
        public BucketStationAlarm BucketStationAlarm_NO_10 { get; private set; } = new BucketStationAlarm(10);
        public BucketStationAlarm BucketStationAlarm_NO_11 { get; private set; } = new BucketStationAlarm(11);
        public BucketStationAlarm BucketStationAlarm_NO_12 { get; private set; } = new BucketStationAlarm(12);
        public BucketStationAlarm BucketStationAlarm_NO_13 { get; private set; } = new BucketStationAlarm(13);
        public BucketStationAlarm BucketStationAlarm_NO_14 { get; private set; } = new BucketStationAlarm(14);
        public BucketStationAlarm BucketStationAlarm_NO_15 { get; private set; } = new BucketStationAlarm(15);
        public BucketStationAlarm BucketStationAlarm_NO_16 { get; private set; } = new BucketStationAlarm(16);
        public BucketStationAlarm BucketStationAlarm_NO_17 { get; private set; } = new BucketStationAlarm(17);
        public BucketStationAlarm BucketStationAlarm_NO_18 { get; private set; } = new BucketStationAlarm(18);
        public BucketStationAlarm BucketStationAlarm_NO_19 { get; private set; } = new BucketStationAlarm(19);
        public BucketStationAlarm BucketStationAlarm_NO_20 { get; private set; } = new BucketStationAlarm(20);
        public BucketStationAlarm BucketStationAlarm_NO_21 { get; private set; } = new BucketStationAlarm(21);
        public BucketStationAlarm BucketStationAlarm_NO_22 { get; private set; } = new BucketStationAlarm(22);
        public BucketStationAlarm BucketStationAlarm_NO_23 { get; private set; } = new BucketStationAlarm(23);
        public BucketStationAlarm BucketStationAlarm_NO_24 { get; private set; } = new BucketStationAlarm(24);
        public BucketStationAlarm BucketStationAlarm_NO_25 { get; private set; } = new BucketStationAlarm(25);
        public BucketStationAlarm BucketStationAlarm_NO_26 { get; private set; } = new BucketStationAlarm(26);
        public BucketStationAlarm BucketStationAlarm_NO_27 { get; private set; } = new BucketStationAlarm(27);
        public BucketStationAlarm BucketStationAlarm_NO_28 { get; private set; } = new BucketStationAlarm(28);
        public BucketStationAlarm BucketStationAlarm_NO_29 { get; private set; } = new BucketStationAlarm(29);
        public BucketStationAlarm BucketStationAlarm_NO_30 { get; private set; } = new BucketStationAlarm(30);
        /// <summary>
        /// Batch stations 1 to 10, found the same way through the "BatchStationAlarm_NO_" prefix.
        /// </summary>
        public BatchStationAlarm BatchStationAlarm_NO_01 { get; private set; } = new BatchStationAlarm(1);
        public BatchStationAlarm BatchStationAlarm_NO_02 { get; private set; } = new BatchStationAlarm(2);
        public BatchStationAlarm BatchStationAlarm_NO_03 { get; private set; } = new BatchStationAlarm(3);
        public BatchStationAlarm BatchStationAlarm_NO_04 { get; private set; } = new BatchStationAlarm(4);
        public BatchStationAlarm BatchStationAlarm_NO_05 { get; private set; } = new BatchStationAlarm(5);
        public BatchStationAlarm BatchStationAlarm_NO_06 { get; private set; } = new BatchStationAlarm(6);
        public BatchStationAlarm BatchStationAlarm_NO_07 { get; private set; } = new BatchStationAlarm(7);
        public BatchStationAlarm BatchStationAlarm_NO_08 { get; private set; } = new BatchStationAlarm(8);
        public BatchStationAlarm BatchStationAlarm_NO_09 { get; private set; } = new BatchStationAlarm(9);
        public BatchStationAlarm BatchStationAlarm_NO_10 { get; private set; } = new BatchStationAlarm(10);

        public AlarmNotify()
        {
            BucketStationOtherAlarms.AlarmChange += OnAlarmChange;
            BatchStationOtherAlarms.AlarmChange += OnAlarmChange;
            OtherAlarms.AlarmChange += OnAlarmChange;
            // Reflection over the public properties, so each new numbered station needs only its
            // property declared.
            foreach (var p in GetType().GetProperties().Where(x => x.Name.StartsWith("BucketStationAlarm_NO_")))
                ((BucketStationAlarm)p.GetValue(this, null)).AlarmChange += OnAlarmChange;
            foreach (var p in GetType().GetProperties().Where(x => x.Name.StartsWith("BatchStationAlarm_NO_")))
                ((BatchStationAlarm)p.GetValue(this, null)).AlarmChange += OnAlarmChange;
        }

        private void OnAlarmChange(AlarmEnum AlarmType, int StationNo, bool AlarmFlag, string AlarmNo)
        {
            // The lock keeps the list and the joined text consistent when changes arrive from more
            // than one thread. PropertyChanged for ErrorMassage is raised while the lock is held.
            lock (ImportantAlarm)
            {
                // The list is keyed by text. A repeated set adds nothing, and a clear removes the
                // single entry, so two sources sharing one text would share one entry.
                if (AlarmFlag && !ImportantAlarm.Contains(AlarmNo))
                    ImportantAlarm.Add(AlarmNo);
                else if (!AlarmFlag)
                    ImportantAlarm.Remove(AlarmNo);
                ErrorMassage = string.Join(",", ImportantAlarm);
            }
            // Raised outside the lock, after ErrorMassage is updated, and for clears as well as
            // sets.
            if (ScaleAlarmEvent != null)
                ScaleAlarmEvent(AlarmType, StationNo, AlarmFlag, AlarmNo, this);
        }
    }

    /// <summary>
    /// 料站工位报警
    /// </summary>
    public class BucketStationAlarm
    {
        public int StationNo { get; private set; }
        public event AlarmChangeEventArgs AlarmChange;

        public BucketStationAlarm(int stationNo)
        {
            StationNo = stationNo;
        }

        private bool _StationAlram;
        /// <summary>
        /// 工位报警
        /// </summary>
        public bool StationAlram
        {
            get { return _StationAlram; }
            set
            {
                // Raised only on a change and only with a subscriber; the value is stored either
                // way. For example, station 3 gives "料站3工位报警".
                if (_StationAlram != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.MBucketStationAlarm, StationNo, value, string.Format("料站{0}工位报警", StationNo));
                _StationAlram = value;
            }
        }
    }

    /// <summary>
    /// 批次工位报警
    /// </summary>
    public class BatchStationAlarm
    {
        public int StationNo { get; private set; }
        public event AlarmChangeEventArgs AlarmChange;

        public BatchStationAlarm(int stationNo)
        {
            StationNo = stationNo;
        }

        private bool _StationAlram;
        /// <summary>
        /// 工位报警
        /// </summary>
        public bool StationAlram
        {
            get { return _StationAlram; }
            set
            {
                // Gives text such as "批次工位2报警" for station 2.
                if (_StationAlram != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.MBucketStationOtherAlarm, StationNo, value, string.Format("批次工位{0}报警", StationNo));
                _StationAlram = value;
            }
        }
    }

    /// <summary>
    /// 料站机构报警
    /// </summary>
    public class BucketStationOtherAlarm
    {
        /// <summary>
        /// Raised when an alarm bit changes, with its text; AlarmFlag true when it is set.
        /// </summary>
        public event AlarmChangeEventArgs AlarmChange;

        /// <summary>
        /// Every alarm in this class is OtherAlarm with station 0. The "料站" prefix keeps each text
        /// distinct from the batch alarm of the same kind, because the active list is keyed by
        /// text.
        /// </summary>
        private bool _LeftOpenAlarm;
        /// <summary>
        /// 左开门报警
        /// </summary>
        public bool LeftOpenAlarm
        {
            get { return _LeftOpenAlarm; }
            set
            {
                if (_LeftOpenAlarm != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "料站左开门报警");
                _LeftOpenAlarm = value;
            }
        }

        private bool _LeftCloseAlarm;
        /// <summary>
        /// 左关门报警
        /// </summary>
        public bool LeftCloseAlarm
        {
            get { return _LeftCloseAlarm; }
            set
            {
                if (_LeftCloseAlarm != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "料站左关门报警");
                _LeftCloseAlarm = value;
            }
        }

        private bool _RightOpenAlarm;
        /// <summary>
        /// 右开门报警
        /// </summary>
        public bool RightOpenAlarm
        {
            get { return _RightOpenAlarm; }
            set
            {
                if (_RightOpenAlarm != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "料站右开门报警");
                _RightOpenAlarm = value;
            }
        }

        private bool _RightCloseAlarm;
        /// <summary>
        /// 右关门报警
        /// </summary>
        public bool RightCloseAlarm
        {
            get { return _RightCloseAlarm; }
            set
            {
                if (_RightCloseAlarm != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "料站右关门报警");
                _RightCloseAlarm = value;
            }
        }

        private bool _ConverterTrouble;
        /// <summary>
        /// 变频器故障
        /// </summary>
        public bool ConverterTrouble
        {
            get { return _ConverterTrouble; }
            set
            {
                if (_ConverterTrouble != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "料站变频器故障");
                _ConverterTrouble = value;
            }
        }

        private bool _CoderTrouble;
        /// <summary>
        /// 编码器故障
        /// </summary>
        public bool CoderTrouble
        {
            get { return _CoderTrouble; }
            set
            {
                if (_CoderTrouble != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "料站编码器故障");
                _CoderTrouble = value;
            }
        }

        private bool _StationFatalError;
        /// <summary>
        /// 工位严重错误
        /// </summary>
        public bool StationFatalError
        {
            get { return _StationFatalError; }
            set
            {
                if (_StationFatalError != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "料站工位严重错误");
                _StationFatalError = value;
            }
        }

        private bool _MotorOverload;
        /// <summary>
        /// 电机过载
        /// </summary>
        public bool MotorOverload
        {
            get { return _MotorOverload; }
            set
            {
                if (_MotorOverload != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "料站电机过载");
                _MotorOverload = value;
            }
        }

        private bool _ForeignMatter;
        /// <summary>
        /// 异物报警
        /// </summary>
        public bool ForeignMatter
        {
            get { return _ForeignMatter; }
            set
            {
                if (_ForeignMatter != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "料站异物报警");
                _ForeignMatter = value;
            }
        }
    }

    /// <summary>
    /// 批次机构报警
    /// </summary>
    public class BatchStationOtherAlarm
    {
        /// <summary>
        /// Raised when an alarm bit changes, with its text; AlarmFlag true when it is set.
        /// </summary>
        public event AlarmChangeEventArgs AlarmChange;

        /// <summary>
        /// Texts carry the "批次工位" prefix so they never collide with the hopper station alarms of
        /// the same kind.
        /// </summary>
        private bool _MotorOverload;
        /// <summary>
        /// 电机过载
        /// </summary>
        public bool MotorOverload
        {
            get { return _MotorOverload; }
            set
            {
                if (_MotorOverload != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "批次工位电机过载");
                _MotorOverload = value;
            }
        }

        private bool _ConverterTrouble;
        /// <summary>
        /// 变频器故障
        /// </summary>
        public bool ConverterTrouble
        {
            get { return _ConverterTrouble; }
            set
            {
                if (_ConverterTrouble != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "批次工位变频器故障");
                _ConverterTrouble = value;
            }
        }

        private bool _CoderTrouble;
        /// <summary>
        /// 编码器故障
        /// </summary>
        public bool CoderTrouble
        {
            get { return _CoderTrouble; }
            set
            {
                if (_CoderTrouble != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "批次工位编码器故障");
                _CoderTrouble = value;
            }
        }

        private bool _StationFatalError;
        /// <summary>
        /// 工位严重错误
        /// </summary>
        public bool StationFatalError
        {
            get { return _StationFatalError; }
            set
            {
                if (_StationFatalError != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "批次工位工位严重错误");
                _StationFatalError = value;
            }
        }

        private bool _ForeignMatter;
        /// <summary>
        /// 异物报警
        /// </summary>
        public bool ForeignMatter
        {
            get { return _ForeignMatter; }
            set
            {
                if (_ForeignMatter != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "批次工位异物报警");
                _ForeignMatter = value;
            }
        }
    }

    /// <summary>
    /// 其他报警
    /// </summary>
    public class OtherAlarm
    {
        /// <summary>
        /// Raised when an alarm bit changes, with its text; AlarmFlag true when it is set.
        /// </summary>
        public event AlarmChangeEventArgs AlarmChange;

        /// <summary>
        /// Reported with station 0 like the other machine alarms.
        /// </summary>
        private bool _EmergencyStop;
        /// <summary>
        /// 急停
        /// </summary>
        public bool EmergencyStop
        {
            get { return _EmergencyStop; }
            set
            {
                if (_EmergencyStop != value && AlarmChange != null)
                    AlarmChange(AlarmEnum.OtherAlarm, 0, value, "急停");
                _EmergencyStop = value;
            }
        }
    }
}
