// Stand-in for the MQTTnet 2.x client library (not MQTTnet itself): a small MQTT 3.1.1 client over
// TcpClient with only the members that 020_WELRALIX's ICClient calls, written from those calls.
// It speaks the real protocol: CONNECT/CONNACK, SUBSCRIBE/SUBACK, PUBLISH (QoS 0), PINGREQ keep-alive.
// Connected is raised after CONNACK; Disconnected when the connection drops and also when a connect
// attempt fails (ICClient's 3 s reconnect loop rests on that).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Client;
using MQTTnet.Protocol;

namespace MQTTnet.Protocol
{
    public enum MqttQualityOfServiceLevel { AtMostOnce = 0, AtLeastOnce = 1, ExactlyOnce = 2 }
}

namespace MQTTnet
{
    public class MqttFactory
    {
        public MqttClient CreateMqttClient() { return new MqttClient(); }
    }

    public class MqttApplicationMessage
    {
        public string Topic { get; set; }
        public byte[] Payload { get; set; }
        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }
        public bool Retain { get; set; }
    }

    public class MqttApplicationMessageBuilder
    {
        private readonly MqttApplicationMessage message = new MqttApplicationMessage { Payload = new byte[0] };
        public MqttApplicationMessageBuilder WithTopic(string topic) { message.Topic = topic; return this; }
        public MqttApplicationMessageBuilder WithPayload(byte[] payload) { message.Payload = payload ?? new byte[0]; return this; }
        public MqttApplicationMessageBuilder WithQualityOfServiceLevel(MqttQualityOfServiceLevel qos) { message.QualityOfServiceLevel = qos; return this; }
        public MqttApplicationMessageBuilder WithRetainFlag(bool retain) { message.Retain = retain; return this; }
        public MqttApplicationMessage Build() { return message; }
    }

    public class TopicFilter
    {
        public TopicFilter(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel)
        {
            Topic = topic;
            QualityOfServiceLevel = qualityOfServiceLevel;
        }
        public string Topic { get; }
        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; }
    }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessageReceivedEventArgs(MqttApplicationMessage applicationMessage) { ApplicationMessage = applicationMessage; }
        public MqttApplicationMessage ApplicationMessage { get; }
    }
}

namespace MQTTnet.Client
{
    public class MqttClientOptions
    {
        public string Server { get; set; }
        public int Port { get; set; } = 1883;
        public string ClientId { get; set; } = "";
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool CleanSession { get; set; }
        public ushort KeepAliveSeconds { get; set; } = 15;
    }

    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions options = new MqttClientOptions();
        public MqttClientOptionsBuilder WithTcpServer(string server, int? port = null) { options.Server = server; options.Port = port ?? 1883; return this; }
        public MqttClientOptionsBuilder WithClientId(string clientId) { options.ClientId = clientId ?? ""; return this; }
        public MqttClientOptionsBuilder WithCredentials(string username, string password) { options.UserName = username; options.Password = password; return this; }
        public MqttClientOptionsBuilder WithCleanSession(bool value = true) { options.CleanSession = value; return this; }
        public MqttClientOptions Build() { return options; }
    }

    public class MqttClientConnectedEventArgs : EventArgs { }

    public class MqttClientDisconnectedEventArgs : EventArgs
    {
        public MqttClientDisconnectedEventArgs(bool clientWasConnected, Exception exception) { ClientWasConnected = clientWasConnected; Exception = exception; }
        public bool ClientWasConnected { get; }
        public Exception Exception { get; }
    }

    public class MqttClient
    {
        public event EventHandler<MqttApplicationMessageReceivedEventArgs> ApplicationMessageReceived;
        public event EventHandler<MqttClientConnectedEventArgs> Connected;
        public event EventHandler<MqttClientDisconnectedEventArgs> Disconnected;

        private readonly object sendLock = new object();
        private readonly Dictionary<ushort, TaskCompletionSource<bool>> pendingSubscribes = new Dictionary<ushort, TaskCompletionSource<bool>>();
        private volatile TcpClient tcp;
        private Timer pinger;
        private int lastPacketId;

        public bool IsConnected { get { return tcp != null; } }

        public async Task ConnectAsync(MqttClientOptions options)
        {
            TcpClient t = new TcpClient();
            try
            {
                await t.ConnectAsync(options.Server, options.Port).ConfigureAwait(false);
                NetworkStream s = t.GetStream();
                MemoryStream body = new MemoryStream();
                WriteString(body, "MQTT");
                body.WriteByte(4); // protocol level 3.1.1
                bool withUser = options.UserName != null;
                body.WriteByte((byte)((options.CleanSession ? 0x02 : 0) | (withUser ? 0x80 : 0) | (withUser && options.Password != null ? 0x40 : 0)));
                body.WriteByte((byte)(options.KeepAliveSeconds >> 8));
                body.WriteByte((byte)options.KeepAliveSeconds);
                WriteString(body, options.ClientId);
                if (withUser) WriteString(body, options.UserName);
                if (withUser && options.Password != null) WriteString(body, options.Password);
                WritePacket(s, 0x10, body.ToArray());

                t.ReceiveTimeout = 10000;
                int header;
                byte[] connack = ReadPacket(s, out header);
                t.ReceiveTimeout = 0;
                if (connack == null || header >> 4 != 2 || connack.Length < 2)
                    throw new IOException("MQTT broker sent no CONNACK");
                if (connack[1] != 0)
                    throw new IOException("MQTT broker refused the connection, return code " + connack[1]);

                lock (sendLock)
                {
                    tcp = t;
                    int period = options.KeepAliveSeconds * 1000;
                    if (period > 0) pinger = new Timer(_ => Ping(t), null, period, period);
                }
                new Thread(() => ReceiveLoop(t)) { IsBackground = true, Name = "MQTT receive" }.Start();
            }
            catch (Exception ex)
            {
                t.Close();
                Disconnected?.Invoke(this, new MqttClientDisconnectedEventArgs(false, ex));
                throw;
            }
            Connected?.Invoke(this, new MqttClientConnectedEventArgs());
        }

        public async Task SubscribeAsync(IList<TopicFilter> topicFilters)
        {
            ushort id = (ushort)(Interlocked.Increment(ref lastPacketId) % 65535 + 1);
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            lock (pendingSubscribes) pendingSubscribes[id] = done;
            MemoryStream body = new MemoryStream();
            body.WriteByte((byte)(id >> 8));
            body.WriteByte((byte)id);
            foreach (TopicFilter filter in topicFilters)
            {
                WriteString(body, filter.Topic);
                body.WriteByte((byte)filter.QualityOfServiceLevel);
            }
            Send(0x82, body.ToArray());
            await done.Task.ConfigureAwait(false);
        }

        public Task PublishAsync(MqttApplicationMessage applicationMessage)
        {
            // Only QoS 0 can be published here. MQTTnet also publishes at QoS 1 and 2.
            if (applicationMessage.QualityOfServiceLevel != MqttQualityOfServiceLevel.AtMostOnce)
                throw new NotSupportedException("This stand-in publishes with QoS 0 only.");
            MemoryStream body = new MemoryStream();
            WriteString(body, applicationMessage.Topic);
            body.Write(applicationMessage.Payload, 0, applicationMessage.Payload.Length);
            Send((byte)(0x30 | (applicationMessage.Retain ? 1 : 0)), body.ToArray());
            return Task.FromResult(0);
        }

        private void ReceiveLoop(TcpClient t)
        {
            try
            {
                NetworkStream s = t.GetStream();
                while (true)
                {
                    int header;
                    byte[] body = ReadPacket(s, out header);
                    if (body == null) throw new IOException("MQTT broker closed the connection");
                    int type = header >> 4;
                    if (type == 3) // PUBLISH
                    {
                        int topicLength = (body[0] << 8) | body[1];
                        // A QoS 1 or 2 PUBLISH is read but never acknowledged in this stub.
                        // MQTTnet answers it with PUBACK or PUBREC.
                        int start = 2 + topicLength + (((header >> 1) & 3) > 0 ? 2 : 0);
                        byte[] payload = new byte[body.Length - start];
                        Array.Copy(body, start, payload, 0, payload.Length);
                        MqttApplicationMessage message = new MqttApplicationMessage
                        {
                            Topic = Encoding.UTF8.GetString(body, 2, topicLength),
                            Payload = payload,
                            QualityOfServiceLevel = (MqttQualityOfServiceLevel)((header >> 1) & 3),
                            Retain = (header & 1) != 0
                        };
                        ApplicationMessageReceived?.Invoke(this, new MqttApplicationMessageReceivedEventArgs(message));
                    }
                    else if (type == 9) // SUBACK
                    {
                        ushort id = (ushort)((body[0] << 8) | body[1]);
                        TaskCompletionSource<bool> done;
                        lock (pendingSubscribes)
                        {
                            if (!pendingSubscribes.TryGetValue(id, out done)) continue;
                            pendingSubscribes.Remove(id);
                        }
                        if (Array.IndexOf(body, (byte)0x80, 2) >= 0) done.TrySetException(new IOException("MQTT broker refused the subscription"));
                        else done.TrySetResult(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Drop(t, ex);
            }
        }

        private void Ping(TcpClient t)
        {
            try { Send(0xC0, new byte[0]); }
            catch (Exception ex) { Drop(t, ex); }
        }

        private void Send(byte header, byte[] body)
        {
            TcpClient t;
            Exception error;
            lock (sendLock)
            {
                t = tcp;
                if (t == null) throw new InvalidOperationException("The MQTT client is not connected.");
                try
                {
                    WritePacket(t.GetStream(), header, body);
                    return;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }
            Drop(t, error);
            throw error;
        }

        /// <summary>Closes the connection once and raises Disconnected.</summary>
        private void Drop(TcpClient t, Exception ex)
        {
            lock (sendLock)
            {
                if (tcp != t) return;
                tcp = null;
                pinger?.Dispose();
                pinger = null;
            }
            t.Close();
            lock (pendingSubscribes)
            {
                foreach (TaskCompletionSource<bool> done in pendingSubscribes.Values) done.TrySetException(ex);
                pendingSubscribes.Clear();
            }
            Disconnected?.Invoke(this, new MqttClientDisconnectedEventArgs(true, ex));
        }

        private static void WriteString(Stream s, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            s.WriteByte((byte)(bytes.Length >> 8));
            s.WriteByte((byte)bytes.Length);
            s.Write(bytes, 0, bytes.Length);
        }

        private static void WritePacket(Stream s, byte header, byte[] body)
        {
            MemoryStream packet = new MemoryStream();
            packet.WriteByte(header);
            int length = body.Length;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.WriteByte((byte)(length > 0 ? digit | 0x80 : digit));
            } while (length > 0);
            packet.Write(body, 0, body.Length);
            s.Write(packet.GetBuffer(), 0, (int)packet.Length);
        }

        /// <summary>Reads one packet; null when the stream ends before it.</summary>
        private static byte[] ReadPacket(Stream s, out int header)
        {
            header = s.ReadByte();
            if (header < 0) return null;
            int length = 0, multiplier = 1, digit;
            do
            {
                digit = s.ReadByte();
                if (digit < 0) return null;
                length += (digit & 0x7F) * multiplier;
                multiplier *= 128;
            } while ((digit & 0x80) != 0);
            byte[] body = new byte[length];
            for (int read = 0; read < length;)
            {
                int n = s.Read(body, read, length - read);
                if (n <= 0) return null;
                read += n;
            }
            return body;
        }
    }
}
