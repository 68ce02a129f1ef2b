using System;
using System.ComponentModel;

namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 机台状态: run state, connections and the weighing lamp the station window shows.
    /// </summary>
    public class MachineNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _Auto;
        /// <summary>
        /// 自动
        /// </summary>
        public bool Auto
        {
            get { return _Auto; }
            set { _Auto = value; OnPropertyChanged("Auto"); }
        }

        private bool _Ready;
        /// <summary>
        /// 就绪(工单已载入)
        /// </summary>
        public bool Ready
        {
            get { return _Ready; }
            set { _Ready = value; OnPropertyChanged("Ready"); }
        }

        private bool _Running;
        /// <summary>
        /// 运行中
        /// </summary>
        public bool Running
        {
            get { return _Running; }
            set { _Running = value; OnPropertyChanged("Running"); }
        }

        private bool _Pause;
        /// <summary>
        /// 暂停
        /// </summary>
        public bool Pause
        {
            get { return _Pause; }
            set { _Pause = value; OnPropertyChanged("Pause"); }
        }

        private bool _Loading;
        /// <summary>
        /// 进料中
        /// </summary>
        public bool Loading
        {
            get { return _Loading; }
            set { _Loading = value; OnPropertyChanged("Loading"); }
        }

        private bool _ResetComplete;
        /// <summary>
        /// 系统复位完成
        /// </summary>
        public bool ResetComplete
        {
            get { return _ResetComplete; }
            set { _ResetComplete = value; OnPropertyChanged("ResetComplete"); }
        }

        /// <summary>
        /// The name passed to OnPropertyChanged must match the property name exactly, including its
        /// lower-case first letter, or bindings to rEnable never refresh.
        /// </summary>
        private bool _rEnable;
        /// <summary>
        /// 设备初始完成
        /// </summary>
        public bool rEnable
        {
            get { return _rEnable; }
            set { _rEnable = value; OnPropertyChanged("rEnable"); }
        }

        private bool _Error;
        /// <summary>
        /// 异常
        /// </summary>
        public bool Error
        {
            get { return _Error; }
            set { _Error = value; OnPropertyChanged("Error"); }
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

        private bool _PLCError;
        /// <summary>
        /// PLC连接异常
        /// </summary>
        public bool PLCError
        {
            get { return _PLCError; }
            set { _PLCError = value; OnPropertyChanged("PLCError"); }
        }

        private bool _ScaleState;
        /// <summary>
        /// 秤连接正常
        /// </summary>
        public bool ScaleState
        {
            get { return _ScaleState; }
            set { _ScaleState = value; OnPropertyChanged("ScaleState"); }
        }

        private string _ScanBarcode = "";
        /// <summary>
        /// 扫描条码
        /// </summary>
        public string ScanBarcode
        {
            get { return _ScanBarcode; }
            set { _ScanBarcode = value; OnPropertyChanged("ScanBarcode"); }
        }

        /// <summary>
        /// The field starts at the enum's zero value; Dispose assigns
        /// WeighingLightSignalEnum.Default explicitly rather than relying on that.
        /// </summary>
        private global::Common.WeighingLightSignalEnum _weighingLightSignal;
        /// <summary>
        /// 称重灯号
        /// </summary>
        public global::Common.WeighingLightSignalEnum weighingLightSignal
        {
            get { return _weighingLightSignal; }
            set { _weighingLightSignal = value; OnPropertyChanged("weighingLightSignal"); }
        }

        /// <summary>
        /// Clears the values back to their start.
        /// </summary>
        public void Dispose()
        {
            // Dispose resets values rather than releasing anything; the object stays usable
            // afterwards, and each assignment below raises its own event, nine in all.
            Auto = false;
            Ready = false;
            Running = false;
            Pause = false;
            Loading = false;
            ResetComplete = false;
            Error = false;
            // This resets to "" rather than null, matching the field's starting value.
            ScanBarcode = "";
            weighingLightSignal = global::Common.WeighingLightSignalEnum.Default;
        }
    }
}
