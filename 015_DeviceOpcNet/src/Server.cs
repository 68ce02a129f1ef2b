/*
 * Wraps an OPC DA 2.0 client connection behind the IOPCServer interface. It finds a named server
 * on a host through COM discovery, connects it, and forwards the server's shutdown notice through
 * ServerShutDown. Device groups from the configuration become OPC subscriptions: group names are
 * prefixed with the channel name, and item names are prefixed with it. Their data-change callbacks
 * turn raw values into device Items before calling the handler the caller supplied. The connected
 * server in m_server is shared by every other member, so ConnectRemoteServer has to succeed before
 * groups are created, checked or removed.
 */
using Opc;
using Opc.Da;
using OpcCom;
using Common;
using DeviceService;
using DeviceService.Device;
using static DeviceService.NetWork.ReceiveEvent;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Item = DeviceService.Device.Item;
using LogType = Common.Log.LogType;

namespace DeviceOpcNet {
    /// <summary>
    /// OPC 服务类
    /// </summary>
    public class Server : IOPCServer, IDisposable {

        #region 接口定义

        /// <summary>
        /// Declared to satisfy the interface; nothing in this class raises it.
        /// </summary>
        public event GlobalDataChangeEventHandler GlobalDataChange;

        /// <summary>
        /// Returns true only when a server whose name matches was found and connected; discovery
        /// errors and connect errors are logged and give false.
        /// </summary>
        public bool ConnectRemoteServer(DeviceServer DeviceServer) {
            try {
                //连接远程服务器
                Opc.Server[] servers = this.m_discovery.GetAvailableServers(Specification.COM_DA_20, DeviceServer.RemoteIP, null);
                Opc.Da.Server found = null;
                if (servers != null) {
                    foreach (Opc.Da.Server _server in servers) {
                        // The expected name is the server name prefixed with the host and a dot,
                        // except for a local host, and the match ignores case. For example,
                        // RemoteIP "host1" with ServerName "Srv" expects "host1.Srv", while
                        // "localhost" expects just "Srv".
                        if (string.Compare(_server.Name, string.Format("{0}{1}", DeviceServer.RemoteIP == "127.0.0.1" || DeviceServer.RemoteIP == "localhost" ? "" : string.Format("{0}.", DeviceServer.RemoteIP), DeviceServer.ServerName), true) == 0) {
                            found = _server;
                            break;
                        }
                    }
                }
                // With no match m_server keeps the earlier server and false is returned.
                if (found != null) {
                    this.m_server = found;
                    // The shutdown handler is attached only after Connect returns, so a failed
                    // connect leaves no handler on the new server.
                    this.m_server.Connect();
                    //连接状态的数据变更事件绑定到OPC服务实现的事件中
                    this.m_server.ServerShutdown += new ServerShutdownEventHandler(m_server_ServerShutdown);

                    return true;
                }
                return false;
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return false;
            }
        }

        /// <summary>
        /// Relays the remote server's shutdown reason to ServerShutDown subscribers. A subscriber's
        /// exception is logged here instead of escaping into the OPC library's callback.
        /// </summary>
        private void m_server_ServerShutdown(string reason) {
            try {
                if (this.ServerShutDown != null) {
                    this.ServerShutDown(reason);
                }
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
            }
        }

        /// <summary>
        /// Disposes every subscription on the server before disconnecting it. It returns false only
        /// when no server was ever connected; m_server keeps the disconnected server afterwards.
        /// </summary>
        public bool DisConnectRemoteServer() {
            try {
                if (this.m_server != null) {
                    foreach (Opc.Da.Subscription groups in this.m_server.Subscriptions) {
                        groups.Dispose();
                    }
                    this.m_server.Disconnect();

                    return true;
                }
                return false;
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return false;
            }
        }

        /// <summary>
        /// 创建设备组
        /// </summary>
        public IOPCGroup CreateGroup(Group<Item> Group,DataChangeEventHandler DataChange) {
            try {
                // An empty channel name means neither the subscription name nor the item names get
                // a channel prefix.
                return this.CreateGroup(Group, "",DataChange);
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return null;
            }
        }

        public IOPCGroup CreateGroup(Channel<Group<Item>> Channel, string GroupName, DataChangeEventHandler DataChange) {
            try {
               
                // Picks the first group of the channel whose name matches exactly; when none does,
                // null is returned and no subscription is made.
                Group<Item> Group = Channel.ListItems.Where(n => n.Name == GroupName).FirstOrDefault();
                if (Group != null) {
                    return this.CreateGroup(Group, Channel.Name,  DataChange);
                }
                return null;
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return null;
            }
        }

        /// <summary>
        /// Returns null both when a subscription with the computed name already exists and on any
        /// error. Without a connected server, the call to CreateSubscription fails into the catch,
        /// which also gives null.
        /// </summary>
        private Group CreateGroup(Group<Item> Group,string ChannelName,DataChangeEventHandler DataChange) {

            try {
                SubscriptionState subscriptionState = new SubscriptionState();
                // For example, channel "C1" with group "G1" gives the subscription name "C1_G1".
                subscriptionState.Name = (ChannelName == null || ChannelName == "") ? Group.Name : ChannelName + "_" + Group.Name;
                subscriptionState.ServerHandle = null;
                // The group's SubscriptionHandle becomes the client handle, and the data-change
                // callback receives it back as subscriptionHandle.
                subscriptionState.ClientHandle = Group.SubscriptionHandle;
                subscriptionState.Active = true;
                subscriptionState.UpdateRate = Group.UpdateRate;
                // A deadband of 0 asks the server to report every value change, with no percentage
                // filtering.
                subscriptionState.Deadband = 0;
                subscriptionState.Locale = null;
                // The duplicate check goes by name only, so a second group with the same channel
                // and group names is refused rather than added.
                bool existGroup = this.ExistGroup(subscriptionState.Name);
                if (!existGroup) {
                    Opc.Da.Subscription subscription = (Opc.Da.Subscription)this.m_server.CreateSubscription(subscriptionState);
                    if (Group.ListItems != null && Group.ListItems.Count > 0) {
                        Opc.Da.Item[] items = new Opc.Da.Item[Group.ListItems.Count];
                        for (int i = 0; i < Group.ListItems.Count; i++) {
                            items[i] = new Opc.Da.Item();
                            items[i].ClientHandle = Group.ListItems[i].ClientHandle;
                            // Item names use a dot separator where the subscription name uses an
                            // underscore. For example, channel "C1" with item ID "Tag" gives
                            // "C1.Tag".
                            items[i].ItemName = (ChannelName == null || ChannelName == "") ? Group.ListItems[i].ItemID : ChannelName + "." + Group.ListItems[i].ItemID;
                            // DeviceByte and DecimalDigit go out with each item, and the callback
                            // below reads them back from each result to choose its conversion.
                            items[i].DeviceByte = Group.ListItems[i].Byte;
                            items[i].DecimalDigit = Group.ListItems[i].DecimalDigit;
                        }
                        subscription.AddItems(items);
                    }
                    Group group = new Group();
                    group.GroupName = subscriptionState.Name;
                    group.DeviceGroup = Group;
                    // The callback is attached only when the group asks for data changes.
                    // Otherwise the subscription still exists but never calls DataChange.
                    if (Group.DataChange) {
                        // Each notification becomes one array of device Items in the same order as
                        // the OPC results. An exception in any element is logged, and then the
                        // whole batch is not delivered.
                        subscription.DataChanged += delegate(object subscriptionHandle, object requestHandle, ItemValueResult[] values) {
                            try {
                                if (DataChange != null) {
                                    DeviceService.Device.Item[] items = new DeviceService.Device.Item[values.Length];
                                    for (int i = 0; i < values.Length; i++) {
                                        items[i] = new DeviceService.Device.Item();
                                        items[i].ClientHandle = (int)values[i].ClientHandle;
                                        // ResultID holds only whether the OPC result code counts
                                        // as success, not the code itself.
                                        items[i].ResultID = values[i].ResultID.Succeeded();
                                        items[i].Quality = values[i].Quality.ToString();
                                        items[i].DecimalDigit = values[i].DecimalDigit;
                                        items[i].Byte = values[i].DeviceByte;
                                        // DeviceByte selects the conversion: 0 is read as a
                                        // boolean, 1 and 2 as an integer, 99 passes the raw value
                                        // through as its text, and any other code is turned into a
                                        // string. A null value becomes false or "0" so downstream
                                        // code always receives a value.
                                        if (values[i].DeviceByte == 0) {
                                            // A non-null value has to be a boxed bool here;
                                            // anything else fails the cast and ends in the catch.
                                            items[i].BooleanValue = values[i].Value == null ? false : (bool)values[i].Value;
                                        } else if (values[i].DeviceByte == 1 || values[i].DeviceByte == 2) {
                                            items[i].Value = values[i].Value == null ? "0" : values[i].Value.ToString();
                                            // The value is parsed from its text. For example, a
                                            // value 12 becomes "12" and then 12, while text such
                                            // as "1.5" cannot be parsed and ends in the catch.
                                            items[i].DecimalValue = int.Parse(items[i].Value.ToString());
                                        } else if (values[i].DeviceByte == 99) {
                                            // Convert.ToString turns null into an empty string,
                                            // unlike the other branches, which substitute "0".
                                            items[i].Value = Convert.ToString(values[i].Value);
                                        } else {
                                            items[i].Value = values[i].Value == null ? "0" : values[i].Value.ToString();
                                        }
                                    }
                                    DataChange(subscriptionHandle, requestHandle, items);
                                }
                            } catch (Exception ex) {
                                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                            }
                        };
                    }
                    group.subscription = subscription;
                    return group;
                }
                // The duplicate case is written to the readme log rather than the error log, and
                // the caller only sees null.
                ArrayList data = new ArrayList();
                data.Add(string.Format("已存在组{0}", subscriptionState.Name));
                Log.GetIns().WriteReadmeLog(data, LogType.ALL);
                return null;
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return null;
            }
        }

        /// <summary>
        /// 总组是通过代码编写的，所以变更总组先得通过删除原来的组。
        /// </summary>
        public bool RemoveGroup(string GroupName) {
            try {

                bool removed = false;
                if (this.m_server != null) {
                    foreach (Opc.Da.Subscription item in this.m_server.Subscriptions) {
                        if (item.Name == GroupName) {
                            this.m_server.CancelSubscription(item);
                            item.Dispose();
                            this.m_server.Subscriptions.Remove(item);
                            removed = true;
                            // Leaving the loop at once means the enumeration does not go on after
                            // the collection has just been changed.
                            break;
                        }
                    }

                }
                return removed;
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return false;
            }
        }

        /// <summary>
        /// 是否存在该组
        /// </summary>
        public bool ExistGroup(string GroupName) {
            try {
                if (this.m_server != null) {
                    foreach (Opc.Da.Subscription item in this.m_server.Subscriptions) {
                        if (item.Name == GroupName) {
                            return true;
                        }
                    }
                    return false;
                }
                return false;
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return false;
            }
        }

        /// <summary>
        /// 释放OPC资源
        /// </summary>
        public void Dispose() {
            try {
                if (this.m_server != null) {
                    this.m_server.Disconnect();
                }


            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
            }
        }

        /// <summary>
        /// 连接状态
        /// </summary>
        public bool ConnectionStatus {
            // A plain stored flag; nothing in this class assigns or reads it.
            get; set;
        }

        /// <summary>
        /// Builds a monitor for the given log name; a constructor failure is logged and gives null.
        /// </summary>
        public DeviceService.Handshake.IMonitorDevice CreateMonitor(string LogName) {
            try {
                return new DeviceOpcNet.Handshake.MonitorDevice(LogName);
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return null;
            }
        }

        /// <summary>
        /// The handshake receives this instance so it can use this server's connection.
        /// </summary>
        public DeviceService.Handshake.IPCRequestHandshake CreatePCRequestHandshake(Group<Item> Group) {
            try {
                return new DeviceOpcNet.Handshake.PCRequestHandshake(this, Group);
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return null;
            }
        }

        /// <summary>
        /// Same as the overload above, but the group is named within a channel.
        /// </summary>
        public DeviceService.Handshake.IPCRequestHandshake CreatePCRequestHandshake(Channel<Group<Item>> Channel, string GroupName) {
            try {
                return new DeviceOpcNet.Handshake.PCRequestHandshake(this, Channel, GroupName);
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return null;
            }
        }

        /// <summary>
        /// The handshake receives this instance along with the group.
        /// </summary>
        public DeviceService.Handshake.IPLCRepuestHandshake CreatePLCRepuestHandshake(Group<Item> Group) {
            try {
                return new DeviceOpcNet.Handshake.PLCRepuestHandshake(this, Group);
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return null;
            }
        }

        /// <summary>
        /// Same as the overload above, but the group is named within a channel.
        /// </summary>
        public DeviceService.Handshake.IPLCRepuestHandshake CreatePLCRepuestHandshake(Channel<Group<Item>> Channel, string GroupName) {
            try {
                return new DeviceOpcNet.Handshake.PLCRepuestHandshake(this, Channel, GroupName);
            } catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, LogType.ALL);
                return null;
            }
        }


        /// <summary>
        /// Raised from m_server_ServerShutdown with the reason text the OPC server sent.
        /// </summary>
        public event ServerShutDownArgs ServerShutDown;

        #endregion

        #region 构造函数与变量
        //程序连接的OPC服务变量
        Opc.Da.Server m_server = null;
        //OPC网络扫描接口变量
        Opc.IDiscovery m_discovery = new OpcCom.ServerEnumerator();

        /// <summary>
        /// The constructor does nothing; no server is connected until ConnectRemoteServer succeeds.
        /// </summary>
        public Server() { }
        #endregion

    }
}
