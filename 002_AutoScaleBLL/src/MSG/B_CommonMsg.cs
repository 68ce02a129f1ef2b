/*
 * Validates the common request inputs before any other work. The machine number must be non-blank
 * and pass mtd.isPosNum, the corporation and machine must have a configured database IP, and
 * ServiceHelper.CheckSQLState must accept that IP. The checks run in this order and stop at the
 * first failure, so the two database lookups happen only for a well-formed machine number. The
 * result is either that check's message from Mtd.GetWordByCode or an empty string, and callers
 * treat any non-empty result as failure.
 */
using AutoScale.DAL;
using Common;
using System;

namespace AutoScale.BLL.MSG
{
    public class B_CommonMsg
    {
        /// <summary>
        /// One shared instance serves the instance-style format checks, while message lookup goes
        /// through the static Mtd.GetWordByCode.
        /// </summary>
        static Mtd mtd = new Mtd();

        /// <summary>
        /// 公共信息检查
        /// </summary>
        /// <param name="Corp">公司代码</param>
        /// <param name="MachineID">设备机号</param>
        /// <returns></returns>
        public static string CheckComInfo(string Corp, string MachineID)
        {
            string sMsg = string.Empty;
            try
            { 
                // 检查接口入参机台编号
                if (string.IsNullOrWhiteSpace(MachineID))
                {
                    // The A0003 message template takes the W0008 field name as its placeholder, so
                    // one template serves every field.
                    sMsg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0008"));
                    return sMsg;
                }

                //检查机台编号格式
                if (!mtd.isPosNum(MachineID.ToString()))
                {
                    sMsg = string.Format(Mtd.GetWordByCode("A0004"), Mtd.GetWordByCode("W0008"));
                    return sMsg;
                }


                // 获取数据库IP
                string DBIP = ServiceHelper.GetMachineAttributeValue(Corp, MachineID, MachineAttribute.DBIP);
                if (string.IsNullOrWhiteSpace(DBIP))
                {
                    // A blank IP means no database is configured for this machine, so the
                    // connection test is skipped.
                    sMsg = Mtd.GetWordByCode("A0005");
                    return sMsg;
                }

                // 检查数据库连接状态
                if (!ServiceHelper.CheckSQLState(DBIP))
                {
                    sMsg = Mtd.GetWordByCode("A0006");
                    return sMsg;
                }


                // An empty string is the pass signal for callers.
                return sMsg;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
