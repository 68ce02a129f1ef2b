/*
 * Declares read and write at caller-chosen addresses that need not be consecutive. Each finishes
 * by raising its own event with a PLCRespondHandler dictionary.
 */
using DeviceService.Device;
using System.Collections.Generic;
using DeviceService.NetWork;
namespace DeviceService.SpecialGroups
{
    /// <summary>
    /// 客户端需要继承INetFatekGroup
    /// </summary>
    public interface INetFatekGroup
    {
        event ReceiveEvent.PLCRespondHandler ReadRandomDataComplete;
        void ReadRandom(List<Item> ItemValues, int TransactionID);//針對user自行安排address 必須用此函式去做讀取
        event ReceiveEvent.PLCRespondHandler WriteRandomDataComplete;
        void WriteRandom(List<Item> ItemValues, int TransactionID);//針對user自行安排address 必須用此函式去做寫入
    }
}
