/*
 * Declares two callback delegate types: one passes string-keyed point values, the other a raw
 * string.
 */
using System.Collections.Generic;


namespace MBDeviceService
{
    /// <summary>
    /// modbus响应数据事件
    /// </summary>
    public class ModbusReceiveEvent
    {
        public delegate void MDRespondHandler(object sender, Dictionary<string, string> pointValue);
        public delegate void StringDataReceivedHandler(object sender, string data);
    }
}
