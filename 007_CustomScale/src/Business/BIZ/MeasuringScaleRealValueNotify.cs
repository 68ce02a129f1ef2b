using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CustomScale.Business.BIZ
{
    /// <summary>
    /// 称量秤实时数据通知: the scale cells' values. MeasuringRealValueNotify is one (the object a
    /// station window's scale cells bind, M0804_1's four: WorkOrderNo1…, ScaleRealValue1…,
    /// scale1_alarm…) and holds one per scale. The machine class fills them from the PLC's real-time
    /// points, each named after its member.
    /// </summary>
    public class MeasuringScaleRealValueNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is the backing store, keyed by property name. A name that was never set reads as
        /// its type's default, so an unset alarm is false and an unset text is null.
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The name defaults to the calling property's name, so each property reads its own entry
        /// without spelling the name out.
        /// </summary>
        private T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// This raises PropertyChanged on every write, even when the value is unchanged, so each
        /// write refreshes the cells bound to it.
        /// </summary>
        private void Set(object value, [CallerMemberName] string name = null)
        {
            values[name] = value;
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Members come in fours, and the numeral is the scale number. The names must match the PLC
        /// points the machine class reads into them, so renaming a member breaks that match.
        /// </summary>
        public string WorkOrderNo1 { get { return Get<string>(); } set { Set(value); } }
        public string WorkOrderNo2 { get { return Get<string>(); } set { Set(value); } }
        public string WorkOrderNo3 { get { return Get<string>(); } set { Set(value); } }
        public string WorkOrderNo4 { get { return Get<string>(); } set { Set(value); } }
        public string Batch1 { get { return Get<string>(); } set { Set(value); } }
        public string Batch2 { get { return Get<string>(); } set { Set(value); } }
        public string Batch3 { get { return Get<string>(); } set { Set(value); } }
        public string Batch4 { get { return Get<string>(); } set { Set(value); } }
        public string SetTotalValue1 { get { return Get<string>(); } set { Set(value); } }
        public string SetTotalValue2 { get { return Get<string>(); } set { Set(value); } }
        public string SetTotalValue3 { get { return Get<string>(); } set { Set(value); } }
        public string SetTotalValue4 { get { return Get<string>(); } set { Set(value); } }
        public string ActualTotalValue1 { get { return Get<string>(); } set { Set(value); } }
        public string ActualTotalValue2 { get { return Get<string>(); } set { Set(value); } }
        public string ActualTotalValue3 { get { return Get<string>(); } set { Set(value); } }
        public string ActualTotalValue4 { get { return Get<string>(); } set { Set(value); } }
        public string ScaleRealValue1 { get { return Get<string>(); } set { Set(value); } }
        public string ScaleRealValue2 { get { return Get<string>(); } set { Set(value); } }
        public string ScaleRealValue3 { get { return Get<string>(); } set { Set(value); } }
        public string ScaleRealValue4 { get { return Get<string>(); } set { Set(value); } }
        public string ScaleSetValue1 { get { return Get<string>(); } set { Set(value); } }
        public string ScaleSetValue2 { get { return Get<string>(); } set { Set(value); } }
        public string ScaleSetValue3 { get { return Get<string>(); } set { Set(value); } }
        public string ScaleSetValue4 { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The alarm flags keep the same per-scale numbering and read false until first set.
        /// </summary>
        public bool scale1_alarm { get { return Get<bool>(); } set { Set(value); } }
        public bool scale2_alarm { get { return Get<bool>(); } set { Set(value); } }
        public bool scale3_alarm { get { return Get<bool>(); } set { Set(value); } }
        public bool scale4_alarm { get { return Get<bool>(); } set { Set(value); } }
        public bool batch1_alarm { get { return Get<bool>(); } set { Set(value); } }
        public bool batch2_alarm { get { return Get<bool>(); } set { Set(value); } }
        public bool batch3_alarm { get { return Get<bool>(); } set { Set(value); } }
        public bool batch4_alarm { get { return Get<bool>(); } set { Set(value); } }
    }
}
