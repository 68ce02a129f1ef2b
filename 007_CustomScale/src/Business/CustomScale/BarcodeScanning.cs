/*
 * Handles strings from a network serial barcode scanner and decides whether each scanned material
 * may be recorded against a bucket. The constructor opens the scanner from the ScanBarcodeCOM
 * setting and prepares two countdown timers. Each scan enters netBarcode_DataReceived. That method
 * reads bucket locks by reflection in OpenBucketJudge, splits out material and lot numbers, and
 * takes a result code and bucket prefix from IsValidBarcode. It then stores the barcode, raises
 * events and calls ShowALARM. Callers start the countdowns, whose expiry raises events carrying 0.
 * GetMeasuringBucket separately reports the flagged bucket of mBucketRealValueNotify.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AutoScale.BLL;
using AutoScale.Model;
using DeviceService;
using NetRsDevice = DeviceService;
using CustomControl;
using CustomScale.Business.Common.SystemManage.SystemClass;
using System.Timers;
using CustomScale.Business.PropertyUI;
using System.ComponentModel;
using System.Reflection;

namespace CustomScale.Business.CustomScale
{
    /// <summary>
    /// 条码扫描实例类
    /// </summary>
    public class BarcodeScanning
    {
        #region 属性与事件
        /// <summary>
        /// 料桶实时属性类
        /// </summary>
        private BucketRealValueNotify bucketRealValueNotify;
         /// <summary>
        /// 手动磅料桶实时属性类
        /// </summary>
        private MBucketRealValueNotify mBucketRealValueNotify;
        /// <summary>
        /// 系统设定类(信捷PLC模式)
        /// </summary>
        private SystemSetting systemSetting;
        /// <summary>
        /// 网络串行通讯类(扫描枪)
        /// </summary>
        private NetRs232 netBarcode;

        /// <summary>
        /// 数据库操作类
        /// </summary>
        private B_MainForm bm = new B_MainForm();
        /// <summary>
        /// 旗标扫描是否完成
        /// </summary>
        private bool isScanComplete = true;
        /// <summary>
        /// 扫描条码事件返回的委托类
        /// </summary>
        /// <param name="BucketNO"></param>
        /// <param name="obj"></param>
        public delegate void ScanBarcodeCompleteEventArgs(int BucketNO, object obj);
        /// <summary>
        /// 扫描条码完成后事件
        /// </summary>
        public event ScanBarcodeCompleteEventArgs ScanBarcodeComplete;
        /// <summary>
        /// 添加记录后条码完成事件
        /// </summary>
        public event ScanBarcodeCompleteEventArgs AddBarcodeComplete;
        /// <summary>
        /// 扫描条码旗标倒计时计时类
        /// </summary>
        private System.Timers.Timer ScanBarcodeOKTimer;
        /// <summary>
        /// 扫描桶号倒计时计时类
        /// </summary>
        private System.Timers.Timer BucketNOTimer;
        /// <summary>
        /// 扫描条码旗标倒计时计时类完成后事件委托类
        /// </summary>
        /// <param name="dicValue"></param>
        public delegate void ScanBarcodeTimerCompleteEventArgs(Dictionary<string, int> dicValue);
        /// <summary>
        /// 扫描条码旗标倒计时计时类完成后 事件
        /// </summary>
        public event ScanBarcodeTimerCompleteEventArgs ScanBarcodeOKTimerEnd;
        /// <summary>
        /// 扫描桶号倒计时计时类完成后 事件
        /// </summary>
        public event ScanBarcodeTimerCompleteEventArgs BucketNOTimerEnd;
        /// <summary>
        /// 扫描条码完成后事件，对应手工磅，外包继承，在ScanBarcodeComplete事件计量时含有bucketValue返回事件
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="obj"></param>
        public delegate void MScanBarcodeCompleteEventArgs(Dictionary<string, int> dic, object obj);
        /// <summary>
        /// 扫描条码完成后事件，对应手工磅，外包继承，在ScanBarcodeComplete事件计量时含有bucketValue返回事件
        /// </summary>
        public event MScanBarcodeCompleteEventArgs MScanBarcodeComplete;
        /// <summary>
        /// 自定义事件委托类
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public delegate int CustomActionEventArgs(object obj);
        /// <summary>
        /// 自定义事件，判断EMscale正站是否正在计量
        /// </summary>
        public event CustomActionEventArgs EMScaleRunBucketNo;
        /// <summary>
        /// 数据log
        /// </summary>
        ArrayList arrLog;
        #endregion

        #region 构造函数与日常处理
        /// <summary>
        /// 扫描条码实例对象构造函数
        /// </summary>
        /// <param name="bucketRealValueNotify"></param>
        /// <param name="mBucketRealValueNotify"></param>
        /// <param name="systemSetting"></param>
        public BarcodeScanning(BucketRealValueNotify bucketRealValueNotify, MBucketRealValueNotify mBucketRealValueNotify, SystemSetting systemSetting)
        {
            this.bucketRealValueNotify = bucketRealValueNotify;
            this.mBucketRealValueNotify = mBucketRealValueNotify;
            this.systemSetting = systemSetting;
            try
            {
                // ScanBarcodeCOM must split into exactly five comma-separated parts, used in order
                // as the port string, an int, a Parity value, an int and a StopBits value;
                // "COM3,9600,0,8,1", for example, gives Parity.None and StopBits.One. Any other
                // part count leaves netBarcode null, so no scan ever reaches
                // netBarcode_DataReceived. A non-numeric part throws from int.Parse and is logged,
                // and construction still goes on to set up the timers.
                string[] strHandle = this.systemSetting.ScanBarcodeCOM.Split(',');
                if (strHandle.Count() == 5)
                {
                    netBarcode = new NetRs232(strHandle[0], int.Parse(strHandle[1]), (System.IO.Ports.Parity)int.Parse(strHandle[2]), int.Parse(strHandle[3]), (System.IO.Ports.StopBits)int.Parse(strHandle[4]));
                    // Every string the scanner delivers is routed to netBarcode_DataReceived, the
                    // single entry point for scan handling in this class.
                    netBarcode.DataReceived += new NetRsDevice.NetWork.ReceiveEvent.StringDataReceivedHandler(netBarcode_DataReceived);
                    netBarcode.Open();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
            //绑定倒计时扫描桶号计时器时间
            BucketNOTimer = new System.Timers.Timer();
            // Both timers start disabled and run only after BucketNOTimerCountdown or
            // ScanBarcodeOKCountdown. Their Elapsed handlers stop them again, so each start yields
            // one expiry event instead of one every interval.
            BucketNOTimer.Enabled = false;
            // 8000 ms, so BucketNOTimerEnd fires about 8 seconds after the latest countdown start;
            // the flag timer below uses 2000 ms.
            BucketNOTimer.Interval = 8000;
            BucketNOTimer.Elapsed += new System.Timers.ElapsedEventHandler(BucketNOTimer_Elapsed);
            //绑定倒计时扫描旗标计时器时间
            ScanBarcodeOKTimer = new System.Timers.Timer();
            ScanBarcodeOKTimer.Enabled = false;
            ScanBarcodeOKTimer.Interval = 2000;
            ScanBarcodeOKTimer.Elapsed += new System.Timers.ElapsedEventHandler(ScanBarcodeOKTimer_Elapsed);
        }

        #endregion

        #region 成员函数
        /// <summary>
        /// 扫描枪数据返回事件
        /// 1 读入数据内容为Barcode
        /// 2 数据格式正确
        /// 3 扫描正确(1)判断料桶号的关系
        ///           扫描料桶号为0 , 看当前料桶号是否有锁定料桶
        ///                      读条码时，如果料桶有锁定无任何动作
        ///                      读条码时，如果料桶无锁定写数据，弹窗提示数据写入成功，返回0告诉plc刷新灯0，旗标提示0，LED显示0
        ///           扫描料桶号不为0，正确
        /// </summary>
        /// <param name="sender">返回发送者</param>
        /// <param name="data">返回数据</param>
        public void netBarcode_DataReceived(object sender, string data)
        {
            try
            {
               
                // A scan arriving while the flag is false is only logged and dropped, so a second
                // code read during handling is not processed.
                if (!isScanComplete)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("正在扫描验证中...{0}",data));
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                    return;
                }
                // Cleared here and set back to true at the end, in the catch and in the finally,
                // so an exception cannot leave later scans blocked.
                isScanComplete = false;
                arrLog = new ArrayList();
                arrLog.Add(string.Format("条码{0}=====================================================================",data));
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                // 0 means no bucket is locked, 100 means two or more are locked, and any other
                // value is the single locked bucket number. The NO branch below compares the
                // result code against this.
                int measuringBucket = OpenBucketJudge(); 
                string[] str = data.Split(systemSetting.SubSplit);
                // An index past the end of the split gives an empty string instead of throwing.
                // For example, a code that splits into three parts with SubLotIndex set to 3
                // yields an empty lotno, while materialno at index 0 is still read.
                string materialno = str.Length > systemSetting.SubMaterialIndex ? str[systemSetting.SubMaterialIndex] : "";
                string lotno = str.Length > systemSetting.SubLotIndex ? str[systemSetting.SubLotIndex] : "";
                string bucketno = "";
                int code = 0;
                // The returned number is compared below both with bucket numbers and with alarm
                // codes 91 to 94. bucketno comes back by ref with the prefix that picks the
                // branch, and an exception inside IsValidBarcode yields 0.
                code = IsValidBarcode(data, materialno, ref bucketno);
                Dictionary<string, int> dic = new Dictionary<string, int>();
                // Codes 91 to 94 end handling at once. The alarm dialog is shown,
                // ScanBarcodeComplete receives the code itself because it is below 100,
                // MScanBarcodeComplete gets ScanningOK = 0, and no barcode is stored.
                if (code > 90 && code < 95)
                {
                    ShowALARM(code, data);
                    //条码校验对应料桶
                    if (ScanBarcodeComplete != null)
                    {
                        ScanBarcodeComplete(code < 100 ? code : code - 100, null);
                    }
                    dic.Add("ScanningOK", 0);
                    //料桶加料完成
                    if (MScanBarcodeComplete != null)
                    {
                        //料桶旗标
                        MScanBarcodeComplete(dic, null);
                    }
                    return;
                }
                // NO prefix: the scan is matched against the locked bucket from OpenBucketJudge.
                // With measuringBucket 0 the code passes through unchanged, so ShowALARM reacts
                // only if it is 90 or more.
                if (bucketno.StartsWith("NO"))
                {
                    if (measuringBucket == 0)
                    {
                        
                    }
                    else
                    {
                        // Two or more locked buckets make the scan ambiguous, so it becomes alarm
                        // 96 and nothing is stored.
                        if (measuringBucket == 100)
                        {
                            //两个桶号同时锁定时bucketNo=100
                            code = 96;
                        }
                        else
                        {
                            // Worked example: with bucket 2 locked, code 2 stores the barcode,
                            // turns code into 102 and raises AddBarcodeComplete(102).
                            // ShowALARM(102) then finds no matching case and writes no alarm log,
                            // and ScanBarcodeComplete receives 102 - 100 = 2.
                            if (code == measuringBucket)
                            {
                                AddBarcodeToBucket(data, materialno, lotno);
                                code = 100 + measuringBucket;
                                //料桶加料完成
                                if (AddBarcodeComplete != null)
                                {
                                    //料桶旗标
                                    AddBarcodeComplete(code,null);
                                }
                            }
                            else
                            {
                                // A locked bucket that differs from the code becomes alarm 95.
                                if (!(code > 90 && code < 95))
                                {
                                    code = 95;
                                }
                            }
                        }
                    }
                    ShowALARM(code, data);
                    //条码校验对应料桶
                    if (ScanBarcodeComplete != null)
                    {
                        // Subtracting 100 gives subscribers the plain bucket number after a store
                        // and the raw code otherwise.
                        ScanBarcodeComplete(code < 100 ? code : code - 100, null);
                    }
                   
                }
                else if (bucketno.StartsWith("MT"))
                {
                    // MT prefix: the scan is checked against whatever the EMScaleRunBucketNo
                    // subscriber reports. With no subscriber the value stays 0 and the scan is
                    // handled as if nothing were being weighed.
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("扫码对应手工磅料桶"));
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                    int emMeasuringBucket = 0;
                    if (EMScaleRunBucketNo != null) emMeasuringBucket = EMScaleRunBucketNo(null);
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("扫码料桶-{0}", emMeasuringBucket));
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                    if (emMeasuringBucket > 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("手工磅正在计量，计量料桶为-{0}", emMeasuringBucket));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                        // On a match AddBarcodeComplete gets the bucket number itself, not the
                        // 100-offset value the NO branch sends, and ScanningOK is 1.
                        if (code == emMeasuringBucket)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("扫码物料与手工磅正在计量物料一致 ,亮绿灯"));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                            AddBarcodeToBucket(data, materialno, lotno);
                            //料桶扫码完成
                            if (AddBarcodeComplete != null)
                            {
                                AddBarcodeComplete(code, null);
                            }
                            dic.Add("ScanningOK", 1);
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("扫码物料与手工磅正在计量物料不一致 ,亮红灯"));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                            dic.Add("ScanningOK", 0);
                            // A mismatch stores nothing and turns the code into alarm 98.
                            code = 98;
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("手工磅未计量，送手工磅料桶号，亮绿灯"));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                        // With nothing being weighed, the barcode is stored and the dictionary
                        // also carries BucketNo = code, an entry the busy case never adds.
                        AddBarcodeToBucket(data, materialno, lotno);
                        //料桶扫码完成
                        if (AddBarcodeComplete != null)
                        {
                            AddBarcodeComplete(code, null);
                        }
                        dic.Add("ScanningOK", 1);
                        dic.Add("BucketNo", code);
                    }
                    //料桶旗标
                    ShowALARM(code, data);
                    // MScanBarcodeComplete receives the ScanningOK entry built above. ShowALARM
                    // runs first but returns before its dialog is closed, so the event is not held
                    // up by it.
                    if (MScanBarcodeComplete != null)
                    {
                        MScanBarcodeComplete(dic, null);
                    }
                }
               
                // A code with neither prefix reaches this point without storing anything or
                // raising any event.
                isScanComplete = true;

            }
            catch (Exception ex)
            {
                // An exception here, including one rethrown by AddBarcodeToBucket, skips any
                // events not yet raised for this scan.
                isScanComplete = true;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
            finally
            {
                isScanComplete = true;
            }
        }
        /// <summary>
        /// 料桶理论值和理论值振动判断
        /// </summary>
        /// <returns></returns>
        private int OpenBucketJudge()
        {
            // Stays 0 unless the loop completes, so any failure during reflection reports no
            // locked bucket.
            int bucketNo = 0;
            try
            {
                int openCount = 0;
                int openBucketNo = 0;
                //反射
                Type t = bucketRealValueNotify.GetType();
                // Every public property of bucketRealValueNotify is read and cast to
                // BucketRealTimeValueNotify. A property of another type, or a null value, throws,
                // and the catch turns that into a result of 0.
                PropertyInfo[] pro = t.GetProperties();
                if (pro != null && pro.Count() > 0)
                {
                    foreach (PropertyInfo item in pro)
                    {
                        object obj = item.GetValue(bucketRealValueNotify, null);
                        BucketRealTimeValueNotify bucketValue = (BucketRealTimeValueNotify)obj;
                        if (bucketValue.BucketNoLock)
                        {
                            openCount++;
                            openBucketNo = bucketValue.BucketNo;
                        }
                    }
                }
                // Worked example: bucket 2 alone locked gives openCount 1 and returns 2. Buckets 1
                // and 2 both locked give openCount 2 and return 100, the marker the NO branch
                // turns into alarm 96.
                if (openCount == 1)
                {
                    bucketNo = openBucketNo;
                }
                else if (openCount == 0)
                {
                    bucketNo = 0;
                }
                else
                {
                    bucketNo = 100;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
            return bucketNo;
        }

        /// <summary>
        /// 判断该条就码数据是否能存入对应的桶号中
        /// </summary>
        /// <param name="data">为扫入的数据</param>
        /// <param name="materialno">已经验证是否为扫入数据中材料号</param>
        /// <param name="bucketno">输出 bucketno 中的料桶</param>
        /// <returns>返回1或者2为正确的扫描物料</returns>
        private int IsValidBarcode(string data, string materialno, ref string bucketno)
        {
            int bucketNo = 0;
            try
            {
                // Any exception from the lookup is logged and reported as 0 instead of
                // propagating, so netBarcode_DataReceived carries on with code 0.
                bucketNo = bm.IsValidBarcode2(data, materialno, ref bucketno);
            }
            catch (Exception ex)
            {
                bucketNo = 0;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
            return bucketNo;      
        }

        /// <summary>
        /// 存条码入数据库
        /// </summary>
        /// <param name="data"></param>
        /// <param name="materialno"></param>
        /// <param name="lotno"></param>
        private void AddBarcodeToBucket(string data, string materialno, string lotno)
        {
            // Stores the full barcode with the current operator; failures are logged under
            // AddDataError and rethrown to the caller.
            try
            {
                // The whole scanned string is kept as Barcode, with op1 set to the operator
                // currently held in systemSetting and the split-out material and lot numbers
                // beside it.
                MaterialBarcodeModel materialBarcodeModel = new MaterialBarcodeModel();
                materialBarcodeModel.Barcode = data;
                materialBarcodeModel.op1 = systemSetting.OperatorID;
                materialBarcodeModel.MaterialNo = materialno;
                materialBarcodeModel.LotNo = lotno;
                bm.AddBarcodeToBucket2(materialBarcodeModel);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.AddDataError);
                // Rethrown after logging, so netBarcode_DataReceived does not raise its success
                // events for a barcode that was not stored.
                throw;
            }
        }

        /// <summary>
        /// 显示报警
        /// </summary>
        /// <param name="AlarmCode"></param>
        /// <param name="data"></param>
        private void ShowALARM(int AlarmCode, string data)
        {
            // Codes below 90 are normal results and return without any dialog or log. Higher codes
            // are handled on a BackgroundWorker, so the scanner thread is not held while a dialog
            // is open.
            try
            {
                //料桶一切效应正常
                if (AlarmCode < 90) return;
                //弹窗报警
                //其它都是选择两个料桶中的一个时出现扫到另一个物料序列
                //有料桶锁定，却扫到非料桶物料时
                using (BackgroundWorker wkbuildBucket = new BackgroundWorker())
                {
                // The work runs off the UI thread, so each dialog is marshalled through the WPF
                // application Dispatcher. Invoke blocks the worker until the modal dialog closes,
                // so the alarm log is written only after the operator dismisses it.
                wkbuildBucket.DoWork += new DoWorkEventHandler(
                    delegate(object send, DoWorkEventArgs args)
                    {
                        AlarmModel alarmModel = new AlarmModel();
                        alarmModel.AlarmNote = data;
                        // Every logged alarm records the full scan as AlarmNote, a fixed group,
                        // and the numeric code as text.
                        alarmModel.AlarmGroup = "E3";
                        alarmModel.AlarmCode = AlarmCode.ToString();
                        switch (AlarmCode)
                        {
                            //扫到料桶A料号属于料桶B
                            case 91:
                                System.Windows.Application.Current.Dispatcher.Invoke(
                                            new Action(
                                            delegate
                                            {
                                                new WMsgBox("ALARM", "91: " + System.Windows.Application.Current.FindResource("A0011").ToString(), true).ShowDialog();
                                            }), new object[] { });
                                alarmModel.AlarmMsg = "A0011";
                                break;
                            //扫到料桶AB料号属于料桶A
                            case 92:
                                System.Windows.Application.Current.Dispatcher.Invoke(
                                            new Action(
                                            delegate
                                            {
                                                new WMsgBox("ALARM", "92: " + System.Windows.Application.Current.FindResource("A0012").ToString(), true).ShowDialog();
                                            }), new object[] { });
                                alarmModel.AlarmMsg = "A0012";
                                break;
                            //不属于A，B料号
                            case 93:
                                System.Windows.Application.Current.Dispatcher.Invoke(
                                            new Action(
                                            delegate
                                            {
                                                new WMsgBox("ALARM", "93: " + System.Windows.Application.Current.FindResource("A0013").ToString(), true).ShowDialog();
                                            }), new object[] { });
                                alarmModel.AlarmMsg = "A0013";
                                break;
                            //不属于AB组合
                            case 94:
                                System.Windows.Application.Current.Dispatcher.Invoke(
                                            new Action(
                                            delegate
                                            {
                                                new WMsgBox("ALARM", "94: " + System.Windows.Application.Current.FindResource("A0014").ToString(), true).ShowDialog();
                                            }), new object[] { });
                                alarmModel.AlarmMsg = "A0014";
                                break;
                            //组合时没有料桶锁定，却扫到物料时
                            case 95:
                                System.Windows.Application.Current.Dispatcher.Invoke(
                                            new Action(
                                            delegate
                                            {
                                                new WMsgBox("ALARM", "95: " + System.Windows.Application.Current.FindResource("A0015").ToString(), true).ShowDialog();
                                            }), new object[] { });
                                alarmModel.AlarmMsg = "A0015";
                                break;
                            //有料桶AB全锁定，却扫到非料桶物料时
                            case 96:
                                System.Windows.Application.Current.Dispatcher.Invoke(
                                            new Action(
                                            delegate
                                            {
                                                new WMsgBox("ALARM", "96: " + System.Windows.Application.Current.FindResource("A0016").ToString(), true).ShowDialog();
                                            }), new object[] { });
                                alarmModel.AlarmMsg = "A0016";
                                break;
                            //扫描到和计量中料桶对应物料不同时弹窗报警
                            case 98:
                                System.Windows.Application.Current.Dispatcher.Invoke(
                                            new Action(
                                            delegate
                                            {
                                                new WMsgBox("ALARM", "98: " + System.Windows.Application.Current.FindResource("A0017").ToString(), true).ShowDialog();
                                            }), new object[] { });
                                alarmModel.AlarmMsg = "A0017";
                                break;
                            //添加料桶条码再弹窗
                            case 100:
                                System.Windows.Application.Current.Dispatcher.Invoke(
                                            new Action(
                                            delegate
                                            {
                                                 // Code 100 shows an informational dialog with the
                                                 // scanned data instead of an alarm box. Because it
                                                 // is not below 100, it is never written to the alarm
                                                 // log.
                                                 new WMsgBox(System.Windows.Application.Current.FindResource("A0047").ToString(), data).ShowDialog();    
                                            }), new object[] { });
                                break;
                        }
                        // Codes 90 to 99 are logged. One with no case, such as 97, shows nothing
                        // and is logged with AlarmMsg unset, while 100 and above are never logged.
                        if (AlarmCode < 100) bm.AddAlarmLog(alarmModel);
                    });
                wkbuildBucket.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                    delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        wkbuildBucket.Dispose();
                    });
                // Starts the work and returns at once, so the caller waits neither for the dialog
                // nor for the log write.
                wkbuildBucket.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 扫描一段条码后写标签屏蔽过程
        /// isScanComplete写标签对应的过程
        /// isScanComplete 扫描料桶完成
        /// _isScanningOK  扫描旗标完成
        /// </summary>
        public void ScanBarcodeOKCountdown()
        {
            // Each call stops the timer and starts it again, so expiry follows 2000 ms after the
            // latest call. ScanBarcodeOKTimer_Elapsed then raises ScanBarcodeOKTimerEnd with
            // BarcodeScanningOK = 0.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("扫描旗标倒计时开始 Scan");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                ScanBarcodeOKTimer.Close();
                ScanBarcodeOKTimer.Stop();
                ScanBarcodeOKTimer.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }
        /// <summary>
        /// 倒计时结束，旗标复原，料桶翻查
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScanBarcodeOKTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stopping inside the handler keeps the timer from repeating. No
                // SynchronizingObject is set, so this runs on a thread-pool thread and subscribers
                // must marshal any UI work themselves.
                ScanBarcodeOKTimer.Close();
                ScanBarcodeOKTimer.Stop();
                arrLog = new ArrayList();
                arrLog.Add("扫描旗标倒计时结束 Scan ");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                Dictionary<string, int> dic = new Dictionary<string, int>();
                dic.Add("BarcodeScanningOK", 0);
                if (ScanBarcodeOKTimerEnd != null)
                {
                    ScanBarcodeOKTimerEnd(dic);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 开始桶号指标倒计时8秒
        /// </summary>
        public void BucketNOTimerCountdown()
        {
            // Same pattern as ScanBarcodeOKCountdown with the 8000 ms timer; expiry raises
            // BucketNOTimerEnd with BucketNo = 0.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("扫描桶号倒计时开始 Bucket");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                BucketNOTimer.Close();
                BucketNOTimer.Stop();
                BucketNOTimer.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }
        /// <summary>
        /// 桶号库存复原
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BucketNOTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                BucketNOTimer.Close();
                BucketNOTimer.Stop();
                arrLog = new ArrayList();
                arrLog.Add("扫描桶号倒计时结束 Bucket");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Barcode, "Barcode");
                Dictionary<string, int> dic = new Dictionary<string, int>();
                // 0 is the BucketNo value subscribers receive once the countdown ends. It uses the
                // same key that netBarcode_DataReceived fills with a bucket number for an MT scan
                // when nothing is being weighed.
                dic.Add("BucketNo", 0);
                if (BucketNOTimerEnd != null)
                {
                    BucketNOTimerEnd(dic);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }
        /// <summary>
        /// 判断是否有桶号在计量中
        /// </summary>
        /// <returns></returns>
        public int GetMeasuringBucket()
        {
            // Returns the BucketNo of the first property of mBucketRealValueNotify whose
            // MeasuringFlag is set, or 0 when none is set or reflection fails.
            int bucketno = 0;
            try
            {
                //反射料桶基类，查找计量值一样的料桶号
                Type t = mBucketRealValueNotify.GetType();
                PropertyInfo[] pro = t.GetProperties();
                if (pro != null && pro.Count() > 0)
                {
                    foreach (PropertyInfo item in pro)
                    {
                        object obj = item.GetValue(mBucketRealValueNotify, null);
                        // Every public property must be an MBucketRealTimeValueNotify. Another
                        // type, or a null value reached before a flagged bucket, throws and ends
                        // the search with 0.
                        MBucketRealTimeValueNotify bucketValue = (MBucketRealTimeValueNotify)obj;
                        if (bucketValue.MeasuringFlag)
                        {
                            bucketno = bucketValue.BucketNo;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
            return bucketno;
        }
        #endregion
    }
}
