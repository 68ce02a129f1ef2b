using System.Collections.Generic;

namespace AutoScale.Model
{
    /// <summary>
    /// 称量记录 (t_MFG_WeighingRecord): one material weighed in a batch.
    /// </summary>
    public class WeighingRecordModel
    {
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public string FormulaType { get; set; }
        public string ChannelNo { get; set; }
        public int ChannelNo_Sort { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public string Barcode { get; set; }
        public decimal SetValue { get; set; }
        public decimal WeighingValue { get; set; }
        /// <summary>
        /// IsError and PrintError are int flags, not bool.
        /// </summary>
        public int IsError { get; set; }
        public int PrintError { get; set; }
        public string LotNo { get; set; }
        public decimal Parameter1 { get; set; }
        public decimal Parameter2 { get; set; }
        public decimal Parameter3 { get; set; }
    }

    /// <summary>
    /// 工单完工条码 (t_MFG_WorkOrderCompletionBarcode): a finished batch, its barcode and its
    /// weighing records (listOutsideWeighingRecordModels: those weighed outside the machine).
    /// </summary>
    public class WorkOrderCompletionBarcodeModel
    {
        public string WorkOrderNo { get; set; }
        public string ProductNo { get; set; }
        public string FormulaCode { get; set; }
        public int Batch { get; set; }
        public int FinishBatch { get; set; }
        public decimal BatchWeight { get; set; }
        public string Barcode { get; set; }
        public string OperatorID { get; set; }
        public bool isComplete { get; set; }
        public int AlarmType { get; set; }
        public string AlarmStation { get; set; }
        /// <summary>
        /// Both lists start as null; a caller must create them before adding records or iterating.
        /// </summary>
        public List<WeighingRecordModel> listWeighingRecordModels { get; set; }
        public List<WeighingRecordModel> listOutsideWeighingRecordModels { get; set; }
    }
}
