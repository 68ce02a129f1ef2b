/*
 * Drives one weighing station over Modbus as a WPF control. It probes a PLC for connection state,
 * reads scale values, raises and lowers the scale platform, and steps a multi-speed feeder through
 * coil tables until a target weight is reached. Only the instance with MachineCode 1 runs the
 * scale read loop; it sends its requests to stations 1 to 3 in turn and writes each net reading
 * into the shared RealTimeValue slots. A weighing cycle is a chain of callbacks: the meter-zero
 * pulse, MaterialWeighingRun, the zero check, platform up, tare capture on the up-position edge,
 * the speed stages on RecordFlowTimer, stop, upload and platform down, and then NextMeteringJudge
 * on the down-position edge, which starts the next batch or ends the order. Work orders are loaded
 * from and written back to the business layer on BackgroundWorker threads. The start button's look
 * follows MState through bindings to RunButtonAttribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using Common;
using LogType = Common.Log.LogType;

using MBDeviceService;
using ModbusProtocol = MBDeviceService.ModbusProtocol_2;
using PrintBarcode = AutoScale.BarcodePrint.SystemClass.PrintBarcode;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;

using AutoScale.Model;
using AutoScale.BLL.Forms;
using AutoScale.BLL.Manual;


using MODBUS.MicroScale.Business.Common;
using MODBUS.MicroScale.Business.Common.SystemClass;
using MODBUS.MicroScale.Business.Common.SystemManage;
using MODBUS.MicroScale.Business.Common.SystemManage.SystemClass;
using MODBUS.MicroScale.Business.CustomModel;
using MODBUS.MicroScale.Business.PLCFactory;
using MODBUS.MicroScale.Business.PropertyUI;
using MODBUS.MicroScale.Properties;

namespace MODBUS.MicroScale.Business.CustomMachine.ManualScaleSWS
{
    /// <summary>
    /// OnApplyTemplate looks up this part name; if the template has no Button under it, btnStart
    /// stays null and MState changes no longer reach the button or runningState.
    /// </summary>
    [TemplatePart(Name = "PART_ButtonStart", Type = typeof(Button))]
    public class CustomTemplate:Control
    {
        static CustomTemplate()         //静态构造函数
        {
            // Points DefaultStyleKey at this type so WPF takes the control's template from the
            // theme style keyed by CustomTemplate; that style is what has to supply
            // PART_ButtonStart.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTemplate), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        /// <summary>
        /// Asked by btnStart_Click when a start attempt leaves the control IDLE; a true return
        /// makes it try WOMeteringStart once more, and with no subscriber there is no second try.
        /// </summary>
        public event CustomActionEventArgs LicenseEvent;
        public delegate bool CustomActionEventArgs(object obj);
        /// <summary>
        /// Raised with null once AddRealTimeWeighingRecord's worker has completed.
        /// </summary>
        public event MaterialStockChangeEventArgs MaterialStockChange;
        public delegate void MaterialStockChangeEventArgs(object obj);
        /// <summary>
        /// Raised by UpdateWorkOrderBatch with the order number, the batch and this control's
        /// MachineCode, so one listener can tell the stations apart.
        /// </summary>
        public event WorkOrderBatchChangeEventArgs WorkOrderBatchChange;
        public delegate void WorkOrderBatchChangeEventArgs(string workOrderNo, int Batch, int MachineCode);
        /// <summary>
        /// Raised with null after every UpdateWorkOrderState completion, and after a weighing
        /// record is saved while Metering is false.
        /// </summary>
        public event WorkOrderStateChangeEventArgs WorkOrderStateChange;
        public delegate void WorkOrderStateChangeEventArgs(object obj);

        /// <summary>
        /// Station number of this control, 1 to 10 by the switches below; it picks the device
        /// service name, the RealTimeValue slot, the tare key, the channel text and the log file
        /// suffix.
        /// </summary>
        private int MachineCode;

        /// <summary>
        /// Station the shared read loop asks next; it cycles 1, 2, 3 and wraps, and a timeout
        /// leaves it unchanged so the same station is asked again.
        /// </summary>
        private int stationNo = 1;
        /// <summary>
        /// Counter sent with each scale read request, advanced after every reply and wrapped from
        /// 65535 back to 1.
        /// </summary>
        private int TransFlag = 1;

        //PLC通讯状态
        private DeviceService deviceService = null;

        /// <summary>
        /// Register groups looked up by name in this station's device service; each stays null if
        /// the configuration has no group of that name.
        /// </summary>
        private Group gRealTimeValue;                      //实时值
        private Group gScaleUpDownValue;                  //称位上升信号
        private Group gScaleUpDown;                  //称位上下控制信号
        private Group gMeterZero;         //表头二次归零信号
        private Group gWeighing;    //计量称量信号

        /// <summary>
        /// One protocol object per kind of request, each with its own completion handler wired in
        /// OnChildConstructors, so a reply is routed by the object that sent the request.
        /// </summary>
        private ModbusProtocol MpPLCConnectionStatus;
        private ModbusProtocol MpReadMettlerData;
        private ModbusProtocol MpRealTimeValue;                     //实时值
        private ModbusProtocol MpScaleUp;                           //称位上升信号
        private ModbusProtocol MpScaleDown;                         //称位下降信号
        private ModbusProtocol MpMeterZero;            //表头一次归零
        private ModbusProtocol MpMeterZero2;                        //表头二次归零
        private ModbusProtocol MpVibrate;                        //振动
        private ModbusProtocol MpWeighing;                          //称重
        /// <summary>
        /// Fires once per read: its handler stops it, and a reply or a timeout starts it again,
        /// which leaves a 5 ms gap before the next request.
        /// </summary>
        private System.Timers.Timer ReadDataTimer;  //重量读取周期
        /// <summary>
        /// Started with each read and stopped only by a reply handler; each 100 ms tick without a
        /// reply disposes the read protocol and restarts ReadDataTimer.
        /// </summary>
        private System.Timers.Timer TimeOutTimer;                   //超出响应时间记录

        /// <summary>
        /// Drives the inching stage by alternating the close and open coil tables; its interval is
        /// set again on every tick.
        /// </summary>
        private System.Timers.Timer InchTimer;                      //变速阀变速
        /// <summary>
        /// Ticks every 50 ms (set in OnChildConstructors) while material is being fed, checking the
        /// reading against the next stage threshold; it is stopped after the final stage.
        /// </summary>
        private System.Timers.Timer RecordFlowTimer;                  //每100ms记录一次流水
        /// <summary>
        /// Toggles the vibrate coil once RunVibrateTimer starts it; stages 3, 4 and 5 of
        /// SwitchingSpeed stop it.
        /// </summary>
        private System.Timers.Timer VibrateTimer;                       //振动时间计时器

        /// <summary>
        /// Shared line buffer for the readme log: most call sites clear it, add one line and hand
        /// it to WriteReadmeLog, while the save workers replace it with a new list instead.
        /// </summary>
        protected System.Collections.ArrayList arrLog;

        /// <summary>
        /// Phase of the inching cycle: false means the next InchTimer tick writes the close table,
        /// true means it writes the open table.
        /// </summary>
        private bool InchOpen = false;
        /// <summary>
        /// Value the next VibrateTimer tick writes to the vibrate coil; it is flipped after every
        /// write.
        /// </summary>
        private bool VibrateOpen = false;


        /// <summary>
        /// Coil tables built by InitSpeed, one row per Weighing device holding {IO address, "1" or
        /// "0"}; WriteAddress sends a whole table in one request. Speed_01 and Speed_02 have 5
        /// rows, the other tables 6.
        /// </summary>
        private string[,] Speed_01_ItemValues;
        private string[,] Speed_02_ItemValues;
        private string[,] Speed_03_ItemValues;
        private string[,] Inch_Open_ItemValues;
        private string[,] Inch_Close_ItemValues;
        private string[,] Stop_ItemValues;



        //工单
        public SWSWorkOrderModel CurrentWorkOrder = new SWSWorkOrderModel();          //工单内容

        /// <summary>
        /// Forms-layer work order access, used here only to write order states.
        /// </summary>
        public AutoScale.BLL.Forms.B_WorkOrder b_WorkOrder = new AutoScale.BLL.Forms.B_WorkOrder();

        /// <summary>
        /// Manual-layer work order access that GetWorkOrder queries by MachineCode.
        /// </summary>
        private AutoScale.BLL.Manual.B_WorkOrder b_MWorkOrder = new AutoScale.BLL.Manual.B_WorkOrder();

        /// <summary>
        /// Saves weighing records and per-material records, and fetches the row used for the 2D
        /// barcode text.
        /// </summary>
        private AutoScale.BLL.Forms.B_WeighingRecord b_WeighingRecord = new AutoScale.BLL.Forms.B_WeighingRecord();

        //按钮属性
        RunButtonAttributeNotify RunButtonAttribute = new RunButtonAttributeNotify();
        //计量状态
        public SystemEnum.RunningState runningState = SystemEnum.RunningState.Error;

        /// <summary>
        /// State asked for by the workflow; unlike runningState it is not overwritten when the PLC
        /// drops, so isPLCStateChange can bring it back on reconnect.
        /// </summary>
        private SystemEnum.RunningState _MState = SystemEnum.RunningState.IDLE;
        /// <summary>
        /// The setter always stores the state, but only once the template has supplied btnStart
        /// does it update the bound title, colours and enable flag and copy the state into
        /// runningState. Before OnApplyTemplate runs, only _MState changes, so runningState keeps
        /// its Error start value. Titles come from application resources; a missing key throws, and
        /// the exception is caught and logged. States outside the five cases, such as Error, leave
        /// the button as it is.
        /// </summary>
        public SystemEnum.RunningState MState
        {
            get
            {
                return _MState;
            }
            set
            {
                _MState = value;
                if (btnStart!=null)
                {
                    try
                    {
                        switch (value)
                        {
                            case SystemEnum.RunningState.IDLE:
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0510").ToString(); 
                                RunButtonAttribute.Background = IDLEBackgroundColor;
                                RunButtonAttribute.Foreground = IDLEForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.IDLE;
                                break;
                            case SystemEnum.RunningState.Ready:
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0511").ToString();  ;
                                RunButtonAttribute.Background = READYBackgroundColor;
                                RunButtonAttribute.Foreground = READYForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.Ready;
                                break;

                            case SystemEnum.RunningState.RUNNING:
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0512").ToString(); 
                                RunButtonAttribute.Background = RUNNINGBackgroundColor;
                                RunButtonAttribute.Foreground = RUNNINGForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.RUNNING;
                                break;
                            case SystemEnum.RunningState.Pause:
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0513").ToString(); 
                                RunButtonAttribute.Background = PAUSEBackgroundColor;
                                RunButtonAttribute.Foreground = PAUSEForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.Pause;
                                break;
                            case SystemEnum.RunningState.MANUAL:
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0515").ToString(); 
                                RunButtonAttribute.Background = MANUALBackgroundColor;
                                RunButtonAttribute.Foreground = MANUALForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = SystemEnum.RunningState.MANUAL;
                                break;
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.GetIns().WriteErrorLog(exc, LogType.RUNNING);
                    }
                }
            }
        }

        //按钮颜色
        SolidColorBrush IDLEBackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(230, 146, 4));
        /// <summary>
        /// IDLE and PAUSE share the orange background, and RUNNING and MANUAL share the green one,
        /// so each pair differs on the button only by its title.
        /// </summary>
        SolidColorBrush IDLEForegroundColor = new SolidColorBrush(System.Windows.Media.Colors.White);
        SolidColorBrush READYBackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 51, 153));
        SolidColorBrush READYForegroundColor = new SolidColorBrush(System.Windows.Media.Colors.White);
        SolidColorBrush RUNNINGBackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 204, 0));
        SolidColorBrush RUNNINGForegroundColor = new SolidColorBrush(System.Windows.Media.Colors.White);
        SolidColorBrush PAUSEBackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(230, 146, 4));
        SolidColorBrush PAUSEForegroundColor = new SolidColorBrush(System.Windows.Media.Colors.White);
        SolidColorBrush MANUALBackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 204, 0));
        SolidColorBrush MANUALForegroundColor = new SolidColorBrush(System.Windows.Media.Colors.White);
        /// <summary>
        /// The red Error look is applied by the constructor and by isPLCStateChange on a lost
        /// connection, never through MState.
        /// </summary>
        SolidColorBrush ErrorBackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
        SolidColorBrush ErrorForegroundColor = new SolidColorBrush(System.Windows.Media.Colors.White);

        //是否清零
        public bool IsZeroing = false;
        /// <summary>
        /// IsZeroing and IsEmptyBucketing are the exit flags of the two stability waits; each check
        /// sets its flag true when it succeeds, and a true value set from outside ends the wait
        /// early.
        /// </summary>
        public bool IsEmptyBucketing = false;
        // Each machine's tare, by MachineCode. Machine 1 runs the read loop for every station and
        // subtracts the tare of the station that answered.
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<int, decimal> EmptyBucketWGs = new System.Collections.Concurrent.ConcurrentDictionary<int, decimal>();
        /// <summary>
        /// Reads and writes this machine's entry in the shared tare map; GetOrAdd inserts 0 for a
        /// machine that has no entry yet, so an untared station subtracts nothing.
        /// </summary>
        public decimal EmptyBucketWG { get { return EmptyBucketWGs.GetOrAdd(MachineCode, 0); } set { EmptyBucketWGs[MachineCode] = value; } }

        /// <summary>
        /// Handshake between the probe loop and the loopback reply handler: the loop clears it
        /// before each probe, and the handler sets it on a non-empty reply.
        /// </summary>
        bool isState = false;
        /// <summary>
        /// Pause before each probe; it is 0 only for the first probe, so that one goes out at once,
        /// and 5000 ms after that.
        /// </summary>
        int sleepTime = 0;

        /// <summary>
        /// 系统设置
        /// </summary>
        protected SystemSetting systemSetting;


        /// <summary>
        /// 标签机
        /// </summary>
        protected PrintBarcode printBarcode = null;
        /// <summary>
        /// Layout for the error label printed by PrintErrorBarcode; when it is null, no error label
        /// is printed.
        /// </summary>
        protected PrintBarcode printErrorBarcode = null;

        /// <summary>
        /// Runs the overridable setup, then shows the red error title on the button model until a
        /// PLC reply or an MState change replaces it. Setup errors are logged rather than thrown,
        /// so a control can still be built when its PLC side is only partly wired.
        /// </summary>
        public CustomTemplate(PrintBarcode printBarcode,PrintBarcode printErrorBarcode, SystemSetting systemSetting,int MachineCode)
        {
            try
            {
                OnChildConstructors(printBarcode, printErrorBarcode, systemSetting, MachineCode);
                RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString(); 
                RunButtonAttribute.Background = ErrorBackgroundColor;
                RunButtonAttribute.Foreground = ErrorForegroundColor;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Virtual so a subclass can change setup. Order matters: the loopback handler is wired
        /// before TestPLCState sends its first probe, and InitSpeed runs after gWeighing is set. If
        /// no device service is named "SWS" plus the two-digit code, the method returns after the
        /// timers exist and leaves every protocol object and later group null.
        /// </summary>
        protected virtual void OnChildConstructors(PrintBarcode printBarcode, PrintBarcode printErrorBarcode, SystemSetting systemSetting, int MachineCode)
        {
            try
            {
                this.MachineCode = MachineCode;
                this.systemSetting = systemSetting;
                this.printBarcode = printBarcode;
                this.printErrorBarcode = printErrorBarcode;
                arrLog = new System.Collections.ArrayList();
                // Writes state 1 with an empty order number in the background on every
                // construction.
                UpdateWorkOrderState("", 1);

                ReadDataTimer = new System.Timers.Timer();     //启动读取称量信息
                ReadDataTimer.Enabled = false;
                ReadDataTimer.Interval = 5;
                ReadDataTimer.Elapsed += ReadDataTimer_Elapsed;

                TimeOutTimer = new System.Timers.Timer();       //启动计时超时信息
                TimeOutTimer.Enabled = false;
                TimeOutTimer.Interval = 100;
                TimeOutTimer.Elapsed += TimeOutTimer_Elapsed;

                RecordFlowTimer = new System.Timers.Timer();       //记录实时流水计时器
                RecordFlowTimer.Enabled = false;
                RecordFlowTimer.Interval = 50;
                RecordFlowTimer.Elapsed += RecordFlowTimer_Elapsed;

                InchTimer = new System.Timers.Timer();       //开关计时器
                InchTimer.Enabled = false;
                // SwitchingSpeed(4) sets 5 ms before starting this timer, and each tick then sets
                // 500 or 1000 ms.
                InchTimer.Interval = 500;
                InchTimer.Elapsed += InchTimer_Elapsed;

                VibrateTimer = new System.Timers.Timer();       //开关计时器
                VibrateTimer.Enabled = false;
                // RunVibrateTimer sets 500 ms before starting this timer, and each tick then sets
                // 1000 or 2000 ms.
                VibrateTimer.Interval = 1000;
                VibrateTimer.Elapsed += VibrateTimer_Elapsed;


                // The name is "SWS" plus the code padded to two digits, so machine 7 uses "SWS07"
                // and machine 10 uses "SWS10"; the first match wins.
                deviceService = LoadDeviceXml.listDeviceServices.Where(N => N.Name == "SWS" + MachineCode.ToString().PadLeft(2, '0')).FirstOrDefault();


                if (deviceService == null) return;

                MpPLCConnectionStatus = new ModbusProtocol();
                MpPLCConnectionStatus.LoopBackComplete += new ModbusReceiveEvent.MDRespondHandler(MpPLCConnectionStatus_LoopBackComplete);
                // The probe loop starts here, before the other protocol objects exist; its handler
                // touches only the button state and the shared PLC flag.
                TestPLCState();


                MpReadMettlerData = new ModbusProtocol();
                // Bound to ReadMettlerDataComplete2, which takes the station number from the reply
                // key rather than from the stationNo field.
                MpReadMettlerData.ReadMettlerDataComplete += new ModbusReceiveEvent.MDRespondHandler(MpReadMettlerData_ReadMettlerDataComplete2);


                // Seeds the order's RealScaleValue from this machine's RealTimeValue slot; codes
                // outside 1 to 10 leave the model's own value.
                switch (MachineCode)
                {
                    case 1:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_1;
                        break;
                    case 2:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_2;
                        break;
                    case 3:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_3;
                        break;
                    case 4:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_4;
                        break;
                    case 5:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_5;
                        break;
                    case 6:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_6;
                        break;
                    case 7:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_7;
                        break;
                    case 8:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_8;
                        break;
                    case 9:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_9;
                        break;
                    case 10:
                        CurrentWorkOrder.RealScaleValue = RealTimeValue.RealTimeWeighing.NO_10;
                        break;
                }
                // Group names must match the device configuration exactly; gScaleUpDownValue has
                // no protocol of its own and only maps coil replies in
                // MpRealTimeValue_ReadSeriesDataComplete.
                gRealTimeValue = deviceService.listGroups.Where(d => d.Name == "RealTimeValue").FirstOrDefault();
                MpRealTimeValue = new ModbusProtocol();
                MpRealTimeValue.ReadSeriesDataComplete += MpRealTimeValue_ReadSeriesDataComplete;

                gScaleUpDownValue = deviceService.listGroups.Where(n => n.Name == "ScaleUpDownValue").FirstOrDefault();

                // Up and down use separate protocol objects on the same ScaleUpDown coil, so each
                // write's reply sets its own acknowledgement flag.
                gScaleUpDown = deviceService.listGroups.Where(d => d.Name == "ScaleUpDown").FirstOrDefault();
                MpScaleUp = new ModbusProtocol();
                MpScaleUp.WriteSeriesDataComplete += MpScaleUp_WriteSeriesDataComplete;
                MpScaleDown = new ModbusProtocol();
                MpScaleDown.WriteSeriesDataComplete += MpScaleDown_WriteSeriesDataComplete;

                gMeterZero = deviceService.listGroups.Where(d => d.Name == "MeterZero").FirstOrDefault();
                // Two protocol objects form a pulse: the first writes 1, its reply handler writes
                // 0 through the second, and the reply to that second write starts the material
                // weighing.
                MpMeterZero = new ModbusProtocol();
                MpMeterZero.WriteSeriesDataComplete += MpMeterZero_WriteSeriesDataComplete;
                MpMeterZero2 = new ModbusProtocol();
                MpMeterZero2.WriteSeriesDataComplete += MpMeterZero2_WriteSeriesDataComplete;

                // Vibrate writes go to the coil titled "6" in the ScaleUpDown group, and their
                // replies are ignored.
                MpVibrate = new ModbusProtocol();
                MpVibrate.WriteSeriesDataComplete += MpVibrate_WriteSeriesDataComplete;

                gWeighing = deviceService.listGroups.Where(d => d.Name == "Weighing").FirstOrDefault();
                MpWeighing = new ModbusProtocol(); ;
                // Mixed writes carry whole coil tables; their reply handler acts only in the final
                // stop stage.
                MpWeighing.WriteMixedDataComplete += MpWeighing_WriteMixedDataComplete;

                // InitSpeed must follow the gWeighing lookup, since it builds the tables from that
                // group's device list.
                InitSpeed();

                // Only machine 1 starts the shared read loop, which serves every station; the task
                // itself ends at once, because it only starts ReadDataTimer.
                Task mytask = new Task(()=> { if (this.MachineCode == 1)GetRealTimeWeighing(); });//仅启动一个计量逻辑
                mytask.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Starts an endless background probe: send a loopback read of "Q0.0", wait up to 5 s in
        /// 100 ms steps for the reply handler to set isState, and report a lost connection if it
        /// does not. When replies come, probes go out about every 5 s plus the reply time; when
        /// none come, the 5 s wait plus the 5 s sleep put about 10 s between probes, and each one
        /// reports disconnected. Exceptions thrown inside the task are not caught by the
        /// surrounding try.
        /// </summary>
        private void TestPLCState()
        {
            try
            {
                Task mytask = new Task(() => {
                    while (true)
                    {
                        Thread.Sleep(sleepTime);
                        isState = false;
                        GC.Collect();
                        MpPLCConnectionStatus.LoopBack(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, "Q0.0");
                        sleepTime = 5000;
                        // i runs from 0 to 49, so there are at most fifty 100 ms sleeps, 5 s in
                        // all.
                        for (int i = 0; i * 100 < 5000; i++)
                        {
                            if (isState)
                            {
                                break;
                            }
                            Thread.Sleep(100);
                        }
                        if (isState)
                        {
                            continue;
                        }
                        else
                        {
                            isPLCStateChange(false);
                        }
                    }
                });
                mytask.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// PLC状态连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void MpPLCConnectionStatus_LoopBackComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Any non-empty reply counts as connected, whatever its values; an empty one
                // reports disconnected at once without waiting out the probe loop's 5 s.
                if (pointValue.Count > 0)
                {
                    isState = true;//状态监测
                    isPLCStateChange(true);
                }
                else
                {
                    isPLCStateChange(false);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// PLC连接状态
        /// </summary>
        /// <param name="isConnection">PLC连接状态</param>
        public void isPLCStateChange(bool isConnection)
        {
            try
            {
                // On reconnect, and only when the shown state is Error, assigning MState to itself
                // re-runs its setter, which restores the button look and runningState from
                // _MState; when already connected, only the shared flag is written.
                if (isConnection)
                {
                    if (this.runningState == SystemEnum.RunningState.Error)
                    {
                        MState = MState;
                    }
                    if (MachineCode == 1)//仅1个自动称初始化修改界面设备连接状态，多个会导致假死状态
                        ModbusConnectionState.plcConnectionState.PLCState = true;
                }
                else
                {
                    // On disconnect the error look is set directly on the button model without
                    // touching _MState, so the next successful probe brings back the state from
                    // before the fault.
                    if (this.runningState != SystemEnum.RunningState.Error)
                    {
                        RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString(); 
                        RunButtonAttribute.Background = ErrorBackgroundColor;
                        RunButtonAttribute.Foreground = ErrorForegroundColor;
                        this.runningState = SystemEnum.RunningState.Error;
                    }
                    if (MachineCode == 1)
                        ModbusConnectionState.plcConnectionState.PLCState = false;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Starts the first read; after that the loop keeps itself going through ReadDataTimer, the
        /// reply handler and TimeOutTimer.
        /// </summary>
        private void GetRealTimeWeighing()
        {
            try
            {
                ReadDataTimer.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// One read request. The timer is stopped first so it cannot fire again while the reply is
        /// pending, and TimeOutTimer is armed. The request for the current stationNo then goes to
        /// the Modbus module IP, not the PLC IP used elsewhere, together with the current
        /// TransFlag.
        /// </summary>
        private void ReadDataTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            try
            {
                ReadDataTimer.Stop();
                ReadDataTimer.Close();

                TimeOutTimer.Start();
                ArrayList Btarr = new ArrayList();
                Btarr.Add(stationNo.ToString() + ": ReadMettlerData");
                Log.GetIns().WriteReadmeLog(Btarr, LogType.STACKINGPRODUCTION, "Value");

                MpReadMettlerData.ReadMettlerData(deviceService.ModbusModuleIP, int.Parse(deviceService.Port), stationNo.ToString(), TransFlag);
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.WEIGHING);
            }
        }


        /// <summary>
        /// Runs when no reply came within 100 ms: it logs, disposes the read protocol object and
        /// starts the next read without advancing stationNo or TransFlag. It does not stop
        /// TimeOutTimer, which resets automatically by default, so the timer keeps firing every 100
        /// ms until a reply handler stops it.
        /// </summary>
        private void TimeOutTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            try
            {
                ArrayList Btarr = new ArrayList();
                Btarr.Add(stationNo.ToString() + ": TimeOut");
                Log.GetIns().WriteReadmeLog(Btarr, LogType.STACKINGPRODUCTION, "Value");

                MpReadMettlerData.Dispose();
                ReadDataTimer.Start();
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.WEIGHING);
            }
        }      


        /// <summary>
        /// Decimal-form reply handler: it stores raw/10 minus this control's own tare into the slot
        /// of the stationNo field. Its finally block advances the station and the counter and
        /// restarts the read timer, so the loop continues even if storing fails.
        /// </summary>
        private void MpReadMettlerData_ReadMettlerDataComplete(object sender, decimal dataValue)
        {          
            TimeOutTimer.Stop();

            StringBuilder errorMessage = new StringBuilder();

            try
            {
                ArrayList arr1 = new ArrayList();
                arr1.Add(stationNo.ToString() + ":  " + (dataValue / 10).ToString());
                Log.GetIns().WriteReadmeLog(arr1, LogType.RUNNING, "Value");
                switch (stationNo)
                {
                    case 1:
                        RealTimeValue.RealTimeWeighing.NO_1 = dataValue / 10 - EmptyBucketWG;
                        break;
                    case 2:
                        RealTimeValue.RealTimeWeighing.NO_2 = dataValue / 10 - EmptyBucketWG;
                        break;
                    case 3:
                        RealTimeValue.RealTimeWeighing.NO_3 = dataValue / 10 - EmptyBucketWG;
                        break;
                    case 4:
                        RealTimeValue.RealTimeWeighing.NO_4 = dataValue / 10 - EmptyBucketWG;
                        break;
                    case 5:
                        RealTimeValue.RealTimeWeighing.NO_5 = dataValue / 10 - EmptyBucketWG;
                        break;
                    case 6:
                        RealTimeValue.RealTimeWeighing.NO_6 = dataValue / 10 - EmptyBucketWG;
                        break;
                    case 7:
                        RealTimeValue.RealTimeWeighing.NO_7 = dataValue / 10 - EmptyBucketWG;
                        break;
                    case 8:
                        RealTimeValue.RealTimeWeighing.NO_8 = dataValue / 10 - EmptyBucketWG;
                        break;
                    case 9:
                        RealTimeValue.RealTimeWeighing.NO_9 = dataValue / 10 - EmptyBucketWG;
                        break;
                    case 10:
                        RealTimeValue.RealTimeWeighing.NO_10 = dataValue / 10 - EmptyBucketWG;
                        break;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
            finally
            {
                // The request loop only ever asks stations 1 to 3, wrapping 3 back to 1.
                stationNo++;
                if (stationNo > 3) stationNo = 1;

                TransFlag++;
                if (TransFlag > 65535) TransFlag = 1;

                ReadDataTimer.Start();
            }
        }

        /// <summary>
        /// Reply handler bound in OnChildConstructors. It stops the timeout, takes the first key of
        /// the reply as the station and that key's value as the raw reading, and stores the reading
        /// into that station's slot. The local stationNo inside try is a string from the reply,
        /// while the one advanced in finally is the field. A reply with no keys throws inside try,
        /// but finally still advances the counters and restarts the read, so a bad reply does not
        /// stop the loop.
        /// </summary>
        private void MpReadMettlerData_ReadMettlerDataComplete2(object sender, Dictionary<string, string> PointValue)
        {           
            
            TimeOutTimer.Stop();

            StringBuilder errorMessage = new StringBuilder();

            try
            {
                var stationNo = PointValue.Keys.First().ToString();
                // Convert.ToDecimal parses with the current culture; a non-numeric value throws,
                // and nothing is stored for this reply.
                decimal dataValue = Convert.ToDecimal(PointValue[PointValue.Keys.First()]);

                ArrayList arr1 = new ArrayList();
                arr1.Add(stationNo.ToString() + ":  " + (dataValue / 10).ToString());
                Log.GetIns().WriteReadmeLog(arr1, LogType.STACKINGPRODUCTION, "Value");
                // Each slot gets raw/10 minus the EmptyBucketWG of that station's machine. Raw 12345
                // with a tare of 200 stores 1234.5 − 200 = 1034.5. Keys other than "1" to "10"
                // store nothing.
                switch (stationNo)
                {
                    case "1":
                        RealTimeValue.RealTimeWeighing.NO_1 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(1, 0);
                        break;
                    case "2":
                        RealTimeValue.RealTimeWeighing.NO_2 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(2, 0);
                        break;
                    case "3":
                        RealTimeValue.RealTimeWeighing.NO_3 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(3, 0);
                        break;
                    case "4":
                        RealTimeValue.RealTimeWeighing.NO_4 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(4, 0);
                        break;
                    case "5":
                        RealTimeValue.RealTimeWeighing.NO_5 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(5, 0);
                        break;
                    case "6":
                        RealTimeValue.RealTimeWeighing.NO_6 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(6, 0);
                        break;
                    case "7":
                        RealTimeValue.RealTimeWeighing.NO_7 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(7, 0);
                        break;
                    case "8":
                        RealTimeValue.RealTimeWeighing.NO_8 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(8, 0);
                        break;
                    case "9":
                        RealTimeValue.RealTimeWeighing.NO_9 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(9, 0);
                        break;
                    case "10":
                        RealTimeValue.RealTimeWeighing.NO_10 = dataValue / 10 - EmptyBucketWGs.GetOrAdd(10, 0);
                        break;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e  , LogType.WEIGHING);
            }
            finally
            {
                stationNo++;
                if (stationNo > 3) stationNo = 1;

                TransFlag++;
                if (TransFlag > 65535) TransFlag = 1;

                ReadDataTimer.Start();
            }
        }
        #region 实时值
        /// <summary>
        /// Starts a worker that reads the coils of the device titled "ScaleUpDownValue" in the
        /// RealTimeValue group every 200 ms without end, feeding
        /// MpRealTimeValue_ReadSeriesDataComplete. If the group or the device is missing, the
        /// worker ends at once and no position edges are produced.
        /// </summary>
        private void ReadRealTimeValue()
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (object send, DoWorkEventArgs args) =>
                {
                    if (gRealTimeValue != null && gRealTimeValue.listDevices.Count > 0)
                    {
                        Device d = gRealTimeValue.listDevices.Where(t => t.Title == "ScaleUpDownValue").FirstOrDefault();
                        if (d != null)
                        {
                            while(true)
                            {
                                MpRealTimeValue.ReadSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.ReadCoilStatus, d.IO_Address, d.Length);
                                Thread.Sleep(200);
                            }
                        }
                    }
                };
                bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) => 
                {
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Only a reply with exactly as many points as gScaleUpDownValue has devices is used. Each
        /// key is matched to a device by IO address, and the titles ScaleUpValue and ScaleDownValue
        /// set the position flags, with "1" meaning the position is reached. Every exception,
        /// including one from a null group, is swallowed without logging.
        /// </summary>
        private void MpRealTimeValue_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue.Count == gScaleUpDownValue.listDevices.Count)
                {
                    foreach (string key in pointValue.Keys)
                    {
                        foreach (Device d in gScaleUpDownValue.listDevices)
                        {
                            if (key == d.IO_Address)
                            {
                                switch (d.Title)
                                {
                                    case "ScaleUpValue":
                                        ScaleUpPositionValue = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                    case "ScaleDownValue":
                                        ScaleDownPositionValue = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        #endregion

        #region 称位上下
        private bool _ScaleUpPositionValue = false;
        /// <summary>
        /// Acts only on a change, and only on the false-to-true edge, where it logs and starts
        /// IsEmptyBuketCheck to capture the tare. A reply that repeats 1 does nothing, so each rise
        /// triggers one tare check.
        /// </summary>
        public bool ScaleUpPositionValue
        {
            get
            {
                return _ScaleUpPositionValue;
            }
            set
            {
                if (_ScaleUpPositionValue != value)
                {
                    _ScaleUpPositionValue = value;
                    if (value)
                    {
                        arrLog.Clear();
                        arrLog.Add("称位上升到位");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                        IsEmptyBuketCheck();
                    }
                }
            }
        }

        private bool _ScaleDownPositionValue = false;
        /// <summary>
        /// Same edge rule: reaching the down position hands over to NextMeteringJudge, which starts
        /// the next batch or ends the order; the call runs on the thread that delivered the coil
        /// reply.
        /// </summary>
        public bool ScaleDownPositionValue
        {
            get
            {
                return _ScaleDownPositionValue;
            }
            set
            {
                if (_ScaleDownPositionValue != value)
                {
                    _ScaleDownPositionValue = value;
                    if (value)
                    {
                        arrLog.Clear();
                        arrLog.Add("称位下降到位");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                        NextMeteringJudge();
                    }
                }
            }
        }

        /// <summary>
        /// Acknowledgement flags for the up and down writes: cleared before each write, set by the
        /// reply handler on a "0" reply, and polled by the writing method.
        /// </summary>
        bool isWriteScaleUp =true;
        bool isWriteScaleDown = true;

        /// <summary>
        /// Writes 1 to the ScaleUpDown coil, then blocks the calling thread for up to 3 s (30 × 100
        /// ms) waiting for the acknowledgement. Without it, a worker calls this method again, so
        /// writes repeat about every 3 s until a "0" reply arrives. With no ScaleUpDown device
        /// nothing is written, the flag stays false and the repeats go on. Errors are logged and
        /// rethrown to the caller.
        /// </summary>
        public void WeightingScaleUp() //称位上台面升
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("称位上升开始");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                Device d = gScaleUpDown.listDevices.Where(t => t.Title == "ScaleUpDown").FirstOrDefault();
                isWriteScaleUp = false;
                if (d != null)
                    MpScaleUp.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteMultCoils, d.IO_Address, new string[] { "1" });//台面上升1
                Task mytask = new Task(() => {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isWriteScaleUp)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    });
                mytask.Start();
                mytask.Wait();
                mytask.Dispose();
                if (!isWriteScaleUp)//判断写入发送是否超时，3秒没收到反馈值，重写写入
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            WeightingScaleUp();
                        };
                        bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            bw.Dispose();
                        };
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
                
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
                throw e;
            }
        }

        /// <summary>
        /// Only a reply whose first value is "0" counts as done; any other reply leaves the flag
        /// false, and the writer tries again.
        /// </summary>
        private void MpScaleUp_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    isWriteScaleUp = true;//写入完成           
                    arrLog.Clear();
                    arrLog.Add(string.Format("称位上升完成"));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Mirror of WeightingScaleUp that writes 0 to the same coil, so one coil carries both
        /// directions: 1 raises, 0 lowers. It is called from the final-stage write reply, so that
        /// reply thread waits here for up to 3 s.
        /// </summary>
        public void WeightingScaleDown() //称位下台面降
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("称位下降开始");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                Device d = gScaleUpDown.listDevices.Where(t => t.Title == "ScaleUpDown").FirstOrDefault();
                isWriteScaleDown = false;
                if (d != null)
                    MpScaleDown.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteMultCoils, d.IO_Address, new string[] { "0" });//台面下降1
                Task mytask = new Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isWriteScaleDown)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                mytask.Start();
                mytask.Wait();
                mytask.Dispose();
                if (!isWriteScaleDown)
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            WeightingScaleDown();
                        };
                        bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            bw.Dispose();
                        };
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
                
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
                throw e;
            }
        }

        /// <summary>
        /// Same "0" rule as the up reply; the flag stops WeightingScaleDown from writing again.
        /// </summary>
        private void MpScaleDown_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    isWriteScaleDown = true;//写入完成
                    arrLog.Clear();
                    arrLog.Add(string.Format("称位下降完成"));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }
        #endregion
        #region 表头清零

        /// <summary>
        /// Acknowledgement flag for the first half of the zero pulse, polled by MeterZero.
        /// </summary>
        bool isWriteMeterZero = false;

        /// <summary>
        /// Starts the zero pulse by writing 1 to the MeterZero coil, then waits up to 3 s for the
        /// reply and tries again the same way as WeightingScaleUp. isZero is only passed on to the
        /// next try. The material weighing starts only once the second half of the pulse is
        /// acknowledged.
        /// </summary>
        public void MeterZero(bool isZero)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("表头归零开始");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                Device d = gMeterZero.listDevices.Where(t => t.Title == "MeterZero").FirstOrDefault();
                isWriteMeterZero = false;
                if (d != null)
                    MpMeterZero.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteMultCoils, d.IO_Address, new string[] { "1" });
                Task mytask = new Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isWriteMeterZero)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                mytask.Start();
                mytask.Wait();
                mytask.Dispose();
                if (!isWriteMeterZero)
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            MeterZero(isZero);
                        };
                        bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            bw.Dispose();
                        };
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
               
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
                throw e;
            }
        }

        /// <summary>
        /// On the first acknowledgement it writes 0 to the same coil through MpMeterZero2 to finish
        /// the pulse. The flag is set before that write, so MeterZero stops retrying even if the 0
        /// write gets no reply.
        /// </summary>
        private void MpMeterZero_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    isWriteMeterZero = true;//写入完成
                    Device d = gMeterZero.listDevices.Where(t => t.Title == "MeterZero").FirstOrDefault();
                    if (d != null)
                        MpMeterZero2.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteMultCoils, d.IO_Address, new string[] { "0" });//写入0
                    arrLog.Clear();
                    arrLog.Add(string.Format("表头归零完成"));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// An acknowledged 0 write starts MaterialWeighingRun on the reply thread; any other reply
        /// leaves the cycle waiting, with nothing to try again.
        /// </summary>
        private void MpMeterZero2_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    MaterialWeighingRun();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }
        #endregion
        #region 计量称量
        /// <summary>
        /// Current feed stage, 1 to 5, that AutoSwitchSpeed checks; IsEmptyBuketCheck resets it to
        /// 1. Stage 5 means feeding has stopped, and the next "0" write reply finishes the cycle.
        /// </summary>
        private int SpeedNum = 1;

        /// <summary>
        /// Builds the coil tables from the Weighing group. A device's row index is its position in
        /// the list, not its title; the title decides which tables get the row and with which
        /// value. Positions from 7 on are skipped, and titles 1 to 5 are placed only at positions 0
        /// to 5. Speed_01 and Speed_02 have rows 0 to 4, so a titled device at position 5 throws
        /// there; the exception is logged and the rest of the build is skipped.
        /// </summary>
        private void InitSpeed()
        {
            try
            {
                Speed_01_ItemValues = new string[5, 2];
                Speed_02_ItemValues = new string[5, 2];
                Speed_03_ItemValues = new string[6, 2];
                Inch_Open_ItemValues = new string[6, 2];
                Inch_Close_ItemValues = new string[6, 2];
                Stop_ItemValues = new string[6, 2];

                for (int i1 = 0; i1 < gWeighing.listDevices.Count; i1++)
                {
                    if (i1 < 7)
                    {
                        // Title 1 is on in every table except Stop. Title 2 is on only for speeds
                        // 1 and 2, and title 3 only for speed 2. Title 4 is on for speeds 1 to 3
                        // and for inch-open but off for inch-close, so the inching cycle toggles
                        // it. Title 5 follows title 1 when its Step is 1 and is off everywhere
                        // otherwise.
                        switch (gWeighing.listDevices[i1].Title)
                        {
                            case "1":
                                if (i1 < 6)
                                {
                                    Speed_01_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_02_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_03_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Open_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Close_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Stop_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_01_ItemValues[i1, 1] = "1";
                                    Speed_02_ItemValues[i1, 1] = "1";
                                    Speed_03_ItemValues[i1, 1] = "1";
                                    Inch_Open_ItemValues[i1, 1] = "1";
                                    Inch_Close_ItemValues[i1, 1] = "1";
                                    Stop_ItemValues[i1, 1] = "0";
                                }
                                break;
                            case "2":
                                if (i1 < 6)
                                {
                                    Speed_01_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_02_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_03_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Open_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Close_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Stop_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_01_ItemValues[i1, 1] = "1";
                                    Speed_02_ItemValues[i1, 1] = "1";
                                    Speed_03_ItemValues[i1, 1] = "0";
                                    Inch_Open_ItemValues[i1, 1] = "0";
                                    Inch_Close_ItemValues[i1, 1] = "0";
                                    Stop_ItemValues[i1, 1] = "0";
                                }
                                break;
                            case "3":
                                if (i1 < 6)
                                {
                                    Speed_01_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_02_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_03_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Open_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Close_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Stop_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_01_ItemValues[i1, 1] = "0";
                                    Speed_02_ItemValues[i1, 1] = "1";
                                    Speed_03_ItemValues[i1, 1] = "0";
                                    Inch_Open_ItemValues[i1, 1] = "0";
                                    Inch_Close_ItemValues[i1, 1] = "0";
                                    Stop_ItemValues[i1, 1] = "0";
                                }
                                break;
                            case "4":
                                if (i1 < 6)
                                {
                                    Speed_01_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_02_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_03_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Open_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Close_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Stop_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_01_ItemValues[i1, 1] = "1";
                                    Speed_02_ItemValues[i1, 1] = "1";
                                    Speed_03_ItemValues[i1, 1] = "1";
                                    Inch_Open_ItemValues[i1, 1] = "1";
                                    Inch_Close_ItemValues[i1, 1] = "0";
                                    Stop_ItemValues[i1, 1] = "0";
                                }
                                break;
                            case "5":
                                if (i1 < 6)
                                {
                                    Speed_01_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_02_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Speed_03_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Open_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Inch_Close_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    Stop_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                    if (gWeighing.listDevices[i1].Step == 1)
                                    {
                                        Speed_01_ItemValues[i1, 1] = "1";
                                        Speed_02_ItemValues[i1, 1] = "1";
                                        Speed_03_ItemValues[i1, 1] = "1";
                                        Inch_Open_ItemValues[i1, 1] = "1";
                                        Inch_Close_ItemValues[i1, 1] = "1";
                                        Stop_ItemValues[i1, 1] = "0";
                                    }
                                    else
                                    {
                                        Speed_01_ItemValues[i1, 1] = "0";
                                        Speed_02_ItemValues[i1, 1] = "0";
                                        Speed_03_ItemValues[i1, 1] = "0";
                                        Inch_Open_ItemValues[i1, 1] = "0";
                                        Inch_Close_ItemValues[i1, 1] = "0";
                                        Stop_ItemValues[i1, 1] = "0";
                                    }
                                }
                                break;
                            // Title 6 is off in every table it joins and is left out of Speed_01
                            // and Speed_02; unlike the other titles, it is written at its list
                            // position without the under-6 check.
                            case "6":
                                Speed_03_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                Inch_Open_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                Inch_Close_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                Stop_ItemValues[i1, 0] = gWeighing.listDevices[i1].IO_Address;
                                Speed_03_ItemValues[i1, 1] = "0";
                                Inch_Open_ItemValues[i1, 1] = "0";
                                Inch_Close_ItemValues[i1, 1] = "0";
                                Stop_ItemValues[i1, 1] = "0";
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Serialises RecordFlowTimer ticks: System.Timers.Timer raises Elapsed on pool threads and
        /// ticks can overlap at 50 ms, so without the lock two ticks could both advance SpeedNum.
        /// </summary>
        private object lockList = new object();
        /// <summary>
        /// Each tick checks the next threshold only while the reading is above zero, so a zero or
        /// negative net reading keeps the current stage.
        /// </summary>
        private void RecordFlowTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (lockList)
                {
                    if (CurrentWorkOrder.RealScaleValue > 0)
                    {
                        AutoSwitchSpeed(SpeedNum);                        
                    }
                }                
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Each stage compares the reading with SetValue minus a distance from the order and, once
        /// the reading reaches it, moves to the next stage and writes that stage's table. With
        /// SetValue 5000, Speed2 1500, Speed3 500, Inching 100 and DropDiff 20, speed 2 starts at
        /// 3500, speed 3 at 4500, inching at 4900 and the stop at 4980. Only one stage advances per
        /// tick, because the stage is passed in once.
        /// </summary>
        private void AutoSwitchSpeed(int SpeedNumcc)
        {
            try
            {
                switch (SpeedNumcc)
                {
                    case 1:
                        decimal Speed1 = CurrentWorkOrder.SetValue - CurrentWorkOrder.Speed2;//一速转二速
                        if (Speed1 <= CurrentWorkOrder.RealScaleValue)
                        {                            
                            arrLog.Clear();
                            arrLog.Add(string.Format("一段变速{0},实时值{1}---------------------", Speed1, CurrentWorkOrder.RealScaleValue));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString() + "_RealTimeFlow_Auto");

                            SpeedNum = 2;
                            SwitchingSpeed(2);
                        }
                        break;
                    case 2:
                        decimal Speed2 = CurrentWorkOrder.SetValue - CurrentWorkOrder.Speed3;//转三速
                        if (Speed2 <= CurrentWorkOrder.RealScaleValue)
                        {
                            arrLog.Clear();
                            arrLog.Add(string.Format("二段变速{0},实时值{1}---------------------", Speed2, CurrentWorkOrder.RealScaleValue));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString() + "_RealTimeFlow_Auto");

                            SpeedNum = 3;
                            SwitchingSpeed(3);
                        }
                        break;
                    case 3:
                        decimal Speed3 = CurrentWorkOrder.SetValue - CurrentWorkOrder.Inching;//转断续落料
                        if (Speed3 <= CurrentWorkOrder.RealScaleValue)
                        {
                            arrLog.Clear();
                            arrLog.Add(string.Format("三段变速{0},实时值{1}---------------------", Speed3, CurrentWorkOrder.RealScaleValue));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString() + "_RealTimeFlow_Auto");

                            SpeedNum = 4;
                            SwitchingSpeed(4);
                        }
                        break;
                    case 4:
                        // Final stage: after the Stop table is written, the flow timer is stopped,
                        // so no more checks run until IsEmptyBuketCheck starts it again.
                        decimal Speed4 = CurrentWorkOrder.SetValue - CurrentWorkOrder.DropDiff;//转断续落料完成停止
                        if (Speed4 <= CurrentWorkOrder.RealScaleValue)
                        {
                            arrLog.Clear();
                            arrLog.Add(string.Format("寸动变速{0},实时值{1}---------------------", Speed4, CurrentWorkOrder.RealScaleValue));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString() + "_RealTimeFlow_Auto");

                            SpeedNum = 5;
                            SwitchingSpeed(5);
                            RecordFlowTimer.Stop();
                            RecordFlowTimer.Close();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Every switch first stops the inching cycle so it cannot overwrite the new table, and
        /// stages 3 to 5 also stop the vibration. Stage 4 writes nothing itself: it starts
        /// InchTimer at 5 ms with InchOpen false, so the close table is written almost at once. Any
        /// value outside 1 to 4, including 5, writes the all-off Stop table.
        /// </summary>
        protected void SwitchingSpeed(int SpeedType)
        {
            try
            {
                if (InchTimer.Enabled)
                {
                    InchTimer.Stop();
                    InchTimer.Close();
                }
                switch (SpeedType)
                {
                    case 1:
                        WriteAddress(Speed_01_ItemValues);//一速运行
                        break;
                    case 2:
                        WriteAddress(Speed_02_ItemValues);//二速运行
                        break;
                    case 3:
                        if (VibrateTimer.Enabled)
                        {
                            VibrateTimer.Stop();
                            VibrateTimer.Close();
                        }
                        WriteAddress(Speed_03_ItemValues);//自动停
                        break;
                    case 4:
                        if (VibrateTimer.Enabled)
                        {
                            VibrateTimer.Stop();
                            VibrateTimer.Close();
                        }
                        InchTimer.Interval = 5;
                        InchOpen = false;
                        InchTimer.Start();
                        break;
                    case 5:
                        if (VibrateTimer.Enabled)
                        {
                            VibrateTimer.Stop();
                            VibrateTimer.Close();
                        }
                        WriteAddress(Stop_ItemValues);//全停
                        break;
                    default:
                        if (VibrateTimer.Enabled)
                        {
                            VibrateTimer.Stop();
                            VibrateTimer.Close();
                        }
                        WriteAddress(Stop_ItemValues);//全停
                        break;
                }

            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }
        /// <summary>
        /// Counts the open phases written during inching; this method is the only place it changes.
        /// </summary>
        private int InchNum = 0;
        /// <summary>
        /// Writes the table for the current phase, then sets the hold time before flipping the
        /// phase, so the close table is held 1000 ms and the open table 500 ms. After
        /// SwitchingSpeed(4) the order is close at about 5 ms, open at about 1005 ms, close at
        /// about 1505 ms, and so on until another switch stops the timer.
        /// </summary>
        private void InchTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            try
            {
                InchTimer.Close();
                InchTimer.Stop();
                if (InchOpen)
                {
                    //轻称添加寸动值
                    InchNum++;
                    WriteAddress(Inch_Open_ItemValues);
                }
                else
                {
                    WriteAddress(Inch_Close_ItemValues);
                }
                InchTimer.Interval = InchOpen ? 500 : 1000;
                InchOpen = !InchOpen;
                InchTimer.Start();
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.WEIGHING);
            }
        }
        /// <summary>
        /// Starts vibrating; the first tick, after 500 ms, writes the coil off. SwitchingSpeed only
        /// ever stops this timer.
        /// </summary>
        public void RunVibrateTimer()
        {
            VibrateOpen = false;
            VibrateTimer.Interval = 500;
            VibrateTimer.Start();
        }
        /// <summary>
        /// The vibrate coil is the device titled "6" in the ScaleUpDown group, not in the Weighing
        /// group; if it is missing, the write is skipped.
        /// </summary>
        private void WriteVibrate(bool isRun)
        {
            try
            {
                Device d = gScaleUpDown.listDevices.Where(t => t.Title == "6").FirstOrDefault();
                if (d != null)
                    MpVibrate.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteMultCoils, d.IO_Address, new string[] { (isRun ? "1" : "0") });
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Replies to vibrate writes are ignored, and a failed write is not repeated.
        /// </summary>
        private void MpVibrate_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
        }

        /// <summary>
        /// Same pattern as inching: it writes the current value, then holds it 2000 ms after
        /// writing off and 1000 ms after writing on, before flipping.
        /// </summary>
        private void VibrateTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            try
            {
                VibrateTimer.Close();
                VibrateTimer.Stop();
                WriteVibrate(VibrateOpen);
                VibrateTimer.Interval = VibrateOpen ? 1000 : 2000;
                VibrateOpen = !VibrateOpen;
                VibrateTimer.Start();
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.WEIGHING);
            }
        }


        /// <summary>
        /// Sends a whole table to the PLC as one ForceMultCoils request; the reply arrives in
        /// MpWeighing_WriteMixedDataComplete.
        /// </summary>
        private void WriteAddress(string[,] ItemValues)
        {
            try
            {
                MpWeighing.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.ForceMultCoils, ItemValues);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Acts only in stage 5, where a reply whose first value is "0" uploads the weight and
        /// lowers the scale; this reply thread then blocks in WeightingScaleDown for up to 3 s.
        /// Replies to the tables of earlier stages are ignored.
        /// </summary>
        private void MpWeighing_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            if (SpeedNum == 5)
            {
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    WeightUpLoad();
                    WeightingScaleDown();
                }
            }
        }
        #endregion
        #region 工单管理
        //开始计量工单
        public void WOMeteringStart()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("工单计量启动");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                // On success the order is marked 2 in the background, the button shows RUNNING and
                // Metering is set; this method starts no weighing step itself. No order, or any
                // exception, leaves the control IDLE.
                if (GetWorkOrder())
                {
                    arrLog.Clear();
                    arrLog.Add("获取工单成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                    UpdateWorkOrderState(CurrentWorkOrder.WorkOrderNo, 2);  //计量中
                    MState = SystemEnum.RunningState.RUNNING;
                    CurrentWorkOrder.Metering = true;
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("无可计量工单");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                    MState = SystemEnum.RunningState.IDLE;
                }
            }
            catch (Exception e)
            {
                MState = SystemEnum.RunningState.IDLE;
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }       

       /// <summary>
       /// 原料计量流程步骤
       /// </summary>
        public void MaterialWeighingRun()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("原料计量开始");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                // The cycle begins with the zero check here; every later step follows from
                // callbacks and position edges.
                IsZeroCheck();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
                throw e;
            }
        }


        /// <summary>
        /// 零点检查
        /// </summary>
        public void IsZeroCheck()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("零点检测开始");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                // Resets the flag, then waits on a worker for a stable zero. Every 100 ms a
                // reading between ZeroLowerlimit×1000 and ZeroUpperlimit×1000 adds one to the run,
                // and any other reading resets it. The wait ends when run/10 exceeds
                // ZeroStableTimes: with ZeroStableTimes 2, a run of 20 gives 2.0, which is not
                // greater, and 21 gives 2.1, so 21 samples or about 2.1 s. There is no timeout;
                // the wait ends early only if IsZeroing is set from outside.
                IsZeroing = false;
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            arrLog.Clear();
                            arrLog.Add("零点判断确认");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                            decimal iMumZero = 0;
                            while (!IsZeroing)
                            {
                                if (CurrentWorkOrder.RealScaleValue >= Settings.Default.ZeroLowerlimit * 1000 && CurrentWorkOrder.RealScaleValue <= Settings.Default.ZeroUpperlimit * 1000)
                                {
                                    iMumZero++;
                                }
                                else
                                {
                                    iMumZero = 0;
                                }

                                if (iMumZero / 10 > Settings.Default.ZeroStableTimes)
                                {
                                    break;
                                }
                                System.Threading.Thread.Sleep(100);
                            }
                            IsZeroing = true;

                            arrLog.Clear();
                            arrLog.Add("零点判断确认成功");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, LogType.PROCESSEXECUTION);
                        }
                    });
                    // Completion raises the scale on the completion thread; WeightingScaleUp can
                    // block that thread for up to 3 s and throws out of this handler on error.
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        WeightingScaleUp();
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }

            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
                throw e;
            }
        }

        public void IsEmptyBuketCheck()
        {
            try
            {
                // Clears this machine's tare first, so the shared read loop stores gross readings
                // while the bucket is measured instead of subtracting the old tare from them. The
                // stability wait works like IsZeroCheck but uses BucketWgLowerLimit and
                // BucketWgUpperLimit, with the same ZeroStableTimes count.
                EmptyBucketWG = 0;
                arrLog.Clear();
                arrLog.Add("空桶重量检测开始");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                IsEmptyBucketing = false;
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            arrLog.Clear();
                            arrLog.Add("空桶重量判断确认");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                            decimal iMumZero = 0;
                            while (!IsEmptyBucketing)
                            {
                                if (CurrentWorkOrder.RealScaleValue >= Settings.Default.BucketWgLowerLimit * 1000 && CurrentWorkOrder.RealScaleValue <= Settings.Default.BucketWgUpperLimit*1000)
                                {
                                    iMumZero++;
                                }
                                else
                                {
                                    iMumZero = 0;
                                }

                                if (iMumZero / 10 > Settings.Default.ZeroStableTimes)
                                {
                                    break;
                                }
                                System.Threading.Thread.Sleep(100);
                            }
                            IsEmptyBucketing = true;

                            arrLog.Clear();
                            arrLog.Add("空桶重量判断确认成功");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, LogType.PROCESSEXECUTION);
                        }
                    });
                    // The reading at completion becomes the tare, and the stage machine restarts
                    // at 1 with the flow timer; from then on this station's slot holds readings
                    // net of the bucket.
                    bw.RunWorkerCompleted += delegate
                    {
                        EmptyBucketWG = CurrentWorkOrder.RealScaleValue;
                        RecordFlowTimer.Stop();
                        RecordFlowTimer.Close();
                        SpeedNum = 1;
                        RecordFlowTimer.Start();
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }

            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
                throw e;
            }
        }

        /// <summary>
        /// 计量称重上传 
        /// </summary>
        public void WeightUpLoad()
        {  
            try
            {
                // Builds and saves the record on a worker; with no order number nothing is saved.
                // The order's weight is scaled back by 1000, so WeighingValue 2480 is stored as
                // 2.48. The channel is "SS." plus the two-digit code, "SS.05" for machine 5. The
                // real-time record and the batch record are saved by two further independent
                // workers, so neither is guaranteed to finish first.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(delegate (object send, DoWorkEventArgs args)
                    {
                        arrLog.Clear();
                        arrLog.Add("原料计量结束，重量上报");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                        if (CurrentWorkOrder != null && !string.IsNullOrWhiteSpace(CurrentWorkOrder.WorkOrderNo))
                        {
                            WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();

                            workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                            workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<WeighingRecordModel>();

                            workOrderCompletionBarcodeModel.ProductNo = CurrentWorkOrder.FormulaNo;
                            workOrderCompletionBarcodeModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            workOrderCompletionBarcodeModel.Batch = CurrentWorkOrder.CurrentBatch;
                            workOrderCompletionBarcodeModel.OperatorID = systemSetting.OperatorID;

                            WeighingRecordModel wr1 = new WeighingRecordModel();
                            wr1.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            wr1.Batch = CurrentWorkOrder.CurrentBatch;
                            wr1.MaterialNo = CurrentWorkOrder.MaterialNo;
                            wr1.MaterialName = CurrentWorkOrder.MaterialName;
                            wr1.ChannelNo = "SS." + MachineCode.ToString().PadLeft(2, '0');
                            wr1.SetValue = CurrentWorkOrder.SetValue;
                            wr1.WeighingValue = CurrentWorkOrder.WeighingValue / 1000;
                            workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(wr1);

                            AddRealTimeWeighingRecord(wr1);
                            AddWeighingRecord(workOrderCompletionBarcodeModel);
                        }
                    });
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }

            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
                throw e;
            }
        }

        /// <summary>
        /// 衔接下一次的计量
        /// </summary>
        public void NextMeteringJudge()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("判断下一次的计量");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                // Batches run while CurrentBatch is below Batch: with Batch 3, finishing batch 2
                // starts batch 3, and finishing batch 3 ends the order through WorkCommandEnd. A
                // set workOrderEnd stops early, saving Complete or Process according to isComplete
                // and going IDLE.
                if (CurrentWorkOrder.CurrentBatch < CurrentWorkOrder.Batch)
                {
                    if (CurrentWorkOrder.workOrderEnd)
                    {
                        if (CurrentWorkOrder.isComplete)
                        {
                            UpdateWorkOrderState(CurrentWorkOrder.WorkOrderNo, (int)SystemEnum.WorkOrderState.Complete);           //完成
                        }
                        else
                        {
                            UpdateWorkOrderState(CurrentWorkOrder.WorkOrderNo, (int)SystemEnum.WorkOrderState.Process);           //暂停
                        }
                        CurrentWorkOrder.Dispose();
                        // Dispatcher.Invoke runs the MState change on the UI thread, since this
                        // method is reached from a coil reply thread.
                        btnStart.Dispatcher.Invoke(new Action(() => { MState = SystemEnum.RunningState.IDLE; }));//工单完成自动取消
                    }
                    else
                    {
                        arrLog.Clear();
                        arrLog.Add(string.Format("工单批次未结束，继续下一批次原料计量(配方参数更新-{0})", CurrentWorkOrder.UpdateFormula));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                        // The batch is advanced before any reload. GetWorkOrder then replaces
                        // CurrentBatch with the stored value, and if it finds no order the cycle
                        // stops here with no state change.
                        CurrentWorkOrder.CurrentBatch = CurrentWorkOrder.CurrentBatch + 1;   //下一批次

                        if (CurrentWorkOrder.UpdateFormula)
                        {
                            if (GetWorkOrder())
                            {
                                MaterialWeighingRun();
                            }
                        }
                        else
                        {
                            MaterialWeighingRun();
                        }
                    }
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("工单{0}，批次全部完成", CurrentWorkOrder.WorkOrderNo));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                    WorkCommandEnd();
                }

            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
                throw e;
            }
        }

        /// <summary>
        /// Clears Metering before the state update and the disposal; the IDLE switch goes through
        /// btnStart's Dispatcher, so btnStart must already be set.
        /// </summary>
        public void WorkCommandEnd()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("工单结束");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());

                CurrentWorkOrder.Metering = false;
                UpdateWorkOrderState(CurrentWorkOrder.WorkOrderNo, (int)SystemEnum.WorkOrderState.Complete);           //完成
                CurrentWorkOrder.Dispose();
                btnStart.Dispatcher.Invoke(new Action(() => { MState = SystemEnum.RunningState.IDLE; }));//工单完成自动取消
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
                throw e;
            }
        }

        /// <summary>
        /// Forwards the batch change with this control's MachineCode; with no subscriber nothing
        /// happens.
        /// </summary>
        private void UpdateWorkOrderBatch(string WorkOrderNo, int Batch)
        {
            if (WorkOrderBatchChange != null)
            {
                WorkOrderBatchChange(WorkOrderNo, Batch, this.MachineCode);
            }
        }

        /// <summary>
        /// 获取工单
        /// </summary>
        public bool GetWorkOrder()
        {
            try
            {
                // Disposes the current order first, so a false result leaves it cleared, and only
                // the first row is used. Weights are scaled by 1000 and rounded to one decimal
                // with banker's rounding: SetValue 2.5 gives 2500.0, and 0.00125 gives 1.25, which
                // rounds to 1.2. An empty or unparsable field throws; the error is logged and the
                // result is false.
                CurrentWorkOrder.Dispose();

                DataSet ds = b_MWorkOrder.GetWorkOrder(MachineCode.ToString());
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dt in ds.Tables[0].Rows)
                        {
                            // Each load clears workOrderEnd, which NextMeteringJudge checks to
                            // stop early.
                            CurrentWorkOrder .workOrderEnd=false;
                            CurrentWorkOrder.WorkOrderNo = dt["WorkOrderNo"].ToString();                                        //工单
                            CurrentWorkOrder.Batch = int.Parse(dt["Batch"].ToString());                                         //批次
                            CurrentWorkOrder.CurrentBatch = int.Parse(dt["CurrentBatch"].ToString());                           //当前批次
                            // StartBatch keeps the batch the order had when loaded, while
                            // CurrentBatch is later advanced by NextMeteringJudge.
                            CurrentWorkOrder.StartBatch = int.Parse(dt["CurrentBatch"].ToString());                           //启动时的当前批次
                            CurrentWorkOrder.FormulaNo = dt["ProductNo"].ToString();                                            //配方号
                            CurrentWorkOrder.MaterialNo = dt["MaterialNo"].ToString();                                          //物料编号
                            CurrentWorkOrder.MaterialName = dt["MaterialName"].ToString();                                      //物料名称                            
                            CurrentWorkOrder.SetValue = Math.Round(decimal.Parse(dt["SetValue"].ToString()) * 1000, 1);         //计量值
                            CurrentWorkOrder.UpdateFormula = false;
                            CurrentWorkOrder.Speed2 = Math.Round(decimal.Parse(dt["Speed2"].ToString()) * 1000, 1);            //二速秤量
                            CurrentWorkOrder.Speed3 = Math.Round(decimal.Parse(dt["Speed3"].ToString()) * 1000, 1);            //三速秤量
                            CurrentWorkOrder.Inching = Math.Round(decimal.Parse(dt["Inching"].ToString()) * 1000, 1);          //寸动秤量
                            CurrentWorkOrder.DropDiff = Math.Round(decimal.Parse(dt["DropDiff"].ToString()) * 1000, 1);          //自动停量
                            CurrentWorkOrder.Tolerance = Math.Round(decimal.Parse(dt["Tolerance"].ToString()) * 1000, 1);      //误差公差
                            break;
                        }

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.PROCESSEXECUTION);
                return false;
            }
        }


        #region 数据库操作

        /// <summary>
        /// 计量工单状态更新
        /// </summary>
        /// <param name="strWorkOrderNo">工单号</param>
        public void UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            // Writes the state on a worker. DoWork catches its own errors, so completion always
            // logs the state as updated and raises WorkOrderStateChange, whether or not the write
            // succeeded.
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        b_WorkOrder.UpdateWorkOrderState(strWorkOrderNo, OrderState);
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, LogType.PROCESSEXECUTION);
                    }
                });
                bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("更新工单状态[{0}]成功", OrderState.ToString()));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION, MachineCode.ToString());
                    if (WorkOrderStateChange != null)
                    {
                        WorkOrderStateChange(null);
                    }
                };
                bw.RunWorkerAsync();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// 选择工单完成条码并存盘
        /// </summary>
        /// <param name="workOrderCompletionBarcodeModel">工单完成条码</param>
        public void AddWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            // Saves the batch record on a worker. Completion logs the save as done, logs a print
            // start when the PrintBarcode setting is on, and raises WorkOrderStateChange only when
            // Metering is false, that is, after WorkCommandEnd.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("准备保存称量数据");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION);
                            bool b = b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel);
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, LogType.PROCESSEXECUTION);
                        }
                    });
                    bw.RunWorkerCompleted += delegate
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("称量数据保存成功");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION);

                            if (systemSetting.PrintBarcode)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("开始打印条码");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION);
                            }
                            if (!CurrentWorkOrder.Metering)
                            {
                                if (WorkOrderStateChange != null)
                                {
                                    WorkOrderStateChange(null);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, LogType.PROCESSEXECUTION);
                        }
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// Saves the per-material record on a worker and raises MaterialStockChange on completion,
        /// whether or not the save threw, since DoWork catches its own errors.
        /// </summary>
        public void AddRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("准备保存原料条码数据");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION);
                        b_WeighingRecord.AddRealTimeWeighingRecord(weighingRecordModel);
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, LogType.PROCESSEXECUTION);
                    }
                });
                bw.RunWorkerCompleted += delegate
                {
                    arrLog = new ArrayList();
                    arrLog.Add("原料条码数据保存成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.STACKINGPRODUCTION);
                    if (MaterialStockChange != null)
                    {
                        MaterialStockChange(null);
                    }
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// 打印工单条码
        /// </summary>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        public void PrintBarcode(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                // Nothing is printed when the PrintBarcode setting is off or when no layout is
                // set.
                if (!systemSetting.PrintBarcode) return;

                if (printBarcode != null)
                {
                    if (printBarcode.printWords != null)
                    {
                        foreach (PrintBarcode.PrintWord c in printBarcode.printWords)
                        {
                            #region
                            string messageContent = c.Text;
                            // Each word's Text is used as a resource key; when no resource
                            // matches, the Text itself becomes the label.
                            string messageKeyValue = (Application.Current.TryFindResource(messageContent) == null ? messageContent : Application.Current.TryFindResource(messageContent).ToString());
                            string word = messageKeyValue;
                            switch (c.Key)
                            {
                                case "WorkCommand":
                                    c.Content = word + workOrderCompletionBarcodeModel.WorkOrderNo;
                                    break;
                                case "Batch":
                                    c.Content = word + workOrderCompletionBarcodeModel.Batch;
                                    break;
                                case "FormulaName":
                                    c.Content = word + workOrderCompletionBarcodeModel.ProductNo;
                                    break;
                                case "MaterialPackageWeight":
                                    double WeighingValue = 0;
                                    // Sums both record lists in the stored unit and scales by
                                    // 1000, so records of 1.5 and 0.25 print as 1750 g; a null
                                    // list counts as 0.
                                    WeighingValue += (workOrderCompletionBarcodeModel.listWeighingRecordModels?.Sum(av => (double)av.WeighingValue) ?? 0) * 1000;
                                    WeighingValue += (workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels?.Sum(av => (double)av.WeighingValue) ?? 0) * 1000;
                                    c.Content = word + WeighingValue + " g";
                                    break;
                                case "MachineName":
                                    c.Content = word + systemSetting.MachineID;
                                    break;
                                case "WeighingTime":
                                    c.Content = word + DateTime.Now.ToString(DateFormatConst.ShowLongDateTimeFormat);
                                    break;
                                case "EffectiveTime":
                                    // EffectiveTime is fixed at seven days after printing, while
                                    // the 2D ExDate below adds CompletedBarcodeExDateAddDays.
                                    c.Content = word + DateTime.Now.AddDays(7).ToString(DateFormatConst.ShowDateFormat);
                                    break;
                                case "Barcode":
                                    // The barcode word is filled only when CreateBarcode is on and
                                    // the upper-cased FactoryCode equals Mtd.FactoryCode2DBarcode;
                                    // otherwise it is blanked.
                                    if (systemSetting.CreateBarcode && systemSetting.FactoryCode.ToUpper() == Mtd.FactoryCode2DBarcode)
                                    {
                                        c.Content = word + workOrderCompletionBarcodeModel.Barcode;
                                    }
                                    else
                                    {
                                        c.Content = string.Empty;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            #endregion
                        }

                    }

                    if (printBarcode.printCodes != null)
                    {
                        // Every 1D code gets the completion barcode, even when the barcode word
                        // above was blanked.
                        printBarcode.printCodes.ForEach(b => b.Code = workOrderCompletionBarcodeModel.Barcode);
                    }

                    if (systemSetting.CreateBarcode && systemSetting.FactoryCode.ToUpper() == Mtd.FactoryCode2DBarcode)
                    {
                        // 2D text needs both lists to be non-empty and reads row 0 of
                        // GetPrint2DBarcode; an empty table throws, the error is logged, and then
                        // nothing is printed for this call.
                        if (printBarcode.print2DCodeTypes != null && printBarcode.print2DCodes != null && printBarcode.print2DCodeTypes.Count > 0 && printBarcode.print2DCodes.Count > 0)
                        {
                            DataTable dt = b_WeighingRecord.GetPrint2DBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, workOrderCompletionBarcodeModel.Batch);
                            DataRow dr = dt.Rows[0];

                            // Only ValidFlag types are filled, in Order; Retain types get empty
                            // text, and unknown types keep the text they had.
                            foreach (PrintBarcode.Print2DCodeType c in printBarcode.print2DCodeTypes.Where(ww => ww.ValidFlag)
                                                                                       .OrderBy(order => order.Order))
                            {
                                #region
                                switch (c.Type)
                                {
                                    case "CompletionBarcode":
                                        c.Text = workOrderCompletionBarcodeModel.Barcode;
                                        break;
                                    case "ProductNo":
                                        c.Text = dr["ProductNo"].ToString();
                                        break;
                                    case "CusWorkOrderNo":
                                        c.Text = dr["CusWorkOrderNo"].ToString();
                                        break;
                                    case "WorkOrderNo":
                                        c.Text = workOrderCompletionBarcodeModel.WorkOrderNo;
                                        break;
                                    case "Batch":
                                        c.Text = workOrderCompletionBarcodeModel.Batch.ToString();
                                        break;
                                    case "FormulaCode":
                                        c.Text = workOrderCompletionBarcodeModel.ProductNo;
                                        break;
                                    case "FormulaName":
                                        c.Text = dr["FormulaName"].ToString();
                                        break;
                                    case "PartClass":
                                        c.Text = "2";
                                        break;
                                    case "WeighingWeight":
                                        c.Text = ((workOrderCompletionBarcodeModel.listWeighingRecordModels?.Sum(av => (double)av.WeighingValue) ?? 0) * 1000).ToString();
                                        break;
                                    case "Unit":
                                        c.Text = "g";
                                        break;
                                    case "WeighingTime":
                                        c.Text = DateTime.Now.ToString(c.Format);
                                        break;
                                    case "ExDate":
                                        c.Text = DateTime.Now.AddDays(systemSetting.CompletedBarcodeExDateAddDays).ToString(c.Format);
                                        break;
                                    case "MachineNo":
                                        c.Text = systemSetting.MachineID.ToString();
                                        break;
                                    case "Retain1":
                                        c.Text = string.Empty;
                                        break;
                                    case "Retain2":
                                        c.Text = string.Empty;
                                        break;
                                    case "Retain3":
                                        c.Text = string.Empty;
                                        break;
                                    default:
                                        break;
                                }
                                #endregion
                            }

                            // Each 2D code becomes the texts of the valid types in Order, joined
                            // by commas: WorkOrderNo "W1" at Order 1 and Batch "3" at Order 2 give
                            // "W1,3".
                            printBarcode.print2DCodes.ForEach(b => b.Code = string.Join(",", printBarcode.print2DCodeTypes
                                                                                           .Where(ww => ww.ValidFlag)
                                                                                           .OrderBy(order => order.Order)
                                                                                           .Select(barcode1 => barcode1.Text)));
                        }
                    }

                    printBarcode.TSCBarcodePrint();

                    // The normal label is printed first, and an error label follows only when some
                    // record has a non-zero IsError.
                    if (workOrderCompletionBarcodeModel.listWeighingRecordModels != null)
                    {
                        if (workOrderCompletionBarcodeModel.listWeighingRecordModels
                            .Where(err => err.IsError != 0).Count() > 0)
                        {
                            PrintErrorBarcode(workOrderCompletionBarcodeModel);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// 打印失败工单条码
        /// </summary>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        public void PrintErrorBarcode(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                // Clears every word first so nothing from an earlier label remains, then fills a
                // header and a grid. Labels here use Text as given, with no resource lookup, and
                // the label is printed even when it has no words.
                if (!systemSetting.PrintBarcode) return;
                if (printErrorBarcode != null)
                {
                    if (printErrorBarcode.printWords != null)
                    {
                        printErrorBarcode.printWords.ForEach(c => c.Content = "");

                        #region 标头信息
                        if (workOrderCompletionBarcodeModel.listWeighingRecordModels != null)
                        {
                            PrintBarcode.PrintWord print = printErrorBarcode.printWords.Where(name => name.Key == "WorkCommand").FirstOrDefault();
                            if (print != null)
                            {
                                string word = print.Text;
                                print.Content = word + workOrderCompletionBarcodeModel.WorkOrderNo;
                            }

                            print = printErrorBarcode.printWords.Where(name => name.Key == "Batch").FirstOrDefault();
                            if (print != null)
                            {
                                string word = print.Text;
                                print.Content = word + workOrderCompletionBarcodeModel.Batch.ToString();
                            }

                            print = printErrorBarcode.printWords.Where(name => name.Key == "RowError").FirstOrDefault();
                            if (print != null)
                            {
                                // RowError takes the first record with PrintError 1 and shows
                                // AlarmStation, then its weight ×1000 with " g"; with no such
                                // record it stays blank.
                                WeighingRecordModel weighing = workOrderCompletionBarcodeModel.listWeighingRecordModels.Where(pe => pe.PrintError == 1).FirstOrDefault();
                                if (weighing != null)
                                {
                                    print.Content = workOrderCompletionBarcodeModel.AlarmStation + (double)(weighing.WeighingValue * 1000) + " g";
                                }
                            }
                        }
                        #endregion

                        #region 对应料仓重量
                        // Records with PrintError 2, sorted by ChannelNo_Sort, fill keys Row1_1 to
                        // Row5_4 across and then down: after column 4 the row advances, so the 5th
                        // record goes to Row2_1 and the 6th to Row2_2. Past 20 records the row is
                        // 6 and further records are dropped; a missing key leaves that cell empty
                        // but still advances.
                        int row = 1;
                        int column = 1;
                        if (workOrderCompletionBarcodeModel.listWeighingRecordModels != null)
                        {

                            foreach (WeighingRecordModel weighingRecordModel in workOrderCompletionBarcodeModel.listWeighingRecordModels
                                .OrderBy(cns => cns.ChannelNo_Sort))
                            {
                                if (weighingRecordModel.PrintError == 2)
                                {
                                    switch (row)
                                    {
                                        case 1:
                                        case 2:
                                        case 3:
                                        case 4:
                                        case 5:
                                            switch (column)
                                            {
                                                case 1:
                                                case 2:
                                                case 3:
                                                    PrintBarcode.PrintWord print = printErrorBarcode.printWords
                                                        .Where(name => name.Key == "Row" + row + "_" + column).FirstOrDefault();

                                                    if (print != null)
                                                    {
                                                        print.Content = "[" + weighingRecordModel.ChannelNo_Sort + "]" + (double)(weighingRecordModel.WeighingValue * 1000) + " g";
                                                    }
                                                    column++;
                                                    break;
                                                case 4:
                                                    print = printErrorBarcode.printWords
                                                        .Where(name => name.Key == "Row" + row + "_" + column).FirstOrDefault();

                                                    if (print != null)
                                                    {
                                                        print.Content = "[" + weighingRecordModel.ChannelNo_Sort + "]" + (double)(weighingRecordModel.WeighingValue * 1000) + " g";
                                                    }
                                                    column = 1;
                                                    row++;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }

                        #endregion
                    }
                    printErrorBarcode.TSCBarcodePrint();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        #endregion

        #endregion

        #region 计量控制
        #region 界面按钮相关首先登录，工单结束自动返回IDLE
        /// <summary>
        /// Set by OnApplyTemplate; while it is null, MState changes do not reach the button, and
        /// WorkCommandEnd and NextMeteringJudge cannot dispatch to the UI thread.
        /// </summary>
        private Button btnStart = null;



        /// <summary>
        /// Wires the template's start button: clicks go to btnStart_Click, and Content, Background,
        /// Foreground, IsEnabled and FontSize are bound to RunButtonAttribute, so the state code
        /// only sets model properties. A template without a Button named PART_ButtonStart leaves
        /// btnStart null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                btnStart = GetTemplateChild("PART_ButtonStart") as Button;
                if (btnStart != null)
                {
                    btnStart.Click += new RoutedEventHandler(btnStart_Click);
                    BindingOperations.SetBinding(btnStart, Button.ContentProperty, new Binding { Source = RunButtonAttribute, Path = new PropertyPath("TitleName") });
                    BindingOperations.SetBinding(btnStart, Button.BackgroundProperty, new Binding { Source = RunButtonAttribute, Path = new PropertyPath("Background") });
                    BindingOperations.SetBinding(btnStart, Button.ForegroundProperty, new Binding { Source = RunButtonAttribute, Path = new PropertyPath("Foreground") });
                    BindingOperations.SetBinding(btnStart, Button.IsEnabledProperty, new Binding { Source = RunButtonAttribute, Path = new PropertyPath("Enable") });
                    BindingOperations.SetBinding(btnStart, Button.FontSizeProperty, new Binding { Source = RunButtonAttribute, Path = new PropertyPath("FontSize") });
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.WEIGHING);
            }
        }

        /// <summary>
        /// 单据自动处理
        /// </summary>
        public void btnStart_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Every click runs this first start attempt, and the switch then looks at the
                // result. Only IDLE, reached when no order was found, asks LicenseEvent, and on
                // true tries once more; a found order leaves RUNNING and nothing else happens.
                // Because MState also sets runningState, a click while the PLC is down replaces
                // the error look with RUNNING or IDLE until the next failed probe.
                WOMeteringStart();
                switch (runningState)
                {
                    case SystemEnum.RunningState.IDLE:
                        if (LicenseEvent != null)
                        {
                            if (LicenseEvent(null))
                            {
                                WOMeteringStart();
                            }
                        }  
                        break;
                    case SystemEnum.RunningState.Ready:
                        break;

                    case SystemEnum.RunningState.RUNNING:
                        break;
                    case SystemEnum.RunningState.Pause:
                        break;
                    case SystemEnum.RunningState.MANUAL:
                        break;
                    case SystemEnum.RunningState.Error:
                        try
                        {
                        }
                        catch (Exception exc)
                        {
                            Log.GetIns().WriteErrorLog(exc, LogType.WEIGHING);
                        }
                        break;

                }
            }
            catch (Exception exce)
            {
                Log.GetIns().WriteErrorLog(exce, LogType.WEIGHING);
            }
        }
        #endregion

        #endregion
    }
}
