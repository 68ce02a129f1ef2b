namespace CustomScale.Business.CustomModel
{
    /// <summary>
    /// 配方明细: one conduit's parameters of a formula, as the station writes them to the PLC
    /// (ON_CM_FormulaWrite).
    /// </summary>
    public class FormulaDetailModel
    {
        public int ID { get; set; }

        public string FormulaNo { get; set; }

        /// <summary>
        /// 料桶号, 管路号 and the conduit's number on the machine
        /// </summary>
        public string BucketNo { get; set; }

        public string ConduitNo { get; set; }

        public int ConduitSerialNo { get; set; }

        public string MaterialNo { get; set; }

        /// <summary>
        /// 设定重量
        /// </summary>
        public decimal SetValue { get; set; }

        /// <summary>
        /// 一速, 二速, 三速, 点动, 落差, 公差
        /// </summary>
        public decimal Speed1 { get; set; }

        public decimal Speed2 { get; set; }

        public decimal Speed3 { get; set; }

        public decimal Inch { get; set; }

        public decimal Drop { get; set; }

        public decimal Tolerance { get; set; }
    }
}
