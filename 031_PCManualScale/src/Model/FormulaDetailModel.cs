/*
 * Holds one formula detail line of a work order, meaning one material to be weighed.
 * Identification fields are plain auto-properties and raise no events. The fields a weighing
 * screen shows (material, set and actual amounts, metering state, scale type, error code, lot)
 * raise PropertyChanged on every set, so bound views refresh. Setting IsSmallScale also sets
 * ScaleType, which raises its own notification. Dispose releases nothing; it writes default values
 * back through the setters, so the notifying properties still fire change events while being
 * reset.
 */
using System;
using System.ComponentModel;
using PCManualScale.Common;

namespace PCManualScale.Model
{
    public class FormulaDetailModel : INotifyPropertyChanged,IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged = null;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached; with no subscriber
        /// the call does nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// T_C_FormulaDetail中的内部流水号
        /// </summary>
        public long DenseRank { get; set; }
        /// <summary>
        /// T_C_FormulaDetail中的BU,企业分厂编码
        /// </summary>
        public string BU_Code { get; set; }
        /// <summary>
        /// T_C_FormulaDetail中的单据号
        /// </summary>
        public string WorkOrderNo { get; set; }
        /// <summary>
        /// T_C_FormulaDetail中的配料单号
        /// </summary>
        public string FormulaNo { get; set; }
        /// <summary>
        /// T_C_FormulaDetail中的产品编号
        /// </summary>
        public string ProductNo { get; set; }
        /// <summary>
        /// T_C_FormulaDetail中的当前投料批次
        /// </summary>
        public int Batch { get; set; }
        /// <summary>
        /// T_C_FormulaDetail中的当前投料批次(默认0)
        /// </summary>
        public int CurrentBatch { get; set; }
        /// <summary>
        /// T_C_FormulaDetail中的开始投料批次
        /// </summary>
        public int StartBatch { get; set; }
        /// <summary>
        /// T_C_FormulaDetail中的跳批别
        /// </summary>
        public bool IsJump { get; set; }
        /// <summary>
        /// T_C_FormulaDetail中的导管编号
        /// </summary>
        public string ConduitNo { get; set; }
        /// <summary>
        /// 称桶位号
        /// </summary>
        public string BucketNo { get; set; }
        private string _MaterialNo = string.Empty;
        /// <summary>
        /// T_C_FormulaDetail中的配料物料编号
        /// </summary>
        public string MaterialNo
        {
            get { return _MaterialNo; }
            // Notifies on every assignment, even when the new value equals the old one, so
            // assigning the same value still refreshes bindings.
            set { _MaterialNo = value; OnPropertyChanged("MaterialNo"); }
        }
        private string _MaterialName = string.Empty;
        /// <summary>
        /// 配料物料名称
        /// </summary>
        public string MaterialName
        {
            get { return _MaterialName; }
            set { _MaterialName = value; OnPropertyChanged("MaterialName"); }
        }
        /// <summary>
        /// T_C_FormulaDetail中的投料容许误差
        /// </summary>
        public double Tolerance { get; set; }
        private double _SetValue = 0d;
        /// <summary>
        /// T_C_FormulaDetail中的配料设定量
        /// </summary>
        public double SetValue
        {
            get  { return _SetValue; }
            set { _SetValue = value; OnPropertyChanged("SetValue"); }
        }
        private double _ActualValue = 0d;
        /// <summary>
        /// 配料实际量
        /// </summary>
        public double ActualValue
        {
            get { return _ActualValue; }
            // ActualValue and ActualValue2 are separate fields; setting one leaves the other
            // unchanged.
            set { _ActualValue = value; OnPropertyChanged("ActualValue"); }
        }
        private double _ActualValue2 = 0d;
        /// <summary>
        /// 非显示用:配料实际量,用于上传时还原为原始值
        /// </summary>
        public double ActualValue2
        {
            get { return _ActualValue2; }
            set { _ActualValue2 = value; OnPropertyChanged("ActualValue2"); }
        }

        /// <summary>
        /// 超设定重量
        /// </summary>
        public double OverproofUp { get; set; }

        /// <summary>
        /// 欠设定重量
        /// </summary>
        public double OverproofDown { get; set; }

        /// <summary>
        /// Starts in WaitDownLoadFormula, the same state that Dispose and
        /// WorkOrderModel.FormulaDetailInLoad write back, so a fresh line and a reset line look
        /// alike.
        /// </summary>
        private MaterialMeasuringEnum _MaterialMeteringState = MaterialMeasuringEnum.WaitDownLoadFormula;
        /// <summary>
        /// 物料称量状态
        /// </summary>
        public MaterialMeasuringEnum MaterialMeteringState
        {
            get { return _MaterialMeteringState; }
            set { _MaterialMeteringState = value; OnPropertyChanged("MaterialMeteringState"); }
        }

        /// <summary>
        /// 物料Barcode状态
        /// </summary>
        public BarcodeScanEnum BarcodeState { get; set; }

        /// <summary>
        /// 物料barcode
        /// </summary>
        public string Barcode { get; set; }

        private bool _IsSmallScale = false;
        /// <summary>
        /// 是否是小称
        /// </summary>
        public bool IsSmallScale
        {
            get { return _IsSmallScale; }
            // ScaleType is derived here: true gives "小秤", false gives "大秤". Until IsSmallScale is
            // first assigned, ScaleType stays an empty string.
            set
            {
                _IsSmallScale = value;

                if (value)
                {
                    ScaleType = "小秤";
                }
                else
                {
                    ScaleType = "大秤";
                }

            }
        }

        /// <summary>
        /// 成分称重归属-大称/小称 add 2016-11-11
        /// </summary>
        private string _ScaleType = string.Empty;
        public string ScaleType
        {
            get { return _ScaleType; }
            // Can also be set directly, and may then disagree with IsSmallScale until IsSmallScale
            // is assigned again.
            set { _ScaleType = value; OnPropertyChanged("ScaleType"); }
        }


        /// <summary>
        /// 判断原料是否称重出错:0-正常;1-超出超重报警值;2-超过了重量误差;3-未称重;4-此成份不参与自动称重
        /// </summary>
        public int _IsError = 0;
        /// <summary>
        /// The backing field _IsError is public, so writing it directly changes the value without
        /// raising PropertyChanged; only this property notifies.
        /// </summary>
        public int IsError
        {
            get{ return _IsError; }
            set{_IsError = value;OnPropertyChanged("IsError"); }
        }

        /// <summary>
        /// 批量管理号
        /// </summary>
        public string _LotNo = "";
        /// <summary>
        /// As with IsError, the public _LotNo field can be written without a change notification.
        /// </summary>
        public string LotNo
        {
            get { return _LotNo; }
            set { _LotNo = value; OnPropertyChanged("LotNo"); }
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public void Dispose()
        {
            // Resets in place rather than freeing anything, so the object stays usable afterwards.
            // Setting IsSmallScale to false leaves ScaleType as "大秤", not empty.
            ActualValue = 0d;
            Batch = 0;
            BU_Code = "";
            BucketNo = "";
            ConduitNo = "";
            CurrentBatch = 0;
            DenseRank = 0;
            FormulaNo = "";
            IsJump = false;
            MaterialNo = "";
            ProductNo = "";
            SetValue = 0d;
            StartBatch = 0;
            Tolerance = 0;
            WorkOrderNo = "";
            OverproofUp = 0;
            OverproofDown = 0;
            MaterialMeteringState = MaterialMeasuringEnum.WaitDownLoadFormula;
            BarcodeState = BarcodeScanEnum.NotScanning;
            IsSmallScale = false;
            Barcode = "";
            LotNo = "";
        }
    }
}
