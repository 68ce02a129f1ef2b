/*
 * Holds the state of one TCP connection for NetTCPClient. That state is the CustomTCPClient
 * socket, the buffer its asynchronous reads fill, a Connected flag that callers set and clear, the
 * last sent message text and a name built from the endpoints. Setting NetWork refreshes the name.
 * DisConnect and Dispose both clear the flag and close the stream and socket, logging errors
 * instead of throwing.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace COMMDevice.NetWork
{
    public class TCPClient:IDisposable
    {
        #region 连接客户端名称

        /// <summary>
        /// 客户端名称
        /// </summary>
        private string _Name = "未定义";

        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Sets the name only while the socket is connected. Local port 50123 gives "50123-&gt;"
        /// followed by the remote endpoint as address:port. Otherwise the previous name, initially
        /// "未定义", stays.
        /// </summary>
        public void SetName()
        {
            if (_NetWork.Connected)
            {
                System.Net.IPEndPoint RemoteIpEndPoint = (IPEndPoint)_NetWork.Client.RemoteEndPoint;
                System.Net.IPEndPoint LocalIpEndPoint = (IPEndPoint)_NetWork.Client.LocalEndPoint;
                _Name = LocalIpEndPoint.Port + "->" + RemoteIpEndPoint.ToString();
            }
        }

        #endregion

        #region 网络连接
        /// <summary>
        /// 网络连接
        /// </summary>
        private CustomTCPClient _NetWork = null;

        public CustomTCPClient NetWork
        {
            get { return _NetWork; }
            // The value must not be null, because SetName reads its Connected property.
            set {
                _NetWork = value;
                //应该判断模式开启名称子线程.这里不这样前方对于名称已经很便捷了
                SetName();
            }
        }
        #endregion

        /// <summary>
        /// Every BeginRead reuses this buffer and each read overwrites it, so NetTCPClient copies
        /// each chunk out before starting the next read.
        /// </summary>
        public byte[] buffer = new byte[1024];

        #region 保存发送数据指令信息
        private string _SendMsg;

        public string SendMsg
        {
            get { return _SendMsg; }
            set { _SendMsg = value; }
        }
        #endregion

        #region 连接状态
        private bool _Connected = false;
        /// <summary>
        /// A plain flag, separate from the socket's own Connected. NetTCPClient sets it after a
        /// successful connect, and DisConnect and Dispose clear it.
        /// </summary>
        public bool Connected
        {
            get { return _Connected; }
            set { _Connected = value; }
        }

        #endregion

        #region 断开连接
        public void DisConnect()
        {
            try
            {
                // The flag is cleared first, so it reads false even if closing the stream or
                // socket throws.
                Connected = false;
                // The stream is only closed on a connected socket; GetStream would throw otherwise.
                if (_NetWork != null)
                {
                    //关闭数据流
                    if (_NetWork.Connected)
                    {
                        NetworkStream TileStream = _NetWork.GetStream();
                        TileStream.Close();
                    }
                    //关闭
                    _NetWork.Close();
                }
            }
            catch (Exception ex)
            {
                COMMDevice.Log.Log.GetIns().WriteErrorLog(ex, COMMDevice.Log.Log.LogType.Error);
            }
        }


        /// <summary>
        /// Does the same steps as DisConnect. Once the socket is closed it reports not connected,
        /// so a repeat call skips the stream.
        /// </summary>
        public void Dispose()
        {
            try
            { 
                Connected = false;
                if (_NetWork != null)
                {
                    //关闭数据流
                    if (_NetWork.Connected)
                    {
                        NetworkStream TileStream = _NetWork.GetStream();
                        TileStream.Close();
                    }
                    //关闭
                    _NetWork.Close();
                }            
            }
            catch (Exception ex)
            {
                COMMDevice.Log.Log.GetIns().WriteErrorLog(ex, COMMDevice.Log.Log.LogType.Error);
            }
        }
        #endregion





    }
}
