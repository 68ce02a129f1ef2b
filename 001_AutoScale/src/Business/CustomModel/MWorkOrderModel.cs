/*
 * Holds the state of the work order now being weighed: its identifiers, batch counters, tolerance
 * limits, the live scale reading, the weighing signal and the formula detail rows. Listeners hear
 * of changes through PropertyChanged, but only the RealTimeWeight, OverproofUp, OverproofDown,
 * weighingLightSignal and listFormulaDetails setters raise it, so changes to the other
 * auto-properties pass silently. FormulaDetailInLoad resets every detail row before a run. Dispose
 * puts the fields back to empty defaults rather than releasing resources, and the instance stays
 * usable afterwards.
 */
using AutoScale.Model;
using Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace AutoScale.Business.CustomModel
{
    /// <summary>
    /// 当前工单总体情况
    /// </summary>
    public class MWorkOrderModel : INotifyPropertyChanged, IDisposable
    {
        #region 事件

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The null check means raising the event with no subscribers does nothing instead of
            // throwing NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 字段
        /// <summary>
        /// 配方BU编码
        /// </summary>
        public string BU_Code { get; set; }
        /// <summary>
        /// 产线号
        /// </summary>
        public string LineNo { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo { get; set; }
        /// <summary>
        /// 配方号
        /// </summary>
        public string FormulaNo { get; set; }
        /// <summary>
        /// 配方名称
        /// </summary>
        public string FormulaName { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductNo { get; set; }
        /// <summary>
        /// 总批次
        /// </summary>
        public int Batch { get; set; }
        /// <summary>
        /// 当前批次
        /// </summary>
        public int CurrentBatch { get; set; }
        /// <summary>
        /// 起始批次
        /// </summary>
        public int StartBatch { get; set; }
        /// <summary>
        /// 完成批次
        /// </summary>
        public int FinishBatch { get; set; }
        /// <summary>
        /// 当前是否是手动完工
        /// </summary>
        public bool isComplete { get; set; }
        /// <summary>
        /// 当前是否有批次跳过
        /// </summary>
        public bool IsJump { get; set; }
        /// <summary>
        /// 配方是否更新了
        /// </summary>
        public bool isUpdateFormula { get; set; }

        /// <summary>
        /// 实时称重
        /// </summary>
        public decimal RealTimeWeight
        {
            get
            {
                return _RealTimeWeight;
            }
            set
            {
                if (_RealTimeWeight != value)
                {
                    _RealTimeWeight = value;
                }
                // The notification fires even when the value is unchanged, so writing the same
                // weight again still notifies listeners; the guard above only skips the
                // assignment.
                OnPropertyChanged("RealTimeWeight");
            }
        }
        /// <summary>
        /// This backing field is public, so writing it directly bypasses the setter and raises no
        /// PropertyChanged.
        /// </summary>
        public decimal _RealTimeWeight = 0;

        /// <summary>
        /// 超差上限
        /// </summary>
        public double OverproofUp
       {
            get
            {
                return _OverproofUp;
            }
            set
            {
                if (_OverproofUp != value)
                {
                    _OverproofUp = value;
                }
                // As with RealTimeWeight, this notifies on every write, including a write of the
                // same limit.
                OnPropertyChanged("OverproofUp");
            }
        }
        public double _OverproofUp=0;

        /// <summary>
        /// 超差下限
        /// </summary>
        public double OverproofDown
        {
            get
            {
                return _OverproofDown;
            }
            set
            {
                if (_OverproofDown != value)
                {
                    _OverproofDown = value;
                }
                OnPropertyChanged("OverproofDown");
            }
        }
        private double _OverproofDown=0;


        /// <summary>
        /// 手动称量时取缓存配方
        /// </summary>
        public List<FormulaDetailModel> listBucketFormulas { get; set; }

        /// <summary>
        /// 称重采料信号（关键）
        /// </summary>
        public WeighingLightSignalEnum weighingLightSignal
        {
            get
            {
                return _weighingLightSignal;
            }
            set
            {
                if (_weighingLightSignal != value)
                {
                    _weighingLightSignal = value;
                }
                OnPropertyChanged("weighingLightSignal");
            }
        }
        /// <summary>
        /// Starts as 禁用, the same value Dispose restores.
        /// </summary>
        private WeighingLightSignalEnum _weighingLightSignal = WeighingLightSignalEnum.禁用;

        /// <summary>
        /// 系统正式称量中
        /// </summary>
        public bool SystemMetering { get; set; }
        #endregion

        #region 配方详细列表
        /// <summary>
        /// 配方详细列表
        /// </summary>
        public ObservableCollection<FormulaDetailModel> listFormulaDetails
        {
            get
            {
                return _listFormulaDetails;
            }
            set
            {
                _listFormulaDetails = value;
                // There is no equality check, so even assigning the same collection notifies.
                // Handlers attached to the old collection's CollectionChanged are not moved to the
                // new one.
                OnPropertyChanged("listFormulaDetails");
            }
        }
        /// <summary>
        /// Public and assignable directly; doing so skips the notification in the setter above.
        /// </summary>
        public ObservableCollection<FormulaDetailModel> _listFormulaDetails = new ObservableCollection<FormulaDetailModel>();
        #endregion

        #region 方法
        /// <summary>
        /// 清空重量值和指令状态
        /// </summary>
        public void FormulaDetailInLoad()
        {
            try
            {
                // The setter accepts null, so the list is checked before it is enumerated.
                if (listFormulaDetails != null)
                {
                    foreach (var item in listFormulaDetails)
                    {
                        // Each row keeps its place in the list; only its measured value and its
                        // state are reset, the value to zero and the state to 待启动.
                        item.ActualValue = 0;
                        item.MaterialMeteringState = MaterialMeasuringEnum.待启动;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Dispose()
        {
            // FormulaName, IsJump and RealTimeWeight are not reset here and keep their last
            // values.
            Batch = 0;
            BU_Code = "";
            CurrentBatch = 0;
            FinishBatch = 0;
            FormulaNo = "";
            isComplete = false;
            LineNo = "";
            ProductNo = "";
            StartBatch = 0;
            WorkOrderNo = "";
            isUpdateFormula = false;
            // These go through the setters, so OverproofUp, OverproofDown and weighingLightSignal
            // each raise PropertyChanged during Dispose.
            OverproofUp = 0;
            OverproofDown = 0;
            // A new empty list is assigned rather than null, so code that enumerates
            // listBucketFormulas after Dispose sees zero items.
            listBucketFormulas = new List<FormulaDetailModel>();
            weighingLightSignal = WeighingLightSignalEnum.禁用;
            SystemMetering = false;
            // The current collection is emptied in place rather than replaced, so bound views get
            // a CollectionChanged reset and keep the same instance.
            listFormulaDetails.Clear();
        }
        #endregion
    }
}
