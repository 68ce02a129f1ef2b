using System.Net;
using System.Net.Sockets;
using System.Threading;
using COMMDevice;
using Xunit;

namespace AutoScale.Tests.Foundation
{
    public class COMMDeviceTests
    {
        [Fact]
        public void TcpClientSendsAndReceivesEcho()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The echo peer returns what one Read got, then holds the socket 500 ms so the client
            // can read the echo before the close.
            var echo = new Thread(() =>
            {
                using (var peer = listener.AcceptTcpClient())
                {
                    var buf = new byte[64];
                    var s = peer.GetStream();
                    int n = s.Read(buf, 0, buf.Length);
                    s.Write(buf, 0, n);
                    Thread.Sleep(500);
                }
            });
            echo.Start();
            using (var net = new NetTCPClient())
            {
                byte[] got = null;
                net.DataReceived += (s, d) => got = d;
                Assert.True(net.SendDataSync("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, new byte[] { 0x10, 0x20, 0x30 }, ""));
                // DataReceived may fire on another thread, so the result is polled rather than
                // checked at once.
                Assert.True(Loopback.Wait(() => got != null));
                Assert.Equal(new byte[] { 0x10, 0x20, 0x30 }, got);
            }
            echo.Join();
            listener.Stop();
        }
    }
}
