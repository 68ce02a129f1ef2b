using System.Collections.Generic;

namespace AutoScale.Model
{
    /// <summary>
    /// 配方 (t_MFG_Formula) with its entries, as the formula API and screens hand it on.
    /// FormulaEntrys is the entries' JSON text of an API message.
    /// </summary>
    public class FormulaModel
    {
        public string Corp { get; set; }
        public int? MachineID { get; set; }
        public string GUID { get; set; }
        public string FormulaCode { get; set; }
        public string FormulaName { get; set; }
        public string FormulaVersion { get; set; }
        /// <summary>
        /// 配方组编号 (t_SYS_FormulaGroup.GroupNo)
        /// </summary>
        public string GroupNo { get; set; }
        public string FormulaEntrys { get; set; }
        public List<FormulaEntryModel> FormulaEntryList { get; set; }
        public int FunctionType { get; set; }
        public int MachineType { get; set; }
        public int OnLineManualScaleType { get; set; }
        public int MSBucketNum { get; set; }
        public bool RubberScaleExist { get; set; }
    }
}
