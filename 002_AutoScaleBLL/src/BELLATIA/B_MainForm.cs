/*
 * Business layer for the main form: work-order lists and scheduling, working parameters, batch
 * targets, manual-mode bucket numbers, alarm records, and saving a DataTable under a given table
 * name. Each of these operations is forwarded to a new D_MainForm. The class also declares two
 * static events, RefreshWorkOrder and UpdateWorkOrderBatch. Because they are static, their
 * subscriptions are shared by all instances and by the derived B_MainForm, and a handler stays
 * attached until it is removed.
 */
using System.Collections.Generic;
using AutoScale.Model;
using System.Data;
using AutoScale.DAL.BELLATIA;
using AutoScale.Model.BELLATIA;

namespace AutoScale.BLL.BELLATIA
{
    public class B_MainForm
    {
        public DataTable GetMenuLevel()
        {
            try
            {
                return new D_MainForm().GetMenuLevel();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkOrderList()
        {
            try
            {
                return new D_MainForm().GetWorkOrderList();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 只查询已完成的订单
        /// </summary>
        /// <param name="FinishRows"></param>
        /// <param name="AllRows"></param>
        /// <returns></returns>
        public DataTable GetWorkOrderList(int FinishRows, int AllRows)
        {
            try
            {
                // Both counts are passed unchanged to D_MainForm.
                return new D_MainForm().GetWorkOrderList(FinishRows,AllRows);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkOrderListNew()
        {
            try
            {
                return new D_MainForm().GetWorkOrderListNew();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkingParameter(string WorkOrderNo)
        {
            try
            {
                return new D_MainForm().GetWorkingParameter(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        public void UpdateWorkingParameter(List<FormulaEntryModel> lt)
        {
            try
            {
                new D_MainForm().UpdateWorkingParameter(lt);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetNextWorkOrder()
        {
            try
            {
                return new D_MainForm().GetNextWorkOrder();
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// wo1, wo2 and sid2 go to D_MainForm.UpdateSortIDForChaDan as given, with no check here
        /// that the two work orders differ.
        /// </summary>
        public void UpdateSortIDForChaDan(string wo1, string wo2, int sid2)
        {
            try
            {
                new D_MainForm().UpdateSortIDForChaDan(wo1,wo2,sid2);
            }
            catch
            {
                throw;
            }
        }
        
        /// <summary>
        /// BatchNum is passed as a string and is not parsed or range-checked here.
        /// </summary>
        public void UpdateTargetBatchNum(string WorkOrderNo, string BatchNum)
        {
            try
            {
                new D_MainForm().UpdateTargetBatchNum(WorkOrderNo, BatchNum);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Delegate type that takes no arguments, so RefreshWorkOrder handlers receive no data and
        /// must query whatever they need themselves.
        /// </summary>
        public delegate void ParamEventArgs();
        /// <summary>
        /// Static, so a handler added through any reference runs on every RefreshWorkOrderList call
        /// in the process.
        /// </summary>
        public static event ParamEventArgs RefreshWorkOrder;

        public static void RefreshWorkOrderList()
        {
            // The null check avoids a NullReferenceException when no handler is attached. Handlers
            // run synchronously on the caller's thread, in subscription order.
            if (RefreshWorkOrder!=null)
            {
                RefreshWorkOrder();
            }
        }

        /// <summary>
        /// Delegate for UpdateWorkOrderBatch that carries a work order number and an int batch.
        /// </summary>
        public delegate void UpdateWorkOrderBatchEventArgs(string WorkOrderNo, int Batch);
        /// <summary>
        /// 工单批次更新
        /// </summary>
        public static event UpdateWorkOrderBatchEventArgs UpdateWorkOrderBatch;

        /// <summary>
        /// 在物料追踪管理界面中，从T_Buckets获得数据源，获得手动模式下的可用物料桶的编号
        /// FirstBucket/LastBucket都可用于手动生产模式
        /// </summary>
        /// <returns></returns>
        public DataTable GetBucketNoForManualMode(int ChannelType,int ChannelNo)
        {
            try
            {
                // ChannelType and ChannelNo are forwarded unchanged to D_MainForm.
                return new D_MainForm().GetBucketNoForManualMode( ChannelType, ChannelNo);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 添加警报记录
        /// </summary>
        /// <param name="am"></param>
        public void AddAlarmMsg(AlarmModel am)
        {
            try
            {
                new D_MainForm().AddAlarmMsg(am);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 中间数据表：存放配方信息
        /// </summary>
        /// <returns></returns>
        public void SaveDataTableToDB(string TableName,DataTable dt)
        {
            try
            {
                // TableName and dt go to D_MainForm.SaveDataTableToDB together, and the name is
                // not validated here.
                new D_MainForm().SaveDataTableToDB(TableName, dt);
            }
            catch
            {
                throw;
            }
        }
    }
}
