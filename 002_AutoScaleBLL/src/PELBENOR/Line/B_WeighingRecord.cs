/*
 * Sends finished, real-time and mixed-liquor weighing records for a PELBENOR line to a new
 * DAL.PELBENOR.Line.D_WeighingRecord for each call. The two add methods return the data layer's
 * bool, and exceptions are rethrown with a restarted stack trace.
 */
using System;
using AutoScale.Model.PELBENOR.Line;
using AutoScale.DAL.PELBENOR;

namespace AutoScale.BLL.PELBENOR.Line
{
    /// <summary>
    /// Weighing records for PELBENOR production lines.
    /// </summary>
    public class B_WeighingRecord
    {
        public bool AddWeighingRecord(WorkOrderModel workOrderModel)
        {
            try
            {
                return new DAL.PELBENOR.Line.D_WeighingRecord().AddWeighingRecord(workOrderModel);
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
                return new DAL.PELBENOR.Line.D_WeighingRecord().AddWeighingRecordReaLTime(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 把之前投的数据累加到一起
        /// </summary>
        /// <param name="workOrderModel"></param>
        /// <returns></returns>
        public int AddWeighingRecordMixedLiquor(WorkOrderModel workOrderModel)
        {
            try
            {
                // Unlike the two add methods, this returns an int from the data layer, which comes
                // back without interpretation.
                return new DAL.PELBENOR.Line.D_WeighingRecord().AddWeighingRecordMixedLiquor(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

}
