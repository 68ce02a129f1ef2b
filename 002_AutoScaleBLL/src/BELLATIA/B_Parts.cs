/*
 * Validates and applies add, update and delete requests for part master records, and logs each
 * stage to the BELLATIA data log. Each public operation resets isDBCon, runs the company/machine
 * check, runs field checks in its own mode, then CheckBusInfo, and finally one data-access call
 * whose affected-row count becomes the boolean result. A failure returns false with the reason in
 * Msg; only a failed company/machine check also clears isDBCon. CheckBusInfo sets the data-access
 * object's DBIP, so the write that follows relies on it having run in the same call.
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
    /// 物料基本信息管理
    /// </summary>
    public class B_Parts
    {
        #region Property
        /// <summary>
        /// Reason for the latest failed check. Null, empty or whitespace count as passed, and every
        /// check overwrites it.
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// Shared data-access object. CheckBusInfo sets its DBIP, and the part lookup, the
        /// delete-eligibility check and the final write then use it.
        /// </summary>
        D_Parts dm = new D_Parts();
        /// <summary>
        /// Log buffer, replaced with a new list before each log write.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// 数据库是否连接正常
        /// </summary>
        public bool isDBCon = true;
        #endregion

        #region 添加物料基本信息管理

        /// <summary>
        /// 添加物料基本信息管理
        /// </summary>
        /// <param name="partsModel">添加信息</param>
        public bool AddParts(PartsModel partsModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("添加料件基本信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddParts);

                // Reset on every call, so a false left by an earlier failure does not persist. It
                // becomes false only when the company/machine check fails, which lets callers tell
                // that case apart from field, business or write failures.
                isDBCon = true;
                // This failure is not logged, unlike the field and business failures below.
                Msg = MSG.B_CommonMsg.CheckComInfo(partsModel.Corp, partsModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }

                // Field validation in Add mode. A failure is logged and ends the call before the
                // database address is resolved.
                Msg = MSG.B_PartsMsg.CheckParams(partsModel, OperateMode.Add, EquipType.NULL);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加料件基本信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddParts);
                    return false;
                }

                // The business result comes back only through Msg, which CheckBusInfo clears
                // before checking.
                CheckBusInfo(partsModel, OperateMode.Add);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加料件基本信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddParts);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("添加料件基本信息接口-判断检查通过，准备新增数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddParts);
                // True only when the insert affects at least one row. Zero is logged and returned
                // as false while Msg holds no failure text.
                if (dm.AddParts(partsModel) > 0)//database add
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加料件基本信息接口-新增数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddParts);
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加料件基本信息接口-新增数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.AddParts);
                    return false;
                }
            }
            catch
            {
                // The rethrow keeps the original exception and stack trace, so database errors
                // surface to the caller instead of becoming false.
                throw;
            }
        }
        #endregion

        #region 修改物料基本信息管理

        /// <summary>
        /// 修改物料基本信息管理
        /// </summary>
        /// <param name="partsModel">修改信息</param>
        public bool UpdateParts(PartsModel partsModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("修改料件基本信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateParts);

                // Same reset as in AddParts: only a failed company/machine check leaves isDBCon
                // false.
                isDBCon = true;
                Msg = MSG.B_CommonMsg.CheckComInfo(partsModel.Corp, partsModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }

                Msg = MSG.B_PartsMsg.CheckParams(partsModel, OperateMode.Upt, EquipType.NULL);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改料件基本信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateParts);
                    return false;
                }

                CheckBusInfo(partsModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改料件基本信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateParts);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("修改料件基本信息接口-判断检查通过，准备修改数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateParts);
                // True only when at least one row is updated. The business checks have already
                // confirmed that the part exists and is not MailOut.
                if (dm.UpdateParts(partsModel) > 0)//database update
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改料件基本信息接口-修改数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateParts);
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改料件基本信息接口-修改数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.UpdateParts);
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 删除物料基本信息管理
        
        /// <summary>
        /// 删除物料基本信息管理
        /// </summary>
        /// <param name="partsModel">删除信息</param>
        public bool DeleteParts(PartsModel partsModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("删除料件基本信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteParts);

                // Same reset and company/machine check as in AddParts.
                isDBCon = true;
                Msg = MSG.B_CommonMsg.CheckComInfo(partsModel.Corp, partsModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }

                Msg = MSG.B_PartsMsg.CheckParams(partsModel, OperateMode.Del, EquipType.NULL);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除料件基本信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteParts);
                    return false;
                }

                CheckBusInfo(partsModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除料件基本信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteParts);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("删除料件基本信息接口-判断检查通过，准备删除数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteParts);
                // Runs only after CheckBusInfo has confirmed that the part exists, is not MailOut
                // and passes CanBeDelete.
                if (dm.DeleteParts(partsModel) > 0)//database delete
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除料件基本信息接口-删除数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteParts);
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除料件基本信息接口-删除数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BELLATIA_Data, WriteDataIFCode.DeleteParts);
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
        /// 检查修改和删除时的业务信息
        /// </summary>
        /// <param name="model">料件信息</param>
        /// <param name="operateMode">操作模式</param>
        public void CheckBusInfo(PartsModel model, string operateMode)
        {
            try
            {
                // Cleared so a stale message cannot fail this check. Unlike the barcode version,
                // this method does not run the company/machine check; each public caller here runs
                // it first.
                Msg = string.Empty;

                // Resolves the database address for this company and machine before any query. The
                // lookup and delete check below both depend on it.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(model.Corp, model.MachineID.ToString(), MachineAttribute.DBIP);//get ip
                // Looks up the part described by the model; any returned row counts as the part
                // existing.
                DataTable dt = dm.GetParts(model);
                if (dt.Rows.Count > 0)
                {
                    // Add rejects an existing part with A0008, formatted with the W0009 word.
                    if (operateMode == OperateMode.Add)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0008"), Mtd.GetWordByCode("W0009"));
                        return;
                    }
                    else if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        // Update and delete inspect only the first row. PartClass is compared as
                        // text with MailOut's integer value, and a match returns A0011 without a
                        // part number.
                        if (dt.Rows[0]["PartClass"].ToString().Equals(((int)PartsClass.MailOut).ToString()))
                        {
                            Msg = Mtd.GetWordByCode("A0011");
                            return;
                        }
                    }
                }
                else
                {
                    // A missing part blocks update and delete with A0009, formatted with the W0009
                    // word. Add continues with Msg still empty.
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0009"), Mtd.GetWordByCode("W0009"));
                        return;
                    }
                }
                // Delete also asks the data layer whether PartNo can be removed. This runs only
                // after the existence and class checks have passed, and a false result gives
                // A0010.
                if (operateMode == OperateMode.Del)
                {
                    if (!dm.CanBeDelete(model.PartNo))
                    {
                        Msg = Mtd.GetWordByCode("A0010");
                        return;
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
