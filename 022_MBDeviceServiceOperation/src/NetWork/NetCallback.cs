/*
 * Carries the state of one asynchronous network exchange: the TCP, UDP or RS232 client in use, a
 * receive buffer, the expected length, the transaction, station, command code and start point, and
 * slots for the raw and parsed result. The callers fill and read these members; the class itself
 * holds no logic beyond Dispose.
 */
using System;
using System.Net.Sockets;

namespace MBDeviceService.Operation.NetWork
{
    /// <summary>
    /// network异步回调方法
    /// </summary>
    public class NetCallback : IDisposable
    {
        private TCPClient tcpClient;
        private UDPClient udpClient;
        private Rs232Client rs232Client;
        private int length;
        private bool operationType = false;
        private int transactionID;
        private string loopBackCurrent;
        private string _StationNo = "";
        private CommandCode commandCode;
        private int fatekCommandCode;
        private string _StartPoint = "";

        /// <summary>
        /// Sized at 1024 bytes per instance; nothing here resizes it or clears it.
        /// </summary>
        public byte[] buffer = new byte[1024];

        public TCPClient TcpClient
        {
            get { return tcpClient; }
            set { tcpClient = value; }
        }
        public UDPClient UdpClient
        {
            get { return udpClient; }
            set { udpClient = value; }
        }
        public Rs232Client Rs232Client
        {
            get { return rs232Client; }
            set { rs232Client = value; }
        }
        public int Length
        {
            get { return length; }
            set { length = value; }
        }
        public bool OperationType
        {
            get { return operationType; }
            set { operationType = value; }
        }
        public int TransactionID
        {
            get { return transactionID; }
            set { transactionID = value; }
        }
        public string LoopBackCurrent
        {
            get { return loopBackCurrent; }
            set { loopBackCurrent = value; }
        }
        public string StationNo
        {
            get { return _StationNo; }
            set { _StationNo = value; }
        }
        public CommandCode CommandCode
        {
            get { return commandCode; }
            set { commandCode = value; }
        }
        public int FatekCommandCode
        {
            get { return fatekCommandCode; }
            set { fatekCommandCode = value; }
        }
        public string StartPoint
        {
            get { return _StartPoint; }
            set { _StartPoint = value; }
        }
        public byte[] data { get; set; }
        public string resultData { get; set; }
        public byte[] ComCodes { get; set; }

        /// <summary>
        /// Resets Length and TransactionID to 0. It leaves the client references, the buffer and
        /// the other fields as they were, and closes nothing.
        /// </summary>
        public void Dispose()
        {
            Length = 0;
            TransactionID = 0;
        }
    }
}
