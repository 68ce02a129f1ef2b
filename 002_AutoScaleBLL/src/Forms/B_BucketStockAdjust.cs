/*
 * Forwards bucket-stock reads and stock-adjustment saves to D_BucketStockAdjust. Every method
 * builds a fresh data-layer object for its one call, so no state is kept between calls. Exceptions
 * are rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using AutoScale.Model;
using AutoScale.DAL.Forms;
using System.Data;

namespace AutoScale.BLL.Forms
{
    public class B_BucketStockAdjust
    {
        /// <summary>
        /// 获取料罐的物料库存。
        /// </summary>
        public DataTable GetBucketStock()
        {
            try
            {
                D_BucketStockAdjust ddl = new D_BucketStockAdjust();
                return ddl.GetBucketStock();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存料罐库存调整。
        /// </summary>
        /// <param name="lt">料罐库存调整实体类List。</param>
        public void SaveBucketStockAdjustment(List<BucketStockAdjustmentModel> lt)
        {
            try
            {
                D_BucketStockAdjust db = new D_BucketStockAdjust();
                // The whole list goes to the data layer in a single call. A null or empty list is
                // passed on without any check.
                db.SaveBucketStockAdjustment(lt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取料罐库存调整记录。
        /// </summary>
        /// <param name="dtFrom">起始时间。</param>
        /// <param name="dtTo">终止时间。</param>
        /// <returns>料罐库存调整记录DataTable。</returns>
        public DataTable GetAdjustmentRecord(DateTime dtFrom, DateTime dtTo)
        {
            try
            {
                D_BucketStockAdjust db = new D_BucketStockAdjust();
                // dtFrom and dtTo are forwarded as given. No ordering check is made here, so a
                // reversed range reaches the query unchanged.
                return db.GetAdjustmentRecord(dtFrom, dtTo);
            }
            catch
            {
                throw;
            }
        }
         /// <summary>
        /// 获取机台料罐料库位库存物料信息。
        /// </summary>
        /// <returns>机台料罐料库位库存物料记录DataTable。</returns>
        public DataTable GetBuckStockMS()
        {
            try
            {
                D_BucketStockAdjust db = new D_BucketStockAdjust();
                // Has the same shape as GetBucketStock: one new data-layer object per call and the
                // returned table unchanged.
                return db.GetBuckStockMS();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取料罐的物料库存（BucketNo, MaterialNo, Qty）。
        /// </summary>
        public DataTable GetMaterialStock()
        {
            try
            {
                // The data-layer object is built inline and lives only for this call.
                return new D_BucketStockAdjust().GetMaterialStock();
            }
            catch
            {
                throw;
            }
        }
    }
}
