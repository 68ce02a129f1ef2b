using System;

namespace AutoScale.Model
{
   /// <summary>
   /// The standard value, tolerance and measured deviation are strings, so they must be parsed
   /// before the deviation is compared with Tolerance.
   /// </summary>
   public class ScaleCheckModel
    {
        ///<summary>
        /// 秤的设备编号
        ///</summary>
        public string ScaleNo { get; set; }

        ///<summary>
        /// 标准值
        ///</summary>
        public string  StandardValue { get; set; }

        ///<summary>
        /// 允许偏差值
        ///</summary>
        public string Tolerance { get; set; }

        ///<summary>
        /// 称重两次的实际偏差值
        ///</summary>
        public string RealValue { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
