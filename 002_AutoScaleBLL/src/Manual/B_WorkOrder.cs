/*
 * Fetches and updates work orders for the manual scale through a new
 * AutoScale.DAL.Manual.D_WorkOrder for each call. Results come back unchanged and exceptions are
 * rethrown. UpdateWorkOrderState is overloaded: one form takes a work order number and a state,
 * the other only a machine id.
 */
using System;
using System.Data;

namespace AutoScale.BLL.Manual
{
    public class B_WorkOrder
    {
        /// <summary>
        /// 获得工单信息
        /// </summary>
        /// <returns>工单信息</returns>
        public DataSet GetWorkOrder(string MachineID)
        {
            try
            {
                return new AutoScale.DAL.Manual.D_WorkOrder().GetWorkOrder(MachineID);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 更新工单状态
        /// </summary>
        /// <param name="strWorkOrderNo">工单号</param>
        /// <param name="OrderState">工单状态</param>
        public bool UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            try
            {
                return new AutoScale.DAL.Manual.D_WorkOrder().UpdateWorkOrderState(strWorkOrderNo, OrderState);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 更新工单状态
        /// </summary>
        /// <param name="MachineID"></param>
        public bool UpdateWorkOrderState(string MachineID)
        {
            try
            {
                // Only MachineID is supplied, so which orders change and to what state is decided
                // by the data layer.
                return new AutoScale.DAL.Manual.D_WorkOrder().UpdateWorkOrderState(MachineID);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
