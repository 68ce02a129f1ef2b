/*
 * Holds one word-bank record as six mutable fields, each exposed through a get/set property with
 * no validation, so any value, null included, is stored and returned unchanged.
 */
namespace AutoScale.Model
{
    public  class WordBankModel
    {
        /// <summary>
        /// Starts at 0 until assigned, while the five string fields start as null rather than
        /// empty.
        /// </summary>
        private int _id;
        private string _wordGroup;
        private string _wordCode;
        private string _wordName;
        private string _zhCN;
        private string _oldPwd;

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string WordGroup
        {
            get { return _wordGroup; }
            set { _wordGroup = value; }
        }
        public string WordCode
        {
            get { return _wordCode; }
            set { _wordCode = value; }
        }
        public string WordName
        {
            get { return _wordName; }
            set { _wordName = value; }
        }
        public string zhCN
        {
            get { return _zhCN; }
            set { _zhCN = value; }
        }
        public string OldPwd
        {
            get { return _oldPwd; }
            set { _oldPwd = value; }
        }
    }
}
