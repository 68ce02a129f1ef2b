/*
 * Holds the work order number, batch and formula number for the current job as bindable
 * properties. Unlike the bucket classes, each setter raises PropertyChanged only when the new
 * value differs from the stored one, so assigning the same value again causes no refresh.
 */
using System;
using System.ComponentModel;

namespace CustomScale.Business.PropertyUI
{
    public class MS_WorkOrderNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 工单编号
        /// </summary>
        private string _WorkOrderNo = "";
        public string WorkOrderNo
        {
            get
            {
                return _WorkOrderNo;
            }
            set
            {
                // The != operator compares strings ordinally, so a value differing only in case
                // still counts as a change.
                if (_WorkOrderNo != value)
                {
                    _WorkOrderNo = value;
                    OnPropertyChanged("WorkOrderNo");
                }
            }
        }
        /// <summary>
        /// 批次
        /// </summary>
        private int _Batch = 0;
        public int Batch
        {
            get
            {
                return _Batch;
            }
            set
            {
                if (_Batch != value)
                {
                    _Batch = value;
                    OnPropertyChanged("Batch");
                }
            }
        }
        /// <summary>
        /// 配方编号
        /// </summary>
        private string _FormulaNo = "";
        public string FormulaNo
        {
            get
            {
                return _FormulaNo;
            }
            set
            {
                if (_FormulaNo != value)
                {
                    _FormulaNo = value;
                    OnPropertyChanged("FormulaNo");
                }
            }
        }
        /// <summary>
        /// 实例消除时清空相关数据
        /// </summary>
        public void Dispose()
        {
            // Resetting through the setters notifies only properties that were not already empty
            // or zero. For example, an instance holding Batch 3 and blank numbers raises a single
            // Batch notification.
            this.WorkOrderNo = "";
            this.Batch = 0;
            this.FormulaNo = "";
        }
    }
}
