/*
 * Extends BELLATIA.B_MainForm with database connection testing, barcode validation, bucket barcode
 * records, alarm logging, jump-queue checks and scale barcode checks, mostly by forwarding to
 * AutoScale.DAL.D_MainForm. The int IsValidBarcode overload folds the list-plus-error-number
 * result of the ref overload into a single int. The scale barcode methods first convert the
 * incoming model to the BELLATIA MaterialBarcodeModel through ToScaleBarcode, then call
 * D_MaterialBarcode. Inherited members, including the static events, remain reachable through this
 * class.
 */
using System;
using System.Collections.Generic;
using System.Data;
//
using AutoScale.Model;
using AutoScale.DAL;

namespace AutoScale.BLL
{
    public class B_MainForm : BELLATIA.B_MainForm
    {
        public void TestDBConn()
        {
            try
            {
                // The method returns nothing, so a caller learns of a problem only through an
                // exception rethrown from D_MainForm.
                new D_MainForm().TestDBConn();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// D_MainForm sets ErrorNo through ref and returns the matching records as the list, and a
        /// caller needs both to judge the scan.
        /// </summary>
        public List<BarcodeScanningModel> IsValidBarcode(string BarcodeNO, ref int ErrorNo)
        {
            try
            {
                return new D_MainForm().IsValidBarcode(BarcodeNO, ref ErrorNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// AliarmLog
        /// </summary>
        /// <param name="am"></param>
        public void AddAlarmLog(AlarmModel am)
        {
            try
            {
                new D_MainForm().AddAlarmLog(am);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 向物料桶中添加物料条码
        /// </summary>
        /// <param name="mbm"></param>
        public void AddBarcodeToBucket(MaterialBarcodeModel mbm)
        {
            try
            {
                new D_MainForm().AddBarcodeToBucket(mbm);
            }
            catch
            {
                throw;
            }
        }

        public DataTable getAMMWSSize()
        {
            try
            {
                return new D_MainForm().getAMMWSSize();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 料桶号；大于90是错误编号（见 IsValidBarcode(string, ref int)）
        /// </summary>
        public int IsValidBarcode(string BarcodeNO)
        {
            // Starts at 0, so a value left unchanged means the data layer reported no error.
            int ErrorNo = 0;
            List<BarcodeScanningModel> lt = IsValidBarcode(BarcodeNO, ref ErrorNo);
            // A nonzero ErrorNo is returned whatever the list holds. With ErrorNo 0 and an empty
            // list, the method also returns 0, the same value as "no error".
            if (ErrorNo != 0 || lt.Count == 0)
                return ErrorNo;
            // Otherwise the bucket number of the first record is returned, and any further records
            // are ignored.
            return lt[0].BucketNo;
        }

        /// <summary>
        /// 0 不合法，99 无指定料桶与材料号；其他 正确料桶号
        /// </summary>
        public int IsValidBarcode2(string BarcodeNO, string MaterialNo, ref string BucketNo)
        {
            try
            {
                // BucketNo comes back through ref as a string, separately from the int code this
                // method returns.
                return new D_MainForm().IsValidBarcode2(BarcodeNO, MaterialNo, ref BucketNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 按客户标签规则解析后的条码验证：料桶号，大于90是错误编号
        /// </summary>
        public int IsValidBarcode2(string MaterialNo, string BarcodeNO, DateTime ExpDate)
        {
            try
            {
                // Unlike the ref overload, this one takes MaterialNo first and also passes ExpDate
                // from the parsed label. No bucket number comes back through ref.
                return new D_MainForm().IsValidBarcode2(MaterialNo, BarcodeNO, ExpDate);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 向物料桶中添加按客户标签规则解析的物料条码
        /// </summary>
        public void AddBarcodeToBucket2(MaterialBarcodeModel mbm)
        {
            try
            {
                new D_MainForm().AddBarcodeToBucket2(mbm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 断开连接器时清除其配对的料桶
        /// </summary>
        public void DeleteConnectorBucketNo(int ConnectorNo)
        {
            try
            {
                new D_MainForm().DeleteConnectorBucketNo(ConnectorNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否可以插单（无生产中的工单）
        /// </summary>
        public bool CanJumpOrderQueue()
        {
            try
            {
                return new D_MainForm().CanJumpOrderQueue();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards only WorkOrderNo, and this method does not itself call CanJumpOrderQueue first.
        /// </summary>
        public void UpdateJumpState(string WorkOrderNo)
        {
            try
            {
                new D_MainForm().UpdateJumpState(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 磅秤扫码检查：条码属于该物料，按设定检查是否已用和是否过期
        /// </summary>
        public bool CheckScaleBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                // The model is converted before the call, because D_MaterialBarcode works on the
                // BELLATIA MaterialBarcodeModel type.
                return new AutoScale.DAL.BELLATIA.D_MaterialBarcode().CheckRubberScaleBarcode(ToScaleBarcode(mbm));
            }
            catch
            {
                throw;
            }
        }

        public void UpdateScaleBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                new AutoScale.DAL.BELLATIA.D_MaterialBarcode().UpdateRubberScaleBarcode(ToScaleBarcode(mbm));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a new BELLATIA model from Barcode and MaterialNo. mbm itself must not be null,
        /// since its fields are read at once.
        /// </summary>
        private static AutoScale.Model.BELLATIA.MaterialBarcodeModel ToScaleBarcode(MaterialBarcodeModel mbm)
        {
            AutoScale.Model.BELLATIA.MaterialBarcodeModel model = new AutoScale.Model.BELLATIA.MaterialBarcodeModel() { Barcode = mbm.Barcode, MaterialNo = mbm.MaterialNo };
            // With no barcodeCheckModel, rubberCheckModel is left as the model's constructor set
            // it. Otherwise Rescan and ExpirationDate are copied into a new RubberCheckModel.
            if (mbm.barcodeCheckModel != null)
                model.rubberCheckModel = new AutoScale.Model.BELLATIA.RubberCheckModel() { Rescan = mbm.barcodeCheckModel.Rescan, ExpirationDate = mbm.barcodeCheckModel.ExpirationDate };
            return model;
        }
    }
}
