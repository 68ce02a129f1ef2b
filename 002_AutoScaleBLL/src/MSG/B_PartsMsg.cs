/*
 * Validates a part request and returns the first failing rule's message, or an empty string. The
 * part number is checked in every mode: it must be non-blank and pass mtd.isRegularWords. For Add
 * and Upt it also requires a name, a part class equal to the name of PartClass.M, and a unit
 * weight that passes mtd.isFloat.
 */
using AutoScale.Model;
using Common;
using System;

namespace AutoScale.BLL.MSG
{
    public class B_PartsMsg
    {
        /// <summary>
        /// Shared instance for the string format checks.
        /// </summary>
        static Mtd mtd = new Mtd();
        
        /// <summary>
        /// 检查栏位信息
        /// </summary>
        /// <param name="model">物料对象</param>
        /// <param name="operateMode">操作模式，用于判断不同操作时检查逻辑</param>
        /// <param name="equipType">设备类型</param>
        /// <returns></returns>
        public static string CheckParams(PartsModel model, string operateMode, EquipType equipType)
        {
            string sMsg = string.Empty;

            try
            {
                // 物料编号
                if (string.IsNullOrWhiteSpace(model.PartNo))
                {
                    sMsg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0009"));
                    return sMsg;
                }
                //检查特殊字符
                if (!mtd.isRegularWords(model.PartNo))
                {
                    sMsg = string.Format(Mtd.GetWordByCode("A0001"), Mtd.GetWordByCode("W0009"));
                    return sMsg;
                }

                // 物料名称、物料类型、物料单袋净重
                if (operateMode == OperateMode.Add || operateMode == OperateMode.Upt)
                {
                    if (string.IsNullOrWhiteSpace(model.PartName))
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0010"));
                        return sMsg;
                    }
                     
                    // Only class M is accepted; any other text, including the name of another
                    // PartClass member, returns A0012.
                    if (!model.PartClass.Equals(PartClass.M.ToString()))
                    {
                        sMsg = Mtd.GetWordByCode("A0012");
                        return sMsg;
                    }

                    // Only the format of the weight is checked here, so unlike the barcode check a
                    // weight of zero passes.
                    if (!mtd.isFloat(model.UnitBarcodeWeight.ToString()))
                    {
                        sMsg = string.Format(Mtd.GetWordByCode("A0004"), Mtd.GetWordByCode("W0011"));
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
