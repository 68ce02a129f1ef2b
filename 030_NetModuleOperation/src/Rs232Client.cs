/*
 * Holds the state of one serial link for NetRs232Client: the SerialPort, a 1024-byte read buffer
 * and the reply bytes gathered so far in data. Close, Dispose and the finalizer each close and
 * clear the port.
 */
using NetModule.Operation.Common;
using System;
using System.IO.Ports;

namespace NetModule.Operation
{
    /// <summary>
    /// Rs232连接
    /// </summary>
    public class Rs232Client
    {
        private string _Name = "";
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public int Length { get; set; }

        public int TransactionID { get; set; }

        private SerialPort _SerialPort = null;
        public SerialPort SerialPort
        {
            get
            {
                return _SerialPort;
            }
            set
            {
                _SerialPort = value;
            }
        }

        public byte[] buffer = new byte[1024];
        public byte[] data { get; set; }
        public string resultData { get; set; }

        /// <summary>
        /// 关闭结束
        /// </summary>
        public void Close()
        {
            try
            {
                // Only an open port is closed and cleared. A port that is closed but not null
                // stays in SerialPort, so a caller reopens that same object.
                if (SerialPort != null && SerialPort.IsOpen)
                {
                    SerialPort.BaseStream.Close();  
                    SerialPort.Close();
                    Name = "";
                    SerialPort = null;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.System);
            }
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        ~Rs232Client()
        {
            Close();
        }
    }
}
