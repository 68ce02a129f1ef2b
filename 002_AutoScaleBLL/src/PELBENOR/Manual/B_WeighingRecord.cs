/*
 * Saves finished and real-time weighing records for a PELBENOR manual scale and requests barcodes.
 * Each call goes through a fresh AutoScale.DAL.PELBENOR.Manual.D_WeighingRecord, whose result is
 * returned unchanged. Both add methods pass the caller's model object as given, and GetBarcode
 * passes FactoryType and BarcodeType through as strings.
 */
using System;
using AutoScale.Model.PELBENOR.Manual;
using AutoScale.DAL.PELBENOR;

namespace AutoScale.BLL.PELBENOR.Manual
{
    /// <summary>
    /// PELBENOR manual weighing records. Exceptions are rethrown with a reset stack trace.
    /// </summary>
    public class B_WeighingRecord
    {
        public bool AddWeighingRecord(WorkOrderModel workOrderModel)
        {
            try
            {
                return new AutoScale.DAL.PELBENOR.Manual.D_WeighingRecord().AddWeighingRecord(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool AddWeighingRecordReaLTime(WorkOrderModel workOrderModel)
        {
            try
            {
                // Calls the data-layer method of the same name, unlike the ManualPC class, which
                // maps this to AddRealTimeWeighingRecord.
                return new AutoScale.DAL.PELBENOR.Manual.D_WeighingRecord().AddWeighingRecordReaLTime(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获取Barcode
        /// </summary>
        /// <param name="FactoryType">Line1Line2</param>
        /// <param name="BarcodeType">原料条码:1fei:2,大包条码:5,大袋条码:6,物料条码:47,出料条码:8,托盘条码:9，补料小袋条码:10,补料称量条码:11,色母覆盖率：12,2000型精秤小袋箱码：13,2000型称量批次码：14</param>
        /// <returns></returns>
        public string GetBarcode(string FactoryType, string BarcodeType)
        {
            try
            {
                // Nothing is cached, so every call goes to the data layer and returns whatever
                // string it produces.
                return new AutoScale.DAL.PELBENOR.Manual.D_WeighingRecord().GetBarcode(FactoryType, BarcodeType);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

}
