/*
 * A line-oriented serial port wrapper. The constructor configures a SerialPort with a 10 ms read
 * timeout and a carriage return as the line end. Open and SendData move data out, and the port's
 * own DataReceived event is turned into DataReceived events that each carry one text line. Close
 * raises a flag that makes the receive handler ignore further events and Open clears it, so Open
 * must follow any Close before data is delivered again. Every method returns false or does nothing
 * on failure instead of throwing.
 */
using System;
using System.Text;
using System.IO.Ports;
using MBDeviceService.Common;

namespace MBDeviceService.Operation
{
	/// <summary>
	/// 基于串口封装的通信类
	/// </summary>
	public class NetRs232 : IDisposable
	{
		//PortName : 连接端口名称
		// BaudRate：波特率; Parity:奇偶校验位;DataBits：数据位, StopBits：停止位
		public NetRs232(string PortName, int BaudRate, Parity Parity, int DataBits, StopBits StopBits)
		{
			// Any failure here is swallowed and leaves ComDevice null, so later calls fail inside
			// their own catch blocks and SendData and Open then return false.
			try
			{
				ComDevice = new SerialPort(PortName, BaudRate, Parity, DataBits, StopBits);
				ComDevice.PortName = PortName;
				ComDevice.BaudRate = BaudRate;
				ComDevice.Parity = Parity;
				ComDevice.DataBits = DataBits;
				ComDevice.ReadTimeout = 10;
				// With this setting, ReadLine in the receive handler splits incoming text at "\r"
				// and gives up after 10 ms if no complete line has arrived; such a timeout ends
				// the handler through its catch block.
				ComDevice.NewLine = "\r";
				ComDevice.DataReceived += new SerialDataReceivedEventHandler(Com_DataReceived); //建立串口接收数据事件处理例程（DataReceived，当指定的串口Rs232设置了要接收的字符数时，会触发此事件）
			}
			catch (Exception ex)
			{ }
		}
		public bool SendData(byte[] data)
		{
			try
			{
				if (ComDevice.IsOpen)
				{
					try
					{
						ComDevice.Write(data, 0, data.Length);
						return true;
					}
					catch (Exception ex)
					{
						return false;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				return false;
			}
		}
		public bool SendData(string data)
		{
			try
			{
				if (ComDevice.IsOpen)
				{
					try
					{
						ComDevice.Write(data);
						return true;
					}
					catch (Exception ex)
					{
						return false;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				return false;
			}
		}
		private ModbusReceiveEvent.StringDataReceivedHandler DataReceivedHandle = null;
		public event ModbusReceiveEvent.StringDataReceivedHandler DataReceived
		{
			add { DataReceivedHandle += value; }
			remove { DataReceivedHandle -= value; }
		}
		/// <summary>
		/// 是否正在接收数据
		/// </summary>
		private bool m_IsReceiving = false;

		/// <summary>
		/// 判断是否正在尝试关闭串口
		/// </summary>
		private bool m_IsTryToClosePort = false;

		private void Com_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			//是否正根据TryClose请求正在关闭串口
			if (m_IsTryToClosePort)
			{
				return;
			}
			//置接收状态标记
			m_IsReceiving = true;
			try
			{
				SerialPort ComDeviceModbus = (SerialPort)sender;
				if (DataReceivedHandle != null)
				{
					string OriginalString = ComDeviceModbus.ReadLine();
					// BeginInvoke runs the subscribers asynchronously, so the serial event thread
					// is not held up by slow handlers and successive lines may be processed out of
					// order.
					DataReceivedHandle.BeginInvoke(this, OriginalString, null, null);
					// One event may follow several readings, so every line already waiting is read.
					while (ComDeviceModbus.BytesToRead > 0)
						DataReceivedHandle.BeginInvoke(this, ComDeviceModbus.ReadLine(), null, null);
				}
				else
				{
					// With no subscriber, everything already buffered is drained and discarded.
					byte[] buf = new byte[ComDeviceModbus.BytesToRead];
					ComDeviceModbus.Read(buf, 0, buf.Length);
					string buffer = Encoding.Default.GetString(buf);
				}
			}
			catch
			{ }
			finally
			{
				m_IsReceiving = false;
			}
		}

		/// <summary>
		/// 串口实例
		/// </summary>
		private SerialPort ComDevice = null;


		public bool Open()
		{
			try
			{
				this.m_IsTryToClosePort = false;
				if (ComDevice.IsOpen == false)
				{
					ComDevice.Open();
				}
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}
		public void Close()
		{
			try
			{
				m_IsTryToClosePort = true;
				if (ComDevice.IsOpen == true)
				{
					ComDevice.Close();
				}
			}
			catch (Exception ex)
			{
			}
		}

		#region IDisposable 成员

		public void Dispose()
		{
			Close();
		}
		~NetRs232()
		{
			Close();
		}
		#endregion
	}
}
