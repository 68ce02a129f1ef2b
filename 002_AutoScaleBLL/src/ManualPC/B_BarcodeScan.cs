/*
 * Checks scanned barcodes and formula codes for the PC-based manual station, records fed material
 * and looks up part names. All of this goes through one AutoScale.DAL.ManualPC.D_BarcodeScan held
 * in a field. All four methods share that instance for the life of the object, and every exception
 * is rethrown unchanged with a bare throw.
 */
using System.Collections.Generic;
using System.Data;

namespace AutoScale.BLL.ManualPC
{
    public class B_BarcodeScan
    {
        /// <summary>
        /// Created once for each B_BarcodeScan and shared by every call on that instance, unlike
        /// the weighing-record and work-order classes here, which build a new data-layer object for
        /// each call.
        /// </summary>
        AutoScale.DAL.ManualPC.D_BarcodeScan db = new AutoScale.DAL.ManualPC.D_BarcodeScan();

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
                // FormulaType is a string, so the documented type numbers must be passed as text;
                // other values are not rejected here.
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
                // ltBarcode is forwarded as given; an empty or null list is not rejected at this
                // layer.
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
