/*
 * Holds one material line of a recipe: target weight, measured weight, tolerances, bin and
 * metering state, in a form a UI can bind to. Only MaterialNO, SetValue, WeighingValue and
 * MaterialMeteringState raise PropertyChanged when set, so only those four show live updates in a
 * bound view, and every other property changes silently. Dispose releases no resource. It writes
 * default values back through the properties, which also fires change notifications for the four
 * notifying ones, and the object stays usable afterwards. Every string field starts as an empty
 * string and every number at zero.
 */
using System;
using System.ComponentModel;

namespace AutoScale.Model.PELBENOR.Line
{
    #region 配方详细实体
    /// <summary>
    /// 配方详细实体
    /// </summary>
    public class FormulaDetail : INotifyPropertyChanged,IDisposable
    {
        #region 字段
        /// <summary>
        /// String fields start as empty strings rather than null, so readers can use them without a
        /// null check unless a caller assigns null.
        /// </summary>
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

        private string _FormulaName = "";
        /// <summary>
        /// 配方名称
        /// </summary>
        public string FormulaName
        {
            get { return _FormulaName; }
            set { _FormulaName = value; }
        }

        /// <summary>
        /// Batch, CurrentBatch and StartBatch are plain counters; nothing here checks that
        /// StartBatch or CurrentBatch lie within Batch.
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

        private string _MaterialNO = "";
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNO
        {
            get { return _MaterialNO; }
            set 
            { 
                // The field is stored before the event is raised, so a handler that reads
                // MaterialNO already sees the new value.
                _MaterialNO = value;
                OnPropertyChanged("MaterialNO");
            }
        }

        private string _ConduitNo = "";
        /// <summary>
        /// 导管号
        /// </summary>
        public string ConduitNo
        {
            get { return _ConduitNo; }
            set { _ConduitNo = value; }
        }

        private string _BucketNO = "";
        /// <summary>
        /// 料仓编号
        /// </summary>
        public string BucketNO
        {
            get { return _BucketNO; }
            set { _BucketNO = value; }
        }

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
                // The event is raised on every assignment, even when the new value equals the old
                // one, because no comparison is made first.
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

        /// <summary>
        /// 加料公差
        /// </summary>
        private decimal _Tolerance = 0.0M;
        /// <summary>
        /// Tolerance, OverproofUp and OverproofDown only store values; no code in this class checks
        /// WeighingValue against them.
        /// </summary>
        public decimal Tolerance
        {
            get { return _Tolerance; }
            set { _Tolerance = value; }
        }

        /// <summary>
        /// 超差上限
        /// </summary>
        private decimal _OverproofUp = 0.0M;
        public decimal OverproofUp
        {
            get { return _OverproofUp; }
            set { _OverproofUp = value; }
        }

        /// <summary>
        /// 超差下限
        /// </summary>
        private decimal _OverproofDown = 0.0M;
        public decimal OverproofDown
        {
            get { return _OverproofDown; }
            set { _OverproofDown = value; }
        }

        private decimal _FormulaRate = 0.0M;
        /// <summary>
        /// 配方系数
        /// </summary>
        public decimal FormulaRate
        {
            get { return _FormulaRate; }
            set { _FormulaRate = value; }
        }

        private decimal _MixedLiquor = 0.0M;
        /// <summary>
        /// 合液公差
        /// </summary>
        public decimal MixedLiquor
        {
            get { return _MixedLiquor; }
            set { _MixedLiquor = value; }
        }

        /// <summary>
        /// New details default to the HostFormula type and the DownLoad metering state.
        /// </summary>
        private FormulaTypeEnum _FormulaType = FormulaTypeEnum.HostFormula;
        /// <summary>
        /// 配方类型
        /// </summary>
        public FormulaTypeEnum FormulaType
        {
            get { return _FormulaType; }
            set { _FormulaType = value; }
        }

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
        /// Raises PropertyChanged with this object as sender when at least one handler is attached;
        /// with no subscribers the call does nothing.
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
        /// Resets the listed properties through their setters, so assigning MaterialNO, SetValue,
        /// WeighingValue and MaterialMeteringState raises four change events to any bound view.
        /// FormulaName, CurrentBatch, ConduitNo, Tolerance, FormulaRate, MixedLiquor and
        /// FormulaType keep their current values.
        /// </summary>
        public void Dispose()
        {
           
            Batch = 0;
            BucketNO ="";
            FormulaNo ="";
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
    #endregion
}
