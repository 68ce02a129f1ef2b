/*
 * Holds one formula's constant-temperature control settings: its identifiers, the three PID
 * coefficients, and a lower and an upper bound for the rotating speed. It is a plain data holder
 * whose properties read and write their backing fields directly. It does no validation and no
 * calculation, so the code that fills it must supply consistent values.
 */
namespace AutoScale.Model
{
    public class ConstantTemperatureParamModel
    {
        /// <summary>
        /// 配方GUID
        /// </summary>
        private string _FormulaGUID;

        /// <summary>
        /// Stays null until assigned, because the backing field has no initializer.
        /// </summary>
        public string FormulaGUID
        {
            get { return _FormulaGUID; }
            set { _FormulaGUID = value; }
        }

        /// <summary>
        /// 配方编码
        /// </summary>
        private string _FormulaCode;

        public string FormulaCode
        {
            get { return _FormulaCode; }
            set { _FormulaCode = value; }
        }

        /// <summary>
        /// 比例系数P
        /// </summary>
        private decimal _P;

        public decimal P
        {
            get { return _P; }
            set { _P = value; }
        }

        /// <summary>
        /// 积分系数I
        /// </summary>
        private decimal _I;

        public decimal I
        {
            get { return _I; }
            set { _I = value; }
        }

        /// <summary>
        /// 微分系数D
        /// </summary>
        private decimal _D;

        public decimal D
        {
            get { return _D; }
            set { _D = value; }
        }

        /// <summary>
        /// 博锤转速下限
        /// </summary>
        private decimal _MinRotatingSpeed;
        /// <summary>
        /// Nothing here keeps MinRotatingSpeed at or below MaxRotatingSpeed, so a reversed pair is
        /// stored exactly as given.
        /// </summary>
        public decimal MinRotatingSpeed
        {
            get { return _MinRotatingSpeed; }
            set { _MinRotatingSpeed = value; }
        }

        /// <summary>
        /// 搏锤转速上限
        /// </summary>
        private decimal _MaxRotatingSpeed;
        public decimal MaxRotatingSpeed
        {
            get { return _MaxRotatingSpeed; }
            set { _MaxRotatingSpeed = value; }
        }


    }
}
