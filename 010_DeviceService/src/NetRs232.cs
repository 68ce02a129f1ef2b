using System.IO.Ports;
using DeviceService.NetWork;

namespace DeviceService
{
    /// <summary>
    /// Rs232串口类: NetModuleOperation's serial port, raising lines through
    /// DeviceService.NetWork.ReceiveEvent.StringDataReceivedHandler
    /// </summary>
    public class NetRs232 : NetModule.Operation.NetRs232
    {
        public NetRs232(string PortName, int BaudRate, Parity Parity, int DataBits, StopBits StopBits)
            : base(PortName, BaudRate, Parity, DataBits, StopBits)
        { }

        /// <summary>
        /// Hides the base event so it can be exposed under this namespace's delegate type. Each
        /// handler is wrapped in the base delegate type.
        /// </summary>
        public new event ReceiveEvent.StringDataReceivedHandler DataReceived
        {
            add { base.DataReceived += new NetModule.Operation.Common.ReceiveEvent.StringDataReceivedHandler(value); }
            // The removal wraps the same handler again. Delegates compare equal by target and
            // method, so this removes the wrapper that add created.
            remove { base.DataReceived -= new NetModule.Operation.Common.ReceiveEvent.StringDataReceivedHandler(value); }
        }
    }

    /// <summary>
    /// 倒数计时器 (NetModuleOperation's)
    /// </summary>
    public class Dountdown : NetModule.Operation.Dountdown
    {
        public Dountdown(int Times) : base(Times)
        { }
    }
}
