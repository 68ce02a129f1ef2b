/*
 * Runs an empty-bucket scale check against a PLC through the Fatek protocol client. The operator
 * enters a set weight and a tolerance, and the window pulses the ScaleCheckRun bit ON for about
 * two seconds. A one-second poll then watches four handshake bits. Each time Start and Request are
 * both ON, the window sets Receive and Complete ON, reads the scale number, reads that scale's
 * weight, judges it against set weight ± tolerance, stores a record and clears Receive and
 * Complete. Every PLC request marks itself pending, waits up to 3 seconds for its completion
 * event, and re-issues itself on a BackgroundWorker if no event arrives. The check ends when the
 * result list holds ScaleNum entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace AutoScale
{
    /// <summary>
    /// ManualMode_EmptyBucketCheck.xaml 的交互逻辑
    /// </summary>
    public partial class ManualMode_EmptyBucketCheck : Window
    {
        /// <summary>
        /// Used only by SaveScaleCheckDataToDB to persist each scale-check record.
        /// </summary>
        BLL.Forms.B_WeighingRecord bWeighingRecord = new BLL.Forms.B_WeighingRecord();

        /// <summary>
        /// Static, so the value is shared by every instance of this window. Every poll loop and
        /// retry loop keeps running only while it is true, and Window_Closing is the place that
        /// sets it false.
        /// </summary>
        private static bool IsWindowOpened = true;

        #region 属性及其方法

        /// <summary>
        /// The default collection is created once inside the metadata, so every instance that does
        /// not assign its own collection shares that same default.
        /// </summary>
        public static readonly DependencyProperty ListEmptyScaleRealWeightNotifyProperty
                        = DependencyProperty.Register("ListEmptyScaleRealWeightNotify",
                        typeof(ObservableCollection<global::CustomScale.Business.PropertyUI.ScaleRealWeightNotify>), typeof(ManualMode_EmptyBucketCheck),
                                                            new PropertyMetadata(new ObservableCollection<global::CustomScale.Business.PropertyUI.ScaleRealWeightNotify>()));

        /// <summary>
        /// 复秤机态下称重量
        /// </summary>
        public ObservableCollection<global::CustomScale.Business.PropertyUI.ScaleRealWeightNotify> ListEmptyScaleRealWeightNotify
        {
            // The list is cleared on load and again on each start. RecordData adds one entry per
            // weighed scale, and its Count decides when a check is complete.
            get { return (ObservableCollection<global::CustomScale.Business.PropertyUI.ScaleRealWeightNotify>)GetValue(ListEmptyScaleRealWeightNotifyProperty); }
            set { SetValue(ListEmptyScaleRealWeightNotifyProperty, value); }
        }

        #endregion


        /// <summary>
        /// Supplies IP, Port and StationNo for every PLC request. Port is parsed with int.Parse on
        /// each call, so a non-numeric port throws inside the calling method's try block.
        /// </summary>
        BarcodePrint.SystemClass.DeviceService ds;
        /// <summary>
        /// Holds the handshake, ScaleCheckRun and ScaleNo devices, looked up by Title. It is also
        /// used in reverse to map an address in a PLC reply back to its device.
        /// </summary>
        BarcodePrint.SystemClass.Group gg;  //设备工作组
        /// <summary>
        /// Only used to find the base address of the ScaleValue device, from which each scale's
        /// weight address is offset.
        /// </summary>
        BarcodePrint.SystemClass.Group gRealTimeWeighing;

        /// <summary>
        /// The default is replaced by the constructor argument. The value is only used as a prefix
        /// on log lines.
        /// </summary>
        string StationName = "MMicroScale01";

        /// <summary>
        /// True from a valid start click until the last scale is recorded. It gates the poll loop,
        /// blocks a second start, and makes Window_Closing ask for confirmation.
        /// </summary>
        bool IsScaleChecking = false;
        /// <summary>
        /// The number of result entries that ends a check. The constructor argument replaces the
        /// default of 10.
        /// </summary>
        int ScaleNum = 10;
        /// <summary>
        /// Set from the PLC's ScaleNo reply. It selects the weight address offset and labels the
        /// stored record and the result-list entry.
        /// </summary>
        int CurrentScaleNum = 0;

        DateTime ScaleCheckStartTime = System.DateTime.Now;
        DateTime ScaleCheckEndTime = System.DateTime.Now;
        /// <summary>
        /// Set weight and tolerance are parsed from the text boxes on start. The real weight is
        /// recomputed on each weight read, and is 0 when the reply lacks the value or the value is
        /// not above zero.
        /// </summary>
        decimal dBucketSetWeight = 0;
        decimal dBucketTolerance = 0;
        decimal dBucketRealWeight = 0;

        /// <summary>
        /// Polling instance whose completion handler feeds the four signal properties below.
        /// </summary>
        DeviceService.FatekProtocol FpScaleCheckRealTimeValue;

        /// <summary>
        /// Addresses of Start, Request, Receive and Complete, in that order, sent together in one
        /// read.
        /// </summary>
        List<string> ltScaleCheckRealTimeRead = new List<string>();

        /// <summary>
        /// Resolved in ScaleCheckRealTimeValue. The handshake writes reuse the Receive and Complete
        /// addresses, so that lookup must have run before those writes.
        /// </summary>
        BarcodePrint.SystemClass.Device dHandshakeStart;
        BarcodePrint.SystemClass.Device dHandshakeRequest;
        BarcodePrint.SystemClass.Device dHandshakeReceive;
        BarcodePrint.SystemClass.Device dHandshakeComplete;

        /// <summary>
        /// Backing field compared by both signal setters; the handshake starts only when this field
        /// and _BucketWeightUploadRequestSignal are true together.
        /// </summary>
        bool _BucketWeightUploadStartSignal;
        public bool BucketWeightUploadStartSignal
        {
            get
            {
                return _BucketWeightUploadStartSignal;
            }
            set
            {
                // Only a change of value does anything, so the one-second poll reading the same
                // state again does not retrigger. The handshake fires once, on the rising edge of
                // Start, and only if Request is already ON.
                if (_BucketWeightUploadStartSignal != value)
                {
                    _BucketWeightUploadStartSignal = value;

                    //信号变为ON，有PLC需求触发
                    if (value && _BucketWeightUploadRequestSignal)
                    {
                        ScaleCheckHandshakeONWrite();
                    }
                }
            }
        }
        bool _BucketWeightUploadRequestSignal;
        public bool BucketWeightUploadRequestSignal
        {
            get
            {
                return _BucketWeightUploadRequestSignal;
            }
            set
            {
                // Mirrors the Start setter, so the handshake fires whichever of the two bits turns
                // ON second. Example: Request reads 1 first (no action), and the next poll reads
                // Start 1, which triggers the write.
                if (_BucketWeightUploadRequestSignal != value)
                {
                    _BucketWeightUploadRequestSignal = value;

                    //信号变为ON，复秤上位机触发
                    if (value && _BucketWeightUploadStartSignal)
                    {
                        ScaleCheckHandshakeONWrite();
                    }
                }
            }
        }
        /// <summary>
        /// Stored for reference only. Changing it starts nothing, unlike Start and Request.
        /// </summary>
        bool _BucketWeightUploadReceiveSignal;
        public bool BucketWeightUploadReceiveSignal
        {
            get
            {
                return _BucketWeightUploadReceiveSignal;
            }
            set
            {
                if (_BucketWeightUploadReceiveSignal != value)
                {
                    _BucketWeightUploadReceiveSignal = value;
                }
            }
        }
        /// <summary>
        /// Stored only, like Receive; no step of the check reads it back.
        /// </summary>
        bool _BucketWeightUploadCompleteSignal;
        public bool BucketWeightUploadCompleteSignal
        {
            get
            {
                return _BucketWeightUploadCompleteSignal;
            }
            set
            {
                if (_BucketWeightUploadCompleteSignal != value)
                {
                    _BucketWeightUploadCompleteSignal = value;
                }
            }
        }

        /// <summary>
        /// Each PLC operation gets its own protocol instance, so each completion event reaches
        /// exactly one handler and clears exactly one pending flag. The instances are cast to
        /// FatekProtocolYH because the completion events are subscribed through that type.
        /// </summary>
        public ManualMode_EmptyBucketCheck(string StationName,int ScaleNum, BarcodePrint.SystemClass.DeviceService ds, BarcodePrint.SystemClass.Group gg, BarcodePrint.SystemClass.Group gRealTimeWeighing)
        {
            InitializeComponent();

            this.StationName = StationName;
            this.ScaleNum = ScaleNum;
            this.ds = ds;
            this.gg = gg;
            this.gRealTimeWeighing = gRealTimeWeighing;


            #region 复秤启动交握信号读写
            FpScaleCheckON = new DeviceService.FatekProtocol();
            ((DeviceService.FatekProtocolYH)FpScaleCheckON).WriteMixedDataComplete += FpScaleCheckON_WriteMixedDataComplete;

            FpScaleCheckOFF = new DeviceService.FatekProtocol();
            ((DeviceService.FatekProtocolYH)FpScaleCheckOFF).WriteMixedDataComplete += FpScaleCheckOFF_WriteMixedDataComplete;

            //根据复秤交握信号状态机触发读
            FpScaleCheckRealTimeValue = new DeviceService.FatekProtocol();
            ((DeviceService.FatekProtocolYH)FpScaleCheckRealTimeValue).ReadMixedDataComplete += FpScaleCheckRealTimeValue_ReadMixedDataComplete;

            FpScaleCheckHandshakeONWrite = new DeviceService.FatekProtocol();
            ((DeviceService.FatekProtocolYH)FpScaleCheckHandshakeONWrite).WriteMixedDataComplete += FpScaleCheckHandshakeONWrite_WriteMixedDataComplete;

            FpScaleCheckHandshakeOFFWrite = new DeviceService.FatekProtocol();
            ((DeviceService.FatekProtocolYH)FpScaleCheckHandshakeOFFWrite).WriteMixedDataComplete += FpScaleCheckHandshakeOFFWrite_WriteMixedDataComplete;

            #endregion

            #region Scale No 秤位读写
            // The ScaleNo read and the weight read are separate instances because the ScaleNo
            // completion handler starts the weight read.
            FpReadScaleNo = new DeviceService.FatekProtocol();
            ((DeviceService.FatekProtocolYH)FpReadScaleNo).ReadMixedDataComplete += FpReadScaleNo_ReadMixedDataComplete;

            FpReadScaleWeight = new DeviceService.FatekProtocol();
            ((DeviceService.FatekProtocolYH)FpReadScaleWeight).ReadMixedDataComplete += FpReadScaleWeight_ReadMixedDataComplete;

            #endregion
        }
        #region 复秤启动前后交握信号置位及读取

        /// <summary>
        /// IsWindowOpened is reset here because it is static and a previous close may have left it
        /// false. The poll call resolves the handshake devices, but its loop exits at once because
        /// IsScaleChecking is still false at load. The OFF write runs on a task because it can
        /// block for up to 3 seconds per attempt.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IsWindowOpened = true;

                ListEmptyScaleRealWeightNotify.Clear();
                tbCheckResult.Text = "";
                //读取复秤交握信号状态
                ScaleCheckRealTimeValue();

                //复秤开始信号执行OFF
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    WriteFpScaleCheckOFF();
                });

                task.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 读取复秤交握信号状态
        /// </summary>
        private void ScaleCheckRealTimeValue()
        {
            try
            {
                // Each lookup takes the first device with that Title. A missing device leaves
                // null, the following IO_Address access throws, the error is logged, and no poll
                // starts.
                dHandshakeStart = gg.listDevices.Where(d => d.Title == "BucketWeightUploadStart").FirstOrDefault();
                dHandshakeRequest = gg.listDevices.Where(d => d.Title == "BucketWeightUploadRequest").FirstOrDefault();
                dHandshakeReceive = gg.listDevices.Where(d => d.Title == "BucketWeightUploadReceive").FirstOrDefault();
                dHandshakeComplete = gg.listDevices.Where(d => d.Title == "BucketWeightUploadComplete").FirstOrDefault();

                // Cleared first because this runs on load and again on every start, and the
                // addresses would otherwise be added twice.
                ltScaleCheckRealTimeRead.Clear();
                ltScaleCheckRealTimeRead.Add(dHandshakeStart.IO_Address);
                ltScaleCheckRealTimeRead.Add(dHandshakeRequest.IO_Address);
                ltScaleCheckRealTimeRead.Add(dHandshakeReceive.IO_Address);
                ltScaleCheckRealTimeRead.Add(dHandshakeComplete.IO_Address);

                // Each call starts a new task. The read's result does not come back here; it
                // arrives through FpScaleCheckRealTimeValue_ReadMixedDataComplete.
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    while (IsWindowOpened && IsScaleChecking)
                    {
                        ((DeviceService.FatekProtocolYH)FpScaleCheckRealTimeValue).ReadMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, DeviceService.CommandCode.Read01H, ltScaleCheckRealTimeRead.ToArray());

                        // One read per second for as long as the window is open and a check is
                        // running. The loop ends within about a second after either flag turns
                        // false.
                        System.Threading.Thread.Sleep(1000);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }

        /// <summary>
        /// Maps each replied address back to its device by IO_Address and sets the matching signal
        /// from the text: "1" becomes true, anything else false. Unknown addresses are skipped.
        /// Setting Start or Request can call ScaleCheckHandshakeONWrite synchronously from inside
        /// this handler, which then waits up to 3 seconds.
        /// </summary>
        private void FpScaleCheckRealTimeValue_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                foreach (var IO_Address in pointValue.Keys)
                {
                    BarcodePrint.SystemClass.Device d = gg.listDevices.Where(t => t.IO_Address == IO_Address).FirstOrDefault();

                    if (d != null)
                    {
                        switch (d.Title)
                        {
                            case "BucketWeightUploadStart":
                                BucketWeightUploadStartSignal = pointValue[IO_Address].ToString() == "1" ? true : false;
                                break;
                            case "BucketWeightUploadRequest":
                                BucketWeightUploadRequestSignal = pointValue[IO_Address].ToString() == "1" ? true : false;
                                break;
                            case "BucketWeightUploadReceive":
                                BucketWeightUploadReceiveSignal = pointValue[IO_Address].ToString() == "1" ? true : false;
                                break;
                            case "BucketWeightUploadComplete":
                                BucketWeightUploadCompleteSignal = pointValue[IO_Address].ToString() == "1" ? true : false;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }

        /// <summary>
        /// Starts one check run: validate inputs, mark the run active, restart polling and pulse
        /// ScaleCheckRun.
        /// </summary>
        private void btnScaleCheckStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // Weight is validated before tolerance. Either failure shows a message, selects
                // the bad field and returns before IsScaleChecking changes, so no check starts.
                if (!decimal.TryParse(tbBucketWeight.Text, out dBucketSetWeight))
                {
                    MessageBox.Show(Application.Current.FindResource("W016").ToString());
                    tbBucketWeight.Focus();
                    tbBucketWeight.SelectAll();
                    return;
                }
                
                if (!decimal.TryParse(tbBucketTolerance.Text, out dBucketTolerance))
                {
                    MessageBox.Show(Application.Current.FindResource("W017").ToString());
                    tbBucketTolerance.Focus();
                    tbBucketTolerance.SelectAll();
                    return;
                }

                // Ignores a click while a check is already running. The button is also disabled
                // just below.
                if (IsScaleChecking)
                {
                    return;
                }

                // The button is enabled again only in RecordData, once the last scale has been
                // recorded.
                IsScaleChecking = true;
                btnScaleCheckStart.IsEnabled = false;

                // Must be emptied because completion is detected by this list's Count reaching
                // ScaleNum.
                ListEmptyScaleRealWeightNotify.Clear();

                //记录复秤开始时间
                ScaleCheckStartTime = DateTime.Now;
                tbCheckResult.Text = "";

                // Called again now that IsScaleChecking is true, so this time the poll loop keeps
                // running.
                ScaleCheckRealTimeValue();

                // Runs on the UI thread and waits up to 3 seconds for the write acknowledgement
                // before returning.
                WriteFpScaleCheckON();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        DeviceService.FatekProtocol FpScaleCheckON;
        DeviceService.FatekProtocol FpScaleCheckOFF;
        /// <summary>
        /// Pending flags for the ScaleCheckRun writes. True means nothing is outstanding; each
        /// write sets its flag false and the completion handler sets it back to true.
        /// </summary>
        bool isScaleCheckON = true;
        bool isScaleCheckOFF = true;

        /// <summary>
        /// Writes ScaleCheckRun = 1. If the completion event does not arrive within 3 seconds, the
        /// same write is reissued on a BackgroundWorker, and this repeats until it is acknowledged
        /// or the window closes.
        /// </summary>
        private void WriteFpScaleCheckON()
        {
            try
            {
                // Marked pending before sending, so an early completion event cannot be
                // overwritten afterwards.
                isScaleCheckON = false;

                // A missing ScaleCheckRun device gives null, the write line throws, the error is
                // logged, and no retry is scheduled.
                BarcodePrint.SystemClass.Device dScaleCheckRun = gg.listDevices.Where(t => t.Title == "ScaleCheckRun").FirstOrDefault();

                ((DeviceService.FatekProtocolYH)FpScaleCheckON).WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, DeviceService.CommandCode.Write02H, new string[,]
                {
                    {dScaleCheckRun.IO_Address,"1"}
                });

                // Checks every 100 ms while i*100 < 3000, that is i = 0 to 29, about 3 seconds in
                // total. It stops early once the flag is set or the window closes.
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isScaleCheckON || !IsWindowOpened)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });

                task.Start();
                // Blocks the calling thread until the wait task returns.
                task.Wait();

                // Still pending while the window is open means no acknowledgement arrived. The
                // whole write is repeated on a new BackgroundWorker, with no limit on the number
                // of retries.
                if (isScaleCheckON == false && IsWindowOpened)
                {
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (send, args) =>
                    {
                        WriteFpScaleCheckON();
                    };
                    bg.RunWorkerCompleted += (send, args) =>
                    {
                        // Disposes the worker once its retry run finishes.
                        bg.Dispose();
                    };
                    bg.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }
        /// <summary>
        /// Clears the ON pending flag and logs the reply. It then holds ScaleCheckRun ON for 2
        /// seconds on this handler's thread before writing it OFF, which forms the start pulse.
        /// </summary>
        private void FpScaleCheckON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isScaleCheckON = true;

                // The list is logged to the PLC-write log. The summary line is then appended and
                // the same list goes to the station log, so the station entry holds both the
                // per-address lines and the summary.
                ArrayList arr = new ArrayList();
                foreach (string IO_Address in pointValue.Keys)
                {
                    arr.Add(StationName + "  " + IO_Address + " ON 返回值 " + Common.Function.GetIns().Convert16To10(pointValue[IO_Address]));
                }
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.PLCWrite);
                arr.Add("复秤启动信号 ON ");
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.Station);

                //启动2秒后启动信号变为OFF
                System.Threading.Thread.Sleep(2000);
                WriteFpScaleCheckOFF();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }

        /// <summary>
        /// Same request-and-retry pattern as WriteFpScaleCheckON, with ScaleCheckRun = 0. It is
        /// used on load to reset the bit and after each start pulse.
        /// </summary>
        private void WriteFpScaleCheckOFF()
        {
            try
            {
                isScaleCheckOFF = false;

                BarcodePrint.SystemClass.Device dScaleCheckRun = gg.listDevices.Where(t => t.Title == "ScaleCheckRun").FirstOrDefault();

                ((DeviceService.FatekProtocolYH)FpScaleCheckOFF).WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, DeviceService.CommandCode.Write02H, new string[,]
                {
                    {dScaleCheckRun.IO_Address,"0"}
                });

                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isScaleCheckOFF || !IsWindowOpened)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });

                task.Start();
                task.Wait();

                // Same retry rule as the ON write: no acknowledgement within 3 seconds with the
                // window open repeats the OFF write on a new worker.
                if (isScaleCheckOFF == false && IsWindowOpened)
                {
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (send, args) =>
                    {
                        WriteFpScaleCheckOFF();
                    };
                    bg.RunWorkerCompleted += (send, args) =>
                    {
                        bg.Dispose();
                    };
                    bg.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }
        /// <summary>
        /// Only clears the pending flag and logs. Nothing further is chained after the OFF write.
        /// </summary>
        private void FpScaleCheckOFF_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isScaleCheckOFF = true;

                ArrayList arr = new ArrayList();
                foreach (string IO_Address in pointValue.Keys)
                {
                    arr.Add(StationName + "  " + IO_Address + " OFF 返回值 " + Common.Function.GetIns().Convert16To10(pointValue[IO_Address]));
                }
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.PLCWrite);
                arr.Add("复秤启动信号 OFF ");
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.Station);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }


        #endregion

        #region 复秤开始信号置位及读取

        /// <summary>
        /// The ScaleNo read and the weight read each have their own instance, so their completion
        /// events stay separate.
        /// </summary>
        DeviceService.FatekProtocol FpReadScaleNo;
        DeviceService.FatekProtocol FpReadScaleWeight;

        BarcodePrint.SystemClass.Device dScaleNo;


        /// <summary>
        /// Pending flags for the two reads, using the same true-means-idle convention as the write
        /// flags.
        /// </summary>
        bool isReadScaleNo = true;
        bool isReadScaleWeight = true;
        /// <summary>
        /// Computed in ReadScaleWeight and kept in a field so the completion handler can find the
        /// weight by the same key in the reply.
        /// </summary>
        string ScaleWeightAddress = "";
        /// <summary>
        /// 读取秤位号
        /// </summary>
        private void ReadScaleNo()
        {
            try
            {
                // Marked pending before the read is sent. A missing ScaleNo device throws on the
                // read line; the error is logged and there is no retry.
                isReadScaleNo = false;

                dScaleNo = gg.listDevices.Where(d => d.Title == "ScaleNo").FirstOrDefault();

                ((DeviceService.FatekProtocolYH)FpReadScaleNo).ReadMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, DeviceService.CommandCode.Read01H, new string[] { dScaleNo.IO_Address });

                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isReadScaleNo || !IsWindowOpened)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });

                task.Start();
                task.Wait();

                // Same 3-second retry rule as the writes: an unacknowledged read is reissued on a
                // new BackgroundWorker while the window is open.
                if (isReadScaleNo == false && IsWindowOpened)
                {
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (send, args) =>
                    {
                        ReadScaleNo();
                    };
                    bg.RunWorkerCompleted += (send, args) =>
                    {
                        bg.Dispose();
                    };
                    bg.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }
        /// <summary>
        /// 读取秤位号完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpReadScaleNo_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Clears the pending flag first, so the wait loop in ReadScaleNo stops at its next
                // 100 ms check.
                isReadScaleNo = true;

                ArrayList arr = new ArrayList();
                foreach (string IO_Address in pointValue.Keys)
                {
                    arr.Add(StationName + "  " + IO_Address + " ON 返回值 " + Common.Function.GetIns().Convert16To10(pointValue[IO_Address]));
                }
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.PLCWrite);
                arr.Add("读取秤位成功");
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.Station);

                // Only the reply for the ScaleNo device sets CurrentScaleNum. The converted value
                // goes through its string form into int.Parse; if that throws, the error is
                // logged, the weight read never runs, and the handshake bits stay ON.
                foreach (string IO_Address in pointValue.Keys)
                {
                    BarcodePrint.SystemClass.Device d = gg.listDevices.Where(t => t.IO_Address == IO_Address).FirstOrDefault();

                    if (d != null)
                    {
                        switch (d.Title)
                        {
                            case "ScaleNo":
                                CurrentScaleNum = int.Parse(Common.Function.GetIns().Convert16To10(pointValue[IO_Address])+"");
                                break;
                        }
                    }
                }

                // The weight read is chained here so it always uses the CurrentScaleNum just read.
                ReadScaleWeight();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }

        /// <summary>
        /// 读取当前秤位的桶重
        /// </summary>
        private void ReadScaleWeight()
        {
            try
            {
                isReadScaleWeight = false;

                // First ScaleValue device in the real-time group. If it is missing, the property
                // access throws and the error is logged.
                ScaleWeightAddress = gRealTimeWeighing.listDevices.Where(d => d.Title == "ScaleValue").FirstOrDefault().IO_Address;

                // Scale 1 uses the base address itself, and each further scale sits two addresses
                // higher. Example: for a numeric part of 100, scale 3 gives offset 2 × 2 = 4, so
                // the address becomes 104. The first three characters are kept as they are; the
                // rest is parsed as an int, so any leading zeros are not written back.
                int multi = CurrentScaleNum - 1;
                ScaleWeightAddress = ScaleWeightAddress.Substring(0, 3) + (int.Parse(ScaleWeightAddress.Substring(3, ScaleWeightAddress.Length - 3)) + 2 * multi).ToString();

                ((DeviceService.FatekProtocolYH)FpReadScaleWeight).ReadMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, DeviceService.CommandCode.Read01H, new string[] { ScaleWeightAddress });

                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isReadScaleWeight || !IsWindowOpened)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });

                task.Start();
                task.Wait();

                // Same 3-second retry rule: an unanswered weight read is repeated on a new
                // BackgroundWorker while the window is open.
                if (isReadScaleWeight == false && IsWindowOpened)
                {
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (send, args) =>
                    {
                        ReadScaleWeight();
                    };
                    bg.RunWorkerCompleted += (send, args) =>
                    {
                        bg.Dispose();
                    };
                    bg.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }
        /// <summary>
        /// Computes the real bucket weight from the reply and then records it. Clearing the pending
        /// flag first ends the wait loop in ReadScaleWeight.
        /// </summary>
        private void FpReadScaleWeight_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isReadScaleWeight = true;

                ArrayList arr = new ArrayList();
                foreach (string IO_Address in pointValue.Keys)
                {
                    arr.Add(StationName + "  " + IO_Address + " ON 返回值 " + Common.Function.GetIns().Convert16To10(pointValue[IO_Address]));
                }
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.PLCWrite);
                arr.Add("读取桶重成功");
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.Station);


                // The weight is used only if the reply contains the computed address and its
                // converted value is above zero. Otherwise the real weight is 0, which fails any
                // check whose lower limit is above zero.
                if (pointValue.Keys.Contains(ScaleWeightAddress) && Common.Function.GetIns().Convert16To10(pointValue[ScaleWeightAddress]) > 0)
                {
                    // The raw value is divided by 10 and then parsed as a decimal. Example: raw
                    // 205 gives 20.5. A failed parse falls back to 0.
                    string dStr = (Common.Function.GetIns().Convert16To10(pointValue[ScaleWeightAddress]) / 10d) + "";
                    if (!decimal.TryParse(dStr, out dBucketRealWeight))
                    {
                        dBucketRealWeight = 0;
                    }
                }
                else
                {
                    dBucketRealWeight = 0;
                }
                
                RecordData();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }

        /// <summary>
        /// 存储检测结果
        /// </summary>
        private void RecordData()
        {
            try
            {
                // Invoke runs the block synchronously on the UI thread because it touches controls
                // and the bound list. The handshake OFF write therefore follows only after the
                // record is complete.
                Dispatcher.Invoke(new Action(() =>
               {
                   
                   bool isError = false;
                   // Inclusive range check. Example: set 20 with tolerance 0.5 accepts 19.5 to
                   // 20.5, so 19.4 is NG. Each failing scale shows NG and saves a false mode
                   // result immediately.
                   if (dBucketRealWeight < dBucketSetWeight - dBucketTolerance || dBucketRealWeight > dBucketSetWeight + dBucketTolerance)
                   {
                       isError = true;
                       tbCheckResult.Text = Application.Current.FindResource("ScaleCheckNG").ToString();
                       tbCheckResult.Foreground = new SolidColorBrush(Colors.Red);
                       
                       //保存复秤结果NG
                       Common.ConfigJudge.SaveEmptyBucketCheckScaleMode(false);
                   }

                   // The end time is refreshed on every record, but only the final one is saved
                   // with IsUpdateEndTime true.
                   ScaleCheckEndTime = System.DateTime.Now;

                   Model.ScaleCheckModel scm = new Model.ScaleCheckModel
                   {
                       ScaleNo = CurrentScaleNum.ToString(),
                       Tolerance = dBucketTolerance.ToString(),
                       StandardValue = dBucketSetWeight.ToString(),
                       RealValue = dBucketRealWeight.ToString(),
                       StartTime = ScaleCheckStartTime,
                       EndTime = ScaleCheckEndTime
                   };
                   // One entry per recorded scale. A scale number that is read twice adds a second
                   // entry and counts again toward ScaleNum.
                   ListEmptyScaleRealWeightNotify.Add(new global::CustomScale.Business.PropertyUI.ScaleRealWeightNotify
                   {
                       ScaleNO = CurrentScaleNum.ToString(),
                       RealWeight = dBucketRealWeight.ToString(),
                       IsError = isError
                   });

                   //标记最后一次报表数据，做OK判断
                   if (ListEmptyScaleRealWeightNotify.Count == ScaleNum)
                   {
                       // Last entry reached. Clearing IsScaleChecking stops the poll loop, so no
                       // further handshake starts until the next start click.
                       IsScaleChecking = false;
                       btnScaleCheckStart.IsEnabled = true;

                       SaveScaleCheckDataToDB(scm, true);

                       //判定OK
                       if (ListEmptyScaleRealWeightNotify.Count(s => s.IsError == true) == 0)
                       {
                           // OK is shown and saved only when no entry in the whole run is flagged
                           // as an error. Otherwise the NG already written stays in place.
                           tbCheckResult.Text = Application.Current.FindResource("ScaleCheckOK").ToString();
                           tbCheckResult.Foreground = new SolidColorBrush(Colors.Blue);

                           //保存复秤结果OK
                           Common.ConfigJudge.SaveEmptyBucketCheckScaleMode(true);
                       }
                   }
                   else
                   {
                       // Intermediate scales are saved without updating the end time.
                       SaveScaleCheckDataToDB(scm, false);
                   }
               }));

                // Clears Receive and Complete after every record. The catch block below does the
                // same, so a failure while recording still releases the handshake.
                ScaleCheckHandshakeOFFWrite();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
                MessageBox.Show(ex.Message);

                ScaleCheckHandshakeOFFWrite();
            }
        }

        /// <summary>
        /// 保存检测结果
        /// </summary>
        /// <param name="scm"></param>
        /// <param name="IsUpdateEndTime"></param>
        private void SaveScaleCheckDataToDB(Model.ScaleCheckModel scm, bool IsUpdateEndTime)
        {
            // A database error is logged and shown, but it does not stop the handshake sequence.
            try
            {
                bWeighingRecord.SaveScaleCheckDataToDB(scm, IsUpdateEndTime);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        #region 复秤交握信号读写

        DeviceService.FatekProtocol FpScaleCheckHandshakeONWrite;
        DeviceService.FatekProtocol FpScaleCheckHandshakeOFFWrite;

        /// <summary>
        /// Pending flags for the Receive/Complete writes, using the same convention as the other
        /// flags.
        /// </summary>
        bool isScaleCheckHandshakeON = true;
        bool isScaleCheckHandshakeOFF = true;


        /// <summary>
        /// 触发所有设施交握信号位确认信号 ON
        /// </summary>
        private void ScaleCheckHandshakeONWrite()
        {
            try
            {
                // Marked pending, then both Receive and Complete are written to 1 in a single
                // request. It depends on the handshake devices resolved by
                // ScaleCheckRealTimeValue.
                isScaleCheckHandshakeON = false;

                ((DeviceService.FatekProtocolYH)FpScaleCheckHandshakeONWrite).WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, DeviceService.CommandCode.Write02H, new string[,]
                {
                    {dHandshakeReceive.IO_Address,"1"},
                    {dHandshakeComplete.IO_Address,"1"}
                });

                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isScaleCheckHandshakeON || !IsWindowOpened)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });

                task.Start();
                task.Wait();

                // No acknowledgement within 3 seconds with the window open reissues the ON write
                // on a new BackgroundWorker.
                if (isScaleCheckHandshakeON == false && IsWindowOpened)
                {
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (send, args) =>
                    {
                        ScaleCheckHandshakeONWrite();
                    };
                    bg.RunWorkerCompleted += (send, args) =>
                    {
                        bg.Dispose();
                    };
                    bg.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }

        /// <summary>
        /// 交握开始信号ON写入完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpScaleCheckHandshakeONWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Acknowledgement received. After logging, ReadScaleNo starts the read-number,
                // read-weight, record sequence for one scale.
                isScaleCheckHandshakeON = true;

                ArrayList arr = new ArrayList();
                foreach (string IO_Address in pointValue.Keys)
                {
                    arr.Add(StationName + "  " + IO_Address + " ON 返回值 " + Common.Function.GetIns().Convert16To10(pointValue[IO_Address]));
                }
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.PLCWrite);
                arr.Add("复秤 PC回应交握信号 ON ");
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.Station);

                ReadScaleNo();

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }


        /// <summary>
        /// 触发所有设施交握信号位确认信号 OFF
        /// </summary>
        private void ScaleCheckHandshakeOFFWrite()
        {
            try
            {
                // Writes Receive and Complete back to 0 with the same pending-and-retry pattern as
                // the ON write.
                isScaleCheckHandshakeOFF = false;

                ((DeviceService.FatekProtocolYH)FpScaleCheckHandshakeOFFWrite).WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, DeviceService.CommandCode.Write02H, new string[,]
                {
                    {dHandshakeReceive.IO_Address,"0"},
                    {dHandshakeComplete.IO_Address,"0"}
                });

                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isScaleCheckHandshakeOFF || !IsWindowOpened)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });

                task.Start();
                task.Wait();

                if (isScaleCheckHandshakeOFF == false && IsWindowOpened)
                {
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (send, args) =>
                    {
                        ScaleCheckHandshakeOFFWrite();
                    };
                    bg.RunWorkerCompleted += (send, args) =>
                    {
                        bg.Dispose();
                    };
                    bg.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }

        /// <summary>
        /// 交握开始信号OFF写入完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpScaleCheckHandshakeOFFWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Only clears the flag and logs. The next scale starts when the poll sees a new
                // rising edge on Start or Request.
                isScaleCheckHandshakeOFF = true;

                ArrayList arr = new ArrayList();
                foreach (string IO_Address in pointValue.Keys)
                {
                    arr.Add(StationName + "  " + IO_Address + " OFF 返回值 " + Common.Function.GetIns().Convert16To10(pointValue[IO_Address]));
                }
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.PLCWrite);
                arr.Add("复秤 PC回应交握信号 OFF ");
                Common.Log.GetIns().WriteReadmeLog(arr, Common.Log.LogType.Station);

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Ex);
            }
        }
        #endregion

        /// <summary>
        /// Closing decides whether the static IsWindowOpened flag drops, which ends all background
        /// loops.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //检测中不允许直接关闭
            if (IsScaleChecking)
            {
                
                // While a check is running, closing needs confirmation. OK lets the close go
                // ahead; Cancel keeps the window open and the check running.
                MessageBoxResult ExitPromptResult = MessageBox.Show(Application.Current.FindResource("W013").ToString(), Application.Current.FindResource("W014").ToString(), MessageBoxButton.OKCancel);
                if (ExitPromptResult == MessageBoxResult.OK)
                {
                    // Background loops see this within about a second for the poll, or 100 ms for
                    // a wait loop, and stop without scheduling further retries.
                    IsWindowOpened = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                // No check is running, so the window closes and any loops still waiting stop at
                // their next check.
                IsWindowOpened = false;
            }
        }

    }
}
