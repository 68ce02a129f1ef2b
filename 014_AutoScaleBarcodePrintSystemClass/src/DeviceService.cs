/*
 * Holds a three-level description of connected equipment. A DeviceService carries an IP, port,
 * station number, name and a list of Group objects. Each Group carries a name, a sort key and a
 * list of Device objects, and each Device has an IO address, step, length and title. The classes
 * only store values, with no checks or loading of their own. Each Dispose sets only that object's
 * own reference properties to null, so the child groups and devices are released by dropping the
 * reference rather than disposed one by one.
 */
using System;
using System.Collections.Generic;

namespace AutoScale.BarcodePrint.SystemClass
{
    /// <summary>
    /// 设备连接信息类
    /// </summary>
    public class DeviceService : IDisposable
    {
        private string ip;
        /// <summary>
        /// IP
        /// </summary>
        public string IP
        {
            get { return ip; }
            set { ip = value; }
        }
        /// <summary>
        /// Port is kept as text; nothing here converts it or checks its range when it is set.
        /// </summary>
        private string port;
        /// <summary>
        /// 端口
        /// </summary>
        public string Port
        {
            get { return port; }
            set { port = value; }
        }
        private string stationNo;
        /// <summary>
        /// 工位编号
        /// </summary>
        public string StationNo
        {
            get { return stationNo; }
            set { stationNo = value; }
        }
        private string name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Null until a caller assigns it, and set back to null by Dispose, so check for null
        /// before iterating.
        /// </summary>
        private List<Group> _listGroups;
        /// <summary>
        /// 设备组列表
        /// </summary>
        public List<Group> listGroups
        {
            get { return _listGroups; }
            set { _listGroups = value; }
        }
        /// <summary>
        /// Drops references only; the Group objects in the list are not disposed in turn.
        /// </summary>
        public void Dispose()
        {
            IP = null;
            Port = null;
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
        private string name;
        /// <summary>
        /// 组名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Sort is a string, so an ordering that compares it as text puts "10" before "9".
        /// </summary>
        private string sort;
        /// <summary>
        /// 组排序
        /// </summary>
        public string Sort
        {
            get { return sort; }
            set { sort = value; }
        }
        private List<Device> _listDevices;
        /// <summary>
        /// 组下设备列表
        /// </summary>
        public List<Device> listDevices
        {
            get { return _listDevices; }
            set { _listDevices = value; }
        }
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
        private string io_Address;
        /// <summary>
        /// IO地址
        /// </summary>
        public string IO_Address
        {
            get { return io_Address; }
            set { io_Address = value; }
        }
        private int step;

        public int Step
        {
            get { return step; }
            set { step = value; }
        }
        private int length;

        public int Length
        {
            get { return length; }
            set { length = value; }
        }
        private string title;
        /// <summary>
        /// 名称
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        /// <summary>
        /// Clears only the two string properties; Step and Length keep their values after Dispose.
        /// </summary>
        public void Dispose()
        {
            IO_Address = null;
            Title = null;
        }
    }
}
