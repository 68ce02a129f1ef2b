/*
 * Passes flow records between callers and a single D_Flow instance. Work-order auto-flow rows are
 * added from either a DataTable or a typed list. Speed and inch flow history are written and read
 * back per channel number, and machine VAT parameters are updated. No method transforms its input:
 * each forwards its arguments and returns the data layer's result as given.
 */
using System;
using System.Collections.Generic;
using AutoScale.DAL.Forms;
using AutoScale.Model;
using Common;
using System.Data;

namespace AutoScale.BLL.Forms
{
    public class B_Flow
    {
        /// <summary>
        /// Created once per B_Flow and shared by every method, so all calls on one B_Flow go
        /// through the same data-access object.
        /// </summary>
        private D_Flow DFlow = new D_Flow();
        /// <summary>
        /// The two overloads take the same work-order records in different shapes, so a caller
        /// passes whichever form it already holds.
        /// </summary>
        public void AddWorkOrderAutoFlowModels(DataTable dt)
        {
            try
            {
               this.DFlow.AddWorkOrderAutoFlowModels(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void AddWorkOrderAutoFlowModels(List<WorkOrderAutoFlowModel> listWorkOrderAutoFlowModels)
        {
            try
            {
                this.DFlow.AddWorkOrderAutoFlowModels(listWorkOrderAutoFlowModels);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The history comes back as a DataSet, so callers read it from the set's tables rather
        /// than from a typed list.
        /// </summary>
        public DataSet GetSpeedAutoFlowHistory(string ChannelNo)
        {
            try
            {
                return this.DFlow.GetSpeedAutoFlowHistory(ChannelNo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void AddSpeedAutoFlowHistory(List<SpeedAutoFlowHistoryModel> listSpeedHistoryModels)
        {
            try
            {
                this.DFlow.AddSpeedAutoFlowHistory(listSpeedHistoryModels);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Any exception from the update is passed on to the caller, so a failed save is not
        /// silent.
        /// </summary>
        public void UpdateMachineVATParameters(MachineVATParametersModel item, bool InchH = false)
        {
            try
            {
                // InchH defaults to false and is forwarded unchanged; what it alters is decided
                // inside D_Flow.
                this.DFlow.UpdateMachineVATParameters(item, InchH);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void AddInchFlowHistory(InchFlowHistoryModel inchFlowHistoryModel)
        {
            try
            {
                this.DFlow.AddInchFlowHistory(inchFlowHistoryModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataSet GetInchFlowHistory(string ChannelNo)
        {
            try
            {
                return this.DFlow.GetInchFlowHistory(ChannelNo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
