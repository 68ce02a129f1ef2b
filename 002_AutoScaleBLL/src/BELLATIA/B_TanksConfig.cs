/*
 * Business-layer front for tank and hopper configuration: tanks, hopper (料斗) numbers, feed
 * channels (投料口) per machine, tank-to-channel data and tank quantities. Each method builds a new
 * D_TanksConfig, forwards its arguments, returns the result and keeps no state between calls.
 * Failures are rethrown with the original stack trace, except in GetMachineChannels, whose "throw
 * ex" restarts the trace in this class.
 */
using System;

using AutoScale.DAL.BELLATIA;
using AutoScale.Model.BELLATIA;
using System.Data;

namespace AutoScale.BLL.BELLATIA
{
    /// <summary>
    /// The existence and deletability checks are separate calls from AddBucketNo and
    /// DeleteBucketNo, and nothing at this layer links them.
    /// </summary>
    public class B_TanksConfig
    {
        #region 料斗配置
        /// <summary>
        /// 获取料罐信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetTanks()
        {
            try
            {
                return new D_TanksConfig().GetTanks();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断料罐是否存在
        /// </summary>
        /// <param name="s_id"></param>
        /// <param name="sBucketGroup"></param>
        /// <param name="s_PartNo"></param>
        /// <returns></returns>
        public bool IsBucketGroupExist(string s_id,string sBucketGroup,string s_PartNo)
        {
            try
            {
                // The three strings are passed positionally as id, bucket group and part number.
                // Because they share a type, a swapped argument at the call site would still
                // compile.
                return new D_TanksConfig().IsBucketGroupExist(s_id,sBucketGroup, s_PartNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 判断料斗号是否存在
        /// </summary>
        /// <param name="bm"></param>
        /// <returns></returns>
        public bool IsBucketNoExist(BucketsModel bm)
        {
            try
            {
                return new D_TanksConfig().IsBucketNoExist(bm);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 添加料斗号
        /// </summary>
        /// <param name="bm"></param>
        public void AddBucketNo(BucketsModel bm)
        {
            try
            {
                new D_TanksConfig().AddBucketNo(bm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 料斗号是否可以删除
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public bool BucketNoCanBeDelete(string sid)
        {
            try
            {
                // DeleteBucketNo below takes the same sid but does not consult this result.
                return new D_TanksConfig().BucketNoCanBeDelete(sid); 
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除料斗号
        /// </summary>
        /// <param name="sid"></param>
        public void DeleteBucketNo(string sid)
        {
            try
            {
                new D_TanksConfig().DeleteBucketNo(sid);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region 料斗通道录入
        /// <summary>
        /// 获取投料口信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetChannels()
        {
            try
            {
                return new D_TanksConfig().GetChannels();
            }
            catch
            {
                throw;
            }
        }

        public DataSet GetMachineChannels(int MachineID)
        {
            try
            {
                // Returns a DataSet rather than a DataTable, so callers pick the table they need
                // from whatever D_TanksConfig fills.
                return new D_TanksConfig().GetMachineChannels(MachineID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 保存投料口信息
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveChannels(DataTable dt, System.Windows.Forms.DataGridView dgv)
        {
            try
            {
                // Like SaveProcessEntry, the save takes the bound DataGridView alongside the
                // table, which ties this method to Windows Forms.
                new D_TanksConfig().SaveChannels(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region 罐投料口录入
        /// <summary>
        /// 获取料罐信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetTanksForChannels()
        {
            try
            {
                // Separate from GetTanks above, although both are documented as fetching tank
                // information. Each calls its own D_TanksConfig method.
                return new D_TanksConfig().GetTanksForChannels();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取投料口信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetChannelsTanks()
        {
            try
            {
                return new D_TanksConfig().GetChannelsTanks(); 
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetTanksAndQty()
        {
            try
            {
                // Returns the data layer's table directly, and no quantity totals are computed
                // here.
                return new D_TanksConfig().GetTanksAndQty();
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
