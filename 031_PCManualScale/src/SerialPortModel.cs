/*
 * Holds the serial settings the scale port is built from, with defaults of COM1, 9600 baud, no
 * parity, 8 data bits and one stop bit. StableTimesClass checks that a flag has stayed true for a
 * set time. It arms a one-shot timer every IntervalTimes milliseconds, restarts its clock whenever
 * stableTimesModel.StableTimesFlag is false, and once StableTimes milliseconds have passed it
 * stops itself and hands the flag to StableTimesReadCompleted asynchronously. Start and Stop
 * control it, and stableTimesModel must be set before Start.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace PCManualScale.Model
{
    public class SerialPortModel
    {
        private string _PortName = "COM1";
        public string PortName
        {
            get { return _PortName; }
            set { _PortName = value; }
        }
        private int _BaudRate = 9600;
        public int BaudRate
        {
            get { return _BaudRate; }
            set { _BaudRate = value; }
        }
        private int _Parity = 0;
        public int Parity
        {
            get { return _Parity; }
            set { _Parity = value; }
        }
        private int _DataBits = 8;
        public int DataBits
        {
            get { return _DataBits; }
            set { _DataBits = value; }
        }
        private int _StopBits = 1;
        public int StopBits
        {
            get { return _StopBits; }
            set { _StopBits = value; }
        }
    }

    #region
    public class StableTimesClass
    {
        /// <summary>
        /// Created disarmed; Start arms it and each tick re-arms it, so only one tick is scheduled
        /// at a time.
        /// </summary>
        private System.Threading.Timer ReadTimer;
        public bool IsStart = false;
        private DateTime startTime = DateTime.Now;
        object lockReadData = new object();
        public StableTimesModel stableTimesModel;
        public Action<object> StableTimesReadCompleted;
        public StableTimesClass()
        {
            //Monitor
            ReadTimer = new System.Threading.Timer(RealTimeReadData, null, Timeout.Infinite, Timeout.Infinite);
        }
        private void RealTimeReadData(object state)
        {
            // The lock keeps ticks apart from each other; Start and Stop do not take it.
            lock (lockReadData)
            {
                if (stableTimesModel != null)
                {
                    TimeSpan dateDiff = DateTime.Now - startTime;
                    stableTimesModel.ConsumingTimes = (int)dateDiff.TotalMilliseconds; ;
                    // A tick after Stop does nothing and does not re-arm. With IntervalTimes 100
                    // and StableTimes 3000, any tick that sees the flag false restarts the count,
                    // so completion needs about 3 s of ticks that all see it true.
                    if (IsStart)
                    {
                        //Not stable. Reset the time
                        if (!stableTimesModel.StableTimesFlag)
                        {
                            stableTimesModel.ConsumingTimes = 0;
                            startTime = DateTime.Now;
                        }
                        //Timeout. Complete the operation
                        if (stableTimesModel.ConsumingTimes >= stableTimesModel.StableTimes)
                        {
                            Completed();
                        }
                        else
                        {
                            //Continue to delay execution
                            ReadTimer.Change(stableTimesModel.IntervalTimes, Timeout.Infinite);
                        }
                    }
                }
            }
        }
        private void Completed()
        {
            Stop();
            // The timer is already stopped, so the callback may call Start again, and BeginInvoke
            // means this tick does not wait for it.
            if (StableTimesReadCompleted != null && stableTimesModel != null)
            {
                //Asynchronous execution
                StableTimesReadCompleted.BeginInvoke(stableTimesModel.StableTimesFlag, null, null);
            }
        }
        public void Start()
        {
            // Calling Start while running keeps the existing clock instead of restarting it.
            if (!IsStart)
            {
                stableTimesModel.ConsumingTimes = 0;
                startTime = DateTime.Now;
                IsStart = true;
                ReadTimer.Change(stableTimesModel.IntervalTimes, Timeout.Infinite);
            }
        }
        public void Stop()
        {
            IsStart = false;
            ReadTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
    #endregion
}
