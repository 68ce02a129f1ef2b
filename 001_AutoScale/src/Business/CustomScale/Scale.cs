using AutoScale.Model;
using Common;
using PCManualScale.Model;
using PCManualScale.CustomScale;

namespace AutoScale.Business.CustomScale
{
    /// <summary>
    /// 磅秤: the semi-automatic station's platform scale on its serial port (PCManualScale's
    /// PlatformScale, small or big by Mtd.MSCommType), passing its state and weights on.
    /// </summary>
    public class Scale
    {
        public delegate void ScaleStateEventArgs(bool value);
        public delegate void ScaleWeightValueEventArgs(decimal value);

        public event ScaleStateEventArgs ERealState;
        public event ScaleWeightValueEventArgs ERealWeight;
        public event ScaleStateEventArgs EZeroingCompleted;
        public event ScaleStateEventArgs EWeightInRange;
        public event ScaleStateEventArgs EWeightOverRange;
        public event ScaleStateEventArgs EWeightUnderRange;
        public event ScaleWeightValueEventArgs EWeightUpLoadCompleted;

        public PlatformScale platformScale;

        public Scale(ScaleModel scaleModel)
        {
            SerialPortModel model = new SerialPortModel();
            model.PortName = scaleModel.PortName;
            model.BaudRate = scaleModel.BaudRate;
            model.Parity = scaleModel.Parity;
            model.DataBits = scaleModel.DataBits;
            model.StopBits = scaleModel.StopBits;
            // MSCommType 0 selects the small scale; every other value selects the big one.
            if (Mtd.MSCommType == 0)
                platformScale = new PlatformScaleSmall(model);
            else
                platformScale = new PlatformScaleBig(model);
            // Each relay checks for null because the platform scale may raise before anyone
            // subscribes here. Callers subscribe to this class, not to platformScale, so the scale
            // type can change without touching them.
            platformScale.ERealState += v => { if (ERealState != null) ERealState(v); };
            platformScale.ERealWeight += v => { if (ERealWeight != null) ERealWeight(v); };
            platformScale.EZeroingCompleted += v => { if (EZeroingCompleted != null) EZeroingCompleted(v); };
            platformScale.EWeightInRange += v => { if (EWeightInRange != null) EWeightInRange(v); };
            platformScale.EWeightOverRange += v => { if (EWeightOverRange != null) EWeightOverRange(v); };
            platformScale.EWeightUnderRange += v => { if (EWeightUnderRange != null) EWeightUnderRange(v); };
            platformScale.EWeightUpLoadCompleted += v => { if (EWeightUpLoadCompleted != null) EWeightUpLoadCompleted(v); };
        }

        /// <summary>
        /// 称重参数: tare limits, settling times and manual tare.
        /// </summary>
        public void SetScaleWeighingParam(decimal zeroUpperlimit, decimal zeroLowerlimit, decimal zeroStableTimes, decimal weightStableTimes, bool isManualTare)
        {
            // Written straight into the platform scale's model with no checks; for example, an
            // upper limit below the lower one is stored as given.
            platformScale.platformScaleModel.ZeroUpperlimit = zeroUpperlimit;
            platformScale.platformScaleModel.ZeroLowerlimit = zeroLowerlimit;
            platformScale.platformScaleModel.ZeroStableTimes = zeroStableTimes;
            platformScale.platformScaleModel.WeightStableTimes = weightStableTimes;
            platformScale.platformScaleModel.IsManualTare = isManualTare;
        }

        /// <summary>
        /// 启动计量 within the material's tolerance.
        /// </summary>
        public void ScaleWeighingStart(double overproofUp, double overproofDown)
        {
            // The tolerance is stored before WeighingStart so the run starts with this material's
            // limits. The double-to-decimal cast throws OverflowException for NaN, infinity or
            // values outside decimal's range.
            platformScale.platformScaleModel.OverproofUp = (decimal)overproofUp;
            platformScale.platformScaleModel.OverproofDown = (decimal)overproofDown;
            platformScale.WeighingStart();
        }

        /// <summary>
        /// 停止计量
        /// </summary>
        public void ScaleWeighingStop()
        {
            platformScale.WeighingStop();
        }
    }
}
