/*
 * Business-layer pass-through for material flow data: each public method hands its arguments to
 * one D_MaterialFlow instance and returns that call's result, with no checks of its own. Errors
 * raised by the data layer are rethrown, so callers handle every failure.
 */
using System;
using System.Data;
using System.Collections.Generic;
using AutoScale.Model;
using AutoScale.DAL.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_MaterialFlow
    {
        /// <summary>
        /// One data-access object per B_MaterialFlow, created with it and used by every method
        /// below.
        /// </summary>
        D_MaterialFlow dm = new D_MaterialFlow();
        /// <summary>
        /// 料篓参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetBucketsParts()
        {
            try
            {
                // The bare throw in the catch below keeps the original stack trace, so this method
                // only forwards the call.
                return dm.GetBucketsParts();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetBucketsPart(string PartNo)
        {
            try
            {
                return dm.GetBucketsPart(PartNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 传送物料流动速度
        /// </summary>
        /// <param name="MaterialNo">物料编号</param>
        /// <param name="Speed">速度</param>
        /// <param name="SpeedType">速度类型</param>
        public void UpdateMaterialFlowSpeed(String MaterialNo, string SpeedType,decimal Speed)
        {
            try
            {
                // This overload passes separate values; the overload below passes a whole
                // MaterialFlowModel instead.
                dm.UpdateMaterialFlowSpeed(MaterialNo, SpeedType, Speed);
            }
            catch (Exception ex)
            {
                // throw ex rethrows the same exception object, but its stack trace restarts at
                // this line.
                throw ex;
            }
        }
        public void UpdateMaterialFlowSpeed(MaterialFlowModel mfm)
        {
            try
            {
                dm.UpdateMaterialFlowSpeed(mfm);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 添加料流历史信息
        /// </summary>
        /// <param name="FlowHistorys">料流历史信息</param>
        /// <returns></returns>
        public int AddFlowHistory(List<MaterialFlowHistoryModel> FlowHistorys)
        {
            try
            {
                // The int result is passed back from the data layer unchanged.
                return dm.AddFlowHistory(FlowHistorys);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}
