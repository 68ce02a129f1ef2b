/*
 * Validates and applies add, update and delete requests for material barcode records, and logs
 * each stage to the BELLATIA data log. Every public operation runs the same sequence: field
 * checks, then CheckBusInfo for business rules against the machine's database, then one
 * data-access call whose affected-row count decides the boolean result. A failure returns false
 * and leaves its reason in Msg, while exceptions are rethrown unchanged. CheckBusInfo also sets
 * the data-access object's DBIP, so the write that follows depends on it having run earlier in the
 * same call.
 */
using System;
using System.Collections;
using System.Data;
using AutoScale.DAL.BELLATIA;
using AutoScale.DAL;
using AutoScale.Model;
using Common;
using Common.ConfigurationPolicy;

namespace AutoScale.BLL.BELLATIA
{
    /// <summary>
    /// 原料条码管理
    /// </summary>
    public class B_MaterialBarcode
    {
        #region Property

        /// <summary>
        /// Holds the reason for the most recent failed check. Each operation tests it with
        /// IsNullOrWhiteSpace, so null, empty or whitespace all mean the step passed. Every check
        /// overwrites it, so read it right after a call returns false.
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// Shared data-access object. CheckBusInfo assigns its DBIP from the machine's attributes,
        /// and the existence, usage and write calls then use it, so one instance carries the target
        /// database across the checks and the write of a single call.
        /// </summary>
        D_MaterialBarcode dm = new D_MaterialBarcode();
        /// <summary>
        /// Log buffer. Each log write gets a fresh list, so an entry never repeats lines from an
        /// earlier step.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// 数据库是否连接正常
        /// </summary>
        public bool isDBCon = true;
        #endregion

        #region 添加原料条码管理

        /// <summary>
        /// 添加原料条码管理
        /// </summary>
        /// <param name="materialBarcodeModel">添加信息</param>
        public bool AddMaterialBarcode(MaterialBarcodeModel materialBarcodeModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("添加原料条码信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddMaterialBarcode);

                // The common company/machine check fails fast here and writes no log entry.
                // CheckBusInfo repeats the same check later, so update and delete still get it
                // even though they skip this step.
                Msg = MSG.B_CommonMsg.CheckComInfo(materialBarcodeModel.Corp, materialBarcodeModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = true;
                    return false;
                }

                // Field validation in Add mode. A message stops the call before any database
                // access, because DBIP is not resolved until CheckBusInfo runs.
                Msg = MSG.B_MaterialBarcodeMsg.CheckParams(materialBarcodeModel, OperateMode.Add);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加原料条码信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddMaterialBarcode);
                    return false;
                }

                // CheckBusInfo returns nothing and reports only through Msg, so its result is read
                // from the property.
                CheckBusInfo(materialBarcodeModel, OperateMode.Add);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加原料条码信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddMaterialBarcode);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("添加原料条码信息接口-判断检查通过，准备新增数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddMaterialBarcode);
                // Returns true only when the insert reports at least one affected row. Zero is
                // logged and returned as false while Msg holds no failure text, so a caller cannot
                // tell a failed write from a passed check by Msg alone.
                if (dm.AddMaterialBarcode(materialBarcodeModel) > 0)//database add
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加原料条码信息接口-新增数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddMaterialBarcode);
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加原料条码信息接口-新增数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddMaterialBarcode);
                    return false;
                }
            }
            catch
            {
                // The bare rethrow keeps the original stack trace. Nothing is logged or converted
                // here, so database and lookup errors reach the caller as exceptions rather than
                // as false.
                throw;
            }
        }
        #endregion

        #region 修改原料条码管理

        /// <summary>
        /// 修改原料条码管理
        /// </summary>
        /// <param name="materialBarcodeModel">修改信息</param>
        public bool UpdateMaterialBarcode(MaterialBarcodeModel materialBarcodeModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("修改原料条码信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateMaterialBarcode);

                // Update starts directly with field validation in its own mode. The
                // company/machine check happens inside CheckBusInfo.
                Msg = MSG.B_MaterialBarcodeMsg.CheckParams(materialBarcodeModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改原料条码信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateMaterialBarcode);
                    return false;
                }

                CheckBusInfo(materialBarcodeModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改原料条码信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateMaterialBarcode);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("修改原料条码信息接口-判断检查通过，准备修改数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateMaterialBarcode);
                // True only when at least one row is updated. The business checks have already
                // required the barcode to exist and be unused, and its material to be a known part
                // that is not MailOut.
                if (dm.UpdateMaterialBarcode(materialBarcodeModel) > 0)//database update
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改原料条码信息接口-修改数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateMaterialBarcode);
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改原料条码信息接口-修改数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateMaterialBarcode);
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 删除原料条码管理

        /// <summary>
        /// 删除原料条码管理
        /// </summary>
        /// <param name="materialBarcodeModel">删除信息</param>
        public bool DeleteMaterialBarcode(MaterialBarcodeModel materialBarcodeModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("删除原料条码信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteMaterialBarcode);

                Msg = MSG.B_MaterialBarcodeMsg.CheckParams(materialBarcodeModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除原料条码信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteMaterialBarcode);
                    return false;
                }

                CheckBusInfo(materialBarcodeModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除原料条码信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteMaterialBarcode);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("删除原料条码信息接口-判断检查通过，准备删除数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteMaterialBarcode);
                // True only when at least one row is deleted. The business checks have already
                // required the barcode to exist and not be in use, and they skip the part lookup
                // for this mode.
                if (dm.DeleteMaterialBarcode(materialBarcodeModel) > 0)//database delete
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除原料条码信息接口-删除数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteMaterialBarcode);
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除原料条码信息接口-删除数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteMaterialBarcode);
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 检查修改和删除时的业务信息

        /// <summary>
        ///  检查修改和删除时的业务信息
        /// </summary>
        /// <param name="model">料件信息</param>
        /// <param name="operateMode">操作模式</param>
        public void CheckBusInfo(MaterialBarcodeModel model, string operateMode)
        {
            try
            {
                // Cleared first, so a message left from an earlier call cannot make this check
                // look failed.
                Msg = string.Empty;

                Msg = MSG.B_CommonMsg.CheckComInfo(model.Corp, model.MachineID.ToString());//check common
                if (!string.IsNullOrWhiteSpace(Msg))
                    return;

                // Resolves the database address for this company and machine. Both the barcode
                // queries below and the parts lookup read from this value.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(model.Corp, model.MachineID.ToString(), MachineAttribute.DBIP);//get ip
                // Existence is judged by mode: add rejects a barcode that already exists, and
                // update and delete reject one that does not. Because this runs before the usage
                // check, deleting a missing barcode reports A0009 without querying usage.
                if (dm.IsBarcodeExsiting(model))
                {
                    if (operateMode == OperateMode.Add)
                    {
                        //条码编号重复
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
                // Usage blocks only update and delete. For add the query still runs, but its
                // result is ignored.
                if (dm.IsBarcodeUsed(model))
                {
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        Msg = Mtd.GetWordByCode("A0014");
                        return;
                    }
                }
                // Add and update also require the barcode's MaterialNo to exist as a part. The
                // lookup reuses dm.DBIP, so both tables are read from the same database.
                if (operateMode == OperateMode.Add || operateMode == OperateMode.Upt)
                {
                    PartsModel bParts = new PartsModel();
                    bParts.Corp = model.Corp;
                    bParts.MachineID = model.MachineID;
                    bParts.PartNo = model.MaterialNo;
                    DataTable dt = new D_Parts() { DBIP = dm.DBIP }.GetParts(bParts);
                    // An empty result yields A0022, formatted with the part number.
                    if (dt.Rows.Count == 0)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0022"), bParts.PartNo);
                        return;
                    }
                    else if (dt.Rows.Count > 0)
                    {
                        // Only the first returned row is checked. PartClass is compared as text
                        // with the MailOut enum's integer value, and a match rejects the material
                        // with A0011, formatted with the part number.
                        if (dt.Rows[0]["PartClass"].ToString().Equals(((int)PartsClass.MailOut).ToString()))
                        {
                            Msg = string.Format(Mtd.GetWordByCode("A0011"), bParts.PartNo);
                            return;
                        }
                    }
                }
            }
            catch
            {

                throw;
            }
        }
        #endregion
    }
}
