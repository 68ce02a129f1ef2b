using System.Collections.Generic;
using System.Data;

namespace AutoScale.BLL.PELBENOR.Manual
{
    /// <summary>
    /// PELBENOR manual barcode scanning, a mirror of the ManualPC version against the PELBENOR data layer.
    /// </summary>
    public class B_BarcodeScan
    {
        /// <summary>
        /// One data-layer instance per object, shared by all calls.
        /// </summary>
        AutoScale.DAL.PELBENOR.Manual.D_BarcodeScan db = new AutoScale.DAL.PELBENOR.Manual.D_BarcodeScan();

        /// <summary>
        /// 检查条码
        /// </summary>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public DataTable CheckBarcode(string Barcode)
        {
            try
            {
                return db.CheckBarcode(Barcode);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查配方码
        /// </summary>
        /// <param name="Barcode">条码</param>
        /// <param name="FormulaType">配方类型: 1：主机皮带秤工单; 2：串口皮带秤; 3：主机插板扫码枪; 4：串口插板扫码枪工单</param>
        /// <returns></returns>
        public DataSet CheckFormulaCode(string Barcode, string FormulaType)
        {
            try
            {
                // FormulaType takes the codes 1 to 4 in the summary, passed as a string.
                return db.CheckFormulaCode(Barcode, FormulaType);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加投料记录
        /// </summary>
        /// <param name="FormulaCode"></param>
        /// <param name="WaterWT">投料传感器重量</param>
        /// <param name="ltBarcode"></param>
        public void AddFeedinData(string FormulaCode, decimal WaterWT, List<string> ltBarcode, string FormulaType)
        {
            try
            {
                // WaterWT is the sensor weight, and all scanned barcodes are sent in one call.
                db.AddFeedinData(FormulaCode, WaterWT, ltBarcode, FormulaType);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 去物料条码表里拿部品名称
        /// </summary>
        /// <param name="PartNo">部品编码</param>
        /// <returns></returns>
        public string GetCommonBarcodePartName(string PartNo)
        {
            try
            {
                return db.GetCommonBarcodePartName(PartNo);
            }
            catch
            {
                throw;
            }
        }

    }
}
