/*
 * Wraps an OPC DA Subscription, held in the internal subscription field, and converts between
 * DeviceService.Device.Item arrays and Opc.Da item and value types for synchronous and
 * asynchronous reads, writes and refreshes. Each read or write path matches the caller's items to
 * subscription items by ClientHandle, calls the subscription, and copies the results into new Item
 * objects holding a success flag, the handles and, for reads, quality and value. The async calls
 * pass OnReadComplete or OnWriteComplete as callbacks, which convert the results and raise
 * AsyncReadComplete or AsyncWriteComplete with the caller's requestHandle. The subscription field
 * is never assigned in this class, so other code must set it first; until then each operation only
 * logs. Exceptions inside the operations are logged and not rethrown, and every log step replaces
 * the shared arrLog list.
 */
using System;
using System.Collections;
using Opc.Da;
using Opc;
using Common;
using static DeviceService.NetWork.ReceiveEvent;
using System.Linq;
namespace DeviceOpcNet
{
    /// <summary>
    /// 组；一个组对应一个Subscription
    /// </summary>
    public class Group : DeviceService.IOPCGroup, IDisposable
    {
        #region IOPCGroup Members
        #region 成员变量
        /// <summary>
        /// Shared scratch list for log messages. Each log step assigns a fresh list and adds one
        /// message to it, so each WriteReadmeLog call receives only that step's text.
        /// </summary>
        private ArrayList arrLog = new ArrayList(); //声明ArrayList用于记录日志
        /// <summary>
        /// Backing delegate for AsyncReadComplete. OnReadComplete tests and invokes it directly,
        /// and logs a message when no handler is attached.
        /// </summary>
        private event AsyncReadCompleteEventHandler asyncReadComplete;// 异步读取组中的多个条目事件
        #endregion

        #region Public Event
        /// <summary>
        /// 异步读完成事件
        /// </summary>
        public event AsyncReadCompleteEventHandler AsyncReadComplete
        {
            // Explicit add and remove forward to the private field, so the class can invoke the
            // delegate itself and check it for null.
            add { asyncReadComplete += value; }
            remove { asyncReadComplete -= value; }
        }

        
        /// <summary>
        /// Backing delegate for AsyncWriteComplete. OnWriteComplete invokes it, or logs a message
        /// when it is null.
        /// </summary>
        private event AsyncWriteCompleteEventHandler asyncWriteComplete;// 异步写入组中的多个条目事件

        /// <summary>
        /// 异步写完成事件
        /// </summary>
        public event AsyncWriteCompleteEventHandler AsyncWriteComplete
        {
            add { asyncWriteComplete += value; }
            remove { asyncWriteComplete -= value; }
        }
        #endregion

        #region Ctor
        /// <summary>
        /// 构造器
        /// </summary>
        public Group()
        {

        }
        #endregion

        #region Public Property
        ///<summary>
        ///组对象
        ///</summary>
        DeviceService.Device.Group<DeviceService.Device.Item> deviceGroup;

        /// <summary>
        /// 注册客户端Subscription对象
        /// </summary>
        internal Subscription subscription;

        /// <summary>
        /// Used as the log name argument. Readme logs pass an empty string when it is null, while
        /// error logs pass it as is; OnReadComplete names its logs from deviceGroup.Name instead.
        /// </summary>
        private string groupName;

        /// <summary>
        /// Cached item list for the group. In this class it is only reset by ResetDeviceGroupValue;
        /// the read paths return new Item objects and never update it.
        /// </summary>
        public DeviceService.Device.Group<DeviceService.Device.Item> DeviceGroup
        {
            get { return deviceGroup; }
            set { deviceGroup = value; }
        }

        /// <summary>
        /// 组名称
        /// </summary>
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }
        #endregion

        #region Public Fuction
        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()
        {
        }

        #region Write

        /// <summary>
        /// 写值[同步写]
        /// </summary>
        /// <param name="ItemValues">写的项目集合</param>
        /// <returns>写的Item结果集，只返回ResultID和ClientHandle等属性</returns>
        public DeviceService.Device.Item[] SyncWrite(DeviceService.Device.Item[] ItemValues)
        {
            // The finally block writes the "同步写结束" entry on every exit, including the null return
            // from the catch.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("同步写开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                // Without a subscription nothing is written, and the method logs and returns null.
                if (subscription != null)
                {
                    // Slot i receives the subscription item whose ClientHandle equals
                    // ItemValues[i].ClientHandle. A null ItemValues makes Count() throw
                    // ArgumentNullException, and the catch turns that into a null return.
                    Opc.Da.ItemValue[] ItemVal = new Opc.Da.ItemValue[ItemValues.Count()];

                    // The scan is inputs times subscription items, and output order follows the
                    // input. Example: input handles [5, 9] against subscription handles 9, 5, 7
                    // give ItemVal[0] from item 5 and ItemVal[1] from item 9.
                    for (int i = 0; i < ItemVal.Length; i++)
                    {
                        foreach (Opc.Da.Item v in subscription.Items)
                        {
                            if (ItemValues.Count() > i)
                            {
                                // Subscription handles are compared as their text parsed to int. A
                                // handle whose text is not an integer throws FormatException,
                                // which the outer catch turns into a null return.
                                if (ItemValues[i].ClientHandle == int.Parse(v.ClientHandle.ToString()))
                                {
                                    // The identifier comes from the subscription's own item, so
                                    // the server sees the item it already knows. Only the Value is
                                    // taken from the caller.
                                    ItemVal[i] = new Opc.Da.ItemValue((Opc.ItemIdentifier)v);
                                    ItemVal[i].Value = ItemValues[i].Value;
                                    // The first matching subscription item wins if two share a
                                    // handle.
                                    break;
                                }
                            }
                        }
                    }
                    DeviceService.Device.Item[] results = null;
                    if (subscription != null)
                    {
                        // If any input handle found no match, nothing is written at all. The
                        // inputs are logged, and results stays null, so the caller gets null.
                        if (ItemVal.Where(n => n == null).Count() > 0)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("ItemValues 的值有不在该组中");
                            foreach (var va in ItemValues)
                            {
                                arrLog.Add(string.Format("ClientHandle:{0},ItemValue:{1}", va.ClientHandle,va.Value));
                            }

                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                        }
                        else
                        {
                            // This is a blocking write of all matched values in one call. A null
                            // reply leaves results null.
                            IdentifiedResult[] resultsTemp = subscription.Write(ItemVal);
                            if (resultsTemp != null)
                            {
                                // One new Item is made per server result. Only ResultID (true when
                                // Succeeded() holds), ClientHandle and ServerHandle are set, and
                                // other fields keep their defaults.
                                results = new DeviceService.Device.Item[resultsTemp.Count()];
                                for (int i = 0; i < results.Length; i++)
                                {
                                    results[i] = new DeviceService.Device.Item();
                                    if (resultsTemp.Length > i)
                                    {
                                        results[i].ResultID = resultsTemp[i].ResultID.Succeeded();
                                        // A null handle becomes 0. Non-null handles go through
                                        // int.Parse of their text.
                                        results[i].ClientHandle = resultsTemp[i].ClientHandle != null ? int.Parse(resultsTemp[i].ClientHandle.ToString()) : 0;
                                        results[i].ServerHandle = resultsTemp[i].ServerHandle != null ? int.Parse(resultsTemp[i].ServerHandle.ToString()) : 0;
                                    }
                                }
                            }
                        }
                    }
                    // This returns null both for unmatched inputs and for a null server reply.
                    return results;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写 subscription 为空 {0}");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                    return null;
                }
            }
            catch (Exception exp)
            {
                // GroupName is passed here without the empty-string substitution used by the
                // readme logs.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EXP, GroupName);
                return null;
            }
            finally
            {
                arrLog = new ArrayList();
                arrLog.Add("同步写结束");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
            }
        }

        /// <summary>
        /// 写值[异步写]
        /// </summary>
        /// <param name="ItemValues">写的项目集合</param>
        /// <param name="requestHandle">请求句柄</param>
        public void AsyncWrite(DeviceService.Device.Item[] ItemValues, Object requestHandle)
        {
            // This method returns nothing. Its outcome reaches the caller only through
            // AsyncWriteComplete, which carries back requestHandle.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("异步写开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                if (subscription != null)
                {
                    // Handles are matched the same way as in SyncWrite, with the same result order
                    // and parse rules.
                    Opc.Da.ItemValue[] ItemVal = new Opc.Da.ItemValue[ItemValues.Count()];
                    for (int i = 0; i < ItemVal.Length; i++)
                    {
                        foreach (Opc.Da.Item v in subscription.Items)
                        {
                            if (ItemValues.Count() > i)
                            {
                                if (ItemValues[i].ClientHandle == int.Parse(v.ClientHandle.ToString()))
                                {
                                    ItemVal[i] = new Opc.Da.ItemValue((Opc.ItemIdentifier)v);
                                    ItemVal[i].Value = ItemValues[i].Value;
                                    break;
                                }
                            }
                        }
                    }
                    IRequest request = null;
                    // If any handle is unmatched, no write is issued and OnWriteComplete never
                    // runs, so AsyncWriteComplete does not fire for this requestHandle.
                    if (ItemVal.Where(n => n == null).Count() > 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("ItemValues 的值有不在该组中");
                        foreach (var va in ItemValues)
                        {
                            arrLog.Add(string.Format("ClientHandle:{0},ItemValue:{1}", va.ClientHandle, va.Value));
                        }

                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                    }
                    else
                    {
                        // The immediate results and the request object are discarded. Per-item
                        // outcomes arrive later in OnWriteComplete, with requestHandle passed back
                        // unchanged so the caller can pair them with this call.
                        IdentifiedResult[] results = subscription.Write(ItemVal, requestHandle, new Opc.Da.WriteCompleteEventHandler(OnWriteComplete), out request);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    // A null requestHandle is logged as "0".
                    arrLog.Add(string.Format("subscription 为空 {0}", requestHandle == null ? "0" : requestHandle));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                }
                // This end entry is logged once the request is issued, not when it completes. It
                // sits outside a finally block, so an exception skips it.
                arrLog = new ArrayList();
                arrLog.Add("异步写结束");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EXP, GroupName);
            }
        }

        /// <summary>
        /// 异步写完成回调
        /// </summary>
        /// <param name="requestHandle">请求句柄</param>
        /// <param name="values">写的结果集</param>
        private void OnWriteComplete(object requestHandle, IdentifiedResult[] values)
        {
            // Runs when the subscription reports that a write requested by AsyncWrite has
            // completed. It converts the results as SyncWrite does and hands them to
            // AsyncWriteComplete.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("异步写返回值");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                // When values is null, results stays null and the event is still raised with null.
                DeviceService.Device.Item[] results = null;
                if (values != null)
                {
                    // The conversion matches SyncWrite. Only ResultID and the two handles are set
                    // on each new Item.
                    results = new DeviceService.Device.Item[values.Count()];
                    for (int i = 0; i < results.Length; i++)
                    {
                        results[i] = new DeviceService.Device.Item();
                        if (values.Length > i)
                        {
                            results[i].ResultID = values[i].ResultID.Succeeded();
                            results[i].ClientHandle = values[i].ClientHandle != null ? int.Parse(values[i].ClientHandle.ToString()) : 0;
                            results[i].ServerHandle = values[i].ServerHandle != null ? int.Parse(values[i].ServerHandle.ToString()) : 0;
                        }
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写返回的values 为空 ");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                }
                if (asyncWriteComplete != null)
                {
                    // The caller's requestHandle comes back with the converted results.
                    asyncWriteComplete(results, requestHandle);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写的AsyncWriteComplete为空");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                }
            }
            catch (Exception exp)
            {
                // An exception during conversion is only logged, and then no event fires for that
                // request.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EXP, GroupName);
            }
        }
        #endregion

        #region Read
        /// <summary>
        /// 读值[同步读]
        /// </summary>
        /// <param name="ItemValues">读的项目集合</param>
        /// <returns>读的Item结果集</returns>
        public DeviceService.Device.Item[] SyncRead(DeviceService.Device.Item[] ItemValues)
        {
            // The finally block logs the end entry on every exit, including the null returns.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("同步读开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                if (subscription != null)
                {
                    ItemValueResult[] results = null;
                    // A null ItemValues reads every subscription item. Otherwise only the matched
                    // items are read, in input order.
                    if (ItemValues != null)
                    {
                        // The write paths check for unmatched slots, but this path does not; the
                        // array goes to Read with whatever slots found no match still null.
                        Opc.Da.Item[] items = new Opc.Da.Item[ItemValues.Count()];

                        for (int i = 0; i < items.Length; i++)
                        {
                            foreach (Opc.Da.Item v in subscription.Items)
                            {
                                if (ItemValues.Count() > i)
                                {
                                    if (ItemValues[i].ClientHandle == int.Parse(v.ClientHandle.ToString()))
                                    {
                                        items[i] = v;
                                        break;
                                    }
                                }
                            }
                        }
                        // This is a blocking read that returns one ItemValueResult per requested
                        // item.
                        results = subscription.Read(items);
                    }
                    else
                    {
                        results = subscription.Read(subscription.Items);
                    }
                    DeviceService.Device.Item[] Items = null;
                    if (results != null)
                    {
                        // Each result becomes a new Item carrying quality text, a success flag,
                        // the handles, DecimalDigit and DeviceByte.
                        Items = new DeviceService.Device.Item[results.Count()];
                        for (int i = 0; i < results.Length; i++)
                        {
                            Items[i] = new DeviceService.Device.Item();
                            if (results.Length > i)
                            {

                                Items[i].Quality = results[i].Quality.ToString();
                                Items[i].ResultID = results[i].ResultID.Succeeded();
                                Items[i].ClientHandle = results[i].ClientHandle != null ? int.Parse(results[i].ClientHandle.ToString()) : 0;
                                Items[i].ServerHandle = results[i].ServerHandle != null ? int.Parse(results[i].ServerHandle.ToString()) : 0;
                                Items[i].DecimalDigit = results[i].DecimalDigit;
                                Items[i].Byte = results[i].DeviceByte;

                                // DeviceByte decides how the value is stored. With 0, the value is
                                // cast to bool and a null value gives false; a value that is not a
                                // bool throws InvalidCastException, and the whole call returns
                                // null.
                                if (results[i].DeviceByte == 0)
                                {
                                    Items[i].BooleanValue = results[i].Value != null ? (bool)results[i].Value : false;
                                }
                                else if (results[i].DeviceByte == 1 || results[i].DeviceByte == 2)
                                {
                                    // With DeviceByte 1 or 2, the value is kept as text and also
                                    // parsed to int. Example: 42 gives Value "42" and DecimalValue
                                    // 42, and null gives "0" and 0. Text such as "3.5" fails
                                    // int.Parse, and the call returns null.
                                    Items[i].Value = results[i].Value != null ? results[i].Value.ToString() : "0";
                                    Items[i].DecimalValue = int.Parse(Items[i].Value.ToString());
                                }
                                else
                                {
                                    // Any other DeviceByte keeps only the text form, so
                                    // DecimalValue and BooleanValue stay at their defaults.
                                    Items[i].Value = results[i].Value != null ? results[i].Value.ToString() : "0";
                                }
                            }
                        }
                    }
                    // This is null when the server reply was null.
                    return Items;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读 subscription 为空 {0}");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                    return null;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EXP, GroupName);
                return null;
            }
            finally
            {
                arrLog = new ArrayList();
                arrLog.Add("同步读结束");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
            }
        }

        /// <summary>
        /// 读值[异步读]
        /// </summary>
        /// <param name="ItemValues">读的项目集合</param>
        /// <param name="requestHandle">请求句柄</param>
        public void AsyncRead(DeviceService.Device.Item[] ItemValues, Object requestHandle)
        {
            // The values read arrive only through AsyncReadComplete, raised from OnReadComplete
            // with this requestHandle.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("异步读开始");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                if (subscription != null)
                {
                    // Neither the immediate results nor the request object is used after the call.
                    IdentifiedResult[] results = null;
                    IRequest request = null;
                    // A null ItemValues reads every subscription item, as in SyncRead.
                    if (ItemValues != null)
                    {
                        Opc.Da.Item[] items = new Opc.Da.Item[ItemValues.Count()];
                        for (int i = 0; i < items.Length; i++)
                        {
                            foreach (Opc.Da.Item v in subscription.Items)
                            {
                                if (ItemValues.Count() > i)
                                {
                                    if (ItemValues[i].ClientHandle == int.Parse(v.ClientHandle.ToString()))
                                    {
                                        items[i] = v;
                                        break;
                                    }
                                }
                            }
                        }
                        // Read is handed OnReadComplete as the completion callback, together with
                        // the caller's requestHandle.
                        results = subscription.Read(items, requestHandle, new Opc.Da.ReadCompleteEventHandler(OnReadComplete), out request);
                    }
                    else
                    {
                        results = subscription.Read(subscription.Items, requestHandle, new Opc.Da.ReadCompleteEventHandler(OnReadComplete), out request);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("subscription 为空 {0}", requestHandle == null ? "0" : requestHandle));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                }

                // The end entry is logged after the request is issued, and an exception skips it.
                arrLog = new ArrayList();
                arrLog.Add("异步读结束");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EXP, GroupName);
            }
        }

        /// <summary>
        /// 异步读完成回调
        /// </summary>
        ///<param name="requestHandle">请求句柄</param>
        /// <param name="results">读的结果集</param>
        private void OnReadComplete(object requestHandle, ItemValueResult[] results)
        {
            // Runs when the subscription reports that a read requested by AsyncRead has completed.
            // It uses SyncRead's conversion, including the DeviceByte rules.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("异步读返回值");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                // Items stays null when results is null, and the event is still raised with null.
                DeviceService.Device.Item[] Items = null;
                if (results != null)
                {
                    // An exception here, such as a failed bool cast or int.Parse, is caught below,
                    // so AsyncReadComplete is not raised for that request.
                    Items = new DeviceService.Device.Item[results.Count()];
                    for (int i = 0; i < results.Length; i++)
                    {
                        Items[i] = new DeviceService.Device.Item();
                        if (results.Length > i)
                        {

                            Items[i].Quality = results[i].Quality.ToString();
                            Items[i].ResultID = results[i].ResultID.Succeeded();
                            Items[i].ClientHandle = results[i].ClientHandle != null ? int.Parse(results[i].ClientHandle.ToString()) : 0;
                            Items[i].ServerHandle = results[i].ServerHandle != null ? int.Parse(results[i].ServerHandle.ToString()) : 0;
                            Items[i].DecimalDigit = results[i].DecimalDigit;
                            Items[i].Byte = results[i].DeviceByte;
                            if (results[i].DeviceByte == 0)
                            {
                                Items[i].BooleanValue = results[i].Value != null ? (bool)results[i].Value : false;
                            }
                            else if (results[i].DeviceByte == 1 || results[i].DeviceByte == 2)
                            {
                                Items[i].Value = results[i].Value != null ? results[i].Value.ToString() : "0";
                                Items[i].DecimalValue = int.Parse(Items[i].Value.ToString());
                            }
                            else
                            {
                                Items[i].Value = results[i].Value != null ? results[i].Value.ToString() : "0";
                            }
                        }
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读返回的values 为空 ");
                    // These two entries are named "Group" plus deviceGroup.Name, not GroupName.
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, deviceGroup != null ? "Group" + deviceGroup.Name : "");
                }
                if (asyncReadComplete != null)
                {
                    // The converted items go out with the requestHandle that AsyncRead passed in.
                    asyncReadComplete(Items, requestHandle);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读AsyncReadComplete 为空 ");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, deviceGroup != null ? "Group" + deviceGroup.Name : "");
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EXP, GroupName);
            }
        }
        #endregion

        #region 刷新
        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh()
        {
            // Nothing is returned. Nothing in this class receives the refreshed values, because
            // the subscription delivers them through its own notifications.
            try
            {
                if (subscription != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("刷新 subscription");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                    subscription.Refresh();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("刷新 subscription 为空 {0}");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                }

            }
            catch (Exception exp)
            {
                // A failed refresh goes to both the readme log and the error log.
                arrLog = new ArrayList();
                arrLog.Add("刷新 subscription 失败");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EXP, GroupName);
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="requestHandle">请求句柄</param>
        public void Refresh(object requestHandle)
        {
            // This overload passes requestHandle to the subscription's refresh and discards the
            // returned request object.
            try
            {
                if (subscription != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("刷新 subscription");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                    IRequest request = null;
                    subscription.Refresh(requestHandle, out request);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("刷新 subscription 为空 {0}");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                }

            }
            catch (Exception exp)
            {
                arrLog = new ArrayList();
                arrLog.Add("刷新 subscription 失败");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FROG, GroupName != null ? GroupName : "");
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EXP, GroupName);
            }
        }
        #endregion

        #region 初始化组中值
        /// <summary>
        /// 重置组中值
        /// </summary>
        /// <returns></returns>
        public bool ResetDeviceGroupValue()
        {
            try
            {
                // Only the cached item values are touched here. The result is false when no
                // DeviceGroup is set.
                if (DeviceGroup != null)
                {
                    // Only the cached values in DeviceGroup are cleared, and nothing is written to
                    // the server. Value is reset to "0", the text the read paths store.
                    DeviceGroup.ListItems.ForEach(v =>
                    {
                        v.Value = "0";
                        v.BinaryValue = null;
                        v.BooleanValue = false;
                        v.DecimalValue = 0;
                    });
                    // True means every item in ListItems was reset. A null ListItems throws, and
                    // the catch turns that into false.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                // This error log call passes no group name, unlike the other catch blocks.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EXP);
                return false;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
