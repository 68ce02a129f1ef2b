using System;
using System.Data;
using AutoScale.Model.PELBENOR.Line;
using AutoScale.DAL.PELBENOR;

namespace AutoScale.BLL.PELBENOR.Line
{
    /// <summary>
    /// Read-only access to bucket stock for the PELBENOR line.
    /// </summary>
    public class B_BucketStock
    {
        /// <summary>
        /// 获取物料库存
        /// </summary>
        /// <returns></returns>
        public DataSet GetBucketStock()
        {
            try
            {
                // Returns the whole stock DataSet, with no filter applied here.
                return new DAL.PELBENOR.Line.D_BucketStock().GetBucketStock();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
