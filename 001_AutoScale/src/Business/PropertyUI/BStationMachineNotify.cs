/*
 * Bindable state of one platform scale: live weight and whether it is discharging. Both setters
 * raise PropertyChanged on every assignment, even when the value is unchanged, so bound views
 * refresh on each reading. Dispose resets the weight to 0, which also raises a notification.
 */
using Common;
using DeviceService.Device;
using System;
using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    //平台机称
    public class BStationMachineNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 实时重量
        /// </summary>
        private double _RealWeight = 0;
        /// <summary>
        /// 实时重量
        /// </summary>
        public double RealWeight
        {
            get { return _RealWeight; }
            // The equality check only skips the store; the notification is raised for repeated
            // values too.
            set
            {
                if (_RealWeight != value)
                {
                    _RealWeight = value;
                }
                OnPropertyChanged("RealWeight");
            }
        }
        /// <summary>
        /// 是否下料
        /// </summary>
        private bool _PlatfState = false;
        /// <summary>
        /// 是否下料
        /// </summary>
        public bool PlatfState
        {
            get { return _PlatfState; }
            set
            {
                if (_PlatfState != value)
                {
                    _PlatfState = value;
                }
                OnPropertyChanged("PlatfState");
            }
        }

       

        public void Dispose()
        {
            RealWeight = 0;
        }
    }
}
