/*
 * Wraps the controller of one line, found in the device service's channel list by its LineNo, as a
 * set of subscription groups and request handshakes, and turns their callbacks into this class's
 * events. The constructor creates each group on its own BackgroundWorker, so the fields fill in
 * asynchronously. A public method that runs before its group exists either skips its work or fails
 * inside its task and only logs. Writes follow one pattern: set Item.Value strings, call
 * AsyncWrite with a request handle built from the group's TransactionID, then react in the
 * matching AsyncWriteComplete handler, which may chain into a handshake whose completion raises an
 * event.
 */
using AutoScale.Model;
using DeviceService; using DeviceService.NetWork;
using DeviceService.Device;
using DeviceService.Handshake;
using static DeviceService.NetWork.ReceiveEvent;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;
using Melvirix.MicroScale.Business.Common.SystemManage;
using Common;
using System.Collections;
using LogType = Common.Log.LogType;

namespace Melvirix.MicroScale.Business.CustomScale
{
    /// <summary>
    /// 半自動
    /// </summary>
    public class SemiScale
    {
        #region 事件句柄定義

        /// <summary>
        /// 連接PLC狀態變更時 觸發事件
        /// </summary>
        /// <param name="value">ture:命令下發成功,連接PLC狀態良好</param>
        public delegate void RealTimeStateEventArgs(bool value);
        /// <summary>
        /// Raised from ISubGroupState_DataChanged with the BooleanValue of the first successfully
        /// read item whose client handle is 1. Changes to any other item in the DeviceState group
        /// never reach subscribers, and a notification without such an item raises nothing.
        /// </summary>
        public event RealTimeStateEventArgs EConnectionRealTime;

        /// <summary>
        /// 警報變更時 觸發句柄
        /// </summary>
        /// <param name="dicValue">字典型 值型別bool</param>
        public delegate void RealTimeValueEventArgs(Dictionary<int, bool> dicValue);
        /// <summary>
        /// Raised once per alarm data change with the items of that notification keyed by client
        /// handle. Items whose ResultID is false are left out, so a point that failed to read is
        /// missing from the dictionary rather than reported as false.
        /// </summary>
        public event RealTimeValueEventArgs EAlarmRealTime;

        /// <summary>
        /// 工作模式控制區動態數值 觸發句柄
        /// </summary>
        /// <param name="dicValue">字典型 值型別bool</param>
        public event RealTimeValueEventArgs EPCControlRealTime;

        /// <summary>
        /// 工單計量啟動交握 完成
        /// </summary>
        public delegate void DeviceActionEventArgs();
        /// <summary>
        /// Raised only when the WOMeteringStart handshake reports completion, not when
        /// WOMeteringStartRun returns, because that method only queues DeviceAction on a task and
        /// returns at once.
        /// </summary>
        public event DeviceActionEventArgs EWOMeteringStartComplete;

        /// <summary>
        /// 配方下載交握 完成
        /// </summary>
        public event DeviceActionEventArgs EFormulaDownloadComplete;

        /// <summary>
        /// 系統狀態旗標變更
        /// </summary>
        /// <param name="flag">旗標 1：生產、2：暫停 流程第十步</param>
        public delegate void SystemStatusFlagEventArgs(int flag);
        /// <summary>
        /// Carries the flag recovered from the write's request handle, and fires only when every
        /// written item reported success, so a subscriber sees the value WriteSystemStatusFlag sent
        /// and can treat it as confirmed.
        /// </summary>
        public event SystemStatusFlagEventArgs ESystemStatusFlag;

        /// <summary>
        /// 原料秤量狀態指示燈設定
        /// </summary>
        /// <param name="weighingLightSignal">指示燈標誌訊號</param>
        public delegate void WeighingLightEventArgs(WeighingLightSignalEnum weighingLightSignal);
        /// <summary>
        /// Raised after a light write in which every item succeeded, with the signal recovered from
        /// the request handle. A write where any item failed raises nothing and logs nothing.
        /// </summary>
        public event WeighingLightEventArgs EWeighingLight;

        /// <summary>
        /// 允許進行最小投入驗證 變更
        /// </summary>
        public delegate void WeightConfirmEventArgs();
        /// <summary>
        /// Raised only on a false-to-true change of WeightConformValue. Repeated true readings
        /// raise nothing, and a change back to false is recorded silently so the next true can fire
        /// again.
        /// </summary>
        public event WeightConfirmEventArgs EWeightConfirm;

        /// <summary>
        ///  批次結束 10工站旋轉交握 完成
        /// </summary>
        public delegate void BatchStationRotateEventArgs();
        /// <summary>
        /// Raised at the end of the rotation handshake chain, after the ReceiveOFF step has
        /// completed. EMStationCloseDoor shares this delegate type but comes from the close-door
        /// request handshake started by MStationCloseDoorRun.
        /// </summary>
        public event BatchStationRotateEventArgs EBatchStationRotate;

        /// <summary>
        ///  60工站關門交握 完成
        /// </summary>
        public event BatchStationRotateEventArgs EMStationCloseDoor;

        /// <summary>
        /// 控制器系統復歸 完成
        /// </summary>
        public delegate void SystemResetEventArgs();
        /// <summary>
        /// Raised only at the end of the reset chain. SystemResetOFF writes zeros, that write's
        /// completion calls RestartRun, and the DeviceRestart handshake's completion fires this
        /// event.
        /// </summary>
        public event SystemResetEventArgs ESystemReset;

        /// <summary>
        /// 手自動訊號
        /// </summary>
        /// <param name="isAM">手自動狀態</param>
        public delegate void PCAutoManualEventArgs(bool isAM);

        /// <summary>
        /// 暫停命令 完成
        /// </summary>
        /// <param name="isPause">ture:暫停 false：解除暫停</param>
        public delegate void PCPauseEventArgs(bool isPause);
        /// <summary>
        /// True when the completed write's request handle equals the pause group's TransactionID,
        /// which MPause uses for ON. Any other handle, including the TransactionID + 1 that MPause
        /// uses for OFF, reports false.
        /// </summary>
        public event PCPauseEventArgs EPCPause;

        /// <summary>
        /// 60工位可編程參數讀值 完成
        /// </summary>
        /// <param name="dicValue">返回結果值</param>
        public delegate void MStationReadEventArgs(Dictionary<int, decimal> dicValue);
        /// <summary>
        /// Carries each successfully read item of the MStationManualReal group, scaled down by its
        /// DecimalDigit and keyed by client handle.
        /// </summary>
        public event MStationReadEventArgs EMStationParamRead;

        /// <summary>
        /// 60工位參數寫值 完成
        /// </summary>
        public delegate void MStationWriteEventArgs();
        /// <summary>
        /// Raised by both the ISubGroupMStation and the ISubGroupMStaionPosit write completions, so
        /// a subscriber cannot tell from the event alone which of the two writes finished.
        /// </summary>
        public event MStationWriteEventArgs EMStationParamWrite;
        public event MStationWriteEventArgs EMStationPositWrite;

        /// <summary>
        /// 機台參數--取得各站可編程參數 完成
        /// </summary>
        /// <param name="dicValue">返回結果值</param>
        /// <param name="systemSettingType">系統設定型別</param>
        public delegate void GetDoubleValueEventArgs(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue);
        /// <summary>
        /// Always raised with SystemSettingTypeEnum.MachineParm, whatever type was passed to
        /// MGetParameter, and only when every item of the read succeeded.
        /// </summary>
        public event GetDoubleValueEventArgs EGetDoubleParameterComplete;

        /// <summary>
        /// 機台參數--儲存各站可編程參數 完成
        /// </summary>
        /// <param name="systemSettingType">系統設定型別</param>
        public delegate void SaveParameterActionEventArgs(SystemSettingTypeEnum systemSettingType);
        /// <summary>
        /// Always raised with SystemSettingTypeEnum.MachineParm, and only after every item of the
        /// machine parameter write reported success.
        /// </summary>
        public event SaveParameterActionEventArgs ESaveParameterComplete;
        #endregion

        #region 全域性欄位
        /// <summary>
        /// 日誌引數
        /// </summary>
        private ArrayList arrLog;
        #endregion

        #region 私有欄位

        /// <summary>
        /// 訂閱服務
        /// </summary>
        private ISubServer ISubServer;
        /// <summary>
        /// 線體引用
        /// </summary>
        private Channel<Group<Item>> IDeviceChannel;
        /// <summary>
        /// PLC連入狀態(實時)
        /// </summary>
        private ISubGroup ISubGroupState;
        /// <summary>
        /// 復歸命令交握
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeSystemReset;
        /// <summary>
        /// 控制器復歸
        /// </summary>
        private ISubGroup ISubGroupPCControlReset;
        /// <summary>
        /// 暫停 ON 紀錄
        /// </summary>
        private ISubGroup ISubGroupPause;
        /// <summary>
        /// 手自動訊號 有自動 PC手動
        /// </summary>
        private ISubGroup ISubGroupAutoManual;
        /// <summary>
        /// 警報(實時)
        /// </summary>
        private ISubGroup ISubGroupAlarm;

        /// <summary>
        /// 工作控制區監控資料(實時)
        /// </summary>
        private ISubGroup ISubGroupControlPoint;
        /// <summary>
        /// PLC 交握訊號
        /// </summary>
        public IPLCRepuestHandshake IPLCRepuestHandshakeBStationRotate;
        /// <summary>
        /// 關門交握
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeMStationCloseDoor;
        /// <summary>
        /// 工單計量啟動命令交握
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeWOMeteringStart;
        /// <summary>
        /// 配方下載命令詳細資訊
        /// </summary>
        private ISubGroup ISubGroupFormula;
        /// <summary>
        /// 配方下載交握
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeFormula;
        /// <summary>
        /// 系統狀態旗標
        /// </summary>
        private ISubGroup ISubGroupSystemStatusFlag;
        /// <summary>
        /// 原料稱量狀態指示燈
        /// </summary>
        private ISubGroup ISubGroupWeighingLight;
        /// <summary>
        /// 允許進行最小投入驗證
        /// </summary>
        private ISubGroup ISubGroupWeightConfirm;
        /// <summary>
        /// 60工位可程式化參數-實時地址
        /// </summary>
        private ISubGroup ISubGroupMStationRealParam;
        /// <summary>
        /// 60工位 設定值
        /// </summary>
        private ISubGroup ISubGroupMStation;
        /// <summary>
        /// 60工位 位置
        /// </summary>
        private ISubGroup ISubGroupMStaionPosit;
        /// <summary>
        /// 60工位 加料
        /// </summary>
        private ISubGroup ISubGroupMStationFeedin;
        /// <summary>
        /// 10工位 位置
        /// </summary>
        private ISubGroup ISubGroupBStaionPosit;
        /// <summary>
        /// 機台引數
        /// </summary>
        private ISubGroup ISubGroupStaionParam;
        /// <summary>
        /// 最小投入驗證狀態欄位
        /// </summary>
        private bool _WeightConformValue = false;

        #endregion

        #region 建構函式
        /// <summary>
        /// Builds the object without waiting for the controller. Group creation and the first reset
        /// both run on background threads, so setup is not finished when the constructor returns.
        /// Until each worker has assigned its field, the methods that use that field either do
        /// nothing or fail inside their task.
        /// </summary>
        public SemiScale()
        {
            try
            {
                // Picks the first channel whose LineNo is "SemiScale01". If there is none, the
                // constructor returns before InitLoad, so ISubServer and every group and handshake
                // field stay null for the object's life, and the public methods degrade into
                // no-ops or logged errors.
                IDeviceChannel = SystemClass.SubsystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == "SemiScale01").FirstOrDefault();
                if (IDeviceChannel == null)
                    return;
                // ISubServer must be set before InitLoad, because every InitLoad* worker calls it
                // to create its group or handshake.
                ISubServer = SystemClass.SubsystemSetting.ISubServer;
                InitLoad();
                // Runs the reset on a separate task so the constructor does not block on it.
                // SystemResetOFF itself writes nothing while ISubGroupPCControlReset is still
                // null.
                new Task(() =>
                {
                    SystemResetOFF();
                }).Start();
            }
            catch (Exception ex)
            {
                // Any exception while looking up the channel or starting setup is logged and
                // swallowed, so construction always returns an object, possibly only partly
                // initialised.
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 初始化加載連接
        /// </summary>
        private void InitLoad()
        {
            // Each call below only starts a BackgroundWorker and returns. The order here fixes
            // when each job is started, not when its group becomes usable, since the workers run
            // concurrently.
            InitLoadPLCConnectionState();
            InitLoadSystemReset();
            InitLoadPause();
            InitLoadAM();
            InitLoadWOMeteringStart();
            InitLoadFormulaDownload();
            InitLoadystemStatusFlag();
            InitLoadWeighingLight();
            InitLoadAlarm();
            InitLoadControlPoint();
            InitLoadWeightConfirmRealTime();
            InitLoadaBatchStationRotate();
            InitLoadMStationCloseDoor();
            InitLoadMStationParam();
            InitLoadBStationParam();
            // Creates the MachineParam group used by MGetParameter and MSaveDoubleParameter.
            // ONS_GetSystemSettingGroups reads the channel definition directly and does not depend
            // on this group.
            InitLoadStationParamGroup();
        }
        #endregion

        #region PLC連入狀態
        /// <summary>
        /// 初始化 Plc連入狀態資料
        /// </summary>
        private void InitLoadPLCConnectionState()
        {
            try
            {
                // This pattern repeats in every InitLoad* method: the group is created and its
                // handler attached on a worker thread, and RunWorkerCompleted disposes the worker.
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // Unlike the other groups, this one is looked up by name in the channel's
                        // group list and passed to CreateGroup as a Group<Item>. If no group is
                        // named DeviceState, g is null and is still passed on; any exception that
                        // follows is logged by the catch below.
                        Group<Item> g = IDeviceChannel.ListItems.Where(sn => sn.Name == "DeviceState").FirstOrDefault();
                        ISubGroupState = ISubServer.CreateGroup(g);
                        ISubGroupState.DataChanged += new DataChangedEventHandler(ISubGroupState_DataChanged);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                // DoWork catches its own exceptions, so this completion handler runs and the
                // worker is disposed even when group creation failed.
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Only failures in creating or starting the worker land here; errors inside DoWork
                // are logged by its own catch.
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// PLC連入狀態 資料發生異動時 觸發
        /// </summary>
        private void ISubGroupState_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // A null item array is ignored, and no connection state is raised for that
                // notification.
                if (ItemValues != null)
                {
                    foreach (var item in ItemValues)
                    {
                        // Only the first item with client handle 1 and a successful read counts.
                        // The break stops the scan, so later items in the same notification are
                        // not looked at.
                        if (item.ResultID && item.ClientHandle == 1)
                        {
                            isPLCStateChange(item.BooleanValue);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        /// <summary>
        /// Raises EConnectionRealTime inside a try, so an exception thrown by a subscriber is
        /// logged here instead of propagating into the device service's callback.
        /// </summary>
        private void isPLCStateChange(bool isConnection)
        {
            try
            {
                if (EConnectionRealTime != null)
                    EConnectionRealTime(isConnection);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 系統復歸
        /// <summary>
        /// 初始化 系統復歸資料
        /// </summary>
        private void InitLoadSystemReset()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        //系統復歸(含控制點位)
                        ISubGroupPCControlReset = ISubServer.CreateGroup(IDeviceChannel, "SystemReset");
                        // The write completion is what starts the reset handshake, so this handler
                        // is the link from SystemResetOFF to RestartRun.
                        ISubGroupPCControlReset.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupPCControlReset_AsyncWriteComplete);
                        //系統復歸交握
                        IPCRequestHandshakeSystemReset = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "DeviceRestart");
                        // DeviceRestart's completion raises ESystemReset. Both this handshake and
                        // the SystemReset group must exist for the full reset chain to run end to
                        // end.
                        IPCRequestHandshakeSystemReset.DeviceActionComplete += new DeviceService.NetWork.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeSystemReset_DeviceActionComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 控制器復歸 OFF
        /// </summary>
        public void SystemResetOFF()
        {
            //處理 BackgroundWorker 執行緒關閉
            BackgroundWorker BgWorer = new BackgroundWorker();
            // The whole body is skipped while ISubGroupPCControlReset is null, for example before
            // InitLoadSystemReset's worker has assigned it or when no channel was found. In that
            // case no write happens, so RestartRun and ESystemReset do not follow either.
            BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
            {
                if (ISubGroupPCControlReset != null)
                {
                    arrLog = new ArrayList(); arrLog.Add("功能点位复归开始");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                    // ResetDeviceGroupValue runs first and every item is then set to "0", so each
                    // point in the SystemReset group is written as zero whatever it held before.
                    ISubGroupPCControlReset.ResetDeviceGroupValue();
                    ISubGroupPCControlReset.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                    // The handle is the plain TransactionID. The completion handler does not read
                    // the handle and calls RestartRun on every completion.
                    ISubGroupPCControlReset.AsyncWrite(ISubGroupPCControlReset.DeviceGroup.ListItems.ToArray(), ISubGroupPCControlReset.DeviceGroup.TransactionID);
                }
            };
            BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
            {
                BgWorer.Dispose();
            };
            BgWorer.RunWorkerAsync();
        }

        /// <summary>
        /// 系統復歸命令交握
        /// </summary>
        private void ISubGroupPCControlReset_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("功能点位复归完成，准备复归交握");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                // RestartRun is called on every completion of this group's write, with no check of
                // the item results, and the handshake itself runs on a task started inside
                // RestartRun.
                RestartRun();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 執行復歸命令
        /// </summary>
        public void RestartRun()
        {
            //處理 Task 執行緒關閉
            try
            {
                // Returns without doing anything while the handshake is null. Otherwise
                // DeviceAction runs on a new task, so a caller such as the write-complete callback
                // above is not held up by it.
                if (IPCRequestHandshakeSystemReset != null)
                {
                    new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList(); arrLog.Add("复归交握讯号启动");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                            IPCRequestHandshakeSystemReset.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                        }
                    }).Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 復歸命令交握 完成
        /// </summary>
        private void IPCRequestHandshakeSystemReset_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("复归交握讯号完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                // Subscribers to ESystemReset run inside this try, so their exceptions are logged
                // rather than passed back to the handshake's callback.
                if (ESystemReset != null)
                    ESystemReset();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 暫停命令
        /// <summary>
        /// 初始化 暫停命令
        /// </summary>
        private void InitLoadPause()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        //暫停命令
                        ISubGroupPause = ISubServer.CreateGroup(IDeviceChannel, "PCControlPause");
                        // Only the write completion is subscribed. Pause state is reported from
                        // the results of the write, not by reading the point back.
                        ISubGroupPause.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupPause_AsyncWriteComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// PC 暫停命令發送 ON
        /// </summary>
        public void MPause(bool value)
        {
            try
            {
                // ISubGroupPause is not checked for null. Before its worker finishes, or without a
                // channel, the dereference throws inside the task, where it is only logged, and
                // EPCPause is not raised.
                new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList(); arrLog.Add(string.Format("PC 开始写入暂停值{0}", value));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                        ISubGroupPause.ResetDeviceGroupValue();
                        // Every item in the pause group gets the same value: "1" for ON and "0"
                        // for OFF.
                        ISubGroupPause.DeviceGroup.ListItems.ForEach(v => v.Value = value ? "1" : "0");
                        // The request handle encodes the direction: TransactionID for ON,
                        // TransactionID + 1 for OFF. With TransactionID 100, MPause(false) sends
                        // handle 101, and the completion handler compares it to 100 and reports
                        // EPCPause(false).
                        ISubGroupPause.AsyncWrite(ISubGroupPause.DeviceGroup.ListItems.ToArray(), value ? ISubGroupPause.DeviceGroup.TransactionID : ISubGroupPause.DeviceGroup.TransactionID + 1);

                        // This log marks only that AsyncWrite returned, not that the write
                        // succeeded; success is logged by the completion handler.
                        arrLog = new ArrayList(); arrLog.Add(string.Format("PC 写入暂停值{0}结束", value));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 暫停命令 完成狀態
        /// </summary>
        private void ISubGroupPause_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                int transactionId;
                // If the handle's text is not an integer, TryParse leaves 0, which reads as OFF
                // unless TransactionID is itself 0. A null handle makes ToString throw, which the
                // catch logs, and no event is raised.
                int.TryParse(requestHandle.ToString(), out transactionId);
                bool value = false;
                // The event fires only when every item reports ResultID true. A partial failure
                // raises nothing and logs nothing, so a caller waiting on EPCPause gets no answer.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    if (transactionId == ISubGroupPause.DeviceGroup.TransactionID)
                        value = true;
                    else
                        value = false;
                    if (EPCPause != null)
                        EPCPause(value);

                    arrLog = new ArrayList(); arrLog.Add(string.Format("暂停:{0} 成功", value ? "ON" : "OFF"));
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 手自動訊號

        /// <summary>
        /// 初始化 有自動 PC手動- 手自動訊號資料
        /// </summary>
        private void InitLoadAM()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        //手自動訊號
                        ISubGroupAutoManual = ISubServer.CreateGroup(IDeviceChannel, "PCControlAutoManual");
                        // Only the write completion is subscribed, and it only logs; no event
                        // tells subscribers that the mode switch finished.
                        ISubGroupAutoManual.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupAutoManual_AsyncWriteComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// PC 手自動訊號發送 自動：ON
        /// </summary>
        public void MAuto_Maunal(bool value)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        // All items start at "0", so any item whose client handle is neither 1 nor
                        // 2 is written as zero.
                        ISubGroupAutoManual.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                        foreach (var item in ISubGroupAutoManual.DeviceGroup.ListItems)
                        {
                            // The two points are always written as opposites. For value true,
                            // handle 1 gets "1" and handle 2 gets "0"; for false it is the
                            // reverse.
                            switch (item.ClientHandle)
                            {
                                case 1:
                                    item.Value = value ? "1" : "0";
                                    break;

                                case 2:
                                    item.Value = value ? "0" : "1";
                                    break;

                                default:
                                    break;
                            }
                        }
                        // Same handle scheme as MPause: TransactionID for true, TransactionID + 1
                        // for false.
                        ISubGroupAutoManual.AsyncWrite(ISubGroupAutoManual.DeviceGroup.ListItems.ToArray(), value ? ISubGroupAutoManual.DeviceGroup.TransactionID : ISubGroupAutoManual.DeviceGroup.TransactionID + 1);

                        // Logged right after the write is queued, before its outcome is known.
                        arrLog = new ArrayList(); arrLog.Add(string.Format("手自动：{0} send", value ? "1" : "0"));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 手自動訊號狀態
        /// </summary>
        private void ISubGroupAutoManual_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                int transactionId;
                int.TryParse(requestHandle.ToString(), out transactionId);
                // Success is logged only when every item's ResultID is true; otherwise the
                // completion passes silently.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList(); arrLog.Add("PC手自动切换 成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 工單計量啟動
        /// <summary>
        /// 初始化 工單計量啟動命令
        /// </summary>
        private void InitLoadWOMeteringStart()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // Created with CreatePCRequestHandshake. Its DeviceActionComplete is the
                        // only path that raises EWOMeteringStartComplete.
                        IPCRequestHandshakeWOMeteringStart = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "WOMeteringStart");
                        IPCRequestHandshakeWOMeteringStart.DeviceActionComplete += new DeviceService.NetWork.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeWOMeteringStart_DeviceActionComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 工單計量啟動命令交握
        /// </summary>
        public void WOMeteringStartRun()
        {
            try
            {
                // A call made before the worker has created the handshake does nothing and raises
                // no event, so the caller gets no signal that the start was skipped.
                if (IPCRequestHandshakeWOMeteringStart != null)
                {
                    new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList(); arrLog.Add("工单计量启动开始交握");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                            IPCRequestHandshakeWOMeteringStart.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                        }
                    }).Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 工單計量啟動命令交握
        /// </summary>
        private void IPCRequestHandshakeWOMeteringStart_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("工单计量启动交握完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                // Raised from the handshake's callback after the log line, so the completion stays
                // logged even if a subscriber throws.
                if (EWOMeteringStartComplete != null)
                    EWOMeteringStartComplete();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 配方下載
        /// <summary>
        /// 初始化 配方下載命令
        /// </summary>
        private void InitLoadFormulaDownload()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // Formula holds the detail values and FormulaDownLoad is the handshake. A
                        // fully successful write to the first is what starts the second.
                        ISubGroupFormula = ISubServer.CreateGroup(IDeviceChannel, "Formula");
                        ISubGroupFormula.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupFormula_AsyncWriteComplete);
                        IPCRequestHandshakeFormula = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "FormulaDownLoad");
                        IPCRequestHandshakeFormula.DeviceActionComplete += new DeviceService.NetWork.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeFormula_DeviceActionComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 配方下載詳細資料設定
        /// </summary>
        public void WriteFormulaDetail(FormulaDetailModel formulaDetailModel)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        // A null model, or a group that has not been created yet, skips the write
                        // silently, so no completion and no download handshake follow.
                        if (ISubGroupFormula != null && formulaDetailModel != null)
                        {
                            arrLog = new ArrayList();
                            // The reset comes before the loop, so only items named SNO and BNO
                            // receive new values here. Any other item in the group goes out with
                            // whatever ResetDeviceGroupValue left.
                            ISubGroupFormula.ResetDeviceGroupValue();
                            foreach (var item in ISubGroupFormula.DeviceGroup.ListItems)
                            {
                                if (item.Name == "SNO")
                                {
                                    // BucketStation is scaled to the point's fixed-point integer
                                    // and floored: 3 with DecimalDigit 1 gives 30, written as
                                    // "30". A result outside the int range makes int.Parse throw;
                                    // that is logged, and the write is skipped.
                                    item.Value = int.Parse(Math.Floor((decimal)formulaDetailModel.BucketStation * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                                }
                                else if (item.Name == "BNO")
                                {
                                    // BucketDoor goes through Convert.ToDecimal first, then the
                                    // same scaling and flooring; 2 with DecimalDigit 0 gives "2".
                                    item.Value = int.Parse(Math.Floor(Convert.ToDecimal(formulaDetailModel.BucketDoor) * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                                }
                                // One log line per item, including items that are neither SNO nor
                                // BNO. All lines are written in a single call after the loop.
                                arrLog.Add(string.Format("工单{0}，料{1}，点位:{2}，值:{3} ", formulaDetailModel.WorkOrderNo, formulaDetailModel.MaterialNo, item.Name, item.Value));
                            }
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                            // The whole group is written, not just SNO and BNO, with the plain
                            // TransactionID as handle.
                            ISubGroupFormula.AsyncWrite(ISubGroupFormula.DeviceGroup.ListItems.ToArray(), ISubGroupFormula.DeviceGroup.TransactionID);
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 配方下載詳細資料設定完成
        /// </summary>
        private void ISubGroupFormula_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList(); arrLog.Add("PC 写入配方详细资料成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                    // FormulaDownloadRun starts only when every item was written successfully. A
                    // failed write ends the chain with no event and no log.
                    FormulaDownloadRun();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 配方下載命令交握
        /// </summary>
        public void FormulaDownloadRun()
        {
            try
            {
                // As with the other handshakes, a null handshake makes this method return without
                // doing anything.
                if (IPCRequestHandshakeFormula != null)
                {
                    new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList(); arrLog.Add("配方下载开始交握");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                            IPCRequestHandshakeFormula.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                        }
                    }).Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 配方下載命令交握
        /// </summary>
        private void IPCRequestHandshakeFormula_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("配方下载交握完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                // Marks the end of the whole download chain: detail write, write completion,
                // handshake, handshake completion.
                if (EFormulaDownloadComplete != null)
                    EFormulaDownloadComplete();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 系統狀態旗標
        /// <summary>
        /// 初始化 系統狀態旗標
        /// </summary>
        private void InitLoadystemStatusFlag()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        ISubGroupSystemStatusFlag = ISubServer.CreateGroup(IDeviceChannel, "SystemStatusFlag");
                        // The flag is reported back through the write completion, which recovers
                        // it from the request handle.
                        ISubGroupSystemStatusFlag.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupSystemStatusFlag_AsyncWriteComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 系統狀態旗標寫值
        /// </summary>
        public void WriteSystemStatusFlag(int flag)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        if (ISubGroupSystemStatusFlag != null)
                        {
                            ISubGroupSystemStatusFlag.ResetDeviceGroupValue();
                            foreach (var item in ISubGroupSystemStatusFlag.DeviceGroup.ListItems)
                            {
                                // Only the STA_FG item is set. Other items keep what
                                // ResetDeviceGroupValue left but are still written below.
                                if (item.Name == "STA_FG")
                                {
                                    // Flag 1 with DecimalDigit 0 gives "1"; with DecimalDigit 1 it
                                    // gives "10".
                                    item.Value = int.Parse(Math.Floor(Convert.ToDecimal(flag) * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                                }
                            }
                            // Adding the flag to TransactionID lets the completion handler recover
                            // it: TransactionID 100 and flag 2 give handle 102. Because each call
                            // forms its own sum, two writes in flight each carry their own flag
                            // back.
                            ISubGroupSystemStatusFlag.AsyncWrite(ISubGroupSystemStatusFlag.DeviceGroup.ListItems.ToArray(), ISubGroupSystemStatusFlag.DeviceGroup.TransactionID + flag);
                            arrLog = new ArrayList(); arrLog.Add(string.Format("系统状态旗标：{0} send", flag));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 系統狀態旗標 完成
        /// </summary>
        private void ISubGroupSystemStatusFlag_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                int flag;
                // The handle went out as TransactionID plus the flag, so ESystemStatusFlag receives
                // the handle less TransactionID.
                int.TryParse(requestHandle.ToString(), out flag);
                flag -= ISubGroupSystemStatusFlag.DeviceGroup.TransactionID;
                // The flag is worked out before the success check, but ESystemStatusFlag fires
                // only if every item was written successfully.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList(); arrLog.Add("系统状态旗标写入成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                    if (ESystemStatusFlag != null)
                        ESystemStatusFlag(flag);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 原料稱量狀態指示燈
        /// <summary>
        /// 初始化 原料稱量狀態指示燈
        /// </summary>
        private void InitLoadWeighingLight()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        ISubGroupWeighingLight = ISubServer.CreateGroup(IDeviceChannel, "WeighingLight");
                        // Only the write completion is subscribed; the lamp state reported to
                        // subscribers comes from the handle of a successful write.
                        ISubGroupWeighingLight.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupWeighingLight_AsyncWriteComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 原料稱量狀態指示燈
        /// </summary>
        public void WriteWeighingLightSignal(WeighingLightSignalEnum weighingLightSignal)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        if (ISubGroupWeighingLight != null)
                        {
                            ISubGroupWeighingLight.ResetDeviceGroupValue();
                            // The three lamps are found by the item names R, G and Y. If any is
                            // missing, FirstOrDefault returns null, the assignments below throw,
                            // and the task's catch logs this without writing.
                            var red = ISubGroupWeighingLight.DeviceGroup.ListItems.Where(w => w.Name == "R").FirstOrDefault();
                            var green = ISubGroupWeighingLight.DeviceGroup.ListItems.Where(w => w.Name == "G").FirstOrDefault();
                            var yellow = ISubGroupWeighingLight.DeviceGroup.ListItems.Where(w => w.Name == "Y").FirstOrDefault();
                            // Red, Green and Yellow each set exactly one lamp to "1"; any other
                            // enum value turns all three lamps off.
                            if (weighingLightSignal == WeighingLightSignalEnum.Red)
                            {
                                red.Value = "1"; green.Value = "0"; yellow.Value = "0";
                            }
                            else if (weighingLightSignal == WeighingLightSignalEnum.Green)
                            {
                                red.Value = "0"; green.Value = "1"; yellow.Value = "0";
                            }
                            else if (weighingLightSignal == WeighingLightSignalEnum.Yellow)
                            {
                                red.Value = "0"; green.Value = "0"; yellow.Value = "1";
                            }
                            else
                            {
                                red.Value = "0"; green.Value = "0"; yellow.Value = "0";
                            }
                            // The handle carries the signal the same way the flag write does:
                            // TransactionID 100 and a signal whose int value is 2 give 102.
                            ISubGroupWeighingLight.AsyncWrite(ISubGroupWeighingLight.DeviceGroup.ListItems.ToArray(), ISubGroupWeighingLight.DeviceGroup.TransactionID + (int)weighingLightSignal);
                            arrLog = new ArrayList(); arrLog.Add(string.Format("原料称量状态指示灯：{0} send", (int)weighingLightSignal));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 原料稱量狀態指示燈
        /// </summary>
        private void ISubGroupWeighingLight_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                int weighingLightSignal;
                // The handle went out as TransactionID plus the signal, so the signal is the
                // handle less TransactionID. A number with no named member still casts and
                // reaches the description lookup and the event as it is.
                int.TryParse(requestHandle.ToString(), out weighingLightSignal);
                weighingLightSignal -= ISubGroupWeighingLight.DeviceGroup.TransactionID;
                // Both the log line and EWeighingLight require every item to report success.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList(); arrLog.Add(string.Format("原料称量状态指示灯：{0}，写入成功", TypeHelper.GetIns().GetDescription((WeighingLightSignalEnum)weighingLightSignal)));
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                    if (EWeighingLight != null)
                        EWeighingLight((WeighingLightSignalEnum)weighingLightSignal);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 允許進行最小投入驗證
        /// <summary>
        /// 初始化 允許進行最小投入驗證
        /// </summary>
        private void InitLoadWeightConfirmRealTime()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        ISubGroupWeightConfirm = ISubServer.CreateGroup(IDeviceChannel, "WeightConfirm");
                        // The value arrives through DataChanged, not through a write, and only
                        // reaches subscribers through the WeightConformValue property.
                        ISubGroupWeightConfirm.DataChanged += new DataChangedEventHandler(ISubGroupWeightConfirm_DataChanged);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 允許進行最小投入驗證 資料發生異動時 觸發
        /// </summary>
        private void ISubGroupWeightConfirm_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    foreach (var item in ItemValues)
                    {
                        // Only the first successful item with client handle 1 updates the
                        // property; other items in the notification are ignored.
                        if (item.ResultID && item.ClientHandle == 1)
                        {
                            // Assigning through the property, not the backing field, is what
                            // raises EWeightConfirm on a rising edge.
                            WeightConformValue = item.BooleanValue;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 允許進行最小投入驗證 工作站變化
        /// </summary>
        private bool WeightConformValue
        {
            get
            {
                return _WeightConformValue;
            }
            set
            {
                // Equal values return early, so repeated notifications with the same value do
                // nothing. The field starts false, so a first reading of true raises the event.
                if (_WeightConformValue != value)
                {
                    _WeightConformValue = value;
                    // Only the false-to-true edge raises EWeightConfirm. A change to false just
                    // records the new value.
                    if (value && EWeightConfirm != null)
                    {
                        EWeightConfirm();
                    }
                }
            }
        }
        #endregion

        #region 警報
        /// <summary>
        /// 初始化 警報資料
        /// </summary>
        private void InitLoadAlarm()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        ISubGroupAlarm = ISubServer.CreateGroup(IDeviceChannel, "Alarm");
                        // The alarm points are only read, through DataChanged; this class never
                        // writes them.
                        ISubGroupAlarm.DataChanged += new DataChangedEventHandler(ISubGroupAlarm_DataChanged);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 警報 資料發生異動時 觸發
        /// </summary>
        private void ISubGroupAlarm_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    // A new dictionary is built for each notification, so what one subscriber
                    // receives is not reused by the next notification.
                    Dictionary<int, bool> dic = new Dictionary<int, bool>();
                    foreach (var item in ItemValues)
                    {
                        if (item.ResultID)
                        {
                            // Dictionary.Add throws on a repeated client handle. The catch logs
                            // it, and the event is skipped for that whole notification.
                            dic.Add(item.ClientHandle, item.BooleanValue);
                        }
                    }
                    // Raised even when no item succeeded, with an empty dictionary.
                    if (EAlarmRealTime != null)
                        EAlarmRealTime(dic);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 工作控制區

        /// <summary>
        /// 初始化 工作控制區監控資料
        /// </summary>
        private void InitLoadControlPoint()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // The PCControl group's values arrive only through DataChanged and are
                        // passed on unchanged as booleans.
                        ISubGroupControlPoint = ISubServer.CreateGroup(IDeviceChannel, "PCControl");
                        ISubGroupControlPoint.DataChanged += new DataChangedEventHandler(ISubGroupControlPoint_DataChanged);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 工作控制區監控資料 資料發生異動時 觸發
        /// </summary>
        private void ISubGroupControlPoint_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    Dictionary<int, bool> dic = new Dictionary<int, bool>();
                    foreach (var item in ItemValues)
                    {
                        if (item.ResultID)
                        {
                            // Same construction as the alarm handler, with the same outcome on a
                            // repeated client handle: the exception is logged and
                            // EPCControlRealTime is not raised.
                            dic.Add(item.ClientHandle, item.BooleanValue);
                        }
                    }
                    if (EPCControlRealTime != null)
                        EPCControlRealTime(dic);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 10工站旋轉交握
        /// <summary>
        /// 初始化 PLC 10工位旋轉交握請求
        /// </summary>
        private void InitLoadaBatchStationRotate()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // Each step of this handshake is started from the previous step's
                        // completion handler, in this order: DeviceActionComplete, ReceiveON,
                        // ReceiveONComplete, GetRequestOFF, RequestOFFComplete, ReceiveOFF,
                        // ReceiveOFFComplete, then EBatchStationRotate.
                        IPLCRepuestHandshakeBStationRotate = ISubServer.CreatePLCRepuestHandshake(IDeviceChannel, "BStationRotate");
                        IPLCRepuestHandshakeBStationRotate.DeviceActionComplete += new DeviceService.NetWork.ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_DeviceActionComplete);
                        IPLCRepuestHandshakeBStationRotate.ReceiveONComplete += new DeviceService.NetWork.ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_ReceiveONComplete);
                        IPLCRepuestHandshakeBStationRotate.RequestOFFComplete += new DeviceService.NetWork.ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_RequestOFFComplete);
                        IPLCRepuestHandshakeBStationRotate.ReceiveOFFComplete += new DeviceService.NetWork.ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_ReceiveOFFComplete);
                        IPLCRepuestHandshakeBStationRotate.StartOFFComplete += new DeviceService.NetWork.ReceiveEvent.DeviceActionEventArgs(IPLCRepuestHandshakeBStationRotate_StartOFFComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 監測到PLC 發送B工位轉位交握請求啟動訊號 完成
        /// </summary>
        private void IPLCRepuestHandshakeBStationRotate_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("PC接收到 PLC 10工位旋转交握请求讯号 ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                arrLog = new ArrayList(); arrLog.Add("10工位旋转交握 PC 交握信号 ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                // Answers the detected request by calling ReceiveON; the chain continues when
                // ReceiveONComplete fires.
                if (IPLCRepuestHandshakeBStationRotate != null)
                    IPLCRepuestHandshakeBStationRotate.ReceiveON();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 回傳 交握 ON 成功
        /// </summary>
        private void IPLCRepuestHandshakeBStationRotate_ReceiveONComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("PC写 10工位旋转交握 ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                // Moves straight on to the next step, GetRequestOFF, from inside this callback.
                GetPLCBatchStationRotateRequest();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 獲取PLC 10工位旋轉交握請求訊號 OFF
        /// </summary>
        public void GetPLCBatchStationRotateRequest()
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("获取PLC 10工位旋转交握请求讯号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                // With a null handshake nothing is called, and the chain stops here without
                // raising EBatchStationRotate.
                if (IPLCRepuestHandshakeBStationRotate != null)
                    IPLCRepuestHandshakeBStationRotate.GetRequestOFF();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 獲取PLC 10工位旋轉交握請求訊號 OFF--完成
        /// </summary>
        private void IPLCRepuestHandshakeBStationRotate_RequestOFFComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("获取PLC 10工位旋转交握请求讯号 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                arrLog = new ArrayList(); arrLog.Add("10工位旋转交握 PC 交握信号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                // ReceiveOFF is the last step this class starts; its completion raises
                // EBatchStationRotate.
                if (IPLCRepuestHandshakeBStationRotate != null)
                    IPLCRepuestHandshakeBStationRotate.ReceiveOFF();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 回傳 交握 OFF 成功
        /// </summary>
        private void IPLCRepuestHandshakeBStationRotate_ReceiveOFFComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("PC写 10工位旋转交握 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                // Raised only after every step has completed in order. An exception at any step is
                // logged and stops the chain, so the event never fires for that request.
                if (EBatchStationRotate != null)
                    EBatchStationRotate();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 10工位旋轉交握完成
        /// </summary>
        private void IPLCRepuestHandshakeBStationRotate_StartOFFComplete(Object ActionEventArgs)
        {

        }
        #endregion

        #region 60工站關門交握
        /// <summary>
        /// 初始化 60工站關門交握
        /// </summary>
        private void InitLoadMStationCloseDoor()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // Same request handshake pattern as WOMeteringStart; its completion raises
                        // EMStationCloseDoor.
                        IPCRequestHandshakeMStationCloseDoor = ISubServer.CreatePCRequestHandshake(IDeviceChannel, "MStationCloseDoor");
                        IPCRequestHandshakeMStationCloseDoor.DeviceActionComplete += new DeviceService.NetWork.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeMStationCloseDoor_DeviceActionComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 開始 60工站關門交握
        /// </summary>
        public void MStationCloseDoorRun()
        {
            try
            {
                // Before the handshake exists this method returns without doing anything, and
                // EMStationCloseDoor is not raised.
                if (IPCRequestHandshakeMStationCloseDoor != null)
                {
                    new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList(); arrLog.Add("60工位关门交握开始");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                            IPCRequestHandshakeMStationCloseDoor.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                        }
                    }).Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 完成60工站關門交握
        /// </summary>
        private void IPCRequestHandshakeMStationCloseDoor_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList(); arrLog.Add("60工位关门交握完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                if (EMStationCloseDoor != null)
                    EMStationCloseDoor();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 60工位可編程參數-實時地址
        /// <summary>
        /// 初始化 60工位可編程參數-實時地址
        /// </summary>
        private void InitLoadMStationParam()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // ISubGroupMStationRealParam and ISubGroupMStation are two separate groups
                        // created from the same group name, one used for change notifications and
                        // one for writes, each with its own handler. ISubGroupMStaionPosit and
                        // ISubGroupMStationFeedin are likewise two groups created from
                        // MStationManual.
                        ISubGroupMStationRealParam = ISubServer.CreateGroup(IDeviceChannel, "MStationManualReal");
                        ISubGroupMStationRealParam.DataChanged += new DataChangedEventHandler(ISubGroupMStationRealParam_DataChanged);

                        ISubGroupMStation = ISubServer.CreateGroup(IDeviceChannel, "MStationManualReal");
                        ISubGroupMStation.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupMStation_AsyncWriteComplete);

                        ISubGroupMStaionPosit = ISubServer.CreateGroup(IDeviceChannel, "MStationManual");
                        ISubGroupMStaionPosit.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupMStaionPosit_AsyncWriteComplete);

                        ISubGroupMStationFeedin = ISubServer.CreateGroup(IDeviceChannel, "MStationManual");
                        ISubGroupMStationFeedin.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupMStationFeedin_AsyncWriteComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 60工位可編程參數 資料發生異動時 觸發
        /// </summary>
        private void ISubGroupMStationRealParam_DataChanged(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null)
                {
                    Dictionary<int, decimal> dic = new Dictionary<int, decimal>();
                    foreach (var item in ItemValues)
                    {
                        if (item.ResultID)
                        {
                            // Raw values are scaled down by DecimalDigit: DecimalValue 1234 with
                            // DecimalDigit 2 gives 12.34. A repeated client handle makes Add
                            // throw, and the event is skipped for that notification.
                            dic.Add(item.ClientHandle, (decimal)item.DecimalValue / (decimal)Math.Pow(10, item.DecimalDigit));
                        }
                    }
                    // Raised even when no item succeeded, with an empty dictionary.
                    if (EMStationParamRead != null)
                        EMStationParamRead(dic);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 手動畫面60工位 60工位參數寫值
        /// </summary>
        public void WriteMStationParam(Dictionary<int, int> dicParam)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        // dicParam is read on the task thread, after this method has returned. A
                        // null dictionary throws there and is only logged.
                        foreach (var key in dicParam.Keys)
                        {
                            // Only an item whose Type is MST and whose client handle equals the
                            // key is set; a key with no such item is skipped.
                            Item item = ISubGroupMStation.DeviceGroup.ListItems.Where(w => w.Type == "MST" && w.ClientHandle == key).FirstOrDefault();
                            if (item != null)
                            {
                                // Integers are scaled up to the point's fixed-point form: 5 with
                                // DecimalDigit 1 gives "50".
                                item.Value = int.Parse(Math.Floor(Convert.ToDecimal(dicParam[key]) * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                            }
                        }
                        // Every MST item is written, including those not named in dicParam, which
                        // go out with their current Value.
                        ISubGroupMStation.AsyncWrite(ISubGroupMStation.DeviceGroup.ListItems.Where(w => w.Type == "MST").ToArray(), ISubGroupMStation.DeviceGroup.TransactionID);

                        // Logged after the write is queued, before the outcome is known.
                        arrLog = new ArrayList(); arrLog.Add("手动画面，60工位定位位置保存");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }//把PC端的數值直接寫入PLC工位的位置
        }

        /// <summary>
        /// 手動畫面60工位 60工位參數寫值 完成
        /// </summary>
        private void ISubGroupMStation_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList(); arrLog.Add("手动画面,60工位定位位置,写入成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                    if (EMStationParamWrite != null)
                        EMStationParamWrite();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 手動畫面60工位 60工位定位位置寫值
        /// </summary>
        /// <param name="stationOperationEnum">操作項目</param>
        /// <param name="obj">寫入值</param>
        public void WriteMStationPosit(MStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        // The enum member's numeric value doubles as the client handle of its
                        // point, and each case replaces items with an array sized for that
                        // operation.
                        Item[] items = new Item[1];
                        switch (stationOperationEnum)
                        {
                            case MStationOperationEnum.MStationUpInit:
                            case MStationOperationEnum.MStationDownInit:
                                items = new Item[1];
                                Item item = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (item != null)
                                {
                                    // obj is converted with Convert.ToInt32 and scaled: 25 with
                                    // DecimalDigit 1 gives "250".
                                    item.Value = int.Parse(Math.Floor((decimal)Convert.ToInt32(obj) * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                                    arrLog.Add(item.Name + "-" + item.Value);
                                }
                                items[0] = item;
                                break;

                            // This operation writes two points: its own point, set to "1", and the
                            // point with client handle 1064, which gets the scaled obj.
                            case MStationOperationEnum.MStationUpRealSubtInit:
                                items = new Item[2];
                                Item realSubItem = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (realSubItem != null)
                                {
                                    realSubItem.Value = "1";
                                    arrLog.Add(realSubItem.Name + "-" + realSubItem.Value);
                                }
                                items[0] = realSubItem;
                                Item stepDeviationItem = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == 1064).FirstOrDefault();
                                if (stepDeviationItem != null)
                                {
                                    stepDeviationItem.Value = int.Parse(Math.Floor((decimal)Convert.ToInt32(obj) * (decimal)Math.Pow(10, stepDeviationItem.DecimalDigit)).ToString()).ToString();
                                    arrLog.Add(stepDeviationItem.Name + "-" + stepDeviationItem.Value);
                                }
                                items[1] = stepDeviationItem;
                                break;

                            // Two operations share this branch. Each sets its own point to "1" and
                            // puts the scaled obj on the point with client handle 1066.
                            case MStationOperationEnum.MStationSwitchingInit:
                            case MStationOperationEnum.MStationPreFixedInit:
                                items = new Item[2];
                                Item realSubItem2 = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (realSubItem2 != null)
                                {
                                    realSubItem2.Value = "1";
                                    arrLog.Add(realSubItem2.Name + "-" + realSubItem2.Value);
                                }
                                items[0] = realSubItem2;
                                Item startMotorItem = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == 1066).FirstOrDefault();
                                if (startMotorItem != null)
                                {
                                    startMotorItem.Value = int.Parse(Math.Floor((decimal)Convert.ToInt32(obj) * (decimal)Math.Pow(10, startMotorItem.DecimalDigit)).ToString()).ToString();
                                    arrLog.Add(startMotorItem.Name + "-" + startMotorItem.Value);
                                }
                                items[1] = startMotorItem;
                                break;

                            // Three operations that write only their own point, as "1".
                            case MStationOperationEnum.MStationDownRealSubtInit:
                            case MStationOperationEnum.MStationDownMidSubtInit:
                            case MStationOperationEnum.MStationUpMidSubtInit:
                                items = new Item[1];
                                Item realSubItem3 = ISubGroupMStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (realSubItem3 != null)
                                {
                                    realSubItem3.Value = "1";
                                    arrLog.Add(realSubItem3.Name + "-" + realSubItem3.Value);
                                }
                                items[0] = realSubItem3;
                                break;

                            default:
                                break;
                        }

                        // One AsyncWrite per call with the plain TransactionID, so the completion
                        // handler cannot tell the operations apart and raises EMStationParamWrite
                        // for any of them.
                        ISubGroupMStaionPosit.AsyncWrite(items.ToArray(), ISubGroupMStaionPosit.DeviceGroup.TransactionID);

                        // Added after the write is queued, so the log shows the values that were
                        // set but not the outcome.
                        arrLog.Add("手动画面，60工位定位写入");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 手動畫面60工位 60工位定位位置 完成
        /// </summary>
        private void ISubGroupMStaionPosit_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList(); arrLog.Add("手动画面,60工位定位位置,写入成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                    if (EMStationParamWrite != null)
                        EMStationParamWrite();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 手動畫面60工位 60工位加料寫值
        /// </summary>
        /// <param name="StationNo">工位號</param>
        /// <param name="BucketDoor">料斗門</param>
        public void WriteMStationFeedin(int StationNo, int BucketDoor)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        // Four points are written together in this order: 1113 set to "1", 1066
                        // with StationNo, 1072 with BucketDoor, and 1073 set to "1".
                        Item[] items = new Item[4];
                        Item item = ISubGroupMStationFeedin.DeviceGroup.ListItems.Where(w => w.ClientHandle == 1113).FirstOrDefault();
                        if (item != null)
                        {
                            item.Value = "1";
                        }
                        items[0] = item;
                        item = ISubGroupMStationFeedin.DeviceGroup.ListItems.Where(w => w.ClientHandle == 1066).FirstOrDefault();
                        if (item != null)
                        {
                            // StationNo 4 with DecimalDigit 0 gives "4"; with DecimalDigit 1 it
                            // gives "40".
                            item.Value = int.Parse(Math.Floor((decimal)StationNo * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                        }
                        items[1] = item;
                        item = ISubGroupMStationFeedin.DeviceGroup.ListItems.Where(w => w.ClientHandle == 1072).FirstOrDefault();
                        if (item != null)
                        {
                            item.Value = int.Parse(Math.Floor((decimal)BucketDoor * (decimal)Math.Pow(10, item.DecimalDigit)).ToString()).ToString();
                        }
                        items[2] = item;
                        // The feeding flag, on the point after the door's.
                        item = ISubGroupMStationFeedin.DeviceGroup.ListItems.Where(w => w.ClientHandle == 1073).FirstOrDefault();
                        if (item != null)
                        {
                            item.Value = "1";
                        }
                        items[3] = item;
                        // The completion only logs; no event tells callers that the feed write
                        // finished.
                        ISubGroupMStationFeedin.AsyncWrite(items.ToArray(), ISubGroupMStationFeedin.DeviceGroup.TransactionID);

                        arrLog = new ArrayList(); arrLog.Add("手动画面，60工位加料写入");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 手動畫面60工位 60工位加料 完成
        /// </summary>
        private void ISubGroupMStationFeedin_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList(); arrLog.Add("手动画面,60工位加料,写入成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 10工位位置-實時地址
        /// <summary>
        /// 初始化 10工位位置-實時地址
        /// </summary>
        private void InitLoadBStationParam()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // Only write completions are subscribed; positions of this station are not
                        // read back here.
                        ISubGroupBStaionPosit = ISubServer.CreateGroup(IDeviceChannel, "BStationManual");
                        ISubGroupBStaionPosit.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupBStaionPosit_AsyncWriteComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 手動畫面10工位 10工位定位位置寫值
        /// </summary>
        /// <param name="stationOperationEnum">操作項目</param>
        /// <param name="obj">寫入值</param>
        public void WriteBStationPosit(BStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        Item[] items = new Item[1];
                        switch (stationOperationEnum)
                        {
                            // All three operations set only their own point, found by the enum
                            // value used as client handle, to "1".
                            case BStationOperationEnum.BStationCirclePositInit:
                            case BStationOperationEnum.BStationDown1PositInit:
                            case BStationOperationEnum.BStationDown2PositInit:
                                items = new Item[1];
                                Item item = ISubGroupBStaionPosit.DeviceGroup.ListItems.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (item != null)
                                {
                                    item.Value = "1";
                                }
                                items[0] = item;
                                break;


                            default:
                                break;
                        }

                        // Written with the plain TransactionID as handle; the completion only
                        // logs, and only on full success.
                        ISubGroupBStaionPosit.AsyncWrite(items.ToArray(), ISubGroupBStaionPosit.DeviceGroup.TransactionID);



                        arrLog = new ArrayList(); arrLog.Add("手动画面，10工位定位写入");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));

                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 手動畫面10工位 10工位位置 完成
        /// </summary>
        private void ISubGroupBStaionPosit_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList(); arrLog.Add("手动画面,10工位定位,写入成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion

        #region 機台引數

        /// <summary>
        /// 各個站設定值系統引數
        /// </summary>
        public List<SystemSettingGroup> ONS_GetSystemSettingGroups()
        {
            // The list is created before the try, so a failure, a missing channel or a missing
            // MachineParam group all return an empty list, never null.
            List<SystemSettingGroup> list = new List<SystemSettingGroup>();
            try
            {
                //小料(MachineParam)
                Group<Item> g = IDeviceChannel.ListItems.Where(w => w.Name == "MachineParam").FirstOrDefault();
                // Built from the channel definition rather than from the controller, so the result
                // describes the item layout only and carries no values.
                if (g != null)
                {
                    var group = new SystemSettingGroup();
                    // LineNo is fixed at 1 for this group.
                    group.LineNo = 1;
                    group.Name = g.Name;
                    group.ListItems = new List<SystemSettingItem>();

                    foreach (Item item in g.ListItems)
                    {
                        var Item = new SystemSettingItem();
                        // Both WordCode and Name come from the item's Type; the item's own Name is
                        // not copied.
                        Item.WordCode = item.Type;
                        Item.Name = item.Type;
                        Item.DecimalDigit = item.DecimalDigit;
                        // ClientHandle is the key that MSaveDoubleParameter and the read
                        // completion use to match values to items.
                        Item.ClientHandle = item.ClientHandle;
                        group.ListItems.Add(Item);
                    }
                    list.Add(group);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
            return list;
        }

        /// <summary>
        /// 初始化 參數組
        /// </summary>
        private void InitLoadStationParamGroup()
        {
            try
            {
                BackgroundWorker BgWorer = new BackgroundWorker();
                BgWorer.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        // Both read and write completions are subscribed, since MGetParameter
                        // reads this group and MSaveDoubleParameter writes it.
                        ISubGroupStaionParam = ISubServer.CreateGroup(IDeviceChannel, "MachineParam");
                        ISubGroupStaionParam.AsyncReadComplete += new AsyncReadCompleteEventHandler(ISubGroupStaionParam_AsyncReadComplete);
                        ISubGroupStaionParam.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(ISubGroupStaionParam_AsyncWriteComplete);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                };
                BgWorer.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    BgWorer.Dispose();
                };
                BgWorer.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 機台引數----取得各站可程式化參數
        /// </summary>
        public void MGetParameter(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        // Passes null for the items and the plain TransactionID as handle; the
                        // values come back through ISubGroupStaionParam_AsyncReadComplete.
                        ISubGroupStaionParam.AsyncRead(null, ISubGroupStaionParam.DeviceGroup.TransactionID);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 機台引數----取得各站可程式化參數 完成
        /// </summary>
        private void ISubGroupStaionParam_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // If any item failed, nothing is raised, so a subscriber waiting on
                // EGetDoubleParameterComplete gets no answer for that read.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    Dictionary<int, double> dic = new Dictionary<int, double>();
                    foreach (var item in ItemValues)
                    {
                        // Unlike the alarm handler, repeated client handles are skipped with
                        // ContainsKey, so the first one wins and no exception occurs.
                        if (item.ResultID && !dic.ContainsKey(item.ClientHandle))
                        {
                            // Values are scaled down in double arithmetic: 115 with DecimalDigit 2
                            // gives 1.15.
                            dic.Add(item.ClientHandle, item.DecimalValue / Math.Pow(10, item.DecimalDigit));
                        }
                    }
                    if (EGetDoubleParameterComplete != null)
                        EGetDoubleParameterComplete(SystemSettingTypeEnum.MachineParm, dic);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 機台引數----儲存各站可程式化參數
        /// </summary>
        /// <param name="systemSettingType">系統設定型別</param>
        /// <param name="dicValue">寫入值</param>
        public void MSaveDoubleParameter(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
                new Task(() =>
                {
                    try
                    {
                        // dicValue is read on the task thread; a null dictionary throws there and
                        // is only logged.
                        foreach (var key in dicValue.Keys)
                        {
                            foreach (var item in ISubGroupStaionParam.DeviceGroup.ListItems)
                            {
                                if (key == item.ClientHandle)
                                {
                                    // Each value is scaled to the item's fixed-point integer and
                                    // rounded, so 1.15 with DecimalDigit 2 gives 115. Keys that
                                    // match no client handle are skipped silently, and the break
                                    // stops at the first matching item. A scaled value beyond the
                                    // int range throws; the error is logged and nothing is
                                    // written.
                                    item.Value = int.Parse(Math.Round(dicValue[key] * Math.Pow(10, item.DecimalDigit), MidpointRounding.AwayFromZero).ToString()).ToString();
                                    break;
                                }
                            }
                        }
                        // Every item in the group is written, including ones with no key in
                        // dicValue, which go out with their current Value.
                        ISubGroupStaionParam.AsyncWrite(ISubGroupStaionParam.DeviceGroup.ListItems.ToArray(), ISubGroupStaionParam.DeviceGroup.TransactionID);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }

        /// <summary>
        /// 機台引數----儲存各站可程式化參數 完成
        /// </summary>
        private void ISubGroupStaionParam_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList(); arrLog.Add("保存设备参数 成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.Operation));
                    // Reached only when every item's ResultID is true; a partial failure leaves
                    // callers without ESaveParameterComplete.
                    if (ESaveParameterComplete != null)
                        ESaveParameterComplete(SystemSettingTypeEnum.MachineParm);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.DataLog);
            }
        }
        #endregion
    }
}
