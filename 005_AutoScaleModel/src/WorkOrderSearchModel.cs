/*
 * Holds the work-order search filters: company, machine, work order, formula code, an order-date
 * range and a state. The date bounds are strings, so this model does not check their format or
 * order. MachineID is a non-nullable int that reads 0 when unset, while each string filter stays
 * null until assigned.
 */
namespace AutoScale.Model
{
    public class WorkOrderSearchModel
    {
        private string _Corp;
        /// <summary>
        /// 公司代码
        /// </summary>
        public string Corp
        {
            get { return _Corp; }
            set { _Corp = value; }
        }

        private int _MachineID;
        /// <summary>
        /// 机台号
        /// </summary>
        public int MachineID
        {
            get { return _MachineID; }
            set { _MachineID = value; }
        }

        private string _WorkOrderNo;
        /// <summary>
        /// 工單號
        /// </summary>
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; }
        }

        private string _FormulaCode;
        /// <summary>
        /// 配方號
        /// </summary>
        public string FormulaCode
        {
            get { return _FormulaCode; }
            set { _FormulaCode = value; }
        }

        /// <summary>
        /// The date bounds are free text and independent of each other; any parsing and comparison
        /// happens outside this class.
        /// </summary>
        private string _OrderDateFrom;
        /// <summary>
        /// 工單日期(Start)
        /// </summary>
        public string OrderDateFrom
        {
            get { return _OrderDateFrom; }
            set { _OrderDateFrom = value; }
        }

        private string _OrderDateTo;
        /// <summary>
        /// 工單日期(End)
        /// </summary>
        public string OrderDateTo
        {
            get { return _OrderDateTo; }
            set { _OrderDateTo = value; }
        }

        /// <summary>
        /// A string here, while the WorkOrder result row holds OrderState as an int, so the filter
        /// value must be converted when it is compared with results.
        /// </summary>
        private string _OrderState;
        /// <summary>
        /// 工單狀態
        /// </summary>
        public string OrderState
        {
            get { return _OrderState; }
            set { _OrderState = value; }
        }
    }
}
