using System;
using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// PC报警: the line controller's PC alarm bit.
    /// </summary>
    public class PCAlarmNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// One flag only; it starts false and changes only when assigned from outside.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each set raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        private bool _PCAlarm;
        /// <summary>
        /// PC报警
        /// </summary>
        public bool PCAlarm
        {
            get { return _PCAlarm; }
            set { _PCAlarm = value; OnPropertyChanged("PCAlarm"); }
        }
    }
}
