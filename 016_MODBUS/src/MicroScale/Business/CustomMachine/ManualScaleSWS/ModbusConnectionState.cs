/*
 * Holds whether the PLC link is up and tells bound listeners when that flag flips. One static
 * PLCConnectionState on ModbusConnectionState is the single instance that all callers read and
 * write.
 */
using AutoScale.Model;
using Common;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MODBUS.MicroScale.Business.CustomMachine.ManualScaleSWS
{
    public class ModbusConnectionState
    {
        /// <summary>
        /// Created once when the type loads, so every reader shares one flag. If this field were
        /// replaced, subscribers on the old instance would stop hearing changes.
        /// </summary>
        public static PLCConnectionState plcConnectionState = new PLCConnectionState();

        public ModbusConnectionState()
        {
        }
    }

    public class PLCConnectionState : INotifyPropertyChanged, IDisposable
    {
        private bool _PLCState = false;

        public bool PLCState
        {
            get
            {
                return _PLCState;
            }
            set
            {
                // Setting the same value again raises nothing, so listeners only hear real
                // transitions.
                if (_PLCState != value)
                {
                    _PLCState = value;
                    OnPropertyChanged("PLCState");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void IDisposable.Dispose()
        {
        }
    }
}
