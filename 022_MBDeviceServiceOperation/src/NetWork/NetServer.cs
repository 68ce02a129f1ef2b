/*
 * Plain settings object describing one device connection, read by the TCP, UDP and serial clients
 * in this namespace. The network clients take RemoteIP, RemotePort and LocalPort. The serial
 * client takes PortName, BaudRate, Parity, DataBits, StopBits and RsReceivedBytesLength.
 */
using System.Net.Sockets;

namespace MBDeviceService.Operation.NetWork
{
    public class NetServer
    {
        private string remoteIP;

        public string RemoteIP
        {
            get { return remoteIP; }
            set { remoteIP = value; }
        }

        private int remotePort;

        public int RemotePort
        {
            get { return remotePort; }
            set { remotePort = value; }
        }

        private string localIP;

        public string LocalIP
        {
            get { return localIP; }
            set { localIP = value; }
        }

        /// <summary>
        /// Combined with RemoteIP to choose the local endpoint that the TCP or UDP socket binds to.
        /// </summary>
        private int localPort;

        public int LocalPort
        {
            get { return localPort; }
            set { localPort = value; }
        }

        private int stationNo;

        public int StationNo
        {
            get { return stationNo; }
            set { stationNo = value; }
        }

        string portName;
        /// <summary>
        /// 通讯口
        /// </summary>
        public string PortName
        {
            get { return portName; }
            set { portName = value; }
        }
        int baudRate;
        /// <summary>
        /// 通讯口波特率
        /// </summary>
        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }
        /// <summary>
        /// Cast directly to System.IO.Ports.Parity: 0 None, 1 Odd, 2 Even, 3 Mark, 4 Space.
        /// </summary>
        int parity;
        /// <summary>
        /// 奇偶校验
        /// </summary>
        public int Parity
        {
            get { return parity; }
            set { parity = value; }
        }
        int dataBits;

        public int DataBits
        {
            get { return dataBits; }
            set { dataBits = value; }
        }
        /// <summary>
        /// Cast directly to System.IO.Ports.StopBits: 1 One, 2 Two, 3 OnePointFive. SerialPort
        /// rejects 0, which is None.
        /// </summary>
        int stopBits;

        public int StopBits
        {
            get { return stopBits; }
            set { stopBits = value; }
        }

        /// <summary>
        /// Copied to SerialPort.ReceivedBytesThreshold on every serial send, so the receive event
        /// waits until that many bytes are buffered.
        /// </summary>
        int rsReceivedBytesLength;
        /// <summary>
        /// 通讯口接收字节阈值
        /// </summary>
        public int RsReceivedBytesLength
        {
            get { return rsReceivedBytesLength; }
            set { rsReceivedBytesLength = value; }
        }
    }
}
