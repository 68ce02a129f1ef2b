/*
 * Checks a scanned barcode against the bucket currently being weighed and records the outcome in a
 * fresh result dictionary. It then turns the inherited WriteBucketNo into a status code, shows
 * that code through ShowALARM and raises ScanBarcodeCompleteEvent. An accepted scan registers the
 * inherited mbm through AddBarcodeToBucket2.
 */
using AutoScale.Business.PropertyUI;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace AutoScale.Business.CustomScale
{
    public class SBarcodeScanning : MBarcodeScanning
    {
        public SBarcodeScanning(TanksNotify tanksRealTime) : base(tanksRealTime) { }
        public override void ScanBarcodeToBucketCheck(string data)
        {
            try
            {
                dicScan = new Dictionary<string, int>();

                // A value above 90 is already a status code from an earlier scan, such as 97 or
                // 100 plus a bucket, so the scan is rejected and WriteBucketNo stays unchanged.
                if (WriteBucketNo > 90)
                {
                    dicScan.Add("ScanningOK", 0);
                }
                else
                {
                    int measuringBucketNo = GetMeasuringBucketNo();
                    if (measuringBucketNo > 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("有正在计量物料，计量料桶为-{0}", measuringBucketNo));
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Both, logname);

                        if (WriteBucketNo == measuringBucketNo)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("扫码物料与正在计量物料一致 ,亮绿灯");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Both, logname);
                            AddBarcodeToBucket2(mbm);
                            dicScan.Add("ScanningOK", 1);
                            // The 100 offset marks acceptance but keeps the bucket: bucket 5
                            // becomes 105, and any later scan fails the check above 90.
                            WriteBucketNo = 100 + WriteBucketNo;
                        }
                        else
                        {
                            WriteBucketNo = 97;
                            arrLog = new ArrayList();
                            arrLog.Add("扫码物料与正在计量物料不一致 ,亮红灯");
                            Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Both, logname);
                            dicScan.Add("ScanningOK", 0);
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("没有正在计量物料，送桶号亮绿灯");
                        Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Both, logname);
                        AddBarcodeToBucket2(mbm);
                        dicScan.Add("ScanningOK", 1);
                        // Only the path where nothing is being weighed reports the bucket number,
                        // read before the offset is added.
                        dicScan.Add("BucketNo", WriteBucketNo);
                        WriteBucketNo = 100 + WriteBucketNo;
                    }
                }
                // Codes above 100 are clamped, so 105 shows as 100 while 97 shows unchanged.
                ShowALARM(WriteBucketNo > 100 ? 100 : WriteBucketNo, data);
                ScanBarcodeCompleteEvent(dicScan);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.File);
            }
        }
    }
}
