/*
 * Holds one error entry, a number string and its message, for data binding. Each assignment to
 * either property raises PropertyChanged with that property's name, even when the value does not
 * change.
 */
using System;
using System.ComponentModel;

namespace CustomScale.Business.PropertyUI
{
    public class ErrorListNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _NO = "";
        public string NO
        {
            get
            {
                return _NO;
            }
            set
            {
                _NO = value;
                OnPropertyChanged("NO");
            }
        }
        private string _ErrorInfo = "";
        public string ErrorInfo
        {
            get
            {
                return _ErrorInfo;
            }
            set
            {
                _ErrorInfo = value;
                OnPropertyChanged("ErrorInfo");
            }
        }

        /// <summary>
        /// 实例消除时清空相关数据
        /// </summary>
        public void Dispose()
        {
            // Dispose goes through the setters rather than the fields, so bound views get two
            // notifications and show blanks.
            NO = "";
            ErrorInfo = "";
        }
    }
}
