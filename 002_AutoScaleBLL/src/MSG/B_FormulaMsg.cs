/*
 * Validates a formula request before it reaches the database and returns the first rule it breaks.
 * The formula code is checked in every mode: it must be non-blank and pass mtd.isRegularWords. For
 * Add and Upt it also requires a name and a JSON string of entries. That string is deserialized
 * into FormulaEntryModel items, and each item must have a material number and a positive weight.
 * For batch mixers a material may appear only once, and for WMSPS equipment every step number must
 * be above zero. Any other mode stops after the code checks, and an empty return means every check
 * passed.
 */
using AutoScale.DAL;
using AutoScale.Model;
using Common;
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace AutoScale.BLL.MSG
{
    public class B_FormulaMsg
    {
        /// <summary>
        /// Shared instance for the string-format checks such as isRegularWords.
        /// </summary>
        static Mtd mtd = new Mtd();

        /// <summary>
        /// 检查栏位信息
        /// </summary>
        /// <param name="model">配方对象</param>
        /// <param name="operateMode">操作模式，用于判断不同操作时检查逻辑</param>
        /// <param name="equipType">设备类型</param>
        /// <returns></returns>
        public static string CheckParams(FormulaModel model, string operateMode,EquipType equipType)
        {
            string sMsg = string.Empty;

            try
            {
                // 配方编号
                if (string.IsNullOrWhiteSpace(model.FormulaCode))
                {
                    sMsg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0001"));
                    return sMsg;
                }
                //检查特殊字符
                if (!mtd.isRegularWords(model.FormulaCode))
                {
                    sMsg = string.Format(Mtd.GetWordByCode("A0001"), Mtd.GetWordByCode("W0001"));
                    return sMsg;
                }

                // 配方名称、
                // 物料组成检查
                if (operateMode == OperateMode.Add || operateMode == OperateMode.Upt)
                {
                    if (string.IsNullOrWhiteSpace(model.FormulaName))
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0015"));
                        return sMsg;
                    }

                    // 物料组成为空时
                    if (string.IsNullOrWhiteSpace(model.FormulaEntrys))
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0016"));
                        return sMsg;
                    }

                    // 序列化配方明细为对象
                    List<FormulaEntryModel> blist = new List<FormulaEntryModel>();

                    // Malformed JSON is turned into the A0015 message instead of letting the
                    // deserializer exception reach the caller.
                    try
                    {
                        blist = JsonConvert.DeserializeObject<List<FormulaEntryModel>>(model.FormulaEntrys);
                    }
                    catch
                    {
                        sMsg = Mtd.GetWordByCode("A0015");
                        return sMsg;
                    }

                    // A JSON string of "[]" deserializes to an empty list and is reported with the
                    // same missing-entries message as a blank string.
                    if (blist.Count <= 0)
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0016"));
                        return sMsg;
                    }
                     
                    // 物料编号为空判断
                    var err = from q in blist where string.IsNullOrWhiteSpace(q.MaterialNo) select q;
                    if (err != null && err.ToList().Count > 0)
                    {
                        sMsg = Mtd.GetWordByCode("A0016");
                        return sMsg;
                    }

                    // 物料净重为0判断
                    err = from q in blist where q.MaterialWeight <= 0 select q;
                    if (err != null && err.ToList().Count > 0)
                    {
                        // The message names the first offending material; entries A with weight 5
                        // and B with weight 0 report B.
                        sMsg = string.Format(Mtd.GetWordByCode("A0017"), err.FirstOrDefault().MaterialNo);
                        return sMsg;
                    }

                    // 物料重复判断
                    if (equipType == EquipType.BatchMixer)
                    {
                        // Groups entries by material number and keeps groups with more than one
                        // entry; numbers A, B, A give one group A of count 2, and A is named in
                        // the message.
                        var repeatNo = from q in blist group q by new { q.MaterialNo }
                                           into g
                                           where g.Count() > 1
                                           select new { g.Key.MaterialNo };

                        if (repeatNo != null && repeatNo.ToList().Count > 0)
                        {
                            sMsg = string.Format(Mtd.GetWordByCode("A0018"), repeatNo.FirstOrDefault().MaterialNo);
                            return sMsg;
                        }
                    }
                    // 投装配料机 需检查步骤号
                    else if(equipType == EquipType.WMSPS)
                    {
                        // Step numbers are checked only for WMSPS, and only batch mixers check for
                        // duplicates; other equipment types skip both.
                        err = from q in blist where q.StepNo <= 0 select q;
                        if (err != null && err.ToList().Count > 0)
                        {
                            sMsg = string.Format(Mtd.GetWordByCode("A0019"), err.FirstOrDefault().MaterialNo);
                            return sMsg;
                        }
                    }
                     

                }

            }
            catch
            {
                throw;
            }


            // Reaching here means every check that applies to the mode passed.
            return sMsg;
        }


    }
}
