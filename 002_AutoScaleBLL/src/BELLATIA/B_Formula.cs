/*
 * Validates a formula (recipe) for a machine and then adds, updates or deletes it through
 * D_Formula. The model constructor first copies the machine's MachineType, FunctionType,
 * OnLineManualScaleType and MSBucketNum attributes onto the model. Each public operation then runs
 * a communication check, a field check and the business check CheckBusInfo, in that order, and
 * only then calls the data layer. Failures come back as a false return with the reason in Msg, and
 * isDBCon is set false only when the communication check fails. CheckBusInfo points the data layer
 * at the machine's DBIP attribute and checks that the formula's existence fits the operation. For
 * add and update it also confirms every entry's part number exists and checks bucket assignment in
 * CheckFormulaEntry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using AutoScale.DAL.BELLATIA;
using System.Data;
using Newtonsoft.Json;
using AutoScale.Model;
namespace AutoScale.BLL.BELLATIA
{
    public class B_Formula
    {
        /// <summary>
        /// Rebuilt as a new list before each log write, so each WriteReadmeLog call receives only
        /// the single message just added.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// Reset to true at the start of each operation and cleared only when the communication
        /// check returns a message. When an operation returns false, this lets callers tell a
        /// connection failure from a validation failure.
        /// </summary>
        public bool isDBCon = true;
        /// <summary>
        /// Data-layer instance used by every check and by the final save. CheckBusInfo sets its
        /// DBIP, and the save later in the same operation runs on this same instance.
        /// </summary>
        private D_Formula dm = new D_Formula();
        /// <summary>
        /// Set only by the model constructor and read by AddFormula, UpdateFormula and
        /// DeleteFormula, so those three need an instance built with a model.
        /// </summary>
        private FormulaModel formulaModel;
        /// <summary>
        /// Leaves formulaModel unset, so only the methods that take their own arguments, such as
        /// CheckBusInfo and GetNotExistMaterial, are usable from an instance built this way.
        /// </summary>
        public B_Formula() { }
        public B_Formula(FormulaModel _formulaModel) 
        {
            formulaModel = _formulaModel;

            // Each attribute is fetched twice, once to test for blank and once to convert. A blank
            // attribute keeps the value already on the model. A non-numeric one makes
            // Convert.ToInt32 throw FormatException out of the constructor. The caller's model
            // object is updated in place.
            if (!string.IsNullOrWhiteSpace(ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(), MachineAttribute.MachineType)))
            {
                formulaModel.MachineType = Convert.ToInt32(ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(), MachineAttribute.MachineType));
            }

            if (!string.IsNullOrWhiteSpace(ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(), MachineAttribute.FunctionType)))
            {
                formulaModel.FunctionType = Convert.ToInt32(ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(), MachineAttribute.FunctionType));
            }
            if (!string.IsNullOrWhiteSpace(ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(), MachineAttribute.OnLineManualScaleType)))
            {
                formulaModel.OnLineManualScaleType = Convert.ToInt32(ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(), MachineAttribute.OnLineManualScaleType));
            }
            if (!string.IsNullOrWhiteSpace(ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(), MachineAttribute.MSBucketNum)))
            {
                formulaModel.MSBucketNum = Convert.ToInt32(ServiceHelper.GetMachineAttributeValue(formulaModel.Corp, formulaModel.MachineID.ToString(), MachineAttribute.MSBucketNum));
            }
        }
        /// <summary>
        /// Holds the failure text of the last check that failed. It is empty after a passing
        /// CheckBusInfo, and it is how CheckBusInfo and CheckFormulaEntry report back to the
        /// operation methods.
        /// </summary>
        public string Msg { get; set; }
        #region API
        /// <summary>
        /// 添加配方信息接口
        /// </summary>
        /// <returns></returns>
        public bool AddFormula()
        {
            // The checks run in order and stop at the first failure, returning false with the
            // reason in Msg. Otherwise the data layer's result is returned. The catch rethrows, so
            // exceptions reach the caller unchanged.
            try
            {
                //判断检查
                arrLog = new ArrayList();
                arrLog.Add("添加配方信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.AddFormula);

                isDBCon = true;
                //通讯检查
                Msg = MSG.B_CommonMsg.CheckComInfo(formulaModel.Corp, formulaModel.MachineID.ToString());
                // A communication failure returns without writing a log line, unlike the later
                // checks.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }
                //栏位检查
                Msg = MSG.B_FormulaMsg.CheckParams(formulaModel, OperateMode.Add, EquipType.All);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加配方信息接口-栏位检查未通过，错误信息:{0}",Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.AddFormula);
                    return false;
                }
                List<FormulaEntryModel> lstFormulaEntryModel = new List<FormulaEntryModel>();
                // Entries are deserialized only after the field check passes, because CheckBusInfo
                // and CheckFormulaEntry read FormulaEntryList. Malformed JSON throws out of the
                // method.
                lstFormulaEntryModel = JsonConvert.DeserializeObject<List<FormulaEntryModel>>(formulaModel.FormulaEntrys);
                formulaModel.FormulaEntryList = lstFormulaEntryModel;
                //业务检查
                CheckBusInfo(formulaModel, OperateMode.Add);
                // CheckBusInfo returns nothing, so its verdict is read from Msg, which it clears
                // on entry.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加配方信息接口-业务检查未通过，错误信息:{0}",Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.AddFormula);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("添加配方信息接口-判断检查通过，准备新增数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.AddFormula);

                // Reached only with Msg empty. Entries in the model may now carry IsManualMaterial
                // flags set by CheckFormulaEntry.
                bool ifSucess = dm.AddFormula(formulaModel);

                if (ifSucess)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加配方信息接口-新增数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.AddFormula);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加配方信息接口-新增数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.AddFormula);
                }

                return ifSucess;
            }
            catch { throw; }
        }

        /// <summary>
        /// 修改配方信息
        /// </summary>
        /// <returns></returns>
        public bool UpdateFormula()
        {
            try
            {
                //判断检查
                arrLog = new ArrayList();
                arrLog.Add("修改配方信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.UpdateFormula);

                // Same order as AddFormula but with OperateMode.Upt, so CheckBusInfo rejects a
                // formula that does not yet exist.
                isDBCon = true;
                //通讯检查
                Msg = MSG.B_CommonMsg.CheckComInfo(formulaModel.Corp, formulaModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }
                //栏位检查
                Msg = MSG.B_FormulaMsg.CheckParams(formulaModel, OperateMode.Upt, EquipType.All);

                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改配方信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.UpdateFormula);
                    return false;
                }

                List<FormulaEntryModel> lstFormulaEntryModel = new List<FormulaEntryModel>();
                lstFormulaEntryModel = JsonConvert.DeserializeObject<List<FormulaEntryModel>>(formulaModel.FormulaEntrys);
                formulaModel.FormulaEntryList = lstFormulaEntryModel;
                //业务检查
                CheckBusInfo(formulaModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改配方信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.UpdateFormula);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("添加配方信息接口-判断检查通过，准备修改数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.UpdateFormula);

                bool ifSucess = dm.UpdateFormula(formulaModel);

                if (ifSucess)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改配方信息接口-修改数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.UpdateFormula);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改配方信息接口-修改数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.UpdateFormula);
                }

                return ifSucess;
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除配方信息
        /// </summary>
        /// <returns></returns>
        public bool DeleteFormula()
        {
            // Same order again, but FormulaEntrys is never deserialized, because the delete path
            // of CheckBusInfo does not read FormulaEntryList.
            try
            {

                //判断检查
                arrLog = new ArrayList();
                arrLog.Add("删除配方信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.DeleteFormula);

                isDBCon = true;
                //通讯检查
                Msg = MSG.B_CommonMsg.CheckComInfo(formulaModel.Corp, formulaModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }
                //栏位检查
                Msg = MSG.B_FormulaMsg.CheckParams(formulaModel, OperateMode.Del, EquipType.All);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除配方信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.DeleteFormula);
                    return false;
                }
                //业务检查
                CheckBusInfo(formulaModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除配方信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.DeleteFormula);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("删除配方信息接口-判断检查通过，准备删除数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.DeleteFormula);

                // Reached once the formula is known to exist and, unless Mtd.AllowDeleteFormula is
                // true, is not referenced.
                bool ifSucess = dm.DeleteFormula(formulaModel);

                if (ifSucess)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除配方信息接口-删除数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.DeleteFormula);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除配方信息接口-删除数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.API, WriteDataIFCode.DeleteFormula);
                }

                return ifSucess;
            }
            catch { throw; }
        }
        #endregion

        /// <summary>
        /// 检查业务
        /// </summary>
        /// <param name="model"></param>
        /// <param name="operateMode"></param>
        /// <returns></returns>
        public void CheckBusInfo(FormulaModel model, string operateMode)
        {
            // Order matters here. DBIP must be on dm before its first query, and the existence
            // test decides whether the later checks run. Part numbers are checked before buckets,
            // so an unknown part is reported as unknown rather than as lacking a bucket.
            try
            {
                // Cleared first, so an empty Msg on return means every business check passed.
                Msg = string.Empty;
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(model.Corp, model.MachineID.ToString(), MachineAttribute.DBIP);
                //检查配方是否存在
                bool isMaterialNoExisting = dm.IsFormulExsiting(model);

                // Existence is tested for every mode, but only a conflict stops here: an existing
                // formula blocks Add, and a missing one blocks Upt and Del.
                if (isMaterialNoExisting)
                {
                    if (operateMode == OperateMode.Add)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0008"), Mtd.GetWordByCode("W0001"));//{0}已存在
                        return;
                    }
                }
                else
                {
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0009"), Mtd.GetWordByCode("W0001"));//{0}不存在
                        return;
                    }
                }
                //是否允许直接修改、删除
                if (operateMode == OperateMode.Del)//删除检查
                {
                    // The reference lookup runs only when Mtd.AllowDeleteFormula is false. When it
                    // is true, any existing formula can be deleted.
                    if (!Mtd.AllowDeleteFormula)
                    {
                        //查该配方是否被引用
                        if (!dm.CanBeDeleteFormula(model))
                        {
                            Msg = Mtd.GetWordByCode("A0021");
                            return;
                        }
                    }
                }
                // Delete never reaches the part and bucket checks.
                if (operateMode == OperateMode.Add||operateMode==OperateMode.Upt)
                {
                    //获取料号数据
                    AutoScale.DAL.BELLATIA.D_Parts Parts = new AutoScale.DAL.BELLATIA.D_Parts();
                    // The parts table is read from the same database address as the formula
                    // queries.
                    Parts.DBIP = dm.DBIP;
                    DataTable dtMaterails = Parts.GetParts();
                    ArrayList arr = GetNotExistMaterial(dtMaterails, model.FormulaEntryList);
                    if (arr.Count > 0)
                    {
                        // All unknown part numbers go into one message, joined with commas. For
                        // example, entries X, Y and Z with only Y known give "X,Z".
                        Msg = string.Format(Mtd.GetWordByCode("A0022"), string.Join(",", arr.ToArray()));
                        return;
                    }
                    //克重换算、料斗是否存在、在线补料数量
                    CheckFormulaEntry(model);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// 获取不存在的料号
        /// </summary>
        /// <param name="dtMaterials"></param>
        /// <param name="formulaEntryList"></param>
        /// <returns></returns>
        public ArrayList GetNotExistMaterial(DataTable dtMaterials,List<FormulaEntryModel> formulaEntryList)
        {
            try
            {
                // Keeps entry order. An unknown part number that appears in two entries is listed
                // twice.
                ArrayList arr = new ArrayList();
                foreach (FormulaEntryModel m in formulaEntryList)
                {
                    //检查料号是否存在
                    bool isExisting = isMaterialNoExisting(dtMaterials,m.MaterialNo);
                    if (!isExisting)
                    {
                        arr.Add(m.MaterialNo);
                        continue;
                    }
                }
                return arr;
            }
            catch { throw; }
        }
        /// <summary>
        /// 料号是否存在
        /// </summary>
        /// <param name="dtMaterials"></param>
        /// <param name="MaterialNo"></param>
        /// <returns></returns>
        public bool isMaterialNoExisting(DataTable dtMaterials, string MaterialNo)
        {
            try
            {
                bool isMaterialNoExisting = false;
                // Uses string.Equals, which is ordinal and case-sensitive, so a stored "ab" does
                // not match "AB".
                var rs = from p in dtMaterials.AsEnumerable()
                         where p.Field<string>("PartNo").Equals(MaterialNo)
                         select p;
                // Runs the query and counts the matches; a single matching row is enough.
                if (rs != null && rs.ToList().Count>0)
                {
                    isMaterialNoExisting = true;
                }
                return isMaterialNoExisting;
            }
            catch { throw; }
        }
        /// <summary>
        /// 对于配方明细进行检查
        /// </summary>
        /// <param name="model"></param>
        public void CheckFormulaEntry(FormulaModel model)
        {
            try
            {
                #region 克重换算,料斗是否存在
                // Per-part bucket rows for this model, whose PartNo and BucketNo columns are read
                // as strings.
                DataTable dtMaterialBuckets = dm.GetMaterialBuckets(model);
                Msg = string.Empty;
                // Left join of entries to bucket rows. An entry with no row gets BucketNo "-1",
                // and an entry whose part has several rows appears once per row. Example: entries
                // A and B with only A→3 give (A,3) and (B,-1).
                var rs1 = from f in model.FormulaEntryList//不存在则料斗为-1
                          join t in dtMaterialBuckets.AsEnumerable()
                          on new { Material_No = f.MaterialNo } equals new { Material_No = t.Field<string>("PartNo") } into temp
                          from tt in temp.DefaultIfEmpty()
                          select new { MaterialNo = f.MaterialNo, BucketNo = tt == null ? "-1" : tt.Field<string>("BucketNo") };
                // Only these function types and Grab are checked. Any other FunctionType returns
                // with Msg empty.
                if(model.FunctionType==(int)FunctionType.Add
                    ||model.FunctionType==(int)FunctionType.Discharging
                    ||model.FunctionType==(int)FunctionType.All)//配料，人工配料
                {
                    var res = from f in rs1
                              where !f.BucketNo.Equals("-1")//必须存在料斗
                            select f;
                    // At least one entry must have a bucket. With (A,3),(B,-1) this passes because
                    // of A.
                    if(res==null|| res.ToList().Count<=0)
                    {
                        Msg = Mtd.GetWordByCode("A0034");
                        return;
                    }
                    // Every entry needs a bucket when no online manual supply is set, or when it
                    // is set and MSBucketNum is above zero. With (A,3),(B,-1) and
                    // OnLineManualScaleType 0, Msg becomes A0020 listing B. A negative
                    // OnLineManualScaleType, or a positive one with a negative MSBucketNum,
                    // matches neither this branch nor the next, so bucketless entries pass.
                    if(model.OnLineManualScaleType==0
                        ||(model.OnLineManualScaleType > 0&& model.MSBucketNum>0))//不需要在线人工补料 或需要在线人工补料但料斗数量已设定
                    {
                        var rsFail = from f in rs1
                                     where f.BucketNo.Equals("-1")
                                     select new { MaterialNo = f.MaterialNo };
                        if (rsFail != null && rsFail.ToList().Count > 0)
                        {
                            string strFail = string.Empty;
                            strFail = string.Join(",", rsFail.ToList().Select(s => s.MaterialNo).ToArray()); // Join<String>采料号
                            Msg = string.Format(Mtd.GetWordByCode("A0020"), strFail);
                            return;
                        }
                    }
                    // With manual supply on and MSBucketNum 0, bucketless entries are allowed but
                    // flagged as manual material. With (A,3),(B,-1), OnLineManualScaleType 1 and
                    // MSBucketNum 0, B's IsManualMaterial becomes true and Msg stays empty.
                    if(model.OnLineManualScaleType>0&&model.MSBucketNum==0)//需要在线人工补料 但料斗未设定
                    {
                        var rsFail = from p in model.FormulaEntryList
                                     join q in dtMaterialBuckets.AsEnumerable()
                                     on new { Material_No = p.MaterialNo } equals new { Material_No = q.Field<string>("PartNo") } into temp
                                     from tt in temp.DefaultIfEmpty()
                                     where tt==null
                                     select p;
                        // Repeats the left join so it can select the entry objects themselves.
                        // Setting the flag changes the FormulaEntryList items that the save later
                        // receives.
                        rsFail.ToList().ForEach(
                            f => { f.IsManualMaterial = true; }
                            );
                        
                    }
                }
                else if(model.FunctionType==(int)FunctionType.Grab)//抓取
                {
                    // For MachineType 99, bucketless entries are rejected only when MSBucketNum is
                    // above zero. With zero or less, any bucket assignment passes.
                    if(model.MachineType==99)//第四投设备限制料斗必须全部添加
                    {
                        if(model.MSBucketNum>0)//料斗数已经存在
                        {
                            var rsFail = from f in rs1
                                where f.BucketNo.Equals("-1")
                                select new { MaterialNo = f.MaterialNo };
                            if (rsFail != null && rsFail.ToList().Count > 0)
                            {
                                string strFail = string.Empty;
                                strFail = string.Join(",", rsFail.ToList().Select(s => s.MaterialNo).ToArray()); // Join<String>采料号
                                Msg = string.Format(Mtd.GetWordByCode("A0020"), strFail);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // For other machine types, any bucketless entry is rejected.
                        var rsFail = from f in rs1
                                     where f.BucketNo.Equals("-1")
                                     select new { MaterialNo = f.MaterialNo };
                        if (rsFail != null && rsFail.ToList().Count > 0)
                        {
                            string strFail = string.Empty;
                            strFail = string.Join(",", rsFail.ToList().Select(s => s.MaterialNo).ToArray()); // Join<String>采料号
                            // Msg is set without returning, which ends the method the same way
                            // because no code follows.
                            Msg = string.Format(Mtd.GetWordByCode("A0020"), strFail);
                        }
                    }
                }
                #endregion
            }
            catch { throw; }
        }

    }
}
