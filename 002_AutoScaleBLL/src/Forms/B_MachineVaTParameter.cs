/*
 * Wraps D_MachineVATParameter, a different data class from D_MachineVATParameters, and creates a
 * new instance in every method. Adding a template parameter or a machine first inserts the record
 * and then deletes the speed auto-flow history for its ChannelNo. The getters return the data
 * layer's DataTable or bool as given.
 */
using System;
using AutoScale.Model;
using AutoScale.DAL.Forms;
using System.Data;

namespace AutoScale.BLL.Forms
{
    public class B_MachineVaTParameter
    {
        public DataTable GetMaterialBarcodes()
        {
            D_MachineVATParameter dm =new D_MachineVATParameter();
            return dm.GetMaterialBarcodes();
        }

        public DataTable GetMachineVATTemplateParameters()
        {
            D_MachineVATParameter dm = new D_MachineVATParameter();
            return dm.GetMachineVATTemplateParameters();
        }
        public bool GetChanneNo(MachineVATParametersModel ma)
        {
            D_MachineVATParameter dm = new D_MachineVATParameter();
            return dm.GetChanneNo(ma);
        }

        public void AddMachineVATTemplateParameter(MachineVATParametersModel mp)
        {
            try
            {
                D_MachineVATParameter dm = new D_MachineVATParameter();
                dm.AddMachineVATTemplateParameter(mp);
                // Runs only after the insert succeeds; if the insert fails, the exception
                // propagates and the history stays.
                new D_MachineVATParameter().deletetSpeedAutoFlowHistory(mp.ChannelNo);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public void AddMachine(MachineVATParametersModel mp)
        {
            try
            {
                D_MachineVATParameter dm = new D_MachineVATParameter();
                dm.AddMachine(mp);
                // Same order as above: the machine is inserted first, and its channel's speed
                // history is cleared only after that insert returns.
                new D_MachineVATParameter().deletetSpeedAutoFlowHistory(mp.ChannelNo);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
