namespace AutoScale.Model.PELBENOR.Line
{
    /// <summary>
    /// 料斗在料物料实体
    /// </summary>
    public class BucketStockModel
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNo { get; set; }

        /// <summary>
        /// 料罐号
        /// </summary>
        public string BucketNo { get; set; }

        /// <summary>
        /// 物料类型
        /// </summary>
        public string MaterialType { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 重量
        /// </summary>
        public decimal SignedQty { get; set; }
    }
}
