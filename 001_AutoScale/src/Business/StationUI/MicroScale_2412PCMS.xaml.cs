/*
 * Runs the online manual-scale stage of a station. A bucket whose scheduling model carries outside
 * (manually weighed) materials is put in qMSScaleSchedulingModels. This happens either when the
 * bucket enters (AddMSScaleSchedulingModelsIn) or when it leaves (AddMSScaleSchedulingModelsOut),
 * depending on the configured OnLineManualScaleType. MSScaleMetering gives the queue head to the
 * scale through the loadManualScaleWorkOrder and startManualScaleMetering delegates but leaves it
 * queued. MSScaleBatchComplete later dequeues it, merges the returned weights into a
 * completion-barcode record, prints, stores weighing records, updates the work order and starts
 * the next head. The queues, completion lists and the arrLog buffer are class fields shared by
 * these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Business.PropertyUI;
using AutoScale.Model;
using AutoScale.Business.Common;
using AutoScale.Model.ManualPC;
using AutoScale.BLL.Forms;
using ManualScaleMS;
using SystemClass = AutoScale.Business.Common.SystemClass;
using WorkOrderModel = AutoScale.Model.ManualPC.WorkOrderModel;
using MSWorkOrderNotify = CustomScale.Business.PropertyUI.MS_WorkOrderNotify;

namespace AutoScale.Business.StationUI
{
    /// <summary>
    /// MicroScale_2412PCMS.xaml 的交互逻辑
    /// </summary>
    public partial class MicroScale_2412PCMS
    {
        #region 联机手工磅相关定义

        /// <summary>
        /// 添加手工磅调度任务
        /// </summary>
        public void AddMSScaleSchedulingModelsIn()
        {
            try
            {
                // Takes the last element of qScaleSchedulingModels, the bucket added most
                // recently. An empty collection makes ElementAt throw with index -1, and the catch
                // only logs it.
                ScaleSchedulingNotify msScaleStart = qScaleSchedulingModels.ElementAt(qScaleSchedulingModels.Count - 1);
                arrLog.Clear();
                arrLog.Add(string.Format("工单【{0}】进桶，开始添加手工磅计量队列", msScaleStart.WorkOrderNo));
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                // Only BatchStartMetering mode queues on entry. In BatchCompleteMetering mode this
                // method just writes the first log line, and AddMSScaleSchedulingModelsOut does
                // the queueing instead.
                if (Convert.ToInt32(SystemClass.SysteSetting.OnLineManualScaleType) == (int)OnLineManualScaleType.BatchStartMetering) //手工磅在进桶后可计量
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("手工磅在进桶后即可计量，工单【{0}】进桶", msScaleStart.WorkOrderNo));
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                    // A bucket whose outside-material list is null or empty has nothing for the
                    // manual scale and is not queued.
                    if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0)
                    {
                        arrLog.Clear();
                        arrLog.Add(string.Format("手工磅在进桶后即可计量，工单【{0}】进桶，当前桶包含手工料，添加手工磅计量队列", msScaleStart.WorkOrderNo));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                        // Enqueue comes before the start attempt because MSScaleMetering only
                        // looks at the queue head. If another bucket is still being weighed, this
                        // one waits in the queue until MSScaleBatchComplete dequeues the head and
                        // calls MSScaleMetering again.
                        qMSScaleSchedulingModels.Enqueue(msScaleStart);   //调度指令入计量列队
                        MSScaleMetering();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the empty-collection ElementAt, ends in the error log.
                // The caller gets no result or exception back.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 添加手工磅调度任务
        /// </summary>
        public void AddMSScaleSchedulingModelsOut(ScaleSchedulingNotify scaleStart)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add(string.Format("工单【{0}】出桶，开始添加手工磅计量队列", scaleStart.WorkOrderNo));
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                // Here the bucket comes in as an argument rather than from qScaleSchedulingModels.
                // It is queued only in BatchCompleteMetering mode, only when isWeighing is true
                // and only when it has outside materials. In every other case only the log lines
                // are written.
                if (Convert.ToInt32(SystemClass.SysteSetting.OnLineManualScaleType) == (int)OnLineManualScaleType.BatchCompleteMetering) //手工磅在出桶后可计量
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("手工磅在出桶后可计量，工单【{0}】出桶，当前桶是否为计量桶:{1}", scaleStart.WorkOrderNo, scaleStart.isWeighing));
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                    if (scaleStart.isWeighing == true)
                    {
                        if (scaleStart.listOutsideFormulaModels != null && scaleStart.listOutsideFormulaModels.Count > 0)
                        {
                            arrLog.Clear();
                            arrLog.Add(string.Format("手工磅在出桶后可计量，工单【{0}】出桶，当前桶包含手工料，添加手工磅计量队列", scaleStart.WorkOrderNo));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                            // Same enqueue-then-try-start order as the entry path, so a bucket
                            // arriving while another is on the scale just waits behind it.
                            qMSScaleSchedulingModels.Enqueue(scaleStart);   //调度指令入计量列队
                            MSScaleMetering();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 手工磅开始进行称量操作
        /// </summary>
        private void MSScaleMetering()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("******手工磅计量执行******");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                // A null or empty queue means there is nothing to start, so only the "cannot
                // meter" log line is written.
                if (qMSScaleSchedulingModels != null && qMSScaleSchedulingModels.Count > 0)
                {
                    // Peeks at the head without removing it. The entry stays queued while the
                    // scale works and is removed only by the Dequeue in MSScaleBatchComplete,
                    // which keeps buckets in arrival order.
                    ScaleSchedulingNotify msScaleStart = qMSScaleSchedulingModels.ElementAt(0);
                    // Starts only if all three hold: the head has outside materials, none of them
                    // is already Metering, and the scale's current work order is not in
                    // SystemMetering. A repeat call while the head is being weighed fails the
                    // second test and falls to the else branch, so the same head is not loaded
                    // again.
                    if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0
                        && msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == MaterialMeteringStateEnum.Metering).Count() == 0 && PCManualScale.CurrentWorkOrder.CurrentState.SystemMetering == false) //还未启动计量
                    {
                        // Marking every outside material Metering is what blocks a restart of this
                        // head. Nothing in this file resets the marks; the entry simply leaves the
                        // queue when MSScaleBatchComplete dequeues it.
                        msScaleStart.listOutsideFormulaModels.ForEach(w => w.MaterialMeteringState = MaterialMeteringStateEnum.Metering);//开始计量
                        arrLog.Clear();
                        arrLog.Add("******手工磅计量执行开始******");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                        #region 传入手工磅计量的数据
                        // Builds a fresh WorkOrderModel for the scale, with header fields taken
                        // from the queued scheduling model.
                        WorkOrderModel workOrderModel = new WorkOrderModel();
                        workOrderModel.WorkOrderNo = msScaleStart.WorkOrderNo;
                        workOrderModel.FormulaNo = msScaleStart.FormulaNo;
                        workOrderModel.FormulaName = msScaleStart.FormulaName;
                        workOrderModel.Batch = msScaleStart.Batch;
                        workOrderModel.CurrentBatch = msScaleStart.CurrentBatch;
                        workOrderModel.listFormulaDetails.Clear();
                        FormulaDetail formulaDetail = null;
                        // One FormulaDetail per outside material, in list order, so three outside
                        // materials give three details. Each detail carries its material's target
                        // (SetValue), upper and lower limits, tolerance and starting batch, and
                        // repeats the work-order, batch and formula-name fields.
                        foreach (FormulaModel formulaModel in msScaleStart.listOutsideFormulaModels)
                        {
                            formulaDetail = new FormulaDetail();
                            formulaDetail.WorkOrderNo = msScaleStart.WorkOrderNo;
                            formulaDetail.FormulaNo = msScaleStart.ProductNo;
                            formulaDetail.FormulaName = msScaleStart.FormulaName;
                            formulaDetail.Batch = msScaleStart.Batch;
                            formulaDetail.CurrentBatch = msScaleStart.CurrentBatch;
                            formulaDetail.MaterialNO = formulaModel.MaterialNo;
                            formulaDetail.MaterialName = formulaModel.MaterialName;
                            formulaDetail.SetValue = formulaModel.SetValue;
                            formulaDetail.OverproofUp = formulaModel.OverproofUp;
                            formulaDetail.OverproofDown = formulaModel.OverproofDown;
                            formulaDetail.StartBatch = formulaModel.CurrentBatch;//配方物料开始执行批次
                            formulaDetail.Tolerance = formulaModel.Overproof;
                            workOrderModel.listFormulaDetails.Add(formulaDetail);
                        }
                        #endregion
                        #region 发送实际完工数据，显示在手工磅界面上
                        // When loadManualScaleWorkOrder is null the scale gets no data, but the materials stay marked
                        // Metering and the batch cannot be started again.
                        if (loadManualScaleWorkOrder != null)
                        {
                            loadManualScaleWorkOrder(workOrderModel);
                        }
                        #endregion
                        #region 延时执行完工
                        // startManualScaleMetering runs on a worker thread, so this method returns without waiting for
                        // the scale to begin.
                        using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                        {
                            // The handler reads startManualScaleMetering only when it runs on the
                            // worker thread. If the delegate is null at that moment the call is
                            // skipped, but the "notified" log line is still written.
                            worker.DoWork += (send, args) =>
                            {
                                if (startManualScaleMetering != null)
                                {
                                    startManualScaleMetering();
                                }
                                arrLog.Clear();
                                arrLog.Add("******通知手工磅计量执行开始******");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                            };
                            worker.RunWorkerAsync();
                        }
                        #endregion
                    }
                    else
                    {
                        // Logs which start condition failed, checked in the same order as the
                        // start test: no outside materials, then a material already Metering, then
                        // SystemMetering true.
                        if (msScaleStart.listOutsideFormulaModels == null || msScaleStart.listOutsideFormulaModels.Count == 0)
                        {
                            arrLog.Clear();
                            arrLog.Add("******手工磅不可计量，msScaleStart.listOutsideFormulaModels == null******");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                        }
                        else if (msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == MaterialMeteringStateEnum.Metering).FirstOrDefault() != null)
                        {
                            arrLog.Clear();
                            arrLog.Add("******手工磅不可计量，msScaleStart.listOutsideFormulaModels == null******");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                        }
                        else if (PCManualScale.CurrentWorkOrder.CurrentState.SystemMetering == true)
                        {
                            arrLog.Clear();
                            arrLog.Add("******手工磅不可计量，PCManualScale.CurrentWorkOrder.CurrentState.SystemMetering=true ******");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                        }
                    }
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("******手工磅不可计量，手工磅计量执行结束******");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 手工磅完成称量操作
        /// </summary>
        public void MSScaleBatchComplete(WorkOrderModel wom)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("******手工磅批次计量结束后，执行开始******");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                // Removes the head that MSScaleMetering started, and wom is taken as the scale's
                // result for it; the two work-order numbers are not compared. On an empty queue
                // Dequeue throws InvalidOperationException, and the catch skips the rest,
                // including starting the next entry and UpdateQueue.
                ScaleSchedulingNotify msScaleStart = qMSScaleSchedulingModels.Dequeue();   //获取工单上料完成的调度指令
                // A blank work-order number skips all record handling but still reaches the
                // start-next or reset step and UpdateQueue at the end.
                if (!string.IsNullOrWhiteSpace(msScaleStart.WorkOrderNo))
                {
                    if (listWorkOrderCompletionBarcodeModels != null && listWorkOrderCompletionBarcodeModels.Count > 0)
                    {
                        WorkOrderCompletionBarcodeModel currentWorkOrderCompletionBarcodeModel = null;         //当前最小批次的完工条码对象记录
                        // Picks this work order's completion record with the smallest Batch. For
                        // example, with records for batches 2 and 3 of the same order, batch 2 is
                        // used. The dequeued entry's CurrentBatch is not compared.
                        currentWorkOrderCompletionBarcodeModel = listWorkOrderCompletionBarcodeModels.Where<WorkOrderCompletionBarcodeModel>(m => m.WorkOrderNo == msScaleStart.WorkOrderNo).OrderBy(o => o.Batch).FirstOrDefault();
                        if (currentWorkOrderCompletionBarcodeModel != null)
                        {
                            // Replaces any earlier outside records with a list built from the
                            // scale's result. Only details with WeighingValue above 0 become
                            // records, so a material weighed as 0 leaves none. Batch comes from
                            // the completion record and ChannelNo is left empty.
                            currentWorkOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<WeighingRecordModel>();
                            #region 外部称量记录赋值
                            WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                            foreach (FormulaDetail m in wom._listFormulaDetails)
                            {
                                FormulaDetail formulaDetail = m;
                                if (formulaDetail.WeighingValue > 0)
                                {
                                    weighingRecordModel = new WeighingRecordModel();
                                    weighingRecordModel.Batch = currentWorkOrderCompletionBarcodeModel.Batch;
                                    weighingRecordModel.MaterialNo = formulaDetail.MaterialNO;
                                    weighingRecordModel.MaterialName = formulaDetail.MaterialName;
                                    weighingRecordModel.ChannelNo = "";
                                    weighingRecordModel.SetValue = formulaDetail.SetValue;
                                    weighingRecordModel.WeighingValue = formulaDetail.WeighingValue;
                                    weighingRecordModel.IsError = 0;
                                    currentWorkOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Add(weighingRecordModel);
                                }
                            }
                            #endregion
                            #region 条码打印
                            double printWeighingWeight = 0; //条码里的投料重量
                            // The barcode weight is the sum of both record lists, each multiplied
                            // by 1000, and a null station list counts as 0. For example, station
                            // records 0.5 and 0.25 plus one manual record of 1.2 give 750 + 1200 =
                            // 1950.
                            printWeighingWeight = Convert.ToDouble(currentWorkOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : currentWorkOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue) * 1000)
                                    + Convert.ToDouble(currentWorkOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Count > 0 ? currentWorkOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Sum(st => st.WeighingValue) * 1000 : 0);
                            // Without a printer object no barcode of either kind is printed, but
                            // the weighing records and work-order state below are still written.
                            if (barcodePrinter != null)
                            {
                                // Both branches print the normal barcode. A record whose AlarmType
                                // is not the normal barrel state additionally gets
                                // PrintErrorBarcode.
                                if (currentWorkOrderCompletionBarcodeModel.AlarmType == (int)global::Common.BarrelStateEnum.BarrelStateNormal)
                                {
                                    barcodePrinter.PrintBarcode(currentWorkOrderCompletionBarcodeModel.WorkOrderNo, currentWorkOrderCompletionBarcodeModel.Batch.ToString(),
                                        currentWorkOrderCompletionBarcodeModel.ProductNo, printWeighingWeight,
                                        currentWorkOrderCompletionBarcodeModel.Barcode, currentWorkOrderCompletionBarcodeModel);
                                }
                                else
                                {
                                    barcodePrinter.PrintBarcode(currentWorkOrderCompletionBarcodeModel.WorkOrderNo, currentWorkOrderCompletionBarcodeModel.Batch.ToString(),
                                        currentWorkOrderCompletionBarcodeModel.ProductNo, printWeighingWeight,
                                         currentWorkOrderCompletionBarcodeModel.Barcode, currentWorkOrderCompletionBarcodeModel);
                                    barcodePrinter.PrintErrorBarcode(currentWorkOrderCompletionBarcodeModel);
                                }
                            }
                            #endregion
                            #region 称量记录插入
                            // The station records have already been counted in the printed weight.
                            // After this step the station list is a new empty list, so
                            // AddWeighingRecord receives only the outside records built above.
                            if (currentWorkOrderCompletionBarcodeModel.listWeighingRecordModels != null)
                            {
                                currentWorkOrderCompletionBarcodeModel.listWeighingRecordModels.Clear();  //联机手工磅，原料在配方文件中没有投料配置，外部称量重量在listOutsideWeighingRecordModels里
                            }
                            currentWorkOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                            AddWeighingRecord(currentWorkOrderCompletionBarcodeModel, true);
                            arrLog.Clear();
                            arrLog.Add(string.Format("工单【{0}】,批次【{1}】手工磅计量完成，插入称量记录", currentWorkOrderCompletionBarcodeModel.WorkOrderNo, currentWorkOrderCompletionBarcodeModel.Batch));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                            #endregion
                            #region 工单状态数据库更新
                            // State is written only when the dequeued entry is the order's last
                            // batch (Batch equals CurrentBatch), so batch 2 of 5 writes nothing
                            // here. The value passed is 3 when isComplete is true and 1 otherwise,
                            // and only a complete order also goes through BucketStockWorkOrder.
                            if (msScaleStart.Batch == msScaleStart.CurrentBatch)
                            {
                                bool result = b_WorkOrder.UpdateWorkOrderState(msScaleStart.WorkOrderNo,
                                    msScaleStart.isComplete == true ? 3 : 1);
                                if (msScaleStart.isComplete == true)
                                {
                                    b_WorkOrder.BucketStockWorkOrder(msScaleStart.WorkOrderNo, 1);
                                }

                            }
                            arrLog.Clear();
                            arrLog.Add(string.Format("工单【{0}】,批次【{1}】手工磅计量完成，更新工单状态", currentWorkOrderCompletionBarcodeModel.WorkOrderNo, currentWorkOrderCompletionBarcodeModel.Batch));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                            #endregion
                            #region 排队称量计划更新
                            // Refreshes the queue, then drops the used completion record so the
                            // order's next batch becomes the smallest-Batch match next time. It
                            // also removes the order's entry from listWorkOrderNotifys.
                            UpdateQueue();
                            listWorkOrderCompletionBarcodeModels.Remove(currentWorkOrderCompletionBarcodeModel);
                            MSWorkOrderNotify msWorkOrderNotify = SystemClass.RealTimeValue_2412MS.listWorkOrderNotifys.Where(w => w.WorkOrderNo == msScaleStart.WorkOrderNo).FirstOrDefault();
                            SystemClass.RealTimeValue_2412MS.listWorkOrderNotifys.Remove(msWorkOrderNotify);
                            arrLog.Clear();
                            arrLog.Add("手工磅批次计量结束后,当前工单对应的微量完工列表不为空，执行条码列印和称量记录插入");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                            #endregion
                        }
                        else//当前生成完工条码中没有对应该工单的完工条码                        
                        {
                            #region 称量记录赋值
                            // With no completion record to attach to, the scale's weights are
                            // copied onto the queued outside formula models by matching material
                            // number. Details that match no model are dropped, and models without
                            // a matching detail keep their previous WeighingValue.
                            foreach (FormulaDetail m in wom._listFormulaDetails)
                            {
                                FormulaDetail formulaDetail = m;
                                foreach (FormulaModel n in msScaleStart.listOutsideFormulaModels)
                                {
                                    FormulaModel formulaModel = n;
                                    if (formulaDetail.MaterialNO == formulaModel.MaterialNo)
                                    {
                                        formulaModel.WeighingValue = formulaDetail.WeighingValue;
                                    }
                                }
                            }
                            #endregion
                            #region 称量记录插入
                            // The weights are then stored as a new record in
                            // listMSWorkOrderCompletionBarcodeModels, and a notify entry with the
                            // entry's CurrentBatch is added. On this path no barcode is printed
                            // and no work-order state is written.
                            AddMSWorkOrderCompletionBarcodeModels(msScaleStart);
                            SystemClass.RealTimeValue_2412MS.listMSWorkOrderNotifys.Add(new MSWorkOrderNotify()
                            {
                                WorkOrderNo = msScaleStart.WorkOrderNo,
                                Batch = msScaleStart.CurrentBatch,
                            });
                            arrLog.Clear();
                            arrLog.Add("手工磅批次计量结束后,当前工单无对应微磅完工列表");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                            #endregion
                        }
                    }
                    else
                    {
                        #region 称量记录赋值
                        // Same handling as the no-match branch above, taken when
                        // listWorkOrderCompletionBarcodeModels is null or empty.
                        foreach (FormulaDetail m in wom._listFormulaDetails)
                        {
                            FormulaDetail formulaDetail = m;
                            foreach (FormulaModel n in msScaleStart.listOutsideFormulaModels)
                            {
                                FormulaModel formulaModel = n;
                                if (formulaDetail.MaterialNO == formulaModel.MaterialNo)
                                {
                                    formulaModel.WeighingValue = formulaDetail.WeighingValue;
                                }
                            }
                        }
                        #endregion
                        #region 称量记录插入
                        AddMSWorkOrderCompletionBarcodeModels(msScaleStart);
                        SystemClass.RealTimeValue_2412MS.listMSWorkOrderNotifys.Add(new MSWorkOrderNotify()
                        {
                            WorkOrderNo = msScaleStart.WorkOrderNo,
                            Batch = msScaleStart.CurrentBatch,
                        });
                        arrLog.Clear();
                        arrLog.Add("手工磅批次计量结束后,微磅完工列表无数据");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                        #endregion
                    }
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("手工磅批次计量结束后,计量项工单号=null");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                }
                arrLog.Clear();
                arrLog.Add("******手工磅批次计量结束后，执行结束******");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ManualScale);
                // Starts the next queued bucket if there is one. With an empty queue, the metering
                // notify fields are blanked and listWorkOrderNotifys is cleared instead.
                if (qMSScaleSchedulingModels != null && qMSScaleSchedulingModels.Count > 0)
                {
                    MSScaleMetering();
                }
                else
                {
                    SystemClass.RealTimeValue_2412MS.msWorkOrderMeteringNotify.WorkOrderNo = "";
                    SystemClass.RealTimeValue_2412MS.msWorkOrderMeteringNotify.Batch = "";
                    SystemClass.RealTimeValue_2412MS.msWorkOrderMeteringNotify.MaterialNo = "";
                    SystemClass.RealTimeValue_2412MS.msWorkOrderMeteringNotify.MaterialWeight = "";
                    SystemClass.RealTimeValue_2412MS.msWorkOrderMeteringNotify.Overproof = "";
                    SystemClass.RealTimeValue_2412MS.listWorkOrderNotifys.Clear();
                }
                #region 排队称量计划更新
                UpdateQueue();
                #endregion
            }
            catch (Exception ex)
            {
                // Because Dequeue runs first, an exception later in the record handling leaves the
                // entry already removed. The next queued bucket is then not started by this call.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 添加手工磅微量完工列表
        /// </summary>
        /// <param name="msScaleStart"></param>
        private void AddMSWorkOrderCompletionBarcodeModels(ScaleSchedulingNotify msScaleStart)
        {
            try
            {
                // Builds a completion record from the queued entry alone. Batch is the entry's
                // CurrentBatch, both record lists start empty, and Barcode and AlarmType are not
                // set here.
                WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<WeighingRecordModel>();
                workOrderCompletionBarcodeModel.ProductNo = msScaleStart.ProductNo;
                workOrderCompletionBarcodeModel.WorkOrderNo = msScaleStart.WorkOrderNo;
                workOrderCompletionBarcodeModel.Batch = msScaleStart.CurrentBatch;
                #region 工单外部称量记录赋值
                // Adds one outside record per outside material, including any whose WeighingValue
                // is 0, unlike the above-0 filter in MSScaleBatchComplete. ChannelNo and
                // ChannelNo_Sort come from the formula model, and a null list leaves the record
                // with no outside weights.
                if (msScaleStart.listOutsideFormulaModels != null)
                {
                    WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                    foreach (FormulaModel formulaModel in msScaleStart.listOutsideFormulaModels)
                    {
                        weighingRecordModel = new WeighingRecordModel();
                        weighingRecordModel.Batch = msScaleStart.CurrentBatch;
                        weighingRecordModel.MaterialNo = formulaModel.MaterialNo;
                        weighingRecordModel.MaterialName = formulaModel.MaterialName;
                        weighingRecordModel.ChannelNo = formulaModel.ChannelNo;
                        weighingRecordModel.SetValue = formulaModel.SetValue;
                        weighingRecordModel.WeighingValue = formulaModel.WeighingValue;
                        weighingRecordModel.IsError = 0;
                        weighingRecordModel.ChannelNo_Sort = formulaModel.ChannelNo_Sort;
                        workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Add(weighingRecordModel);
                    }
                }
                #endregion
                // The record goes into listMSWorkOrderCompletionBarcodeModels, not the
                // listWorkOrderCompletionBarcodeModels that MSScaleBatchComplete searches.
                listMSWorkOrderCompletionBarcodeModels.Add(workOrderCompletionBarcodeModel);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 得到称量值
        /// </summary>
        /// <param name="strChannelNo"></param>
        /// <param name="WeighingValue"></param>
        private void GetWeighingValue(int ChannelNo_Sort, int indexScale, string strChannelNo, decimal WeighingValue)
        {
            try
            {
                // indexScale selects a bucket by its position in qScaleSchedulingModels, where 0
                // is the first element. An index at or past Count is silently ignored; a negative
                // one makes ElementAt throw, which is only logged.
                if (qScaleSchedulingModels.Count > indexScale)
                {
                    // A missing list is created so the first reading for this bucket has somewhere
                    // to go.
                    if (qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels == null)
                    {
                        qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels = new List<FormulaModel>();
                    }
                    // Readings are matched by the ChannelNo string. If the channel is present,
                    // WeighingValue is overwritten on every entry with that channel and
                    // ChannelNo_Sort is left as it was. Otherwise a model holding only channel,
                    // sort key and weight is appended, so two readings for one channel leave one
                    // entry with the second value.
                    FormulaModel formulaModelTemp = qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels.Where(w => w.ChannelNo == strChannelNo).FirstOrDefault();
                    if (formulaModelTemp != null)
                    {
                        qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels.ForEach(w =>
                        {
                            if (w.ChannelNo == strChannelNo)
                            {
                                w.WeighingValue = WeighingValue;
                            }
                        });
                    }
                    else
                    {
                        qScaleSchedulingModels.ElementAt(indexScale).listFormulaModels.Add(new FormulaModel()
                        {
                            ChannelNo = strChannelNo,
                            ChannelNo_Sort = ChannelNo_Sort,
                            WeighingValue = WeighingValue,
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 条码打印
        /// </summary>
        /// <param name="workOrderNo"></param>
        /// <param name="batch"></param>
        /// <param name="productNo"></param>
        /// <param name="weighingWeight"></param>
        private void PrintBarcode(string strWorkOrderNO, string Batch, string FormulaName, double WeighingWeight, string barcode, WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                // When the PrintBarcode setting is off, the method returns at once and nothing
                // reaches the printer, including the TSCBarcodePrint call.
                if (!SystemClass.SysteSetting.PrintBarcode) return;//根据系统参数判断是否需要条码打印
                if (printService != null)
                {
                    if (printService.printWords != null)
                    {
                        WeighingRecordModel weighingRecordModel = null;
                        if (workOrderCompletionBarcodeModel != null)
                        {
                            // The MaterialNo and MaterialName words use the first station record
                            // with SetValue above 0. With no such record, a null model or an empty
                            // list, those two words keep whatever Content they already had.
                            if (workOrderCompletionBarcodeModel.listWeighingRecordModels != null && workOrderCompletionBarcodeModel.listWeighingRecordModels.Count > 0)
                            {
                                weighingRecordModel = workOrderCompletionBarcodeModel.listWeighingRecordModels.Where(m => m.SetValue > new Decimal(0)).FirstOrDefault();
                            }
                        }
                        foreach (var m in printService.printWords)
                        {
                            var temp = m.Text;
                            // Each word's Text is first looked up as a WPF resource key, so the
                            // label can come from the application's resource dictionaries. When no
                            // resource is found, the Text itself is the label.
                            var str = Application.Current.TryFindResource(temp) == null ? temp : Application.Current.TryFindResource(temp).ToString();

                            var encoding_from = new System.Text.UTF8Encoding();
                            byte[] bytes_from = encoding_from.GetBytes(str);
                            var str1 = encoding_from.GetString(bytes_from);

                            System.Text.Encoding encoding_to = System.Text.Encoding.GetEncoding("gb2312");
                            byte[] bytes_to =
                                System.Text.Encoding.Convert(encoding_from, encoding_to, bytes_from);
                            string str2 = encoding_to.GetString(bytes_to);
                            string str3 = str;

                            // Content becomes label plus value, chosen by Key. Words with any
                            // other key keep their previous Content.
                            switch (m.Key)
                            {
                                case "WorkCommand":
                                    m.Content = str3 + strWorkOrderNO;
                                    break;
                                case "Batch":
                                    m.Content = str3 + Batch;
                                    break;
                                case "FormulaName":
                                    m.Content = str3 + FormulaName;
                                    break;
                                case "MaterialPackageWeight":
                                    // The weight uses default ToString plus a " g" suffix, so 1950
                                    // prints as the label followed by "1950 g".
                                    m.Content = str3 + WeighingWeight.ToString() + " g";
                                    break;
                                case "MachineName":
                                    m.Content = str3 + SysteSetting.MachineID;
                                    break;
                                case "WeighingTime":
                                    // The time is taken from the local clock when the word is
                                    // filled in, in the current culture's default format.
                                    m.Content = str3 + DateTime.Now.ToString();
                                    break;
                                case "EffectiveTime":
                                    // The effective time is seven days after its own separate read
                                    // of the clock, so it can differ from WeighingTime by the
                                    // moment between the two reads.
                                    m.Content = str3 + DateTime.Now.AddDays(7).ToString();
                                    break;
                                case "MaterialNo":
                                    if (weighingRecordModel != null)
                                    {
                                        m.Content = str3 + weighingRecordModel.MaterialNo;
                                    }
                                    break;
                                case "MaterialName":
                                    if (weighingRecordModel != null)
                                    {
                                        m.Content = str3 + weighingRecordModel.MaterialName;
                                    }
                                    break;
                            }
                        }
                    }
                    // Every barcode element gets the same barcode string passed in.
                    if (printService.printCodes != null)
                    {
                        printService.printCodes.ForEach(m =>
                        {
                            m.Code = barcode;
                        });
                    }
                    // Printing runs whenever printService exists, even if printWords or printCodes
                    // is null. In that case those elements keep the values from the previous
                    // print.
                    printService.TSCBarcodePrint();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }
        #endregion
    }
}
