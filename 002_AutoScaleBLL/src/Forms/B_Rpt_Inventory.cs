/*
 * Returns the inventory report rows for a date range from a new D_Rpt_Inventory, rethrowing any
 * exception.
 */
using System;
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_Rpt_Inventory
    {
        /// <summary>
        /// 获取DataTable
        /// </summary>
        /// <param name="DateFrom">开始时间</param>
        /// <param name="DateTo">结束时间</param>
        /// <returns>DataTable</returns>
        public DataTable GetInventory(DateTime DateFrom, DateTime DateTo)
        {
            try
            {
                // Nothing checks that DateFrom comes before DateTo.
                return new D_Rpt_Inventory().GetInventory(DateFrom, DateTo);
            }
            catch
            {
                throw;
            }
        }
    }
}
