/*
 * Holds one material line of a formula as it is weighed: work order, formula, product and material
 * identifiers, batch counters, target and measured amounts with tolerance and overproof limits, a
 * metering state, the work-order batches behind it, and bucket position data. Only MaterialNo,
 * MaterialName, SetValue, ActualValue and MaterialMeteringState raise PropertyChanged, through
 * OnPropertyChanged; the other properties are plain auto-properties, so a bound view does not
 * refresh when they change. Dispose frees nothing: it puts the listed values back to zero, empty
 * or default so the same instance can be reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AutoScale.Model
{
    /// <summary>
    /// FormulaDetail熱덧봐肯형죕뵨화땍鹿
    /// </summary>    
    public class FormulaDetailModel : INotifyPropertyChanged, IDisposable
    {

        #region INotifyPropertyChanged 냥뵀씨덜
        /// <summary>
        /// IN돨樓訝몸，뜩몸鑒앴醵똑俚륜넋땍鹿賈痰죄綾薑숩취뺏돨菴덜甘
        /// 鑒앴끝쒼캥헌덜珂，CLR캥땍賈痰PropertyChanged든땍鹿service
        /// 끽렷끽鑒앴랬瘻뻣돨랗몸땍鹿Service
        /// </summary>
        /// <remarks>훙擄왠齡굳劤芚벗黎令</remarks>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// INotifyPropertyChanged눗왯돨땍鹿service
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(String propertyName)
        {
            // With no subscribers the event field is null, so invoking it without this check would
            // throw NullReferenceException.
            if (PropertyChanged != null)
            {
                // Handlers receive this instance as sender and the property name as a string
                // literal, so renaming a notifying property also means changing its literal.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion  

        /// <summary>
        /// 橙貫즈（埼묾땍埼俚륜눔뒈=렘넓땍埼俚륜눔뒈）
        /// </summary>
        public long DenseRank { get; set; }

        /// <summary>
        /// BU긍뵀
        /// </summary>
        public string BU_Code { get; set; }

        /// <summary>
        /// 묾데貢
        /// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 렘넓긍뵀
        /// </summary>
        public string FormulaNo { get; set; }

        /// <summary>
        /// 膠틔긍뵀
        /// </summary>
        public string ProductNo { get; set; }

        /// <summary>
        /// 鍍늴텝鑒
        /// </summary>
        public int Batch { get; set; }

        /// <summary>
        /// 뎠품鍍늴텝鑒
        /// </summary>
        public int CurrentBatch { get; set; }

        /// <summary>
        /// 왠齡낵隣鍍늴텝鑒
        /// </summary>
        public int StartBatch { get; set; }

        /// <summary>
        /// 角뤠瞳契法
        /// </summary>
        public bool IsJump { get; set; }

        /// <summary>
        /// 밖돕긍뵀
        /// </summary>
        public string ConduitNo { get; set; }

        /// <summary>
        /// 줄쯤낍듐BDOS긍뵀
        /// </summary>
        public string BucketNo { get; set; }

        /// <summary>
        /// 原料条码 (the barcode the material was checked with)
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// 꽝鑒긍뵀
        /// </summary>
        public string MaterialNo
        {
            // Returns the backing field, which starts as an empty string rather than null.
            get { return _MaterialNo; }
            set
            {
                // The field is assigned before the notification, so a handler that reads
                // MaterialNo sees the new value.
                _MaterialNo = value;
                // There is no equality check, so the event is raised on every assignment, even
                // when the value is the same.
                OnPropertyChanged("MaterialNo");
            }
        }

        /// <summary>
        /// 꽝鑒츰냔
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
        /// 埼俚륜눔뒈槨x
        /// </summary>
        public double Tolerance { get; set; }

        /// <summary>
        /// 똑땍鑒좆
        /// </summary>
        public double SetValue
        {
            // A target amount of 0 is also what a fresh or reset instance reports.
            get { return _SetValue; }
            set
            {
                // Like the other notifying setters, this one assigns first and then raises the
                // event for every assignment.
                _SetValue = value;
                OnPropertyChanged("SetValue");
            }
        }

        /// <summary>
        /// 돨麟땍鑒좆
        /// </summary>
        public double ActualValue
        {
            get { return _ActualValue; }
            set
            {
                // Each new reading raises PropertyChanged, so a view bound to the measured amount
                // updates as readings are assigned.
                _ActualValue = value;
                OnPropertyChanged("ActualValue");
            }
        }

        /// <summary>
        /// 埼俚륜눔뒈（顆꼬）
        /// </summary>
        public double OverproofUp { get; set; }

        /// <summary>
        /// 埼俚륜눔뒈（됴꼬）
        /// </summary>
        public double OverproofDown { get; set; }

        /// <summary>
        /// 꽝鑒넋綾榴檄
        /// </summary>
        public MaterialMeasuringEnum MaterialMeteringState
        {
            get { return _MaterialMeteringState; }
            set
            {
                // The state is stored before the event fires, so handlers see the new state.
                _MaterialMeteringState = value;
                OnPropertyChanged("MaterialMeteringState");
            }
        }

        /// <summary>
        /// 콜鑒falsehtruel죄낍듐橙貫즈
        /// 뎠품렘넓랙箇랗몸왠齡돨鍍늴죕덜
        /// </summary>
        public List<WorkOrderBatchModel> listWOBatchs { get; set; }

        /// <summary>
        /// 체뺏＊즈（瘻넋빈槨NULL꼇苟북，근횅）
        /// </summary>
        public string BucketDoor { get; set; }

        /// <summary>
        /// 체뺏繫뒈（0橄綾，-1橄綾，-2橄綾）
        /// </summary>
        public int BucketStation { get; set; }

        /// <summary>
        /// 체뺏繫뒈（0橄綾，-1橄綾，-2橄綾）
        /// </summary>
        public int StationValue { get; set; }

        /// <summary>
        /// These backing fields give the notifying properties their initial values: empty strings,
        /// zero amounts and MaterialMeasuringEnum.Default.
        /// </summary>
        private string _MaterialName = string.Empty;
        private double _SetValue = 0;
        private double _ActualValue = 0;
        private MaterialMeasuringEnum _MaterialMeteringState = MaterialMeasuringEnum.Default;
        private string _MaterialNo = string.Empty;

        #region IDisposable 냥뵀俚륜눔駕죕麟법뗍斤口

        /// <summary>
        /// 렀寧될詳珂클숨斤口베아잼쪽訝빱돨麟법뗍斤口
        /// </summary>
        public void Dispose()
        {
            // Each value is reset through its property setter, so the reset raises PropertyChanged
            // for ActualValue, MaterialNo, SetValue and MaterialMeteringState, and bound views
            // show the cleared values.
            ActualValue = 0;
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
            SetValue = 0;
            StartBatch = 0;
            Tolerance = 0;
            WorkOrderNo = "";
            OverproofUp = 0;
            OverproofDown = 0;
            MaterialMeteringState = MaterialMeasuringEnum.Default;
            // Only the reference to the batch list is dropped; the WorkOrderBatchModel items in it
            // are not disposed here.
            listWOBatchs = null;
            BucketDoor = "";
            BucketStation = 0;
            StationValue = 0;
        }

        #endregion
    }
}
