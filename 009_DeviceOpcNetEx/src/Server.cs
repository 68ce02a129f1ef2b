/*
 * Implements IOPCServer by handing every call to one private DeviceOpcNet.Server created in the
 * constructor, adding no logic of its own. Connecting, creating and removing groups, creating
 * monitors and handshakes, and reading or setting the connection status all pass straight to that
 * inner instance, so their results and failure behaviour are whatever it returns. The two events
 * are wired differently: GlobalDataChange subscriptions are attached directly to the inner server,
 * while its shutdown notice is caught here and raised again through this class's own
 * ServerShutDown event.
 */
using DeviceOpcNet;
using DeviceService;
using DeviceService.Device;
using static DeviceService.NetWork.ReceiveEvent;
using DeviceService.Handshake;

namespace DeviceOpcNetEx
{
    /// <summary>
    /// OPC服务器
    /// </summary>
    public class Server : IOPCServer
    {
        /// <summary>
        /// The single wrapped instance is assigned only in the constructor and never replaced, so
        /// state such as the connection and the groups lives there and not in this class.
        /// </summary>
        private DeviceOpcNet.Server OpcNetServer;

        public Server()
        {
            OpcNetServer = new DeviceOpcNet.Server();
            // Subscribing here, before any caller can attach a handler, means shutdown notices are
            // relayed for the wrapper's whole lifetime; callers subscribe to ServerShutDown on
            // this class, not on the inner server.
            OpcNetServer.ServerShutDown += new ServerShutDownArgs(OpcNetServer_ServerShutDown);
        }
        void OpcNetServer_ServerShutDown(string Reason)
        {
            // When nothing has subscribed to ServerShutDown, the reason string is dropped and no
            // one is told of the shutdown.
            if (ServerShutDown != null)
                ServerShutDown(Reason);
        }

        /// <summary>
        /// 连接到远程服务器
        /// </summary>
        /// <param name="DeviceServer">设备信息</param>
        /// <returns>true 成功，false 失败</returns>
        public bool ConnectRemoteServer(DeviceServer DeviceServer)
        {
            return OpcNetServer.ConnectRemoteServer(DeviceServer);
        }

        /// <summary>
        /// 创建一个组（读）
        /// </summary>
        /// <param name="Channel">通道信息</param>
        /// <param name="GroupName">组名</param>
        /// <param name="DataChange">数据改变事件</param>
        /// <returns></returns>
        public IOPCGroup CreateGroup(Channel<Group<Item>> Channel, string GroupName, DataChangeEventHandler DataChange)
        {
            return OpcNetServer.CreateGroup(Channel, GroupName, DataChange);
        }
        /// <summary>
        /// This overload takes an existing Group in place of a channel plus group name, and passes
        /// it on unchanged.
        /// </summary>
        public IOPCGroup CreateGroup(Group<Item> Group, DataChangeEventHandler DataChange)
        {
            return OpcNetServer.CreateGroup(Group, DataChange);
        }
        /// <summary>
        /// 断开远程服务器
        /// </summary>
        public bool DisConnectRemoteServer()
        {
            return OpcNetServer.DisConnectRemoteServer();
        }

        /// <summary>
        /// 移除组
        /// </summary>
        /// <param name="GroupName">组名</param>
        /// <returns></returns>
        public bool RemoveGroup(string GroupName)
        {
            // Removal is by name, so the name must match the one the group was created under.
            return OpcNetServer.RemoveGroup(GroupName);
        }

        /// <summary>
        /// OPC服务器任何数据改变
        /// </summary>
        public event GlobalDataChangeEventHandler GlobalDataChange
        {
            // Handlers go straight onto the inner server's event, so unsubscribing here only works
            // with the same delegate instance that was added.
            add { OpcNetServer.GlobalDataChange += value; }
            remove { OpcNetServer.GlobalDataChange -= value; }
        }

        /// <summary>
        /// OPC服务器关闭事件
        /// </summary>
        public event ServerShutDownArgs ServerShutDown;

        /// <summary>
        /// 当前连接状态
        /// </summary>
        public bool ConnectionStatus
        {
            get
            {
                return OpcNetServer.ConnectionStatus;
            }
            set
            {
                // Setting the value writes through to the inner server, and what that does to the
                // real connection is decided there.
                OpcNetServer.ConnectionStatus = value;
            }
        }

        /// <summary>
        /// 创建监视对象，用于监视PLC和Device之间的通讯情况
        /// </summary>
        /// <param name="LogName">事件日志名称，用来区分各级程序的事件日志</param>
        /// <returns>监视对象</returns>
        public IMonitorDevice CreateMonitor(string LogName)
        {
            return OpcNetServer.CreateMonitor(LogName);
        }

        /// <summary>
        /// 创建计算机请求握手类
        /// </summary>
        /// <param name="Group"></param>
        /// <returns></returns>
        public IPCRequestHandshake CreatePCRequestHandshake(Group<Item> Group)
        {
            return OpcNetServer.CreatePCRequestHandshake(Group);
        }

        /// <summary>
        /// 创建PLC请求握手类
        /// </summary>
        /// <param name="Group"></param>
        /// <returns></returns>
        public IPLCRepuestHandshake CreatePLCRepuestHandshake(Group<Item> Group)
        {
            return OpcNetServer.CreatePLCRepuestHandshake(Group);
        }

        /// <summary>
        /// 创建计算机请求握手类
        /// </summary>
        /// <param name="Channel">通道</param>
        /// <param name="GroupName">组名</param>
        /// <returns></returns>
        public IPCRequestHandshake CreatePCRequestHandshake(Channel<Group<Item>> Channel, string GroupName)
        {
            return OpcNetServer.CreatePCRequestHandshake(Channel, GroupName);
        }

        /// <summary>
        /// 创建PLC请求握手类
        /// </summary>
        /// <param name="Channel">通道</param>
        /// <param name="GroupName">组名</param>
        /// <returns></returns>
        public IPLCRepuestHandshake CreatePLCRepuestHandshake(Channel<Group<Item>> Channel, string GroupName)
        {
            return OpcNetServer.CreatePLCRepuestHandshake(Channel, GroupName);
        }

        /// <summary>
        /// 判断Group是否存在
        /// </summary>
        /// <param name="GroupName">Group名称</param>
        /// <returns>存在返回true,不存在返回false</returns>
        public bool ExistGroup(string GroupName)
        {
            return OpcNetServer.ExistGroup(GroupName);
        }
    }
}
