/*
 * Represents a manual-weighing work order with its recipe detail list, product codes, batch
 * counters and the barcode actually scanned. WorkCommandNo is the only property here that raises
 * PropertyChanged. FormulaDetailInLoad readies the details for a fresh weighing by zeroing each
 * measured weight and setting each metering state back to DownLoad. Dispose resets some
 * identifiers and counters and empties the list, so the object can be reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AutoScale.Model.PELBENOR.Manual
{
    /// <summary>
    /// 生产工单实体
    /// </summary>
    public class WorkOrderModel : INotifyPropertyChanged, IDisposable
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
        /// BatchDecimal is stored independently of Batch, and Dispose leaves it unchanged.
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
        /// Barcode starts empty, and Dispose does not clear it, so a reused order keeps its last
        /// barcode until a caller overwrites it.
        /// </summary>
        private string _Barcode = "";
        /// <summary>
        /// 实际条码
        /// </summary>
        public string Barcode
        {
            get { return _Barcode; }
            set { _Barcode = value; }
        }

        /// <summary>
        /// This is a public mutable field, so callers may swap the list or assign null;
        /// FormulaDetailInLoad guards against null but Dispose does not.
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
                if (listFormulaDetails != null)
                {
                    // With an empty list the loop body never runs, so the method returns with
                    // nothing changed.
                    foreach (FormulaDetail entity in listFormulaDetails)
                    {
                        // Each detail raises two PropertyChanged events here, first for
                        // WeighingValue and then for MaterialMeteringState.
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
            // There is no try/catch here, so a null listFormulaDetails makes Clear throw
            // NullReferenceException, leaving StartBatch and WorkCommandNo unreset. Clear only
            // removes references; the details themselves are not disposed. Resetting WorkCommandNo
            // raises one change event, and CurrentBatch, the names, the product codes, State and
            // Barcode keep their values.
            Batch = 0;
            FormulaNo = "";
            listFormulaDetails.Clear();
            StartBatch = 0;
            WorkCommandNo = "";
        }
        #endregion
    }
}
