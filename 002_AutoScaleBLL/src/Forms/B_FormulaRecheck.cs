/*
 * Forwards recheck-parameter setup, recheck record queries and recheck weighing writes to
 * D_FormulaRecheck, creating a new instance for each call. UpdateRecheckState and
 * DelFormulaRecheckParams pass on only the model's id, while the add and save methods pass whole
 * models. Every catch rethrows, so callers see each data-layer exception.
 */
using System;
using System.Data;
using System.Collections.Generic;
using AutoScale.Model;
using AutoScale.DAL.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_FormulaRecheck
    {
        public DataTable GetFormulas()
        {
            try
            {
                // The local is named D_Formula but holds a D_FormulaRecheck. It is not the
                // D_Formula class.
                D_FormulaRecheck D_Formula = new D_FormulaRecheck();
                return D_Formula.GetFormulas();
            }
            catch (Exception)
            {
                throw;
            }
        }
        //获取系统所有的可以参与核料的recheck参数名称
        public DataTable GetRecheckParam()
        {
            try
            {
                D_FormulaRecheck D_Formula = new D_FormulaRecheck();
                return D_Formula.GetRecheckParam();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 根据配方获取当前配方设置的核料参数
        /// </summary>
        public DataTable GetFormulaRecheckParams(string LineNo, string FormulaGuid = "")
        {
            try
            {
                // LineNo and the optional FormulaGuid are forwarded exactly as given.
                return new D_FormulaRecheck().GetFormulaRecheckParams(LineNo, FormulaGuid);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool AddFormulaRecheckParams(string LineNo, FormulaRecheckModel formulaRecheckModel)
        {
            try
            {
                // Returns the data layer's bool unchanged.
                return new D_FormulaRecheck().AddFormulaRecheckParams(LineNo, formulaRecheckModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void SaveFormulaRecheckParams(List<FormulaRecheckModel> FormulaRecheckModelList)
        {
            try
            { 
                // The whole list is saved in one data-layer call, without a null or empty check
                // here.
                new D_FormulaRecheck().SaveFormulaRecheckParams(FormulaRecheckModelList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool UpdateRecheckState(string LineNo, FormulaRecheckModel formulaRecheckModel)
        {
            try
            {
                // Only formulaRecheckModel.id reaches the data layer. A null model throws
                // NullReferenceException on this line, which the catch rethrows.
                return new D_FormulaRecheck().UpdateRecheckState(LineNo, formulaRecheckModel.id);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        public bool DelFormulaRecheckParams(FormulaRecheckModel formulaRecheckModel)
        {
            try
            {
                // Deletes by id alone. The model's other fields are ignored.
                return new D_FormulaRecheck().DelFormulaRecheckParams(formulaRecheckModel.id);
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }

        public DataTable GetFormulaRecheckRecord(string FormulaCode,
                                string BatchBarcode, DateTime startTime, DateTime endTime)
        {
            try
            {
                // All four filters go through unchanged. Nothing checks that startTime comes
                // before endTime.
                return new D_FormulaRecheck().GetFormulaRecheckRecord(FormulaCode, BatchBarcode,
                                       startTime,endTime);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 扫描批次条码验证计量类型是否是核料,是：返回该批次的配方名称用于自动选择配方，否：同上
        /// </summary>
        public DataTable GetBatchBarcodeInfo(string BatchBarcode, ref int ErrorFlag)
        {
            try
            {
                D_FormulaRecheck D_Form = new D_FormulaRecheck();
                // ErrorFlag is passed by ref, so the data layer can set it. Read it after the
                // call, together with the returned table.
                return D_Form.GetBatchBarcodeInfo(BatchBarcode, ref ErrorFlag);
            }
            catch
            {
                throw;
            }
        }

        public void AddWeighingRecord(string FormulaGuid, string BatchBarcode, string WeightValue)
        {
            try
            {
                D_FormulaRecheck D_Form = new D_FormulaRecheck();
                // WeightValue is forwarded as a string, without parsing.
                D_Form.AddWeighingRecord(FormulaGuid,BatchBarcode, WeightValue);
            }
            catch
            {
                throw;
            }
        }
    }
}
