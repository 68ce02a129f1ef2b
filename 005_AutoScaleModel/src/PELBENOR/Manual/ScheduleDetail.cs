/*
 * Holds one schedule row for manual weighing: work order, recipe and material codes, a batch
 * count, an integer order state and an integer display flag. All are plain properties without
 * change events. Strings start empty and integers at zero.
 */
using System;

namespace AutoScale.Model.PELBENOR.Manual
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
        /// OrderState is a bare integer; no values are defined or checked here, so its meaning
        /// comes from the code that sets and reads it.
        /// </summary>
        private Int32 _OrderState = 0;
        /// <summary>
        /// 状态
        /// </summary>
        public Int32 OrderState
        {
            get { return _OrderState; }
            set { _OrderState = value; }
        }

        /// <summary>
        /// isShow is an Int32 rather than a bool, so any integer can be stored, and this class
        /// attaches no meaning to any particular value.
        /// </summary>
        private Int32 _isShow = 0;
        /// <summary>
        /// 按钮显示标识
        /// </summary>
        public Int32 isShow
        {
            get { return _isShow; }
            set { _isShow = value; }
        }
    }
}
