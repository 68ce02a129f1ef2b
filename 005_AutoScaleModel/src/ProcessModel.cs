using System;

namespace AutoScale.Model
{
    /// <summary>
    /// 工序 (t_MFG_ProcessConfig)
    /// </summary>
    public class ProcessModel
    {
        public int ConfigSN { get; set; }
        public string ProcessType { get; set; }
        public string ProcessName { get; set; }
        public string LanguageWordCode { get; set; }
    }

    /// <summary>
    /// 工序条目: the process steps of a formula.
    /// </summary>
    public class ProcessEntryModel
    {
        public string FormulaCode { get; set; }
        public int StepNo { get; set; }
        public string ProcessType { get; set; }
    }

    /// <summary>
    /// 工序记录 (t_MFG_ProcessTypeRecord): one value of a batch's process step.
    /// </summary>
    public class ProcessTypeRecordModel
    {
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public int StepNo { get; set; }
        public string ProcessType { get; set; }
        public string AttributeID { get; set; }
        public string AttributeValue { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// 过程数据采集 (t_MFG_ProcessDataCollection): one reading of a batch.
    /// </summary>
    public class ProcessDataCollectionModel
    {
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public string AttributeGroup { get; set; }
        public string AttributeID { get; set; }
        public string AttributeValue { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
