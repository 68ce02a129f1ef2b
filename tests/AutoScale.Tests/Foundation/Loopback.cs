using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace AutoScale.Tests.Foundation
{
    /// <summary>
    /// Test-only glue that lets the drivers' serial and network code run on Linux under Mono against
    /// peers on this machine.
    /// </summary>
    public static class Loopback
    {
        [DllImport("__Internal")]
        static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        static readonly Lazy<bool> mapped = new Lazy<bool>(() =>
        {
            if (Type.GetType("Mono.Runtime") == null) return false;
            // A pseudo-terminal has no modem lines, so Mono's SerialPort.Open fails setting DTR/RTS
            // on it: the pty pair stands in for a serial cable, and setting a line is a no-op here.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libMonoPosixHelper.so", "getpid");
            // Ws2_32.dll (inet_addr) is the Windows socket library; libc has the same function.
            mono_dllmap_insert(IntPtr.Zero, "Ws2_32.dll", null, "libc.so.6", null);
            return true;
        });

        public static void MapNative() { var _ = mapped.Value; }

        /// <summary>Maps before any test runs: once Mono has bound a native function, a later mapping no longer counts.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void MapAtLoad() { MapNative(); }

        /// <summary>Mono reads serial bytes but never raises SerialPort.DataReceived; this raises
        /// it as .NET on Windows does once bytes are waiting.</summary>
        public static void RaiseDataReceived(SerialPort port)
        {
            for (int i = 0; i < 100 && port.BytesToRead == 0; i++) Thread.Sleep(20);
            var args = (SerialDataReceivedEventArgs)Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);
            var raise = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance,
                null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
            if (raise != null) raise.Invoke(port, new object[] { args });
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>This machine's own IPv4 address, as the drivers look it up by host name.</summary>
        public static IPAddress HostAddress()
        {
            return Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? IPAddress.Loopback;
        }

        public static bool Wait(Func<bool> done, int ms = 3000)
        {
            var sw = Stopwatch.StartNew();
            while (!done()) { if (sw.ElapsedMilliseconds > ms) return false; Thread.Sleep(20); }
            return true;
        }
    }

    /// <summary>Two linked pseudo-terminals made by socat: the code opens A, the test plays the device on B.</summary>
    public sealed class PtyPair : IDisposable
    {
        readonly Process socat;
        public readonly string A, B;
        public readonly SerialPort Device;

        public PtyPair()
        {
            Loopback.MapNative();
            socat = Process.Start(new ProcessStartInfo("socat", "-d -d pty,raw,echo=0 pty,raw,echo=0")
            { RedirectStandardError = true, UseShellExecute = false });
            var names = new string[2];
            for (int i = 0; i < 2; i++)
                names[i] = Regex.Match(socat.StandardError.ReadLine() ?? "", @"/dev/\S+").Value;
            A = names[0]; B = names[1];
            Device = new SerialPort(B, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 2000 };
            Device.Open();
        }

        public byte[] Read(int count)
        {
            var buf = new byte[count];
            for (int n = 0; n < count;) n += Device.Read(buf, n, count - n);
            return buf;
        }

        public void Dispose()
        {
            Device.Close();
            if (!socat.HasExited) socat.Kill();
            socat.Dispose();
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>net48 lacks this attribute; the compiler only needs its name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
