/*
 * Exercises NetModule.Operation's TCP, UDP and RS-232 clients against peers on this machine. A
 * TcpListener, a UdpClient or a pseudo-terminal plays the device. Each test waits up to 3 s with
 * Loopback.Wait for NetComplete to hand over the received bytes. MapNative runs first, so the
 * native socket and serial calls resolve under Mono. Close is also checked on sockets that never
 * connected, and the serial round trip is skipped under Mono.
 */
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using NetModule.Operation;
using Xunit;

namespace AutoScale.Tests.Foundation
{
    public class NetModuleOperationTests
    {
        [Fact]
        public void TcpClientConnectsAndReceivesDeviceData()
        {
            Loopback.MapNative();
            // Uses the host's own IPv4 address, because the drivers resolve addresses by host
            // name, and falls back to loopback if there is none.
            var host = Loopback.HostAddress();
            var listener = new TcpListener(host, 0);
            listener.Start();
            var net = new NetTCPClient(new NetServer { RemoteIP = host.ToString(), RemotePort = ((IPEndPoint)listener.LocalEndpoint).Port });
            try
            {
                byte[] got = null;
                net.NetComplete += (s, cb, d) => got = d;
                net.TcpConnect();
                // TcpConnect is expected to set the public tcpConnect flag once the listener has
                // accepted the link.
                Assert.True(net.tcpConnect);
                using (var device = listener.AcceptTcpClient())
                {
                    device.GetStream().Write(new byte[] { 0x02, 0x31, 0x32, 0x03 }, 0, 4);
                    // The device writes before TcpRead starts, so the read must pick up bytes that
                    // are already waiting and pass them on unchanged.
                    net.TcpRead(new NetCallback());
                    Assert.True(Loopback.Wait(() => got != null));
                    Assert.Equal(new byte[] { 0x02, 0x31, 0x32, 0x03 }, got);
                }
            }
            finally
            {
                net.tcpConnect = false;
                net.Dispose();
                listener.Stop();
            }
        }

        [Fact]
        public void UdpClientSendsAndReceivesReply()
        {
            Loopback.MapNative();
            using (var device = new UdpClient(new IPEndPoint(Loopback.HostAddress(), 0)))
            {
                var net = new NetUDPClient();
                byte[] got = null;
                net.NetComplete += (s, cb, d) => got = d;
                var at = (IPEndPoint)device.Client.LocalEndPoint;
                // The device learns the sender's endpoint from Receive and replies to it, so
                // NetUDPClient must listen on the same socket it sent from.
                net.Send(new NetServer { RemoteIP = at.Address.ToString(), RemotePort = at.Port }, new NetCallback(), new byte[] { 0x01, 0x03 });
                // A 3 s receive timeout makes a missing send fail the test instead of hanging it.
                device.Client.ReceiveTimeout = 3000;
                IPEndPoint from = null;
                Assert.Equal(new byte[] { 0x01, 0x03 }, device.Receive(ref from));
                device.Send(new byte[] { 0x01, 0x03, 0x00 }, 3, from);
                Assert.True(Loopback.Wait(() => got != null));
                Assert.Equal(new byte[] { 0x01, 0x03, 0x00 }, got);
                net.Dispose();
            }
        }

        [Fact]
        public void CloseReleasesLinksThatAreNotConnected()
        {
            // a UDP socket bound but never connected, and a TCP client whose connect was refused
            var udp = new UDPClient { UdpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) };
            udp.Close();
            Assert.Null(udp.UdpClient);

            // Takes a free port and closes it again, so the connect below is refused with a
            // SocketException.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            var tcp = new TCPClient { TcpClient = new TcpClient() };
            Assert.Throws<SocketException>(() => tcp.TcpClient.Connect(IPAddress.Loopback, port));
            // Close must still release the TcpClient and set the property to null after the
            // connect has failed.
            tcp.Close();
            Assert.Null(tcp.TcpClient);
        }

        [Fact]
        public void SignedTwoDigitHexIsOneByte()
        {
            // Two hex digits are read as one signed byte: "FF" gives -1 and "7F" gives 127.
            Assert.Equal(-1, NetModule.Operation.Common.FunctionHelper.GetIns().Convert16To10("FF", true));
            Assert.Equal(127, NetModule.Operation.Common.FunctionHelper.GetIns().Convert16To10("7F", true));
        }

        // Mono's SerialPort.ReceivedBytesThreshold setter throws NotImplementedException, and Send
        // sets it before writing (inside a silent catch), so nothing goes out under Mono.
        [Fact(Skip = "Mono: SerialPort.ReceivedBytesThreshold is not implemented, so NetRs232Client.Send writes nothing")]
        public void Rs232ClientSendsFrameAndReceivesReply()
        {
            using (var pty = new PtyPair())
            {
                var net = new NetRs232Client();
                byte[] got = null;
                net.NetComplete += (s, cb, d) => got = d;
                // RsReceivedBytesLength of 1 is passed so the client can act on a reply from its
                // first byte.
                var server = new NetServer { PortName = pty.A, BaudRate = 9600, Parity = 0, DataBits = 8, StopBits = 1, RsReceivedBytesLength = 1 };
                net.Send(server, new NetCallback(), new byte[] { 0x02, 0x30, 0x31, 0x03 });
                Assert.Equal(new byte[] { 0x02, 0x30, 0x31, 0x03 }, pty.Read(4));
                pty.Device.Write(new byte[] { 0x02, 0x30, 0x31, 0x34, 0x03 }, 0, 5);
                // The event is raised by hand on the client's private rsClient port, because Mono
                // never raises DataReceived itself.
                Loopback.RaiseDataReceived(Loopback.Field<Rs232Client>(net, "rsClient").SerialPort);
                Assert.True(Loopback.Wait(() => got != null));
                Assert.Equal(new byte[] { 0x02, 0x30, 0x31, 0x34, 0x03 }, got);
                net.Dispose();
            }
        }
    }
}
