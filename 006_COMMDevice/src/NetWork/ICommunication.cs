namespace COMMDevice.NetWork
{
    public interface ICommunication
    {
        /// <summary>
        /// 数据接收事件
        /// </summary>
        event ReceiveEvent.DataReceivedHandler DataReceived;

        /// <summary>
        /// 同步发送数据
        /// </summary>
        /// <param name="ServerIP">服务端IP</param>
        /// <param name="ServerPort">服务端端 口 </param>
        /// <param name="data">发送数据</param>
        /// <returns></returns>
        bool SendDataSync(string ServerIP, int ServerPort, byte[] data,string BackMsg);

        /// <summary>
        /// 异步发送数据
        /// </summary>
        /// <param name="ServerIP">服务端IP</param>
        /// <param name="ServerPort">服务端端 口 </param>
        /// <param name="data">发送数据</param>
        void SendDataAsync(string ServerIP, int ServerPort, byte[] data);

    }
}
