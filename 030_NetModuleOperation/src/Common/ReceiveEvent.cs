using System;

namespace NetModule.Operation.Common
{
    /// <summary>
    /// 接收事件
    /// </summary>
    public class ReceiveEvent
    {
        /// <summary>
        /// 字符类型数据事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        public delegate void StringDataReceivedHandler(Object sender, String data);
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReceiveEvent() { }
    }
}
