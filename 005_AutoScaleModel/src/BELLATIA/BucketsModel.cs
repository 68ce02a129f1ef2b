namespace AutoScale.Model.BELLATIA
{
    /// <summary>
    /// 料罐 (t_BAS_Buckets)
    /// </summary>
    public class BucketsModel
    {
        public int AreaNo { get; set; }
        public string BucketGroup { get; set; }
        public string BucketNo { get; set; }
        /// <summary>
        /// PlcBucketNo is numeric and kept apart from the text BucketNo.
        /// </summary>
        public int PlcBucketNo { get; set; }
    }
}
