/*
 * Implements ICommunication with fixed results and no network activity. SendData reports true,
 * SendDataSync reports false, SendDataAsync does nothing, and nothing in the class raises
 * DataReceived.
 */
using COMMDevice.NetWork;

namespace COMMDevice
{
    public class NetTCPServer : ICommunication
    {
        #region 委托
        public event COMMDevice.NetWork.ReceiveEvent.DataReceivedHandler DataReceived;
        #endregion

        public bool SendData(byte[] data)
        {
            return true;
        }

        public bool SendDataSync(string ServerIP, int ServerPort, byte[] data, string BackMsg)
        {
            return false;
        }

        public void SendDataAsync(string ServerIP, int ServerPort, byte[] data)
        {
        }
    }
}
