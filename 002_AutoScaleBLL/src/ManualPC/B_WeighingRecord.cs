/*
 * Saves weighing records for the PC-based manual station and requests new barcodes, each call
 * through a fresh AutoScale.DAL.ManualPC.D_WeighingRecord. Results come straight from the data
 * layer, and exceptions are rethrown with their stack trace restarted here.
 */
using System;

namespace AutoScale.BLL.ManualPC
{
    public class B_WeighingRecord
    {
        public bool AddWeighingRecord(AutoScale.Model.ManualPC.WorkOrderModel workOrderModel)
        {
            try
            {
                return new AutoScale.DAL.ManualPC.D_WeighingRecord().AddWeighingRecord(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This forwards to the data layer's AddRealTimeWeighingRecord, so the method name differs
        /// between the layers; search for that name when tracing the real-time path.
        /// </summary>
        public bool AddWeighingRecordReaLTime(AutoScale.Model.ManualPC.WorkOrderModel workOrderModel)
        {
            try
            {
                return new AutoScale.DAL.ManualPC.D_WeighingRecord().AddRealTimeWeighingRecord(workOrderModel);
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
                return new AutoScale.DAL.ManualPC.D_WeighingRecord().GetBarcode(FactoryType, BarcodeType);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
