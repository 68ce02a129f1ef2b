/*
 * Links a serial barcode scanner to a PLC so that each scanned barcode is checked against the
 * single bucket door that is currently open. When the control loads it looks up two device groups,
 * creates three FatekProtocol clients, opens the serial port from the ScanBarcodeCOM setting and
 * starts a background loop that polls the door inputs once a second. Each poll reply rewrites
 * OpenedBucketQty and OpenedBucketNo and the per-bucket lock flags in RealTimeValue_2412MS. Each
 * scan goes through QueryBarcode, which picks a result code and writes it with a completion flag
 * through WriteScanData. When the PLC acknowledges, a handler waits up to eight seconds and then
 * clears both values, unless WaitingScan shows that another scan was written first. Unloading
 * stops the poll loop and closes the port.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using AutoScale.Business.Common;
using DeviceService;
using AutoScale.Model;
using AutoScale.BLL;
using AutoScale.Business.Common.SystemClass;
using Common;
using CustomControl;
using Group = AutoScale.BarcodePrint.SystemClass.Group;
using Device = AutoScale.BarcodePrint.SystemClass.Device;

namespace AutoScale.UserControls
{
    /// <summary>
    /// ucBarcodeScan_2412MS.xaml 的交互逻辑
    /// </summary>
    public partial class ucBarcodeScan_2412MS : UserControl
    {
        /// <summary>
        /// Group named "BucketsAndBarcode", whose devices titled "BarcodeScanComplete" and
        /// "BucketOpenNo" are the two write targets for every result; it stays null until Loaded
        /// runs.
        /// </summary>
        Group gg;

        /// <summary>
        /// Group whose device IO addresses are read on every poll; the reply keys are matched
        /// against the M1111–M1149 cases in the read handler.
        /// </summary>
        Group grpIsBucketOpen;
        /// <summary>
        /// The read client raises ReadMixedDataComplete, which feeds the open-door state used when
        /// each barcode is judged.
        /// </summary>
        FatekProtocol fpBarcodeRead;
        /// <summary>
        /// Result writes go through this client, whose completion handler starts the wait-and-clear
        /// sequence.
        /// </summary>
        FatekProtocol fpBarcodeWrite1;
        /// <summary>
        /// The clearing write has its own client with no completion handler, so clearing does not
        /// start the wait-and-clear handler again.
        /// </summary>
        FatekProtocol fpBarcodeWrite2;
        /// <summary>
        /// Serial scanner connection: created in scan and released in Unloaded.
        /// </summary>
        NetRs232 nrs;

        /// <summary>
        /// Evaluated when the control is constructed; if no service is named "MMicroScale2412" this
        /// is null, and Loaded then throws when it reads ds.listGroups.
        /// </summary>
        AutoScale.BarcodePrint.SystemClass.DeviceService ds = LoadDeviceXml.listDeviceServices.Where(g=>g.Name== "MMicroScale2412").FirstOrDefault();

        // 从头料仓加料
        public delegate void FeedinTanks();
        // 投料完成后的动作
        public event FeedinTanks AfterFeedinTanks;

        /// <summary>
        /// Only builds the XAML; all device work waits until the Loaded event.
        /// </summary>
        public ucBarcodeScan_2412MS()
        {
            InitializeComponent();

        }


        /// <summary>
        /// The order matters here: the poll flag is set first so the worker loop runs, and the
        /// groups and protocol clients exist before scan reads grpIsBucketOpen and starts polling
        /// with fpBarcodeRead.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Set to true before scan so the worker's while loop runs; Unloaded sets it back to
            // false to end the loop.
            ReadBucketState = true;

            gg = ds.listGroups.Where(d => d.Name == "BucketsAndBarcode").FirstOrDefault();

            grpIsBucketOpen = ds.listGroups.Where(d => d.Name == "BucketsAndBarcodeIsBucketOpen").FirstOrDefault();


            fpBarcodeRead = new FatekProtocol();
            // Every poll reply comes back through this handler, which rebuilds the open-bucket
            // count and number.
            fpBarcodeRead.ReadMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpBarcodeRead_ReadMixedDataComplete);

            fpBarcodeWrite1 = new FatekProtocol();
            fpBarcodeWrite1.WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpBarcodeWrite1_WriteMixedDataComplete);

            // No completion handler is attached, so nothing follows the clearing write.
            fpBarcodeWrite2 = new FatekProtocol();

            // Opens the scanner port and starts polling; any failure inside is logged, and the
            // control stays loaded without scanning.
            scan();
            

        }

        private void scan()
        {
            try
            {
                List<string> lstep = new List<string>();

                // The setting holds five comma-separated fields: port name, baud rate, Parity
                // value, data bits and StopBits value. For example, "COM3,9600,0,8,1" gives COM3
                // at 9600 baud with Parity.None and StopBits.One.
                string[] tmpcom = SysteSetting.ScanBarcodeCOM.Split(',');

                // With fewer than five fields nothing is opened and no poll starts, so
                // OpenedBucketQty stays 0; any fields after the fifth are ignored.
                if (tmpcom.Count() < 5) return;

                // A non-numeric field makes int.Parse throw before nrs is assigned; the catch
                // below logs it, and neither the port nor the poll starts.
                nrs = new NetRs232(tmpcom[0], int.Parse(tmpcom[1]), (System.IO.Ports.Parity)int.Parse(tmpcom[2]), int.Parse(tmpcom[3]), (System.IO.Ports.StopBits)int.Parse(tmpcom[4]));

                // The handler is attached before Open, so data that arrives right after the port
                // opens still reaches nrs_DataReceived.
                nrs.DataReceived += new DeviceService.NetWork.ReceiveEvent.StringDataReceivedHandler(nrs_DataReceived);

                // The open result is only written to the log; polling of the doors starts even
                // when it is FALSE.
                bool nr = nrs.Open();
                lstep.Add("条码扫描RS232端口开启结果:" + nr.ToString().ToUpper());

                Log.GetIns().WriteReadmeLog(lstep, Common.Log.LogType.Barcode);

                // Copies the door-input addresses into an array, in group order, for the repeated
                // ReadMixedData call.
                string[] _strIOAddressIsBucketOpen = new string[grpIsBucketOpen.listDevices.Count];
                int cc = 0;
                foreach (Device device in grpIsBucketOpen.listDevices)
                {
                    _strIOAddressIsBucketOpen[cc] = device.IO_Address;
                    cc++;
                }

                // The worker keeps the one-second polling off the UI thread; replies arrive
                // asynchronously through fpBarcodeRead_ReadMixedDataComplete.
                BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
                bw.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    // Checked once per second, so the loop ends at most about one sleep after
                    // Unloaded clears the flag.
                    while (ReadBucketState)
                    {
                        // An exception thrown here ends the worker, and BackgroundWorker passes it
                        // to RunWorkerCompleted; the catch below covers only setup, so polling
                        // would stop without a log entry.
                        fpBarcodeRead.ReadMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.Read, _strIOAddressIsBucketOpen);
                        Thread.Sleep(1000);
                    }
                };

                bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    // Runs after the loop exits, so the worker is disposed only once polling has
                    // stopped.
                    bw.Dispose();
                };

                bw.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Barcode);   
            }
        }

        /// <summary>
        /// Called for each string the scanner port delivers; the raw text is logged and passed
        /// unchanged to QueryBarcode as the barcode.
        /// </summary>
        void nrs_DataReceived(object sender, string data)
        {
            try
            {

                List<string> lstep = new List<string>();
                lstep.Add(data);

                Log.GetIns().WriteReadmeLog(lstep, Common.Log.LogType.Barcode);

                QueryBarcode(data);
            }
            catch (Exception ex)
            {
                // QueryBarcode rethrows its exceptions, so validation or database errors show up
                // here as a message box and an error log entry.
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Barcode);   
            }
            
        }

        /// <summary>
        /// Rebuilds the open-door state from one poll reply: the count starts at 0, each point
        /// whose value is exactly "1" counts as open and clears that bucket's lock flag, and any
        /// other value sets the lock flag. Keys that match no case are skipped.
        /// </summary>
        void fpBarcodeRead_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                List<string> lstep = new List<string>();

                // Reset for each reply so the count reflects only this poll and does not build up
                // across polls.
                OpenedBucketQty = 0;
                foreach (KeyValuePair<string, string> p in pointValue)
                {

                    switch (p.Key)
                    {
                        #region 读取打开的斗门和数量 OpenedBucketQty   OpenedBucketNo
                        // M1111–M1130 map to buckets 1–20 and M1146–M1149 map to buckets 21–24.
                        // With several doors open, OpenedBucketNo keeps the last one enumerated,
                        // which does not matter because QueryBarcode rejects a count above 1 with
                        // code 96.
                        case "M1111":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO1 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 1;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO1 = true;

                            break;
                        case "M1112":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO2 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 2;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO2 = true;

                            break;
                        case "M1113":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO3 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 3;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO3 = true;

                            break;
                        case "M1114":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO4 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 4;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO4 = true;


                            break;
                        case "M1115":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO5 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 5;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO5 = true;

                            break;
                        case "M1116":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO6 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 6;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO6 = true;

                            break;
                        case "M1117":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO7 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 7;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO7 = true;

                            break;
                        case "M1118":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO8 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 8;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO8 = true;

                            break;
                        case "M1119":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO9 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 9;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO9 = true;

                            break;
                        case "M1120":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO10 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 10;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO10 = true;

                            break;
                        case "M1121":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO11 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 11;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO11 = true;

                            break;
                        case "M1122":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO12 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 12;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO12 = true;

                            break;
                        case "M1123":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO13 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 13;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO13 = true;

                            break;
                        case "M1124":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO14 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 14;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO14 = true;

                            break;
                        case "M1125":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO15 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 15;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO15 = true;

                            break;
                        case "M1126":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO16 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 16;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO16 = true;

                            break;
                        case "M1127":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO17 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 17;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO17 = true;

                            break;
                        case "M1128":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO18 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 18;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO18 = true;

                            break;
                        case "M1129":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO19 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 19;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO19 = true;

                            break;
                        case "M1130":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO20 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 20;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO20 = true;

                            break;

                        case "M1146":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO21 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 21;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO21 = true;

                            break;
                        case "M1147":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO22 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 22;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO22 = true;

                            break;
                        case "M1148":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO23 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 23;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO23 = true;

                            break;
                        case "M1149":
                            if (p.Value == "1")
                            {
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO24 = false;
                                this.OpenedBucketQty++;
                                this.OpenedBucketNo = 24;
                            }
                            else
                                RealTimeValue_2412MS.RealTimeWeighing.BucketLocking_NO24 = true;

                            break;
                        #endregion




                        default:
                            break;
                    }
                }

                
                // With no door open the bucket number is set back to 0, so a number from an
                // earlier poll cannot still match a scan result.
                if (this.OpenedBucketQty == 0)
                    this.OpenedBucketNo = 0;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Barcode);   
            }


        }

        /// <summary>
        /// Variant that skips the open-door check: it writes whatever IsValidBarcode returns,
        /// stores the barcode under the current user, raises AfterFeedinTanks and shows the W004
        /// dialog.
        /// </summary>
        public void QueryBarcodeRALRIVEX(string data)
        {
            AlarmModel alarm = new AlarmModel();
            alarm.AlarmNote = data;
            alarm.AlarmGroup = "E3";

            try
            {
                int result;

                BLL.B_MainForm bll = new BLL.B_MainForm();
                result = bll.IsValidBarcode(data);

                WriteScanData(result);

                Model.MaterialBarcodeModel barCode = new MaterialBarcodeModel();
                barCode.Barcode = data;
                barCode.op1 = UserAuthority.Common.Mtd.UserName;
                bll.AddBarcodeToBucket(barCode);

                if (AfterFeedinTanks != null) AfterFeedinTanks();
                // Invoke runs synchronously on the UI dispatcher, so the calling thread is held
                // until the user closes the modal dialog.
                Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox(Application.Current.FindResource("W004").ToString(), data).ShowDialog(); }));

                if (!string.IsNullOrEmpty(alarm.AlarmCode))
                    bll.AddAlarmLog(alarm);
            }
            catch
            {
                // Rethrows with the original stack, so the caller decides how to report the error.
                throw;
            }
        }


        /// <summary>
        /// 通用
        /// </summary>
        /// <param name="data"></param>
        public void QueryBarcode(string data)
        {
            // The alarm note and group are filled in up front; the alarm is logged at the end only
            // if a branch below assigns AlarmCode.
            AlarmModel alarm = new AlarmModel();
            alarm.AlarmNote = data;
            alarm.AlarmGroup = "E3";

            try
            {
                int result;

                BLL.B_MainForm bll = new BLL.B_MainForm();
                result = bll.IsValidBarcode(data);


                // Results 91–94 are rejections; each is written to the PLC and shown with its own
                // resource text (A080–A083). Any other result is taken as the bucket that the
                // barcode belongs to and is compared with the open door.
                switch (result)
                {
                    case 91:
                        WriteScanData(result);
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "91: " + Application.Current.FindResource("A080").ToString(), true).ShowDialog(); }));
                        alarm.AlarmCode = "91";
                        alarm.AlarmMsg = "A080";
                        break;
                    case 92:
                        WriteScanData(result);
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "92: " + Application.Current.FindResource("A081").ToString(), true).ShowDialog(); }));
                        alarm.AlarmCode = "92";
                        alarm.AlarmMsg = "A081";
                        break;
                    case 93:
                        WriteScanData(result);
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "93: " + Application.Current.FindResource("A082").ToString(), true).ShowDialog(); }));
                        alarm.AlarmCode = "93";
                        alarm.AlarmMsg = "A082";
                        break;
                    case 94:
                        WriteScanData(result);
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "94: " + Application.Current.FindResource("A083").ToString(), true).ShowDialog(); }));
                        alarm.AlarmCode = "94";
                        alarm.AlarmMsg = "A083";
                        break;
                    default:
                        // More than one open door: code 96 is written and A089 is shown, but no
                        // AlarmCode is set, so nothing is logged and the barcode is not stored.
                        if (this.OpenedBucketQty > 1)
                        {
                            WriteScanData(96);
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "96:" + Application.Current.FindResource("A089").ToString(), true).ShowDialog(); }));
                        }
                        else if (this.OpenedBucketQty == 1)
                        {
                            // Exactly one door open. For example, with door 7 open, a result of 7
                            // is written and the barcode is stored and confirmed, while a result
                            // of 5 writes 95 and logs alarm 95/A084.
                            if (result == this.OpenedBucketNo)
                            {
                                WriteScanData(result);
                                AutoScale.Model.MaterialBarcodeModel barCode = new Model.MaterialBarcodeModel();
                                barCode.Barcode = data;
                                barCode.op1 = UserAuthority.Common.Mtd.UserName;
                                // The barcode is stored only in this branch, after the PLC write
                                // has been issued, and it is recorded under the current user name.
                                bll.AddBarcodeToBucket(barCode);

                                // Subscribers are told that feeding finished before the
                                // confirmation dialog appears, so they do not wait until the user
                                // closes it.
                                if (AfterFeedinTanks != null) AfterFeedinTanks();
                                Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox(Application.Current.FindResource("W004").ToString(), data).ShowDialog(); }));

                            }
                            else
                            {
                                WriteScanData(95);
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "95: " + Application.Current.FindResource("A084").ToString(), true).ShowDialog(); }));
                                alarm.AlarmCode = "95";
                                alarm.AlarmMsg = "A084";
                            }
                        }
                        else
                        {
                            // No door open: the raw result goes to the PLC with no dialog and no
                            // alarm, and the barcode is not stored.
                            WriteScanData(result);
                        }




                        break;
                }


                // Only the 91–95 branches set AlarmCode, so only those outcomes reach the alarm
                // log.
                if (!string.IsNullOrEmpty(alarm.AlarmCode))
                    bll.AddAlarmLog(alarm);
            }
            catch
            {
                throw;
            }
        }



        /// <summary>
        /// Writes two points in one request: "1" to the scan-complete address, and the result code
        /// i, passed through Convert10To16 with width 4, to the bucket-number address. If either
        /// device title is missing from gg, the null lookup throws, the error is logged and nothing
        /// is written.
        /// </summary>
        private void WriteScanData(int i)
        {
            try
            {
                AutoScale.BarcodePrint.SystemClass.Device deviceBarcodeScanComplete = gg.listDevices.Where(p => p.Title == "BarcodeScanComplete").FirstOrDefault();
                AutoScale.BarcodePrint.SystemClass.Device deviceBucketOpenNo = gg.listDevices.Where(p => p.Title == "BucketOpenNo").FirstOrDefault();

                string[,] strWriteValue ={ 
                                  {deviceBarcodeScanComplete.IO_Address,"1"}  
                                  ,{deviceBucketOpenNo.IO_Address,(new Common.Function()).Convert10To16(i,4)}  
                                 };
                fpBarcodeWrite1.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.Write, strWriteValue);

                // Clearing the flag stops an acknowledgement handler that is still waiting from an
                // earlier write, so that handler does not clear the values this newer write just
                // set.
                WaitingScan = false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Barcode);   
            }
        }

        /// <summary>
        /// Shared by WriteScanData and the write-complete handler: the handler sets it to true
        /// before waiting, and a new scan sets it to false to cancel the pending clear.
        /// </summary>
        private bool WaitingScan = true;

        /// <summary>
        /// Acts only when the first entry in the completion dictionary is "0", then holds this
        /// callback thread for up to eight seconds before resetting the PLC points.
        /// </summary>
        void fpBarcodeWrite1_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    // Arms the wait; only a WriteScanData call during the wait can end it early.
                    WaitingScan = true;

                    System.Threading.Tasks.Task t = new System.Threading.Tasks.Task(() =>
                    {
                        // Up to eight one-second sleeps, with the flag checked before each one.
                        // For example, if a new scan is written three seconds in, the loop stops
                        // at its next check and the clear is skipped; with no new scan it runs
                        // about eight seconds.
                        for (int counter = 0; counter < 8 && WaitingScan; counter++)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    });

                    using (t)
                    {

                    t.Start();
                    // Wait blocks until the loop ends, so the Task acts like an inline delay, and
                    // the using block disposes it only after it has completed.
                    t.Wait();
                    }

                    // Still true means no new result was written during the wait, so the
                    // scan-complete flag and the bucket number are reset to zero.
                    if (WaitingScan)
                    {
                        //清空扫描完成信号和斗门号
                        AutoScale.BarcodePrint.SystemClass.Device deviceBarcodeScanComplete = gg.listDevices.Where(p => p.Title == "BarcodeScanComplete").FirstOrDefault();
                        AutoScale.BarcodePrint.SystemClass.Device deviceBucketOpenNo = gg.listDevices.Where(p => p.Title == "BucketOpenNo").FirstOrDefault();

                        string[,] strWriteValue ={ 
                                  {deviceBarcodeScanComplete.IO_Address,"0"}  
                                  ,{deviceBucketOpenNo.IO_Address,(new Common.Function()).Convert10To16(0,4)}  
                                 };
                        // Sent through the second client, which has no completion handler, so this
                        // clear does not start another wait.
                        fpBarcodeWrite2.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.Write, strWriteValue);
                    }
                    
                }
                
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Barcode);   
            }
            
        }

        /// <summary>
        /// Starts false; Loaded turns it on and Unloaded turns it off to end the polling loop.
        /// </summary>
        private bool ReadBucketState = false;

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Setting the flag ends the worker within about a second; the read client itself is
            // left as it is.
            ReadBucketState = false;
            if (nrs != null)
            {
                // A new delegate instance still removes the handler, because delegate equality
                // compares the target and the method.
                nrs.DataReceived -= new DeviceService.NetWork.ReceiveEvent.StringDataReceivedHandler(nrs_DataReceived);
                nrs.Close();
                // Set to null so a second Unloaded skips the close; a later Loaded creates a new
                // port through scan.
                nrs = null;
            }
        }

        /// <summary>
        /// Written by the poll handler and read by QueryBarcode; it holds the number of the last
        /// open door seen, or 0 when none is open.
        /// </summary>
        private int OpenedBucketNo = 0;

        /// <summary>
        /// Number of doors reported open in the latest poll; QueryBarcode branches on whether it is
        /// 0, 1 or more.
        /// </summary>
        private int OpenedBucketQty = 0;
    }
}
