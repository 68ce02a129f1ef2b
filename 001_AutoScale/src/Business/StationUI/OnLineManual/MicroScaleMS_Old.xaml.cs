/*
 * Closes one weighing cycle at a station: it turns the channel values delivered by a read into
 * per-channel weights, takes the cycle's scheduling entry off the head of qScaleSchedulingModels,
 * and builds from it a completion-barcode model with weighing records, error flags and a printed
 * label. A batch with outside (manual) material is held until a matching manual-scale result
 * exists in listMSWorkOrderCompletionBarcodeModels, and the two are then recorded and printed
 * together. An empty entry is enqueued in place of the one removed, and meteringControl is set
 * from listWorkCommandModels to choose the next cycle: same recipe, new recipe, empty container or
 * end. It then logs the chosen state and calls UploadDeviceRun to start the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common;
using MSWorkOrderNotify = CustomScale.Business.PropertyUI.MS_WorkOrderNotify;
using System.Collections;
using System.Data;
using UserAuthority.Common;
using AutoScale.Model;
using AutoScale.Business.Common;
using SystemClass = AutoScale.Business.Common.SystemClass;
using AutoScale.BLL.Forms;
using AutoScale.Business.PropertyUI;

namespace AutoScale.Business.StationUI.OnLineManual
{
    /// <summary>
    /// MicroScaleMS_Old.xaml 的交互逻辑
    /// </summary>
    public partial class MicroScaleMS_Old : UserControl
    {
        #region 上传数据完成, refresh界面

        /// <summary>
        /// 上传数据计量完成,然后开启下阶段工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoad_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // The whole handler sits in one try. Any exception that is not caught by an inner
            // handler is logged to the platform log, and the rest of the method is skipped,
            // including the final UploadDeviceRun. When that happens, no next read is started from
            // here.
            try
            {
                decimal temp;
                // isWeighingData is a field and is set before any parsing starts. It is set again
                // on every call, and nothing in this method sets it back to false.
                isWeighingData = true;
                // arrLog is replaced, not cleared, at the start of each call. Lines added here are
                // collected and written in batches by the logger calls further down.
                arrLog = new ArrayList();
                // Each key in pointValue names one channel address. Keys that match none of the
                // cases below are ignored, and a key whose scale index is not configured is
                // skipped with no error. An empty dictionary gives no weights, but the queue step
                // below still runs.
                foreach (string s in pointValue.Keys)
                {
                    temp = new decimal(0);
                    // Addresses go up in steps of 2 and map to channels 1 to 20. Each pair of
                    // channels shares one ScaleIndex entry, so channel n uses ScaleIndex[(n - 1) /
                    // 2]. For example, DD02304 is channel 3 and uses ScaleIndex[1], and it is read
                    // only when ScaleIndex has at least two entries.
                    switch (s)
                    {
                        case "DD02300":
                            if (ScaleIndex.Count() > 0)
                            {
                                // The raw value goes through Convert16To10, is turned into text
                                // and parsed as a decimal, and is then divided by 10. A converted
                                // value of 1234 becomes 123.4. A value that decimal.Parse cannot
                                // read throws, and the outer catch ends the whole call.
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                // GetWeighingValue gets the channel number, the scale index for
                                // that pair, a display label and the scaled value. The weight is
                                // assumed to end up in the formula models used below, since those
                                // are what get recorded.
                                GetWeighingValue(1, ScaleIndex[0], "NO.01", temp);
                            }
                            break;
                        // Channel 2 is the second channel on the same scale index as channel 1.
                        // Its guard is therefore the same Count() > 0 check.
                        case "DD02302":
                            if (ScaleIndex.Count() > 0)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(2, ScaleIndex[0], "NO.02", temp);
                            }
                            break;
                        // From channel 3 on, each guard asks for one more ScaleIndex entry for
                        // every two channels. This way a station with fewer scales simply drops
                        // the higher channels.
                        case "DD02304":
                            if (ScaleIndex.Count() > 1)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(3, ScaleIndex[1], "NO.03", temp);
                            }
                            break;
                        case "DD02306":
                            if (ScaleIndex.Count() > 1)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(4, ScaleIndex[1], "NO.04", temp);
                            }
                            break;
                        case "DD02308":
                            if (ScaleIndex.Count() > 2)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(5, ScaleIndex[2], "NO.05", temp);
                            }
                            break;
                        case "DD02310":
                            if (ScaleIndex.Count() > 2)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(6, ScaleIndex[2], "NO.06", temp);
                            }
                            break;
                        case "DD02312":
                            if (ScaleIndex.Count() > 3)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(7, ScaleIndex[3], "NO.07", temp);
                            }
                            break;
                        case "DD02314":
                            if (ScaleIndex.Count() > 3)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(8, ScaleIndex[3], "NO.08", temp);
                            }
                            break;
                        // Channels 9 and 10 need five configured scale indexes. The same pattern
                        // carries on up to channels 19 and 20, which need ten.
                        case "DD02316":
                            if (ScaleIndex.Count() > 4)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(9, ScaleIndex[4], "NO.09", temp);
                            }
                            break;
                        case "DD02318":
                            if (ScaleIndex.Count() > 4)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(10, ScaleIndex[4], "NO.10", temp);
                            }
                            break;
                        case "DD02320":
                            if (ScaleIndex.Count() > 5)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(11, ScaleIndex[5], "NO.11", temp);
                            }
                            break;
                        case "DD02322":
                            if (ScaleIndex.Count() > 5)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(12, ScaleIndex[5], "NO.12", temp);
                            }
                            break;
                        case "DD02324":
                            if (ScaleIndex.Count() > 6)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(13, ScaleIndex[6], "NO.13", temp);
                            }
                            break;
                        case "DD02326":
                            if (ScaleIndex.Count() > 6)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(14, ScaleIndex[6], "NO.14", temp);
                            }
                            break;
                        case "DD02328":
                            if (ScaleIndex.Count() > 7)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(15, ScaleIndex[7], "NO.15", temp);
                            }
                            break;
                        case "DD02330":
                            if (ScaleIndex.Count() > 7)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(16, ScaleIndex[7], "NO.16", temp);
                            }
                            break;
                        case "DD02332":
                            if (ScaleIndex.Count() > 8)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(17, ScaleIndex[8], "NO.17", temp);
                            }
                            break;
                        case "DD02334":
                            if (ScaleIndex.Count() > 8)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(18, ScaleIndex[8], "NO.18", temp);
                            }
                            break;
                        case "DD02336":
                            if (ScaleIndex.Count() > 9)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(19, ScaleIndex[9], "NO.19", temp);
                            }
                            break;
                        case "DD02338":
                            if (ScaleIndex.Count() > 9)
                            {
                                temp = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 10;
                                GetWeighingValue(20, ScaleIndex[9], "NO.20", temp);
                            }
                            break;
                    }
                }
                // The queue count is logged before the Dequeue below, so it includes the entry
                // about to be processed.
                arrLog.Add(StationName + "队列总数：" + qScaleSchedulingModels.Count);

                #region 处理完工数据，插入称量记录表

                arrLog.Add(StationName + "*************************** ");

                // The head entry is the batch that has just finished on the scale. It is always
                // removed, even if it turns out not to be weighing. A replacement empty entry is
                // enqueued further down, which keeps the queue length the same from one call to
                // the next.
                ScaleSchedulingNotify tempScaleStart = qScaleSchedulingModels.Dequeue();
                // Only an entry marked as weighing produces records, barcodes or state changes.
                // Any other entry is just dropped from the queue, and the method goes straight on
                // to scheduling the next cycle.
                if (tempScaleStart.isWeighing)
                {
                    arrLog.Add("WorkCommandID     " + tempScaleStart.WorkOrderNo);
                    arrLog.Add("Batch     " + tempScaleStart.CurrentBatch);
                    if (tempScaleStart.listFormulaModels != null)
                    {
                        // Each channel's set value and measured weight are added to the cycle log.
                        // These lines are discarded by the first arrLog.Clear below if a print or
                        // record path runs before the log is written.
                        foreach (FormulaModel m in tempScaleStart.listFormulaModels)
                        {
                            FormulaModel formulaModel = m;
                            arrLog.Add((formulaModel.ChannelNo) + "   " + (formulaModel.WeighingValue));
                        }
                    }

                    // An entry with an empty work-order number is still treated as weighing, but
                    // no records are made for it. Instead the error-notify list shown to the
                    // operator is emptied.
                    if (tempScaleStart.WorkOrderNo != "")
                    {
                        // Barcode creation, record insertion and state updates share this try. A
                        // failure in any of them is logged as an email-type error, the remaining
                        // steps are skipped, and the method carries on with queue scheduling at
                        // the end.
                        try
                        {
                            #region 生成完工条码
                            WeighingRecordModel weighingRecordModel;
                            // The test below sets isOutsideWeighing. It becomes false when the
                            // scale type is VirtualManualScale or lower, or when the entry has no
                            // outside formula items. It becomes true when the type is
                            // BatchCompleteMetering or higher and outside items exist. In any
                            // other combination the field keeps the value it had from an earlier
                            // call.
                            WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                            ///是否需要进行桶外称量
                            if (Convert.ToInt32(SystemClass.SysteSetting.OnLineManualScaleType) <= (int)OnLineManualScaleType.VirtualManualScale
                                || tempScaleStart.listOutsideFormulaModels == null || tempScaleStart.listOutsideFormulaModels.Count <= 0)
                                isOutsideWeighing = false;
                            else if (Convert.ToInt32(SystemClass.SysteSetting.OnLineManualScaleType) >= (int)OnLineManualScaleType.BatchCompleteMetering
                                && tempScaleStart.listOutsideFormulaModels != null && tempScaleStart.listOutsideFormulaModels.Count > 0)
                                isOutsideWeighing = true;
                            // Both record lists start empty here. The Sum calls below depend on
                            // the outside list being non-null even when nothing is added to it.
                            workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                            workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<WeighingRecordModel>();
                            // Product, order and batch are copied from the finished queue entry.
                            // From here on, the completion model is what gets recorded, printed or
                            // parked for pairing.
                            workOrderCompletionBarcodeModel.ProductNo = tempScaleStart.ProductNo;
                            workOrderCompletionBarcodeModel.WorkOrderNo = tempScaleStart.WorkOrderNo;
                            //工单上保存的批次
                            workOrderCompletionBarcodeModel.Batch = tempScaleStart.CurrentBatch;
                            // The operator is taken from the signed-in user at the moment the
                            // batch completes, not from when it was queued.
                            workOrderCompletionBarcodeModel.OperatorID = UserAuthority.Common.Mtd.UserName;
                            // With MES present, a local barcode is built first as a fallback. It
                            // is then replaced by the barcode service's result if that call
                            // succeeds. If the service throws, the error is logged and the
                            // fallback stays in place.
                            if (SystemClass.SysteSetting.MESExist)
                            {
                                // The fallback barcode is the order number, then the machine ID,
                                // then the batch padded to four digits. For order W1, machine 3
                                // and batch 7 this gives "W130007".
                                workOrderCompletionBarcodeModel.Barcode = tempScaleStart.WorkOrderNo + SystemClass.SysteSetting.MachineID.ToString() + tempScaleStart.CurrentBatch.ToString("0000");
                                try
                                {
                                    // The service is asked for a barcode using a key made of the
                                    // BU code plus the machine ID, and a second key made of a
                                    // fixed prefix plus the machine ID.
                                    workOrderCompletionBarcodeModel.Barcode = b_WeighingRecord.GetBarcode(SystemClass.SysteSetting.BU_Code + SystemClass.SysteSetting.MachineID.ToString(), "BELLATIA_" + SystemClass.SysteSetting.MachineID.ToString());
                                }
                                catch (Exception ex)
                                {
                                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Email);
                                }
                            }
                            else
                            {
                                // Without MES, CreateBarcode decides whether the printer object
                                // creates the barcode. When it is off, the same
                                // order/machine/batch pattern as the MES fallback is used.
                                if (SystemClass.SysteSetting.CreateBarcode)
                                {
                                    try
                                    {
                                        // With no printer attached, or when the printer's
                                        // GetBarcode throws, the fixed literal "Test0000001" is
                                        // used instead. Every such batch then gets the same
                                        // barcode.
                                        if (barcodePrinter != null)
                                            workOrderCompletionBarcodeModel.Barcode = barcodePrinter.GetBarcode(SystemClass.SysteSetting.BU_Code, workOrderCompletionBarcodeModel);
                                        else
                                            workOrderCompletionBarcodeModel.Barcode = "Test0000001";
                                    }
                                    catch (Exception ex)
                                    {
                                        workOrderCompletionBarcodeModel.Barcode = "Test0000001";
                                    }
                                }
                                else
                                    workOrderCompletionBarcodeModel.Barcode = tempScaleStart.WorkOrderNo + SystemClass.SysteSetting.MachineID.ToString() + tempScaleStart.CurrentBatch.ToString("0000");
                            }
                            // At VirtualManualScale or below, outside items are not weighed. Each
                            // one is recorded with its set value as the weighed value and no error
                            // flag. This keeps those items in the record and lets their set values
                            // count toward the label total.
                            if (Convert.ToInt32(SystemClass.SysteSetting.OnLineManualScaleType) <= (int)OnLineManualScaleType.VirtualManualScale)
                            {
                                ///桶外料不开启
                                if (tempScaleStart.listOutsideFormulaModels != null)
                                {
                                    weighingRecordModel = new WeighingRecordModel();
                                    foreach (FormulaModel m in tempScaleStart.listOutsideFormulaModels)
                                    {
                                        FormulaModel formulaModel = m;
                                        weighingRecordModel = new WeighingRecordModel();
                                        weighingRecordModel.Batch = tempScaleStart.CurrentBatch;
                                        weighingRecordModel.MaterialNo = formulaModel.MaterialNo;
                                        weighingRecordModel.MaterialName = formulaModel.MaterialName;
                                        weighingRecordModel.ChannelNo = formulaModel.ChannelNo;
                                        weighingRecordModel.SetValue = formulaModel.SetValue;
                                        // Outside items take SetValue as given, with no division
                                        // by 1000. In-container weights, by contrast, are divided
                                        // by 1000 below.
                                        weighingRecordModel.WeighingValue = formulaModel.SetValue;
                                        weighingRecordModel.IsError = 0;
                                        weighingRecordModel.ChannelNo_Sort = formulaModel.ChannelNo_Sort;
                                        workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Add(weighingRecordModel);
                                    }
                                }
                            }
                            // barcodeNum is the quantity passed to the label printer. Each branch
                            // below sets it either from measured weights or from set values.
                            double barcodeNum = 0;
                            // When listFormulaModels is null, no in-container records are built
                            // and nothing is printed on this path. Even so, the record insertion
                            // and state update below still run with an empty list.
                            if (tempScaleStart.listFormulaModels != null)
                            {
                                weighingRecordModel = new WeighingRecordModel();
                                // A batch with no alarms is marked normal, and only channels that
                                // actually received material (WeighingValue > 0) are recorded.
                                if (tempScaleStart.listAlarmInformationModels == null || tempScaleStart.listAlarmInformationModels.Count == 0)
                                {
                                    workOrderCompletionBarcodeModel.AlarmType = (int)BarrelStateEnum.BarrelStateNormal;
                                    foreach (FormulaModel m in tempScaleStart.listFormulaModels)
                                    {
                                        FormulaModel formulaModel = m;
                                        if (formulaModel.WeighingValue > 0)
                                        {
                                            weighingRecordModel = new WeighingRecordModel();
                                            weighingRecordModel.Batch = tempScaleStart.CurrentBatch;
                                            weighingRecordModel.MaterialNo = formulaModel.MaterialNo;
                                            weighingRecordModel.MaterialName = formulaModel.MaterialName;
                                            weighingRecordModel.ChannelNo = formulaModel.ChannelNo;
                                            weighingRecordModel.SetValue = formulaModel.SetValue;
                                            // Stored weights are WeighingValue divided by 1000,
                                            // and barcodeNum later multiplies the sum back by
                                            // 1000. For example, channel weights of 2500 and 1500
                                            // are stored as 2.5 and 1.5, which gives a barcodeNum
                                            // of 4000.
                                            weighingRecordModel.WeighingValue = formulaModel.WeighingValue / 1000;
                                            weighingRecordModel.IsError = 0;
                                            weighingRecordModel.ChannelNo_Sort = formulaModel.ChannelNo_Sort;
                                            workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(weighingRecordModel);
                                        }
                                    }
                                    // A normal batch publishes its barcode as the current correct
                                    // barcode for the live display. The alarm branches clear it to
                                    // an empty string instead.
                                    SystemClass.RealTimeValueMS.RealTimeWeighing.CorrectBarcode = workOrderCompletionBarcodeModel.Barcode;
                                    // In the normal case the label total is the sum of measured
                                    // in-container weights plus the set values of any outside
                                    // items added above, both scaled by 1000.
                                    barcodeNum = (double)(workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue) * 1000)
                                    + (double)(workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Count > 0 ? workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Sum(st => st.SetValue) * 1000 : 0);
                                    // When outside material is pending, printing is put off until
                                    // the manual-scale result is paired further down.
                                    if (!isOutsideWeighing)
                                    {
                                        if (barcodePrinter != null)
                                            barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, tempScaleStart.CurrentBatch.ToString(), workOrderCompletionBarcodeModel.ProductNo, barcodeNum, workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
                                        // Clear removes the header lines gathered above (queue
                                        // count, order, batch and channel values), so only this
                                        // one message is written to the weighing log.
                                        arrLog.Clear();
                                        arrLog.Add(string.Format("工单【{0}】出桶，没有手工料，微磅计量完成后列印完工条码", workOrderCompletionBarcodeModel.WorkOrderNo));
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                    }
                                    else
                                    {
                                        arrLog.Clear();
                                        arrLog.Add(string.Format("工单【{0}】出桶，有手工料，暂不列印完工条码", workOrderCompletionBarcodeModel.WorkOrderNo));
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                    }
                                }
                                else
                                {
                                    // Only three alarm types lead to error handling. Their order
                                    // of precedence is timeout, then empty container, then thin
                                    // container. If the alarm list holds only other types, the
                                    // batch is handled as normal in the last branch of this if.
                                    if (tempScaleStart.listAlarmInformationModels.Where(at => at.AlarmType == (int)BarrelStateEnum.TimeOutAlarm
                                        || at.AlarmType == (int)BarrelStateEnum.EmptyBarrelAlarm || at.AlarmType == (int)BarrelStateEnum.ThinBarrelAlarm).Count() > 0)
                                    {
                                        // channelNo_Sort stores the position of the alarmed
                                        // station. Each alarm branch compares every channel's
                                        // ChannelNo_Sort against it to decide which channels were
                                        // weighed and which were never reached.
                                        int channelNo_Sort = 0;
                                        if (tempScaleStart.listAlarmInformationModels.Where(at => at.AlarmType == (int)BarrelStateEnum.TimeOutAlarm).Count() > 0)
                                        {
                                            // A thin-container batch gets BarrelStateNormal, not
                                            // ThinBarrelAlarm, so the later print choice prints it
                                            // without an error label.
                                            workOrderCompletionBarcodeModel.AlarmType = (int)BarrelStateEnum.TimeOutAlarm;
                                            // The first timeout alarm in list order gives the
                                            // station position. Any later timeout alarms are
                                            // ignored.
                                            channelNo_Sort = tempScaleStart.listAlarmInformationModels.Where(at => at.AlarmType == (int)BarrelStateEnum.TimeOutAlarm).FirstOrDefault().ChannelNo_Sort;
                                            foreach (FormulaModel m in tempScaleStart.listFormulaModels)
                                            {
                                                FormulaModel formulaModel = m;
                                                // In the alarm branches the test is on SetValue > 0,
                                                // not on the measured weight. This means channels
                                                // that were planned but never filled are still
                                                // recorded.
                                                if (formulaModel.SetValue > 0)
                                                {
                                                    weighingRecordModel = new WeighingRecordModel();
                                                    weighingRecordModel.Batch = tempScaleStart.CurrentBatch;
                                                    weighingRecordModel.MaterialNo = formulaModel.MaterialNo;
                                                    weighingRecordModel.MaterialName = formulaModel.MaterialName;
                                                    weighingRecordModel.ChannelNo = formulaModel.ChannelNo;
                                                    weighingRecordModel.ChannelNo_Sort = formulaModel.ChannelNo_Sort;
                                                    weighingRecordModel.SetValue = formulaModel.SetValue;
                                                    // With a timeout at position 4: channels after 4 are
                                                    // recorded at their set value with error 2, channel
                                                    // 4 keeps its measured weight with error 1, and
                                                    // channels before 4 keep their measured weight with
                                                    // no error.
                                                    if (formulaModel.ChannelNo_Sort > channelNo_Sort)
                                                    {
                                                        weighingRecordModel.WeighingValue = formulaModel.SetValue;
                                                        weighingRecordModel.IsError = 2;
                                                        weighingRecordModel.PrintError = 2;
                                                    }
                                                    else if (formulaModel.ChannelNo_Sort == channelNo_Sort)
                                                    {
                                                        weighingRecordModel.WeighingValue = formulaModel.WeighingValue / 1000;
                                                        weighingRecordModel.IsError = 1;
                                                        weighingRecordModel.PrintError = 1;
                                                    }
                                                    else
                                                    {
                                                        weighingRecordModel.WeighingValue = formulaModel.WeighingValue / 1000;
                                                        weighingRecordModel.IsError = 0;
                                                        weighingRecordModel.PrintError = 0;
                                                    }
                                                    workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(weighingRecordModel);
                                                }
                                            }
                                            // The shared error-notify list is trimmed from the
                                            // front before each add, so it holds the three most
                                            // recent error barcodes. For example, with entries A,
                                            // B and C, adding D leaves B, C and D.
                                            if (SystemClass.RealTimeValueMS.listWeighingErrorNotifys.Count >= 3)
                                                SystemClass.RealTimeValueMS.listWeighingErrorNotifys.RemoveAt(0);
                                            SystemClass.RealTimeValueMS.listWeighingErrorNotifys.Add(new WeighingErrorNotify() { ErrorBarcode = workOrderCompletionBarcodeModel.Barcode });
                                            // For alarm batches the label total uses set values
                                            // rather than measured weights, for both in-container
                                            // and outside records.
                                            barcodeNum = (double)(workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.SetValue) * 1000)
                                                + (double)(workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Count > 0 ? workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Sum(st => st.SetValue) * 1000 : 0);
                                            // For a timeout, AlarmStation is just the bracketed
                                            // position, so position 4 gives "[4]".
                                            workOrderCompletionBarcodeModel.AlarmStation = string.Format("[{0}]", channelNo_Sort);
                                            // Alarm batches without pending outside material print
                                            // both the normal label and an error label. Both
                                            // prints are skipped when no printer is attached.
                                            if (!isOutsideWeighing)
                                            {
                                                if (barcodePrinter != null)
                                                {
                                                    barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, tempScaleStart.CurrentBatch.ToString(), workOrderCompletionBarcodeModel.ProductNo, barcodeNum, workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
                                                    barcodePrinter.PrintErrorBarcode(workOrderCompletionBarcodeModel);
                                                }
                                                arrLog.Clear();
                                                arrLog.Add(string.Format("工单【{0}】出桶，没有手工料，微磅计量完成后列印完工条码", workOrderCompletionBarcodeModel.WorkOrderNo));
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            }
                                            else
                                            {
                                                arrLog.Clear();
                                                arrLog.Add(string.Format("工单【{0}】出桶，有手工料，暂不列印完工条码", workOrderCompletionBarcodeModel.WorkOrderNo));
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            }
                                        }
                                        else if (tempScaleStart.listAlarmInformationModels.Where(at => at.AlarmType == (int)BarrelStateEnum.EmptyBarrelAlarm).Count() > 0)
                                        {
                                            workOrderCompletionBarcodeModel.AlarmType = (int)BarrelStateEnum.EmptyBarrelAlarm;
                                            // For an empty-container alarm, the station position
                                            // is turned into a pair of channel positions below.
                                            // The comparisons use channelNo_Sort * 2 - 2 and
                                            // channelNo_Sort * 2 - 4.
                                            channelNo_Sort = tempScaleStart.listAlarmInformationModels.Where(at => at.AlarmType == (int)BarrelStateEnum.EmptyBarrelAlarm).FirstOrDefault().ChannelNo_Sort;
                                            // Channels are walked from the highest ChannelNo_Sort
                                            // down to the lowest. This order matters for the
                                            // PrintError == 1 check below, and the records are
                                            // stored in this descending order too.
                                            foreach (FormulaModel m in tempScaleStart.listFormulaModels.OrderByDescending(cns => cns.ChannelNo_Sort))
                                            {
                                                FormulaModel formulaModel = m;
                                                if (formulaModel.SetValue > 0)
                                                {
                                                    weighingRecordModel = new WeighingRecordModel();
                                                    weighingRecordModel.Batch = tempScaleStart.CurrentBatch;
                                                    weighingRecordModel.MaterialNo = formulaModel.MaterialNo;
                                                    weighingRecordModel.MaterialName = formulaModel.MaterialName;
                                                    weighingRecordModel.ChannelNo = formulaModel.ChannelNo;
                                                    weighingRecordModel.ChannelNo_Sort = formulaModel.ChannelNo_Sort;
                                                    weighingRecordModel.SetValue = formulaModel.SetValue;
                                                    // With the alarm at position 3 the limit is 4.
                                                    // Channels above 4 are recorded at their set value
                                                    // with error 2. Channel 4 is flagged with error 1.
                                                    // Channels up to 2 are normal. Channel 3 depends on
                                                    // whether an error-1 record already exists.
                                                    if (formulaModel.ChannelNo_Sort > (channelNo_Sort * 2 - 2))
                                                    {
                                                        weighingRecordModel.WeighingValue = formulaModel.SetValue;
                                                        weighingRecordModel.IsError = 2;
                                                        weighingRecordModel.PrintError = 2;
                                                    }
                                                    else if (formulaModel.ChannelNo_Sort <= (channelNo_Sort * 2 - 4))
                                                    {
                                                        // Channels at or below channelNo_Sort * 2 - 4 come
                                                        // before the alarmed pair, so they keep their
                                                        // measured weight with no error.
                                                        weighingRecordModel.WeighingValue = formulaModel.WeighingValue / 1000;
                                                        weighingRecordModel.IsError = 0;
                                                        weighingRecordModel.PrintError = 0;
                                                    }
                                                    else if (formulaModel.ChannelNo_Sort == (channelNo_Sort * 2 - 2))
                                                    {
                                                        // The upper channel of the pair is flagged with
                                                        // error 1, and both channels of the pair are added
                                                        // to AlarmStation. With channel 4 this adds
                                                        // "[3][4]".
                                                        weighingRecordModel.WeighingValue = formulaModel.WeighingValue / 1000;
                                                        weighingRecordModel.IsError = 1;
                                                        weighingRecordModel.PrintError = 1;
                                                        workOrderCompletionBarcodeModel.AlarmStation += string.Format("[{0}][{1}]", formulaModel.ChannelNo_Sort - 1, formulaModel.ChannelNo_Sort);
                                                    }
                                                    else
                                                    {
                                                        // This test is reached only by the lower channel of
                                                        // the pair, channelNo_Sort * 2 - 3. Because the loop
                                                        // runs in descending order, any upper-channel flag
                                                        // is already in the list. The lower channel is
                                                        // therefore flagged only when the upper channel had
                                                        // no set value and so was never recorded.
                                                        if (workOrderCompletionBarcodeModel.listWeighingRecordModels.Where(pe => pe.PrintError == 1).Count() > 0)
                                                        {
                                                            weighingRecordModel.WeighingValue = formulaModel.WeighingValue / 1000;
                                                            weighingRecordModel.IsError = 0;
                                                            weighingRecordModel.PrintError = 0;
                                                        }
                                                        else
                                                        {
                                                            weighingRecordModel.WeighingValue = formulaModel.WeighingValue / 1000;
                                                            weighingRecordModel.IsError = 1;
                                                            weighingRecordModel.PrintError = 1;
                                                            // If channel 3 carries the flag alone, the pair is
                                                            // written as "[3][4]". That matches what the upper
                                                            // channel would have added.
                                                            workOrderCompletionBarcodeModel.AlarmStation += string.Format("[{0}][{1}]", formulaModel.ChannelNo_Sort, formulaModel.ChannelNo_Sort + 1);
                                                        }
                                                    }
                                                    workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(weighingRecordModel);
                                                }
                                            }
                                            // Same three-entry cap on the error-notify list as in
                                            // the timeout branch.
                                            if (SystemClass.RealTimeValueMS.listWeighingErrorNotifys.Count >= 3)
                                                SystemClass.RealTimeValueMS.listWeighingErrorNotifys.RemoveAt(0);
                                            SystemClass.RealTimeValueMS.listWeighingErrorNotifys.Add(new WeighingErrorNotify() { ErrorBarcode = workOrderCompletionBarcodeModel.Barcode });
                                            barcodeNum = (double)(workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.SetValue) * 1000)
                                                + (double)(workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Count > 0 ? workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Sum(st => st.SetValue) * 1000 : 0);
                                            if (!isOutsideWeighing)
                                            {
                                                if (barcodePrinter != null)
                                                {
                                                    barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, tempScaleStart.CurrentBatch.ToString(), workOrderCompletionBarcodeModel.ProductNo, barcodeNum, workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
                                                    barcodePrinter.PrintErrorBarcode(workOrderCompletionBarcodeModel);
                                                }
                                                arrLog.Clear();
                                                arrLog.Add(string.Format("工单【{0}】出桶，没有手工料，微磅计量完成后列印完工条码", workOrderCompletionBarcodeModel.WorkOrderNo));
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            }
                                            else
                                            {
                                                arrLog.Clear();
                                                arrLog.Add(string.Format("工单【{0}】出桶，有手工料，暂不列印完工条码", workOrderCompletionBarcodeModel.WorkOrderNo));
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            }
                                        }
                                        else
                                        {
                                            workOrderCompletionBarcodeModel.AlarmType = (int)BarrelStateEnum.BarrelStateNormal;
                                            // The thin-container branch is reached only when a
                                            // thin alarm exists, so FirstOrDefault finds one here.
                                            // The first one in list order sets the position.
                                            channelNo_Sort = tempScaleStart.listAlarmInformationModels.Where(at => at.AlarmType == (int)BarrelStateEnum.ThinBarrelAlarm).FirstOrDefault().ChannelNo_Sort;
                                            foreach (FormulaModel m in tempScaleStart.listFormulaModels)
                                            {
                                                FormulaModel formulaModel = m;
                                                if (formulaModel.SetValue > 0)
                                                {
                                                    weighingRecordModel = new WeighingRecordModel();
                                                    weighingRecordModel.Batch = tempScaleStart.CurrentBatch;
                                                    weighingRecordModel.MaterialNo = formulaModel.MaterialNo;
                                                    weighingRecordModel.MaterialName = formulaModel.MaterialName;
                                                    weighingRecordModel.ChannelNo = formulaModel.ChannelNo;
                                                    weighingRecordModel.ChannelNo_Sort = formulaModel.ChannelNo_Sort;
                                                    weighingRecordModel.SetValue = formulaModel.SetValue;
                                                    // With the alarm at position 3 the limit is 5.
                                                    // Channels 5 and above are recorded at their set
                                                    // value with error 2, and channels below 5 keep
                                                    // their measured weight with no error. No channel
                                                    // gets error 1, and AlarmStation is left unset.
                                                    if (formulaModel.ChannelNo_Sort >= (channelNo_Sort * 2 - 1))
                                                    {
                                                        weighingRecordModel.WeighingValue = formulaModel.SetValue;
                                                        weighingRecordModel.IsError = 2;
                                                        weighingRecordModel.PrintError = 2;
                                                    }
                                                    else
                                                    {
                                                        weighingRecordModel.WeighingValue = formulaModel.WeighingValue / 1000;
                                                        weighingRecordModel.IsError = 0;
                                                        weighingRecordModel.PrintError = 0;
                                                    }
                                                    workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(weighingRecordModel);
                                                }
                                            }
                                            if (SystemClass.RealTimeValueMS.listWeighingErrorNotifys.Count >= 3)
                                                SystemClass.RealTimeValueMS.listWeighingErrorNotifys.RemoveAt(0);
                                            SystemClass.RealTimeValueMS.listWeighingErrorNotifys.Add(new WeighingErrorNotify() { ErrorBarcode = workOrderCompletionBarcodeModel.Barcode });
                                            // The thin branch also totals set values for the
                                            // label, the same as the other alarm branches.
                                            barcodeNum = (double)(workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.SetValue) * 1000)
                                                + (double)(workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Count > 0 ? workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Sum(st => st.SetValue) * 1000 : 0);
                                            if (!isOutsideWeighing)
                                            {
                                                if (barcodePrinter != null)
                                                {
                                                    barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, tempScaleStart.CurrentBatch.ToString(), workOrderCompletionBarcodeModel.ProductNo, barcodeNum, workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
                                                    barcodePrinter.PrintErrorBarcode(workOrderCompletionBarcodeModel);
                                                }
                                                arrLog.Clear();
                                                arrLog.Add(string.Format("工单【{0}】出桶，没有手工料，微磅计量完成后列印完工条码", workOrderCompletionBarcodeModel.WorkOrderNo));
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            }
                                            else
                                            {
                                                arrLog.Clear();
                                                arrLog.Add(string.Format("工单【{0}】出桶，有手工料，暂不列印完工条码", workOrderCompletionBarcodeModel.WorkOrderNo));
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            }
                                        }
                                        // After any of the three alarm branches, the live
                                        // correct-barcode value is cleared. The display then shows
                                        // no correct barcode for this batch.
                                        SystemClass.RealTimeValueMS.RealTimeWeighing.CorrectBarcode = "";
                                    }
                                    else
                                    {
                                        // Alarms of other types lead here. The batch is handled
                                        // like a normal one, with measured weights and a published
                                        // barcode, but printing here writes no log line.
                                        workOrderCompletionBarcodeModel.AlarmType = (int)BarrelStateEnum.BarrelStateNormal;
                                        foreach (FormulaModel m in tempScaleStart.listFormulaModels)
                                        {
                                            FormulaModel formulaModel = m;
                                            if (formulaModel.WeighingValue > 0)
                                            {
                                                weighingRecordModel = new WeighingRecordModel();
                                                weighingRecordModel.Batch = tempScaleStart.CurrentBatch;
                                                weighingRecordModel.MaterialNo = formulaModel.MaterialNo;
                                                weighingRecordModel.MaterialName = formulaModel.MaterialName;
                                                weighingRecordModel.ChannelNo = formulaModel.ChannelNo;
                                                weighingRecordModel.SetValue = formulaModel.SetValue;
                                                weighingRecordModel.WeighingValue = formulaModel.WeighingValue / 1000;
                                                weighingRecordModel.IsError = 0;
                                                weighingRecordModel.ChannelNo_Sort = formulaModel.ChannelNo_Sort;
                                                workOrderCompletionBarcodeModel.listWeighingRecordModels.Add(weighingRecordModel);
                                            }
                                        }
                                        // Same barcode publishing and measured-weight total as in
                                        // the no-alarm branch.
                                        SystemClass.RealTimeValueMS.RealTimeWeighing.CorrectBarcode = workOrderCompletionBarcodeModel.Barcode;
                                        barcodeNum = (double)(workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue) * 1000)
                                    + (double)(workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Count > 0 ? workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Sum(st => st.SetValue) * 1000 : 0);
                                        if (!isOutsideWeighing)
                                        {
                                            if (barcodePrinter != null)
                                                barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, tempScaleStart.CurrentBatch.ToString(), workOrderCompletionBarcodeModel.ProductNo, barcodeNum, workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
                                        }
                                        else
                                        {
                                            arrLog.Clear();
                                            arrLog.Add(string.Format("工单【{0}】出桶，有手工料，暂不列印完工条码", workOrderCompletionBarcodeModel.WorkOrderNo));
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                        }
                                    }
                                }
                            }

                            #endregion
                            #region 插入称量记录 更新工单状态

                            // Without outside material, the records are stored and the order state
                            // is updated straight away. With outside material, storing and
                            // printing wait for pairing in the else branch.
                            if (!isOutsideWeighing)
                            {
                                //插入称量记录表
                                AddWeighingRecord(workOrderCompletionBarcodeModel);

                                arrLog.Clear();
                                arrLog.Add(string.Format("工单【{0}】出桶，插入称量记录", workOrderCompletionBarcodeModel.WorkOrderNo));
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);

                                // The order state changes only on its last batch. It becomes Complete
                                // when complete, or Ready otherwise. Container stock is booked
                                // only when it ends.
                                if (tempScaleStart.Batch == tempScaleStart.CurrentBatch)
                                {
                                    // Both the record insert and this state update run only after
                                    // the barcode and print steps above. A failure there therefore
                                    // stops the update, because the surrounding catch skips the
                                    // rest.
                                    bool result = b_WorkOrder.UpdateWorkOrderState(tempScaleStart.WorkOrderNo, tempScaleStart.isComplete ? (int)WorkOrderStateEnum.Complete : (int)WorkOrderStateEnum.Ready);
                                    if (tempScaleStart.isComplete)
                                    {
                                        b_WorkOrder.BucketStockWorkOrder(tempScaleStart.WorkOrderNo, 1);
                                    }
                                }
                                arrLog.Clear();
                                arrLog.Add(string.Format("工单【{0}】出桶，更新完工状态", workOrderCompletionBarcodeModel.WorkOrderNo));
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                            }
                            else
                            {
                                // Any exception in the outside-material pairing is logged and
                                // processing continues. Records saved before the failure stay
                                // saved.
                                try
                                {
                                    //插入桶内料称量记录表
                                    isAddWeighingRecordSuc = false;
                                    // In-container records are stored first, with the second
                                    // argument false. isAddWeighingRecordSuc is reset just before,
                                    // so a later read of that flag shows this insert alone.
                                    AddWeighingRecord(workOrderCompletionBarcodeModel, false);

                                    arrLog.Clear();
                                    arrLog.Add(string.Format("工单【{0}】出桶，插入桶内料称量记录", workOrderCompletionBarcodeModel.WorkOrderNo));
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                    // A manual-scale result for the same order may already be
                                    // waiting. If it is, the batch is finished now. If it is not,
                                    // this batch is parked until that result arrives.
                                    if (listMSWorkOrderCompletionBarcodeModels != null && listMSWorkOrderCompletionBarcodeModels.Count > 0)
                                    {
                                        arrLog.Clear();
                                        arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，手工磅完工列表有数据", workOrderCompletionBarcodeModel.WorkOrderNo));
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);

                                        // Among waiting manual results for this order, the one
                                        // with the lowest batch number is paired. The match is
                                        // made on order number only, not on batch.
                                        WorkOrderCompletionBarcodeModel model = listMSWorkOrderCompletionBarcodeModels.Where(o => o.WorkOrderNo == workOrderCompletionBarcodeModel.WorkOrderNo).OrderBy(o => o.Batch).FirstOrDefault();
                                        if (model != null)
                                        {
                                            arrLog.Clear();
                                            arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，当前工单有对应手工磅完工列表", workOrderCompletionBarcodeModel.WorkOrderNo));
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            //有手工料，手工料的称量数据插入称量记录表
                                            workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels = new List<WeighingRecordModel>();
                                            weighingRecordModel = new WeighingRecordModel();
                                            // Only manual items with a measured weight above zero
                                            // are copied. They are stamped with this batch's
                                            // number rather than the manual result's own batch.
                                            foreach (WeighingRecordModel m in model.listOutsideWeighingRecordModels)
                                            {
                                                if (m.WeighingValue > 0)
                                                {
                                                    weighingRecordModel = new WeighingRecordModel();
                                                    weighingRecordModel.Batch = workOrderCompletionBarcodeModel.Batch;
                                                    weighingRecordModel.MaterialNo = m.MaterialNo;
                                                    weighingRecordModel.MaterialName = m.MaterialName;
                                                    weighingRecordModel.ChannelNo = m.ChannelNo;
                                                    weighingRecordModel.SetValue = m.SetValue;
                                                    // Manual weights are divided by 1000 like the
                                                    // in-container ones, so the same * 1000 total in
                                                    // barcodeNum brings them back to the original scale.
                                                    weighingRecordModel.WeighingValue = m.WeighingValue / 1000;
                                                    weighingRecordModel.IsError = 0;
                                                    weighingRecordModel.ChannelNo_Sort = m.ChannelNo_Sort;
                                                    workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Add(weighingRecordModel);
                                                }
                                            }
                                            barcodeNum = 0;
                                            // Here both parts of the label total are measured
                                            // weights, which differs from the earlier paths where
                                            // outside items counted at their set value.
                                            barcodeNum = (double)(workOrderCompletionBarcodeModel.listWeighingRecordModels == null ? 0 : workOrderCompletionBarcodeModel.listWeighingRecordModels.Sum(w => w.WeighingValue) * 1000)
                                                + (double)(workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Count > 0 ? workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels.Sum(st => st.WeighingValue) * 1000 : 0);

                                            // The error label is added only when AlarmType is not
                                            // normal. A thin-container batch is marked normal, so
                                            // it gets only the standard label here.
                                            if (barcodePrinter != null)//列印条码
                                            {
                                                if (workOrderCompletionBarcodeModel.AlarmType == (int)BarrelStateEnum.BarrelStateNormal)
                                                    barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, tempScaleStart.CurrentBatch.ToString(), workOrderCompletionBarcodeModel.ProductNo, barcodeNum, workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
                                                else
                                                {
                                                    barcodePrinter.PrintBarcode(workOrderCompletionBarcodeModel.WorkOrderNo, tempScaleStart.CurrentBatch.ToString(), workOrderCompletionBarcodeModel.ProductNo, barcodeNum, workOrderCompletionBarcodeModel.Barcode, workOrderCompletionBarcodeModel);
                                                    barcodePrinter.PrintErrorBarcode(workOrderCompletionBarcodeModel);
                                                }
                                            }
                                            arrLog.Clear();
                                            arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，条码列印完成", workOrderCompletionBarcodeModel.WorkOrderNo));
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            //插入桶外料称量记录表
                                            workOrderCompletionBarcodeModel.listWeighingRecordModels.Clear();
                                            workOrderCompletionBarcodeModel.listWeighingRecordModels = new List<WeighingRecordModel>();
                                            AddWeighingRecord(workOrderCompletionBarcodeModel, true);
                                            arrLog.Clear();
                                            arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，插入桶外料称量记录", workOrderCompletionBarcodeModel.WorkOrderNo));
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            //更新工单状态
                                            if (tempScaleStart.Batch == tempScaleStart.CurrentBatch)
                                            {
                                                // The last-batch state update runs here, after both
                                                // record sets are stored, instead of at the
                                                // no-outside branch above.
                                                bool result = b_WorkOrder.UpdateWorkOrderState(tempScaleStart.WorkOrderNo, tempScaleStart.isComplete ? (int)WorkOrderStateEnum.Complete : (int)WorkOrderStateEnum.Ready);
                                                if (tempScaleStart.isComplete)
                                                {
                                                    b_WorkOrder.BucketStockWorkOrder(tempScaleStart.WorkOrderNo, 1);
                                                }
                                            }
                                            arrLog.Clear();
                                            arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，更新工单状态", workOrderCompletionBarcodeModel.WorkOrderNo));
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            //移除完工条码列表
                                            listMSWorkOrderCompletionBarcodeModels.Remove(model);
                                            //移除手工料界面列表，重新推送
                                            MSWorkOrderNotify msWorkOrderNotify = SystemClass.RealTimeValueMS.listMSWorkOrderNotifys.Where(o => o.WorkOrderNo == workOrderCompletionBarcodeModel.WorkOrderNo && o.Batch == workOrderCompletionBarcodeModel.Batch).FirstOrDefault();
                                            // The matching manual notify entry is found by order
                                            // and batch and then removed, so the manual-material
                                            // screen no longer shows it. If none matches, a null
                                            // is passed to Remove.
                                            SystemClass.RealTimeValueMS.listMSWorkOrderNotifys.Remove(msWorkOrderNotify);
                                            arrLog.Clear();
                                            arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，移除前台界面列表", workOrderCompletionBarcodeModel.WorkOrderNo));
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                        }
                                        else
                                        {
                                            // This side's completion model is parked in its own
                                            // list, and a notify entry is added for it. The
                                            // manual-scale side is expected to find it there by
                                            // order and batch.
                                            listWorkOrderCompletionBarcodeModels.Add(workOrderCompletionBarcodeModel);
                                            SystemClass.RealTimeValueMS.listWorkOrderNotifys.Add(new MSWorkOrderNotify() { WorkOrderNo = workOrderCompletionBarcodeModel.WorkOrderNo, Batch = workOrderCompletionBarcodeModel.Batch });
                                            arrLog.Clear();
                                            arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，当前工单无对应手工磅完工列表", workOrderCompletionBarcodeModel.WorkOrderNo));
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                            //重新加入手工称物料队列泼批次退料并提醒操作员
                                            AddMSScaleSchedulingModelsOut(tempScaleStart);
                                            arrLog.Clear();
                                            arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，手工磅计量队列添加数据", workOrderCompletionBarcodeModel.WorkOrderNo));
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                        }
                                    }
                                    else
                                    {
                                        // Same parking step as above, for when no manual results
                                        // are waiting at all.
                                        listWorkOrderCompletionBarcodeModels.Add(workOrderCompletionBarcodeModel);
                                        SystemClass.RealTimeValueMS.listWorkOrderNotifys.Add(new MSWorkOrderNotify() { WorkOrderNo = workOrderCompletionBarcodeModel.WorkOrderNo, Batch = workOrderCompletionBarcodeModel.Batch });
                                        arrLog.Clear();
                                        arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，手工磅完工列表无数据", workOrderCompletionBarcodeModel.WorkOrderNo));
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                        //重新加入手工称物料队列泼批次退料并提醒操作员
                                        AddMSScaleSchedulingModelsOut(tempScaleStart);
                                        arrLog.Clear();
                                        arrLog.Add(string.Format("工单【{0}】出桶，有手工料，微磅计量完成后，手工磅计量队列添加数据", workOrderCompletionBarcodeModel.WorkOrderNo));
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure here is logged and the outer try carries on.
                                    // Records already stored, such as the in-container insert, are
                                    // not undone.
                                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Email);
                                }
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // Errors from barcode creation, printing or record insertion end up
                            // here. After logging, the method still goes on to schedule the next
                            // cycle.
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Email);
                        }
                    }
                    else
                    {
                        // This clearing runs only for a weighing entry with no order number. Such
                        // an entry produces no records.
                        SystemClass.RealTimeValueMS.listWeighingErrorNotifys.Clear();
                    }
                }
                #endregion

                arrLog.Add(StationName + "*************************** ");
                arrLog.Add(StationName + "刷新");

                // UpdateQueue is called once before the replacement entry is added and once at the
                // end, after meteringControl is chosen.
                UpdateQueue();
                // ScaleModel becomes the new idle entry at the tail of the queue. It starts not
                // weighing, with empty formula lists. The branches below may mark it as an
                // empty-container entry.
                ScaleModel = new ScaleSchedulingNotify();
                ScaleModel.isWeighing = false;
                ScaleModel.listFormulaModels = new List<FormulaModel>();
                ScaleModel.listOutsideFormulaModels = new List<FormulaModel>();
                qScaleSchedulingModels.Enqueue(ScaleModel);
                // The empty entry is enqueued before the next work order is looked at.
                // UpdateEndEmptyQueue and the UpdateEndQueue calls below therefore see it.
                UpdateEndEmptyQueue();
                // With no pending work command, what happens next depends on the current metering
                // state. With a command, it depends on how many batches remain.
                if (listWorkCommandModels == null || listWorkCommandModels.Count == 0)
                {
                    // Only in the EmptyBarrel or SameMeasurement state may a new order be loaded
                    // or metering stop. Any other state first switches to an empty-container
                    // cycle.
                    if (meteringControl == MeteringControl.EmptyBarrel || meteringControl == MeteringControl.SameMeasurement)
                    {
                        //启动连续生产，工单停止变色,插入新的工单
                        bool isStart = false;
                        // Continuous production is the only case where GetFormulaDetail is called
                        // to load another order. Without it, isStart stays false and the station
                        // winds down.
                        if (SystemClass.SysteSetting.ContinuousProduction)
                            isStart = GetFormulaDetail();
                        if (isStart)
                        {
                            // Indexing [0] here needs GetFormulaDetail, when it returns true, to
                            // have filled listWorkCommandModels. An empty list would throw, and
                            // the outer catch would skip UploadDeviceRun.
                            if (listWorkCommandModels[0].IsJump)
                            {
                                //启动超越工单：1.超越工单与当前计量工单是不是同一个，如果是相同工单继续称量；不相同则移除listWorkCommandModels,超越的工单号和队列中的工单号相同，直接去称队列中的工单
                                if (qScaleSchedulingModels.Where(won => won.WorkOrderNo == listWorkCommandModels[0].WorkOrderNo).Count() > 0)
                                {
                                    listWorkCommandModels.Clear();
                                    meteringControl = MeteringControl.SameMeasurement;
                                }
                                else
                                {
                                    // The finished entry has already been dequeued, so it is
                                    // checked on its own. A jump to the order that just finished
                                    // is treated the same as a queued one.
                                    if (tempScaleStart.WorkOrderNo == listWorkCommandModels[0].WorkOrderNo)
                                    {
                                        listWorkCommandModels.Clear();
                                        meteringControl = MeteringControl.SameMeasurement;
                                    }
                                    else
                                    {
                                        // For a different order, the queue tail is refreshed, and
                                        // its result is stored in isEmptyQueue. Then the new
                                        // recipe's entry is added for loading into the container.
                                        isEmptyQueue = UpdateEndQueue();
                                        meteringControl = MeteringControl.DifferentMeasurementInBarrel;
                                        AddMSScaleSchedulingModelsIn();
                                    }
                                }
                            }
                            else
                            {
                                // A non-jump order loaded by continuous production always starts
                                // as a different-recipe load into the container.
                                isEmptyQueue = UpdateEndQueue();
                                meteringControl = MeteringControl.DifferentMeasurementInBarrel;
                                AddMSScaleSchedulingModelsIn();
                            }
                        }
                        else
                        {
                            // Metering ends only when no queued entry is still weighing or marked
                            // as an empty container. Until then, the state stays SameMeasurement
                            // so those entries can drain.
                            if (qScaleSchedulingModels.Where(w => w.isWeighing || w.isEmptyBarrel).Count() == 0)
                            {
                                // The ready flag is written as "0" before the state changes.
                                // MState is set through the button's dispatcher so that the change
                                // runs on the UI thread.
                                WriteSysteReady("0");
                                btnStart.Dispatcher.Invoke(new Action(() => { MState = StateMachine.IDLE; }));
                                meteringControl = MeteringControl.MeasurementEnd;
                            }
                            else
                            {
                                meteringControl = MeteringControl.SameMeasurement;
                            }
                        }
                    }
                    else
                    {
                        // For other states, the next cycle is an empty container. The flag is set
                        // on ScaleModel, the entry that was just created.
                        meteringControl = MeteringControl.EmptyBarrel;
                        ScaleModel.isEmptyBarrel = true;
                    }
                }
                else
                {
                    //有配方信息
                    if (listWorkCommandModels[0].CurrentBatch < listWorkCommandModels[0].Batch)
                    {
                        // The batch counter goes up here, before the next batch is queued. With
                        // Batch 5 and CurrentBatch 4, it becomes 5, and on the next call the >=
                        // branch clears the command.
                        listWorkCommandModels[0].CurrentBatch += 1;
                        // When the recipe does not change, the next batch of the same order goes
                        // straight into the container with no formula reload.
                        if (!listWorkCommandModels[0].UpdateFormula)
                        {
                            //相同配方进相同工单的桶，不更新配方，直接继续相同工单的下一批
                            isEmptyQueue = UpdateEndQueue();
                            meteringControl = MeteringControl.SameMeasurementInBarrel;
                            AddMSScaleSchedulingModelsIn();
                        }
                        else if (listWorkCommandModels[0].ISFailureBarrel && meteringControl == MeteringControl.DifferentMeasurementInBarrel)
                        {
                            // A failed container load under a different-recipe state is retried in
                            // the same state, without queuing a new entry.
                            arrLog.Add("进桶失败重新进桶");
                            isEmptyQueue = UpdateEndQueue();
                            meteringControl = MeteringControl.DifferentMeasurementInBarrel;
                        }
                        else
                        {
                            //更新下个批次的配方
                            bool isUpdate = UpdateFormulaDetail(listWorkCommandModels[0].WorkOrderNo);
                            // If the formula for the next batch cannot be loaded, the station
                            // falls back to an empty-container cycle instead of queuing the batch.
                            if (isUpdate)
                            {
                                isEmptyQueue = UpdateEndQueue();
                                meteringControl = MeteringControl.DifferentMeasurementInBarrel;
                                AddMSScaleSchedulingModelsIn();
                            }
                            else
                            {
                                meteringControl = MeteringControl.EmptyBarrel;
                                ScaleModel.isEmptyBarrel = true;
                            }
                        }
                        // The failure flag is reset after any of the three paths, so a retry
                        // happens at most once for each failure report.
                        listWorkCommandModels[0].ISFailureBarrel = false;
                    }
                    else if (listWorkCommandModels[0].CurrentBatch >= listWorkCommandModels[0].Batch)
                    {
                        // Once all batches of the command have been taken, the command is dropped,
                        // and the next cycle is an empty container.
                        meteringControl = MeteringControl.EmptyBarrel;
                        ScaleModel.isEmptyBarrel = true;
                        listWorkCommandModels.Clear();
                    }
                    else
                    {
                        meteringControl = MeteringControl.EmptyBarrel;
                        ScaleModel.isEmptyBarrel = true;
                        listWorkCommandModels.Clear();
                    }
                }
                // The chosen next state is logged as text. A state that has no case here is logged
                // as the prefix alone.
                string logtext = "下次称量状态:";
                switch (meteringControl)
                {
                    case MeteringControl.MeteringDefault:
                        logtext += "初始状态";
                        break;
                    case MeteringControl.SameMeasurementInBarrel:
                        logtext += "相同配方进桶";
                        break;
                    case MeteringControl.DifferentMeasurementInBarrel:
                        logtext += "不同配方进桶";
                        break;
                    case MeteringControl.EmptyBarrel:
                        logtext += "进空桶";
                        break;
                    case MeteringControl.SameMeasurement:
                        logtext += "相同配方不进桶";
                        break;
                    case MeteringControl.MeasurementEnd:
                        logtext += "计量结束";
                        break;
                }
                // These lines are added to arrLog after the earlier print steps may have cleared
                // it. The Key-type write below then holds whatever is left plus the scheduling
                // summary.
                arrLog.Add(logtext);
                arrLog.Add("配方个数" + listWorkCommandModels.Count);
                arrLog.Add(StationName + "刷新");
                UpdateQueue();
                // The scheduling summary goes to the Key log. A fresh list is then used for the
                // completion message, so the two logs do not share entries.
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Key);
                arrLog = new ArrayList();
                arrLog.Add("获取上传资料完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Weighing);

                // The next upload read starts only once the queue and metering state are fully
                // updated. It is never reached after an uncaught exception.
                UploadDeviceRun();
            }
            catch (Exception ex)
            {
                // The catch logs the error and returns. isWeighingData stays true, and the
                // dequeued entry is not put back.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Platform);
            }
        }

        #endregion
    }
}
