using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork;

namespace DeviceService
{
    /// <summary>
    /// 子服务器 (a PLC driver, such as NorteFen's Fatek, FX3U and Q servers): groups of points
    /// and handshakes are created from it
    /// </summary>
    public interface ISubServer
    {
        ISubGroup CreateGroup(Group<Item> Group);
        ISubGroup CreateGroup(Channel<Group<Item>> Channel, string GroupName);
        IPCRequestHandshake CreatePCRequestHandshake(Group<Item> Group);
        IPCRequestHandshake CreatePCRequestHandshake(Channel<Group<Item>> Channel, string GroupName);
        IPLCRepuestHandshake CreatePLCRepuestHandshake(Group<Item> Group);
        IPLCRepuestHandshake CreatePLCRepuestHandshake(Channel<Group<Item>> Channel, string GroupName);
    }

    /// <summary>
    /// 子服务器的测点组
    /// </summary>
    public interface ISubGroup
    {
        Group<Item> DeviceGroup { get; set; }
        event ReceiveEvent.AsyncReadCompleteEventHandler AsyncReadComplete;
        event ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;
        event ReceiveEvent.DataChangedEventHandler DataChanged;
        void AsyncWrite(Item[] ItemValues, object requestHandle);
        void AsyncRead(Item[] ItemValues, object requestHandle);
        bool ResetDeviceGroupValue();
    }
}
