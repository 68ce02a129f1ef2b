/*
 * Keeps the header fields of a Modbus TCP frame as hex text and turns them, plus a given body,
 * into a reply frame. The header text and the body are joined and then converted to bytes.
 */
using MBDeviceService.Operation;

namespace ModbusTCP.DORRIVIO
{
    public class ModbusProtocolClass
    {
        public string TransFlag { get; set; }
        public string ProtocolFlag { get; set; }
        public string DataLength { get; set; }
        public string UnitFlag { get; set; }
        public string FunctionCode { get; set; }
        public int BgnAddress { get; set; }
        public int AddressQty { get; set; }
        public string ReplyDataLength { get; set; }
        public string WriteSingleAddress { get; set; }
        public string WriteSingleHexValue { get; set; }
        public int WriteMultiAddrDataLength { get; set; }
        public string WriteMultiHexValue { get; set; }

        public byte[] GetReplyADU(string strPDU)
        {
            try
            {
                // The body has two hex characters per byte, and 2 is added for the unit and
                // function fields. For example, a 6-character body gives 3 + 2 = 5, which is
                // written as "0005".
                ReplyDataLength = string.Format("{0:X4}", strPDU.Length / 2 + 2);
                // Fields are joined in frame order as plain text, so each must already be hex of
                // the right width.
                string strADU = string.Format("{0}{1}{2}{3}{4}{5}", TransFlag, ProtocolFlag, ReplyDataLength, UnitFlag, FunctionCode, strPDU);
                return FunctionHelper.GetIns().StringToHexByte(strADU);
            }
            catch
            {
                throw;
            }
        }
    }
}
