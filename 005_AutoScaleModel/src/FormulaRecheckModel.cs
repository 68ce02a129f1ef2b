/*
 * Holds the recheck settings tied to one formula as a plain mutable object, and each property
 * reads and writes its private field with no validation.
 */
namespace AutoScale.Model
{
    public class FormulaRecheckModel
    {
        private int _id;
        /// <summary>
        /// 复测单id 
        /// </summary>
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Nothing checks that this is a well-formed guid, and it is null until set.
        /// </summary>
        private string _formulaguid;
        /// <summary>
        /// 配方信息对应的配方guid
        /// </summary>
        public string FormulaGuid
        {
            get { return _formulaguid; }
            set { _formulaguid = value; }
        }
        /// <summary>
        /// No range is enforced, so zero or negative thresholds are accepted.
        /// </summary>
        private decimal _tolerance;
        /// <summary>
        /// 公差阀值
        /// </summary>
        public decimal Tolerance
        {
            get { return _tolerance; }
            set { _tolerance = value; }
        }

        /// <summary>
        /// Defaults to false until set.
        /// </summary>
        private bool _isrecheck;
        /// <summary>
        /// 是否复测
        /// </summary>
        public bool IsRecheck
        {
            get { return _isrecheck; }
            set { _isrecheck = value; }
        }
    }
}
