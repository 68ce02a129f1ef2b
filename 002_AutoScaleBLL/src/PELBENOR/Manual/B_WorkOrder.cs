/*
 * Reads work orders and schedules, and updates completed batches and state, for a PELBENOR manual
 * scale. Each call goes through a new AutoScale.DAL.PELBENOR.Manual.D_WorkOrder. Results pass back
 * unchanged and exceptions are rethrown with a restarted stack trace, so neither bool method
 * returns false because of an exception.
 */
using System;
using System.Data;
using AutoScale.Model.PELBENOR.Manual;
using AutoScale.DAL.PELBENOR;

namespace AutoScale.BLL.PELBENOR.Manual
{
    /// <summary>
    /// PELBENOR manual work orders, keyed by scale number.
    /// </summary>
    public class B_WorkOrder
    {
        public DataSet GetWorkOrder(string ScaleNO)
        {
            try
            {
                return new AutoScale.DAL.PELBENOR.Manual.D_WorkOrder().GetWorkOrder(ScaleNO);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool UpdateWorkOrderCompleteBatch(WorkOrderModel workOrderModel)
        {
            try
            {
                // Both update methods take the whole model; which of its fields are written is
                // decided in the data layer.
                return new AutoScale.DAL.PELBENOR.Manual.D_WorkOrder().UpdateWorkOrderCompleteBatch(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            try
            {
                return new AutoScale.DAL.PELBENOR.Manual.D_WorkOrder().UpdateWorkOrderState(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        public DataSet GetWorkOrderSchedule(string ScaleNO)
        {
            try
            {
                // ScaleNO is forwarded unchecked, the same key GetWorkOrder uses.
                return new AutoScale.DAL.PELBENOR.Manual.D_WorkOrder().GetWorkOrderSchedule(ScaleNO);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


    }
}
