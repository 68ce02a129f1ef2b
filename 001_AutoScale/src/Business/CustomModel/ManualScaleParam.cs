/*
 * Holds the manual scale's tare limits, stability times and timing settings, and loads them from
 * the first row of the ScaleParam XML table when GetMSWeightParams is called.
 */
using Common;
using System;
using System.Data;

namespace AutoScale.Business.CustomModel
{
    public class ManualScaleParam
    {
        /// <summary>
        /// 空斗皮重上限
        /// </summary>
        public decimal ZeroUpperlimit { get; set; }

        /// <summary>
        /// 空斗皮重下限
        /// </summary>
        public decimal ZeroLowerlimit { get; set; }

        /// <summary>
        /// 皮重稳定时间
        /// </summary>
        public decimal ZeroStableTimes { get; set; }

        /// <summary>
        /// 重量稳定时间
        /// </summary>
        public decimal WeightStableTimes { get; set; }

        /// <summary>
        /// 手动皮重
        /// </summary>
        public bool IsManualTare { get; set; }

        /// <summary>
        /// 空斗启动自流
        /// </summary>
        public decimal BucketAutoCloseTime { get; set; }

        /// <summary>
        /// 原料计量完成 - 斗桶下料时间
        /// </summary>
        public decimal RotateTime { get; set; }

        /// <summary>
        /// 人工秤参数获取
        /// </summary>
        public void GetMSWeightParams()
        {
            try
            {
                // The tare limits are scaled by 1000 unless Mtd.WeightUnitKg is set, in which case
                // the factor is 1. For example, a stored upper limit of 0.5 becomes 500 when the
                // flag is off.
                decimal MaxWeight = 1000M;
                if (Mtd.WeightUnitKg)
                    MaxWeight = 1M;
                DataTable dt = XMLHelper.GetXmlToDataTable("ScaleParam");
                // If the table is missing or empty, every property keeps its current value.
                if (dt != null && dt.Rows.Count > 0)
                {
                    ZeroUpperlimit = Convert.ToDecimal(dt.Rows[0]["ZeroUpperlimit"].ToString()) * MaxWeight;
                    ZeroLowerlimit = Convert.ToDecimal(dt.Rows[0]["ZeroLowerlimit"].ToString()) * MaxWeight;
                    ZeroStableTimes = Convert.ToDecimal(dt.Rows[0]["ZeroStableTimes"].ToString());
                    WeightStableTimes = Convert.ToDecimal(dt.Rows[0]["WeightStableTimes"].ToString());
                    // Only the exact string "Y" turns manual tare on. Any other value, including
                    // "y", turns it off.
                    IsManualTare = dt.Rows[0]["IsManualTare"].ToString() == "Y" ? true : false;
                    BucketAutoCloseTime = Convert.ToDecimal(dt.Rows[0]["BucketAutoCloseTime"].ToString());
                    RotateTime = Convert.ToDecimal(dt.Rows[0]["RotateTime"].ToString());
                }
            }
            catch (Exception ex)
            {
                // Parse or column errors are not handled here; they are passed on to the caller.
                throw ex;
            }
        }
    }
}
