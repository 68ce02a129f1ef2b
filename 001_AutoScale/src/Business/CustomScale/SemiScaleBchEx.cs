/*
 * Extends SemiScaleEx with two station-10 operations, a rotate handshake and a manual position
 * write, which InitLoad sets up after the base initialisation. The rotate path drives a
 * PCRequestHandshake for the BStationRotate group on a background task. The position write maps a
 * manual operation to an IO address in the BStation_Manual group, writes 1 there through
 * FatekProtocol and arms a Dountdown built with 1000. A completed write stops that countdown. If
 * the countdown elapses first, it logs a timeout and reissues the same write, so retries continue
 * until a write completes.
 */
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoScale.Business.Common.SystemClass;

namespace AutoScale.Business.CustomScale
{
    public partial class SemiScaleBchEx : SemiScaleEx
    {
        /// <summary>
        /// These stay null until InitLoad runs, and the handshake also stays null if its setup
        /// throws, which BStationRotateStartRun checks.
        /// </summary>
        private Group BStationRotateGroup;
        private PCRequestHandshake H_BStationRotate;


        /// <summary>
        /// All manual position writes share one protocol object and one countdown for timeout and
        /// retry.
        /// </summary>
        private Group gBStationManual;
        private FatekProtocol FpBStationPositWrite;
        private Dountdown DountdownBStationPositWrite;


        public SemiScaleBchEx()
            : base()
        {
        }

        public override void InitLoad()
        {
            try
            {
                // Each helper catches its own exceptions, so the parameter setup still runs when
                // the rotate setup fails.
                base.InitLoad();
                InitLoadBStationRotate();
                InitLoadBStationParam();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
            }

        }
        private void InitLoadBStationRotate()
        {
            try
            {
                // FirstOrDefault gives null when no group has this name, and the handshake is
                // built with whatever it returns.
                BStationRotateGroup = deviceService.listGroups.Where(g => g.Name == "BStationRotate").FirstOrDefault();
                H_BStationRotate = new PCRequestHandshake(BStationRotateGroup, StationName, deviceService.IP, deviceService.Port, deviceService.StationNo);
                H_BStationRotate.DeviceActionComplete += H_BStationRotate_DeviceActionComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
            }
        }

        public override void BStationRotateStartRun()
        {
            try
            {
                // Does nothing when InitLoad has not run or its rotate setup failed.
                if (H_BStationRotate != null)
                {
                    // The handshake runs on a separate task so the caller is not blocked. Nothing
                    // awaits the task, so its exceptions are logged inside it.
                    Task mbsendbar = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("10工位旋转开始交握");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Both, TypeHelper.GetIns().GetDescription(global::Common.LogTypeEnum.AutoManualOp));
                            H_BStationRotate.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
                        }
                    });
                    mbsendbar.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
            }
        }

        private void InitLoadBStationParam()
        {
            try
            {
                gBStationManual = deviceService.listGroups.Where(g => g.Name == "BStation_Manual").ToList().FirstOrDefault();

                FpBStationPositWrite = new FatekProtocol();
                FpBStationPositWrite.WriteMixedDataComplete += FpBStationPositWrite_WriteMixedDataComplete;

                DountdownBStationPositWrite = new Dountdown(1000);
                DountdownBStationPositWrite.TimeElapsedComplete += DountdownBStationPositWrite_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
            }
        }

        public override void WriteBStationPosit(BStationOperationEnum stationOperationEnum, System.Object obj)
        {
            try
            {
                Task mbsendbar = new Task(() =>
                {
                    try
                    {
                        // There is one row: column 0 holds the IO address and column 1 holds the
                        // value to write.
                        string[,] m_SendMsg = new string[1, 2];
                        switch (stationOperationEnum)
                        {
                            case BStationOperationEnum.旋转物料:
                            case BStationOperationEnum.后退物料B:
                            case BStationOperationEnum.前进物料B:
                                // The enum's integer value must equal the device's ClientHandle in
                                // BStation_Manual. For any other operation, or when no device
                                // matches, both cells stay null and no write is issued.
                                Device BStationrf = gBStationManual.listDevices.Where(w => w.ClientHandle == (int)stationOperationEnum).FirstOrDefault();
                                if (BStationrf != null)
                                {
                                    m_SendMsg[0, 0] = BStationrf.IO_Address;
                                    m_SendMsg[0, 1] = "1";
                                }
                                break;
                            default:
                                break;
                        }
                        // Operations without an address return before the countdown starts, so
                        // they are neither written nor retried.
                        if (m_SendMsg[0, 0] == null)
                        {
                            return;
                        }
                        // The countdown is armed before the write so that a fast completion has a
                        // running countdown to stop. Its arguments carry the operation and obj
                        // back for a retry.
                        DountdownBStationPositWrite.Start(new object[] { stationOperationEnum, obj });
                        FpBStationPositWrite.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.LoadB, m_SendMsg);
                        arrLog = new ArrayList();
                        arrLog.Add("手动画面，10工位定位写入");
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Both, TypeHelper.GetIns().GetDescription(global::Common.LogTypeEnum.AutoManualOp));
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
                    }
                });
                mbsendbar.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
            }
        }
        private void FpBStationPositWrite_WriteMixedDataComplete(object sender, Dictionary<String, String> pointValue)
        {
            try
            {
                // Stopping here cancels the pending timeout, so no retry follows a successful
                // write.
                DountdownBStationPositWrite.Stop();
                arrLog = new ArrayList();
                arrLog.Add("手动画面,10工位定位,写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Both, TypeHelper.GetIns().GetDescription(global::Common.LogTypeEnum.AutoManualOp));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
            }
        }
        private void DountdownBStationPositWrite_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // Only the two-element array packed by WriteBStationPosit is accepted. Element 0
                // is the operation and element 1 is the caller's object.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 2)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手动画面,10工位定位,写入失败,超时");
                    Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Both, TypeHelper.GetIns().GetDescription(global::Common.LogTypeEnum.AutoManualOp));

                    BStationOperationEnum bStationOperationEnum = (BStationOperationEnum)ActionEventArgs[0];
                    object obj = ActionEventArgs[1];
                    // The retry runs the whole method again, with a new task and a rearmed
                    // countdown. It repeats each time the countdown elapses before a completion
                    // arrives.
                    WriteBStationPosit(bStationOperationEnum, obj);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
            }
        }
    }


}
