/*
 * Records one parameter value for a channel's speed setting: channel number, parameter type,
 * speed, the value itself, a valid flag and a creation time, each a plain field-backed property.
 */
using System;

namespace AutoScale.Model
{
    public class SpeedAutoFlowHistoryModel
    {
 
        private long _id;
        private string _channelno;
        /// <summary>
        /// ParameterType and Speed are plain ints with no enum or range check, so any integer is
        /// stored.
        /// </summary>
        private int _parametertype;
        private int _speed;
        /// <summary>
        /// New entries start with ParameterData at 0, ValidFlag true and CreateTime at construction
        /// time, so a record counts as valid until a caller clears the flag.
        /// </summary>
        private decimal _parameterdata = 0;
        private bool _validflag = true;
        private DateTime _createtime = DateTime.Now;

        public long ID
        {
            set { _id = value; }
            get { return _id; }
        }
        public string ChannelNo
        {
            set { _channelno = value; }
            get { return _channelno; }
        }
        public int ParameterType
        {
            set { _parametertype = value; }
            get { return _parametertype; }
        }
        public int Speed
        {
            set { _speed = value; }
            get { return _speed; }
        }
        public decimal ParameterData
        {
            set { _parameterdata = value; }
            get { return _parameterdata; }
        }
        public bool ValidFlag
        {
            set { _validflag = value; }
            get { return _validflag; }
        }
        public DateTime CreateTime
        {
            set { _createtime = value; }
            get { return _createtime; }
        }
    }
}
