/*
 * Business-layer front for report queries: weighing and fractional weighing records, alarm log,
 * recheck records, main-material records and storage, mixer parameters and step data, barcode
 * prints and the operation log. Every method creates a new D_Reports, passes its filters through
 * unchanged and returns the DataTable it gets back. Nothing is filtered, validated or cached here,
 * and each catch block only rethrows with the original stack trace.
 */
using System;

using AutoScale.DAL.BELLATIA;
using System.Data;

namespace AutoScale.BLL.BELLATIA
{
    /// <summary>
    /// Stateless, so its methods can be called in any order from separate screens without sharing
    /// anything.
    /// </summary>
    public class B_Reports
    {
        #region -----报表-报表查询-称量记录/分称量记录----

        /// <summary>
        /// 获取称量记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetWeighingRecord(string WorkOrderNo, DateTime? FromTime, DateTime? ToTime, string FormulaCode, bool NotShowRubber)
        {
            try
            {
                // FromTime and ToTime are nullable here, unlike in most other report queries, and
                // a null is forwarded as null. How a missing bound limits the query is left to
                // D_Reports.
                return new D_Reports().GetWeighingRecord(WorkOrderNo, FromTime, ToTime, FormulaCode, NotShowRubber);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取分称量记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetFractionalWeighingRecord(string WorkOrderNo, DateTime? FromTime, DateTime? ToTime, string FormulaCode, bool NotShowRubber)
        {
            try
            {
                // Takes the same five filters as GetWeighingRecord, in the same order, so one set
                // of inputs can feed both queries.
                return new D_Reports().GetFractionalWeighingRecord(WorkOrderNo, FromTime, ToTime, FormulaCode, NotShowRubber);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region -----报表-报表查询-报警日志----
        /// <summary>
        /// 获取报警日志
        /// </summary>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <param name="AlarmGroup"></param>
        /// <returns></returns>
        public DataTable GetAlarmLog(DateTime DateFrom, DateTime DateTo, string AlarmGroup)
        {
            try
            {
                // Both dates are required values. Nothing here checks that DateFrom is not after
                // DateTo, so an inverted range reaches the data layer as is.
                return new D_Reports().GetAlarmLog(DateFrom, DateTo, AlarmGroup);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region -----报表-报表查询-秤量复核----

        /// <summary>
        /// 获取复秤记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetWeighingRecheckRecord(string WorkOrderNo, DateTime FromTime, DateTime ToTime, string FormulaCode)
        {
            try
            {
                return new D_Reports().GetWeighingRecheckRecord(WorkOrderNo, FromTime, ToTime, FormulaCode);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region -----报表-报表查询-主材料----

        /// <summary>
        /// 获取主材料记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetMainMaterialRecord(DateTime FromTime, DateTime ToTime, int iType, string MaterialNo)
        {
            try
            {
                // iType is an int forwarded without any range check, and its meaning is defined by
                // D_Reports.
                return new D_Reports().GetMainMaterialRecord(FromTime, ToTime, iType, MaterialNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取主材料仓储
        /// </summary>
        /// <returns></returns>
        public DataTable GetMaterialStoring()
        {
            try
            {
                return new D_Reports().GetMaterialStoring();
            }
            catch
            {
                throw;
            }
        } 

        #endregion

        #region -----报表-报表查询-密炼参数记录----
        /// <summary>
        ///  获取密炼参数记录
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        /// <returns></returns>
        public DataTable GetTRS_Parameter(string WorkOrderNo, int Batch)
        {
            try
            {
                // Parameter and step data are both looked up by work-order number plus batch, the
                // same pair that B_Process.DeletePossibleProcessRemains takes.
                return new D_Reports().GetTRS_Parameter(WorkOrderNo, Batch);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetTRS_StepData(string WorkOrderNo, int Batch)
        {
            try
            {
                return new D_Reports().GetTRS_StepData(WorkOrderNo, Batch);
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region -----报表-报表查询-密炼条码打印记录----

        /// <summary>
        /// 获取密炼条码打印记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetPrintBarcode(string WorkOrderNo, DateTime FromTime, DateTime ToTime, string FormulaCode)
        {
            try
            {
                return new D_Reports().GetPrintBarcode(WorkOrderNo, FromTime, ToTime, FormulaCode);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region -----报表-报表查询-操作日志----
        /// <summary>
        /// The filters are forwarded positionally, and Operator, OperatingForm and OperatingType
        /// are all strings while From and To are both DateTime. A swapped argument at the call site
        /// would therefore compile and silently change the query.
        /// </summary>
        public DataTable GetOperationLog(string Operator, DateTime From, DateTime To,string OperatingForm,string OperatingType)
        {
            try
            {
                return new D_Reports().GetOperationLog(Operator,  From,  To, OperatingForm, OperatingType);
            }
            catch (Exception)
            {
                // A catch of Exception with a bare throw behaves the same as the untyped catch
                // blocks above.
                throw;
            }

        } 

        #endregion
    }
}
