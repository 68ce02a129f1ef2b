namespace MBDeviceService.Operation
{
	/// <summary>
	/// Connection settings shared by the TCP, UDP and RS232 clients; the RS232 fields are cast
	/// straight to the System.IO.Ports enums.
	/// </summary>
	public class NetServer
	{
		private string remoteIP;
		/// <summary>
		/// TCP UDP 远程主机Ｉｐ
		/// </summary>
		public string RemoteIP
		{
			get { return remoteIP; }
			set { remoteIP = value; }
		}

		private int remotePort;
		/// <summary>
		/// TCP UDP 远程主机端口
		/// </summary>
		public int RemotePort
		{
			get { return remotePort; }
			set { remotePort = value; }
		}

		private string localIP;
		/// <summary>
		/// TCP UDP 本地Ip
		/// </summary>
		public string LocalIP
		{
			get { return localIP; }
			set { localIP = value; }
		}
		
		/// <summary>
		/// Leaving this at 0 lets the system pick the local port.
		/// </summary>
		private int localPort;
		/// <summary>
		/// TCP UDP 本地端口;如果不指定默认为0自动分配
		/// </summary>
		public int LocalPort
		{
			get { return localPort; }
			set { localPort = value; }
		}

		private int stationNo;
		/// <summary>
		/// RS232 Modus 站号 
		/// </summary>
		public int StationNo
		{
			get { return stationNo; }
			set { stationNo = value; }
		}

		private string portName;
		/// <summary>
		/// RS232 串口端口 如COM1,COM2 COM3等识别的字符
		/// </summary>
		public string PortName
		{
			get { return portName; }
			set { portName = value; }
		}

		private int baudRate;
		/// <summary>
		/// RS232  波特率;一般为默认值 9600
		/// </summary>
		public int BaudRate
		{
			get { return baudRate; }
			set { baudRate = value; }
		}

		/// <summary>
		/// Cast directly to System.IO.Ports.Parity, so 0 means None.
		/// </summary>
		private int parity;
		/// <summary>
		/// RS232  验证类型; 一般为默认值 0
		/// </summary>
		public int Parity
		{
			get { return parity; }
			set { parity = value; }
		}

		private int dataBits;
		/// <summary>
		/// RS232  数据位; 一般为默认值 8
		/// </summary>
		public int DataBits
		{
			get { return dataBits; }
			set { dataBits = value; }
		}
		
		/// <summary>
		/// Cast directly to System.IO.Ports.StopBits, where 1 means One and 0 (None) is rejected by
		/// SerialPort.
		/// </summary>
		private int stopBits;
		/// <summary>
		/// RS232  停止位; 一般为默认值 1
		/// </summary>
		public int StopBits
		{
			get { return stopBits; }
			set { stopBits = value; }
		}

		/// <summary>
		/// Becomes the serial ReceivedBytesThreshold and the expected frame length in
		/// NetRs232Client.
		/// </summary>
		private int rsReceivedBytesLength;
		/// <summary>
		/// RS232  返回值长度;一般为默认值 11 个字节
		/// </summary>
		public int RsReceivedBytesLength
		{
			get { return rsReceivedBytesLength; }
			set { rsReceivedBytesLength = value; }
		}
	}
}
