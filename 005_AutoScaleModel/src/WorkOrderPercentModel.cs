/*
 * Holds one work order record as plain data: an ID, a work order number, a batch and two flags,
 * each behind a get/set property over a private field with no validation.
 */
namespace AutoScale.Model
{
    public class WorkOrderPercentModel
    {
        private long _id;
        public long ID
        {
            set { _id = value; }
            get { return _id; }
        }
        private string _workorderno;
        public string WorkOrderNo
        {
            set { _workorderno = value; }
            get { return _workorderno; }
        }
        private int _batch = 0;
        public int Batch
        {
            set { _batch = value; }
            get { return _batch; }
        }

        /// <summary>
        /// Both flags start false, and Batch starts at zero, until a caller sets them.
        /// </summary>
        private bool _isvalid = false;
        public bool IsValid
        {
            set { _isvalid = value; }
            get { return _isvalid; }
        }
        private bool _isstatistics = false;
        public bool IsStatistics
        {
            set { _isstatistics = value; }
            get { return _isstatistics; }
        }

        /// <summary>
        /// Defaults to local time at construction, not DateTime.MinValue.
        /// </summary>
        private System.DateTime _createtime = System.DateTime.Now;
        public System.DateTime CreateTime
        {
            set { _createtime = value; }
            get { return _createtime; }
        }
    }
}
