namespace AutoScale.Model
{
    /// <summary>
    /// Filter for material consumption searches. The consumption time range is passed as strings;
    /// an unset MachineID is 0.
    /// </summary>
    public class MaterialConsumptionSearchModel
    {
        private string _Corp;
        /// <summary>
        /// 公司代码
        /// </summary>
        public string Corp
        {
            get { return _Corp; }
            set { _Corp = value; }
        }

        /// <summary>
        /// 机台号
        /// </summary>
        public int MachineID { get; set; }

        /// <summary>
        /// 工單號
        /// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 物料號
        /// </summary>
        public string MaterialNo { get; set; }

        /// <summary>
        /// 加料时间（起）
        /// </summary>
        public string ConsTimeFrom { get; set; }

        /// <summary>
        /// 加料时间（止）
        /// </summary>
        public string ConsTimeTo { get; set; }
    }
}
