/*
 * Tracks which alarms are active across a fixed set of alarm sources and turns them into display
 * text and outgoing notifications. The constructor creates 48 bucket alarms, 24 scale alarms, 2
 * machine alarms, 12 station alarms and one other station alarm, and subscribes every one of them
 * to one of four handlers. Each handler builds a dictionary key and a language code from the alarm
 * type and unit number. It adds the entry to ImportantAlarm when the flag is set or removes it
 * when the flag is cleared, then calls AlarmChange to rebuild ErrorMassage, and then raises
 * ScaleAlarmEvent. Exceptions inside a handler are written to the log and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Common;
using System.Windows.Threading;
using SystemManage = VELRINIX.MicroScale.Business.Common.SystemManage;
//
// 文件说明：报警
//


namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// Serves as a bindable view model: ErrorMassage and PCAlarm raise PropertyChanged, so a WPF
    /// view bound to them refreshes when alarms come and go.
    /// </summary>
    public class AlarmNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one subscriber is attached; with no
        /// subscribers the call does nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Starts empty, so a bound view shows no alarm text until a handler or AlarmChange fills
        /// it.
        /// </summary>
        private string _ErrorMassage = "";
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged,
        /// so each partial step of the rebuild in AlarmChange is announced to bound views.
        /// </summary>
        public  string ErrorMassage
        {
            get
            {
                return _ErrorMassage;
            }
            set
            {              
                _ErrorMassage = value;
                OnPropertyChanged("ErrorMassage");
            }
        }


        #region 报警发布
        /// <summary>
        /// 重要报警发生消除时通知
        /// </summary>
        public delegate void ScaleAlarmEventArgs(SystemManage.SystemEnum.AlarmEnum AlarmType,int BucketNo ,int ScaleNo, bool AlarmFlag,
        string AlarmNo, object obj);
        /// <summary>
        /// Raised by every handler after ImportantAlarm and ErrorMassage have been updated. A
        /// bucket handler passes the scale number as 0, a scale handler passes the bucket number as
        /// 0, and machine and station handlers pass 0 for both. Every call in this class passes
        /// null for obj.
        /// </summary>
        public event ScaleAlarmEventArgs ScaleAlarmEvent;

        /// <summary>
        /// Holds one entry per active alarm. Bucket and scale keys are the alarm type name plus a
        /// three-digit number, such as "TimeOut005". Machine keys are the type name plus "AG", the
        /// machine number and a two-digit code. Station keys are the language code, such as
        /// "SC012". The handlers add and remove entries, and AlarmChange reads the values.
        /// </summary>
        public Dictionary<string, AlarmValue> ImportantAlarm;
        #endregion
          
        /// <summary>
        /// 首段下料取消事件
        /// </summary>
        public delegate void FirstScaleBatchCannelEventArgs();
        public event FirstScaleBatchCannelEventArgs FirstScaleBatchCannelEvent;


        /// <summary>
        /// Holds one bucket alarm for each bucket, numbered 1 to 48. The constructor subscribes
        /// each instance to BucketAlarm_AlarmChange. An instance assigned through a setter later is
        /// not subscribed, so its changes would not reach ImportantAlarm.
        /// </summary>
        public BucketAlarm BucketAlarm_NO_01
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_02
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_03
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_04
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_05
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_06
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_07
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_08
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_09
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_10
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_11
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_12
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_13
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_14
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_15
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_16
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_17
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_18
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_19
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_20
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_21
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_22
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_23
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_24
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_25
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_26
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_27
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_28
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_29
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_30
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_31
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_32
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_33
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_34
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_35
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_36
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_37
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_38
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_39
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_40
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_41
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_42
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_43
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_44
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_45
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_46
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_47
        {
            get;
            set;
        }
        public BucketAlarm BucketAlarm_NO_48
        {
            get;
            set;
        }

        /// <summary>
        /// Holds one scale alarm for each scale, numbered 1 to 24. The constructor subscribes each
        /// to ScaleAlarm_AlarmChange, and the same rule about later replacement applies as for the
        /// bucket alarms.
        /// </summary>
        public ScaleAlarm ScaleAlarm_NO_01
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_02
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_03
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_04
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_05
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_06
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_07
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_08
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_09
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_10
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_11
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_12
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_13
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_14
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_15
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_16
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_17
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_18
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_19
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_20
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_21
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_22
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_23
        {
            get;
            set;
        }
        public ScaleAlarm ScaleAlarm_NO_24
        {
            get;
            set;
        }

        /// <summary>
        /// Holds two machine alarms, numbered 1 and 2, and both report through
        /// MachineAlarm_AlarmChange.
        /// </summary>
        public MachineAlarm MachineAlarm_NO_01
        {
            get;
            set;
        }
        public MachineAlarm MachineAlarm_NO_02
        {
            get;
            set;
        }

        /// <summary>
        /// Holds twelve station alarms, numbered 1 to 12, and all of them report through
        /// MAlarmChange.
        /// </summary>
        public MBucketStationAlarm MBucketStationAlarm_NO_01
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_02
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_03
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_04
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_05
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_06
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_07
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_08
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_09
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_10
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_11
        {
            get;
            set;
        }
        public MBucketStationAlarm MBucketStationAlarm_NO_12
        {
            get;
            set;
        }
        
        /// <summary>
        /// Shares MAlarmChange with the numbered station alarms, so its entries use the same "SC"
        /// keys and can coincide with theirs when the numbers match.
        /// </summary>
        public MBucketStationOtherAlarm MBucketStationOtherAlarm
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AlarmNotify()
            : base()
        {
            // The dictionary is created before any subscription below, so it already exists by the
            // time any handler can run.
            ImportantAlarm = new Dictionary<string, AlarmValue>();
            // Each constructor receives the number that matches its property name. Because every
            // bucket shares one handler, the handler can tell buckets apart only by the number
            // carried in the event.
            BucketAlarm_NO_01 = new BucketAlarm(1);
            BucketAlarm_NO_02 = new BucketAlarm(2);
            BucketAlarm_NO_03 = new BucketAlarm(3);
            BucketAlarm_NO_04 = new BucketAlarm(4);
            BucketAlarm_NO_05 = new BucketAlarm(5);
            BucketAlarm_NO_06 = new BucketAlarm(6);
            BucketAlarm_NO_07 = new BucketAlarm(7);
            BucketAlarm_NO_08 = new BucketAlarm(8);
            BucketAlarm_NO_09 = new BucketAlarm(9);
            BucketAlarm_NO_10 = new BucketAlarm(10);
            BucketAlarm_NO_11 = new BucketAlarm(11);
            BucketAlarm_NO_12 = new BucketAlarm(12);
            BucketAlarm_NO_13 = new BucketAlarm(13);
            BucketAlarm_NO_14 = new BucketAlarm(14);
            BucketAlarm_NO_15 = new BucketAlarm(15);
            BucketAlarm_NO_16 = new BucketAlarm(16);
            BucketAlarm_NO_17 = new BucketAlarm(17);
            BucketAlarm_NO_18 = new BucketAlarm(18);
            BucketAlarm_NO_19 = new BucketAlarm(19);
            BucketAlarm_NO_20 = new BucketAlarm(20);
            BucketAlarm_NO_21 = new BucketAlarm(21);
            BucketAlarm_NO_22 = new BucketAlarm(22);
            BucketAlarm_NO_23 = new BucketAlarm(23);
            BucketAlarm_NO_24 = new BucketAlarm(24);
            BucketAlarm_NO_25 = new BucketAlarm(25);
            BucketAlarm_NO_26 = new BucketAlarm(26);
            BucketAlarm_NO_27 = new BucketAlarm(27);
            BucketAlarm_NO_28 = new BucketAlarm(28);
            BucketAlarm_NO_29 = new BucketAlarm(29);
            BucketAlarm_NO_30 = new BucketAlarm(30);
            BucketAlarm_NO_31 = new BucketAlarm(31);
            BucketAlarm_NO_32 = new BucketAlarm(32);
            BucketAlarm_NO_33 = new BucketAlarm(33);
            BucketAlarm_NO_34 = new BucketAlarm(34);
            BucketAlarm_NO_35 = new BucketAlarm(35);
            BucketAlarm_NO_36 = new BucketAlarm(36);
            BucketAlarm_NO_37 = new BucketAlarm(37);
            BucketAlarm_NO_38 = new BucketAlarm(38);
            BucketAlarm_NO_39 = new BucketAlarm(39);
            BucketAlarm_NO_40 = new BucketAlarm(40);
            BucketAlarm_NO_41 = new BucketAlarm(41);
            BucketAlarm_NO_42 = new BucketAlarm(42);
            BucketAlarm_NO_43 = new BucketAlarm(43);
            BucketAlarm_NO_44 = new BucketAlarm(44);
            BucketAlarm_NO_45 = new BucketAlarm(45);
            BucketAlarm_NO_46 = new BucketAlarm(46);
            BucketAlarm_NO_47 = new BucketAlarm(47);
            BucketAlarm_NO_48 = new BucketAlarm(48);
            // All 48 bucket alarms feed one handler. Changing the signature of
            // BucketAlarm_AlarmChange therefore means changing the AlarmChange delegate of
            // BucketAlarm to match.
            BucketAlarm_NO_01.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_02.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_03.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_04.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_05.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_06.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_07.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_08.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_09.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_10.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_11.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_12.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_13.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_14.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_15.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_16.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_17.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_18.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_19.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_20.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_21.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_22.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_23.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_24.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_25.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_26.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_27.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_28.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_29.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_30.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_31.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_32.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_33.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_34.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_35.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_36.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_37.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_38.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_39.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_40.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_41.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_42.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_43.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_44.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_45.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_46.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_47.AlarmChange += BucketAlarm_AlarmChange;
            BucketAlarm_NO_48.AlarmChange += BucketAlarm_AlarmChange;

            // Scale alarms are numbered 1 to 24 in the same pattern as the buckets.
            ScaleAlarm_NO_01 = new ScaleAlarm(1);
            ScaleAlarm_NO_02 = new ScaleAlarm(2);
            ScaleAlarm_NO_03 = new ScaleAlarm(3);
            ScaleAlarm_NO_04 = new ScaleAlarm(4);
            ScaleAlarm_NO_05 = new ScaleAlarm(5);
            ScaleAlarm_NO_06 = new ScaleAlarm(6);
            ScaleAlarm_NO_07 = new ScaleAlarm(7);
            ScaleAlarm_NO_08 = new ScaleAlarm(8);
            ScaleAlarm_NO_09 = new ScaleAlarm(9);
            ScaleAlarm_NO_10 = new ScaleAlarm(10);
            ScaleAlarm_NO_11 = new ScaleAlarm(11);
            ScaleAlarm_NO_12 = new ScaleAlarm(12);
            ScaleAlarm_NO_13 = new ScaleAlarm(13);
            ScaleAlarm_NO_14 = new ScaleAlarm(14);
            ScaleAlarm_NO_15 = new ScaleAlarm(15);
            ScaleAlarm_NO_16 = new ScaleAlarm(16);
            ScaleAlarm_NO_17 = new ScaleAlarm(17);
            ScaleAlarm_NO_18 = new ScaleAlarm(18);
            ScaleAlarm_NO_19 = new ScaleAlarm(19);
            ScaleAlarm_NO_20 = new ScaleAlarm(20);
            ScaleAlarm_NO_21 = new ScaleAlarm(21);
            ScaleAlarm_NO_22 = new ScaleAlarm(22);
            ScaleAlarm_NO_23 = new ScaleAlarm(23);
            ScaleAlarm_NO_24 = new ScaleAlarm(24);
            // All 24 scale alarms feed the single ScaleAlarm_AlarmChange handler.
            ScaleAlarm_NO_01.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_02.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_03.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_04.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_05.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_06.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_07.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_08.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_09.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_10.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_11.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_12.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_13.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_14.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_15.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_16.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_17.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_18.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_19.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_20.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_21.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_22.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_23.AlarmChange += ScaleAlarm_AlarmChange;
            ScaleAlarm_NO_24.AlarmChange += ScaleAlarm_AlarmChange;

            // Only two machine alarms are created. The handler formats the machine number with one
            // digit, which fits this count.
            MachineAlarm_NO_01 = new MachineAlarm(1);
            MachineAlarm_NO_02 = new MachineAlarm(2);
            MachineAlarm_NO_01.AlarmChange += MachineAlarm_AlarmChange;
            MachineAlarm_NO_02.AlarmChange += MachineAlarm_AlarmChange;

            // Station alarms are numbered 1 to 12. The number given here is separate from the
            // integer that MAlarmChange receives as AlarmNo.
            MBucketStationAlarm_NO_01 = new MBucketStationAlarm(1);
            MBucketStationAlarm_NO_02 = new MBucketStationAlarm(2);
            MBucketStationAlarm_NO_03 = new MBucketStationAlarm(3);
            MBucketStationAlarm_NO_04 = new MBucketStationAlarm(4);
            MBucketStationAlarm_NO_05 = new MBucketStationAlarm(5);
            MBucketStationAlarm_NO_06 = new MBucketStationAlarm(6);
            MBucketStationAlarm_NO_07 = new MBucketStationAlarm(7);
            MBucketStationAlarm_NO_08 = new MBucketStationAlarm(8);
            MBucketStationAlarm_NO_09 = new MBucketStationAlarm(9);
            MBucketStationAlarm_NO_10 = new MBucketStationAlarm(10);
            MBucketStationAlarm_NO_11 = new MBucketStationAlarm(11);
            MBucketStationAlarm_NO_12 = new MBucketStationAlarm(12);
            // Station alarms share MAlarmChange, which keys entries by the number carried in the
            // event rather than by the sender.
            MBucketStationAlarm_NO_01.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_02.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_03.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_04.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_05.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_06.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_07.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_08.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_09.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_10.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_11.AlarmChange += MAlarmChange;
            MBucketStationAlarm_NO_12.AlarmChange += MAlarmChange;
            
            // Created without a number, and subscribed to the same station handler as the numbered
            // station alarms.
            MBucketStationOtherAlarm = new MBucketStationOtherAlarm();
            MBucketStationOtherAlarm.AlarmChange += MAlarmChange;
        }

        /// <summary>
        /// Handles a bucket alarm being set or cleared. For example, BucketNo 5 with TimeOut gives
        /// the key "TimeOut005", AlarmNo "AA005", language code "AA000" and fixed text "NO.05". An
        /// alarm type not listed in the switch leaves AlarmNo and LanCode empty but still updates
        /// the dictionary under its own key.
        /// </summary>
        void BucketAlarm_AlarmChange(SystemManage.SystemEnum.AlarmEnum AlarmType, int BucketNo, bool AlarmFlag)
        {
            try
            {
                // The key joins the type name and the padded number. This lets one bucket hold
                // several alarm types at once, and it lets a clear find exactly the entry its
                // matching set created.
                string MsgInfo = AlarmType.ToString() + string.Format("{0:000}", BucketNo);
                string LanCode = "";
                string AlarmNo = "";
                switch(AlarmType)
                {
                    case SystemManage.SystemEnum.AlarmEnum.TimeOut:
                        AlarmNo = "AA" + string.Format("{0:000}", BucketNo);
                        LanCode = "AA000";
                        break;
                    case SystemManage.SystemEnum.AlarmEnum.MeasuringSurplus:
                        AlarmNo = "AB" + string.Format("{0:000}", BucketNo);
                        LanCode = "AB000";
                        break;
                    case SystemManage.SystemEnum.AlarmEnum.LowLevel:
                        AlarmNo = "AH" + string.Format("{0:000}", BucketNo);
                        LanCode = "AH000";
                        break;
                }
                // A repeated set keeps the first entry and a clear with no matching entry changes
                // nothing. AlarmChange and the event still run on every call, even when the
                // dictionary did not change.
                if (AlarmFlag)
                {
                    if (!(ImportantAlarm.ContainsKey(MsgInfo)))
                    {
                        ImportantAlarm.Add(MsgInfo, new AlarmValue() { FixedText = string.Format("NO.{0:00}", BucketNo), LanguageCode = LanCode });
                    }
                }
                else
                {
                    if (ImportantAlarm.ContainsKey(MsgInfo))
                    {
                        ImportantAlarm.Remove(MsgInfo);
                    }
                }
                // The text is rebuilt before the event is raised, so a subscriber that reads
                // ErrorMassage already sees the current alarms.
                AlarmChange();
                //报警发生事件驱动
                if (ScaleAlarmEvent != null)
                {
                    // Bucket alarms report their number in the bucket position and 0 as the scale.
                    // An exception thrown by a subscriber is caught by the catch below and logged,
                    // and any later subscribers are not invoked.
                    ScaleAlarmEvent(AlarmType, BucketNo, 0, AlarmFlag, AlarmNo, null);
                }

            }
            catch (Exception ex)
            { Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); }
        }

        /// <summary>
        /// Works like the bucket handler but with scale codes. For example, ScaleNo 12 with
        /// MotorOverload gives the key "MotorOverload012", AlarmNo "AC012", language code "AC000"
        /// and fixed text "NO.12".
        /// </summary>
        void ScaleAlarm_AlarmChange(SystemManage.SystemEnum.AlarmEnum AlarmType, int ScaleNo, bool AlarmFlag)
        {
            try
            {
                string MsgInfo = AlarmType.ToString() + string.Format("{0:000}", ScaleNo);
                string LanCode = "";
                string AlarmNo = "";
                switch (AlarmType)
                {
                    case SystemManage.SystemEnum.AlarmEnum.ScaleWeightChecking:
                        AlarmNo = "AD" + string.Format("{0:000}", ScaleNo);
                        LanCode = "AD000";
                        break;
                    case SystemManage.SystemEnum.AlarmEnum.MotorOverload:
                        AlarmNo = "AC" + string.Format("{0:000}", ScaleNo);
                        LanCode = "AC000";
                        break;
                    case SystemManage.SystemEnum.AlarmEnum.Abnormal:
                        AlarmNo = "AE" + string.Format("{0:000}", ScaleNo);
                        LanCode = "AE000";
                        break;
                    case SystemManage.SystemEnum.AlarmEnum.StableTimeOut:
                        AlarmNo = "AF" + string.Format("{0:000}", ScaleNo);
                        LanCode = "AF000";
                        break;
                }
                // Duplicate sets and unmatched clears are ignored, as in the bucket handler, and
                // the display is rebuilt either way.
                if (AlarmFlag)
                {
                    if (!(ImportantAlarm.ContainsKey(MsgInfo)))
                    {
                        ImportantAlarm.Add(MsgInfo, new AlarmValue() { FixedText = string.Format("NO.{0:00}", ScaleNo), LanguageCode = LanCode });
                    }
                }
                else
                {
                    if (ImportantAlarm.ContainsKey(MsgInfo))
                    {
                        ImportantAlarm.Remove(MsgInfo);
                    }
                }
                AlarmChange();
                //报警发生事件驱动
                if (ScaleAlarmEvent != null)
                {
                    // The scale number goes in the third position and the bucket position is 0, so
                    // subscribers can tell which kind of unit raised the alarm.
                    ScaleAlarmEvent(AlarmType, 0, ScaleNo, AlarmFlag, AlarmNo, null);
                }

            }
            catch (Exception ex)
            { Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); }
        }
        /// <summary>
        /// Builds all three strings from the machine number and the numeric value of the machine
        /// alarm type. For example, machine 2 with a type whose value is 3 gives LanCode "AG103",
        /// AlarmNo "AG203" and the key "&lt;AlarmType&gt;AG203". The language code always has "1"
        /// in the machine position, so both machines look up the same text resource, while AlarmNo
        /// and the key keep them apart.
        /// </summary>
        void MachineAlarm_AlarmChange(SystemManage.SystemEnum.AlarmEnum AlarmType, SystemManage.SystemEnum.MachineAlarmEnum MachineAlarmType, int MachineNo, bool AlarmFlag)
        {
            try
            {
                string LanCode = "AG1" + string.Format("{0:00}", (int)MachineAlarmType);
                string AlarmNo = "AG" + string.Format("{0:0}", MachineNo) + string.Format("{0:00}", (int)MachineAlarmType);
                string MsgInfo = AlarmType.ToString() + "AG"+ string.Format("{0:0}", MachineNo) + string.Format("{0:00}", (int)MachineAlarmType);
                if (AlarmFlag)
                {
                    if (!(ImportantAlarm.ContainsKey(MsgInfo)))
                    {
                        AlarmValue av = new AlarmValue();
                        // Machine 1 gets no number prefix, so its displayed line begins with a
                        // space. Machine 2 shows "NO.02".
                        av.FixedText = MachineNo > 1 ? string.Format("NO.{0:00}", MachineNo) : "";
                        av.LanguageCode = LanCode;
                        ImportantAlarm.Add(MsgInfo,av );
                    }
                }
                else
                {
                    if (ImportantAlarm.ContainsKey(MsgInfo))
                    {
                        ImportantAlarm.Remove(MsgInfo);
                    }
                }
                AlarmChange();
                //报警发生事件驱动
                if (ScaleAlarmEvent != null)
                {
                    // Both unit positions are 0, so subscribers identify the machine and alarm
                    // kind only through the AlarmNo string.
                    ScaleAlarmEvent(AlarmType, 0, 0, AlarmFlag, AlarmNo, null);
                }

            }
            catch (Exception ex)
            { Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); }
        }
        /// <summary>
        /// Handles station alarms, where AlarmNo is an integer code rather than a unit index. For
        /// MBucketStationAlarm and MBucketStationOtherAlarm the code becomes "SC" plus three
        /// digits; for example, 7 becomes "SC007". That string serves as the dictionary key, the
        /// language code and the AlarmNo passed on, so two sources that report the same code share
        /// one entry.
        /// </summary>
        void MAlarmChange(SystemManage.SystemEnum.AlarmEnum AlarmType,int AlarmNo, bool AlarmFlag)
        {
            try
            {
                string LanCode = "";
                switch(AlarmType)
                {
                    case SystemManage.SystemEnum.AlarmEnum.MBucketStationAlarm:
                    case SystemManage.SystemEnum.AlarmEnum.MBucketStationOtherAlarm:
                        LanCode = "SC" + string.Format("{0:000}", AlarmNo);
                        break;
                }
                
                // Whichever source sets a code first creates the entry, and a clear from any
                // source with that code removes it.
                if (AlarmFlag)
                {
                    if (!(ImportantAlarm.ContainsKey(LanCode)))
                    {
                        ImportantAlarm.Add(LanCode, new AlarmValue() { FixedText = "", LanguageCode = LanCode });
                    }
                }
                else 
                {
                    if (ImportantAlarm.ContainsKey(LanCode))
                    {
                        ImportantAlarm.Remove(LanCode);
                    }
                }
                AlarmChange();
                //报警发生事件驱动,转储满自解除报警除外
                if (AlarmNo != 999 && ScaleAlarmEvent != null)
                {
                    ScaleAlarmEvent(AlarmType, 0, 0, AlarmFlag, LanCode, null);
                }
            }
            catch (Exception ex)
            { Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); }
        }

        /////PC关机
        private bool _PCAlarm = false;
        /// <summary>
        /// Unlike ErrorMassage, this setter raises PropertyChanged only when the value actually
        /// changes. Nothing in this class sets it.
        /// </summary>
        public bool PCAlarm
        {
            get
            {
                return _PCAlarm;
            }
            set
            {
                if (_PCAlarm != value)
                {
                    _PCAlarm = value;
                    OnPropertyChanged("PCAlarm");
                }
            }
        }
        /// <summary>
        /// 报警变更显示
        /// </summary>
        public void AlarmChange()
        {
            // Rebuilds ErrorMassage from every entry in ImportantAlarm. Each entry becomes its
            // fixed text, a space and the text resource found for its language code, and entries
            // are separated by commas.
            try
            {
                // The text is cleared and then appended to piece by piece. Each assignment raises
                // PropertyChanged, so N entries cause 2N notifications in total. For example, 3
                // entries give one for the clear, two for commas and three for entries, which
                // makes 6.
                ErrorMassage = "";
                foreach (AlarmValue av in ImportantAlarm.Values)
                {
                    // The first entry always adds at least a space, so the text is no longer
                    // empty. Every later entry is therefore preceded by a comma.
                    if (ErrorMassage != "")
                    {
                        ErrorMassage += ",";
                    }
                    // A null fixed text or language code, or a resource that cannot be found,
                    // contributes an empty string. For example, bucket 5 with TimeOut shows "NO.05
                    // " followed by the resource found for "AA000". The resource object is turned
                    // into text by string concatenation.
                    ErrorMassage += (av.FixedText == null ? "" : av.FixedText) + " " + (av.LanguageCode == null ? "" : Application.Current.TryFindResource(av.LanguageCode) == null ? "" : Application.Current.TryFindResource(av.LanguageCode));
                }
            }
            catch (Exception ex)
            { Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); }
        }
        /// <summary>
        /// Releases nothing: the handler subscriptions made in the constructor and the entries in
        /// ImportantAlarm remain after it is called.
        /// </summary>
        public void Dispose()
        {

        }

    }
}
