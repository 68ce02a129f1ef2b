/*
 * Validates a work-order model before it is added or updated and returns the first error text
 * found, or an empty string. The order number is checked in every mode, while the form date,
 * product number and batch count are checked only when operateMode is OperateMode.Add or
 * OperateMode.Upt. Those checks are followed by equipment-specific limits for BELLATIA and DWS
 * machines.
 */
using Common;
using AutoScale.Model;

namespace AutoScale.BLL.MSG
{
    public class B_WorkOrderMsg
    {
        /// <summary>
        /// Shared across all calls for the isRegularWords and isPosNum checks; the date check
        /// creates its own Mtd instead.
        /// </summary>
        private static Mtd mtd = new Mtd();

        /// <summary>
        /// 检查配方参数
        /// </summary>
        /// <param name="model"></param>
        /// <param name="operateMode"></param>
        /// <param name="equipType"></param>
        /// <returns></returns>
        public static string CheckParams(WorkOrderModel model, string operateMode, EquipType equipType)
        {
            string Msg = string.Empty;

            try
            {
                // A blank order number fails with the A0003 template before the character check
                // runs, so the two messages are never both produced.
                if (string.IsNullOrWhiteSpace(model.WorkOrderNo))
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0002"));
                    return Msg;
                }

                if (!mtd.isRegularWords(model.WorkOrderNo))
                {
                    Msg = string.Format(Mtd.GetWordByCode("A0001"), Mtd.GetWordByCode("W0002"));
                    return Msg;
                }

                if (operateMode == OperateMode.Add || operateMode == OperateMode.Upt)
                {
                    if (string.IsNullOrWhiteSpace(model.FormDate))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0017"));
                        return Msg;
                    }

                    if (!new Mtd().IsDate(model.FormDate))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0017"));
                        return Msg;
                    }

                    if (string.IsNullOrWhiteSpace(model.ProductNo))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0001"));
                        return Msg;
                    }

                    // OrderBatchNum must pass isPosNum as text before the equipment limits below
                    // are checked.
                    if (!mtd.isPosNum(model.OrderBatchNum.ToString()))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0004"), Mtd.GetWordByCode("W0007"));
                        return Msg;
                    }

                    // Only BELLATIA machines with FunctionType 3 and MachineType other than 99 have the
                    // cap of 10 batches. For example, 11 fails with A0029, while MachineType 99
                    // has no upper limit.
                    if (equipType == EquipType.BELLATIA && model.FunctionType == (int)FunctionType.Grab && model.MachineType != 99)  // 1~10
                    {
                        if (model.OrderBatchNum > 10)
                        {
                            Msg = Mtd.GetWordByCode("A0029");
                            return Msg;
                        }
                    }
                    else if (equipType == EquipType.DWS && (model.LineNo != "A" && model.LineNo != "B"))
                    {
                        // For DWS machines, any LineNo other than exactly "A" or "B", including a
                        // blank or lowercase value, fails with A0028; BELLATIA orders outside the
                        // batch-cap case skip both branches.
                        Msg = Mtd.GetWordByCode("A0028");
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
    }
}
