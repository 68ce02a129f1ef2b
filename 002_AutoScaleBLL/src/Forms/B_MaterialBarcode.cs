/*
 * Forwards material barcode upkeep, tank stock without a barcode, barcode import and MES barcode
 * sync to D_MaterialBarcode, with a new instance per call. IsBarcodeExsiting and
 * BarcodeCanBeDelete are separate calls from AddBarcode and DeleteBarcode, which do not run them.
 * The MES methods are keyed by MachineID or take MES barcode tables. AddMESMaterialBarcode takes
 * four tables and hands back, through an out table, the rows its notes describe as addable.
 */
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_MaterialBarcode
    {
        public DataTable GetMaterialBarcodes(MaterialBarcodeModel mbm)
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                return dmb.GetMaterialBarcodes(mbm);
            }
            catch
            {
                throw;
            }
        }

        public  bool IsBarcodeExsiting(MaterialBarcodeModel mbm)
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                // Only reports. AddBarcode does not call it, so callers check first if they need
                // the guard.
                return dmb.IsBarcodeExsiting(mbm);
            }
            catch
            {
                throw;
            }
        }

        public void AddBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                dmb.AddBarcode(mbm);
            }
            catch
            {
                throw;
            }
        }

        public bool BarcodeCanBeDelete(MaterialBarcodeModel mbm)
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                // DeleteBarcode does not call this, so the caller must make this check before
                // deleting.
                return dmb.BarcodeCanBeDelete(mbm);
            }
            catch
            {
                throw;
            }
        }

        public void DeleteBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                dmb.DeleteBarcode(mbm);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetParts()
        {
            try
            {
                D_MaterialBarcode db = new D_MaterialBarcode();
                return db.GetParts();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetTankAndMaterials()
        {
            try
            {
                D_MaterialBarcode db = new D_MaterialBarcode();
                return db.GetTankAndMaterials();
            }
            catch
            {
                throw;
            }
        }

        public void AddTankStorageWithoutBarcode(string MaterialNo, string TankNo, decimal dWt)
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                // dWt is a decimal, so the weight keeps its exact value on the way down. No range
                // check is made here.
                dmb.AddTankStorageWithoutBarcode(MaterialNo, TankNo, dWt);
            }
            catch
            {
                throw;
            }
        }

        public int ImportBarcode(DataTable dt, bool NeedCheckExpirationDate)
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                // NeedCheckExpirationDate is forwarded as given. The int result comes straight
                // from the data layer.
                return dmb.ImportBarcode(dt, NeedCheckExpirationDate);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 登录时候加载物料数据
        /// </summary>
        public DataTable GetMaterials()
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                return dmb.GetMaterials();
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetBuckets()
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                return dmb.GetBuckets();
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetMaterialBarcode()
        {
            try
            {
                D_MaterialBarcode dmb = new D_MaterialBarcode();
                return dmb.GetMaterialBarcode();
            }
            catch
            {
                throw;
            }
        }
        //添加MES物料条码
        public bool AddMESMaterialBarcode(DataTable dtMaterials, //系统物料
                                           DataTable dtBuckets,//系统仓罐
                                           DataTable dtMaterialBarcode, //料条码
                                            DataTable dtMESMaterialBarcode, //MES料条码
                                          out DataTable dtAddMaterialBarcode) //系统库可新增料条码
        {
            try
            {
                // dtAddMaterialBarcode is filled by the data-layer call in this statement. If that
                // call throws, the caller gets no result to read.
                return new D_MaterialBarcode().AddMESMaterialBarcode(dtMaterials, dtBuckets,
                                                dtMaterialBarcode, dtMESMaterialBarcode,
                                                 out dtAddMaterialBarcode); 
            }
            catch
            {
                throw;
            }
        }
        //获取机台的MES物料条码
        public DataTable GetMESMaterialBarcode(string MachineID)
        {
            try
            {
                // Returns the MES barcodes for one MachineID, with no further filtering here.
                return new D_MaterialBarcode().GetMESMaterialBarcode(MachineID);
            }
            catch
            {
                throw;
            }
        }
        //根据料仓物料更新MES物料条码
        public bool UpdateMESMaterialBarcode(string MachineID,DataTable dtAddMaterialBarcode,DataTable dtMESMaterialBarcode)
        {
            try
            {
                // For one MachineID, takes a table with the same name as AddMESMaterialBarcode's
                // out parameter, plus the MES table. The bool result is returned as is.
                return new D_MaterialBarcode().UpdateMESMaterialBarcode(MachineID,dtAddMaterialBarcode,dtMESMaterialBarcode); 
            }
            catch
            {
                throw;
            }
        }
        //删除MES物料条码
        public bool DeleteMESMaterialBarcode(string MachineID)
        {
            try
            {
                // Works on a whole machine by MachineID. No individual barcode is chosen here.
                return new D_MaterialBarcode().DeleteMESMaterialBarcode(MachineID);
            }
            catch
            {
                throw;
            }
        }
    }
}
