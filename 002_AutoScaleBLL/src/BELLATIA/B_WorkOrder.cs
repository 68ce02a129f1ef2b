/*
 * Handles work orders for one corp and machine: it checks each add, update, delete or query, runs
 * it through the D_WorkOrder data layer, and then either tells clients to refresh or sends a
 * command to the device. Each public operation clears Msg, logs a start entry, runs the common
 * corp/machine check, then the field check, then (for writes) CheckBusInfo, and stops at the first
 * non-blank Msg. Msg and isDBCon are the shared outcome fields a caller reads after a false or
 * empty-string return. CheckBusInfo must run before the write calls because it is where dm.DBIP is
 * set for Add, Update and Delete.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using AutoScale.DAL.BELLATIA;
using AutoScale.Model;
using AutoScale.Model.MesApi;
using AutoScale.BLL.MSG;

using Common;
using Newtonsoft.Json;
using MBDeviceService;

namespace AutoScale.BLL.BELLATIA
{
    /// <summary>
    /// An instance is bound to the WorkOrderModel given to its constructor; Msg and isDBCon
    /// describe only the most recent operation, because each operation resets them at its start.
    /// </summary>
    public class B_WorkOrder
    {
        //Log用
        private ArrayList arrLog;

        /// <summary>
        /// Data-access object shared by every method; its DBIP is assigned from the machine's DBIP
        /// attribute before each query, in CheckBusInfo for writes and in the Get methods for
        /// reads.
        /// </summary>
        D_WorkOrder dm = new D_WorkOrder();

        /// <summary>
        /// Empty after a successful check chain; otherwise holds the message from the first failed
        /// check, which callers read after a false or empty-string return.
        /// </summary>
        public String Msg = String.Empty;

        /// <summary>
        /// This default instance is replaced by the constructor argument, so write operations act
        /// on the caller's model object.
        /// </summary>
        WorkOrderModel workOrderModel = new WorkOrderModel();

        /// <summary>
        /// Set false only when B_CommonMsg.CheckComInfo returns a message, so a caller can tell
        /// that failure apart from field or business check failures, which leave it true.
        /// </summary>
        public Boolean isDBCon = true;

        public B_WorkOrder(WorkOrderModel _workOrderModel)
        {
            workOrderModel = _workOrderModel;
            // FunctionType on the model is overwritten only when the machine has a non-blank
            // FunctionType attribute; otherwise the caller's value stays.
            if (!string.IsNullOrWhiteSpace(ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.FunctionType)))
            {
                // Convert.ToInt32 throws a FormatException if the attribute is not an integer
                // string, so a bad attribute makes construction itself fail.
                workOrderModel.FunctionType = Convert.ToInt32(ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.FunctionType));
            }
        }


        /// <summary>
        /// 添加工单及发送修改权限给设备。
        /// </summary>
        /// <returns></returns>
        public Boolean AddWorkOrder()
        {
            try
            {
                // Clearing Msg first matters because CheckBusInfo reports by setting Msg rather
                // than by returning a value.
                Msg = String.Empty;

                arrLog = new ArrayList();
                arrLog.Add("添加工单信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.AddWorkOrder);

                isDBCon = true;
                // A failure here returns at once without a log entry of its own, unlike the later
                // checks, which log their messages.
                Msg = B_CommonMsg.CheckComInfo(workOrderModel.Corp, workOrderModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }

                // Field-level validation in Add mode; its message goes straight into Msg, so the
                // first failing check decides the text the caller sees.
                Msg = B_WorkOrderMsg.CheckParams(workOrderModel, OperateMode.Add);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("添加工单信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.AddWorkOrder);
                    return false;
                }

                // CheckBusInfo returns nothing and writes Msg itself, which is why Msg is tested
                // on the next line; it also sets dm.DBIP, which the insert below needs.
                CheckBusInfo(workOrderModel, OperateMode.Add);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("添加工单信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.AddWorkOrder);
                    return false;
                }


                arrLog = new ArrayList();
                arrLog.Add("添加工单信息接口-判断检查通过，准备新增数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.AddWorkOrder);

                // If the data layer returns false, Msg stays empty and isDBCon stays true, so the
                // caller gets false with no message.
                Boolean result = dm.AddWorkOrder(workOrderModel);
                if (result)
                {
                    //通知客户端刷新工单
                    B_Common bComm = new B_Common();
                    // Clients are told to refresh only after a successful insert; a failed insert
                    // sends no notification.
                    bComm.SendRefreshWorkOrder(workOrderModel.Corp, workOrderModel.MachineID.ToString());

                    arrLog = new ArrayList();
                    arrLog.Add("添加工单信息接口-新增数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.AddWorkOrder);
                    
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加工单信息接口-新增数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.AddWorkOrder);
                }
                return result;
            }
            catch
            {
                // The bare throw rethrows the original exception with its stack trace intact, so
                // errors from the data layer or logger reach the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// 修改工单及发送修改权限给设备
        /// </summary>
        /// <returns></returns>
        public Boolean UpdateWorkOrder()
        {
            try
            {
                Msg = String.Empty;

                arrLog = new ArrayList();
                arrLog.Add("修改工单信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.UpdateWorkOrder);

                isDBCon = true;
                // Same common corp/machine check as in AddWorkOrder; failure sets isDBCon false
                // and skips logging.
                Msg = B_CommonMsg.CheckComInfo(workOrderModel.Corp, workOrderModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }


                Msg = B_WorkOrderMsg.CheckParams(workOrderModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("修改工单信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.UpdateWorkOrder);
                    return false;
                }

                // In Upt mode CheckBusInfo rejects an order that does not exist or has already
                // started or finished, and checks that the product's formula exists.
                CheckBusInfo(workOrderModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("修改工单信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.UpdateWorkOrder);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("修改工单信息接口-判断检查通过，准备修改数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.UpdateWorkOrder);

                // Runs against the DBIP set by CheckBusInfo; a false result leaves Msg empty, as
                // in AddWorkOrder.
                Boolean result = dm.UpdateWorkOrder(workOrderModel);
                if (result)
                {
                    //通知终端刷新工单
                    B_Common bComm = new B_Common();
                    // As with add, the refresh notice goes out only after the update succeeds.
                    bComm.SendRefreshWorkOrder(workOrderModel.Corp, workOrderModel.MachineID.ToString());

                    arrLog = new ArrayList();
                    arrLog.Add("修改工单信息接口-修改数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.UpdateWorkOrder);

                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改工单信息接口-修改数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.UpdateWorkOrder);
                }
                return result;
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 删除工单，且發送開啟修改權限
        /// </summary>
        /// <returns></returns>
        public Boolean DeleteWorkOrder()
        {
            try
            {
                Msg = String.Empty;

                arrLog = new ArrayList();
                arrLog.Add("删除工单信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.DeleteWorkOrder);

                isDBCon = true;
                Msg = B_CommonMsg.CheckComInfo(workOrderModel.Corp, workOrderModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }

                Msg = B_WorkOrderMsg.CheckParams(workOrderModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("删除工单信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.DeleteWorkOrder);
                    return false;
                }

                // In Del mode CheckBusInfo applies the existence and production-state rules but
                // skips the formula checks.
                CheckBusInfo(workOrderModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("删除工单信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.DeleteWorkOrder);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("删除工单信息接口-判断检查通过，准备删除数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.DeleteWorkOrder);

                // Unlike add and update, a successful delete is followed by a direct device
                // command instead of a client refresh notice.
                Boolean result = dm.DeleteWorkOrder(workOrderModel);
                if (result)
                {
                    //为AWS保留，当前工单功能改用格式权限控制，直接关闭格式修改权限AWS没有这个概念
                    String deviceIP = ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.IP);
                    YHModbusProtocol yhMado = new YHModbusProtocol();
                    // Sends the CNMD_WT_FORMULA_AUTH custom function code to the device IP on port
                    // 502, the standard Modbus TCP port, with the arguments fixed as written; any
                    // exception from the send reaches the caller even though the row is already
                    // deleted.
                    yhMado.TxCustomFunCode(deviceIP, 502, "1", CommandCode.CNMD_WT_FORMULA_AUTH, "01", 1);

                    arrLog = new ArrayList();
                    arrLog.Add("删除工单信息接口-删除数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.DeleteWorkOrder);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除工单信息接口-删除数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, WriteDataIFCode.DeleteWorkOrder);
                }
                return result;
            }
            catch 
            {
                throw;
            }
        }


        #region 共用方法

        /// <summary>
        /// 检查工单是否存在
        /// </summary>
        /// <param name="model"></param>
        /// <param name="operateMode"></param>
        /// <returns></returns>
        public void CheckBusInfo(WorkOrderModel model, String operateMode)
        {
            try
            {
                // Resetting Msg here means a stale message from an earlier call cannot make the
                // caller's Msg test fail.
                Msg = String.Empty;
                // Must run before GetWorkOrder below and before the D_Formula copy of DBIP, since
                // both read this value.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(model.Corp, model.MachineID.ToString(), MachineAttribute.DBIP);

                // The rows returned for the model decide the existence rules: any row means the
                // order exists.
                DataTable dtResult = dm.GetWorkOrder(model);
                if (dtResult.Rows.Count > 0)
                {
                    if (operateMode == OperateMode.Add)
                    {
                        // Adding an order that already exists is rejected with the A0008 text,
                        // formatted with the W0002 word.
                        Msg = String.Format(Mtd.GetWordByCode("A0008"), Mtd.GetWordByCode("W0002"));
                        return;
                    }
                    else if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        // Field<Int16> and Field<Int32> require OrderState to be a 16-bit and
                        // FinishBatchNum a 32-bit integer column; a different type or a DBNull in
                        // either throws. A row with FinishBatchNum 2 blocks the change whatever
                        // its state, and so does a row whose state string equals Proding or
                        // ProdEnd.
                        IEnumerable<DataRow> rowsWorkOrder = dtResult.AsEnumerable().Where(row => row.Field<Int16>("OrderState").ToString().Equals(WorkOrderState.Proding) || row.Field<Int16>("OrderState").ToString().Equals(WorkOrderState.ProdEnd) || row.Field<Int32>("FinishBatchNum") > 0);
                        if (rowsWorkOrder != null && rowsWorkOrder.ToList().Count > 0)
                        {
                            // The A0030 message stops update or delete of an order already in
                            // production or finished.
                            Msg = Mtd.GetWordByCode("A0030");
                            return;
                        }
                    }
                }
                else
                {
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        // Update or delete of an order that has no rows is rejected with A0009; an
                        // add with no rows falls through to the formula checks.
                        Msg = String.Format(Mtd.GetWordByCode("A0009"), Mtd.GetWordByCode("W0002"));
                        return;
                    }
                }

                // Only add and update check formulas, because a deleted order no longer needs a
                // valid product.
                if (operateMode == OperateMode.Add || operateMode == OperateMode.Upt)
                {
                    D_Formula dl = new D_Formula();
                    dl.DBIP = dm.DBIP;
                    FormulaModel model_l = new FormulaModel();
                    model_l.Corp = model.Corp;
                    model_l.MachineID = model.MachineID;
                    // The work order's ProductNo is looked up as a formula code on the same
                    // database as the work order.
                    model_l.FormulaCode = model.ProductNo;
                    if (!dl.IsFormulExsiting(model_l))
                    {
                        // A missing formula gives the A0032 message with the ProductNo filled in,
                        // for example a ProductNo of P100 appears in the text.
                        Msg = String.Format(Mtd.GetWordByCode("A0032"), model.ProductNo);
                        return;
                    }
                    else if (Mtd.FormulaNeedVerify && !dl.IsFormulaVerify(model_l))
                    {
                        // No return is needed here, since this is the last check and Msg is left
                        // set for the caller.
                        Msg = Mtd.GetWordByCode("A0033");
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取工单
        /// </summary>
        /// <param name="SearchModel"></param>
        /// <returns></returns>
        public string GetWorkOrder(WorkOrderSearchModel SearchModel)
        {
            try
            {
                Msg = String.Empty;

                arrLog = new ArrayList();
                arrLog.Add("查询工单信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);

                isDBCon = true;
                // Query methods take their corp and machine from the search model, not from the
                // model given to the constructor.
                Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return string.Empty;
                }

                // Search parameters use their own validator, separate from the write-side
                // CheckParams.
                Msg = B_SearchParamsMsg.CheckSearchWOParams(SearchModel);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("查询工单信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);
                    return string.Empty;
                }

                // DBIP is set here because queries do not go through CheckBusInfo.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("查询工单信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);
                    return string.Empty;
                }


                arrLog = new ArrayList();
                arrLog.Add("查询工单信息接口-判断检查通过，准备查询数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);

                bool isDefault = false;
                // A default query is chosen only when all five filters are blank; any one filter,
                // for example just OrderState, makes it a filtered query.
                if (string.IsNullOrWhiteSpace(SearchModel.WorkOrderNo)
                    && string.IsNullOrWhiteSpace(SearchModel.FormulaCode)
                    && string.IsNullOrWhiteSpace(SearchModel.OrderDateFrom)
                    && string.IsNullOrWhiteSpace(SearchModel.OrderDateTo)
                    && string.IsNullOrWhiteSpace(SearchModel.OrderState))
                {
                    //如果检索条件栏位都为空，则做默认查询
                    isDefault = true;
                }

                arrLog = new ArrayList();
                arrLog.Add("查询工单信息接口-是否默认查询-" + isDefault.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);
                
                // The data layer gets the search model together with the default flag and chooses
                // the query from them.
                DataTable dtResult = dm.GetWorkOrder(SearchModel, isDefault);
                // Zero rows returns an empty string, the same as a failed check, but with Msg left
                // empty, so empty Msg and empty result together mean no matching orders.
                if (dtResult.Rows.Count > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("查询工单信息接口-查询工单信息成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);

                    // Newtonsoft serializes a DataTable as a JSON array with one object per row,
                    // keyed by column name.
                    return JsonConvert.SerializeObject(dtResult);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("查询工单信息接口-查询工单信息失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);
                    return string.Empty;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取工单格式
        /// </summary>
        /// <param name="SearchModel"></param>
        /// <returns></returns>
        public string GetWoFormulas(WorkOrderSearchModel SearchModel)
        {
            try
            {
                Msg = String.Empty;

                arrLog = new ArrayList();
                arrLog.Add("查询工单信息接口-判断检查");
                // Logs under the GetWorkOrder code and with the same texts as GetWorkOrder, so
                // entries from the two methods look the same in the log.
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);

                isDBCon = true;
                Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return string.Empty;
                }

                Msg = B_SearchParamsMsg.CheckSearchWOParams(SearchModel);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("查询工单信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);
                    return string.Empty;
                }

                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(String.Format("查询工单信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);
                    return string.Empty;
                }

                arrLog = new ArrayList();
                arrLog.Add("查询工单信息接口-判断检查通过，准备查询数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);

                bool isDefault = false;
                if (string.IsNullOrWhiteSpace(SearchModel.WorkOrderNo))
                {
                    isDefault = true;
                }

                arrLog = new ArrayList();
                arrLog.Add("查询工单信息接口-是否默认查询-" + isDefault.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);

                // The lookup uses only WorkOrderNo; each returned row pairs the order's header
                // columns with one material line.
                DataTable dtResult = dm.GetWoFormulas(SearchModel.WorkOrderNo);
                ApiWorkOrder order = new ApiWorkOrder();
                if (dtResult.Rows.Count > 0)
                {
                    order = new ApiWorkOrder();
                    // Header fields come from the first row only, on the basis that every row of
                    // one order carries the same header values.
                    order.plant = dtResult.Rows[0]["BU_Code"].ToString();
                    // MachineID and OrderBatchNum go through ToString and Convert.ToInt32, so a
                    // non-numeric or DBNull value throws here.
                    order.machineId = Convert.ToInt32(dtResult.Rows[0]["MachineID"].ToString());
                    order.workOrderNo = dtResult.Rows[0]["WorkOrderNo"].ToString();
                    order.workOrderDate = dtResult.Rows[0]["FormDate"].ToString();
                    order.formulaCode = dtResult.Rows[0]["ProductNo"].ToString();
                    order.batch = Convert.ToInt32(dtResult.Rows[0]["OrderBatchNum"].ToString());
                    order.boms = new System.Collections.Generic.List<ApiFormula>();
                    ApiFormula boms = new ApiFormula();
                    // One ApiFormula is built per row; for example three material rows give one
                    // order with three boms entries in row order.
                    foreach (DataRow row in dtResult.Rows)
                    {
                        boms = new ApiFormula();
                        boms.MaterialNo = row["MaterialNo"].ToString();
                        // Convert.ToDecimal parses the weight from its string form using the
                        // current culture, so DBNull, which becomes an empty string, throws a
                        // FormatException.
                        boms.MaterialWeight = Convert.ToDecimal(row["MaterialWeight"].ToString());
                        order.boms.Add(boms);
                    }

                    arrLog = new ArrayList();
                    arrLog.Add("查询工单信息接口-查询工单信息成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);
                    
                    // The single order is wrapped in a list, so the JSON is always a one-element
                    // array, matching the array shape GetWorkOrder returns.
                    return JsonConvert.SerializeObject(new System.Collections.Generic.List<ApiWorkOrder>() { order });
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("查询工单信息接口-查询工单信息失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INTERFACE, SearchDataIFCode.GetWorkOrder);
                    // No rows gives an empty string with Msg empty, as in GetWorkOrder.
                    return string.Empty;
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
