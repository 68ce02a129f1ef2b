/*
 * Supplies the work order batch report. It returns work orders filtered by number, formula code
 * and an optional date range, then per-batch weighing, alarm, process and high-process records and
 * batch timing totals, plus whole-order queries for Excel export. All calls go through one
 * D_Rpt_WorkOrderBatch created with each instance, and every catch block rethrows.
 */
using System;
using System.Data;
//
using AutoScale.DAL.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_Rpt_WorkOrderBatch
    {
        /// <summary>
        /// Reused by every method, so one report object shares a single data-access instance.
        /// </summary>
        D_Rpt_WorkOrderBatch drw = new D_Rpt_WorkOrderBatch();

        /// <summary>
        /// DateFrom and DateTo are nullable and are forwarded as they are, so a null bound reaches
        /// the data layer unchanged.
        /// </summary>
        public DataTable GetWorkOrder(string WorkOrderNo, string FormulaCode, DateTime? DateFrom, DateTime? DateTo)
        {
            try
            {
                return drw.GetWorkOrder(WorkOrderNo, FormulaCode, DateFrom, DateTo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWeighingRecord(string pWorkOrderNo, int pBatch)
        {
            try
            {
                return drw.GetWeighingRecord(pWorkOrderNo, pBatch);

            }
            catch
            {
                throw;
            }
        }

        public DataTable GetAlarm(string pWorkOrderNo, int pBatch)
        {
            try
            {
                return drw.GetAlarm(pWorkOrderNo, pBatch);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetProcess(string pWorkOrderNo, int pBatch)
        {
            try
            {
                return drw.GetProcess(pWorkOrderNo, pBatch);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetHighProcess(string pWorkOrderNo, int pBatch)
        {
            try
            {
                return drw.GetHighProcess(pWorkOrderNo, pBatch);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Results come back through five ref parameters instead of a return value: start and
        /// finish time and total weight as strings, and use and mix time as ints. All of them are
        /// written by D_Rpt_WorkOrderBatch.GetBatchInfo. Any ref parameter that call leaves
        /// unassigned keeps the caller's initial value.
        /// </summary>
        public void GetBatchInfo(string pWorkOrderNo, int pBatch, ref string pStartTime, ref string pFinishTime, ref int pUseTime, ref int pMixTime, ref string pActualTotalWeight)
        {
            try
            {
                drw.GetBatchInfo(pWorkOrderNo, pBatch, ref pStartTime, ref pFinishTime, ref pUseTime, ref pMixTime, ref pActualTotalWeight);
            }
            catch
            {
                throw;
            }
        }

        #region 02.Excel用
        /// <summary>
        /// Unlike the per-batch queries above, the export queries take no batch number, only the
        /// work order number.
        /// </summary>
        public DataTable GetWeighingRecordExport(string pWorkOrderNo)
        {
            try
            {
                return drw.GetWeighingRecordExport(pWorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetAlarmExport(string pWorkOrderNo)
        {
            try
            {
                return drw.GetAlarmExport(pWorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetProcessExport(string pWorkOrderNo)
        {
            try
            {
                return drw.GetProcessExport(pWorkOrderNo);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
