/*
 * TcpClient subclass whose disposal writes any exception from the base Dispose to the error log
 * instead of letting it propagate.
 */
using System;
using System.Net.Sockets;

namespace COMMDevice.NetWork
{
    /// <summary>
    /// 自定义TCP客户端
    /// </summary>
    public class CustomTCPClient:TcpClient
    {
        /// <summary>
        /// 析构函数
        /// </summary>
        ~CustomTCPClient()
        {
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }
    }
}
