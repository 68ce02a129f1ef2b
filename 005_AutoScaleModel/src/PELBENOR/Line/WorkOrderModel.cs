/*
 * Represents a work order together with its list of recipe details, and lets a bound view follow
 * changes to WorkCommandNo, the only property here that raises PropertyChanged.
 * FormulaDetailInLoad prepares the list for a new weighing pass by zeroing each detail's measured
 * weight and returning its metering state to DownLoad, which fires the details' own change events.
 * Dispose resets counters, names and flags and empties the list, leaving the object reusable. The
 * listFormulaDetails field is public and mutable, so callers add and remove details directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AutoScale.Model.PELBENOR.Line
{
    /// <summary>
    /// 生产工单实体
    /// </summary>
    public class WorkOrderModel:INotifyPropertyChanged,IDisposable
    {
        #region 字段
        private string _WorkCommandNo = "";
        
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkCommandNo
        {
            get { return _WorkCommandNo; }
            set 
            { 
                _WorkCommandNo = value;
                OnPropertyChanged("WorkCommandNo");
            }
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

        private Int32 _State = 0;
        /// <summary>
        /// 工单裁剪状态 0执行未裁剪 1执行已裁剪
        /// </summary>
        public Int32 State
        {
            get { return _State; }
            set { _State = value; }
        }

        /// <summary>
        /// WorkOrderEnd and WorkOrderReset are plain flags with no logic attached here; Dispose
        /// sets both back to false.
        /// </summary>
        private bool _WorkOrderEnd = false;
        /// <summary>
        /// 配方组批次数是否完成
        /// </summary>
        public bool WorkOrderEnd
        {
            get { return _WorkOrderEnd; }
            set { _WorkOrderEnd = value; }
        }

        private bool _WorkOrderReset = false;
        /// <summary>
        /// 配方组是否重称
        /// </summary>
        public bool WorkOrderReset
        {
            get { return _WorkOrderReset; }
            set { _WorkOrderReset = value; }
        }

        /// <summary>
        /// This is a public field rather than a property, so callers may replace the list or set it
        /// to null; FormulaDetailInLoad checks for null before iterating.
        /// </summary>
        public List<FormulaDetail> listFormulaDetails = new List<FormulaDetail>();
        #endregion

        #region 界面更新事件
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 对象赋值方法
        /// <summary>
        /// 清空界面重量值
        /// </summary>
        public void FormulaDetailInLoad()
        {
            try
            {
                // The loop is skipped when the list has been set to null, and an empty list simply
                // does nothing.
                if (listFormulaDetails != null)
                {
                    foreach (FormulaDetail entity in listFormulaDetails)
                    {
                        // Each assignment raises PropertyChanged on that detail, so a view bound
                        // to the details sees two events per entry: WeighingValue, then
                        // MaterialMeteringState.
                        entity.WeighingValue = 0.0M;

                        entity.MaterialMeteringState = MaterialMeteringStateEnum.DownLoad;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 对象销毁方法

        public void Dispose()
        {
            try
            {
                // Only WorkCommandNo notifies in this class, so resetting it raises one change
                // event. Clearing the list removes the details without disposing them, and
                // FormulaRate, MixedLiquor and State keep their values. Any exception during the
                // reset is caught and discarded, so Dispose itself does not throw.
                Batch = 0;
                CurrentBatch = 0;
                FormulaNo ="";
                FormulaName ="";
                listFormulaDetails.Clear();
                StartBatch = 0;
                WorkCommandNo = "";
                WorkOrderReset = false;
                WorkOrderEnd = false;
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
