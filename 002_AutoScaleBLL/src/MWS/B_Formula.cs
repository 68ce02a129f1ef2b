/*
 * Validates and applies add, update and delete requests for a mixing formula, using the model
 * passed to the constructor. Each public operation runs the same stages in order: the common
 * corp/machine check (whose failure clears isDBCon), the field check, JSON decoding of the entry
 * list (add and update only), CheckBusInfo, then the data-layer write, logging each stage and
 * returning false at the first failure. Msg is shared state: the checks write it and callers read
 * it after each step. CheckBusInfo must set dm.DBIP before any lookup, because the parts query and
 * CheckFormulaEntry's bucket query run against the same address.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoScale.DAL.MWS;
using AutoScale.Model;
using Common;
using Newtonsoft.Json;

namespace AutoScale.BLL.MWS
{
    /// <summary>
    /// 配方信息接口
    /// </summary>
    public class B_Formula
    {
        D_Formula dm = new D_Formula();
        public bool isDBCon = true;
        ArrayList arrLog = null;
        private FormulaModel formulaModel = null;

        /// <summary>
        /// 错误说明
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// Leaves formulaModel null, so only the methods that take their model as a parameter
        /// (CheckBusInfo, CheckFormulaEntry and the lookup helpers) can be used after this
        /// constructor; AddFormula, UpdateFormula and DeleteFormula read the field.
        /// </summary>
        public B_Formula()
        {
        }

        public B_Formula(FormulaModel _formulaModel)
        {
            formulaModel = _formulaModel;

            // The attribute is only applied when it is non-blank, so a missing attribute keeps the
            // RubberScaleExist the model already carried; any other value, including lowercase
            // "y", sets false because the == comparison is exact.
            if (!string.IsNullOrWhiteSpace(ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(),
               MachineAttribute.RubberScaleExist)))
            {
                formulaModel.RubberScaleExist = ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(),
                   MachineAttribute.RubberScaleExist) == "Y";
            }
        }

        #region ==============================对应外部接口================================

        /// <summary>
        /// 对应外部「添加配方信息接口」的业务检查及例外处理
        /// </summary>
        /// <returns>bool</returns>
        public bool AddFormula()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("添加配方信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddFormula);

                // Reset on every call so an earlier failure does not linger; only the common check
                // sets it false, which lets callers tell that failure apart from the other false
                // returns.
                isDBCon = true;
                // 栏位检查(包括‘用户’‘机台’是否存在等共通栏位检查)
                Msg = BLL.MSG.B_CommonMsg.CheckComInfo(formulaModel.Corp, formulaModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }
                // EquipType.Mixing is passed for all three operations of this class; the mode
                // differs per method.
                Msg = MSG.B_FormulaMsg.CheckParams(formulaModel, OperateMode.Add, EquipType.Mixing);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加配方信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddFormula);
                    return false;
                }

                // 反序列化要添加的配方步序列表
                List<FormulaEntryModel> formulaEntryList = new List<FormulaEntryModel>();
                // The empty list above is simply replaced by whatever the JSON in FormulaEntrys
                // decodes to, and that result is stored on the model so CheckBusInfo and
                // CheckFormulaEntry can read it.
                formulaEntryList =
                JsonConvert.DeserializeObject<List<FormulaEntryModel>>(formulaModel.FormulaEntrys);
                formulaModel.FormulaEntryList = formulaEntryList;

                // 业务检查
                // 存储级检查没问题，再执行业务检查
                CheckBusInfo(formulaModel, OperateMode.Add);
                // CheckBusInfo returns nothing and clears Msg before it starts, so a blank Msg
                // here means every business rule passed.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加配方信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddFormula);
                    return false;
                }

                // 业务检查，没有问题后
                arrLog = new ArrayList();
                arrLog.Add("添加配方信息接口-判断检查通过，准备新增数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddFormula);

                // At this point Msg is blank, so a false return reaches the caller with an empty
                // Msg, which marks a data-layer failure rather than a rejected request.
                bool flag = dm.AddFormula(formulaModel);
                if (flag)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加配方信息接口-新增数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddFormula);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加配方信息接口-新增数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddFormula);
                }

                return flag;
            }
            catch
            {
                // Rethrows with the original stack; nothing is logged for exceptions on this path.
                throw;
            }
        }

        /// <summary>
        /// 对应外部「修改配方信息接口」的业务检查及例外处理
        /// </summary>
        /// <returns></returns>
        public bool UpdateFormula()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("修改配方信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateFormula);

                isDBCon = true;
                // 栏位检查(包括‘用户’‘机台’是否存在等共通栏位检查)
                Msg = BLL.MSG.B_CommonMsg.CheckComInfo(formulaModel.Corp, formulaModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }
                // Same stages as AddFormula, but OperateMode.Upt makes CheckBusInfo require that
                // the formula already exists.
                Msg = MSG.B_FormulaMsg.CheckParams(formulaModel, OperateMode.Upt, EquipType.Mixing);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改配方信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateFormula);
                    return false;
                }

                // 反序列化要修改的配方步序列表
                List<FormulaEntryModel> formulaEntryList = new List<FormulaEntryModel>();
                formulaEntryList =
                JsonConvert.DeserializeObject<List<FormulaEntryModel>>(formulaModel.FormulaEntrys);
                formulaModel.FormulaEntryList = formulaEntryList;

                // 业务检查
                // 存储级检查没问题，再执行业务检查
                CheckBusInfo(formulaModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改配方信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateFormula);
                    return false;
                }

                // 业务检查，没有问题后
                arrLog = new ArrayList();
                arrLog.Add("添加配方信息接口-判断检查通过，准备修改数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateFormula);

                // As in AddFormula, a false here leaves Msg empty.
                bool flag = dm.UpdateFormula(formulaModel);
                if (flag)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改配方信息接口-修改数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateFormula);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改配方信息接口-修改数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateFormula);
                }

                return flag;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 对应外部「删除配方信息接口」的业务检查及例外处理
        /// </summary>
        /// <returns></returns>
        public bool DeleteFormula()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("删除配方信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteFormula);

                isDBCon = true;
                // 栏位检查(包括‘用户’‘机台’是否存在等共通栏位检查)
                Msg = BLL.MSG.B_CommonMsg.CheckComInfo(formulaModel.Corp, formulaModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }
                // The delete path decodes no entries, because CheckBusInfo never reads
                // FormulaEntryList in OperateMode.Del.
                Msg = MSG.B_FormulaMsg.CheckParams(formulaModel, OperateMode.Del, EquipType.Mixing);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除配方信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteFormula);
                    return false;
                }

                // 业务检查
                // 存储级检查没问题，再执行业务检查
                CheckBusInfo(formulaModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除配方信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteFormula);
                    return false;
                }

                // 业务检查，没有问题后
                arrLog = new ArrayList();
                arrLog.Add("删除配方信息接口-判断检查通过，准备删除数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteFormula);

                // A false result with an empty Msg means the data layer declined the delete after
                // all checks passed.
                bool flag = dm.DeleteFormula(formulaModel);
                if (flag)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除配方信息接口-删除数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteFormula);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除配方信息接口-删除数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteFormula);
                }

                return flag;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 配方业务检查
        /// 增删改配方时（上传上去的配方步序）检查其是否符合一定的业务规则
        /// </summary>
        /// <param name="model">FormulaModel</param>
        /// <param name="operateMode">操作模式(Add("A")/Del("D")/Upt("U"))</param>
        public void CheckBusInfo(FormulaModel model, string operateMode)
        {
            try
            {
                Msg = string.Empty;
                // Must run before IsFormulExsiting and before the D_Parts instance below, which
                // copies this address.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(model.Corp, model.MachineID.ToString(), MachineAttribute.DBIP);

                // Existence rules: Add needs the formula to be absent, while Upt and Del need it
                // present; a mode string other than these three passes through both branches
                // unchecked.
                if (dm.IsFormulExsiting(model))
                {
                    if (operateMode == OperateMode.Add)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0008"), Mtd.GetWordByCode("W0001"));
                        return;
                    }
                }
                else
                {
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0009"), Mtd.GetWordByCode("W0001"));
                        return;
                    }
                }

                if (operateMode == OperateMode.Del)
                {
                    //根据监控配方是否被消耗过
                    if (!Mtd.AllowDeleteFormula && !dm.CanBeDeleteFormula(model))
                    {
                        Msg = Mtd.GetWordByCode("A0021");
                        return;
                    }
                }

                // 检查配方步序栏位,确保‘前工程零件(原材料)基本信息’已有该零件
                if (operateMode == OperateMode.Add || operateMode == OperateMode.Upt)
                {
                    // Loads the whole parts table once, so each entry can be checked in memory
                    // instead of with a query per entry.
                    var partsDt = new D_Parts() { DBIP = dm.DBIP }.GetParts();

                    // If any entry names an unknown material, the method stops here. Only when
                    // every material is known does control reach CheckFormulaEntry, and since
                    // nothing runs after that call, the Msg it leaves becomes the result of this
                    // method.
                    ArrayList errOfNotExistMaterialNoList = GetNotExistMaterial(partsDt, model.FormulaEntryList);
                    if (errOfNotExistMaterialNoList.Count > 0)
                    {
                        // The missing numbers are joined with commas, e.g. entries M1, M2, M1 with
                        // M1 absent yield "M1" once.
                        Msg = string.Format(Mtd.GetWordByCode("A0022"),
                            string.Join(",", errOfNotExistMaterialNoList.ToArray()));
                        return;
                    }

                    //必有的检查逻辑在这->下料站（料仓和地称）检查确保没有有未添加的料对应的料仓(或地称)
                    CheckFormulaEntry(model);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 对照原料主表，查出原料表中不存在，而配方步序中存在的原料号
        /// </summary>
        /// <param name="dtMaterials"></param>
        /// <param name="formulaEntryList"></param>
        /// <returns></returns>
        public ArrayList GetNotExistMaterial(DataTable dtMaterials, List<FormulaEntryModel> formulaEntryList)
        {
            try
            {
                // Keeps the first-seen order and skips repeats via Contains, e.g. entries X, Y, X,
                // Z with X and Z unknown return [X, Z]; an empty entry list returns an empty list.
                ArrayList partNoList = new ArrayList();
                foreach (var formulaEntry in formulaEntryList)
                {
                    if (!isMaterialNoExist(dtMaterials, formulaEntry.MaterialNo) && !partNoList.Contains(formulaEntry.MaterialNo))
                    {
                        partNoList.Add(formulaEntry.MaterialNo);
                    }
                }
                return partNoList;
            }
            catch
            {
                throw;
            }
        }

        public bool isMaterialNoExist(DataTable dtMaterials, string MaterialNo)
        {
            try
            {
                bool flag = false;

                // Exact, case-sensitive comparison against the PartNo column; one matching row is
                // enough for true, though ToList still scans the whole table.
                EnumerableRowCollection<DataRow> rowList = dtMaterials.AsEnumerable().Where(
                    q => q.Field<string>("PartNo").Equals(MaterialNo));

                if (rowList != null && rowList.ToList().Count > 0)
                {
                    flag = true;
                }

                return flag;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查配方步序栏位,确保：
        /// 1、下料站（料仓和地称）检查确保没有有未添加的料对应的料仓(或地称)
        /// 2、同一配方步序里不能存在相同物料号
        /// 3、投入顺序必须是连续的
        /// </summary>
        /// <param name="model">FormulaModel</param>
        public void CheckFormulaEntry(FormulaModel model)
        {
            try
            {
                // Relies on dm.DBIP already being set, which CheckBusInfo does before calling this
                // method.
                DataTable dtTankAndMaterials = dm.GetMaterialBuckets();
                // Cleared so that falling through all three steps leaves the blank Msg that
                // callers treat as success.
                Msg = string.Empty;

                // 步骤1：检查下料站（料仓和地称）
                var tankOfMaterialNo = from m in model.FormulaEntryList
                                       join d in dtTankAndMaterials.AsEnumerable()  // left outer join
                                       on m.MaterialNo equals d.Field<string>("MaterialNo")
                                       into t
                                       from tt in t.DefaultIfEmpty()
                                       select new
                                       {
                                           // The left join yields at least one row per entry:
                                           // unmatched materials get BucketNo "-1", and a material
                                           // mapped to two buckets yields two rows, e.g. entries A
                                           // and B with only A mapped to bucket 3 give
                                           // (A,3),(B,-1).
                                           MaterialNo = m.MaterialNo,
                                           BucketNo
                                           = tt == null ? "-1" : tt.Field<string>("BucketNo")           // 库位号 -1 代表该零件没配置
                                       };

                // 如果是人力称配方
                if (!model.RubberScaleExist)
                {
                    // Applies only when RubberScaleExist is false; when it is true, unmapped
                    // materials pass this step and are grouped as non-bucket materials in step 3.
                    var loseTankMaterialList
                     = from f in tankOfMaterialNo
                       where f.BucketNo.Equals("-1")
                       select new
                       {
                           MaterialNo = f.MaterialNo
                       };
                    if (loseTankMaterialList != null && loseTankMaterialList.ToList().Count > 0)
                    {
                        string materialStr = string.Empty;
                        // Built per entry row, so a material used in two steps without a bucket is
                        // listed twice, e.g. "M5,M5".
                        materialStr
                            = string.Join(",", loseTankMaterialList.ToList().Select(s => s.MaterialNo).ToArray());
                        Msg = string.Format(Mtd.GetWordByCode("A0020"), materialStr);
                        return;
                    }
                }

                //步骤2：同一配方步序里不能存在相同物料号
                var materialSameList = from g in
                                           (from q in model.FormulaEntryList
                                            group q by new
                                            {
                                                // Grouping by material and step allows the same
                                                // material in different steps; only a repeat within
                                                // one step fails, e.g. M1 twice at step 2. Only the
                                                // first duplicate group is reported.
                                                q.MaterialNo,
                                                q.StepNo // 投入顺序
                                            })
                                       where g.Count() > 1
                                       select g.Key;
                if (materialSameList != null && materialSameList.ToList().Count > 0)
                {
                    Msg = string.Format(
                        Mtd.GetWordByCode("A0023"), materialSameList.FirstOrDefault().StepNo, materialSameList.FirstOrDefault().MaterialNo);
                    return;
                }

                //步骤3：投入顺序必须是连续的
                List<int> nonTankStepNoList = new List<int>();
                // Steps are split by whether their material has a bucket row, and each list keeps
                // distinct numbers. A step that mixes both kinds of material appears in both
                // lists.
                List<int> hasTankStepNoList = new List<int>();
                foreach (var formulaEntry in model.FormulaEntryList)
                {
                    if (isMaterialInTank(dtTankAndMaterials, formulaEntry.MaterialNo))
                    {
                        if (hasTankStepNoList.IndexOf(formulaEntry.StepNo) < 0)
                        {
                            hasTankStepNoList.Add(formulaEntry.StepNo);
                        }
                    }
                    else
                    {
                        if (nonTankStepNoList.IndexOf(formulaEntry.StepNo) < 0)
                        {
                            nonTankStepNoList.Add(formulaEntry.StepNo);
                        }
                    }
                }
                //（1）检查使用料仓的料投入顺序
                if (hasTankStepNoList.Count > 0)
                {
                    // A sorted, distinct list is gap-free exactly when max − min equals count − 1,
                    // e.g. [1,2,4] gives 3 ≠ 2 and fails with A0026, while [2,3] fails earlier
                    // because it does not start at 1. Values of 1 or lower pass the start test.
                    hasTankStepNoList.Sort();
                    if (hasTankStepNoList[0] > 1)
                    {
                        Msg = Mtd.GetWordByCode("A0024");
                        return;
                    }
                    if ((hasTankStepNoList[(hasTankStepNoList.Count - 1)] - hasTankStepNoList[0])
                        != hasTankStepNoList.Count - 1)
                    {
                        Msg = Mtd.GetWordByCode("A0026");
                        return;
                    }
                }
                //（2）检查使用称配料的料投入顺序
                if (nonTankStepNoList.Count > 0)
                {
                    // Checked independently of the bucket list, so each kind numbers from 1 on its
                    // own: bucket steps [1,2] with scale steps [1,2,3] pass.
                    nonTankStepNoList.Sort();
                    if (nonTankStepNoList[0] > 1)
                    {
                        Msg = Mtd.GetWordByCode("A0025");
                        return;
                    }
                    if ((nonTankStepNoList[(nonTankStepNoList.Count - 1)] - nonTankStepNoList[0])
                        != nonTankStepNoList.Count - 1)
                    {
                        Msg = Mtd.GetWordByCode("A0027");
                        return;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 物料是否在料仓
        /// </summary>
        /// <param name="dtTankAndMaterials"></param>
        /// <param name="MaterialNo"></param>
        /// <returns></returns>
        public bool isMaterialInTank(DataTable dtTankAndMaterials, string MaterialNo)
        {
            try
            {
                // A null or empty table returns false, so every material then counts as non-bucket
                // in CheckFormulaEntry step 3.
                if (dtTankAndMaterials != null && dtTankAndMaterials.Rows.Count > 0)
                {
                    // Rows whose MaterialNo is DBNull are excluded by the first condition, since
                    // Field<object> yields null for them.
                    EnumerableRowCollection<DataRow> rowList =
                        dtTankAndMaterials.AsEnumerable().Where(q =>
                            q.Field<object>("MaterialNo") != null
                                && q.Field<string>("MaterialNo").Equals(MaterialNo));
                    if (rowList != null && rowList.ToList().Count > 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                throw;
            }

            // Reached when the table is empty or no row matches.
            return false;
        }
        #endregion ==============================对应外部接口================================
    }
}
