/*
 * Reads bucket barcode stock, and the barcodes of one material, through a new
 * D_BucketStockBarcodeAdd per call, rethrowing any exception unchanged.
 */
using AutoScale.DAL.Forms;
using System.Data;

namespace AutoScale.BLL.Forms
{
    public class B_BucketStockBarcodeAdd
    {
        /// <summary>
        /// 获取料罐的物料库存。
        /// </summary>
        public DataTable GetBucketStockBarcode()
        {
            try
            {
                D_BucketStockBarcodeAdd ddl = new D_BucketStockBarcodeAdd();
                return ddl.GetBucketStockBarcode();
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetMaterialBarcode(string MaterialNo)
        {
            try
            {
                D_BucketStockBarcodeAdd ddl = new D_BucketStockBarcodeAdd();
                // MaterialNo is passed through without a null or empty check.
                return ddl.GetMaterialBarcode(MaterialNo);
            }
            catch
            {
                throw;
            }
        }
    }
}
