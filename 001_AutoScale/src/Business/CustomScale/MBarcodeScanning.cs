/*
 * Handles one serial barcode scanner. Each received scan is parsed and validated into a bucket
 * number or an error code, then matched against the tanks' live state and reported. The port is
 * opened in the constructor and calls netBarcode_DataReceived, which parses the scan and then
 * calls ScanBarcodeToBucketCheck. That method reads the measuring or locked bucket by reflection
 * over TanksRealTime, starts the bucket write on a background worker, shows the alarm or success
 * dialog and raises ScanBarcodeComplete. The steps share state through fields: WriteBucketNo
 * carries the code, mbm carries the parsed label, and isScanComplete keeps scans from overlapping.
 */
using Common;
using System;
using CustomControl;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using AutoScale.Model;
using AutoScale.Business.PropertyUI;
using static AutoScale.Business.CustomScale.MBarcodeScanning;
using AutoScale.BLL;
using System.Windows;
using UserAuthority;
using System.Collections;
using DeviceService;

namespace AutoScale.Business.CustomScale
{
    public class MBarcodeScanning
    {

        /// <summary>
        /// Serial scanner connection; it is created only when the port setting has exactly five
        /// comma-separated parts, and stays null otherwise.
        /// </summary>
        public NetRs232 netBarcode;
        public NetModule.Operation.NetServer netServer;
        public NetModule.Operation.NetCallback netCallback;
        public NetModule.Operation.NetTCPClient netTCPClient;
        //秤台实时数据承载
        public TanksNotify TanksRealTime;
        ///扫码回调
        public event ScanBarcodeCompleteEventArgs ScanBarcodeComplete;
        public event ScanBarcodeCompleteEventArgs2 AddBarcodeComplete;
        /// <summary>
        /// Log file name used for this class's readme log entries; the bucket-write workers log
        /// under "Barcode" instead.
        /// </summary>
        public string logname = "BarcodeScanning";
        /// <summary>
        /// Scratch buffer for log lines, cleared or replaced before each write; the background
        /// workers also replace it, so it is shared across threads.
        /// </summary>
        public ArrayList arrLog = new ArrayList();
        public B_MainForm bm = new B_MainForm();
        public MaterialBarcodeModel mbm = new MaterialBarcodeModel();
        /// <summary>
        /// Reentrancy flag: false while a scan is being processed, and new scans arriving then are
        /// logged and dropped rather than queued.
        /// </summary>
        public bool isScanComplete = true; //防止重复扫码
        /// <summary>
        /// Result code of the current scan: 0 when validation threw, below 91 a bucket number from
        /// validation, 91 to 97 error codes, and 100 plus the bucket number once a write has been
        /// started.
        /// </summary>
        public int WriteBucketNo = 0;
        /// <summary>
        /// Replaced on every check; it carries "BucketNo" and "ScanningOK" to ScanBarcodeComplete
        /// subscribers.
        /// </summary>
        public Dictionary<string, int> dicScan = new Dictionary<string, int>();

        /// <summary>
        /// Port settings are read in order as port name, baud rate, Parity as an int, data bits and
        /// StopBits as an int, e.g. "COM3,9600,0,8,1" gives Parity.None and StopBits.One; a parse
        /// failure is caught and logged, leaving netBarcode null.
        /// </summary>
        public MBarcodeScanning(TanksNotify tanksRealTime)
        {
            try
            {
                TanksRealTime = tanksRealTime;
                string[] str = Mtd.FoolProofingCOM.Split(',');
                if (str.Count() == 5)
                {
                    netBarcode = new NetRs232(str[0], int.Parse(str[1]), (Parity)int.Parse(str[2]), int.Parse(str[3]), (StopBits)int.Parse(str[4]));
                    netBarcode.DataReceived += new DeviceService.NetWork.ReceiveEvent.StringDataReceivedHandler(netBarcode_DataReceived);
                    // The open result is only logged; a failed open is not retried or reported
                    // further.
                    bool bRes = netBarcode.Open();
                    arrLog.Clear();
                    arrLog.Add("条码扫描RS232端口开启结果:" + bRes.ToString().ToUpper());
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, logname);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
        }

        /// <summary>
        /// 扫码枪读取接收函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        public void netBarcode_DataReceived(object sender, string data)
        {
            try
            {
                {
                    arrLog.Clear();
                    arrLog.Add("扫描条码：" + data);
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, logname);

                    //正在扫码时不予，跳出
                    if (!isScanComplete)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("正在扫描验证中...{0}", data));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, logname);
                        return;
                    }
                    isScanComplete = false;
                    // Resetting to 0 matters because the custom-label branch below only validates
                    // when no parse step has already set 91.
                    WriteBucketNo = 0;
                    string MaterialNo = string.Empty;
                    
                    // Standard mode takes the first comma field as the material code; otherwise
                    // the label is split by configured separator and field indexes.
                    if (Mtd.StandardBarcode)//标准条码
                    {
                        mbm = new MaterialBarcodeModel();

                        // Split always returns at least one element, so for "M001,abc" MaterialNo
                        // is "M001" and for an empty scan it is "".
                        string[] barcodeArr = data.Split(new char[] { ',' }, StringSplitOptions.None);
                        if (barcodeArr.Count() > 0)
                        {
                            MaterialNo = barcodeArr[0];
                        }

                        // In standard mode only the first field is stored as the barcode, not the
                        // whole scanned text.
                        mbm.Barcode = MaterialNo;
                        WriteBucketNo = IsValidBarcode(MaterialNo);

                    }
                    else 
                    {
                        //根据客户标签数据规则格式取自己的值
                        mbm = new MaterialBarcodeModel();
                        mbm.Barcode = data;
                        // Any configured index beyond the number of fields yields an empty string,
                        // or 0 for weight, instead of throwing.
                        string[] listData = data.Split(Mtd.SubSplit);
                        mbm.MaterialNo = listData.Length > Mtd.SubMaterialIndex ? listData[Mtd.SubMaterialIndex] : "";
                        mbm.LotNo = listData.Length > Mtd.SubLotIndex ? listData[Mtd.SubLotIndex] : "";

                        // Weight is parsed only for an index above 0, so field 0 cannot be the
                        // weight; a missing, zero or non-numeric weight sets 91.
                        if (Mtd.SubWgIndex > 0)
                        {
                            try
                            {
                                mbm.UnitBarcodeWeight = listData.Length > Mtd.SubWgIndex ? Convert.ToDecimal(listData[Mtd.SubWgIndex]) : 0;
                                if (mbm.UnitBarcodeWeight == 0) WriteBucketNo = 91; //91	条码转换有误,请重新扫码 
                            }
                            catch (Exception)
                            {
                                WriteBucketNo = 91;
                            }
                        }

                        // With an expiration index configured, a missing field gives "", which
                        // Convert.ToDateTime rejects, so the scan becomes code 91.
                        if (Mtd.SubExpDateIndex > 0)
                        {
                            string date = listData.Length > Mtd.SubExpDateIndex ? listData[Mtd.SubExpDateIndex] : "";
                            try
                            {
                                mbm.ExpirationDate = Convert.ToDateTime(date);
                            }
                            catch (Exception)
                            {
                                WriteBucketNo = 91;
                            }
                        }
                        // Server validation runs only when parsing succeeded; a parse error keeps
                        // 91 and goes straight to the alarm path.
                        if (WriteBucketNo == 0) WriteBucketNo = IsValidBarcode2(mbm.MaterialNo, mbm.Barcode, mbm.ExpirationDate);

                    }
                    // The check runs even for error codes, because it is also what shows the alarm
                    // and raises ScanBarcodeComplete.
                    ScanBarcodeToBucketCheck(data);
                    isScanComplete = true;
                }
            }
            catch (Exception exp)
            {
                // The flag is also reset in finally, so a thrown exception can never leave the
                // scanner blocked.
                isScanComplete = true;
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
            finally
            {
                isScanComplete = true;
            }
        }

        /// <summary>
        /// Decision rules: codes above 90 pass through unchanged. A measuring bucket must match the
        /// scanned bucket, else 97. With nothing measuring, two or more locked lids give 96. A
        /// single locked lid must match, else 95, unless 91 to 94 is already set. With no lid
        /// locked the validated number is kept and nothing is written.
        /// </summary>
        public virtual void ScanBarcodeToBucketCheck(string data)
        {
            try
            {
                dicScan = new Dictionary<string, int>();
                if (WriteBucketNo > 90)
                {
                    
                }
                else
                {
                    // The measuring bucket takes priority over lid locks; a 0 from validation
                    // never equals a real bucket number here and so becomes 97.
                    int MeasuringBucket = GetMeasuringBucketNo();
                    if (MeasuringBucket > 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("有正在计量物料，计量料桶为-{0}", MeasuringBucket));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, logname);
                        if (WriteBucketNo == MeasuringBucket)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("扫码物料与正在计量物料一致 ,亮绿灯");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, logname);
                            if (Mtd.StandardBarcode)//标准条码
                            {
                                AddBarcodeToBucket(mbm);
                            }
                            else
                            {
                                AddBarcodeToBucket2(mbm);
                            }
                            // The 100 offset marks success for the alarm and event steps below;
                            // AddBarcodeComplete reads WriteBucketNo when the worker finishes, not
                            // a value captured here.
                            WriteBucketNo = 100 + WriteBucketNo;
                        }
                        else
                        {
                            WriteBucketNo = 97; //扫码物料与正在计量物料不一致
                            arrLog = new ArrayList();
                            arrLog.Add("扫码物料与正在计量物料不一致 ,亮红灯");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, logname);
                        }
                    }
                    else
                    {
                        // Returns 0 for no locked lid, the bucket number for exactly one, and 100
                        // for several.
                        int bkftag = OpenBucketJudge();
                        if (bkftag == 100)
                        {
                            WriteBucketNo = 96; //打开两个桶盖
                        }
                        else if (bkftag != 0)
                        {
                            if (WriteBucketNo == bkftag)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("打开桶盖与扫码物料相同，送桶号亮绿灯");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, logname);
                                if (Mtd.StandardBarcode)//标准条码
                                {
                                    AddBarcodeToBucket(mbm);
                                }
                                else
                                {
                                    AddBarcodeToBucket2(mbm);
                                }
                                WriteBucketNo = 100 + WriteBucketNo;
                            }
                            else if (!(WriteBucketNo > 90 && WriteBucketNo < 95)) WriteBucketNo = 95;
                        }
                    }
                }
                //如果是90以上提示   100一下的产Alarm

                ShowALARM(WriteBucketNo > 100 ? 100 : WriteBucketNo, data);
                // Subscribers get the bucket number without the offset, e.g. 103 becomes 3, or the
                // error code itself; ScanningOK is always 1.
                dicScan.Add("BucketNo", WriteBucketNo < 100 ? WriteBucketNo : WriteBucketNo - 100);
                dicScan.Add("ScanningOK", 1);
                ScanBarcodeCompleteEvent(dicScan);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
        }


        /// <summary>
        /// 标准工厂是扫码枪扫码 逗号分割获得条码
        /// </summary>
        /// <param name="barcode">扫码枪发来的数据</param>
        /// <returns>料桶号  大于90是错误编号   0位程序出错</returns> 
        public virtual int IsValidBarcode(string barcode)
        {

            int iResult = 0;
            try
            {
                iResult = bm.IsValidBarcode(barcode);
            }
            catch (Exception exp)
            {
                iResult = 0;
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
            return iResult;
        }

        /// <summary>
        /// 按客户标签规则解析后的条码验证
        /// </summary>
        /// <returns>料桶号  大于90是错误编号   0位程序出错</returns> 
        public int IsValidBarcode2(string materialno, string Barcode, DateTime expdate)
        {
            int iResult = 0;
            try
            {
                iResult = bm.IsValidBarcode2(materialno, Barcode, expdate);
            }
            catch (Exception exp)
            {
                iResult = 0;
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
            return iResult;
        }
        /// <summary>
        /// 标准工厂向料桶里写入原料
        /// </summary>
        private void AddBarcodeToBucket(MaterialBarcodeModel mbm)
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();

                bw.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("原料入桶：" + mbm.Barcode));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, "Barcode");
                        mbm.op1 = UserAuthority.Common.Mtd.UserName;
                        bm.AddBarcodeToBucket(mbm);
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Mtd.MainLogType);
                    }
                };
                bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    if (AddBarcodeComplete != null)
                    {
                        AddBarcodeComplete(WriteBucketNo, null);
                    }
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Mtd.MainLogType);
            }
        }

        /// <summary>
        /// Same flow as AddBarcodeToBucket, but the write goes through the business layer's
        /// custom-label method.
        /// </summary>
        public void AddBarcodeToBucket2(MaterialBarcodeModel mbm)
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();

                bw.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("原料入桶：" + mbm.Barcode));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme, "Barcode");
                        mbm.op1 = UserAuthority.Common.Mtd.UserName;
                        bm.AddBarcodeToBucket2(mbm);
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Mtd.MainLogType);
                    }
                };
                bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    if (AddBarcodeComplete != null)
                    {
                        AddBarcodeComplete(WriteBucketNo, null);
                    }
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Mtd.MainLogType);
            }
        }

        /// <summary>
        /// Second argument is always null; nothing happens when no handler is attached.
        /// </summary>
        public void ScanBarcodeCompleteEvent(Dictionary<string, int> dic)
        {
            if (ScanBarcodeComplete != null)
            {
                ScanBarcodeComplete(dic, null);
            }
        }

        public delegate void ScanBarcodeCompleteEventArgs(Dictionary<string, int> dic, object obj);
        public delegate void ScanBarcodeCompleteEventArgs2(int BucketNO, object obj);


        /// <summary>
        /// 判定开桶状态  正常状态是0   两桶状态是100个  指定桶状态是23个
        /// </summary>
        /// <returns></returns>
        private int OpenBucketJudge()
        {
            int iRes = 0;
            try
            {
                int opentag = 0;//未锁料桶
                int lockbucketno = 0;
                //通过反射锁料桶
                Type TanksType = TanksRealTime.GetType();//获得类型
                PropertyInfo[] TankProperty = TanksType.GetProperties();//获得属性列表
                if (TankProperty != null && TankProperty.Count() > 0)
                {
                    foreach (PropertyInfo prop in TankProperty)
                    {
                        if (prop != null)
                        {
                            object pt = prop.GetValue(TanksRealTime, null);//Tank          通过名称获得属性
                            TankNotify tn = (TankNotify)pt;
                            if (tn != null && tn.BucketNoLock)
                            {
                                opentag++;
                                lockbucketno = tn.BucketNo;
                            }
                        }
                    }
                }
                // Example: one locked tank with BucketNo 4 returns 4; two locked tanks return 100
                // whatever their numbers.
                if (opentag == 1)
                {
                    iRes = lockbucketno;
                }
                else if (opentag == 0)
                {
                    iRes = 0;
                }
                else
                {
                    iRes = 100;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
            return iRes;
        }


        /// <summary>
        /// Runs on a background worker. Dispatcher.Invoke is synchronous, so the worker waits until
        /// the user closes the dialog before it logs. Codes 91 to 97 map to their resource text.
        /// 100 shows the success title with the scanned data. Any code from 90 to 99 is logged
        /// under group E3, even one with no dialog.
        /// </summary>
        public void ShowALARM(int AlarmCode, string data)
        {
            try
            {
                // Codes below 90 are plain bucket numbers and produce neither a dialog nor a log
                // entry.
                if (AlarmCode < 90) return;
                BackgroundWorker bw = new BackgroundWorker();

                bw.DoWork += delegate (object send, DoWorkEventArgs args)
                {
                    AlarmModel alm = new AlarmModel();
                    alm.AlarmNote = data;
                    alm.AlarmGroup = "E3";
                    alm.AlarmCode = AlarmCode.ToString();
                    switch (AlarmCode)
                    {
                        case 91:
                            Application.Current.Dispatcher.Invoke(new Action(() => { new WMsgBox("ALARM", "91: " + Application.Current.FindResource("A0011").ToString(), true).ShowDialog(); }));
                            alm.AlarmMsg = "A0011";
                            break;
                        case 92:
                            Application.Current.Dispatcher.Invoke(new Action(() => { new WMsgBox("ALARM", "92: " + Application.Current.FindResource("A0012").ToString(), true).ShowDialog(); }));
                            alm.AlarmMsg = "A0012";
                            break;
                        case 93:
                            Application.Current.Dispatcher.Invoke(new Action(() => { new WMsgBox("ALARM", "93: " + Application.Current.FindResource("A0013").ToString(), true).ShowDialog(); }));
                            alm.AlarmMsg = "A0013";
                            break;
                        case 94:
                            Application.Current.Dispatcher.Invoke(new Action(() => { new WMsgBox("ALARM", "94: " + Application.Current.FindResource("A0014").ToString(), true).ShowDialog(); }));
                            alm.AlarmMsg = "A0014";
                            break;
                        case 95:
                            Application.Current.Dispatcher.Invoke(new Action(() => { new WMsgBox("ALARM", "95: " + Application.Current.FindResource("A0015").ToString(), true).ShowDialog(); }));
                            alm.AlarmMsg = "A0015";
                            break;
                        case 96:
                            Application.Current.Dispatcher.Invoke(new Action(() => { new WMsgBox("ALARM", "96:" + Application.Current.FindResource("A0016").ToString(), true).ShowDialog(); }));
                            alm.AlarmMsg = "A0016";
                            break;
                        case 97:
                            Application.Current.Dispatcher.Invoke(new Action(() => { new WMsgBox("ALARM", "97:" + Application.Current.FindResource("A0079").ToString(), true).ShowDialog(); }));
                            alm.AlarmMsg = "A0079";
                            break;
                        case 100://成功
                            Application.Current.Dispatcher.Invoke(new Action(() => { new WMsgBox(Application.Current.FindResource("A0047").ToString(), data).ShowDialog(); }));
                            break;

                    }
                    // Success is not written to the alarm log; only codes under 100 are.
                    if (AlarmCode < 100) bm.AddAlarmLog(alm);
                };
                bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                {
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
        }


        /// <summary>
        /// 获取称重中的料桶
        /// </summary>
        /// <returns></returns>
        public int GetMeasuringBucketNo()
        {
            int bucketNo = 0;
            try
            {
                Type type = TanksRealTime.GetType();//获得类型
                PropertyInfo[] tankinfo = type.GetProperties();//获得属性列表
                foreach (PropertyInfo info in tankinfo)//遍历属性列表
                {
                    object obj = info.GetValue(TanksRealTime, null);//Tank          通过名称获得属性
                    TankNotify tn = (TankNotify)obj;
                    if (tn.MeasuringFlag)
                    {
                        bucketNo = tn.BucketNo;
                        break;
                    }
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }

            return bucketNo;
        }

    }
}
