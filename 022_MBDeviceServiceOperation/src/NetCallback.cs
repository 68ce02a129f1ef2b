/*
 * A per-request state object that travels with a command. The caller fills in the Modbus-related
 * fields, and a sender class stores the transport client it used. The same instance is then handed
 * back to the NetComplete handlers together with the reply bytes, so the reply can be matched to
 * its request. Dispose only resets Length and TransactionID and does not close or release any of
 * the three client references.
 */
using System;
using MBDeviceService.Common;

namespace MBDeviceService.Operation
{
	public class NetCallback : IDisposable
	{
		#region 属性
		/// <summary>
		/// NetTCPClient.Send fills this in just before the write, pointing it at its shared
		/// connection wrapper.
		/// </summary>
		private TCPClient tcpClient;
		/// <summary>
		/// TCP客户端实例
		/// </summary>
		public TCPClient TcpClient
		{
			get { return tcpClient; }
			set { tcpClient = value; }
		}

		private UDPClient udpClient;
		/// <summary>
		/// UDP客户端实例
		/// </summary>
		public UDPClient UdpClient
		{
			get { return udpClient; }
			set { udpClient = value; }
		}

		/// <summary>
		/// NetRs232Client.Send fills this in with its shared serial wrapper.
		/// </summary>
		private Rs232Client rs232client;
		/// <summary>
		/// Rs232c客户端实例
		/// </summary>
		public Rs232Client Rs232Client
		{
			get { return rs232client; }
			set { rs232client = value; }
		}

		private int length;
		/// <summary>
		/// 当前Modbus Command命令长度
		/// </summary>
		public int Length
		{
			get { return length; }
			set { length = value; }
		}

		private bool operationType;
		/// <summary>
		/// Modbus集合存储操作类型[true=存,false=取];默认取false
		/// </summary>
		public bool OperationType
		{
			get { return operationType; }
			set { operationType = value; }
		}

		private int transactionID;
		/// <summary>
		/// Modbus集合存储事物ID
		/// </summary>
		public int TransactionID
		{
			get { return transactionID; }
			set { transactionID = value; }
		}

		private string loopBackCurrent;
		/// <summary>
		/// 电流环检测电流
		/// </summary>
		public string LoopBackCurrent
		{
			get { return loopBackCurrent; }
			set { loopBackCurrent = value; }
		}

		private string _StationNo = "";
		/// <summary>
		/// Modbus集合存储站号
		/// </summary>
		public string StationNo
		{
			get { return _StationNo; }
			set { _StationNo = value; }
		}

		private CommandCode commandCode;
		/// <summary>
		/// Modbus集合存储命令码
		/// </summary>
		public CommandCode CommandCode
		{
			get { return commandCode; }
			set { commandCode = value; }
		}

		private int fatekCommandCode;
		/// <summary>
		/// Modbus集合存储命令码
		/// </summary>
		public int FatekCommandCode
		{
			get { return fatekCommandCode; }
			set { fatekCommandCode = value; }
		}

		private string _StartPoint = "";
		/// <summary>
		/// Modbus集合存储开始点
		/// </summary>
		public string StartPoint
		{
			get { return _StartPoint; }
			set { _StartPoint = value; }
		}
		#endregion
		#region IDisposable 成员

		public void Dispose()
		{
			Length = 0;
			TransactionID = 0;
		}

		#endregion
	}
}
