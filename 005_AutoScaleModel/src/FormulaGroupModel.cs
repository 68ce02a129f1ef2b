namespace AutoScale.Model
{
    /// <summary>
    /// 配方分组表
    /// </summary>
    public class FormulaGroupModel
    {
        /// <summary>
        /// 公司代码
        /// </summary>
        public string Corp { get; set; }

        /// <summary>
        /// 機台號
        /// </summary>
        public string MachineID { get; set; }

        /// <summary>
        /// 配方編號
        /// </summary>
        public string GroupNo { get; set; }
    }
}
