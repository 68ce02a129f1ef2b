using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using AutoScale.Model;
using Common;
using CustomScale.Business.CustomModel;
using CustomScale.Business.PropertyUI;
using VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;
using WorkOrderModel = CustomScale.Business.CustomModel.WorkOrderModel;
using SystemSettingGroup = CustomScale.Business.CustomModel.SystemSettingGroup;

namespace CustomScale
{
    /// <summary>
    /// The station's own steps that the other parts of the template call: work orders, the batch
    /// queue, buckets, alarms and labels. The ON_VO_ methods are what a station built on this
    /// template does towards its device; here they do nothing.
    /// </summary>
    public partial class CustomTemplate : Control
    {
        #region 设备动作(由具体机台实现)
        protected virtual void ON_VO_SystemRun() { }
        protected virtual void ON_VO_SystemPause(bool Pause) { }
        protected virtual void ON_VO_ClickManual() { }
        protected virtual void ON_VO_SystemRestart() { }
        protected virtual void ON_VO_MeasuringFlagChange(bool MeasuringFlag, int BucketNo, object obj) { }
        protected virtual void ON_VO_AlarmRealTime(int MachineNo, Dictionary<int, bool> dicValue) { }
        protected virtual void ON_VO_BucketNOTimerEnd(Dictionary<string, int> dicValue) { }
        protected virtual void ON_VO_ScanBarcodeOKTimerEnd(Dictionary<string, int> dicValue) { }
        protected virtual void ON_VO_ScanBarcodeComplete(int BucketNO, object obj) { }
        protected virtual void ON_VO_MScanBarcodeComplete(Dictionary<string, int> dicValue) { }
        protected virtual void ON_VO_RefreshWorkOrderBatchSchedule() { }
        protected virtual void ON_VO_SaveBoolenValue(int LineNo, SystemSettingTypeEnum SystemSettingType, Dictionary<int, bool> dicValue) { }
        protected virtual void ON_VO_SaveDoubleValue(int LineNo, SystemSettingTypeEnum SystemSettingType, Dictionary<int, double> dicValue) { }
        protected virtual List<SystemSettingGroup> ON_VO_GetFactorySettingGroups() { return new List<SystemSettingGroup>(); }
        protected virtual List<SystemSettingGroup> ON_VO_GetSystemSettingGroups() { return new List<SystemSettingGroup>(); }
        #endregion

        #region 生产单与批次队列
        /// <summary>
        /// 获取工单: the first open work order of this machine becomes the current one and its
        /// next batch joins the queue. False when there is none or the database cannot be read.
        /// </summary>
        protected bool GetWorkOrder()
        {
            try
            {
                DataSet ds = b_WorkOrder.GetWorkOrder((object)systemSetting.MachineID);
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) return false;
                DataRow row = ds.Tables[0].Rows[0];
                WorkBatch workBatch = new WorkBatch();
                workBatch.WorkOrderNo = row["WorkOrderNo"].ToString();
                workBatch.ProductNo = row["ProductNo"].ToString();
                workBatch.FormulaNo = workBatch.ProductNo;
                workBatch.Batch = Convert.ToInt32(row["Batch"]);
                workBatch.CurrentBatch = Convert.ToInt32(row["CurrentBatch"]);
                workBatch.FinishBatch = workBatch.CurrentBatch - 1;
                workBatch.isWeighing = true;
                workBatch.listOutBucketFormulas = new List<OutBucketFormula>();
                if (CurrentWorkOrder.WorkOrderNo != workBatch.WorkOrderNo) CurrentWorkOrder.Dispose();
                CurrentWorkOrder.WorkOrderNo = workBatch.WorkOrderNo;
                CurrentWorkOrder.CurrentBatch = workBatch.CurrentBatch;
                CurrentWorkOrder.FinishBatch = workBatch.FinishBatch;
                QueueWorkBatchs.Enqueue(workBatch);
                IsOutsideWeighing(workBatch);
                UpdateWorkOrderState(workBatch.WorkOrderNo, 2);
                QueueChange(workBatch.WorkOrderNo, workBatch.CurrentBatch);
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 更新工单状态 (1 未完成, 2 生产中, 3 完成) and tell the screen. An empty number only
        /// refreshes the screen.
        /// </summary>
        protected void UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            try
            {
                if (!string.IsNullOrEmpty(strWorkOrderNo)) b_WorkOrder.UpdateWorkOrderState(strWorkOrderNo, OrderState);
                if (WorkOrderStateChange != null) WorkOrderStateChange(strWorkOrderNo);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 当前批次变化: the screen shows this work order and batch.
        /// </summary>
        protected void QueueChange(string workOrderNo, int Batch)
        {
            if (WorkOrderBatchChange != null) WorkOrderBatchChange(workOrderNo, Batch);
        }

        /// <summary>
        /// 批次结束: the batch leaves the queue; the order is complete once its last batch is done.
        /// </summary>
        protected void UpdateEndQueue(WorkBatch workBatch, bool isEnd)
        {
            if (workBatch == null) return;
            if (isEnd && !workBatch.isEmptyBarrel)
            {
                workBatch.FinishBatch = workBatch.CurrentBatch;
                workBatch.isComplete = workBatch.isComplete || workBatch.FinishBatch >= workBatch.Batch;
                if (CurrentWorkOrder.WorkOrderNo == workBatch.WorkOrderNo)
                {
                    CurrentWorkOrder.FinishBatch = workBatch.FinishBatch;
                    CurrentWorkOrder.isComplete = workBatch.isComplete;
                }
                // With manual materials still to weigh, the order state follows the manual scale.
                if (!isOutsideWeighing)
                {
                    UpdateWorkOrderState(workBatch.WorkOrderNo, workBatch.isComplete ? (int)SystemEnum.WorkOrderState.Complete : (int)SystemEnum.WorkOrderState.Process);
                }
            }
            QueueWorkBatchs = new Queue<WorkBatch>(QueueWorkBatchs.Where(w => w != workBatch));
            QueueChange(CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch);
        }

        /// <summary>
        /// 初始化队列
        /// </summary>
        protected void InitScaleQueue()
        {
            QueueWorkBatchs = new Queue<WorkBatch>();
            QueueMSWorkBatchs = new Queue<WorkBatch>();
            CurrentMeasuringFlag = SystemEnum.NextMeasuringEnum.MeasuringDefault;
        }

        /// <summary>
        /// 清空队列
        /// </summary>
        protected void InitQueueDispose()
        {
            QueueWorkBatchs.Clear();
            QueueMSWorkBatchs.Clear();
            listWorkOrderCompletionBarcodeModels.Clear();
            listMSWorkOrderCompletionBarcodeModels.Clear();
            listWorkOrderNotifys.Clear();
            listMSWorkOrderNotifys.Clear();
        }
        #endregion

        #region 料桶
        /// <summary>
        /// 料桶物料: the material set on each feed bucket ("NO" plus two digits) of this machine.
        /// </summary>
        public void GetMaterialBucket()
        {
            try
            {
                DataSet ds = bmb.GetMaterialBuckets(systemSetting.MachineID);
                if (ds == null || ds.Tables.Count == 0) return;
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    BucketRealTimeValueNotify bucket = GetBucket(row["BucketNo"].ToString());
                    if (bucket == null) continue;
                    bucket.MaterialNo = row["MaterialNo"].ToString();
                    bucket.MaterialName = row["MaterialName"].ToString();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 锁定料桶显示: a bucket shows its lock only while it is locked.
        /// </summary>
        protected void ShowLockBucket()
        {
            foreach (BucketRealTimeValueNotify bucket in Buckets())
            {
                bucket.showBucketLock = bucket.BucketNoLock ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// 料桶库存 and tell the screen; bDefault is passed on to the screen.
        /// </summary>
        public void GetMaterialStock(bool bDefault)
        {
            ON_CM_GetMaterialStock(bDefault);
        }

        protected void ON_CM_GetMaterialStock(bool bDefault)
        {
            try
            {
                // The first table holds the buckets and their material, the second the stock of
                // each material.
                DataSet ds = bmb.GetMaterialBuckets(systemSetting.MachineID);
                if (ds != null && ds.Tables.Count > 1)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        BucketRealTimeValueNotify bucket = GetBucket(row["BucketNo"].ToString());
                        if (bucket == null) continue;
                        DataRow stock = ds.Tables[1].AsEnumerable().FirstOrDefault(r => r["MaterialNo"].ToString() == row["MaterialNo"].ToString());
                        bucket.BucketNoStock = stock == null ? "0" : stock["Qty"].ToString();
                    }
                }
                if (MaterialStockChange != null) MaterialStockChange(bDefault);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private IEnumerable<BucketRealTimeValueNotify> Buckets()
        {
            return bucketRealValueNotify.GetType().GetProperties().Select(p => p.GetValue(bucketRealValueNotify, null)).OfType<BucketRealTimeValueNotify>();
        }

        /// <summary>
        /// The feed bucket of a bucket number such as "NO07"; manual-scale buckets ("MT") are not
        /// feed buckets.
        /// </summary>
        private BucketRealTimeValueNotify GetBucket(string BucketNo)
        {
            int no;
            if (!BucketNo.StartsWith("NO") || !int.TryParse(BucketNo.Substring(2), out no)) return null;
            return Buckets().FirstOrDefault(b => b.BucketNo == no);
        }
        #endregion

        #region 报警
        /// <summary>
        /// 报警记录: the alarm goes to the list on screen and to the alarm log.
        /// </summary>
        protected void AddAlarm(AlarmEnum AlarmType, int BucketNo, int ScaleNo, bool AlarmFlag, string AlarmNo, object obj)
        {
            try
            {
                System.Windows.Application app = System.Windows.Application.Current;
                string info = app != null && app.TryFindResource(AlarmNo) != null ? app.TryFindResource(AlarmNo).ToString() : AlarmType.ToString();
                if (app != null)
                {
                    app.Dispatcher.Invoke(new Action(() => AlarmLists.Insert(0, new ErrorListNotify { NO = AlarmNo, ErrorInfo = info })));
                }
                AlarmModel alarmModel = new AlarmModel();
                alarmModel.AlarmCode = AlarmNo;
                alarmModel.AlarmGroup = AlarmType.ToString();
                alarmModel.AlarmMsg = AlarmNo;
                alarmModel.AlarmNote = BucketNo > 0 ? BucketNo.ToString() : ScaleNo.ToString();
                b_alarm.AddAlarm(alarmModel);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        #region 条码
        /// <summary>
        /// 列印批次条码 on this station's label printer, and tell the screen.
        /// </summary>
        protected void PrintBarcode(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                double weight = (double)((workOrderCompletionBarcodeModel.listWeighingRecordModels?.Sum(w => w.WeighingValue) ?? 0)
                    + (workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels?.Sum(w => w.WeighingValue) ?? 0));
                if (printBarcode != null)
                {
                    new AutoScale.BarcodePrint.Printer(printBarcode.StationName).PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo,
                        workOrderCompletionBarcodeModel.Batch.ToString(), workOrderCompletionBarcodeModel.ProductNo, weight,
                        workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
                }
                if (PrintBarcodeEvent != null) PrintBarcodeEvent(workOrderCompletionBarcodeModel);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 条码已列印: printed labels leave the waiting list.
        /// </summary>
        protected void UpdateBarcodePrintFlag(List<WorkOrderCompletionBarcodeModel> listModels, bool isPrinted)
        {
            if (!isPrinted) return;
            foreach (WorkOrderCompletionBarcodeModel model in listModels)
            {
                listPrintBarcodeModels.Remove(model);
            }
        }

        /// <summary>
        /// 微磅工单条码打印: the screen prints the label of this work order (Batch 0 when it ended).
        /// </summary>
        protected void WorkOrderBarcodePrint(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            if (workOrderBarcodePrintHandlers != null) workOrderBarcodePrintHandlers(workOrderCompletionBarcodeModel.WorkOrderNo);
        }
        #endregion
    }
}
