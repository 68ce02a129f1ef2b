/*
 * Validates and applies add, update and delete requests for a raw-material barcode record, with
 * each public method taking the model as its parameter. Each method logs and then runs the field
 * check, CheckBusInfo and the data-layer write, returning false with Msg set at the first failure.
 * A write counts as successful only when the returned count is above zero. Only AddMaterialBarcode
 * runs the common corp/machine check and touches isDBCon. CheckBusInfo points dm at the machine's
 * database address before any lookup and reports its verdict only through Msg.
 */
using System;
using System.Collections;
using System.Data;
using AutoScale.DAL.MWS;
using AutoScale.Model;
using Common;
using Common.ConfigurationPolicy;

namespace AutoScale.BLL.MWS
{
    /// <summary>
    /// 原料条码信息接口
    /// </summary>
    public class B_MaterialBarcode
    {
        /// <summary>
        /// Shared by all calls on this instance; its DBIP is reassigned on every CheckBusInfo call.
        /// </summary>
        D_MaterialBarcode dm = new D_MaterialBarcode();
        public bool isDBCon = true;
        ArrayList arrLog = null;

        /// <summary>
        /// 错误说明
        /// </summary>
        public string Msg { get; set; }

        #region ==============================对应外部接口================================

        /// <summary>
        /// 对应外部「添加原料条码信息接口」的业务检查及例外处理
        /// </summary>
        /// <param name="materialBarcodeModel"></param>
        /// <returns></returns>
        public bool AddMaterialBarcode(MaterialBarcodeModel materialBarcodeModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("添加原料条码信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddMaterialBarcode);

                // Reset per call so only a failure of the common check below leaves it false.
                isDBCon = true;
                // 栏位检查(包括‘用户’‘机台’是否存在等共通栏位检查)
                Msg = BLL.MSG.B_CommonMsg.CheckComInfo(materialBarcodeModel.Corp, materialBarcodeModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }
                Msg = MSG.B_MaterialBarcodeMsg.CheckParams(materialBarcodeModel, OperateMode.Add);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加原料条码信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddMaterialBarcode);
                    return false;
                }

                // 业务检查
                CheckBusInfo(materialBarcodeModel, OperateMode.Add);
                // CheckBusInfo clears Msg first, so a blank value here means every business rule
                // passed.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加原料条码信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddMaterialBarcode);
                    return false;
                }

                // 业务检查，没有问题后
                arrLog = new ArrayList();
                arrLog.Add("添加原料条码信息接口-判断检查通过，准备新增数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddMaterialBarcode);

                // A count of zero is treated as failure while Msg stays blank, which separates it
                // from rejected input.
                if (dm.AddMaterialBarcode(materialBarcodeModel) > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加原料条码信息接口-新增数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddMaterialBarcode);
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加原料条码信息接口-新增数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.AddMaterialBarcode);
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 对应外部「修改原料条码信息接口」的业务检查及例外处理
        /// </summary>
        /// <param name="materialBarcodeModel"></param>
        /// <returns></returns>
        public bool UpdateMaterialBarcode(MaterialBarcodeModel materialBarcodeModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("修改原料条码信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateMaterialBarcode);

                // 栏位检查
                Msg = MSG.B_MaterialBarcodeMsg.CheckParams(materialBarcodeModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改原料条码信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateMaterialBarcode);
                    return false;
                }

                // 业务检查
                // 存储级检查没问题，再执行业务检查
                CheckBusInfo(materialBarcodeModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改原料条码信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateMaterialBarcode);
                    return false;
                }

                // 业务检查，没有问题后
                arrLog = new ArrayList();
                arrLog.Add("修改原料条码信息接口-判断检查通过，准备修改数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateMaterialBarcode);

                // Success needs at least one affected row; zero returns false with an empty Msg.
                if (dm.UpdateMaterialBarcode(materialBarcodeModel) > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改原料条码信息接口-修改数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateMaterialBarcode);
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改原料条码信息接口-修改数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.UpdateMaterialBarcode);
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 对应外部「删除原料条码信息接口」的业务检查及例外处理
        /// </summary>
        /// <param name="materialBarcodeModel"></param>
        /// <returns></returns>
        public bool DeleteMaterialBarcode(MaterialBarcodeModel materialBarcodeModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("删除原料条码信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteMaterialBarcode);

                // 栏位检查
                Msg = MSG.B_MaterialBarcodeMsg.CheckParams(materialBarcodeModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除原料条码信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteMaterialBarcode);
                    return false;
                }

                // 业务检查
                // 存储级检查没问题，再执行业务检查
                CheckBusInfo(materialBarcodeModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除原料条码信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteMaterialBarcode);
                    return false;
                }

                // 业务检查，没有问题后
                arrLog = new ArrayList();
                arrLog.Add("删除原料条码信息接口-判断检查通过，准备删除数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteMaterialBarcode);
                // As with update, zero affected rows gives false with a blank Msg.
                if (dm.DeleteMaterialBarcode(materialBarcodeModel) > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除原料条码信息接口-删除数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteMaterialBarcode);
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除原料条码信息接口-删除数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebSvr, WriteDataIFCode.DeleteMaterialBarcode);
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 原料条码业务检查
        /// </summary>
        /// <param name="model"></param>
        /// <param name="operateMode"></param>
        public void CheckBusInfo(MaterialBarcodeModel model, string operateMode)
        {
            try
            {
                Msg = string.Empty;
                // Must precede IsBarcodeExsiting, IsBarcodeUsed and the D_Parts lookup, which
                // copies this address.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(model.Corp, model.MachineID.ToString(), MachineAttribute.DBIP);
                // Add needs the barcode to be absent, while Upt and Del need it present; any other
                // mode string passes both branches.
                if (dm.IsBarcodeExsiting(model))
                {
                    if (operateMode == OperateMode.Add)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0008"), Mtd.GetWordByCode("W0012"));
                        return;
                    }
                }
                else
                {
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0009"), Mtd.GetWordByCode("W0012"));
                        return;
                    }
                }

                // Queried for every mode, but only Upt and Del are blocked by a used barcode; Add
                // ignores the result.
                if (dm.IsBarcodeUsed(model))
                {
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        Msg = Mtd.GetWordByCode("A0014");
                        return;
                    }
                }

                if (operateMode == OperateMode.Add || operateMode == OperateMode.Upt)
                {
                    //检查原料号是否存在

                    PartsModel partsModel = new PartsModel();
                    partsModel.Corp = model.Corp;
                    partsModel.MachineID = model.MachineID;
                    partsModel.PartNo = model.MaterialNo;

                    // The lookup is narrowed by corp, machine and the barcode's material number,
                    // so zero rows means that material is unknown.
                    DataTable dtMaterial = new D_Parts() { DBIP = dm.DBIP }.GetParts(partsModel);
                    if (dtMaterial.Rows.Count == 0)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0022"), partsModel.PartNo);
                        return;
                    }
                    // Always true after the zero-row return above; only the first row is examined.
                    if (dtMaterial.Rows.Count > 0)  //检查零件是否是原料
                    {
                        // The column's text is compared with the enum's integer written as text,
                        // so it must hold the bare number for a product to be rejected.
                        if (dtMaterial.Rows[0]["PartClass"].ToString().Equals(((int)PartsClass.Product).ToString()))
                        {
                            Msg = string.Format(Mtd.GetWordByCode("A0011"), partsModel.PartNo);
                            return;
                        }
                    }
                }
            }
            catch
            {
                // Rethrows unchanged; callers receive lookup exceptions without a Msg.
                throw;
            }
        }
        #endregion ==============================对应外部接口================================
    }
}
