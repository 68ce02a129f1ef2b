using System.Collections.Generic;
using FatekRS232DeviceService;
using MBDeviceService.Operation.NetWork;
using DeviceService.Device;
using PCManualScale.Model;

namespace PCManualScale.CustomIOTemplate
{
    using DeviceService = global::DeviceService.Device.DeviceService;

    /// <summary>
    /// 手工称PLC: lights and confirm input on a Fatek PLC over the PLC serial port (station
    /// from deviceService.StationNo; points such as Y0001 and X0001 in IO_Address).
    /// </summary>
    public class PLCManualScale : ManualScale
    {
        private FatekRS232Protocol readProtocol = new FatekRS232Protocol();
        private FatekRS232Protocol writeProtocol = new FatekRS232Protocol();
        /// <summary>
        /// netServer holds the serial settings and station, and both protocol objects are given it
        /// on every call.
        /// </summary>
        private NetServer netServer = new NetServer();

        public PLCManualScale(SystemSetting _systemSetting, DeviceService _deviceService) : base(_systemSetting, _deviceService)
        {
            // The serial settings are copied once here, so later changes to systemSetting have no
            // effect on this instance.
            netServer.PortName = systemSetting.PLCSerialPort.PortName;
            netServer.BaudRate = systemSetting.PLCSerialPort.BaudRate;
            netServer.Parity = systemSetting.PLCSerialPort.Parity;
            netServer.DataBits = systemSetting.PLCSerialPort.DataBits;
            netServer.StopBits = systemSetting.PLCSerialPort.StopBits;
            // int.Parse throws when StationNo is not a whole number, so construction fails before
            // StartRead.
            netServer.StationNo = int.Parse(deviceService.StationNo);
            // Subscribed before StartRead, so the first completed read already has a handler.
            readProtocol.ReadSeriesDataComplete += ReadProtocol_ReadSeriesDataComplete;
            StartRead();
        }

        private void ReadProtocol_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            string value;
            // Only the confirm point's value counts; "1" means confirmed.
            if (confirmDevice != null && pointValue != null && pointValue.TryGetValue(confirmDevice.IO_Address, out value))
                OnConfirmRead(value == "1");
        }

        protected override void ReadConfirm()
        {
            if (confirmDevice != null)
                readProtocol.ReadSeriesData(netServer, CommandCode.MultiPointStateReading, confirmDevice.IO_Address, 1);
        }

        protected override void WriteLight(Device device, bool on)
        {
            writeProtocol.WriteSeriesData(netServer, CommandCode.MultiPointStateWrite, device.IO_Address, new string[] { on ? "1" : "0" });
        }
    }
}
