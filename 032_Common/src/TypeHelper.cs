/*
 * Gives a single shared instance whose method returns an enum value's Description attribute text,
 * else its name, else an empty string.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

namespace Common
{
    public class TypeHelper
    {
        #region 单例 
        static TypeHelper instance = new TypeHelper();
        public static TypeHelper GetIns() { return instance; }//单例
        #endregion

        //获取枚举类中Description值
        public string GetDescription<T>(T en)
        {
            try
            {
                Type type = en.GetType();   //获取类型
                MemberInfo[] memberInfos = type.GetMember(en.ToString());   //获取成员
                if (memberInfos != null && memberInfos.Length > 0)
                {
                    object[] os = memberInfos[0].GetCustomAttributes(typeof(DescriptionAttribute), false);  //获取描述属性

                    if (os != null && os.Length > 0)
                        return ((DescriptionAttribute)os[0]).Description;
                }
                // Undefined numbers or combined flags match no member, so their ToString text is
                // returned.
                return en.ToString();
            }
            catch (Exception)
            {
                // A null argument makes GetType throw, which lands here.
                return "";
            }
        }
    }
}
