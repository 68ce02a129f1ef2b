namespace AutoScale.Model
{
    /// <summary>
    /// 工单 (t_MFG_WorkOrder), as the work order API and screens hand it on.
    /// </summary>
    public class WorkOrderModel
    {
        /// <summary>
        /// The nullable members stay null when the source gives no value. FunctionType, MachineType
        /// and UseAutomaticControl read 0, 0 and false instead.
        /// </summary>
        public long id { get; set; }
        public string Corp { get; set; }
        public int? MachineID { get; set; }
        public string WorkOrderNo { get; set; }
        public string FormDate { get; set; }
        public string LineID { get; set; }
        public string LineNo { get; set; }
        public string ProductNo { get; set; }
        public string FormulaGUID { get; set; }
        public int? OrderBatchNum { get; set; }
        public decimal? OrderWeight { get; set; }
        public int? TargetBatchNum { get; set; }
        public int? FinishBatchNum { get; set; }
        public int? OrderState { get; set; }
        public int FunctionType { get; set; }
        public int MachineType { get; set; }
        public string ScaleType { get; set; }
        public bool UseAutomaticControl { get; set; }
    }
}
