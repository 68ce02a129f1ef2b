/*
 * Plain data holders for system settings. SystemSettingItem carries one parameter row, combining
 * display data (type, name, decimal places, value) with dosing figures such as speeds, inching
 * amount, drop and tolerance. SystemSettingGroup gathers a named list of such rows under a line
 * number. Neither class validates or converts anything: every property reads and writes its
 * backing field directly, so all rules about valid values live in the code that fills them.
 */
using System;
using System.Collections.Generic;

namespace CustomScale.Business.CustomModel
{
    /// <summary>
    /// One setting row. Its numeric fields default to 0 and its strings and Value to null until a
    /// caller assigns them.
    /// </summary>
    public class SystemSettingItem
    {
        /// <summary>
        /// 序列
        /// </summary>
        private int _ClientHandle;
        public int ClientHandle
        {
            get { return _ClientHandle; }
            set { _ClientHandle = value; }
        }

        /// <summary>
        /// 描述种类
        /// 如OPC，校槽，原料
        /// </summary>
        private string _Type;
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        /// <summary>
        /// 描述物料名称或参数内容
        /// A80,B50。。。
        /// </summary>
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 小数位
        /// </summary>
        private int _DecimalDigit;
        /// <summary>
        /// Stored as given; nothing here limits it to a range or applies it to Value.
        /// </summary>
        public int DecimalDigit
        {
            get { return _DecimalDigit; }
            set { _DecimalDigit = value; }
        }
        /// <summary>
        /// 字符变量，""或者"null"
        /// </summary>
        private string _WordCode;
        public string WordCode
        {
            get { return _WordCode; }
            set { _WordCode = value; }
        }
        /// <summary>
        /// 值Value变量
        /// </summary>
        private object _Value;
        /// <summary>
        /// Typed as object so a row can hold a number, text or any other value. Readers must cast
        /// it back themselves, and a null here is not replaced with any default.
        /// </summary>
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        private int _pid;
        /// <summary>
        /// 物料ID
        /// </summary>
        public int pid
        {
            get { return _pid; }
            set { _pid = value; }
        }
        /// <summary>
        /// 2段下料速度
        /// </summary>
        private decimal _Speed2;
        public decimal Speed2
        {
            get { return _Speed2; }
            set { _Speed2 = value; }
        }
        /// <summary>
        /// 3段下料速度
        /// </summary>
        private decimal _Speed3;
        public decimal Speed3
        {
            get { return _Speed3; }
            set { _Speed3 = value; }
        }
        /// <summary>
        /// 点动量
        /// </summary>
        private decimal _Inching;
        public decimal Inching
        {
            get { return _Inching; }
            set { _Inching = value; }
        }
        /// <summary>
        /// 落差
        /// </summary>
        private decimal _DropDiff;
        public decimal DropDiff
        {
            get { return _DropDiff; }
            set { _DropDiff = value; }
        }
        /// <summary>
        /// 容差
        /// </summary>
        private decimal _Tolerance;
        public decimal Tolerance
        {
            get { return _Tolerance; }
            set { _Tolerance = value; }
        }
    }
    /// <summary>
    /// Groups related SystemSettingItem rows under one Name and LineNo and holds no logic of its
    /// own.
    /// </summary>
    public class SystemSettingGroup
    {
        /// <summary>
        /// 系统设定分锗uc名称
        /// </summary>
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 设定参数对应至OPCSetting列表，该值对应OPCSetting 0，2，5，12，13行
        /// </summary>
        private int _LineNo;
        public int LineNo
        {
            get { return _LineNo; }
            set { _LineNo = value; }
        }

        /// <summary>
        /// The class never creates this list, so ListItems stays null until one is assigned, and
        /// adding items before that throws a NullReferenceException.
        /// </summary>
        private List<SystemSettingItem> _ListItems;
        /// <summary>
        /// 列表一种设定参数
        /// </summary>
        public List<SystemSettingItem> ListItems
        {
            get { return _ListItems; }
            set { _ListItems = value; }
        }
    }
}
