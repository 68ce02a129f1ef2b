/*
 * Tracks seventeen whole-machine alarm flags for one machine number, from failed barrel and
 * emergency stop through conveyor overloads to low hydraulic pressure. On an actual change, each
 * setter raises AlarmChange with AlarmEnum.OtherAlarm, the MachineAlarmEnum member of the same
 * name, MachineNo and the new state, and then stores the flag. Writes that leave a flag unchanged
 * do nothing, so subscribers see only transitions, and the MachineAlarmEnum value tells them which
 * flag moved.
 */
using CustomScale.Business.Common.SystemManage;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;

namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// 整机报警
    /// </summary>
    public class MachineAlarm
    {
        #region Alarm  Event

        /// <summary>
        /// Alarm发生变化事件处理器
        /// </summary>
        /// <param name="AlarmType">报警类型</param>
        /// <param name="MachineAlarmType">整机报警类型</param>
        /// <param name="MachineNo">报警位置</param>
        /// <param name="AlarmFlag">TRUE[报警]FALSE[解除]</param>
        public delegate void AlarmChangeEventArgs(SystemEnum.AlarmEnum AlarmType, SystemEnum.MachineAlarmEnum MachineAlarmType, int MachineNo, bool AlarmFlag);
        /// <summary>
        /// Raised before the backing field changes, so a handler reading the flag sees the previous
        /// state; the AlarmEnum argument is always OtherAlarm here and the MachineAlarmEnum
        /// argument identifies the flag.
        /// </summary>
        public event AlarmChangeEventArgs AlarmChange;

        #endregion

        #region Machine Alarm
        //故障料桶
        private bool _FailureBarrel = false;
        //急停
        private bool _EmergencyStop = false;
        //吊车异常
        private bool _AbnormalLifting = false;
        //PLC通讯异常
        private bool _PLC_Communication_PLC = false;
        //电机过载
        private bool _MotorOverload = false;
        //料桶不足
        private bool _BarrelInsufficient = false;
        //料桶排放
        private bool _BarrelDischarge = false;
        //送料位置
        private bool _DeliveryLocation = false;
        //手动非法
        private bool _ManualIllegal = false;
        //皮带输送机过载
        private bool _ConveyorOverload = false;
        //辊道输送机过载
        private bool _RollerConveyorOverload = false;
        //异常辊道输送机过载
        private bool _AbnormalRollerConveyorOverload = false;
        //总重超差
        private bool _TotalWeightOverproof = false;
        //排除推杆气缸
        private bool _TroubleshootingPushRodCylinder = false;
        //垛料超时
        private bool _StackingTimeout = false;
        //料桶超重
        private bool _Bucketout = false;
        //液压力不足
        private bool _LiquidStressShortage = false;
        #endregion

        /// <summary>
        /// The number given here is read by every later AlarmChange call through MachineNo.
        /// </summary>
        public MachineAlarm(int MachineNo)
        {
            this.MachineNo = MachineNo;
        }

        /// <summary>
        /// Settable after construction; events raised afterwards report the new number, and earlier
        /// ones are not sent again.
        /// </summary>
        public int MachineNo { get; set; }

        #region Machine Alarm

        /// <summary>
        /// 故障料桶
        /// </summary>
        public bool FailureBarrel
        {
            get { return _FailureBarrel; }
            set
            {
                // Comparing first means writing the same state repeatedly raises nothing; only a
                // change from false to true or from true to false is reported.
                if (_FailureBarrel != value)
                {
                    if (AlarmChange !=null)
                    {
                        // FailureBarrel is reported under OtherAlarm; true raises the alarm and
                        // false clears it.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.FailureBarrel, this.MachineNo, value);
                    }
                    // Stored only after the handlers return; if one throws, the flag stays
                    // unchanged and the next identical write raises the event again.
                    _FailureBarrel = value;
                }
            }
        }

        /// <summary>
        /// 急停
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
                        // Shares its name with MBucketStationOtherAlarm.EmergencyStop but is
                        // reported with OtherAlarm and a MachineAlarmEnum value instead of a
                        // numeric ID.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.EmergencyStop, this.MachineNo, value);
                    }
                    _EmergencyStop = value;
                }
            }
        }

        /// <summary>
        /// 吊车异常
        /// </summary>
        public bool AbnormalLifting
        {
            get { return _AbnormalLifting; }
            set
            {
                if (_AbnormalLifting != value)
                {
                    if (AlarmChange !=null)
                    {
                        // Reported as MachineAlarmEnum.AbnormalLifting together with this
                        // machine's number.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.AbnormalLifting, this.MachineNo, value);
                    }
                    _AbnormalLifting = value;
                }
            }
        }

        /// <summary>
        /// PLC通讯异常
        /// </summary>
        public bool PLC_Communication_PLC
        {
            get { return _PLC_Communication_PLC; }
            set
            {
                if (_PLC_Communication_PLC != value)
                {
                    if (AlarmChange !=null)
                    {
                        // The flag and its enum member share the name PLC_Communication_PLC, so
                        // keep them paired when renaming either one.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.PLC_Communication_PLC, this.MachineNo, value);
                    }
                    _PLC_Communication_PLC = value;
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
                    if (AlarmChange !=null)
                    {
                        // Machine-level motor overload; ScaleAlarm and MBucketStationOtherAlarm
                        // have their own MotorOverload flags, which report under different alarm
                        // types.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.MotorOverload, this.MachineNo, value);
                    }
                    _MotorOverload = value;
                }
            }
        }

        /// <summary>
        /// 料桶不足
        /// </summary>
        public bool BarrelInsufficient
        {
            get { return _BarrelInsufficient; }
            set
            {
                if (_BarrelInsufficient != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported as MachineAlarmEnum.BarrelInsufficient; false clears the alarm
                        // with the same enum pair.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.BarrelInsufficient, this.MachineNo, value);
                    }
                    _BarrelInsufficient = value;
                }
            }
        }

        /// <summary>
        /// 料桶排放
        /// </summary>
        public bool BarrelDischarge
        {
            get { return _BarrelDischarge; }
            set
            {
                if (_BarrelDischarge != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported as MachineAlarmEnum.BarrelDischarge only when the state
                        // actually changes.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.BarrelDischarge, this.MachineNo, value);
                    }
                    _BarrelDischarge = value;
                }
            }
        }

        /// <summary>
        /// 送料位置
        /// </summary>
        public bool DeliveryLocation
        {
            get { return _DeliveryLocation; }
            set
            {
                if (_DeliveryLocation != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported as MachineAlarmEnum.DeliveryLocation with the current
                        // MachineNo.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.DeliveryLocation, this.MachineNo, value);
                    }
                    _DeliveryLocation = value;
                }
            }
        }

        /// <summary>
        /// 手动非法
        /// </summary>
        public bool ManualIllegal
        {
            get { return _ManualIllegal; }
            set
            {
                if (_ManualIllegal != value)
                {
                    if (AlarmChange !=null)
                    {
                        // Reported as MachineAlarmEnum.ManualIllegal; a handler reading
                        // ManualIllegal during the event still sees the old value.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.ManualIllegal, this.MachineNo, value);
                    }
                    _ManualIllegal = value;
                }
            }
        }

        /// <summary>
        /// 皮带输送机过载
        /// </summary>
        public bool ConveyorOverload
        {
            get { return _ConveyorOverload; }
            set
            {
                if (_ConveyorOverload != value)
                {
                    if (AlarmChange !=null)
                    {
                        // Belt conveyor overload, kept apart from the two roller conveyor flags
                        // below, each with its own enum member.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.ConveyorOverload, this.MachineNo, value);
                    }
                    _ConveyorOverload = value;
                }
            }
        }

        /// <summary>
        /// 辊道输送机过载
        /// </summary>
        public bool RollerConveyorOverload
        {
            get { return _RollerConveyorOverload; }
            set
            {
                if (_RollerConveyorOverload != value)
                {
                    if (AlarmChange !=null)
                    {
                        // Reported as MachineAlarmEnum.RollerConveyorOverload, distinct from the
                        // abnormal roller conveyor flag.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.RollerConveyorOverload, this.MachineNo, value);
                    }
                    _RollerConveyorOverload = value;
                }
            }
        }

        /// <summary>
        /// 异常辊道输送机过载
        /// </summary>
        public bool AbnormalRollerConveyorOverload
        {
            get { return _AbnormalRollerConveyorOverload; }
            set
            {
                if (_AbnormalRollerConveyorOverload != value)
                {
                    if (AlarmChange !=null)
                    {
                        // Reported as MachineAlarmEnum.AbnormalRollerConveyorOverload; both roller
                        // flags can be active at once because each has its own field.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.AbnormalRollerConveyorOverload, this.MachineNo, value);
                    }
                    _AbnormalRollerConveyorOverload = value;
                }
            }
        }

        /// <summary>
        /// 总重超差
        /// </summary>
        public bool TotalWeightOverproof
        {
            get { return _TotalWeightOverproof; }
            set
            {
                if (_TotalWeightOverproof != value)
                {
                    if (AlarmChange !=null)
                    {
                        // Reported as MachineAlarmEnum.TotalWeightOverproof with the machine
                        // number and the new state.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.TotalWeightOverproof, this.MachineNo, value);
                    }
                    _TotalWeightOverproof = value;
                }
            }
        }

        /// <summary>
        /// 排除推杆气缸
        /// </summary>
        public bool TroubleshootingPushRodCylinder
        {
            get { return _TroubleshootingPushRodCylinder; }
            set
            {
                if (_TroubleshootingPushRodCylinder != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported as MachineAlarmEnum.TroubleshootingPushRodCylinder; unchanged
                        // writes are ignored.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.TroubleshootingPushRodCylinder, this.MachineNo, value);
                    }
                    _TroubleshootingPushRodCylinder = value;
                }
            }
        }

        /// <summary>
        /// 垛料超时
        /// </summary>
        public bool StackingTimeout
        {
            get { return _StackingTimeout; }
            set
            {
                if (_StackingTimeout != value)
                {
                    if (AlarmChange != null)
                    {
                        // Reported as MachineAlarmEnum.StackingTimeout, and the flag is stored
                        // after the event.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.StackingTimeout, this.MachineNo, value);
                    }
                    _StackingTimeout = value;
                }
            }
        }

        /// <summary>
        /// 料桶超重
        /// </summary>
        public bool Bucketout
        {
            get { return _Bucketout; }
            set
            {
                if (_Bucketout != value)
                {
                    if (AlarmChange !=null)
                    {
                        // Reported as MachineAlarmEnum.Bucketout with the machine number.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.Bucketout, this.MachineNo, value);
                    }
                    _Bucketout = value;
                }
            }
        }

        /// <summary>
        /// 液压力不足
        /// </summary>
        public bool LiquidStressShortage
        {
            get { return _LiquidStressShortage; }
            set
            {
                if (_LiquidStressShortage != value)
                {
                    if (AlarmChange !=null)
                    {
                        // Reported as MachineAlarmEnum.LiquidStressShortage; like every flag here,
                        // it starts false, so the first write of true raises the alarm.
                        AlarmChange(SystemEnum.AlarmEnum.OtherAlarm, SystemEnum.MachineAlarmEnum.LiquidStressShortage, this.MachineNo, value);
                    }
                    _LiquidStressShortage = value;
                }
            }
        }
        #endregion 
    }
}
