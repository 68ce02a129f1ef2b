/*
 * Carries the state of one scale calibration run: which scale, the set value and tolerance, the
 * measured real value, start and end times, and two flags plus a state value. No property checks
 * or derives anything, so comparing CalibrateRealValue with SetValue and Tolerance, and filling in
 * the times, is left to whoever uses the object.
 */
using System;

namespace AutoScale.Model
{
    public class AutoCalibrateScaleModel
    {
        /// <summary>
        /// Per the doc comment, 0 means automatic and 1 means manual. The setter accepts any int,
        /// so other values are stored unchanged.
        /// </summary>
        private int _calibratetype;
        private int _scaleno;
        private decimal _setvalue;
        private decimal _tolerance;
        private decimal _calibraterealvalue;
        /// <summary>
        /// Both DateTime fields have no initializer and read DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _calibratestarttime;
        private DateTime _calibrateendtime;
        private bool _iserror;
        /// <summary>
        /// Holds the zero value of CalibrateStateEnum until a caller assigns a state.
        /// </summary>
        private CalibrateStateEnum _calibratestate;
        private bool _iscalibrate;

        /// <summary>
        ///  0 自动校准  1手动校准
        /// </summary>		
        public int CalibrateType { get => _calibratetype; set => _calibratetype = value; }

        public int ScaleNo { get => _scaleno; set => _scaleno = value; }
        /// <summary>
        /// 校准设定值
        /// </summary>		
        public decimal SetValue { get => _setvalue; set => _setvalue = value; }
        /// <summary>
        /// 容差
        /// </summary>		
        public decimal Tolerance { get => _tolerance; set => _tolerance = value; }

        /// <summary>
        /// 校准真实值
        /// </summary>		
        public decimal CalibrateRealValue { get => _calibraterealvalue; set => _calibraterealvalue = value; }

        /// <summary>
        /// 校准开始时间
        /// </summary>		
        public DateTime CalibrateStartTime { get => _calibratestarttime; set => _calibratestarttime = value; }
        /// <summary>
        /// 校准完成时间
        /// </summary>		
        public DateTime CalibrateEndTime { get => _calibrateendtime; set => _calibrateendtime = value; }
        /// <summary>
        /// 是否已校秤
        /// </summary>		
        public bool IsError { get => _iserror; set => _iserror = value; }

        public CalibrateStateEnum CalibrateState { get => _calibratestate; set => _calibratestate = value; }
        /// <summary>
        /// 是否正在校秤
        /// </summary>		
        public bool IsCalibrate { get => _iscalibrate; set => _iscalibrate = value; }
    }
}
