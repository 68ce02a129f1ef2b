/*
 * Supplies the data-collection report: the work-order list, the batches and formula number and
 * name for a work order, recorded curve values for an attribute within one batch, and
 * constant-temperature times. Each query goes through a new D_Rpt_DataCollection, and errors are
 * rethrown. Work order and batch are passed as strings, so no numeric check happens in this layer.
 */
using System.Data;
//
using AutoScale.DAL.Forms;


namespace AutoScale.BLL.Forms
{
    public class B_Rpt_DataCollection
    {
        public DataTable GetWorkOrder()
        {
            try
            {
                return new D_Rpt_DataCollection().GetWorkOrder();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetBatch(string sWorkOrderNo)
        {
            try
            {
                return new D_Rpt_DataCollection().GetBatch(sWorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetFormulaNoAndName(string sWorkOrderNo)
        {
            try
            {
                return new D_Rpt_DataCollection().GetFormulaNoAndName(sWorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// isuserMysql defaults to false and is forwarded, together with the three strings,
        /// unchanged to D_Rpt_DataCollection.GetCurveValues.
        /// </summary>
        public DataTable GetCurveValues(string sAttributeID, string WorkOrderNo,string Batch,bool isuserMysql=false)
        {
            try
            {
                return new D_Rpt_DataCollection().GetCurveValues(sAttributeID, WorkOrderNo, Batch, isuserMysql);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// This method and GetConstantTemperatureSettingTime below take the same work order and
        /// batch pair, and they differ only in which data-layer query they call.
        /// </summary>
        public DataTable GetConstantTemperatureTime(string WorkOrderNo, string Batch)
        {
            try
            {
                return new D_Rpt_DataCollection().GetConstantTemperatureTime(WorkOrderNo, Batch);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetConstantTemperatureSettingTime(string WorkOrderNo, string Batch)
        {
            try
            {
                return new D_Rpt_DataCollection().GetConstantTemperatureSettingTime(WorkOrderNo, Batch);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Both work order numbers go to a single data-layer call, and one DataTable comes back.
        /// </summary>
        public DataTable GetFormulaNoByWorkOrderNo(string WorkOrderNo1, string WorkOrderNo2)
        {
            try
            {
                return new D_Rpt_DataCollection().GetFormulaNoByWorkOrderNo(WorkOrderNo1, WorkOrderNo2);
            }
            catch
            {
                throw;
            }
        }
    }
}
