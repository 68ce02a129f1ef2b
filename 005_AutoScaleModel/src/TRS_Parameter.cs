/*
 * Carries the settings for a run, selected by index, work order number and batch. These are a low
 * and a high rotating speed with their durations, the interval between switching, the speed
 * increment range, and the coefficients C and Gn. As a field-backed data holder it starts with
 * zeros and an empty work order, and it applies none of these values itself.
 */
namespace AutoScale.Model
{
    public class TRS_Parameter
    {
        //索引
        private int _TRS_Index = 0;
        public int TRS_Index
        {
            get { return _TRS_Index; }
            set { _TRS_Index = value; }
        }

        //工单号
        private string _TRS_WorkOrderNo = "";
        public string TRS_WorkOrderNo
        {
            get { return _TRS_WorkOrderNo; }
            set { _TRS_WorkOrderNo = value; }
        }

        //批次
        private int _TRS_Batch = 0;
        public int TRS_Batch
        {
            get { return _TRS_Batch; }
            set { _TRS_Batch = value; }
        }

        //低速转速
        private decimal _TRS_LowSpeed = 0;
        /// <summary>
        /// Nothing requires TRS_LowSpeed to be below TRS_HighSpeed or the times to be positive, and
        /// a default of zero is kept as is.
        /// </summary>
        public decimal TRS_LowSpeed
        {
            get { return _TRS_LowSpeed; }
            set { _TRS_LowSpeed = value; }
        }

        //低速时间
        private decimal _TRS_LowTime = 0;
        public decimal TRS_LowTime
        {
            get { return _TRS_LowTime; }
            set { _TRS_LowTime = value; }
        }

        //高速转速
        private decimal _TRS_HighSpeed = 0;
        public decimal TRS_HighSpeed
        {
            get { return _TRS_HighSpeed; }
            set { _TRS_HighSpeed = value; }
        }

        //高速时间
        private decimal _TRS_HighTime = 0;
        public decimal TRS_HighTime
        {
            get { return _TRS_HighTime; }
            set { _TRS_HighTime = value; }
        }

        //高低速变化间隔
        private decimal _TRS_IntervalTime = 0;
        public decimal TRS_IntervalTime
        {
            get { return _TRS_IntervalTime; }
            set { _TRS_IntervalTime = value; }
        }


        //搏锤增量范围
        private decimal _TRS_RotateSpeedChangeRange = 0;
        /// <summary>
        /// No sign or bound is applied, so a negative range is kept exactly as assigned.
        /// </summary>
        public decimal TRS_RotateSpeedChangeRange
        {
            get { return _TRS_RotateSpeedChangeRange; }
            set { _TRS_RotateSpeedChangeRange = value; }
        }


        //系数C
        private decimal _TRS_C = 0;
        public decimal TRS_C
        {
            get { return _TRS_C; }
            set { _TRS_C = value; }
        }

        //系数GN
        private decimal _TRS_Gn = 0;
        public decimal TRS_Gn
        {
            get { return _TRS_Gn; }
            set { _TRS_Gn = value; }
        }

    }
}
