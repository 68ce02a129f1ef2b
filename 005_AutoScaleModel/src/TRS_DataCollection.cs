/*
 * Records one sampled row of a run, keyed by an index, a work order number and a batch. Each row
 * also carries set values for time, temperature and speed, and the measured and theoretical
 * readings taken with them. Every field is initialized, numbers to 0 and the work order to an
 * empty string, so a fresh record can be read or stored without null checks. The properties only
 * pass values through, and no reading is computed from another here.
 */
namespace AutoScale.Model
{
    public class TRS_DataCollection
    {
        //索引
        private int _TRS_Index = 0;
        /// <summary>
        /// Starts at 0, and nothing in the class assigns or increments it, so any uniqueness
        /// depends on the code that creates the rows.
        /// </summary>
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

        //设定时间
        private decimal _TRS_SetTime = 0;
        public decimal TRS_SetTime
        {
            get { return _TRS_SetTime; }
            set { _TRS_SetTime = value; }
        }

        //设定温度
        private decimal _TRS_SetTemperature = 0;
        public decimal TRS_SetTemperature
        {
            get { return _TRS_SetTemperature; }
            set { _TRS_SetTemperature = value; }
        }

        //目标转速
        private decimal _TRS_TargetSpeed = 0;
        public decimal TRS_TargetSpeed
        {
            get { return _TRS_TargetSpeed; }
            set { _TRS_TargetSpeed = value; }
        }


        //时间
        private decimal _TRS_Time = 0;
        public decimal TRS_Time
        {
            get { return _TRS_Time; }
            set { _TRS_Time = value; }
        }

        //设定温度：sn
        private decimal _TRS_Sn = 0;
        /// <summary>
        /// Stored apart from TRS_SetTemperature and TRS_tisn, although their comments also describe
        /// a set temperature. The three are never synchronized here, so each must be written on its
        /// own.
        /// </summary>
        public decimal TRS_Sn
        {
            get { return _TRS_Sn; }
            set { _TRS_Sn = value; }
        }

        //设定搏锤:current
        private decimal _TRS_CurrentRPM = 0;
        public decimal TRS_CurrentRPM
        {
            get { return _TRS_CurrentRPM; }
            set { _TRS_CurrentRPM = value; }
        }


        //温度:
        private decimal _TRS_tin = 0;
        public decimal TRS_tin
        {
            get { return _TRS_tin; }
            set { _TRS_tin = value; }
        }

        //设定温度:tisn
        private decimal _TRS_tisn = 0;
        public decimal TRS_tisn
        {
            get { return _TRS_tisn; }
            set { _TRS_tisn = value; }
        }

        //理论温度:tipn
        private decimal _TRS_tipn = 0;
        public decimal TRS_tipn
        {
            get { return _TRS_tipn; }
            set { _TRS_tipn = value; }
        }


        //理论搏锤: GEN
        private decimal _TRS_Gen = 0;
        /// <summary>
        /// TRS_Gen, TRS_Gan and TRS_Gon are three independent decimals with no computed link
        /// between them.
        /// </summary>
        public decimal TRS_Gen
        {
            get { return _TRS_Gen; }
            set { _TRS_Gen = value; }
        }

        //理论搏锤:gan
        private decimal _TRS_Gan = 0;
        public decimal TRS_Gan
        {
            get { return _TRS_Gan; }
            set { _TRS_Gan = value; }
        }

        //理论搏锤:gon
        private decimal _TRS_Gon = 0;
        public decimal TRS_Gon
        {
            get { return _TRS_Gon; }
            set { _TRS_Gon = value; }
        }


    }
}
