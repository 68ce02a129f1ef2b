/*
 * Reads, updates, deletes and resets machine VAT parameter records through D_MachineVATParameters.
 * Both update overloads first write the parameters and then remove the speed auto-flow history for
 * the same ChannelNo, so history recorded under the old parameters does not remain. Deleting or
 * resetting parameters leaves that history in place.
 */
using System;
using AutoScale.DAL.Forms;
using AutoScale.Model;
using System.Data;

namespace AutoScale.BLL.Forms
{
    public class B_MachineVATParameters
    {
        D_MachineVATParameters dm = new D_MachineVATParameters();
        public DataTable GetMachineVATParameters()
        {
            try
            {
                return dm.GetMachineVATParameters();
            }
            catch
            {
                throw;
            }
        }
        public void UpdateMachineVATParameters(MachineVATParametersModel mp)
        {
            try
            {
                // A new data object is built here and another for the history delete; the dm field
                // is used only by GetMachineVATParameters.
                D_MachineVATParameters dm = new D_MachineVATParameters();
                // If this update throws, the history delete below never runs, so the history is
                // kept whenever the save fails.
                dm.UpdateMachineVATParameters(mp);
                new D_MachineVATParameters().deletetSpeedAutoFlowHistory(mp.ChannelNo);
            }
            catch
            {
                throw;
            }
        }

        public void UpdateMachineVATParameters(MachineVATParametersModel mp,bool bfre)
        {
            try
            {
                D_MachineVATParameters dm = new D_MachineVATParameters();
                // bfre is passed straight through to the data layer; the history is then cleared
                // exactly as in the overload without it.
                dm.UpdateMachineVATParameters(mp,bfre);
                new D_MachineVATParameters().deletetSpeedAutoFlowHistory(mp.ChannelNo);
            }
            catch
            {
                throw;
            }
        }

        public void DeleteMachineVATParameters(MachineVATParametersModel mp)
        {
            try
            {
                D_MachineVATParameters dm = new D_MachineVATParameters();
                
                dm.DeleteMachineVATParameters(mp);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public bool select(MachineVATParametersModel ma)
        {
            D_MachineVATParameters dm = new D_MachineVATParameters();
           return dm.select(ma);
        }
        public DataTable ResetVATParameters(MachineVATParametersModel mp)
        {
            try
            {
                D_MachineVATParameters dm = new D_MachineVATParameters();
                return dm.ResetVATParameters(mp);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
