/*
 * Partial handlers for the CustomTemplate control that react to barcode scanning, alarms,
 * machine-state changes, connection changes, run, restart and reset completion, and the factory
 * and system settings dialogs. Most handlers either update the shared run state (MState,
 * runningState, QueueWorkBatchs, CurrentWorkOrder) or pass the event on to ON_VO_ hooks and
 * virtual On methods that derived templates override. Public events for the MS page store their
 * subscribers in private delegate fields, which methods here invoke directly. Nearly every handler
 * catches its exceptions and writes them to the error log.
 */
using AutoScale.Model.ManualPC;
using CustomScale.Business.Common;
using CustomScale.Business.Common.SystemManage;
using CustomScale.Business.Common.SystemManage.SystemClass;
using VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;
using CustomScale.Business.CustomModel;
using CustomScale.Business.CustomScale;
using CustomScale.Business.PropertyUI;
using CustomScale.Business.BIZ;
using CustomScale.Business.SystemConfig;
using FormulaDetailModel = CustomScale.Business.CustomModel.FormulaDetailModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common;

namespace CustomScale
{
    /// <summary>
    /// 定制模块UI界面模板
    /// </summary>
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// Builds the barcode scanner only when the FoolProofing setting is on, so BarcodeScanning
        /// stays unset otherwise. Each call makes a new scanner from the shared bucket notifiers
        /// and the settings, then subscribes this class's handlers to that instance.
        /// </summary>
        private void InitBarcodeScan()
        {
            try
            {
                if (systemSetting.FoolProofing)
                {
                    // The scanner gets both real-time bucket notifiers and the settings, so it
                    // reads the same bucket state this template updates.
                    BarcodeScanning = new BarcodeScanning(bucketRealValueNotify, MBucketRealValueNotify, systemSetting);
                    BarcodeScanning.ScanBarcodeComplete += new BarcodeScanning.ScanBarcodeCompleteEventArgs(BarcodeScanning_ScanBarcodeComplete);
                    BarcodeScanning.AddBarcodeComplete += new BarcodeScanning.ScanBarcodeCompleteEventArgs(BarcodeScanning_AddBarcodeComplete);
                    BarcodeScanning.ScanBarcodeOKTimerEnd += new BarcodeScanning.ScanBarcodeTimerCompleteEventArgs(BarcodeScanning_ScanBarcodeOKTimerEnd);
                    BarcodeScanning.BucketNOTimerEnd += new BarcodeScanning.ScanBarcodeTimerCompleteEventArgs(BarcodeScanning_BucketNOTimerEnd);
                    BarcodeScanning.MScanBarcodeComplete += new BarcodeScanning.MScanBarcodeCompleteEventArgs(BarcodeScanning_MScanBarcodeComplete);
                    BarcodeScanning.EMScaleRunBucketNo += new BarcodeScanning.CustomActionEventArgs(BarcodeScanning_EMScaleRunBucketNo);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Entry point for barcode text typed in by hand. It feeds the text into the scanner's
        /// network-data handler with a null sender, so manual and network input take the same path.
        /// </summary>
        public void ManualBarcode_DataReceived(string data)
        {
            try
            {
                // When InitBarcodeScan skipped creating the scanner, manual input is silently
                // dropped.
                if (BarcodeScanning != null)
                {
                    BarcodeScanning.netBarcode_DataReceived(null, data);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #region 测量准备事件处理
        /// <summary>
        /// Forwards a measuring-flag change for one bucket straight to the
        /// ON_VO_MeasuringFlagChange hook.
        /// </summary>
        private void bucketRealValueNotify_MeasuringFlagChangeEvent(bool MeasuringFlag, int BucketNo, object obj)
        {
            ON_VO_MeasuringFlagChange(MeasuringFlag, BucketNo, obj);
        }

        #endregion
        #region 报警事件处理
        /// <summary>
        /// 报警事件
        /// </summary>
        /// <param name="AlarmType">报警类型</param>
        /// <param name="BucketNo">料桶编号(0:公用报警,1~147配料料桶报警,151~256混合料桶报警)</param>
        /// <param name="ScaleNo">测量称编号,AlarmType=2和3和6使用，5代表所有称,超时报警时不适用</param>
        /// <param name="AlarmFlag">报警标识</param>
        /// <param name="AlarmNo">报警编号</param>
        /// <param name="obj">料桶对象</param>
        private void Alarm_ScaleAlarmEvent(AlarmEnum AlarmType, int BucketNo, int ScaleNo, bool AlarmFlag, string AlarmNo, object obj)
        {
            try
            {
                // Only MeasuringSurplus, ScaleWeightChecking and Abnormal get extra handling here,
                // and only when the alarm is being raised; every other case falls through to
                // OnAlarm unchanged.
                switch (AlarmType)
                {
                    case AlarmEnum.None:
                        break;
                    case AlarmEnum.TimeOut:
                        break;
                    case AlarmEnum.MeasuringSurplus:
                    case AlarmEnum.ScaleWeightChecking:
                    case AlarmEnum.Abnormal:
                        //测量报警
                        if (AlarmFlag)
                        {
                            OnMeasuringAlarm(AlarmType, BucketNo, ScaleNo);
                        }
                        break;
                    case AlarmEnum.MotorOverload:
                        break;
                    case AlarmEnum.StableTimeOut:
                        break;
                    case AlarmEnum.OtherAlarm:
                        break;
                }
                // Runs for every alarm type and for both raised and cleared flags; it is OnAlarm
                // that decides what to record.
                OnAlarm(AlarmType, BucketNo, ScaleNo, AlarmFlag, AlarmNo, obj);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Marks the most recently queued batch as cancelled by alarm: its batch counter goes to 0,
        /// it stops weighing and it is flagged as alarmed and as an empty barrel.
        /// </summary>
        private void Alarm_FirstScaleBatchCannelEvent()
        {
            try
            {
                // With an empty queue nothing changes.
                if (QueueWorkBatchs.Count > 0)
                {
                    QueueWorkBatchs.LastOrDefault().CurrentBatch = 0;
                    QueueWorkBatchs.LastOrDefault().isWeighing = false;
                    QueueWorkBatchs.LastOrDefault().BatchAlarm = true;
                    // The work order's batch count is taken back by one only if an order number is
                    // set and the batch was not already an empty barrel. Because the batch is
                    // marked empty afterwards, a second cancel for the same batch does not
                    // decrement again; for example, CurrentBatch 5 becomes 4 on the first event
                    // and stays 4 on a repeat.
                    if (CurrentWorkOrder.WorkOrderNo != "" && QueueWorkBatchs.LastOrDefault().isEmptyBarrel == false)
                    {
                        CurrentWorkOrder.CurrentBatch -= 1;
                        CurrentWorkOrder.IsFailureBarrel = true;
                    }

                    QueueWorkBatchs.LastOrDefault().isEmptyBarrel = true;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion

        #region 机器状态事件处理
        /// <summary>
        /// 机器状态改变事件处理
        /// </summary>
        /// <param name="MachineParametersType">机器状态类型</param>
        /// <param name="Flag">状态</param>
        private void MachineParametersNotify_AttributeChange(MachineParametersChangeEnum MachineParametersType, Boolean Flag)
        {
            //切换系统状态（暂停/运行/手动）
            switch (MachineParametersType)
            {
                case MachineParametersChangeEnum.Pause:
                    if (Flag)
                    {
                        MState = RunningState.Pause;

                    }
                    else
                    { 
                        MState = RunningState.RUNNING; 
                    }
                    break;
                case MachineParametersChangeEnum.Manual:
                    if (Flag)
                    {
                        MState = RunningState.MANUAL;
                    }
                    else
                    {
                        MState = RunningState.IDLE;
                    }
                    break;
            }
        }

        #endregion

        #region 提供MS页面使用的事件和委托
        /// <summary>
        /// Each MS-page event below uses custom add and remove accessors that combine handlers into
        /// a private delegate field, so code in this class can test that field for null and invoke
        /// it directly.
        /// </summary>
        public event Action<AutoScale.Model.ManualPC.WorkOrderModel> MSGetWorkOrderDetailEvent
        {
            add { msGetWorkOrderDetailHandlers += value; }
            remove { msGetWorkOrderDetailHandlers -= value; }
        }

        /// <summary>
        /// 是否切换为称量模式
        /// </summary>
        public event Action MSStartWeighingEvent
        {
            add { msStartWeighingHandlers += value; }
            remove { msStartWeighingHandlers -= value; }
        }

        public event MSWorkOrderBatchChangeEventArgs MSWorkOrderBatchChangeEvent
        {
            add { msWorkOrderBatchChangeHandlers += value; }
            remove { msWorkOrderBatchChangeHandlers -= value; }
        }

        public event GetMSWeightParamsArgs MSWeightParamsEvent
        {
            add { msWeightParamsHandlers += value; }
            remove { msWeightParamsHandlers -= value; }
        }

        #endregion

        #region 公用调用

        /// <summary>
        /// Called when a run finishes. It resets the next-measuring flag to its default, closes out
        /// the newest queued batch (the last item, or null if the queue is empty), returns the
        /// state to RUNNING and then adds the MS scale scheduling models.
        /// </summary>
        protected void ON_CM_SystemRunComplete()
        {
            try
            {
                CurrentMeasuringFlag = NextMeasuringEnum.MeasuringDefault;
                    UpdateEndQueue(QueueWorkBatchs.LastOrDefault(), true);
                MState = RunningState.RUNNING;
                AddMSScaleSchedulingModelsIn();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Called when a restart finishes. It clears the queue view, disposes the current work
        /// order and queue data, and sets the work-order state with an empty number and code 1, in
        /// that order, before the MS side is reset.
        /// </summary>
        protected void ON_CM_SystemRestartComplete()
        {
            try
            {
                QueueChange("", 0);
                CurrentWorkOrder.Dispose();
                InitQueueDispose();
                UpdateWorkOrderState("", 1);

                MSReset();
                // After a restart the state follows the machine mode: IDLE when it is in auto,
                // MANUAL otherwise.
                if (MachineParametersNotify.Auto)
                {
                    MState = RunningState.IDLE;
                }
                else { MState = RunningState.MANUAL; }
                // If RepairState is set, the application shuts down. Otherwise OnRepairKeepOff
                // runs and the template stays up.
                if (!systemSetting.RepairState)
                {
                    OnRepairKeepOff();
                }
                else { AppShutdown(); }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        //强制复位
        protected void ON_CM_SystemResetComplete()
        {
            try
            {
                // A forced reset is handled by the same ON_VO_SystemRestart hook as a normal
                // restart.
                ON_VO_SystemRestart();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Invokes any formula-selection subscribers with a null argument. With no subscribers it
        /// does nothing.
        /// </summary>
        protected void ON_CM_FormualToChoose()
        {
            if (formualToChooseHandlers != null)
            {
                formualToChooseHandlers(null);
            }
        }

        /// <summary>
        /// 通讯异常状态通知V6_2016新增
        /// </summary>
        /// <param name="Value">通讯状态:true：异常，false：正常</param>
        protected void ON_CM_ConnectionComplete(bool Value)
        {
            try
            {
                // In the code, true leaves the error state and false enters it. When Value is true
                // while runningState is Error, MState is assigned its own current value. When
                // Value is false, the run button switches to the W0514 resource text and the error
                // colours and is disabled.
                if (Value)
                {
                    if (runningState == RunningState.Error)
                    {
                        MState = MState;
                    }
                }
                else
                {
                    // The guard makes entering the error display happen only once per outage.
                    // Repeated false notifications while already in Error change nothing.
                    if (runningState != RunningState.Error)
                    {
                        RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                        RunButtonAttribute.Background = ErrorBackgroundColor;
                        RunButtonAttribute.Foreground = ErrorForegroundColor;
                        RunButtonAttribute.Enable = false;
                        runningState = RunningState.Error;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Sets the work order number on one bucket's real-time notifier, which it finds by
        /// reflection: BucketNO 12 looks up a public property named Bucket12 on
        /// bucketRealValueNotify.
        /// </summary>
        protected void UpdateMeasuringBucketWorkOrderNo(string workOrderNo, int BucketNO)
        {
            try
            {
                Type mytype = bucketRealValueNotify.GetType();
                var TemProperties = mytype.GetProperties();
                if (TemProperties != null && TemProperties.Count() > 0)
                {
                    var it = TemProperties.FirstOrDefault(q => q.Name == "Bucket" + BucketNO);
                    // If no property has that name, nothing is changed. If the property holds null
                    // or a different type, the cast or the assignment throws, and the exception is
                    // caught and logged below.
                    if (it != null)
                    {
                        object MyObject = it.GetValue(bucketRealValueNotify, null);
                        var b = (BucketRealTimeValueNotify)MyObject;

                        b.WorkOrderNO = workOrderNo;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }



        #endregion

        #region 虚方法

        /// <summary>
        /// Hook for measuring alarms (surplus, weight check, abnormal), called only when such an
        /// alarm is raised. The base version does nothing.
        /// </summary>
        protected virtual void OnMeasuringAlarm(AlarmEnum AlarmType, int BucketNo, int ScaleNo)
        {
        }

        /// <summary>
        /// Base behaviour records an alarm only when it is raised; cleared alarms (AlarmFlag false)
        /// are not added.
        /// </summary>
        protected virtual void OnAlarm(AlarmEnum AlarmType, int BucketNo, int ScaleNo, bool AlarmFlag, string AlarmNo, object obj)
        {
            if (AlarmFlag)
            {
                AddAlarm(AlarmType, BucketNo, ScaleNo, AlarmFlag, AlarmNo, obj);
            }
        }

        /// <summary>
        /// Hook for per-scale real-time values; the base version ignores them.
        /// </summary>
        protected virtual void ONRefreshMeasuringScaleRealValue(int ScaleNo, MeasuringScaleRealValueNotify measuringScaleRealValue)
        {
        }

        /// <summary>
        /// Copies each incoming alarm code into its matching machine-alarm flag: codes 1001 to 1017
        /// go to MachineAlarm_NO_01 fields and 1502 goes to PCAlarm. Codes with no case are
        /// skipped, and flags for codes that are missing keep their previous values.
        /// </summary>
        protected void ON_CM_AlarmRealTime(Dictionary<int, bool> dicValue)
        {
            try
            {
                foreach (int key in dicValue.Keys)
                {
                    switch (key)
                    {
                        case 1001:
                            Alarm.MachineAlarm_NO_01.EmergencyStop = dicValue[key];
                            break;
                        case 1002:
                            Alarm.MachineAlarm_NO_01.AbnormalLifting = dicValue[key];
                            break;
                        case 1003:
                            Alarm.MachineAlarm_NO_01.TotalWeightOverproof = dicValue[key];
                            break;
                        case 1004:
                            Alarm.MachineAlarm_NO_01.PLC_Communication_PLC = dicValue[key];
                            break;
                        case 1005:
                            Alarm.MachineAlarm_NO_01.MotorOverload = dicValue[key];
                            break;
                        case 1006:
                            Alarm.MachineAlarm_NO_01.BarrelInsufficient = dicValue[key];
                            break;
                        case 1007:
                            Alarm.MachineAlarm_NO_01.BarrelDischarge = dicValue[key];
                            break;
                        case 1008:
                            Alarm.MachineAlarm_NO_01.DeliveryLocation = dicValue[key];
                            break;
                        case 1009:
                            Alarm.MachineAlarm_NO_01.ManualIllegal = dicValue[key];
                            break;
                        case 1010:
                            Alarm.MachineAlarm_NO_01.FailureBarrel = dicValue[key];
                            break;
                        case 1011:
                            Alarm.MachineAlarm_NO_01.ConveyorOverload = dicValue[key];
                            break;
                        case 1012:
                            Alarm.MachineAlarm_NO_01.RollerConveyorOverload = dicValue[key];
                            break;
                        case 1013:
                            Alarm.MachineAlarm_NO_01.AbnormalRollerConveyorOverload = dicValue[key];
                            break;
                        case 1014:
                            Alarm.MachineAlarm_NO_01.TroubleshootingPushRodCylinder = dicValue[key];
                            break;
                        case 1502:
                            Alarm.PCAlarm = dicValue[key];
                            break;
                        case 1015:
                            Alarm.MachineAlarm_NO_01.StackingTimeout = dicValue[key];
                            break;
                        case 1016:
                            Alarm.MachineAlarm_NO_01.Bucketout = dicValue[key];
                            break;
                        case 1017:
                            Alarm.MachineAlarm_NO_01.LiquidStressShortage = dicValue[key];
                            break;

                    }
                }
                // The whole dictionary, with codes that had no case still in it, is then passed to
                // ON_VO_AlarmRealTime with 1 as the first argument, after the flags have been
                // updated.
                ON_VO_AlarmRealTime(1, dicValue);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 写配方给PLC
        /// </summary>
        /// <param name="FormulaDetailModel">配方对象</param>
        public virtual void ON_CM_FormulaWrite(FormulaDetailModel FormulaDetailModel)
        {
        }

        /// <summary>
        /// 工厂设置界面
        /// </summary>
        public virtual void OnShowFactoryConfig(String Lanaguage)
        {
            try
            {
                // Each call builds a new factory settings dialog from the groups returned by
                // ON_VO_GetFactorySettingGroups and wires its save and tag events before showing
                // it.
                factoryConfigBase = new FactoryConfigBase(ON_VO_GetFactorySettingGroups(), Lanaguage, systemSetting);
                factoryConfigBase.SaveBoolenValue += new FactoryConfigBase.SaveBoolenValueEventArgs(factoryConfigBase_SaveBoolenValue);
                factoryConfigBase.SaveDoubleValue += new FactoryConfigBase.SaveDoubleValueEventArgs(factoryConfigBase_SaveDoubleValue);
                factoryConfigBase.TagSelected += new FactoryConfigBase.TagSelectedEventArgs(factoryConfigBase_TagSelected);
                // ShowDialog is modal, so this call does not return until the dialog is closed,
                // and save events arrive while it is open.
                factoryConfigBase.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        /// <param name="Lanaguage"></param>
        public virtual void OnShowSystemConfig(String Lanaguage)
        {
            try
            {
                // Same pattern as the factory dialog, plus a ModifySystemConfig subscription that
                // tells the MS page to reload its weight parameters.
                systemConfigBase = new SystemConfigBase(ON_VO_GetSystemSettingGroups(), Lanaguage, systemSetting);
                systemConfigBase.SaveBoolenValue += new SystemConfigBase.SaveBoolenValueEventArgs(systemConfigBase_SaveBoolenValue);
                systemConfigBase.SaveDoubleValue += new SystemConfigBase.SaveDoubleValueEventArgs(systemConfigBase_SaveDoubleValue);
                systemConfigBase.TagSelected += new SystemConfigBase.TagSelectedEventArgs(systemConfigBase_TagSelected);
                systemConfigBase.ModifySystemConfig += new SystemConfigBase.delModifyFactoryConfig(systemConfigBase_ModifySystemConfig);
                systemConfigBase.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        protected virtual void factoryConfigBase_SaveDoubleValue(int LineNo, SystemSettingTypeEnum SystemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        protected virtual void factoryConfigBase_SaveBoolenValue(int LineNo, SystemSettingTypeEnum SystemSettingType, Dictionary<int, bool> dicValue)
        {
            // Saved factory boolean settings go on to ON_VO_SaveBoolenValue with the line number
            // and setting type unchanged.
            ON_VO_SaveBoolenValue(LineNo, SystemSettingType, dicValue);
        }

        protected virtual void systemConfigBase_SaveDoubleValue(int LineNo, SystemSettingTypeEnum SystemSettingType, Dictionary<int, double> dicValue)
        {
            // Saved system numeric settings go on to ON_VO_SaveDoubleValue unchanged.
            ON_VO_SaveDoubleValue(LineNo, SystemSettingType, dicValue);
        }

        protected virtual void systemConfigBase_SaveBoolenValue(int LineNo, SystemSettingTypeEnum SystemSettingType, Dictionary<int, bool> dicValue)
        {
            try
            {
                if (systemSetting.CommType == 0)
                {
                }
                else
                if (systemSetting.CommType == 1)
                {
                }
                else if (systemSetting.CommType == 2)
                { }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        protected virtual void factoryConfigBase_TagSelected(int LineNo, SystemSettingTypeEnum SystemSettingType)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        protected virtual void systemConfigBase_TagSelected(int LineNo, SystemSettingTypeEnum SystemSettingType)
        {
        }

        /// <summary>
        /// Runs when the system settings dialog reports a change and invokes the
        /// MSWeightParamsEvent subscribers, if there are any.
        /// </summary>
        private void systemConfigBase_ModifySystemConfig()
        {
            try
            {

                if (msWeightParamsHandlers != null) msWeightParamsHandlers();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

    }
}
