/*
 * Carries one work-order batch record as plain get/set properties over private fields, with no
 * checks or logic between them. Strings start empty, numbers at zero, Disturb at false, and
 * CreateTime at the local time the object is built.
 */
using System;

namespace AutoScale.Model
{
    public class WorkOrderAutoFlowModel
    {
        //工单批次批次id
        private long _id;
        public long ID
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _hgroup = "";
        /// <summary>
        /// Setters accept null, so the empty-string default holds only until a caller assigns null.
        /// </summary>
        public string HGroup
        {
            get { return _hgroup; }
            set { _hgroup = value; }
        }
        private string _workorderno = "";
        public string WorkOrderNo
        {
            get { return _workorderno; }
            set { _workorderno = value; }
        }
        //工单批次
        private int _batch = 0;
        public int Batch
        {
            get { return _batch; }
            set { _batch = value; }
        }
        //通道号
        private string _channelno = "";
        public string ChannelNo
        {
            get { return _channelno; }
            set { _channelno = value; }
        }
        //速度
        private int _speed = 0;
        public int Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }
        //间隔时间
        private decimal _intervalsecond = 0;
        /// <summary>
        /// Decimal rather than int, so fractional intervals such as 0.5 seconds are kept exactly.
        /// </summary>
        public decimal IntervalSecond
        {
            get { return _intervalsecond; }
            set { _intervalsecond = value; }
        }
        private decimal _realtimevalue = 0;
        public decimal RealTimeValue
        {
            get { return _realtimevalue; }
            set { _realtimevalue = value; }
        }
        private bool _disturb = false;
        public bool Disturb
        {
            get { return _disturb; }
            set { _disturb = value; }
        }
        //截距
        private decimal _intercept = 0;
        public decimal Intercept
        {
            get { return _intercept; }
            set { _intercept = value; }
        }
        //斜率
        private decimal _slope = 0;
        /// <summary>
        /// Stored as decimal like Intercept, so the pair keeps the decimal digits the caller
        /// assigns without binary rounding.
        /// </summary>
        public decimal Slope
        {
            get { return _slope; }
            set { _slope = value; }
        }
        /// <summary>
        /// Read from DateTime.Now once per construction, so each instance records its own creation
        /// moment in local time unless the setter overwrites it.
        /// </summary>
        private DateTime _createtime = DateTime.Now;
        public DateTime CreateTime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }
    }
}
