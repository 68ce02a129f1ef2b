/*
 * Passes power-off weighing record queries straight through to one data-access object and returns
 * its DataTable results unchanged, adding no filtering or checks.
 */
using System.Windows.Forms;
using System.Data;

namespace AutoScale.BLL.Forms
{
    public class B_PowerOffRecord
    {
        /// <summary>
        /// Created with each business object and shared by both query methods.
        /// </summary>
        AutoScale.DAL.Forms.D_PowerOffRecord dm = new AutoScale.DAL.Forms.D_PowerOffRecord();

        /// <summary>
        /// 取得下電秤重記錄
        /// </summary>
        public DataTable GetPowerOffRecord(string WorkOrderNo,string FormulaCode,string DateTimeFrom,string DateTimeTo)
        {
            try
            {
                return dm.GetPowerOffRecord(WorkOrderNo, FormulaCode,DateTimeFrom,DateTimeTo);
            }
            catch
            {
                // A bare throw rethrows with the original stack trace, so callers see the
                // data-layer exception as it was raised.
                throw;
            }
        }


        /// <summary>
        /// RGuid is handed unchanged to the data layer, which builds the returned table.
        /// </summary>
        public DataTable GetPowerOffWeighingRecord(string RGuid)
        {
            try
            {
                return dm.GetPowerOffWeighingRecord(RGuid);
            }
            catch
            {
                throw;
            }
        }

    }
}
