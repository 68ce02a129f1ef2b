using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 手工磅当前计量: the work order, batch and material the online manual scale weighs now, its set
    /// weight and tolerance (g, as text) and the live weight.
    /// </summary>
    public class MSWorkOrderMeteringNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts as "" rather than null, so a bound field shows blank before the first weighing.
        /// </summary>
        private string _WorkOrderNo = "";
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            // Every setter raises PropertyChanged even when the value is unchanged.
            set { _WorkOrderNo = value; OnPropertyChanged("WorkOrderNo"); }
        }

        private string _Batch = "";
        public string Batch
        {
            get { return _Batch; }
            set { _Batch = value; OnPropertyChanged("Batch"); }
        }

        private string _MaterialNo = "";
        public string MaterialNo
        {
            get { return _MaterialNo; }
            set { _MaterialNo = value; OnPropertyChanged("MaterialNo"); }
        }

        private string _MaterialWeight = "";
        public string MaterialWeight
        {
            get { return _MaterialWeight; }
            set { _MaterialWeight = value; OnPropertyChanged("MaterialWeight"); }
        }

        private string _Overproof = "";
        public string Overproof
        {
            get { return _Overproof; }
            set { _Overproof = value; OnPropertyChanged("Overproof"); }
        }

        /// <summary>
        /// The live weight as text; the caller formats it, since nothing here converts or rounds.
        /// </summary>
        private string _ActualWeight = "";
        public string ActualWeight
        {
            get { return _ActualWeight; }
            set { _ActualWeight = value; OnPropertyChanged("ActualWeight"); }
        }
    }
}
