/*
 * Polls a PLC every 500 ms for the short-circuit signals of connectors 1 to 10 and turns each
 * change into pairing or unpairing in the shared real-time weighing state. Loaded starts a task,
 * which starts a BackgroundWorker loop. Each read's results come back through
 * ReadMixedDataComplete, which maps each returned address to its device title and sets the
 * matching ShortCircuitN property and shared flag. Each property acts only when its value changes,
 * calling ShortCircuit on 1 and UnShortCircuit on 0. Only one connector can be the active, paired
 * one; others shorted meanwhile are held in an error list with an alarm text, and the host learns
 * of changes through three events.
 */
using System;
using CustomControl;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Timers;
using DeviceService;
using DeviceService.NetWork;
using AutoScale.Business.Common;
using SystemClass = AutoScale.Business.Common.SystemClass;
using System.Windows.Media.Animation;
using Common;
using AutoScale.BLL;
using AutoScale.Model;

namespace AutoScale.UserControls
{
    public partial class ucConnector : System.Windows.Controls.UserControl
    {
        #region 事件及委托
        /// <summary>
        /// 配对连接器和料斗事件
        /// </summary>
        public event OpenConnectorAndBucketDel OpenConnectorAndBucketEvent;

        /// <summary>
        /// 配对连接器和料斗委托
        /// </summary>
        public delegate void OpenConnectorAndBucketDel(string ConnectorNo);

        /// <summary>
        /// 连接器和料斗解除配对事件
        /// </summary>
        public event CloseConnectorAndBucketDel CloseConnectorAndBucketEvent;

        /// <summary>
        /// 连接器和料斗解除配对
        /// </summary>
        public delegate void CloseConnectorAndBucketDel();

        /// <summary>
        /// 放料门关闭事件
        /// </summary>
        public event DischargeCoverCloseDel DischargeCoverCloseEvent;

        /// <summary>
        /// 放料门关闭委托
        /// </summary>
        /// <param name="ConnectorNo"></param>
        public delegate void DischargeCoverCloseDel(int ConnectorNo);
        #endregion

        #region 变量
        /// <summary>
        /// Reused for every log entry: each write clears it first, so one entry is logged per call.
        /// </summary>
        ArrayList arrLog;//日志信息
        /// <summary>
        /// Passed as the station name with every log entry this control writes. It is public, so a
        /// host can change it before logging starts.
        /// </summary>
        public string StationName = "PCManualScaleConnector";//系统日志对应的工位名称
        private int ConnectorNo;//连接器编号
        /// <summary>
        /// Used only to delete a connector's stored bucket pairing when it disconnects.
        /// </summary>
        private B_MainForm bm = new B_MainForm();
        private object lockConnector = new object();
        #endregion

        #region 设备服务 变量
        BarcodePrint.SystemClass.Group gRealTimeValue;//实时信息点组
        DeviceService.FatekProtocol fpRealTimeValue;//实时信息PLC协议服务
        /// <summary>
        /// Looked up once, by service name, when the control is constructed. It supplies the group
        /// list, IP, port and station number for every read.
        /// </summary>
        BarcodePrint.SystemClass.DeviceService ds = SystemClass.LoadDeviceXml.listDeviceServices.Where(g => g.Name == "OfflineManualScale").FirstOrDefault();//所绑定的设备服务		
        /// <summary>
        /// Set true when polling starts and false when the read loop's worker completes, so a
        /// later load can start polling again.
        /// </summary>
        bool IsReadRealTime = false;//是否在读取称重信息
        #endregion

        #region 初始化

        public ucConnector()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loaded runs again whenever the control re-enters the visual tree. While a polling loop
        /// is still running, a later run leaves it in place and starts nothing new.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsReadRealTime) return;
                // Set before the task starts, so a second Loaded arriving before the worker runs
                // also returns at the guard.
                IsReadRealTime = true;
                arrLog = new ArrayList();

                // If no group has this name the field stays null; the worker then skips its loop
                // and finishes at once, clearing IsReadRealTime.
                gRealTimeValue = ds.listGroups.Where(d => d.Name == "ConnectorRealTimeValue").FirstOrDefault();
                //实时信息数据的PLC连接
                fpRealTimeValue = new DeviceService.FatekProtocol();
                fpRealTimeValue.ReadMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpRealTimeValue_ReadMixedDataComplete);

                // The task only starts the BackgroundWorker, so Loaded returns without waiting for
                // any PLC traffic.
                Task ts = new Task(() =>
                {
                    IsReadRealTime = true;
                    ReadRealTimeValue();
                });
                ts.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Read);
            }
        }

        /// <summary>
        /// 循环读取实时称重信息
        /// </summary>
        private void ReadRealTimeValue()
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += delegate(object send, DoWorkEventArgs args)
                {
                    if (gRealTimeValue != null && gRealTimeValue.listDevices.Count > 0)
                    {
                        // The address list is built once per worker, in device order, and the same
                        // array is sent on every request.
                        List<string> pointName = new List<string>();
                        foreach (BarcodePrint.SystemClass.Device d in gRealTimeValue.listDevices)
                        {
                            pointName.Add(d.IO_Address);
                        }
                        // Within this control IsReadRealTime is cleared only when the worker
                        // completes, so this loop runs until an exception leaves DoWork. One
                        // example is a FormatException from int.Parse when the configured port is
                        // not a number.
                        while (IsReadRealTime)
                        {
                            fpRealTimeValue.ReadMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.UserDefDef, pointName.ToArray());
                            // Waits 500 ms after each request, which sets how quickly a connector
                            // change can be noticed.
                            System.Threading.Thread.Sleep(500);
                        }
                    }
                };
                // An exception inside DoWork ends the loop and is passed to this handler in
                // args.Error, which this handler logs. The catch below only covers setting up the
                // worker.
                bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                {
                    if (args.Error != null) Log.GetIns().WriteErrorLog(args.Error, Log.LogType.Read);
                    IsReadRealTime = false;
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Read);
            }
        }
        #endregion

        #region 读取值
        /// <summary>
        /// 实时读数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void fpRealTimeValue_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Each returned address is matched against every device in the group, and the
                // device's Title then picks which of the ten connectors it stands for. Addresses
                // or titles that match none are ignored. Only the exact string 1 counts as
                // shorted; any other value, including empty, counts as open. Example: the device
                // titled ShortCircuit3 returns 1 while _ShortCircuit3 is false, so ShortCircuit(3)
                // runs.
                foreach (string key in pointValue.Keys)
                {
                    foreach (BarcodePrint.SystemClass.Device d in gRealTimeValue.listDevices)
                    {
                        if (key == d.IO_Address)
                        {
                            switch (d.Title)
                            {
                                case "ShortCircuit1":
                                    // The property is set before the shared flag, so ShortCircuit
                                    // or UnShortCircuit runs while the shared flag still holds the
                                    // previous reading.
                                    ShortCircuit1 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit1 = pointValue[key] == "1";
                                    break;
                                case "ShortCircuit2":
                                    ShortCircuit2 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit2 = pointValue[key] == "1";
                                    break;
                                case "ShortCircuit3":
                                    ShortCircuit3 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit3 = pointValue[key] == "1";
                                    break;
                                case "ShortCircuit4":
                                    ShortCircuit4 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit4 = pointValue[key] == "1";
                                    break;
                                case "ShortCircuit5":
                                    ShortCircuit5 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit5 = pointValue[key] == "1";
                                    break;
                                case "ShortCircuit6":
                                    ShortCircuit6 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit6 = pointValue[key] == "1";
                                    break;
                                case "ShortCircuit7":
                                    ShortCircuit7 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit7 = pointValue[key] == "1";
                                    break;
                                case "ShortCircuit8":
                                    ShortCircuit8 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit8 = pointValue[key] == "1";
                                    break;
                                case "ShortCircuit9":
                                    ShortCircuit9 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit9 = pointValue[key] == "1";
                                    break;
                                case "ShortCircuit10":
                                    ShortCircuit10 = pointValue[key] == "1";
                                    SystemClass.MSRealTime.RealTimeWeighing.ShortCircuit10 = pointValue[key] == "1";
                                    break;
                            }                           
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // One failing entry aborts the rest of this reading; the remaining connectors are
                // handled on the next poll.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Read);
            }
        }
        #endregion

        #region 设置连接器按钮状态
        /// <summary>
        /// true：灯亮 短接连接器 开启配对料斗界面
        /// </summary>
        private bool _ShortCircuit1 = true;
        public bool ShortCircuit1
        {
            get { return _ShortCircuit1; }
            set
            {
                // Acting only on change stops the identical readings that arrive on every poll
                // from repeating the pairing or unpairing.
                if (_ShortCircuit1 != value)
                {
                    _ShortCircuit1 = value;
                    if (value)
                    {
                        ShortCircuit(1);
                    }
                    else
                    {
                        UnShortCircuit(1);
                    }
                }
            }
        }
        /// <summary>
        /// Same change-gated pattern as connector 1, for the device titled ShortCircuit2.
        /// </summary>
        private bool _ShortCircuit2 = true;
        public bool ShortCircuit2
        {
            get { return _ShortCircuit2; }
            set
            {
                if (_ShortCircuit2 != value)
                {
                    _ShortCircuit2 = value;
                    if (value)
                    {
                        ShortCircuit(2);
                    }
                    else
                    {
                        UnShortCircuit(2);
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for connector 3, device title ShortCircuit3.
        /// </summary>
        private bool _ShortCircuit3 = true;
        public bool ShortCircuit3
        {
            get { return _ShortCircuit3; }
            set
            {
                if (_ShortCircuit3 != value)
                {
                    _ShortCircuit3 = value;
                    if (value)
                    {
                        ShortCircuit(3);
                    }
                    else
                    {
                        UnShortCircuit(3);
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for connector 4, device title ShortCircuit4.
        /// </summary>
        private bool _ShortCircuit4 = true;
        public bool ShortCircuit4
        {
            get { return _ShortCircuit4; }
            set
            {
                if (_ShortCircuit4 != value)
                {
                    _ShortCircuit4 = value;
                    if (value)
                    {
                        ShortCircuit(4);
                    }
                    else
                    {
                        UnShortCircuit(4);
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for connector 5, device title ShortCircuit5.
        /// </summary>
        private bool _ShortCircuit5 = true;
        public bool ShortCircuit5
        {
            get { return _ShortCircuit5; }
            set
            {
                if (_ShortCircuit5 != value)
                {
                    _ShortCircuit5 = value;
                    if (value)
                    {
                        ShortCircuit(5);
                    }
                    else
                    {
                        UnShortCircuit(5);
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for connector 6, device title ShortCircuit6.
        /// </summary>
        private bool _ShortCircuit6 = true;
        public bool ShortCircuit6
        {
            get { return _ShortCircuit6; }
            set
            {
                if (_ShortCircuit6 != value)
                {
                    _ShortCircuit6 = value;
                    if (value)
                    {
                        ShortCircuit(6);
                    }
                    else
                    {
                        UnShortCircuit(6);
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for connector 7, device title ShortCircuit7.
        /// </summary>
        private bool _ShortCircuit7 = true;
        public bool ShortCircuit7
        {
            get { return _ShortCircuit7; }
            set
            {
                if (_ShortCircuit7 != value)
                {
                    _ShortCircuit7 = value;
                    if (value)
                    {
                        ShortCircuit(7);
                    }
                    else
                    {
                        UnShortCircuit(7);
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for connector 8, device title ShortCircuit8.
        /// </summary>
        private bool _ShortCircuit8 = true;
        public bool ShortCircuit8
        {
            get { return _ShortCircuit8; }
            set
            {
                if (_ShortCircuit8 != value)
                {
                    _ShortCircuit8 = value;
                    if (value)
                    {
                        ShortCircuit(8);
                    }
                    else
                    {
                        UnShortCircuit(8);
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for connector 9, device title ShortCircuit9.
        /// </summary>
        private bool _ShortCircuit9 = true;
        public bool ShortCircuit9
        {
            get { return _ShortCircuit9; }
            set
            {
                if (_ShortCircuit9 != value)
                {
                    _ShortCircuit9 = value;
                    if (value)
                    {
                        ShortCircuit(9);
                    }
                    else
                    {
                        UnShortCircuit(9);
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for connector 10, device title ShortCircuit10.
        /// </summary>
        private bool _ShortCircuit10 = true;
        public bool ShortCircuit10
        {
            get { return _ShortCircuit10; }
            set
            {
                if (_ShortCircuit10 != value)
                {
                    _ShortCircuit10 = value;
                    if (value)
                    {
                        ShortCircuit(10);
                    }
                    else
                    {
                        UnShortCircuit(10);
                    }
                }
            }
        }
        #endregion

        #region 短接和断开
        /// <summary>
        /// 短接
        /// </summary>
        /// <param name="ConnectorNo">连接器编号</param>
        private void ShortCircuit(int ConnectorNo)
        {
            try
            {
                // Connectors above the configured count are refused. Example: with ConnectorNum 6,
                // a short on connector 8 is logged and alarmed, and because _ShortCircuit8 is
                // already true it is not tried again until it reads 0 and then 1. UnShortCircuit
                // has no such check.
                if (ConnectorNo > Common.Mtd.ConnectorNum)
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("连接器 {0} 超出连接器配置数量{1}", ConnectorNo, Common.Mtd.ConnectorNum));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Mtd, StationName);
                    // Invoke is synchronous and ShowDialog blocks, so the calling thread waits
                    // here until the alarm box is closed.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        new WMsgBox("ALARM", string.Format("连接器 {0} 超出连接器配置数量{1}", ConnectorNo, Common.Mtd.ConnectorNum), true).ShowDialog();
                    }));
                    return;
                }

                // A blank ConnectorNo means no connector is paired. This one then becomes the
                // active connector, and the host is asked to open pairing with its number as a
                // string.
                if (string.IsNullOrWhiteSpace(SystemClass.MSRealTime.RealTimeWeighing.ConnectorNo))
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("连接器 {0} 短接成功", ConnectorNo));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Mtd, StationName);
                    // The number is stored as text, so comparisons against it in this control use
                    // ToString.
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorNo = ConnectorNo.ToString();
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorAlarm = "";
                    if (OpenConnectorAndBucketEvent != null) OpenConnectorAndBucketEvent(ConnectorNo.ToString());
                }
                else
                {
                    // Another connector is already active, so this one is recorded in
                    // ErrorConnectorNoList, and the alarm text asks for the current pairing to
                    // finish first.
                    arrLog.Clear();
                    arrLog.Add(string.Format("连接器 {0} 短接失败，有同时连接多个未配对连接器", ConnectorNo));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Mtd, StationName);
                    SystemClass.MSRealTime.RealTimeWeighing.ErrorConnectorNoList.Add(ConnectorNo.ToString());
                    if (SystemClass.MSRealTime.RealTimeWeighing.ErrorConnectorNoList.Count > 0)
                        SystemClass.MSRealTime.RealTimeWeighing.ConnectorAlarm = "请先配对当前连接器后，再配对其他连接器";
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user rather than logged, and are not passed back to the
                // reading handler.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 断开
        /// </summary>
        /// <param name="ConnectorNo">连接器编号</param>
        private void UnShortCircuit(int ConnectorNo)
        {
            try
            {
                // Every disconnect, active or not, deletes the stored pairing and clears that
                // connector's shared bucket and material slot. It also raises
                // DischargeCoverCloseEvent before the active check.
                bm.DeleteConnectorBucketNo(ConnectorNo);
                ClearConnectorBuckets(ConnectorNo);
                if (DischargeCoverCloseEvent != null) DischargeCoverCloseEvent(ConnectorNo);
                // Clearing the active connector lets the next fresh short become active.
                // Connectors waiting in the error list are not promoted: they stay shorted with
                // unchanged readings, so each must read 0 and then 1 again.
                if (SystemClass.MSRealTime.RealTimeWeighing.ConnectorNo == ConnectorNo.ToString())
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("配对连接器 {0} 断开成功", ConnectorNo));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Mtd, StationName);
                    // Set to empty rather than null; either one passes the blank test in
                    // ShortCircuit.
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorNo = "";
                    if (CloseConnectorAndBucketEvent != null) CloseConnectorAndBucketEvent();
                }
                else
                {
                    // Example: connector 2 is active, and 5 and 7 short afterwards, so the list
                    // holds 5 and 7. When 5 disconnects, 7 remains and the alarm stays. When 7
                    // then disconnects, the alarm is cleared.
                    arrLog.Clear();
                    arrLog.Add(string.Format("错误连接器 {0} 断开成功", ConnectorNo));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Mtd, StationName);
                    SystemClass.MSRealTime.RealTimeWeighing.ErrorConnectorNoList.Remove(ConnectorNo.ToString());
                    if (SystemClass.MSRealTime.RealTimeWeighing.ErrorConnectorNoList.Count > 0)
                        SystemClass.MSRealTime.RealTimeWeighing.ConnectorAlarm = "请先配对当前连接器后，再配对其他连接器";
                    else
                        SystemClass.MSRealTime.RealTimeWeighing.ConnectorAlarm = "";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Blanks the shared bucket and material values for slots 1 to 10; any other number changes
        /// nothing. It is public, so callers outside this control can clear a slot directly.
        /// </summary>
        public void ClearConnectorBuckets(int ConnectorNo)
        {
            switch (ConnectorNo)
            {
                case 1:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO1 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO1 = "";
                    break;
                case 2:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO2 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO2 = "";
                    break;
                case 3:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO3 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO3 = "";
                    break;
                case 4:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO4 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO4 = "";
                    break;
                case 5:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO5 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO5 = "";
                    break;
                case 6:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO6 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO6 = "";
                    break;
                case 7:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO7 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO7 = "";
                    break;
                case 8:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO8 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO8 = "";
                    break;
                case 9:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO9 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO9 = "";
                    break;
                case 10:
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucket_NO10 = "";
                    SystemClass.MSRealTime.RealTimeWeighing.ConnectorBucketMaterial_NO10 = "";
                    break;
                default: break;
            }
        }
        #endregion
    }
}
