/*
 * Holds the settings of a manual weighing test screen: the zero band's upper and lower limits, how
 * many stable readings are needed at zero and under load, whether taring happens when a load is
 * placed, and a bucket auto-close time. All are plain fields with no checks. The stability counts
 * are stored as decimal, not int.
 */
namespace AutoScale.Model.ManualPC
{
    /// <summary>
    /// 手动测试界面参数
    /// </summary>
    public class ManualWeightingParam
    {
        /// <summary>
        /// Nothing keeps ZeroLowerlimit at or below ZeroUpperlimit; both start at 0 until assigned.
        /// </summary>
        private decimal _zeroupperlimit;
        private decimal _zerolowerlimit;
        private decimal _zerostabletimes;
        private decimal _weightstabletimes;
        private bool _ismanualtare;
        private decimal _bucketautoclosetime;

        /// <summary>
        /// 零位上限
        /// </summary>		
        public decimal ZeroUpperlimit { get => _zeroupperlimit; set => _zeroupperlimit = value; }
        /// <summary>
        /// 零位下限
        /// </summary>		
        public decimal ZeroLowerlimit { get => _zerolowerlimit; set => _zerolowerlimit = value; }
        /// <summary>
        /// 零位稳定次数
        /// </summary>		
        public decimal ZeroStableTimes { get => _zerostabletimes; set => _zerostabletimes = value; }
        /// <summary>
        /// 称重稳定次数
        /// </summary>		
        public decimal WeightStableTimes { get => _weightstabletimes; set => _weightstabletimes = value; }
        /// <summary>
        /// 上秤是否自动去皮
        /// </summary>		
        public bool IsManualTare { get => _ismanualtare; set => _ismanualtare = value; }

        /// <summary>
        /// Defaults to 0 like the other decimals. This class fixes no unit for the time.
        /// </summary>
        public decimal BucketAutoCloseTime { get => _bucketautoclosetime; set => _bucketautoclosetime = value; }
    }
}
