/*
 * Holds one batch of a work order: its number, target amount, measured amount, metering state, and
 * two flags for formula download and batch arrival. None of its properties raise change
 * notifications. Dispose only resets the values to their defaults, so the instance stays usable
 * afterwards.
 */
using System;

namespace AutoScale.Model
{
	/// <summary>
    /// WorkOrderBatchModel 鍍늴죕덜
	/// </summary>
    public class WorkOrderBatchModel : IDisposable
	{

		/// <summary>
		/// 묾데貢
		/// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 鍍늴텝鑒
        /// </summary>
        public int Batch { get; set; }

        /// <summary>
        /// 똑땍鑒좆
        /// </summary>
        public Double SetValue { get; set; }

        /// <summary>
        /// 묾데틱돨鑒좆
        /// </summary>
        public decimal ActualValue { get; set; }

        /// <summary>
        /// 묾데넋綾榴檄
        /// </summary>
        public WOBatchMeasuringEnum BatchMeteringState
        {
            // The state starts as WOBatchMeasuringEnum.Default, the same value that Dispose
            // restores.
            get { return _BatchMeteringState; }
            set { _BatchMeteringState = value; }
        }

        /// <summary>
        /// 鍍늴角뤠珂捲렘넓
        /// </summary>
        public bool FormulaDownload
        {
            get { return _FormulaDownload; }
            set { _FormulaDownload = value; }
        }

        /// <summary>
        /// PLC赳뎌몹鍍늴
        /// </summary>
        public bool BatchArrive
        {
            get { return _BatchArrive; }
            set { _BatchArrive = value; }
        }

        /// <summary>
        /// These fields give a new batch the default state and both flags set to false.
        /// </summary>
        private WOBatchMeasuringEnum _BatchMeteringState = WOBatchMeasuringEnum.Default;

        private bool _FormulaDownload = false;

        private bool _BatchArrive = false;

        #region IDisposable 냥뵀俚륜눔駕죕麟법뗍斤口

        /// <summary>
        /// 렀寧될詳珂클숨斤口베아잼쪽訝빱돨麟법뗍斤口
        /// </summary>
        public void Dispose()
        {
            WorkOrderNo = "";
            Batch = 0;
            SetValue = 0;
            // ActualValue is decimal while SetValue is double, so comparing them requires an
            // explicit conversion of one side.
            ActualValue = 0;
            BatchMeteringState = WOBatchMeasuringEnum.Default;
            BatchArrive = false;
            // After reset, both flags read false, just as they do for a newly created batch.
            FormulaDownload = false;
        }
        #endregion
	}
}
