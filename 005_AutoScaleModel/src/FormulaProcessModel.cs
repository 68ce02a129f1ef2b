using System;


namespace AutoScale.Model
{
    /// <summary>
    /// One mixing step of a formula, tied to its formula by MFormulaGUID and ordered by SN and
    /// StepNo.
    /// </summary>
    public class FormulaProcessModel
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 配方GUID
        /// </summary>
        public string MFormulaGUID { get; set; }

        /// <summary>
        /// 顺序号
        /// </summary>
        public int SN { get; set; }

        /// <summary>
        /// 步骤号
        /// </summary>
        public int StepNo { get; set; }

        /// <summary>
        /// 搅拌时间
        /// </summary>
        public decimal MixingTime { get; set; }

        /// <summary>
        /// 搅拌温度
        /// </summary>
        public decimal MixingTemp { get; set; }

        /// <summary>
        /// 搅拌转速
        /// </summary>
        public decimal RotateSpeed { get; set; }

        /// <summary>
        /// 加压压力
        /// </summary>
        public decimal Pressure { get; set; }

        /// <summary>
        /// 作业平台ID
        /// </summary>
        public int PlatformID { get; set; }

        /// <summary>
        /// 关门条件ID
        /// </summary>
        public int ClosingConditionID { get; set; }

        /// <summary>
        /// 翻转次数
        /// </summary>
        public int TurningTimes { get; set; }

        /// <summary>
        /// 提升时间
        /// </summary>
        public decimal RisingTime { get; set; }

        /// <summary>
        /// 下降时间
        /// </summary>
        public decimal FallingTime { get; set; }
    }
}
