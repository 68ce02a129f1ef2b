using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Group = DeviceService.Device.Group;

namespace DeviceService.Handshake
{
    /// <summary>
    /// PC请求握手 (PC->PLC) over FatekProtocol, on the points of a group titled Start, Request,
    /// Receive and Complete: the PC sets Start and Request ON; once the PLC answers Receive and
    /// Complete ON the PC turns Request OFF; once the PLC has turned both OFF the PC turns Start
    /// OFF and raises DeviceActionComplete("0"). A write that gets no answer is sent again.
    /// </summary>
    public class PCRequestHandshake : IDisposable
    {
        public delegate void DeviceActionEventArgs(object ActionEventArgs);
        public event DeviceActionEventArgs DeviceActionComplete;

        /// <summary>
        /// 是否运行中
        /// </summary>
        public bool isRunning = false;

        private Group Group;
        private string StationName;
        private string IP;
        private int Port;
        private string StationNo;
        private FatekProtocol fatekProtocol = new FatekProtocol();
        private AutoResetEvent replied = new AutoResetEvent(false);
        private Dictionary<string, string> reply;

        public PCRequestHandshake(Group Group, string StationName, string IP, int Port, string StationNo)
        {
            this.Group = Group;
            this.StationName = StationName;
            this.IP = IP;
            this.Port = Port;
            this.StationNo = StationNo;
            fatekProtocol.ReadMixedDataComplete += Replied;
            fatekProtocol.WriteMixedDataComplete += Replied;
        }

        private void Replied(object sender, Dictionary<string, string> pointValue)
        {
            reply = pointValue;
            replied.Set();
        }

        private string Address(string title)
        {
            return Group.listDevices.Where(d => d.Title == title).Select(d => d.IO_Address).FirstOrDefault();
        }

        public void DeviceAction()
        {
            if (Group == null || Group.listDevices == null || Group.listDevices.Count < 4)
            {
                if (DeviceActionComplete != null)
                    DeviceActionComplete("1");
                return;
            }
            if (isRunning)
                return;
            isRunning = true;
            Task.Run(() =>
            {
                Write("1", "Start", "Request");
                Until(true);
                Write("0", "Request");
                Until(false);
                Write("0", "Start");
                if (isRunning)
                {
                    isRunning = false;
                    if (DeviceActionComplete != null)
                        DeviceActionComplete("0");
                }
            });
        }

        private void Write(string value, params string[] titles)
        {
            string[,] pointValue = new string[titles.Length, 2];
            for (int i = 0; i < titles.Length; i++)
            {
                pointValue[i, 0] = Address(titles[i]);
                pointValue[i, 1] = value;
            }
            do
            {
                replied.Reset();
                fatekProtocol.WriteMixedData(IP, Port, StationNo, CommandCode.Write, pointValue);
            }
            while (isRunning && !(replied.WaitOne(fatekProtocol.Timeout + 500) && reply.Values.All(v => v == "0")));
        }

        /// <summary>
        /// Polls Receive and Complete until both read as the given state
        /// </summary>
        private void Until(bool on)
        {
            string[] addresses = { Address("Receive"), Address("Complete") };
            while (isRunning)
            {
                replied.Reset();
                fatekProtocol.ReadMixedData(IP, Port, StationNo, CommandCode.Read, addresses);
                if (replied.WaitOne(fatekProtocol.Timeout + 500) && reply.Count == 2 && reply.Values.All(v => (v == "1") == on))
                    return;
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            isRunning = false;
        }
    }
}
