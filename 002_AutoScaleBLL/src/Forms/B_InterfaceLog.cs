/*
 * Fetches interface log rows for the filter in interfaceLogModel through one D_InterfaceLog held
 * for the life of this object.
 */
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;


namespace AutoScale.BLL.Forms
{
    public class B_InterfaceLog
    {
        /// <summary>
        /// Shared by every call on this instance.
        /// </summary>
        D_InterfaceLog dm = new D_InterfaceLog();

        public DataTable GetInterfaceLog(InterfaceLogModel interfaceLogModel)
        {
            try
            {
                return dm.GetInterfaceLog(interfaceLogModel);
            }
            catch
            {
                throw;
            }
        }

    }
}
