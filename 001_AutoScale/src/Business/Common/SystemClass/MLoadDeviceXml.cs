/*
 * Reads the device layout from a DeviceSettings.xml file and turns it into a static, shared list
 * of DeviceService entries, each holding its groups, and each group its devices. The static
 * constructor runs the load once, the first time the class is used, so callers simply read
 * listDeviceServices. Any failure is logged and swallowed, and the list keeps whatever was added
 * before the error.
 */
using System.IO;
using System.Xml;
using DeviceService.Device;
using System.Collections.Generic;

namespace AutoScale.Business.Common.SystemClass
{
    using DeviceService = global::DeviceService.Device.DeviceService;

    public class MLoadDeviceXml
    {
        /// <summary>
        /// Filled only by InitDeviceSetting during static construction; nothing here clears or
        /// reloads it.
        /// </summary>
        public static List<DeviceService> listDeviceServices;
        static MLoadDeviceXml()
        {
            // Created before loading so callers get an empty list rather than null if the XML
            // cannot be read.
            listDeviceServices = new List<DeviceService>();
            InitDeviceSetting();
        }
        /// <summary>
        /// 初期設定
        /// </summary>
        private static void InitDeviceSetting()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                // Comments are ignored so they do not show up among ChildNodes, where every child
                // is read as a group or device.
                XmlReader textReader = XmlReader.Create((System.AppDomain.CurrentDomain.BaseDirectory) + "\\DeviceSettings.xml", settings);


                // オブジェクトモデルへの読み込み
                xmlDoc.Load(textReader);

                // 要素の取得
                XmlElement elements = xmlDoc.DocumentElement;

                // Matches DeviceService elements at any depth below the root, not only its direct
                // children.
                XmlNodeList deviceServiceElements = elements.GetElementsByTagName("DeviceService");

                // XmlDocumentの使用を終了
                xmlDoc = null;

                DeviceService deviceService;
                // The expected nesting is DeviceService, then its child groups, then each group's
                // child devices.
                foreach (XmlNode deviceServiceElement in deviceServiceElements)
                {
                    deviceService = new DeviceService();
                    deviceService.listGroups = new List<Group>();

                    // IP, Port, StationNo and Name are required; a missing one throws when Value
                    // is read, which ends the whole load.
                    deviceService.IP = deviceServiceElement.Attributes["IP"].Value;
                    deviceService.Port = int.Parse(deviceServiceElement.Attributes["Port"].Value);
                    deviceService.StationNo = deviceServiceElement.Attributes["StationNo"].Value;
                    deviceService.Name = deviceServiceElement.Attributes["Name"].Value;
                    XmlNodeList groupElements = deviceServiceElement.ChildNodes;
                    foreach (XmlNode groupElement in groupElements)
                    {
                        Group group = new Group();
                        group.listDevices = new List<Device>();

                        group.Name = groupElement.Attributes["Name"].Value;
                        group.Sort = groupElement.Attributes["Sort"].Value;

                        XmlNodeList deviceElements = groupElement.ChildNodes;
                        foreach (XmlNode deviceElement in deviceElements)
                        {
                            Device device = new Device();
                            device.IO_Address = deviceElement.Attributes["IO_Address"].Value;
                            // Length and Step must be integer text, or int.Parse throws and
                            // loading stops at this device.
                            device.Length = int.Parse(deviceElement.Attributes["Length"].Value);
                            device.Title = deviceElement.Attributes["Title"].Value;
                            device.Step = int.Parse(deviceElement.Attributes["Step"].Value);

                            // These optional attributes are only set when present; otherwise the
                            // Device keeps its own defaults.
                            if (deviceElement.Attributes["DecimalDigit"] != null)
                                device.DecimalDigit = int.Parse(deviceElement.Attributes["DecimalDigit"].Value);
                            if (deviceElement.Attributes["DataType"] != null)
                                device.DataType = int.Parse(deviceElement.Attributes["DataType"].Value);

                            //お客様追加データ
                            if (deviceElement.Attributes["Byte"] != null)
                                device.Byte = int.Parse(deviceElement.Attributes["Byte"].Value);

                            if (deviceElement.Attributes["ClientHandle"] != null)
                                device.ClientHandle = int.Parse(deviceElement.Attributes["ClientHandle"].Value);

                            group.listDevices.Add(device);
                        }

                        deviceService.listGroups.Add(group);
                    }

                    listDeviceServices.Add(deviceService);
                }

            }
            catch (System.Exception ex)
            {
                // The error is logged and not rethrown, so services added before the failure stay
                // in the list.
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
    }
}
