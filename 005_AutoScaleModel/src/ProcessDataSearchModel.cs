namespace AutoScale.Model
{
    /// <summary>
    /// Filter for process data of one batch of a work order. OrderBatch and MachineID default to 0
    /// when unset.
    /// </summary>
    public class ProcessDataSearchModel
    {
        /// <summary>
        /// 公司代码
        /// </summary>
        public string Corp { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        public int MachineID { get; set; }

        /// <summary>
        /// 工單號
        /// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public int OrderBatch { get; set; }
    }
}
