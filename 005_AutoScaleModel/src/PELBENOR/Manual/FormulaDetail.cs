/*
 * Holds one material line of a recipe for manual weighing. Alongside the target and measured
 * weights, tolerances and metering state, it carries product, half-product, material name,
 * manufacturer and production date fields. MaterialNO, MaterialName, SetValue, WeighingValue and
 * MaterialMeteringState raise PropertyChanged when set, so only those five update a bound view
 * live. Dispose frees nothing; it writes defaults back through the setters, firing change events
 * for the notifying ones it touches, and the object can be reused afterwards. Strings start empty
 * and numbers at zero.
 */
using System;
using System.ComponentModel;

namespace AutoScale.Model.PELBENOR.Manual
{   /// <summary>
    /// 配方详细实体
    /// </summary>
    public class FormulaDetail : INotifyPropertyChanged, IDisposable
    {
        #region 字段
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
        /// 配方编码
        /// </summary>
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set { _FormulaNo = value; }
        }

        private string _ProductName = "";
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName
        {
            get { return _ProductName; }
            set { _ProductName = value; }
        }

        private string _ProductNo = "";
        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductNo
        {
            get { return _ProductNo; }
            set { _ProductNo = value; }
        }

        private string _HalfProductNo = "";
        /// <summary>
        /// 半成品编码
        /// </summary>
        public string HalfProductNo
        {
            get { return _HalfProductNo; }
            set { _HalfProductNo = value; }
        }

        /// <summary>
        /// Batch, CurrentBatch and StartBatch are plain counters with no range checks, so nothing
        /// here stops CurrentBatch from exceeding Batch.
        /// </summary>
        private Int32 _Batch = 0;
        /// <summary>
        /// 生产批数
        /// </summary>
        public Int32 Batch
        {
            get { return _Batch; }
            set { _Batch = value; }
        }

        private Int32 _CurrentBatch = 0;
        /// <summary>
        /// 当前批次
        /// </summary>
        public Int32 CurrentBatch
        {
            get { return _CurrentBatch; }
            set { _CurrentBatch = value; }
        }

        private Int32 _StartBatch = 0;
        /// <summary>
        /// 起始批次
        /// </summary>
        public Int32 StartBatch
        {
            get { return _StartBatch; }
            set { _StartBatch = value; }
        }

        /// <summary>
        /// BatchDecimal is a separate decimal quantity; nothing here derives it from Batch or keeps
        /// the two in step.
        /// </summary>
        private decimal _BatchDecimal = 0.0M;
        /// <summary>
        /// 批量计量
        /// </summary>
        public decimal BatchDecimal
        {
            get { return _BatchDecimal; }
            set { _BatchDecimal = value; }
        }

        private string _MaterialNO = "";
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNO
        {
            get { return _MaterialNO; }
            set 
            { 
                // The field is written before the event fires, so a handler reading MaterialNO
                // sees the new code.
                _MaterialNO = value;
                OnPropertyChanged("MaterialNO");
            }
        }

        private string _MaterialName = "";
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName
        {
            get { return _MaterialName; }
            set 
            { 
                _MaterialName = value;
                OnPropertyChanged("MaterialName");
            }
        }

        /// <summary>
        /// Unlike the line FormulaDetail, the bin number here is an Int32, so zero serves as both
        /// the default and the value Dispose writes back.
        /// </summary>
        private Int32 _BucketNO = 0;
        /// <summary>
        /// 料仓编号
        /// </summary>
        public Int32 BucketNO
        {
            get { return _BucketNO; }
            set { _BucketNO = value; }
        }

        /// <summary>
        /// Setting SetValue raises PropertyChanged on every assignment, even when the value is
        /// unchanged, because no comparison is made first.
        /// </summary>
        private decimal _SetValue = 0.0M;
        /// <summary>
        /// 给定值
        /// </summary>
        public decimal SetValue
        {
            get { return _SetValue; }
            set 
            { 
                _SetValue = value;
                OnPropertyChanged("SetValue");
            }
        }

        private decimal _WeighingValue = 0.0M;
        /// <summary>
        /// 称量值
        /// </summary>
        public decimal WeighingValue
        {
            get { return _WeighingValue; }
            set 
            { 
                _WeighingValue = value;
                OnPropertyChanged("WeighingValue");
            }
        }

        private decimal _OverproofUp = 0.0M;
        /// <summary>
        /// 超差上限
        /// </summary>
        public decimal OverproofUp
        {
            get { return _OverproofUp; }
            set { _OverproofUp = value; }
        }

        private decimal _OverproofDown = 0.0M;
        /// <summary>
        /// 超差下限
        /// </summary>
        public decimal OverproofDown
        {
            get { return _OverproofDown; }
            set { _OverproofDown = value; }
        }

        /// <summary>
        /// OverproofUp, OverproofDown and Tolerance are only stored; no method in this class
        /// compares WeighingValue with them.
        /// </summary>
        private decimal _Tolerance = 0.0M;
        /// <summary>
        /// 容差
        /// </summary>
        public decimal Tolerance
        {
            get { return _Tolerance; }
            set { _Tolerance = value; }
        }

        private string _Manufacturer = "";
        /// <summary>
        /// 厂家
        /// </summary>
        public string Manufacturer
        {
            get { return _Manufacturer; }
            set { _Manufacturer = value; }
        }

        /// <summary>
        /// ProductionTime is kept as a string, so its date format is set by whoever assigns it and
        /// is not parsed here.
        /// </summary>
        private string _ProductionTime = "";
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProductionTime
        {
            get { return _ProductionTime; }
            set { _ProductionTime = value; }
        }

        /// <summary>
        /// New details start in the DownLoad state, the same state that Dispose and
        /// WorkOrderModel.FormulaDetailInLoad restore.
        /// </summary>
        private MaterialMeteringStateEnum _MaterialMeteringState = MaterialMeteringStateEnum.DownLoad;
        /// <summary>
        /// 配料状态
        /// </summary>
        public MaterialMeteringStateEnum MaterialMeteringState
        {
            get { return _MaterialMeteringState; }
            set 
            {
                _MaterialMeteringState = value;
                OnPropertyChanged("MaterialMeteringState");
            }
        }
        #endregion

        #region 界面更新事件
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event with this object as sender only when a handler is attached; without
        /// subscribers the call does nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 对象销毁方法

        /// <summary>
        /// Of the five notifying properties, MaterialNO, SetValue, WeighingValue and
        /// MaterialMeteringState are reset here and raise four events, while MaterialName is not
        /// reset and fires nothing. ProductName, ProductNo, HalfProductNo, BatchDecimal,
        /// CurrentBatch, Tolerance, Manufacturer and ProductionTime keep their values.
        /// </summary>
        public void Dispose()
        {

            Batch = 0;
            BucketNO = 0;
            FormulaNo = "";
            MaterialMeteringState = MaterialMeteringStateEnum.DownLoad;
            MaterialNO = "";
            OverproofDown = 0.0M;
            OverproofUp = 0.0M;
            SetValue = 0.0M;
            StartBatch = 0;
            WeighingValue = 0.0M;
            WorkCommandNo = "";
        }

        #endregion
    }
}
