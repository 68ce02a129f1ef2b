using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using dbHelper;
using AutoScale.Model;
using ManualModel = AutoScale.Model.Manual;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// Weighing records of the forms screens. The records themselves are written by the manual
    /// layer (Manual.D_WeighingRecord), which this class hands the screens' models on to.
    /// </summary>
    public class D_WeighingRecord : AutoScale.DAL.Manual.D_WeighingRecord
    {
        /// <summary>
        /// 完工批次: barcode row, finished batch count and the batch's weighing records.
        /// </summary>
        public bool AddWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            return AddWeighingRecord(workOrderCompletionBarcodeModel, true);
        }

        /// <summary>
        /// isComplete false writes only the records weighed so far; true closes the batch with its
        /// completion barcode and writes the records, those weighed outside the machine included.
        /// </summary>
        public bool AddWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel, bool isComplete)
        {
            List<WeighingRecordModel> records = new List<WeighingRecordModel>();
            records.AddRange(workOrderCompletionBarcodeModel.listWeighingRecordModels ?? new List<WeighingRecordModel>());
            records.AddRange(workOrderCompletionBarcodeModel.listOutsideWeighingRecordModels ?? new List<WeighingRecordModel>());
            if (!isComplete)
            {
                foreach (WeighingRecordModel record in records)
                    base.AddWeighingRecord(Weighing(workOrderCompletionBarcodeModel.WorkOrderNo, record));
                return true;
            }
            return base.AddWeighingRecord(new ManualModel.WorkOrderCompletionBarcodeModel
            {
                WorkOrderNo = workOrderCompletionBarcodeModel.WorkOrderNo,
                ProductNo = workOrderCompletionBarcodeModel.ProductNo,
                Batch = workOrderCompletionBarcodeModel.Batch,
                CurrentBatch = workOrderCompletionBarcodeModel.Batch,
                Barcode = workOrderCompletionBarcodeModel.Barcode,
                BatchWeight = workOrderCompletionBarcodeModel.BatchWeight,
                listWeighingRecordModels = records.Select(r => Weighing(workOrderCompletionBarcodeModel.WorkOrderNo, r)).ToList()
            });
        }

        public bool AddWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            return base.AddWeighingRecord(Weighing(weighingRecordModel.WorkOrderNo, weighingRecordModel));
        }

        public bool AddRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            return base.AddRealTimeWeighingRecord(Weighing(weighingRecordModel.WorkOrderNo, weighingRecordModel));
        }

        public bool AddManualRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            return AddRealTimeWeighingRecord(weighingRecordModel);
        }

        public bool AddOnlineManualRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            return AddRealTimeWeighingRecord(weighingRecordModel);
        }

        public bool AddManualWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            return AddWeighingRecord(weighingRecordModel);
        }

        public DataSet GetWorkOrderWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            return base.GetWorkOrderWeighingRecord(new ManualModel.WorkOrderCompletionBarcodeModel { WorkOrderNo = workOrderCompletionBarcodeModel.WorkOrderNo });
        }

        /// <summary>
        /// 批次条码的称量记录 to MES through the upload task queue.
        /// </summary>
        public bool AddMESWeighingRecord(string batchBarcode, bool isExecuteIFUploadTasks = true)
        {
            return D_WorkOrder.QueueUploadTask("p_AddWeighingRecordToMES", batchBarcode, null, isExecuteIFUploadTasks);
        }

        /// <summary>
        /// 工单批次的称量记录 to MES through the upload task queue.
        /// </summary>
        public void UploadWeighingRecordToMES(string WorkOrderNo, int BatchNo)
        {
            D_WorkOrder.QueueUploadTask("p_UploadWeighingRecordToMES", WorkOrderNo, BatchNo.ToString(), true);
        }

        public string GetBarcode(string FactoryType, string BarcodeType)
        {
            return new AutoScale.DAL.ManualPC.D_WeighingRecord().GetBarcode(FactoryType, BarcodeType);
        }

        /// <summary>
        /// 整机条码: the head, the date in TimeType and the serial number of head and type for that
        /// date, WaterCode digits long.
        /// </summary>
        public string GetHostBarcode(string BarcodeHead, string BarcodeType, int WaterCode, string TimeType = "YYMMDD")
        {
            DataRow row = GetPrintBarcode(TimeType, BarcodeHead + BarcodeType).Tables[0].Rows[0];
            return BarcodeHead + row["headTime"] + row["serialnumber"].ToString().PadLeft(WaterCode, '0');
        }

        /// <summary>
        /// The date in TimeType (YY, MM, DD, as in the label layouts) as headTime, and the next
        /// serial number of BarcodeType for that date as serialnumber; the count starts at 1 each date.
        /// </summary>
        public DataSet GetPrintBarcode(string TimeType, string BarcodeType)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(new DB().ExecuteDataTable(@"declare @SerialNumber int
update t_SYS_BarcodeSerialNumber set @SerialNumber=SerialNumber=SerialNumber+1 where BarcodeType=@BarcodeType and HeadTime=@HeadTime
if @@ROWCOUNT=0 begin set @SerialNumber=1 insert into t_SYS_BarcodeSerialNumber(BarcodeType,HeadTime,SerialNumber) values(@BarcodeType,@HeadTime,1) end
select @HeadTime headTime,@SerialNumber serialnumber", CommandType.Text, new SqlParameter[] {
                new SqlParameter("@BarcodeType", BarcodeType ?? string.Empty),
                new SqlParameter("@HeadTime", HeadTime(TimeType, DateTime.Now)) }));
            return ds;
        }

        /// <summary>
        /// A label time format as the layouts write it (YYMMDD, YYMM) in .NET's letters, applied to time.
        /// </summary>
        public static string HeadTime(string TimeType, DateTime time)
        {
            return time.ToString((TimeType ?? string.Empty).Replace('Y', 'y').Replace('D', 'd'));
        }

        /// <summary>
        /// 待列印的完工批次: unprinted completion barcodes with their work order, oldest first; an
        /// empty work order number lists those of all work orders.
        /// </summary>
        public DataTable GetPrintBarcodeWO(string PrintBarcodeWorkOrderNo = "")
        {
            return new DB().ExecuteDataTable(@"select t1.WorkOrderNo,t1.Batch,t1.BatchWeight,t1.Barcode,t2.ProductNo,t2.TargetBatchNum,t2.FinishBatchNum
from t_MFG_WorkOrderCompletionBarcode t1 join t_MFG_WorkOrder t2 on t1.WorkOrderNo=t2.WorkOrderNo
where isnull(t1.IsPrint,0)=0 and (@WorkOrderNo='' or t1.WorkOrderNo=@WorkOrderNo) order by t1.CreateTime,t1.Batch", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@WorkOrderNo", PrintBarcodeWorkOrderNo ?? string.Empty) });
        }

        /// <summary>
        /// 更新完工批次重量和打印状态: adds the weight weighed on the manual scale to the batch and marks its barcode printed.
        /// </summary>
        public bool UpdateCompletionBarcode(string WorkOrderNo, int Batch, decimal MaterialWeight, string Barcode)
        {
            return new DB().ExecuteNonQuery("update t_MFG_WorkOrderCompletionBarcode set BatchWeight=isnull(BatchWeight,0)+@MaterialWeight,Barcode=@Barcode,IsPrint=1 where WorkOrderNo=@WorkOrderNo and Batch=@Batch",
                CommandType.Text, new SqlParameter[] {
                    new SqlParameter("@MaterialWeight", MaterialWeight), new SqlParameter("@Barcode", Barcode ?? string.Empty),
                    new SqlParameter("@WorkOrderNo", WorkOrderNo ?? string.Empty), new SqlParameter("@Batch", Batch) }) > 0;
        }

        /// <summary>
        /// 条码检查开启时: the material barcode each record of the batch was weighed from; records without one are skipped.
        /// </summary>
        public bool AddWeighingRecordBarcode(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            foreach (WeighingRecordModel record in (workOrderCompletionBarcodeModel.listWeighingRecordModels ?? new List<WeighingRecordModel>()).Where(r => !string.IsNullOrWhiteSpace(r.Barcode)))
                new DB().ExecuteNonQuery("insert into t_MFG_WeighingRecordBarcode(WorkOrderNo,Batch,ChannelNo,WeighingValue,Barcode,CreateTime) values(@WorkOrderNo,@Batch,@ChannelNo,@WeighingValue,@Barcode,getdate())",
                    CommandType.Text, new SqlParameter[] {
                        new SqlParameter("@WorkOrderNo", workOrderCompletionBarcodeModel.WorkOrderNo ?? string.Empty), new SqlParameter("@Batch", workOrderCompletionBarcodeModel.Batch),
                        new SqlParameter("@ChannelNo", record.ChannelNo ?? string.Empty), new SqlParameter("@WeighingValue", record.WeighingValue), new SqlParameter("@Barcode", record.Barcode) });
            return true;
        }

        /// <summary>
        /// 二维条码打印数据: the work order's product, customer work order and formula name for the batch's 2D code.
        /// </summary>
        public DataTable GetPrint2DBarcode(string WorkOrderNo, int Batch)
        {
            return new DB().ExecuteDataTable(@"select t1.WorkOrderNo,@Batch Batch,t1.ProductNo,t1.CusWorkOrderNo,t2.FormulaCode,t2.FormulaName
from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID] where t1.WorkOrderNo=@WorkOrderNo", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@WorkOrderNo", WorkOrderNo ?? string.Empty), new SqlParameter("@Batch", Batch) });
        }

        /// <summary>
        /// 空桶复秤: one row per scale; the last scale's row (IsUpdateEndTime) gives every row of the check its end time,
        /// so the report counts them as one check.
        /// </summary>
        public void SaveScaleCheckDataToDB(ScaleCheckModel scm, bool IsUpdateEndTime)
        {
            string table = Common.Mtd.IntegratedDbMode ? "PMS.dbo.t_MFG_EmptyBucketCheckScale" : "t_MFG_EmptyBucketCheckScale";
            string machine = Common.Mtd.IntegratedDbMode ? " and Corp=@Corp and MachineID=@MachineID" : string.Empty;
            string sql = Common.Mtd.IntegratedDbMode
                ? "insert into " + table + "(Corp,MachineID,ScaleNo,StandardValue,Tolerance,RealValue,StartTime,EndTime) values(@Corp,@MachineID,@ScaleNo,@StandardValue,@Tolerance,@RealValue,@StartTime,@EndTime)"
                : "insert into " + table + "(ScaleNo,StandardValue,Tolerance,RealValue,StartTime,EndTime) values(@ScaleNo,@StandardValue,@Tolerance,@RealValue,@StartTime,@EndTime)";
            if (IsUpdateEndTime)
                sql += " update " + table + " set EndTime=@EndTime where StartTime=@StartTime" + machine;
            new DB().ExecuteNonQuery(sql, CommandType.Text, new SqlParameter[] {
                new SqlParameter("@Corp", Common.Mtd.BU_Code ?? string.Empty), new SqlParameter("@MachineID", Common.Mtd.MachineID),
                new SqlParameter("@ScaleNo", scm.ScaleNo ?? string.Empty), new SqlParameter("@StandardValue", scm.StandardValue ?? string.Empty),
                new SqlParameter("@Tolerance", scm.Tolerance ?? string.Empty), new SqlParameter("@RealValue", scm.RealValue ?? string.Empty),
                new SqlParameter("@StartTime", scm.StartTime), new SqlParameter("@EndTime", scm.EndTime) });
        }

        private static ManualModel.WeighingRecordModel Weighing(string WorkOrderNo, WeighingRecordModel record)
        {
            return new ManualModel.WeighingRecordModel
            {
                WorkOrderNo = WorkOrderNo,
                Batch = record.Batch,
                FormulaType = record.FormulaType,
                ChannelNo = record.ChannelNo,
                ChannelNo_Sort = record.ChannelNo_Sort,
                MaterialNo = record.MaterialNo,
                MaterialName = record.MaterialName,
                SetValue = record.SetValue,
                WeighingValue = record.WeighingValue,
                IsError = record.IsError,
                PrintError = record.PrintError
            };
        }
    }
}
