/*
 * Builds, on first use of the class, a tree of Modbus device services from the attributes of
 * DeviceSettings.xml, each service with its groups and each group with its devices. The label
 * layouts are not loaded here; each access reads them from the barcode print part's own loader.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PrintBarcode = AutoScale.BarcodePrint.SystemClass.PrintBarcode;

namespace MODBUS.MicroScale.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// 设备设定: the Modbus device services of DeviceSettings.xml in the application base
    /// directory, loaded once on first use, and the label layouts of the barcode print part.
    /// </summary>
    public class LoadDeviceXml
    {
        /// <summary>
        /// Filled only by the static constructor. A parse error ends loading, so services completed
        /// before it stay in the list and later ones are absent.
        /// </summary>
        public static List<DeviceService> listDeviceServices = new List<DeviceService>();

        public static List<PrintBarcode> printBarcodes
        {
            get { return AutoScale.BarcodePrint.SystemClass.LoadDeviceXml.printBarcodes; }
        }

        static LoadDeviceXml()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(AppDomain.CurrentDomain.BaseDirectory + "DeviceSettings.xml");
                // GetElementsByTagName searches all descendants, so DeviceService elements at any
                // depth are taken in document order. A missing attribute reads as an empty string.
                foreach (XmlElement ds in doc.DocumentElement.GetElementsByTagName("DeviceService"))
                {
                    DeviceService deviceService = new DeviceService();
                    deviceService.IP = ds.GetAttribute("IP");
                    deviceService.Port = ds.GetAttribute("Port");
                    deviceService.StationNo = ds.GetAttribute("StationNo");
                    deviceService.Name = ds.GetAttribute("Name");
                    // Without its own ModbusModuleIP, the module is addressed at the service's IP.
                    deviceService.ModbusModuleIP = ds.HasAttribute("ModbusModuleIP") ? ds.GetAttribute("ModbusModuleIP") : deviceService.IP;
                    deviceService.listGroups = new List<Group>();
                    foreach (XmlElement g in ds.GetElementsByTagName("Group"))
                    {
                        Group group = new Group { Name = g.GetAttribute("Name"), Sort = g.GetAttribute("Sort"), listDevices = new List<Device>() };
                        foreach (XmlElement d in g.GetElementsByTagName("Device"))
                        {
                            // Length must be an integer or int.Parse throws and loading stops;
                            // Step is 0 when absent.
                            group.listDevices.Add(new Device
                            {
                                IO_Address = d.GetAttribute("IO_Address"),
                                Length = int.Parse(d.GetAttribute("Length")),
                                Title = d.GetAttribute("Title"),
                                Step = d.HasAttribute("Step") ? int.Parse(d.GetAttribute("Step")) : 0
                            });
                        }
                        deviceService.listGroups.Add(group);
                    }
                    listDeviceServices.Add(deviceService);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
    }
}
