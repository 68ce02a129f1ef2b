/*
 * Declares the delegate types behind the control's events and the private members that expose or
 * hold their subscribers. Payloads range from an opaque object or nothing, through a bucket
 * number, a repair state with an int, to a work order number with a batch.
 */
namespace CustomScale
{
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        public delegate void ButtonActionEventArgs(object obj);

        /// <summary>
        /// Returns a bool, but when several handlers are combined, invoking the delegate yields
        /// only the last handler's return value.
        /// </summary>
        public delegate bool CustomActionEventArgs(object obj);

        //获取称重物料余量
        public delegate void GetMSWeightParamsArgs();

        public delegate void MSResetEventArgs(object obj);

        public delegate void MSWorkOrderBatchChangeEventArgs();

        public delegate void MScaleBucketRunCompleteEventArgs();

        public delegate void MScaleRuningArgs(object obj);

        public delegate void MaterialStockChangeEventArgs(object obj);

        public delegate void PrintBarcodeEventArgs(object obj);

        public delegate void RealBucketNoEventArgs(int bucketno);

        public delegate void RepairStateChangeEventArgs(bool State);

        public delegate void RepairStateProcessChangeEventArgs(bool SR, int Process);

        public delegate void WorkOrderBarcodePrintArgs(string WorkOrderNo);

        public delegate void WorkOrderBatchChangeEventArgs(string workOrderNo, int Batch);

        public delegate void WorkOrderStateChangeEventArgs(object obj);

        // The handlers behind the events: the five field-like events are read under these names,
        // the others are kept in these fields by their add and remove accessors.
        private ButtonActionEventArgs formualToChooseHandlers { get { return FormualToChoose; } }
        private CustomActionEventArgs nh { get { return LicenseEvent; } }
        private RepairStateChangeEventArgs repairStateChangeHandlers { get { return RepairStateChange; } }
        private RepairStateProcessChangeEventArgs repairStateProcessChangeHandlers { get { return RepairStateProcessChange; } }
        private CustomActionEventArgs mScaleBucketRuningHandlers { get { return MScaleBucketRuning; } }
        /// <summary>
        /// These fields start as null and hold a combined delegate only once a handler has been
        /// added.
        /// </summary>
        private System.Action<AutoScale.Model.ManualPC.WorkOrderModel> msGetWorkOrderDetailHandlers;
        private System.Action msStartWeighingHandlers;
        private MSWorkOrderBatchChangeEventArgs msWorkOrderBatchChangeHandlers;
        private GetMSWeightParamsArgs msWeightParamsHandlers;
        private MSResetEventArgs msResetHandlers;
        private WorkOrderBarcodePrintArgs workOrderBarcodePrintHandlers;
        private MScaleBucketRunCompleteEventArgs mScaleBucketRunCompleteHandlers;
        /// <summary>
        /// Uses the object-taking MScaleRuningArgs type, not the parameterless
        /// MScaleBucketRunCompleteEventArgs of the field above.
        /// </summary>
        private MScaleRuningArgs emScaleRunCompleteHandlers;
        private RealBucketNoEventArgs emScaleRealBucketNoHandlers;
    }
}
