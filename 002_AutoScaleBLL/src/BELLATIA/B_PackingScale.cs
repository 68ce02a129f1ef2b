/*
 * Business layer for the packing scale and single-scale MES exchange. It covers adding packing
 * records, finding the work order a packing run belongs to, the mixer schedule, completion checks,
 * uploading packing data, and pushing working state or order info for MES. Each method forwards
 * its arguments to a new D_PackingScale and rethrows any error. The three GetPackingWorkOrder
 * queries cover different cases of completed batches against boxes, and this class leaves the
 * choice among them to the caller.
 */
using System.Data;
using AutoScale.DAL.BELLATIA;
using AutoScale.Model.BELLATIA;
//
using Common;

namespace AutoScale.BLL.BELLATIA
{
    public class B_PackingScale
    {
        #region 包装上下料
        public DataTable AddPackingList(string WorkOrderNo, decimal PackingWeight)
        {
            try
            {
                // PackingWeight is a decimal passed unchanged, and the returned DataTable is
                // whatever D_PackingScale.AddPackingList produces.
                return new D_PackingScale().AddPackingList(WorkOrderNo, PackingWeight);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查找对应订单，已完成批数+装箱数<=生产箱数
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <returns></returns>
        public DataTable GetPackingWorkOrder1(string WorkOrderNo)
        {
            try
            {
                return new D_PackingScale().GetPackingWorkOrder1(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查找对应订单，已完成批数<生产箱数，已完成批数+装箱数>生产箱数
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <returns></returns>
        public DataTable GetPackingWorkOrder2(string WorkOrderNo)
        {
            try
            {
                return new D_PackingScale().GetPackingWorkOrder2(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 包装秤里，虚拟订单，已完成批数<目标批数，装箱订单未完成
        /// </summary>
        /// <returns></returns>
        public DataTable GetPackingWorkOrder3()
        {
            try
            {
                return new D_PackingScale().GetPackingWorkOrder3();
            }
            catch
            {
                throw;
            }
        }

        #region 混炼订单
        /// <summary>
        /// 先混炼，后包装
        /// 混炼订单按照SortID升序排列
        /// </summary>
        /// <returns></returns>
        public DataTable GetMixerWorkOrderSchedule()
        {
            try
            {
                return new D_PackingScale().GetMixerWorkOrderSchedule();
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// The completion rule is applied in D_PackingScale, and this method returns its bool as it
        /// is.
        /// </summary>
        public bool IsWorkOrderCompleted(string WorkOrderNo)
        {
            try
            {
                return new D_PackingScale().IsWorkOrderCompleted(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        //向MES发送/上传包装信息
        public void UploadPackingList()
        {
            try
            {
                // Takes no arguments, so what gets uploaded is selected entirely inside
                // D_PackingScale.
                new D_PackingScale().UploadPackingList();
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 单秤
        /// <summary>
        /// All five values, including Batches, Plan and Achieve, are strings and are forwarded
        /// without parsing or range checks.
        /// </summary>
        public void UpdateWorkingStateForMES(string WorkOrderNo, string ProductNo, string Batches, string Plan, string Achieve)
        {
            try
            {
                new D_PackingScale().UpdateWorkingStateForMES(WorkOrderNo, ProductNo, Batches, Plan, Achieve);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Weight and Batch arrive as strings and are passed on unchanged, along with MaterialNo
        /// and MachineType.
        /// </summary>
        public void UpdateWorkOrderInfoForMES(string MaterialNo, string Weight, string Batch, string MachineType)
        {
            try
            {
                new D_PackingScale().UpdateWorkOrderInfoForMES(MaterialNo, Weight, Batch, MachineType);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
