/*
 * Tracks one on/off device state. Whenever the state actually changes, it writes a debug line to
 * the named log and raises DeviceActionComplete with "1" for on or "0" for off.
 */
using DeviceCommon.Config;
using DeviceCommon.Log;
using DeviceServiceEx.Common.File;
using DeviceServiceEx.Handshake;
using DeviceServiceEx.NetWork.ReceiveEvent;
using System;
using System.Collections;
using NorteFen.Collector;
using NorteFen.Groups;
using NorteFen.Properties;

namespace NorteFen.Handshake
{
    public class MonitorDevice : IMonitorDevice, IDisposable
    {
        public event DeviceActionEventArgs DeviceActionComplete;
        /// <summary>
        /// Replaced with a fresh single-entry list before each log write, so each write carries
        /// exactly one line.
        /// </summary>
        private ArrayList arrLog = new ArrayList();
        private string LogName = "";
        private bool _DeviceValue = false;
        private string _MonitorName;

        public MonitorDevice(string LogName)
        {
            this.LogName = LogName;
        }

        public string MonitorName { get => _MonitorName; set => _MonitorName = value; }
        public bool DeviceValue
        {
            set
            {
                // Assigning the value it already holds does nothing: no log line is written and no
                // event is raised.
                if (_DeviceValue != value)
                {
                    _DeviceValue = value;
                    if (value)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>DeviceValue ON", MonitorName));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, LogName);
                        if (DeviceActionComplete != null)
                        {
                            DeviceActionComplete.Invoke("1");
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>DeviceValue OFF", MonitorName));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, LogName);
                        if (DeviceActionComplete != null)
                        {
                            DeviceActionComplete.Invoke("0");
                        }
                    }
                }
            }
            get
            {
                return _DeviceValue;
            }
        }

        /// <summary>
        /// Resets the state directly through the field, so disposing neither logs nor raises
        /// DeviceActionComplete, and a later set to true counts as a change.
        /// </summary>
        public void Dispose()
        {
            this._DeviceValue = false;
        }
    }
}
