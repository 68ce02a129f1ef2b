/*
 * Forwards material and bucket maintenance from the forms to D_MaterialAndBucket, building a new
 * data-layer object for each call, so nothing is shared between calls. Grid saves pass the
 * DataTable together with its DataGridView. The checks isPartNoExisting and CanBeDelete are
 * separate from the writes they guard, so callers who need them run them first. Queries return a
 * DataTable, or a DataSet for the capacity and per-machine bucket views.
 */
using System;
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;
using System.Windows.Forms;

namespace AutoScale.BLL.Forms
{
    /// <summary>
    /// B层物料和料罐用类。
    /// </summary>
    public class B_MaterialAndBucket
    {
        /// <summary>
        /// 获取物料。
        /// </summary>
        /// <returns>物料记录DataTable。</returns>
        public DataTable GetMaterials()
        {
            try
            {
                D_MaterialAndBucket dmb = new D_MaterialAndBucket();
                return dmb.GetMaterials();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断物料是否已存在。
        /// </summary>
        /// <param name="pm">物料Entity类。</param>
        /// <returns>true：已存在；false：不存在。</returns>
        public bool isPartNoExisting(PartsModel pm)
        {
            try
            {
                D_MaterialAndBucket dmb = new D_MaterialAndBucket();
                // Only reports. AddParts does not call it.
                return dmb.isPartNoExisting(pm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 增加物料。
        /// </summary>
        /// <param name="pm">物料Entity类。</param>
        public void AddParts(PartsModel pm)
        {
            try
            {
                D_MaterialAndBucket dmb = new D_MaterialAndBucket();
                // pm is forwarded as is, with no duplicate check inside this call.
                dmb.AddParts(pm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存物料。
        /// </summary>
        /// <param name="dt">增加/修改/删除之后的DataTable。</param>
        /// <param name="dgv">物料界面（主要通过DataGridView判断当前行状态）。</param>
        public void SaveParts(DataTable dt, DataGridView dgv)
        {
            try
            {
                D_MaterialAndBucket dmb = new D_MaterialAndBucket();
                // Table and grid are forwarded together in a single data-layer call.
                dmb.SaveParts(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断物料是否可以删除。
        /// </summary>
        /// <param name="PartNo">物料编号。</param>
        /// <returns>true：可以；false：不可以</returns>
        public bool CanBeDelete(string PartNo)
        {
            try
            {
                D_MaterialAndBucket dmb = new D_MaterialAndBucket();
                // Keyed by a PartNo string, while isPartNoExisting takes a PartsModel.
                return dmb.CanBeDelete(PartNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取机台。
        /// </summary>
        /// <returns>机台记录DataTable。</returns>
        public DataTable GetMachines()
        {
            try
            {
                D_MaterialAndBucket dmb = new D_MaterialAndBucket();
                return dmb.GetMachines();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取料罐。
        /// </summary>
        /// <param name="MachineID">机台号。</param>
        /// <returns>料罐记录DataTable。</returns>
        public DataTable GetBuckets(string MachineID)
        {
            try
            {
                D_MaterialAndBucket dmb = new D_MaterialAndBucket();
                // MachineID is a string here, while GetMaterialBuckets takes the machine as an
                // int.
                return dmb.GetBuckets(MachineID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取物料编号列表。
        /// </summary>
        /// <returns>物料编号列表DataTable。</returns>
        public DataTable GetPartNoList()
        {
            try
            {
                D_MaterialAndBucket dmb = new D_MaterialAndBucket();
                return dmb.GetPartNoList();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存料罐。
        /// </summary>
        /// <param name="dt">增加/修改/删除之后的DataTable。</param>
        /// <param name="dgv">料罐界面（主要通过DataGridView判断当前行状态）。</param>
        public void SaveBuckets(DataTable dt, DataGridView dgv)
        {
            try
            {
                D_MaterialAndBucket dmb = new D_MaterialAndBucket();
                // Uses the same table-plus-grid call as SaveParts, applied to buckets.
                dmb.SaveBuckets(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取料罐容量和料仓容量
        /// </summary>
        /// <returns>料罐、料仓容量总和</returns>
        public DataSet GetBucketsQty()
        {
            try
            {
                // The totals are computed in the data layer. The DataSet may hold more than one
                // table.
                return new D_MaterialAndBucket().GetBucketsQty();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取机台的料罐料仓信息
        /// </summary>
        /// <param name="machineID">机台号</param>
        /// <returns>料仓料罐的信息</returns>
        public DataSet GetMaterialBuckets(int machineID)
        {
            try
            {
                // machineID is an int here, while GetBuckets takes a string.
                return new D_MaterialAndBucket().GetMaterialBuckets(machineID);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        public DataTable getBucketStocks()
        {
            try
            {
                return new D_MaterialAndBucket().getBucketStocks();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void uptBucketStocks(DataTable dtBucket)
        {
            try
            {
                // dtBucket is sent whole in one data-layer call. No rows are filtered here.
                new D_MaterialAndBucket().uptBucketStocks(dtBucket);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 材料位料号（料桶的料号及料品信息）
        /// </summary>
        public DataTable GetBucketParts()
        {
            try
            {
                // Returns the data layer's table unchanged, with a bare rethrow on failure.
                return new D_MaterialAndBucket().GetBucketParts();
            }
            catch
            {
                throw;
            }
        }
    }
}
