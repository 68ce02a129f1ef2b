using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using PCManualScale;
using PCManualScale.CustomScale;
using PCManualScale.Model;
using Xunit;

namespace AutoScale.Tests.PCManualScale
{
    /// <summary>
    /// A scale on one end of a socat pseudo-terminal pair writes its readings; PlatformScale listens
    /// on the other end. Mono can open neither end as a SerialPort (its DTR ioctl fails on a pty)
    /// nor raises SerialPort.DataReceived, so the test reads the pty itself and hands each line to
    /// NetRs232's DataReceived, as the port does on Windows.
    /// </summary>
    public class PlatformScaleTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own directory, so the pty links of concurrent tests cannot collide.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pcms_" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;
        private readonly FileStream scaleEnd;
        private readonly FileStream hostEnd;
        private readonly PlatformScale scale;
        private readonly BlockingCollection<string> events = new BlockingCollection<string>();
        private readonly Thread pump;
        private volatile bool stop;
        private readonly Timer keepAwake;

        public PlatformScaleTests()
        {
            // Under Mono the stability timer's first check was seen to come about 1 s late now and
            // then; a 100 ms timer beside it keeps Mono's timer thread waking.
            keepAwake = new Timer(o => { }, null, 0, 100);
            Directory.CreateDirectory(dir);
            // The raw ptys without echo pass bytes unchanged and do not send the scale's writes
            // back to it.
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={dir}/scale pty,raw,echo=0,link={dir}/host") { UseShellExecute = false });
            // Waits up to 5 s (50 × 100 ms) for socat to create both links.
            for (int i = 0; i < 50 && !(File.Exists(dir + "/scale") && File.Exists(dir + "/host")); i++) Thread.Sleep(100);
            scaleEnd = new FileStream(dir + "/scale", FileMode.Open, FileAccess.Write);
            hostEnd = new FileStream(dir + "/host", FileMode.Open, FileAccess.Read);

            scale = new PlatformScaleSmall(new SerialPortModel { PortName = dir + "/host" });
            scale.ERealWeight += w => events.Add("weight " + w);
            scale.EZeroingCompleted += s => events.Add("zero " + s);
            scale.EWeightInRange += s => events.Add("in");
            scale.EWeightOverRange += s => events.Add("over");
            scale.EWeightUnderRange += s => events.Add("under");
            scale.EWeightUpLoadCompleted += w => events.Add("upload " + w);
            // Zero is accepted between -0.05 and 0.05 kg with no wait, a weight must stay stable
            // for 1 s, and the range is 9.5 to 10.5 kg.
            scale.platformScaleModel.ZeroLowerlimit = -0.05m;
            scale.platformScaleModel.ZeroUpperlimit = 0.05m;
            scale.platformScaleModel.ZeroStableTimes = 0;
            scale.platformScaleModel.WeightStableTimes = 1;
            scale.platformScaleModel.OverproofDown = 9.5m;
            scale.platformScaleModel.OverproofUp = 10.5m;

            // The port and its DataReceived delegate are private, so they are reached by
            // reflection.
            object port = typeof(PlatformScale).GetField("scalePort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scale);
            FieldInfo received = typeof(NetRs232).GetField("DataReceived", BindingFlags.NonPublic | BindingFlags.Instance);
            pump = new Thread(() =>
            {
                var line = new StringBuilder();
                int b;
                try
                {
                    while (!stop && (b = hostEnd.ReadByte()) >= 0)
                    {
                        // A reading ends only at '\r', as Send writes it, and the '\r' is not
                        // passed on.
                        if (b != '\r') { line.Append((char)b); continue; }
                        ((Delegate)received.GetValue(port))?.DynamicInvoke(port, line.ToString());
                        line.Clear();
                    }
                }
                catch (IOException) { }
            }) { IsBackground = true };
            pump.Start();
        }

        private void Send(string reading)
        {
            byte[] data = Encoding.ASCII.GetBytes(reading + "\r");
            scaleEnd.Write(data, 0, data.Length);
            scaleEnd.Flush();
        }

        /// <summary>Sends the reading every 100 ms for the given time.</summary>
        private void Hold(string reading, int ms)
        {
            // Sends ms/100 readings: 300 ms sends 3, and 1600 ms sends 16.
            for (int t = 0; t < ms; t += 100) { Send(reading); Thread.Sleep(100); }
        }

        private List<string> Drain()
        {
            var list = new List<string>();
            string e;
            while (events.TryTake(out e)) list.Add(e);
            return list;
        }

        [Fact]
        public void ZeroesThenReportsTheStableWeight()
        {
            Hold("+  0.00 kg", 300);
            Assert.Contains("weight 0.00", Drain());
            scale.WeighingStart();
            Hold("+  0.00 kg", 300);
            Assert.Contains("zero True", Drain());
            // 1.6 s of a steady 10.02 outlasts the 1 s stable time.
            Hold("+ 10.02 kg", 1600);
            List<string> seen = Drain();
            Assert.Contains("in", seen);
            Assert.Contains("upload 10.02", seen);
            Assert.False(scale.ScaleMetering);
        }

        [Fact]
        public void OverloadAndUnstableReadingsHoldTheUpload()
        {
            Hold("+  0.00 kg", 200);
            scale.WeighingStart();
            Hold("+  0.00 kg", 300);
            Hold("+ 12.00 kg", 300);
            Assert.Contains("over", Drain());
            // in range, but never for a whole second
            for (int i = 0; i < 3; i++) { Hold("+ 10.00 kg", 500); Hold("+ 11.00 kg", 500); }
            List<string> seen = Drain();
            Assert.Contains("in", seen);
            Assert.DoesNotContain(seen, e => e.StartsWith("upload"));
            Assert.True(scale.ScaleMetering);
            Hold("+ 10.00 kg", 3000);
            Assert.Contains("upload 10.00", Drain());
        }

        [Fact]
        public void RangeIsJudgedOnTheWeightAddedSinceTheLastIngredient()
        {
            // Range is judged on 30 - 20 = 10 kg, which is within 9.5 to 10.5, while the upload
            // reports the gross 30.00.
            scale.platformScaleModel.PreSumWeight = 20m;
            Hold("+ 20.00 kg", 200);
            scale.WeighingStart();
            Hold("+ 20.00 kg", 300);
            Assert.Contains("zero True", Drain());
            Hold("+ 30.00 kg", 3000);
            List<string> seen = Drain();
            Assert.DoesNotContain("over", seen);
            Assert.Contains("upload 30.00", seen);
        }

        [Fact]
        public void AHalfSecondStableTimeIsNotCutToNothing()
        {
            scale.platformScaleModel.WeightStableTimes = 0.5m;
            Hold("+  0.00 kg", 200);
            scale.WeighingStart();
            Hold("+  0.00 kg", 300);
            // 200 ms is shorter than the 0.5 s stable time, so nothing may be uploaded yet.
            Hold("+ 10.00 kg", 200);
            Assert.DoesNotContain(Drain(), e => e.StartsWith("upload"));
            Hold("+ 10.00 kg", 2000);
            Assert.Contains("upload 10.00", Drain());
        }

        [Fact]
        public void ReadsNegativeAndInvalidReadings()
        {
            Hold("-  1.25 kg", 200);
            // A reading of dashes only must come through as weight 0.
            Hold("- - - - - -", 200);
            List<string> seen = Drain();
            Assert.Contains("weight -1.25", seen);
            Assert.Contains("weight 0", seen);
        }

        public void Dispose()
        {
            // The pump is told to stop before the streams it reads are closed.
            stop = true;
            keepAwake.Dispose();
            scale.WeighingStop();
            if (!socat.HasExited) socat.Kill();
            socat.WaitForExit(2000);
            scaleEnd.Dispose();
            hostEnd.Dispose();
            try { Directory.Delete(dir, true); } catch { }
        }
    }
}
