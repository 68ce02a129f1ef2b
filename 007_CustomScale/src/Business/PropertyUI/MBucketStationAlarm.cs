/*
 * Holds alarm flags for a station. MBucketStationAlarm carries one flag tied to a station number.
 * MBucketStationOtherAlarm carries six flags: motor overload, emergency stop, encoder fault, fatal
 * error, foreign matter and dual-machine PLC communication. Every setter raises AlarmChange only
 * when the flag actually changes, passing the alarm type, a number and the new state, and stores
 * the value after the event. The second class has no station number; each of its flags reports a
 * fixed ID in the number argument instead, and subscribers tell the flags apart by that ID.
 */
using CustomScale.Business.Common.SystemManage;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;

namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// A single station-level alarm whose changes are reported with AlarmEnum.MBucketStationAlarm
    /// and StationNo.
    /// </summary>
    public class MBucketStationAlarm
    {
        /// <summary>
        /// 站编号
        /// </summary>
        public int StationNo { get; set; }

        /// <summary>
        /// Alarm发生变化事件处理器
        /// </summary>
        /// <param name="AlarmType">报警类</param>
        /// <param name="AlarmNo">站编号</param>
        /// <param name="AlarmFlag">TRUE[报警]FALSE[解除]</param>
        public delegate void AlarmChangeEventArgs(SystemEnum.AlarmEnum AlarmType, int AlarmNo, bool AlarmFlag);
        /// <summary>
        /// Subscribers receive StationNo as AlarmNo; the event is raised before the backing field
        /// changes, so reading StationAlram inside a handler gives the old state.
        /// </summary>
        public event AlarmChangeEventArgs AlarmChange;
        /// <summary>
        /// 工位报警
        /// </summary>
        private bool _StationAlram = false;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="StationNo"></param>
        public MBucketStationAlarm(int StationNo)
        {
            // Not captured by the event; it is read again at each raise, so reassigning StationNo
            // changes later reports.
            this.StationNo = StationNo;
        }
        /// <summary>
        /// 工位报警
        /// </summary>
        public bool StationAlram
        {
            get { return _StationAlram; }
            set
            {
                if (_StationAlram != value)
                {
                    if (AlarmChange != null)
                    {
                        // A handler exception skips the assignment below, leaving the flag
                        // unchanged so the same write will raise the event again.
                        AlarmChange(SystemEnum.AlarmEnum.MBucketStationAlarm, this.StationNo, value);
                    }
                    _StationAlram = value;
                }
            }
        }
    }

    /// <summary>
    /// Takes no number: every flag shares AlarmEnum.MBucketStationOtherAlarm and is told apart only
    /// by the constant passed as AlarmNo.
    /// </summary>
    public class MBucketStationOtherAlarm
    {
        /// <summary>
        /// Alarm发生变化事件处理器
        /// </summary>
        /// <param name="AlarmType">报警类</param>
        /// <param name="AlarmNo">ID</param>
        /// <param name="AlarmFlag">TRUE[报警]FALSE[解除]</param>
        public delegate void AlarmChangeEventArgs(SystemEnum.AlarmEnum AlarmType, int AlarmNo, bool AlarmFlag);
        /// <summary>
        /// Same signature as the station class's event, but AlarmNo carries a per-flag ID rather
        /// than a station number.
        /// </summary>
        public event AlarmChangeEventArgs AlarmChange;

        /// <summary>
        /// 报警触发 电机过载
        /// </summary>
        private bool _MotorOverload = false;
        /// <summary>
        /// 报警触发 急停
        /// </summary>
        private bool _EmergencyStop =false;
        /// <summary>
        /// 报警触发 速度编码器故障
        /// </summary>
        private bool _CoderTrouble = false;
        /// <summary>
        /// 报警触发 致命错误
        /// </summary>
        private bool _FatalError = false;
        /// <summary>
        /// 报警触发 异物卡料
        /// </summary>
        private bool _ForeignMatter = false;
        /// <summary>
        /// 报警触发 PLC通讯异常-双机
        /// </summary>
        private bool _PLCConnection = false;

        #region 报警响应
        /// <summary>
        /// 报警触发 电机过载
        /// </summary>
        public bool MotorOverload
        {
            get { return _MotorOverload; }
            set
            {
                if (_MotorOverload != value)
                {
                    if (AlarmChange != null)
                    {
                        // ID 101 identifies this flag; the IDs 101 to 105 and 999 must stay
                        // distinct for subscribers to tell the six flags apart.
                        AlarmChange(SystemEnum.AlarmEnum.MBucketStationOtherAlarm, 101, value);
                    }
                    _MotorOverload = value;
                }
            }
        }
        /// <summary>
        /// 报警触发 急停
        /// </summary>
        public bool EmergencyStop
        {
            get { return _EmergencyStop; }
            set
            {
                if (_EmergencyStop != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported with ID 102; setting the same state twice raises nothing.
                        AlarmChange(SystemEnum.AlarmEnum.MBucketStationOtherAlarm, 102, value);
                    }
                    _EmergencyStop = value;
                }
            }
        }

        /// <summary>
        /// 报警触发 速度编码器故障
        /// </summary>
        public bool CoderTrouble
        {
            get { return _CoderTrouble; }
            set
            {
                if (_CoderTrouble != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported with ID 103 and the new state, where false signals the alarm is
                        // released.
                        AlarmChange(SystemEnum.AlarmEnum.MBucketStationOtherAlarm, 103, value);
                    }
                    _CoderTrouble = value;
                }
            }
        }

        /// <summary>
        /// 报警触发 致命错误
        /// </summary>
        public bool FatalError
        {
            get { return _FatalError; }
            set
            {
                if (_FatalError != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported with ID 104; the field is stored only after all handlers
                        // return.
                        AlarmChange(SystemEnum.AlarmEnum.MBucketStationOtherAlarm, 104, value);
                    }
                    _FatalError = value;
                }
            }
        }
        /// <summary>
        /// 报警触发 异物卡料
        /// </summary>
        public bool ForeignMatter
        {
            get { return _ForeignMatter; }
            set
            {
                if (_ForeignMatter != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported with ID 105 under the same shared alarm type as the other five
                        // flags.
                        AlarmChange(SystemEnum.AlarmEnum.MBucketStationOtherAlarm, 105, value);
                    }
                    _ForeignMatter = value;
                }
            }
        }
        /// <summary>
        /// 报警触发 PLC通讯异常-双机
        /// </summary>
        public bool PLCConnection
        {
            get { return _PLCConnection; }
            set
            {
                if (_PLCConnection != value)
                {
                    if (AlarmChange != null)
                    {
                        // ID 999 falls outside the 101 to 105 run, so a subscriber matching on IDs
                        // must handle it as well.
                        AlarmChange(SystemEnum.AlarmEnum.MBucketStationOtherAlarm, 999, value);
                    }
                    _PLCConnection = value;
                }
            }
        }
        #endregion
    }
}
