/*
 * Records one inching history entry for a channel: the inching value before and after, the inching
 * count, on and off values, and a per-inch value, stamped with a creation time. Field initializers
 * give a new instance defaults, so only the differing values need setting.
 */
using System;

namespace AutoScale.Model
{
    public class InchFlowHistoryModel
    {
 
        private long _id;
        private string _channelno;
        /// <summary>
        /// BeforeInching and AfterInching both start at 1 and InchTimes at 0. An entry saved
        /// without changes therefore shows no difference between before and after.
        /// </summary>
        private decimal _beforeinching=1;
        private decimal _afterinching = 1;
        private decimal _inchtimes =0;
        private decimal _inchon = 0.2m;
        private decimal _inchoff = 1.5m;
        private decimal _EachInching = 0;
        /// <summary>
        /// The timestamp is taken from the local clock when the object is constructed, not when it
        /// is stored. Assign CreateTime explicitly to record another moment.
        /// </summary>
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
     
        public decimal BeforeInching { get => _beforeinching; set => _beforeinching = value; }
        public decimal AfterInching { get => _afterinching; set => _afterinching = value; }
        public decimal InchTimes { get => _inchtimes; set => _inchtimes = value; }
        public decimal InchOn { get => _inchon; set => _inchon = value; }
        public decimal InchOff { get => _inchoff; set => _inchoff = value; }
        public DateTime CreateTime
        {
            set { _createtime = value; }
            get { return _createtime; }
        }

        public decimal EachInching { get => _EachInching; set => _EachInching = value; }
    }
}
