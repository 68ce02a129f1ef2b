using System;
using System.Collections.Generic;

namespace DeviceService.Device
{
    public enum CommunicationService
    {
        ETHERNET = 0,
        SERIALPORT = 1,
        OPC = 2
    }

    /// <summary>
    /// 设备连接信息类 (one PLC of DeviceSettings.xml: where it is and its groups of points)
    /// </summary>
    public class DeviceService : IDisposable
    {
        public string IP { get; set; }
        public int Port { get; set; }
        public string StationNo { get; set; }
        public string Name { get; set; }
        public List<Group> listGroups { get; set; }

        public void Dispose()
        {
            listGroups = null;
        }
    }

    /// <summary>
    /// 设备组织类
    /// </summary>
    public class Group : IDisposable
    {
        public string Name { get; set; }
        public string Sort { get; set; }
        public List<Device> listDevices { get; set; }

        public void Dispose()
        {
            listDevices = null;
        }
    }

    /// <summary>
    /// 设备类 (one PLC point: its address and how its value is read)
    /// </summary>
    public class Device : IDisposable
    {
        public string IO_Address { get; set; }
        public int Length { get; set; }
        public string Title { get; set; }
        public int Step { get; set; }
        public int DecimalDigit { get; set; }
        public int DataType { get; set; }
        public int Byte { get; set; }
        public int ClientHandle { get; set; }
        public string LanguageCode { get; set; }
        public int Type { get; set; }
        /// <summary>how the point is reached (MicroScaleMS_Old's real-time weighing asks it)</summary>
        public CommunicationService CommunicationService { get; set; }
        /// <summary>
        /// Last values read for this point, keyed by address
        /// </summary>
        public Dictionary<string, string> AddressValue { get; set; }

        public void Dispose()
        {
            AddressValue = null;
        }
    }

    /// <summary>
    /// 测点 (one point of a driver group)
    /// </summary>
    public class Item : IDisposable
    {
        public string ItemID { get; set; }
        public int ClientHandle { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool ResultID { get; set; }
        public int DecimalDigit { get; set; }
        public int Byte { get; set; }
        public string Type { get; set; }
        public string WordCode { get; set; }

        /// <summary>as the OPC server reported them (015)</summary>
        public string Quality { get; set; }
        public int ServerHandle { get; set; }
        public byte[] BinaryValue { get; set; }

        /// <summary>a bit point's value; setting it sets Value to "1" or "0"</summary>
        public bool BooleanValue
        {
            get { return Value == "1" || string.Equals(Value, "true", StringComparison.OrdinalIgnoreCase); }
            set { Value = value ? "1" : "0"; }
        }

        /// <summary>
        /// The raw number the PLC holds; callers scale it by DecimalDigit
        /// </summary>
        public double DecimalValue
        {
            get
            {
                double d;
                double.TryParse(Value, out d);
                return d;
            }
            set { Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }

        public void Dispose()
        {
            Value = null;
        }
    }

    /// <summary>
    /// 测点组
    /// </summary>
    public class Group<T> : IDisposable
    {
        public string Name { get; set; }
        public List<T> ListItems { get; set; }
        public int TransactionID { get; set; }
        public int UpdateRate { get; set; }
        public bool DataChange { get; set; }
        public string SubscriptionHandle { get; set; }

        public void Dispose()
        {
            ListItems = null;
        }
    }

    /// <summary>
    /// 通道 (one production line of groups)
    /// </summary>
    public class Channel<T> : IDisposable
    {
        public string Name { get; set; }
        public string LineNo { get; set; }
        public List<T> ListItems { get; set; }

        public void Dispose()
        {
            ListItems = null;
        }
    }

    /// <summary>
    /// 设备服务 (the server a driver connects to)
    /// </summary>
    public class DeviceServer
    {
        public string ServerName { get; set; }
        public string RemoteIP { get; set; }
        public int RemotePort { get; set; }
        public int StationNo { get; set; }
        public List<Channel<Group<Item>>> ListItems { get; set; }
    }
}
