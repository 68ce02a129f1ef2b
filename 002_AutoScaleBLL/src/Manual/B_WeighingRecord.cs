/*
 * Forwards weighing-record inserts and a stock lookup for the manual scale to a new
 * AutoScale.DAL.Manual.D_WeighingRecord for each call. Every insert returns true only after the
 * data layer returns. On failure the exception is rethrown with its stack trace restarted here, so
 * false is never returned. AddRealTimeWeighingRecord has a single-record overload and a list
 * overload, so a caller can send several records in one call.
 */
using System;
using System.Collections.Generic;

namespace AutoScale.BLL.Manual
{
    public class B_WeighingRecord
    {
        /// <summary>
        /// This takes the Manual model type, not the Forms one, so a model built for the forms
        /// screens does not compile here.
        /// </summary>
        public bool AddWeighingRecord(AutoScale.Model.Manual.WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                new AutoScale.DAL.Manual.D_WeighingRecord().AddWeighingRecord(workOrderCompletionBarcodeModel);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 添加WorkOrderWeighingRecord
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        /// <returns></returns>
        public bool AddWeighingRecord(AutoScale.Model.Manual.WeighingRecordModel weighingRecordModel)
        {
            try
            {
                new AutoScale.DAL.Manual.D_WeighingRecord().AddWeighingRecord(weighingRecordModel);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 添加WorkOrderWeighingRecord
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        /// <returns></returns>
        public bool AddRealTimeWeighingRecord(AutoScale.Model.Manual.WeighingRecordModel weighingRecordModel)
        {
            try
            {
                new AutoScale.DAL.Manual.D_WeighingRecord().AddRealTimeWeighingRecord(weighingRecordModel);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 添加WorkOrderWeighingRecord
        /// </summary>
        /// <param name="weighingRecordModels"></param>
        /// <returns></returns>
        public bool AddRealTimeWeighingRecord(List<AutoScale.Model.Manual.WeighingRecordModel> weighingRecordModels)
        {
            try
            {
                // The whole list goes to the data layer in one call; an empty or null list is not
                // checked here.
                new AutoScale.DAL.Manual.D_WeighingRecord().AddRealTimeWeighingRecord(weighingRecordModels);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// 获取物料库存
        /// </summary>
        /// <param name="BucketNo"></param>
        /// <returns></returns>
        public decimal GetMaterialStock(string BucketNo)
        {
            try
            {
                // BucketNo is forwarded unchecked, and the decimal stock value comes back
                // unchanged.
                return new AutoScale.DAL.Manual.D_WeighingRecord().GetMaterialStock(BucketNo);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
