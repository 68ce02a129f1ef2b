/*
 * Runs a manual recheck station for two lines, A and B, each with its own barcode gun and a red
 * and green lamp pair driven through outputs O1 to O4 of one serial port. A scan arrives through
 * the gun's data event and is gated per gun. QueryBarcode then looks up the batch and compares its
 * formula code with the code held in that line's shared FormulaRecheckParamNotify. On a match it
 * fills the barcode fields, lights green and saves a weighing record in the background; otherwise
 * it lights red and shows a modal alarm. Every lamp write sleeps 200 ms, and arrLog is one list
 * reused by all methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using AutoScale.BLL.Forms;
using AutoScale.Business.PropertyUI;
using AutoScale.Model;
using Common;
using CustomControl;
using VELRINIX.MicroScale;
using RS4In4Out;
using System.Data;
using PCManualScale;
using AutoScale.Business.Common;
using SystemClass = AutoScale.Business.Common.SystemClass;



namespace AutoScale.Business.StationUI.Manual
{
    /// <summary>
    /// Only the string constructor opens ports and creates arrLog; the parameterless one leaves
    /// arrLog, rs and both guns null.
    /// </summary>
    public class ManualScalePC02 : UserControl
    {
        #region 公共成员

        //业务处理对象初始化
        B_FormulaRecheck bFormulaRecheck = new B_FormulaRecheck();

        //日志
        public ArrayList arrLog = null;

        //站所名称
        public string StationName = "PCManualScale";

        //光电开关端口
        public RSPort rs = null;

        //扫描枪A端口
        public NetRs232 netBarcodeA = null;

        //扫描枪B端口
        public NetRs232 netBarcodeB = null;

        #endregion

        #region 无参构造函数

        /// <summary>
        /// 无参构造函数
        /// </summary>
        public ManualScalePC02()
        {

        }

        #endregion

        #region 静态成员

        /// <summary>
        /// Static, so each lock is shared by every instance of this class: A scans from any
        /// instance wait on one another, while B scans use their own object.
        /// </summary>
        static object scanBarcodeStateA = new object();

        static object scanBarcodeStateB = new object();

        #endregion

        #region 带参构造函数

        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="StationName">站所名称</param>
        public ManualScalePC02(string StationName)
        {
            // Each device is set up in its own try block, so a missing or malformed setting for
            // one device is logged and leaves only that field null while the others still open.
            try
            {
                // Set first because every later log call in this class writes under StationName.
                this.StationName = StationName;

                arrLog = new ArrayList();

                #region 初始化扫描枪A端口

                try
                {
                    // The setting is five comma-separated fields: port name, an integer, a Parity
                    // number, an integer and a StopBits number; for example "COM3,9600,0,8,1"
                    // gives Parity.None and StopBits.One. A missing key throws on ToString and a
                    // bad number throws in int.Parse, both logged by the catch below.
                    string sScanBarcodeCOM = ConfigurationManager.AppSettings["ScanBarcodeCOM"].ToString();
                    string[] array_sScanBarcodeCOM = sScanBarcodeCOM.Split(',');
                    // Any field count other than five skips the gun without a log entry, leaving
                    // netBarcodeA null.
                    if (array_sScanBarcodeCOM.Count() == 5)
                    {
                        netBarcodeA = new NetRs232(array_sScanBarcodeCOM[0], int.Parse(array_sScanBarcodeCOM[1]), (System.IO.Ports.Parity)(int.Parse(array_sScanBarcodeCOM[2])), int.Parse(array_sScanBarcodeCOM[3]), (System.IO.Ports.StopBits)(int.Parse(array_sScanBarcodeCOM[4])));
                        netBarcodeA.DataReceived += new PCManualScale.Common.DelegateEventHandler.DataReceivedArgs(netBarcode_DataReceivedA);
                        // The Open result goes only to the log; construction carries on whether or
                        // not the port opened.
                        bool res = netBarcodeA.Open();
                        // Cleared first so the list handed to the log holds only this one message.
                        arrLog.Clear();
                        arrLog.Add("A条码扫描RS232端口开启结果:" + res.ToString().ToUpper());
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
                }

                #endregion

                #region 初始化扫描枪B端口

                try
                {
                    // Same five-field format as gun A, read from ScanBarcodeCOM2 and wired to the
                    // B handler; a wrong field count leaves netBarcodeB null.
                    string sScanBarcodeCOM2 = ConfigurationManager.AppSettings["ScanBarcodeCOM2"].ToString();
                    string[] array_sScanBarcodeCOM2 = sScanBarcodeCOM2.Split(',');
                    if (array_sScanBarcodeCOM2.Count() == 5)
                    {
                        netBarcodeB = new NetRs232(array_sScanBarcodeCOM2[0], int.Parse(array_sScanBarcodeCOM2[1]), (System.IO.Ports.Parity)(int.Parse(array_sScanBarcodeCOM2[2])), int.Parse(array_sScanBarcodeCOM2[3]), (System.IO.Ports.StopBits)(int.Parse(array_sScanBarcodeCOM2[4])));
                        netBarcodeB.DataReceived += new PCManualScale.Common.DelegateEventHandler.DataReceivedArgs(netBarcode_DataReceivedB);
                        bool res = netBarcodeB.Open();
                        arrLog.Clear();
                        arrLog.Add("B条码扫描RS232端口开启结果:" + res.ToString().ToUpper());
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
                }

                #endregion

                #region 初始化光电开关端口

                try
                {
                    // The lamp port uses the same five-field format under RSCOM. Unlike the guns,
                    // a failure here also shows a message box; with rs left null, each lamp method
                    // throws inside its own try and only logs.
                    string sRsCom = ConfigurationManager.AppSettings["RSCOM"].ToString();
                    string[] array_sRsCom = sRsCom.Split(',');
                    if (array_sRsCom.Count() == 5)
                    {
                        rs = new RSPort(array_sRsCom[0], int.Parse(array_sRsCom[1]), (System.IO.Ports.Parity)(int.Parse(array_sRsCom[2])), int.Parse(array_sRsCom[3]), (System.IO.Ports.StopBits)(int.Parse(array_sRsCom[4])));
                        // Input changes arrive at rs_ChangeDataReceived as a map from input ID to
                        // on/off state.
                        rs.ChangeDataReceived += new RS4In4Out.ReceiveEvent.DictionaryDataReceivedHandler(rs_ChangeDataReceived);
                        rs.Open();
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
                    MessageBox.Show(ex.Message);
                }

                #endregion

                //光电开关、颜色灯复位
                Task t = new Task(() =>
                {
                    SystemReset();
                });
                // The reset runs on a task because its four lamp writes sleep 200 ms each, about
                // 0.8 s in total. Nothing waits for the task, so it may still be running when the
                // first scan arrives.
                t.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        #endregion

        #region PC扫码A枪

        /// <summary>
        /// True while gun A is idle. It gates the A handler and is set back to true on every exit
        /// path except the busy return itself.
        /// </summary>
        bool isScanCompleteA = true;

        private void netBarcode_DataReceivedA(object sender, string data)
        {
            try
            {
                // Data arriving while an earlier A scan is still in progress is logged to the
                // Barcode log and dropped, not queued. This includes the whole time a modal alarm
                // from QueryBarcode is open, since Dispatcher.Invoke waits for ShowDialog to
                // return.
                if (isScanCompleteA == false)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("A正在扫描验证中...{0}", data));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CHANGE, "Barcode");
                    return;
                }
                // The flag is set before the lock is taken; the lock then keeps two A scans from
                // running QueryBarcode at the same time across instances.
                isScanCompleteA = false;
                lock (scanBarcodeStateA)
                {
                    arrLog.Clear();
                    arrLog.Add("A扫描条码内容：" + data);
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);

                    //当数据库连接异常
                    if (SystemClass.RealTimeValue.MachineAlarm.DataBaseError != false)
                    {
                        // While the shared alarm flag reports a database error, the scan is logged
                        // and dropped without touching the lamps or the line's fields.
                        arrLog.Clear();
                        arrLog.Add("A扫描条码时数据库连接异常");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                        isScanCompleteA = true;
                        return;
                    }

                    // Exceptions rethrown by QueryBarcode land in the catch below, which logs them
                    // and shows the message.
                    QueryBarcode("A", data);
                    isScanCompleteA = true;
                }
            }
            catch (Exception ex)
            {
                // The flag is reset before MessageBox.Show, which blocks this thread until the box
                // is closed.
                isScanCompleteA = true;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
                MessageBox.Show(ex.Message);
            }
            // The final reset covers the normal path after the lock; the busy return above leaves
            // before reaching it.
            isScanCompleteA = true;
        }

        #endregion

        #region PC扫码B枪

        bool isScanCompleteB = true;

        /// <summary>
        /// Same flow as the A handler for gun B, with its own busy flag and its own lock object, so
        /// B scans are gated separately from A scans.
        /// </summary>
        private void netBarcode_DataReceivedB(object sender, string data)
        {
            try
            {
                if (isScanCompleteB == false)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("B正在扫描验证中...{0}", data));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CHANGE, "Barcode");
                    return;
                }
                isScanCompleteB = false;
                lock (scanBarcodeStateB)
                {
                    arrLog.Clear();
                    arrLog.Add("B扫描条码内容：" + data);
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);

                    //当数据库连接异常
                    if (SystemClass.RealTimeValue.MachineAlarm.DataBaseError != false)
                    {
                        arrLog.Clear();
                        arrLog.Add("B扫描条码时数据库连接异常");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                        isScanCompleteB = true;
                        return;
                    }

                    QueryBarcode("B", data);
                    isScanCompleteB = true;
                }
            }
            catch (Exception ex)
            {
                isScanCompleteB = true;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
                MessageBox.Show(ex.Message);
            }
            isScanCompleteB = true;
        }

        #endregion

        #region 扫描条码
        
        /// <summary>
        /// 扫描条码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public void QueryBarcode(string lineno, string data)
        {
            try
            {
                //重置参数
                switch (lineno)
                {
                    case "A":
                        // Before the lookup, both lamps of the line go off and its barcode fields
                        // are cleared, so a rejected or failed scan leaves the line showing no
                        // accepted batch.
                        ALightReset();
                        SystemClass.RealTimeValue.formulaRecheckParamNotifyA.Barcode = "";
                        SystemClass.RealTimeValue.formulaRecheckParamNotifyA.BarcodeBatch = "";
                        SystemClass.RealTimeValue.formulaRecheckParamNotifyA.BarcodeWeight = 0;
                        break;
                    case "B":
                        BLightReset();
                        SystemClass.RealTimeValue.formulaRecheckParamNotifyB.Barcode = "";
                        SystemClass.RealTimeValue.formulaRecheckParamNotifyB.BarcodeBatch = "";
                        SystemClass.RealTimeValue.formulaRecheckParamNotifyB.BarcodeWeight = 0; 
                        break;
                }

                //批次信息DataTable
                int count = -1;
                DataTable dtBatchInfo = bFormulaRecheck.GetBatchBarcodeInfo(data, ref count);

                // GetBatchBarcodeInfo sets count through ref. Counts 1 and 2 each light the line
                // red and show a different resource text in a modal alarm, then return. Any other
                // count goes on to read the first row below, so an empty table throws there and
                // the exception reaches the scan handler.
                switch (count)
                {
                    case 1:
                        LineLightWrite(lineno, true);
                        // Dispatcher.Invoke is synchronous: this thread waits until the operator
                        // closes the dialog, which keeps the gun's busy flag set until then.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            CustomControl.WMsgBox mssg = new CustomControl.WMsgBox("ALARM", Application.Current.FindResource("A082").ToString(), true);
                            mssg.ShowDialog();
                        }));
                        return;
                    case 2:
                        LineLightWrite(lineno, true); 
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            CustomControl.WMsgBox mssg = new CustomControl.WMsgBox("ALARM", Application.Current.FindResource("A080").ToString(), true);
                            mssg.ShowDialog();
                        }));
                        return;
                    default:
                        break;
                }

                //判断批次配方与设定配方是否相同
                string barcodeCode = dtBatchInfo.Rows[0]["FormulaCode"].ToString();
                // The expected code comes from the line's shared notify object. The comparison is
                // exact and case-sensitive; for example, batch code F-01 against set code f-01 is
                // a mismatch.
                string formulaCode = lineno == "A" ? SystemClass.RealTimeValue.formulaRecheckParamNotifyA.FormulaCode : SystemClass.RealTimeValue.formulaRecheckParamNotifyB.FormulaCode;
                if (barcodeCode == formulaCode)
                {
                    switch (lineno)
                    {
                        case "A":
                            // Fields are filled in the order barcode, weight, batch, raising one
                            // PropertyChanged each. BatchWeight goes through its string form into
                            // Convert.ToDecimal, which parses with the current culture and throws
                            // on text that is not a number.
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyA.Barcode = dtBatchInfo.Rows[0]["Barcode"].ToString();
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyA.BarcodeWeight = Convert.ToDecimal(dtBatchInfo.Rows[0]["BatchWeight"].ToString()); 
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyA.BarcodeBatch = dtBatchInfo.Rows[0]["Batch"].ToString();
                            break;
                        case "B":
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyB.Barcode = dtBatchInfo.Rows[0]["Barcode"].ToString();
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyB.BarcodeWeight = Convert.ToDecimal(dtBatchInfo.Rows[0]["BatchWeight"].ToString()); 
                            SystemClass.RealTimeValue.formulaRecheckParamNotifyB.BarcodeBatch = dtBatchInfo.Rows[0]["Batch"].ToString();
                            break;
                    }

                    // Green is lit only after the fields are filled. Counting the reset at the
                    // start, a successful scan spends about 0.8 s in lamp sleeps: two reset
                    // writes, then red off and green on.
                    LineLightWrite(lineno, false);

                    // Success is logged before the record is saved. The save itself runs in the
                    // background with the batch's FormulaGUID and barcode, and the batch's formula
                    // code is used only in its log lines.
                    arrLog.Clear();
                    arrLog.Add("扫完工条码成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);

                    //保存称量记录
                    AddWeighingRecord(lineno,dtBatchInfo.Rows[0]["FormulaGUID"].ToString(), barcodeCode, dtBatchInfo.Rows[0]["Barcode"].ToString());
                }
                else
                {
                    // On a mismatch the barcode fields stay cleared from the reset and the line
                    // goes red. The modal alarm holds this thread just as the count alarms above
                    // do.
                    LineLightWrite(lineno, true);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        CustomControl.WMsgBox wmssg = new CustomControl.WMsgBox("ALARM", "料包信息与投料设定信息不一致!", true);
                        wmssg.ShowDialog();
                    }));
                }
            }
            catch
            {
                // Rethrows unchanged, so the calling scan handler logs the failure and shows it.
                throw;
            }
        }

        #endregion

        #region 光电开关

        #region 卡逻辑、PC授权

        /// <summary>
        /// 系统复位
        /// </summary>
        protected void SystemReset()
        {
            try
            {
                // Turns off all four outputs, line A then line B. Each lamp method already catches
                // and logs its own errors, so this catch only guards the calls themselves.
                ALightReset();

                BLightReset();  
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        #endregion
        
        #region 光电开关状态改变事件--枪逻辑，PC授权

        /// <summary>
        /// 光电开关状态改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected void rs_ChangeDataReceived(object sender, Dictionary<StateID, bool> data)
        {
            // Walks each entry of the changed-inputs map. For I5 to I8, both the on and the off
            // branch hand an empty action to the UI dispatcher, which runs it synchronously and
            // changes no state; other input IDs fall through the switch.
            foreach (KeyValuePair<StateID, bool> item in data)
            {
                switch (item.Key)
                {
                    case StateID.I5:
                        #region 呼叫A卡
                        if (item.Value)
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                            }));
                        }
                        else
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                            }));
                        }
                        #endregion
                        break;
                    case StateID.I6:
                        #region 呼叫B卡
                        if (item.Value)
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                            }));
                        }
                        else
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                            }));
                        }
                        #endregion
                        break;
                    case StateID.I7:
                        if (item.Value)
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                            }));
                        }
                        else
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                            }));
                        }
                        break;
                    case StateID.I8:
                        if (item.Value)
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                            }));
                        }
                        else
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                            }));
                        }
                        break;
                }
            }
        }

        #endregion

        #endregion

        #region 光电开关操作

        #region 指示灯操作--枪逻辑     

        #region A线，1号灯为配方错误的时候亮，2号灯正确的时候亮（一直）

        #region A线 1号灯REd Light

        /// <summary>
        /// 1号灯(A线)亮--配方错误的时候亮
        /// </summary>
        protected virtual void ARedLightOn()
        {
            // Each lamp method logs, writes one output and then sleeps 200 ms on the calling
            // thread. Any exception, including one from a null rs, is logged and not rethrown, so
            // callers cannot tell that a write failed. The A-line methods are virtual and can be
            // overridden; the B-line ones are not.
            try
            {
                arrLog.Clear();
                arrLog.Add("1号灯(A线配方匹配错误),红灯亮");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                // O1 is line A's red lamp and O2 its green lamp; O3 and O4 are the same pair for
                // line B.
                rs.WriteData(OutputNo.O1, WriteState.On);

                //延时0.2秒
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        /// <summary>
        /// 1号灯(A线)灭--正确的时关
        /// </summary>
        protected virtual void ARedLightOff()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("1号灯(A线配方匹配错误),红灯灭");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                rs.WriteData(OutputNo.O1, WriteState.Off);

                //延时0.2秒
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        #endregion

        #region A线 2号灯Green Light

        /// <summary>
        /// 2号灯(A线)亮--配方整时常亮
        /// </summary>
        protected virtual void AGreenLightOn()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("2号灯(A线配方匹配正确),绿灯亮");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                // Line A green lamp on output O2; in QueryBarcode it is lit only after a formula
                // match.
                rs.WriteData(OutputNo.O2, WriteState.On);

                //延时0.2秒
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        /// <summary>
        /// 2号灯(A线)灭----
        /// </summary>
        protected virtual void AGreenLightOff()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("2号灯(A线配方匹配正确),绿灯灭");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                rs.WriteData(OutputNo.O2, WriteState.Off);

                //延时0.2秒
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        #endregion

        #endregion

        #region B线 3号灯为配方错误的时候亮，4号灯正确的时候亮（一直）

        #region B线 3号灯REd Light

        /// <summary>
        /// 3号灯(B线)亮--配方错误的时候亮
        /// </summary>
        protected void BRedLightOn()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("3号灯(B线配方匹配错误)，灯亮");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                // Line B red lamp on output O3, the counterpart of O1 on line A.
                rs.WriteData(OutputNo.O3, WriteState.On);

                //延时0.2秒
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        /// <summary>
        /// 3号灯(B线)灭--正确的时关
        /// </summary>
        protected void BRedLightOff()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("3号灯(B线配方匹配错误),灯灭");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                rs.WriteData(OutputNo.O3, WriteState.Off);

                //延时0.2秒
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        #endregion

        #region B线 4号灯Green Light

        /// <summary>
        /// 4号灯(B线)亮--配方整时常亮
        /// </summary>
        protected void BGreenLightOn()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("4号灯(B线配方匹配正确),灯亮");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                // Line B green lamp on output O4, the counterpart of O2 on line A.
                rs.WriteData(OutputNo.O4, WriteState.On);

                //延时0.2秒
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        /// <summary>
        /// 4号灯(B线)灭----
        /// </summary>
        protected void BGreenLightOff()
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("4号灯(B线配方匹配正确),灯灭");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);
                rs.WriteData(OutputNo.O4, WriteState.Off);

                //延时0.2秒
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        #endregion

        #endregion

        #region 产线灯光写数据--枪逻辑

        /// <summary>
        /// Sets one line's lamp pair. With RedLightOn true it turns red on, then green off; with
        /// false it turns red off, then green on. For example, ("B", false) writes O3 off, then O4
        /// on. A line other than A or B is only logged. Each call takes about 0.4 s in sleeps.
        /// </summary>
        public void LineLightWrite(string LineNo, bool RedLightOn)
        {
            try
            {
                //写数据到光电开关.
                if (RedLightOn == true)
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("产线{0},红灯亮", LineNo));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);

                    switch (LineNo)
                    {
                        case "A":
                            ARedLightOn();
                            AGreenLightOff();
                            break;
                        case "B":
                            BRedLightOn();
                            BGreenLightOff();
                            break;
                    }
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add(string.Format("产线{0},绿灯亮", LineNo));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);

                    switch (LineNo)
                    {
                        case "A":
                            ARedLightOff();
                            AGreenLightOn();
                            break;
                        case "B":
                            BRedLightOff();
                            BGreenLightOn();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        #endregion

        #region 产线灯重置 -- 枪逻辑，PC授权

        /// <summary>
        /// A线灯复位
        /// </summary>
        private void ALightReset()
        {
            // Both lamps off, red first; runs before every A lookup and in SystemReset.
            ARedLightOff();
            AGreenLightOff();
        }

        /// <summary>
        /// B线灯复位
        /// </summary>
        private void BLightReset()
        {
            // Both lamps off, red first; runs before every B lookup and in SystemReset.
            BRedLightOff();
            BGreenLightOff();
        }

        #endregion

        #endregion

        #endregion

        #region 保存称量记录

        /// <summary>
        /// 保存称量记录
        /// </summary>
        /// <param name="LineNo"></param>
        /// <param name="FormulaGuid"></param>
        /// <param name="FormulaCode"></param>
        /// <param name="BatchBarcode"></param>
        protected void AddWeighingRecord(string LineNo,string FormulaGuid,string FormulaCode,string BatchBarcode)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add(string.Format("产线{0}，保存称量记录", LineNo));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.READ, StationName);

                // RunWorkerAsync returns at once, so the scan handler is not held up by the
                // database save. The worker is disposed when the using block ends and again in
                // RunWorkerCompleted.
                using (BackgroundWorker _bw = new BackgroundWorker())
                {
                    _bw.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        // A save failure is logged under COMMUNICATION, and the detail lines below
                        // are still written.
                        try
                        {
                            //保存称量记录
                            bFormulaRecheck.AddWeighingRecord(LineNo, FormulaGuid, BatchBarcode);
                        }
                        catch(Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.COMMUNICATION);
                        }

                        //记录日志
                        arrLog.Add(string.Format("产线：{0}", LineNo));
                        // These lines are appended to the shared arrLog without clearing it first,
                        // so the entry also carries whatever the list holds when the worker runs,
                        // for example the save message added above.
                        arrLog.Add(string.Format("配方编号：{0}", FormulaCode));
                        arrLog.Add(string.Format("完工条码：{0}", BatchBarcode));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.COMMUNICATION, StationName);
                    };
                    _bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        _bw.Dispose();
                    };
                    _bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Catches only failures while setting up the worker; errors inside DoWork are
                // handled there.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MAIN);
            }
        }

        #endregion
    }
}
