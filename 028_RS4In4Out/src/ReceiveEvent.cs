using System.Collections.Generic;

namespace RS4In4Out
{
    /// <summary>
    /// 接收用的代理事件
    /// </summary>
    public class ReceiveEvent
    {
        #region 结构声明

        /// <summary>
        /// 接收数据事件处理代理(byte数组)
        /// </summary>        
        public delegate void DataReceivedHandler(object sender, byte[] data);

        /// <summary>
        /// 接收数据事件处理代理(字典)
        /// </summary>
        /// <param name="sender">接收数据的对象</param>
        /// <param name="data">接收到的数据</param>
        public delegate void DictionaryDataReceivedHandler(object sender, Dictionary<StateID, bool> data);

        /// <summary>
        /// 接收数据事件处理代理(string)
        /// </summary>
        /// <param name="sender">接收数据的对象</param>
        /// <param name="data">接收到的数据</param>
        public delegate void StringDataReceivedHandler(object sender, string data);

        /// <summary>
        /// 发送数据接口代理
        /// </summary>
        public delegate bool DataSendHandler(byte[] data);

        /// <summary>
        /// PLC返回读数据代理
        /// </summary>
        public delegate void PLCRespondHandler(object sender, Dictionary<string, string> pointValue);

        #endregion
    }

    
}
