/*
 * Holds one schedule row linking a work order number, recipe number and material code with a total
 * batch count and the current batch. All of these are plain properties that raise no change
 * events. Strings start empty and counters at zero.
 */
using System;

namespace AutoScale.Model.PELBENOR.Line
{
    public class ScheduleDetail
    {
        private string _WorkCommandNo = "";
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkCommandNo
        {
            get { return _WorkCommandNo; }
            set { _WorkCommandNo = value; }
        }

        private string _FormulaNo = "";
        /// <summary>
        /// 配方编号
        /// </summary>
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set { _FormulaNo = value; }
        }

        private string _MaterialNo = "";
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNo
        {
            get { return _MaterialNo; }
            set { _MaterialNo = value; }
        }

        private Int32 _Batch = 0;
        /// <summary>
        /// 批数
        /// </summary>
        public Int32 Batch
        {
            get { return _Batch; }
            set { _Batch = value; }
        }

        /// <summary>
        /// CurrentBatch is not compared with Batch here, so any consistency between the two
        /// counters is left to the code that fills the row.
        /// </summary>
        private Int32 _CurrentBatch = 0;
        /// <summary>
        /// 当前批次
        /// </summary>
        public Int32 CurrentBatch
        {
            get { return _CurrentBatch; }
            set { _CurrentBatch = value; }
        }
    }
}
