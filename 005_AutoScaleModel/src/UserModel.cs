/*
 * Stores one user record: a numeric id, a user number, a display name and the EncryptionKey
 * string.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserModel
    {

        /// <summary>
        /// Starts at 0 until a stored id is assigned.
        /// </summary>
        private int _id = 0;
        /// <summary>
        /// ID
        /// </summary>
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _userid;
        /// <summary>
        /// 使用者編號
        /// </summary>
        public string UserID
        {
            get { return _userid; }
            set { _userid = value; }
        }

        private string _username;
        /// <summary>
        /// 用戶名稱
        /// </summary>
        public string UserName
        {
            get { return _username; }
            set { _username = value; }
        }

        /// <summary>
        /// Returns exactly the string it was given; this model does not hash or encrypt anything.
        /// </summary>
        private string _encryptionkey;
        /// <summary>
        /// 密碼
        /// </summary>
        public string EncryptionKey
        {
            get { return _encryptionkey; }
            set { _encryptionkey = value; }
        }
    }
}
