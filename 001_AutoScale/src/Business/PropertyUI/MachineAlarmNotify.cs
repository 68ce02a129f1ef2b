using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 机台报警: the database checks' results that the station windows show.
    /// </summary>
    public class MachineAlarmNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// Both flags start false and change only when set from outside; each set raises
        /// PropertyChanged, even when the value is unchanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _DataBaseError;
        /// <summary>
        /// 数据库连接异常
        /// </summary>
        public bool DataBaseError
        {
            get { return _DataBaseError; }
            set { _DataBaseError = value; OnPropertyChanged("DataBaseError"); }
        }

        private bool _AWSDBError;
        /// <summary>
        /// AWS数据库异常
        /// </summary>
        public bool AWSDBError
        {
            get { return _AWSDBError; }
            set { _AWSDBError = value; OnPropertyChanged("AWSDBError"); }
        }
    }
}
