/*
 * Forwards work-order queries and changes from the forms screens to a data-layer object created
 * for each call, so the class holds no state. Supported operations include creating, listing,
 * editing, sorting, ending, deleting, exporting and importing orders. Most methods pass data-layer
 * exceptions up to the caller. UpdateWorkOrderState turns a failure into false instead, and
 * BucketStockWorkOrder runs its update on a background worker and ignores failures. The check
 * methods CanBeDeleteWorkOrder, CanBeModifyTargetBatchNum, isTargetBatchNumOK and
 * CanBeEndWorkOrder only report. Nothing here calls them before DeleteWorkOrder, UpdateWorkOrder
 * or EndWorkOrder, so any such check is the caller's job.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;

namespace AutoScale.BLL.Forms
{
    /// <summary>
    /// Work-order operations for the forms screens. UpdateFinishBatchNum is the only method here
    /// that uses the BELLATIA data layer instead of Forms.
    /// </summary>
    public class B_WorkOrder
    {
        /// <summary>
        /// FGUID is passed as given; this layer does no null or empty check.
        /// </summary>
        public DataTable GetFormulaEntry(string FGUID)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().GetFormulaEntry(FGUID);
            }
            catch
            {
                // A bare throw passes the data-layer exception up with its original stack trace;
                // most methods in this class use the same pattern.
                throw;
            }
        }

        /// <summary>
        /// 添加工单
        /// </summary>
        /// <param name="wom"></param>
        public void AddWorkOrder(AutoScale.Model.WorkOrderModel wom)
        {
            try
            {
                new AutoScale.DAL.Forms.D_WorkOrder().AddWorkOrder(wom);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加工单
        /// </summary>
        /// <param name="WOGUID"></param>
        public bool AddMESWorkOrder(string WOGUID, bool isExecuteIFUploadTasks=true)
        {
            try
            {
                // The boolean is the data layer's own result; isExecuteIFUploadTasks defaults to
                // true when omitted.
                return new AutoScale.DAL.Forms.D_WorkOrder().AddMESWorkOrder(WOGUID, isExecuteIFUploadTasks);
            }
            catch
            {
                throw;
            }
        }

        
        /// <summary>
        /// 获得工单
        /// </summary>
        /// <param name="ProductNo"></param>
        /// <param name="DateF"></param>
        /// <param name="dateT"></param>
        /// <param name="ltState"></param>
        /// <param name="isDefault">是否默认显示已下达,生产中,已暂停</param>
        /// <returns></returns>
        public DataTable GetWorkOrder(string ProductNo
             ,DateTime? DateF
             ,DateTime? dateT
             , List<string> ltState, bool isDefault)
        {
            try
            {
                // Both date bounds are nullable and go through unchanged along with ltState and
                // isDefault, so how a missing bound or an empty state list affects the rows is
                // settled in the data layer.
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrder(ProductNo, DateF, dateT, ltState, isDefault);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断工单是否能删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool CanBeDeleteWorkOrder(string ID)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().CanBeDeleteWorkOrder(ID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除工单
        /// </summary>
        /// <param name="ID"></param>
        public void DeleteWorkOrder(string ID)
        {
            try
            {
                // DeleteWorkOrder does not call CanBeDeleteWorkOrder itself; a caller that needs
                // the check must make it first.
                new AutoScale.DAL.Forms.D_WorkOrder().DeleteWorkOrder(ID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 能否修改目标批次数
        /// </summary>
        /// <param name="wom"></param>
        /// <returns></returns>
        public int CanBeModifyTargetBatchNum(AutoScale.Model.WorkOrderModel wom)
        {
            try
            {
                // Returns an int rather than a bool; the data layer's code comes back without
                // interpretation here.
                return new AutoScale.DAL.Forms.D_WorkOrder().CanBeModifyTargetBatchNum(wom);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 目标批次数值是否正常
        /// </summary>
        /// <param name="wom"></param>
        /// <returns></returns>
        public bool isTargetBatchNumOK(AutoScale.Model.WorkOrderModel wom)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().isTargetBatchNumOK(wom);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新工单
        /// </summary>
        /// <param name="wom"></param>
        public void UpdateWorkOrder(AutoScale.Model.WorkOrderModel wom)
        {
            try
            {
                // This method calls neither CanBeModifyTargetBatchNum nor isTargetBatchNumOK, so
                // any validation of the target batch count has to happen before it.
                new AutoScale.DAL.Forms.D_WorkOrder().UpdateWorkOrder(wom);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新工单
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        public bool UpdateMESWorkOrder(string WorkOrderNo, bool isExecuteIFUploadTasks=true)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().UpdateMESWorkOrder(WorkOrderNo, isExecuteIFUploadTasks);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 当前投料批次数+1
        /// </summary>
        /// <param name="wom"></param>
        public void UpdateFinishBatchNum(AutoScale.Model.WorkOrderModel wom)
        {
            try
            {
                // Uses DAL.BELLATIA.D_WorkOrder, not the Forms data layer used by every other method in
                // this class.
                new AutoScale.DAL.BELLATIA.D_WorkOrder().UpdateFinishBatchNum(wom);

            }
            catch
            {
                throw;
            }
        }

        public void UpdateWorkOrderSort(int id1,int id2,int SortID1,int SortID2)
        {
            try
            {
                // The four values are forwarded in this order, so the caller must keep id1 paired
                // with SortID1 and id2 paired with SortID2.
                new AutoScale.DAL.Forms.D_WorkOrder().UpdateWorkOrderSort(id1, id2, SortID1, SortID2);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获得工单信息
        /// </summary>
        /// <returns>工单信息</returns>
        public DataSet GetWorkOrder()
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrder();
            }
            catch (Exception e)
            {
                // throw e in the DataSet getters below restarts the stack trace at this method.
                throw e;
            }
        }

        /// <summary>
        /// 获得工单信息
        /// </summary>
        /// <param name="obj">上下文参数</param>
        /// <returns>工单信息</returns>
        public DataSet GetWorkOrder(object obj)
        {
            try
            {
                // obj is forwarded untouched; its type is not checked here.
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrder(obj);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获得工单信息
        /// </summary>
        /// <param name="strWorkOrderNo">工单号</param>
        /// <returns>工单信息</returns>
        public DataSet GetWorkOrderUpdateParameter(string strWorkOrderNo)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrderUpdateParameter(strWorkOrderNo);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 获得工单信息
        /// </summary>
        /// <param name="strWorkOrderNo">工单号</param>
        /// <returns>工单信息</returns>
        public DataSet GetWorkOrderUpdateParameter(string strWorkOrderNo, object obj)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrderUpdateParameter(strWorkOrderNo, obj);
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
                // Any failure is swallowed and false is returned, so the state change did not
                // happen.
                new AutoScale.DAL.Forms.D_WorkOrder().UpdateWorkOrderState(strWorkOrderNo, OrderState);
                // True means only that the data-layer call returned without an exception; no
                // result from that call is checked.
                return true;
            }
            catch
            { 
            
            }
            return false;
        }

        /// <summary>
        /// 判断工单是否可以结束
        /// </summary>
        /// <param name="strWorkOrderNo">工单号</param>
        public bool CanBeEndWorkOrder(string strWorkOrderNo)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().CanBeEndWorkOrder(strWorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 结束工单
        /// </summary>
        /// <param name="strWorkOrderNo">工单号</param>
        public void EndWorkOrder(string strWorkOrderNo)
        {
            try
            {
                // EndWorkOrder does not call CanBeEndWorkOrder; callers that need the check run it
                // first.
                new AutoScale.DAL.Forms.D_WorkOrder().EndWorkOrder(strWorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 工单配方列表
        /// </summary>
        /// <param name="WorkOrderNo">工单号</param>
        /// <returns></returns>
        public DataTable GetWorkOrderFormula(string WorkOrderNo)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrderFormula(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 根据工单桶仓存量 增加已用投料量桶
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Flag">-1:减 1:增 </param>
        /// <returns></returns>
        public bool BucketStockWorkOrder(string WorkOrderNo, int Flag)
        {
            // The update runs on a background worker, and true is returned at once before the
            // stock change is applied, whether or not it later succeeds.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (send, args) =>
            {
                // Exceptions are caught inside DoWork, so args.Error stays null and the empty
                // completed handler has nothing to report.
                try
                {
                    // Flag is passed through as given; values other than the documented -1 and 1
                    // are not rejected here.
                    new AutoScale.DAL.Forms.D_WorkOrder().BucketStockWorkOrder(WorkOrderNo, Flag);
                }
                catch (Exception)
                { 
                
                }
            };
            bw.RunWorkerCompleted += (send, args) =>
            {
            };
            // Two quick calls for the same WorkOrderNo run on separate workers, so the order in
            // which they reach the data layer is not fixed.
            bw.RunWorkerAsync();

            return true;
        }


        /// <summary>
        /// 获取已完成工单
        /// </summary>
        /// <param name="DtFrom">时间起</param>
        /// <param name="DtTo">时间止</param>
        /// <returns></returns>
        public DataTable GetFinishedWorkOrder(DateTime DtFrom, DateTime DtTo)
        {
            try
            {
                // DtFrom and DtTo are forwarded unchanged; whether the ends of the range are
                // inclusive is decided in the data layer.
                return new AutoScale.DAL.Forms.D_WorkOrder().GetFinishedWorkOrder(DtFrom, DtTo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存删除的数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveRejectsWeight(DataTable dt, DataGridView dgv)
        {
            try
            {
                // Both the table and the grid control are forwarded; this layer reads neither of
                // them.
                new AutoScale.DAL.Forms.D_WorkOrder().SaveRejectsWeight(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 导出投料记录
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        public DataTable GetWorkOrderForExport(string WorkOrderNo)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrderForExport(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 导出投料记录
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        public DataTable GetWorkOrderForExportToMainScale(string WorkOrderNo)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrderForExportToMainScale(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 导出投料记录 - 投料库存使用记录
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        public DataTable GetWorkOrderForExport_Stock(string WorkOrderNo)
        {
            try
            {
                // Each export variant is a separate query for the same WorkOrderNo, so an export
                // that needs the base, main-scale, stock and alarm tables makes one call for each.
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrderForExport_Stock(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 导出投料记录 - 投料警报
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        public DataTable GetWorkOrderForExport_Alarm(string WorkOrderNo)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WorkOrder().GetWorkOrderForExport_Alarm(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 导入工单
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public int ImportWorkOrder(DataTable dt)
        {
            try
            {
                // The int from the data layer is returned as is; the table's columns and rows are
                // not checked before import.
                return new AutoScale.DAL.Forms.D_WorkOrder().ImportWorkOrder(dt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 配方至少一个微辅料
        /// </summary>
        /// <param name="sFormulaCode"></param>
        /// <returns></returns>
        public bool OneMicroMaterialatLeast(string sFormulaCode)
        {
            try
            {
                // Nothing is cached, so each call creates a new data-layer object and asks again
                // for the given formula code.
                return new AutoScale.DAL.Forms.D_WorkOrder().OneMicroMaterialatLeast(sFormulaCode);
            }
            catch
            {
                throw;
            }
        }
    }
}
