namespace NetModule.Operation
{
    /// <summary>
    /// 设备参数
    /// </summary>
    public class NetServer
    {
        /// <summary>
        /// 远端IP
        /// </summary>
        public string RemoteIP { get; set; }

        /// <summary>
        /// 远端Port 端口
        /// </summary>
        public int RemotePort { get; set; }

        /// <summary>
        /// 本端IP
        /// </summary>
        public string LocalIP { get; set; }

        /// <summary>
        /// 本端Port 端口
        /// </summary>
        public int LocalPort { get; set; }

        /// <summary>
        /// 工站号
        /// </summary>
        public int StationNo { get; set; }

        //------串口USART属性
        /// <summary>
        /// 连接串口号
        /// </summary>
        public  string PortName { get; set; }

        /// <summary>
        /// 比特率
        /// </summary>
        public  int BaudRate { get; set; }

        /// <summary>
        /// 检测方法
        /// </summary>
        public  int Parity { get; set; }

        /// <summary>
        /// 数据位
        /// </summary>
        public  int DataBits { get; set; }

        /// <summary>
        /// 停止位
        /// </summary>
        public  int StopBits { get; set; }

        /// <summary>
        /// 返回长度
        /// </summary>
        public  int RsReceivedBytesLength { get; set; }
    }
}
