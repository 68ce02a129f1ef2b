/*
 * Drives a 60-station bucket scale in multi-segment mode. It extends SemiScaleBchEx, sets its
 * station name, and adds a close-door handshake plus PLC writes for formula details,
 * bucket-station positioning parameters, position commands and feeding. Each write builds register
 * strings scaled by the target device's DecimalDigit, starts a Dountdown holding the original
 * arguments, and then calls WriteSeriesData or WriteMixedData. For the parameter and feeding
 * writes, the completion event stops the countdown; if the countdown elapses first, its handler
 * logs a timeout and repeats the same write with the stored arguments. InitLoadMStationParam must
 * have run before WriteMStationParam or WriteMStationFeedin, since it creates the protocol objects
 * and countdowns they use.
 */
using AutoScale.Business.Common;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Model;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Common.Log;

namespace AutoScale.Business.CustomScale
{
    /// <summary>
    /// 【主机】60工位模式(多段式)
    /// </summary>
    public class SemiScaleSixtyEx: SemiScaleBchEx
    {
        /// <summary>
        /// 料桶工位关门
        /// </summary>
        Group MStationCloseDoorGroup;

        /// <summary>
        /// 料桶工位关门
        /// </summary>
        PCRequestHandshake H_MStationCloseDoor;

        /// <summary>
        /// 料桶工位定位参数写入
        /// </summary>
        public FatekProtocol FpMStationParamWrite;

        /// <summary>
        /// 料桶工位加料参数写入
        /// </summary>
        public FatekProtocol FpMStationFeedinWrite;


        /// <summary>
        /// 料桶工位定位参数-倒计时
        /// </summary>
        public Dountdown DountdownMStationParamWrite;

        /// <summary>
        /// 料桶工位加料-倒计时
        /// </summary>
        public Dountdown DountdownMStationFeedinWrite;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SemiScaleSixtyEx() { }


        /// <summary>
        /// Loads the base scale and then the close-door handshake. Any exception is logged and
        /// swallowed, so callers get no failure signal. If base.InitLoad() throws,
        /// H_MStationCloseDoor stays null, and MStationCloseDoorRun then does nothing.
        /// </summary>
        public override void InitLoad()
        {
            try
            {
                // Assigned before base.InitLoad() so any base code reading StationName sees this
                // value; InitLoadMStationCloseDoor also passes it to the handshake.
                this.StationName = "SemiScale60";

                base.InitLoad();

                InitLoadMStationCloseDoor();
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }


        /// <summary>
        /// PC写入配方加料单明细
        /// </summary>
        /// <param name="formulaDetailModel"></param>
        public override void WriteFormulaDetail(FormulaDetailModel formulaDetailModel)
        {
            try
            {

                // The PLC write runs on a separate task, so the caller returns at once. Exceptions
                // inside the task are caught and logged there, because the outer catch only sees
                // failures in creating or starting the task.
                Task newTask = new Task(() =>
                {
                    try
                    {
                        if (formulaDetailModel != null)
                        {
                            // Both devices are looked up by Title in FormulaGroup. Only StationNo
                            // decides whether the write happens; BucketDoorNo is read for the log
                            // line.
                            Device devStationNo = FormulaGroup.listDevices.Where(w => w.Title == "StationNo").FirstOrDefault();
                            Device devBucketDoor = FormulaGroup.listDevices.Where(w => w.Title == "BucketDoorNo").FirstOrDefault();
                            if (devStationNo != null)
                            {
                                string[] convertValue = new string[2];

                                // Each value is parsed as a double, multiplied by 10^DecimalDigit
                                // of the StationNo device and truncated to int, then converted
                                // using that device's Byte value. For example, BucketStation
                                // "3.57" with DecimalDigit 1 gives 35.7, which is truncated to 35.
                                convertValue = new string[]{
                                    Function.GetIns().Convert10To16((int)(Convert.ToDouble(formulaDetailModel.BucketStation)*Math.Pow(10,devStationNo.DecimalDigit)),devStationNo.Byte),
                                    Function.GetIns().Convert10To16((int)(Convert.ToDouble(formulaDetailModel.BucketDoor)*Math.Pow(10,devStationNo.DecimalDigit)),devStationNo.Byte)
                                };

                                // The countdown is started before the write and holds the model,
                                // so a completion that arrives quickly still finds a running
                                // countdown to stop.
                                DountdownFormula.Start(new object[] { formulaDetailModel });

                                // Write2 sends the two strings as one series starting at the
                                // StationNo device's IO_Address.
                                FpDownloadStaionNo.WriteSeriesData(this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo, CommandCode.Write2, devStationNo.IO_Address, convertValue);

                                // The log joins both point titles, addresses and lengths with
                                // commas, next to the written values.
                                arrLog = new System.Collections.ArrayList();
                                arrLog.Add(string.Format(" 工单:{0}; 原料:{1}; 配方属性:{2}; 点位:{3}; 长度:{4}; 值:{5}; send",
                                   formulaDetailModel.WorkOrderNo,
                                   formulaDetailModel.MaterialNo,
                                   devStationNo.Title + "," + devBucketDoor.Title,
                                   devStationNo.IO_Address + "," + devBucketDoor.IO_Address,
                                   devStationNo.Length + "," + devBucketDoor.Length,
                                   string.Join(",", convertValue)    //写入值 
                                   ));
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.AutoScaleFile, TypeHelper.GetIns().GetDescription(LogTypeEnum.AutoScaleFileDevice));
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
                    }
                });

                newTask.Start();  //写入新任务
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }


        #region 料桶关门    

        /// <summary>
        /// 加载料桶工位关门
        /// </summary>
        private void InitLoadMStationCloseDoor()
        {
            try
            {
                // FirstOrDefault yields null when no group is named MStationCloseDoor. The
                // handshake is built with whatever is found, using this scale's IP, port and
                // station number.
                MStationCloseDoorGroup = deviceService.listGroups.Where(g => g.Name == "MStationCloseDoor").FirstOrDefault();

                H_MStationCloseDoor = new PCRequestHandshake(MStationCloseDoorGroup, this.StationName, this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);

                // Completion of the handshake is reported through
                // H_MStationCloseDoor_DeviceActionComplete.
                H_MStationCloseDoor.DeviceActionComplete += H_MStationCloseDoor_DeviceActionComplete; ;
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }

        /// <summary>
        /// 料桶工位-关门
        /// </summary>
        public override void MStationCloseDoorRun()
        {
            try
            {
                // Null when InitLoadMStationCloseDoor never reached the assignment, for example
                // after an earlier exception in InitLoad; in that case the call does nothing.
                if (H_MStationCloseDoor != null)
                {
                    // The handshake runs on a background task so the caller is not blocked. The
                    // start is logged before DeviceAction is invoked.
                    Task newTask = new Task(() =>
                    {
                        try
                        {
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add("料桶工位关门交握开始");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.AutoScaleFile, TypeHelper.GetIns().GetDescription(LogTypeEnum.AutoScaleFileDevice));

                            H_MStationCloseDoor.DeviceAction();
                        }
                        catch (Exception exc)
                        {
                            Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
                        }
                    });

                    newTask.Start();  //写入新任务
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }

        }

        #endregion


        #region 料桶工位定位参数

        /// <summary>
        /// 加载料桶工位定位参数
        /// </summary>
        public override void InitLoadMStationParam()
        {
            try
            {
                // Base setup runs first; this override then creates its own protocol objects and
                // countdowns. Without this method, WriteMStationParam and WriteMStationFeedin
                // throw inside their try blocks, and the error is only logged.
                base.InitLoadMStationParam();


                FpMStationParamWrite = new FatekProtocol();
                FpMStationParamWrite.WriteMixedDataComplete += FpMStationParamWrite_WriteMixedDataComplete;

                // Both countdowns are created with 1000. If one elapses before its matching
                // completion event, its timeout handler resends the write.
                DountdownMStationParamWrite = new Dountdown(1000);
                DountdownMStationParamWrite.TimeElapsedComplete += DountdownMStationParamWrite_TimeElapsedComplete;

                FpMStationFeedinWrite = new FatekProtocol();
                FpMStationFeedinWrite.WriteMixedDataComplete += FpMStationFeedinWrite_WriteMixedDataComplete;
                DountdownMStationFeedinWrite = new Dountdown(1000);
                DountdownMStationFeedinWrite.TimeElapsedComplete += DountdownMStationFeedinWrite_TimeElapsedComplete;
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }

        /// <summary>
        /// PC写入料桶工位定位参数
        /// </summary>
        /// <param name="dicParam"></param>
        public override void WriteMStationParam(Dictionary<int, int> dicParam)
        {
            try
            {
                Task newTask = new Task(() =>
                {
                    try
                    {
                        // One row per dictionary entry: column 0 holds the register address and
                        // column 1 the converted value. Keys serve as 1-based row indices, so they
                        // must run from 1 to Count. A key outside that range throws, and the whole
                        // write is abandoned and logged. For example, {1: 50, 2: 120} fills rows 0
                        // and 1.
                        string[,] convertValue = new string[dicParam.Keys.Count, 2];
                        Device device;

                        foreach (int key in dicParam.Keys)
                        {
                            // Devices are matched by ClientHandle equal to the key. A key with no
                            // matching device leaves its row null.
                            device = gMStationManualReal.listDevices.Where(w => w.ClientHandle == key).FirstOrDefault();
                            if (device != null)
                            {
                                convertValue[key - 1, 0] = device.IO_Address;
                                // The integer is multiplied by 10^DecimalDigit (for example, 12
                                // with DecimalDigit 2 becomes 1200) and then converted with the
                                // device's Byte value.
                                convertValue[key - 1, 1] = Function.GetIns().Convert10To16((int)(dicParam[key] * Math.Pow(10, device.DecimalDigit)), device.Byte);
                            }
                        }

                        // Started before the write with the dictionary as its only element, which
                        // is the one-element array the timeout handler expects.
                        DountdownMStationParamWrite.Start(new object[] { dicParam });

                        // Write49 sends all rows as one mixed write;
                        // FpMStationParamWrite_WriteMixedDataComplete runs when it completes.
                        FpMStationParamWrite.WriteMixedData(this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo, CommandCode.Write49, convertValue);

                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("手动画面，料桶工位定位位置保存");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.AutoScaleFile, TypeHelper.GetIns().GetDescription(LogTypeEnum.AutoScaleFileDevice));
                    }
                    catch (Exception exc)
                    {
                        Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
                    }
                });

                newTask.Start();  //写入新任务
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }

        /// <summary>
        /// 混合写入完成：料桶工位定位参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        public override void FpMStationParamWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // The countdown is stopped first so the timeout handler does not resend after a
                // successful write.
                DountdownMStationParamWrite.Stop();

                arrLog = new System.Collections.ArrayList();
                arrLog.Add("手动画面,料桶工位定位位置,写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.AutoScaleFile, TypeHelper.GetIns().GetDescription(LogTypeEnum.AutoScaleFileDevice));

                // The base handler then runs its own completion handling with the same sender and
                // point values.
                base.FpMStationParamWrite_WriteMixedDataComplete(sender, pointValue);
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }


        /// <summary>
        /// 记录倒计时
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void DountdownMStationParamWrite_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // Only a one-element array, as built by WriteMStationParam, triggers a retry;
                // anything else is ignored.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 1)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("手动画面,料桶工位定位位置,写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.AutoScaleFile, TypeHelper.GetIns().GetDescription(LogTypeEnum.AutoScaleFileDevice));

                    Dictionary<int, int> dicParam = (Dictionary<int, int>)ActionEventArgs[0];

                    // Resending starts a new countdown, so retries repeat at each expiry until a
                    // completion event stops it.
                    WriteMStationParam(dicParam);
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }

        #endregion


        #region 料桶工位定位

        /// <summary>
        /// PC写入料桶位置
        /// </summary>
        /// <param name="stationOperationEnum">操作类型</param>
        /// <param name="obj">写入值</param>
        public override void WriteMStationPosit(global::Common.MStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                Task newTask = new Task(() =>
                {
                    try
                    {
                        arrLog = new System.Collections.ArrayList();
                        // Starts as two empty rows; each handled case replaces it with a one-row
                        // or two-row array. The four Get cases, and any value not listed, keep
                        // this default and still reach the write below.
                        string[,] convertValue = new string[2, 2];
                        Device device;

                        switch (stationOperationEnum)
                        {
                            // Timeout settings produce one row. The device is found in
                            // gMStationManualReal by ClientHandle equal to the enum value, and obj
                            // is converted with Convert.ToInt32, so a non-numeric obj throws and
                            // is logged.
                            case MStationOperationEnum.DeviceCloseDoorWaitTime://料桶关门超时时间
                            case MStationOperationEnum.FeedBytesTiming://料桶加料比例允差超时时间
                                convertValue = new string[1, 2];
                                device = gMStationManualReal.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (device != null)
                                {
                                    convertValue[0, 0] = device.IO_Address;
                                    convertValue[0, 1] = Function.GetIns().Convert10To16((int)(Convert.ToInt32(obj) * Math.Pow(10, device.DecimalDigit)), device.Byte);
                                    arrLog.Add(convertValue[0, 0] + "-" + convertValue[0, 1]);
                                }
                                break;
                            // Two rows: a trigger flag written as the literal "1" to this
                            // operation's point in gMStationManual, then the distance from obj
                            // written to the RunDistance point of gMStationManualReal.
                            case MStationOperationEnum.DefaultRunDistance://料桶工位默认行走距离改变
                                convertValue = new string[2, 2];
                                device = gMStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (device != null)
                                {
                                    convertValue[0, 0] = device.IO_Address;
                                    convertValue[0, 1] = "1";
                                    arrLog.Add(convertValue[0, 0] + "-" + convertValue[0, 1]);
                                }
                                //行走距离
                                device = gMStationManualReal.listDevices.Where(w => w.Title == "RunDistance").FirstOrDefault();
                                if (device != null)
                                {
                                    convertValue[1, 0] = device.IO_Address;
                                    convertValue[1, 1] = Function.GetIns().Convert10To16((int)(Convert.ToInt32(obj) * Math.Pow(10, device.DecimalDigit)), device.Byte);
                                    arrLog.Add(convertValue[1, 0] + "-" + convertValue[1, 1]);
                                }
                                break;

                            // Both takeover cases use the same two-row pattern: the flag "1" for
                            // the operation's own point, then the value from obj written to the
                            // RunStation point.
                            case MStationOperationEnum.RunDistanceTakeover://行走距离移交
                            case MStationOperationEnum.RunStationTakeover://行走工位移交
                                convertValue = new string[2, 2];
                                device = gMStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (device != null)
                                {
                                    convertValue[0, 0] = device.IO_Address;
                                    convertValue[0, 1] = "1";
                                    arrLog.Add(convertValue[0, 0] + "-" + convertValue[0, 1]);
                                }
                                //行走工位
                                device = gMStationManualReal.listDevices.Where(w => w.Title == "RunStation").FirstOrDefault();
                                if (device != null)
                                {
                                    convertValue[1, 0] = device.IO_Address;
                                    convertValue[1, 1] = Function.GetIns().Convert10To16((int)(Convert.ToInt32(obj) * Math.Pow(10, device.DecimalDigit)), device.Byte);
                                    arrLog.Add(convertValue[1, 0] + "-" + convertValue[1, 1]);
                                }
                                break;
                            // Command-only operations write a single row that sets the operation's
                            // point in gMStationManual to "1"; obj is not used.
                            case MStationOperationEnum.RunDoDsFirstDistance://从源头开始寻找
                            case MStationOperationEnum.JudgmentCorrectStation://检出正确工位

                            case MStationOperationEnum.CloseDoorFailStation://关门失败更换工位
                                convertValue = new string[1, 2];
                                device = gMStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (device != null)
                                {
                                    convertValue[0, 0] = device.IO_Address;
                                    convertValue[0, 1] = "1";
                                    arrLog.Add(convertValue[0, 0] + "-" + convertValue[0, 1]);
                                }
                                break;
                            // These operations add no rows of their own.
                            case MStationOperationEnum.FeedOpenTimeGet://加料门打开时间获取
                            case MStationOperationEnum.FeedMinGet://加料最低值获取
                            case MStationOperationEnum.FeedGapGet://加料误差值获取
                            case MStationOperationEnum.FeedBytesGet://加料百分比误差值获取
                                break;
                        }


                        // Started before the write, holding both the operation and its value so
                        // they can be resent.
                        DountdownMStationPositWrite.Start(new object[] { stationOperationEnum, obj });

                        FpMStationPositWrite.WriteMixedData(this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo, CommandCode.Write49, convertValue);

                        arrLog.Add("手动画面，料桶工位定位写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.AutoScaleFile, TypeHelper.GetIns().GetDescription(LogTypeEnum.AutoScaleFileDevice));
                    }
                    catch (Exception exc)
                    {
                        Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
                    }
                });

                newTask.Start();  //写入新任务
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }

        #endregion



        #region 料桶工位加料


        /// <summary>
        /// 料桶-加料
        /// </summary>
        /// <param name="StationNo">工步号</param>
        /// <param name="BucketDoor">料桶号</param>
        public override void WriteMStationFeedin(int StationNo, int BucketDoor)
        {
            // Unlike the other writes, this runs on the caller's thread, including when the
            // timeout handler calls it again.
            try
            {
                // Four rows in fixed order: takeover flag, target station, bucket door, and
                // feeding start.
                string[,] convertValue = new string[4, 2];

                Device device;

                device = gMStationManual.listDevices.Where(w => w.ClientHandle == (int)MStationOperationEnum.RunStationTakeover).FirstOrDefault();
                if (device != null)
                {
                    convertValue[0, 0] = device.IO_Address;
                    // The takeover flag is the literal "1" and is not scaled by DecimalDigit.
                    convertValue[0, 1] = "1";
                }

                device = gMStationManualReal.listDevices.Where(w => w.Title == "RunStation").FirstOrDefault();
                if (device != null)
                {
                    convertValue[1, 0] = device.IO_Address;
                    // StationNo is multiplied by 10^DecimalDigit; for example, 25 with
                    // DecimalDigit 0 stays 25 before conversion.
                    convertValue[1, 1] = Function.GetIns().Convert10To16((int)(StationNo * Math.Pow(10, device.DecimalDigit)), device.Byte);
                }


                device = gMStationManual.listDevices.Where(w => w.Title == "StationDoor").FirstOrDefault();
                if (device != null)
                {
                    convertValue[2, 0] = device.IO_Address;
                    convertValue[2, 1] = Function.GetIns().Convert10To16((int)(BucketDoor * Math.Pow(10, device.DecimalDigit)), device.Byte);
                }

                device = gMStationManual.listDevices.Where(w => w.Title == "Feeding").FirstOrDefault();
                if (device != null)
                {
                    convertValue[3, 0] = device.IO_Address;
                    // The feeding start value 1 is scaled like the others, so with DecimalDigit 1
                    // it becomes 10.
                    convertValue[3, 1] = Function.GetIns().Convert10To16((int)(1 * Math.Pow(10, device.DecimalDigit)), device.Byte);
                }

                // Holds both integers in order; the timeout handler reads them back by position.
                DountdownMStationFeedinWrite.Start(new object[] { StationNo, BucketDoor });

                FpMStationFeedinWrite.WriteMixedData(this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo, CommandCode.Write49, convertValue);

                arrLog = new System.Collections.ArrayList();
                arrLog.Add("手动画面，料桶工位加料写入");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.AutoScaleFile, TypeHelper.GetIns().GetDescription(LogTypeEnum.AutoScaleFileDevice));
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }

        /// <summary>
        /// 混合写入完成：料桶工位加料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpMStationFeedinWrite_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Stopping the countdown ends the retry cycle. Unlike the parameter write, this
                // completion calls no base handler.
                DountdownMStationFeedinWrite.Stop();

                arrLog = new System.Collections.ArrayList();
                arrLog.Add("手动画面,料桶工位加料,写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.AutoScaleFile, TypeHelper.GetIns().GetDescription(LogTypeEnum.AutoScaleFileDevice));
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }


        /// <summary>
        /// 记录倒计时
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void DountdownMStationFeedinWrite_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // Only the two-element array built by WriteMStationFeedin triggers a retry; the
                // casts below expect both entries to be boxed ints.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 2)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("手动画面,料桶工位加料,写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.AutoScaleFile, TypeHelper.GetIns().GetDescription(LogTypeEnum.AutoScaleFileDevice));

                    int StationNo = (int)ActionEventArgs[0];
                    int BucketDoor = (int)ActionEventArgs[1];

                    // Resends on the countdown's callback and starts a fresh countdown, so retries
                    // continue until FpMStationFeedinWrite_WriteMixedDataComplete stops it.
                    WriteMStationFeedin(StationNo, BucketDoor);
                }
            }
            catch (Exception exc)
            {
                Log.GetIns().WriteErrorLog(exc, LogType.AutoScaleRun);
            }
        }

        #endregion

    }


}
