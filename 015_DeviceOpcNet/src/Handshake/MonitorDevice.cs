/*
 * Wraps a boolean signal and reports its edges. The DeviceValue setter compares the new value with
 * the stored one and acts only when they differ: it stores the value, writes one ON or OFF line
 * through Log under the name given at construction, and raises DeviceActionComplete with "1" or
 * "0". Repeated writes of the same value do nothing. Dispose resets the stored value quietly, so a
 * later true write fires again.
 */
using System.Collections;
using System;
using DeviceOpcNet;
using Common;
using static DeviceService.NetWork.ReceiveEvent;

namespace DeviceOpcNet.Handshake
{
    /// <summary>
    /// 点击监控类,可以监控设定信号的变化情况,如果有变化则触发事件消息
    /// </summary>
    public class MonitorDevice : DeviceService.Handshake.IMonitorDevice, IDisposable
    {

        /// <summary>
        /// 实现信号改变后，触发事件
        /// </summary>
        public event DeviceActionEventArgs DeviceActionComplete;
        /// <summary>
        /// 监控对象的名称
        /// </summary>
        private string _MonitorName;
        public string MonitorName
        {
            get { return _MonitorName; }
            set { _MonitorName = value; }
        }

        private ArrayList arrLog = new ArrayList();
        private string LogName = "";
        public MonitorDevice(string LogName)
        {
            this.LogName = LogName;

        }

        private bool _DeviceValue = false;
        public bool DeviceValue
        {
            get { return _DeviceValue; }
            set
            {
                // A new instance starts false, so setting false first does nothing; only
                // false→true or true→false gets past here.
                if (_DeviceValue != value)
                {
                    _DeviceValue = value;
                    if (value == true)
                    {

                        // Each change builds a fresh list, so the log call receives only this one
                        // line.
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>DeviceValue {1}", MonitorName, "ON"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESSAGE, LogName);
                        // The value is already stored, so a handler reading DeviceValue sees true;
                        // the null check skips raising when nobody subscribed.
                        if (DeviceActionComplete != null)
                        {
                            DeviceActionComplete("1");
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0}=>DeviceValue {1}", MonitorName, "OFF"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESSAGE, LogName);
                        if (DeviceActionComplete != null)
                        {
                            DeviceActionComplete("0");
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // Writes the field directly, bypassing the setter, so no log line or event is
            // produced.
            _DeviceValue = false;
        }
    }
}
