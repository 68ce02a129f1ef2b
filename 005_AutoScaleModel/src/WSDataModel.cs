/*
 * Defines the reply envelopes: an int success code and a message, and in the generic form also a
 * typed data list.
 */
using System.Collections.Generic;

namespace AutoScale.Model
{
    public class WSReturnDataModel<T>
    {
        /// <summary>
        /// 交易成功与否
        /// </summary>
        public int success { get; set; }

        /// <summary>
        /// 交易信息
        /// </summary>
        public string rtnmsg { get; set; }

        /// <summary>
        /// 返回数据
        /// </summary>
        public List<T> rtndata { get; set; }

        /// <summary>
        /// Creates an empty list so callers can Add to it without a null check; success stays 0.
        /// </summary>
        public WSReturnDataModel()
        {
            rtndata = new List<T>();
        }

        /// <summary>
        /// For example, new WSReturnDataModel&lt;T&gt;("msg") gives success 0, rtnmsg "msg" and an
        /// empty list.
        /// </summary>
        public WSReturnDataModel(string _msg, int _success = 0)
        {
            success = _success;
            rtnmsg = _msg;
            rtndata = new List<T>();
        }
    }

    public class WSReturnDataModel2
    {
        /// <summary>
        /// 交易成功与否
        /// </summary>
        public int success { get; set; }

        /// <summary>
        /// 交易信息
        /// </summary>
        public string rtnmsg { get; set; }

        /// <summary>
        /// Leaves success at 0 and rtnmsg null.
        /// </summary>
        public WSReturnDataModel2()
        {

        }

        /// <summary>
        /// success defaults to 0 unless a code is passed.
        /// </summary>
        public WSReturnDataModel2(string _msg, int _success = 0)
        {
            success = _success;
            rtnmsg = _msg;
        }
    }
}
