using System.ComponentModel;

namespace CustomScale.Business.BIZ
{
    /// <summary>
    /// 称量秤实时数据通知: one per scale in MeasuringRealValueNotify.
    /// </summary>
    public class MeasuringScaleRealValueNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
