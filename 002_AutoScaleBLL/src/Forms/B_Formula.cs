/*
 * Exposes formula, formula-entry and formula-group operations to the forms by forwarding each call
 * to a new D_Formula and returning its result. Nothing is cached or validated here. Checks such as
 * isFormulaExisting, CanBeDeleteFormula, IsExistFormulaEntry, IsOverFormulaEntryCount,
 * CanDeleteFormulaGroup and isFormulaGroupExisting are separate calls from the writes they
 * precede, so the caller decides whether to run them first. Each catch only rethrows, leaving the
 * exception as the data layer raised it.
 */
using System.Collections.Generic;
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;
using System.Windows.Forms;


namespace AutoScale.BLL.Forms
{
    public class B_Formula
    {
        public DataTable GetFormula()
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // GetFormula and GetFormula2 call different data-layer methods. The columns each
                // returns are set there, not here.
                return dfo.GetFormula();
            }
            catch
            {
                throw;
            }
        }

        public void SaveFormulaName(DataTable dt, DataGridView dgv)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // The DataGridView is forwarded together with the table, which makes this business
                // method take a WinForms control as input.
                dfo.SaveFormulaName(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetFormula2()
        {
            try
            {
                D_Formula dfo = new D_Formula();
                return dfo.GetFormula2();
            }
            catch
            {
                throw;
            }
        }
        public void VerifyFormula(FormulaModel fm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // Nothing is returned. The caller learns of a problem only if the data layer
                // throws.
                dfo.VerifyFormula(fm);
            }
            catch
            {
                throw;
            }
        }

        public bool isFormulaExisting(FormulaModel fm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // The check and AddFormula run as separate calls on separate D_Formula objects.
                // Nothing here ties them together.
                return dfo.isFormulaExisting(fm);
            }
            catch
            {
                throw;
            }
        }
        // 添加配方
        public void AddFormula(FormulaModel fm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // AddFormula does not call isFormulaExisting itself.
                dfo.AddFormula(fm);
            }
            catch
            {
                throw;
            }
        }

        public bool CanBeDeleteFormula(FormulaModel fm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // Only reports whether deletion is allowed. DeleteFormula does not call it, so a
                // caller who wants the guard must call this first.
                return dfo.CanBeDeleteFormula(fm);
            }
            catch
            {
                throw;
            }
        }

        public void DeleteFormula(FormulaModel fm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                dfo.DeleteFormula(fm);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetMachineInfo()
        {
            try
            {
                D_Formula dfo = new D_Formula();
                return dfo.GetMachineInfo();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetFormulaEntryParam(FormulaEntryParamModel fepm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                return dfo.GetFormulaEntryParam(fepm);
            }
            catch
            {
                throw;
            }
        }

        public void SaveFormulaEntryParam(List<FormulaEntryParamModel> ltUpd, FormulaModel fm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // ltUpd and fm go to the data layer together in one call. An empty list is not
                // filtered out here.
                dfo.SaveFormulaEntryParam(ltUpd, fm);
            }
            catch
            {
                throw;
            }
        }

        public void CopyFormula(FormulaModel fm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // The copy is made entirely from fm in the data layer. No new name or code is
                // chosen in this layer.
                dfo.CopyFormula(fm);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetTankAndMaterials()
        {
            try
            {
                D_Formula dfo = new D_Formula();
                return dfo.GetTankAndMaterials();
            }
            catch
            {
                throw;
            }
        }
        //增加手工料的增加
        public DataTable GetManualMaterials()
        {
            try
            {
                D_Formula dfo = new D_Formula();
                return dfo.GetManualMaterials();
            }
            catch
            {
                throw;
            }
        }


        public bool IsExistFormulaEntry(FormulaEntryParamModel fepm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // Only reports. AddFormulaEntry does not run this check or
                // IsOverFormulaEntryCount.
                return dfo.IsExistFormulaEntry(fepm);
            }
            catch
            {
                throw;
            }
        }

        public bool IsOverFormulaEntryCount(FormulaEntryParamModel fepm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // Returns the data layer's bool unchanged. The count limit it compares against is
                // not visible in this layer.
                return dfo.IsOverFormulaEntryCount(fepm);
            }
            catch
            {
                throw;
            }
        }

        public void AddFormulaEntry(FormulaEntryParamModel fepm,bool IsManualMaterial=false)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // IsManualMaterial defaults to false, so a call that passes only fepm forwards
                // false.
                dfo.AddFormulaEntry(fepm, IsManualMaterial);
            }
            catch
            {
                throw;
            }
        }

        public void DelFormulaEntry(FormulaEntryParamModel fepm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                dfo.DelFormulaEntry(fepm);
            }
            catch
            {
                throw;
            }
        }

        public int ImportFormula(DataTable dt)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // Returns the data layer's int result for dt unchanged. The table's columns and
                // rows are not checked here.
                return dfo.ImportFormula(dt);
            }
            catch
            {
                throw;
            }
        }
        //保存手工模式下的配方参数
        public void SaveFormulaParameterForManualMode(FormulaEntryParamModel fe)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // fe is forwarded whole, with no return value.
                dfo.SaveFormulaParameterForManualMode(fe);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取配方组数据
        /// </summary>
        /// <param name="HasNull">是否需要空行</param>
        /// <returns>DataTable</returns>
        public DataTable GetFormulaGroup(bool HasNull = false)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // HasNull defaults to false, so GetFormulaGroup() and GetFormulaGroup(false) make
                // the same call.
                return dfo.GetFormulaGroup(HasNull);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 判断是否能够删除配方组
        /// </summary>
        /// <param name="GroupNo">配方组编号</param>
        public bool CanDeleteFormulaGroup(string GroupNo)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // DeleteFormulaGroup does not call this check, so callers that need the guard must
                // call it first.
                return dfo.CanDeleteFormulaGroup(GroupNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 删除配方组
        /// </summary>
        /// <param name="GroupNo">配方组编号</param>
        public void DeleteFormulaGroup(string GroupNo)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                dfo.DeleteFormulaGroup(GroupNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取最大配方组编号
        /// </summary>
        /// <returns>配方组编号</returns>
        public string GetFormulaGroupNo()
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // Returns the data layer's string as is. No parsing or formatting happens here.
                return dfo.GetFormulaGroupNo();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 判断配方组编号是否已存在
        /// </summary>
        /// <param name="GroupNo">配方组编号</param>
        /// <returns>布尔值</returns>
        public bool isFormulaGroupExisting(string GroupNo)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                return dfo.isFormulaGroupExisting(GroupNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 增加配方组
        /// </summary>
        /// <param name="GroupNo">配方组编号</param>
        public void AddFormulaGroup(string GroupNo)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // Takes only GroupNo. isFormulaGroupExisting is a separate check that the caller
                // may run beforehand.
                dfo.AddFormulaGroup(GroupNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 更改配方组名称
        /// </summary>
        /// <param name="fm">配方Entity类</param>
        public void UpdataFormulaGroup(FormulaModel fm)
        {
            try
            {
                D_Formula dfo = new D_Formula();
                // Forwards fm whole. Which fields pick the group and which are written is set in
                // the data layer.
                dfo.UpdataFormulaGroup(fm);
            }
            catch
            {
                throw;
            }
        }
    }
}
