/*
 * Checks FunctionHelper's hex-to-decimal conversion, and checks that UDPClient.Close disposes a
 * socket that is bound but never connected and clears its UdpClient property.
 */
using System.Net;
using System.Net.Sockets;
using MBDeviceService.Operation;
using Xunit;

namespace AutoScale.Tests.Drivers
{
    /// <summary>
    /// 022's helpers under 021's Modbus client: value conversion and the UDP link it closes.
    /// </summary>
    public class ModbusOperationTests
    {
        [Fact]
        public void SignedHexGivesNegativeValuesForEveryWidth()
        {
            var fn = FunctionHelper.GetIns();
            // With the signed flag, the width comes from the string: "FF" is one byte (-1, while
            // "80" gives -128) and "FFFE" is two bytes (-2). Without the flag, "FF" is 255.
            Assert.Equal(-1, fn.Convert16To10("FF", true));
            Assert.Equal(-128, fn.Convert16To10("80", true));
            Assert.Equal(127, fn.Convert16To10("7F", true));
            Assert.Equal(-2, fn.Convert16To10("FFFE", true));
            Assert.Equal(255, fn.Convert16To10("FF"));
        }

        [Fact]
        public void CloseReleasesABoundUdpSocketThatNeverConnected()
        {
            var link = new MBDeviceService.Operation.NetWork.UDPClient { UdpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) };
            link.Close();
            Assert.Null(link.UdpClient);
        }
    }
}
