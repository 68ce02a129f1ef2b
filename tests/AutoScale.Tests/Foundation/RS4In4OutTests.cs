/*
 * Drives RSPort over a pseudo-terminal pair: relay commands written through the port are read as
 * exact frames at the other end, and board replies are written back with the port's DataReceived
 * raised by hand so that ChangeDataReceived delivers the decoded state. The tests check that
 * state, OnLine across Close, and that nothing follows a command's seven-byte frame.
 */
using System.Collections.Generic;
using System.IO.Ports;
using RS4In4Out;
using Xunit;

namespace AutoScale.Tests.Foundation
{
    public class RS4In4OutTests
    {
        [Fact]
        public void SwitchesRelayAndReadsInputState()
        {
            using (var pty = new PtyPair())
            using (var rs = new RSPort(pty.A, 9600, Parity.None, 8, StopBits.One))
            {
                // Starts null so the wait below can tell when the first ChangeDataReceived has
                // stored a state map.
                Dictionary<StateID, bool> state = null;
                rs.ChangeDataReceived += (s, d) => state = d;
                Assert.True(rs.Open());

                // the station's names for the board's channels, as 001 calls them
                Assert.True(rs.WriteData(OutputNo.O1, WriteState.On));
                Assert.Equal(new byte[] { 0x3A, 0x88, 0x01, 0x01, 0xFF, 0x0D, 0x0A }, pty.Read(7));

                // the board reports input 1 (I5 on the station) switched on
                pty.Device.Write(new byte[] { 0xA5, 0x01, 0x01, 0xFF, 0x0D, 0x0A }, 0, 6);
                // Raises DataReceived on the port's private ComDevice field, so the port reads the
                // six bytes just written by the device side.
                Loopback.RaiseDataReceived(Loopback.Field<SerialPort>(rs, "ComDevice"));
                // Waits for the handler to have stored the decoded state before it is read.
                Assert.True(Loopback.Wait(() => state != null));
                Assert.True(state[StateID.I5]);
                Assert.False(state[StateID.Output1]);
                // the board has answered, so it reads online until the port is closed
                Assert.True(rs.OnLine);
                rs.Close();
                Assert.False(rs.OnLine);
            }
        }

        [Fact]
        public void CommandGoesOutAsItsFrameAlone()
        {
            using (var pty = new PtyPair())
            using (var rs = new RSPort(pty.A, 9600, Parity.None, 8, StopBits.One))
            {
                Assert.True(rs.Open());
                Assert.True(rs.WriteData(OutputNo.O1, WriteState.Off));
                Assert.Equal(new byte[] { 0x3A, 0x88, 0x01, 0x01, 0x00, 0x0D, 0x0A }, pty.Read(7));
                // Leaves time for any trailing bytes to arrive; none may follow the frame.
                System.Threading.Thread.Sleep(300);
                Assert.Equal(0, pty.Device.BytesToRead);
            }
        }
    }
}
