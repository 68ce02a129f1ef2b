/*
 * Serves weighing record reports, work order cost, stock-in and micro-material records from a new
 * D_Rpt_WeighingRecord per call. Query filters go through unchanged, and each catch rethrows to
 * the caller.
 */
using System;
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_Rpt_WeighingRecord
    {
        /// <summary>
        /// 获取称重记录
        /// </summary>
        /// <param name="WorkOrderNo">工单编号</param>
        /// <param name="FromTime">开始时间</param>
        /// <param name="ToTime">结束时间</param>
        /// <param name="dt">最出单料统计台量</param>
        public DataTable GetWeighingRecord(string WorkOrderNo, string FromTime, string ToTime, ref DataTable dt)
        {
            try
            {
                // FromTime and ToTime are strings here, unlike the DateTime ranges of the other
                // methods, so their format is whatever the data layer accepts. dt is passed by ref
                // and can be replaced or filled by the data layer alongside the returned table.
                return new D_Rpt_WeighingRecord().GetWeighingRecord(WorkOrderNo, FromTime, ToTime, ref dt);
            }
            catch
            {

                throw;
            }
        }

        //显示生产历史汇总报表
        public DataSet GetWeighingRecord2(string WorkOrderNo, DateTime FromTime, DateTime ToTime, string FormulaCode)
        {
            try
            {
                // Returns a DataSet, so the summary can span several tables. FormulaCode is a
                // further filter passed as given.
                return new D_Rpt_WeighingRecord().GetWeighingRecord2(WorkOrderNo, FromTime, ToTime,FormulaCode);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetManualWeighingRecord(DateTime FromTime, DateTime ToTime)
        {
            try
            {
                return new D_Rpt_WeighingRecord().GetManualWeighingRecord(FromTime, ToTime);
            }
            catch
            {
                throw;
            }
        }

        public DataSet GetWeighingBarcode(string batchBarcode)
        {
            try
            {
                // Looks up by batchBarcode alone and returns a DataSet.
                return new D_Rpt_WeighingRecord().GetWeighingBarcode(batchBarcode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetWordOrderCost(string WorkOrderNo)
        {
            try
            {
                return new D_Rpt_WeighingRecord().GetWordOrderCost( WorkOrderNo);
            }
            catch
            {

                throw;
            }
        }

        public DataTable GetStockInRecord(string MaterialNo,DateTime FromTime, DateTime ToTime)
        {
            try
            {
                return new D_Rpt_WeighingRecord().GetStockInRecord(MaterialNo, FromTime, ToTime);
            }
            catch
            {

                throw;
            }
        }

        public DataTable GetMicroMaterialRecord(DateTime FromTime, DateTime ToTime,int iType, string MaterialNo)
        {
            try
            {
                // iType and MaterialNo are forwarded as given. What each iType value selects is
                // set in the data layer.
                return new D_Rpt_WeighingRecord().GetMicroMaterialRecord(FromTime, ToTime, iType, MaterialNo);
            }
            catch
            {

                throw;
            }
        }
    }
}
