/*
 * Business-layer pass-through for process (工序) configuration, process entries, work-order process
 * lookups and recording of mixer and collection data. Each public method builds a fresh D_Process,
 * forwards its arguments unchanged and returns whatever that call returns, so the class keeps no
 * state and its methods can be called in any order. Exceptions are not handled here. The bare
 * "throw;" blocks pass them on with their original stack trace, while the "throw ex;" blocks
 * rethrow the same object with a stack trace that restarts in this class.
 */
using System;
using System.Collections.Generic;

using AutoScale.DAL.BELLATIA;
using AutoScale.Model;
using AutoScale.Model.BELLATIA;
using System.Data;

namespace AutoScale.BLL.BELLATIA
{
    /// <summary>
    /// Holds no fields, so every method is independent and the data-layer object it uses lives only
    /// for that one call.
    /// </summary>
    public class B_Process
    {
        #region 工序配置

        /// <summary>
        /// 获取工序ID
        /// </summary>
        /// <returns></returns>
        public DataTable GetProcess()
        {
            try
            {
                // A new D_Process per call means nothing, such as a connection or a cached table,
                // is shared between this and the later methods.
                return new D_Process().GetProcess() ;
            }
            catch
            {
                // Rethrowing with a bare throw keeps the data-layer stack trace, so this try/catch
                // changes no behaviour.
                throw;
            }
        }

        /// <summary>
        /// 判断此工序号是否已经录入
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public bool IsProcessCodeExisting(ProcessModel pm)
        {
            try
            {
                return new D_Process().IsProcessCodeExisting(pm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加一个工序号
        /// </summary>
        /// <param name="pm"></param>
        public void  AddProcess(ProcessModel pm)
        {
            try
            {
                new D_Process().AddProcess(pm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断是否可以删除工序
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public bool CanDeleteProcess(ProcessModel pm)
        {
            try
            {
                // Only reports whether deletion is allowed. DeleteProcess below does not call this
                // check itself, so at this layer the caller has to ask first.
                return new D_Process().CanDeleteProcess(pm); 
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除工序
        /// </summary>
        /// <param name="pm"></param>
        public void DeleteProcess(ProcessModel pm)
        {
            try
            {
                new D_Process().DeleteProcess(pm);
            }
            catch
            {
                throw;
            }
        }
    
        /// <summary>
        /// 获取工序条目
        /// </summary>
        /// <returns></returns>
        public DataTable GetProcessConfig()
        {
            try
            {
                return new D_Process().GetProcessConfig();
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region 工序条目录入

        /// <summary>
        /// 获取工序条目录入
        /// </summary>
        /// <returns></returns>
        public DataTable GetProcessEntry(ProcessEntryModel pem)
        {
            try
            {
                return new D_Process().GetProcessEntry(pem);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 新增一个工序条目
        /// </summary>
        /// <param name="pem"></param>
        public void AddProcessEntryNo(ProcessEntryModel pem)
        {
            try
            {
                new D_Process().AddProcessEntryNo(pem);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存工序条目录入
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveProcessEntry(DataTable dt, System.Windows.Forms.DataGridView dgv)
        {
            try
            {
                // The grid is handed to the data layer together with the table, so this business
                // class depends on System.Windows.Forms and needs a DataGridView argument.
                new D_Process().SaveProcessEntry(dt, dgv);
            }
            catch 
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// LanguageCode defaults to "zh-CN" when omitted. The work-order array and the code are
        /// passed through as is, with no check here for a null or empty array.
        /// </summary>
        public DataSet GetWorkOrderProcess(string[] strWOrkOrderNo, string LanguageCode = "zh-CN")
        {
            try
            {
                return new D_Process().GetWorkOrderProcess(strWOrkOrderNo, LanguageCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// With two overloads, a call that passes only the array binds to this one, because C#
        /// prefers the candidate that needs no default argument. The overload below is reached only
        /// when a LanguageCode is written out.
        /// </summary>
        public DataSet GetWorkOrderMixerProcess(string[] strWOrkOrderNo)
        {
            try
            {
                return new D_Process().GetWorkOrderMixerProcess(strWOrkOrderNo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Its "zh-CN" default never takes effect from a one-argument call, since such calls
        /// resolve to the overload above.
        /// </summary>
        public DataSet GetWorkOrderMixerProcess(string[] strWOrkOrderNo, string LanguageCode = "zh-CN")
        {
            try
            {
                return new D_Process().GetWorkOrderMixerProcess(strWOrkOrderNo, LanguageCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// insert of the concentration value of the ingredients in the reservoir
        /// </summary>
        /// <param name="ListprocessDataCollectionModels"></param>
        public bool  AddProcessDataCollection(List<ProcessDataCollectionModel> ListprocessDataCollectionModels, bool isuserMysql=false)
        { 
            // The isuserMysql flag defaults to false and is forwarded untouched. Which store it
            // selects is decided by D_Process.
            try
            {
               // The bool result comes straight from the data layer, and this method gives no
               // meaning of its own to true or false.
               return  new D_Process().AddProcessDataCollection(ListprocessDataCollectionModels, isuserMysql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 插入一条产出数量信息
        /// </summary>
        /// <param name="ListProcessTypeRecordModels"></param>
        public bool AddProcessTypeRecord(List<ProcessTypeRecordModel> ListProcessTypeRecordModels, bool isuserMysql = false)
        {
            try
            {
                return new D_Process().AddProcessTypeRecord(ListProcessTypeRecordModels, isuserMysql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This and the next two TRS methods each write one object and return nothing, so a failure
        /// shows only as an exception.
        /// </summary>
        public void AddTRS_Parameter(TRS_Parameter TRS_Param)
        {
            try
            {
                new D_Process().AddTRS_Parameter(TRS_Param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void AddTRS_DataCollection(TRS_DataCollection TRS_D)
        {
            try
            {
                new D_Process().AddTRS_DataCollection(TRS_D);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void AddTRS_StepData(TRS_StepData sd)
        {
            try
            {
                new D_Process().AddTRS_StepData(sd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Forwards the work-order number and batch unchanged. No check of a zero or negative batch
        /// is made at this layer.
        /// </summary>
        public  void DeletePossibleProcessRemains(string WorkOrderNo,int Batch)
        {
            try
            {
                new D_Process().DeletePossibleProcessRemains(WorkOrderNo,Batch);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
