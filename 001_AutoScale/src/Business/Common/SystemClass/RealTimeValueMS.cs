using System.Collections.ObjectModel;
using AutoScale.Business.PropertyUI;
using CustomScale.Business.PropertyUI;
using MODBUS.MicroScale.Business.PropertyUI;

namespace AutoScale.Business.Common.SystemClass
{
    /// <summary>
    /// The online manual-scale (MS) station's live values: the ten scale weights and the last good
    /// barcode, the last error barcodes, the batches finished on the micro scale (listWorkOrderNotifys)
    /// or on the manual scale (listMSWorkOrderNotifys) waiting for their other half, and what the manual
    /// scale weighs now.
    /// </summary>
    public static class RealTimeValueMS
    {
        public static MSRealTimeWeighingNotify RealTimeWeighing = new MSRealTimeWeighingNotify();

        public static ObservableCollection<WeighingErrorNotify> listWeighingErrorNotifys = new ObservableCollection<WeighingErrorNotify>();

        public static ObservableCollection<MS_WorkOrderNotify> listWorkOrderNotifys = new ObservableCollection<MS_WorkOrderNotify>();

        public static ObservableCollection<MS_WorkOrderNotify> listMSWorkOrderNotifys = new ObservableCollection<MS_WorkOrderNotify>();

        public static MSWorkOrderMeteringNotify msWorkOrderMeteringNotify = new MSWorkOrderMeteringNotify();
    }
}

namespace AutoScale.Business.PropertyUI
{
    /// <summary>016's ten scale weights (NO_1..NO_10) with the barcode of the last batch finished without alarm.</summary>
    public class MSRealTimeWeighingNotify : RealTimeWeighingNotify
    {
        public string CorrectBarcode { get; set; }
    }

    /// <summary>The barcode of a batch finished with an alarm.</summary>
    public class WeighingErrorNotify
    {
        public string ErrorBarcode { get; set; }
    }
}
