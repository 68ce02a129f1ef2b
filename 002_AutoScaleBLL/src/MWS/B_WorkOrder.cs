/*
 * Business layer for the work orders of one machine. The constructor copies the machine type,
 * scale type and automatic-control flag from the machine attributes into the request model. Add,
 * update and delete share one pipeline: a start log, the common checks from B_CommonMsg, the field
 * checks from B_WorkOrderMsg for WMSPS, the business checks in CheckBusInfo, then the D_WorkOrder
 * call. A successful add or update then sends a page refresh, and a successful delete sends a
 * Modbus acknowledge to the machine's PLC. GetWorkOrder runs the same kind of checks and returns
 * the matching rows as JSON. Failure reasons stay in the public Msg field, so callers read Msg
 * after a false or empty result. isDBCon turns false only when the common checks fail.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Common;
using AutoScale.Model;
using AutoScale.BLL.MSG;
using AutoScale.DAL.MWS;

using Newtonsoft.Json;

namespace AutoScale.BLL.MWS
{
    public class B_WorkOrder
    {
        /// <summary>
        /// Holds the request data plus the machine attributes added by the constructor; the
        /// constructor replaces this initial instance with the caller's model.
        /// </summary>
        WorkOrderModel workOrderModel = new WorkOrderModel();

        /// <summary>
        /// A new list is built before each log write, so every entry carries a single line.
        /// </summary>
        ArrayList arrLog;  // 日志记录
        /// <summary>
        /// Empty after a successful call; otherwise it holds the message of the first failed check,
        /// set directly or by CheckBusInfo.
        /// </summary>
        public string Msg = string.Empty;
        /// <summary>
        /// Its DBIP is assigned from the machine attributes before each query in CheckBusInfo and
        /// GetWorkOrder.
        /// </summary>
        D_WorkOrder dm = new D_WorkOrder(); // DM.生产管理

        /// <summary>
        /// 数据库是否连接成功标识
        /// </summary>
        public bool isDBCon = true;

        /// <summary>
        /// 类初始化 读取设备属性
        /// </summary>
        public B_WorkOrder(WorkOrderModel _workOrderModel)
        {
            // The caller's model is updated in place, so the caller sees the attribute values too.
            this.workOrderModel = _workOrderModel;

            // 读取设备属性参数：设备类型、秤类型、是否程控
            if (!string.IsNullOrWhiteSpace(ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.MachineType)))
            {
                // Convert.ToInt32 throws FormatException when the attribute text is not a whole
                // number, and that exception escapes the constructor.
                this.workOrderModel.MachineType = Convert.ToInt32(ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.MachineType));
            }
            if (!string.IsNullOrWhiteSpace(ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.ScaleType)))
            {
                this.workOrderModel.ScaleType = ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.ScaleType);
            }
            if (!string.IsNullOrWhiteSpace(ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.UseAutomaticControl)))
            {
                // Only the exact text "Y" turns automatic control on; "y" or "Yes" give false.
                this.workOrderModel.UseAutomaticControl = ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.UseAutomaticControl) == "Y";
            }
        }

        /// <summary>
        /// 新增-工单
        /// </summary>
        /// <returns></returns>
        public bool AddWorkOrder()
        {
            try
            {
                // Msg is cleared first so a message left by an earlier call on the same instance
                // cannot make this call fail.
                Msg = string.Empty;
                arrLog = new ArrayList();
                arrLog.Add("添加工单信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.AddWorkOrder);

                // Reset on every call so a failure from a previous call does not persist.
                isDBCon = true;
                //1.公共检查：入参Corp、MachineID等
                Msg = B_CommonMsg.CheckComInfo(workOrderModel.Corp, workOrderModel.MachineID.ToString());
                // A failed common check returns without a log entry and marks the database as
                // unreachable or unconfigured through isDBCon.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }

                //2.栏位检查（数据库、API接口检查)
                Msg = B_WorkOrderMsg.CheckParams(workOrderModel, OperateMode.Add, EquipType.WMSPS);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加工单信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.AddWorkOrder);
                    return false;
                }

                // 3.业务检查 
                CheckBusInfo(this.workOrderModel, OperateMode.Add);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("添加工单信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.AddWorkOrder);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("添加工单信息接口-判断检查通过，准备新增数据");
                Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.AddWorkOrder);

                // CheckBusInfo has already set dm.DBIP from the machine attributes before this
                // call.
                bool ret = dm.AddWorkOrder(this.workOrderModel);

                if (ret)
                {
                    // 通知'工单'页面进行刷新
                    new B_Common().SendRefreshWorkOrder(this.workOrderModel.Corp, this.workOrderModel.MachineID.ToString());

                    arrLog = new ArrayList();
                    arrLog.Add("添加工单信息接口-新增数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.AddWorkOrder);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("添加工单信息接口-新增数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.AddWorkOrder);
                }

                // A false result here with an empty Msg means the data layer itself reported
                // failure.
                return ret;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 修改-工单
        /// </summary>
        /// <returns></returns>
        public bool UpdateWorkOrder()
        {
            try
            {
                Msg = string.Empty;
                arrLog = new ArrayList();
                arrLog.Add("修改工单信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.UpdateWorkOrder);

                isDBCon = true;
                //1.公共检查：入参Corp、MachineID等
                Msg = B_CommonMsg.CheckComInfo(workOrderModel.Corp, workOrderModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }

                // 2.栏位检查
                Msg = B_WorkOrderMsg.CheckParams(workOrderModel, OperateMode.Upt, EquipType.WMSPS);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改工单信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.UpdateWorkOrder);
                    return false;
                }

                // 3.检查业务数据
                CheckBusInfo(this.workOrderModel, OperateMode.Upt);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("修改工单信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.UpdateWorkOrder);
                    return false;
                }


                arrLog = new ArrayList();
                arrLog.Add("修改工单信息接口-判断检查通过，准备修改数据");
                Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.UpdateWorkOrder);

                // Runs only after all three checks pass, with dm.DBIP already set by CheckBusInfo.
                bool ret = dm.UpdateWorkOrder(this.workOrderModel);

                if (ret)
                {
                    // 通知'工单'页面进行刷新
                    new B_Common().SendRefreshWorkOrder(this.workOrderModel.Corp, this.workOrderModel.MachineID.ToString());

                    arrLog = new ArrayList();
                    arrLog.Add("修改工单信息接口-修改数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.UpdateWorkOrder);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改工单信息接口-修改数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.UpdateWorkOrder);
                }

                return ret;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除-工单
        /// </summary>
        /// <returns></returns>
        public bool DeleteWorkOrder()
        {
            try
            {
                Msg = string.Empty;
                arrLog = new ArrayList();
                arrLog.Add("删除工单信息接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.DeleteWorkOrder);

                isDBCon = true;
                //1.公共检查：入参Corp、MachineID等
                Msg = B_CommonMsg.CheckComInfo(workOrderModel.Corp, workOrderModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return false;
                }

                // 2.栏位检查
                Msg = B_WorkOrderMsg.CheckParams(workOrderModel, OperateMode.Del, EquipType.WMSPS);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除工单信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.DeleteWorkOrder);
                    return false;
                }

                // 3.检查业务数据
                CheckBusInfo(this.workOrderModel, OperateMode.Del);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("删除工单信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.DeleteWorkOrder);
                    return false;
                }

                arrLog = new ArrayList();
                arrLog.Add("删除工单信息接口-判断检查通过，准备删除数据");
                Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.DeleteWorkOrder);

                bool ret = dm.DeleteWorkOrder(this.workOrderModel);

                if (ret)
                {
                    // After a successful delete, a YHAck custom function code is sent to the PLC
                    // at the machine's IP on port 502, the usual Modbus TCP port.
                    string PLCIP = ServiceHelper.GetMachineAttributeValue(workOrderModel.Corp, workOrderModel.MachineID.ToString(), MachineAttribute.IP);
                    MBDeviceService.YHModbusProtocol h = new MBDeviceService.YHModbusProtocol();
                    // The PLC reply in ret1 is not examined, so the method's result depends only
                    // on the database delete.
                    string ret1 = h.TxCustomFunCode(PLCIP, 502, "1", MBDeviceService.CommandCode.YHAck, "01", 1);

                    arrLog = new ArrayList();
                    arrLog.Add("删除工单信息接口-删除数据成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.DeleteWorkOrder);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("删除工单信息接口-删除数据失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, WriteDataIFCode.DeleteWorkOrder);
                }

                // The delete's own result is returned, whatever the PLC call produced.
                return ret;
            }
            catch
            {
                throw;
            }
        }
         
        /// <summary>
        /// Business rules in Msg by mode: Add needs a new order number, no bucket material from
        /// CheckBucketMaterial, and an existing, possibly verified formula for ProductNo. Upt needs
        /// an existing order that is neither producing nor ended and has no finished batches, plus
        /// the same formula checks. Del needs only the existence and state checks. The first broken
        /// rule sets Msg and returns; an empty Msg means the rules passed.
        /// </summary>
        public void CheckBusInfo(WorkOrderModel model, string operateMode)
        {
            try
            {
                Msg = string.Empty;

                // 根据传入工单号，查询数据 判断是否存在 
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(model.Corp, model.MachineID.ToString(), MachineAttribute.DBIP);
                DataTable dt = dm.GetWorkOrder(model);
                // Any existing row means the order number is already in use.
                if (dt.Rows.Count > 0)
                {
                    // 判断新增的时候工单号是否存在
                    if (operateMode == OperateMode.Add)
                    { 
                        Msg = string.Format(Mtd.GetWordByCode("A0008"), Mtd.GetWordByCode("W0002"));
                        return;
                    }  
                    // 判断更新和删除时，工单是否已在生产、已结束或已完成批次
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        // OrderState is read as short and FinishBatchNum as int, so a column of
                        // any other type throws InvalidCastException. An order that is not
                        // producing but has FinishBatchNum 3 is still rejected.
                        var err = from q in dt.AsEnumerable()
                                  where q.Field<short>("OrderState").ToString().Equals(WorkOrderState.Proding)
                                     || q.Field<short>("OrderState").ToString().Equals(WorkOrderState.ProdEnd)
                                     || q.Field<int>("FinishBatchNum") > 0
                                  select q; 

                        if (err != null && err.ToList().Count > 0)
                        {
                            Msg = Mtd.GetWordByCode("A0030");
                            return;
                        }
                    } 
                }
                else
                {
                    // 更新和删除时检查编号是否存在
                    if (operateMode == OperateMode.Upt || operateMode == OperateMode.Del)
                    {
                        // An update or delete of an order number that has no rows fails here.
                        Msg = string.Format(Mtd.GetWordByCode("A0009"), Mtd.GetWordByCode("W0002"));
                        return;
                    }
                } 


                // 以上关于工单的检查没问题，则进行配料
                
                // 新增时 检查包装桶物料
                if (operateMode == OperateMode.Add)
                { 
                    // True means bucket material is found, and a new order is then refused.
                    bool isExsBagMaterial = dm.CheckBucketMaterial(model);
                    if (isExsBagMaterial)
                    {
                        Msg = Mtd.GetWordByCode("A0031");
                        return;
                    }
                }

                // 新增、编辑时 检查配方编号是否存在
                if (operateMode == OperateMode.Add || operateMode == OperateMode.Upt)
                {
                    // 是否存在配方
                    D_Formula df = new D_Formula();
                    df.DBIP = dm.DBIP;
                    FormulaModel dfm = new FormulaModel();
                    dfm.Corp = model.Corp;
                    dfm.MachineID = model.MachineID;
                    // The work order's product number is looked up as the formula code.
                    dfm.FormulaCode = model.ProductNo;
                    if (!df.IsFormulExsiting(dfm))
                    {
                        Msg = string.Format(Mtd.GetWordByCode("A0032"), model.ProductNo);
                        return;
                    }
                    else
                    {
                        // 进行程控工单时，无论是否需要配方检定，都要检查配方是否已经校验
                        if (Mtd.FormulaNeedVerify || this.workOrderModel.UseAutomaticControl)
                        {
                            // 是否配方已经校验
                            if (!df.IsFormulaVerify(dfm))
                            {
                                Msg = Mtd.GetWordByCode("A0033");
                                return;
                            }
                        }
                    }
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询-工单
        /// </summary>
        /// <param name="SearchModel">查询对象</param>
        /// <returns></returns>
        public string GetWorkOrder(WorkOrderSearchModel SearchModel)
        {
            try
            {
                Msg = string.Empty;
                arrLog = new ArrayList();
                arrLog.Add("查询工单信息接口-判断检查");               
                Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, SearchDataIFCode.GetWorkOrder);

                isDBCon = true;
                //1.公共检查：入参Corp、MachineID等
                Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return string.Empty;
                }

                // 2.栏位检查
                Msg = B_SearchParamsMsg.CheckSearchWOParams(SearchModel); 
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询工单信息接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, SearchDataIFCode.GetWorkOrder);
                    return string.Empty;
                }

                // 3.检查业务数据 
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询工单信息接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, SearchDataIFCode.GetWorkOrder);
                    return string.Empty;
                }


                arrLog = new ArrayList();
                arrLog.Add("查询工单信息接口-判断检查通过，准备查询数据");
                Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, SearchDataIFCode.GetWorkOrder);

                // isDefault is true only when all five filters are blank, and the data layer
                // receives it to choose its default query.
                bool isDefault = false;
                if (string.IsNullOrWhiteSpace(SearchModel.WorkOrderNo)
                    && string.IsNullOrWhiteSpace(SearchModel.FormulaCode)
                    && string.IsNullOrWhiteSpace(SearchModel.OrderDateFrom)   
                    && string.IsNullOrWhiteSpace(SearchModel.OrderDateTo)
                    && string.IsNullOrWhiteSpace(SearchModel.OrderState))
                {
                    isDefault = true;
                }

                arrLog = new ArrayList();
                arrLog.Add("查询工单信息接口-是否默认查询-" + isDefault);
                Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, SearchDataIFCode.GetWorkOrder);

                DataTable dt = dm.GetWorkOrder(SearchModel, isDefault);
                // No rows also returns an empty string, so a caller can tell "nothing found" from
                // a failed check only by Msg being empty.
                if (dt.Rows.Count > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("查询工单信息接口-查询工单信息成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, SearchDataIFCode.GetWorkOrder);

                    // Newtonsoft writes the DataTable as a JSON array with one object per row,
                    // keyed by column name.
                    return JsonConvert.SerializeObject(dt);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("查询工单信息接口-查询工单信息失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DBWriteOPLog, SearchDataIFCode.GetWorkOrder);
                    return string.Empty;
                }
            }
            catch
            {
                throw;
            }
        }

    }
}
