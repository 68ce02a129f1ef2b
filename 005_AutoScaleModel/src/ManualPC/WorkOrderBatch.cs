/*
 * Holds one work order batch's values as a data-binding source. The backing-field properties raise
 * PropertyChanged on every assignment, while the auto-properties carrying flags, barcode data,
 * formula details and the ManualWeightEnum state raise nothing. Dispose clears the order and
 * formula identity and the batch counters through their setters, so bound views see those resets,
 * and leaves every other value as it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AutoScale.Model.ManualPC
{
    /// <summary>
    /// Dispose here releases no resources and only resets values, so an instance stays usable after
    /// it is disposed.
    /// </summary>
    public class WorkOrderBatch : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The null test matters because the event field is null while no handler is attached, and
        /// invoking it then would throw a NullReferenceException.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every notifying property follows this pattern: the field is written only when the value
        /// differs, but OnPropertyChanged runs on every assignment, so setting Sort from 3 to 3
        /// still raises "Sort".
        /// </summary>
        private int _Sort = 0;
        public int Sort
        {
            get { return _Sort; }
            set
            {
                if (_Sort != value)
                {
                    _Sort = value;
                }
                this.OnPropertyChanged("Sort");
            }
        }
        /// <summary>
        /// String properties start as empty strings rather than null, and Dispose returns
        /// WorkOrderNo, FormulaNo and FormulaName to that same empty value.
        /// </summary>
        private string _WorkOrderNo = "";
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set
            {
                if (_WorkOrderNo != value)
                {
                    _WorkOrderNo = value;
                }
                this.OnPropertyChanged("WorkOrderNo");
            }
        }
        private int _FinishBatch = 0;
        public int FinishBatch
        {
            get { return _FinishBatch; }
            set
            {
                if (_FinishBatch != value)
                {
                    _FinishBatch = value;
                }
                this.OnPropertyChanged("FinishBatch");
            }
        }
        private int _Batch = 0;
        public int Batch
        {
            get { return _Batch; }
            set
            {
                if (_Batch != value)
                {
                    _Batch = value;
                }
                this.OnPropertyChanged("Batch");
            }
        }
        private int _CurrentBatch = 0;
        public int CurrentBatch
        {
            get { return _CurrentBatch; }
            set
            {
                if (_CurrentBatch != value)
                {
                    _CurrentBatch = value;
                }
                this.OnPropertyChanged("CurrentBatch");
            }
        }
        private int _StartBatch = 0;
        public int StartBatch
        {
            get { return _StartBatch; }
            set
            {
                if (_StartBatch != value)
                {
                    _StartBatch = value;
                }
                this.OnPropertyChanged("StartBatch");
            }
        }
        private string _FormulaNo = "";
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set
            {
                if (_FormulaNo != value)
                {
                    _FormulaNo = value;
                }
                this.OnPropertyChanged("FormulaNo");
            }
        }
        private string _FormulaName = "";
        public string FormulaName
        {
            get { return _FormulaName; }
            set
            {
                if (_FormulaName != value)
                {
                    _FormulaName = value;
                }
                this.OnPropertyChanged("FormulaName");
            }
        }
        private string _LineNo = "";
        public string LineNo
        {
            get { return _LineNo; }
            set
            {
                if (_LineNo != value)
                {
                    _LineNo = value;
                }
                this.OnPropertyChanged("LineNo");
            }
        }
        private string _BU_Code = "";
        public string BU_Code
        {
            get { return _BU_Code; }
            set
            {
                if (_BU_Code != value)
                {
                    _BU_Code = value;
                }
                this.OnPropertyChanged("BU_Code");
            }
        }
        /// <summary>
        /// The weights use exact double inequality, so assigning 0.1 + 0.2 over a stored 0.3 counts
        /// as a change, because the two doubles differ in their last bits.
        /// </summary>
        private double _EmptyWeight = 0;
        public double EmptyWeight
        {
            get { return _EmptyWeight; }
            set
            {
                if (_EmptyWeight != value)
                {
                    _EmptyWeight = value;
                }
                this.OnPropertyChanged("EmptyWeight");
            }
        }
        private double _CheckWeight = 0;
        public double CheckWeight
        {
            get { return _CheckWeight; }
            set
            {
                if (_CheckWeight != value)
                {
                    _CheckWeight = value;
                }
                this.OnPropertyChanged("CheckWeight");
            }
        }

        /// <summary>
        /// 手动称量状态
        /// </summary>
        public ManualWeightEnum ManualWeightEnum { get; set; }

        /// <summary>
        /// 是否跳过
        /// </summary>
        public bool IsJump { get; set; }

        /// <summary>
        /// Like the other auto-properties here, IsWeighingError and IsCheckingError raise no
        /// PropertyChanged, so bound views do not refresh when they change.
        /// </summary>
        public bool IsWeighingError
        {
            get; set;
        }

        public bool IsCheckingError
        {
            get;
            set;
        }

        /// <summary>
        /// 条码
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// 配方明细
        /// </summary>
        public List<FormulaDetail> FormulaModels { get; set; }

        /// <summary>
        /// 补打条码
        /// </summary>
        public bool BarcodeReprint { get; set; }
        /// <summary>
        /// 是否打印条码
        /// </summary>
        public bool BarcodePrint { get; set; }
        /// <summary>
        /// 是否手动配方
        /// </summary>
        public bool IsManualFormula { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperatorID { get; set; }
        /// <summary>
        /// 清理数据-返料时使用
        /// </summary>
        public void Dispose()
        {
            // These resets go through the property setters rather than the fields, so each of the
            // six assignments raises its own notification. Sort, StartBatch, LineNo, BU_Code, the
            // weights, Barcode, FormulaModels and the flags keep their values.
            WorkOrderNo = "";
            Batch = 0;
            CurrentBatch = 0;
            FinishBatch = 0;
            FormulaNo = "";
            FormulaName = "";
        }
    }
    /// <summary>
    /// An enum field defaults to its first member, so a new WorkOrderBatch reports defualt until
    /// ManualWeightEnum is assigned.
    /// </summary>
    public enum ManualWeightEnum
    {
        defualt, Measuring, Complete
    }
}
