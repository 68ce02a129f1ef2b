/*
 * Carries per-request context between a send and its reply. NetRs232Client, NetTCPClient and
 * NetUDPClient store the transport wrapper they used in it and pass it along as asynchronous
 * state, and reply handlers receive it back through NetComplete.
 */
using System;

namespace NetModule.Operation
{
    /// <summary>
    /// 网络返回值
    /// </summary>
    public class NetCallback :IDisposable
    {        
        public  TCPClient TcpClient { get; set; }

        public  UDPClient UdpClient { get; set; }

        public  Rs232Client Rs232Client { get; set; }       

        public  int Length { get; set; }

        public bool OperationType { get; set; }

        public int TransactionID { get; set; }
        
        public  string LoopBackCurrent { get; set; }

        private string _StationNo = "";
        /// <summary>
        /// RTPC 源地址
        /// </summary>
        public string StationNo
        {
            get
            {
                return _StationNo;
            }
            set
            {
                _StationNo = value;
            }
        }

        private string _StartPoint = "";
        /// <summary>
        /// RTPC 锁点
        /// </summary>
        public string StartPoint
        {
            get
            {
                return _StartPoint;
            }
            set
            {
                _StartPoint = value;
            }
        }

        /// <summary>
        /// Fatek  命令
        /// </summary>
        public int FatekCommandCode { get; set; }

        /// <summary>
        /// Resets only the two counters. The transport references, station strings and command code
        /// are left as they are, so an instance reused after Dispose still points at its last
        /// client.
        /// </summary>
        public void Dispose()
        {
            Length = 0;
            
            TransactionID = 0;
        }
    }
}
