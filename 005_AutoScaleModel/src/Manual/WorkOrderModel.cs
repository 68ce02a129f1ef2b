/*
 * Mirrors one work order: identifiers, line and product codes, a formula reference, planned and
 * completed batch counts and weights, timestamps, state and a sort key. Every property is a direct
 * get/set over its own private field, with no derived values and no validation. Most numeric and
 * time fields are Nullable, so an absent value can be kept as null instead of zero. By contrast,
 * id, SortID and RejectsWeight are plain types that read as 0 when never set.
 */
using System;

namespace AutoScale.Model.Manual
{
    ///<summary>
    /// WorkOrderModel:实体类(属性说明自动提取数据库字段的描述信息)
    ///</summary>
    public class WorkOrderModel
    {
        #region memeber
        /// <summary>
        /// id is a non-nullable long, so an instance whose id was never assigned reports 0 rather
        /// than null.
        /// </summary>
        private long _id;
        private string _bu_code;
        private string _workorderno;
        /// <summary>
        /// The date is kept as a string, not a DateTime, so no parsing or format check happens
        /// here.
        /// </summary>
        private string _formdate;
        private string _lineid;
        private string _productno;
        private string _formulaguid;
        /// <summary>
        /// Read these Nullable counts and weights only after checking HasValue, because .Value
        /// throws InvalidOperationException when the field is empty. Lifted arithmetic stays null:
        /// FinishBatchNum + 1 gives null when FinishBatchNum is null, and 5 when it is 4.
        /// </summary>
        private Nullable<int> _orderbatchnum;
        private Nullable<decimal> _orderweight;
        private Nullable<int> _machineid;
        private Nullable<int> _targetbatchnum;
        /// <summary>
        /// FinishBatchNum and TargetBatchNum are stored independently, as are FinishWeight and
        /// OrderWeight. Nothing here stops a finished count or weight from passing its target.
        /// </summary>
        private Nullable<int> _finishbatchnum;
        private Nullable<decimal> _finishweight;
        private Nullable<DateTime> _starttime;
        private Nullable<DateTime> _finishtime;
        /// <summary>
        /// Unlike the other weights, this is a plain decimal, so it reads as 0 until assigned.
        /// </summary>
        private decimal _RejectsWeight;
        /// <summary>
        /// OrderState is an open int?, and this class defines no set of allowed values for it.
        /// </summary>
        private Nullable<int> _orderstate;
        private Nullable<DateTime> _createtime;
        private Nullable<DateTime> _updatetime;
        /// <summary>
        /// SortID is a plain long that defaults to 0, so ordering by it groups every unset instance
        /// together at 0.
        /// </summary>
        private long _sortid;
        #endregion
        #region Public Members
        public long id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string BU_Code
        {
            get { return _bu_code; }
            set { _bu_code = value; }
        }
        /// <summary>
        /// 工单号
        /// </summary>
        public String WorkOrderNo
        {
            set { _workorderno = value; }
            get { return _workorderno; }
        }
        /// <summary>
        /// 单据日期
        /// </summary>
        public String FormDate
        {
            set { _formdate = value; }
            get { return _formdate; }
        }
        /// <summary>
        /// 生产线
        /// </summary>
        public String LineID
        {
            set { _lineid = value; }
            get { return _lineid; }
        }
        /// <summary>
        /// 产品编码
        /// </summary>
        public String ProductNo
        {
            set { _productno = value; }
            get { return _productno; }
        }
        /// <summary>
        /// 配方GUID
        /// </summary>
        public String FormulaGUID
        {
            set { _formulaguid = value; }
            get { return _formulaguid; }
        }
        /// <summary>
        /// 订单批次数
        /// </summary>
        public Nullable<int> OrderBatchNum
        {
            set { _orderbatchnum = value; }
            get { return _orderbatchnum; }
        }
        /// <summary>
        /// 计划重量
        /// </summary>
        public Nullable<decimal> OrderWeight
        {
            set { _orderweight = value; }
            get { return _orderweight; }
        }
        /// <summary>
        /// 配料机ID
        /// </summary>
        public Nullable<int> MachineID
        {
            set { _machineid = value; }
            get { return _machineid; }
        }
        /// <summary>
        /// 需配料次数
        /// </summary>
        public Nullable<int> TargetBatchNum
        {
            set { _targetbatchnum = value; }
            get { return _targetbatchnum; }
        }
        /// <summary>
        /// 已配料批次数
        /// </summary>
        public Nullable<int> FinishBatchNum
        {
            set { _finishbatchnum = value; }
            get { return _finishbatchnum; }
        }
        /// <summary>
        /// 已配料重量
        /// </summary>
        public Nullable<decimal> FinishWeight
        {
            set { _finishweight = value; }
            get { return _finishweight; }
        }
        /// <summary>
        /// 开批时间
        /// </summary>
        public Nullable<DateTime> StartTime
        {
            set { _starttime = value; }
            get { return _starttime; }
        }
        /// <summary>
        /// 完成时间
        /// </summary>
        public Nullable<DateTime> FinishTime
        {
            set { _finishtime = value; }
            get { return _finishtime; }
        }
        /// <summary>
        /// 订单状态
        /// </summary>
        public Nullable<int> OrderState
        {
            set { _orderstate = value; }
            get { return _orderstate; }
        }

        public Nullable<DateTime> CreateTime
        {
            set { _createtime = value; }
            get { return _createtime; }
        }

        public Nullable<DateTime> UpdateTime
        {
            set { _updatetime = value; }
            get { return _updatetime; }
        }
        /// <summary>
        /// 排序码
        /// </summary>
        public long SortID
        {
            set { _sortid = value; }
            get { return _sortid; }
        }
        #endregion

        #region Custom Methods
        /// <summary>
        /// 返回漏配重量
        /// </summary>
        public decimal RejectsWeight
        {
            // Returns whatever was last assigned. The value is not calculated from OrderWeight or
            // FinishWeight.
            get
            {
                return _RejectsWeight;
            }
            set
            {
                _RejectsWeight = value;
            }
        }


        #endregion
    }
}
