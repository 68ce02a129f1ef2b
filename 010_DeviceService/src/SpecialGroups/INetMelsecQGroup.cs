/*
 * Declares byte read, byte write and bit write at caller-chosen addresses that need not be
 * consecutive. Each method has a matching completion event with a PLCRespondHandler dictionary.
 */
using DeviceService.Device;
using System.Collections.Generic;
using DeviceService.NetWork;
namespace DeviceService.SpecialGroups
{
    public interface INetMelsecQGroup
    {
        event ReceiveEvent.PLCRespondHandler ReadRandomByteDataComplete; //针对user自行安排address 必须用此函式去做Byte读取
        void ReadRandomByte(List<Item> ItemValues, int TransactionID);//针对user自行安排address 必须用此函式去做Byte读取

        event ReceiveEvent.PLCRespondHandler WriteRandomByteDataComplete;//针对user自行安排address 必须用此函式去做Byte写入
        void WriteRandomByte(List<Item> ItemValues, int TransactionID);//针对user自行安排address 必须用此函式去做Byte写入

        /// <summary>
        /// At scattered addresses, bits can only be written here; there is no matching random bit
        /// read.
        /// </summary>
        event ReceiveEvent.PLCRespondHandler WriteRandomBitDataComplete;//针对user自行安排address 必须用此函式去做Bit写入
        void WriteRandomBit(List<Item> ItemValues, int TransactionID);//针对user自行安排address 必须用此函式去做Bit写入
    }
}
