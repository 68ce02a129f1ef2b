/*
 * Passes report queries and batch-parameter edits from the forms to one D_BatchReport object and
 * returns its results unchanged. Each method wraps its call in a try whose catch only rethrows, so
 * data-layer exceptions reach the caller as raised. ReportsModel carries the filter for the report
 * queries. GetParamView, SaveParamView and DeleteParamView are keyed by a work order number and a
 * batch.
 */
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;


namespace AutoScale.BLL.Forms
{
    public class B_BatchReport
    {
        /// <summary>
        /// Created once per B_BatchReport and reused by every method, so all calls on one instance
        /// go through the same data-layer object.
        /// </summary>
        D_BatchReport db = new D_BatchReport();

        public DataTable GetFormula()
        {
            try
            {
                return db.GetFormula();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkOrder(ReportsModel rm)
        {
            try
            {
                return db.GetWorkOrder(rm);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetCompletedBatch(ReportsModel rm)
        {
            try
            {
                return db.GetCompletedBatch(rm);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetWeighingRecord(ReportsModel rm)
        {
            try
            {
                return db.GetWeighingRecord(rm);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetAlarmMsg(ReportsModel rm)
        {
            try
            {
                return db.GetAlarmMsg(rm);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetTraceData(ReportsModel rm)
        {
            try
            {
                return db.GetTraceData(rm);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetWorkOrderFormula(ReportsModel rm)
        {
            try
            {
                return db.GetWorkOrderFormula(rm);
            }
            catch
            {
                throw;
            }
        }
        public bool Export(string pSaveToFilePath, DataTable pSourceDt)
        {
            try
            {
                // Writes pSourceDt to pSaveToFilePath through the data layer and returns its
                // success flag as is. The path and the table are not checked here.
                return db.Export(pSaveToFilePath, pSourceDt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Parameters of one batch of a work order.
        /// </summary>
        public DataTable GetParamView(string WorkOrderNo, int Batch)
        {
            try
            {
                // WorkOrderNo and Batch are forwarded unchanged, with no check for an empty order
                // number or a non-positive batch.
                return db.GetParamView(WorkOrderNo, Batch);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves the rows of dt that differ from dtOld.
        /// </summary>
        public void SaveParamView(DataTable dtOld, DataTable dt)
        {
            try
            {
                // Both tables go down untouched in one call. No row comparison is made in this
                // layer.
                db.SaveParamView(dtOld, dt);
            }
            catch
            {
                throw;
            }
        }

        public void DeleteParamView(string WorkOrderNo, int Batch)
        {
            try
            {
                // Deletes by the same work order and batch key that GetParamView reads with.
                db.DeleteParamView(WorkOrderNo, Batch);
            }
            catch
            {
                throw;
            }
        }
    }
}
