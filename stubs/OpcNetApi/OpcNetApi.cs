// Stand-in for the OPC DA client library OpcNetApi (namespaces Opc, Opc.Da, OpcCom), not that library:
// an OPC DA server is a Windows COM host that is not on this machine. It holds only the members that
// 015_DeviceOpcNet calls, written from those calls, and it plays the server as well. The OPC DA servers
// of this machine are the names in the environment variable OPCDA_SERVERS (separated by ';'). Each keeps
// its item values in memory, by item name, for the life of the process, so every client connected to the
// same server name reads what any of them wrote. A write that changes a value raises DataChanged in each
// active subscription that holds the item (as does adding a DataChanged handler, with every item of the
// subscription); asynchronous reads, writes and refreshes complete on another thread, in order. A test or
// a run plays the PLC by connecting to the same server name and reading and writing the same items.
// A value is kept in the kind its DeviceByte gives: 0 a bit, 1 and 2 an integer, 99 as written, else text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Opc
{
    public class Specification
    {
        public static readonly Specification COM_DA_20 = new Specification();
    }

    public class ConnectData
    {
    }

    public interface IRequest
    {
    }

    public delegate void ServerShutdownEventHandler(string reason);

    public interface IDiscovery
    {
        Server[] GetAvailableServers(Specification specification, string host, ConnectData connectData);
    }

    public class Server
    {
        public string Name { get; protected set; }
    }

    public struct ResultID
    {
        internal static readonly ResultID S_OK = new ResultID("S_OK", true);
        internal static readonly ResultID E_BADTYPE = new ResultID("E_BADTYPE", false);
        internal static readonly ResultID E_UNKNOWNITEMID = new ResultID("E_UNKNOWNITEMID", false);

        private readonly string name;
        private readonly bool succeeded;

        private ResultID(string name, bool succeeded)
        {
            this.name = name;
            this.succeeded = succeeded;
        }

        public bool Succeeded() { return succeeded; }

        public override string ToString() { return name; }
    }

    public class ItemIdentifier
    {
        public ItemIdentifier() { }

        public ItemIdentifier(ItemIdentifier item)
        {
            ItemName = item.ItemName;
            ClientHandle = item.ClientHandle;
            ServerHandle = item.ServerHandle;
            DecimalDigit = item.DecimalDigit;
            DeviceByte = item.DeviceByte;
        }

        public string ItemName { get; set; }
        public object ClientHandle { get; set; }
        public object ServerHandle { get; set; }

        /// <summary>the point's decimal places and kind (DeviceByte), handed back with each value of it</summary>
        public int DecimalDigit { get; set; }
        public int DeviceByte { get; set; }
    }

    public class IdentifiedResult : ItemIdentifier
    {
        internal IdentifiedResult(ItemIdentifier item, ResultID result) : base(item) { ResultID = result; }

        public ResultID ResultID { get; set; }
    }
}

namespace Opc.Da
{
    public class Item : ItemIdentifier
    {
    }

    public struct Quality
    {
        internal static readonly Quality Good = new Quality("good");
        internal static readonly Quality Bad = new Quality("bad");

        private readonly string name;

        private Quality(string name) { this.name = name; }

        public override string ToString() { return name; }
    }

    public class ItemValue : ItemIdentifier
    {
        public ItemValue(ItemIdentifier item) : base(item) { }

        public object Value { get; set; }
        public Quality Quality { get; set; }
    }

    public class ItemValueResult : ItemValue
    {
        internal ItemValueResult(ItemIdentifier item) : base(item) { }

        public ResultID ResultID { get; set; }
    }

    public class SubscriptionState
    {
        public string Name { get; set; }
        public object ServerHandle { get; set; }
        public object ClientHandle { get; set; }
        public bool Active { get; set; }
        public int UpdateRate { get; set; }
        public float Deadband { get; set; }
        public string Locale { get; set; }
    }

    public delegate void DataChangedEventHandler(object subscriptionHandle, object requestHandle, ItemValueResult[] values);
    public delegate void ReadCompleteEventHandler(object requestHandle, ItemValueResult[] results);
    public delegate void WriteCompleteEventHandler(object requestHandle, IdentifiedResult[] results);

    /// <summary>
    /// One connection to a server of this machine; the item values belong to the server name.
    /// </summary>
    public class Server : Opc.Server
    {
        /// <summary>item values by server name, then item name</summary>
        private static readonly Dictionary<string, Dictionary<string, object>> values = new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<Subscription> subscribed = new List<Subscription>();
        private static readonly object Gate = new object();

        internal bool Connected;

        internal Server(string name) { Name = name; }

        /// <summary>the servers here never shut down, so this is never raised</summary>
        public event ServerShutdownEventHandler ServerShutdown;

        public List<Subscription> Subscriptions { get; } = new List<Subscription>();

        public void Connect() { Connected = true; }

        public void Disconnect()
        {
            Connected = false;
            Subscriptions.ForEach(s => s.Dispose());
            Subscriptions.Clear();
        }

        public Subscription CreateSubscription(SubscriptionState state)
        {
            if (!Connected) throw new InvalidOperationException("not connected to " + Name);
            Subscription subscription = new Subscription(this, state);
            Subscriptions.Add(subscription);
            lock (Gate) subscribed.Add(subscription);
            return subscription;
        }

        public void CancelSubscription(Subscription subscription) { subscription.State.Active = false; }

        internal static void Unsubscribe(Subscription subscription) { lock (Gate) subscribed.Remove(subscription); }

        internal object Read(string itemName)
        {
            object value = null;
            lock (Gate) if (values.ContainsKey(Name)) values[Name].TryGetValue(itemName, out value);
            return value;
        }

        /// <summary>
        /// Keeps each value in its item's kind; the subscriptions of this server name that hold a
        /// changed item are told of it.
        /// </summary>
        internal IdentifiedResult[] Write(ItemValue[] items)
        {
            List<IdentifiedResult> results = new List<IdentifiedResult>();
            HashSet<string> changed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            lock (Gate)
            {
                if (!values.ContainsKey(Name)) values[Name] = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (ItemValue item in items)
                {
                    object value, old;
                    try { value = As(item.Value, item.DeviceByte); }
                    catch (Exception) { results.Add(new IdentifiedResult(item, ResultID.E_BADTYPE)); continue; }
                    if (!values[Name].TryGetValue(item.ItemName, out old) || !Equals(old, value)) changed.Add(item.ItemName);
                    values[Name][item.ItemName] = value;
                    results.Add(new IdentifiedResult(item, ResultID.S_OK));
                }
                foreach (Subscription s in subscribed.Where(s => string.Equals(s.Server.Name, Name, StringComparison.OrdinalIgnoreCase)))
                {
                    Item[] hit = s.Items.Where(i => changed.Contains(i.ItemName)).ToArray();
                    if (hit.Length > 0) s.Post(() => s.Changed(null, hit));
                }
            }
            return results.ToArray();
        }

        internal static object As(object value, int deviceByte)
        {
            if (value == null || deviceByte == 99) return value;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            bool bit;
            switch (deviceByte)
            {
                case 0: return bool.TryParse(text, out bit) ? bit : decimal.Parse(text, CultureInfo.InvariantCulture) != 0;
                case 1:
                case 2: return value is bool ? ((bool)value ? 1 : 0) : (int)Math.Round(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
                default: return text;
            }
        }
    }

    public class Subscription : IDisposable
    {
        internal readonly Server Server;
        internal readonly SubscriptionState State;
        private Task callbacks = Task.FromResult(0);
        private DataChangedEventHandler dataChanged;
        private int serverHandles;

        internal Subscription(Server server, SubscriptionState state)
        {
            Server = server;
            State = state;
            Items = new Item[0];
        }

        public string Name { get { return State.Name; } }

        public Item[] Items { get; private set; }

        /// <summary>a new handler is told every item's value first</summary>
        public event DataChangedEventHandler DataChanged
        {
            add { dataChanged += value; Post(() => Changed(null, Items)); }
            remove { dataChanged -= value; }
        }

        public void AddItems(Item[] items)
        {
            foreach (Item item in items) item.ServerHandle = ++serverHandles;
            Items = Items.Concat(items).ToArray();
        }

        public IdentifiedResult[] Write(ItemValue[] items) { return Server.Write(items); }

        public IdentifiedResult[] Write(ItemValue[] items, object requestHandle, WriteCompleteEventHandler callback, out IRequest request)
        {
            request = new Request();
            Post(() => callback(requestHandle, Server.Write(items)));
            return items.Select(i => new IdentifiedResult(i, ResultID.S_OK)).ToArray();
        }

        public ItemValueResult[] Read(Item[] items)
        {
            return items.Select(i =>
            {
                if (i == null) return new ItemValueResult(new ItemIdentifier()) { ResultID = ResultID.E_UNKNOWNITEMID };
                object value = Server.Read(i.ItemName);
                return new ItemValueResult(i) { Value = Server.As(value, i.DeviceByte), Quality = value == null ? Quality.Bad : Quality.Good, ResultID = ResultID.S_OK };
            }).ToArray();
        }

        public IdentifiedResult[] Read(Item[] items, object requestHandle, ReadCompleteEventHandler callback, out IRequest request)
        {
            request = new Request();
            Post(() => callback(requestHandle, Read(items)));
            return items.Select(i => new IdentifiedResult(i ?? new ItemIdentifier(), ResultID.S_OK)).ToArray();
        }

        public void Refresh()
        {
            Post(() => Changed(null, Items));
        }

        public void Refresh(object requestHandle, out IRequest request)
        {
            request = new Request();
            Post(() => Changed(requestHandle, Items));
        }

        public void Dispose()
        {
            dataChanged = null;
            Server.Unsubscribe(this);
        }

        internal void Changed(object requestHandle, Item[] items)
        {
            DataChangedEventHandler handler = dataChanged;
            if (handler != null && State.Active && Server.Connected) handler(State.ClientHandle, requestHandle, Read(items));
        }

        /// <summary>the callbacks of one subscription run on the thread pool, one after another</summary>
        internal void Post(Action callback)
        {
            lock (this) callbacks = callbacks.ContinueWith(t => callback(), TaskScheduler.Default);
        }

        private class Request : IRequest
        {
        }
    }
}

namespace OpcCom
{
    public class ServerEnumerator : Opc.IDiscovery
    {
        /// <summary>
        /// The DA servers named in OPCDA_SERVERS, when the host is this machine; none elsewhere.
        /// </summary>
        public Opc.Server[] GetAvailableServers(Opc.Specification specification, string host, Opc.ConnectData connectData)
        {
            bool here = string.IsNullOrEmpty(host) || host == "localhost" || host == "127.0.0.1" || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            if (specification != Opc.Specification.COM_DA_20 || !here) return new Opc.Server[0];
            return (Environment.GetEnvironmentVariable("OPCDA_SERVERS") ?? "").Split(';').Select(n => n.Trim()).Where(n => n != "")
                .Select(n => (Opc.Server)new Opc.Da.Server(n)).ToArray();
        }
    }
}
