/*
 * Queues buckets that carry manual-scale ingredients and weighs them one at a time on the manual
 * scale. When a bucket finishes, its weights are merged into the matching micro-scale completion
 * record, the barcode is printed and the record is inserted. Buckets enter
 * qMSScaleSchedulingModels through AddMSScaleSchedulingModelsIn or AddMSScaleSchedulingModelsOut,
 * depending on whether SysteSetting.OnLineManualScaleType says to meter at batch start or at batch
 * completion. MSScaleMetering only looks at the head of that queue; MSScaleBatchComplete removes
 * the head, finishes it and calls MSScaleMetering again while buckets remain. Display state lives
 * in static RealTimeValueMS members, and every log call reuses the shared arrLog list, clearing it
 * first.
 */
using AutoScale.Business.Common.SystemClass;
using AutoScale.Business.PropertyUI;
using AutoScale.Model;
using AutoScale.Model.ManualPC;
using MSWorkOrderNotify = CustomScale.Business.PropertyUI.MS_WorkOrderNotify;
using Common;
using DeviceService.Device;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AutoScale.Business.StationUI.OnLineManual
{
    /// <summary>
    /// MicroScaleMS.xaml 的交互逻辑
    /// </summary>
    public partial class MicroScaleMS_Old : UserControl
    {
        #region 事件

        /// <summary>
        /// 添加微量进桶桶对象（回顾会议修改：取消进桶批次内微量完工计量，将微量计量多线程改为微料计量多线程，完工后同微料计量）
        /// </summary>
        public void AddMSScaleSchedulingModelsIn()
        {
            try
            {
                // The bucket that has just entered is taken as the last element of
                // qScaleSchedulingModels. If that queue is empty, ElementAt(-1) throws and the
                // catch below only logs it, so nothing is queued.
                ScaleSchedulingNotify msScaleStart = qScaleSchedulingModels.ElementAt(qScaleSchedulingModels.Count - 1);
                arrLog.Clear();
                arrLog.Add(string.Format("工单【{0}】进桶，开始添加手工磅计量队列", msScaleStart.WorkOrderNo));
                Log.GetIns().WriteReadmeLog(arrLog);
                // In any other OnLineManualScaleType mode this method only writes the first log
                // line. Those buckets are queued on the way out by AddMSScaleSchedulingModelsOut
                // instead.
                if (Convert.ToInt32(SysteSetting.OnLineManualScaleType) == (int)OnLineManualScaleType.BatchStartMetering)
                {

                    arrLog.Clear();
                    arrLog.Add(string.Format("手工磅在进桶后即可计量，工单【{0}】进桶", msScaleStart.WorkOrderNo));
                    Log.GetIns().WriteReadmeLog(arrLog);
                    // A bucket with no manual ingredients never enters the manual-scale queue, so
                    // MSScaleBatchComplete will never see it.
                    if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0)
                    {
                        arrLog.Clear();
                        arrLog.Add(string.Format("手工磅在进桶后即可计量，工单【{0}】进桶，当前桶包含手工料，添加手工磅计量队列", msScaleStart.WorkOrderNo));
                        Log.GetIns().WriteReadmeLog(arrLog);
                        qMSScaleSchedulingModels.Enqueue(msScaleStart);
                        // Metering is attempted right after enqueueing. If another bucket is
                        // already being weighed, MSScaleMetering only logs and the new bucket
                        // waits behind it until MSScaleBatchComplete restarts metering.
                        MSScaleMetering();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 添加微量出桶桶对象
        /// </summary>
        /// <param name="scaleStart"></param>
        public void AddMSScaleSchedulingModelsOut(ScaleSchedulingNotify scaleStart)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add(string.Format("工单【{0}】出桶，开始添加手工磅计量队列", scaleStart.WorkOrderNo));
                Log.GetIns().WriteReadmeLog(arrLog);
                // This path applies only in batch-complete mode, and in addition only to buckets
                // flagged isWeighing. Every other bucket leaving the line is logged and dropped
                // here.
                if (Convert.ToInt32(SysteSetting.OnLineManualScaleType) == (int)OnLineManualScaleType.BatchCompleteMetering)
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("手工磅在出桶后可计量，工单【{0}】出桶，当前桶是否为计量桶:{1}", scaleStart.WorkOrderNo, scaleStart.isWeighing.ToString()));
                    Log.GetIns().WriteReadmeLog(arrLog);
                    if (scaleStart.isWeighing)
                    {
                        if (scaleStart.listOutsideFormulaModels != null && scaleStart.listOutsideFormulaModels.Count > 0)
                        {
                            arrLog.Clear();
                            arrLog.Add(string.Format("手工磅在出桶后可计量，工单【{0}】出桶，当前桶包含手工料，添加手工磅计量队列", scaleStart.WorkOrderNo));
                            Log.GetIns().WriteReadmeLog(arrLog);
                            qMSScaleSchedulingModels.Enqueue(scaleStart);
                            // Same hand-off as the entry path: the bucket is appended at the tail,
                            // and MSScaleMetering decides whether the head can start now.
                            MSScaleMetering();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 手工磅计量执行
        /// </summary>
        private void MSScaleMetering()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("******手工磅计量执行******");
                Log.GetIns().WriteReadmeLog(arrLog);
                // An empty or null queue falls to the final else, which only logs that nothing can
                // be weighed.
                if (qMSScaleSchedulingModels != null && qMSScaleSchedulingModels.Count > 0)
                {
                    // The head is read, not removed. It stays in the queue while it is being
                    // weighed, and MSScaleBatchComplete is the method that dequeues it.
                    ScaleSchedulingNotify msScaleStart = qMSScaleSchedulingModels.ElementAt(0);
                    // Weighing may start only when no ingredient of this bucket is being weighed (Metering)
                    // and the manual scale is not already weighing. Otherwise the else branch just
                    // logs the reason and the bucket stays at the head.
                    if ((msScaleStart.listOutsideFormulaModels != null
                        && msScaleStart.listOutsideFormulaModels.Count > 0
                        && msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == MaterialMeteringStateEnum.Metering).FirstOrDefault() == null)
                        && !manualScaleMS.isWeighting)
                    {
                        arrLog.Clear();
                        arrLog.Add("******手工磅计量执行开始******");
                        Log.GetIns().WriteReadmeLog(arrLog);

                        #region 手工磅上位机计量中

                        // The ingredient to weigh is the first one still to download in MaterialNo
                        // order. If none is left, formulaModel is null, the assignments below
                        // throw, and the catch only logs it.
                        FormulaModel formulaModel = msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == MaterialMeteringStateEnum.DownLoad).FirstOrDefault();
                        // When isStartWeighting is already set, the display fields are not
                        // rewritten and no new PC-ready notice is sent, so repeated calls during
                        // one weighing do nothing.
                        if (!manualScaleMS.isStartWeighting)
                        {
                            RealTimeValueMS.msWorkOrderMeteringNotify.WorkOrderNo = msScaleStart.WorkOrderNo;
                            RealTimeValueMS.msWorkOrderMeteringNotify.Batch = msScaleStart.CurrentBatch.ToString();
                            RealTimeValueMS.msWorkOrderMeteringNotify.MaterialNo = formulaModel.MaterialNo;
                            // The set value is shown multiplied by 1000 and rounded to one
                            // decimal; for example, a SetValue of 0.0125 is displayed as "12.5".
                            RealTimeValueMS.msWorkOrderMeteringNotify.MaterialWeight = (Math.Round((formulaModel.SetValue) * 1000, 1)).ToString();

                            // The tolerance text is built as "upper / lower", each scaled by 1000
                            // and rounded to one decimal in the same way as the set weight.
                            RealTimeValueMS.msWorkOrderMeteringNotify.Overproof = (Math.Round((formulaModel.OverproofUp) * 1000, 1))
                                                                                + " / " + (Math.Round((formulaModel.OverproofDown) * 1000, 1));
                            // PCReadyON runs in DoWork, off the calling thread. Completion is
                            // handled by bkPCReadyON_RunWorkerCompleted, and the log lines in
                            // DoWork write to the same shared arrLog list.
                            using (BackgroundWorker bkPCReadyON = new BackgroundWorker())
                            {
                                bkPCReadyON.DoWork += ((sender, args) =>
                                {
                                    manualScaleMS.PCReadyON();
                                    arrLog.Clear();
                                    arrLog.Add("******通知手工磅计量执行开始******");
                                    Log.GetIns().WriteReadmeLog(arrLog);
                                });
                                bkPCReadyON.RunWorkerCompleted += bkPCReadyON_RunWorkerCompleted;
                                bkPCReadyON.RunWorkerAsync();
                            }
                        }

                        #endregion
                    }
                    else
                    {
                        // The else branch only logs why weighing could not start and leaves the
                        // queue unchanged; another call to MSScaleMetering is needed to try again.
                        if (msScaleStart.listOutsideFormulaModels == null || msScaleStart.listOutsideFormulaModels.Count == 0)
                        {
                            arrLog.Clear();
                            arrLog.Add("******手工磅不可计量，msScaleStart.listOutsideFormulaModels == null******");
                            Log.GetIns().WriteReadmeLog(arrLog);
                        }
                        else if (msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == MaterialMeteringStateEnum.Metering).FirstOrDefault() != null
                            )
                        {
                            arrLog.Clear();
                            arrLog.Add("******手工磅不可计量，msScaleStart.listOutsideFormulaModels == null******");
                            Log.GetIns().WriteReadmeLog(arrLog);
                        }
                        else if (manualScaleMS.isWeighting)
                        {
                            arrLog.Clear();
                            arrLog.Add("******手工磅不可计量，manualScaleMS.isWeighting=true ******");
                            Log.GetIns().WriteReadmeLog(arrLog);
                        }
                    }
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("******手工磅不可计量，手工磅计量执行结束******");
                    Log.GetIns().WriteReadmeLog(arrLog);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 微量单个桶微料完成
        /// </summary>
        public void MSScaleBatchComplete()
        {
            try
            {
                WorkOrderCompletionBarcodeModel notifyModel = null;
                arrLog.Clear();
                arrLog.Add("******手工磅批次计量结束后，执行开始******");
                Log.GetIns().WriteReadmeLog(arrLog);
                // Removes the bucket that MSScaleMetering was working on. If the queue is empty,
                // Dequeue throws, the catch logs it, and the restart of metering further down is
                // skipped.
                ScaleSchedulingNotify msScaleStart = qMSScaleSchedulingModels.Dequeue();

                // A bucket with a blank work order number skips all completion work, but it still
                // counts as dequeued and metering moves on to the next bucket.
                if (!string.IsNullOrWhiteSpace(msScaleStart.WorkOrderNo))
                {
                    //取用队列第一个相同工单号列表
                    if (MicroScaleMS_Old.listWorkOrderCompletionBarcodeModels != null && MicroScaleMS_Old.listWorkOrderCompletionBarcodeModels.Count > 0)
                    {
                        // When several micro-scale completion records share this work order, the
                        // one with the lowest Batch is used; for example, records for batches 3
                        // and 4 give batch 3.
                        notifyModel = MicroScaleMS_Old.listWorkOrderCompletionBarcodeModels.Where(w => w.WorkOrderNo == msScaleStart.WorkOrderNo)
                                                                                            .OrderBy(o => o.Batch).FirstOrDefault();
                        if (notifyModel != null)
                        {
                            //工单完成信息-手工磅配方称量记录
                            notifyModel.listOutsideWeighingRecordModels = new List<AutoScale.Model.WeighingRecordModel>();
                            AutoScale.Model.WeighingRecordModel weighingRecordModel = new AutoScale.Model.WeighingRecordModel();
                            foreach (FormulaModel item in msScaleStart.listOutsideFormulaModels)
                            {
                                // Ingredients with a weighed value of zero or less leave no
                                // weighing record.
                                if (item.WeighingValue > 0)
                                {
                                    weighingRecordModel = new AutoScale.Model.WeighingRecordModel();
                                    weighingRecordModel.Batch = notifyModel.Batch;
                                    weighingRecordModel.MaterialNo = item.MaterialNo;
                                    weighingRecordModel.MaterialName = item.MaterialName;
                                    weighingRecordModel.ChannelNo = item.ChannelNo;
                                    weighingRecordModel.SetValue = item.SetValue;
                                    // The stored weight is divided by 1000; for example, a weighed
                                    // value of 12.5 is recorded as 0.0125.
                                    weighingRecordModel.WeighingValue = item.WeighingValue / 1000;
                                    weighingRecordModel.IsError = 0;
                                    weighingRecordModel.ChannelNo_Sort = item.ChannelNo_Sort;
                                    notifyModel.listOutsideWeighingRecordModels.Add(weighingRecordModel);
                                }
                            }

                            #region 打印条码

                            // The printed total adds both record lists and multiplies each sum by
                            // 1000. For example, micro records 0.5 and 0.3 plus a manual record
                            // 0.0125 give 800 + 12.5 = 812.5. It must be computed here, because
                            // the micro list is cleared just after printing.
                            double allWeighingValue = (double)(notifyModel.listWeighingRecordModels == null ? 0 : notifyModel.listWeighingRecordModels.Sum(w => w.WeighingValue) * 1000) //统计微料累积完工重量
                                                    + (double)(notifyModel.listOutsideWeighingRecordModels.Count > 0 ? notifyModel.listOutsideWeighingRecordModels.Sum(st => st.WeighingValue) * 1000 : 0);  //统计手工料累积完工重量

                            if (barcodePrinter != null)
                            {
                                // The normal barcode is printed in both branches. A bucket whose
                                // AlarmType is not the normal barrel state also gets an error
                                // barcode.
                                if (notifyModel.AlarmType == (int)BarrelStateEnum.BarrelStateNormal)
                                {
                                    barcodePrinter.PrintBarcode(notifyModel.WorkOrderNo, notifyModel.Batch.ToString(), notifyModel.ProductNo, allWeighingValue, notifyModel.Barcode, notifyModel);
                                }
                                else
                                {
                                    barcodePrinter.PrintBarcode(notifyModel.WorkOrderNo, notifyModel.Batch.ToString(), notifyModel.ProductNo, allWeighingValue, notifyModel.Barcode, notifyModel);
                                    barcodePrinter.PrintErrorBarcode(notifyModel);
                                }
                            }

                            #endregion

                            //清空当前桶【微料】称量记录
                            if (notifyModel.listWeighingRecordModels != null)
                            {
                                notifyModel.listWeighingRecordModels.Clear();
                            }
                            // From here on, listWeighingRecordModels is a new empty list, so
                            // AddWeighingRecord receives the manual-scale records built above
                            // together with an empty micro list.
                            notifyModel.listWeighingRecordModels = new List<AutoScale.Model.WeighingRecordModel>();
                            //插入配方称量记录(微磅+手工磅 配料记录)
                            AddWeighingRecord(notifyModel, true);
                            arrLog.Clear();
                            arrLog.Add(string.Format("工单【{0}】,批次【{1}】手工磅计量完成，插入称量记录", notifyModel.WorkOrderNo, notifyModel.Batch));
                            Log.GetIns().WriteReadmeLog(arrLog);
                            //当前桶是手工磅批次计量最后一个桶
                            if (msScaleStart.Batch == msScaleStart.CurrentBatch)
                            {
                                //更新工单状态
                                bool isSuccess = b_WorkOrder.UpdateWorkOrderState(msScaleStart.WorkOrderNo, msScaleStart.isComplete ? (int)WorkOrderStateEnum.Complete : (int)WorkOrderStateEnum.InProduction);
                                if (msScaleStart.isComplete)
                                {
                                    //点击完成，释放冻结库存
                                    b_WorkOrder.BucketStockWorkOrder(msScaleStart.WorkOrderNo, 1);
                                }
                            }
                            arrLog.Clear();
                            arrLog.Add(string.Format("工单【{0}】,批次【{1}】手工磅计量完成，更新工单状态", notifyModel.WorkOrderNo, notifyModel.Batch));
                            Log.GetIns().WriteReadmeLog(arrLog);
                            UpdateQueue();
                            //清除完工列表内当前批次工单
                            MicroScaleMS_Old.listWorkOrderCompletionBarcodeModels.Remove(notifyModel);
                            //清除当前工单微量完工列表工单
                            MSWorkOrderNotify msWorkOrderNotify = RealTimeValueMS.listWorkOrderNotifys.Where(w => w.WorkOrderNo == msScaleStart.WorkOrderNo)
                                                                                                     .FirstOrDefault();
                            RealTimeValueMS.listWorkOrderNotifys.Remove(msWorkOrderNotify);
                            arrLog.Clear();
                            arrLog.Add("手工磅批次计量结束后,当前工单对应的微量完工列表不为空，执行条码列印和称量记录插入");
                            Log.GetIns().WriteReadmeLog(arrLog);
                        }
                        else
                        {
                            // When no micro-scale completion record exists yet, nothing is printed
                            // or inserted. The manual result is instead stored in
                            // listMSWorkOrderCompletionBarcodeModels, and a notify entry with the
                            // current batch is added to listMSWorkOrderNotifys.
                            AddMSWorkOrderCompletionBarcodeModels(msScaleStart);
                            RealTimeValueMS.listMSWorkOrderNotifys.Add(new MSWorkOrderNotify() { WorkOrderNo = msScaleStart.WorkOrderNo, Batch = msScaleStart.CurrentBatch });
                            arrLog.Clear();
                            arrLog.Add("手工磅批次计量结束后,当前工单无对应微磅完工列表");
                            Log.GetIns().WriteReadmeLog(arrLog);
                        }
                    }
                    else
                    {
                        // This is the same fallback as above, used when the micro-scale completion
                        // list is null or empty.
                        AddMSWorkOrderCompletionBarcodeModels(msScaleStart);
                        RealTimeValueMS.listMSWorkOrderNotifys.Add(new MSWorkOrderNotify() { WorkOrderNo = msScaleStart.WorkOrderNo, Batch = msScaleStart.CurrentBatch });
                        arrLog.Clear();
                        arrLog.Add("手工磅批次计量结束后,微磅完工列表无数据");
                        Log.GetIns().WriteReadmeLog(arrLog);
                    }
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("手工磅批次计量结束后,计量项工单号=null");
                    Log.GetIns().WriteReadmeLog(arrLog);
                }
                arrLog.Clear();
                arrLog.Add("******手工磅批次计量结束后，执行结束******");
                Log.GetIns().WriteReadmeLog(arrLog);
                // Metering restarts for the next bucket as soon as this one is finished, which
                // keeps the queue draining one bucket at a time.
                if (qMSScaleSchedulingModels != null && qMSScaleSchedulingModels.Count > 0)
                {
                    MSScaleMetering();
                }
                else
                {
                    // With nothing left to weigh, the current-weighing display fields are blanked
                    // and the whole listWorkOrderNotifys list is cleared, not only the entries of
                    // the finished work order.
                    RealTimeValueMS.msWorkOrderMeteringNotify.WorkOrderNo = "";
                    RealTimeValueMS.msWorkOrderMeteringNotify.Batch = "";
                    RealTimeValueMS.msWorkOrderMeteringNotify.MaterialNo = "";
                    RealTimeValueMS.msWorkOrderMeteringNotify.MaterialWeight = "";
                    RealTimeValueMS.msWorkOrderMeteringNotify.Overproof = "";
                    RealTimeValueMS.listWorkOrderNotifys.Clear();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 添加微料工单完成条码信息
        /// </summary>
        /// <param name="msScaleStart"></param>
        private void AddMSWorkOrderCompletionBarcodeModels(ScaleSchedulingNotify msScaleStart)
        {
            try
            {
                // Both record lists are created up front, so later Count and Sum calls on this
                // model do not meet a null list.
                WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<AutoScale.Model.WeighingRecordModel>();
                workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<AutoScale.Model.WeighingRecordModel>();
                workOrderCompletionBarcodeModel.ProductNo = msScaleStart.ProductNo;
                workOrderCompletionBarcodeModel.WorkOrderNo = msScaleStart.WorkOrderNo;
                workOrderCompletionBarcodeModel.Batch = msScaleStart.CurrentBatch;
                //手工磅配方称量记录
                if (msScaleStart.listOutsideFormulaModels != null)
                {
                    AutoScale.Model.WeighingRecordModel weighingRecordModel = new AutoScale.Model.WeighingRecordModel();
                    foreach (FormulaModel item in msScaleStart.listOutsideFormulaModels)
                    {
                        // Unlike the completion path above, every ingredient is copied here,
                        // including those with zero weight. WeighingValue is copied without
                        // dividing by 1000.
                        weighingRecordModel = new AutoScale.Model.WeighingRecordModel();
                        weighingRecordModel.Batch = msScaleStart.CurrentBatch;
                        weighingRecordModel.MaterialNo = item.MaterialNo;
                        weighingRecordModel.MaterialName = item.MaterialName;
                        weighingRecordModel.ChannelNo = item.ChannelNo;
                        weighingRecordModel.SetValue = item.SetValue;
                        weighingRecordModel.WeighingValue = item.WeighingValue;
                        weighingRecordModel.IsError = 0;
                        weighingRecordModel.ChannelNo_Sort = item.ChannelNo_Sort;
                        workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Add(weighingRecordModel);
                    }
                }
                //添加工单条码完工信息【完工后一下为工单 插入称量记录 打印条码】
                listMSWorkOrderCompletionBarcodeModels.Add(workOrderCompletionBarcodeModel);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion             

        #region 实时称量重量

        private void GetWeighingValue(int ChannelNo_Sort, int indexScale, string strChannelNo, decimal WeighingValue)
        {
            try
            {
                // An indexScale at or beyond the queue length is ignored without logging.
                if (qScaleSchedulingModels.Count > indexScale)
                {
                    if (qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels == null)
                    {
                        qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels = new List<FormulaModel>();
                    }
                    // Channels are matched by ChannelNo only, and ChannelNo_Sort is used only when
                    // a new entry is created.
                    FormulaModel formulaModel = qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels.Where(w => w.ChannelNo == strChannelNo).FirstOrDefault();
                    if (formulaModel != null)
                    {
                        // Every formula entry with this ChannelNo gets the new weight, so
                        // duplicate channel entries stay equal.
                        qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels.ForEach(w => { if (w.ChannelNo == strChannelNo) { w.WeighingValue = WeighingValue; } });
                    }
                    else
                    {
                        // An unknown channel is added as a bare entry holding only channel number,
                        // sort key and weight; for example, channel "5" with weight 3.2 becomes a
                        // new FormulaModel with those three fields set.
                        qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels.Add(new FormulaModel() { ChannelNo = strChannelNo, ChannelNo_Sort = ChannelNo_Sort, WeighingValue = WeighingValue });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void GetRealTimeWeighing()
        {
            try
            {
                // Takes the first group named "RealTimeWeighing" and its first device titled
                // "ScaleValue". A missing group makes FirstOrDefault return null, and the property
                // access then throws into the catch below.
                Device RealTimeWeighing = deviceService.listGroups.Where(g => g.Name == "RealTimeWeighing").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "ScaleValue").FirstOrDefault();
                // The task runs its body once. For OPC devices it does nothing, and for
                // serial-port or Ethernet devices it sleeps one second and ends.
                Task taskRTW = new Task(() =>
                {
                    if (RealTimeWeighing != null)
                    {
                        if (RealTimeWeighing.CommunicationService == CommunicationService.OPC)
                        {
                        }
                        else if (RealTimeWeighing.CommunicationService == CommunicationService.SERIALPORT)
                        {
                            System.Threading.Thread.Sleep(1000 * 1);
                        }
                        else if (RealTimeWeighing.CommunicationService == CommunicationService.ETHERNET)
                        {
                            System.Threading.Thread.Sleep(1000 * 1);
                        }
                    }
                });
                taskRTW.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        void FpRealTimeWeighing_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Each key is handled on its own, but an exception on one key ends the loop, so
                // keys after it in the dictionary are not applied.
                foreach (string key in pointValue.Keys)
                {
                    switch (key)
                    {
                        // The ten keys listed here map in order to NO_1 through NO_10; keys not
                        // listed fall to the default case and are ignored.
                        case "D2400":
                            // The value from Convert16To10 is turned into text, parsed as a
                            // decimal and divided by 10; for example, a returned 1234 sets NO_1 to
                            // 123.4.
                            RealTimeValueMS.RealTimeWeighing.NO_1 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        case "D2402":
                            RealTimeValueMS.RealTimeWeighing.NO_2 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        case "D2404":
                            RealTimeValueMS.RealTimeWeighing.NO_3 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        case "D2406":
                            RealTimeValueMS.RealTimeWeighing.NO_4 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        case "D2408":
                            RealTimeValueMS.RealTimeWeighing.NO_5 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        case "D2410":
                            RealTimeValueMS.RealTimeWeighing.NO_6 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        case "D2412":
                            RealTimeValueMS.RealTimeWeighing.NO_7 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        case "D2414":
                            RealTimeValueMS.RealTimeWeighing.NO_8 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        case "D2416":
                            RealTimeValueMS.RealTimeWeighing.NO_9 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        case "D2418":
                            RealTimeValueMS.RealTimeWeighing.NO_10 = decimal.Parse((Function.GetIns().Convert16To10(pointValue[key])).ToString()) / 10;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
}
