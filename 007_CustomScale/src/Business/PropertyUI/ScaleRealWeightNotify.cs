/*
 * Carries one scale's number, its current weight as text and an error flag for binding. Each
 * assignment raises PropertyChanged, even for an unchanged value, and the class has no Dispose.
 */
using System.ComponentModel;

namespace CustomScale.Business.PropertyUI
{
    public class ScaleRealWeightNotify:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _ScaleNO;

        public string ScaleNO
        {
            get { return _ScaleNO; }
            set { _ScaleNO = value;
            OnPropertyChanged("ScaleNO");
            }
        }

        /// <summary>
        /// The weight is kept as a string, so any formatting or parsing happens where it is
        /// assigned or shown. It starts null, not empty, until first set.
        /// </summary>
        private string _RealWeight;

        public string RealWeight
        {
            get { return _RealWeight; }
            set { _RealWeight = value;
            OnPropertyChanged("RealWeight");
            }
        }
        private bool _IsError;
        public bool IsError
        {
            get { return _IsError; }
            set { _IsError = value;
            OnPropertyChanged("IsError");
            }
        }
    }
}
