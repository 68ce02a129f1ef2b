using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DeviceService
{
    /// <summary>
    /// PLC种类
    /// </summary>
    public enum EnumPLCType
    {
        Fatek = 0
    }

    /// <summary>
    /// 多点位的一段: Length consecutive points from IO_Address, the values to write and the values read
    /// </summary>
    public class MoreDeviceValue
    {
        public string IO_Address { get; set; }
        public int Length { get; set; }
        public string Title { get; set; }
        public int Step { get; set; }
        public int DataType { get; set; }
        public int Byte { get; set; }
        public int DecimalDigit { get; set; }
        public string[] Value { get; set; }
        public bool IsComplete { get; set; }
        public Dictionary<string, string> AddressValue { get; set; }
    }

    /// <summary>
    /// Shared by MoreDeviceRead and MoreDeviceWrite: one FatekProtocol, used one segment at a time
    /// </summary>
    public abstract class MoreDevice : IDisposable
    {
        public delegate void DeviceActionEventArgs(List<MoreDeviceValue> moreDeviceValue);
        public event DeviceActionEventArgs DeviceActionComplete;

        protected List<MoreDeviceValue> moreDeviceValue;
        protected string IP;
        protected int Port;
        protected string StationNo;
        protected FatekProtocol fatekProtocol = new FatekProtocol();
        /// <summary>
        /// One wait handle serves both reads and writes, because only one segment waits at a time.
        /// </summary>
        private AutoResetEvent replied = new AutoResetEvent(false);
        private Dictionary<string, string> reply;

        protected MoreDevice(List<MoreDeviceValue> moreDeviceValue, string IP, int Port, string StationNo)
        {
            this.moreDeviceValue = moreDeviceValue;
            this.IP = IP;
            this.Port = Port;
            this.StationNo = StationNo;
            fatekProtocol.ReadSeriesDataComplete += Replied;
            fatekProtocol.WriteSeriesDataComplete += Replied;
        }

        /// <summary>
        /// Any completion from fatekProtocol is taken as the answer for the segment currently
        /// waiting.
        /// </summary>
        private void Replied(object sender, Dictionary<string, string> pointValue)
        {
            reply = pointValue;
            replied.Set();
        }

        /// <summary>
        /// Runs one exchange per segment, in turn; raises DeviceActionComplete once every segment
        /// has its answer
        /// </summary>
        protected void Run(Action<MoreDeviceValue> call, Func<Dictionary<string, string>, bool> done)
        {
            // Segments already done are skipped, so a call after a partial round retries only the
            // missing ones.
            foreach (MoreDeviceValue md in moreDeviceValue.Where(m => !m.IsComplete))
            {
                // Reset discards a late answer left from an earlier segment before the next
                // request goes out.
                replied.Reset();
                call(md);
                // Waits the protocol's timeout plus 500 ms. A segment with no answer, or with an
                // answer that done rejects, stays incomplete.
                if (replied.WaitOne(fatekProtocol.Timeout + 500) && done(reply))
                {
                    md.AddressValue = reply;
                    md.IsComplete = true;
                }
            }
            // A round with any segment still incomplete raises nothing. An empty list counts as
            // all complete.
            if (moreDeviceValue.All(m => m.IsComplete) && DeviceActionComplete != null)
                DeviceActionComplete(moreDeviceValue);
        }

        /// <summary>
        /// Clears the last round, so the next call runs every segment again
        /// </summary>
        public void Dispose()
        {
            foreach (MoreDeviceValue md in moreDeviceValue)
            {
                md.IsComplete = false;
                md.AddressValue = null;
            }
        }
    }

    /// <summary>
    /// 多点位读取
    /// </summary>
    public class MoreDeviceRead : MoreDevice
    {
        public EnumPLCType PLCType { get; set; }

        public MoreDeviceRead(List<MoreDeviceValue> moreDeviceValue, string IP, int Port, string StationNo, EnumPLCType PLCType = EnumPLCType.Fatek)
            : base(moreDeviceValue, IP, Port, StationNo)
        {
            this.PLCType = PLCType;
        }

        public void GetMoreDeviceValue()
        {
            // A read counts as answered when the reply holds any points.
            Run(md => fatekProtocol.ReadSeriesData(IP, Port, StationNo, CommandCode.ReadRegister, md.IO_Address, md.Length), pv => pv.Count > 0);
        }
    }

    /// <summary>
    /// 多点位写入
    /// </summary>
    public class MoreDeviceWrite : MoreDevice
    {
        public MoreDeviceWrite(List<MoreDeviceValue> moreDeviceValue, string IP, int Port, string StationNo)
            : base(moreDeviceValue, IP, Port, StationNo)
        { }

        public void WriteMixedValue()
        {
            // A write counts as answered only when every reply value is "0". An empty reply also
            // passes.
            Run(md => fatekProtocol.WriteSeriesData(IP, Port, StationNo, CommandCode.WriteRegister, md.IO_Address, md.Value), pv => pv.Values.All(v => v == "0"));
        }
    }
}
