namespace AutoScale.Model
{
    /// <summary>
    /// Filter for alarm log searches. The alarm times are strings, so their format is whatever the
    /// query side expects; an unset MachineID stays 0.
    /// </summary>
    public class AlarmLogSearchModel
    {
        private string _Corp;
        /// <summary>
        /// 公司代码
        /// </summary>
        public string Corp
        {
            get { return _Corp;}
            set { _Corp = value;}
        }

        /// <summary>
        /// 机台号
        /// </summary>
        public int MachineID { get; set; }

        /// <summary>
        /// 报警 
        /// </summary>
        public string AlarmGroup { get; set; }

        /// <summary>
        /// 报警时间（起）
        /// </summary>
        public string AlarmTimeFrom { get; set; }

        /// <summary>
        /// 报警时间（止）
        /// </summary>
        public string AlarmTimeTo { get; set; }

        /// <summary>
        /// 显示语言
        /// </summary>
        public string LanguageCode { get; set; }
    }
}
