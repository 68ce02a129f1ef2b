/*
 * Holds the parameter set of a platform scale: over- and under-weight alarm margins, zero-point
 * limits, zero and weight stabilization times, the manual or automatic tare switch and a preset
 * accumulated weight. All values are decimals or a bool that default to zero or false, and the
 * properties store them without range checks, so keeping limits ordered or values non-negative is
 * up to whoever fills the object.
 */
namespace PCManualScale.Model
{
    /// <summary>
    /// 电子称参数设置-平台秤Model层
    /// </summary>
    public class PlatformScaleModel
    {
        /// <summary>
        /// With the default 0 the alarm margin is zero, so only an exact weight falls inside it.
        /// </summary>
        private decimal _OverproofUp=0;
        /// <summary>
        /// 超标报警值-绝对值(单位为Kg,即绝对值为0.5表示重量容差值为0.5Kg),公差值+
        /// </summary>
        public decimal OverproofUp
        {
            get { return _OverproofUp; }
            set { _OverproofUp = value; }
        }

        private decimal _OverproofDown=0;
        /// <summary>
        /// 欠重报警值-绝对值(单位为Kg,即绝对值为0.5表示重量容差值为0.5Kg),公差值-
        /// </summary>
        public decimal  OverproofDown
        {
            get { return _OverproofDown; }
            set { _OverproofDown = value; }
        }

        /// <summary>
        /// Typed decimal even though the comment says integer, so fractional values are accepted
        /// and kept as given.
        /// </summary>
        private decimal _ZeroUpperlimit=0;
        /// <summary>
        /// 零点上限(整数)
        /// </summary>
        public decimal  ZeroUpperlimit
        {
            get { return _ZeroUpperlimit; }
            set { _ZeroUpperlimit = value; }
        }

        private decimal _ZeroLowerlimit=0;
        /// <summary>
        /// 零点下限(整数)
        /// </summary>
        public decimal  ZeroLowerlimit
        {
            get { return _ZeroLowerlimit; }
            set { _ZeroLowerlimit = value; }
        }

        private decimal _ZeroStableTimes=0;
        /// <summary>
        /// 零点稳定时间(秒)
        /// </summary>
        public decimal  ZeroStableTimes
        {
            get { return _ZeroStableTimes; }
            set { _ZeroStableTimes = value; }
        }

        private decimal _WeightStableTimes=0;
        /// <summary>
        /// 重量稳定时间(秒)
        /// </summary>
        public decimal  WeightStableTimes
        {
            get { return _WeightStableTimes; }
            set { _WeightStableTimes = value; }
        }

        /// <summary>
        /// Defaults to false, which means automatic tare.
        /// </summary>
        private bool _IsManualTare = false;
        /// <summary>
        /// 手动去皮开关-true:手动去皮 false:自动去皮
        /// </summary>
        public bool IsManualTare
        {
            get { return _IsManualTare; }
            set { _IsManualTare = value; }
        }

        /// <summary>
        /// The backing field is public, so PreSumWeight can be changed through either name with the
        /// same effect.
        /// </summary>
        public decimal  _PreSumWeight = 0;
        /// <summary>
        /// 前置累计重量
        /// </summary>
        public decimal PreSumWeight
        {
            get { return _PreSumWeight; }
            set { _PreSumWeight = value; }
        }

    }
}
