/*
 * Runs a barcode-checked bucket feeding station: barcodes arrive from a serial scanner, a
 * background loop polls the bucket-open coils over Modbus, and each scan is answered by writing
 * coils on the same device. The constructor finds the "SWS_ScanBarcode" device service and its
 * groups, wires four Modbus protocol objects to their completion handlers, and then opens the
 * scanner and starts polling. Each poll reply refreshes OpenedBucketQty, OpenedBucketNo and the
 * BucketOpen_NO properties. QueryBarcode reads those values to choose between an alarm code and
 * accepting the barcode into the open bucket. Open-to-closed transitions and an auto-close timer
 * close a bucket by writing 0 to its coil.
 */
using System;
using System.Data.SqlClient;
using Common;
using AutoScale.Model;
using AutoScale.BLL;
using System.Collections.Generic;
using System.Windows;
using System.IO.Ports;
using System.Collections;
using MODBUS.MicroScale.Business.Common.SystemManage.SystemClass;
using MBDeviceService;
using MBDeviceService.Operation.NetWork;
using ModbusProtocol = MBDeviceService.ModbusProtocol_2;
using CustomScale = CustomControl;
using App = System.Windows.Application;
using Properties = MODBUS.MicroScale.Properties;
using System.Timers;
using MODBUS.MicroScale.Business.PLCFactory;
using MODBUS.MicroScale.Business.Common.SystemClass;
using System.Linq;
using System.ComponentModel;

namespace MODBUS.FendaFen.Business.CustomMachine.ManualScaleSWS
{
    /// <summary>
    /// OpenedBucketQty and OpenedBucketNo are written by the poll reply handler and read by
    /// QueryBarcode and the timer handler. These callers may run on different threads, and this
    /// class takes no lock.
    /// </summary>
    public class BarcodeScanSWS
    {
        /// <summary>
        /// Comma-separated serial settings parsed in BarcodeScan. Field one is the port name, field
        /// two an integer, field three a Parity enum number, field four an integer and field five a
        /// StopBits enum number; with fewer than five fields no scanner is opened.
        /// </summary>
        private string ScanBarcodeCOM;
        /// <summary>
        /// Stored as op1 on the MaterialBarcodeModel when a scanned barcode is accepted into a
        /// bucket.
        /// </summary>
        private string UserName;
        /// <summary>
        /// If no service with this name is loaded, the constructor returns before groups, protocols
        /// and scanner are set up.
        /// </summary>
        private DeviceService deviceService;
        /// <summary>
        /// Holds the IsBucketOpen poll device plus the BucketOpen_n and BucketOpenNo_n devices that
        /// scans and closes write to.
        /// </summary>
        private Group gBucketOpenRealTimeValue;
        /// <summary>
        /// A poll reply is processed only when its point count equals this group's device count,
        /// and the device titles map each IO address to a bucket number.
        /// </summary>
        private Group gBucketOpenValue;
        private Group gBucketsAndBarcode;

        /// <summary>
        /// Each request kind has its own protocol object, so each completion event reaches only its
        /// own handler.
        /// </summary>
        private ModbusProtocol mpBucketOpenRead;
        private ModbusProtocol mpBucketOpenWrite;
        private ModbusProtocol mpBucketCloseWrite;
        private ModbusProtocol mpBucketOpenNoWrite;
        private NetRs232 nrs;
        /// <summary>
        /// Started once an open-coil write is confirmed and stopped when a bucket is seen opening;
        /// when it elapses it closes OpenedBucketNo.
        /// </summary>
        private Timer BucketCloseTimer;
        public delegate void FeedinTanks();
        /// <summary>
        /// Raised synchronously from QueryBarcode, only after an accepted barcode has been stored
        /// through AddBarcodeToBucket.
        /// </summary>
        public event FeedinTanks AfterFeedinTanks;
        public BarcodeScanSWS(string ScanBarcodeCOM, string UserName)
        {
            try
            {
                this.ScanBarcodeCOM = ScanBarcodeCOM;
                this.UserName = UserName;

                BucketCloseTimer = new Timer();
                BucketCloseTimer.Enabled = false;
                // Setting is in seconds and the timer wants milliseconds, e.g. 5 gives 5000 ms.
                BucketCloseTimer.Interval = (double)(Properties.Settings.Default.BucketAutoCloseTime * 1000);
                BucketCloseTimer.Elapsed += BucketCloseTimer_Elapsed;

                // Takes the first service with this exact name, or null if there is none.
                deviceService = LoadDeviceXml.listDeviceServices.Where(N => N.Name == "SWS_ScanBarcode").FirstOrDefault();

                if (deviceService == null) return;

                gBucketOpenRealTimeValue = deviceService.listGroups.Where(d => d.Name == "BucketOpenRealTimeValue").FirstOrDefault();
                gBucketOpenValue = deviceService.listGroups.Where(d => d.Name == "BucketOpenValue").FirstOrDefault();
                gBucketsAndBarcode = deviceService.listGroups.Where(d => d.Name == "BucketsAndBarcode").FirstOrDefault();


                mpBucketOpenRead = new ModbusProtocol();
                // Handlers are attached before BarcodeScan starts polling, so the first poll
                // replies already have a receiver.
                mpBucketOpenRead.ReadSeriesDataComplete += new ModbusReceiveEvent.MDRespondHandler(mpBucketOpenRead_ReadSeriesDataComplete); ;
                mpBucketOpenWrite = new ModbusProtocol();
                mpBucketOpenWrite.WriteSeriesDataComplete += new ModbusReceiveEvent.MDRespondHandler(mpBucketOpenWrite_WriteSeriesDataComplete);
                mpBucketCloseWrite = new ModbusProtocol();
                mpBucketCloseWrite.WriteSeriesDataComplete += new ModbusReceiveEvent.MDRespondHandler(mpBucketCloseWrite_WriteSeriesDataComplete);
                mpBucketOpenNoWrite = new ModbusProtocol();
                mpBucketOpenNoWrite.WriteSeriesDataComplete += new ModbusReceiveEvent.MDRespondHandler(mpBucketOpenNoWrite_WriteSeriesDataComplete);

                // Runs last because both the scanner callback and the poll loop rely on the groups
                // and protocol objects set above.
                BarcodeScan();
            }
            catch (Exception e)
            {
                // Any setup failure is only shown to the user, so the object can be left partly
                // initialised.
                MessageBox.Show(e.Message);
            }
        }

        private void BarcodeScan()
        {
            try
            {
                string[] COMInfo = ScanBarcodeCOM.Split(',');
                // Example: "COM3,9600,0,8,1" splits into five fields and passes this check;
                // "COM3,9600" returns here without opening a port.
                if (COMInfo.Count() < 5) return;
                nrs = new NetRs232(COMInfo[0], Int32.Parse(COMInfo[1]), (Parity)int.Parse(COMInfo[2]), Int32.Parse(COMInfo[3]), (StopBits)(int.Parse(COMInfo[4])));
                nrs.DataReceived += new ModbusReceiveEvent.StringDataReceivedHandler(nrs_DataReceived);
                // Incoming scans are delivered to nrs_DataReceived once the port is open.
                bool falg = nrs.Open();

                // Only a successful open is logged, and polling below starts whether or not the
                // port opened.
                if (falg)
                {
                    ArrayList al = new ArrayList();
                    al.Add("条码扫描RS232端口开启结果:" + falg.ToString().ToUpper());
                    Log.GetIns().WriteReadmeLog(al, Log.LogType._条码扫描仪, "ScanBarcode");
                }

                // Polling starts only if the real-time group has an IsBucketOpen device; its
                // address and Length define one ReadCoils request covering all bucket coils.
                Device devIsBucketOpen = gBucketOpenRealTimeValue.listDevices.Where(t => t.Title == "IsBucketOpen").FirstOrDefault();
                if (devIsBucketOpen != null)
                {
                    BackgroundWorker mywork = new BackgroundWorker();
                    mywork.DoWork += new DoWorkEventHandler((send, args) =>
                        {
                            // The loop has no exit, so the worker completes, and is disposed, only
                            // if a request throws.
                            while (true)
                            {
                                mpBucketOpenRead.ReadSeriesData(deviceService.IP,
                                    Int32.Parse(deviceService.Port),
                                    deviceService.StationNo,
                                    CommandCode.ReadCoils,
                                    devIsBucketOpen.IO_Address,
                                    devIsBucketOpen.Length);
                                // Spaces poll requests about 300 ms apart, so the open state a
                                // scan sees can be that old or older.
                                System.Threading.Thread.Sleep(300);
                            }
                        });
                    mywork.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                        {
                            mywork.Dispose();
                        });
                    mywork.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                Log.GetIns().WriteErrorLog(e, Log.LogType._Custom);
            }
        }

        /// <summary>
        /// Logs the raw scan before checking it. Exceptions rethrown by QueryBarcode are logged
        /// here instead of reaching the scanner's caller.
        /// </summary>
        private void nrs_DataReceived(object sender, string data)
        {
            try
            {
                ArrayList al = new ArrayList();
                al.Add("条码:" + data.ToString());
                Log.GetIns().WriteReadmeLog(al, Log.LogType._条码扫描仪, "ScanBarcode");
                QueryBarcode(data);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType._Custom);
            }
        }

        /// <summary>
        /// Maps the code from IsValidBarcode to a coil write, a dialog and possibly an alarm. 91–94
        /// are rejections, and any other value is taken as a bucket number and checked against the
        /// polled open state. Example: a result of 3 with exactly one bucket open and
        /// OpenedBucketNo 3 writes 1 to BucketOpen_3, stores the barcode and shows W004; with
        /// bucket 2 open instead it writes BucketOpen_95 and logs alarm 95.
        /// </summary>
        private void QueryBarcode(string data)
        {
            // The alarm is filled in as the code runs and is saved only if a branch sets
            // AlarmCode.
            AlarmModel a = new AlarmModel();
            a.AlarmNote = data;
            a.AlarmGroup = "E3";

            try
            {
                B_MainForm b = new B_MainForm();
                int i = b.IsValidBarcode(data);
                switch (i)
                {
                    case 91:
                        WriteScanData(i);
                        // Dispatcher.Invoke is synchronous and ShowDialog is modal, so this scan's
                        // handling waits until the operator closes the dialog.
                        App.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new CustomScale.WMsgBox("ALARM", "91: " + App.Current.FindResource("A080").ToString(), true).ShowDialog();
                        }));
                        a.AlarmCode = "91";
                        a.AlarmMsg = "A080";
                        break;
                    case 92:
                        WriteScanData(i);
                        App.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new CustomScale.WMsgBox("ALARM", "92: " + App.Current.FindResource("A081").ToString(), true).ShowDialog();
                        }));
                        a.AlarmCode = "92";
                        a.AlarmMsg = "A081";
                        break;
                    case 93:
                        WriteScanData(i);
                        App.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new CustomScale.WMsgBox("ALARM", "93: " + App.Current.FindResource("A082").ToString(), true).ShowDialog();
                        }));
                        a.AlarmCode = "93";
                        a.AlarmMsg = "A082";
                        break;
                    case 94:
                        WriteScanData(i);
                        App.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new CustomScale.WMsgBox("ALARM", "94: " + App.Current.FindResource("A083").ToString(), true).ShowDialog();
                        }));
                        a.AlarmCode = "94";
                        a.AlarmMsg = "A083";
                        break;
                    default:
                        //判断打开的仓门数量
                        if (OpenedBucketQty > 1)
                        {//多个仓门开门
                            // Code 96 is written and shown, but AlarmCode stays empty, so this
                            // case adds no alarm log entry.
                            WriteScanData(96);
                            App.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                new CustomScale.WMsgBox("ALARM", "96:" + App.Current.FindResource("A089").ToString(), true).ShowDialog();
                            }));
                        }
                        else if (OpenedBucketQty == 1)
                        {//单个仓门开门
                            // The barcode is accepted only if its bucket number equals the single
                            // bucket the last poll found open.
                            if (i == OpenedBucketNo)
                            {//扫描条码为打开仓门对应的条码
                                WriteScanData(i);

                                MaterialBarcodeModel model = new MaterialBarcodeModel();
                                model.Barcode = data;
                                model.op1 = UserName;
                                // Only the barcode and operator are set here; the model carries no
                                // bucket number from this method.
                                b.AddBarcodeToBucket(model);

                                if (AfterFeedinTanks != null) AfterFeedinTanks();

                                App.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    new CustomScale.WMsgBox(App.Current.FindResource("W004").ToString(), data).ShowDialog();
                                }));
                            }
                            else
                            {
                                // Right barcode family but wrong open bucket, so code 95 is
                                // written in place of the bucket number.
                                WriteScanData(95);
                                App.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    new CustomScale.WMsgBox("ALARM", "95: " + App.Current.FindResource("A084").ToString(), true).ShowDialog();
                                }));
                                a.AlarmCode = "95";
                                a.AlarmMsg = "A084";
                            }
                        }
                        else
                        {//没有仓门开门
                            // With no bucket open, the coil for the returned bucket number is
                            // still written, with no dialog or alarm.
                            WriteScanData(i);
                        }
                        break;
                }
                if (!string.IsNullOrEmpty(a.AlarmCode))
                    b.AddAlarmLog(a);
            }
            catch { throw; }
        }

        /// <summary>
        /// Writes 1 to the coil titled BucketOpen_ plus the given number, e.g. 92 targets
        /// BucketOpen_92. If the group has no such device, the null dereference is caught and
        /// logged and nothing is written.
        /// </summary>
        private void WriteScanData(int i)
        {
            try
            {
                Device devIsBucketOpen = gBucketOpenRealTimeValue.listDevices.Where(t => t.Title == "BucketOpen_" + i.ToString()).FirstOrDefault();
                mpBucketOpenWrite.WriteSeriesData(deviceService.IP,
                    Int32.Parse(deviceService.Port),
                    deviceService.StationNo,
                    CommandCode.WriteMultipleCoils,
                    devIsBucketOpen.IO_Address,
                    new string[] { "1" });
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType._Custom);
            }
        }

        /// <summary>
        /// Fires for every WriteScanData write, including the alarm codes, since all of them use
        /// mpBucketOpenWrite. A first value of "0" counts as success here, as in the other write
        /// handlers.
        /// </summary>
        void mpBucketOpenWrite_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    WriteBucketOpenNo();
                    // Arms the auto-close, which closes whatever bucket OpenedBucketNo names when
                    // it elapses.
                    BucketCloseTimer.Start();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType._Custom);
            }
        }

        /// <summary>
        /// Uses OpenedBucketNo both to pick the BucketOpenNo_n device and as the written value.
        /// With no bucket open it looks for BucketOpenNo_0, and a missing device ends in the logged
        /// exception.
        /// </summary>
        void WriteBucketOpenNo()
        {
            try
            {
                Device devOpenNoOpen = gBucketOpenRealTimeValue.listDevices.Where(t => t.Title == "BucketOpenNo_" + OpenedBucketNo.ToString()).FirstOrDefault();
                mpBucketOpenNoWrite.WriteSeriesData(deviceService.IP,
                    Int32.Parse(deviceService.Port),
                    deviceService.StationNo,
                    CommandCode.WriteMultipleCoils,
                    devOpenNoOpen.IO_Address,
                    new string[] { OpenedBucketNo.ToString() });
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType._Custom);
            }
        }

        void mpBucketOpenNoWrite_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")//代表写入数据成功
                {

                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType._Custom);
            }
        }

        /// <summary>
        /// Writes 0 to the BucketOpen_n coil of the given bucket. It is called on an open-to-closed
        /// transition and by the auto-close timer.
        /// </summary>
        void WriteBucketClose(int BucketNo)
        {
            try
            {
                Device devOpenInfo = gBucketOpenRealTimeValue.listDevices.Where(t => t.Title == "BucketOpen_" + BucketNo.ToString()).FirstOrDefault();
                mpBucketCloseWrite.WriteSeriesData(deviceService.IP,
                    Int32.Parse(deviceService.Port),
                    deviceService.StationNo,
                    CommandCode.WriteMultipleCoils,
                    devOpenInfo.IO_Address,
                    new string[] { "0" });

            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType._Custom);
            }
        }

        void mpBucketCloseWrite_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")//代表写入数据成功
                {

                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType._Custom);
            }
        }

        /// <summary>
        /// Rebuilds the open-bucket count from one poll reply. Replies whose point count differs
        /// from gBucketOpenValue are ignored, so the previous counts stay. Example: coils for
        /// buckets 2 and 5 reading "1" give OpenedBucketQty 2, and OpenedBucketNo ends as whichever
        /// of the two is reached last in key order.
        /// </summary>
        void mpBucketOpenRead_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue.Count == gBucketOpenValue.listDevices.Count)
                {
                    // Reset before counting so each reply is counted from scratch rather than
                    // added to the last one.
                    OpenedBucketQty = 0;
                    foreach (string key in pointValue.Keys)
                    {
                        foreach (Device device in gBucketOpenValue.listDevices)
                        {
                            if (key == device.IO_Address)
                            {
                                int i = 0;
                                // Devices titled outside IsBucketOpen_1..8 leave i at 0, but an
                                // open one still raises the count.
                                switch (device.Title)
                                {
                                    case "IsBucketOpen_1":
                                        i = 1;
                                        // Going through the property runs BucketOpenClose only
                                        // when the state changes; the same state is mirrored to
                                        // the shared real-time weighing values.
                                        BucketOpen_NO1 = pointValue[key] == "1" ? true : false;
                                        RealTimeValue.RealTimeWeighing.BucketLocking_NO1 = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                    case "IsBucketOpen_2":
                                        i = 2;
                                        BucketOpen_NO2 = pointValue[key] == "1" ? true : false;
                                        RealTimeValue.RealTimeWeighing.BucketLocking_NO2 = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                    case "IsBucketOpen_3":
                                        i = 3;
                                        BucketOpen_NO3 = pointValue[key] == "1" ? true : false;
                                        RealTimeValue.RealTimeWeighing.BucketLocking_NO3 = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                    case "IsBucketOpen_4":
                                        i = 4;
                                        BucketOpen_NO4 = pointValue[key] == "1" ? true : false;
                                        RealTimeValue.RealTimeWeighing.BucketLocking_NO4 = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                    case "IsBucketOpen_5":
                                        i = 5;
                                        BucketOpen_NO5 = pointValue[key] == "1" ? true : false;
                                        RealTimeValue.RealTimeWeighing.BucketLocking_NO5 = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                    case "IsBucketOpen_6":
                                        i = 6;
                                        BucketOpen_NO6 = pointValue[key] == "1" ? true : false;
                                        RealTimeValue.RealTimeWeighing.BucketLocking_NO6 = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                    case "IsBucketOpen_7":
                                        i = 7;
                                        BucketOpen_NO7 = pointValue[key] == "1" ? true : false;
                                        RealTimeValue.RealTimeWeighing.BucketLocking_NO7 = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                    case "IsBucketOpen_8":
                                        i = 8;
                                        BucketOpen_NO8 = pointValue[key] == "1" ? true : false;
                                        RealTimeValue.RealTimeWeighing.BucketLocking_NO8 = pointValue[key].ToString() == "1" ? true : false;
                                        break;
                                    default:
                                        break;
                                }
                                if (pointValue[key] == "1")
                                {
                                    OpenedBucketQty = OpenedBucketQty + 1;//打开仓门数量加1
                                    OpenedBucketNo = i;
                                }
                            }
                        }
                    }
                    // With nothing open the bucket number drops to 0; otherwise it keeps the last
                    // open bucket found.
                    if (OpenedBucketQty == 0) OpenedBucketNo = 0;
                }
            }
            catch { }
        }

        /// <summary>
        /// Written only by the poll reply handler and read by QueryBarcode, WriteBucketOpenNo and
        /// the timer handler.
        /// </summary>
        private int OpenedBucketQty = 0;
        private int OpenedBucketNo = 0;
        private bool _BucketOpen_NO1 = false;
        private bool _BucketOpen_NO2 = false;
        private bool _BucketOpen_NO3 = false;
        private bool _BucketOpen_NO4 = false;
        private bool _BucketOpen_NO5 = false;
        private bool _BucketOpen_NO6 = false;
        private bool _BucketOpen_NO7 = false;
        private bool _BucketOpen_NO8 = false;
        private bool _BucketOpen_NO9 = false;
        private bool _BucketOpen_NO10 = false;
        /// <summary>
        /// Each setter acts only on a change, so repeated polls with the same value do nothing.
        /// Because the fields start false, a bucket that is closed at the first poll triggers no
        /// close write.
        /// </summary>
        public bool BucketOpen_NO1
        {
            get
            {
                return _BucketOpen_NO1;
            }
            set
            {
                if (_BucketOpen_NO1 != value)
                {
                    _BucketOpen_NO1 = value;
                    BucketOpenClose(value, 1);
                }
            }
        }
        public bool BucketOpen_NO2
        {
            get
            {
                return _BucketOpen_NO2;
            }
            set
            {
                if (_BucketOpen_NO2 != value)
                {
                    _BucketOpen_NO2 = value;
                    BucketOpenClose(value, 2);
                }
            }
        }
        public bool BucketOpen_NO3
        {
            get
            {
                return _BucketOpen_NO3;
            }
            set
            {
                if (_BucketOpen_NO3 != value)
                {
                    _BucketOpen_NO3 = value;
                    BucketOpenClose(value, 3);
                }
            }
        }
        public bool BucketOpen_NO4
        {
            get
            {
                return _BucketOpen_NO4;
            }
            set
            {
                if (_BucketOpen_NO4 != value)
                {
                    _BucketOpen_NO4 = value;
                    BucketOpenClose(value, 4);
                }
            }
        }
        public bool BucketOpen_NO5
        {
            get
            {
                return _BucketOpen_NO5;
            }
            set
            {
                if (_BucketOpen_NO5 != value)
                {
                    _BucketOpen_NO5 = value;
                    BucketOpenClose(value, 5);
                }
            }
        }
        public bool BucketOpen_NO6
        {
            get
            {
                return _BucketOpen_NO6;
            }
            set
            {
                if (_BucketOpen_NO6 != value)
                {
                    _BucketOpen_NO6 = value;
                    BucketOpenClose(value, 6);
                }
            }
        }
        public bool BucketOpen_NO7
        {
            get
            {
                return _BucketOpen_NO7;
            }
            set
            {
                if (_BucketOpen_NO7 != value)
                {
                    _BucketOpen_NO7 = value;
                    BucketOpenClose(value, 7);
                }
            }
        }
        public bool BucketOpen_NO8
        {
            get
            {
                return _BucketOpen_NO8;
            }
            set
            {
                if (_BucketOpen_NO8 != value)
                {
                    _BucketOpen_NO8 = value;
                    BucketOpenClose(value, 8);
                }
            }
        }
        public bool BucketOpen_NO9
        {
            get
            {
                return _BucketOpen_NO9;
            }
            set
            {
                if (_BucketOpen_NO9 != value)
                {
                    _BucketOpen_NO9 = value;
                    BucketOpenClose(value, 9);
                }
            }
        }
        public bool BucketOpen_NO10
        {
            get
            {
                return _BucketOpen_NO10;
            }
            set
            {
                if (_BucketOpen_NO10 != value)
                {
                    _BucketOpen_NO10 = value;
                    BucketOpenClose(value, 10);
                }
            }
        }

        /// <summary>
        /// An opening stops any pending auto-close. A closing writes 0 to that bucket's own coil,
        /// whatever OpenedBucketNo currently is.
        /// </summary>
        private void BucketOpenClose(bool isOpen, int BucketNo)
        {
            try
            {
                if (isOpen)
                {
                    BucketCloseTimer.Stop();
                    BucketCloseTimer.Close();
                }
                else
                    WriteBucketClose(BucketNo);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType._Custom);
            }
        }

        /// <summary>
        /// System.Timers.Timer fires on a pool thread and, by default, repeats each interval until
        /// stopped. It targets OpenedBucketNo as it stands when it fires, which is 0 if the last
        /// poll saw nothing open.
        /// </summary>
        private void BucketCloseTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                WriteBucketClose(OpenedBucketNo);
            }
            catch (Exception ee)
            {
                Log.GetIns().WriteErrorLog(ee, Log.LogType._Custom);
            }
        }
    }
}
