/*
 * Sends raw frames over one lazily created serial port and reassembles each reply from
 * DataReceived events. On first use, Send builds the port from the NetServer settings; on every
 * call it clears both port buffers and the partial reply, sets the receive threshold to the
 * expected reply length and writes the frame. The receive handler appends each chunk to
 * rsClient.data until the buffer starts with 0x02 and ends with 0x03, then raises NetComplete.
 * Both sides hold lockNetRs232Client, so a Send cannot reset the partial reply while a chunk is
 * being appended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using MBDeviceService.Common;

namespace MBDeviceService.Operation
{
	public class NetRs232Client : IDisposable
	{
		private Rs232Client rsClient;
		/// <summary>
		/// This holds the callback of the most recent Send, and replies are reported with it; a
		/// Send made before the previous reply arrives therefore takes over that reply.
		/// </summary>
		NetCallback netCallbackParm;
		public delegate void NetRespondHandler(object sender, NetCallback netCallback, byte[] data);
		private NetRespondHandler NetRespondHandlerReceive = null;
		public event NetRespondHandler NetComplete
		{
			add { NetRespondHandlerReceive += value; }
			remove { NetRespondHandlerReceive -= value; }
		}
		string logName = "NetRs232Client";
		/// <summary>
		/// A reused scratch list for log lines; it is cleared before each message, so only the
		/// latest line is written.
		/// </summary>
		ArrayList arrayList;
		object lockNetRs232Client = new object();
		public NetRs232Client()
		{
			arrayList = new ArrayList();
		}
		public void Send(NetServer netServer, NetCallback netCallback, byte[] data)
		{
			string st="";
			try
			{
				lock (lockNetRs232Client)
				{
					if (rsClient == null)
						rsClient = new Rs232Client();

					if (this.rsClient.SerialPort == null)
					{
						// The integer Parity and StopBits settings are cast straight to the
						// System.IO.Ports enums, so for example 0 gives Parity.None and 1 gives
						// StopBits.One.
						rsClient.SerialPort = new SerialPort(netServer.PortName, netServer.BaudRate, (System.IO.Ports.Parity)(netServer.Parity), netServer.DataBits, (System.IO.Ports.StopBits)(netServer.StopBits));//初始化SerialPort对象 
						// The handler is attached only when the port object is created, so it is
						// subscribed once per port.
						rsClient.SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
					}


					if (rsClient.SerialPort.IsOpen == false)
					{
						//打开串口 
						rsClient.SerialPort.Open();
					}
					if (rsClient.SerialPort.IsOpen == true)
					{
						//写出原始数据到串口

						st = BitConverter.ToString(data);
						try
						{
							// netCallback.Rs232Client is the same object as rsClient, so the
							// following clears act on the shared port and the callback carries
							// that port to the handlers.
							netCallback.Rs232Client = rsClient;
							netCallback.Rs232Client.SerialPort.DiscardInBuffer();
							netCallback.Rs232Client.SerialPort.DiscardOutBuffer();
							// ReceivedBytesThreshold is how many bytes must be buffered before
							// DataReceived fires. With the usual setting of 11, the handler waits
							// for a full reply, though a frame can still arrive over several
							// events.
							netCallback.Rs232Client.SerialPort.ReceivedBytesThreshold = netServer.RsReceivedBytesLength;

							netCallbackParm = netCallback;
							rsClient.Length = data.Length;
							rsClient.SerialPort.DiscardInBuffer();
							rsClient.SerialPort.DiscardOutBuffer();
							// Clearing the partial reply here keeps leftovers of an earlier,
							// unfinished reply from being placed in front of the new one.
							rsClient.resultData = null;
							rsClient.data = null;
							rsClient.SerialPort.ReceivedBytesThreshold = netServer.RsReceivedBytesLength;
							rsClient.SerialPort.BaseStream.Write(data, 0, data.Length);
						}
						catch
						{
							// The exception is rethrown to the outer handler, which logs it and
							// disposes rsClient.
							throw;
						}
					}
				}
			}
			catch (Exception ex)
			{
				MBDeviceService.Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.File, this.logName);
				// rsClient stays non-null after this, so the next Send does not create a new
				// wrapper.
				this.rsClient.Dispose();
				this.arrayList.Clear();
				this.arrayList.Add("******发异常," + ex.Message);
				MBDeviceService.Common.Log.GetIns().WriteReadmeLog(this.arrayList, Log.LogType.Debug, this.logName);
			}
		}
		private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			try
			{
				lock (lockNetRs232Client)
				{
					SerialPort com = (SerialPort)sender;
					if (this.rsClient.SerialPort.IsOpen)
					{
						// An event with nothing buffered returns at once without touching the
						// partial reply.
						byte[] buf = new byte[com.BytesToRead];
						if (buf.Length == 0)
						{
							return;
						}
						com.Read(buf, 0, buf.Length);
						// Joins the earlier partial reply and the new chunk; for example, 02 41 42
						// followed by 43 03 gives 02 41 42 43 03.
						byte[] data = new byte[buf.Length + (rsClient.data != null ? rsClient.data.Length : 0)];

						if (null != rsClient.data) //如果存在原来的数据则复制到新数组的前面
						{
							rsClient.data.CopyTo(data, 0);
							buf.CopyTo(data, rsClient.data.Length);
						}
						else
						{
							buf.CopyTo(data, 0);
						}
						rsClient.data = data;

						string strData = BitConverter.ToString(data);
						// Comparing the "X2" strings is a byte comparison: the frame is complete
						// when the first byte is 0x02 and the last is 0x03. With only 02 41 42
						// received, the last-byte test fails, so the chunk is logged below and
						// kept for the next event.
						if (rsClient.data.First<byte>().ToString("X2").Equals((2).ToString("X2")) && rsClient.data.Last<byte>().ToString("X2").Equals((3).ToString("X2")))
						{
							if (NetRespondHandlerReceive != null)
							{
								NetRespondHandlerReceive.BeginInvoke(null, netCallbackParm, rsClient.data, null, null);
							}
							// The buffer is reset after dispatch so the next reply starts empty.
							rsClient.data = null;
						}
						else
						{
							arrayList.Clear();
							arrayList.Add("######收R错误:" + strData);
							MBDeviceService.Common.Log.GetIns().WriteReadmeLog(this.arrayList, Log.LogType.Debug, this.logName);
						}
					}
					else
					{
						MBDeviceService.Common.Log.GetIns().WriteErrorLog(new Exception("ERROR  返回值是异常,可能链接中断"), Log.LogType.Debug, this.logName);
						this.rsClient.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				MBDeviceService.Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.File, this.logName);
				this.rsClient.Dispose();
				this.arrayList.Clear();
				this.arrayList.Add("######收异常:" + ex.Message);
				MBDeviceService.Common.Log.GetIns().WriteReadmeLog(this.arrayList, Log.LogType.Debug, this.logName);
			}
		}
		private void ReceiveCallback(IAsyncResult iAsyncResult)
		{
			try
			{
				lock (lockNetRs232Client)
				{
					NetCallback netCallback = (NetCallback)iAsyncResult.AsyncState;
					//判断Null
					if (null == netCallback || null == netCallback.Rs232Client || null == netCallback.Rs232Client.SerialPort)
					{
						return;
					}
					try
					{
						//判断串口是否打开
						if (netCallback.Rs232Client.SerialPort.IsOpen)
						{
							//收到返回的数据
							if (null != netCallback.Rs232Client.SerialPort.BaseStream)
							{
								System.Threading.Thread.Sleep(10);
								System.IO.Stream stream = netCallback.Rs232Client.SerialPort.BaseStream;
								byte[] buf = new byte[stream.EndRead(iAsyncResult)];
								Array.Copy(netCallback.Rs232Client.buffer, buf, buf.Length);
								string PrintHexString = BitConverter.ToString(buf);
								byte[] data = new byte[buf.Length + (rsClient.data != null ? rsClient.data.Length : 0)];

								if (null != rsClient.data) //如果存在原来的数据则复制到新数组的前面
								{
									rsClient.data.CopyTo(data, 0);
									buf.CopyTo(data, rsClient.data.Length);
								}
								else
								{
									buf.CopyTo(data, 0);
								}
								rsClient.data = data;
								bool isAllData = false;

								if (rsClient.data.Length == netCallback.Rs232Client.SerialPort.ReceivedBytesThreshold && rsClient.data.First<byte>().ToString("X2").Equals((2).ToString("X2")) && rsClient.data.Last<byte>().ToString("X2").Equals((3).ToString("X2")))
								{
									isAllData = true;
								}
								if (isAllData)
								{
									string strData = BitConverter.ToString(data);
									arrayList.Clear();
									arrayList.Add("######收R:" + strData);
									MBDeviceService.Common.Log.GetIns().WriteReadmeLog(this.arrayList, Log.LogType.Debug, this.logName);
									if (NetRespondHandlerReceive != null)
									{
										NetRespondHandlerReceive.BeginInvoke(null, netCallback, rsClient.data, null, null);
									}
									rsClient.data = null;
								}
								else
								{
									//继续读取流
									stream.BeginRead(rsClient.buffer, 0, rsClient.buffer.Length, new AsyncCallback(ReceiveCallback), netCallback);
								}
							}
							else
							{
								MBDeviceService.Common.Log.GetIns().WriteErrorLog(new Exception("BaseStream 数据为空"), Log.LogType.Debug, this.logName);
							}
						}
						else
						{
							MBDeviceService.Common.Log.GetIns().WriteErrorLog(new Exception("ERROR  返回值是异常,可能链接中断"), Log.LogType.Debug, this.logName);
							netCallback.Rs232Client.Dispose();
						}
					}
					catch (Exception ex)
					{
						MBDeviceService.Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.File, this.logName);
						netCallback.Rs232Client.Dispose();
						arrayList.Clear();
						arrayList.Add("######收异常:" + ex.Message);
						MBDeviceService.Common.Log.GetIns().WriteReadmeLog(this.arrayList, Log.LogType.Debug, this.logName);
					}
				}
			}
			catch (Exception ex)
			{
				MBDeviceService.Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.File, this.logName);
				arrayList.Clear();
				arrayList.Add("######收异常:" + ex.Message);
				MBDeviceService.Common.Log.GetIns().WriteReadmeLog(this.arrayList, Log.LogType.Debug, this.logName);
			}
		}
		/// <summary>
		/// Dispose closes only the serial wrapper and leaves the NetComplete subscribers attached;
		/// the finalizer calls this same method.
		/// </summary>
		public void Dispose()
		{
			if (rsClient != null)
			{
				rsClient.Close();
			}
		}
		#region IDisposable 成员

		~NetRs232Client()
		{
			Dispose();
		}
		#endregion
	}
}
