/*
 * Holds the values of a current production run: formula number and name, work order, batch
 * progress, shift and production state. Each property simply passes through to its field, so the
 * model neither formats values nor relates them to one another.
 */
namespace AutoScale.Model
{
    public class LEDBoardModel
    {
        /// <summary>
        /// 配方编号
        /// </summary>
        private string _FormulaNo;
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set { _FormulaNo = value; }
        }

        /// <summary>
        /// 配方名称
        /// </summary>
        private string _FormulaName;
        public string FormulaName
        {
            get { return _FormulaName; }
            set { _FormulaName = value; }
        }

        /// <summary>
        /// 工单编号
        /// </summary>
        private string _WorkOrderNo;
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; }
        }

        /// <summary>
        /// current batch
        /// </summary>
        private int _CurBatch;
        /// <summary>
        /// No check ties CurBatch to Batch, so a current batch of 0 or one above Batch is stored
        /// unchanged.
        /// </summary>
        public int CurBatch
        {
            get { return _CurBatch; }
            set { _CurBatch = value; }
        }

        /// <summary>
        /// batch value
        /// </summary>
        private int _Batch;
        public int Batch
        {
            get { return _Batch; }
            set { _Batch = value; }
        }

        /// <summary>
        /// 班组
        /// </summary>
        private string _ShiftName;
        public string ShiftName
        {
            get { return _ShiftName; }
            set { _ShiftName = value; }
        }

        /// <summary>
        /// 当前生产状态
        /// </summary>
        private ProductionState _ProductionState;
        /// <summary>
        /// A new instance reports ProStart, because an enum field defaults to value 0, which is the
        /// first member declared.
        /// </summary>
        public ProductionState ProductionState
        {
            get { return _ProductionState; }
            set { _ProductionState = value; }
        }
    }
}
