/*
 * Records one batch of a work order with a numeric ID, the work order number, the batch number and
 * a creation time, as plain properties.
 */
using System;

namespace AutoScale.Model.PELBENOR.Line
{
    /// <summary>
    /// 工单批条码实体
    /// </summary>
    public class WorkOrderBatchCodeModel
    {
        private Int32 _ID = 0;
        /// <summary>
        /// ID
        /// </summary>
        public Int32 ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _WorkOrderNo = "";
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; }
        }

        private Int32 _Batch = 0;
        /// <summary>
        /// 生产批次
        /// </summary>
        public Int32 Batch
        {
            get { return _Batch; }
            set { _Batch = value; }
        }

        /// <summary>
        /// CreateTime defaults to the local time at which the object is constructed, not when it is
        /// saved; assign it explicitly to record another moment.
        /// </summary>
        private DateTime _CreateTime = DateTime.Now;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return _CreateTime; }
            set { _CreateTime = value; }
        }
    }
}
