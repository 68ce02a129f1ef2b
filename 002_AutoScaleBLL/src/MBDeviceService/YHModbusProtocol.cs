using System;

namespace MBDeviceService
{
    /// <summary>
    /// YH controller variant: framing, sending and timeout are inherited; the custom function code
    /// (0x41) is sent as by ModbusProtocol_2 and the request frame sent is returned as hex text.
    /// </summary>
    public class YHModbusProtocol : ModbusProtocol_2
    {
        public YHModbusProtocol()
            : base() { }

        public new string TxCustomFunCode(string IP, int Port, string StationNo, CommandCode CommandCode, string StartPoint = "01", int Length = 1)
        {
            MBDeviceService.Operation.Mtd Modbus = new MBDeviceService.Operation.Mtd();
            Modbus.TransFlag = ((int)CommandCode).ToString("X2").PadRight(4, '0');
            Modbus.StationFlag = int.Parse(StationNo).ToString("X2");
            Modbus.FunctionCode = ((int)CommandCode).ToString("X2");
            byte[] requestPDU = Modbus.GetRequestPDU(int.Parse(StartPoint).ToString("X4") + Length.ToString("X4"));

            base.TxCustomFunCode(IP, Port, StationNo, CommandCode, StartPoint, Length);
            return BitConverter.ToString(requestPDU).Replace("-", "");
        }
    }
}
