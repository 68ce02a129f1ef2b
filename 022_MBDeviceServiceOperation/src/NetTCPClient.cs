/*
 * Sends requests over one lazily created TCP connection with keep-alive turned on, and reports
 * replies through NetComplete. Send connects when needed, queues the request's NetCallback and
 * writes the bytes. ReceiveCallback completes one asynchronous read at a time and hands the bytes
 * to the subscribers with the callback at the head of the queue. It then starts the next read if
 * requests are still waiting. Both methods run under lockTCPClient, and a closed or failed
 * connection seen by ReceiveCallback clears the queue and disposes the wrapper.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using MBDeviceService.Common;

namespace MBDeviceService.Operation
{
	public class NetTCPClient : IDisposable
	{
		private TCPClient tcpClient;
		object lockTCPClient = new object();
		/// <summary>
		/// Requests still waiting for a reply, oldest first; the head of the queue is the state of
		/// the read in progress.
		/// </summary>
		private Queue<NetCallback> pendingCallbacks = new Queue<NetCallback>();
		public delegate void NetRespondHandler(object sender, NetCallback netCallback, byte[] data);
		private NetRespondHandler NetRespondHandlerReceive = null;
		public event NetRespondHandler NetComplete
		{
			add { NetRespondHandlerReceive += value; }
			remove { NetRespondHandlerReceive -= value; }
		}
		public NetTCPClient()
		{ }
		public void Send(NetServer netServer, NetCallback netCallback, byte[] data)
		{
			try
			{
				lock (lockTCPClient)
				{
					if (tcpClient == null)
					{
						tcpClient = new TCPClient();
					}
					if (tcpClient.TcpClient == null)
					{
						// The local endpoint comes from ValidationRules, using the remote IP and
						// LocalPort, so the socket is bound before it connects.
						IPEndPoint ipLocalEndPoint = ValidationRules.GetIns().GetLocalIPEndPoint(netServer.RemoteIP, netServer.LocalPort);
						tcpClient.TcpClient = new TcpClient(ipLocalEndPoint);
					}
					//判断TCP Is Connected
					if (!tcpClient.TcpClient.Connected && !IsOnline(tcpClient.TcpClient))
					{
						tcpClient.TcpClient.Connect(netServer.RemoteIP, netServer.RemotePort);
                        // Keep-alive probes start after 3000 ms of idle time and repeat every 1000
                        // ms, so a dead peer is noticed even on an idle link.
                        tcpClient.TcpClient.Client.IOControl(IOControlCode.KeepAliveValues, KeepAlive(1, 3000, 1000), null);
						tcpClient.ipLocalEndPoint = (IPEndPoint)tcpClient.TcpClient.Client.LocalEndPoint;
						tcpClient.Name = tcpClient.ipLocalEndPoint.Port + "->" + tcpClient.TcpClient.Client.RemoteEndPoint.ToString();
					}
					//判断TCP Is Connected
					bool IsConnected = IsOnline(tcpClient.TcpClient);
					if (tcpClient.TcpClient.Connected && IsConnected)
					{
						//循环读取流
						netCallback.TcpClient = tcpClient;
						// The read starts before the write so that a fast reply is not missed;
						// only one read is outstanding and replies go to requests in send order.
						pendingCallbacks.Enqueue(netCallback);
						// A read is started only when the queue goes from empty to one entry. If A
						// and then B are sent, A's read is started while B waits, and
						// ReceiveCallback starts B's read after A's reply.
						if (pendingCallbacks.Count == 1)
						{
							tcpClient.TcpClient.GetStream().BeginRead(tcpClient.buffer, 0, tcpClient.buffer.Length, new AsyncCallback(ReceiveCallback), netCallback);
						}
						tcpClient.resultData = null;
						tcpClient.data = null;
						tcpClient.TcpClient.GetStream().Write(data, 0, data.Length);
					}
				}
			}
			catch (Exception ex)
			{
				MBDeviceService.Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.File);
			}
		}
		private void ReceiveCallback(IAsyncResult iAsyncResult)
		{
			try
			{
				lock (lockTCPClient)
				{
					NetCallback netCallback = (NetCallback)iAsyncResult.AsyncState;
					//判断Null
					if (null != netCallback && null != netCallback.TcpClient)
					{
						try
						{
							//判断TCP Is Connected
							if (netCallback.TcpClient.TcpClient.Connected)
							{
								//收到返回的数据
								NetworkStream stream = netCallback.TcpClient.TcpClient.GetStream();
								byte[] buf = new byte[stream.EndRead(iAsyncResult)];
								// Zero bytes from EndRead means the peer closed the connection, so
								// every waiting request is dropped and the wrapper is disposed.
								if (buf.Length == 0)
								{
									pendingCallbacks.Clear();
									netCallback.TcpClient.Dispose();
									return;
								}
								Array.Copy(netCallback.TcpClient.buffer, buf, buf.Length);
								byte[] data = new byte[buf.Length + (tcpClient.data != null ? tcpClient.data.Length : 0)];

								if (null != tcpClient.data) //如果存在原来的数据则复制到新数组的前面
								{
									tcpClient.data.CopyTo(data, 0);
									buf.CopyTo(data, tcpClient.data.Length);
								}
								else
								{
									buf.CopyTo(data, 0);
								}
								tcpClient.data = data;
								if (NetRespondHandlerReceive != null)
								{
									// Each completed read is delivered as one reply for the
									// request whose callback is this read's state.
									NetRespondHandlerReceive.BeginInvoke(null, netCallback, tcpClient.data, null, null);
								}
								tcpClient.data = null;
								if (pendingCallbacks.Count > 0)
								{
									// This removes the request just answered; the read for the
									// next request reuses the same receive buffer.
									pendingCallbacks.Dequeue();
								}
								if (pendingCallbacks.Count > 0)
								{
									NetCallback next = pendingCallbacks.Peek();
									stream.BeginRead(netCallback.TcpClient.buffer, 0, netCallback.TcpClient.buffer.Length, new AsyncCallback(ReceiveCallback), next);
								}
							}
							else
							{
								MBDeviceService.Common.Log.GetIns().WriteErrorLog(new Exception("ERROR  返回值是异常,可能链接中断"), Log.LogType.Debug);
								pendingCallbacks.Clear();
								netCallback.TcpClient.Dispose();
							}
						}
						catch (Exception ex)
						{
							MBDeviceService.Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.File);
							pendingCallbacks.Clear();
							netCallback.TcpClient.Dispose();
						}
					}
				}
			}
			catch (Exception ex)
			{
				MBDeviceService.Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.Debug);
			}
		}
		private byte[] KeepAlive(int onOff, int keepAliveTime, int keepAliveInterval)
		{
            // Builds the 12-byte keep-alive structure for IOControlCode.KeepAliveValues: the
            // on/off flag at offset 0, the idle time in ms at offset 4 and the probe interval in
            // ms at offset 8, each an int in machine byte order.
            byte[] buffer = new byte[12];
            BitConverter.GetBytes(onOff).CopyTo(buffer, 0);
            BitConverter.GetBytes(keepAliveTime).CopyTo(buffer, 4);
            BitConverter.GetBytes(keepAliveInterval).CopyTo(buffer, 8);
            return buffer;
		}
		private bool IsOnline(TcpClient c)
		{
			try
			{
                    if (c != null && c.Client != null)
                    {
				        // Poll waits up to 100 microseconds and also reports the socket as
				        // readable when the peer has closed. Readable with nothing available
				        // therefore means closed, and the method returns false in that case or
				        // when the socket is not connected.
				        bool part1 = c.Client.Poll(100, SelectMode.SelectRead);
                        bool part2 = (c.Client.Available == 0);
                        return (part1 && part2) || !c.Client.Connected ? false : true;
                    }
                return false;
                } 
			catch (Exception ex)
			{
				MBDeviceService.Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.File);
				return false;
			}
		}
		#region IDisposable 成员

		public void Dispose()
		{
			try
			{
				if (tcpClient != null)
				{
					tcpClient.Close();
				}
			}
			catch (Exception ex)
			{
				MBDeviceService.Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.File);
			}

		}
		~NetTCPClient()
		{
			this.Dispose();
		}
		#endregion
	}
}
