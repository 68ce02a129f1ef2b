/*
 * Holds delegate types for raw-byte, text and send callbacks, and for PLC replies delivered as
 * address-to-value maps.
 */
using System.Collections.Generic;

namespace FatekRS232DeviceService.NetWork
{
    public class ReceiveEvent
    {
        public delegate void DataReceivedHandler(object sender, byte[] data);
        public delegate void StringDataReceivedHandler(object sender, string data);
        public delegate bool DataSendHandler(byte[] data);

        public delegate void PLCRespondHandler(object sender, Dictionary<string, string> pointValue);
    }
}
