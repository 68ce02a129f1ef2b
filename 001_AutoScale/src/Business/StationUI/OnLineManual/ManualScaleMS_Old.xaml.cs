using AutoScale.BarcodePrint;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Business.PropertyUI;
using Common;
using AutoScale.Model;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LogType = Common.Log.LogType;
using ManualPC = AutoScale.Model.ManualPC;

namespace AutoScale.Business.StationUI.OnLineManual
{

    /// <summary>
    /// ManualScaleMS_Old.xaml 的交互逻辑
    /// </summary>
    public partial class ManualScaleMS_Old : UserControl
    {
        /// <summary>
        /// These three values are the stage names used for materials, but every state change in
        /// this class reads and sets ManualPC.MaterialMeteringStateEnum, not this nested type.
        /// </summary>
        public enum MaterialMeteringStateEnum
        {
            DownLoad,
            Metering,
            MeterComplete
        }

        /// <summary>
        /// The event declared below is raised only from FpUpLoadOFF_WriteSeriesDataComplete, and
        /// only when isWorkOrderBatchComplete is true, that is, after the last material's upload
        /// handshake has been written OFF. Handlers run synchronously on the thread that delivered
        /// that write-complete callback.
        /// </summary>
        public delegate void WorkOrderBatchComppleteArgs();
        //工单批次计量完成委托事件
        public event WorkOrderBatchComppleteArgs WorkOrderBatchCompplete;

        /// <summary>
        /// Holds this station's connection settings and named point groups. Every read and write
        /// passes its IP, Port and StationNo. Each step looks up its group by name ("Formula",
        /// "Handshake", "DataUpLoad" and others) at call time, except the two groups cached in
        /// GetRealTimeReadValue.
        /// </summary>
        private DeviceService.Device.DeviceService deviceService;

        /// <summary>
        /// Scratch list that each step replaces with a new ArrayList, fills with one or more lines
        /// and hands to WriteReadmeLog under this station's name.
        /// </summary>
        private ArrayList arrLog;

        /// <summary>
        /// View model filled by polling and loopback: ScaleRealValue, PLCState, PCReady, PLCReady
        /// and CommunicationAbnormal. The constructor sets MachineNO to the station name.
        /// </summary>
        public ManualParametersNotify ScaleParameters = new ManualParametersNotify();

        /// <summary>
        /// Used three ways: to find the station's deviceService, to build the handshake names, and
        /// as the log target of every WriteReadmeLog call.
        /// </summary>
        String StationName = "";

        /// <summary>
        /// The three PLCRepuestHandshake objects are PLC-initiated.
        /// MoreRealTimeValue_DeviceActionComplete feeds them their Start and Request bits, and
        /// their events call the ON and OFF writers below. H_WorkCommandAutoEnd is PC-initiated and
        /// is started by WorkCommandAutoEndStartRun.
        /// </summary>
        PLCRepuestHandshake H_DownLoadFormula;
        PLCRepuestHandshake H_DataUpLoad;
        Group WorkCommandAutoEndGroup;
        PCRequestHandshake H_WorkCommandAutoEnd;
        PLCRepuestHandshake H_BarcodePrint;

        /// <summary>
        /// Chosen once in the constructor from the factory settings, and used only by
        /// FpBarCodePrintON_WriteSeriesDataComplete to print a label after a weighing record is
        /// updated.
        /// </summary>
        Printer barcodePrinter;

        /// <summary>
        /// 判断是否正在计量
        /// </summary>
        public bool isWeighting { get; set; }

        /// <summary>
        /// Builds only the visual tree. No device lookup, protocol object or handshake is created,
        /// so the station fields stay null.
        /// </summary>
        public ManualScaleMS_Old()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wires the station's protocol objects and handshakes, then starts the startup sequence on
        /// a background task. This constructor does not call InitializeComponent.
        /// </summary>
        public ManualScaleMS_Old(string StationName)
        {
            try
            {
                this.StationName = StationName;

                // Picks the first configured device service whose Name equals the station name. If
                // no name matches, FirstOrDefault yields null.
                deviceService = LoadDeviceXml.listDeviceServices_1.Where(N => N.Name == StationName).FirstOrDefault();

                // With no matching device service, the constructor stops here. ScaleParameters
                // keeps its defaults, no protocol or handshake object exists, and no polling or
                // startup task runs.
                if (deviceService == null)
                {
                    return;
                }

                ScaleParameters.MachineNO = StationName;

                // The 2D-barcode printer template is used only when barcode creation is on and the
                // configured factory code, upper-cased, equals Mtd.FactoryCode2DBarcode. Only the
                // setting side is upper-cased before the comparison.
                if (SysteSetting.CreateBarcode && SysteSetting.FactoryCode.ToUpper() == global::Common.Mtd.FactoryCode2DBarcode)
                {
                    barcodePrinter = new Printer("MMicroScale012DBarcode");
                }
                else
                {
                    barcodePrinter = new Printer("MMicroScale01");
                }

                // FpSystemReset_WriteSeriesDataComplete is the only writer that sets isSystemReset
                // back to true, which ends SystemReset's wait.
                FpSystemReset = new FatekProtocol();
                FpSystemReset.WriteSeriesDataComplete += FpSystemReset_WriteSeriesDataComplete;

                FpCurrentWorkCommand = new FatekProtocol();
                // The current work order write reports to the first-material handler, like the
                // other first-material writes.
                FpCurrentWorkCommand.WriteSeriesDataComplete += FpFormula_WriteSeriesDataComplete;
                // The other seven first-material points each get their own instance but share one
                // handler. That handler tells them apart only by the first address key in the
                // reported dictionary, which it matches against listFormula.
                FpPeel = new FatekProtocol();
                FpPeel.WriteSeriesDataComplete += FpFormula_WriteSeriesDataComplete;
                FpBucketNo = new FatekProtocol();
                FpBucketNo.WriteSeriesDataComplete += FpFormula_WriteSeriesDataComplete;
                FpPlanBatch = new FatekProtocol();
                FpPlanBatch.WriteSeriesDataComplete += FpFormula_WriteSeriesDataComplete;
                FpCurrentBatch = new FatekProtocol();
                FpCurrentBatch.WriteSeriesDataComplete += FpFormula_WriteSeriesDataComplete;
                FpSetValue = new FatekProtocol();
                FpSetValue.WriteSeriesDataComplete += FpFormula_WriteSeriesDataComplete;
                FpOverproofUp = new FatekProtocol();
                FpOverproofUp.WriteSeriesDataComplete += FpFormula_WriteSeriesDataComplete;
                FpOverproofDown = new FatekProtocol();
                FpOverproofDown.WriteSeriesDataComplete += FpFormula_WriteSeriesDataComplete;

                // The same eight Formula points again, but their completions go to
                // FpFormula_Next_WriteSeriesDataComplete. That handler ends by releasing the
                // upload handshake instead of the download one. DownLoadFormula picks this set
                // when isKeyMeteringRun is false.
                FpCurrentWorkCommand_Next = new FatekProtocol();
                FpCurrentWorkCommand_Next.WriteSeriesDataComplete += FpFormula_Next_WriteSeriesDataComplete;
                FpPeel_Next = new FatekProtocol();
                FpPeel_Next.WriteSeriesDataComplete += FpFormula_Next_WriteSeriesDataComplete;
                FpBucketNo_Next = new FatekProtocol();
                FpBucketNo_Next.WriteSeriesDataComplete += FpFormula_Next_WriteSeriesDataComplete;
                FpPlanBatch_Next = new FatekProtocol();
                FpPlanBatch_Next.WriteSeriesDataComplete += FpFormula_Next_WriteSeriesDataComplete;
                FpCurrentBatch_Next = new FatekProtocol();
                FpCurrentBatch_Next.WriteSeriesDataComplete += FpFormula_Next_WriteSeriesDataComplete;
                FpSetValue_Next = new FatekProtocol();
                FpSetValue_Next.WriteSeriesDataComplete += FpFormula_Next_WriteSeriesDataComplete;
                FpOverproofUp_Next = new FatekProtocol();
                FpOverproofUp_Next.WriteSeriesDataComplete += FpFormula_Next_WriteSeriesDataComplete;
                FpOverproofDown_Next = new FatekProtocol();
                FpOverproofDown_Next.WriteSeriesDataComplete += FpFormula_Next_WriteSeriesDataComplete;

                // Created once and cleared at the start of every DownLoadFormula call. Both the
                // first-material and the Next handlers mark entries in this same list.
                listFormula = new List<FormulaSetComplete>();

                // Writers used only by DownLoadCleanFormula to blank the HMI formula points after
                // a batch. Their completions are counted in listCleanFormula, a list separate from
                // listFormula.
                FpCleanBucketNo = new FatekProtocol();
                FpCleanBucketNo.WriteSeriesDataComplete += FpCleanFormula_WriteSeriesDataComplete;
                FpCleanPlanBatch = new FatekProtocol();
                FpCleanPlanBatch.WriteSeriesDataComplete += FpCleanFormula_WriteSeriesDataComplete;
                FpCleanCurrentBatch = new FatekProtocol();
                FpCleanCurrentBatch.WriteSeriesDataComplete += FpCleanFormula_WriteSeriesDataComplete;
                FpCleanSetValue = new FatekProtocol();
                FpCleanSetValue.WriteSeriesDataComplete += FpCleanFormula_WriteSeriesDataComplete;
                FpCleanPeel = new FatekProtocol();
                FpCleanPeel.WriteSeriesDataComplete += FpCleanFormula_WriteSeriesDataComplete;
                FpCleanWorkOrderNo = new FatekProtocol();
                FpCleanWorkOrderNo.WriteSeriesDataComplete += FpCleanFormula_WriteSeriesDataComplete;
                FpCleanOverproofUp = new FatekProtocol();
                FpCleanOverproofUp.WriteSeriesDataComplete += FpCleanFormula_WriteSeriesDataComplete;
                FpCleanOverproofDown = new FatekProtocol();
                FpCleanOverproofDown.WriteSeriesDataComplete += FpCleanFormula_WriteSeriesDataComplete;

                listCleanFormula = new List<FormulaSetComplete>();

                // Reads the weighed result block. Its completion stores the weight and then runs
                // MeterJudge.
                FpUpLoadData = new FatekProtocol();
                FpUpLoadData.ReadSeriesDataComplete += FpUpLoadData_ReadSeriesDataComplete;

                //实时读取点位
                Group realTime = deviceService.listGroups.Where(n => n.Name == "RealTime").FirstOrDefault();
                if (realTime != null)
                {
                    listMoreRealTimes = new List<MoreDeviceValue>();
                    foreach (var device in realTime.listDevices)
                    {
                        // Copies the point's addressing and format fields. Title is the value that
                        // MoreRealTimeValue_DeviceActionComplete later switches on
                        // ("ScaleRealValue" or "Handshake").
                        listMoreRealTimes.Add(new MoreDeviceValue
                        {
                            Byte = device.Byte,
                            DataType = device.DataType,
                            DecimalDigit = device.DecimalDigit,
                            IO_Address = device.IO_Address,
                            IsComplete = false,
                            Length = device.Length,
                            Step = device.Step,
                            Title = device.Title
                        });
                    }

                    MoreRealTimeValue = new MoreDeviceRead(listMoreRealTimes, deviceService.IP, deviceService.Port, deviceService.StationNo, default(EnumPLCType));
                    // Each completed multi-point read is delivered to
                    // MoreRealTimeValue_DeviceActionComplete, which updates the view model and the
                    // handshake bits.
                    MoreRealTimeValue.DeviceActionComplete += MoreRealTimeValue_DeviceActionComplete;
                }

                // StartName and RequestName are both "<station>-DownLoadFormula"; for a station
                // "S1" that gives "S1-DownLoadFormula". DeviceActionComplete leads to DownloadON,
                // and RequestActionComplete leads to DownloadOFF.
                H_DownLoadFormula = new PLCRepuestHandshake(StationName);
                H_DownLoadFormula.StartName = string.Format("{0}-{1}", StationName, "DownLoadFormula");
                H_DownLoadFormula.RequestName = string.Format("{0}-{1}", StationName, "DownLoadFormula");
                H_DownLoadFormula.DeviceActionComplete += H_DownLoadFormula_DeviceActionComplete;
                H_DownLoadFormula.RequestActionComplete += H_DownLoadFormula_RequestActionComplete;

                // Same pattern for the upload handshake: DeviceActionComplete leads to UpLoadON
                // (then the weight read), and RequestActionComplete leads to the optional HMI
                // clean and then UpLoadOFF.
                H_DataUpLoad = new PLCRepuestHandshake(StationName);
                H_DataUpLoad.StartName = string.Format("{0}-{1}", StationName, "DataUpLoad");
                H_DataUpLoad.RequestName = string.Format("{0}-{1}", StationName, "DataUpLoad");
                H_DataUpLoad.DeviceActionComplete += H_DataUpLoad_DeviceActionComplete;
                H_DataUpLoad.RequestActionComplete += H_DataUpLoad_RequestActionComplete;

                // The auto-end group is looked up by name and passed as found, together with an
                // empty string and the station's connection settings. WorkCommandAutoEndStartRun
                // starts this handshake at the end of a batch.
                WorkCommandAutoEndGroup = deviceService.listGroups.Where(g => g.Name == "WorkOrderAutoEnd").FirstOrDefault();
                H_WorkCommandAutoEnd = new PCRequestHandshake(WorkCommandAutoEndGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
                H_WorkCommandAutoEnd.DeviceActionComplete += H_WorkCommandAutoEnd_DeviceActionComplete;

                // Same pattern for barcode printing: DeviceActionComplete leads to BarCodePrintON
                // (which prints), and RequestActionComplete leads to BarcodePrintOFF.
                H_BarcodePrint = new PLCRepuestHandshake(StationName);
                H_BarcodePrint.StartName = string.Format("{0}-{1}", StationName, "BarcodePrint");
                H_BarcodePrint.RequestName = string.Format("{0}-{1}", StationName, "BarcodePrint");
                H_BarcodePrint.DeviceActionComplete += H_BarcodePrint_DeviceActionComplete;
                H_BarcodePrint.RequestActionComplete += H_BarcodePrint_RequestActionComplete;

                // Each ON and OFF writer below has its own bool flag. The writer method clears the
                // flag before writing and polls it while waiting, and this completion handler sets
                // it again.
                FpDownloadON = new FatekProtocol();
                FpDownloadON.WriteSeriesDataComplete += FpDownloadON_WriteSeriesDataComplete;
                FpDownloadOFF = new FatekProtocol();
                FpDownloadOFF.WriteSeriesDataComplete += FpDownloadOFF_WriteSeriesDataComplete;

                FpUpLoadON = new FatekProtocol();
                FpUpLoadON.WriteSeriesDataComplete += FpUpLoadON_WriteSeriesDataComplete;
                FpUpLoadOFF = new FatekProtocol();
                FpUpLoadOFF.WriteSeriesDataComplete += FpUpLoadOFF_WriteSeriesDataComplete;

                FpBarcodePrintON = new FatekProtocol();
                FpBarcodePrintON.WriteSeriesDataComplete += FpBarCodePrintON_WriteSeriesDataComplete;
                FpBarcodePrintOFF = new FatekProtocol();
                FpBarcodePrintOFF.WriteSeriesDataComplete += FpBarcodePrintOFF_WriteSeriesDataComplete;

                // PC-ready writers: ON confirmation arms isStartWeighting and clears the
                // batch-complete flag, and OFF confirmation disarms isStartWeighting.
                FpPCReadyON = new FatekProtocol();
                FpPCReadyON.WriteSeriesDataComplete += FpPCReadyON_WriteSeriesDataComplete;
                FpPCReadyOFF = new FatekProtocol();
                FpPCReadyOFF.WriteSeriesDataComplete += FpPCReadyOFF_WriteSeriesDataComplete;

                // Loopback probe used by TestPLCState. Its completion decides the PLCState shown
                // in ScaleParameters.
                FpConnectionStatus = new FatekProtocol();
                FpConnectionStatus.LoopBackComplete += FpConnectionStatus_LoopBackComplete;

                // The startup order matters. TestPLCState returns at once after starting its own
                // loop. SystemReset and PCReadyOFF each block for up to 5 s waiting for
                // confirmation. Polling starts only after that, so PLC requests are not seen until
                // the reset and PC-ready-off writes have finished or timed out.
                Task taskStart = new Task(() =>
                {
                    TestPLCState();
                    SystemReset();
                    PCReadyOFF();
                    GetRealTimeReadValue();
                });
                taskStart.Start();
            }
            catch (Exception ex)
            {
                // An exception here is only logged. Fields assigned before it stay set, and the
                // startup task is not started.
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        #region 交握讯号
        /// <summary>
        /// 判断是否启动计量
        /// </summary>
        bool _isStartWeighting = false;
        /// <summary>
        /// 判断是否启动计量
        /// </summary>
        public bool isStartWeighting
        {
            // Plain accessor over _isStartWeighting. PCReadyON's start clears it, PCReadyON's
            // confirmation sets it, and PCReadyOFF's confirmation clears it again.
            set { _isStartWeighting = value; }
            get { return _isStartWeighting; }
        }

        /// <summary>
        /// 当前台秤实际重量
        /// </summary>
        decimal scaleRealWeight = 0;

        /// <summary>
        /// 工单批次完成标识
        /// </summary>
        bool isWorkOrderBatchComplete = false;

        private global::AutoScale.BLL.Forms.B_WorkOrder b_WorkOrder = new AutoScale.BLL.Forms.B_WorkOrder();
        /// <summary>
        /// Used by the barcode step to fetch rows waiting for a label and to store the completion
        /// barcode with the weighed value.
        /// </summary>
        private global::AutoScale.BLL.Forms.B_WeighingRecord b_WeighingRecord = new AutoScale.BLL.Forms.B_WeighingRecord();

        /// <summary>
        /// 系统复位写入完成标识
        /// </summary>
        bool isSystemReset = true;
        /// <summary>
        /// Writer for the SystemReset point, whose completion handler is
        /// FpSystemReset_WriteSeriesDataComplete.
        /// </summary>
        DeviceService.FatekProtocol FpSystemReset;

        /// <summary>
        /// 系统复位写入Data
        /// </summary>
        void SystemReset()
        {
            try
            {
                // Called from the startup task and again from MeterJudge when a batch ends. It
                // blocks its caller for up to 5 s.
                arrLog = new ArrayList();
                arrLog.Add("SystemReset");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // The flag is cleared before the write, so the wait loop below can end only on a
                // confirmation that arrives after this write.
                isSystemReset = false;

                // Takes the device titled "01" in the SystemReset group. If the group itself is
                // missing, FirstOrDefault yields null and .listDevices throws, which lands in the
                // catch and is only logged.
                var systemReset = deviceService.listGroups.Where(g => g.Name == "SystemReset").ToList().FirstOrDefault().listDevices
                    .Where(t => t.Title == "01").FirstOrDefault();

                if (systemReset != null)
                {
                    // One "0" per unit of the point's Length. For example, Length 2 writes
                    // {"0","0"} starting at the point's address.
                    string[] systemResetData = new string[systemReset.Length];

                    for (int i = 0; i < systemResetData.Length; i++)
                    {
                        systemResetData[i] = "0";
                    }

                    arrLog = new ArrayList();
                    arrLog.Add("SystemReset 点位：" + systemReset.IO_Address);
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                    // Written with CommandCode.DoubleWord. The confirmation comes back
                    // asynchronously through FpSystemReset_WriteSeriesDataComplete.
                    FpSystemReset.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, systemReset.IO_Address, systemResetData);
                }
                else
                {
                    // Without a "01" point, the method returns before waiting, and isSystemReset
                    // stays false until some later write confirms.
                    return;
                }

                //等待超时计数完成后进行确认写入，如果成功则回到No.9.1，无应答则回到No.9
                //（5秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // 5000 / 100 gives at most 50 checks 100 ms apart, about 5 s. The loop returns
                    // early once the completion handler sets the flag.
                    int num = 0;
                    while (num * 100 < 5000)
                    {
                        if (isSystemReset)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                // Wait blocks the calling thread until the flag is seen or the 5 s pass.
                taskOverTime.Wait();
                taskOverTime.Dispose();

                // On timeout, SystemReset is run again on a BackgroundWorker; that run clears the
                // flag and writes again. The current call returns at once, so the caller goes on
                // without a confirmation while retries repeat about every 5 s until one arrives.
                if (!isSystemReset)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            SystemReset();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 系统复位写入Data SeriesData
        /// </summary>
        void FpSystemReset_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Any completion counts as success; the returned point values are not inspected.
            isSystemReset = true;
            arrLog = new ArrayList();
            arrLog.Add("SystemReset 完成");
            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
        }

        /// <summary>
        /// PLC报配方写入请求 Start
        /// </summary>
        void H_DownLoadFormula_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Raised by H_DownLoadFormula once the PLC's download Start and Request bits are
                // seen on. This is the first step of the download exchange.
                arrLog = new ArrayList();
                arrLog.Add("PLC 请求配方下载交握信号 两个点位都 ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                // DownloadON blocks this callback for up to 10 s while it waits for its own write
                // confirmation.
                DownloadON();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// Starts true, so no wait is pending before the first DownloadON call.
        /// </summary>
        bool isDownloadON = true;
        DeviceService.FatekProtocol FpDownloadON;

        /// <summary>
        /// 写入配方交握信号ON
        /// </summary>
        void DownloadON()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入配方 交握信号 ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Cleared first so the 10 s wait ends only on this write's confirmation.
                isDownloadON = false;

                // The FormulaDownLoad group's "Receive" point is the PC's acknowledgement.
                // DownloadOFF writes the same address with zeros.
                var downLoad = deviceService.listGroups.Where(g => g.Name == "FormulaDownLoad").ToList().FirstOrDefault().listDevices
                                                    .Where(t => t.Title == "Receive").FirstOrDefault();

                // Two values, "1" and "1", written with DoubleWord starting at the Receive
                // address.
                FpDownloadON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, downLoad.IO_Address, new string[] { "1", "1" });

                //等待超时计数完成后进行确认写入，如果成功则回到No.4.1，无应答则回到No.4
                //（10秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // 10000 / 100 gives at most 100 checks of 100 ms, about 10 s.
                    int num = 0;
                    while (num * 100 < 10000)
                    {
                        if (isDownloadON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();

                // No confirmation: DownloadON is rerun in the background with a fresh flag and
                // write, and this call returns.
                if (!isDownloadON)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            DownloadON();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 写入配方交握信号 ON SeriesData
        /// </summary>
        void FpDownloadON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入配方 交握信号 ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Set before any further work, so the DownloadON call that is waiting stops
                // waiting.
                isDownloadON = true;

                // Decides whether a new formula must be written. If the head order already has a
                // material in Metering, its formula was written earlier (Metering is set only
                // after all points are confirmed), so the step goes straight to releasing the
                // request. If the queue is empty or null, DownLoadFormula is still called and
                // handles that case itself.
                if (MicroScaleMS_Old.qMSScaleSchedulingModels != null && MicroScaleMS_Old.qMSScaleSchedulingModels.Count > 0)
                {

                    ScaleSchedulingNotify msScaleStart = MicroScaleMS_Old.qMSScaleSchedulingModels.ElementAt(0);

                    if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0 && msScaleStart.listOutsideFormulaModels.Where(sms => sms.MaterialMeteringState == ManualPC.MaterialMeteringStateEnum.Metering).Count() > 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC无可下载配方信息，执行PLC配方下载交握OFF");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                        DownLoadFormulaRequest();
                    }
                    else
                    {
                        // First-material path: tare flag 0, and the non-Next writers, whose
                        // completions end in DownLoadFormulaRequest.
                        DownLoadFormula(0, true);
                    }
                }
                else
                {
                    DownLoadFormula(0, true);
                }

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 下载配方请求
        /// </summary>
        void DownLoadFormulaRequest()
        {
            try
            {
                // Final step of a download exchange. It runs after all formula points are
                // confirmed, when nothing needs writing, or when the queue has nothing to
                // download.
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 配方下载 Request讯号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                if (H_DownLoadFormula != null)
                {
                    // GetRequestOFF hands the exchange back to the handshake object. When that
                    // object raises RequestActionComplete, H_DownLoadFormula_RequestActionComplete
                    // writes the OFF acknowledgement.
                    H_DownLoadFormula.GetRequestOFF();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }


        /// <summary>
        /// PLC报配方写入请求 RequestOFF
        /// </summary>
        void H_DownLoadFormula_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 配方下载请求 Request讯号 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Writes zeros to the same Receive point that DownloadON set, which closes the
                // download exchange.
                DownloadOFF();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        bool isDownloadOFF = true;
        DeviceService.FatekProtocol FpDownloadOFF;

        /// <summary>
        ///  写入配方交握信号OFF
        /// </summary>
        void DownloadOFF()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入配方 交握信号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Cleared first so the wait below ends only on this write's confirmation.
                isDownloadOFF = false;

                var downLoad = deviceService.listGroups.Where(g => g.Name == "FormulaDownLoad").ToList().FirstOrDefault().listDevices
                                                    .Where(t => t.Title == "Receive").FirstOrDefault();

                // Writes "0","0" to the address DownloadON wrote "1","1" to.
                FpDownloadOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, downLoad.IO_Address, new string[] { "0", "0" });

                //等待超时计数完成后进行确认写入，如果成功则回到No.4.1.1，无应答则回到No.4.1
                //（10秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // Up to 100 checks of 100 ms, about 10 s, before a background retry.
                    int num = 0;
                    while (num * 100 < 10000)
                    {
                        if (isDownloadOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();

                if (!isDownloadOFF)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            DownloadOFF();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 写入配方交握信号OFF SeriesData
        /// </summary>
        void FpDownloadOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Ends DownloadOFF's wait. Nothing else happens after the OFF confirmation.
                isDownloadOFF = true;

                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入配方 交握信号 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// PLC报数据上传请求 Start
        /// </summary>
        void H_DataUpLoad_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Raised by H_DataUpLoad once the PLC's upload Start and Request bits are on,
                // meaning a weighing result is ready.
                arrLog = new ArrayList();
                arrLog.Add("PLC 数据上传交握信号 两个点位都 ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                // UpLoadON blocks here for up to 10 s, and its completion starts the weight read.
                UpLoadON();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        bool isUpLoadON = true;
        DeviceService.FatekProtocol FpUpLoadON;

        /// <summary>
        /// 数据上传交握ON
        /// </summary>
        void UpLoadON()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传交握信号 ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Cleared before the write so only this write's confirmation ends the wait.
                isUpLoadON = false;

                // The DataUpLoad group's "Receive" point is the PC's acknowledgement. UpLoadOFF
                // writes it back to zeros.
                var upLoad = deviceService.listGroups.Where(g => g.Name == "DataUpLoad").ToList().FirstOrDefault().listDevices
                                                    .Where(t => t.Title == "Receive").FirstOrDefault();

                FpUpLoadON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, upLoad.IO_Address, new string[] { "1", "1" });

                //等待超时计数完成后进行确认写入，如果成功则回到No.5.1，无应答则回到No.5
                //（10秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // Up to 100 checks of 100 ms, about 10 s.
                    int num = 0;
                    while (num * 100 < 10000)
                    {
                        if (isUpLoadON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();

                // No confirmation: UpLoadON reruns in the background and this call returns.
                if (!isUpLoadON)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();

                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            UpLoadON();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }


            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 数据上传交握 ON SeriesData
        /// </summary>
        void FpUpLoadON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set first so the waiting UpLoadON returns. The returned point values are then
                // logged after Convert16To10.
                isUpLoadON = true;

                arrLog = new ArrayList();
                foreach (var item in pointValue.Keys)
                {
                    arrLog.Add("" + StationName + "称量数据  " + item + "  ON 返回值   " + Function.GetIns().Convert16To10(pointValue[item]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCData, StationName);

                arrLog = new ArrayList();
                arrLog.Add("数据上传交握信号 ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                // Starts the read of the weighed value. GetUpLoadData blocks this callback for up
                // to 10 s, and the read completion continues into MeterJudge.
                GetUpLoadData();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 数据上传请求
        /// </summary>
        void DataUpLoadRequest()
        {
            // Releases the upload handshake. It is reached from MeterJudge, or from the
            // Next-download completion after the next material's formula is written.
            arrLog = new ArrayList();
            arrLog.Add("获取 数据上传请求 Request讯号 OFF");
            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

            if (H_DataUpLoad != null)
            {
                // When the handshake raises RequestActionComplete,
                // H_DataUpLoad_RequestActionComplete runs the optional clean and UpLoadOFF.
                H_DataUpLoad.GetRequestOFF();
            }
        }

        /// <summary>
        /// 数据上传交握请求 RequestOFF
        /// </summary>
        void H_DataUpLoad_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取 数据上传请求 Request讯号 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                //清空Formula显示
                if (isWorkOrderBatchComplete)
                {
                    DownLoadCleanFormula();

                }

                // Writes the upload acknowledgement back to zeros. Its completion is where the
                // batch-complete event is raised.
                UpLoadOFF();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        bool isUpLoadOFF = true;
        DeviceService.FatekProtocol FpUpLoadOFF;

        /// <summary>
        /// 数据上传交握OFF
        /// </summary>
        void UpLoadOFF()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传交握信号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Cleared before the write so the wait ends only on this write's confirmation.
                isUpLoadOFF = false;

                var upLoad = deviceService.listGroups.Where(g => g.Name == "DataUpLoad").ToList().FirstOrDefault().listDevices
                                                    .Where(t => t.Title == "Receive").FirstOrDefault();

                // Writes "0","0" to the address UpLoadON wrote "1","1" to.
                FpUpLoadOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, upLoad.IO_Address, new string[] { "0", "0" });

                //等待超时计数完成后进行确认写入，如果成功则回到No.5.1.1，无应答则回到No.5.1
                //（10秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // Up to 100 checks of 100 ms, about 10 s.
                    int num = 0;
                    while (num * 100 < 10000)
                    {
                        if (isUpLoadOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();

                // On timeout, UpLoadOFF reruns in the background. Each rerun's completion runs the
                // batch-complete check again.
                if (!isUpLoadOFF)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();

                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            UpLoadOFF();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 数据上传交握 OFF SeriesData
        /// </summary>
        void FpUpLoadOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Ends UpLoadOFF's wait. The returned values are logged after Convert16To10.
                isUpLoadOFF = true;

                arrLog = new ArrayList();
                foreach (var item in pointValue.Keys)
                {
                    arrLog.Add("" + StationName + "数据上传  " + item + "  OFF 返回值   " + Function.GetIns().Convert16To10(pointValue[item]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCData, StationName);

                arrLog = new ArrayList();
                arrLog.Add("数据上传 交握信号 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                
                #region 工单批次完成标识

                arrLog = new ArrayList();
                arrLog.Add("工单批次计量完成标识 isWorkOrderBatchComplete - " + isWorkOrderBatchComplete.ToString());
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // True only after MeterJudge found no material left in DownLoad. It stays true
                // until a PCReadyON confirmation clears it, so any repeated OFF confirmation
                // before then raises the event again.
                if (isWorkOrderBatchComplete)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("******工单批次计量结束 执行工单批次完工委托事件******");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                    // With no subscribers the event is skipped; only the log line above records
                    // the batch end.
                    if (WorkOrderBatchCompplete != null)
                    {
                        WorkOrderBatchCompplete();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 条码列印 Start
        /// </summary>
        void H_BarcodePrint_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Raised by H_BarcodePrint once the PLC's print Start and Request bits are on. The
                // label itself is printed in the ON write's completion.
                arrLog = new ArrayList();
                arrLog.Add("PLC 请求条码列印交握信号 两个点位都 ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                // BarCodePrintON blocks this callback for up to 5 s waiting for its confirmation.
                BarCodePrintON();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        bool isBarCodePrintON = true;
        DeviceService.FatekProtocol FpBarcodePrintON;

        /// <summary>
        /// 写入条码列印交握ON
        /// </summary>
        void BarCodePrintON()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入条码列印 交握信号 ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Cleared first so the 5 s wait ends only on this write's confirmation.
                isBarCodePrintON = false;

                // The BarcodePrint group's "Receive" point acknowledges the print request.
                // BarcodePrintOFF writes the same address back to zeros.
                var upLoad = deviceService.listGroups.Where(g => g.Name == "BarcodePrint").ToList().FirstOrDefault().listDevices
                                                    .Where(t => t.Title == "Receive").FirstOrDefault();

                FpBarcodePrintON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, upLoad.IO_Address, new string[] { "1", "1" });

                //等待超时计数完成后进行确认写入，如果成功则回到No.6.1，无应答则回到No.6
                //（5秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // 5000 / 100 gives at most 50 checks, about 5 s.
                    int num = 0;
                    while (num * 100 < 5000)
                    {
                        if (isBarCodePrintON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();

                // No confirmation: BarCodePrintON reruns in the background and this call returns.
                if (!isBarCodePrintON)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            BarCodePrintON();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }


        /// <summary>
        /// 写入条码列印 ON SeriesData
        /// </summary>
        void FpBarCodePrintON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入条码列印 交握信号 ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Set before the database work so BarCodePrintON stops waiting even if printing
                // takes time.
                isBarCodePrintON = true;

                // Fetches the rows waiting for a label. Only the first row is handled per PLC
                // request; the row count is only logged.
                DataTable line = b_WeighingRecord.GetPrintBarcodeWO("");

                if (line != null && line.Rows.Count > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入条码列印，获取待列印工单数量：" + line.Rows.Count.ToString());
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                    //打印工单条码

                    string workOrderNo = line.Rows[0]["WorkOrderNo"].ToString();
                    // Batch is read through its string form with Convert.ToInt32, and BatchWeight
                    // is multiplied by 1000. For example, a stored 2.5 becomes 2500.
                    int batch = Convert.ToInt32(line.Rows[0]["Batch"].ToString());
                    string productNo = line.Rows[0]["ProductNo"].ToString();
                    double batchWeight = Convert.ToDouble(line.Rows[0]["BatchWeight"].ToString()) * 1000;
                    string barcode = line.Rows[0]["Barcode"].ToString();

                    bool result;

                    // A blank work order number or a batch of 0 or less skips the update and the
                    // print. The request is still released below.
                    if (!string.IsNullOrWhiteSpace(workOrderNo) && batch > 0)
                    {
                        arrLog = new ArrayList();

                        arrLog.Add(string.Format("写入条码列印，工单号{0}，批次{1}：", workOrderNo, batch));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                        // Takes the latest polled scale value from ScaleParameters, not a fresh
                        // read.
                        scaleRealWeight = ScaleParameters.ScaleRealValue;
                        // A zero or negative scale value means no record update, no label and no
                        // queue refresh for this request.
                        if (scaleRealWeight > 0)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("写入条码列印，手工磅称量重量：" + ScaleParameters.ScaleRealValue.ToString());
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            //根据条码打印称量记录
                            result = b_WeighingRecord.UpdateCompletionBarcode(workOrderNo, batch, scaleRealWeight / 1000, barcode);
                            // The record receives scaleRealWeight / 1000, and the label weight is
                            // BatchWeight × 1000 plus the scale value. For example, BatchWeight
                            // 2.5 with a scale value of 120 stores 0.12 and prints 2620. The print
                            // happens only when the update returns true.
                            if (result)
                            {
                                batchWeight += (double)scaleRealWeight;                     
                                barcodePrinter.PrintBarcode(workOrderNo, batch.ToString(), productNo, batchWeight, barcode, null);
                            }

                            // Runs whether or not the update succeeded, as long as a positive
                            // weight was read.
                            MicroScaleMS_Old.UpdateQueue();
                        }
                    }

                }
                // Releases the print handshake, whether or not a label was printed. The OFF write
                // follows when the handshake raises RequestActionComplete.
                BarcodePrintRequest();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 条码列印请求
        /// </summary>
        void BarcodePrintRequest()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 条码列印 Request讯号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                if (H_BarcodePrint != null)
                {
                    // When RequestActionComplete fires, H_BarcodePrint_RequestActionComplete
                    // writes the acknowledgement back to zeros.
                    H_BarcodePrint.GetRequestOFF();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 条码列印请求 RequestOFF
        /// </summary>
        void H_BarcodePrint_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 条码列印请求 Request讯号 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Closes the print exchange by writing zeros to the acknowledgement point.
                BarcodePrintOFF();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        bool isBarcodePrintOFF = true;
        DeviceService.FatekProtocol FpBarcodePrintOFF;

        /// <summary>
        /// 写入条码列印交握OFF
        /// </summary>
        void BarcodePrintOFF()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入条码列印 交握信号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Cleared first so the 5 s wait ends only on this write's confirmation.
                isBarcodePrintOFF = false;

                var upLoad = deviceService.listGroups.Where(g => g.Name == "BarcodePrint").ToList().FirstOrDefault().listDevices
                                                    .Where(t => t.Title == "Receive").FirstOrDefault();

                // Writes "0","0" to the address BarCodePrintON wrote "1","1" to.
                FpBarcodePrintOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, upLoad.IO_Address, new string[] { "0", "0" });

                //等待超时计数完成后进行确认写入，如果成功则回到No.6.1.1，无应答则回到No.6.1
                //（5秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // At most 50 checks of 100 ms, about 5 s.
                    int num = 0;
                    while (num * 100 < 5000)
                    {
                        if (isBarcodePrintOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();

                // No confirmation: BarcodePrintOFF reruns in the background and this call returns.
                if (!isBarcodePrintOFF)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            BarcodePrintOFF();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 写入条码列印 OFF SeriesData
        /// </summary>
        void FpBarcodePrintOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Ends BarcodePrintOFF's wait. Nothing else follows the OFF confirmation.
                isBarcodePrintOFF = true;

                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入条码列印 交握信号 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }


        /// <summary>
        /// 判断PLC通讯状态
        /// </summary>
        bool isState = false;
        /// <summary>
        /// Starts at 0 so the first loopback is sent at once. After that each cycle sleeps 10000 ms
        /// before probing.
        /// </summary>
        int sleepTime = 0;

        DeviceService.FatekProtocol FpConnectionStatus;
        /// <summary>
        /// Starts a background loop with no exit condition that checks the PLC link. Each cycle
        /// clears isState, sends a loopback, waits up to 10 s for
        /// FpConnectionStatus_LoopBackComplete to set isState, and on no reply marks PLCState false
        /// and logs. A reply sets PLCState true in the callback, so the shown state follows the
        /// latest probe.
        /// </summary>
        void TestPLCState()
        {
            try
            {
                Task task = new Task(() =>
                {
                    while (true)
                    {
                        Thread.Sleep(sleepTime);
                        // Cleared before each probe so that only a reply to this probe counts.
                        isState = false;
                        // A full garbage collection is forced once per cycle, about every 10 s.
                        System.GC.Collect();
                        // Sends the loopback test with the payload "ABC". The reply arrives
                        // through FpConnectionStatus_LoopBackComplete.
                        FpConnectionStatus.LoopBack(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.LoopBackTest, "ABC");

                        sleepTime = 10000;

                        //（10秒超时）
                        int num = 0;
                        // Up to 100 checks of 100 ms, about 10 s. The loop breaks as soon as the
                        // reply sets isState.
                        while (num * 100 < 10000)
                        {
                            if (isState)
                            {
                                break;
                            }
                            Thread.Sleep(100);
                            num++;
                        }

                        // On a reply the next cycle starts right away, beginning with its 10 s
                        // sleep, so probes are about 10 s apart plus the reply time.
                        if (isState)
                        {
                            continue;
                        }
                        else                            //PLC通讯异常
                        {
                            // No reply within 10 s marks the link down. The next successful probe
                            // sets it true again in the callback.
                            ScaleParameters.PLCState = false;
                            arrLog = new ArrayList();
                            arrLog.Add("通信异常");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                        }
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// Treats any non-empty reply as proof that the PLC answered. The echoed content is not
        /// compared with "ABC". An empty reply leaves isState false, so TestPLCState times out and
        /// marks the link down.
        /// </summary>
        void FpConnectionStatus_LoopBackComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue.Count > 0)
                {
                    isState = true;
                    ScaleParameters.PLCState = true;
                }


            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        bool isPCReadyON = true;
        DeviceService.FatekProtocol FpPCReadyON;
        /// <summary>
        /// 写入PCReady ON
        /// </summary>
        public void PCReadyON()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC Ready ON开始");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Both flags are cleared before the write. isStartWeighting becomes true only when
                // this write is confirmed.
                isPCReadyON = false;
                _isStartWeighting = false;

                // The Handshake group's "PCReady" point; PCReadyOFF writes the same address. If
                // the group is missing, .listDevices throws and the error is only logged.
                var PCReady = deviceService.listGroups.Where(g => g.Name == "Handshake").ToList().FirstOrDefault().listDevices
                                                    .Where(t => t.Title == "PCReady").FirstOrDefault();

                // A single value "1", written with DoubleWord.
                FpPCReadyON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, PCReady.IO_Address, new string[] { "1" });

                //等待超时计数完成后进行确认写入，如果成功则回到No.9.1.1，无应答则回到No.9.1
                //（5秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // At most 50 checks of 100 ms, about 5 s.
                    int num = 0;
                    while (num * 100 < 5000)
                    {
                        if (isPCReadyON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();

                // No confirmation: PCReadyON reruns in the background, clearing isStartWeighting
                // again before its write.
                if (!isPCReadyON)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            PCReadyON();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 写入PCReadyOn确认信息
        /// </summary>
        void FpPCReadyON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Confirmation arms the start flag and clears isWorkOrderBatchComplete, so the
                // batch-end clean and event will not fire again until MeterJudge finishes another
                // batch.
                isPCReadyON = true;
                isStartWeighting = true;
                isWorkOrderBatchComplete = false;
                arrLog = new ArrayList();
                arrLog.Add("PC Ready ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        bool isPCReadyOFF = true;
        DeviceService.FatekProtocol FpPCReadyOFF;
        /// <summary>
        /// 写入PCReady OFF
        /// </summary>
        void PCReadyOFF()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC Ready OFF开始");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Called at startup and at batch end from MeterJudge. Each call blocks for up to 5
                // s.
                isPCReadyOFF = false;

                var PCReady = deviceService.listGroups.Where(g => g.Name == "Handshake").ToList().FirstOrDefault().listDevices
                                                    .Where(t => t.Title == "PCReady").FirstOrDefault();

                // A single value "0" to the PCReady address.
                FpPCReadyOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, PCReady.IO_Address, new string[] { "0" });

                //等待超时计数完成后进行确认写入，如果成功则回到No.11.1.1，无应答则回到No.11.1
                //（5秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // At most 50 checks of 100 ms, about 5 s.
                    int num = 0;
                    while (num * 100 < 5000)
                    {
                        if (isPCReadyOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();

                // No confirmation: PCReadyOFF reruns in the background and this call returns.
                if (!isPCReadyOFF)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            PCReadyOFF();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 写入PCReadyOff确认信息
        /// </summary>
        void FpPCReadyOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // isStartWeighting turns false only on a confirmed OFF write.
                // isWorkOrderBatchComplete is not touched here.
                isPCReadyOFF = true;
                isStartWeighting = false;
                arrLog = new ArrayList();
                arrLog.Add("PC Ready OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }
        #endregion


        /// <summary>
        /// Reused for every poll. The constructor creates it only when the RealTime group exists.
        /// </summary>
        MoreDeviceRead MoreRealTimeValue;
        List<MoreDeviceValue> listMoreRealTimes;

        /// <summary>
        /// Cached before polling starts, so the read handler can map returned addresses to point
        /// titles without looking the groups up again.
        /// </summary>
        Group gScaleRealValue;
        Group gHandshake;

        /// <summary>
        /// 视图层更新
        /// </summary>
        void GetRealTimeReadValue()
        {
            try
            {
                // If either group is missing, the field stays null, and the matching case in
                // MoreRealTimeValue_DeviceActionComplete throws into its own catch on every poll.
                gScaleRealValue = deviceService.listGroups.Where(g => g.Name == "ScaleRealValue").ToList().FirstOrDefault();
                gHandshake = deviceService.listGroups.Where(g => g.Name == "Handshake").ToList().FirstOrDefault();

                if (MoreRealTimeValue != null)
                {
                    // Polls with no exit condition. Dispose is called on the same reader before
                    // each GetMoreDeviceValue, and reads are spaced 1.5 s apart. Results come back
                    // through MoreRealTimeValue_DeviceActionComplete.
                    Task taskHeart = new Task(() =>
                    {
                        while (true)
                        {
                            MoreRealTimeValue.Dispose();
                            MoreRealTimeValue.GetMoreDeviceValue();
                            Thread.Sleep(1500);
                        }
                    });
                    taskHeart.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// Distributes one poll result. Each entry's Title (from the RealTime group) picks which
        /// cached group its returned addresses are matched against. Each address that matches a
        /// group device's IO_Address is then routed by that device's Title to the view model or to
        /// a handshake object. Entries with null AddressValue or other titles are ignored.
        /// </summary>
        void MoreRealTimeValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                foreach (MoreDeviceValue device in moreDeviceValue)
                {
                    if (device.AddressValue != null)
                    {
                        switch (device.Title)
                        {
                            case "ScaleRealValue":
                                try
                                {
                                    // Each key is an address read from the PLC. An address not
                                    // found in the ScaleRealValue group changes nothing.
                                    foreach (string key in device.AddressValue.Keys)
                                    {
                                        var item = key;
                                        foreach (var gSR in gScaleRealValue.listDevices)
                                        {
                                            var device_SR = gSR;
                                            //匹配配方调试画面上的点位地址，是否匹配PLC更新内容
                                            if (device_SR.IO_Address == item)
                                            {
                                                switch (device_SR.Title)
                                                {
                                                    case "ScaleRealValue":
                                                        // The raw value from Convert16To10 is divided by 1
                                                        // followed by DecimalDigit zeros. For example,
                                                        // DecimalDigit 2 gives a divisor of 100, so a raw
                                                        // 12345 becomes 123.45.
                                                        ScaleParameters.ScaleRealValue = decimal.Parse(Function.GetIns().Convert16To10(device.AddressValue[item]).ToString()) / decimal.Parse("1".PadRight(device.DecimalDigit + 1, '0'));
                                                        // Also copied as text to the shared
                                                        // RealTimeValueMS.msWorkOrderMeteringNotify display
                                                        // model.
                                                        RealTimeValueMS.msWorkOrderMeteringNotify.ActualWeight = ScaleParameters.ScaleRealValue.ToString();
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
                                }

                                break;
                            case "Handshake":
                                try
                                {
                                    // Each address found in the Handshake group sets one bit.
                                    // Failures inside this case are logged, and the rest of this
                                    // poll continues.
                                    foreach (string key in device.AddressValue.Keys)
                                    {
                                        var item = key;
                                        foreach (var gH in gHandshake.listDevices)
                                        {
                                            var device_H = gH;
                                            //匹配配方调试画面上的点位地址，是否匹配PLC更新内容
                                            if (device_H.IO_Address == item)
                                            {

                                                switch (device_H.Title)
                                                {
                                                    case "PCReady":
                                                        // Only the exact string "0" reads as false; any
                                                        // other text, such as "1", reads as true.
                                                        ScaleParameters.PCReady = device.AddressValue[item] == "0" ? false : true;
                                                        break;
                                                    case "PLCReady":
                                                        ScaleParameters.PLCReady = device.AddressValue[item] == "0" ? false : true;
                                                        break;
                                                    case "CommunicationAbnormal":
                                                        ScaleParameters.CommunicationAbnormal = device.AddressValue[item] == "0" ? false : true;
                                                        break;
                                                    case "FormulaDownLoadStart":
                                                        // These six bits drive the three PLCRepuestHandshake
                                                        // objects. Their DeviceActionComplete and
                                                        // RequestActionComplete events are the entry points
                                                        // of the download, upload and print exchanges in
                                                        // this class.
                                                        H_DownLoadFormula.Start = device.AddressValue[item] == "0" ? false : true;
                                                        break;
                                                    case "FormulaDownLoadRequest":
                                                        H_DownLoadFormula.Request = device.AddressValue[item] == "0" ? false : true;
                                                        break;
                                                    case "DataUpLoadStart":
                                                        H_DataUpLoad.Start = device.AddressValue[item] == "0" ? false : true;
                                                        break;
                                                    case "DataUpLoadRequest":
                                                        H_DataUpLoad.Request = device.AddressValue[item] == "0" ? false : true;
                                                        break;
                                                    case "BarcodePrintStart":
                                                        H_BarcodePrint.Start = device.AddressValue[item] == "0" ? false : true;
                                                        break;
                                                    case "BarcodePrintRequest":
                                                        H_BarcodePrint.Request = device.AddressValue[item] == "0" ? false : true;
                                                        break;
                                                    default:

                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 下载配方
        /// </summary>
        /// <param name="MeteringFlag">写入去皮点位的数值</param>
        void DownLoadFormula(int MeteringFlag, bool isKeyMeteringRun)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 开始写入配方详细资料");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // isDownload is set true by whichever formula handler sees every listFormula entry
                // confirmed, and the wait below depends on it.
                isDownload = false;

                //插入配方相关信息
                var group = deviceService.listGroups.Where(n => n.Name == "Formula").FirstOrDefault();

                //初始化队列
                listFormula.Clear();

                //写入当前配方到PLC
                FormulaModel SetFormula = null;
                // The head of the shared schedule queue supplies Batch and CurrentBatch, and one
                // of its materials supplies the rest of the formula.
                ScaleSchedulingNotify msScaleStart = null;

                //状态为DownLoad的原料就是当前需要计量的原料
                if (MicroScaleMS_Old.qMSScaleSchedulingModels != null && MicroScaleMS_Old.qMSScaleSchedulingModels.Count > 0)
                {
                    msScaleStart = MicroScaleMS_Old.qMSScaleSchedulingModels.ElementAt(0);

                    if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0)
                    {
                        // Chooses the first material, in MaterialNo order, still in DownLoad. For
                        // example, with M01 MeterComplete and M02 and M03 in DownLoad, M02 is
                        // written.
                        SetFormula = msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == ManualPC.MaterialMeteringStateEnum.DownLoad).FirstOrDefault();

                        if (SetFormula != null)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 准备写入配方，工单:{0},原料号:{1},状态: DownLoad", msScaleStart.WorkOrderNo, msScaleStart.listOutsideFormulaModels[0].MaterialNo));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("获取下载的配方详细资料为空");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            // Nothing left in DownLoad: no point is written and no wait runs; the
                            // download request is released straight away.
                            DownLoadFormulaRequest();
                            return;
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("下载的配方时msScaleStart.listOutsideFormulaModels == null");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                        // An empty or null material list also releases the request without
                        // writing.
                        DownLoadFormulaRequest();
                        return;
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("下载的配方时qMSScaleSchedulingModels == null");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                    // An empty or null queue releases the request without writing, so the PLC's
                    // download exchange still completes.
                    DownLoadFormulaRequest();
                    return;
                }
                // Only the eight listed titles are written, and each write adds a pending entry
                // keyed by its address. A formula handler finishes only when every added address
                // has reported. If the Formula group is missing, group.listDevices throws into the
                // catch.
                foreach (var device in group.listDevices){
                    switch (device.Title)
                    {
                        case "CurrentWorkCommand":                                                        //当前工单号  string
                            if (isKeyMeteringRun)
                            {
                                // The trimmed work order number is converted by
                                // ConvertStringToASCII into register values sized by Byte × 4 and
                                // Step.
                                FpCurrentWorkCommand.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, Function.GetIns().ConvertStringToASCII(new string[] { SetFormula.WorkOrderNo.Trim() }, device.Byte * 4, device.Step));
                            }
                            else
                            {
                                FpCurrentWorkCommand_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, Function.GetIns().ConvertStringToASCII(new string[] { SetFormula.WorkOrderNo.Trim() }, device.Byte * 4, device.Step));
                            }

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("准备下载配方，工单:{0}send", SetFormula.WorkOrderNo.Trim()));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            listFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "SetValue":                                                                 //设定重量   DinWord
                            if (isKeyMeteringRun)
                            {
                                // SetValue × 1000 × 10^DecimalDigit, floored and then sent through
                                // Convert10To16. For example, 0.0125 with DecimalDigit 1 gives
                                // 12.5 × 10 = 125.
                                FpSetValue.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(SetFormula.SetValue * 1000 * decimal.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte * 4) });
                            }
                            else
                            {
                                FpSetValue_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(SetFormula.SetValue * 1000 * decimal.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte * 4) });
                            }

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("准备下载配方，工单:{0},原料号:{1},设定重量:{2} send", SetFormula.WorkOrderNo, SetFormula.MaterialNo, SetFormula.SetValue * 1000));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            listFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "Peel":                                                                    //去皮  DinWord
                            // The tare point is written through FpPeel or FpPeel_Next according to
                            // the running path, so its completion reaches the matching handler.
                            if (isKeyMeteringRun)
                            {
                                // MeteringFlag is 0 when FpDownloadON_WriteSeriesDataComplete
                                // starts a batch, and 1 when MeterJudge moves on to the next
                                // material. Convert10To16 formats it to Byte × 4.
                                FpPeel.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address,  new string[] { Function.GetIns().Convert10To16(MeteringFlag, device.Byte * 4) });
                            }
                            else
                            {
                                FpPeel_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address,  new string[] { Function.GetIns().Convert10To16(MeteringFlag, device.Byte * 4) });
                            }
                            
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("准备下载配方，工单:{0},原料号:{1},去皮:{2} send", SetFormula.WorkOrderNo, SetFormula.MaterialNo, MeteringFlag));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            listFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "BucketNo":                                                                  //原料号  string
                            if (isKeyMeteringRun)
                            {
                                FpBucketNo.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, Function.GetIns().ConvertStringToASCII(new string[] { SetFormula.MaterialNo.Trim() }, device.Byte * 4, device.Step));
                            }
                            else
                            {
                                // Only the Next path adds the material name in parentheses. For
                                // example, MaterialNo "A1" with MaterialName "Resin" is written as
                                // "A1(Resin)".
                                FpBucketNo_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, Function.GetIns().ConvertStringToASCII(new string[] { SetFormula.MaterialNo.Trim() + "(" + SetFormula.MaterialName.Trim() + ")" }, device.Byte * 4, device.Step) );
                            }

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("准备下载配方，工单:{0},原料号:{1} send", SetFormula.WorkOrderNo, SetFormula.MaterialNo));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            listFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "Batch":                                                                    //批次   DinWord
                            if (isKeyMeteringRun)
                            {
                                // The planned batch comes from the schedule entry msScaleStart,
                                // not from the material.
                                FpPlanBatch.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(msScaleStart.Batch, device.Byte * 4) });
                            }
                            else
                            {
                                FpPlanBatch_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(msScaleStart.Batch, device.Byte * 4) });
                            }

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("准备下载配方，工单:{0},原料号:{1},批次:{2} send", SetFormula.WorkOrderNo, SetFormula.MaterialNo, msScaleStart.Batch));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            listFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "CurrentBatch":                                                          //当前批次  DinWord
                            if (isKeyMeteringRun)
                            {
                                // The current batch also comes from the schedule entry.
                                FpCurrentBatch.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(msScaleStart.CurrentBatch, device.Byte * 4) });
                            }
                            else
                            {
                                FpCurrentBatch_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(msScaleStart.CurrentBatch, device.Byte * 4) });
                            }

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("准备下载配方，工单:{0},原料号:{1},当前批次:{2} send", SetFormula.WorkOrderNo, SetFormula.MaterialNo, msScaleStart.CurrentBatch));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            listFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "OverproofUp":                                                                    //超差上限  DinWord
                            if (isKeyMeteringRun)
                            {
                                // Same scaling as SetValue: OverproofUp × 1000 × 10^DecimalDigit,
                                // floored.
                                FpOverproofUp.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(SetFormula.OverproofUp * 1000 * decimal.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte * 4) });
                            }
                            else
                            {
                                FpOverproofUp_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(SetFormula.OverproofUp * 1000 * decimal.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte * 4) });
                            }

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("准备下载配方，工单:{0},原料号:{1},上限:{2} send", SetFormula.WorkOrderNo, SetFormula.MaterialNo, SetFormula.OverproofUp * 1000));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            listFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "OverproofDown":                                                              //超差下限   DinWord
                            if (isKeyMeteringRun)
                            {
                                // Same scaling for the lower tolerance.
                                FpOverproofDown.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(SetFormula.OverproofDown * 1000 * decimal.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte * 4) });
                            }
                            else
                            {
                                FpOverproofDown_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(SetFormula.OverproofDown * 1000 * decimal.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte * 4) });
                            }

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("准备下载配方，工单:{0},原料号:{1},下限:{2} send", SetFormula.WorkOrderNo, SetFormula.MaterialNo, SetFormula.OverproofDown * 1000));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            listFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        // Other titles in the Formula group are neither written nor tracked, so
                        // they never hold up completion.
                        default:
                            break;
                    }
                }

                //等待超时计数完成后进行确认写入，如果成功则回到No.4.1.1，无应答则回到No.4.1
                //（10秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // Up to 100 checks of 100 ms, about 10 s, for every written point to be
                    // confirmed.
                    int num = 0;
                    while (num * 100 < 10000)
                    {
                        if (isDownload)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();
                // On timeout, DownLoadFormula reruns in the background with the same arguments.
                // The rerun clears listFormula and writes every point again.
                if (!isDownload)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            DownLoadFormula(MeteringFlag, isKeyMeteringRun);
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 下载配方 SeriesData
        /// </summary>
        void FpFormula_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 写入配方详细资料完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                arrLog = new ArrayList();
                foreach (var item in pointValue.Keys)
                {
                    arrLog.Add("" + StationName + " 下载配方  " + item + " " + pointValue[item]);
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCData, StationName);

                // Only the first key of the reported dictionary is matched. An empty dictionary
                // makes First() throw into the catch, and a key that matches no entry changes
                // nothing.
                var temp = listFormula.Where(ia => ia.IO_Address == "" + pointValue.First().Key + "").FirstOrDefault();

                if (temp != null)
                {
                    temp.isSetComplete = true;
                }

                // When no pending entry is left, the download is complete, and the waiting
                // DownLoadFormula returns.
                if (listFormula.Where(isc => isc.isSetComplete == false).Count() == 0)
                {
                    isDownload = true;

                    try
                    {
                        //写入当前配方到PLC
                        FormulaModel SetFormula = null;

                        //状态为DownLoad的原料就是当前需要计量的原料
                        if (MicroScaleMS_Old.qMSScaleSchedulingModels != null && MicroScaleMS_Old.qMSScaleSchedulingModels.Count > 0)
                        {
                            ScaleSchedulingNotify msScaleStart = MicroScaleMS_Old.qMSScaleSchedulingModels.ElementAt(0);

                            if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0)
                            {
                                // Repeats DownLoadFormula's selection rule, so it finds the
                                // material just written as long as the queue head has not changed.
                                SetFormula = msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == ManualPC.MaterialMeteringStateEnum.DownLoad).FirstOrDefault();

                                if (SetFormula != null)
                                {
                                    // Metering marks the material as the one on the scale.
                                    // GetUpLoadData and MeterJudge later look for exactly this
                                    // state.
                                    SetFormula.MaterialMeteringState = ManualPC.MaterialMeteringStateEnum.Metering;
                                    isWeighting = true;

                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("PC 写入配方详细资料成功，工单:{0},原料号:{1},状态: Metering", SetFormula.WorkOrderNo, SetFormula.MaterialNo));
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                                }
                                else
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("PC 写入配方详细资料成功，抓取写入配方信息为空SetFormula = null");
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                                }
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("PC 写入配方详细资料成功， msScaleStart.listOutsideFormulaModels == null");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 写入配方详细资料成功， qMSScaleSchedulingModels == null");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                        }
                        // Releases the download handshake, which leads to DownloadOFF.
                        DownLoadFormulaRequest();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 下载配方 SeriesData（下一原料）
        /// </summary>
        void FpFormula_Next_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                foreach (var item in pointValue.Keys)
                {
                    arrLog.Add("" + StationName + " 下载配方  " + item + " " + pointValue[item]);
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCData, StationName);

                // Same completion counting as the first-material handler, on the shared
                // listFormula.
                var temp = listFormula.Where(ia => ia.IO_Address == "" + pointValue.First().Key + "").FirstOrDefault();

                if (temp != null)
                {
                    temp.isSetComplete = true;
                }

                // When the last point is confirmed, the DownLoadFormula call waiting in MeterJudge
                // returns.
                if (listFormula.Where(isc => isc.isSetComplete == false).Count() == 0)
                {
                    isDownload = true;

                    try
                    {
                        //写入当前配方到PLC
                        FormulaModel SetFormula = null;

                        //状态为DownLoad的原料就是当前需要计量的原料
                        if (MicroScaleMS_Old.qMSScaleSchedulingModels != null && MicroScaleMS_Old.qMSScaleSchedulingModels.Count > 0)
                        {
                            ScaleSchedulingNotify msScaleStart = MicroScaleMS_Old.qMSScaleSchedulingModels.ElementAt(0);

                            if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0)
                            {
                                SetFormula = msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == ManualPC.MaterialMeteringStateEnum.DownLoad).FirstOrDefault();

                                if (SetFormula != null)
                                {
                                    // Marks the next material Metering. Unlike the first-material
                                    // handler, this one leaves isWeighting unchanged.
                                    SetFormula.MaterialMeteringState = ManualPC.MaterialMeteringStateEnum.Metering;

                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("PC 写入配方详细资料成功，工单:{0},原料号:{1},状态: Metering", SetFormula.WorkOrderNo, SetFormula.MaterialNo));
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                                }
                                else
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("PC 写入配方详细资料成功，抓取写入配方信息为空SetFormula = null");
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                                }
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("PC 写入配方详细资料成功， msScaleStart.listOutsideFormulaModels == null");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 写入配方详细资料成功， qMSScaleSchedulingModels == null");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                        }
                        // The next material is written while the upload exchange is still open, so
                        // the upload handshake is released only after the new formula is
                        // confirmed.
                        DataUpLoadRequest();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// Blanks the HMI formula at batch end. Text points get " " and number points get 0,
        /// written through the Clean writers, and the method waits up to 10 s for
        /// FpCleanFormula_WriteSeriesDataComplete to see every address confirmed. On timeout it
        /// reruns itself in the background. It is called from H_DataUpLoad_RequestActionComplete
        /// before UpLoadOFF.
        /// </summary>
        void DownLoadCleanFormula()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("清空人机配方显示");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Cleared first; only the clean completion handler sets it back to true.
                isCleanFormula = false;

                //插入配方相关信息
                var group = deviceService.listGroups.Where(n => n.Name == "Formula").FirstOrDefault();

                //初始化队列
                listCleanFormula.Clear();

                // Each of the eight titles adds a pending entry keyed by address to
                // listCleanFormula. If the group is missing, group.listDevices throws into the
                // catch.
                foreach (var device in group.listDevices)
                {
                    switch (device.Title)
                    {
                        case "CurrentWorkCommand":                                                        //当前工单号  string
                            // A single space is converted with the same ASCII packing used for the
                            // real work order number.
                            FpCleanWorkOrderNo.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, Function.GetIns().ConvertStringToASCII(new string[] { " " }, device.Byte * 4, device.Step));

                            listCleanFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "SetValue":                                                                 //设定重量   DinWord
                            // Zero formatted by Convert10To16 to Byte × 4.
                            FpCleanSetValue.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(0, device.Byte * 4) });

                            listCleanFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "Peel":                                                                    //去皮  DinWord
                            FpCleanPeel.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(0, device.Byte * 4) });

                            listCleanFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "BucketNo":                                                                  //原料号  string
                            FpCleanBucketNo.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, Function.GetIns().ConvertStringToASCII(new string[] { " " }, device.Byte * 4, device.Step));

                            listCleanFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "Batch":                                                                    //批次   DinWord
                            FpCleanPlanBatch.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(0, device.Byte * 4) });

                            listCleanFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "CurrentBatch":                                                          //当前批次  DinWord
                            FpCleanCurrentBatch.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(0, device.Byte * 4) });

                            listCleanFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "OverproofUp":                                                                    //超差上限  DinWord
                            FpCleanOverproofUp.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(0, device.Byte * 4) });

                            listCleanFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "OverproofDown":                                                              //超差下限   DinWord
                            FpCleanOverproofDown.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteRegister, device.IO_Address, new string[] { Function.GetIns().Convert10To16(0, device.Byte * 4) });

                            listCleanFormula.Add(new FormulaSetComplete { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        default:
                            break;
                    }
                }

                //等待超时计数完成后进行确认写入，如果成功则回到No.4.1.1，无应答则回到No.4.1
                //（10秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // Up to 100 checks of 100 ms, about 10 s.
                    int num = 0;
                    while (num * 100 < 10000)
                    {
                        if (isCleanFormula)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();
                // On timeout, the clean is rerun in the background with a new pending list, while
                // the caller goes on to UpLoadOFF.
                if (!isCleanFormula)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            DownLoadCleanFormula();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 清空配方 SeriesData
        /// </summary>
        void FpCleanFormula_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Matches only the first reported address; an empty dictionary throws into the
                // catch.
                var temp = listCleanFormula.Where(ia => ia.IO_Address == "" + pointValue.First().Key + "").FirstOrDefault();

                if (temp != null)
                {
                    temp.isSetComplete = true;
                }

                // Once every clean entry is confirmed, the waiting DownLoadCleanFormula returns.
                if (listCleanFormula.Where(isc => isc.isSetComplete == false).Count() == 0)
                {
                    isCleanFormula = true;

                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 清空人机配方显示，写入成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// Completion flag for DownLoadFormula's wait, shared by both formula handlers.
        /// </summary>
        bool isDownload = true;

        /// <summary>
        /// Completion flag for DownLoadCleanFormula's wait.
        /// </summary>
        bool isCleanFormula = true;

        /// <summary>
        /// Pending-address list for the current formula download; each entry's isSetComplete is set
        /// by a formula handler.
        /// </summary>
        List<FormulaSetComplete> listFormula;

        /// <summary>
        /// The eight first-material writers; each reports to FpFormula_WriteSeriesDataComplete.
        /// </summary>
        FatekProtocol FpCurrentWorkCommand;                                       //当前工单号  string

        FatekProtocol FpSetValue;                                                //设定重量   DinWord

        FatekProtocol FpPeel;                                                   //去皮  DinWord

        FatekProtocol FpBucketNo;                                              //原料号  string

        FatekProtocol FpPlanBatch;                                            //批次   DinWord

        FatekProtocol FpCurrentBatch;                                        //当前批次  DinWord

        FatekProtocol FpOverproofUp;                                        //超差上限  DinWord

        FatekProtocol FpOverproofDown;                                     //超差下限   DinWord




        /// <summary>
        /// The eight Next writers; each reports to FpFormula_Next_WriteSeriesDataComplete.
        /// </summary>
        FatekProtocol FpCurrentWorkCommand_Next;                                       //当前工单号  string

        FatekProtocol FpSetValue_Next;                                                //设定重量   DinWord

        FatekProtocol FpPeel_Next;                                                   //去皮  DinWord

        FatekProtocol FpBucketNo_Next;                                              //原料号  string

        FatekProtocol FpPlanBatch_Next;                                            //批次   DinWord

        FatekProtocol FpCurrentBatch_Next;                                        //当前批次  DinWord

        FatekProtocol FpOverproofUp_Next;                                        //超差上限  DinWord

        FatekProtocol FpOverproofDown_Next;                                     //超差下限   DinWord

        /// <summary>
        /// Pending-address list for the current HMI clean, separate from listFormula so the two
        /// exchanges do not confirm each other.
        /// </summary>
        List<FormulaSetComplete> listCleanFormula;

        /// <summary>
        /// The eight Clean writers; each reports to FpCleanFormula_WriteSeriesDataComplete.
        /// </summary>
        FatekProtocol FpCleanWorkOrderNo;                                       //当前工单号  string

        FatekProtocol FpCleanSetValue;                                                //设定重量   DinWord

        FatekProtocol FpCleanPeel;                                                   //去皮  DinWord

        FatekProtocol FpCleanBucketNo;                                              //原料号  string

        FatekProtocol FpCleanPlanBatch;                                            //批次   DinWord

        FatekProtocol FpCleanCurrentBatch;                                        //当前批次  DinWord

        FatekProtocol FpCleanOverproofUp;                                        //超差上限  DinWord

        FatekProtocol FpCleanOverproofDown;                                     //超差下限   DinWord




        /// <summary>
        /// Reader whose completion handler, FpUpLoadData_ReadSeriesDataComplete, stores the weight
        /// and runs MeterJudge.
        /// </summary>
        FatekProtocol FpUpLoadData;

        /// <summary>
        /// Completion flag for GetUpLoadData's wait.
        /// </summary>
        bool isWeighingComplete = true;

        /// <summary>
        /// 获取计量完成的数据
        /// </summary>
        void GetUpLoadData()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 开始获取称量的详细数据");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Cleared before the read so only this read's result ends the wait.
                isWeighingComplete = false;

                // Reads the GetWeighings group's "Weighings" block for its configured Length. If
                // the group is missing, .listDevices throws into the catch.
                var upLoadData = deviceService.listGroups.Where(n => n.Name == "GetWeighings").FirstOrDefault().listDevices
                                                    .Where(t => t.Title == "Weighings").FirstOrDefault();

                FpUpLoadData.ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ReadRegister, upLoadData.IO_Address, upLoadData.Length);

                //等待超时计数完成后进行确认写入，如果成功则回到No.5.1.2，无应答则回到No.5.1
                //（10秒超时）
                Task taskOverTime = new Task(() =>
                {
                    // Up to 100 checks of 100 ms, about 10 s.
                    int num = 0;
                    while (num * 100 < 10000)
                    {
                        if (isWeighingComplete)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        num++;
                    }
                });
                taskOverTime.Start();
                taskOverTime.Wait();
                taskOverTime.Dispose();

                // No result: GetUpLoadData reruns in the background and issues the read again.
                if (!isWeighingComplete)
                {
                    System.ComponentModel.BackgroundWorker bk = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        bk.DoWork += (send, args) =>
                        {
                            GetUpLoadData();
                        };
                        bk.RunWorkerCompleted += (send, args) =>
                        {
                            bk.Dispose();
                        };
                        bk.RunWorkerAsync();
                    }
                    finally
                    {
                        bk.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// Stores the weighed value and decides what comes next. Each returned address is looked up
        /// in the ConduitNo group. Only the point titled "01" is used, and its scaled value is
        /// written to the material currently in Metering. MeterJudge then runs whether or not such
        /// a point was found.
        /// </summary>
        void FpUpLoadData_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 读取称量的详细数据 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                // Set first so the waiting GetUpLoadData returns.
                isWeighingComplete = true;

                // If the ConduitNo group is missing, the loop below throws into the outer catch
                // and MeterJudge is not reached.
                var conduitNo = deviceService.listGroups.Where(n => n.Name == "ConduitNo").FirstOrDefault();

                //一个称量数据上传，一个导管号数据上传
                foreach (var item in pointValue.Keys)
                {
                    //工单工艺记录单字段：通道号
                    foreach (var device in conduitNo.listDevices)
                    {
                        // Only the first device with a matching address is handled; the break
                        // below leaves the inner loop.
                        if (item == device.IO_Address)
                        {
                            try
                            {
                                switch (device.Title)
                                {
                                    case "01":

                                        if (MicroScaleMS_Old.qMSScaleSchedulingModels != null && MicroScaleMS_Old.qMSScaleSchedulingModels.Count > 0)
                                        {
                                            ScaleSchedulingNotify msScaleStart = MicroScaleMS_Old.qMSScaleSchedulingModels.ElementAt(0);

                                            if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0)
                                            {
                                                // The target is the first material, in MaterialNo
                                                // order, that is in Metering. Normally that is the
                                                // one whose formula was last confirmed.
                                                var SetFormula = msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo)
                                                                               .Where(w => w.MaterialMeteringState == ManualPC.MaterialMeteringStateEnum.Metering)
                                                                               .FirstOrDefault();

                                                if (SetFormula != null)
                                                {
                                                    // Same scaling as the live weight: the raw value
                                                    // divided by 10^DecimalDigit. For example,
                                                    // DecimalDigit 3 turns a raw 12500 into 12.5.
                                                    SetFormula.WeighingValue = decimal.Parse(Function.GetIns().Convert16To10(pointValue[item]).ToString()) / decimal.Parse("1".PadRight(device.DecimalDigit + 1, '0'));

                                                    arrLog = new ArrayList();
                                                    arrLog.Add(string.Format("PC获取重量完成：工单{0},物料编号{1},称量重量{2}", SetFormula.WorkOrderNo, SetFormula.MaterialNo, SetFormula.WeighingValue));
                                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                                                }
                                                else
                                                {
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("PC获取重量完成，SetFormula == null");
                                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                                                }
                                            }
                                            else
                                            {
                                                arrLog = new ArrayList();
                                                arrLog.Add("PC获取重量完成，msScaleStart.listOutsideFormulaModels == null");
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
                                            }
                                        }
                                        else
                                        {
                                            arrLog = new ArrayList();
                                            arrLog.Add("PC获取重量完成，qMSScaleSchedulingModels == null");
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                                        }


                                        break;
                                    default:
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
                            }
                            break;
                        }
                    }
                }
                // Runs even if no "01" address was returned; the Metering material then keeps its
                // earlier WeighingValue.
                MeterJudge();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 称量判断方法
        /// </summary>
        void MeterJudge()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("MeterJudge");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                if (MicroScaleMS_Old.qMSScaleSchedulingModels != null && MicroScaleMS_Old.qMSScaleSchedulingModels.Count > 0)
                {
                    ScaleSchedulingNotify msScaleStart = MicroScaleMS_Old.qMSScaleSchedulingModels.ElementAt(0);

                    if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0)
                    {
                        //获取当前计量状态的原料
                        var CompleteFormula = msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == ManualPC.MaterialMeteringStateEnum.Metering).FirstOrDefault();

                        // No material in Metering: nothing is completed, and only the upload
                        // handshake is released.
                        if (CompleteFormula == null)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("获取计量完成胶料详细信息CompleteFormula，CompleteFormula==null");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            DataUpLoadRequest();
                        }
                        else
                        {
                            // The result is final once the state is MeterComplete. No later
                            // selection in this class picks a MeterComplete material.
                            CompleteFormula.MaterialMeteringState = ManualPC.MaterialMeteringStateEnum.MeterComplete;
                            isWeighting = false;

                            arrLog = new ArrayList();
                            arrLog.Add("称量信息：");
                            arrLog.Add(string.Format("工单：{0}；设定批次：{1}；当前批次：{2}；物料编号：{3}；设定值：{4}；称量值：{5}；称量状态: MeterComplete"
                                , CompleteFormula.WorkOrderNo
                                , CompleteFormula.Batch
                                , CompleteFormula.CurrentBatch
                                , CompleteFormula.MaterialNo
                                , CompleteFormula.SetValue
                                , CompleteFormula.WeighingValue));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            //判断当前批次的原料称量是否完成
                            arrLog = new ArrayList();
                            // What follows depends on whether any material is still in DownLoad.
                            arrLog.Add("判断下一次的计量");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                            //当前批次物料全部计量完成
                            if (msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == ManualPC.MaterialMeteringStateEnum.DownLoad).Count() == 0)
                            {
                                // No material left in DownLoad: the batch is over.
                                arrLog = new ArrayList();
                                arrLog.Add("当前批次结束");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                                // Must be set before DataUpLoadRequest, so that its request-off
                                // handler blanks the HMI and the UpLoadOFF completion raises
                                // WorkOrderBatchCompplete.
                                isWorkOrderBatchComplete = true;

                                // After the release, PCReadyOFF and SystemReset each block for up
                                // to 5 s in turn, and the auto-end handshake is started last.
                                DataUpLoadRequest();

                                //交握END PCReady OFF
                                PCReadyOFF();

                                SystemReset();
                                WorkCommandAutoEndStartRun();
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("当前批次未完成，开始下一原料配方下载");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                                // More materials remain: the display shows the next one before its
                                // formula is written. DownLoadFormula(1, false) then writes it
                                // with tare flag 1 through the Next writers.
                                if (MicroScaleMS_Old.qMSScaleSchedulingModels != null && MicroScaleMS_Old.qMSScaleSchedulingModels.Count > 0)
                                {
                                    msScaleStart = MicroScaleMS_Old.qMSScaleSchedulingModels.ElementAt(0);

                                    if (msScaleStart.listOutsideFormulaModels != null && msScaleStart.listOutsideFormulaModels.Count > 0)
                                    {
                                        FormulaModel msFormula = msScaleStart.listOutsideFormulaModels.OrderBy(ob => ob.MaterialNo).Where(w => w.MaterialMeteringState == ManualPC.MaterialMeteringStateEnum.DownLoad).FirstOrDefault();

                                        // The list was just found to contain a DownLoad material,
                                        // so msFormula is expected to be non-null. Weights are
                                        // shown × 1000 and rounded to one decimal. For example, a
                                        // SetValue of 0.01234 shows 12.3, and the tolerances show
                                        // as "up / down".
                                        RealTimeValueMS.msWorkOrderMeteringNotify.MaterialNo = msFormula.MaterialNo;
                                        RealTimeValueMS.msWorkOrderMeteringNotify.MaterialWeight = Math.Round(msFormula.SetValue * 1000, 1).ToString();
                                        RealTimeValueMS.msWorkOrderMeteringNotify.Overproof = Math.Round(msFormula.OverproofUp * 1000, 1) + " / " + Math.Round(msFormula.OverproofDown * 1000, 1);
                                    }
                                }

                                //下一个原材料下载
                                DownLoadFormula(1, false);
                            }
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("MeterJudge()方法中，qMSScaleSchedulingModels.listOutsideFormulaModels = null");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                        // An empty or null material list still releases the upload handshake so
                        // the PLC exchange can finish.
                        DataUpLoadRequest();
                    }

                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("MeterJudge()方法中，qMSScaleSchedulingModels = null");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                    // An empty or null queue likewise only releases the upload handshake.
                    DataUpLoadRequest();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// 工单自动结束交握请求
        /// </summary>
        public void WorkCommandAutoEndStartRun()
        {
            try
            {
                // Called from MeterJudge at batch end, and public so it can be started from
                // elsewhere. Nothing happens if the handshake object was never created.
                if (H_WorkCommandAutoEnd != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工单自动结束交握启动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);

                    // Starts the PC-initiated auto-end handshake. Its completion is
                    // H_WorkCommandAutoEnd_DeviceActionComplete.
                    H_WorkCommandAutoEnd.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }

        /// <summary>
        /// Only logs that the auto-end handshake finished. No state in this class changes on
        /// completion.
        /// </summary>
        void H_WorkCommandAutoEnd_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工单自动结束交握讯号成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.ManualPCInfo, StationName);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, LogType.XMLError);
            }
        }
    }
}
