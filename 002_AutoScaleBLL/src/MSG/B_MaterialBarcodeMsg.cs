/*
 * Validates a material barcode request and returns the message for the first rule it breaks, or an
 * empty string when all pass. The barcode is checked in every mode: it must be non-blank and pass
 * mtd.isRegularWords. For Add and Upt it also requires a material number and a unit weight that
 * passes mtd.isFloat and is above zero. The expiry date must be non-blank and pass mtd.IsDate, and
 * a lot number, if one is given, must pass isRegularWords.
 */
using AutoScale.Model;
using Common;

namespace AutoScale.BLL.MSG
{
    public class B_MaterialBarcodeMsg
    {
        /// <summary>
        /// Shared instance used for the isRegularWords, isFloat and IsDate format checks.
        /// </summary>
        static Mtd mtd = new Mtd();
        
        /// <summary>
        /// 检查栏位信息
        /// </summary>
        /// <param name="model">物料条码对象</param>
        /// <param name="operateMode">操作模式，用于判断不同操作时检查逻辑</param>
        /// <returns></returns>
        public static string CheckParams(MaterialBarcodeModel model, string operateMode)
        {
            string sMsg = string.Empty;

            try
            {
                // 物料条码
                if (string.IsNullOrWhiteSpace(model.Barcode))
                {
                    sMsg =  string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0012"));
                    return sMsg;
                }
                //检查特殊字符
                if (!mtd.isRegularWords(model.Barcode))
                {
                    sMsg = string.Format(Mtd.GetWordByCode("A0001"), Mtd.GetWordByCode("W0012"));
                    return sMsg;
                }

                // 物料编号、物料单重、到期日
                if (operateMode == OperateMode.Add || operateMode == OperateMode.Upt)
                {
                    if (string.IsNullOrWhiteSpace(model.MaterialNo))
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0009"));
                        return sMsg;
                    }

                    // The numeric weight is turned into text so the string-based isFloat check can
                    // be applied to it.
                    if (!mtd.isFloat(model.UnitBarcodeWeight.ToString()))
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0004"), Mtd.GetWordByCode("W0011"));
                        return sMsg;
                    }

                    // Zero or a negative weight is rejected; a weight of 0 yields the A0013
                    // message.
                    if (model.UnitBarcodeWeight <= 0)
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0013"), Mtd.GetWordByCode("W0011"));
                        return sMsg;
                    }

                    // Blank is tested before IsDate so a missing date and a malformed date produce
                    // different messages.
                    if (string.IsNullOrWhiteSpace(model.ExpDate))
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0013"));
                        return sMsg;
                    }

                    if (!mtd.IsDate(model.ExpDate))
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0002"), Mtd.GetWordByCode("W0013"));
                        return sMsg;
                    }

                    // LotNo允许为空
                    if (!string.IsNullOrWhiteSpace(model.LotNo) && !mtd.isRegularWords(model.LotNo))
                    {   
                        sMsg = string.Format(Mtd.GetWordByCode("A0001"), Mtd.GetWordByCode("W0012"));
                        return sMsg;
                    }

                }
            }
            catch
            {
                throw;
            }


            return sMsg;
        }
    }
}
