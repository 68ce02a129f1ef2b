/*
 * Holds the settings of one machine: company, machine ID, two IP strings, type and mode flags, and
 * a bucket count. String fields start as string.Empty and integer fields as 0, so a new instance
 * has no null members.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 机台信息model
    /// </summary>
    public class MachineModel
    {
        private string _Corp = string.Empty;

        /// <summary>
        /// 公司代码
        /// </summary>
        public string Corp
        {
            get { return _Corp; }
            set { _Corp = value; }
        }

        private int _MachineID = 0;
        /// <summary>
        /// 机台代码
        /// </summary>
        public int MachineID
        {
            get { return _MachineID; }
            set { _MachineID = value; }
        }


        /// <summary>
        /// IP and DBIP are two separate strings; neither is filled in from the other.
        /// </summary>
        private string _IP = string.Empty;
        /// <summary>
        /// 机台ip即 data base plc ip
        /// </summary>
        public string IP
        {
            get { return _IP; }
            set { _IP = value; }
        }

        private string _DBIP = string.Empty;
        /// <summary>
        /// plc ip
        /// </summary>
        public string DBIP
        {
            get { return _DBIP; }
            set { _DBIP = value; }
        }

        private int _MachineType = 0;
        /// <summary>
        /// 机台類型
        /// </summary>
        public int MachineType
        {
            get { return _MachineType; }
            set { _MachineType = value; }
        }

        /// <summary>
        /// An int that holds a 0/1 flag; the setter accepts any integer, so values other than 0 and
        /// 1 are not rejected here.
        /// </summary>
        private int _FunctionType = 0;
        /// <summary>
        /// 机台功能類型(0:称量禁能  1:称量使能)
        /// </summary>
        public int FunctionType
        {
            get { return _FunctionType; }
            set { _FunctionType = value; }
        }

        /// <summary>
        /// Same 0/1 int convention as FunctionType, also without a range check.
        /// </summary>
        private int _OnLineManualScaleType = 0;
        /// <summary>
        /// 机台功能類型( 0:线边停用  1:线边启用)
        /// </summary>
        public int OnLineManualScaleType
        {
            get { return _OnLineManualScaleType; }
            set { _OnLineManualScaleType = value; }
        }

        /// <summary>
        /// A plain count that starts at 0; negative values are not rejected.
        /// </summary>
        private int _MSBucketNum = 0;
        /// <summary>
        /// 桶数
        /// </summary>
        public int MSBucketNum
        {
            get { return _MSBucketNum; }
            set { _MSBucketNum = value; }
        }
    }
}
