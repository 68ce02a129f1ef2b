/*
 * Tracks three alarm flags for one bucket (metering timeout, metering overproof and low level) and
 * reports each change through AlarmChange with its alarm type, the bucket number and the new
 * state. Writes that leave a flag unchanged are ignored, so subscribers see only transitions.
 */
using CustomScale.Business.Common.SystemManage;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;

namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// 配料桶报警
    /// </summary>
    public class BucketAlarm
    {
        /// <summary>
        /// Alarm发生变化事件处理器
        /// </summary>
        /// <param name="AlarmType">报警类型</param>
        /// <param name="BucketNo">报警位置</param>
        /// <param name="AlarmFlag">TRUE[报警]FALSE[解除]</param>
        public delegate void AlarmChangeEventArgs(SystemEnum.AlarmEnum AlarmType, int BucketNo, bool AlarmFlag);
        /// <summary>
        /// Raised from a setter before its backing field is updated, so a handler that reads the
        /// property still sees the previous state.
        /// </summary>
        public event AlarmChangeEventArgs AlarmChange;
        public int BucketNo { get; set; }

        #region Bucket Alarm
        //计量超时
        private bool _MeteringTimeout = false;
        //计量超差
        private bool _MeteringOverproof = false;
        //低料位       
        private bool _BelowLowLevel = false;
        #endregion

        /// <summary>
        /// The number is read at each AlarmChange call, so reassigning BucketNo later changes what
        /// following events report.
        /// </summary>
        public BucketAlarm(int BucketNo)
        {
            this.BucketNo = BucketNo;
        }


        #region Bucket Alarm

        /// <summary>
        /// 计量超时
        /// </summary>
        public bool MeteringTimeout
        {
            get { return _MeteringTimeout; }
            set
            {
                if (_MeteringTimeout != value)
                {
                    if (AlarmChange != null)
                    {
                        // If a handler throws, the assignment below is skipped and the flag keeps
                        // its old value, so the next write of the same value raises the event
                        // again.
                        AlarmChange(SystemEnum.AlarmEnum.TimeOut, this.BucketNo, value);
                    }
                    _MeteringTimeout = value;
                }
            }
        }

        /// <summary>
        /// 计量超差
        /// </summary>
        public bool MeteringOverproof
        {
            get { return _MeteringOverproof; }
            set
            {
                if (_MeteringOverproof != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported as MeasuringSurplus; true means the alarm is raised and false
                        // that it is cleared.
                        AlarmChange(SystemEnum.AlarmEnum.MeasuringSurplus, this.BucketNo, value);
                    }
                    _MeteringOverproof = value;
                }
            }
        }

        /// <summary>
        /// 料斗低料位
        /// </summary>
        public bool BelowLowLevel
        {
            get { return _BelowLowLevel; }
            set
            {
                if (_BelowLowLevel != value)
                {
                    if (AlarmChange !=null)
                    {
                        // Reported as LowLevel with the bucket number; clearing the flag sends the
                        // same type with false.
                        AlarmChange(SystemEnum.AlarmEnum.LowLevel, this.BucketNo, value);
                    }
                    _BelowLowLevel = value;
                }
            }
        }
        #endregion
    }
}
