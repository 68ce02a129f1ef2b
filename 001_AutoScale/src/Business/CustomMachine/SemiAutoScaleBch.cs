/*
 * Drives a semi-automatic weighing sequence for a work order, one material at a time and one batch
 * of that material at a time. NextMaterialMeteringJudge puts a material into Measuring, adds its
 * set weights to per-batch notifiers and starts its formula download. The download-complete and
 * station-rotate events then meet in NextBatchMeteringJudge, which starts a batch only once it is
 * both downloaded and arrived. Each uploaded weight completes the measuring batch and records it,
 * then either waits for the next rotation or moves to the next material. The per-batch notifiers
 * are found by reflection on WoBatchsRealTime and shared by all materials of the order.
 */
using System;
using System.Windows;
using AutoScale.Business.Main;
using AutoScale.Business.Common;
using AutoScale.Model;
using Common;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using AutoScale.Business.PropertyUI;
using AutoScale.Business.ViewModels;
using System.ComponentModel;
namespace AutoScale.Business.CustomMachine
{
    public class SemiAutoScaleBch: SemiAutoScale
    {
        public SemiAutoScaleBch(ScaleModel scaleModel)
            : base(scaleModel)
        {
           
        }

        /// <summary>
        /// Starts the first material still in Preparation, in list order, and is called again after
        /// each material completes, so materials are weighed one after another; nothing happens
        /// when none is left in Preparation.
        /// </summary>
        protected override void NextMaterialMeteringJudge()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("下一原料计量判断");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));

                if (CurrentWorkOrder.listFormulaDetails != null)
                {

                    FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listFormulaDetails
                    .Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Preparation).FirstOrDefault();

                    if (formulaDetailModel != null)
                    {
                        // With one batch, that batch counts as arrived at once, so it can start as
                        // soon as its formula download completes.
                        if (formulaDetailModel.listWOBatchs.Count == 1)  //单批次配方
                        {
                            formulaDetailModel.listWOBatchs.OrderBy(o => o.Batch).FirstOrDefault().BatchArrive = true;
                        }
                        else  //多批次配方
                        {
                            // With several batches, the lowest-numbered batch is marked arrived
                            // here only when no material is yet Measuring or complete, as for the
                            // order's first material; later materials wait for a station rotation
                            // to mark arrival in NextBatchMeteringJudge(false).
                            if (CurrentWorkOrder.listFormulaDetails.Where(w => (w.MaterialMeteringState == MaterialMeasuringEnum.Measuring)
                        || (w.MaterialMeteringState == MaterialMeasuringEnum.MeasureComplete)).ToList().Count == 0)
                            {
                                formulaDetailModel.listWOBatchs.OrderBy(o => o.Batch).FirstOrDefault().BatchArrive = true;
                            }
                        }
                        // Set before the refreshes and the download start, since
                        // NextBatchMeteringJudge and OnS_WeightUpLoadCompleted locate the active
                        // material by this Measuring state.
                        formulaDetailModel.MaterialMeteringState = MaterialMeasuringEnum.Measuring;
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("原料[{0}]状态-Measuring", formulaDetailModel.MaterialNo));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
                        OnS_RefreshWoBatchSetWg(formulaDetailModel);
                        OnS_RefreshBucket(formulaDetailModel);

                        // Within this class FormulaDownload is set only in
                        // NextBatchMeteringJudge(true), so no batch of this material starts
                        // measuring before that call.
                        OnS_FormulaDownloadStart(formulaDetailModel);
                    }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }

        public override void OnS_FormulaDownloadComplete()
        {
            try
            {
                // Batch measuring proceeds after a download only when the work order is
                // system-metered; otherwise this does nothing.
                if (CurrentWorkOrder.SystemMetering)
                {
                    NextBatchMeteringJudge(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }

        /// <summary>
        /// 下一批次计量判断
        /// </summary>
        /// <param name="isFormulaDownload"></param>
        public void NextBatchMeteringJudge(bool isFormulaDownload)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("下一批次计量判断");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
                // The two flags meet here: true comes from a completed download and needs an
                // arrived batch, false comes from a station rotation and needs a downloaded batch.
                // Whichever event comes second starts the batch; e.g. if the download finishes
                // first, the batch waits until a rotation marks it arrived.
                if (isFormulaDownload)
                {
                    if (CurrentWorkOrder.listFormulaDetails != null)
                    {
                        FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listFormulaDetails
                        .Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();
                        if (formulaDetailModel != null)
                        {
                            // Every batch of the material is marked downloaded at once, so later
                            // rotations can start any of them without another download.
                            formulaDetailModel.listWOBatchs.ForEach(f => f.FormulaDownload = true);
                            //当前是否有称重批次 如果有 则返回
                            WorkOrderBatchModel boatchMeasure = formulaDetailModel.listWOBatchs.Where(w => w.BatchMeteringState == WOBatchMeasuringEnum.BatchMeasuring)
                            .FirstOrDefault();
                            // Only one batch is measured at a time; while one is BatchMeasuring
                            // the call leaves everything as it is.
                            if (boatchMeasure == null) //当前没有称重批次
                            {
                                // Takes the first arrived Preparation batch in list order, not by
                                // batch number.
                                WorkOrderBatchModel boatch = formulaDetailModel.listWOBatchs.Where(w => (w.BatchMeteringState == WOBatchMeasuringEnum.Preparation)
                                   && (w.BatchArrive))
                                   .FirstOrDefault();
                                if (boatch != null)
                                {
                                    boatch.BatchMeteringState = WOBatchMeasuringEnum.BatchMeasuring;
                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("批次[{0}]状态-Measuring", boatch.Batch));
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
                                    OnS_RefreshWoBatchs(formulaDetailModel, boatch);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (CurrentWorkOrder.listFormulaDetails != null)
                    {
                        FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listFormulaDetails
                        .Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();

                        if (formulaDetailModel != null)
                        {
                            //当前是否有称重批次 如果有 则返回
                            WorkOrderBatchModel boatchMeasure = formulaDetailModel.listWOBatchs.Where(w => w.BatchMeteringState == WOBatchMeasuringEnum.BatchMeasuring)
                                .FirstOrDefault();
                            if (boatchMeasure == null) //当前没有称重批次
                            {
                                // Arrival is not checked here: the first Preparation batch in list
                                // order is taken as the one the rotation brought in.
                                WorkOrderBatchModel boatch = formulaDetailModel.listWOBatchs.Where(w => (w.BatchMeteringState == WOBatchMeasuringEnum.Preparation))
                                    .FirstOrDefault();

                                if (boatch != null)
                                {
                                    // Arrival is recorded even while the download is pending, so a
                                    // later NextBatchMeteringJudge(true) call can start this
                                    // batch.
                                    boatch.BatchArrive = true;

                                    if (boatch.FormulaDownload)
                                    {
                                        boatch.BatchMeteringState = WOBatchMeasuringEnum.BatchMeasuring;
                                        arrLog = new ArrayList();
                                        arrLog.Add(string.Format("批次[{0}]状态-Measuring", boatch.Batch));
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
                                        OnS_RefreshWoBatchs(formulaDetailModel, boatch);
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }

        /// <summary>
        /// Adds each batch's set weight for this material onto that batch's notifier, so
        /// SetTotalValue grows across all materials of the order; e.g. set values 5 and then 3 for
        /// batch 1 from two materials raise it by 8. Batches without a matching notifier property
        /// are skipped and left out of the log.
        /// </summary>
        protected void OnS_RefreshWoBatchSetWg(FormulaDetailModel formulaDetailModel)
        {
            try
            {
                StringBuilder arrLogString = new StringBuilder();
                Type t = WoBatchsRealTime.GetType();
                foreach (WorkOrderBatchModel woBatchModel in formulaDetailModel.listWOBatchs)
                {
                    PropertyInfo propInfo = null;

                    // The property name pads the batch number to at least two digits: batch 3
                    // looks up WoBatchNotify_NO_03, batch 12 looks up WoBatchNotify_NO_12.
                    propInfo = t.GetProperties().FirstOrDefault(x => x.Name == string.Format("WoBatchNotify_NO_{0:00}", woBatchModel.Batch));
                    if (propInfo != null)
                    {
                        object obj = propInfo.GetValue(WoBatchsRealTime, null);
                        WoBatchNotify woBatchNotifyRealTime = (WoBatchNotify)obj;
                        woBatchNotifyRealTime.SetTotalValue += Convert.ToDouble(woBatchModel.SetValue);
                        arrLogString.AppendLine(string.Format("批次[{0}],设定重量[{1}];", woBatchNotifyRealTime.Batch, woBatchNotifyRealTime.SetTotalValue));
                    }
                }
                arrLog = new ArrayList();
                arrLog.Add(arrLogString.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }

        /// <summary>
        /// Same lookup as OnS_RefreshWoBatchSetWg, but for a single batch, adding its measured
        /// weight to ActualTotalValue.
        /// </summary>
        void OnS_RefreshWoBatchActualWg(WorkOrderBatchModel woBatchModel)
        {
            try
            {
                StringBuilder arrLogString = new StringBuilder();
                Type t = WoBatchsRealTime.GetType();
                PropertyInfo propInfo = null;

                propInfo = t.GetProperties().FirstOrDefault(x => x.Name == string.Format("WoBatchNotify_NO_{0:00}", woBatchModel.Batch));
                if (propInfo != null)
                {
                    object obj = propInfo.GetValue(WoBatchsRealTime, null);
                    WoBatchNotify woBatchNotifyRealTime = (WoBatchNotify)obj;
                    woBatchNotifyRealTime.ActualTotalValue += Convert.ToDouble(woBatchModel.ActualValue);
                    arrLogString.AppendLine(string.Format("批次[{0}],实际重量[{1}];", woBatchNotifyRealTime.Batch, woBatchNotifyRealTime.ActualTotalValue));
                }
                arrLog = new ArrayList();
                arrLog.Add(arrLogString.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }

        /// <summary>
        /// Updates MeasuringFlag on every batch notifier of the material so that only the given
        /// batch can show as measuring.
        /// </summary>
        void OnS_RefreshWoBatchs(FormulaDetailModel formulaDetailModel, WorkOrderBatchModel woBatchModel)
        {
            try
            {
                Type t = WoBatchsRealTime.GetType();
                PropertyInfo propInfo = null;
                foreach (WorkOrderBatchModel batchModel in formulaDetailModel.listWOBatchs)
                {
                    propInfo = t.GetProperties().FirstOrDefault(x => x.Name == string.Format("WoBatchNotify_NO_{0:00}", batchModel.Batch));
                    if (propInfo != null)
                    {
                        object obj = propInfo.GetValue(WoBatchsRealTime, null);
                        WoBatchNotify woBatchNotifyRealTime = (WoBatchNotify)obj;
                        if (batchModel.Batch == woBatchModel.Batch)
                        {
                            // A completed batch clears its flag, and a batch entering measuring
                            // sets it and sends system status 1; in any other state its flag is
                            // left as it was.
                            if(woBatchModel.BatchMeteringState==WOBatchMeasuringEnum.MeasurementComplete)
                            {
                                woBatchNotifyRealTime.MeasuringFlag = false;

                            }
                            else if(woBatchModel.BatchMeteringState==WOBatchMeasuringEnum.BatchMeasuring)
                            {
                                woBatchNotifyRealTime.MeasuringFlag = true;
                                OsS_SystemStatusFlag(1);
                            }
                        }
                        else
                        {
                            // All other batches of this material are cleared, whatever their
                            // state.
                            woBatchNotifyRealTime.MeasuringFlag = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }
        /// <summary>
        /// Waits about RotateTime seconds off the calling thread, then calls
        /// semiScale.BStationRotateStartRun from the completion handler.
        /// </summary>
        public override void OnS_BatchStationRotateStart()
        {
            try
            {
                bool isRotate = true;

                BackgroundWorker bgWorker = new BackgroundWorker();
                bgWorker.DoWork += new DoWorkEventHandler((send, args) =>
                {
                    try
                    {
                        decimal timeSum = 0;
                        while (isRotate)
                        {
                            timeSum += 1;
                            // timeSum counts 100 ms ticks, so timeSum / 10 is the elapsed seconds;
                            // with RotateTime 3 the loop breaks when timeSum reaches 31, after 30
                            // sleeps, about 3 s.
                            if ((timeSum / 10) > SystemClass.RealTimeValue.manualScaleParams.RotateTime)
                            {
                                break;
                            }
                            System.Threading.Thread.Sleep(100);
                        }
                        isRotate = false;
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
                    }
                });
                // Runs after DoWork ends, whether by the break or after a logged exception, and
                // disposes the worker once the rotation start is sent.
                bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                {
                    semiScale.BStationRotateStartRun();

                    bgWorker.Dispose();
                });

                bgWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }
        /// <summary>
        /// Handles one weight reading for the batch being measured and advances the sequence: to
        /// the next batch of the same material on a later rotation, to the next material, or to the
        /// end of the order.
        /// </summary>
        public override void OnS_WeightUpLoadCompleted(decimal weight)
        
        {
            try
            {
                // The null-conditional skips the light signal when semiScale is not set, and the
                // rest of the handling still runs.
                semiScale?.WriteWeighingLightSignal(WeighingLightSignalEnum.CancelOut);
                FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listFormulaDetails
                .Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();

                if (formulaDetailModel != null)
                {
                    WorkOrderBatchModel boatch = formulaDetailModel.listWOBatchs.Where(w => w.BatchMeteringState == WOBatchMeasuringEnum.BatchMeasuring)
                        .FirstOrDefault();
                    if (boatch != null)
                    {
                        CurrentWorkOrder.OverproofUp = 0.0;
                        CurrentWorkOrder.OverproofDown = 0.0;

                        boatch.ActualValue = weight;

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("原料[{0}],批次[{1}],重量[{2}]", formulaDetailModel.MaterialNo, boatch.Batch, weight));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
                        OnS_RefreshWoBatchActualWg(boatch);
                        // Marked complete before OnS_RefreshWoBatchs so that call clears this
                        // batch's measuring flag, and before the checks below so this batch no
                        // longer counts as pending.
                        boatch.BatchMeteringState = WOBatchMeasuringEnum.MeasurementComplete;

                        WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                        weighingRecordModel.WorkOrderNo = boatch.WorkOrderNo;
                        weighingRecordModel.Batch = boatch.Batch;
                        // The stored weighing value is the raw weight divided by Mtd.Multiple,
                        // while ActualValue and ActualTotalValue keep the undivided weight.
                        weighingRecordModel.WeighingValue = boatch.ActualValue / global::Common.Mtd.Multiple;
                        weighingRecordModel.ChannelNo = formulaDetailModel.ConduitNo;
                        AddRealTimeWeighingRecord(weighingRecordModel);

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("修改批次[{0}]状态-MeasurementComplete",boatch.Batch));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
                        OnS_RefreshWoBatchs(formulaDetailModel, boatch);
                        // No material left in Preparation means no other material is waiting to
                        // start, as for the order's last material, so each of its batch uploads
                        // sets CurrentBatch and writes the record and barcode for that batch.
                        if (CurrentWorkOrder.listFormulaDetails
                        .Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Preparation).Count() == 0)
                        {
                            CurrentWorkOrder.CurrentBatch = boatch.Batch;

                            
                            AddWeighingRecordandPrintBarcode(boatch);
                        }
                      
                    }

                    //判断原料是否已全部称量完成
                    if (formulaDetailModel.listWOBatchs.Where(w => (w.BatchMeteringState == WOBatchMeasuringEnum.Preparation) || (w.BatchMeteringState == WOBatchMeasuringEnum.BatchMeasuring)).Count() == 0)
                    {
                        // Reached when none of this material's batches is in Preparation or
                        // BatchMeasuring, which can also happen when no batch was measuring at the
                        // time of the upload.
                        formulaDetailModel.MaterialMeteringState = MaterialMeasuringEnum.MeasureComplete;
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("修改原料[{0}]状态-MeasurementComplete", formulaDetailModel.MaterialNo));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
                        OnS_RefreshBucket(formulaDetailModel);
                        // Status 0 is sent once every material is complete; otherwise status 3 is
                        // sent and the next Preparation material is started.
                        if ((CurrentWorkOrder.listFormulaDetails.Where(w => (w.MaterialMeteringState == MaterialMeasuringEnum.Preparation) ||
                            (w.MaterialMeteringState == MaterialMeasuringEnum.Measuring)
                          ).Count() == 0))
                        {
                            OsS_SystemStatusFlag(0);
                        }
                        else
                        {
                            OsS_SystemStatusFlag(3);
                            //配方下的批次已完成,则进行配方下一批配方的计量判断

                            NextMaterialMeteringJudge();
                        }
                    }
                    else
                    {

                        // Batches of this material remain, so status 2 is sent and the next batch
                        // waits for a station rotation to reach NextBatchMeteringJudge(false).
                        OsS_SystemStatusFlag(2);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }

        /// <summary>
        /// Rotation handshake event; reuses the shared arrLog list instead of creating a new one,
        /// then checks for the next batch.
        /// </summary>
        public override void saScale_EBatchStationRotate()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("10工位旋转交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.IWorkLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.PLogicDebugLog));
                OnS_BatchStationRotate();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }

        public void OnS_BatchStationRotate()
        {
            try
            {
                // The batch check runs only while a material is Measuring; rotations before the
                // first material starts or after the order finishes are ignored.
                FormulaDetailModel formulaDetailModel = CurrentWorkOrder.listFormulaDetails
                  .Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring).FirstOrDefault();

                if (formulaDetailModel != null)
                {
                    //待测原料批次到达判断

                    NextBatchMeteringJudge(false);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DBugLog);
            }
        }
    }
}
