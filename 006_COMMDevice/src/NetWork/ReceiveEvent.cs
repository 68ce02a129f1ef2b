/*
 * Groups delegate types for callbacks. NetTCPClient raises DataReceivedHandler with its TCPClient
 * wrapper as sender and a fresh array holding exactly one read's bytes.
 */
using System.Collections.Generic;

namespace COMMDevice.NetWork
{
    public class ReceiveEvent
    {

        #region PLC委托
        /// <summary>
        /// PLC写入回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        public delegate void PLCRespondHandler(object sender, Dictionary<string, string> pointValue);
        #endregion

        #region TCP、UDP委托
        public delegate void StringDataReceivedHandler(object sender, string data);
        public delegate void DataReceivedHandler(object sender, byte[] data);
        public delegate bool DataSendHandler(byte[] data);
        #endregion



    }
}
