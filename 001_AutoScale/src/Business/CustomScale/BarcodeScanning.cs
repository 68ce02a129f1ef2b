/*
 * Reads barcodes from a serial scanner, checks each against the business layer and reports the
 * result to listeners. The constructor opens the port from a comma-separated setting and attaches
 * netBarcode_DataReceived. That handler splits the scan into material and lot numbers, gets a
 * result code from IsValidBarcode, and compares a bucket number with the tank now measuring, which
 * GetMeasuringBucketNo finds by reflection. Accepted scans are saved by AddBarcodeToBucket and
 * announced through AddBarcodeComplete; a scan that raises no exception ends with ShowALARM and a
 * ScanBarcodeComplete event carrying a ScanningOK flag.
 */
using System;
using CustomControl;
using System.Collections.Generic;
using System.Linq;
using DeviceService;
using Common;
using AutoScale.BLL;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using AutoScale.Business.PropertyUI;
using AutoScale.Model;
using UserAuthority;

namespace AutoScale.Business.CustomScale
{
    public class BarcodeScanning
    {
        /// <summary>
        /// 条码停放完成 部装用
        /// </summary>
        public delegate void ScanBarcodeCompleteEventArgs(Dictionary<string, int> dic, object obj);

        /// <summary>
        /// 扫码成功 增加标签 总装用
        /// </summary>
        /// <param name="BucketNO"></param>
        /// <param name="obj"></param>
        public delegate void ScanBarcodeCompleteEventArgs2(int BucketNO, object obj);


        /// <summary>
        /// Stays null when the port setting does not have exactly five parts, and then no scans are
        /// ever received.
        /// </summary>
        private NetRs232 netBarcode;
        private string logname = "BarcodeScanning";
        /// <summary>
        /// Scratch list for log lines, shared by every method; some steps clear it and others
        /// replace it with a new list before writing.
        /// </summary>
        private ArrayList arrLog = new ArrayList();
        /// <summary>
        /// Business-layer object used to validate barcodes, store them against a bucket and write
        /// alarm records.
        /// </summary>
        private B_MainForm bm = new B_MainForm();
        /// <summary>
        /// Read by GetMeasuringBucketNo through reflection; each of its public properties is
        /// expected to hold a TankNotify.
        /// </summary>
        private TanksNotify TanksRealTime;

        /// <summary>
        /// Raised once for each scan that is handled without an exception, whether it was accepted
        /// or rejected.
        /// </summary>
        public event ScanBarcodeCompleteEventArgs ScanBarcodeComplete;

        /// <summary>
        /// Raised only for accepted scans, after the barcode has been saved, with the matched
        /// bucket number.
        /// </summary>
        public event ScanBarcodeCompleteEventArgs2 AddBarcodeComplete;

        public BarcodeScanning(TanksNotify tanksRealTime)
        {
            try
            {
                this.TanksRealTime = tanksRealTime;

                // The setting must have five parts, for example "COM3,9600,0,8,1"; the third and
                // fifth are cast to Parity and StopBits by numeric value, so 0 gives Parity.None
                // and 1 gives StopBits.One. A part that is not a number makes int.Parse throw, and
                // the error is only logged.
                string[] arrcom = Mtd.FoolProofingCOM.Split(',');
                if (arrcom.Count() == 5)
                {
                    netBarcode = new NetRs232(arrcom[0], int.Parse(arrcom[1]), (System.IO.Ports.Parity)int.Parse(arrcom[2]), int.Parse(arrcom[3]), (System.IO.Ports.StopBits)int.Parse(arrcom[4]));
                    // The handler is attached before Open is called.
                    netBarcode.DataReceived += new DeviceService.NetWork.ReceiveEvent.StringDataReceivedHandler(netBarcode_DataReceived);

                    // A failed open is only written to the log; construction still completes.
                    bool bconnect = netBarcode.Open();
                    arrLog.Clear();
                    arrLog.Add("条码扫描RS232端口开启结果:" + bconnect.ToString().ToUpper());
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Reserve, logname);
                }
            }
            catch (System.Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.UIException);
            }
        }

        public void netBarcode_DataReceived(object sender, string data)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("扫描条码：" + data);
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Reserve, logname);

                // Fields missing from the split become empty strings rather than throwing, so a
                // scan with fewer fields than SubLotIndex needs yields an empty lot number.
                string[] arr = data.Split(Mtd.SubSplit);
                string materialno = arr.Length > Mtd.SubMaterialIndex ? arr[Mtd.SubMaterialIndex] : "";
                string lotno = arr.Length > Mtd.SubLotIndex ? arr[Mtd.SubLotIndex] : "";

                string bucketno = "";
                //1.检查条码合法性
                int r = 0;
                r = IsValidBarcode(data, materialno, ref bucketno);

                Dictionary<string, int> dic = new Dictionary<string, int>();
                // Codes 91 to 99 from IsValidBarcode are rejections: the scan gets ScanningOK = 0,
                // is not stored, and the code is passed on to ShowALARM. 0 (invalid) is rejected
                // the same way. Any other value is treated as a bucket number and compared with
                // the bucket being weighed.
                if (r == 0 || (r > 90 && r < 100))
                {
                    dic.Add("ScanningOK", 0);
                }
                else
                {
                    // A value above 0 means some tank has MeasuringFlag set; 0 means none is
                    // measuring or the lookup failed.
                    int Measur = GetMeasuringBucketNo();
                    if (Measur > 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("正在计量，计量料桶为-{0}", Measur));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Reserve, logname);
                        if (r == Measur)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("扫码物料与正在计量物料一致 ,亮绿灯");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Reserve, logname);

                            // The barcode is saved before any event; if saving throws, the catch
                            // below runs and neither event is raised for this scan.
                            AddBarcodeToBucket(data, materialno,lotno);
                            if (AddBarcodeComplete != null)
                            {
                                AddBarcodeComplete(r, null);
                            }
                            dic.Add("ScanningOK", 1);
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("扫码物料与正在计量物料不一致 ,亮红灯");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Reserve, logname);
                            dic.Add("ScanningOK", 0);
                            // Reusing code 98 makes ShowALARM raise the wrong-bucket alarm for a
                            // mismatch.
                            r = 98;

                        }

                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("未计量，送桶号亮绿灯");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Reserve, logname);
                        AddBarcodeToBucket(data, materialno, lotno);
                        if (AddBarcodeComplete != null)
                        {
                            AddBarcodeComplete(r, null);
                        }
                        dic.Add("ScanningOK", 1);
                        // The bucket number goes into the dictionary only when no tank is
                        // measuring; a match during measuring sends ScanningOK alone.
                        dic.Add("BucketNo", r);
                    }

                }

                // Called for every result; codes below 90, such as 0 or an ordinary bucket number,
                // return at once without an alarm.
                ShowALARM(r, data);

                if (ScanBarcodeComplete != null)
                {
                    ScanBarcodeComplete(dic, null);
                }
            }
            catch (System.Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.UIException);

            }

        }

        /// <summary>
        /// 0 不合法，99 无指定料桶与材料号；98 不是计量料桶； 其他 正确料桶号
        /// </summary>
        /// <param name="materialno"></param>
        /// <returns></returns>
        private int IsValidBarcode(string data, string materialno, ref string bucketno)
        {
            // Result codes follow the summary above, for example 99 when no bucket matches the
            // material, or a bucket number such as 3 when one does.
            int r = 0;
            try
            {
                // If the lookup throws, 0 is returned, and the caller rejects the scan as invalid.
                r = bm.IsValidBarcode2(data, materialno,ref bucketno);
            }
            catch (Exception ex)
            {
                r = 0;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
            return r;

        }

        /// <summary>
        /// Builds the record from the full scanned text, the logged-in user name and the parsed
        /// material and lot numbers.
        /// </summary>
        private void AddBarcodeToBucket(string data, string materialno, string lotno)
        {
            try
            {
                MaterialBarcodeModel model = new MaterialBarcodeModel();
                model.Barcode = data;
                model.op1 = UserAuthority.Common.Mtd.UserName;
                model.MaterialNo = materialno;
                model.LotNo = lotno;
                // A failed save is logged and rethrown, so the caller reports no success.
                bm.AddBarcodeToBucket2(model);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
                throw;
            }
        }


        /// <summary>
        /// The alarm work runs on a background worker, and each message box is created through the
        /// application Dispatcher, since WPF windows must be made on the UI thread.
        /// </summary>
        private void ShowALARM(int AlarmCode, string data)
        {
            try
            {
                // Example: code 98 continues, code 5 returns here. Codes 90 and 95 to 97 also
                // continue, reach the default branch and are logged with no message key.
                if (AlarmCode < 90) return;

                using (BackgroundWorker bgWorkerAlarm = new BackgroundWorker())
                {
                    bgWorkerAlarm.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        AlarmModel model = new AlarmModel();
                        model.AlarmNote = data;
                        model.AlarmGroup = "E3";
                        model.AlarmCode = AlarmCode.ToString();
                        switch (AlarmCode)
                        {
                            case 91:
                                // Dispatcher.Invoke blocks the worker until the modal dialog
                                // closes, so the alarm record below is written only after the
                                // operator dismisses the box.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                                    new WMsgBox("ALARM", "91: " + System.Windows.Application.Current.FindResource("A0011").ToString(), true).ShowDialog();
                                }));
                                model.AlarmMsg = "A0011";
                                break;
                            case 92:
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                                    new WMsgBox("ALARM", "92: " + System.Windows.Application.Current.FindResource("A0012").ToString(), true).ShowDialog();
                                }));
                                model.AlarmMsg = "A0012";
                                break;
                            case 93:
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    new WMsgBox("ALARM", "93: " + System.Windows.Application.Current.FindResource("A0013").ToString(), true).ShowDialog();
                                }));
                                model.AlarmMsg = "A0013";
                                break;
                            case 94:
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    new WMsgBox("ALARM", "94: " + System.Windows.Application.Current.FindResource("A0014").ToString(), true).ShowDialog();
                                }));
                                model.AlarmMsg = "A0014";
                                break;
                            case 98:
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    new WMsgBox("ALARM", "98: " + System.Windows.Application.Current.FindResource("A0066").ToString(), true).ShowDialog();
                                }));
                                model.AlarmMsg = "A0066";
                                break;
                            case 99:
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    new WMsgBox("ALARM", "99: " + System.Windows.Application.Current.FindResource("A0065").ToString(), true).ShowDialog();
                                }));
                                model.AlarmMsg = "A0065";
                                break;
                            // Code 100 shows the scanned text under a titled message box instead
                            // of an alarm.
                            case 100:
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    new WMsgBox(System.Windows.Application.Current.FindResource("A0047").ToString(), data).ShowDialog();
                                }));
                                break;
                            default:
                                break;

                        }
                        // Codes from 90 to 99 are stored as alarm records in group E3; 100 is
                        // shown but never stored.
                        if (AlarmCode < 100) bm.AddAlarmLog(model);

                    });
                    bgWorkerAlarm.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        bgWorkerAlarm.Dispose();
                    });
                    bgWorkerAlarm.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.UIException);

            }
        }


        /// <summary>
        /// Returns the BucketNo of the first tank property whose MeasuringFlag is true, or 0 when
        /// none is set.
        /// </summary>
        public int GetMeasuringBucketNo()
        {
            int r = 0;
            try
            {
                Type beanType = TanksRealTime.GetType();
                PropertyInfo[] propertyInfos = beanType.GetProperties();

                foreach (PropertyInfo tmp in propertyInfos)
                {
                    object objTank = tmp.GetValue(TanksRealTime, null);
                    // A property value that is not a TankNotify, or is null, throws here; the
                    // catch logs it and the method returns 0, which the caller treats as no tank
                    // measuring.
                    TankNotify tankInfo = (TankNotify)objTank;
                    if (tankInfo.MeasuringFlag)
                    {
                        r = tankInfo.BucketNo;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.UIException);

            }
            return r;

        }




    }
}
