/*
 * Passes the request for checkers to a D_Operator data-access object and returns its DataTable
 * unchanged.
 */
using Common;
using AutoScale.BLL;
using AutoScale.Model;
using AutoScale.DAL;
using AutoScale.DAL.Forms;
using System.Data;

namespace AutoScale.BLL.Forms
{
    public class B_Operator
    {
        /// <summary>
        /// Created once per B_Operator and reused by each call.
        /// </summary>
        D_Operator dop = new D_Operator();

        public B_Operator()
        {

        }
        public DataTable GetCheckers()
        {
            try
            {
                return dop.GetCheckers();
            }
            catch
            {
                // Rethrows with the original stack trace.
                throw;
            }
        }
    }
}
