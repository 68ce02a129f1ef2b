/*
 * Adds, updates and deletes part master records for one corporation and machine. Each of the three
 * public operations runs the same gate in the same order: the common corporation/machine check,
 * then the field check for its operation mode, then CheckBusInfo. CheckBusInfo also points the
 * shared data-access object at the machine's database, and only after it does the write run. When
 * a write affects at least one row, a second data object on the same address is asked to mark
 * basic data as changed. A failure of that step is logged and does not alter the true result.
 * Callers read the outcome from the bool return, Msg and isDBCon.
 */
using System;
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.MWS;
using AutoScale.BLL.MSG;
using Common;
using System.Collections;

namespace AutoScale.BLL.MWS
{
    /// <summary>
    /// 料件基本信息接口业务类
    /// </summary>
    public class B_Parts
    {
        /// <summary>
        /// Replaced with a new one-entry list before every log write.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// Shared by CheckBusInfo and the three write methods. Its DBIP is set only inside
        /// CheckBusInfo, so the write methods depend on that check having run first in the same
        /// call.
        /// </summary>
        D_Parts dm = new D_Parts();
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 数据库链接(创建日志文件夹)
        /// </summary>
        public bool isDBCon = true;

        /// <summary>
        /// 添加料件信息
        /// </summary>
        /// <param name="partsModel">料件实体类</param>
        /// <returns>处理结果</returns>
        public bool AddParts(PartsModel partsModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("添加料件基本信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.AddParts);
                // Reset on each call so a false value from a previous request does not carry over;
                // only a failed common check sets it to false.
                isDBCon = true;
                // Msg receives the check's text through the assignment. This rejection path writes
                // no log entry, unlike the field and business rejections below.
                if (!string.IsNullOrWhiteSpace(Msg = B_CommonMsg.CheckComInfo(partsModel.Corp, partsModel.MachineID.ToString())))
                {
                    isDBCon = false;
                    return false;
                }

                //判断请求参数是否有效
                if (!string.IsNullOrWhiteSpace(Msg = B_PartsMsg.CheckParams(partsModel, OperateMode.Add, EquipType.MWS)))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加料件基本信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.AddParts);
                    return false;
                }

                //判断业务是否正确
                CheckBusInfo(partsModel, OperateMode.Add);
                // CheckBusInfo returns nothing, reports only through Msg, and clears Msg first, so
                // this test sees only the result of the add check.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加料件基本信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.AddParts);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("添加料件基本信息接口-判断检查通过，准备新增数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.AddParts);
                // The data layer returns an affected-row count. Zero returns false with Msg blank,
                // which separates a failed insert from a rejected request.
                if (dm.AddParts(partsModel) > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加料件基本信息接口-新增数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.AddParts);
                    try
                    {
                        // Built with dm.DBIP, which CheckBusInfo set, so the change flag is
                        // written to the same machine database as the insert.
                        new D_Common() { DBIP = dm.DBIP }.UpdateBasicDataChange();
                    }
                    catch
                    {
                        // The exception is swallowed after logging because the insert has already
                        // succeeded, so true is still returned.
                        arrLog = new ArrayList();
                        arrLog.Add("添加料件基本信息接口-更新主机基本信息改变标识失败");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.AddParts);
                    }
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加料件基本信息接口-新增数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.AddParts);
                    return false;
                }
            }
            catch
            {
                // Rethrows the exception unchanged; exceptions from the checks or the database are
                // not logged here and leave Msg as it was.
                throw;
            }
        }

        /// <summary>
        /// 修改料件信息
        /// </summary>
        /// <param name="partsModel">料件实体类</param>
        /// <returns>处理结果</returns>
        public bool UpdateParts(PartsModel partsModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("修改料件基本信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.UpdateParts);
                isDBCon = true;
                // Same gate as in AddParts; the update and delete paths differ only in the mode
                // passed to the checks and in the log text.
                if (!string.IsNullOrWhiteSpace(Msg = B_CommonMsg.CheckComInfo(partsModel.Corp, partsModel.MachineID.ToString())))
                {
                    isDBCon = false;
                    return false;
                }

                //判断请求参数是否有效
                if (!string.IsNullOrWhiteSpace(Msg = B_PartsMsg.CheckParams(partsModel, OperateMode.Upt, EquipType.MWS)))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改料件基本信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.UpdateParts);
                    return false;
                }

                //判断业务是否正确
                CheckBusInfo(partsModel, OperateMode.Upt);
                // For an update, CheckBusInfo rejects a part with no matching row, and also one
                // whose first matching row has PartClass S.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改料件基本信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.UpdateParts);
                    return false;
                }
                
                arrLog = new ArrayList();
                arrLog.Add("修改料件基本信息接口-判断检查通过，准备修改数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.UpdateParts);
                // A zero row count returns false with Msg blank, even though CheckBusInfo found
                // the part moments earlier.
                if (dm.UpdateParts(partsModel) > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改料件基本信息接口-修改数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.UpdateParts);
                    try
                    {
                        // Same database address as the update, set by CheckBusInfo; a failure of
                        // this step only adds a log line.
                        new D_Common() { DBIP = dm.DBIP }.UpdateBasicDataChange();
                    }
                    catch
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("修改料件基本信息接口-更新主机基本信息改变标识失败");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.UpdateParts);
                    }
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改料件基本信息接口-修改数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.UpdateParts);
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除料件信息
        /// </summary>
        /// <param name="partsModel">料件实体类</param>
        /// <returns>处理结果</returns>
        public bool DeleteParts(PartsModel partsModel)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("删除料件基本信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.DeleteParts);
                isDBCon = true;
                if (!string.IsNullOrWhiteSpace(Msg = B_CommonMsg.CheckComInfo(partsModel.Corp, partsModel.MachineID.ToString())))
                {
                    isDBCon = false;
                    return false;
                }

                //判断请求参数是否有效
                if (!string.IsNullOrWhiteSpace(Msg = B_PartsMsg.CheckParams(partsModel, OperateMode.Del, EquipType.MWS)))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除料件基本信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.DeleteParts);
                    return false;
                }

                //判断业务是否正确
                CheckBusInfo(partsModel, OperateMode.Del);
                // For a delete, CheckBusInfo also asks the data layer whether the part number may
                // be removed, once the existence and class checks pass.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除料件基本信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.DeleteParts);
                    return false;
                }
                
                arrLog = new ArrayList();
                arrLog.Add("删除料件基本信息接口-判断检查通过，准备删除数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.DeleteParts);
                // The delete is issued only after all three checks leave Msg blank; a zero row
                // count returns false without a message.
                if (dm.DeleteParts(partsModel) > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除料件基本信息接口-删除数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.DeleteParts);
                    try
                    {
                        // Marks basic data as changed on the same machine database after a
                        // successful delete.
                        new D_Common() { DBIP = dm.DBIP }.UpdateBasicDataChange();
                    }
                    catch
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("删除料件基本信息接口-更新主机基本信息改变标识失败");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.DeleteParts);
                    }
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除料件基本信息接口-删除数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, WriteDataIFCode.DeleteParts);
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查业务逻辑
        /// </summary>
        /// <param name="model">料件实体类</param>
        /// <param name="operateMode">操作方式</param>
        public void CheckBusInfo(PartsModel model, string operateMode)
        {
            try
            {
                // Cleared because callers test Msg after this method returns, and an acceptable
                // request never assigns it.
                Msg = string.Empty;

                // Sets the database address used by every later dm call, including the write that
                // the caller issues next.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(model.Corp, model.MachineID.ToString(), MachineAttribute.DBIP);
                // Only the row count and the first row's PartClass are read below; any further
                // rows are ignored.
                DataTable dtParts = dm.GetParts(model);

                if (dtParts.Rows.Count > 0)
                {
                    // Adding a part that already has a matching row is rejected with the message
                    // for code A0008, with word W0009 filled in.
                    if (operateMode == OperateMode.Add)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0008"), Mtd.GetWordByCode("W0009"));
                        return;
                    }
                    else if ((operateMode == OperateMode.Upt || operateMode == OperateMode.Del) && dtParts.Rows[0]["PartClass"].ToString().Equals(PartClass.S.ToString()))
                    {
                        // An update or delete whose first row has PartClass equal to PartClass.S
                        // is rejected with A0011; rows of other classes fall through to the delete
                        // check.
                        Msg = Mtd.GetWordByCode("A0011");
                        return;
                    }
                }
                else
                {
                    // No matching row exists here. An update or delete has nothing to act on and
                    // gets A0009, while an add continues with Msg still empty.
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0009"), Mtd.GetWordByCode("W0009"));
                        return;
                    }
                }

                // Reached by an add of a new part, or by an update or delete of an existing part
                // that is not class S. Only a delete gets this further check, and it uses PartNo
                // alone. For example, deleting an existing part of another class for which
                // CanBeDelete returns false ends with Msg set to the A0010 text.
                if (operateMode == OperateMode.Del && !dm.CanBeDelete(model.PartNo))
                {
                    Msg = Mtd.GetWordByCode("A0010");
                }
            }
            catch
            {
                // Rethrows the exception unchanged, so the calling operation propagates it without
                // logging.
                throw;
            }
        }
    }
}
