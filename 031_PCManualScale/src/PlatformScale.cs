/*
 * Turns the scale's serial output into weights and drives one weighing cycle. Each line from
 * NetRs232 is parsed into RealWeight and reported through ERealState and ERealWeight. While
 * metering, each line also sets the stability flag that the StableTimesClass timer watches, and a
 * background task reports the scale offline when lines stop. WeighingStart waits in a background
 * worker for the net weight to settle in the zero band, then raises EZeroingCompleted, starts
 * WeighingJudge to sort the net weight into under, in or over range every 100 ms, and starts the
 * stability timer. When that timer reports a stable in-range weight, EWeightOkTime fires and
 * WeighingStop ends the cycle with EWeightUpLoadCompleted.
 */
using System;
using System.ComponentModel;
using PCManualScale.Common;
using PCManualScale.Model;
namespace PCManualScale.CustomScale
{
    public class PlatformScale
    {
        #region

        public event DelegateEventHandler.StateArgs ERealState;
        public event DelegateEventHandler.WeightArgs ERealWeight;
        public event DelegateEventHandler.StateArgs EZeroingCompleted;
        public event DelegateEventHandler.WeightArgs EWeightUpLoadCompleted;
        public event DelegateEventHandler.StateArgs EWeightInRange;
        public event DelegateEventHandler.StateArgs EWeightOverRange;
        public event DelegateEventHandler.StateArgs EWeightUnderRange;
        /// <summary>
        /// 重量确认时间: the weight stayed in range for WeightStableTimes; raised before the scale
        /// stops itself, so a listener may confirm (and stop) first.
        /// </summary>
        public event DelegateEventHandler.CommonArgs EWeightOkTime;

        #endregion
        public PlatformScaleModel platformScaleModel = new PlatformScaleModel();

        private SerialPortModel serialPortModel;

        private NetRs232 scalePort;

        /// <summary>
        /// Seconds since the last received line; the monitor task counts it up and
        /// scalePort_DataReceived resets it to 0.
        /// </summary>
        private int ScaleOffLineTime = 0;

        private string ScaleUnit = "kg";

        /// <summary>
        /// IsZeroing becomes true when the zero wait in WeighingStart ends, and WeighingStop acts
        /// only when both this and ScaleMetering are true.
        /// </summary>
        public bool IsZeroing = false;
        public bool ScaleMetering = false;

        private decimal RealWeight = 0;
        /// <summary>
        /// 净重: the reading less the weight already added in this batch (PreSumWeight).
        /// </summary>
        private decimal NetWeight { get { return RealWeight - platformScaleModel.PreSumWeight; } }

        /// <summary>
        /// Its timer samples stableTimesModel.StableTimesFlag, which scalePort_DataReceived sets
        /// from each reading while metering; between readings the flag keeps its last value.
        /// </summary>
        public StableTimesClass WeighStableTimes;
        private bool _WeightOverRange = false;
        private bool _WeightUnderRange = false;
        private bool _WeightInRange = false;

        public PlatformScale(SerialPortModel SerialPortModel)
        {
            try
            {
                serialPortModel = SerialPortModel;
                WeighStableTimes = new StableTimesClass();
                // The model must exist before Start, because Start and the timer callback read its
                // StableTimes and IntervalTimes.
                WeighStableTimes.stableTimesModel = new StableTimesModel();

                // The stability timer invokes this callback asynchronously through BeginInvoke, so
                // it does not run on the caller's thread.
                WeighStableTimes.StableTimesReadCompleted += new Action<object>(WeighStableTimes_StableTimesCompleted);

                // The model's int settings are cast straight to the Parity and StopBits enums, so
                // they must hold those enums' numeric values, such as 0 for Parity.None and 1 for
                // StopBits.One.
                scalePort = new NetRs232(serialPortModel.PortName, serialPortModel.BaudRate, (System.IO.Ports.Parity)serialPortModel.Parity, serialPortModel.DataBits, (System.IO.Ports.StopBits)serialPortModel.StopBits);
                scalePort.DataReceived += new DelegateEventHandler.DataReceivedArgs(scalePort_DataReceived);
                // The result of Open is not checked; if the port does not open, no lines arrive
                // and the monitor below reports the scale offline after about three seconds.
                scalePort.Open();
                TestScalePortState();
            }
            catch
            {
                throw;
            }
        }

        private void scalePort_DataReceived(object sender, string data)
        {
            try
            {
                // Any received line, even one that parses to 0, counts as the scale being online.
                ScaleOffLineTime = 0;
                if (ERealState != null)
                    ERealState(true);
                RealWeight = GetScaleWeightData(data);
                if (ERealWeight != null)
                    ERealWeight(RealWeight);
                // The in-range test uses the net weight: a reading of 12.5 with PreSumWeight 10
                // gives 2.5, which passes when OverproofDown is 2 and OverproofUp is 3.
                if (ScaleMetering)
                    WeighStableTimes.stableTimesModel.StableTimesFlag = NetWeight >= platformScaleModel.OverproofDown && NetWeight <= platformScaleModel.OverproofUp;
            }
            catch
            {
                throw;
            }
        }

        private void TestScalePortState()
        {
            try
            {
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    while (true)
                    {
                        // The counter rises once per second and only incoming lines reset it, so
                        // ERealState(false) fires on the third silent tick and then every second
                        // until data returns; the loop has no exit.
                        if ((ScaleOffLineTime = ScaleOffLineTime + 1) > 2)
                        {
                            if (ERealState != null)
                                ERealState(false);
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                });

                task.Start();

            }
            catch
            {
                throw;
            }
        }

        public void WeighingStart()
        {
            try
            {
                // Clearing the range flags without events lets the first WeighingJudge pass raise
                // the event for whichever range the weight is in.
                ScaleMetering = true;
                IsZeroing = false;
                WeightRangeInit();
                using (BackgroundWorker bgWorker2 = new BackgroundWorker())
                {
                    bgWorker2.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            decimal ZeroTimes = 0;
                            // Counts consecutive 100 ms samples with the net weight inside the
                            // zero band, and a sample outside the band restarts the count; setting
                            // IsZeroing from outside also ends the wait.
                            while (!IsZeroing)
                            {
                                if (NetWeight >= platformScaleModel.ZeroLowerlimit && NetWeight <= platformScaleModel.ZeroUpperlimit)
                                {
                                    ZeroTimes++;
                                }
                                else
                                {
                                    ZeroTimes = 0;
                                }
                                // Dividing by 10 turns samples into roughly seconds: with
                                // ZeroStableTimes 2 the wait needs 21 consecutive samples, about
                                // 2.1 s, because 20/10 is not greater than 2.
                                if ((ZeroTimes / 10) > platformScaleModel.ZeroStableTimes)
                                {
                                    break;
                                }
                                System.Threading.Thread.Sleep(100);
                            }
                            IsZeroing = true;
                        }
                        catch
                        {
                            throw;
                        }
                    };
                    RunWorkerCompletedEventHandler completed = null;
                    // RunWorkerCompleted runs on the synchronization context that was current when
                    // RunWorkerAsync was called, so for a UI caller these events and the timer
                    // start run on the UI thread.
                    completed = (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        if (EZeroingCompleted != null)
                            EZeroingCompleted(true);

                        WeighingJudge();
                        // Skipped when WeightStableTimes is 0 or less, and the cycle then ends
                        // only through an explicit WeighingStop; the setting is in seconds, so 1.5
                        // becomes 1500 ms.
                        if (ScaleMetering && platformScaleModel.WeightStableTimes > 0)
                        {
                            // Stop comes first because Start does nothing while an earlier run is
                            // still marked as started.
                            WeighStableTimes.Stop();
                            WeighStableTimes.stableTimesModel.StableTimes = (int)(platformScaleModel.WeightStableTimes * 1000);
                            WeighStableTimes.Start();
                        }
                        bgWorker2.Dispose();
                    };
                    bgWorker2.RunWorkerCompleted += completed;
                    bgWorker2.RunWorkerAsync();
                }
            }
            catch
            {
                throw;
            }
        }

        private void WeighingJudge()
        {
            try
            {
                using (BackgroundWorker bgWorker2 = new BackgroundWorker())
                {
                    bgWorker2.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            // Runs until WeighingStop clears ScaleMetering. Each pass sets exactly
                            // one of the three range properties to true, and their setters raise
                            // events only on a change from false to true.
                            while (ScaleMetering)
                            {
                                if (NetWeight >= platformScaleModel.OverproofDown && NetWeight <= platformScaleModel.OverproofUp)
                                {
                                    this.WeightInRange = true; ;
                                    this.WeightOverRange = false;
                                    this.WeightUnderRange = false;
                                }
                                else if (NetWeight > platformScaleModel.OverproofUp)
                                {
                                    this.WeightInRange = false;
                                    this.WeightOverRange = true;
                                    this.WeightUnderRange = false;
                                }
                                else if (NetWeight < platformScaleModel.OverproofDown)
                                {
                                    this.WeightInRange = false; ;
                                    this.WeightOverRange = false;
                                    this.WeightUnderRange = true;
                                }
                                System.Threading.Thread.Sleep(100);
                            }
                        }
                        catch
                        {
                            throw;
                        }
                    };
                    RunWorkerCompletedEventHandler completed = null;
                    completed = (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bgWorker2.Dispose();
                    };
                    bgWorker2.RunWorkerCompleted += completed;
                    bgWorker2.RunWorkerAsync();
                }
            }
            catch
            {
                throw;
            }
        }
        //WeightOverRange
        public bool WeightOverRange
        {
            get { return _WeightOverRange; }
            set
            {
                // Assigning the current value again does nothing, so a weight that stays over
                // range raises EWeightOverRange once, not every 100 ms; a change to false raises
                // no event.
                if (value != _WeightOverRange)
                {
                    _WeightOverRange = value;
                    if (value)
                        if (EWeightOverRange != null)
                            EWeightOverRange(value);
                }
            }
        }
        //WeightUnderRange
        public bool WeightUnderRange
        {
            set
            {
                if (value != _WeightUnderRange)
                {
                    _WeightUnderRange = value;
                    if (value)
                        if (EWeightUnderRange != null)
                            EWeightUnderRange(value);
                }
            }
            get { return _WeightUnderRange; }
        }

        public bool WeightInRange
        {
            get { return _WeightInRange; }
            set
            {
                if (value != _WeightInRange)
                {
                    _WeightInRange = value;
                    if (value)
                        if (EWeightInRange != null)
                            EWeightInRange(value);

                }
            }
        }
        private void WeighStableTimes_StableTimesCompleted(object StableTimesFlag)
        {
            try
            {
                // Only a stable in-range result ends the cycle. EWeightOkTime fires first, and if
                // a listener calls WeighingStop itself, ScaleMetering is already false and the
                // call below is skipped.
                if ((bool)(StableTimesFlag))
                {
                    if (ScaleMetering && EWeightOkTime != null)
                        EWeightOkTime(StableTimesFlag);
                    if (ScaleMetering)
                    {
                        WeighingStop();
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        public void WeighingStop()
        {
            try
            {
                // Calls made during the zero wait, or after the cycle has ended, have no effect.
                if (ScaleMetering && IsZeroing)
                {
                    ScaleMetering = false;
                    IsZeroing = false;
                    WeightRangeInit();
                    WeighStableTimes.Stop();
                    // Reports the raw reading RealWeight, not NetWeight.
                    if (EWeightUpLoadCompleted != null)
                        EWeightUpLoadCompleted(RealWeight);
                }
            }
            catch
            {
                throw;
            }
        }
        private decimal GetScaleWeightData(string data)
        {
            decimal ScaleData = 0;
            try
            {
                bool Positive = true;
                data = data.Trim();
                if (string.IsNullOrWhiteSpace(data))
                    return 0;
                // Text with no sign and no kg or lb unit is not treated as a weight and reads as
                // 0.
                if (!data.Contains("-") && !data.Contains("+") && !data.Contains("kg") && !data.Contains("lb"))
                    return 0;

                if (data.Contains("-"))
                {
                    Positive = false;
                    // Keeps the text after the first "-": "-   3.2 lb" leaves "   3.2 lb", which
                    // the steps below parse to 3.2 and then negate to -3.2.
                    data = data.Substring(data.IndexOf("-") + 1);

                }
                //当重量读取不正常情况  例如未放置砝码，显示为 - - - - - -
                if (data.Contains("+") && data.IndexOf("+") < data.Length)
                    data = data.Substring(data.IndexOf("+") + 1);

                // The text after the last space is taken as the unit: "+  12.50 kg" is cut after
                // the "+", trimmed to "12.50 kg", puts "kg" into ScaleUnit and leaves "12.50".
                data = data.Trim();
                if (data.LastIndexOf(" ") > 0 && data.LastIndexOf(" ") < data.Length - 1)
                    ScaleUnit = data.Substring(data.LastIndexOf(" ") + 1);
                if (data.LastIndexOf(" ") > 0)
                    data = data.Substring(0, data.LastIndexOf(" "));
                // A remainder that is not a number, such as a display of dashes, reads as 0; this
                // overload parses with the current culture's number format.
                if (!Decimal.TryParse(data, out ScaleData))
                    return 0;
                ScaleData = Positive ? ScaleData : (0 - ScaleData);
            }
            catch
            {
                throw;
            }
            return ScaleData;
        }

        /// <summary>
        /// 去皮: sends the tare command to the scale.
        /// </summary>
        public void WeighingT()
        {
            // The carriage return is written explicitly because SendData(string) adds no
            // terminator, and the send result is ignored.
            scalePort.SendData("T\r");
        }

        public void WeightRangeInit()
        {
            // Writes the backing fields directly, so clearing raises no events and the next true
            // assignment fires again.
            this._WeightOverRange = false;
            this._WeightUnderRange = false;
            this._WeightInRange = false;
        }
    }
}
