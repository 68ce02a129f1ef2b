/*
 * Adds the transport and timing layer for drivers that reach a device over TCP, UDP or a serial
 * port. ReturnConnect builds the transport chosen by DeviceServer.DDTEnum, plus three timers: a 5
 * ms operation timer that hands each poll to the subclass's OperationAddress, a 5 s
 * operation-timeout timer and a 2 s connection timer. A timeout clears every item's pending
 * operation, sets SystemFlag items to 0, raises ServerTimeout and restarts polling.
 * Operation_Complete sets those items back to 1 when a reply arrives. Subclasses supply the
 * protocol through paired Build and Return methods that make request frames and parse replies.
 */
namespace NorteFen
{
    using DeviceCommon.Log;
    using DeviceServiceEx.Device;
    using DeviceServiceEx.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using NorteFen.Model;
    using NorteFen.NetWork;
    using Item = NorteFen.Model.Item;

    public abstract class SubTypeServer : SubServer
    {

        /// <summary>
        /// Poll timer. Its handler stops it on every tick, so it fires once per start rather than
        /// every 5 ms.
        /// </summary>
        protected System.Timers.Timer OperationTimer;

        protected System.Timers.Timer OperationTimerTimeout;




        /// <summary>
        /// Only the transport that matches DDTEnum is created by ReturnConnect; the other two stay
        /// null.
        /// </summary>
        internal NetTCPClient netTcpClientOperation;

        internal NetUDPClient netUdpClientOperation;

        internal System.IO.Ports.SerialPort SerialPortOperation;

        protected System.Timers.Timer ConnectionTimer;

        /// <summary>
        /// Set to true by the timeout handler once every item's pending operation has been cleared.
        /// </summary>
        protected bool isReadOrWrite = false;

        /// <summary>
        /// Backing delegate for ServerTimeout. It is invoked with true when a timeout is first seen
        /// and with false from the connection timer.
        /// </summary>
        private DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs ev;


        public SubTypeServer(DeviceServer DeviceServer)
        {
            this.DeviceServer = DeviceServer;
        }


        /// <summary>
        /// Builds the transport and timers and returns true; if any step throws, the error is
        /// logged and the method returns false.
        /// </summary>
        internal override bool ReturnConnect()
        {
            bool b = false;
            try
            {
                switch (DeviceServer.DDTEnum)
                {
                    case DeviceDriverTypeEnum.TCP:
                        netTcpClientOperation = new NetTCPClient();
                        netTcpClientOperation.NetComplete += new NetTCPClient.NetRespondHandler(Operation_Complete);
                        break;
                    case DeviceDriverTypeEnum.UDP:
                        netUdpClientOperation = new NetUDPClient();
                        netUdpClientOperation.NetComplete += new NetUDPClient.NetRespondHandler(Operation_Complete);
                        break;
                    case DeviceDriverTypeEnum.COM:
                        // The port is created with the configured name, baud rate, parity, data
                        // bits and stop bits, but it is not opened here.
                        SerialPortOperation = new System.IO.Ports.SerialPort(DeviceServer.PortName, DeviceServer.BaudRate, DeviceServer.Parity, DeviceServer.DataBits, DeviceServer.StopBits);
                        break;
                    default:
                        break;
                }
                // Start sets Enabled back to true, so the 5 ms poll begins right away; the two
                // timers after it are only configured here and not started.
                OperationTimer = new System.Timers.Timer();
                OperationTimer.Enabled = false;
                OperationTimer.Interval = 5;
                OperationTimer.Elapsed += OperationTimer_Elapsed;
                OperationTimer.Start();

                OperationTimerTimeout = new System.Timers.Timer();
                OperationTimerTimeout.Enabled = false;
                OperationTimerTimeout.Interval = 5000;
                OperationTimerTimeout.Elapsed += OperationTimerTimeout_Elapsed;

                ConnectionTimer = new System.Timers.Timer();
                ConnectionTimer.Enabled = false;
                ConnectionTimer.Interval = 2000;
                ConnectionTimer.Elapsed += ConnectionTimer_Elapsed;

                b = true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
            return b;
        }

        /// <summary>
        /// Timers are closed before the transport is disposed, and the switch on DDTEnum disposes
        /// only the client that ReturnConnect created.
        /// </summary>
        internal override bool ReturnDisconnect()
        {
            try
            {
                OperationTimer.Close();
                OperationTimer.Stop();
                OperationTimer.Dispose();
                OperationTimer = null;

                OperationTimerTimeout.Close();
                OperationTimerTimeout.Stop();
                OperationTimerTimeout.Dispose();
                OperationTimerTimeout = null;

                ConnectionTimer.Close();
                ConnectionTimer.Stop();
                ConnectionTimer.Dispose();
                ConnectionTimer = null;

                switch (DeviceServer.DDTEnum)
                {
                    case DeviceDriverTypeEnum.TCP:
                        netTcpClientOperation.Dispose();
                        netTcpClientOperation = null;
                        break;
                    case DeviceDriverTypeEnum.UDP:
                        netUdpClientOperation.Dispose();
                        netUdpClientOperation = null;
                        break;
                    case DeviceDriverTypeEnum.COM:
                        SerialPortOperation.Close();
                        SerialPortOperation.Dispose();
                        SerialPortOperation = null;
                        break;
                    default:
                        break;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Called on each poll tick while connected; the base does nothing, so a subclass must
        /// override it to send requests.
        /// </summary>
        protected virtual void OperationAddress() { }

        private void OperationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (IsConnect)
                {
                    // The timer stops itself before OperationAddress runs, so a slow request
                    // cannot overlap the next tick.
                    OperationTimer.Close();
                    OperationTimer.Stop();

                    OperationAddress();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs 5 s after the timeout timer is started. It resets the pending state of every item,
        /// reports the timeout once, and always restarts polling if the server is still connected.
        /// </summary>
        private void OperationTimerTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                try
                {
                    OperationTimerTimeout.Close();
                    OperationTimerTimeout.Stop();

                    foreach (Item it in ServerItems)
                    {
                        // Clearing OperationFlag and OperationLength drops the operation that
                        // never got a reply, so the next poll starts fresh.
                        it.OperationFlag = 0;
                        it.OperationLength = 0;
                        if (it.SystemFlag)
                        {
                            // SystemFlag items are status values: 0 after a timeout, set back to 1
                            // by Operation_Complete when a reply arrives.
                            it.Value = 0;
                        }
                    }
                    isReadOrWrite = true;

                    // The ConnectionTimeOut check means a second timeout during the same outage
                    // neither restarts the connection timer nor raises the event again.
                    if (ev != null && !ConnectionTimeOut)
                    {
                        ConnectionTimer.Start();
                        ConnectionTimeOut = true;
                        ev.Invoke(ConnectionTimeOut);
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex);
                }
            }
            finally
            {
                // In finally, so polling resumes even if the reset or an event handler throws.
                if (IsConnect)
                {
                    OperationTimer.Start();
                }
            }
        }

        /// <summary>
        /// Every 2 s it stops itself. While ConnectionTimeOut is still true it restarts and keeps
        /// waiting; otherwise it raises ServerTimeout with false.
        /// </summary>
        private void ConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ConnectionTimer.Close();
                ConnectionTimer.Stop();
                if (!ConnectionTimeOut)
                {
                    ConnectionTimeOut = false;
                    ev.Invoke(ConnectionTimeOut);
                }
                else
                {
                    ConnectionTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }


        /// <summary>
        /// Custom accessors update ev without a lock: each one reads the current delegate, builds
        /// the new chain and stores it with CompareExchange.
        /// </summary>
        public override event DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs ServerTimeout
        {
            add
            {
                DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs Handler = ev;
                DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs Comparand;
                do
                {
                    Comparand = Handler;
                    DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs combined = (DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs)Delegate.Combine(Comparand, value);
                    // CompareExchange stores the new chain only if ev still equals Comparand;
                    // otherwise Handler gets the newer value and the loop retries, so concurrent
                    // subscribers are not lost.
                    Handler = System.Threading.Interlocked.CompareExchange(ref ev, combined, Comparand);
                } while (Handler != Comparand);
            }
            remove
            {
                DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs Handler = ev;
                DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs Comparand;
                do
                {
                    Comparand = Handler;
                    DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs remaining = (DeviceServiceEx.NetWork.ReceiveEvent.ServerTimeoutArgs)Delegate.Remove(Comparand, value);
                    Handler = System.Threading.Interlocked.CompareExchange(ref ev, remaining, Comparand);
                } while (Handler != Comparand);
            }
        }

        /// <summary>
        /// Empty override: this layer needs no device setup when Connect runs.
        /// </summary>
        internal override void GetDevice(DeviceServer DeviceServer)
        {
        }


        /// <summary>
        /// Each Build method turns a start item or pending write into a request frame and reports a
        /// length through its out parameter. The Return method in the same pair parses the received
        /// bytes into items and reports an error count.
        /// </summary>
        internal abstract byte[] BuildReadBit(DeviceServer DeviceServer, Item StartItem, out int Length);

        internal abstract List<Item> ReturnReadBit(byte[] recdata, Item StartItem, out int Errors);

        internal abstract byte[] BuildReadByte(DeviceServer DeviceServer, Item StartItem, out int Length);

        internal abstract List<Item> ReturnReadByte(byte[] recdata, Item StartItem, out int Errors);


        internal abstract byte[] BuildWriteBit(DeviceServer DeviceServer, NetCallback netCallBack, out int Length);

        internal abstract List<Item> ReturnWriteBit(byte[] recdata, NetCallback netCallBack, out int Errors);

        internal abstract byte[] BuildWriteRandomBit(DeviceServer DeviceServer, NetCallback netCallBack, out int Length);
        internal abstract List<Item> ReturnWriteRandomBit(byte[] recdata, NetCallback netCallBack, out int Errors);

        internal abstract byte[] BuildWriteByte(DeviceServer DeviceServer, NetCallback netCallBack, out int Length);

        internal abstract List<Item> ReturnWriteByte(byte[] recdata, NetCallback netCallBack, out int Errors);

        internal abstract byte[] BuildWriteRandomByte(DeviceServer DeviceServer, NetCallback netCallBack, out int Length);

        internal abstract List<Item> ReturnWriteRandomByte(byte[] recdata, NetCallback netCallBack, out int Errors);

        /// <summary>
        /// Network completion handler wired up in ReturnConnect for TCP and UDP. The base only
        /// marks SystemFlag items as 1; subclasses override it to parse the data.
        /// </summary>
        internal virtual void Operation_Complete(object sender, NetCallback netCallback, byte[] data)
        {
            try
            {
                IEnumerable<Item> items = ServerItems.Where(Item => Item.SystemFlag);
                foreach (Item it in items)
                {
                    it.Value = 1;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
    }
}
