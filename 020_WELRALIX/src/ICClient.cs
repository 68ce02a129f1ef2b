/*
 * Wraps one MQTTnet client that connects with the settings in ClientOptions and publishes UTF-8
 * text. When a topic is given, it also subscribes to that topic and forwards received payloads as
 * strings. Either constructor starts a connection that is not awaited. The library's Connected
 * callback then raises this class's Connected event, writes a log entry and subscribes. On a
 * disconnect the Disconnected event is raised and logged, and a background task waits three
 * seconds and connects again with the same client object and handlers. Errors are written through
 * the shared Log instance rather than thrown to callers.
 */
using MQTTnet;
using MQTTnet.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WELRALIX
{
    public class ICClient
    {
        public delegate void AsyncCompleteEventHandler(string SubMsg);//异步操作完成的委托
        public event AsyncCompleteEventHandler MessageReceived;//数据接收完成的事件

        public delegate void DisconnectedEventHandler();//断开连接的委托
        public event DisconnectedEventHandler Disconnected;//连接断开的事件
        public event DisconnectedEventHandler Connected;//连接成功的事件
        public event DisconnectedEventHandler PublishCompleted;//发布成功的事件

        private ClientOptions client_Options;
        /// <summary>
        /// Null or whitespace means publish-only, and MqttClient_Connected then subscribes to
        /// nothing.
        /// </summary>
        private string SubTopic;
        /// <summary>
        /// Created on the first connect and reused for every reconnect, so its event handlers are
        /// attached only once.
        /// </summary>
        public MqttClient mqttClient = null;


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="client_Options">MQTT客户端参数</param>
        /// <param name="SubTopic">订阅的主题</param>
        public ICClient(ClientOptions client_Options, string SubTopic)
        {
            try
            {
                this.SubTopic = SubTopic;
                this.client_Options = client_Options;
                // Returns once the connect has been started, not finished. A Publish before the
                // connection completes is logged as not connected and dropped.
                this.Connect();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }

        /// <summary>
        /// 构造方法;用于客户端只发布的情况
        /// </summary>
        /// <param name="client_Options">Mqtt客户端参数</param>
        public ICClient(ClientOptions client_Options)
        {
            try
            {
                this.client_Options = client_Options;
                this.Connect();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }

        /// <summary>
        /// 连接
        /// </summary>
        private void Connect()
        {
            try
            {
                this.ConnectMqttServerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }

        /// <summary>
        /// 异步连接
        /// 仅创建一次MQTT客户端
        /// </summary>
        private void ConnectMqttServerAsync()
        {
            // Prevents a second client from being created, and the handlers from being attached
            // again, on reconnect; otherwise every event would be raised more than once.
            if (this.mqttClient == null)
            {
                this.mqttClient = new MqttFactory().CreateMqttClient() as MqttClient;
                this.mqttClient.ApplicationMessageReceived += new EventHandler<MqttApplicationMessageReceivedEventArgs>(this.MqttClient_ApplicationMessageReceived);
                this.mqttClient.Connected += new EventHandler<MqttClientConnectedEventArgs>(this.MqttClient_Connected);
                this.mqttClient.Disconnected += new EventHandler<MqttClientDisconnectedEventArgs>(this.MqttClient_Disconnected);
            }
            try
            {
                // A clean session is requested, so the broker keeps no subscriptions across
                // connections. For this reason MqttClient_Connected subscribes again on every
                // connect.
                MqttClientOptionsBuilder builder = new MqttClientOptionsBuilder().WithTcpServer(client_Options.IP, client_Options.port).WithClientId(client_Options.clientId).WithCredentials(client_Options.uid, client_Options.pwd)
                .WithCleanSession();

                // The returned task is not awaited, so a connect that fails asynchronously reaches
                // neither the catch below nor the callers' catch blocks.
                this.mqttClient.ConnectAsync(builder.Build());

            }
            catch (Exception ex2)
            {
                throw ex2;

            }


        }
        /// <summary>
        /// 订阅主题
        /// </summary>
        /// <param name="SubTopic">订阅的主题</param>
        private void SubScribeTopic(string SubTopic)
        {
            try
            {
                // Subscription runs on a thread-pool task that is not awaited, so only errors
                // raised while starting it are caught here.
                Task.Run(async () =>
                {
                    // QoS 0: the broker delivers each message at most once and sends no
                    // acknowledgement.
                    await this.mqttClient.SubscribeAsync(new List<TopicFilter>
                    {
                        new TopicFilter(SubTopic, MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce)
                    });
                });
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }

        /// <summary>
        /// 添加发布事件完成事件
        /// </summary>
        /// <param name="PublishCompleted2">发布完成事件</param>
        public void PublishAddEvent(DisconnectedEventHandler PublishCompleted2)
        {
            this.PublishCompleted += PublishCompleted2;
        }


        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="PublishTopic">发布主题</param>
        /// <param name="PublishMsg">发布内容</param>
        public void Publish(string PublishTopic, string PublishMsg)
        {
            try
            {
                ArrayList ltMsg = new ArrayList();
                // Both checks write to the communication log and drop the message without raising
                // PublishCompleted.
                if (this.mqttClient == null || !this.mqttClient.IsConnected)
                {
                    ltMsg = new ArrayList();
                    ltMsg.Add(this.client_Options.clientId + "MQTT客户端尚未连接！");
                    Log.GetIns().WriteReadmeLog(ltMsg, Log.LogType.CommLog);
                    return;
                }
                if (string.IsNullOrEmpty(PublishTopic))
                {
                    ltMsg = new ArrayList();
                    ltMsg.Add(this.client_Options.clientId + "发布主题不能为空！");
                    Log.GetIns().WriteReadmeLog(ltMsg, Log.LogType.CommLog);
                    return;
                }
                // Uses QoS 0 without the retain flag, so the broker neither confirms the message
                // nor keeps it for later subscribers. A null PublishMsg makes UTF8.GetBytes throw,
                // and the outer catch logs it.
                MqttApplicationMessageBuilder builder = new MqttApplicationMessageBuilder()
               .WithTopic(PublishTopic)
               .WithPayload(System.Text.Encoding.UTF8.GetBytes(PublishMsg))
               .WithQualityOfServiceLevel(MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce)
               .WithRetainFlag(false);

                var options = builder.Build();
                // Not awaited, so a failed publish is not logged here; PublishCompleted is raised
                // once the publish task has finished successfully.
                this.mqttClient.PublishAsync(options).ContinueWith(t =>
                {
                    try
                    {
                        // A faulted or cancelled publish leaves PublishCompleted unraised.
                        if (t.Status == TaskStatus.RanToCompletion && this.PublishCompleted != null)
                        {
                            this.PublishCompleted();
                        }
                    }
                    catch (Exception ex2)
                    {
                        Log.GetIns().WriteErrorLog(ex2, Log.LogType.Error, "");
                    }
                });
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }


        private void MqttClient_Disconnected(object sender, MqttClientDisconnectedEventArgs e)
        {
            try
            {
                if (this.Disconnected!=null)
                {
                    // Subscribers run first. If one throws, the catch below skips both the log
                    // entry and the reconnect.
                    this.Disconnected();
                }
                ArrayList ltMsg = new ArrayList();
                ltMsg.Add(this.client_Options.clientId + "已断开MQTT连接！");
                Log.GetIns().WriteReadmeLog(ltMsg, Log.LogType.CommLog);
                // Each Disconnected callback schedules exactly one delayed retry.
                this.REConnectMqtt();

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }
        private void MqttClient_Connected(object sender, MqttClientConnectedEventArgs e)
        {
            try
            {
                if (this.Connected != null)
                {
                    // If a subscriber throws, the catch below also skips the log entry and the
                    // subscription.
                    this.Connected();
                }
                ArrayList ltMsg = new ArrayList();
                ltMsg.Add(this.client_Options.clientId + "已连接到MQTT服务器！");
                Log.GetIns().WriteReadmeLog(ltMsg, Log.LogType.CommLog);

                if (!string.IsNullOrWhiteSpace(SubTopic))
                {
                    SubScribeTopic(SubTopic);
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }

        private void MqttClient_ApplicationMessageReceived(object sender, MqttApplicationMessageReceivedEventArgs e)
        {
            try
            {
                if (this.MessageReceived != null)
                {
                    // The payload is decoded as UTF-8 and handed to subscribers inside the
                    // library's callback. With no subscribers the message is discarded.
                    this.MessageReceived(Encoding.UTF8.GetString(e.ApplicationMessage.Payload));
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }
        private void REConnectMqtt()
        {
            try
            {
                this.REConnect();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }
        private void REConnect()
        {
            try
            {
                // The task starts immediately, so the Disconnected callback returns without
                // waiting for the delay.
                Task task = new Task((System.Action)(() =>
                {
                    // Connection state is checked before the three-second wait, not after it. The
                    // retry reuses the same options and client.
                    if (!this.mqttClient.IsConnected)
                    {
                        Thread.Sleep(3000);
                        this.Connect();
                    }
                }));
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error, "");
            }
        }



    }
}
