using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WELRALIX;
using Xunit;

namespace AutoScale.Tests.Mqtt
{
    /// <summary>A mosquitto broker on 127.0.0.1 at a free port, run as a child process of the test.</summary>
    sealed class Broker : IDisposable
    {
        public readonly int Port;
        private Process process;

        public Broker()
        {
            // Port 0 lets the OS choose a free port; the listener is stopped so mosquitto can bind
            // to it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Start();
        }

        public void Start()
        {
            process = Process.Start(new ProcessStartInfo("mosquitto", "-p " + Port) { UseShellExecute = false, RedirectStandardError = true });
            // The redirected stderr is drained and discarded so a full pipe cannot stall the
            // broker.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            // The broker counts as ready once a TCP connect succeeds, within 5 s.
            Assert.True(Wait(() => { try { using (new TcpClient("127.0.0.1", Port)) return true; } catch (SocketException) { return false; } }, 5000), "mosquitto did not start");
        }

        public void Kill()
        {
            // Kill may be called twice: an explicit Kill followed by Dispose does nothing the
            // second time.
            if (process == null || process.HasExited) return;
            process.Kill();
            process.WaitForExit();
        }

        public void Dispose() { Kill(); }

        /// <summary>
        /// Polls every 50 ms and returns true as soon as the condition holds, or false once ms have
        /// passed; the condition is always checked at least once.
        /// </summary>
        public static bool Wait(Func<bool> condition, int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(50);
            }
            return true;
        }
    }

    public class ICClientTests
    {
        private static ClientOptions Options(int port, string clientId)
        {
            return new ClientOptions { IP = "127.0.0.1", port = port, clientId = clientId, uid = "scale", pwd = "secret" };
        }

        /// <summary>Publishes until the subscriber has the message (its SUBSCRIBE goes out after CONNACK).</summary>
        private static string PublishUntilReceived(ICClient publisher, ICClient subscriber, string topic, string text)
        {
            string received = null;
            subscriber.MessageReceived += msg => received = msg;
            // Publishes again after every 200 ms without delivery, for up to 5 s, because messages
            // published before the subscription took effect are not delivered.
            Broker.Wait(() => { publisher.Publish(topic, text); return Broker.Wait(() => received != null, 200); }, 5000);
            return received;
        }

        [Fact]
        public void SubscriberReceivesWhatIsPublishedOnItsTopic()
        {
            using (Broker broker = new Broker())
            {
                ICClient subscriber = new ICClient(Options(broker.Port, "station-sub"), "autoscale/weight");
                ICClient publisher = new ICClient(Options(broker.Port, "station-pub"));
                Assert.True(Broker.Wait(() => subscriber.mqttClient.IsConnected && publisher.mqttClient.IsConnected, 5000));

                string other = null;
                // Keeps only the first message seen, so a delivery of "not mine", which is
                // published first, would stick.
                subscriber.MessageReceived += msg => other = other ?? msg;
                publisher.Publish("autoscale/other", "not mine");
                Assert.Equal("12.5 kg 称重", PublishUntilReceived(publisher, subscriber, "autoscale/weight", "12.5 kg 称重"));
                Assert.NotEqual("not mine", other);
            }
        }

        [Fact]
        public void RetriesEveryThreeSecondsUntilTheBrokerIsBackAndSubscribesAgain()
        {
            using (Broker broker = new Broker())
            {
                ICClient client = new ICClient(Options(broker.Port, "station-rc"), "autoscale/cmd");
                Assert.True(Broker.Wait(() => client.mqttClient.IsConnected, 5000));
                int disconnected = 0, connected = 0;
                client.Disconnected += () => Interlocked.Increment(ref disconnected);
                client.Connected += () => Interlocked.Increment(ref connected);

                broker.Kill();
                Assert.True(Broker.Wait(() => disconnected > 0, 3000), "drop not seen");
                Stopwatch sinceDrop = Stopwatch.StartNew();
                Thread.Sleep(3500); // the first attempt, 3 s after the drop, fails; the next comes 3 s later
                broker.Start();

                Assert.True(Broker.Wait(() => connected > 0, 6000), "no reconnect");
                // The drop is seen within 3 s. Attempts come 3 s and 6 s after it, and the broker
                // is back at 3.5 s, so the reconnect lands near 6 s; 5.5 s rules out the first
                // attempt having succeeded.
                Assert.InRange(sinceDrop.ElapsedMilliseconds, 5500, 9000);
                // One Disconnected is for the drop and at least one more for the failed attempt.
                Assert.True(disconnected >= 2, "the failed attempt raised no Disconnected");
                // Publishing to itself shows the client subscribed to its topic again after
                // reconnecting.
                Assert.Equal("start", PublishUntilReceived(client, client, "autoscale/cmd", "start"));
            }
        }
    }
}
