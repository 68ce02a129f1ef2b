/*
 * Keeps the live state of a carousel weighing machine up to date and picks which waiting material
 * is weighed next. Values polled from the controller come into saScale_EMStationParamRead keyed by
 * handle. Low handles update the per-station entries on MStationsRealTime, and a few fixed handles
 * update direction, speed and the current position. NextMaterialMeteringJudge then reads that
 * shared MStationsRealTime state, through GetWeigtingStation, to choose the nearest awaiting
 * bucket formula in CurrentWorkOrder. It marks that formula as measuring and raises the refresh
 * and formula-download events in that order.
 */
using AutoScale.Business.PropertyUI;
using AutoScale.Model;
using AutoScaleEncryptDogMtd;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace AutoScale.Business.CustomMachine
{
    /// <summary>
    /// 六十工位称量机
    /// </summary>
    public class SemiAutoScaleSixty : SemiAutoScale
    {
        public SemiAutoScaleSixty(ScaleModel scaleModel)
            : base(scaleModel)
        {

        }

        /// <summary>
        /// 关人料门交握位
        /// </summary>
        protected override void saScale_EMaterialStationCloseDoor()
        {
            try
            {
                // arrLog is a shared field, so it is cleared here so that only this message is
                // written.
                arrLog.Clear();
                arrLog.Add("60工位关门交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.LOGREAD, TypeHelper.GetIns().GetDescription(LogTypeEnum.NonRuleOperation));
                // Once the door handshake is logged, a system restart is raised through
                // OnS_SystemRestart.
                OnS_SystemRestart();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.LOGERROR);
            }
        }
        /// <summary>
        /// 上位机从下位机读取状态需要的数据
        /// </summary>
        protected override void saScale_EMStationParamRead(Dictionary<int, decimal> dicValue)
        {
            try
            {
                // The property lookup is by name, so each station must be exposed on
                // MStationsRealTime as a property named MStationNotify_NO_ followed by the
                // two-digit station number.
                Type type = MStationsRealTime.GetType();
                PropertyInfo pro = null;
                object value;
                MStationNotify station;
                foreach (int ClientHandle in dicValue.Keys)
                {
                    // Handles from 1 up to half of Mtd.MachineType are station numbers. For
                    // example, handle 7 maps to property MStationNotify_NO_07, and its decimal
                    // value is stored as a string in StationValue. Any other handle is checked
                    // against the fixed handles below.
                    if (ClientHandle <= Mtd.MachineType / 2)
                    {
                        // GetProperties is called again for every key, and a station with no
                        // matching property, or a null value, is skipped silently.
                        pro = type.GetProperties().FirstOrDefault(x => x.Name == string.Format("MStationNotify_NO_{0:00}", ClientHandle));
                        if (pro != null)
                        {
                            value = pro.GetValue(MStationsRealTime, null);
                            if (value != null)
                            {
                                station = (MStationNotify)value;
                                station.StationValue = dicValue[ClientHandle].ToString();
                            }

                        }
                        pro = null;
                    }
                    else
                    {
                        switch (ClientHandle)
                        {
                            case 1060:
                                // 0 sets Positive and 1 sets Reverse. Any other value clears both
                                // flags, so at most one direction is ever shown.
                                if (dicValue[ClientHandle] == 0)
                                {
                                    MStationsRealTime.mStationMachineNotify.Positive = true;
                                    MStationsRealTime.mStationMachineNotify.Reverse = false;
                                }
                                else if (dicValue[ClientHandle] == 1)
                                {
                                    MStationsRealTime.mStationMachineNotify.Positive = false;
                                    MStationsRealTime.mStationMachineNotify.Reverse = true;
                                }
                                else
                                {
                                    MStationsRealTime.mStationMachineNotify.Positive = false;
                                    MStationsRealTime.mStationMachineNotify.Reverse = false;
                                }
                                break;

                            case 1062:
                                // 0, 1 and 2 select low, middle and high speed. Any other value
                                // clears all three flags.
                                if (dicValue[ClientHandle] == 0)
                                {
                                    MStationsRealTime.mStationMachineNotify.HighSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.MiddleSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.LowSpeed = true;
                                }
                                else if (dicValue[ClientHandle] == 1)
                                {
                                    MStationsRealTime.mStationMachineNotify.HighSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.MiddleSpeed = true;
                                    MStationsRealTime.mStationMachineNotify.LowSpeed = false;
                                }
                                else if (dicValue[ClientHandle] == 2)
                                {
                                    MStationsRealTime.mStationMachineNotify.HighSpeed = true;
                                    MStationsRealTime.mStationMachineNotify.MiddleSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.LowSpeed = false;
                                }
                                else
                                {
                                    MStationsRealTime.mStationMachineNotify.HighSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.MiddleSpeed = false;
                                    MStationsRealTime.mStationMachineNotify.LowSpeed = false;
                                }
                                break;

                            case 1070:
                                // The raw decimal position is stored here, and GetWeigtingStation
                                // floors it to an integer.
                                MStationsRealTime.mStationMachineNotify.RealStation = dicValue[ClientHandle];
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.LOGERROR);
            }
        }

        protected override void saScale_EMStationParamWrite()
        {
            try
            {

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.LOGERROR);
            }
        }
        protected override void saScale_EMStationPositWrite()
        {
            try
            {

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.LOGERROR);
            }
        }
        /// <summary>
        /// 下一原料计量判断
        /// </summary>
        protected override void NextMaterialMeteringJudge()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("下一原料计量判断");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.LOGREAD, TypeHelper.GetIns().GetDescription(LogTypeEnum.NonRuleOperation));
                // Only AwaitMeasuring formulas are candidates. If there is more than one, the
                // nearest to the current position is chosen. If there is exactly one, its
                // BucketStation is used. If there are none, FirstOrDefault gives null, the
                // property access throws, and the catch only logs it.
                if (CurrentWorkOrder.listBucketFormulas != null)
                {
                    int station = 0;
                    if (CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring).ToList().Count() > 1)
                        station = GetWeigtingStation();
                    else
                        station = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring).FirstOrDefault().BucketStation;

                    // If several awaiting formulas share the chosen BucketStation, only the first
                    // is started.
                    FormulaDetailModel fModel = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.BucketStation == station).FirstOrDefault();
                    if (fModel != null)
                    {
                        // The earliest batch, by Batch, is marked as arrived straight away when
                        // the formula has a single batch. With several batches it is marked only
                        // when no formula in the order is Measuring or WeightCompletion.
                        if (fModel.listWOBatchs.Count == 1)
                        {
                            fModel.listWOBatchs.OrderBy(o => o.Batch).FirstOrDefault().BatchArrive = true;
                        }
                        else
                        {
                            if (CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.Measuring || w.MaterialMeteringState == MaterialMeasuringEnum.WeightCompletion).ToList().Count() == 0)
                            {
                                fModel.listWOBatchs.OrderBy(o => o.Batch).FirstOrDefault().BatchArrive = true;
                            }
                        }
                        // The state change comes before the events, so handlers see this formula
                        // as Measuring. The refresh events run before the formula download.
                        fModel.MaterialMeteringState = MaterialMeasuringEnum.Measuring;
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("原料[{0}]状态-Measuring", fModel.MaterialNo));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.LOGREAD, TypeHelper.GetIns().GetDescription(LogTypeEnum.NonRuleOperation));
                        OnS_RefreshWoBatchSetWg(fModel);
                        OnS_RefreshBucket(fModel);
                        OnS_FormulaDownloadStart(fModel);//此处控制配方值进PLC
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.LOGERROR);
            }
        }

        /// <summary>
        /// Returns the BucketStation of the awaiting formula whose station position is nearest to
        /// the current machine position, in either direction around a ring of (Mtd.MachineType / 2)
        /// * 100 position units. If any exception occurs, it is logged and 0 is returned.
        /// </summary>
        public int GetWeigtingStation()
        {
            List<int> distanceList = new List<int>();
            Dictionary<int, int> distanceStatonDiciton = new Dictionary<int, int>();
            int DistanceStaton = 0;
            try
            {
                // Flooring means a fractional position such as 1250.7 is compared as 1250.
                int CurrentStation = Convert.ToInt32(Math.Floor(MStationsRealTime.mStationMachineNotify.RealStation));
                Type type = MStationsRealTime.GetType();
                PropertyInfo pro = null;
                object value;
                MStationNotify station;
                // Each awaiting formula's StationValue is refreshed from the live position of its
                // bucket station before any comparison, so the result depends on the latest
                // saScale_EMStationParamRead data.
                foreach (FormulaDetailModel fModel in CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring))
                {
                    pro = type.GetProperties().FirstOrDefault(x => x.Name == string.Format("MStationNotify_NO_{0:00}", fModel.BucketStation));
                    if (pro != null)
                    {
                        value = pro.GetValue(MStationsRealTime, null);
                        if (value != null)
                        {
                            station = (MStationNotify)value;
                            fModel.StationValue = Convert.ToInt32(Convert.ToDecimal(station.StationValue));
                        }

                    }
                }
                // A formula sitting exactly at the current position wins at once, with no distance
                // calculation.
                if (CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue == CurrentStation).ToList().Count() > 0)
                {
                    DistanceStaton = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue == CurrentStation).FirstOrDefault().BucketStation;
                    return DistanceStaton;
                }
                bool lrFlag = false;
                int lrMaxValue = 0;
                // lrMaxValue is the nearest position below the current one. If nothing lies below,
                // it wraps to the highest position above, and lrFlag marks that wrap.
                if (CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue < CurrentStation).ToList().Count() > 0)
                {
                    lrMaxValue = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue < CurrentStation).Max(m => m.StationValue);
                    lrFlag = false;
                }
                else
                {
                    lrMaxValue = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue > CurrentStation).Max(m => m.StationValue);
                    lrFlag = true;
                }
                int lrMaxStation = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue == lrMaxValue).FirstOrDefault().BucketStation;

                bool rlFlag = false;
                int rlMinValue = 0;
                // rlMinValue is the nearest position above the current one. If nothing lies above,
                // it wraps to the lowest position below, and rlFlag marks that wrap.
                if (CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue > CurrentStation).ToList().Count() > 0)
                {
                    rlMinValue = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue > CurrentStation).Min(m => m.StationValue);
                    rlFlag = false;
                }
                else
                {
                    rlMinValue = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue < CurrentStation).Min(m => m.StationValue);
                    rlFlag = true;
                }
                int rlMinStation = CurrentWorkOrder.listBucketFormulas.Where(w => w.MaterialMeteringState == MaterialMeasuringEnum.AwaitMeasuring && w.StationValue == rlMinValue).FirstOrDefault().BucketStation;
                int lDistance = 0;
                int rDistance = 0;

                // Wrapped distances add the ring length. For example, with a ring of 3000, a
                // current position of 2900 and awaiting positions 100 and 2500: lrMaxValue is
                // 2500, so lDistance is 400. rlMinValue wraps to 100 with rlFlag set, so rDistance
                // is 3000 - 2900 + 100 = 200, and the station at 100 is returned.
                if (lrFlag == true)
                {
                    lDistance = (Mtd.MachineType / 2) * 100 - lrMaxValue + CurrentStation;
                    rDistance = rlMinValue - CurrentStation;
                }
                else if (rlFlag == true)
                {
                    lDistance = CurrentStation - lrMaxValue;
                    rDistance = (Mtd.MachineType / 2) * 100 - CurrentStation + rlMinValue;
                }
                else
                {
                    lDistance = Math.Abs(CurrentStation - lrMaxValue);
                    rDistance = Math.Abs(rlMinValue - CurrentStation);
                }
                // On a tie the station found by searching downward is preferred. Checking for the
                // tie first also keeps the two dictionary keys distinct, since Add would throw on
                // a duplicate distance.
                if (lDistance == rDistance)
                    DistanceStaton = lrMaxStation;
                else
                {
                    distanceList.Add(lDistance);
                    distanceList.Add(rDistance);
                    distanceStatonDiciton.Add(lDistance, lrMaxValue);
                    distanceStatonDiciton.Add(rDistance, rlMinValue);
                    int minDistance = distanceList.Min();
                    // The station is recovered through the position that the shorter distance maps
                    // to, and the winning position is then turned back into its BucketStation.
                    if (distanceStatonDiciton[minDistance] == lrMaxValue)
                        DistanceStaton = lrMaxStation;
                    else
                        DistanceStaton = rlMinStation;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.LOGERROR);
            }
            return DistanceStaton;
        }


    }
}
