/*
 * Runs the batching side of the custom scale control. The start button steps through the
 * running-state machine, work order and batch progress are written into CurrentWorkOrder and the
 * last queued batch, barcode events are forwarded to ON_VO_/ON_CM_ methods, and abnormal repair
 * mode saves or restores the batch queue on disk. The manual scale path has an order:
 * IsOutsideWeighing sets isOutsideWeighing for a batch, then AutoSacleBatchComplete either pairs
 * the finished automatic batch with a waiting manual scale result or parks it through
 * AddMSScaleSchedulingModelsOut. Batches with out-of-bucket formulas go into QueueMSWorkBatchs,
 * and MSScaleMetering announces its head batch to the manual scale handlers. Many methods catch
 * every exception and log it instead of rethrowing, while UpdateWorkOrderBatch turns any exception
 * into a false return.
 */
using AutoScale.Model;
using CustomScale.Business.Common.SystemManage;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;
using SystemClass = CustomScale.Business.Common.SystemManage.SystemClass;
using WorkOrderModel = CustomScale.Business.CustomModel.WorkOrderModel;
using CustomScale.Business.CustomModel;
using CustomScale.Business.CustomScale;
using CustomScale.Business.PropertyUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CustomScale
{
    public partial class CustomTemplate : Control
    {
        #region override

        #region 配料状态

        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="Language"></param>
        public void ChangeLanguage(string Language)
        {
            try
            {
                // Re-reads the run button title for the current runningState from application
                // resources, so the text follows whichever resource dictionary is loaded now. A
                // state not listed keeps its old title. FindResource throws on a missing key,
                // which is logged and leaves the title unchanged.
                switch (runningState)
                {
                    case SystemEnum.RunningState.IDLE:
                        this.RunButtonAttribute.TitleName = System.Windows.Application.Current.FindResource("W0510").ToString();
                        break;
                    case SystemEnum.RunningState.Ready:
                        this.RunButtonAttribute.TitleName = System.Windows.Application.Current.FindResource("W0511").ToString();
                        break;
                    case SystemEnum.RunningState.RUNNING:
                        this.RunButtonAttribute.TitleName = System.Windows.Application.Current.FindResource("W0512").ToString();
                        break;
                    case SystemEnum.RunningState.Pause:
                        this.RunButtonAttribute.TitleName = System.Windows.Application.Current.FindResource("W0513").ToString();
                        break;
                    case SystemEnum.RunningState.MANUAL:
                        this.RunButtonAttribute.TitleName = System.Windows.Application.Current.FindResource("W0515").ToString();
                        break;
                    case SystemEnum.RunningState.Error:
                        this.RunButtonAttribute.TitleName = System.Windows.Application.Current.FindResource("W0514").ToString();
                        break;
                }
                // Alarm texts are refreshed after the button, and only when an alarm object
                // exists.
                if (Alarm != null)
                {
                    Alarm.AlarmChange();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }
        #endregion

        /// <summary>
        /// 更新工单批次
        /// </summary>
        public virtual bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            try
            {
                // Returns true only when a current work order exists and its number matches
                // strWorkOrderNO. For example, with current order "A" and the last queued batch
                // for "B", the current order is updated, the queued batch is left alone, and the
                // result is true.
                if (CurrentWorkOrder != null)
                {
                    if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                    {
                        CurrentWorkOrder.FinishBatch = Batch;
                        CurrentWorkOrder.isComplete = isComplete;

                        // Only the most recently queued batch is checked, so older queued batches
                        // of the same order keep their previous FinishBatch and isComplete values.
                        var workbatch = QueueWorkBatchs.LastOrDefault();
                        if (workbatch != null)
                        {
                            if (workbatch.WorkOrderNo == strWorkOrderNO)
                            {
                                workbatch.FinishBatch = Batch;
                                workbatch.isComplete = isComplete;
                            }
                        }
                        return true;
                    }
                    else return false;
                }
                else return false;
            }
            catch (Exception)
            {
                // Any exception, including one thrown by the queue or property setters, is
                // reported to the caller as false rather than logged.
                return false;
            }
        }

        /// <summary>
        /// 当中控修改配比时，插入指令
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        public void UpdateWorkOrderParameter(string WorkOrderNo)
        {
            try
            {
                // Only raises the isUpdateFormula flag; the formula is not reloaded here. With an
                // empty work order number nothing changes. A null CurrentWorkOrder throws, and the
                // exception is logged.
                if (this.CurrentWorkOrder.WorkOrderNo != "")
                {
                    this.CurrentWorkOrder.isUpdateFormula = true;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }

        /// <summary>
        /// 断开所有连接
        /// </summary>
        public void DisConnectServer()
        {
            try
            {
                // Disconnect failures are logged under the OPCDrive log type rather than Sys,
                // keeping them with the other OPC driver entries.
                SystemClass.OPCSystemSetting.DisConnectServer();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.OPCDrive);
            }
        }
        #endregion

        #region 事件设置按钮

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts as a state machine on one button. IDLE tries to start, RUNNING pauses,
                // Pause resumes, MANUAL hands over to ON_VO_ClickManual, and Ready and Error
                // ignore the click.
                switch (runningState)
                {
                    case SystemEnum.RunningState.IDLE:
                        // Starting passes a chain of gates in this order: nh must be set, nh(null)
                        // must return true, and the manual scale must be connected. Each failed
                        // gate only writes a log line and leaves the state at IDLE.
                        if (nh != null)
                        {
                            if (nh(null))
                            {
                                if (this.MachineParametersNotify.MScaleConnection)
                                {
                                    // BarcodeNotify is disposed before any work order is fetched,
                                    // and this happens even when the later checks stop the start.
                                    this.BarcodeNotify.Dispose();
                                    // When OnLineManualScaleType is 2 or more, WorkOrderStartCheck
                                    // must also pass before GetWorkOrder. Lower types skip that
                                    // check.
                                    if (systemSetting.OnLineManualScaleType >= 2)
                                    {
                                        //检查在进料口，手工磅之间的工单是否还有下料秤未称量，如果有则提示用户必须把下料秤（下料斗，接斗等）称量完再启动配料
                                        if (WorkOrderStartCheck())
                                        {
                                            if (GetWorkOrder())
                                            {
                                                // The state becomes Ready only after GetWorkOrder
                                                // succeeds, and ON_VO_SystemRun is called after the
                                                // state is set.
                                                this.MState = SystemEnum.RunningState.Ready;
                                                ON_VO_SystemRun();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (GetWorkOrder())
                                        {
                                            this.MState = SystemEnum.RunningState.Ready;
                                            ON_VO_SystemRun();
                                        }
                                    }
                                }
                                else
                                {
                                    // A new ArrayList is created for each message here, whereas
                                    // the manual scale methods below clear and reuse arrLog.
                                    arrLog = new ArrayList();
                                    arrLog.Add("在线手工磅未连线");
                                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale);
                                }
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("加密狗无效");
                                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.OPCDrive, "License");
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("没有调用加密狗事件");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.OPCDrive, "License");
                        }
                        break;
                    case SystemEnum.RunningState.Ready:
                        break;
                    case SystemEnum.RunningState.RUNNING:
                        // The argument true pauses a running system, and the Pause case passes
                        // false to resume it.
                        ON_VO_SystemPause(true);
                        break;
                    case SystemEnum.RunningState.Pause:
                        ON_VO_SystemPause(false);
                        break;
                    case SystemEnum.RunningState.MANUAL:
                        ON_VO_ClickManual();
                        break;
                    case SystemEnum.RunningState.Error:
                        break;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }
        #endregion

        #region 各个组件事件触发
        /// <summary>
        /// 桶号修改计时完成
        /// </summary>
        private void BarcodeScanning_BucketNOTimerEnd(Dictionary<string, int> dicValue)
        {
            // Timer-end events from the barcode scanning component go straight to the ON_VO_
            // handler with the same dictionary. Unlike ScanBarcodeComplete, this forwarding has no
            // catch of its own.
            ON_VO_BucketNOTimerEnd(dicValue);
        }

        /// <summary>
        /// 扫描条码计时完成
        /// </summary>
        private void BarcodeScanning_ScanBarcodeOKTimerEnd(Dictionary<string, int> dicValue)
        {
            ON_VO_ScanBarcodeOKTimerEnd(dicValue);
        }

        /// <summary>
        /// 添加物料信息完成
        /// </summary>
        private void BarcodeScanning_AddBarcodeComplete(int BucketNO,object obj)
        {
            // Both arguments are ignored; any completed barcode addition just refreshes material
            // stock through ON_CM_GetMaterialStock(false).
            ON_CM_GetMaterialStock(false);
        }

        /// <summary>
        /// 扫描条码完成
        /// </summary>
        private void BarcodeScanning_ScanBarcodeComplete(int BucketNO, object obj)
        {
            try
            {
                // Failures in the scan-complete handler are logged here, so they do not travel
                // back into the barcode scanning component.
                ON_VO_ScanBarcodeComplete(BucketNO, obj);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }

        /// <summary>
        /// 界面录入批次条码
        /// </summary>
        public void ManualQueryBarcode(string Data)
        {
            try
            {
                // Text typed in the interface is fed into the same netBarcode_DataReceived path as
                // data from the network barcode reader, with a null sender. When no
                // BarcodeScanning component exists, the input is dropped.
                if (this.BarcodeScanning != null)
                {
                    this.BarcodeScanning.netBarcode_DataReceived(null, Data);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }

        /// <summary>
        /// 生成生产批号
        /// </summary>
        public void BarcodeScanning_MScanBarcodeComplete(Dictionary<string, int> dic, object obj)
        {
            // Only the dictionary is forwarded to ON_VO_MScanBarcodeComplete; obj is not used.
            ON_VO_MScanBarcodeComplete(dic);
        }

        /// <summary>
        /// 当前配料点磅桶号
        /// </summary>
        public int BarcodeScanning_EMScaleRunBucketNo(object obj)
        {
            int result = 0;
            try
            {
                // Scans every public property of MBucketRealValueNotify by reflection and casts
                // each value to MBucketRealTimeValueNotify. The first one, in the order reflection
                // returns the properties, whose MeasuringFlag is set supplies the bucket number.
                Type sType = this.MBucketRealValueNotify.GetType();
                System.Reflection.PropertyInfo[] pi = sType.GetProperties();
                if (pi != null && pi.Count() > 0)
                {
                    foreach (var item in pi)
                    {
                        object objV = item.GetValue(this.MBucketRealValueNotify, null);
                        MBucketRealTimeValueNotify MBi = (MBucketRealTimeValueNotify)objV;
                        if (MBi.MeasuringFlag)
                        {
                            result = MBi.BucketNo;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
            // Returns 0 when no property has MeasuringFlag set or when the scan throws before a
            // match is found, so 0 doubles as "no bucket measuring".
            return result;
        }
        #endregion

        #region 退出程序
        /// <summary>
        /// 退出程序
        /// </summary>
        private void AppShutdown()
        {
            // The worker only sleeps 500 ms, so the process exits after a short delay rather than
            // at once. Environment.Exit runs in the completion handler, and any exception from it
            // is swallowed.
            using (var bg = new System.ComponentModel.BackgroundWorker())
            {
                bg.DoWork += (send, args) =>
                {
                    System.Threading.Thread.Sleep(500);
                };
                bg.RunWorkerCompleted += (send, args) => {
                    try
                    {
                        Environment.Exit(0);
                    }
                    catch { }
                };
                bg.RunWorkerAsync();
            }
        }
        #endregion

        #region 异常维护方案
        /// <summary>
        /// 异常维护方案松开手动按钮
        /// </summary>
        protected virtual void OnRepairKeepOff()
        {
        }
        /// <summary>
        /// 手阀状态改变状态
        /// </summary>
        /// <param name="State"></param>
        protected virtual void OnRepairStateChange(bool State)
        {
            // Raises repairStateChangeHandlers with the hand-valve state only when a handler is
            // subscribed.
            if (repairStateChangeHandlers != null)
            {
                repairStateChangeHandlers(State);
            }
        }

        /// <summary>
        /// 手阀状态流程改变
        /// </summary>
        protected virtual void OnRepairStateProcessChange(bool SR, int Process)
        {
            try
            {
                // Process step 4 is the only step that touches disk, and the data goes to files in
                // the application base directory. Whichever branch runs, the handlers are called
                // afterwards, unless the save or restore throws first. In that case the exception
                // is logged and the handlers are not called.
                Common.EntityHelper eh = new Common.EntityHelper();
                //进入保存数据
                if (SR)
                {
                    // Only process step 4 saves state; other steps just forward SR and Process to
                    // repairStateProcessChangeHandlers.
                    if (Process == 4)
                    {
                        eh.SaveEntity(this.QueueWorkBatchs, AppDomain.CurrentDomain.BaseDirectory + "QueueWorkBatchs.dat");
                        eh.SaveEntity(this.CurrentWorkOrder, AppDomain.CurrentDomain.BaseDirectory + "CurrentWorkOrder.dat");
                        // CurrentMeasuringFlag is stored as its integer value under section AR,
                        // key M; for example, an enum value of 2 is written as "2". Key B is set
                        // to "1" in the same file.
                        Common.INIHelper.Write("AR", "M", ((int)CurrentMeasuringFlag).ToString(), AppDomain.CurrentDomain.BaseDirectory + "AbnormalRepairState.ini");
                        Common.INIHelper.Write("AR", "B", "1", AppDomain.CurrentDomain.BaseDirectory + "AbnormalRepairState.ini");
                    }
                }
                else //退出还原数据
                {
                    if (Process == 4)
                    {
                        // Both fields are replaced with whatever the files hold, and the "as"
                        // casts yield null if a file holds another type.
                        QueueWorkBatchs = eh.GetEntity(AppDomain.CurrentDomain.BaseDirectory + "QueueWorkBatchs.dat") as System.Collections.Generic.Queue<WorkBatch>;
                        CurrentWorkOrder = eh.GetEntity(AppDomain.CurrentDomain.BaseDirectory + "CurrentWorkOrder.dat") as WorkOrderModel;
                        string M = Common.INIHelper.Read("AR", "M", AppDomain.CurrentDomain.BaseDirectory + "AbnormalRepairState.ini");
                        // A blank or missing M value is read as 0. A non-numeric value makes
                        // int.Parse throw after QueueWorkBatchs and CurrentWorkOrder have already
                        // been replaced, so the schedule refresh and the handlers are skipped.
                        CurrentMeasuringFlag = (SystemEnum.NextMeasuringEnum)int.Parse(string.IsNullOrWhiteSpace(M) ? "0" : M);
                        // Refreshes the work order batch schedule so it shows the restored queue.
                        ON_VO_RefreshWorkOrderBatchSchedule();
                    }
                }
                if (repairStateProcessChangeHandlers != null)
                {
                    repairStateProcessChangeHandlers(SR, Process);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }
        /// <summary>
        /// 异常维护方案手动进桶
        /// </summary>
        public virtual void OnRepairRun()
        {
        }
        /// <summary>
        /// 异常维护方案保存弃料
        /// </summary>
        public virtual void OnSaveGiveUp()
        {
        }
        /// <summary>
        /// 异常维护方案弃料
        /// </summary>
        public virtual void OnRepairGiveUp()
        {
        }
        /// <summary>
        /// Empty like the other repair hooks here; it does nothing unless a derived class overrides
        /// it.
        /// </summary>
        public virtual void OnRepairComplete()
        {

        }
        #endregion

        #region 手工磅称量操作

        /// <summary>
        /// 判断配料是否有桶外料
        /// </summary>
        /// <param name="scaleStart"></param>
        public void IsOutsideWeighing(WorkBatch scaleStart)
        {
            try
            {
                // The flag becomes true only when OnLineManualScaleType is 2 or more and the batch
                // has at least one out-of-bucket formula. For example, type 3 with an empty list
                // gives false, and type 1 gives false whatever the list holds. This must run for a
                // batch before AutoSacleBatchComplete, which reads the flag.
                if (this.systemSetting.OnLineManualScaleType <= 1 || scaleStart.listOutBucketFormulas == null || scaleStart.listOutBucketFormulas.Count <= 0)
                {
                    isOutsideWeighing = false;
                }
                else if (this.systemSetting.OnLineManualScaleType >= 2 && scaleStart.listOutBucketFormulas != null && scaleStart.listOutBucketFormulas.Count > 0)
                {
                    isOutsideWeighing = true;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }

        /// <summary>
        /// 自动料计量完成
        /// </summary>
        /// <param name="scaleStart"></param>
        public void AutoSacleBatchComplete(WorkBatch scaleStart, WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                // When isOutsideWeighing is false, nothing happens: no record is written and
                // nothing is queued.
                if (isOutsideWeighing)
                {
                    // The in-bucket weighing record is written first, with the flag false, before
                    // checking whether the manual scale has already finished this work order.
                    b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel, false);
                    arrLog.Clear();
                    arrLog.Add($"工单【{workOrderCompletionBarcodeModel.WorkOrderNo}】出桶，插入桶内料称量记录");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                    if (listMSWorkOrderCompletionBarcodeModels != null && listMSWorkOrderCompletionBarcodeModels.Count > 0)
                    {
                        // Pairs the automatic batch with the waiting manual scale result for the
                        // same work order that has the lowest Batch. For example, with waiting
                        // results for order W1 at batches 3 and 2, batch 2 is chosen.
                        var WorkOrderCompletionBarcodeModel = listMSWorkOrderCompletionBarcodeModels.Where(w => w.WorkOrderNo == workOrderCompletionBarcodeModel.WorkOrderNo)
                                                                                                    .OrderBy(o => o.Batch)
                                                                                                    .FirstOrDefault();
                        if (WorkOrderCompletionBarcodeModel != null)
                        {
                            workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<WeighingRecordModel>();
                            // Copies only outside records whose WeighingValue is above 0 and
                            // stamps them with the automatic batch's number and IsError 0. For
                            // example, records weighing 0 and 1.5 yield one copied record of 1.5.
                            foreach (var item in WorkOrderCompletionBarcodeModel.listOutsideWeighingRecordModels)
                            {
                                if (item.WeighingValue > 0)
                                {
                                    WeighingRecordModel WeighingRecordModel = new WeighingRecordModel();
                                    WeighingRecordModel.Batch = workOrderCompletionBarcodeModel.Batch;
                                    WeighingRecordModel.MaterialNo = item.MaterialNo;
                                    WeighingRecordModel.MaterialName = item.MaterialName;
                                    WeighingRecordModel.ChannelNo = item.ChannelNo;
                                    WeighingRecordModel.SetValue = item.SetValue;
                                    WeighingRecordModel.WeighingValue = item.WeighingValue;
                                    WeighingRecordModel.IsError = 0;
                                    WeighingRecordModel.ChannelNo_Sort = item.ChannelNo_Sort;
                                    workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Add(WeighingRecordModel);
                                }
                            }

                            // The barcode is printed while the model still holds both its
                            // in-bucket and outside records.
                            PrintBarcode(workOrderCompletionBarcodeModel);
                            arrLog.Clear();
                            arrLog.Add($"工单【{workOrderCompletionBarcodeModel.WorkOrderNo}】出桶，有手工料，微磅计量完成后，条码列印完成");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                            // Emptying the in-bucket list before the second AddWeighingRecord
                            // call, with the flag true, means that call sees only the outside
                            // records, so the in-bucket records written earlier are not added
                            // again.
                            workOrderCompletionBarcodeModel.listWeighingRecordModels.Clear();
                            workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                            b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel, true);
                            arrLog.Clear();
                            arrLog.Add($"工单【{workOrderCompletionBarcodeModel.WorkOrderNo}】出桶，有手工料，微磅计量完成后，插入桶外料称量记录");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                            // The work order state is written only when Batch equals CurrentBatch.
                            // It is set to Complete if scaleStart.isComplete, otherwise to
                            // Process. Earlier batches of the order leave the state untouched.
                            if (scaleStart.Batch == scaleStart.CurrentBatch)
                            {
                                UpdateWorkOrderState(scaleStart.WorkOrderNo, scaleStart.isComplete ? (int)SystemEnum.WorkOrderState.Complete : (int)SystemEnum.WorkOrderState.Process);
                            }
                            arrLog.Clear();
                            arrLog.Add($"工单【{workOrderCompletionBarcodeModel.WorkOrderNo}】出桶，有手工料，微磅计量完成后，更新工单状态");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                            // The matched result and its interface entry are removed so the same
                            // manual scale result cannot be paired with a later batch.
                            listMSWorkOrderCompletionBarcodeModels.Remove(WorkOrderCompletionBarcodeModel);
                            MS_WorkOrderNotify MS_WorkOrderNotify = listMSWorkOrderNotifys.Where(w => w.WorkOrderNo == workOrderCompletionBarcodeModel.WorkOrderNo).FirstOrDefault();
                            listMSWorkOrderNotifys.Remove(MS_WorkOrderNotify);
                            arrLog.Clear();
                            arrLog.Add($"工单【{workOrderCompletionBarcodeModel.WorkOrderNo}】出桶，有手工料，微磅计量完成后，移除前台界面列表");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                        }
                        else
                            AddMSScaleSchedulingModelsOut(workOrderCompletionBarcodeModel, scaleStart);
                    }
                    else
                        AddMSScaleSchedulingModelsOut(workOrderCompletionBarcodeModel, scaleStart);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }

        /// <summary>
        /// 添加成手工料进桶队列
        /// </summary>
        public void AddMSScaleSchedulingModelsIn()
        {
            try
            {
                // Only OnLineManualScaleType 3 queues the manual scale batch at bucket entry; type
                // 2 queues it at exit in AddMSScaleSchedulingModelsOut. An empty QueueWorkBatchs
                // makes ElementAt throw, and the exception is logged.
                if (this.systemSetting.OnLineManualScaleType == 3)
                {
                    WorkBatch scaleStart = new WorkBatch();
                    // Takes the last element of QueueWorkBatchs, the most recently enqueued batch,
                    // which is the one just entering the bucket.
                    scaleStart = QueueWorkBatchs.ElementAt(QueueWorkBatchs.Count() - 1);
                    if (scaleStart.listOutBucketFormulas != null && scaleStart.listOutBucketFormulas.Count > 0)
                    {
                        arrLog.Clear();
                        arrLog.Add($"工单【{scaleStart.WorkOrderNo}】进桶，开始添加手工磅计量队列");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                        // The batch is queued only when it has out-of-bucket formulas, and
                        // MSScaleMetering is called right after so the manual scale is notified if
                        // this batch is now at the head.
                        QueueMSWorkBatchs.Enqueue(scaleStart);
                        MSScaleMetering();
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);

            }
        }

        /// <summary>
        /// 对成手工磅完工队列赋值
        /// </summary>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        public void AddMSScaleSchedulingModelsOut(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel, WorkBatch scaleStart)
        {
            try
            {
                // The completion model and a matching notify entry are both stored. The entry's
                // FormulaNo is taken from the model's ProductNo, and the entry is what the
                // interface list shows while the order waits.
                listWorkOrderCompletionBarcodeModels.Add(workOrderCompletionBarcodeModel);
                listWorkOrderNotifys.Add(new MS_WorkOrderNotify
                {
                    WorkOrderNo = workOrderCompletionBarcodeModel.WorkOrderNo,
                    Batch = workOrderCompletionBarcodeModel.Batch,
                    FormulaNo = workOrderCompletionBarcodeModel.ProductNo
                });
                System.ComponentModel.RunWorkerCompletedEventHandler BackN = null;
                using (var bg = new System.ComponentModel.BackgroundWorker())
                {
                    bg.DoWork += (send, args) =>
                    {
                        // msWorkOrderBatchChangeHandlers runs on a background thread, so the code below does not
                        // wait for it.
                        msWorkOrderBatchChangeHandlers();
                    };
                    bg.RunWorkerCompleted += BackN;
                    bg.RunWorkerAsync();
                }
                arrLog.Clear();
                arrLog.Add($"工单【{workOrderCompletionBarcodeModel.WorkOrderNo}】出桶，有手工料，微磅计量完成后，当前工单无对应手工磅完工列表");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                // For type 2, the batch goes into the manual scale queue only when
                // scaleStart.isWeighing is set and it has out-of-bucket formulas; other types
                // queue nothing here.
                if (this.systemSetting.OnLineManualScaleType == 2 && scaleStart.isWeighing)
                {
                    if (scaleStart.listOutBucketFormulas != null && scaleStart.listOutBucketFormulas.Count > 0)
                    {
                        arrLog.Clear();
                        arrLog.Add($"工单【{scaleStart.WorkOrderNo}】出桶，开始添加手工磅计量队列");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                        QueueMSWorkBatchs.Enqueue(scaleStart);
                        MSScaleMetering();
                    }
                }
                arrLog.Clear();
                arrLog.Add($"工单【{workOrderCompletionBarcodeModel.WorkOrderNo}】出桶，有手工料，微磅计量完成后，手工磅计量队列添加数据");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }

        /// <summary>
        /// 通知手工磅计量
        /// </summary>
        private void MSScaleMetering()
        {
            try
            {
                //通知手工磅计量
                if (this.QueueMSWorkBatchs != null && this.QueueMSWorkBatchs.Count > 0)
                {
                    // Reads the head of QueueMSWorkBatchs without dequeuing it, so repeated calls
                    // see the same batch. Marking the head's formulas MeterComplete below is what
                    // keeps that batch from being announced twice.
                    WorkBatch scaleStart = this.QueueMSWorkBatchs.ElementAt(0);
                    if (scaleStart.listOutBucketFormulas != null && scaleStart.listOutBucketFormulas.Count > 0)
                    {
                        // Proceeds only when none of the head's out-of-bucket formulas is already
                        // MeterComplete. If even one is, the whole batch counts as already
                        // announced, and nothing is sent.
                        if (scaleStart.listOutBucketFormulas.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == AutoScale.Model.ManualPC.MaterialMeteringStateEnum.MeterComplete).Count() == 0)
                        {
                            // All formulas are marked MeterComplete before the model is built and
                            // sent, so a call that comes in while this one is still running finds
                            // the batch already marked.
                            scaleStart.listOutBucketFormulas.ForEach(w => w.MaterialMeteringState = AutoScale.Model.ManualPC.MaterialMeteringStateEnum.MeterComplete);
                            arrLog.Clear();
                            arrLog.Add($"通知手工磅开始计量");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                            AutoScale.Model.ManualPC.WorkOrderModel workOrderModel = new AutoScale.Model.ManualPC.WorkOrderModel();
                            workOrderModel.WorkOrderNo = scaleStart.WorkOrderNo;
                            workOrderModel.FormulaNo = scaleStart.FormulaNo;
                            workOrderModel.Batch = scaleStart.Batch;
                            workOrderModel.CurrentBatch = scaleStart.CurrentBatch;
                            workOrderModel.listFormulaDetails.Clear();
                            AutoScale.Model.ManualPC.FormulaDetail formulaDetail;
                            // Each out-of-bucket formula becomes one FormulaDetail. ConduitNo maps
                            // to BucketNO and the formula's own CurrentBatch maps to StartBatch,
                            // while work order, batch and current batch come from the queued
                            // batch.
                            foreach (var formula in scaleStart.listOutBucketFormulas)
                            {
                                formulaDetail = new AutoScale.Model.ManualPC.FormulaDetail();
                                formulaDetail.WorkOrderNo = scaleStart.WorkOrderNo;
                                formulaDetail.FormulaNo = scaleStart.ProductNo;
                                formulaDetail.Batch = scaleStart.Batch;
                                formulaDetail.CurrentBatch = scaleStart.CurrentBatch;
                                formulaDetail.MaterialNO = formula.MaterialNo;
                                formulaDetail.MaterialName = formula.MaterialName;
                                formulaDetail.BucketNO = formula.ConduitNo;
                                formulaDetail.SetValue = formula.SetValue;
                                formulaDetail.OverproofUp = formula.OverproofUp;
                                formulaDetail.OverproofDown = formula.OverproofDown;
                                formulaDetail.StartBatch = formula.CurrentBatch;
                                formulaDetail.Tolerance = formula.Tolerance;
                                workOrderModel.listFormulaDetails.Add(formulaDetail);
                            }
                            // msGetWorkOrderDetailHandlers receives the full work order model synchronously before
                            // msStartWeighingHandlers is started on a background thread.
                            if (msGetWorkOrderDetailHandlers != null) msGetWorkOrderDetailHandlers(workOrderModel);
                            // Starting to weigh runs on a worker thread, so MSScaleMetering
                            // returns without waiting for msStartWeighingHandlers, and the log
                            // line in the worker is written after that handler returns.
                            System.ComponentModel.RunWorkerCompletedEventHandler backN1 = null;
                            using (var bg = new System.ComponentModel.BackgroundWorker())
                            {
                                bg.DoWork += (send, args) =>
                                {
                                    if (msStartWeighingHandlers != null) msStartWeighingHandlers();
                                    arrLog.Clear();
                                    arrLog.Add($"通知手工磅计量执行开始");
                                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ManualScale, this.MSStationName);
                                };
                                bg.RunWorkerCompleted += backN1;
                                bg.RunWorkerAsync();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }
        #endregion
    }
}
