/*
 * Describes one step of a batch. It holds the set time and temperature, the current time,
 * temperature and rotating speed, and their theoretical counterparts. It also holds the
 * deviations, the rise speeds, the speed increment and the output speed. All of this lives in
 * fields initialized to 0, or to an empty string for the work order, and each property is a direct
 * read and write. Deviations, rise speeds and the output are not derived inside the class, so the
 * code that fills a step must compute them before storing it.
 */
namespace AutoScale.Model
{
    public class TRS_StepData
    {
        /// <summary>
        /// 记录索引
        /// </summary>
        private int _Index = 0;
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        /// <summary>
        /// 工单号
        /// </summary>
        private string _WorkOrderNo = "";
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; }
        }

        /// <summary>
        /// 批次
        /// </summary>
        private int _Batch = 0;
        public int Batch
        {
            get { return _Batch; }
            set { _Batch = value; }
        }

        /// <summary>
        /// 设定时间
        /// </summary>
        private decimal _SetTime = 0;
        public decimal SetTime
        {
            get { return _SetTime; }
            set { _SetTime = value; }
        }

        /// <summary>
        /// 设定温度
        /// </summary>
        private decimal _SetTemperature = 0;
        public decimal SetTemperature
        {
            get { return _SetTemperature; }
            set { _SetTemperature = value; }
        }

        /// <summary>
        /// 当前时间
        /// </summary>
        private decimal _CurrentTime = 0;
        public decimal CurrentTime
        {
            get { return _CurrentTime; }
            set { _CurrentTime = value; }
        }

        /// <summary>
        /// 当前搏锤转速
        /// </summary>
        private decimal _CurrentRotateSpeed = 0;
        public decimal CurrentRotateSpeed
        {
            get { return _CurrentRotateSpeed; }
            set { _CurrentRotateSpeed = value; }
        }

        /// <summary>
        /// 当前温度
        /// </summary>
        private decimal _CurrentTemperature = 0;
        /// <summary>
        /// CurrentTemperature and TheoreticalTemperature are independent, and TemperatureDeviation
        /// does not update when either one changes.
        /// </summary>
        public decimal CurrentTemperature
        {
            get { return _CurrentTemperature; }
            set { _CurrentTemperature = value; }
        }

        /// <summary>
        /// 理论搏锤转速
        /// </summary>
        private decimal _TheoreticalRotateSpeed = 0;
        public decimal TheoreticalRotateSpeed
        {
            get { return _TheoreticalRotateSpeed; }
            set { _TheoreticalRotateSpeed = value; }
        }

        /// <summary>
        /// 理论温度
        /// </summary>
        private decimal _TheoreticalTemperature = 0;
        public decimal TheoreticalTemperature
        {
            get { return _TheoreticalTemperature; }
            set { _TheoreticalTemperature = value; }
        }

        /// <summary>
        /// 理论升温速度
        /// </summary>
        private decimal _TheoreticalTemperatureRiseSpeed = 0;
        public decimal TheoreticalTemperatureRiseSpeed
        {
            get { return _TheoreticalTemperatureRiseSpeed; }
            set { _TheoreticalTemperatureRiseSpeed = value; }
        }

        /// <summary>
        /// 温度偏差
        /// </summary>
        private decimal _TemperatureDeviation = 0;
        /// <summary>
        /// Stored exactly as assigned, with no sign convention enforced. For a theoretical 80 and a
        /// current 78, a caller may store 2 or -2, and either value reads back unchanged.
        /// </summary>
        public decimal TemperatureDeviation
        {
            get { return _TemperatureDeviation; }
            set { _TemperatureDeviation = value; }
        }

        /// <summary>
        /// 升温速度
        /// </summary>
        private decimal _TemperatureRiseSpeed = 0;
        public decimal TemperatureRiseSpeed
        {
            get { return _TemperatureRiseSpeed; }
            set { _TemperatureRiseSpeed = value; }
        }

        /// <summary>
        /// 升温速度偏差
        /// </summary>
        private decimal _TemperatureRiseSpeedDeviation = 0;
        /// <summary>
        /// Likewise holds a value supplied by the caller, and nothing here subtracts
        /// TheoreticalTemperatureRiseSpeed from TemperatureRiseSpeed.
        /// </summary>
        public decimal TemperatureRiseSpeedDeviation
        {
            get { return _TemperatureRiseSpeedDeviation; }
            set { _TemperatureRiseSpeedDeviation = value; }
        }

        /// <summary>
        /// 搏锤增量
        /// </summary>
        private decimal _RotateSpeedAdd = 0;
        public decimal RotateSpeedAdd
        {
            get { return _RotateSpeedAdd; }
            set { _RotateSpeedAdd = value; }
        }

        /// <summary>
        /// 搏锤出力
        /// </summary>
        private decimal _OutPutRotateSpeed = 0;
        /// <summary>
        /// OutPutRotateSpeed is not the sum of CurrentRotateSpeed and RotateSpeedAdd unless the
        /// caller sets it that way, for example 300 plus 20 stored as 320. No clamp to a speed
        /// range is applied here.
        /// </summary>
        public decimal OutPutRotateSpeed
        {
            get { return _OutPutRotateSpeed; }
            set { _OutPutRotateSpeed = value; }
        }

    }
}
