/*
 * Business layer for materials (parts), tanks, machines and buckets. Each method creates a new
 * D_MaterialAndTanks, forwards its arguments and returns the DataTable, DataSet or bool that the
 * data layer produces. AddParts does no duplicate check of its own, so isPartNoExisting is the
 * separate check for that, and CanBeDelete is the separate check before a part is removed. Every
 * catch block rethrows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AutoScale.DAL.BELLATIA;
using AutoScale.Model.BELLATIA;
using AutoScale.Model.XML;
using System.Windows.Forms;
using AutoScale.Model;

namespace AutoScale.BLL.BELLATIA
{
    public class B_MaterialAndTanks
    {
        /// <summary>
        /// listPartClass is handed over as it is, and how an empty list affects the result is
        /// decided in D_MaterialAndTanks.
        /// </summary>
        public DataTable GetMaterials(List<string> listPartClass)
        {
            try
            {
                return new D_MaterialAndTanks().GetMaterials(listPartClass);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查此物料料号是否已存在
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public bool isPartNoExisting(PartsModel pm)
        {
            try
            {
                return new D_MaterialAndTanks().isPartNoExisting( pm);
            }
            catch
            {
                throw;
            }
        }

        public void AddParts(PartsModel pm)
        {
            try
            {
                new D_MaterialAndTanks().AddParts( pm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Takes both the edited DataTable and its grid, and passes them together to
        /// D_MaterialAndTanks.SaveParts.
        /// </summary>
        public void SaveParts(DataTable dt, DataGridView dgv)
        {
            try
            {
                new D_MaterialAndTanks().SaveParts(dt,dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// sID and sBucketGroup are strings here and are not parsed or checked before the update.
        /// </summary>
        public void UpdateBucketGroup(string sID,string sBucketGroup)
        {
            try
            {
                new D_MaterialAndTanks().UpdateBucketGroup(sID,sBucketGroup);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// TankID and MaterialNo are forwarded unchanged, with no check in this layer that either
        /// exists.
        /// </summary>
        public void UpdateTanksMaterial(string TankID,string MaterialNo)
        {
            try
            {
                new D_MaterialAndTanks().UpdateTanksMaterial(TankID, MaterialNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查某物料料号是否可以删除
        /// FormulaEntry已经彻底删除数据，所以依据历史生产数据删除Parts
        /// </summary>
        /// <param name="PartNo"></param>
        /// <returns></returns>
        public bool CanBeDelete(string PartNo)
        {
            try
            {
                return new D_MaterialAndTanks().CanBeDelete(PartNo);
                
            }
            catch
            {
                throw;
            }
        }

        #region 修改设备
        /// <summary>
        /// 修改设备
        /// </summary>
        /// <returns></returns>
        public DataTable GetMachines()
        {
            try
            {
                return new D_MaterialAndTanks().GetMachines();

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
                return new D_MaterialAndTanks().GetBuckets();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The whole BucketsModel is passed on. The result is a DataSet, so it can hold more than
        /// one table.
        /// </summary>
        public DataSet GetMaterialQty(BucketsModel bucketModel)
        {
            try
            {
                return new D_MaterialAndTanks().GetMaterialQty(bucketModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
        /// <summary>
        /// Takes no filter arguments and returns the DataSet built by
        /// D_MaterialAndTanks.GetMaterialStock.
        /// </summary>
        public DataSet GetMaterialStock()
        {
            try
            {
                return new D_MaterialAndTanks().GetMaterialStock();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
