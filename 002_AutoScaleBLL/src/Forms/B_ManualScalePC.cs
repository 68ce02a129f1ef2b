/*
 * Passes the production weighing lookups for buckets, a machine's work orders and the WOSchedule
 * table straight to the data layer, and returns its DataTable or DataSet unchanged. Each method
 * builds its own D_ManualScalePC, so no state is kept between calls and they can be called in any
 * order.
 */
using System;

using AutoScale.DAL.Forms;
using Common;
using AutoScale.Model;

namespace AutoScale.BLL.Forms
{
    /// <summary>
    /// 生产计量
    /// </summary>
    public class B_ManualScalePC
    {
        /// <summary>
        /// 获取筒仓列表
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetBucketsInfo()
        {
            try
            {
                // A new data-access object is made on every call, so this class holds no state of
                // its own.
                D_ManualScalePC D_MSPC = new D_ManualScalePC();
                return D_MSPC.GetBucketsInfo();
            }
            catch
            {
                // A bare throw rethrows the data layer's exception with its stack trace intact, so
                // this try block adds no handling.
                throw;
            }
        }
        #region [获取工单中物料匹配的信息]

        #region 根据中间表，通过MachineID获得工单
        /// <summary>
        /// 根据中间表，通过MachineID获得工单
        /// </summary>
        public System.Data.DataSet GetWorkOrderSchedule(string MachineID)
        {
            try
            {
                D_ManualScalePC D_MSPC = new D_ManualScalePC();                                        
                // MachineID is not checked here, so a null or empty value reaches the data layer
                // as it is.
                return D_MSPC.GetWorkOrderSchedule(MachineID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region [获取WOSchedule表数据]
        /// <summary>
        /// 获取WOSchedule表数据
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetWOSchedule()
        {
            try
            {
                D_ManualScalePC D_MSPC = new D_ManualScalePC();
                return D_MSPC.GetWOSchedule();
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #endregion
    }
}
