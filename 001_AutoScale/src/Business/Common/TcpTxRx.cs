using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TcpTxRx
{
    public class Function
    {
        /// <summary>
        /// What a received message asks the station to do
        /// </summary>
        public enum MessageType
        {
            /// <summary>
            /// 工单有变化: redraw the work order schedule
            /// </summary>
            RefreshWorkOrder = 0
        }
    }

    /// <summary>
    /// 消息接收: listens on the TCP port of the setting TcpRxPort; each line a peer sends is a
    /// MessageType (its name or number) and raises GetMessage. Other lines are logged and dropped.
    /// </summary>
    public class DR
    {
        public delegate void GetMessageArgs(Function.MessageType messageType);

        public event GetMessageArgs GetMessage;

        private readonly TcpListener listener;

        public DR()
        {
            listener = new TcpListener(IPAddress.Any, int.Parse(global::Common.Mtd.GetAppConfigValue("TcpRxPort")));
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Receive(client)) { IsBackground = true }.Start();
            }
        }

        private void Receive(TcpClient client)
        {
            try
            {
                using (client)
                using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        Function.MessageType messageType;
                        if (Enum.TryParse(line.Trim(), true, out messageType) && Enum.IsDefined(typeof(Function.MessageType), messageType))
                        {
                            if (GetMessage != null) GetMessage(messageType);
                        }
                        else
                        {
                            global::Common.Log.GetIns().WriteReadmeLog(new System.Collections.ArrayList { "TcpTxRx: unknown message " + line }, global::Common.Log.LogType.UI);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.UI);
            }
        }
    }
}
