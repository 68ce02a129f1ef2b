/*
 * Reads work orders and schedules for a scale number and updates completed batches and state for
 * the PC-based manual station. Each call goes through a new AutoScale.DAL.ManualPC.D_WorkOrder.
 * The data layer's results are returned as they are, and any exception is rethrown with a
 * restarted stack trace.
 */
using System;
using System.Data;

namespace AutoScale.BLL.ManualPC
{
    public class B_WorkOrder
    {
        public DataSet GetWorkOrder(string ScaleNO)
        {
            try
            {
                return new AutoScale.DAL.ManualPC.D_WorkOrder().GetWorkOrder(ScaleNO);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool UpdateWorkOrderCompleteBatch(AutoScale.Model.ManualPC.WorkOrderModel workOrderModel)
        {
            try
            {
                return new AutoScale.DAL.ManualPC.D_WorkOrder().UpdateWorkOrderCompleteBatch(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool UpdateWorkOrderState(AutoScale.Model.ManualPC.WorkOrderModel workOrderModel)
        {
            try
            {
                return new AutoScale.DAL.ManualPC.D_WorkOrder().UpdateWorkOrderState(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This overload takes no arguments, so which work orders change and to what state is
        /// decided entirely by the data layer; the other overload passes a model.
        /// </summary>
        public bool UpdateWorkOrderState()
        {
            try
            {
                return new AutoScale.DAL.ManualPC.D_WorkOrder().UpdateWorkOrderState();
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
                // ScaleNO is a string forwarded unchecked, the same key GetWorkOrder uses.
                return new AutoScale.DAL.ManualPC.D_WorkOrder().GetWorkOrderSchedule(ScaleNO);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


    }
}
