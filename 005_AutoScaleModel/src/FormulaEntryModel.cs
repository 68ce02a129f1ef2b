/*
 * Describes one material line of a formula, linked to its formula by MFormulaGUID, with the scale,
 * target weight, step, sequence and tuning values used for weighing. Each property only stores and
 * returns its backing field, with no checks and no cross-field rules. A new instance is not blank:
 * ScaleNo starts at 0, MaterialWeight and StepNo at -1, WeighingSequenceNo at "01", and ValidFlag
 * at true, while the tuning values and timestamps start as null.
 */
using System;


namespace AutoScale.Model
{
    public class FormulaEntryModel
    {
        private int _id = 0;
        /// <summary>
        /// ID
        /// </summary>
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _mformulaguid;
        /// <summary>
        /// 配方GUID
        /// </summary>
        public string MFormulaGUID
        {
            get { return _mformulaguid; }
            set { _mformulaguid = value; }
        }

        private string _formulatype;
        /// <summary>
        /// 配方類型
        /// </summary>
        public string FormulaType
        {
            get { return _formulatype; }
            set { _formulatype = value; }
        }

        /// <summary>
        /// Nullable, yet it starts at 0, the manual entry in the list above; null is also accepted,
        /// and nothing keeps it in line with IsManualMaterial.
        /// </summary>
        private int? _scaleno = 0;
        /// <summary>
        /// 秤號(0-手動，1-主料秤，2-副料秤，3-副再生秤，4-色母秤，5-添加劑1，6-添加劑2，7-添加劑3，8-添加劑4)
        /// </summary>
        public int? ScaleNo
        {
            get { return _scaleno; }
            set { _scaleno = value; }
        }

        private string _materialno;
        /// <summary>
        /// 物料號
        /// </summary>
        public string MaterialNo
        {
            get { return _materialno; }
            set { _materialno = value; }
        }

        /// <summary>
        /// Starts at -1 rather than 0, so a weight that was never assigned reads -1 and not zero.
        /// </summary>
        private decimal _materialweight = -1;
        /// <summary>
        /// 物料重量
        /// </summary>
        public decimal MaterialWeight
        {
            get { return _materialweight; }
            set { _materialweight = value; }
        }

        /// <summary>
        /// Also starts at -1 until a step is assigned.
        /// </summary>
        private int _stepno = -1;
        /// <summary>
        /// 步驟號
        /// </summary>
        public int StepNo
        {
            get { return _stepno; }
            set { _stepno = value; }
        }

        /// <summary>
        /// This value and the next three are nullable and stay null until set, so readers must
        /// handle null.
        /// </summary>
        private decimal? _speed1;
        /// <summary>
        /// 調速範圍
        /// </summary>
        public decimal? Speed1
        {
            get { return _speed1; }
            set { _speed1 = value; }
        }

        private decimal? _dropdiff;
        /// <summary>
        /// 停止提前量
        /// </summary>
        public decimal? DropDiff
        {
            get { return _dropdiff; }
            set { _dropdiff = value; }
        }

        private decimal? _tolerance;
        /// <summary>
        /// 称量误差
        /// </summary>
        public decimal? Tolerance
        {
            get { return _tolerance; }
            set { _tolerance = value; }
        }

        private decimal? _inch;
        /// <summary>
        /// 点动
        /// </summary>
        public decimal? Inch
        {
            get { return _inch; }
            set { _inch = value; }
        }

        /// <summary>
        /// Held as two-digit text, not a number; the setter does not check the 01-10 range, and in
        /// a string compare "1" is not equal to "01".
        /// </summary>
        private string _weighingsequenceno = "01";
        /// <summary>
        /// 称量順序(有效值為01-10 如果是01的時候可投料)
        /// </summary>
        public string WeighingSequenceNo
        {
            get { return _weighingsequenceno; }
            set { _weighingsequenceno = value; }
        }

        /// <summary>
        /// True by default, so a new entry counts as valid unless it is cleared.
        /// </summary>
        private bool _validflag = true;
        /// <summary>
        /// 是否有效(0-无效，1-有效)
        /// </summary>
        public bool ValidFlag
        {
            get { return _validflag; }
            set { _validflag = value; }
        }

        /// <summary>
        /// Both timestamps stay null until assigned; the model never stamps them itself.
        /// </summary>
        private DateTime? _createtime;
        /// <summary>
        /// 創建時間
        /// </summary>
        public DateTime? CreateTime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }

        private DateTime? _updatetime;
        /// <summary>
        /// 更新時間
        /// </summary>
        public DateTime? UpdateTime
        {
            get { return _updatetime; }
            set { _updatetime = value; }
        }

        /// <summary>
        /// Defaults to false and is stored apart from ScaleNo, so the two can disagree.
        /// </summary>
        private bool _IsManualMaterial = false;
        /// <summary>
        /// 是否手动物料(0-非手动物料，1-手动物料)
        /// </summary>
        public bool IsManualMaterial
        {
            get { return _IsManualMaterial; }
            set { _IsManualMaterial = value; }
        }
    }
}
