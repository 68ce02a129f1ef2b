/*
 * Holds the shared device list and the connection, group and handshake entry points that the
 * device drivers have in common. A static constructor fills ListDeviceModelServers once, from the
 * decrypted configuration file, before the class is first used. Each subclass instance then works
 * on its own DeviceServer. Connect and Disconnect flip IsConnect and pass the real work to the
 * abstract GetDevice, ReturnConnect and ReturnDisconnect. Groups are created through the
 * overridable CreateGroupTemp, while lookup, removal and existence checks search SubGroups by
 * GroupName, and most public methods log an exception and return null or false instead of
 * throwing.
 */
namespace NorteFen
{
    using DeviceCommon.Log;
    using DeviceServiceEx;
    using DeviceServiceEx.Device;
    using DeviceServiceEx.Handshake;
    using DeviceServiceEx.Model;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using NorteFen.Groups;
    using NorteFen.Handshake;
    using Item = DeviceServiceEx.Device.Item;

    public abstract class SubServer : ISubServer, IDisposable
    {
        /// <summary>
        /// Settings of the device this instance talks to; SubTypeServer's constructor assigns it,
        /// and it is read when the transport is built.
        /// </summary>
        protected DeviceServer DeviceServer;
        /// <summary>
        /// Static, so a single lock object is shared by every server instance rather than one per
        /// device.
        /// </summary>
        protected static object lockWrite = new object();
        /// <summary>
        /// Filled by JudgeDevice with one entry per Device element, in document order; static, so
        /// every instance sees the same list.
        /// </summary>
        public static List<DeviceServer> ListDeviceModelServers = new List<DeviceServer>();


        /// <summary>
        /// A plain List searched by GroupName, so two groups may share a name and the lookups below
        /// act on the first match only.
        /// </summary>
        internal List<SubGroup> SubGroups = new List<SubGroup>();

        /// <summary>
        /// SubTypeServer iterates this bag from timer and network completion callbacks, which can
        /// run on different threads.
        /// </summary>
        internal ConcurrentBag<NorteFen.Model.Item> ServerItems = new ConcurrentBag<NorteFen.Model.Item>();

        internal List<Server<Group<Item>>> ListServerItems = new List<Server<Group<Item>>>();

        /// <summary>
        /// Lets Connect and Disconnect act only on a real state change; the timer handlers in
        /// SubTypeServer also check it before polling or restarting.
        /// </summary>
        protected bool IsConnect = false;

        /// <summary>
        /// Set when an operation times out, so that ServerTimeout reports the outage once rather
        /// than on every timeout tick.
        /// </summary>
        protected bool ConnectionTimeOut = false;
        public abstract event DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs ServerTimeout;


        /// <summary>
        /// Runs once, before the first static member access or subclass instance, so the device
        /// list is loaded before any server is built.
        /// </summary>
        static SubServer()
        {
            JudgeDevice();
        }


        public void Dispose()
        {

        }

        /// <summary>
        /// The flag is set before GetDevice and ReturnConnect run; a second call while connected
        /// returns false without touching the transport.
        /// </summary>
        public bool Connect()
        {
            if (!IsConnect)
            {
                IsConnect = true;
                GetDevice(DeviceServer);
                return ReturnConnect();
            }
            return false;
        }


        /// <summary>
        /// Returns false when the server is not connected, so teardown in ReturnDisconnect runs at
        /// most once per Connect.
        /// </summary>
        public bool Disconnect()
        {
            if (IsConnect)
            {
                IsConnect = false;
                return ReturnDisconnect();
            }
            return false;
        }

        public ISubGroup CreateGroup(Group<Item> Group)
        {
            try
            {
                return CreateGroupTemp(Group, Group.Name);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }


        /// <summary>
        /// The created group's name joins the channel and group names with no separator: channel
        /// "Line1" with group "Press" becomes "Line1Press".
        /// </summary>
        public ISubGroup CreateGroup(Channel<Group<Item>> Channel, string GroupName)
        {
            try
            {
                // Exact, case-sensitive match; if no group in the channel matches, the method
                // returns null rather than throwing.
                Group<Item> g = Channel.ListItems.Where(n => n.Name == GroupName).FirstOrDefault();
                if (g != null)
                {
                    return CreateGroupTemp(g, Channel.Name + g.Name);
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }


        /// <summary>
        /// Exact, case-sensitive match on GroupName; returns null when no group has that name.
        /// </summary>
        public ISubGroup GetGroup(string GroupName)
        {
            try
            {
                return SubGroups.Where(n => n.GroupName == GroupName).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Only the first group with this name is removed; returns false when none matches.
        /// </summary>
        public bool RemoveGroup(string GroupName)
        {
            try
            {
                SubGroup sg = SubGroups.Where(n => n.GroupName == GroupName).FirstOrDefault();
                if (sg != null)
                {
                    return SubGroups.Remove(sg);
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        public bool ExistGroup(string GroupName)
        {
            try
            {
                int count = SubGroups.Where(n => n.GroupName == GroupName).Count();
                if (count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// The base version returns null, so CreateGroup yields null unless a subclass overrides
        /// this to build the group.
        /// </summary>
        protected virtual ISubGroup CreateGroupTemp(Group<Item> Group, string GroupName)
        {
            return null;
        }

        internal abstract bool ReturnConnect();

        internal abstract bool ReturnDisconnect();

        internal abstract void GetDevice(DeviceServer DeviceServer);

        /// <summary>
        /// Empty hooks that a subclass can override to react to a finished read or write of item
        /// values.
        /// </summary>
        internal virtual void CreateGroup_ReadComplete(NorteFen.Model.Item[] ItemValues, object requestHandle)
        {

        }

        internal virtual void CreateGroup_WriteComplete(NorteFen.Model.Item[] ItemValues, object requestHandle)
        {

        }

        /// <summary>
        /// Each call builds a new MonitorDevice; nothing is cached or reused between calls.
        /// </summary>
        public IMonitorDevice CreateMonitor(string LogName)
        {
            try
            {
                return new MonitorDevice(LogName);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }


        /// <summary>
        /// Both handshake factories pass this server instance along with the group or channel, and
        /// they return null if construction throws.
        /// </summary>
        public IPCRequestHandshake CreatePCRequestHandshake(Group<Item> Group)
        {
            try
            {
                return new PCRequestHandshake(this, Group);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }

        public IPCRequestHandshake CreatePCRequestHandshake(Channel<Group<Item>> Channel, string GroupName)
        {
            try
            {
                return new PCRequestHandshake(this, Channel, GroupName);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }

        public IPLCRepuestHandshake CreatePLCRepuestHandshake(Group<Item> Group)
        {
            try
            {
                return new PLCRepuestHandshake(this, Group);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }

        public IPLCRepuestHandshake CreatePLCRepuestHandshake(Channel<Group<Item>> Channel, string GroupName)
        {
            try
            {
                return new PLCRepuestHandshake(this, Channel, GroupName);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }


        /// <summary>
        /// Decrypts NorteFen.van from the application base directory into XML text and turns every
        /// Device element into a DeviceServer. A missing attribute leaves that property at its
        /// default. Any exception, such as a missing file, malformed XML or a failing int.Parse or
        /// bool.Parse, is logged and ends the load, so devices read before the failing one stay in
        /// the list and the later ones are skipped.
        /// </summary>
        private static void JudgeDevice()
        {
            try
            {
                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();

                string FilePath = AppDomain.CurrentDomain.BaseDirectory + "\\NorteFen.van"; //配置文件所在路径
                xDoc = new System.Xml.XmlDocument();
                // With no resolver, external DTDs and entities referenced by the decrypted text
                // are not fetched.
                xDoc.XmlResolver = null;
                string decryStr = DeviceCommon.FileEncryptDecrypt.Decrypt(FilePath, "DECRYPTION_KEY_PLACEHOLDER");

                // Assigning InnerXml parses the text and throws XmlException if it is not
                // well-formed, which the outer catch logs.
                xDoc.InnerXml = decryStr;
                System.Xml.XmlElement root = xDoc.DocumentElement;
                // GetElementsByTagName matches Device elements at any depth below the root, not
                // only its direct children.
                System.Xml.XmlNodeList nodes = root.GetElementsByTagName("Device");
                foreach (System.Xml.XmlNode node in nodes)
                {
                    DeviceServer deviceServer = new DeviceServer();
                    if (node.Attributes["Name"] != null) deviceServer.ServerName = node.Attributes["Name"].Value;
                    if (node.Attributes["RemoteIP"] != null) deviceServer.RemoteIP = node.Attributes["RemoteIP"].Value;
                    // int.Parse throws FormatException on text such as "502a", which aborts the
                    // whole load, not just this attribute.
                    if (node.Attributes["RemotePort"] != null) deviceServer.RemotePort = int.Parse(node.Attributes["RemotePort"].Value);
                    if (node.Attributes["LocalIP"] != null) deviceServer.LocalIP = node.Attributes["LocalIP"].Value;
                    if (node.Attributes["LocalPort"] != null) deviceServer.LocalPort = int.Parse(node.Attributes["LocalPort"].Value);
                    if (node.Attributes["StationNo"] != null) deviceServer.StationNo = int.Parse(node.Attributes["StationNo"].Value);
                    if (node.Attributes["PortName"] != null) deviceServer.PortName = node.Attributes["PortName"].Value;
                    if (node.Attributes["BaudRate"] != null) deviceServer.BaudRate = int.Parse(node.Attributes["BaudRate"].Value);

                    // Enum.TryParse is case-sensitive here and also accepts numeric text: "Even"
                    // sets Parity.Even, "even" fails and leaves the default value.
                    if (node.Attributes["Parity"] != null)
                    {
                        System.IO.Ports.Parity pa;
                        bool b = Enum.TryParse(node.Attributes["Parity"].Value, out pa);
                        if (b)
                        {
                            deviceServer.Parity = pa;
                        }
                    }

                    if (node.Attributes["DataBits"] != null) deviceServer.DataBits = int.Parse(node.Attributes["DataBits"].Value);

                    if (node.Attributes["StopBits"] != null)
                    {
                        System.IO.Ports.StopBits sb;
                        bool b = Enum.TryParse(node.Attributes["StopBits"].Value, out sb);
                        if (b)
                        {
                            deviceServer.StopBits = sb;
                        }
                    }

                    if (node.Attributes["Model"] != null)
                    {
                        PLCModelEnum Model;
                        bool b = Enum.TryParse(node.Attributes["Model"].Value, out Model);
                        if (b)
                        {
                            deviceServer.PMEnum = Model;
                        }
                    }

                    // The Protocol value becomes DDTEnum, which decides whether SubTypeServer
                    // builds a TCP client, a UDP client or a serial port.
                    if (node.Attributes["Protocol"] != null)
                    {
                        DeviceDriverTypeEnum Driver;
                        bool b = Enum.TryParse(node.Attributes["Protocol"].Value, out Driver);
                        if (b)
                        {
                            deviceServer.DDTEnum = Driver;
                        }
                    }

                    // bool.Parse accepts "true" or "False" in any letter case but throws on "1".
                    if (node.Attributes["IsUse"] != null) deviceServer.IsUse = bool.Parse(node.Attributes["IsUse"].Value);

                    ListDeviceModelServers.Add(deviceServer);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
    }
}
