using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 手动秤参数: the PLC-driven manual scale's link, handshake bits and live weight.
    /// </summary>
    public class ManualParametersNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This starts as "" so a bound label shows blank until a machine number is assigned.
        /// </summary>
        private string _MachineNO = "";
        /// <summary>
        /// 机台号
        /// </summary>
        public string MachineNO
        {
            get { return _MachineNO; }
            set { _MachineNO = value; OnPropertyChanged("MachineNO"); }
        }

        private bool _PLCState;
        /// <summary>
        /// PLC连接正常
        /// </summary>
        public bool PLCState
        {
            get { return _PLCState; }
            set { _PLCState = value; OnPropertyChanged("PLCState"); }
        }

        /// <summary>
        /// PCReady and PLCReady are separate flags, one for each side of the handshake; this class
        /// does not link or clear them together.
        /// </summary>
        private bool _PCReady;
        /// <summary>
        /// PC就绪
        /// </summary>
        public bool PCReady
        {
            get { return _PCReady; }
            set { _PCReady = value; OnPropertyChanged("PCReady"); }
        }

        private bool _PLCReady;
        /// <summary>
        /// PLC就绪
        /// </summary>
        public bool PLCReady
        {
            get { return _PLCReady; }
            set { _PLCReady = value; OnPropertyChanged("PLCReady"); }
        }

        private bool _CommunicationAbnormal;
        /// <summary>
        /// 通讯异常
        /// </summary>
        public bool CommunicationAbnormal
        {
            get { return _CommunicationAbnormal; }
            set { _CommunicationAbnormal = value; OnPropertyChanged("CommunicationAbnormal"); }
        }

        /// <summary>
        /// Each new reading raises an event, so a fast weight poll sends one notification per
        /// sample, even when the weight is unchanged.
        /// </summary>
        private decimal _ScaleRealValue;
        /// <summary>
        /// 实时重量
        /// </summary>
        public decimal ScaleRealValue
        {
            get { return _ScaleRealValue; }
            set { _ScaleRealValue = value; OnPropertyChanged("ScaleRealValue"); }
        }
    }
}
