/*
 * Models one work order being weighed: header data (plant, line, order, formula, product,
 * batches), live readings of the large and small scales, the alarm margins, the PLC light state,
 * display switches for the two scales, and the observable list of FormulaDetailModel lines. Most
 * notifying setters raise PropertyChanged on every assignment; the inner equality check only
 * guards the store, so even an unchanged reading refreshes bindings. FormulaDetailInLoad prepares
 * the loaded detail lines for a new weighing run. Dispose resets the header, margins, light state
 * and display switches in place through the setters, while the detail list and the live weights
 * are left as they are.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using PCManualScale.Common;

namespace PCManualScale.Model
{
    /// <summary>
    /// 工单-Model层(对应表T_C_WorkOrder)
    /// </summary>
    public class WorkOrderModel : INotifyPropertyChanged,IDisposable
    {
        #region  INotifyPropertyChanged实现

        /// <summary>
        /// 属性值经过更改的事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = null;
        /// <summary>
        /// 属性值经过更改的方法
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // Raises only when there are subscribers, so setting properties before any binding
            // exists is harmless.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// 企业分厂编码
        /// </summary>
        public string BU_Code {get;set;}

        /// <summary>
        /// 生产线体编号
        /// </summary>
        public string LineNo {get;set;}

        /// <summary>
        /// 工单编号
        /// </summary>
        public string WorkOrderNo {get;set;}

        /// <summary>
        /// 配方编号
        /// </summary>
        public string FormulaNo {get;set;}

        /// <summary>
        /// 配方名称
        /// </summary>
        public string FormulaName {get;set;}

        /// <summary>
        /// 产品编号
        /// </summary>
        public string ProductNo {get;set;}

        /// <summary>
        /// 投产批次
        /// </summary>
        public int Batch {get;set;}

        /// <summary>
        /// 当前投料批次
        /// </summary>
        public int _CurrentBatch = 0;
        /// <summary>
        /// The backing field is public, so writing _CurrentBatch directly skips the notification
        /// below.
        /// </summary>
        public int CurrentBatch
        {
            get { return _CurrentBatch; }
            set
            {
                if (_CurrentBatch != value)
                {
                    _CurrentBatch = value;
                }

                // Sits outside the if, so this fires even when the batch number did not change,
                // for example when 3 is assigned while it is already 3.
                OnPropertyChanged("CurrentBatch");
            }
        }

        /// <summary>
        /// 要完成批次
        /// </summary>
        public int FinishBatch{get;set;}

        /// <summary>
        /// 实时重量-Kg
        /// </summary>
        public decimal _RealTimeWeight=0;
        /// <summary>
        /// Live reading of the large scale; it notifies on every assignment, so each new value from
        /// the scale refreshes the display even if the weight is steady.
        /// </summary>
        public decimal  RealTimeWeight
        {
            get { return _RealTimeWeight; }
            set
            {
                if (_RealTimeWeight != value)
                {
                    _RealTimeWeight = value;
                }

                OnPropertyChanged("RealTimeWeight");
            }
        }

        /// <summary>
        /// 小称实时重量-Kg
        /// </summary>
        public decimal _SmallRealTimeWeight = 0;
        /// <summary>
        /// Live reading of the small scale, kept apart from RealTimeWeight so both scales can be
        /// shown at once.
        /// </summary>
        public decimal SmallRealTimeWeight
        {
            get { return _SmallRealTimeWeight; }
            set
            {
                if (_SmallRealTimeWeight != value)
                {
                    _SmallRealTimeWeight = value;
                }

                OnPropertyChanged("SmallRealTimeWeight");
            }
        }

        /// <summary>
        /// 超设定重量
        /// </summary>
        public double _OverproofUp = 0;
        public double OverproofUp
        {
            get { return _OverproofUp; }
            set
            {
                if (_OverproofUp != value)
                {
                    _OverproofUp = value;
                }

                OnPropertyChanged("OverproofUp");
            }
        }

        /// <summary>
        /// 欠设定重量
        /// </summary>
        private double _OverproofDown = 0;
        public double OverproofDown
        {
            get { return _OverproofDown; }
            set
            {
                if (_OverproofDown != value)
                {
                    _OverproofDown = value;
                }

                OnPropertyChanged("OverproofDown");
            }
        }

        /// <summary>
        /// 当前称重PLC信号灯状态
        /// </summary>
        private WeighingLightSignalEnum _weighingLightSignal = WeighingLightSignalEnum.AllLightOFF;
        /// <summary>
        /// Starts with all lights off, the same state Dispose writes back.
        /// </summary>
        public WeighingLightSignalEnum weighingLightSignal
        {
            get { return _weighingLightSignal; }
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
        /// 是否提前开启了称量 add20141201
        /// </summary>
        public bool SystemMetering { get; set; }

        /// <summary>
        /// Public backing field initialized to an empty collection. Adding or removing lines raises
        /// the collection's own change events, while replacing the whole collection through the
        /// property raises PropertyChanged.
        /// </summary>
        public ObservableCollection<FormulaDetailModel> _listFormulaDetails = new ObservableCollection<FormulaDetailModel>();
        /// <summary>
        /// T_C_FormulaDetail-料号明细
        /// </summary>
        public ObservableCollection<FormulaDetailModel> listFormulaDetails
        {
            get { return _listFormulaDetails; }
            set
            {
                // Accepts null, which is why FormulaDetailInLoad checks the list before iterating.
                _listFormulaDetails = value; OnPropertyChanged("listFormulaDetails");
            }
        }

        /// <summary>
        /// 加载明细表
        /// </summary>
        public void FormulaDetailInLoad(bool isBarcodeCheck)
        {
            // Resets each detail line: actual amounts to 0, lot to empty and state to
            // WaitDownLoadFormula, so results from an earlier run do not carry over. Each change
            // raises that line's own PropertyChanged. With a null list nothing happens; with an
            // empty list the loop does nothing.
            try
            {
                if (listFormulaDetails != null)
                {
                    foreach (FormulaDetailModel model in listFormulaDetails)
                    {
                        model.ActualValue = 0;
                        model.ActualValue2 = 0;
                        model.LotNo = "";
                        model.MaterialMeteringState = MaterialMeasuringEnum.WaitDownLoadFormula;
                        // With isBarcodeCheck true each line starts at NotScanning; with false
                        // each line is put straight into CheckScanning.
                        model.BarcodeState = isBarcodeCheck ? BarcodeScanEnum.NotScanning : BarcodeScanEnum.CheckScanning;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is passed on to the caller, so lines already reset stay reset and
                // the rest keep their old values.
                throw ex;
            }
        }

        /// <summary>
        /// 小称显示方式
        /// </summary>
        public bool _IsSmallScale = false;
        /// <summary>
        /// Display switch for the small scale, independent of IsBigScale, so both, one or neither
        /// can be on.
        /// </summary>
        public bool IsSmallScale
        {
            get { return _IsSmallScale; }
            set
            {
                if (_IsSmallScale != value)
                {
                    _IsSmallScale = value;
                }

                OnPropertyChanged("IsSmallScale");
            }
        }

        /// <summary>
        /// 大称显示方式
        /// </summary>
        public bool _IsBigScale = false;
        public bool IsBigScale
        {
            get { return _IsBigScale; }
            set
            {
                if (_IsBigScale != value)
                {
                    _IsBigScale = value;
                }

                OnPropertyChanged("IsBigScale");
            }
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public void Dispose()
        {
            // Runs the notifying setters, so bound views see CurrentBatch, the margins, the light
            // state and the scale switches change to their defaults.
            Batch = 0;
            BU_Code = "";
            CurrentBatch = 0;
            FinishBatch = 0;
            FormulaNo = "";
            LineNo = "";
            ProductNo = "";
            WorkOrderNo = "";
            OverproofUp = 0;
            OverproofDown = 0;
            weighingLightSignal = WeighingLightSignalEnum.AllLightOFF;
            SystemMetering = false;
            IsSmallScale = false;
            IsBigScale = false;
        }
    }
}
