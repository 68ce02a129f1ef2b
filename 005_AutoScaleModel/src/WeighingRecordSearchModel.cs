/*
 * Holds the weighing-record search filters: company, machine, work order, formula code and a
 * weigh-time range. The time bounds are strings, so this model does not check their format or that
 * From comes before To. MachineID is a non-nullable int, so an unset machine filter reads 0.
 */
namespace AutoScale.Model
{
    public class WeighingRecordSearchModel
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
        /// Text, not DateTime; any parsing, and any choice of whether the bounds include or exclude
        /// their ends, is left to the code that builds the query.
        /// </summary>
        private string _WeighTimeFrom;
        /// <summary>
        /// 称量时间(Start)
        /// </summary>
        public string WeighTimeFrom
        {
            get { return _WeighTimeFrom; }
            set { _WeighTimeFrom = value; }
        }

        /// <summary>
        /// The end bound may be set without a start, or the other way round, since both are
        /// independent strings.
        /// </summary>
        private string _WeighTimeTo;
        /// <summary>
        /// 称量时间(End)
        /// </summary>
        public string WeighTimeTo
        {
            get { return _WeighTimeTo; }
            set { _WeighTimeTo = value; }
        }
    }
}
