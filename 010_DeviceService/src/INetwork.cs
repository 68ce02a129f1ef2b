/*
 * Declares the client-facing contracts for the device service. INetServer creates network groups,
 * special groups, monitors and handshakes for a Group of Items. INetGroup reads and writes runs of
 * consecutive bit or byte addresses and answers through completion events. IOPCServer connects to
 * a remote server, then creates, finds or removes named IOPCGroup instances, which read and write
 * items synchronously or asynchronously.
 */
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork;
using System;

namespace DeviceService
{
    /// <summary>
    /// 客户端需要继承INetGroup
    /// </summary>
    public interface INetGroup
    {
        Group<Item> DeviceGroup { get; set; }
        

        /// <summary>
        /// Read and write completions arrive as a dictionary. For reads it maps each address to its
        /// value; for writes it maps the start address to a status code.
        /// </summary>
        event ReceiveEvent.PLCRespondHandler ReadSeriesBitDataComplete;
        event ReceiveEvent.PLCRespondHandler ReadSeriesByteDataComplete;
        event ReceiveEvent.PLCRespondHandler WriteSeriesBitDataComplete;
        event ReceiveEvent.PLCRespondHandler WriteSeriesByteDataComplete;
        event ReceiveEvent.PLCloopBackHandler LoopBackComplete;


        /// <summary>
        /// StartItem gives the first address of the run. TransactionID is passed in by the caller
        /// alongside the request.
        /// </summary>
        void ReadSeriesBit(Item StartItem, int TransactionID); //当读连续地址时请调用这个方法
        void ReadSeriesByte(Item StartItem, int TransactionID); //当读连续地址时请调用这个方法
        void WriteSeriesBit(Item StartItem, bool[] ItemValues, int TransactionID); //当写连续地址时请调用这个方法
        /// <summary>
        /// Byte values are passed as strings, while bit writes take bools.
        /// </summary>
        void WriteSeriesByte(Item StartItem, string[] ItemValues, int TransactionID); //当写连续地址时请调用这个方法
        void LoopBack(string loopBackCurrent, int TransactionID);
    }



    /// <summary>
    /// 客户端需要继承INetServer
    /// </summary>
    public interface INetServer
    {
        INetGroup CreateGroup();
        /// <summary>
        /// Returns object rather than INetGroup, so the caller must cast the result to whatever
        /// interface the implementation supplies.
        /// </summary>
        object CreateSpecialGroup();
        INetGroup CreateGroup(Group<Item> DeviceGroup);
        object CreateSpecialGroup(Group<Item> DeviceGroup);
        IMonitorDevice CreateMonitor(string LogName);
        IPCRequestHandshake CreatePCRequestHandshake(Group<Item> Group);
        IPLCRepuestHandshake CreatePLCRepuestHandshake(Group<Item> Group);
    }


    /// <summary>
    /// 提供客户端OPC Server的方法接口
    /// </summary>
    public interface IOPCServer
    {
        event ReceiveEvent.GlobalDataChangeEventHandler GlobalDataChange;
        event ReceiveEvent.ServerShutDownArgs ServerShutDown;
        /// <summary>
        /// Settable as well as readable, so the flag can differ from the result of the last
        /// ConnectRemoteServer or DisConnectRemoteServer call.
        /// </summary>
        bool ConnectionStatus { get; set; }
        bool ConnectRemoteServer(DeviceService.Device.DeviceServer DeviceServer);
        bool DisConnectRemoteServer();
        IOPCGroup CreateGroup(Group<Item> Group, ReceiveEvent.DataChangeEventHandler DataChange);
        /// <summary>
        /// This overload takes a Channel plus a GroupName in place of a single Group. The handshake
        /// overloads further down follow the same pattern.
        /// </summary>
        IOPCGroup CreateGroup(Channel<Group<Item>> Channel, string GroupName, ReceiveEvent.DataChangeEventHandler DataChange);
        bool RemoveGroup(string GroupName);
        bool ExistGroup(string GroupName);
        IMonitorDevice CreateMonitor(string LogName);
        IPCRequestHandshake CreatePCRequestHandshake(Group<Item> Group);
        IPLCRepuestHandshake CreatePLCRepuestHandshake(Group<Item> Group);
        IPCRequestHandshake CreatePCRequestHandshake(Channel<Group<Item>> Channel, string GroupName);
        IPLCRepuestHandshake CreatePLCRepuestHandshake(Channel<Group<Item>> Channel, string GroupName);

    }

    /// <summary>
    /// OPC 群組(OPC Group)的方法接口
    /// </summary>
    public interface IOPCGroup : IDisposable
    {
        string GroupName { get; set; }
        Group<Item> DeviceGroup { get; set; }
        event ReceiveEvent.AsyncReadCompleteEventHandler AsyncReadComplete;
        event ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;
        Item[] SyncWrite(Item[] ItemValues);
        Item[] SyncRead(Item[] ItemValues);
        void AsyncWrite(Item[] ItemValues, object requestHandle);
        void AsyncRead(Item[] ItemValues, object requestHandle);
        void Refresh();
        /// <summary>
        /// The requestHandle overload lets a caller tell its own refresh apart when results come
        /// back through the asynchronous events.
        /// </summary>
        void Refresh(object requestHandle);
        bool ResetDeviceGroupValue();
    }
}
