using System.Collections.Generic;
using MBDeviceService;
using DeviceService.Device;
using PCManualScale.Model;

namespace PCManualScale.CustomIOTemplate
{
    using DeviceService = global::DeviceService.Device.DeviceService;

    /// <summary>
    /// 手工称IO模块: lights and confirm input on a Modbus TCP IO module (deviceService IP, Port,
    /// StationNo; coil and input points in IO_Address).
    /// </summary>
    public class IOManualScale : ManualScale
    {
        /// <summary>
        /// Reads and writes use separate protocol objects, and only readProtocol's completion event
        /// is handled.
        /// </summary>
        private ModbusProtocol_2 readProtocol = new ModbusProtocol_2();
        private ModbusProtocol_2 writeProtocol = new ModbusProtocol_2();

        public IOManualScale(SystemSetting _systemSetting, DeviceService _deviceService) : base(_systemSetting, _deviceService)
        {
            // Subscribed before StartRead, so the first completed read already has a handler.
            readProtocol.ReadSeriesDataComplete += ReadProtocol_ReadSeriesDataComplete;
            StartRead();
        }

        private void ReadProtocol_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            string value;
            // Only the confirm point is used, and other points in the reply are ignored. "1" means
            // confirmed; any other value reports false.
            if (confirmDevice != null && pointValue != null && pointValue.TryGetValue(confirmDevice.IO_Address, out value))
                OnConfirmRead(value == "1");
        }

        protected override void ReadConfirm()
        {
            // With no confirm device configured nothing is read, so OnConfirmRead is never raised.
            if (confirmDevice != null)
                readProtocol.ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ReadBoolInput, confirmDevice.IO_Address, 1);
        }

        protected override void WriteLight(Device device, bool on)
        {
            writeProtocol.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.FoceCoil, device.IO_Address, new string[] { on ? "1" : "0" });
        }
    }
}
