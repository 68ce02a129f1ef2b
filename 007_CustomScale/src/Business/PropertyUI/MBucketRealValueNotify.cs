/*
 * Groups twelve bucket view-models, numbered 1 to 12 by the constructor, into one bindable object
 * and funnels their measuring-state changes into a single event. The constructor creates every
 * bucket first, then subscribes one shared handler to each bucket's MeasuringFlagChangeEvent. That
 * handler re-raises the flag and bucket number on this class's own MeasuringFlagChangeEvent, with
 * a null third argument, so consumers subscribe once here instead of twelve times. Dispose passes
 * through to each bucket, and any bucket that was measuring reports its flag dropping to false
 * through the same chain.
 */
using System;
using System.ComponentModel;

namespace CustomScale.Business.PropertyUI
{
    public class MBucketRealValueNotify:INotifyPropertyChanged,IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This carries the flag and bucket number from whichever of the twelve buckets changed;
        /// when raised from this class the third argument is always null.
        /// </summary>
        public event MeasuringFlagChangeEventArgs MeasuringFlagChangeEvent;
        public delegate void MeasuringFlagChangeEventArgs(bool MeasuringFlag, int BucketNo, object obj);

        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_01;
        /// <summary>
        /// Replacing a bucket instance raises no PropertyChanged and does not subscribe the new
        /// instance to the forwarding handler. Only the twelve instances created in the constructor
        /// feed MeasuringFlagChangeEvent.
        /// </summary>
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_01
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_01;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_01 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_02;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_02
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_02;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_02 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_03;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_03
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_03;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_03 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_04;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_04
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_04;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_04 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_05;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_05
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_05;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_05 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_06;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_06
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_06;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_06 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_07;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_07
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_07;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_07 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_08;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_08
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_08;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_08 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_09;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_09
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_09;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_09 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_10;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_10
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_10;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_10 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_11;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_11
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_11;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_11 = value;
            }
        }
        private MBucketRealTimeValueNotify _BucketRealTimeValueNotify_MT_12;
        public MBucketRealTimeValueNotify BucketRealTimeValueNotify_MT_12
        { 
            get
            {
                return _BucketRealTimeValueNotify_MT_12;
            }
            set
            {
                _BucketRealTimeValueNotify_MT_12 = value;
            }
        }
        public MBucketRealValueNotify()
        {
            // Each bucket gets its own number and reports it back in every
            // MeasuringFlagChangeEvent, so bucket 7 here forwards as BucketNo 7.
            BucketRealTimeValueNotify_MT_01 = new MBucketRealTimeValueNotify(1);
            BucketRealTimeValueNotify_MT_02 = new MBucketRealTimeValueNotify(2);
            BucketRealTimeValueNotify_MT_03 = new MBucketRealTimeValueNotify(3);
            BucketRealTimeValueNotify_MT_04 = new MBucketRealTimeValueNotify(4);
            BucketRealTimeValueNotify_MT_05 = new MBucketRealTimeValueNotify(5);
            BucketRealTimeValueNotify_MT_06 = new MBucketRealTimeValueNotify(6);
            BucketRealTimeValueNotify_MT_07 = new MBucketRealTimeValueNotify(7);
            BucketRealTimeValueNotify_MT_08 = new MBucketRealTimeValueNotify(8);
            BucketRealTimeValueNotify_MT_09 = new MBucketRealTimeValueNotify(9);
            BucketRealTimeValueNotify_MT_10 = new MBucketRealTimeValueNotify(10);
            BucketRealTimeValueNotify_MT_11 = new MBucketRealTimeValueNotify(11);
            BucketRealTimeValueNotify_MT_12 = new MBucketRealTimeValueNotify(12);
            // The array is built only after all twelve assignments, so every element is non-null
            // when the handler is attached. A thirteenth bucket would need its own property, an
            // assignment above, and an entry in this array and in Dispose.
            foreach (MBucketRealTimeValueNotify bucket in new MBucketRealTimeValueNotify[] { BucketRealTimeValueNotify_MT_01, BucketRealTimeValueNotify_MT_02, BucketRealTimeValueNotify_MT_03, BucketRealTimeValueNotify_MT_04, BucketRealTimeValueNotify_MT_05, BucketRealTimeValueNotify_MT_06, BucketRealTimeValueNotify_MT_07, BucketRealTimeValueNotify_MT_08, BucketRealTimeValueNotify_MT_09, BucketRealTimeValueNotify_MT_10, BucketRealTimeValueNotify_MT_11, BucketRealTimeValueNotify_MT_12 })
            {
                bucket.MeasuringFlagChangeEvent += BucketRealTimeValueNotify_MeasuringFlagChangeEvent;
            }
        }

        /// <summary>
        /// This is called synchronously from a bucket's MeasuringFlag setter, before that bucket
        /// raises its PropertyChanged. For example, bucket 5 going from false to true reaches
        /// subscribers as (true, 5, null). If nothing has subscribed to this class, the change is
        /// dropped.
        /// </summary>
        void BucketRealTimeValueNotify_MeasuringFlagChangeEvent(bool MeasuringFlag, int BucketNo)
        {
            if (MeasuringFlagChangeEvent != null)
            {
                // The null third argument means handlers must not assume a sender object is
                // supplied.
                MeasuringFlagChangeEvent(MeasuringFlag, BucketNo, null);
            }
        }
        /// <summary>
        /// 实例消除时清空相关数据
        /// </summary>
        public void Dispose()
        {
            // Buckets 1 through 12 are disposed in order, and each one resets MeasuringFlag to
            // false. Every bucket that was measuring therefore raises a forwarded
            // MeasuringFlagChangeEvent(false, n, null) during this call, while idle buckets raise
            // nothing through it. Material, lock and order values stay as they were.
            BucketRealTimeValueNotify_MT_01.Dispose();
            BucketRealTimeValueNotify_MT_02.Dispose();
            BucketRealTimeValueNotify_MT_03.Dispose();
            BucketRealTimeValueNotify_MT_04.Dispose();
            BucketRealTimeValueNotify_MT_05.Dispose();
            BucketRealTimeValueNotify_MT_06.Dispose();
            BucketRealTimeValueNotify_MT_07.Dispose();
            BucketRealTimeValueNotify_MT_08.Dispose();
            BucketRealTimeValueNotify_MT_09.Dispose();
            BucketRealTimeValueNotify_MT_10.Dispose();
            BucketRealTimeValueNotify_MT_11.Dispose();
            BucketRealTimeValueNotify_MT_12.Dispose();
        }
    }
}
