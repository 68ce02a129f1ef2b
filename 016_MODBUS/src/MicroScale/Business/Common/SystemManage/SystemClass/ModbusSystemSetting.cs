using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PrintBarcode = AutoScale.BarcodePrint.SystemClass.PrintBarcode;

namespace MODBUS.MicroScale.Business.Common.SystemManage.SystemClass
{
    public class DeviceService : IDisposable
    {
        public  string IP { get; set; }
        public string Port { get; set; }
        public string StationNo { get; set; }
        public string Name { get; set; }
        public List<Group> listGroups { get; set; }


        //Modbus模块IP
        public string ModbusModuleIP { get; set; }

        /// <summary>
        /// Clears references only; nested Group and Device objects are not disposed.
        /// </summary>
        public void Dispose()
        {
            this.IP = null;
            this.Port = null;
            this.StationNo = null;
            this.Name = null;
            this.listGroups = null;
        }
    }



    /// <summary>
    /// 通讯Address
    /// </summary>
    public class Group : IDisposable
    {
        public  string Name { get; set; }
        public string Sort { get; set; }
        public List<Device> listDevices { get; set; }
        public void Dispose()
        {
            this.Name = null;
            this.Sort = null;
            this.listDevices = null;
        }
    }

    /// <summary>
    /// 通讯Io地址
    /// </summary>
    public class Device:IDisposable
    {
        public string IO_Address { get; set; }
        public int Step { get; set; }
        public int Length { get; set; }

        public string Title { get; set; }

        public void Dispose()
        {
            IO_Address = null;
            Title = null;
        }
    }


    public class ModbusSystemSetting
    {
        public static string PrintStationName;
        /// <summary>
        /// Chosen on each read, so it follows the PrintStationName set before it. A blank name
        /// falls back to "Scale01"; null when no label layout has that station name.
        /// </summary>
        public static PrintBarcode printBarcode
        {
            get { return LoadDeviceXml.printBarcodes.Where(n => n.StationName == (string.IsNullOrWhiteSpace(PrintStationName) ? "Scale01" : PrintStationName)).FirstOrDefault<PrintBarcode>(); }
        }
        public static PrintBarcode printErrorBarcode;

        static ModbusSystemSetting()
        {
            try
            {
                // This field stays null when no label layout has a matching station name.
                printErrorBarcode = LoadDeviceXml.printBarcodes.Where(n => n.StationName == "Scale01Error").FirstOrDefault<PrintBarcode>();
            }
            catch (Exception ex)
            {
                // A failure is only logged, so the error layout stays null and type initialization
                // does not fail.
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
            
        }
    }
}
