/*
 * Holds one record tying a work order and batch to a tank number and lot number. It is four plain
 * get/set properties with no validation or other behavior.
 */
namespace AutoScale.Model
{
    public class WorkOrderTankLotModel
    {
        private string _WorkOrderNo;
        /// <summary>
        /// 工單
        /// </summary>
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; }
        }
        /// <summary>
        /// Batch and tank number default to 0 until set, and the two strings default to null.
        /// </summary>
        private int _Batch;
        /// <summary>
        /// 批次
        /// </summary>
        public int Batch
        {
            get { return _Batch; }
            set { _Batch = value; }
        }
        private int _TankNo;
        /// <summary>
        /// 槽號
        /// </summary>
        public int TankNo
        {
            get { return _TankNo; }
            set { _TankNo = value; }
        }
        private string _LotNo;
        /// <summary>
        /// 鍍號
        /// </summary>
        public string LotNo
        {
            get { return _LotNo; }
            set { _LotNo = value; }
        }
    }
}
