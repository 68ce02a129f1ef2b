using System;
using System.Data;
using System.Data.SqlClient;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// Work orders of the station: the work-order data access of BELLATIA.D_WorkOrder, with the
    /// current work order of Manual.D_WorkOrder and the MES upload tasks.
    /// </summary>
    public class D_WorkOrder : BELLATIA.D_WorkOrder
    {
        /// <summary>
        /// The current work order of this machine with its formula rows.
        /// </summary>
        public DataSet GetWorkOrder()
        {
            return GetWorkOrder((object)Common.Mtd.MachineID);
        }

        /// <summary>
        /// The current work order with its formula rows; obj is the machine code (0: all rows of the first order).
        /// </summary>
        public DataSet GetWorkOrder(object obj)
        {
            return new Manual.D_WorkOrder().GetWorkOrder(Convert.ToString(obj));
        }

        /// <summary>
        /// The work orders of a product and form-date range (no range when the dates are null).
        /// </summary>
        public DataTable GetWorkOrder(string ProductNo, DateTime? DateF, DateTime? dateT, System.Collections.Generic.List<string> ltState, bool isDefault)
        {
            return GetWorkOrder(ProductNo, DateF.HasValue ? DateF.Value.ToString("yyyy-MM-dd") : null, dateT.HasValue ? dateT.Value.ToString("yyyy-MM-dd") : null, ltState, isDefault);
        }

        public DataSet GetWorkOrderUpdateParameter(string strWorkOrderNo, object obj)
        {
            return GetWorkOrderUpdateParameter(strWorkOrderNo);
        }

        /// <summary>
        /// Sets the state (2 started, 3 finished) and its time; false when no work order matched.
        /// </summary>
        public bool UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            return new Manual.D_WorkOrder().UpdateWorkOrderState(strWorkOrderNo, OrderState);
        }

        public DataTable GetFinishedWorkOrder(DateTime DtFrom, DateTime DtTo)
        {
            return GetFinishedWorkOrder(DtFrom.ToString("yyyy-MM-dd"), DtTo.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// 导出投料记录: the weighing records of the work order, batch by batch.
        /// </summary>
        public DataTable GetWorkOrderForExportToMainScale(string WorkOrderNo)
        {
            return new DB().ExecuteDataTable("select WorkOrderNo,Batch,ChannelNo,MaterialNo,WeighingValue,WeighTime from t_MFG_WeighingRecord where WorkOrderNo=@WorkOrderNo order by Batch,ChannelNo",
                CommandType.Text, new SqlParameter[] { new SqlParameter("@WorkOrderNo", WorkOrderNo ?? string.Empty) });
        }

        /// <summary>
        /// 配方至少一个微辅料: the valid formula holds at least one micro material (part class 5).
        /// </summary>
        public bool OneMicroMaterialatLeast(string sFormulaCode)
        {
            return Convert.ToInt32(new DB().ExecuteScalar(@"select COUNT(*) from t_MFG_FormulaEntry t1 join t_MFG_Formula t2 on t1.MFormulaGUID=t2.GUID
join t_BAS_Parts t3 on t3.PartNo=t1.MaterialNo and t3.PartClass=5 where t2.FormulaCode=@FormulaCode and t2.ValidFlag=1", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@FormulaCode", sFormulaCode ?? string.Empty) })) > 0;
        }

        /// <summary>
        /// 添加工单 to MES through the upload task queue.
        /// </summary>
        public bool AddMESWorkOrder(string WOGUID, bool isExecuteIFUploadTasks = true)
        {
            return QueueUploadTask("p_AddWorkOrderToMES", WOGUID, null, isExecuteIFUploadTasks);
        }

        /// <summary>
        /// 更新工单 in MES through the upload task queue.
        /// </summary>
        public bool UpdateMESWorkOrder(string WorkOrderNo, bool isExecuteIFUploadTasks = true)
        {
            return QueueUploadTask("p_UpdateWorkOrderToMES", WorkOrderNo, null, isExecuteIFUploadTasks);
        }

        /// <summary>
        /// Queues the work order's new state (2 started, 3 finished) for the MES upload task and runs the upload queue.
        /// </summary>
        public void UpdateWorkOrderStateToMES(string WorkOrderNo, int OrderState)
        {
            QueueUploadTask("p_UpdateWorkOrderStateToMES", WorkOrderNo, OrderState.ToString(), true);
        }

        internal static bool QueueUploadTask(string TaskCode, string Parameter1, string Parameter2, bool execute)
        {
            new DB().ExecuteNonQuery("INSERT INTO t_SYS_UploadTasks(TaskCode,Parameter1,Parameter2) VALUES(@TaskCode,@Parameter1,@Parameter2)", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@TaskCode", TaskCode), new SqlParameter("@Parameter1", (object)Parameter1 ?? DBNull.Value), new SqlParameter("@Parameter2", (object)Parameter2 ?? DBNull.Value) });
            if (execute)
                CommonClass.D_Mtd.ExecuteUploadTasks(TaskCode);
            return true;
        }
    }
}
