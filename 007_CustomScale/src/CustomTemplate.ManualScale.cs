/*
 * Handles manual-scale events for the custom template control. When a manual-scale batch finishes,
 * it takes the oldest queued work batch. If a micro-scale completion record for that work order is
 * waiting, the manual weights are merged into it, the barcode is printed, the weighing record is
 * saved and the work order state is updated. If none is waiting, a manual-scale completion record
 * and notify entry are stored instead. Other members pass PLC and scale signals to subscribers
 * through event accessors backed by private handler fields, switch the active output bucket's
 * indicator by reflection, block a production start while a work order is unfinished, and print
 * the first pending barcode. The methods share the log buffer arrLog, the batch queue and several
 * completion lists, and each batch-complete call dequeues exactly one batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections;
using AutoScale.BLL.Forms;
using CustomScale.Business.PropertyUI;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using Common;
using System.Reflection;
using CustomScale.Business.CustomModel;
using AutoScale.Model.ManualPC;
using AutoScale.Model;
using WorkOrderModel = AutoScale.Model.ManualPC.WorkOrderModel;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;
using System.Windows.Threading;
using CustomScale.Business.Common.SystemManage;

namespace CustomScale
{
    public partial class CustomTemplate : Control
    {
        /*****************手工磅称量完成通知****************/
        public void MSScaleBatchComplete(WorkOrderModel wom)
        {
            // Any exception, including one from the dequeue, is logged here. The steps that follow
            // it are then skipped, including metering the next batch and the final UI refresh.
            try
            {
                // arrLog is cleared before each write so that each log call writes only the lines
                // added since the last clear.
                arrLog.Clear();
                arrLog.Add("******手工磅批次计量结束后，执行开始******");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
                //存储当前批次记录和对应的公式清单
                var msScaleStart = QueueMSWorkBatchs.Dequeue();
                // A batch without a work order number is only logged. The queue has already
                // advanced, because the dequeue happened before this check.
                if (!string.IsNullOrWhiteSpace(msScaleStart.WorkOrderNo))
                {
                    //如果有对应的微磅完工记录，为手工磅工单重量执行列印
                    if (listWorkOrderCompletionBarcodeModels != null && listWorkOrderCompletionBarcodeModels.Count > 0)
                    {
                        // When several completion records share the work order, the one with the
                        // lowest Batch is taken, so they are consumed in batch order.
                        var workOrderCompletionBarcodeModel = listWorkOrderCompletionBarcodeModels.Where(o => o.WorkOrderNo == msScaleStart.WorkOrderNo).OrderBy(o => o.Batch).FirstOrDefault();
                        if (workOrderCompletionBarcodeModel != null)
                        {
                            // The outside list is replaced rather than appended to, so the record
                            // carries only the materials from this manual-scale batch.
                            workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<WeighingRecordModel>();
                            var workOrderCompletionItem = new WeighingRecordModel();
                            // Only formula details with a positive weighing value become records;
                            // zero or negative weights are skipped.
                            foreach (var fd in wom.listFormulaDetails)
                            {
                                if (fd.WeighingValue > 0)
                                {
                                    workOrderCompletionItem = new WeighingRecordModel();
                                    workOrderCompletionItem.Batch = workOrderCompletionBarcodeModel.Batch;
                                    workOrderCompletionItem.MaterialNo = fd.MaterialNO;
                                    workOrderCompletionItem.MaterialName = fd.MaterialName;
                                    // Manual-scale entries get an empty channel here, whereas
                                    // AddMSWorkOrderCompletionBarcodeModels copies ConduitNo into
                                    // ChannelNo.
                                    workOrderCompletionItem.ChannelNo = "";
                                    workOrderCompletionItem.SetValue = fd.SetValue;
                                    workOrderCompletionItem.WeighingValue = fd.WeighingValue;
                                    workOrderCompletionItem.IsError = 0;
                                    workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Add(workOrderCompletionItem);
                                }
                            }
                            double weightSum = 0;
                            weightSum = Convert.ToDouble(workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue) * 1000)
                                    + Convert.ToDouble(workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Count > 0 ? workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Sum(st => st.WeighingValue) * 1000 : 0);
                            // PrintBarcode receives the record while both the micro-scale list and
                            // the new outside list are still filled.
                            PrintBarcode(workOrderCompletionBarcodeModel);
                            // The micro-scale list is emptied and replaced before
                            // AddWeighingRecord. The saved record therefore carries only the
                            // manual-scale entries in its outside list.
                            workOrderCompletionBarcodeModel.listWeighingRecordModels?.Clear();
                            workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                            b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel, true);
                            arrLog.Clear();
                            arrLog.Add(string.Format("工单【{0}】,批次【{1}】手工磅计量完成，插入称量记录", workOrderCompletionBarcodeModel.WorkOrderNo, workOrderCompletionBarcodeModel.Batch));
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
                            // The state is written only when FinishBatch has not passed
                            // CurrentBatch. For example, finished 3 with current 3 updates the
                            // state, and finished 4 with current 3 skips the update.
                            if (msScaleStart.FinishBatch <= msScaleStart.CurrentBatch)
                            {
                                // The state is Complete when the batch is flagged complete or the
                                // finished count has reached the batch count; otherwise it is Process.
                                // For example, finished 5 of Batch 5 gives Complete, and finished 4 of
                                // Batch 5 gives Process.
                                UpdateWorkOrderState(msScaleStart.WorkOrderNo, (msScaleStart.isComplete ? (int)SystemEnum.WorkOrderState.Complete : (msScaleStart.FinishBatch >= msScaleStart.Batch ? (int)SystemEnum.WorkOrderState.Complete : (int)SystemEnum.WorkOrderState.Process)));
                            }
                            arrLog.Clear();
                            arrLog.Add(string.Format("工单【{0}】,批次【{1}】手工磅计量完成，更新工单状态", workOrderCompletionBarcodeModel.WorkOrderNo, workOrderCompletionBarcodeModel.Batch));
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
                            //保证存储的微量称量完工数据条码已经打印，并为以后的称量记录插入提供上下文。
                            listWorkOrderCompletionBarcodeModels.Remove(workOrderCompletionBarcodeModel);
                            var wrnNotify = listWorkOrderNotifys.Where(n => n.WorkOrderNo == msScaleStart.WorkOrderNo).FirstOrDefault();
                            listWorkOrderNotifys.Remove(wrnNotify);

                            //事件触发
                            msWorkOrderBatchChangeHandlers();
                            arrLog.Clear();
                            arrLog.Add("手工磅批次计量结束后,当前工单对应的微量完工列表不为空，执行条码列印和称量记录插入");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
                        }
                        else
                        {
                            // A micro-scale list exists but holds no record for this work order,
                            // so the manual batch is stored through the same path as an empty
                            // list.
                            AddMSWorkOrderCompletionBarcodeModels(wom, msScaleStart);
                        }
                    }
                    else
                    {
                        AddMSWorkOrderCompletionBarcodeModels(wom, msScaleStart);
                    }
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("手工磅批次计量结束后,计量项工单号=null");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
                }
                // Once this batch is handled, metering of the next queued batch starts
                // immediately, if any batch remains.
                if (QueueMSWorkBatchs != null && QueueMSWorkBatchs.Count > 0)
                {
                    MSScaleMetering();
                }
                    //通知界面刷新
                    msWorkOrderBatchChangeHandlers();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }
        /// <summary>
        /// 手工磅工单称量重量到齐后，执行条码打印
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool PrintCompleteBarcode(object obj)
        {
            // The method returns true even when obj is null, which is only logged. It returns
            // false only when an exception is thrown.
            try
            {

                if (obj != null)
                {
                    // obj must be a WorkOrderModel. Any other type throws on the cast, which is
                    // caught, logged and turned into false.
                    var wom = (WorkOrderModel)obj;
                    var workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                    workOrderCompletionBarcodeModel.WorkOrderNo = wom.WorkOrderNo;
                    // The record is built for the work order's CurrentBatch. Its single weighing
                    // entry holds only WeighingValue; every other field of that entry keeps its
                    // default.
                    workOrderCompletionBarcodeModel.Batch = wom.CurrentBatch;
                    workOrderCompletionBarcodeModel.ProductNo = wom.ProductNo;
                    workOrderCompletionBarcodeModel.Barcode = wom.Barcode;
                    workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                    workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<WeighingRecordModel>();
                    var workOrderCompletionItem = new WeighingRecordModel();
                    workOrderCompletionItem.WeighingValue = wom.WeighingValue;
                    workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(workOrderCompletionItem);
                    PrintBarcode(workOrderCompletionBarcodeModel);
                    arrLog = new ArrayList();
                    arrLog.Clear();
                    arrLog.Add("列印正确条码完成");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
                    // The database update comes after the print. If PrintBarcode throws, the
                    // stored weight and barcode are not updated and false is returned.
                    b_WeighingRecord.UpdateCompletionBarcode(wom.WorkOrderNo, wom.CurrentBatch, wom.WeighingValue, wom.Barcode);
                    arrLog.Clear();
                    arrLog.Add("更新完工批次重量和打印状态完成");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("WorkOrderModel 为空");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
                }
                return true;
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                return false;
            }
        }
        /// <summary>
        /// 整理最近一次称量批次记录，当前完成记录信息
        /// </summary>
        /// <param name="msScaleStart">当前工单信息</param>
        private void AddMSWorkOrderCompletionBarcodeModels(WorkOrderModel wom, WorkBatch msScaleStart)
        {
            // Failures are only logged. If one occurs, no completion record or notify entry is
            // added for this batch.
            try
            {
                #region 赋值实际称毛重
                //被替代的料实际称毛值为0，但原物料信息仍然要入记录表。
                //该部分信息先更新到称量批次对象中
                if (msScaleStart.listOutBucketFormulas != null)
                foreach (var fm in wom.listFormulaDetails)
                {
                    // Every out-bucket formula whose MaterialNo matches a formula detail takes
                    // that detail's WeighingValue. If several details share a material number, the
                    // last one wins, and unmatched formulas keep their ActualValue. The null check
                    // just above guards the whole outer loop.
                    foreach (var fo in msScaleStart.listOutBucketFormulas)
                    {
                        if (fm.MaterialNO == fo.MaterialNo)
                        {
                            fo.ActualValue = fm.WeighingValue;
                        }
                    }
                }
                #endregion
                //生成本次工单完工数据记录放入本类的工单完工数据列表
                WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                // Both lists start empty, so the record has non-null lists even when there are no
                // out-bucket formulas.
                workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<WeighingRecordModel>();

                workOrderCompletionBarcodeModel.ProductNo = msScaleStart.ProductNo;
                workOrderCompletionBarcodeModel.WorkOrderNo = msScaleStart.WorkOrderNo;
                workOrderCompletionBarcodeModel.Batch = msScaleStart.CurrentBatch;
                // Unlike the pairing path in MSScaleBatchComplete, every out-bucket formula is
                // kept here, even one whose ActualValue is zero.
                if (msScaleStart.listOutBucketFormulas != null)
                {
                    var workOrderCompletionItem = new WeighingRecordModel();
                    foreach (var fd in msScaleStart.listOutBucketFormulas)
                    {
                        workOrderCompletionItem = new WeighingRecordModel();
                        workOrderCompletionItem.Batch = msScaleStart.CurrentBatch;
                        workOrderCompletionItem.MaterialNo = fd.MaterialNo;
                        workOrderCompletionItem.MaterialName = fd.MaterialName;
                        workOrderCompletionItem.ChannelNo = fd.ConduitNo;
                        workOrderCompletionItem.SetValue = fd.SetValue;
                        workOrderCompletionItem.WeighingValue = fd.ActualValue;
                        workOrderCompletionItem.IsError = 0;
                        workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Add(workOrderCompletionItem);
                    }
                }
                // The record and its notify entry are added together, and both are keyed by work
                // order number and CurrentBatch.
                listMSWorkOrderCompletionBarcodeModels.Add(workOrderCompletionBarcodeModel);
                listMSWorkOrderNotifys.Add(new MS_WorkOrderNotify() { WorkOrderNo = msScaleStart.WorkOrderNo, Batch = msScaleStart.CurrentBatch });
                arrLog.Clear();
                arrLog.Add("手工磅批次计量结束后,微磅完工列表无数据");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        /*****************手工磅复位通知****************/
        public event MSResetEventArgs MSResetEvent
        {
            // Subscribers are combined into the msResetHandlers delegate field, which MSReset
            // invokes.
            add { msResetHandlers += value; }
            remove { msResetHandlers -= value; }
        }
        private void MSReset()
        {
            try
            {
                // With no subscribers nothing is called. An exception thrown by any handler is
                // logged rather than passed on.
                if (msResetHandlers != null)
                    msResetHandlers(null);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        /*****************微磅工单条码打印****************/
        public event WorkOrderBarcodePrintArgs WorkOrderBarcodePrintEvent
        {
            // Subscribers are kept in workOrderBarcodePrintHandlers and added or removed through
            // this accessor only.
            add { workOrderBarcodePrintHandlers += value; }
            remove { workOrderBarcodePrintHandlers -= value; }
        }

        /*****************开始生产检查****************/
        /// <summary>
        /// 检查工单列表中是否有工单未完成，有则停止生产开始。
        /// 没有则继续生产开始确认。
        /// </summary>
        /// <returns></returns>
        private bool WorkOrderStartCheck()
        {
            // The result defaults to true, so the start goes ahead when no row comes back, when
            // the work order number is blank, or after an exception has been shown.
            bool IsNoWorkOrderNotComplete = true;
            try
            {
                string msg = string.Empty;
                string sWorkOrderNo = string.Empty;
                // Only the first returned row is examined; any further rows are ignored.
                var dtPBarcodeWO = b_WeighingRecord.GetPrintBarcodeWO("");
                if (dtPBarcodeWO != null && dtPBarcodeWO.Rows.Count > 0)
                {
                    sWorkOrderNo = dtPBarcodeWO.Rows[0]["WorkOrderNo"].ToString();
                    int iTBatch = Convert.ToInt32(dtPBarcodeWO.Rows[0]["TargetBatchNum"].ToString());
                    int iFBatch = Convert.ToInt32(dtPBarcodeWO.Rows[0]["FinishBatchNum"].ToString());
                    // The work order counts as ended once finished batches reach the target. For
                    // example, 10 of 10 is ended, and 7 of 10 is not.
                    bool isWorkOrderEnd = (iFBatch < iTBatch ? false : true);
                    if (!string.IsNullOrWhiteSpace(sWorkOrderNo))
                    {
                        // Invoke runs the delegate synchronously on the UI thread, so
                        // WorkOrderBarcodePrint finishes before false is returned.
                        Application.Current.Dispatcher.Invoke(
                        new Action(
                        delegate
                        {
                            var workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                            workOrderCompletionBarcodeModel.WorkOrderNo = sWorkOrderNo;
                            // An ended work order is passed as Batch 0. Otherwise the next batch
                            // is passed, so 7 finished batches give Batch 8.
                            if (isWorkOrderEnd)
                                //状态在界面直接更新
                                workOrderCompletionBarcodeModel.Batch = 0;
                            else
                                //状态在界面直接更新
                                workOrderCompletionBarcodeModel.Batch = iFBatch + 1;
                            WorkOrderBarcodePrint(workOrderCompletionBarcodeModel);
                        }
                        )
                        );
                        //停止开始
                        IsNoWorkOrderNotComplete = false;
                    }

                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                // The message box is shown from the calling thread after the error is logged.
                MessageBox.Show(ex.Message);
            }
            return IsNoWorkOrderNotComplete;
        }
        /*****************实时称量值记录（插入实际值记录表）****************/

        /// <summary>
        /// 输出桶称量时插入实时称量值称量记录
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        public void AddMSRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                //异步调用记录称量记录
                BackgroundWorker b = new BackgroundWorker();
                // DoWork runs on a background thread, so the caller is not blocked by the insert.
                // Its own try logs any failure, so the worker still completes normally.
                b.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        //将需要更新的工单参数更新到存储过程实体类
                        var result = b_WeighingRecord.AddRealTimeWeighingRecord(weighingRecordModel);
                    }
                    catch (Exception ex)
                    {
                        Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Exception);
                    }
                };
                // The completed handler runs whether or not the insert succeeded. It refreshes the
                // material stock with false and then disposes the worker.
                b.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    ON_CM_GetMaterialStock(false);
                    b.Dispose();
                };
                b.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }
        /*****************手工磅运行状态通知****************/
        /// <summary>
        /// 手工磅计量完成通知事件
        /// </summary>
        public event MScaleBucketRunCompleteEventArgs MScaleBucketRunCompleteEvent
        {
            add { mScaleBucketRunCompleteHandlers += value; }
            remove { mScaleBucketRunCompleteHandlers -= value; }
        }
        /// <summary>
        /// 手工磅指示灯切换
        /// </summary>
        /// <param name="BucketNo">当前输出桶号</param>
        public virtual void MScaleBucketRun(Object BucketNo)
        {
            //手工磅要求如下：
            //进行逻辑控制，使配置文件中的桶能够在界面显示切换，
            //PLC给上相应的输出桶号，那么对应的输出桶则切换，
            //同时非对应的输出桶禁止切换
            //先通讯状态执行判断
            if (mScaleBucketRuningHandlers != null)
            {
                // The handler's result gates the switch. With several subscribers, only the value
                // returned by the last one counts.
                if (mScaleBucketRuningHandlers(null))
                {
                    try
                    {
                        // Every public property of MBucketRealValueNotify is read and treated as
                        // an MBucketRealTimeValueNotify.
                        Type type = MBucketRealValueNotify.GetType();
                        PropertyInfo[] mBucketNotifyProperty = type.GetProperties();
                        if (mBucketNotifyProperty != null && mBucketNotifyProperty.Count() > 0)
                        {
                            // All measuring flags are cleared first, so only the matched bucket
                            // ends up with its flag set.
                            foreach (PropertyInfo item in mBucketNotifyProperty)
                            {
                                if (item != null)
                                {
                                    var outBucket = item.GetValue(MBucketRealValueNotify, null);
                                    var outBuc = outBucket as MBucketRealTimeValueNotify;
                                    outBuc.MeasuringFlag = false;
                                }
                            }
                            // The bucket number is zero-padded to two digits. For example, 3
                            // matches "BucketRealTimeValueNotify_MT_03". If no property matches,
                            // every bucket stays off.
                            var m = mBucketNotifyProperty.Where(x => x.Name == "BucketRealTimeValueNotify_MT_" + string.Format("{0:00}", BucketNo)).FirstOrDefault();
                            if (m != null)
                            {
                                // The matched property's value is read again and its flag set,
                                // which makes that bucket the only one shown as measuring.
                                var outBucket = m.GetValue(MBucketRealValueNotify, null);
                                var outBuc = outBucket as MBucketRealTimeValueNotify;
                                outBuc.MeasuringFlag = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A reflection or flag failure is logged. Any flags already cleared stay
                        // cleared.
                        Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                    }
                }
            }

        }


        /// <summary>
        /// 手工磅计量完成通知事件
        /// </summary>
        public event MScaleRuningArgs EMScaleRunComplete
        {
            // Subscribers are combined into emScaleRunCompleteHandlers, which
            // subMScale_EScaleRunComplete raises with a null argument.
            add { emScaleRunCompleteHandlers += value; }
            remove { emScaleRunCompleteHandlers -= value; }
        }

        public void subMScale_EScaleRunComplete(Object obj)
        {
            try
            {
                // The incoming obj is not forwarded; handlers always receive null.
                if (emScaleRunCompleteHandlers != null)
                    emScaleRunCompleteHandlers(null);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }
        /// <summary>
        /// 收到取料桶交握运行完成信号执行程序(PLC设定程序)
        /// </summary>
        public void Scale_MScaleBucketRunCompleteEvent(Object obj)
        {
            // A failure while clearing the flag or raising completion is only logged.
            try
            {
                //完成取料后，指示完成指示灯
                MachineParametersNotify.MScaleBucketRuning = false;
                // The running flag is cleared before completion is raised, so subscribers already
                // see the bucket as not running.
                MScaleBucketRunComplete();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        /*****************手工磅运行完成通知****************/
        /// <summary>
        /// 取料桶完成交握运行信号为基础状态转换，一般用于，手工-&gt;自动,自动--&gt;手工
        /// </summary>
        public void MScaleBucketRunComplete()
        {
            try
            {
                // A new log list is created here instead of clearing the shared one.
                arrLog = new ArrayList();
                arrLog.Add("取料桶交握运行完成事件");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, MSStationName);
                // Completion subscribers are raised without arguments, and only when at least one
                // is attached.
                if (mScaleBucketRunCompleteHandlers != null)
                    mScaleBucketRunCompleteHandlers();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 手工磅取料桶后复位动作
        /// </summary>
        public virtual void MScaleResetStart()
        {
        }

        /// <summary>
        /// 手工磅中实际取料桶的桶号信号通知事件
        /// </summary>
        public event RealBucketNoEventArgs EMScaleRealBucketNo
        {
            // Subscribers are kept in emScaleRealBucketNoHandlers and receive the bucket number as
            // an int.
            add { emScaleRealBucketNoHandlers += value; }
            remove { emScaleRealBucketNoHandlers -= value; }
        }

        public void subMScale_ERealBucketNo(int bucketno)
        {
            try
            {
                // The bucket number is passed on unchanged, and handler exceptions are logged.
                if (emScaleRealBucketNoHandlers != null)
                    emScaleRealBucketNoHandlers(bucketno);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }
        //***********************条码处理****************************
        #region 触发条码打印

        /// <summary>
        /// 模拟触发打印
        /// </summary>
        private void MachineParametersNotify_BarcodePrintEvent()
        {
            // Every step logs to the pbLogName log rather than to the station log.
            try
            {
                arrLog.Clear();
                arrLog.Add($"收到标签打印输入信号");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, pbLogName);
                // The first pending model is taken without being removed from
                // listPrintBarcodeModels.
                var PrintBarcodeModel = listPrintBarcodeModels.FirstOrDefault();
                if (PrintBarcodeModel != null)
                {
                    arrLog.Clear();
                    arrLog.Add($"准备打印条码-" + PrintBarcodeModel.Barcode);
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, pbLogName);
                    // The model is printed first and only then flagged as printed. If printing
                    // throws, the flag is not updated.
                    PrintBarcode(PrintBarcodeModel);
                    List<WorkOrderCompletionBarcodeModel> TmpBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();
                    TmpBarcodeModels.Add(PrintBarcodeModel);
                    // UpdateBarcodePrintFlag takes a list, so the single model is wrapped in a
                    // one-item list and marked with true.
                    UpdateBarcodePrintFlag(TmpBarcodeModels, true);
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("没有待打印条码");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.System, pbLogName);

                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }
        #endregion
    }
}
