using System.Collections.ObjectModel;
using AutoScale.Business.PropertyUI;
using CustomScale.Business.PropertyUI;

namespace AutoScale.Business.Common.SystemClass
{
    /// <summary>
    /// 2412联机手工磅实时值: the live values of the 2412 micro-scale station (MicroScale_2412PCMS and its
    /// scanner control ucBarcodeScan_2412MS), as RealTimeValueMS holds them for the MS station: the 24
    /// hopper locks, the batches finished on the micro scale (listWorkOrderNotifys) or on the manual
    /// scale (listMSWorkOrderNotifys) waiting for their other half, and what the manual scale weighs now.
    /// </summary>
    public static class RealTimeValue_2412MS
    {
        /// <summary>
        /// 24个料仓的锁定状态
        /// </summary>
        public static BucketLocking_2412Notify RealTimeWeighing = new BucketLocking_2412Notify();

        public static ObservableCollection<MS_WorkOrderNotify> listWorkOrderNotifys = new ObservableCollection<MS_WorkOrderNotify>();

        public static ObservableCollection<MS_WorkOrderNotify> listMSWorkOrderNotifys = new ObservableCollection<MS_WorkOrderNotify>();

        public static MSWorkOrderMeteringNotify msWorkOrderMeteringNotify = new MSWorkOrderMeteringNotify();
    }
}
