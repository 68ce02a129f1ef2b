namespace AutoScale.Model
{
    /// <summary>
    /// Plain holder pairing a scan channel type with a bucket number; both default to 0 and nothing
    /// here checks their range.
    /// </summary>
    public class BarcodeScanningModel
    {

        /// <summary>
        /// 通道类型
        /// </summary>
        private int _ChannelType;
        /// <summary>
        /// 通道类型
        /// </summary>
        public int ChannelType
        {
            get { return _ChannelType; }
            set { _ChannelType = value; }
        }

        /// <summary>
        /// 斗号
        /// </summary>
        private int _BucketNo;
        /// <summary>
        /// 斗号
        /// </summary>
        public int BucketNo
        {
            get { return _BucketNo; }
            set { _BucketNo = value; }
        }
    }
}
