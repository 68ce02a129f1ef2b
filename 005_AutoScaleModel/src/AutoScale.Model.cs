using System;
using System.Collections.Generic;

namespace AutoScale.Model
{
    /// <summary>
    /// DevicePortParameters is never initialized here, so it stays null until assigned and must be
    /// checked before iterating.
    /// </summary>
    public class DevicePort
    {
        /// <summary>
        /// 数据库编号
        /// </summary>
        public int DBIndex
        {
            get;
            set;
        }
        /// <summary>
        /// 通信服务器IP
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 号
        /// </summary>
        public string Key
        {
            get;
            set;
        }
        /// <summary>
        /// 端口参数
        /// </summary>
        public List<DevicePortParameter> DevicePortParameters { get; set; }
    }

    /// <summary>
    /// Every addressing field is kept as a string, so Port, Station and Length must be parsed by
    /// whoever needs them as numbers.
    /// </summary>
    public class DevicePortParameter
    {
        /// <summary>
        /// 通信服务器IP
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 通信端口
        /// </summary>
        public string Port { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public string DeviceNo { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 站号
        /// </summary>
        public string Station { get; set; }
        /// <summary>
        /// 偏移地址
        /// </summary>
        public string Length { get; set; }
        /// <summary>
        /// 报警超时时间
        /// </summary>
        public int AlarmTimeOut { get; set; }
}
}
