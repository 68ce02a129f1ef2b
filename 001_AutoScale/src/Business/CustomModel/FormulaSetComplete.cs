namespace AutoScale.Business.Common.SystemClass
{
    /// <summary>
    /// 配方下载点位: one address of a formula write and whether the controller has taken it.
    /// </summary>
    public class FormulaSetComplete
    {
        public string IO_Address { get; set; }
        public bool isSetComplete { get; set; }
    }
}
