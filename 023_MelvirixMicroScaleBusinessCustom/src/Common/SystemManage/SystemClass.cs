using DeviceService;
using DeviceService.Device;

namespace Melvirix.MicroScale.Business.Common.SystemManage
{
    public static class SystemClass
    {
        /// <summary>
        /// 子系统设定: the PLC server and its channels, handed in by the station program before a
        /// scale is created. A scale finds its own channel by line number in IDeviceService.ListItems.
        /// </summary>
        public static class SubsystemSetting
        {
            public static DeviceServer IDeviceService { get; set; }

            public static ISubServer ISubServer { get; set; }
        }
    }
}
