/*
 * Reads bucket status and work order schedules from a new D_ManualScale per call, rethrowing any
 * exception to the caller.
 */
using System;
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;
using System.Windows.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_ManualScale
    {
         /// <summary>
        /// 获取料仓信息（返回：料仓号、物料名称、机台号、称重模式、当前重量、设备状态）
        /// </summary>
        public DataTable GetBucketsInfo()
        {
            try
            {
                return new D_ManualScale().GetBucketsInfo();
            }
            catch
            {
                throw;
            }
        }
        public DataSet GetWorkOrderSchedule(string MachineID)
        {
            try
            {
                // Returns a DataSet for the one MachineID, so the result may hold more than one
                // table.
                return new D_ManualScale().GetWorkOrderSchedule(MachineID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取机台的工单料单（机台序号、工单号、物料包数）
        /// </summary>
        public DataTable GetWOSchedule()
        {
            try
            {
                // Takes no machine filter, unlike GetWorkOrderSchedule.
                return new D_ManualScale().GetWOSchedule();
            }
            catch
            {
                throw;
            }
        }
    }
}
