/*
 * The upload nests four types: Formula lines for the recipe, WeighingRecord lines that each carry
 * MaterialTraced entries (barcode, lot and nullable weight), and Alarm lines. The MWS upload in
 * this namespace also uses Alarm, so a change to Alarm changes both payloads.
 */
using System.Collections.Generic;

namespace AutoScale.Model.WebAPI
{
    /// <summary>
    /// Production upload sent to the BELLATIA-side service. Header fields describe one batch of a work
    /// order, and the lists carry its formula, weighings and alarms. The lists are null unless
    /// assigned.
    /// </summary>
    public class UploadDataModel_BELLATIA
    {
        public string Plant { get; set; }
        public int MachineID { get; set; }
        public string ShiftName { get; set; }
        public string WorkOrderNo { get; set; }
        public string OrderDate { get; set; }
        public string FormulaCode { get; set; }
        public string FormulaName { get; set; }
        /// <summary>
        /// FormulaWeight and BatchWeight are plain decimals; nothing here checks them against the
        /// formula lines or the weighings.
        /// </summary>
        public decimal FormulaWeight { get; set; }
        public int OrderState { get; set; }
        public int OrderBatch { get; set; }
        /// <summary>
        /// OrderBatch and Batch are separate ints, and no check ties one to the other.
        /// </summary>
        public int Batch { get; set; }
        public decimal BatchWeight { get; set; }
        public string Barcode { get; set; }
        public string MfgTime { get; set; }
        public List<Formula> WorkOrderFormula { get; set; }
        public List<WeighingRecord> WeighingRecordList { get; set; }
        public List<Alarm> AlarmList { get; set; }
    }

    public class Formula
    {
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public decimal MaterialWeight { get; set; }
    }

    /// <summary>
    /// This type has the same name as MWS.WeighingRecord; code inside the MWS namespace resolves
    /// WeighingRecord to that one first, so it needs the full name to reach this class.
    /// </summary>
    public class WeighingRecord
    {
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public decimal WeighingValue { get; set; }
        /// <summary>
        /// Null unless assigned; a weighing with no traced barcodes may come with a null list
        /// rather than an empty one.
        /// </summary>
        public List<MaterialTraced> MaterialTracedData { get; set; }
    }

    public class MaterialTraced
    {
        public string MaterialBarcode { get; set; }
        public string LotNo { get; set; }
        public decimal? Weight { get; set; }
    }

    public class Alarm
    {
        public string AlarmCode { get; set; }
        public string AlarmMsg { get; set; }
        public string AlarmTime { get; set; }
    }
}
