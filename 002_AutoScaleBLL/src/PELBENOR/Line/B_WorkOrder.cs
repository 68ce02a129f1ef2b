/*
 * Reads and updates PELBENOR line work orders. It fetches the current or changed order and the
 * schedule by line number, and records completed batches and state. It also gets batch codes,
 * updates packing counts and barcodes, and stores collected data and check-weight records. Every
 * call builds a new DAL.PELBENOR.Line.D_WorkOrder, so no state is kept here and results pass back
 * unchanged. Most methods rethrow with throw e, which restarts the stack trace;
 * AddCheckWeightRecord uses a bare throw, which keeps it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AutoScale.Model.PELBENOR.Line;
using AutoScale.DAL.PELBENOR;

namespace AutoScale.BLL.PELBENOR.Line
{
    /// <summary>
    /// PELBENOR line work-order access, keyed mostly by line number.
    /// </summary>
    public class B_WorkOrder
    {
        /// <summary>
        /// 获得工单信息
        /// </summary>
        /// <returns>工单信息</returns>
        public DataSet GetWorkOrder(string LineNO)
        {
            try
            {
                return new DAL.PELBENOR.Line.D_WorkOrder().GetWorkOrder(LineNO);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获得改变启动的工单信息
        /// </summary>
        /// <returns>工单信息</returns>
        public DataSet GetUpdatedWorkOrder(string LineNO,string workOrderNo)
        {
            try
            {
                // Both LineNO and workOrderNo are strings forwarded unchanged; the data layer
                // decides which orders count as changed.
                return new DAL.PELBENOR.Line.D_WorkOrder().GetUpdatedWorkOrder(LineNO,workOrderNo);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool UpdateWorkOrderCompleteBatch(WorkOrderModel workOrderModel)
        {
            try
            {
                return new DAL.PELBENOR.Line.D_WorkOrder().UpdateWorkOrderCompleteBatch(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            try
            {
                return new DAL.PELBENOR.Line.D_WorkOrder().UpdateWorkOrderState(workOrderModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        public DataSet GetWorkOrderSchedule(string LineNO)
        {
            try
            {
                return new DAL.PELBENOR.Line.D_WorkOrder().GetWorkOrderSchedule(LineNO);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public int GetWorkOrderBatchCode(WorkOrderBatchCodeModel workOrderBatchCodeModel)
        {
            try
            {
                // The int result is built by the data layer from the model passed in, and is not
                // interpreted here.
                return new DAL.PELBENOR.Line.D_WorkOrder().GetWorkOrderBatchCode(workOrderBatchCodeModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool AddDataCollection(List<AutoScale.Model.PELBENOR.Line.DataCollectionModel> listDataCollectionModels)
        {
            try
            {
                // The whole list goes to the data layer in one call, with no null or empty check
                // here.
                return new DAL.PELBENOR.Line.D_WorkOrder().AddDataCollection(listDataCollectionModels);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public int UpdatePackingNum(int WorkOrderID, int LineNo, int MachineType)
        {
            try
            {
                // All three ints are forwarded in this order; LineNo is an int here, while the
                // read methods take LineNO as a string.
                return new DAL.PELBENOR.Line.D_WorkOrder().UpdatePackingNum(WorkOrderID, LineNo, MachineType);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool AddPackingBarcode(AutoScale.Model.PELBENOR.Line.PackingBarcodeModel packingBarcodeModel, int WorkOrderID, int LineNo, int MachineType)
        {
            try
            {
                // Takes the same three ints as UpdatePackingNum, plus the barcode model, and
                // forwards them in that order.
                return new DAL.PELBENOR.Line.D_WorkOrder().AddPackingBarcode(packingBarcodeModel, WorkOrderID,  LineNo, MachineType);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        public int UpdateWorkOrderParamChange(int LineNo)
        {
            try
            {
                // Keyed only by the int LineNo; the int result comes back unchanged.
                return new DAL.PELBENOR.Line.D_WorkOrder().UpdateWorkOrderParamChange(LineNo);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void AddCheckWeightRecord(List<CheckWeightValue> ltcwv)
        {
            try
            {
                new DAL.PELBENOR.Line.D_WorkOrder().AddCheckWeightRecord( ltcwv);
            }
            catch
            {
                // A bare throw keeps the data layer's stack trace, unlike the throw e used
                // elsewhere in this class.
                throw;
            }
        }


    }
}
