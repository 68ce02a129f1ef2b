/*
 * Builds, in a static constructor that runs once on first use of the class, two parallel trees of
 * services, groups and devices from DeviceSettings.xml in the program's base directory, and loads
 * the word-code groups from B_WordBank. Each DeviceService element yields one entry in
 * listDeviceServices and one in listDeviceServices_1, with matching groups and devices in the same
 * order. Failures are logged rather than thrown, and the word-code load runs even if the XML load
 * fails.
 */
using System.Collections.Generic;
using System.Xml;
using AutoScale.BLL;
using AutoScale.Model.XML;

namespace AutoScale.Business.Common.SystemClass
{
    using DeviceService = AutoScale.BarcodePrint.SystemClass.DeviceService;
    using Group = AutoScale.BarcodePrint.SystemClass.Group;
    using Device = AutoScale.BarcodePrint.SystemClass.Device;

    /// <summary>
    /// The station's device points from DeviceSettings.xml beside the program, as 014's
    /// DeviceService/Group/Device (listDeviceServices) and as the PLC drivers' (010)
    /// DeviceService.Device types (listDeviceServices_1), and the word-code groups the
    /// system-setting screen shows. Loaded once, on first use.
    /// </summary>
    public class LoadDeviceXml
    {
        /// <summary>
        /// Filled by the static constructor; here Port is kept as the attribute's string.
        /// </summary>
        public static List<DeviceService> listDeviceServices = new List<DeviceService>();

        /// <summary>
        /// Holds the same services as listDeviceServices in the same order, but Port is parsed as
        /// an int and each device carries the optional extra attributes.
        /// </summary>
        public static List<global::DeviceService.Device.DeviceService> listDeviceServices_1 = new List<global::DeviceService.Device.DeviceService>();

        public static List<WordCodeGroupModel> listWordCodeGroupModels = new List<WordCodeGroupModel>();

        /// <summary>
        /// Reads an optional integer attribute, and an absent one gives 0, so a device without
        /// DecimalDigit gets 0. A present but non-numeric value makes int.Parse throw, which ends
        /// the whole XML load at the catch below.
        /// </summary>
        private static int IntOf(XmlNode node, string attribute)
        {
            return node.Attributes[attribute] == null ? 0 : int.Parse(node.Attributes[attribute].Value);
        }

        static LoadDeviceXml()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With a null XmlResolver, Load does not resolve external entities or DTDs that
                // the file references.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(System.AppDomain.CurrentDomain.BaseDirectory + "\\DeviceSettings.xml");
                // GetElementsByTagName finds DeviceService elements at any depth, while groups and
                // devices are taken only as direct children through SelectNodes.
                foreach (XmlNode serviceElement in xmlDoc.DocumentElement.GetElementsByTagName("DeviceService"))
                {
                    global::DeviceService.Device.DeviceService service1 = new global::DeviceService.Device.DeviceService();
                    service1.listGroups = new List<global::DeviceService.Device.Group>();
                    // These attributes are required, and a missing one throws on .Value. The catch
                    // then keeps the earlier services and drops this one and all later ones.
                    service1.IP = serviceElement.Attributes["IP"].Value;
                    service1.Port = int.Parse(serviceElement.Attributes["Port"].Value);
                    service1.StationNo = serviceElement.Attributes["StationNo"].Value;
                    service1.Name = serviceElement.Attributes["Name"].Value;
                    DeviceService deviceService = new DeviceService();
                    deviceService.listGroups = new List<Group>();
                    deviceService.IP = serviceElement.Attributes["IP"].Value;
                    deviceService.Port = serviceElement.Attributes["Port"].Value;
                    deviceService.StationNo = serviceElement.Attributes["StationNo"].Value;
                    deviceService.Name = serviceElement.Attributes["Name"].Value;
                    foreach (XmlNode groupElement in serviceElement.SelectNodes("Group"))
                    {
                        global::DeviceService.Device.Group group1 = new global::DeviceService.Device.Group();
                        group1.listDevices = new List<global::DeviceService.Device.Device>();
                        group1.Name = groupElement.Attributes["Name"].Value;
                        // Sort is optional and becomes an empty string when absent.
                        group1.Sort = groupElement.Attributes["Sort"] == null ? "" : groupElement.Attributes["Sort"].Value;
                        Group group = new Group();
                        group.listDevices = new List<Device>();
                        group.Name = groupElement.Attributes["Name"].Value;
                        group.Sort = groupElement.Attributes["Sort"] == null ? "" : groupElement.Attributes["Sort"].Value;
                        foreach (XmlNode deviceElement in groupElement.SelectNodes("Device"))
                        {
                            Device device = new Device();
                            device.IO_Address = deviceElement.Attributes["IO_Address"].Value;
                            device.Length = int.Parse(deviceElement.Attributes["Length"].Value);
                            device.Title = deviceElement.Attributes["Title"].Value;
                            device.Step = int.Parse(deviceElement.Attributes["Step"].Value);
                            group.listDevices.Add(device);
                            global::DeviceService.Device.Device device1 = new global::DeviceService.Device.Device();
                            device1.IO_Address = device.IO_Address;
                            device1.Length = device.Length;
                            device1.Title = device.Title;
                            device1.Step = device.Step;
                            // Only the driver-side device gets these extra fields.
                            device1.DecimalDigit = IntOf(deviceElement, "DecimalDigit");
                            device1.DataType = IntOf(deviceElement, "DataType");
                            device1.Byte = IntOf(deviceElement, "Byte");
                            device1.ClientHandle = IntOf(deviceElement, "ClientHandle");
                            device1.Type = IntOf(deviceElement, "Type");
                            // LanguageCode stays null, not empty, when the attribute is absent.
                            device1.LanguageCode = deviceElement.Attributes["LanguageCode"] == null ? null : deviceElement.Attributes["LanguageCode"].Value;
                            group1.listDevices.Add(device1);
                        }
                        deviceService.listGroups.Add(group);
                        service1.listGroups.Add(group1);
                    }
                    // Both trees are appended together only after all of the service's groups have
                    // parsed, so the two lists stay aligned.
                    listDeviceServices.Add(deviceService);
                    listDeviceServices_1.Add(service1);
                }
            }
            catch (System.Exception ex)
            {
                // The error is logged, not rethrown, so a missing or malformed file leaves the
                // lists partly filled instead of failing type initialization.
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
            try
            {
                // On failure, listWordCodeGroupModels keeps its empty initial list.
                listWordCodeGroupModels = new B_WordBank().GetWordCodeGroupDetail();
            }
            catch (System.Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
    }
}
