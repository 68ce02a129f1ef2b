namespace Common.ConfigurationPolicy
{
    /// <summary>
    /// 料品类别 (t_BAS_Parts.PartClass): the classes that Common.PartClass (1, 2, 5) leaves out.
    /// </summary>
    public enum PartsClass
    {
        /// <summary>
        /// 成品
        /// </summary>
        Product = 3,
        /// <summary>
        /// 外发料
        /// </summary>
        MailOut = 4,
    }
}
