/*
 * Reads and updates the parameters of one channel of a work order, keyed by WorkOrderNo and
 * ChannelNo, through a new D_ModifyParameter per call.
 */
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_ModifyParameter
    {
        public DataTable GetWorkOrderParameters(string WorkOrderNo, int ChannelNo)
        {
            try
            {
                D_ModifyParameter dmd = new D_ModifyParameter();
                return dmd.GetWorkOrderParameters(WorkOrderNo, ChannelNo);
            }
            catch
            {
                throw;
            }
        }

        public void UpdateParameters(string WorkOrderNo, int ChannelNo, FormulaEntryParamModel fepm)
        {
            try
            {
                D_ModifyParameter dmd = new D_ModifyParameter();
                // The same WorkOrderNo and ChannelNo pair used by GetWorkOrderParameters picks the
                // target. The new values come in fepm.
                dmd.UpdateParameters(WorkOrderNo, ChannelNo, fepm);
            }
            catch
            {
                throw;
            }
        }
    }
}
