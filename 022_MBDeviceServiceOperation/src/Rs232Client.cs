/*
 * Holds one serial-port connection together with the values of a request on it: expected length,
 * transaction id, the bytes sent and the result text. Close, Dispose and the finalizer all go
 * through Close. Close shuts the port and clears its name and reference.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;

namespace MBDeviceService.Operation
{
    public class Rs232Client
    {
        private int _Length;
        private int _TransactionID;
        private byte[] _data;
        private string _resultData;
        private string _Name = "";//链接名称
        private SerialPort _SerialPort = null;//串口链接
        public byte[] buffer = new byte[1024];

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public int Length { get { return _Length; } set { _Length = value; } }
        /// <summary>
        /// 事务标识
        /// </summary>
        public int TransactionID { get { return _TransactionID; } set { _TransactionID = value; } }
        /// <summary>
        /// 串口链接
        /// </summary>
        public System.IO.Ports.SerialPort SerialPort
        {
            get { return _SerialPort; }
            set { _SerialPort = value; }
        }

        /// <summary>
        /// 发送的数据
        /// </summary>
        public byte[] data { get { return _data; } set { _data = value; } }
        /// <summary>
        /// 返回的值
        /// </summary>
        public string resultData { get { return _resultData; } set { _resultData = value; } }

        /// <summary>
        /// 关闭断开链接
        /// </summary>
        public void Close()
        {
            try
            {
                // A port that is set but not open is left as it is, with its reference and name
                // kept.
                if (SerialPort != null && SerialPort.IsOpen)
                {
                    SerialPort.BaseStream.Close();
                    SerialPort.Close();
                    Name = "";
                    SerialPort = null;
                }
            }
            catch (Exception ex)
            {
                // Failures while closing are logged and not rethrown, so Dispose and the finalizer
                // do not throw from here.
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 关闭释放
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        ~Rs232Client()
        {
            Close();
        }
    }
}
