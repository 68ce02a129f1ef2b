/*
 * Drives one weighing station's PLC through FatekProtocol, the handshake classes and the
 * multi-point read and write classes. The constructor picks the device by StationName and resolves
 * every point group by name. It then starts background loops for the connection probe, the
 * real-time block read, the manual-screen read and the weigh-confirm read, and runs one reset.
 * Public methods queue PLC writes on tasks; each write's completion callback stops a Dountdown and
 * raises an event, and countdown expiry repeats the same write. Some steps chain: reset points
 * then the Restart handshake, formula or barcode writes then the download handshake, and the
 * PLC-requested rotation's ON and OFF writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceService.Handshake;
using System.Data;
using Common;
using System.Data.SqlClient;
using AutoScale.Model;
using DeviceService;
using System.ComponentModel;
using DeviceService.NetWork;
using System.Threading;
using AutoScale.Business.Common.SystemClass;
using System.Windows;
using LogType = Common.Log.LogType;
using PLCRespondHandler = DeviceService.NetWork.ReceiveEvent.PLCRespondHandler;

namespace AutoScale.Business.CustomScale
{
    /// <summary>
    /// 计量主要逻辑
    /// </summary>
    public class SemiScale
    {
        #region 全局变量

        /// <summary>
        /// 设备代号
        /// </summary>
        public string StationName = "SemiScale06";

        /// <summary>
        /// 运行日志
        /// </summary>
        private ArrayList arrLog;

        /// <summary>
        /// device servier object
        /// </summary>
        private DeviceService.Device.DeviceService deviceService;

        /// <summary>
        /// PLC 连接状态标志
        /// </summary>
        private DeviceService.FatekProtocol FpConnectionStatus;

        /// <summary>
        /// 系统复归
        /// </summary>
        private DeviceService.Device.Group RestartGroup;
        /// <summary>
        /// 系统复归交握
        /// </summary>
        private PCRequestHandshake H_Restart;
        /// <summary>
        /// 系统复归 点位集合
        /// </summary>
        private DeviceService.Device.Group SystemResetGroup;
        /// <summary>
        /// 系统复归 Value
        /// </summary>
        private MoreDeviceWrite SystemResetValue;

        /// <summary>
        /// 暂停
        /// </summary>
        private DeviceService.FatekProtocol FpPCPause;
        /// <summary>
        /// 倒计时
        /// </summary>
        private Dountdown DountdownPCPause;
        // <summary>
        /// 是否暂停
        /// </summary>
        private bool isPause = false;

        /// <summary>
        /// 手自动
        /// </summary>
        private DeviceService.FatekProtocol FpPCAutoManual;
        /// <summary>
        /// 倒计时
        /// </summary>
        private Dountdown DountdownPCAutoManual;

        /// <summary>
        /// 自动
        /// </summary>
        private bool isAM = false;

        /// <summary>
        /// 报警点位集合
        /// </summary>
        private DeviceService.Device.Group gAlarm;

        /// <summary>
        /// PLC交握点位集合
        /// </summary>
        private DeviceService.Device.Group gHandshake;

        /// <summary>
        /// PLC操作信号点位集合
        /// </summary>
        private DeviceService.Device.Group gPCControl;

        /// <summary>
        /// 读写点位值
        /// </summary>
        private MoreDeviceRead RealTimeReadValue;

        #region 工单

        /// <summary>
        /// 工单启动组名
        /// </summary>
        private DeviceService.Device.Group WOMeteringStartGroup;

        /// <summary>
        /// 工单启动交握
        /// </summary>
        private PCRequestHandshake H_WOMeteringStart;

        #endregion

        #region 配方下载

        /// <summary>
        /// 配方下载点位集合
        /// </summary>
        private DeviceService.Device.Group FormulaGroup;
       
        /// <summary>
        /// 下载工位
        /// </summary>
        private DeviceService.FatekProtocol FpDownloadStaionNo;
        /// <summary>
        /// 下载料门
        /// </summary>
        private DeviceService.FatekProtocol FpDownloadDoorNo;
        /// <summary>
        /// 下载倒计时
        /// </summary>
        private Dountdown DountdownFormula;

        /// <summary>
        /// 配方下载点位集合
        /// </summary>
        private DeviceService.Device.Group FormulaDownloadGroup;
        /// <summary>
        /// 配方下载交握
        /// </summary>
        private PCRequestHandshake H_FormulaDownload;

        /// <summary>
        /// 计量启动标志
        /// </summary>
        private bool isWeightingRun = false;

        #endregion

        #region 系统状态旗标

        /// <summary>
        /// 系统状态旗标
        /// </summary>
        private DeviceService.Device.Group SystemStatusFlagGroup;

        /// <summary>
        /// 系统状态旗标
        /// </summary>
        private DeviceService.FatekProtocol FpSystemStatusFlag;

        /// <summary>
        /// 下载倒计时
        /// </summary>
        private Dountdown DountdownSystemStatusFlag;

        /// <summary>
        /// Holds the last flag passed to WriteSystemStatusFlag. It starts at -1 until the first
        /// call. The write-complete handler reports this field, not the value in the reply, so if
        /// two writes overlap the event carries the later request for both completions.
        /// </summary>
        int statusflag = -1;

        #endregion

        #region 原料称量状态信号指示灯

        /// <summary>
        /// 原料称量状态信号指示灯
        /// </summary>
        private DeviceService.Device.Group WeighingLightGroup;

        /// <summary>
        /// 原料称量状态信号指示灯
        /// </summary>
        private DeviceService.FatekProtocol FpWeighingLight;

        /// <summary>
        /// 倒计时
        /// </summary>
        private Dountdown DountdownWeighingLight;

        /// <summary>
        /// 原料称量状态信号指示灯
        /// </summary>
        private WeighingLightSignalEnum _weighingLightSignal;
        #endregion

        #region 确认称量完成讯号

        /// <summary>
        /// 确认称量完成讯号点位集合
        /// </summary>
        private DeviceService.Device.Group gWeightConfirmRealTimeValue;
        /// <summary>
        /// PLC
        /// </summary>
        private DeviceService.FatekProtocol fpWeightConfirmRealTimeValue;

        #endregion

        #region 10工位旋转

        /// <summary>
        /// 交握写入ON
        /// </summary>
        private bool isDownloadON = true;
        /// <summary>
        /// 交握写入OFF
        /// </summary>
        private bool isDownloadOFF = true;
        /// <summary>
        /// 交握  PLC
        /// </summary>
        private PLCRepuestHandshake PrhBatchStationRotate;
        /// <summary>
        /// 交握写入
        /// </summary>
        private DeviceService.FatekProtocol FpBatchStationRotateON;
        /// <summary>
        /// 交握写入
        /// </summary>
        private DeviceService.FatekProtocol FpBatchStationRotateOFF;

        /// <summary>
        /// 点位组
        /// </summary>
        private DeviceService.Device.Group BStationRotateGroup;
        /// <summary>
        /// 交握
        /// </summary>
        private PCRequestHandshake H_BStationRotate;

        #endregion

        #region 60工位关门

        /// <summary>
        /// 点位组
        /// </summary>
        private DeviceService.Device.Group MStationCloseDoorGroup;
        /// <summary>
        /// 交握
        /// </summary>
        private PCRequestHandshake H_MStationCloseDoor;

        #endregion

        #region 手动画面

        /// <summary>
        /// 手动画面 监控点位集合
        /// </summary>
        private DeviceService.Device.Group gMStationManualReal;
        /// <summary>
        /// 需读取参数 List 
        /// </summary>
        private List<string> listMStationManualReal = new List<string>();

        /// <summary>
        /// 手动画面 写入点位集合
        /// </summary>
        private DeviceService.Device.Group gMStationManual;

        /// <summary>
        /// PLC 读取
        /// </summary>
        private FatekProtocol FpMStationParamRead;
        /// <summary>
        /// PLC 写入
        /// </summary>
        private FatekProtocol FpMStationParamWrite;
        /// <summary>
        /// PLC 写入
        /// </summary>
        private DeviceService.FatekProtocol FpMStationPositWrite;
        /// <summary>
        /// PLC 写入
        /// </summary>
        private DeviceService.FatekProtocol FpMStationFeedinWrite;

        /// <summary>
        /// 倒计时
        /// </summary>
        private Dountdown DountdownMStationParamWrite;
        /// <summary>
        /// 倒计时
        /// </summary>
        private Dountdown DountdownMStationPositWrite;
        /// <summary>
        /// 倒计时
        /// </summary>
        private Dountdown DountdownMStationFeedinWrite;

        #endregion

        #region 10工位手动画面

        /// <summary>
        /// 点位组
        /// </summary>
        private DeviceService.Device.Group gBStationManual;
        /// <summary>
        /// PLC 写入
        /// </summary>
        private DeviceService.FatekProtocol FpBStationPositWrite;

        /// <summary>
        /// 倒计时
        /// </summary>
        private Dountdown DountdownBStationPositWrite;

        #endregion

        #region 设备参数设定

        /// <summary>
        /// 设备参数设定点位集合
        /// </summary>
        private DeviceService.Device.Group StationParamGroup;

        /// <summary>
        /// 设置
        /// </summary>
        private FatekProtocol FpStationParam;

        #endregion

        #region 报警

        /// <summary>
        /// 报警点位集合
        /// </summary>
        private DeviceService.Device.Group gPCAlarm;
        /// <summary>
        /// PLC
        /// </summary>
        private DeviceService.FatekProtocol FpPCAlarm;
        /// <summary>
        /// 倒计时
        /// </summary>
        private Dountdown DountdownPCAlarm;
        /// <summary>
        /// 报警标志
        /// </summary>
        private bool isPCAlarm = false;

        #endregion

        #region 扫描

        /// <summary>
        /// 扫描点位集合
        /// </summary>
        private DeviceService.Device.Group BarcodeScaningGroup;
        /// <summary>
        /// PLC
        /// </summary>
        private DeviceService.FatekProtocol FpBarcodeScaning;

        /// <summary>
        /// 日志名称
        /// </summary>
        private string bLogName = "BarcodeScanning";

        /// <summary>
        /// 扫描上次记录值
        /// </summary>
        private Dictionary<string, int> dicValues = new Dictionary<string, int>();
        
        #endregion

        /// <summary>
        /// PCRuning
        /// </summary>
        private DeviceService.Device.Group gPCRuning;
        /// <summary>
        /// PLC
        /// </summary>
        private DeviceService.FatekProtocol FpPCRuning;
        /// <summary>
        /// 倒计时
        /// </summary>
        private Dountdown DountdownPCRuning;
        /// <summary>
        /// PCRuning
        /// </summary>
        private bool isPCRuning = false;

        #endregion

        #region 构造函数

        /// <summary>
        /// Initializes a new instance of the <see cref="SemiScale" /> class.
        /// </summary>
        public SemiScale()
        {
            try
            {
                // In SixtyDozen mode the device is looked up as SemiScale60. Every other
                // FunctionType keeps SemiScale06. The choice also gives the name passed to the
                // handshakes built in InitLoad that take StationName.
                if (Mtd.FunctionType == (int)FormulaFunctionTypeEnum.SixtyDozen)
                    this.StationName = "SemiScale60";

                //获取设备服务
                this.deviceService = LoadDeviceXml.listDeviceServices_1.Where(N => N.Name == this.StationName).FirstOrDefault();
                // When no configured device has this name the constructor stops here. No group,
                // protocol object, countdown or loop is created. Later public calls then either
                // skip their work on a null check, as SystemResetOFF and WOMeteringStartRun do, or
                // throw inside their own try blocks and are only logged.
                if (this.deviceService == null)
                    return;

                //初始化加载
                this.InitLoad();

                // The background work starts only after InitLoad has filled the fields it uses.
                // Each of the five calls below starts its own task or worker and returns at once,
                // so this outer task ends almost immediately while the loops it started keep
                // running.
                Task task = new Task(() =>
                    {
                        // Starts the endless loopback probe that keeps PLCState, and through it
                        // EConnectionRealTime, up to date.
                        this.TestPLCState();

                        // Starts the endless read of the RealTime group. Its callback feeds the
                        // alarm and PC control events and the Start and Request flags of the
                        // PLC-requested rotation handshake.
                        this.GetRealTimeReadValue();

                        // Starts the manual-screen poll. It runs in every mode, not only
                        // SixtyDozen, because the call does not depend on FunctionType.
                        this.GetMStationRealTimeParam();

                        // Runs one reset at startup. It zeroes every SystemReset point, then runs
                        // the Restart handshake, which finally raises ESystemReset.
                        this.SystemResetOFF();

                        // Starts the weigh-confirm poll. It stops at once when the
                        // RealTimeWeightConfirm group is missing or has no devices.
                        this.GetWeightConfirmRealTimeValue();
                    });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 初始化加载
        /// </summary>
        private void InitLoad()
        {
            // The connection probe is set up first. TestPLCState depends on FpConnectionStatus and
            // on the loopback handler attached in this step.
            this.InitLoadPLCConnectionState();

            //系统复归
            this.InitLoadSystemReset();

            //系统暂停
            this.InitLoadPause();

            //系统手自动
            this.InitLoadAM();

            //出始化加载 工单启动 交握
            this.InitLoadWOMeteringStart();

            //出始化加载 配方下载 交握
            this.InitLoadFormulaDownload();

            //系统状态旗标
            this.InitLoadystemStatusFlag();

            //原料称量状态信号指示灯
            this.InitLoadWeighingLight();

            //实时值读取 初始化
            this.InitLoadRealTime();

            //精脱秤 确认称量完成讯号
            this.InitLoadWeightConfirmRealTime();

            //出始化加载 10门 旋转 交握
            this.InitLoadaBatchStationRotate();
            // Two separate rotation mechanisms are built here. The first answers a request raised
            // by the PLC and tracked from the Handshake block. The second is a PC-initiated
            // request on the BStationRotate points. Both end by raising EBatchStationRotate.
            this.InitLoadBStationRotate();

            //手动画面
            this.InitLoadMStationParam();

            //手动画面 10工位
            this.InitLoadBStationParam();

            //设备参数设定
            this.InitLoadStationParamGroup();

            //出始化加载 60门
            if (Mtd.FunctionType == (int)FormulaFunctionTypeEnum.SixtyDozen)
            {
                // The close-door handshake exists only in SixtyDozen mode. In other modes
                // H_MStationCloseDoor stays null.
                this.InitLoadMStationCloseDoor();
            }

            //初始化加载 PC 报警
            this.InitLoadPCAlarm();

            //初始化加载 扫描
            this.InitLoadBarcodeScanning();
            
            //初始化 PCRuning
            this.InitLoadPCRuning();
        }

        #endregion

        #region PLC 连接状态标志

        #region 全局变量

        /// <summary>
        /// PLC 状态
        /// </summary>
        private bool _PLCState = false;

        /// <summary>
        /// 是否回应
        /// </summary>
        private bool isState = false;

        /// <summary>
        /// 发出一次讯号--等待时间
        /// </summary>
        private int sleepTime = 0;

        #endregion

        /// <summary>
        /// 事件
        /// </summary>
        public event RealTimeStateEventArgs EConnectionRealTime;

        /// <summary>
        /// 初始化加载
        /// </summary>
        private void InitLoadPLCConnectionState()
        {
            try
            {
                this.FpConnectionStatus = new FatekProtocol();
                this.FpConnectionStatus.LoopBackComplete += new PLCRespondHandler(FpConnectionStatus_LoopBackComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 发形测试讯号
        /// </summary>
        private void TestPLCState()
        {
            try
            {
                // Runs for the life of the process. Each round sends one loopback frame, then
                // waits for FpConnectionStatus_LoopBackComplete to set isState.
                Task task = new Task(() =>
                    {
                        while (true)
                        {
                            Thread.Sleep(this.sleepTime);

                            // isState is cleared before sending, so a reply that belongs to an
                            // earlier round cannot count for this one.
                            this.isState = false;

                            GC.Collect();

                            // Sends CommandCode.PLCMonitor with fixed text. Any reply that carries
                            // at least one point marks the PLC as reachable.
                            this.FpConnectionStatus.LoopBack(this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo, CommandCode.PLCMonitor, "ABC");

                            this.sleepTime = 5000;

                            //超时时间
                            for (int i = 0; i * 100 < 5000; i++)
                            {
                                // The wait runs i from 0 to 49 and checks isState every 100 ms, so
                                // a reply has about 5000 ms to arrive. A full round is therefore
                                // the 5000 ms pause plus up to 5000 ms of waiting.
                                if (isState)
                                {
                                    break;
                                }

                                Thread.Sleep(100);
                            }

                            // Only a missed reply drives the state to false here. A received reply
                            // has already set it to true inside the callback.
                            if (!isState)
                            {
                                this.isPLCStateChange(false);
                            }
                        }
                    });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// Fps the connection status_ loop back complete.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="pointValue">The point value.</param>
        private void FpConnectionStatus_LoopBackComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // A reply with no points is ignored. isState stays false, the wait loop times out
                // and the state goes to false.
                if (pointValue.Count > 0)
                {
                    this.isState = true;

                    this.isPLCStateChange(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// PLC状态 改变方法
        /// </summary>
        /// <param name="isConnection">if set to <c>true</c> [is connection].</param>
        private void isPLCStateChange(bool isConnection)
        {
            try
            {
                // Goes through the PLCState setter, so the change check and the event stay in one
                // place.
                this.PLCState = isConnection;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// PLC状态改变，只会通过 isPLCStateChange 方法改变
        /// </summary>
        public bool PLCState
        {
            get { return this._PLCState; }
            set
            {
                // Equal values are ignored, so subscribers see only transitions. Starting from
                // false, the states true, true, false raise the event twice: once with true and
                // once with false.
                if (this._PLCState != value)
                {
                    this._PLCState = value;

                    // The event runs on whichever thread set the state, either the probe task or
                    // the thread that delivered the loopback reply.
                    if (this.EConnectionRealTime != null)
                        this.EConnectionRealTime(value);
                }
            }
        }
        #endregion

        #region 系统复归

        #region 全局变量

        /// <summary>
        /// 事件
        /// </summary>
        public event SystemResetEventArgs ESystemReset;

        #endregion

        #region PLC读写方法

        /// <summary>
        /// 初始化加载 PLC 读取跟心信号
        /// </summary>
        private void InitLoadSystemReset()
        {
            try
            {
                // Restart and SystemReset are looked up by name. If SystemReset is missing, the
                // foreach below throws and SystemResetValue stays null, so SystemResetOFF then
                // writes nothing and no ESystemReset follows.
                this.RestartGroup = this.deviceService.listGroups.Where(g => g.Name == "Restart").FirstOrDefault();

                //交握请求讯号信号
                this.H_Restart = new PCRequestHandshake(this.RestartGroup, "", this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                // This handshake is the last step of the reset chain, and its completion raises
                // ESystemReset.
                this.H_Restart.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_Restart_DeviceActionComplete);

                this.SystemResetGroup = this.deviceService.listGroups.Where(g => g.Name == "SystemReset").FirstOrDefault();

                List<MoreDeviceValue> listValue = new List<MoreDeviceValue>();
                MoreDeviceValue value;
                // Builds one write entry per reset point, holding Length copies of "0". A point of
                // Length 3 is written as 0,0,0.
                foreach (DeviceService.Device.Device device in this.SystemResetGroup.listDevices)
                {
                    value = new MoreDeviceValue();
                    value.IO_Address = device.IO_Address;
                    value.DataType = device.DataType;
                    //写入值
                    value.Value = new string[device.Length];

                    // 暂时没有值 先初始为0
                    for (int i = 0; i < device.Length; i++)
                    {
                        value.Value[i] = "0";
                    }

                    listValue.Add(value);
                }

                // The write list is built once and reused by every SystemResetOFF call. That is
                // why it carries fixed zeros and no caller input.
                this.SystemResetValue = new MoreDeviceWrite(listValue, this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);

                //操作完成事件
                this.SystemResetValue.DeviceActionComplete += SystemResetValue_DeviceActionComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 复归点位值
        /// </summary>
        public void SystemResetOFF()
        {
            // Runs on a BackgroundWorker, so the call returns at once. The completion of the point
            // write starts the Restart handshake; this method does not.
            using (BackgroundWorker backgroundWorker = new BackgroundWorker())
            {
                //外围线程代表工作线程
                backgroundWorker.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        // SystemResetValue is null when InitLoadSystemReset failed. In that case
                        // nothing is written and the chain never reaches ESystemReset.
                        if (SystemResetValue != null)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("功能点位复归开始");
                            Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                            // Dispose is called and the same object is then written again.
                            // GetRealTimeReadValue does the same to its reader before each read.
                            SystemResetValue.Dispose();

                            SystemResetValue.WriteMixedValue();
                        }
                    };

                //外围线程代表完成函数
                backgroundWorker.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                {
                    backgroundWorker.Dispose();
                };
                backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// 功能点位复归完成
        /// </summary>
        /// <param name="moreDeviceValue">The more device value.</param>
        private void SystemResetValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("功能点位复归完成，准备复归交握");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                // The Restart handshake starts only after every reset point has been written, so
                // the PLC sees the zeroed points before the request.
                this.RestartRun();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 复归交裎
        /// </summary>
        private void RestartRun()
        {
            // The handshake runs on a new task, so this write-complete callback returns without
            // waiting for the handshake to finish.
            Task task = new Task(() =>
                {
                    try
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add("复归交握讯号启动");
                        Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                        if (this.H_Restart != null)
                            this.H_Restart.DeviceAction();
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                    }
                });
            task.Start();
        }

        /// <summary>
        /// 复归交裎完成
        /// </summary>
        /// <param name="ActionEventArgs">The <see cref="NetActionEventArgs" /> instance containing the event data.</param>
        private void H_Restart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("复归交握讯号完成");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                // ESystemReset takes no arguments. It only marks the end of the chain:
                // SystemResetOFF, the zero writes, SystemResetValue_DeviceActionComplete,
                // RestartRun, then this handler.
                if (this.ESystemReset != null)
                    this.ESystemReset();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        #endregion
        #endregion

        #region 暂停

        #region 全局变量

        /// <summary>
        /// 暂停通知
        /// </summary>
        public event PCPauseEventArgs EPCPause;

        #endregion

        #region PLC读写方法

        /// <summary>
        /// 初始化加载 PLC 暂停
        /// </summary>
        private void InitLoadPause()
        {
            try
            {
                // The write completion is the success path for MPause. It stops the countdown and
                // raises EPCPause.
                this.FpPCPause = new FatekProtocol();
                this.FpPCPause.WriteSeriesDataComplete += new PLCRespondHandler(FpPCPause_WriteSeriesDataComplete);

                // The countdown is built with 1000. If it expires before
                // FpPCPause_WriteSeriesDataComplete stops it, its handler calls MPause again with
                // the requested value.
                this.DountdownPCPause = new Dountdown(1000);
                this.DountdownPCPause.TimeElapsedComplete += DountdownPCPause_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// PC暂停/继续
        /// </summary>
        /// <param name="value">The value.</param>
        public void MPause(bool value)
        {
            try
            {
                // MPause returns before the PLC is written. isPause, set inside the task, is the
                // value later reported by EPCPause.
                Task task = new Task(() =>
                    {
                        try
                        {
                            this.isPause = value;

                            // The Paused point is found by Title in the PCControl group, which
                            // InitLoadRealTime loads. If either is missing, the code below throws
                            // into the catch and isPause becomes true.
                            DeviceService.Device.Device t_Device = this.gPCControl.listDevices.Where(t => t.Title == "Paused").FirstOrDefault();
                            // A one-element series: "1" for a pause request and "0" for resume.
                            string[] value1 = { value ? "1" : "0" };

                            // The countdown is armed before the write is sent, so a fast reply
                            // that stops it cannot arrive before it has started.
                            this.DountdownPCPause.Start(new object[] { value });

                            this.FpPCPause.WriteSeriesData(this.deviceService.IP,
                                                  this.deviceService.Port,
                                                  this.deviceService.StationNo,
                                                  CommandCode.Response,
                                                  t_Device.IO_Address,
                                                  value1);

                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("暂停：{0} send", value ? "1" : "0"));
                            Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                        }
                        catch (Exception ex)
                        {
                            // Any exception leaves isPause at true, whatever value was requested.
                            // The outer catch at 892 does the same if the task cannot even be
                            // created.
                            this.isPause = true;

                            Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                        }
                    });

                task.Start();
            }
            catch (Exception ex)
            {
                this.isPause = true;

                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入暂停完成
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="pointValue">The point value.</param>
        private void FpPCPause_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Stopping the countdown first keeps it from firing a retry for a write that has
                // already succeeded.
                this.DountdownPCPause.Stop();

                // EPCPause reports isPause, the last requested value. It is not read back from
                // pointValue.
                if (this.EPCPause != null)
                    this.EPCPause(this.isPause);

                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("暂停:{0} 成功", this.isPause ? "ON" : "OFF"));
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入暂停失败
        /// </summary>
        /// <param name="ActionEventArgs">倒计时事件</param>
        private void DountdownPCPause_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // The countdown hands back the array given to Start. Only a one-element array, the
                // requested bool, triggers a retry. Each retry arms a new countdown, so retries
                // repeat until a write completes.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("暂停写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    this.MPause((bool)ActionEventArgs[0]);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #endregion

        #region 手自动

        #region PLC读写方法

        /// <summary>
        /// 初始化加载 PLC 手自动
        /// </summary>
        private void InitLoadAM()
        {
            try
            {
                // Auto and manual mode share one protocol object. It reports through
                // WriteMixedDataComplete because both points go out in a single mixed write.
                this.FpPCAutoManual = new FatekProtocol();
                this.FpPCAutoManual.WriteMixedDataComplete += new PLCRespondHandler(FpPCAutoManual_WriteMixedDataComplete);

                // The countdown is built with 1000. On expiry its handler repeats MAuto_Maunal
                // with the same value.
                this.DountdownPCAutoManual = new Dountdown(1000);
                this.DountdownPCAutoManual.TimeElapsedComplete += DountdownPCAutoManual_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// PC自动／手动
        /// </summary>
        /// <param name="value">The value.</param>
        public void MAuto_Maunal(bool value)
        {
            try
            {
                Task task = new Task(() =>
                    {
                        try
                        {
                            // isAM is only used for the success log line. No event is raised for
                            // this mode change.
                            this.isAM = value;

                            // Auto and Manual are two separate PCControl points. They are written
                            // together so the PLC never receives one without the other.
                            DeviceService.Device.Device t_AAuto = this.gPCControl.listDevices.Where(t => t.Title == "Auto").FirstOrDefault();
                            DeviceService.Device.Device t_AManu = this.gPCControl.listDevices.Where(t => t.Title == "Manual").FirstOrDefault();

                            string[,] value1 = new string[2, 2];

                            // Each row is an address followed by its value. true writes Auto=1 and
                            // Manual=0; false writes Auto=0 and Manual=1.
                            if (value)
                            {
                                value1[0, 0] = t_AAuto.IO_Address;
                                value1[0, 1] = "1";
                                value1[1, 0] = t_AManu.IO_Address;
                                value1[1, 1] = "0";
                            }
                            else
                            {
                                value1[0, 0] = t_AAuto.IO_Address;
                                value1[0, 1] = "0";
                                value1[1, 0] = t_AManu.IO_Address;
                                value1[1, 1] = "1";
                            }

                            // The countdown is armed before sending, and it keeps the requested
                            // bool for the retry in DountdownPCAutoManual_TimeElapsedComplete.
                            this.DountdownPCAutoManual.Start(new object[] { value });

                            this.FpPCAutoManual.WriteMixedData(this.deviceService.IP,
                                                      this.deviceService.Port,
                                                      this.deviceService.StationNo,
                                                      CommandCode.Write,
                                                      value1);

                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("手自动：{0} send", value ? "1" : "0"));
                            Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                        }
                        catch (Exception ex)
                        {
                            // On an exception isAM is forced to true, so a later success log
                            // reports ON.
                            this.isAM = true;
                            Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                        }
                    });
                task.Start();
            }
            catch (Exception ex)
            {
                this.isAM = true;
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入手自动完成
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="pointValue">The point value.</param>
        private void FpPCAutoManual_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Unlike the pause path, a successful write only stops the countdown and logs.
                this.DountdownPCAutoManual.Stop();

                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("手自动:{0} 成功", this.isAM ? "ON" : "OFF"));
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入手自动失败
        /// </summary>
        /// <param name="ActionEventArgs">倒计时事件</param>
        private void DountdownPCAutoManual_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // A retry happens only when the countdown returns exactly the one bool it was
                // started with.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("手自动写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    //写入失败 再次调用
                    this.MAuto_Maunal((bool)ActionEventArgs[0]);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #endregion

        #region 实时值读取

        #region 全局变量

        /// <summary>
        /// 对象锁
        /// </summary>
        private static object LockRealTimeReadValue = new object();

        /// <summary>
        /// 实时值通知
        /// </summary>
        public event RealTimeValueEventArgs EAlarmRealTime;

        /// <summary>
        /// 实时值通知
        /// </summary>
        public event RealTimeValueEventArgs EPCControlRealTime;

        /// <summary>
        /// 实时值通知
        /// </summary>
        public event RealTimeValueEventArgs EPCAlarmRealTime;

        #endregion

        #region PLC 读写方法
        /// <summary>
        /// 初始化加载 实时值读取
        /// </summary>
        private void InitLoadRealTime()
        {
            try
            {
                // These four groups map addresses to devices for the callback below. gPCControl
                // and gPCAlarm are also used by the pause, auto/manual and PC-alarm writes, so
                // those writes fail if this method fails.
                this.gAlarm = this.deviceService.listGroups.Where(g => g.Name == "Alarm").ToList().FirstOrDefault();
                this.gHandshake = this.deviceService.listGroups.Where(g => g.Name == "Handshake").ToList().FirstOrDefault();
                this.gPCControl = this.deviceService.listGroups.Where(g => g.Name == "PCControl").ToList().FirstOrDefault();
                this.gPCAlarm = this.deviceService.listGroups.Where(g => g.Name == "PCAlarm").ToList().FirstOrDefault();

                // The RealTime group lists the blocks to read. Each device's Title selects how its
                // returned values are decoded. The titles handled are Handshake, Alarm, PCControl
                // and PCAlarm; any other title is read but ignored.
                DeviceService.Device.Group group = this.deviceService.listGroups.Where(g => g.Name == "RealTime").ToList().FirstOrDefault();

                List<MoreDeviceValue> value = new List<MoreDeviceValue>();
                MoreDeviceValue readValue;

                // Copies each block's address, type, byte width, decimal digits, length, step and
                // title into a read request. IsComplete starts false for every block.
                foreach (DeviceService.Device.Device d in group.listDevices)
                {
                    readValue = new MoreDeviceValue();
                    readValue.IO_Address = d.IO_Address;
                    readValue.DataType = d.DataType;
                    readValue.Byte = d.Byte;
                    readValue.DecimalDigit = d.DecimalDigit;
                    readValue.IsComplete = false;
                    readValue.Length = d.Length;
                    readValue.Step = d.Step;
                    readValue.Title = d.Title;

                    value.Add(readValue);
                }

                // A single reader for all blocks is reused by the loop in GetRealTimeReadValue,
                // and its results all arrive in one completion handler.
                this.RealTimeReadValue = new MoreDeviceRead(value, this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);

                //读取操作完成事件
                this.RealTimeReadValue.DeviceActionComplete += new MoreDeviceRead.DeviceActionEventArgs(RealTimeReadValue_DeviceActionComplete);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 获取实时值 
        /// </summary>
        private void GetRealTimeReadValue()
        {
            try
            {
                Task task = new Task(() =>
                {
                    // An endless loop that issues one read of every block, then sleeps 1000 ms.
                    // Results come back through RealTimeReadValue_DeviceActionComplete, not from
                    // this call.
                    while (true)
                    {
                        // Dispose is called on the reader before each read, and the same reader is
                        // used straight after.
                        this.RealTimeReadValue.Dispose();

                        this.RealTimeReadValue.GetMoreDeviceValue();

                        Thread.Sleep(1000);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 监控操作完成
        /// </summary>
        /// <param name="moreDeviceValue">The more device value.</param>
        private void RealTimeReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                // The lock object is static, so this callback is serialized across every SemiScale
                // instance, not only within this station.
                lock (LockRealTimeReadValue)
                {
                    foreach (MoreDeviceValue value in moreDeviceValue)
                    {
                        // A block with a null AddressValue is skipped, and no event is raised for
                        // it in this cycle.
                        if (value.AddressValue != null)
                        {
                            string address;

                            switch (value.Title)
                            {
                                #region 交握数据
                                // Handshake block: each returned address is matched to a device in
                                // the Handshake group, and the device Title picks which
                                // PrhBatchStationRotate flag is set.
                                case "Handshake":   
                                    #region
                                    try
                                    {
                                        foreach (string key in value.AddressValue.Keys)
                                        {
                                            address = key;

                                            foreach (DeviceService.Device.Device t_Device in this.gHandshake.listDevices)
                                            {
                                                if (t_Device.IO_Address == address)
                                                {
                                                    switch (t_Device.Title)
                                                    {
                                                        #region BatchStationRotateStart
                                                        case "BatchStationRotateStart":
                                                            if (this.PrhBatchStationRotate != null)
                                                            {
                                                                // Only "1" sets the flag. "0" or any other text
                                                                // clears it. The flag is rewritten on every read,
                                                                // not only when it changes.
                                                                this.PrhBatchStationRotate.Start = value.AddressValue[address] == "1" ? true : false;
                                                            }
                                                            break;
                                                        #endregion

                                                        #region BatchStationRotateRequest
                                                        case "BatchStationRotateRequest":
                                                            if (this.PrhBatchStationRotate != null)
                                                            {
                                                                this.PrhBatchStationRotate.Request = value.AddressValue[address] == "1" ? true : false;
                                                            }
                                                            break;
                                                        #endregion


                                                        default:
                                                            break;
                                                    }

                                                    // The search stops at the first device with this
                                                    // address, so if two Handshake devices share an
                                                    // address only the first is updated.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                                    }
                                    #endregion
                                    break;
                                #endregion

                                #region 报警数据
                                // Alarm block: builds a ClientHandle-to-bool map from every Alarm
                                // device whose address matches. EAlarmRealTime receives the whole
                                // map on every read, whether or not anything changed.
                                case "Alarm":
                                    #region
                                    try
                                    {
                                        Dictionary<int, bool> dicValue = new Dictionary<int, bool>();

                                        foreach (string key in value.AddressValue.Keys)
                                        {
                                            address = key;

                                            foreach (DeviceService.Device.Device t_Device in this.gAlarm.listDevices)
                                            {
                                                DeviceService.Device.Device d = t_Device;

                                                if (d.IO_Address == address)
                                                {
                                                    // Dictionary.Add throws if two matching devices
                                                    // share a ClientHandle. The catch then drops this
                                                    // block's event for the cycle, and later blocks in
                                                    // the list are still handled.
                                                    dicValue.Add(d.ClientHandle, value.AddressValue[address] == "1" ? true : false);
                                                }
                                            }
                                        }

                                        // The event is raised even when the map is empty, for
                                        // example when no returned address matched an Alarm
                                        // device.
                                        if (this.EAlarmRealTime != null)
                                            this.EAlarmRealTime(dicValue);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                                    }
                                    break;
                                #endregion
                                #endregion

                                #region PLC操作信号
                                // PCControl block: the same mapping as the alarm block, against
                                // the PCControl group, and its map goes to EPCControlRealTime.
                                case "PCControl":
                                    #region
                                    try
                                    {
                                        Dictionary<int, bool> dicValue = new Dictionary<int, bool>();

                                        foreach (string key in value.AddressValue.Keys)
                                        {
                                            address = key;

                                            foreach (DeviceService.Device.Device t_Device in this.gPCControl.listDevices)
                                            {
                                                DeviceService.Device.Device d = t_Device;

                                                if (d.IO_Address == address)
                                                {
                                                    dicValue.Add(d.ClientHandle, value.AddressValue[address] == "1" ? true : false);
                                                }
                                            }
                                        }

                                        // Subscribers get the raw state of the control bits. It is
                                        // the PLC's view, not the isPause or isAM fields set by
                                        // MPause and MAuto_Maunal.
                                        if (this.EPCControlRealTime != null)
                                            this.EPCControlRealTime(dicValue);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                                    }
                                    break;
                                #endregion
                                #endregion

                                #region PC报警
                                // PCAlarm block: the same mapping against the PCAlarm group, the
                                // group that also holds the point WritePCAlarm sets.
                                case "PCAlarm":
                                    #region
                                    try
                                    {
                                        Dictionary<int, bool> dicValue = new Dictionary<int, bool>();

                                        foreach (string key in value.AddressValue.Keys)
                                        {
                                            address = key;

                                            foreach (DeviceService.Device.Device t_Device in this.gPCAlarm.listDevices)
                                            {
                                                DeviceService.Device.Device d = t_Device;

                                                if (d.IO_Address == address)
                                                {
                                                    dicValue.Add(d.ClientHandle, value.AddressValue[address] == "1" ? true : false);
                                                }
                                            }
                                        }

                                        if (this.EPCAlarmRealTime != null)
                                            this.EPCAlarmRealTime(dicValue);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                                    }
                                    break;
                                #endregion
                                #endregion
                                // Blocks with any other title are read every cycle but produce no
                                // event.
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #endregion

        #region 工单

        /// <summary>
        /// 工单计量启动完成事件
        /// </summary>
        public event DeviceActionEventArgs EWOMeteringStartComplete;

        #region 常规方法
        /// <summary>
        /// 出始化加载 工单启动 交握
        /// </summary>
        private void InitLoadWOMeteringStart()
        {
            try
            {
                // The WOMeteringStart group and StationName are given to PCRequestHandshake. The
                // handshake is started by DeviceAction and reports through DeviceActionComplete.
                this.WOMeteringStartGroup = this.deviceService.listGroups.Where(g => g.Name == "WOMeteringStart").FirstOrDefault();

                //工单交握请求讯号信号
                this.H_WOMeteringStart = new PCRequestHandshake(this.WOMeteringStartGroup, this.StationName, this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                this.H_WOMeteringStart.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_WOMeteringStart_DeviceActionComplete);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 工单启动交握 操作完成
        /// </summary>
        /// <param name="ActionEventArgs">The <see cref="NetActionEventArgs" /> instance containing the event data.</param>
        private void H_WOMeteringStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("工单计量启动交握完成");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                //工单计量启动完成事件
                if (EWOMeteringStartComplete != null)
                {
                    // Raised with no arguments once the work-order start handshake completes.
                    EWOMeteringStartComplete();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }


        /// <summary>
        /// 工单交握
        /// </summary>
        public void WOMeteringStartRun()
        {
            try
            {
                // When the handshake was never built, for example because the group lookup failed,
                // the call is ignored and nothing is logged.
                if (this.H_WOMeteringStart != null)
                {
                    // DeviceAction runs on a task, so the caller returns at once and learns the
                    // result only from EWOMeteringStartComplete.
                    Task task = new Task(() =>
                        {
                            try
                            {
                                this.arrLog = new ArrayList();
                                this.arrLog.Add("工单计量启动开始交握");
                                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                                H_WOMeteringStart.DeviceAction();
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                            }
                        });

                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }

        }

        #endregion

        #endregion

        #region 配方下载

        /// <summary>
        /// 计量时 配方下载启动完成事件
        /// </summary>
        public event DeviceActionEventArgs EFormulaDownloadComplete;

        #region 工位料桶号写入
        /// <summary>
        /// 出始化加载 配方下载 交握
        /// </summary>
        private void InitLoadFormulaDownload()
        {
            try
            {
                //配方下载点位集合
                this.FormulaGroup = this.deviceService.listGroups.Where(n => n.Name == "Formula").FirstOrDefault();
               
                //下载工位
                this.FpDownloadStaionNo = new FatekProtocol();
                // Write completion moves the download on: FpDownload_WriteSeriesDataComplete stops
                // the countdown and starts the download handshake.
                this.FpDownloadStaionNo.WriteSeriesDataComplete += new PLCRespondHandler(FpDownload_WriteSeriesDataComplete);
                //下载料门
                this.FpDownloadDoorNo = new FatekProtocol();
                this.FpDownloadDoorNo.WriteSeriesDataComplete += new PLCRespondHandler(FpDownload_WriteSeriesDataComplete);
                // This countdown is built with 5000, against 1000 for the other writes. Both
                // formula write paths arm it, and on expiry it resends the whole formula detail.
                this.DountdownFormula = new Dountdown(5000);
                this.DountdownFormula.TimeElapsedComplete += DountdownFormula_TimeElapsedComplete;

                //配方下载交握
                this.FormulaDownloadGroup = this.deviceService.listGroups.Where(g => g.Name == "FormulaDownload").FirstOrDefault();
                //配方下载交握请求讯号信号
                this.H_FormulaDownload = new PCRequestHandshake(this.FormulaDownloadGroup, this.StationName, this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                // Completion of this handshake is where the weighing path and the barcode path
                // part, according to isWeightingRun.
                this.H_FormulaDownload.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_FormulaDownload_DeviceActionComplete);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入配方详细数据
        /// </summary>
        /// <param name="formulaDetailModel"></param>
        public void WriteFormulaDetail(FormulaDetailModel formulaDetailModel)
        {
            try
            {
                Task task = new Task(() =>
                   {
                       try
                       {
                           // The write depends on Mtd.FunctionType. SixtyDozen writes station and
                           // door, SmallB writes the bucket number, and any other type writes
                           // nothing and arms no countdown.
                           if (Mtd.FunctionType == (int)FormulaFunctionTypeEnum.SixtyDozen)
                           {
                               // WriteFormulaDetailSixty starts its own task, so this task ends
                               // right after handing the work over.
                               this.WriteFormulaDetailSixty(formulaDetailModel);
                           }
                           else if (Mtd.FunctionType == (int)FormulaFunctionTypeEnum.SmallB)
                           {
                               // A null model is ignored in SmallB mode. In SixtyDozen mode the
                               // same check happens inside WriteFormulaDetailSixty.
                               if (formulaDetailModel != null)
                               {
                                   //料桶号 序号
                                   DeviceService.Device.Device t_Device = this.FormulaGroup.listDevices.Where(w => w.Title == "BucketNo").FirstOrDefault();
                                   // A missing BucketNo point skips the write silently, with no
                                   // countdown and no log.
                                   if (t_Device != null)
                                   {
                                       string[] value = new string[0];

                                       value = new string[] { Function.GetIns().Convert10To16((int)(Convert.ToDouble(formulaDetailModel.BucketNo) * Math.Pow(10, t_Device.DecimalDigit)), t_Device.Byte) };

                                       // The countdown is armed with the whole model, so a timeout
                                       // can call WriteFormulaDetail again with the same data.
                                       this.DountdownFormula.Start(new object[] { formulaDetailModel });

                                       //写入数据
                                       this.FpDownloadStaionNo.WriteSeriesData(this.deviceService.IP,
                                                             this.deviceService.Port,
                                                             this.deviceService.StationNo,
                                                             CommandCode.Download,
                                                             t_Device.IO_Address,
                                                             value);

                                       // The send is logged with work order, material, point
                                       // title, address and length.
                                       this.arrLog = new ArrayList();
                                       this.arrLog.Add(string.Format(" 工单:{0}; 原料:{1}; 配方属性:{2}; 点位:{3}; 长度:{4}; 值:{5}; send"
                                                        , formulaDetailModel.WorkOrderNo
                                                        , formulaDetailModel.MaterialNo
                                                        , t_Device.Title
                                                        , t_Device.IO_Address
                                                        , t_Device.Length
                                                        , string.Join(",", value)[0]));

                                       Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                                   }
                               }
                           }
                       }
                       catch (Exception ex)
                       {
                           Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                       }
                   });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入配方详细数据写入60门
        /// </summary>
        /// <param name="formulaDetailModel"></param>
        public void WriteFormulaDetailSixty(FormulaDetailModel formulaDetailModel)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        // A null model writes nothing and arms no countdown.
                        if (formulaDetailModel != null)
                        {
                            // StationNo and BucketDoorNo are looked up by Title. Only t_Station
                            // must exist for the write to go out.
                            DeviceService.Device.Device t_Station = this.FormulaGroup.listDevices.Where(w => w.Title == "StationNo").FirstOrDefault();
                            DeviceService.Device.Device t_BucketDoor = this.FormulaGroup.listDevices.Where(w => w.Title == "BucketDoorNo").FirstOrDefault();

                            if (t_Station != null)
                            {
                                string[] value = new string[0];

                                // Both numbers use t_Station's DecimalDigit and Byte. With
                                // DecimalDigit 0, station 12 and door 3 become 12 and 3. They are
                                // sent as one two-value series starting at the StationNo address.
                                value = new string[] 
                                { 
                                    Function.GetIns().Convert10To16((int)(Convert.ToDouble(formulaDetailModel.BucketStation) * Math.Pow(10, t_Station.DecimalDigit)), t_Station.Byte),
                                    Function.GetIns().Convert10To16((int)(Convert.ToDouble(formulaDetailModel.BucketDoor) * Math.Pow(10, t_Station.DecimalDigit)), t_Station.Byte)
                                };

                                // On expiry the handler calls WriteFormulaDetail, not this method,
                                // so a retry checks FunctionType again before resending.
                                this.DountdownFormula.Start(new object[] { formulaDetailModel });

                                //写入数据
                                this.FpDownloadStaionNo.WriteSeriesData(this.deviceService.IP,
                                                      this.deviceService.Port,
                                                      this.deviceService.StationNo,
                                                      CommandCode.Download,
                                                      t_Station.IO_Address,
                                                      value);

                                this.arrLog = new ArrayList();
                                this.arrLog.Add(string.Format(" 工单:{0}; 原料:{1}; 配方属性:{2}; 点位:{3}; 长度:{4}; 值:{5}; send"
                                                 , formulaDetailModel.WorkOrderNo
                                                 , formulaDetailModel.MaterialNo
                                                 , t_Station.Title + "," + t_BucketDoor.Title
                                                 , t_Station.IO_Address + "," + t_BucketDoor.IO_Address
                                                 , t_Station.Length + "," + t_BucketDoor.Length
                                                 , string.Join(",", value)[0]));

                                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入成功事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDownload_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                this.arrLog = new ArrayList();

                // Logs every returned address and value before the countdown is stopped.
                foreach (string key in pointValue.Keys)
                {
                    this.arrLog.Add(" 下载配方  " + key + " " + pointValue[key]);
                }

                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                // Stopping the countdown here keeps a timeout retry from resending a formula that
                // has already been written.
                this.DountdownFormula.Stop();

                try
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("PC 写入配方详细资料成功");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    // true marks the weighing path, so the handshake completion raises
                    // EFormulaDownloadComplete.
                    this.FormulaDownloadRun(true);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入失败 倒数结束时间事件处理
        /// </summary>
        /// <param name="ActionEventArgs">倒计时事件 工单数据</param>
        private void DountdownFormula_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // Only the one-element array holding the model triggers a retry.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("配方写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    //写入失败 再次调用
                    this.WriteFormulaDetail((FormulaDetailModel)ActionEventArgs[0]);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        #endregion

        #region 交握
        /// <summary>
        /// 配方下载交握开始
        /// </summary>
        /// <param name="_isWeightingRun">计量启动标志</param>
        public void FormulaDownloadRun(bool _isWeightingRun = true)
        {
            try
            {
                // Without a handshake object the call is ignored, and isWeightingRun keeps its
                // previous value.
                if (this.H_FormulaDownload != null)
                {
                    // isWeightingRun is one shared flag, read when the handshake completes. If a
                    // weighing download and a barcode download overlap, the last call decides
                    // which branch the completion takes.
                    this.isWeightingRun = _isWeightingRun;

                    Task task = new Task(() =>
                        {
                            try
                            {
                                this.arrLog = new ArrayList();
                                this.arrLog.Add("配方下载开始交握");
                                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                                // DeviceAction runs on its own task, so neither caller, the
                                // formula write callback nor the barcode write callback, waits for
                                // the handshake.
                                this.H_FormulaDownload.DeviceAction();
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                            }
                        });

                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 配方下载交握 操作完成
        /// </summary>
        /// <param name="ActionEventArgs">The <see cref="NetActionEventArgs" /> instance containing the event data.</param>
        private void H_FormulaDownload_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // true (weighing, from FpDownload_WriteSeriesDataComplete) raises
                // EFormulaDownloadComplete. false (scanning, from
                // FpBarcodeScaning_WriteMixedDataComplete) only logs.
                if (this.isWeightingRun)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("计量时 配方下载交握完成");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    //配方下载完成事件
                    if (EFormulaDownloadComplete != null)
                    {
                        EFormulaDownloadComplete();
                    }
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("扫码时 配方下载交握完成");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #endregion

        #region 系统状态旗标

        /// <summary>
        /// 系统状态旗标通知
        /// </summary>
        public event SystemStatusFlagEventArgs ESystemStatusFlag;
        #region 常规方法

        /// <summary>
        /// 初始化加载 系统状态旗标
        /// </summary>
        private void InitLoadystemStatusFlag()
        {
            try
            {
                // The SystemStatusFlag group must exist for WriteSystemStatusFlag. If it is
                // missing, each call throws inside its task and is only logged.
                this.SystemStatusFlagGroup = this.deviceService.listGroups.Where(n => n.Name == "SystemStatusFlag").FirstOrDefault();

                this.FpSystemStatusFlag = new FatekProtocol();
                this.FpSystemStatusFlag.WriteMixedDataComplete += new PLCRespondHandler(FpSystemStatusFlag_WriteMixedDataComplete);

                // The countdown is built with 1000. Its handler rewrites the flag it was started
                // with.
                this.DountdownSystemStatusFlag = new Dountdown(1000);
                this.DountdownSystemStatusFlag.TimeElapsedComplete += DountdownSystemStatusFlag_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入系统状态旗标
        /// </summary>
        /// <param name="flag">标志</param>
        public void WriteSystemStatusFlag(int flag)
        {
            Task task = new Task(() =>
                {
                    try
                    {
                        // Stored for the success event. See the note on statusflag about
                        // overlapping calls.
                        this.statusflag = flag;

                        // If the StatusFlag point is missing, t_Device is null, the next line
                        // throws and nothing is sent or retried.
                        DeviceService.Device.Device t_Device = this.SystemStatusFlagGroup.listDevices.Where(w => w.Title == "StatusFlag").FirstOrDefault();
                        string[,] value = new string[1, 2];
                        value[0, 0] = t_Device.IO_Address;
                        // The flag is scaled by 10^DecimalDigit, cut to int and converted with the
                        // point's Byte width. A flag of 3 with DecimalDigit 0 is sent as 3, and
                        // with DecimalDigit 1 as 30.
                        value[0, 1] = Function.GetIns().Convert10To16((int)(flag * Math.Pow(10, t_Device.DecimalDigit)), t_Device.Byte);


                        // The countdown is armed with the flag before sending, so the retry can
                        // repeat it.
                        this.DountdownSystemStatusFlag.Start(new object[] { flag });

                        //写入数据
                        this.FpSystemStatusFlag.WriteMixedData(this.deviceService.IP,
                                              this.deviceService.Port,
                                              this.deviceService.StationNo,
                                              CommandCode.Write,
                                              value);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("系统状态旗标：{0} send", flag));
                        Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                    }
                });
            task.Start();
        }

        /// <summary>
        /// 写入成功事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpSystemStatusFlag_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                this.DountdownSystemStatusFlag.Stop();

                // ESystemStatusFlag reports statusflag, the last requested value, once the PLC
                // confirms the write.
                if (this.ESystemStatusFlag != null)
                    this.ESystemStatusFlag(statusflag);

                this.arrLog = new ArrayList();
                this.arrLog.Add("系统状态旗标写入成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// Runs when the countdown expires before FpSystemStatusFlag_WriteMixedDataComplete stops
        /// it. The stored flag is written again, and each retry arms a new countdown until a write
        /// completes.
        /// </summary>
        private void DountdownSystemStatusFlag_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("系统状态旗标写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    //写入失败 再次调用
                    int flag = (int)ActionEventArgs[0];

                    this.WriteSystemStatusFlag(flag);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        #endregion

        #endregion

        #region 原料称量信号状态指示灯

        /// <summary>
        /// 原料称量信号状态指示灯通知
        /// </summary>
        public event WeighingLightEventArgs EWeighingLight;
        #region 常规方法

        /// <summary>
        /// 初始化加载 原料称量信号状态指示灯
        /// </summary>
        private void InitLoadWeighingLight()
        {
            try
            {
                this.WeighingLightGroup = this.deviceService.listGroups.Where(n => n.Name == "WeighingLight").FirstOrDefault();

                this.FpWeighingLight = new FatekProtocol();
                this.FpWeighingLight.WriteSeriesDataComplete += new PLCRespondHandler(FpWeighingLight_WriteSeriesDataComplete);

                this.DountdownWeighingLight = new Dountdown(1000);
                this.DountdownWeighingLight.TimeElapsedComplete += DountdownWeighingLight_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入原料称量信号状态指示灯
        /// </summary>
        /// <param name="weighingLightSignal">标志</param>
        public void WriteWeighingLightSignal(WeighingLightSignalEnum weighingLightSignal)
        {
            Task task = new Task(() =>
            {
                try
                {
                    // Stored for EWeighingLight. The success handler reports this field, so with
                    // overlapping calls it carries the latest request.
                    this._weighingLightSignal = weighingLightSignal;

                    // Only the RedLight point is looked up. All three lamp values go out as one
                    // series starting at its address. If it is missing, nothing is written and no
                    // countdown starts.
                    DeviceService.Device.Device t_Device = this.WeighingLightGroup.listDevices.Where(w => w.Title == "RedLight").FirstOrDefault();
                    if (t_Device != null)
                    {
                        string[] value;

                        // Values are sent in the order White, Yellow, Red. WhiteLighting gives
                        // 1,0,0, YellowLighting 0,1,0 and RedLighting 0,0,1. Any other enum value
                        // turns all three off.
                        if (weighingLightSignal == WeighingLightSignalEnum.WhiteLighting)
                        {
                            value = new string[] { "1", "0", "0" };
                        }
                        else if (weighingLightSignal == WeighingLightSignalEnum.YellowLighting)
                        {
                            value = new string[] { "0", "1", "0" };
                        }
                        else if (weighingLightSignal == WeighingLightSignalEnum.RedLighting)
                        {
                            value = new string[] { "0", "0", "1" };
                        }
                        else
                        {
                            value = new string[] { "0", "0", "0" };
                        }

                        // The countdown is armed with the enum value so
                        // DountdownWeighingLight_TimeElapsedComplete can resend the same signal.
                        this.DountdownWeighingLight.Start(new object[] { weighingLightSignal });

                        //写入数据
                        this.FpWeighingLight.WriteSeriesData(this.deviceService.IP,
                                            this.deviceService.Port,
                                            this.deviceService.StationNo,
                                            CommandCode.Response,
                                            t_Device.IO_Address,
                                            value);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("原料称量状态指示灯：{0} send", (int)weighingLightSignal));
                        Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                        
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                }
            });
            task.Start();
        }

        /// <summary>
        /// 写入成功事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpWeighingLight_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Stops the countdown before raising the event, so a completed write is not
                // retried.
                this.DountdownWeighingLight.Stop();

                if (this.EWeighingLight != null)
                    this.EWeighingLight(this._weighingLightSignal);

                this.arrLog = new ArrayList();
                this.arrLog.Add("原料称量状态指示灯写入成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// Timeout handler for the weighing light. The signal passed to Start comes back as the
        /// only element and is written again.
        /// </summary>
        private void DountdownWeighingLight_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("原料称量状态指示灯写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    //写入失败 再次调用
                    WeighingLightSignalEnum weighingLightSignal = (WeighingLightSignalEnum)ActionEventArgs[0];

                    this.WriteWeighingLightSignal(weighingLightSignal);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        #endregion

        #endregion

        #region 确认称量完成讯号

        /// <summary>
        /// 确认称量完成讯号
        /// </summary>
        public event WeightConfirmEventArgs EWeightConfirm;
        #region 常规方法

        /// <summary>
        /// 初始化加载 确认称量完成讯号
        /// </summary>
        private void InitLoadWeightConfirmRealTime()
        {
            try
            {
                // If this group is missing, GetWeightConfirmRealTimeValue never starts its loop
                // and EWeightConfirm is never raised.
                this.gWeightConfirmRealTimeValue = this.deviceService.listGroups.Where(n => n.Name == "RealTimeWeightConfirm").FirstOrDefault();

                this.fpWeightConfirmRealTimeValue = new FatekProtocol();
                // Read results arrive in fpWeightConfirmRealTimeValue_ReadMixedDataComplete, which
                // sets WeightConformValue.
                this.fpWeightConfirmRealTimeValue.ReadMixedDataComplete += new PLCRespondHandler(fpWeightConfirmRealTimeValue_ReadMixedDataComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// Starts the weigh-confirm poll on a task. Values come back through the read-complete
        /// handler, not from this method.
        /// </summary>
        private void GetWeightConfirmRealTimeValue()
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        // With no group, or a group with no devices, the task ends here.
                        if (this.gWeightConfirmRealTimeValue != null && this.gWeightConfirmRealTimeValue.listDevices.Count > 0)
                        {
                            // The address list is built once before the loop and reused for every
                            // read.
                            List<string> deviceAddress = new List<string>();
                            foreach (DeviceService.Device.Device t_Device in this.gWeightConfirmRealTimeValue.listDevices)
                            {
                                deviceAddress.Add(t_Device.IO_Address);
                            }

                            // An endless loop that requests all weigh-confirm points, then sleeps
                            // 200 ms.
                            while (true)
                            {
                                this.fpWeightConfirmRealTimeValue.ReadMixedData(this.deviceService.IP,
                                    this.deviceService.Port,
                                    this.deviceService.StationNo,
                                    CommandCode.Read,
                                    deviceAddress.ToArray());
                                Thread.Sleep(200);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// Maps each returned address to its device. Only the WeightConfirm title is acted on, and
        /// only the text "1" counts as confirmed.
        /// </summary>
        void fpWeightConfirmRealTimeValue_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                foreach (string address in pointValue.Keys)
                {
                    foreach (DeviceService.Device.Device t_Device in this.gWeightConfirmRealTimeValue.listDevices)
                    {
                        if (address==t_Device.IO_Address)
                        {
                            switch (t_Device.Title)
                            {
                                case "WeightConfirm":
                                    // Any value other than "1" sets the flag to false, which
                                    // allows the next "1" to fire again.
                                    this.WeightConformValue = pointValue[address] == "1";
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
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 确认称量完成讯号标志
        /// </summary>
        private bool _WeightConformValue = false;
        /// <summary>
        /// A private edge detector: EWeightConfirm is raised only when the value changes from false
        /// to true. Reads of 0,1,1,0,1 raise it twice.
        /// </summary>
        private bool WeightConformValue
        {
            get { return _WeightConformValue; }
            set
            {
                if (_WeightConformValue!=value)
                {
                    _WeightConformValue = value;
                    // A falling edge only stores false and raises nothing.
                    if (value)
                    {
                        if (this.EWeightConfirm!=null)
                        {
                            this.EWeightConfirm();
                        }
                    }
                }
            }
        }

        #endregion

        #endregion

        #region 10工位旋转广播变更交握
        /// <summary>
        /// 10门 广播交握
        /// </summary>
        public event BatchStationRotateEventArgs EBatchStationRotate;

        #region 10门旋转
        /// <summary>
        /// 初始化加载 旋转 交握
        /// </summary>
        private void InitLoadaBatchStationRotate()
        {
            try
            {
                // The PLC-requested rotation handshake gets its Start and Request flags from the
                // Handshake block of the real-time read. Its DeviceActionComplete starts the PC's
                // ON write, and its RequestActionComplete starts the OFF write.
                this.PrhBatchStationRotate = new PLCRepuestHandshake(StationName);
                this.PrhBatchStationRotate.StartName = this.StationName;
                this.PrhBatchStationRotate.RequestName = this.StationName;
                this.PrhBatchStationRotate.DeviceActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(PrhBatchStationRotate_DeviceActionComplete);
                this.PrhBatchStationRotate.RequestActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(PrhBatchStationRotate_RequestActionComplete);

                // ON and OFF use separate protocol objects, so each write completion reaches its
                // own handler and sets its own wait flag.
                this.FpBatchStationRotateON = new FatekProtocol();
                this.FpBatchStationRotateON.WriteSeriesDataComplete += FpBatchStationRotateON_WriteSeriesDataComplete;

                this.FpBatchStationRotateOFF = new FatekProtocol();
                this.FpBatchStationRotateOFF.WriteSeriesDataComplete += FpBatchStationRotateOFF_WriteSeriesDataComplete; ;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 下载交握 PLC请求讯号
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PrhBatchStationRotate_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("PC接收到 PLC 10工位旋转交握请求讯号 ON");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                this.arrLog = new ArrayList();
                this.arrLog.Add("10工位旋转交握 PC 交握信号 ON");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                // Sequence from here: write Receive ON, wait for that write to complete, have
                // PrhBatchStationRotate watch for the request going OFF, write Receive OFF, then
                // raise EBatchStationRotate.
                this.BatchStationRotateON();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入PC交握信号为1
        /// </summary>
        private void BatchStationRotateON()
        {
            try
            {
                // The flag is cleared before the write, so the completion handler's true cannot be
                // overwritten by a reset that runs after it.
                this.isDownloadON = false;

                // Looks up the Receive point of the BatchStationRotate group on every call. A
                // missing group or device throws into the catch below and ends the sequence
                // without a retry.
                DeviceService.Device.Device device = this.deviceService.listGroups.Where(g => g.Name == "BatchStationRotate").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();

                // Sends two values, "1" and "1", as one series starting at the Receive address.
                this.FpBatchStationRotateON.WriteSeriesData(
                     this.deviceService.IP,
                     this.deviceService.Port,
                     this.deviceService.StationNo,
                     CommandCode.Response,
                    device.IO_Address,
                    new string[] { "1", "1" });

                // 等待10S  如写入成功 继续下一个命令
                Task task = new Task(() =>
                    {
                        // Checks isDownloadON every 100 ms for 100 checks, which gives the write
                        // about 10000 ms.
                        for (int i = 0; i * 100 < 10000; i++)
                        {
                            if (this.isDownloadON)
                            {
                                return;
                            }

                            Thread.Sleep(100);
                        }

                    });

                task.Start();
                // Wait blocks the calling thread for up to that time. The caller is the
                // handshake's completion callback or a retry worker.
                task.Wait();
                task.Dispose();

                // If no completion arrives in time, the whole ON step is repeated on a new
                // BackgroundWorker, which waits and retries the same way. Retries go on until a
                // write completes.
                if (!this.isDownloadON)
                {
                    using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                    {
                        //外围线程代表工作线程
                        backgroundWorker.DoWork += (object send, DoWorkEventArgs args) =>
                            {
                                this.BatchStationRotateON();
                            };

                        //外围线程代表完成函数
                        backgroundWorker.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                            {
                                backgroundWorker.Dispose();
                            };
                        backgroundWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入交握信号ON 完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBatchStationRotateON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Releases the wait loop in BatchStationRotateON, so no retry is started.
                this.isDownloadON = true;

                this.arrLog = new ArrayList();
                foreach (string address in pointValue.Keys)
                {
                    // Returned values go through Convert16To10 only for the log.
                    this.arrLog.Add("PC写 10工位旋转交握 ON " + address + "  ON 返回值   " + Function.GetIns().Convert16To10(pointValue[address]));
                }
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                this.arrLog = new ArrayList();
                this.arrLog.Add("PC写 10工位旋转交握 ON 成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                // The PC's ON is confirmed, and the next step is to detect the PLC dropping its
                // request.
                this.GetPLCBatchStationRotateRequest();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 获取PLC 10工位旋转交握请求讯号 OFF
        /// </summary>
        private void GetPLCBatchStationRotateRequest()
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("获取PLC 10工位旋转交握请求讯号 OFF");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                if (this.PrhBatchStationRotate != null)
                {
                    // GetRequestOFF hands control back to PrhBatchStationRotate. Its
                    // RequestActionComplete continues with the OFF write.
                    this.PrhBatchStationRotate.GetRequestOFF();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// Called when PrhBatchStationRotate reports that the PLC request has gone OFF. It starts
        /// the PC's OFF write.
        /// </summary>
        private void PrhBatchStationRotate_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("获取PLC 10工位旋转交握请求讯号 OFF 成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                this.arrLog = new ArrayList();
                this.arrLog.Add("10工位旋转交握 PC 交握信号 OFF");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                this.BatchStationRotateOFF();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入PC交握信号为0
        /// </summary>
        private void BatchStationRotateOFF()
        {
            try
            {
                // Cleared before sending, for the same reason as isDownloadON in the ON step.
                this.isDownloadOFF = false;

                DeviceService.Device.Device device = this.deviceService.listGroups.Where(g => g.Name == "BatchStationRotate").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();

                // Sends two values, "0" and "0", to the same Receive series that the ON step set
                // to 1,1.
                this.FpBatchStationRotateOFF.WriteSeriesData(
                     this.deviceService.IP,
                     this.deviceService.Port,
                     this.deviceService.StationNo,
                     CommandCode.Response,
                    device.IO_Address,
                    new string[] { "0", "0" });

                // 等待10S  如写入成功 继续下一个命令
                Task task = new Task(() =>
                {
                    // The same 100 × 100 ms wait as the ON step, here watching isDownloadOFF.
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (this.isDownloadOFF)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                    }

                });

                task.Start();
                task.Wait();
                task.Dispose();

                // If the OFF write does not complete in time, it is retried on a new
                // BackgroundWorker until it does.
                if (!this.isDownloadOFF)
                {
                    using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                    {
                        //外围线程代表工作线程
                        backgroundWorker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            this.BatchStationRotateOFF();
                        };

                        //外围线程代表完成函数
                        backgroundWorker.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            backgroundWorker.Dispose();
                        };
                        backgroundWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入交握信号OFF 完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBatchStationRotateOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Releases the wait loop in BatchStationRotateOFF.
                this.isDownloadOFF = true;

                this.arrLog = new ArrayList();
                foreach (string address in pointValue.Keys)
                {
                    this.arrLog.Add("PC写 10工位旋转交握 OFF " + address + "  OFF 返回值   " + Function.GetIns().Convert16To10(pointValue[address]));
                }
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                this.arrLog = new ArrayList();
                this.arrLog.Add("PC写 10工位旋转交握 OFF 成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));


                // Ends the PLC-requested rotation. H_BStationRotate_DeviceActionComplete raises
                // the same event for the PC-requested handshake, so subscribers cannot tell the
                // two apart.
                if (this.EBatchStationRotate != null)
                {
                    this.EBatchStationRotate();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        #endregion

        #region 10工位旋转变更交握

        /// <summary>
        /// 出始化加载 10门 旋转 交握
        /// </summary>
        private void InitLoadBStationRotate()
        {
            try
            {
                // Unlike BatchStationRotate, this group is driven by a PCRequestHandshake that the
                // PC starts through BStationRotateStartRun.
                this.BStationRotateGroup = this.deviceService.listGroups.Where(g => g.Name == "BStationRotate").FirstOrDefault();

                // Built with StationName and the device's connection settings, like the other
                // PC-requested handshakes.
                this.H_BStationRotate = new PCRequestHandshake(this.BStationRotateGroup, StationName, this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                this.H_BStationRotate.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_BStationRotate_DeviceActionComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 10工位旋转交握开始
        /// </summary>
        public void BStationRotateStartRun()
        {
            try
            {
                // When the handshake was not built, the call is ignored without logging.
                if (this.H_BStationRotate != null)
                {
                    // The handshake runs on a task. Its result arrives only as
                    // EBatchStationRotate.
                    Task task = new Task(() =>
                    {
                        try
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("10工位旋转开始交握");
                            Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                            this.H_BStationRotate.DeviceAction();

                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                        }
                    });

                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 旋转交握 操作完成
        /// </summary>
        /// <param name="ActionEventArgs">e.</param>
        private void H_BStationRotate_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("10工位旋转交握完成");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                // The same event as the end of the PLC-requested rotation.
                if (this.EBatchStationRotate != null)
                {
                    this.EBatchStationRotate();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #endregion

        #region 60工位关门交握
        /// <summary>
        /// 60门 广播交握
        /// </summary>
        public event BatchStationRotateEventArgs EMStationCloseDoor;

        /// <summary>
        /// 60工位关门交握 出始化加载 60工位关门
        /// </summary>
        private void InitLoadMStationCloseDoor()
        {
            try
            {
                // Only called in SixtyDozen mode. If the MStationCloseDoor group is missing, the
                // handshake is still built with a null group.
                this.MStationCloseDoorGroup = this.deviceService.listGroups.Where(g => g.Name == "MStationCloseDoor").FirstOrDefault();

                this.H_MStationCloseDoor = new PCRequestHandshake(this.MStationCloseDoorGroup, StationName, this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                this.H_MStationCloseDoor.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_MStationCloseDoor_DeviceActionComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 60工位关门交握开始
        /// </summary>
        public void MStationCloseDoorRun()
        {
            try
            {
                // The handshake runs on a task, and its result arrives only through
                // EMStationCloseDoor.
                if (this.H_MStationCloseDoor != null)
                {
                    Task task = new Task(() =>
                    {
                        try
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("60工位关门交握开始");
                            Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                            this.H_MStationCloseDoor.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                        }
                    });

                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 关门交握 操作完成
        /// </summary>
        /// <param name="ActionEventArgs">e.</param>
        private void H_MStationCloseDoor_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("60工位关门交握完成");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                if (this.EMStationCloseDoor != null)
                {
                    // The close-door event uses the BatchStationRotateEventArgs delegate because
                    // both take no arguments.
                    this.EMStationCloseDoor();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #region 手动画面

        #region 全局变量

        /// <summary>
        /// Raised on every manual-screen read with ClientHandle mapped to a scaled decimal for each
        /// MStation_ManualReal point.
        /// </summary>
        public event MStationReadEventArgs EMStationParamRead;

        /// <summary>
        /// Raised when a WriteMStationParam write completes.
        /// </summary>
        public event MStationWriteEventArgs EMStationParamWrite;

        /// <summary>
        /// Raised when a WriteMStationPosit write completes. The feed-in write raises no event.
        /// </summary>
        public event MStationWriteEventArgs EMStationPositWrite;

        #endregion

        #region 常规方法
        /// <summary>
        /// 出始化加载 手动画面
        /// </summary>
        private void InitLoadMStationParam()
        {
            try
            {
                // MStation_ManualReal holds the monitored values, which WriteMStationParam,
                // WriteMStationPosit and WriteMStationFeedin also write. MStation_Manual holds the
                // command points.
                this.gMStationManualReal = this.deviceService.listGroups.Where(g => g.Name == "MStation_ManualReal").ToList().FirstOrDefault();
                this.gMStationManual = this.deviceService.listGroups.Where(g => g.Name == "MStation_Manual").ToList().FirstOrDefault();

                //实时监控参数
                this.listMStationManualReal = new List<string>();

                // If MStation_ManualReal is missing, this throws, and none of the manual-screen
                // protocol objects or countdowns below are created.
                foreach(DeviceService.Device.Device device in this.gMStationManualReal.listDevices)
                {
                    this.listMStationManualReal.Add(device.IO_Address);
                }

                this.FpMStationParamRead = new FatekProtocol();
                this.FpMStationParamRead.ReadMixedDataComplete += new PLCRespondHandler(FpMStationParamRead_ReadMixedDataComplete);

                this.FpMStationParamWrite = new FatekProtocol();
                this.FpMStationParamWrite.WriteMixedDataComplete += new PLCRespondHandler(FpMStationParamWrite_WriteMixedDataComplete);
                // Each manual-screen write has its own protocol object and countdown, so their
                // completions and retries do not mix.
                this.DountdownMStationParamWrite = new Dountdown(1000);
                this.DountdownMStationParamWrite.TimeElapsedComplete += DountdownMStationParamWrite_TimeElapsedComplete;

                //定位参数
                this.FpMStationPositWrite = new FatekProtocol();
                this.FpMStationPositWrite.WriteMixedDataComplete += new PLCRespondHandler(FpMStationPositWrite_WriteMixedDataComplete);
                this.DountdownMStationPositWrite = new Dountdown(1000);
                this.DountdownMStationPositWrite.TimeElapsedComplete += DountdownMStationPositWrite_TimeElapsedComplete;

                //加料
                this.FpMStationFeedinWrite = new FatekProtocol();
                this.FpMStationFeedinWrite.WriteMixedDataComplete += new PLCRespondHandler(FpMStationFeedinWrite_WriteMixedDataComplete);
                this.DountdownMStationFeedinWrite = new Dountdown(1000);
                this.DountdownMStationFeedinWrite.TimeElapsedComplete += DountdownMStationFeedinWrite_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 实时读取60工位定位参数
        /// </summary>
        public void GetMStationRealTimeParam()
        {
            try
            {
                Task task = new Task(() =>
                {
                    // An endless read of the addresses collected in InitLoadMStationParam, with a
                    // 500 ms sleep between requests.
                    while (true)
                    {
                        this.FpMStationParamRead.ReadMixedData(this.deviceService.IP,
                            this.deviceService.Port,
                            this.deviceService.StationNo,
                            CommandCode.Read,
                            this.listMStationManualReal.ToArray());
                        Thread.Sleep(500);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// Converts each returned value with Convert16To10 and the device's DecimalDigit, keys it
        /// by ClientHandle and raises EMStationParamRead with the whole map.
        /// </summary>
        private void FpMStationParamRead_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // If two matching devices share a ClientHandle, Add throws, and the catch drops
                // this cycle's event.
                Dictionary<int, decimal> dicValue = new Dictionary<int, decimal>();
                foreach (string address in pointValue.Keys)
                {
                    foreach (DeviceService.Device.Device t_Device in this.gMStationManualReal.listDevices)
                    {
                        if (t_Device.IO_Address == address)
                        {
                            // The raw value is divided by 10 to the power of DecimalDigit. For
                            // example, 120 with DecimalDigit 1 gives 12.
                            dicValue.Add(t_Device.ClientHandle, Convert.ToDecimal(Function.GetIns().Convert16To10(pointValue[address]) / Math.Pow(10, t_Device.DecimalDigit)));
                        }
                    }
                }

                if (this.EMStationParamRead != null)
                    this.EMStationParamRead(dicValue);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 设置60工位定位参数
        /// </summary>
        /// <param name="dicParam">数值集合</param>
        public void WriteMStationParam(Dictionary<int, int> dicParam)
        {
            Task task = new Task(() =>
            {
                try
                {
                    // Makes one row per key, where key k fills row k-1, so keys must run from 1 to
                    // dicParam.Count. {1:50, 2:120} fills rows 0 and 1. A key of 3 in a two-entry
                    // map throws before the countdown, and nothing is written.
                    string[,] value = new string[dicParam.Keys.Count, 2];
                    foreach (int key in dicParam.Keys)
                    {
                        // Keys are matched against ClientHandle in MStation_ManualReal. An
                        // unmatched key leaves its row empty.
                        DeviceService.Device.Device t_Device = this.gMStationManualReal.listDevices.Where(w => w.ClientHandle == key).FirstOrDefault();
                        if (t_Device != null)
                        {
                            value[key - 1, 0] = t_Device.IO_Address;
                            // The value is scaled by 10^DecimalDigit: 120 with DecimalDigit 1
                            // becomes 1200 before conversion with the point's Byte width.
                            value[key - 1, 1] = Function.GetIns().Convert10To16((int)(dicParam[key] * Math.Pow(10, t_Device.DecimalDigit)), t_Device.Byte);
                        }
                    }

                    // The countdown keeps the same dictionary object, so a retry resends whatever
                    // it holds when the timeout fires.
                    this.DountdownMStationParamWrite.Start(new object[] { dicParam });

                    //写入数据
                    this.FpMStationParamWrite.WriteMixedData(this.deviceService.IP,
                                              this.deviceService.Port,
                                              this.deviceService.StationNo,
                                              CommandCode.Write,
                                              value);

                    this.arrLog = new ArrayList();
                    this.arrLog.Add("手动画面，60工位定位位置保存");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                }
            });
            task.Start();
        }

        /// <summary>
        /// 写入60工位定位参数成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpMStationParamWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Stops the countdown first, then notifies subscribers through
                // EMStationParamWrite.
                this.DountdownMStationParamWrite.Stop();

                if (this.EMStationParamWrite != null)
                    this.EMStationParamWrite();

                this.arrLog = new ArrayList();
                this.arrLog.Add("手动画面,60工位定位位置,写入成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入失败 倒数结束时间事件处理
        /// </summary>
        /// <param name="ActionEventArgs">倒计时事件 工单数据</param>
        private void DountdownMStationParamWrite_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("手动画面,60工位定位位置,写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    //写入失败 再次调用
                    Dictionary<int, int> dicParam = (Dictionary<int, int>)ActionEventArgs[0];

                    this.WriteMStationParam(dicParam);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 设置60工位定位
        /// </summary>
        /// <param name="stationOperationEnum">操作</param>
        /// <param name="obj">数值</param>
        public void WriteMStationPosit(MStationOperationEnum stationOperationEnum, object obj)
        {
            Task task = new Task(() =>
           {
               try
               {
                   // One log list gathers every address-value row, and the whole list is written
                   // as a single log entry at the end.
                   this.arrLog = new ArrayList();

                   // The default is a 2x2 array of nulls. Operations not listed in the switch, or
                   // a first point not found, write nothing.
                   string[,] value = new string[2, 2];

                   switch (stationOperationEnum)
                   {
                       #region 停止固定运动速度送料
                       // StopFixRunSpeedFeed and PauseFixRunSpeedFeed share one branch. It writes
                       // one row: the MStation_ManualReal point whose ClientHandle equals the enum
                       // value, set to obj scaled by DecimalDigit.
                       case MStationOperationEnum.StopFixRunSpeedFeed:
                       #endregion
                       #region 暂停/继续固定运动速度送料
                       case MStationOperationEnum.PauseFixRunSpeedFeed:
                       #endregion
                           #region 告诉完成
                           value = new string[1, 2];

                           DeviceService.Device.Device t_Device1 = this.gMStationManualReal.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                           if (t_Device1 != null)
                           {
                               value[0, 0] = t_Device1.IO_Address;
                               // Convert.ToInt32 turns a null obj into 0 and throws on text that
                               // is not a number. The throw lands in the catch before the
                               // countdown is armed, so nothing is sent or retried.
                               value[0, 1] = Function.GetIns().Convert10To16((int)(Convert.ToInt32(obj) * Math.Pow(10, t_Device1.DecimalDigit)), t_Device1.Byte);

                               this.arrLog.Add(value[0, 0] + "-" + value[0, 1]);
                           }
                           #endregion

                           break;
                       #region 移一定位正转运行
                       // PositRun writes two rows: the MStation_Manual command point for this
                       // operation set to 1, and the RunDistance value taken from obj.
                       case MStationOperationEnum.PositRun:
                       #endregion
                           value = new string[2, 2];

                           #region 转到完成操作即时确认讯号
                           DeviceService.Device.Device t_Device2 = this.gMStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                           if (t_Device2 != null)
                           {
                               value[0, 0] = t_Device2.IO_Address;
                               value[0, 1] = "1";

                               this.arrLog.Add(value[0, 0] + "-" + value[0, 1]);
                           }
                           #endregion

                           #region 定位
                           DeviceService.Device.Device t_Device3 = this.gMStationManualReal.listDevices.Where(w => w.Title == "RunDistance").FirstOrDefault();
                           if (t_Device3 != null)
                           {
                               value[1, 0] = t_Device3.IO_Address;
                               // obj 250 with DecimalDigit 0 writes 250 to RunDistance. It goes
                               // out in the same mixed write as the command bit.
                               value[1, 1] = Function.GetIns().Convert10To16((int)(Convert.ToInt32(obj) * Math.Pow(10, t_Device3.DecimalDigit)), t_Device3.Byte);

                               this.arrLog.Add(value[1, 0] + "-" + value[1, 1]);
                           }
                           #endregion
                           break;
                       #region 移位正转运行
                       // CoordinateRun and CoordinateReverse write the command point for the
                       // operation plus the RunStation value taken from obj.
                       case MStationOperationEnum.CoordinateRun:
                       #endregion
                       #region 移位反转运行
                       case MStationOperationEnum.CoordinateReverse:
                       #endregion
                           value = new string[2, 2];

                           #region 转到完成操作即时确认讯号
                           DeviceService.Device.Device t_Device4 = this.gMStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                           if (t_Device4 != null)
                           {
                               value[0, 0] = t_Device4.IO_Address;
                               value[0, 1] = "1";

                               this.arrLog.Add(value[0, 0] + "-" + value[0, 1]);
                           }
                           #endregion

                           #region 定位
                           DeviceService.Device.Device t_Device5 = this.gMStationManualReal.listDevices.Where(w => w.Title == "RunStation").FirstOrDefault();
                           if (t_Device5 != null)
                           {
                               value[1, 0] = t_Device5.IO_Address;
                               value[1, 1] = Function.GetIns().Convert10To16((int)(Convert.ToInt32(obj) * Math.Pow(10, t_Device5.DecimalDigit)), t_Device5.Byte);

                               this.arrLog.Add(value[1, 0] + "-" + value[1, 1]);
                           }
                           #endregion
                           break;
                       #region 至定位点固定速度运动
                       // The three fixed-speed positioning operations write only their command
                       // point, set to 1. obj is not written but is still kept for a retry.
                       case MStationOperationEnum.PositFixRunSpeed:
                       #endregion
                       #region 正转至定位点固定速度运动
                       case MStationOperationEnum.PositFixRunSpeedPositive:
                       #endregion
                       #region 反转至定位点固定速度运动
                       case MStationOperationEnum.PositFixRunSpeedReverse:
                       #endregion
                           value = new string[1, 2];

                           DeviceService.Device.Device t_Device6 = this.gMStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                           if (t_Device6 != null)
                           {
                               value[0, 0] = t_Device6.IO_Address;
                               value[0, 1] = "1";

                               this.arrLog.Add(value[0, 0] + "-" + value[0, 1]);
                           }
                           break;
                       default:
                           break;
                   }
                   // Only the first row is checked before sending. An empty first row means the
                   // command point was not found or the operation has no branch, so no countdown
                   // starts.
                   if (value[0, 0] == null)
                   {
                       return;
                   }

                   // Both the operation and obj are kept, because the timeout handler checks for
                   // exactly two elements before it repeats the call.
                   this.DountdownMStationPositWrite.Start(new object[] { stationOperationEnum, obj });

                   //写入数据
                   this.FpMStationPositWrite.WriteMixedData(this.deviceService.IP,
                                             this.deviceService.Port,
                                             this.deviceService.StationNo,
                                             CommandCode.Write,
                                             value);

                   this.arrLog.Add("手动画面，60工位定位写入");
                   Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
               }
               catch (Exception ex)
               {
                   Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
               }
           });
            task.Start();
        }

        /// <summary>
        /// 写入60工位定位成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpMStationPositWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Stops the countdown before raising EMStationPositWrite, so a confirmed write is
                // not sent again.
                this.DountdownMStationPositWrite.Stop();

                if (this.EMStationPositWrite != null)
                    this.EMStationPositWrite();

                this.arrLog = new ArrayList();
                this.arrLog.Add("手动画面,60工位定位,写入成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入失败 倒数结束时间事件处理
        /// </summary>
        /// <param name="ActionEventArgs">倒计时事件 工单数据</param>
        private void DountdownMStationPositWrite_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // A retry needs the two-element array with the operation first and obj second.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 2)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("手动画面,60工位定位,写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    //写入失败 再次调用
                    MStationOperationEnum stationOperationEnum = (MStationOperationEnum)ActionEventArgs[0];
                    object obj = ActionEventArgs[1];

                    this.WriteMStationPosit(stationOperationEnum, obj);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 开始送料
        /// </summary>
        /// <param name="StationNo"></param>
        /// <param name="BucketDoor"></param>
        public void WriteMStationFeedin(int StationNo, int BucketDoor)
        {
            // Unlike the other manual-screen writes, this one runs on the caller's thread. Only
            // the PLC reply is asynchronous.
            try
            {
                // Four rows in a fixed order: the stop-positioning command, RunStation,
                // StationDoor and Feeding. A row whose point is missing stays empty.
                string[,] value = new string[4, 2];

                #region 定位停止
                // This command point is looked up by a fixed ClientHandle rather than by Title.
                DeviceService.Device.Device t_Device1 = this.gMStationManual.listDevices.Where(w => w.ClientHandle == 1113).FirstOrDefault();
                if (t_Device1 != null)
                {
                    value[0, 0] = t_Device1.IO_Address;
                    value[0, 1] = "1";
                }
                #endregion

                #region 工位序号
                DeviceService.Device.Device t_Device2 = this.gMStationManualReal.listDevices.Where(w => w.Title == "RunStation").FirstOrDefault();
                if (t_Device2 != null)
                {
                    value[1, 0] = t_Device2.IO_Address;
                    // StationNo 12 with DecimalDigit 0 is written as 12.
                    value[1, 1] = Function.GetIns().Convert10To16((int)(StationNo * Math.Pow(10, t_Device2.DecimalDigit)), t_Device2.Byte);
                }
                #endregion  
        
                #region 门序号
                DeviceService.Device.Device t_Device3 = this.gMStationManual.listDevices.Where(w => w.Title == "StationDoor").FirstOrDefault();
                if (t_Device3 != null)
                {
                    value[2, 0] = t_Device3.IO_Address;
                    // The door number is scaled by the StationDoor point's own DecimalDigit and
                    // Byte.
                    value[2, 1] = Function.GetIns().Convert10To16((int)(BucketDoor * Math.Pow(10, t_Device3.DecimalDigit)), t_Device3.Byte);
                }
                #endregion

                #region 开始加料
                DeviceService.Device.Device t_Device4 = this.gMStationManual.listDevices.Where(w => w.Title == "Feeding").FirstOrDefault();
                if (t_Device4 != null)
                {
                    value[3, 0] = t_Device4.IO_Address;
                    // Feeding is always 1 before scaling, so DecimalDigit 1 would send 10.
                    value[3, 1] = Function.GetIns().Convert10To16((int)(1 * Math.Pow(10, t_Device4.DecimalDigit)), t_Device4.Byte);
                }
                #endregion

                // The countdown keeps both numbers, and on expiry its handler calls
                // WriteMStationFeedin again with them.
                this.DountdownMStationFeedinWrite.Start(new object[] { StationNo, BucketDoor });

                //写入数据
                this.FpMStationFeedinWrite.WriteMixedData(this.deviceService.IP,
                                          this.deviceService.Port,
                                          this.deviceService.StationNo,
                                          CommandCode.Write,
                                          value);

                this.arrLog = new ArrayList();
                this.arrLog.Add("手动画面，60工位加料写入");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入60工位加料成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpMStationFeedinWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Success only stops the countdown and logs. No event is raised.
                this.DountdownMStationFeedinWrite.Stop();

                this.arrLog = new ArrayList();
                this.arrLog.Add("手动画面,60工位加料,写入成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入失败 倒数结束时间事件处理
        /// </summary>
        /// <param name="ActionEventArgs">倒计时事件 工单数据</param>
        private void DountdownMStationFeedinWrite_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                if (ActionEventArgs != null && ActionEventArgs.Count() == 2)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("手动画面,60工位加料,写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    //写入失败 再次调用
                    int StationNo = (int)ActionEventArgs[0];
                    int BucketDoor = (int)ActionEventArgs[1];

                    this.WriteMStationFeedin(StationNo, BucketDoor);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #endregion

        #region 10工位手动画面

        #region 常规方法

        /// <summary>
        /// 出始化加载 10工位 手动画面
        /// </summary>
        private void InitLoadBStationParam()
        {
            try
            {
                // If BStation_Manual is missing, WriteBStationPosit throws inside its task and is
                // only logged.
                this.gBStationManual = this.deviceService.listGroups.Where(g => g.Name == "BStation_Manual").ToList().FirstOrDefault();
                //定位参数
                this.FpBStationPositWrite = new FatekProtocol();
                this.FpBStationPositWrite.WriteMixedDataComplete += new PLCRespondHandler(FpBStationPositWrite_WriteMixedDataComplete);
                this.DountdownBStationPositWrite = new Dountdown(1000);
                this.DountdownBStationPositWrite.TimeElapsedComplete += DountdownBStationPositWrite_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        /// <summary>
        /// 设置10工位定位
        /// </summary>
        /// <param name="stationOperationEnum">操作</param>
        /// <param name="obj">数值</param>
        public void WriteBStationPosit(BStationOperationEnum stationOperationEnum, object obj)
        {
            Task task = new Task(() =>
            {
                try
                {
                    // Only the three listed operations fill the row. Any other operation, or a
                    // point not found, writes nothing.
                    string[,] value = new string[1, 2];

                    switch (stationOperationEnum)
                    {
                        #region 准备成功
                        case BStationOperationEnum.ReadyCompleted:
                        #endregion
                        #region 完成无硅胶袋
                        case BStationOperationEnum.CompletedNoSilica:
                        #endregion
                        #region 完成有硅胶袋
                        case BStationOperationEnum.CompletedWithSilica:
                        #endregion
                            // All three operations share one branch. The BStation_Manual point
                            // whose ClientHandle equals the enum value is set to 1.
                            DeviceService.Device.Device t_Device = this.gBStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                            if (t_Device != null)
                            {
                                value[0, 0] = t_Device.IO_Address;
                                value[0, 1] = "1";
                            }
                            break;
                        default:
                            break;
                    }
                    if (value[0, 0] == null)
                    {
                        return;
                    }

                    // obj is not written anywhere. It only travels through the countdown so that a
                    // retry repeats the exact call.
                    this.DountdownBStationPositWrite.Start(new object[] { stationOperationEnum, obj });

                    //写入数据
                    this.FpBStationPositWrite.WriteMixedData(this.deviceService.IP,
                                              this.deviceService.Port,
                                              this.deviceService.StationNo,
                                              CommandCode.Write,
                                              value);

                    this.arrLog = new ArrayList();
                    this.arrLog.Add("手动画面，10工位定位写入");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                }
            });
            task.Start();
        }

        /// <summary>
        /// 写入10工位定位成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBStationPositWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Only stops the countdown and logs. No event exists for the 10-station manual
                // write.
                this.DountdownBStationPositWrite.Stop();
                this.arrLog = new ArrayList();
                this.arrLog.Add("手动画面,10工位定位,写入成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入失败 倒数结束时间事件处理
        /// </summary>
        /// <param name="ActionEventArgs">倒计时事件 工单数据</param>
        private void DountdownBStationPositWrite_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // A retry needs the two-element array with the operation first and obj second.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 2)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("手动画面,10工位定位,写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    //写入失败 再次调用
                    BStationOperationEnum stationOperationEnum = (BStationOperationEnum)ActionEventArgs[0];
                    object obj = ActionEventArgs[1];

                    this.WriteBStationPosit(stationOperationEnum, obj);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion
        #endregion

        #region 设备参数设定
        /// <summary>
        /// 定义返回表格数据
        /// </summary>
        /// <returns></returns>
        public List<SystemSettingGroup> ONS_GetSystemSettingGroups()
        {
            // The list is returned even when empty, for example with no MachineParam group or when
            // deviceService is null.
            List<SystemSettingGroup> gs = new List<SystemSettingGroup>();
            try
            {
                SystemSettingGroup sg;
                SystemSettingItem item;
                foreach (DeviceService.Device.Group g in this.deviceService.listGroups)
                {
                    switch (g.Name)
                    {
                        //设备参数设定
                        case "MachineParam":
                            // Every group named MachineParam becomes a settings group with LineNo
                            // 1. Each device becomes an item whose WordCode and Name are both its
                            // Title, and whose ClientHandle links it to MGetParameter and
                            // MSaveDoubleParameter.
                            sg = new SystemSettingGroup();
                            sg.LineNo = 1;
                            sg.Name = g.Name;
                            sg.ListItems = new List<SystemSettingItem>();
                            foreach (DeviceService.Device.Device device in g.listDevices)
                            {
                                item = new SystemSettingItem();
                                item.WordCode = device.Title;
                                item.Name = device.Title;
                                item.DecimalDigit = device.DecimalDigit;
                                item.ClientHandle = device.ClientHandle;
                                sg.ListItems.Add(item);
                            }
                            gs.Add(sg);
                            break;
                        default:
                            break;
                    }
                }


            }
            catch (Exception ex)
            {

                // On an exception, the groups built so far are still returned.
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }

            return gs;
        }

        #region 常规方法
        /// <summary>
        /// 出始化加载 设备参数设定
        /// </summary>
        private void InitLoadStationParamGroup()
        {
            try
            {
                //设备参数设定
                this.StationParamGroup = this.deviceService.listGroups.Where(n => n.Name == "MachineParam").FirstOrDefault();

                // One protocol object serves both the parameter read and the parameter save, each
                // with its own completion handler.
                this.FpStationParam = new FatekProtocol();
                this.FpStationParam.ReadMixedDataComplete += new PLCRespondHandler(FpStationParam_ReadMixedDataComplete);
                this.FpStationParam.WriteMixedDataComplete += new PLCRespondHandler(FpStationParam_WriteMixedDataComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 获取设备参数设定值
        /// </summary>
        public void MGetParameter(SystemSettingTypeEnum systemSettingType)
        {
            try
            {
                switch (systemSettingType)
                {
                    case SystemSettingTypeEnum.MachineParam:
                        if (this.StationParamGroup != null)
                        {
                            // Reads every MachineParam point in one mixed read. The values arrive
                            // in FpStationParam_ReadMixedDataComplete.
                            string[] ios = this.StationParamGroup.listDevices.Select(addr => addr.IO_Address).ToArray();
                            this.FpStationParam.ReadMixedData(this.deviceService.IP,
                                this.deviceService.Port,
                                this.deviceService.StationNo,
                                CommandCode.Read,
                                ios);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="dicValue"></param>
        public void MSaveDoubleParameter(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue)
        {
            try
            {
                Dictionary<string, string> listDataStr = new Dictionary<string, string>();
                switch (systemSettingType)
                {
                    #region 设备参数设定
                    case SystemSettingTypeEnum.MachineParam:
                        // Each handle is matched to a MachineParam device by ClientHandle. Handles
                        // with no matching device are skipped.
                        foreach (int hander in dicValue.Keys)
                        {
                            foreach (DeviceService.Device.Device device in StationParamGroup.listDevices)
                            {
                                if (hander == device.ClientHandle)
                                {
                                    // The value is scaled by 10^DecimalDigit and rounded half away
                                    // from zero: 1.25 with DecimalDigit 1 becomes 12.5, then 13.
                                    // If two handles map to the same address, Add throws and
                                    // nothing is written.
                                    listDataStr.Add(device.IO_Address, Function.GetIns().Convert10To16(
                                            int.Parse((Math.Round(dicValue[hander] * Math.Pow(10, device.DecimalDigit), MidpointRounding.AwayFromZero)).ToString()),
                                            device.Byte));
                                    break;
                                }
                            }
                        }

                        // Copies the address-to-value map into rows. Key and value are read from
                        // the same ElementAt(i) entry, so each row stays paired.
                        string[,] value = new string[listDataStr.Count, 2];
                        for (int i = 0; i < listDataStr.Count; i++)
                        {
                            value[i, 0] = listDataStr.ElementAt(i).Key;
                            value[i, 1] = listDataStr.ElementAt(i).Value;
                        }

                        // Empty input, or input with no matching handles, gives a zero-length
                        // array and no write.
                        if (value.Length > 0)
                        {
                            this.FpStationParam.WriteMixedData(this.deviceService.IP,
                                  this.deviceService.Port,
                                  this.deviceService.StationNo,
                                  CommandCode.Write,
                                  value);
                        }
                        break;
                    #endregion

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// Does nothing without a subscriber or a MachineParam group. Otherwise it converts each
        /// value back, so 125 with DecimalDigit 2 gives 1.25, keys it by ClientHandle and reports
        /// it as MachineParam.
        /// </summary>
        private void FpStationParam_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (this.EGetDoubleParameterComplete != null && StationParamGroup != null)
                {
                    Dictionary<int, double> dicValue = new Dictionary<int, double>();
                    foreach (string address in pointValue.Keys)
                    {
                        foreach (DeviceService.Device.Device device in StationParamGroup.listDevices)
                        {
                            if (address == device.IO_Address)
                            {
                                dicValue.Add(device.ClientHandle,
                            double.Parse((Function.GetIns().Convert16To10(pointValue[address])).ToString()) / Math.Pow(10, device.DecimalDigit));
                            }
                        }
                    }
                    this.EGetDoubleParameterComplete(SystemSettingTypeEnum.MachineParam, dicValue);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        /// <summary>
        /// Logs and raises ESaveParameterComplete for MachineParam. The returned pointValue is not
        /// examined.
        /// </summary>
        private void FpStationParam_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("保存设备参数 成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                if (this.ESaveParameterComplete != null)
                {
                    this.ESaveParameterComplete(SystemSettingTypeEnum.MachineParam);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 获取参数完成事件
        /// </summary>
        public event GetDoubleValueEventArgs EGetDoubleParameterComplete;

        /// <summary>
        /// 保存参数完成事件
        /// </summary>
        public event SaveParameterActionEventArgs ESaveParameterComplete;

        #endregion
        #endregion

        #region 报警

        #region PLC 读写方法
        /// <summary>
        /// 初始化加载 PC 报警
        /// </summary>
        private void InitLoadPCAlarm()
        {
            try
            {
                // The PC alarm write reports through WriteSeriesDataComplete, because it sets a
                // single point as a series of one.
                this.FpPCAlarm = new FatekProtocol();
                this.FpPCAlarm.WriteSeriesDataComplete += new PLCRespondHandler(FpPCAlarm_WriteSeriesDataComplete);

                // This countdown is only stopped in the success handler. When it expires, its
                // handler writes the stored bool again.
                this.DountdownPCAlarm = new Dountdown(1000);
                this.DountdownPCAlarm.TimeElapsedComplete += DountdownPCAlarm_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// PC报警
        /// </summary>
        /// <param name="value">The value.</param>
        public void WritePCAlarm(bool value)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        // Used only in the success log line.
                        this.isPCAlarm = value;

                        // The PCAlarm point is found by Title in the PCAlarm group that
                        // InitLoadRealTime loads.
                        DeviceService.Device.Device t_PCAlarm = this.gPCAlarm.listDevices.Where(t => t.Title == "PCAlarm").FirstOrDefault();
                        // A single value: "1" raises the PC alarm and "0" clears it.
                        string[] value1 = { value ? "1" : "0" };

                        this.FpPCAlarm.WriteSeriesData(this.deviceService.IP,
                                              this.deviceService.Port,
                                              this.deviceService.StationNo,
                                              CommandCode.Response,
                                              t_PCAlarm.IO_Address,
                                              value1);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC报警：{0} send", value ? "1" : "0"));
                        Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                    }
                    catch (Exception ex)
                    {
                        // On an exception isPCAlarm is forced to true, so a later success log
                        // reports ON.
                        this.isPCAlarm = true;

                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                this.isPCAlarm = true;

                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入PC报警成功
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="pointValue">The point value.</param>
        private void FpPCAlarm_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Stops the countdown and logs the requested state. No event is raised.
                this.DountdownPCAlarm.Stop();

                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("PC报警:{0} 成功", this.isPCAlarm ? "ON" : "OFF"));
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入PC报警失败
        /// </summary>
        /// <param name="ActionEventArgs">倒计时事件</param>
        private void DountdownPCAlarm_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // A retry needs exactly the one bool that was requested.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("PC报警写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    this.WritePCAlarm((bool)ActionEventArgs[0]);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #endregion

        #region 扫描

        #region PC运行

        #region PLC 读写方法
        /// <summary>
        /// 初始化加载 PC运行
        /// </summary>
        private void InitLoadPCRuning()
        {
            try
            {
                // The PCRuning group holds the point that WritePCRuning sets.
                this.gPCRuning = this.deviceService.listGroups.Where(g => g.Name == "PCRuning").ToList().FirstOrDefault();

                this.FpPCRuning = new FatekProtocol();
                this.FpPCRuning.WriteSeriesDataComplete += new PLCRespondHandler(FpPCRuning_WriteSeriesDataComplete);

                this.DountdownPCRuning = new Dountdown(1000);
                this.DountdownPCRuning.TimeElapsedComplete += DountdownPCRuning_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// PC PC运行
        /// </summary>
        /// <param name="value">The value.</param>
        public void WritePCRuning(bool value)
        {
            try
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        this.isPCRuning = value;

                        // If the PCRuning point or group is missing, the write throws into the
                        // catch and nothing is sent.
                        DeviceService.Device.Device t_Device = this.gPCRuning.listDevices.Where(t => t.Title == "PCRuning").FirstOrDefault();
                        string[] value1 = { value ? "1" : "0" };

                        this.FpPCRuning.WriteSeriesData(this.deviceService.IP,
                                              this.deviceService.Port,
                                              this.deviceService.StationNo,
                                              CommandCode.Response,
                                              t_Device.IO_Address,
                                              value1);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PCRuning 信号：{0} send", value ? "1" : "0"));
                        Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
                    }
                    catch (Exception ex)
                    {
                        // Unlike the pause, auto/manual and alarm paths, a failure here leaves
                        // isPCRuning at the requested value.
                        Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入PC PC运行
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="pointValue">The point value.</param>
        private void FpPCRuning_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Stops the countdown and logs the requested state. No event is raised.
                this.DountdownPCRuning.Stop();

                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("PCRuning 信号:{0} 成功", this.isPCRuning ? "ON" : "OFF"));
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }

        /// <summary>
        /// 写入PC PC运行 倒数结束时间事件
        /// </summary>
        /// <param name="ActionEventArgs">倒计时事件</param>
        private void DountdownPCRuning_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // A retry needs exactly the one requested bool.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("PCRuning 信号 写入失败,超时");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, TypeHelper.GetIns().GetDescription(LogTypeEnum.LoadWeighLog));

                    this.WritePCRuning((bool)ActionEventArgs[0]);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #endregion

        #region 料桶扫描
        /// <summary>
        /// 初始化加载 料桶扫描
        /// </summary>
        private void InitLoadBarcodeScanning()
        {
            try
            {
                // The BarcodeScanning group must hold the ScanGreenLight, ScanRedLight and
                // BucketNo points used by WriteBarcodeScaning.
                this.BarcodeScaningGroup = this.deviceService.listGroups.Where(n => n.Name == "BarcodeScanning").FirstOrDefault();

                this.FpBarcodeScaning = new FatekProtocol();
                this.FpBarcodeScaning.WriteMixedDataComplete += new PLCRespondHandler(FpBarcodeScaning_WriteMixedDataComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }


        /// <summary>
        /// 写入料桶扫描
        /// </summary>
        /// <param name="dicValue">扫描值</param>
        public void WriteBarcodeScaning(Dictionary<string, int> dicValue)
        {
            Task task = new Task(() =>
            {
                try
                {
                    #region 记录写入
                    // The caller's dictionary is kept by reference for the completion handler,
                    // which reads its Count to decide whether to start the download handshake. A
                    // later call replaces it.
                    this.dicValues = dicValue;
                    #endregion

                    #region 写入扫描信号指示灯
                    //绿灯
                    DeviceService.Device.Device t_Device1 = this.BarcodeScaningGroup.listDevices.Where(w => w.Title == "ScanGreenLight").FirstOrDefault();
                    //红灯
                    DeviceService.Device.Device t_Device2 = this.BarcodeScaningGroup.listDevices.Where(w => w.Title == "ScanRedLight").FirstOrDefault();
                    //料桶
                    DeviceService.Device.Device t_Device3 = this.BarcodeScaningGroup.listDevices.Where(w => w.Title == "BucketNo").FirstOrDefault();

                    // Rows are: 0 the green light, 1 the red light, then 2 the bucket number when
                    // a second value exists. The array has Count+1 rows.
                    string[,] value = new string[dicValue.Count + 1, 2];
                    value[0, 0] = t_Device1.IO_Address;
                    // The first value, in enumeration order, drives the lights. 1 gives green 1
                    // and red 0, 0 gives green 0 and red 1, and any other value turns both off. An
                    // empty dictionary throws here, and nothing is written.
                    value[0, 1] = dicValue.Values.ElementAt(0) == 1 ? "1" : "0";
                    value[1, 0] = t_Device2.IO_Address;
                    value[1, 1] = dicValue.Values.ElementAt(0) == 0 ? "1" : "0";

                    string barCodeStr = "写入扫描指示灯信号-{0} ";
                    barCodeStr = string.Format(barCodeStr, dicValue.Values.ElementAt(0));

                    //多料桶
                    if (dicValue.Count > 1)
                    {
                        // The second value is the bucket number. 7 with DecimalDigit 0 is written
                        // as 7.
                        barCodeStr += string.Format("，料桶-{0}", dicValue.Values.ElementAt(1));

                        value[2, 0] = t_Device3.IO_Address;
                        value[2, 1] = Function.GetIns().Convert10To16((int)(dicValue.Values.ElementAt(1) * Math.Pow(10, t_Device3.DecimalDigit)), t_Device3.Byte);
                    }

                    this.arrLog = new ArrayList();
                    this.arrLog.Add(barCodeStr + " 开始");
                    // Barcode entries go to their own log name rather than the weighing log.
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, this.bLogName);

                    //写入数据
                    this.FpBarcodeScaning.WriteMixedData(this.deviceService.IP,
                                          this.deviceService.Port,
                                          this.deviceService.StationNo,
                                          CommandCode.Write,
                                          value);


                    this.arrLog = new ArrayList();
                    // The end entry is logged right after the send, not after the PLC confirms.
                    // Confirmation is FpBarcodeScaning_WriteMixedDataComplete.
                    this.arrLog.Add(barCodeStr + " 结束");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, this.bLogName);
                    #endregion
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
                }
            });
            task.Start();
        }

        /// <summary>
        /// 写入料桶扫描完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBarcodeScaning_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                //写好扫描指示灯后，如料桶有启动上料
                this.arrLog = new ArrayList();
                // Logged for every completed barcode write, with or without a bucket number.
                this.arrLog.Add("写入扫描指示灯和料桶成功");
                Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, this.bLogName);

                //如果扫描值 大于1，则接着发料桶交握
                if (this.dicValues.Count > 1)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("PC 准备发起料桶启动交握");
                    Log.GetIns().WriteReadmeLog(this.arrLog, LogType.SerialLog, this.bLogName);

                    // false sends the handshake completion to the scanning branch, so a scan never
                    // raises EFormulaDownloadComplete.
                    this.FormulaDownloadRun(false);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.BusinessLog);
            }
        }
        #endregion

        #endregion

        #region 委托

        /// <summary>
        /// Has no arguments. It is used both for EBatchStationRotate, raised by either rotation
        /// handshake, and for EMStationCloseDoor.
        /// </summary>
        public delegate void BatchStationRotateEventArgs();

        public delegate void DeviceActionEventArgs();

        /// <summary>
        /// The values arrive already divided by 10^DecimalDigit and keyed by ClientHandle.
        /// </summary>
        public delegate void GetDoubleValueEventArgs(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue);

        /// <summary>
        /// Values are keyed by ClientHandle and already scaled down by DecimalDigit.
        /// </summary>
        public delegate void MStationReadEventArgs(Dictionary<int, decimal> dicValue);

        public delegate void MStationWriteEventArgs();

        public delegate void PCAutoManualEventArgs(bool isAM);

        public delegate void PCPauseEventArgs(bool isPause);

        /// <summary>
        /// Carries the new PLCState. It is raised only when the state changes.
        /// </summary>
        public delegate void RealTimeStateEventArgs(bool value);

        /// <summary>
        /// Carries ClientHandle mapped to on/off for one real-time block. It is raised on every
        /// read, changed or not.
        /// </summary>
        public delegate void RealTimeValueEventArgs(Dictionary<int, bool> dicValue);

        public delegate void SaveParameterActionEventArgs(SystemSettingTypeEnum systemSettingType);

        public delegate void SystemResetEventArgs();

        /// <summary>
        /// Carries the last requested flag, taken from statusflag.
        /// </summary>
        public delegate void SystemStatusFlagEventArgs(int flag);

        /// <summary>
        /// Carries the last requested lamp signal, taken from _weighingLightSignal.
        /// </summary>
        public delegate void WeighingLightEventArgs(WeighingLightSignalEnum weighingLightSignal);

        public delegate void WeightConfirmEventArgs();

        #endregion
    }
}
