/*
 * Returns the DataTable from the data-access object's GetParts call unchanged, adding no filtering
 * or caching.
 */
using System.Data;
using AutoScale.DAL.MES;

namespace AutoScale.BLL.MES
{
    public class B_Parts
    {
        ////数据访问D_组件表类对象
        private D_Parts dParts = new D_Parts();

        /// <summary>
        /// 获取组件表数据
        /// </summary>
        /// <returns>组件表数据</returns>
        public DataTable GetParts()
        {
            try
            {
                return dParts.GetParts();
            }
            catch
            {
                // A bare throw keeps the original stack trace, so callers see exactly where the
                // data-access call failed.
                throw;
            }
        }
    }
}
