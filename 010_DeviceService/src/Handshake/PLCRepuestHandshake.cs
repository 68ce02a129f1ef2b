using System;

namespace DeviceService.Handshake
{
    /// <summary>
    /// PLC请求握手 (PC<-PLC): the caller feeds the PLC's Start and Request points as it reads them.
    /// Both turning ON raises DeviceActionComplete("1"); after GetRequestOFF, the PLC turning
    /// Request OFF raises RequestActionComplete("0").
    /// </summary>
    public class PLCRepuestHandshake : IDisposable
    {
        public delegate void DeviceActionEventArgs(object ActionEventArgs);
        public event DeviceActionEventArgs DeviceActionComplete;
        public event DeviceActionEventArgs RequestActionComplete;

        public string StationName { get; set; }
        public string StartName { get; set; }
        public string RequestName { get; set; }

        private bool waitRequestOFF = false;
        private bool _Start = false;
        private bool _Request = false;

        public PLCRepuestHandshake(string StationName)
        {
            this.StationName = StationName;
        }

        public bool Start
        {
            get { return _Start; }
            set
            {
                // Only a real change counts, so feeding the same reading again raises nothing.
                if (_Start != value)
                {
                    _Start = value;
                    Changed();
                }
            }
        }

        public bool Request
        {
            get { return _Request; }
            set
            {
                if (_Request != value)
                {
                    _Request = value;
                    // The OFF answer goes out before Changed runs. A falling edge can never
                    // satisfy Changed.
                    if (!value && waitRequestOFF)
                    {
                        waitRequestOFF = false;
                        if (RequestActionComplete != null)
                            RequestActionComplete("0");
                    }
                    Changed();
                }
            }
        }

        private void Changed()
        {
            // Fires on each change that leaves both points ON. While both stay ON, nothing more
            // fires until one of them drops.
            if (_Start && _Request && DeviceActionComplete != null)
                DeviceActionComplete("1");
        }

        /// <summary>
        /// 等待PLC把Request改回OFF
        /// </summary>
        public void GetRequestOFF()
        {
            // If Request is already OFF, this answers at once, since the awaited edge will never
            // come.
            waitRequestOFF = true;
            if (!_Request)
            {
                waitRequestOFF = false;
                if (RequestActionComplete != null)
                    RequestActionComplete("0");
            }
        }

        public void Dispose()
        {
            // Clears the state without raising events, so the next ON reading counts as a change.
            waitRequestOFF = false;
            _Start = false;
            _Request = false;
        }
    }
}
