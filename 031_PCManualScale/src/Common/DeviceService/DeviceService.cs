using System;
using System.Collections.Generic;

namespace PCManualScale.Common.DeviceService
{
    /// <summary>
    /// 设备连接信息类
    /// </summary>
    public class DeviceService : IDisposable
    {
        /// <summary>
        /// IP
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 工位编号
        /// </summary>
        public string StationNo { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 设备组列表
        /// </summary>
        public List<Group> listGroups { get; set; }

        public void Dispose()
        {
            IP = null;
            StationNo = null;
            Name = null;
            listGroups = null;
        }
    }
    /// <summary>
    /// 设备组织类
    /// </summary>
    public class Group : IDisposable
    {
        /// <summary>
        /// 组名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 组排序
        /// </summary>
        public string Sort { get; set; }
        /// <summary>
        /// 组下设备列表
        /// </summary>
        public List<Device> listDevices { get; set; }

        public void Dispose()
        {
            Name = null;
            Sort = null;
            listDevices = null;
        }
    }
    /// <summary>
    /// 设备类
    /// </summary>
    public class Device : IDisposable
    {
        /// <summary>
        /// IO地址
        /// </summary>
        public string IO_Address { get; set; }
        public int Step { get; set; }
        public int Length { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 小数位数
        /// </summary>
        public int DecimalDigit { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public int DataType { get; set; }
        /// <summary>
        /// 字节数
        /// </summary>
        public int Byte { get; set; }
        public int ClientHandle { get; set; }

        public void Dispose()
        {
            IO_Address = null;
            Title = null;
        }
    }
}
