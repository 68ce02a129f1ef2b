using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AutoScale.BarcodePrint.SystemClass;
using Item = global::DeviceService.Device.Item;
using Channel = global::DeviceService.Device.Channel<global::DeviceService.Device.Group<global::DeviceService.Device.Item>>;

namespace CustomScale.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// 系统设定: what the station hands the scale template when it creates it.
    /// </summary>
    public class SystemSetting
    {
        /// <summary>
        /// 机台编号
        /// </summary>
        public int MachineID { get; set; }

        public string OperatorID { get; set; }

        /// <summary>
        /// 通讯方式 0, 1 or 2
        /// </summary>
        public int CommType { get; set; }

        /// <summary>
        /// 防呆: scan material barcodes against the buckets
        /// </summary>
        public bool FoolProofing { get; set; }

        /// <summary>
        /// 扫描枪串口 "port,baud,parity,databits,stopbits", e.g. "COM3,9600,0,8,1"
        /// </summary>
        public string ScanBarcodeCOM { get; set; } = "";

        /// <summary>
        /// 条码分隔符 and the field positions of the material and the lot in a barcode
        /// </summary>
        public char SubSplit { get; set; } = ',';

        public int SubMaterialIndex { get; set; }

        public int SubLotIndex { get; set; } = 1;

        /// <summary>
        /// 在线手工磅类型: 0 or 1 none, 2 weighed after the bucket leaves, 3 when it enters
        /// </summary>
        public int OnLineManualScaleType { get; set; }

        /// <summary>
        /// 异常维护状态
        /// </summary>
        public bool RepairState { get; set; }

        /// <summary>
        /// 秤数 and 每秤料斗数
        /// </summary>
        public int ScaleNum { get; set; }

        public int EachScaleBucketNum { get; set; }

        public string BU_Code { get; set; }

        /// <summary>
        /// 料斗低位警戒值
        /// </summary>
        public decimal BucketLowGaugeValue { get; set; }

        /// <summary>
        /// 连续生产, 生成条码, 列印条码, 有MES
        /// </summary>
        public bool ContinuousProduction { get; set; }

        public bool CreateBarcode { get; set; }

        public bool PrintBarcode { get; set; }

        public bool MESExist { get; set; }
    }

    /// <summary>
    /// OPC连接设定: the connected OPC server of the station. On first use it loads the server, its
    /// channels and their groups of points from OPCSettings.xml beside the program and connects to it
    /// through 009's Server.
    /// </summary>
    public static class OPCSystemSetting
    {
        public static global::DeviceService.IOPCServer IOPCServer { get; set; }

        /// <summary>
        /// The OPC server's channels (one per line) and their groups of points
        /// </summary>
        public static global::DeviceService.Device.DeviceServer deviceService { get; set; }

        /// <summary>
        /// The label layouts of the station (Scale01) and of its error labels (Scale01Error)
        /// </summary>
        public static PrintBarcode printBarcode;
        public static PrintBarcode printErrorBarcode;

        static OPCSystemSetting()
        {
            try
            {
                printBarcode = LoadDeviceXml.printBarcodes.Where(n => n.StationName == "Scale01").FirstOrDefault();
                printErrorBarcode = LoadDeviceXml.printBarcodes.Where(n => n.StationName == "Scale01Error").FirstOrDefault();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
            try
            {
                deviceService = LoadDeviceServer(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OPCSettings.xml"));
                IOPCServer = new DeviceOpcNetEx.Server();
                IOPCServer.ConnectionStatus = IOPCServer.ConnectRemoteServer(deviceService);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OPCDrive);
            }
        }

        /// <summary>
        /// DeviceServer (ServerName, RemoteIP) > Channel (Name, LineNo) > Group (Name, TransactionID,
        /// UpdateRate, DataChange) > Item (ItemID, ClientHandle, Name, DecimalDigit, Byte)
        /// </summary>
        private static global::DeviceService.Device.DeviceServer LoadDeviceServer(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            XmlElement s = (XmlElement)doc.DocumentElement.GetElementsByTagName("DeviceServer")[0];
            var server = new global::DeviceService.Device.DeviceServer { ServerName = s.GetAttribute("ServerName"), RemoteIP = s.GetAttribute("RemoteIP"), ListItems = new List<Channel>() };
            foreach (XmlElement c in s.GetElementsByTagName("Channel"))
            {
                Channel channel = new Channel { Name = c.GetAttribute("Name"), LineNo = c.GetAttribute("LineNo"), ListItems = new List<global::DeviceService.Device.Group<Item>>() };
                foreach (XmlElement g in c.GetElementsByTagName("Group"))
                {
                    channel.ListItems.Add(new global::DeviceService.Device.Group<Item>
                    {
                        Name = g.GetAttribute("Name"),
                        TransactionID = Number(g, "TransactionID"),
                        UpdateRate = Number(g, "UpdateRate"),
                        DataChange = g.GetAttribute("DataChange") == "true",
                        ListItems = g.GetElementsByTagName("Item").Cast<XmlElement>().Select(i => new Item { ItemID = i.GetAttribute("ItemID"), ClientHandle = Number(i, "ClientHandle"), Name = i.GetAttribute("Name"), DecimalDigit = Number(i, "DecimalDigit"), Byte = Number(i, "Byte") }).ToList()
                    });
                }
                server.ListItems.Add(channel);
            }
            return server;
        }

        private static int Number(XmlElement element, string attribute)
        {
            return element.HasAttribute(attribute) ? int.Parse(element.GetAttribute(attribute)) : 0;
        }

        public static void DisConnectServer()
        {
            if (IOPCServer != null)
            {
                IOPCServer.DisConnectRemoteServer();
            }
        }
    }
}
