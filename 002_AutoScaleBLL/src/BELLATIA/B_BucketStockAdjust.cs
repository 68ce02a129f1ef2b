/*
 * Passes bucket stock reads and stock adjustment saves straight to a new D_BucketStockAdjust
 * created on each call, and rethrows any error to the caller.
 */
using System.Collections.Generic;
using System.Data;
using AutoScale.DAL.BELLATIA;
using AutoScale.Model.BELLATIA;
using AutoScale.Model.XML;
using System.Windows.Forms;
using AutoScale.Model;

namespace AutoScale.BLL.BELLATIA
{
    public class B_BucketStockAdjust
    {
        public DataTable GetBucketStock()
        {
            try
            {
                return new D_BucketStockAdjust().GetBucketStock();
            }
            catch
            {
                throw;
            }
        }

        public void SaveBucketStockAdjustment(List<BucketStockAdjustmentModel> lt)
        {
            try
            {
                // The whole adjustment list is handed over in one call, and it is not checked for
                // being empty here.
                new D_BucketStockAdjust().SaveBucketStockAdjustment( lt);
            }
            catch
            {
                throw;
            }
        }
    }
}
