/*
 * Holds one configuration entry as a plain data object: a numeric id, the group it belongs to, an
 * item name and its text value, a display title, a language word code and a serial number. Every
 * property reads or writes its own backing field with no checks. Strings start as null and id as 0
 * until assigned.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 设备软件安全模块表
    /// </summary>
    public class AppConfigModel
    {
        private int _id;
        /// <summary>
        /// 自增编号
        /// </summary>
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _groupcode;
        /// <summary>
        /// 所属分组
        /// </summary>
        public string GroupCode
        {
            get { return _groupcode; }
            set { _groupcode = value; }
        }
        private string _configitem;
        /// <summary>
        /// 配置名称
        /// </summary>
        public string ConfigItem
        {
            get { return _configitem; }
            set { _configitem = value; }
        }
        /// <summary>
        /// ConfigValue is kept as a string whatever the item stands for. Any conversion to a number
        /// or flag has to happen outside this class, and an unset value reads as null, not as an
        /// empty string.
        /// </summary>
        private string _configvalue;
        /// <summary>
        /// 配置的值
        /// </summary>
        public string ConfigValue
        {
            get { return _configvalue; }
            set { _configvalue = value; }
        }
        private string _configtitle;
        /// <summary>
        /// 配置标题
        /// </summary>		
        public string ConfigTitle
        {
            get { return _configtitle; }
            set { _configtitle = value; }
        }
        private string _languagewordcode;
        /// <summary>
        /// 多语言编码
        /// </summary>		
        public string LanguageWordCode
        {
            get { return _languagewordcode; }
            set { _languagewordcode = value; }
        }
        /// <summary>
        /// SerialNumber uses expression-bodied accessors but behaves exactly like the block-bodied
        /// properties above.
        /// </summary>
        private string _serialnumber;

        /// <summary>
        /// 序列号
        /// </summary>		
        public string SerialNumber { get => _serialnumber; set => _serialnumber = value; }
    }
}
