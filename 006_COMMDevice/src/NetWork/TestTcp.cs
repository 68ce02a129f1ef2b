/*
 * Mirrors TCPClient's fields: name, socket, 1024-byte buffer and Connected flag. It does nothing
 * with the socket: SetName keeps the name at "未定义", and Dispose only clears the flag without
 * closing any assigned CustomTCPClient.
 */
using System;

namespace COMMDevice.NetWork
{
    public class TestTcp : IDisposable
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

        public void SetName()
        {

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
            set
            {
                // Assigning NetWork calls SetName, which has no effect here, so Name keeps its
                // initial value.
                _NetWork = value;
                //应该判断模式开启名称子线程.这里不这样前方对于名称已经很便捷了
                SetName();
            }
        }
        #endregion

        public byte[] buffer = new byte[1024];


        #region 连接状态
        private bool _Connected = false;
        public bool Connected
        {
            get { return _Connected; }
            set { _Connected = value; }
        }

        #endregion

        public void Dispose()
        {
            try
            {
                Connected = false;

            }
            catch (Exception ex)
            {
                COMMDevice.Log.Log.GetIns().WriteErrorLog(ex, COMMDevice.Log.Log.LogType.Error);
            }
        }
    }
}
