namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// Holds only alarm text and its language code; nothing else in these files uses it.
    /// </summary>
    public class AlarmValue
    {
        /// <summary>
        /// 报警描述
        /// </summary>
        public string FixedText { get; set; }
        /// <summary>
        /// 语言代码
        /// </summary>
        public string LanguageCode { get; set; }
    }
}
