/*
 * Holds the parameter set for one filling machine channel, identified by ID, Corp, MachineID,
 * MachineCode and ChannelNo. Beside those keys it carries settings for a big and a small motor:
 * speed, frequency and reduction ratio. It also has timed speed stages from first through inching,
 * each with an angle and an inertia time, plus a big-motor action angle and an intelligent-model
 * flag. Every setting field has an initializer, so a newly constructed object already holds a
 * complete default set. No property validates or derives anything.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 番茄酱-VAT灌装机-参数对象
    /// </summary>
    public class MachineVATParametersModel
    {
        /// <summary>
        /// 主键值
        /// </summary>		
        private long _id;
        /// <summary>
        /// The identifying fields have no initializers. Corp and ChannelNo start null, and the
        /// nullable MachineID and MachineCode also start null rather than 0, so an unassigned
        /// machine can be told apart from machine 0.
        /// </summary>
        private string _corp;
        /// <summary>
        /// 灌装机ID
        /// </summary>		
        private int? _machineid;
        /// <summary>
        /// 灌装机编号
        /// </summary>		
        private int? _machinecode;
        /// <summary>
        /// 灌装机通道
        /// </summary>		
        private string _channelno;
        /// <summary>
        /// 主键值
        /// </summary>		
        public long ID
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Corp
        {
            get { return _corp; }
            set { _corp = value; }
        }
        /// <summary>
        /// 灌装机ID
        /// </summary>		
        public int? MachineID
        {
            get { return _machineid; }
            set { _machineid = value; }
        }
        /// <summary>
        /// 灌装机编号
        /// </summary>		
        public int? MachineCode
        {
            get { return _machinecode; }
            set { _machinecode = value; }
        }
        /// <summary>
        /// 灌装机通道
        /// </summary>		
        public string ChannelNo
        {
            get { return _channelno; }
            set { _channelno = value; }
        }
        /// <summary>
        /// Both motors default to 1400 RPM. The big motor also has a frequency window, 15 to 75 Hz
        /// by default, set by the next two fields, while the small motor has a single frequency of
        /// 50 Hz.
        /// </summary>
        private int _bigmotorrpm = 1400;
        /// <summary>
        /// 大电机转速RPM
        /// </summary>		
        public int BigMotorRPM
        {
            get { return _bigmotorrpm; }
            set { _bigmotorrpm = value; }
        }
        /// <summary>
        /// The setters accept any pair of values, including a low frequency above the high one.
        /// Only the defaults, 75 and 15, keep the high value above the low.
        /// </summary>
        private int _bigmotorhighfreouency = 75;
        /// <summary>
        /// 大电机最高频率Hz
        /// </summary>		
        public int BigMotorHighFreouency
        {
            get { return _bigmotorhighfreouency; }
            set { _bigmotorhighfreouency = value; }
        }
        private int _bigmotorlowfreouency = 15;
        /// <summary>
        /// 大电机最低频率Hz
        /// </summary>		
        public int BigMotorLowFreouency
        {
            get { return _bigmotorlowfreouency; }
            set { _bigmotorlowfreouency = value; }
        }
        /// <summary>
        /// Reduction ratios are whole numbers, 20 for the big motor against 90 for the small one by
        /// default.
        /// </summary>
        private int _bigmotorreductionratio = 20;
        /// <summary>
        /// 大电机减速比
        /// </summary>		
        public int BigMotorReductionRatio
        {
            get { return _bigmotorreductionratio; }
            set { _bigmotorreductionratio = value; }
        }
        private int _smallmotorrpm = 1400;
        /// <summary>
        /// 小电机转速RPM
        /// </summary>		
        public int SmallMotorRPM
        {
            get { return _smallmotorrpm; }
            set { _smallmotorrpm = value; }
        }
        private int _smallmotorfreouency = 50;
        /// <summary>
        /// 小电机频率Hz
        /// </summary>		
        public int SmallMotorFreouency
        {
            get { return _smallmotorfreouency; }
            set { _smallmotorfreouency = value; }
        }
        private int _smallmotorreductionratio = 90;
        /// <summary>
        /// 小电机减速比
        /// </summary>		
        public int SmallMotorReductionRatio
        {
            get { return _smallmotorreductionratio; }
            set { _smallmotorreductionratio = value; }
        }
        /// <summary>
        /// Stage speeds default to a falling sequence: 150 for the first stage, 50 for the second,
        /// 3 for the third and 1 for inching (InchingSpeed).
        /// </summary>
        private decimal _firstspeed = 150m;
        /// <summary>
        /// 第一段速度
        /// </summary>		
        public decimal FirstSpeed
        {
            get { return _firstspeed; }
            set { _firstspeed = value; }
        }
        /// <summary>
        /// There is no timing field for the first stage. Timing is stored only from the second
        /// stage on, with defaults of 6 for the second, 3 for the third and 3 for inching
        /// (InchingTime).
        /// </summary>
        private decimal _secondtime = 6m;
        /// <summary>
        /// 第二段计时
        /// </summary>		
        public decimal SecondTime
        {
            get { return _secondtime; }
            set { _secondtime = value; }
        }
        private decimal _secondspeed = 50;
        /// <summary>
        /// 第二段速度
        /// </summary>		
        public decimal SecondSpeed
        {
            get { return _secondspeed; }
            set { _secondspeed = value; }
        }
        private decimal _thirdtime = 3;
        /// <summary>
        /// 第三段计时
        /// </summary>		
        public decimal ThirdTime
        {
            get { return _thirdtime; }
            set { _thirdtime = value; }
        }
        private decimal _thirdspeed = 3;
        /// <summary>
        /// 第三段速度
        /// </summary>		
        public decimal ThirdSpeed
        {
            get { return _thirdspeed; }
            set { _thirdspeed = value; }
        }
        private decimal _inchingtime = 3;
        /// <summary>
        /// 缓落计时
        /// </summary>		
        public decimal InchingTime
        {
            get { return _inchingtime; }
            set { _inchingtime = value; }
        }
        private decimal _inchingspeed = 1;
        /// <summary>
        /// 缓落速度
        /// </summary>		
        public decimal InchingSpeed
        {
            get { return _inchingspeed; }
            set { _inchingspeed = value; }
        }
        /// <summary>
        /// Angle defaults also fall by stage: 2 for the first, 1 for the second and 0.5 for the
        /// third. There is no inching angle, and BigMotorAngle is a separate value that defaults to
        /// 1.
        /// </summary>
        private decimal _firstangle = 2;
        /// <summary>
        /// 第一段角度
        /// </summary>		
        public decimal FirstAngle
        {
            get { return _firstangle; }
            set { _firstangle = value; }
        }
        /// <summary>
        /// Inertia times default to 150 for the first two stages, then 3 for the third and 1 for
        /// inching (InchingInertia). The fields are decimals, so fractional times are kept as
        /// given.
        /// </summary>
        private decimal _firstinertia = 150;
        /// <summary>
        /// 第一段惯量时间
        /// </summary>		
        public decimal FirstInertia
        {
            get { return _firstinertia; }
            set { _firstinertia = value; }
        }
        private decimal _secondangle = 1;
        /// <summary>
        /// 第二段角度
        /// </summary>		
        public decimal SecondAngle
        {
            get { return _secondangle; }
            set { _secondangle = value; }
        }
        private decimal _secondinertia = 150;
        /// <summary>
        /// 第二段惯量时间
        /// </summary>		
        public decimal SecondInertia
        {
            get { return _secondinertia; }
            set { _secondinertia = value; }
        }
        private decimal _thirdangle = 0.5m;
        /// <summary>
        /// 第三段角度
        /// </summary>		
        public decimal ThirdAngle
        {
            get { return _thirdangle; }
            set { _thirdangle = value; }
        }
        private decimal _thirdinertia = 3;
        /// <summary>
        /// 第三段惯量时间
        /// </summary>		
        public decimal ThirdInertia
        {
            get { return _thirdinertia; }
            set { _thirdinertia = value; }
        }
        private decimal _inchinginertia = 1;
        /// <summary>
        /// 缓降惯量时间
        /// </summary>		
        public decimal InchingInertia
        {
            get { return _inchinginertia; }
            set { _inchinginertia = value; }
        }
        private decimal _bigmotorangle = 1;
        /// <summary>
        /// 大电机动作角度
        /// </summary>		
        public decimal BigMotorAngle
        {
            get { return _bigmotorangle; }
            set { _bigmotorangle = value; }
        }
        /// <summary>
        /// Defaults to true, so a new instance is marked for the intelligent filling model unless a
        /// caller clears the flag.
        /// </summary>
        private bool _intelligentflag = true;
        
        /// <summary>
        /// 智能灌装模型标记
        /// </summary>		
        public bool IntelligentFlag
        {
            get { return _intelligentflag; }
            set { _intelligentflag = value; }
        }
    }
}
