namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// 料桶实时值: the 24 feed buckets, found by property name "Bucket" plus the number. Every
    /// public property is a bucket, so reflection over them finds only buckets.
    /// </summary>
    public class BucketRealValueNotify
    {
        /// <summary>
        /// The handler receives the bucket's number and the bucket object itself, so it does not
        /// need to look the bucket up by name.
        /// </summary>
        public delegate void MeasuringFlagChangeEventArgs(bool MeasuringFlag, int BucketNo, object obj);
        /// <summary>
        /// A bucket started or stopped measuring.
        /// </summary>
        public event MeasuringFlagChangeEventArgs MeasuringFlagChangeEvent;

        /// <summary>
        /// Each bucket is given its number here, and that number must agree with the one in the
        /// property name, because lookup is by "Bucket" plus the number. Only buckets created here
        /// are wired to MeasuringFlagChangeEvent; an instance assigned later through a setter is
        /// not.
        /// </summary>
        public BucketRealTimeValueNotify Bucket1 { get; set; } = new BucketRealTimeValueNotify(1);
        public BucketRealTimeValueNotify Bucket2 { get; set; } = new BucketRealTimeValueNotify(2);
        public BucketRealTimeValueNotify Bucket3 { get; set; } = new BucketRealTimeValueNotify(3);
        public BucketRealTimeValueNotify Bucket4 { get; set; } = new BucketRealTimeValueNotify(4);
        public BucketRealTimeValueNotify Bucket5 { get; set; } = new BucketRealTimeValueNotify(5);
        public BucketRealTimeValueNotify Bucket6 { get; set; } = new BucketRealTimeValueNotify(6);
        public BucketRealTimeValueNotify Bucket7 { get; set; } = new BucketRealTimeValueNotify(7);
        public BucketRealTimeValueNotify Bucket8 { get; set; } = new BucketRealTimeValueNotify(8);
        public BucketRealTimeValueNotify Bucket9 { get; set; } = new BucketRealTimeValueNotify(9);
        public BucketRealTimeValueNotify Bucket10 { get; set; } = new BucketRealTimeValueNotify(10);
        public BucketRealTimeValueNotify Bucket11 { get; set; } = new BucketRealTimeValueNotify(11);
        public BucketRealTimeValueNotify Bucket12 { get; set; } = new BucketRealTimeValueNotify(12);
        public BucketRealTimeValueNotify Bucket13 { get; set; } = new BucketRealTimeValueNotify(13);
        public BucketRealTimeValueNotify Bucket14 { get; set; } = new BucketRealTimeValueNotify(14);
        public BucketRealTimeValueNotify Bucket15 { get; set; } = new BucketRealTimeValueNotify(15);
        public BucketRealTimeValueNotify Bucket16 { get; set; } = new BucketRealTimeValueNotify(16);
        public BucketRealTimeValueNotify Bucket17 { get; set; } = new BucketRealTimeValueNotify(17);
        public BucketRealTimeValueNotify Bucket18 { get; set; } = new BucketRealTimeValueNotify(18);
        public BucketRealTimeValueNotify Bucket19 { get; set; } = new BucketRealTimeValueNotify(19);
        public BucketRealTimeValueNotify Bucket20 { get; set; } = new BucketRealTimeValueNotify(20);
        public BucketRealTimeValueNotify Bucket21 { get; set; } = new BucketRealTimeValueNotify(21);
        public BucketRealTimeValueNotify Bucket22 { get; set; } = new BucketRealTimeValueNotify(22);
        public BucketRealTimeValueNotify Bucket23 { get; set; } = new BucketRealTimeValueNotify(23);
        public BucketRealTimeValueNotify Bucket24 { get; set; } = new BucketRealTimeValueNotify(24);

        public BucketRealValueNotify()
        {
            // The array must list all 24 properties. A bucket left out would never forward its
            // flag changes.
            foreach (BucketRealTimeValueNotify bucket in new[] { Bucket1, Bucket2, Bucket3, Bucket4, Bucket5, Bucket6, Bucket7, Bucket8, Bucket9, Bucket10, Bucket11, Bucket12, Bucket13, Bucket14, Bucket15, Bucket16, Bucket17, Bucket18, Bucket19, Bucket20, Bucket21, Bucket22, Bucket23, Bucket24 })
            {
                // This copy gives each lambda its own bucket. In older C# compilers, all
                // iterations of a foreach share one variable.
                BucketRealTimeValueNotify b = bucket;
                b.MeasuringFlagChangeEvent += (flag, no) =>
                {
                    // The event is checked when it is raised, so handlers added after construction
                    // still receive bucket changes.
                    if (MeasuringFlagChangeEvent != null) MeasuringFlagChangeEvent(flag, no, b);
                };
            }
        }
    }
}
