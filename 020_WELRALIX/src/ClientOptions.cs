namespace WELRALIX
{
    /// <summary>
    /// MQTT参数
    /// </summary>
   public class ClientOptions
    {
        /// <summary>
        /// IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        public int port { get; set; }

        /// <summary>
        /// 客户端ID
        /// </summary>
        public string clientId { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string uid { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string pwd { get; set; }
    }
}
