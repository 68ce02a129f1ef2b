/*
 * Validates the query parameters of the search interfaces and returns an error text, or an empty
 * string when the parameters pass. Each method checks its fields in a fixed order and returns at
 * the first failure, so a caller gets one message at a time. A message is built by looking up a
 * template by code through Mtd.GetWordByCode and filling its placeholder with a looked-up field
 * word. The methods are static and keep no state; each catch rethrows, so exceptions from the
 * lookups or from a null model reach the caller.
 */
using System.Dynamic;

using Common;
using AutoScale.Model;

namespace AutoScale.BLL.MSG
{
    public class B_SearchParamsMsg
    {
        /// <summary>
        /// 检查生产记录查询参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string CheckSearchWOParams(WorkOrderSearchModel model)
        {
            // Both order-date bounds are optional here, unlike the other date ranges in this
            // class; each is checked only when supplied.
            string Msg = string.Empty;
            try
            {
                Mtd mtd = new Mtd();

                if (!string.IsNullOrWhiteSpace(model.OrderDateFrom))
                {
                    if (!new Mtd().IsDate(model.OrderDateFrom))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0004"));
                        return Msg;
                    }
                }

                if (!string.IsNullOrWhiteSpace(model.OrderDateTo))
                {
                    if (!new Mtd().IsDate(model.OrderDateTo))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0004"));
                        return Msg;
                    }
                }

                // 生产状态区间为1,3或1,2,3(1等待，2执行，3暂停)
                if (!string.IsNullOrWhiteSpace(model.OrderState))
                {
                    // Accepts one to three entries separated by commas: for example "2", "1,3" and
                    // even the duplicate "1,1" pass, while "4" and the four-entry "1,2,3,1" fail.
                    string Pattern = @"(^[1,2,3]$)|(^[1,2,3],[1,2,3]$)|(^[1,2,3],[1,2,3],[1,2,3]$)";
                    if (!mtd.RegexValidate(Pattern, model.OrderState))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0005"));
                        return Msg;
                    }
                }
            }
            catch
            {
                throw;
            }

            return Msg;
        }

        /// <summary>
        /// 检查称量记录查询参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string CheckSearchRecordParams(WeighingRecordSearchModel model)
        {
            string Msg = string.Empty;
            try
            {
                Mtd mtd = new Mtd();

                // A blank WeighTimeFrom is an error here: the else branch uses the A0003 template,
                // while a value that is not a date uses A0002.
                if (!string.IsNullOrWhiteSpace(model.WeighTimeFrom))
                {
                    if (!new Mtd().IsDate(model.WeighTimeFrom))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0004"));
                        return Msg;
                    }
                }
                else
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0004"));
                    return Msg;
                }
                
                // Reached only once WeighTimeFrom has passed; WeighTimeTo is held to the same two
                // rules.
                if (!string.IsNullOrWhiteSpace(model.WeighTimeTo))
                {
                    if (!new Mtd().IsDate(model.WeighTimeTo))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0004"));
                        return Msg;
                    }
                }
                else
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0004"));
                    return Msg;
                }
            }
            catch
            {
                throw;
            }

            return Msg;
        }

        /// <summary>
        /// 检查异常记录查询参数
        /// </summary>
        /// <param name="model"></param>
        /// <param name="equipType"></param>
        /// <returns></returns>
        public static string CheckSearchAlarmParams(AlarmLogSearchModel model, EquipType equipType)
        {
            string Msg = string.Empty;
            try
            {
                Mtd mtd = new Mtd();

                // 报警类型
                if (!string.IsNullOrWhiteSpace(model.AlarmGroup))
                {
                    // The allowed alarm groups depend on the machine type. BELLATIA takes E1, E2 or E3.
                    // Any other type takes a single digit 0 to 3, or exactly 10 or 100.
                    if (equipType == EquipType.BELLATIA)
                    {
                        // The pattern is anchored, so only the whole value counts: for example
                        // "E2" passes, while "E4" and "E12" fail.
                        string Pattern = @"(^E[1,2,3]$)";
                        if (!mtd.RegexValidate(Pattern, model.AlarmGroup))
                        {
                            Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0006"));
                            return Msg;
                        }
                    }
                    else
                    {
                        // For other equipment types, for example "0" and "100" pass, while "4",
                        // "11" and "1000" fail.
                        string Pattern = @"(^[1,2,3,0]$)|(^(10)$)|(^(100)$)";
                        if (!mtd.RegexValidate(Pattern, model.AlarmGroup))
                        {
                            Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0006"));
                            return Msg;
                        }
                    }
                }

                // Both alarm-time bounds are required and checked after the optional alarm group,
                // From and then To.
                if (!string.IsNullOrWhiteSpace(model.AlarmTimeFrom))
                {
                    if (!new Mtd().IsDate(model.AlarmTimeFrom))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0004"));
                        return Msg;
                    }
                }
                else
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0004"));
                    return Msg;
                }

                if (!string.IsNullOrWhiteSpace(model.AlarmTimeTo))
                {
                    if (!new Mtd().IsDate(model.AlarmTimeTo))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0004"));
                        return Msg;
                    }
                }
                else
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0004"));
                    return Msg;
                }
            }
            catch
            {
                throw;
            }

            return Msg;
        }

        /// <summary>
        /// 检查原料耗用追溯查询参数
        /// </summary>
        /// <param name="Corp"></param>
        /// <param name="MachineID"></param>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public static string CheckSearchTraceParams(string Corp, int MachineID, string Barcode)
        {
            string Msg = string.Empty;
            try
            {
                Mtd mtd = new Mtd();

                // Corp and MachineID are accepted but not examined here; a blank or
                // whitespace-only barcode is the only rejection.
                if (string.IsNullOrWhiteSpace(Barcode))
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0003"));
                    return Msg;
                }
            }
            catch
            {
                throw;
            }

            return Msg;
        }

        /// <summary>
        /// 检查原料耗用信息查询参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string CheckSearchMaterialParams(MaterialConsumptionSearchModel model)
        {
            string Msg = string.Empty;

            try
            {
                Mtd mtd = new Mtd();

                // Same rules as the weighing-record range: ConsTimeFrom and then ConsTimeTo must
                // each be present and parse as a date.
                if (!string.IsNullOrWhiteSpace(model.ConsTimeFrom))
                {
                    if (!new Mtd().IsDate(model.ConsTimeFrom))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0004"));
                        return Msg;
                    }
                }
                else
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0004"));
                    return Msg;
                }
                
                if (!string.IsNullOrWhiteSpace(model.ConsTimeTo))
                {
                    if (!new Mtd().IsDate(model.ConsTimeTo))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0004"));
                        return Msg;
                    }
                }
                else
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0004"));
                    return Msg;
                }
            }
            catch
            {
                throw;
            }

            return Msg;
        }

        /// <summary>
        /// 检查过磅数据查询参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string CheckSearchProcessParams(ProcessDataSearchModel model)
        {
            string Msg = string.Empty;
            try
            {
                Mtd mtd = new Mtd();

                // WorkOrderNo is required, and the batch check runs only once it is present.
                if (string.IsNullOrWhiteSpace(model.WorkOrderNo))
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0002"));
                    return Msg;
                }

                // OrderBatch is turned into text so the string-based isPosNum test can judge it; a
                // failure uses the A0004 template with the W0007 word.
                if (!mtd.isPosNum(model.OrderBatch.ToString()))
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0004"), Mtd.GetWordByCode("W0007"));
                    return Msg;
                }
            }
            catch
            {
                throw;
            }

            return Msg;
        }
    }
}
