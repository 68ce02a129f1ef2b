/*
 * Tracks four alarm flags for one scale (recheck overproof, abnormal, stability timeout and motor
 * overload) and reports each change through AlarmChange with its own AlarmEnum value, the scale
 * number and the new state. Unchanged writes are ignored, and the event fires before the flag is
 * stored.
 */
using CustomScale.Business.Common.SystemManage;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;

namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// 称量设备报警
    /// </summary>
    public class ScaleAlarm
    {
        #region Alarm  Event

        /// <summary>
        /// Alarm发生变化事件处理器
        /// </summary>
        /// <param name="AlarmType">报警类型</param>
        /// <param name="ScaleNo">报警位置</param>
        /// <param name="AlarmFlag">TRUE[报警]FALSE[解除]</param>
        public delegate void AlarmChangeEventArgs(SystemEnum.AlarmEnum AlarmType, int ScaleNo, bool AlarmFlag);
        /// <summary>
        /// Handlers get ScaleNo as the position; unlike in MachineAlarm there is no sub-type
        /// argument, so the AlarmEnum value alone identifies the flag.
        /// </summary>
        public event AlarmChangeEventArgs AlarmChange;

        #endregion

        #region Bucket Alarm

        //复检超差
        private bool _WeightCheckingOverproof = false;
        //异常  
        private bool _Abnormal = false;
        //稳定超时
        private bool _StableTimeOut = false;
        //电机过载
        private bool _MotorOverload = false;

        #endregion

        /// <summary>
        /// ScaleNo is read at each raise, so reassigning it later changes what following events
        /// report.
        /// </summary>
        public ScaleAlarm(int ScaleNo)
        {
            this.ScaleNo = ScaleNo;
        }

        public int ScaleNo { get; set; }

        #region Bucket Alarm

        /// <summary>
        /// 复检超差
        /// </summary>
        public bool WeightCheckingOverproof
        {
            get { return _WeightCheckingOverproof; }
            set
            {
                if (_WeightCheckingOverproof != value)
                {
                    if (AlarmChange != null)
                    {
                        // WeightCheckingOverproof is reported as ScaleWeightChecking, not under an
                        // enum member of the same name.
                        AlarmChange(SystemEnum.AlarmEnum.ScaleWeightChecking, this.ScaleNo, value);
                    }
                    _WeightCheckingOverproof = value;
                }
            }
        }

        /// <summary>
        /// 异常
        /// </summary>
        public bool Abnormal
        {
            get { return _Abnormal; }
            set
            {
                if (_Abnormal != value)
                {
                    if (AlarmChange !=null)
                    {
                        // If a handler throws, the field is not updated and the next identical
                        // write raises the event again.
                        AlarmChange(SystemEnum.AlarmEnum.Abnormal, this.ScaleNo, value);
                    }
                    _Abnormal = value;
                }
            }
        }

        /// <summary>
        /// 稳定超时
        /// </summary>
        public bool StableTimeOut
        {
            get { return _StableTimeOut; }
            set
            {
                if (_StableTimeOut != value)
                {
                    if (AlarmChange != null)
                    {
                        // StableTimeOut maps to AlarmEnum.StableTimeOut with this scale's number.
                        AlarmChange(SystemEnum.AlarmEnum.StableTimeOut, this.ScaleNo, value);
                    }
                    _StableTimeOut = value;
                }
            }
        }

        /// <summary>
        /// 电机过载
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
                        // Scale motor overload uses AlarmEnum.MotorOverload directly, whereas
                        // MachineAlarm sends OtherAlarm with a MachineAlarmEnum member.
                        AlarmChange(SystemEnum.AlarmEnum.MotorOverload, this.ScaleNo, value);
                    }
                    _MotorOverload = value;
                }
            }
        }

        #endregion

    }
}
