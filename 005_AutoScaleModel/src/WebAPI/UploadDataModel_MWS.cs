using System.Collections.Generic;

namespace AutoScale.Model.WebAPI
{
    /// <summary>
    /// Production upload for the MWS-side service. It differs from the BELLATIA upload by per-step
    /// recipe and weighing lines and by having no batch barcode.
    /// </summary>
    public class UploadDataModel_MWS
    {
        public string Plant { get; set; }
        public int MachineID { get; set; }
        public string ShiftName { get; set; }
        public string WorkOrderNo { get; set; }
        public string OrderDate { get; set; }
        public string LineNo { get; set; }
        public string FormulaCode { get; set; }
        public string FormulaName { get; set; }
        public decimal FormulaWeight { get; set; }
        public int OrderState { get; set; }
        public int OrderBatch { get; set; }
        public int Batch { get; set; }
        public decimal BatchWeight { get; set; }
        public string MfgTime { get; set; }
        public List<Recipe> WorkOrderRecipe { get; set; }
        public List<WeighingRecordMWS> WeighingRecordList { get; set; }
        public List<Alarm> AlarmList { get; set; }
    }

    /// <summary>
    /// Recipe line includes StepNo, unlike the BELLATIA Formula line.
    /// </summary>
    public class Recipe
    {
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public decimal MaterialWeight { get; set; }
        public int StepNo { get; set; }
    }

    public class WeighingRecordMWS
    {
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public decimal WeighingValue { get; set; }
        public int StepNo { get; set; }
        public string WeighingTime { get; set; }
        /// <summary>
        /// Material barcodes consumed for this weighing, without lot numbers.
        /// </summary>
        public List<MaterialTracedMWS> MaterialBarcodeList { get; set; }
    }

    public class MaterialTracedMWS
    {
        public string MaterialBarcode { get; set; }
        public decimal? Weight { get; set; }
    }
}
